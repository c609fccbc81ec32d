using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

/// <summary>
/// This class contains only the most often-needed ("scalar") results.
/// </summary>
public class GPDemodScalarResults
{
	public float FrequencyError;
	public float PhaseOffset;
	public float SymbolAmplitude;
	public double SymbolFrequency;
	public int DataLength;
	public float OriginOffsetI;
	public float OriginOffsetQ;
	public float OriginOffsetIndB;
	public float IQGainImbalance;
	public float IQQuadratureError;
	public float RmsEVM;
	public float PeakEVM;
	public double PeakEVMIndex;
    public float RmsOffsetEVM;
    public float PeakOffsetEVM;
    public double PeakOffsetEVMIndex;
    public float RmsMag;
	public float PeakMag;
	public double PeakMagIndex;
	public float RmsPhase;
	public float PeakPhase;
	public double PeakPhaseIndex;
	public float Rho;
	public float RmsMER;
	public int SyncPosition;
	public int SyncPosition2;
	public int SyncLength;
	public float SyncAngle;
	public int PointsPerSymbol;
	public float RmsFreqError;
	public float PeakFreqError;
	public int PeakFreqErrorIndex;
	public double FrequencyDeviation;
	public double SymbolPeriod;

	/// <summary>
	/// Every field starts as ScalarResult.InvalidValue, so a consumer can tell values that were
	/// never filled by a demodulation.
	/// </summary>
	public GPDemodScalarResults()
	{
	// Before even attempting a demodulation,
	// we don't have any results to return.
		FrequencyError = (float)ScalarResult.InvalidValue;
		PhaseOffset = (float)ScalarResult.InvalidValue;
		SymbolAmplitude = (float)ScalarResult.InvalidValue;
		SymbolFrequency = ScalarResult.InvalidValue;
		DataLength = (int)ScalarResult.InvalidValue;
		OriginOffsetI = (float)ScalarResult.InvalidValue;
		OriginOffsetQ = (float)ScalarResult.InvalidValue;
		OriginOffsetIndB = (float)ScalarResult.InvalidValue;
		IQGainImbalance = (float)ScalarResult.InvalidValue;
		IQQuadratureError = (float)ScalarResult.InvalidValue;
		RmsEVM = (float)ScalarResult.InvalidValue;
		PeakEVM = (float)ScalarResult.InvalidValue;
		PeakEVMIndex = ScalarResult.InvalidValue;
        RmsOffsetEVM = (float)ScalarResult.InvalidValue;
        PeakOffsetEVM = (float)ScalarResult.InvalidValue;
        PeakOffsetEVMIndex = ScalarResult.InvalidValue;
        RmsMag = (float)ScalarResult.InvalidValue;
		PeakMag = (float)ScalarResult.InvalidValue;
		PeakMagIndex = ScalarResult.InvalidValue;
		RmsPhase = (float)ScalarResult.InvalidValue;
		PeakPhase = (float)ScalarResult.InvalidValue;
		PeakPhaseIndex = ScalarResult.InvalidValue;
		Rho = (float)ScalarResult.InvalidValue;
		RmsMER = (float)ScalarResult.InvalidValue;
		SyncPosition = (int)ScalarResult.InvalidValue;
		SyncPosition2 = (int)ScalarResult.InvalidValue;
		SyncLength = (int)ScalarResult.InvalidValue;
		SyncAngle = (float)ScalarResult.InvalidValue;
		PointsPerSymbol = (int)ScalarResult.InvalidValue;
		RmsFreqError = (float)ScalarResult.InvalidValue;
		PeakFreqError = (float)ScalarResult.InvalidValue;
		PeakFreqErrorIndex = (int)ScalarResult.InvalidValue;
		FrequencyDeviation = ScalarResult.InvalidValue;
		SymbolPeriod = ScalarResult.InvalidValue;
	}
}

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
	/// <summary>
	/// Public interface to Generic Packet Demod class
	/// which wraps DSPL
	/// </summary>
	unsafe public partial class GPDemodulation : IGPDemodResults, IDisposable
	{
		#region variables
		#endregion variables

		#region private variables
		private bool m_disposed;

		/// <summary>
		/// Reported as SymbolFrequency in place of a native result field.
		/// </summary>
		private double m_symbolRateTemp;
		//pointer reference to the DSPL GPDemodInterface class
		private DSPL.GPDemodInterface* m_pDemod;
		//pointer reference to Results
		private DSPL.GPDemodResults* m_pResults;
		//buffer references
		private DSPL.VecReal32* m_vectorOne;
		private DSPL.VecReal32* m_vectorTwo;
		private DSPL.VecCplx32* m_cplxVector;
		private DSPL.VecInt16* m_intVector;

		/// <summary>
		/// Reported as PointsPerSymbol together with m_syncWordLength, both taken from this wrapper
		/// rather than the native results.
		/// </summary>
		private int m_samplesPerSymbol;
		private double m_samplingInterval;
		private int m_analysisWindowStart;
		private int m_syncWordLength;
		// Saved parameters
		private GPModulationType m_modulationType;
		private bool m_fskSymbolTimingSearch;
		private bool m_fskFrequencyDeviationAuto;
		private double m_symbolRate;

		// Used parameters (i.e. the parameters used for the last successful demodulation)
		private GPModulationType m_usedModulationType;
		private bool m_usedFSKSymbolTimingSearch;
		private bool m_usedFSKFrequencyDeviationAuto;
		private double m_usedSymbolRate;
		private int m_usedSamplesPerSymbol;
		private int m_usedSyncWordLength;
		#endregion private variables

		/// <summary>
		/// constructor
		/// </summary>
		public GPDemodulation()
		{
			m_disposed = false;
			m_pDemod = null;
			m_pResults = null;
			m_vectorOne = null;
			m_vectorTwo = null;
			m_cplxVector = null;
			m_syncWordLength = 0;
			// Modulation starts as ArbLibrary in both the configured and the used set, so the two
			// agree before the first demodulation.
			m_modulationType = GPModulationType.ArbLibrary;
			m_usedModulationType = GPModulationType.ArbLibrary;
			m_fskSymbolTimingSearch = false;
			m_usedFSKSymbolTimingSearch = false;
			m_fskFrequencyDeviationAuto = false;
			m_usedFSKFrequencyDeviationAuto = false;
			m_symbolRate = 0;
			m_usedSymbolRate = 0;
			// Starts at 1 so the symbol period division in GetSymbolOffsetSeconds has a nonzero
			// multiplier.
			m_usedSamplesPerSymbol = 1;
			m_usedSyncWordLength = 0;
		}

		/// <summary>
		/// get a subset of the results
		/// </summary>
		/// <param name="scalarResults">
		/// output values to return
		/// </param>
		virtual public void GetScalarResults(GPDemodScalarResults scalarResults)
		{
			// A null target throws after a debug assert; no fields are touched.
			if( scalarResults == null )
			{
				Debug.Assert(false);
				throw new ArgumentNullException();
			}

			// Fields are read from one results pointer in header order; SymbolFrequency,
			// SyncLength and PointsPerSymbol come from wrapper fields instead.
			DSPL.GPDemodResults* pResultsTemp = GetResults();
			//follow the header structure for attribute order
			scalarResults.FrequencyError = pResultsTemp->frequencyError;
			scalarResults.PhaseOffset = pResultsTemp->phaseOffset;
			scalarResults.SymbolAmplitude = pResultsTemp->symbolAmplitude;
			scalarResults.SymbolFrequency = m_symbolRateTemp;
			scalarResults.DataLength = pResultsTemp->dataLength;
			scalarResults.OriginOffsetI = pResultsTemp->originOffsetI;
			scalarResults.OriginOffsetQ = pResultsTemp->originOffsetQ;
			scalarResults.OriginOffsetIndB = pResultsTemp->originOffsetIndB;
			scalarResults.IQGainImbalance = pResultsTemp->iqGainImbalance;
			scalarResults.IQQuadratureError = pResultsTemp->iqQuadratureError;
			scalarResults.RmsEVM = pResultsTemp->rmsEVM;
			scalarResults.PeakEVM = pResultsTemp->peakEVM;
			// For offset QPSK the native index runs at twice the symbol resolution, so it is
			// halved; for example, a native index of 7 is reported as 3.5.
			if( IsOffsetQPSK() )
			{
				scalarResults.PeakEVMIndex = (double)(pResultsTemp->peakEVMIndex) / 2.0;
			}
			else
			{
				scalarResults.PeakEVMIndex = (double)(pResultsTemp->peakEVMIndex);
			}
            scalarResults.RmsOffsetEVM = pResultsTemp->rmsOffsetEVM;
            scalarResults.PeakOffsetEVM = pResultsTemp->peakOffsetEVM;
            // Halved for offset QPSK for the same reason as PeakEVMIndex.
            if (IsOffsetQPSK())
            {
                scalarResults.PeakOffsetEVMIndex = (double)(pResultsTemp->peakOffsetEVMIndex) / 2.0;
            }
            else
            {
                scalarResults.PeakOffsetEVMIndex = (double)(pResultsTemp->peakOffsetEVMIndex);
            }
            scalarResults.RmsMag = pResultsTemp->rmsMag;
			scalarResults.PeakMag = pResultsTemp->peakMag;
			// Halved for offset QPSK so that all peak indices share one time scale.
			if( IsOffsetQPSK() )
			{
				scalarResults.PeakMagIndex = (double)(pResultsTemp->peakMagIndex) / 2.0;
			}
			else
			{
			    scalarResults.PeakMagIndex = (double)(pResultsTemp->peakMagIndex);
			}
			scalarResults.RmsPhase = pResultsTemp->rmsPhase;
			scalarResults.PeakPhase = pResultsTemp->peakPhase;
			// Halved for offset QPSK to match the other peak indices.
			if( IsOffsetQPSK() )
			{
				scalarResults.PeakPhaseIndex = (double)(pResultsTemp->peakPhaseIndex) / 2.0;
			}
			else
			{
			    scalarResults.PeakPhaseIndex = (double)(pResultsTemp->peakPhaseIndex);
			}
			scalarResults.Rho = pResultsTemp->rho;
			scalarResults.RmsMER = pResultsTemp->rmsMER;
			scalarResults.SyncPosition = pResultsTemp->syncPos;
			scalarResults.SyncPosition2 = pResultsTemp->syncPos2;
			scalarResults.SyncLength = m_syncWordLength;
			scalarResults.SyncAngle = pResultsTemp->syncAngle;
			scalarResults.PointsPerSymbol = m_samplesPerSymbol;
			scalarResults.RmsFreqError = pResultsTemp->rmsFreqError;
			scalarResults.PeakFreqError = pResultsTemp->peakFreqError;
			scalarResults.PeakFreqErrorIndex = pResultsTemp->peakFreqErrorIndex;
			scalarResults.FrequencyDeviation = pResultsTemp->freqDev;
			scalarResults.SymbolPeriod = pResultsTemp->symbolTime;
		} // GetScalarResults

		/// <summary>
		/// get symbol iq points at decoded symbol times
		/// </summary>
		/// <param name="iqOut"> in and out values </param>
		virtual public void GetIQAtResultPoints(IQArray iqOut)
		{
			// Copies the native buffer into the caller's array.
			Helper.CopyIQ32(&(GetResults()->dataSymbolsIQ), iqOut);
		}

		/// <summary>
		/// get symbol iq points at decoded symbol times
		/// </summary>
		/// <param name="iqOut"> in and out values </param>
		virtual public void GetRefIQAtResultPoints(IQArray iqOut)
		{
			Helper.CopyIQ32(&(GetResults()->refIQ), iqOut);
		}

		/// <summary>
		/// method to get EVM at each symbol time
		/// </summary>
		/// <param name="out">
		/// output values
		/// </param>
		virtual public void GetEVMAtSamples(FloatArray @out)
		{
			Helper.CopyFloat(&(GetResults()->evmAtSamples), @out);
		}

		/// <summary>
		/// method to get magnitude error at symbol time
		/// </summary>
		/// <param name="out">
		/// output values
		/// </param>
		virtual public void GetMagErrorAtSamples(FloatArray @out)
		{
			Helper.CopyFloat(&(GetResults()->magErrorAtSamples), @out);
		}

		/// <summary>
		/// method to get phase error at each sample
		/// </summary>
		/// <param name="out">
		/// output values
		/// </param>
		virtual public void GetPhaseErrorAtSamples(FloatArray @out)
		{
			Helper.CopyFloat(&(GetResults()->phaseErrorAtSamples), @out);
		}

		/// <summary>
		/// method to get decoded symbols
		/// </summary>
		/// <param name="symbolsOut">
		/// output values
		/// </param>
		virtual public void GetDecodedSymbols(ShortArray symbolsOut)
		{
			Helper.CopyShort(&(GetResults()->dataSymbolsDecoded), symbolsOut);
		}

		/// <summary>
		/// Method to get the offset from the beginning of the acquisition to the
		/// position of the detected sync word, at the time resolution of the acquisition.
		/// </summary>
		/// <remarks>
		/// This method returns the position of the sync word.
		/// Note that SignalAnalysis returns the position of the middle of the sync word.
		/// </remarks>
		/// <param name="secondary">Use the secondary sync time for GFSK</param>
		/// <returns>symbol offset in seconds</returns>
		virtual public double GetSymbolOffsetSeconds([MarshalAs(UnmanagedType.U1)] bool secondary)
		{
			// Uses the settings of the last successful demodulation, not the configured ones, so
			// that positions match the results.
			double symbolPos = GetResults()->symOffsetPos1;
			if( (m_usedModulationType == GPModulationType.Gfsk) && secondary )
			{
				// Either symbolPos or GetResults()->symOffsetPos2 may be first, depending on the sign of the frequency deviation
				double otherPos = GetResults()->symOffsetPos2;
				// The positions should differ approximately by an integral number of symbols.
				double symbolPeriod = 1 / (m_usedSymbolRate * m_usedSamplesPerSymbol);
				// Snaps the secondary position to a whole number of periods from the primary one.
				// For example, a 1.02 µs gap over 250 ns rounds to 4, giving an offset of 1.0 µs.
				int numSymbols = RSAMath.RoundInt((otherPos - symbolPos) / symbolPeriod);
				symbolPos = symbolPos + symbolPeriod * numSymbols;
			}

			// Analysis window start
			double startOffsetSeconds = m_analysisWindowStart * m_samplingInterval;
            // Subtract the offset from the acquisition start time to the analysis window start
            double symbolOffsetSeconds = symbolPos - startOffsetSeconds;
			return symbolOffsetSeconds;
		} // GetSymbolOffsetSeconds


		/// <summary>
		/// method to get phase at each sample
		/// </summary>
		/// <param name="out">
		/// output values
		/// </param>
		virtual public void GetPhaseAtResultPoints(FloatArray @out)
		{
			Helper.CopyFloat(&(GetResults()->phaseAtSamples), @out);
		}

		/// <summary>
		/// method to get phase at each sample
		/// </summary>
		/// <param name="out">
		/// output values
		/// </param>
		virtual public void GetPhaseAtSymbolMiddle(FloatArray @out)
		{
			Helper.CopyFloat(&(GetResults()->phaseAtMiddle), @out);
		}

		/// <summary>
		/// method to get frequency 
		/// </summary>
		/// <param name="out">
		/// output values
		/// </param>
		virtual public void GetFrequencyAtResultPoints(FloatArray @out)
		{
			Helper.CopyFloat(&(GetResults()->frequencyAtSamples), @out);
		}

		/// <summary>
		/// method to get frequency deviation statistics
		/// </summary>
		/// <param name="min">
		/// outpout values
		/// </param>
		/// <param name="max">
		/// output values
		/// </param>
		/// <param name="ave">
		/// output values
		/// </param>
		virtual public void GetFreqDevStat(FloatArray min, FloatArray max, FloatArray ave)
		{
		    Helper.CopyFloat(&(GetResults()->freqDevStatisticMin), min);
            Helper.CopyFloat(&(GetResults()->freqDevStatisticMax), max);
            Helper.CopyFloat(&(GetResults()->freqDevStatisticAve), ave);
		    // Validity flags are indexed in step with min, so they must hold at least min.Count
		    // entries.
		    ShortArray valid = new ShortArray();
            Helper.CopyShort(&(GetResults()->freqDevStatisticValid), valid);

            float temp;
            // The loop runs over min.Count; max and ave must be at least as long.
            int numElem = min.Count;
            for (int i = 0; i < numElem; ++i)
            {
                // Still need to check maximum values, because they can sometimes be lower than the minimum
                // values in some situations (i.e. in reverse-packet: reverse SW detected as primary SW)
                if (Math.Abs(max[i]) < Math.Abs(min[i]))
                {
                    temp = min[i];
                    min[i] = max[i];
                    max[i] = temp;
                }
                //In case any of the segments are invalid, the min/max/avg will not be used
                if (valid[i] == 0)
                {
                    min[i] = (float)ScalarResult.InvalidValue;
                    max[i] = (float)ScalarResult.InvalidValue;
                    ave[i] = (float)ScalarResult.InvalidValue;
                }
            }
        } // GetFreqDevStat

		/// <summary>
		/// Reads the FSK Symbol Timing Search flag that was used by the last successful extended
		/// online/offline GPDemodulate call since the most recent PrepareGenericPacket(Offline) call.
		/// This parameter will only affect results for FSK modulation.
		/// </summary>
		/// <returns>
		/// returns the flag whether FSK symbol timing search was used
		/// </returns>
		[return: MarshalAs(UnmanagedType.U1)]
		virtual public bool GetResultsFSKSymbolTimingSearch()
		{
			// Returns the flag used by the last successful demodulation, not the configured flag.
			return m_usedFSKSymbolTimingSearch;
		}

		/// <summary>
		/// Reads the FSK Frequency Deviation Auto/Manual flag that was used by the last successful
		/// extended online/offline GPDemodulate call since the most recent PrepareGenericPacket(Offline) call.
		/// This parameter will only affect results for FSK modulation.
		/// </summary>
		/// <returns>
		/// returns the flag whether FSK frequency deviation auto was used
		/// </returns>
		[return: MarshalAs(UnmanagedType.U1)]
		virtual public bool GetResultsFSKFrequencyDeviationAuto()
		{
			return m_usedFSKFrequencyDeviationAuto;
		}

		/// <summary>
		/// Reads the Symbol Rate that was used by the last successful extended online/offline
		/// GPDemodulate call since the most recent PrepareGenericPacket(Offline) call.
		/// </summary>
		/// <returns>
		/// returns the SymbolRate
		/// </returns>
		virtual public double GetResultsSymbolRate()
		{
			// Stays at 0 until a successful demodulation records a rate.
			return m_usedSymbolRate;
		}

		/// <summary>
		/// method to write to debug output
		/// </summary>
		private void DebugTrace(string s)
		{
			Debug.WriteLine(s);
		}

        /// <summary>
        /// Native release happens only when disposing is true.
        /// </summary>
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

        #region properties
		#endregion properties
	}
}
