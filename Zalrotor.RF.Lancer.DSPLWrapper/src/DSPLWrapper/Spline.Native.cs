/*
 * Runs the DSPL spline over managed arrays in double and float forms, and releases the native
 * object. Each Interpolate copies its inputs into plain arrays, calls DSPL.Spline.Interpolate and
 * copies the results into outY.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    /// The half of Spline that calls the DSPL natural cubic spline.
    /// </summary>
    public partial class Spline
    {
        public DSPL.DSPLErrorCodeTag Interpolate(DoubleArray inX, DoubleArray inY, DoubleArray outX, DoubleArray outY)
        {
            // yo is sized by outX, so each query x gets one y: for example, 5 query points give
            // outY.Count 5, whatever the input length.
            double[] yo = new double[outX.Count];
            DSPL.Spline.Interpolate(inX.ToArray(), inY.ToArray(), outX.ToArray(), yo);
            outY.Count = yo.Length;
            for (int i = 0; i < yo.Length; i++)
            {
                outY[i] = yo[i];
            }
            return DSPL.DSPLErrorCodeTag.DSPLSuccess;
        }

        public DSPL.DSPLErrorCodeTag Interpolate(FloatArray inX, FloatArray inY, FloatArray outX, FloatArray outY)
        {
            // The float version widens all three inputs to double, runs the same double spline and
            // narrows each result back to float.
            double[] x = new double[inX.Count], y = new double[inY.Count], xo = new double[outX.Count], yo = new double[outX.Count];
            for (int i = 0; i < x.Length; i++) x[i] = inX[i];
            for (int i = 0; i < y.Length; i++) y[i] = inY[i];
            for (int i = 0; i < xo.Length; i++) xo[i] = outX[i];
            DSPL.Spline.Interpolate(x, y, xo, yo);
            outY.Count = yo.Length;
            for (int i = 0; i < yo.Length; i++)
            {
                outY[i] = (float)yo[i];
            }
            return DSPL.DSPLErrorCodeTag.DSPLSuccess;
        }

        unsafe void DisposeNative()
        {
            // Unlike the other release methods, this has no m_disposed guard, so every call
            // reaches Delete.
            m_disposed = true;
            DSPL.Delete(m_pDspl);
            m_pDspl = null;
        }
    }
}
