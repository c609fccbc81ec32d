/*
 * Holds native pulse-demodulation state as raw pointers and turns its per-pulse statistics into
 * managed result objects. The three SetStatisticsResults methods follow one pattern. Each writes
 * Min, Max and Avg scalars through SetScalarResult, copies the FFT vector, and sets the array's x
 * scaling from the average repetition rate. The position helpers turn sample offsets into seconds
 * measured from m_analysisReferenceSamples. n100percentRef reads a reference level from a
 * single-pulse record, choosing the branch by m_100percentRefMode.
 */
using System;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;
using Microsoft.VisualC;
using Zalrotor.RF.RSA.Shared;


namespace Zalrotor.RF.Lancer.PulseAnalysis
{
	public partial class Pls_Demodulation : IDisposable
	{
		/// <summary>
		/// The values are set explicitly and out of declaration order; InsufficientData is 0, so it
		/// is the enum's default value.
		/// </summary>
		public enum NextFragmentStatus
		{
			MaxPulsesReached = 1,
			InsufficientData = 0,
			Continue = 2,
			Error = 3
		}

		private decimal m_sampleRate;

		/// <summary>
		/// Seconds per sample; both CalcPositionSeconds overloads multiply sample counts by this
		/// value.
		/// </summary>
		private double m_sampleInterval;

		/// <summary>
		/// Selects which branch n100percentRef reads from.
		/// </summary>
		private PulseReferenceMode m_100percentRefMode;

		private int m_winStart;

		private int m_winLength;

		private unsafe DSPL.PulseTrain* m_pDemod;

		private unsafe DSPL.SinglePulse* m_pResults;

		private unsafe DSPL.VecCplx32* m_cplxVector;

		/// <summary>
		/// Sample index treated as time zero, so a sample before it gives a negative position.
		/// </summary>
		private long m_analysisReferenceSamples;

		private int m_maxNumPulses;

		private bool m_analysisFinished;

		private bool m_disposed;

		public unsafe Pls_Demodulation()
		{
			m_disposed = false;
			this.m_pDemod = null;
			this.m_cplxVector = null;
			m_sampleRate = 0;
		}

		public int GetMinAnalysisWindowLength()
		{
			// Twice MinOffset is taken from a fixed 1024; for example, if MinOffset returned 12
			// the minimum length would be 1000.
			return 1024 - MinOffset() * 2;
		}

		/// <summary>
		/// The double is narrowed to float before storing, and the bool is mapped to a status by
		/// MapStatus.
		/// </summary>
		public void SetScalar(ref PulseScalarValue val, double newValue, UnitsType units, [MarshalAs(UnmanagedType.U1)] bool valid)
		{
			val.Set((float)newValue, units, MapStatus(valid, false));
		}

