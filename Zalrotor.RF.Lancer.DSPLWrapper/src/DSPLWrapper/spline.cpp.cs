/*
 * Adds scalar overloads of native spline interpolation and releases the native spline through the
 * dispose pattern. Each scalar Interpolate packs its single query point into a one-element array,
 * calls the array overload of the same precision, and reads the answer back from element 0.
 */
using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    public partial class Spline : IDisposable
    {
        bool m_disposed = false;

		
        #pragma warning disable 0649
        unsafe DSPL.Spline* m_pDspl;

        unsafe DSPL.VecReal32* m_vecReal32XIn;

        unsafe DSPL.VecReal32* m_vecReal32YIn;

        unsafe DSPL.VecReal32* m_vecReal32XOut;

        unsafe DSPL.VecReal32* m_vecReal32YOut;

        unsafe DSPL.VecReal64* m_vecReal64XIn;

        unsafe DSPL.VecReal64* m_vecReal64YIn;

        unsafe DSPL.VecReal64* m_vecReal64XOut;

        unsafe DSPL.VecReal64* m_vecReal64YOut;

        public DSPL.DSPLErrorCodeTag Interpolate(DoubleArray inX, DoubleArray inY, double outX, out double outY)
        {
            DoubleArray outX_local = new DoubleArray();
            DoubleArray outY_local = new DoubleArray();
            // The array is sized to one element before the query point is written into it.
            outX_local.Count = 1;
            outX_local[0] = outX;
            DSPL.DSPLErrorCodeTag result = Interpolate(inX, inY, outX_local, outY_local);
            // Element 0 is read whatever error code came back, so callers must check the returned
            // code before trusting outY.
            outY = outY_local[0];
            return result;
        }

        public DSPL.DSPLErrorCodeTag Interpolate(FloatArray inX, FloatArray inY, float outX, out float outY)
        {
            FloatArray outX_local = new FloatArray();
            FloatArray outY_local = new FloatArray();
            // Single-precision twin of the double overload above; it routes to the FloatArray
            // array overload.
            outX_local.Count = 1;
            outX_local[0] = outX;
            DSPL.DSPLErrorCodeTag result = Interpolate(inX, inY, outX_local, outY_local);
            outY = outY_local[0];
            return result;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	    {
		    if (disposing)
		    {
                // The native spline is released only on the explicit Dispose path.
                DisposeNative();
            }
        }

        public void Dispose()
        {
		    Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
