/*
 * Copies a native real vector into a managed FloatArray while folding each sample back into a
 * symmetric window, with a half-width of 180 in one method and 360 in the other. Each
 * out-of-window sample is shifted by twice the half-width, repeatedly, until it lies inside, and
 * the bounds themselves are kept. Dispose(true) routes teardown through DoDispose and then
 * suppresses finalization.
 */
using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    unsafe public partial class AmFmPm:IDisposable
    {
        #region Public Methods
        /// <summary>
        /// Example: 530 leaves the window and one subtraction of 360 gives 170, while -190 becomes
        /// 170 after one addition. Values of exactly -180 or 180 pass through unchanged.
        /// </summary>
        public void CopyWrappedPmOutputWoReference(DSPL.VecReal32* input, FloatArray output)
        {
			double temp;
			double range;

			int index;
			int length = input->Length;

            output.Count = length;

			range = 180;

			index = 0;
			while (index < length)
            {
                temp = input->Data[index];
				
				while ((temp < -range) || (temp > range))
                {
					if (temp < -range)
                        temp = temp + range*2;
					else if (temp > range)
						temp = temp - range*2;
				}

                output[index] = (float)temp;
				index++;
			}
		}

        /// <summary>
        /// Same fold with half-width 360 and step 720: for example, 800 becomes 80, while 360 and
        /// -360 are kept as they are.
        /// </summary>
        public void Copy2PiWrappedPmOutputWoReference(DSPL.VecReal32* input, FloatArray output)
        {
			double temp;
			double range;
			int index;
			int length = input->Length;

            output.Count = length;

			range = 360;

			index = 0;
			while (index < length)
            {
                temp = input->Data[index];

				while ((temp < -range) || (temp > range))
                {
					if (temp < -range)
                        temp = temp + range*2;
					else if (temp > range)
						temp = temp - range*2;
				}

                output[index]  = (float)temp;
				index++;
			}
        }
        #endregion

        #region IDisposable Members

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

        #region Data Members
        private DSPL.AMFMPMDemod* m_meas;

        private DSPL.VecCplx32* m_input;

        DSPL.VecReal32* m_output;

        DSPL.VecReal32* m_output2;

        #endregion
    }
}