		public void SetScalar(ref PulseScalarValue val, double newValue, UnitsType units, DSPL.SinglePulseResultStateTag status)
		{
			val.Set((float)newValue, units, MapStatus(status, false));
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool NotIncomplete(PulseValueStatus status)
		{
			// Only a status whose underlying value is 0 gives false.
			return status != 0;
		}

		/// <summary>
		/// A count of zero or less invalidates all three scalars, because SetScalarResult checks
		/// it. An invalid FFT is still copied, but with a count of 0.
		/// </summary>
		private unsafe void SetStatisticsResults(IPulseTrainResultsInternal train, PulseResultType resultType, AcquisitionTimeSpan timeSpan, UnitsType scalarUnits, float minVal, float maxVal, float avgVal, [MarshalAs(UnmanagedType.U1)] bool validFft, DSPL.VecReal32* fftVector, int count, float avgRepRate)
		{
			SetScalarResult(train.GetResult(resultType, StatisticsType.Min), timeSpan, minVal, scalarUnits, count);
			SetScalarResult(train.GetResult(resultType, StatisticsType.Max), timeSpan, maxVal, scalarUnits, count);
			SetScalarResult(train.GetResult(resultType, StatisticsType.Avg), timeSpan, avgVal, scalarUnits, count);
			if (validFft)
			{
				CopyFFTArrayResult(fftVector, train.GetArrayResult(resultType), count);
			}
			else
			{
				CopyFFTArrayResult(fftVector, train.GetArrayResult(resultType), 0);
			}
			// Scaling is the average repetition rate divided by the value Module1.FftLength reads from
			// the FFT vector; a rate of zero or less stores -1 instead.
			if (avgRepRate > 0f)
			{
				// For example, an average rate of 1000 and an FFT length of 500 give a scaling of
				// 2.
				train.SetArrayResultXScaling(resultType, (float)((double)avgRepRate / (double)(float)global::Module1.FftLength((DSPL.SpectrumMetadata*)fftVector)));
			}
			else
			{
				train.SetArrayResultXScaling(resultType, -1f);
			}
		}

		/// <summary>
		/// Works like SetStatisticsResults, but results are looked up by powerUnits while scalars
		/// are stored in scalarUnits.
		/// </summary>
		private unsafe void SetStatisticsResultsRipple(IPulseTrainResultsInternal train, AcquisitionTimeSpan timeSpan, UnitsType scalarUnits, UnitsType powerUnits, float minVal, float maxVal, float avgVal, [MarshalAs(UnmanagedType.U1)] bool validFft, DSPL.VecReal32* fftVector, int count, float avgRepRate)
		{
			SetScalarResult(train.GetResultRipple(StatisticsType.Min, powerUnits), timeSpan, minVal, scalarUnits, count);
			SetScalarResult(train.GetResultRipple(StatisticsType.Max, powerUnits), timeSpan, maxVal, scalarUnits, count);
			SetScalarResult(train.GetResultRipple(StatisticsType.Avg, powerUnits), timeSpan, avgVal, scalarUnits, count);
			if (validFft)
			{
				CopyFFTArrayResult(fftVector, train.GetArrayResultRipple(powerUnits), count);
			}
			else
			{
				CopyFFTArrayResult(fftVector, train.GetArrayResultRipple(powerUnits), 0);
			}
			if (avgRepRate > 0f)
			{
				train.SetArrayResultXScalingRipple(powerUnits, (float)((double)avgRepRate / (double)(float)global::Module1.FftLength((DSPL.SpectrumMetadata*)fftVector)));
			}
			else
			{
				train.SetArrayResultXScalingRipple(powerUnits, -1f);
			}
		}

		/// <summary>
		/// Same pattern as the ripple variant, applied to the overshoot results.
		/// </summary>
		private unsafe void SetStatisticsResultsOvershoot(IPulseTrainResultsInternal train, AcquisitionTimeSpan timeSpan, UnitsType scalarUnits, UnitsType powerUnits, float minVal, float maxVal, float avgVal, [MarshalAs(UnmanagedType.U1)] bool validFft, DSPL.VecReal32* fftVector, int count, float avgRepRate)
		{
			SetScalarResult(train.GetResultOvershoot(StatisticsType.Min, powerUnits), timeSpan, minVal, scalarUnits, count);
			SetScalarResult(train.GetResultOvershoot(StatisticsType.Max, powerUnits), timeSpan, maxVal, scalarUnits, count);
			SetScalarResult(train.GetResultOvershoot(StatisticsType.Avg, powerUnits), timeSpan, avgVal, scalarUnits, count);
			if (validFft)
			{
				CopyFFTArrayResult(fftVector, train.GetArrayResultOvershoot(powerUnits), count);
			}
			else
			{
				CopyFFTArrayResult(fftVector, train.GetArrayResultOvershoot(powerUnits), 0);
			}
			if (avgRepRate > 0f)
			{
				train.SetArrayResultXScalingOvershoot(powerUnits, (float)((double)avgRepRate / (double)(float)global::Module1.FftLength((DSPL.SpectrumMetadata*)fftVector)));
			}
			else
			{
				train.SetArrayResultXScalingOvershoot(powerUnits, -1f);
			}
		}

		private void SetScalarResult(IScalarResult result, AcquisitionTimeSpan timeSpan, float val, UnitsType units, int count)
		{
			// Values are stored only when at least one pulse was counted; otherwise the result is
			// invalidated.
			if (count > 0)
			{
				result.SetValue(val, timeSpan, units);
			}
			else
			{
				result.Invalidate();
			}
		}

		private double CalcPositionSeconds(long fragmentOffset, int indexInFragment)
		{
			// Example: offset 1000, reference 200, index 5 and an interval of 1e-6 s give 805e-6
			// s.
			return (double)(fragmentOffset - m_analysisReferenceSamples + indexInFragment) * m_sampleInterval;
		}

		private unsafe double CalcPositionSeconds(long fragmentOffset, float x, int plsNo)
		{
			// The integer at byte offset 468 of the pulse's record is used as the sample index.
			// The fractional x, in samples, is then added, scaled by the same interval.
			return (double)(fragmentOffset - m_analysisReferenceSamples + *(int*)((byte*)this.GetSglResults(plsNo) + 468L)) * m_sampleInterval + (double)x * m_sampleInterval;
		}

		private unsafe float n100percentRef(Enum100percentRefPos pos, int plsNo)
		{
			// With INDIVIDUAL mode and a pos other than left or right, the code falls through to
			// the AVERAGE check, which fails, so 0 is returned.
			DSPL.SinglePulse* sglResults = this.GetSglResults(plsNo);
			if (m_100percentRefMode == PulseReferenceMode.INDIVIDUAL)
			{
				if (*(sbyte*)((byte*)sglResults + 476L) == 0)
				{
					return float.NaN;
				}
				if (pos == Enum100percentRefPos.REFPOS_LEFT)
				{
					return *(float*)((byte*)sglResults + 524L);
				}
				if (pos == Enum100percentRefPos.REFPOS_RIGHT)
				{
					return *(float*)((byte*)sglResults + 532L);
				}
			}
			// In AVERAGE mode both positions return the same float at offset 32, and only when the
			// int at offset 28 equals 2.
			if (m_100percentRefMode == PulseReferenceMode.AVERAGE)
			{
				if (*(int*)((byte*)sglResults + 28L) != 2)
				{
					return float.NaN;
				}
				if (pos == Enum100percentRefPos.REFPOS_LEFT)
				{
					return *(float*)((byte*)sglResults + 32L);
				}
				if (pos == Enum100percentRefPos.REFPOS_RIGHT)
				{
					return *(float*)((byte*)sglResults + 32L);
				}
			}
			return 0f;
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Native cleanup through ReleaseNativeResources runs only on an explicit Dispose call.
			if (disposing)
			{
				ReleaseNativeResources();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
