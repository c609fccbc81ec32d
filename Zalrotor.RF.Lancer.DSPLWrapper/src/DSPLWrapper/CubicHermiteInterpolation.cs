/*
 * Offers cubic Hermite interpolation of managed X/Y samples onto new X positions, in double and
 * float forms. It works over a native interpolator and paired 32- and 64-bit native vectors for
 * inputs and outputs. Both public overloads pass false as a fifth argument to a wider Interpolate
 * overload, which produces the result.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using System.Runtime.InteropServices;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    unsafe public partial class CubicHermiteInterpolation:IDisposable
    {
         /// <summary>
         /// Returns the int from the five-argument overload unchanged; callers of this form always
         /// get the false setting.
         /// </summary>
         public int Interpolate(DoubleArray inX, DoubleArray inY,
            DoubleArray outX, DoubleArray outY)
        {
            return Interpolate(inX, inY, outX, outY, false);
        }

         public int Interpolate(FloatArray inX, FloatArray inY,
             FloatArray outX, FloatArray outY)
         {
             return Interpolate(inX, inY, outX, outY, false);
         }

        #region IDisposable Members

        bool m_disposed;
        DSPL.CubicHermiteInterpolation *m_pDspl;

        DSPL.VecReal32* m_vecReal32XIn;
        DSPL.VecReal32* m_vecReal32YIn;
        DSPL.VecReal32* m_vecReal32XOut;
        DSPL.VecReal32* m_vecReal32YOut;
        DSPL.VecReal64* m_vecReal64XIn;
        DSPL.VecReal64* m_vecReal64YIn;
        DSPL.VecReal64* m_vecReal64XOut;
        DSPL.VecReal64* m_vecReal64YOut;
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing == true) 
            {
                DoDispose();
                return;
            }
        }
        
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        #endregion

    }
}
