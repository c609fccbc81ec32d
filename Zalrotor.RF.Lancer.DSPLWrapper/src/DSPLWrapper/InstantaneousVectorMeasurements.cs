/*
 * Copies a native float vector of phase values into a FloatArray, shifted so that the sample
 * nearest a reference X position reads zero. One variant also wraps the result into the range of
 * plus or minus 180 degrees. The class also reports a fixed maximum analysis window length and
 * releases native resources through the dispose pattern.
 */
using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
	/// <summary>
	/// Summary description for InstantaneousVectorMeasurements.
	/// </summary>
	unsafe public partial class InstantaneousVectorMeasurements : IDisposable
	{
		// pointer to C++/CLI DSPL InstantVectorMeas member
		private DSPL.InstantVectorMeas* m_meas;

		// buffers for C# <--> C++/CLI communication
		private DSPL.VecCplx32* m_input;
		private DSPL.VecReal32* m_output;

		unsafe public void CopyWrappedPhaseOutput(DSPL.VecReal32* input, FloatArray output,
			double start, double startX, double perPoint, double referenceX)
		{

			int size = 0;

			// Converts the reference X to a sample index. For example, referenceX 2.0, startX 1.5,
			// perPoint 10 and start 3 give round(5) + 3 = 8; the index is then clamped into
			// 0..size-1.
			int refPos = (int) (RSAMath.RoundInt((referenceX - startX) * perPoint) + start);
			if( refPos < 0 ) {
				refPos = 0;
			}

			size = input->count;
			if( refPos >= size ) {
				refPos = size - 1;
			}

			// With an empty input refPos ends at -1, so the offset falls back to 0 and no sample
			// is read.
			double offset = size > 0 ? (*Helper.p(input, refPos)) : 0.0;

			output.Count = size;

			for( int i=0; i<size; ++i ) {

				double phase = (*Helper.p(input, i)) - offset;
				// A single step of 360 degrees pulls the difference toward the range; for example,
				// 200 becomes -160 and -190 becomes 170.
				if( phase < -180.0 ) {
					phase += 360.0;
				}
				else if( phase > 180.0 ) {
					phase -= 360.0;
				}
				output[i] = (float)phase;
			}

		} // CopyWrappedPhaseOutput

		unsafe public void CopyPhaseOutput(DSPL.VecReal32* input, FloatArray output,
			double start, double startX, double perPoint, double referenceX)
		{
			int size = 0;

			int refPos = (int) (RSAMath.RoundInt((referenceX - startX) * perPoint) + start);
			if( refPos < 0 ) {
				refPos = 0;
			}

			size = input->count;
			if( refPos >= size ) {
				refPos = size - 1;
			}

			double offset = size > 0 ? (*Helper.p(input, refPos)) : 0.0;

			output.Count = size;

			for( int i=0; i<size; ++i ) {
				output[i] = (float) (*Helper.p(input, i) - offset);
			}

		} // CopyPhaseOutput

		public int GetMaximumAnalysisWindowLength()
		{
			// Fixed value that depends on no state.
			int length = 500 * 1000;	// 500 kilosamples
			return length;
		}

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // call native dispose code 
                ReleaseNative();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

	} // InstantaneousVectorMeasurements
}
