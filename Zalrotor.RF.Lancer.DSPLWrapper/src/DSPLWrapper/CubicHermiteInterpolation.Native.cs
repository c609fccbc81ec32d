using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    /// The half of CubicHermiteInterpolation that calls the DSPL interpolator. The flag of the
    /// five-argument calls lets the output arrays be the input arrays.
    /// </summary>
    unsafe public partial class CubicHermiteInterpolation
    {
        public int Interpolate(DoubleArray inX, DoubleArray inY, DoubleArray outX, DoubleArray outY, bool inPlace)
        {
            double[] yo = new double[outX.Count];
            DSPL.CubicHermiteInterpolation.Interpolate(inX.ToArray(), inY.ToArray(), outX.ToArray(), yo);
            outY.Count = yo.Length;
            for (int i = 0; i < yo.Length; i++)
            {
                outY[i] = yo[i];
            }
            return 0;
        }

        public int Interpolate(FloatArray inX, FloatArray inY, FloatArray outX, FloatArray outY, bool inPlace)
        {
            double[] x = new double[inX.Count], y = new double[inY.Count], xo = new double[outX.Count], yo = new double[outX.Count];
            for (int i = 0; i < x.Length; i++) x[i] = inX[i];
            for (int i = 0; i < y.Length; i++) y[i] = inY[i];
            for (int i = 0; i < xo.Length; i++) xo[i] = outX[i];
            DSPL.CubicHermiteInterpolation.Interpolate(x, y, xo, yo);
            outY.Count = yo.Length;
            for (int i = 0; i < yo.Length; i++)
            {
                outY[i] = (float)yo[i];
            }
            return 0;
        }

        /// <summary>
        /// Shifts evenly spaced points (spacing increment, first at startX) by offset: output[k - 1]
        /// is the value at sample k plus offset, for k from chunkPos + 1 to chunkPos + count - 2.
        /// </summary>
        public int Interpolate(int chunkPos, int count, double increment, double startX, double offset, int margin, FloatArray input, FloatArray output)
        {
            if (m_vecReal32XIn == null)
            {
                m_vecReal32XIn = DSPL.VecReal32.New(0);
                m_vecReal32YOut = DSPL.VecReal32.New(0);
            }
            Helper.CopyFloat(input, m_vecReal32XIn);
            Helper.CopyFloat(output, m_vecReal32YOut);
            DSPL.CubicHermiteInterpolation.InterpolateShift(m_vecReal32XIn->Data, m_vecReal32XIn->Length, m_vecReal32YOut->Data, chunkPos, count, increment, offset);
            for (int k = Math.Max(chunkPos, 0); k < chunkPos + count - 2 && k < output.Count; k++)
            {
                output[k] = m_vecReal32YOut->Data[k];
            }
            return 0;
        }

        void DoDispose()
        {
            if (!m_disposed)
            {
                m_disposed = true;
                DSPL.Delete(m_pDspl);
                DSPL.VecReal32.Delete(m_vecReal32XIn);
                DSPL.VecReal32.Delete(m_vecReal32YOut);
                m_vecReal32XIn = m_vecReal32YOut = null;
            }
        }
    }
}
