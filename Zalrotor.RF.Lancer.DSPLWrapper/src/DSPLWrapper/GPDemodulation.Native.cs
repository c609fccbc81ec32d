/*
 * Wraps a native general-purpose demodulation engine. The Engine property creates the engine
 * handle and the complex input vector on first access, so any setter can be the first call, and
 * every setter writes through it. Some setters also keep a managed copy of their value. Analyze
 * copies these into the m_used fields only when it succeeds, so the result getters report the
 * settings the current results were made with, not later changes. The window-limit methods convert
 * symbol counts to samples at 1 / (samplingInterval * symbolRate) samples per symbol.
 * ReleaseNative frees the native objects.
 */
using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    /// The half of GPDemodulation that calls the DSPL GP demodulation engine: the settings, the
    /// analysis, the analysis window limits and the results block.
    /// </summary>
    unsafe public partial class GPDemodulation
    {
        /// <summary>
        /// Reading this property creates the native engine when none exists yet.
        /// </summary>
        DSPL.GPDemodEngine Engine
        {
            get
            {
                if (m_pDemod == null)
                {
                    m_pDemod = DSPL.GPDemodInterface.New();
                    m_cplxVector = DSPL.VecCplx32.New(0);
                }
                return DSPL.GPDemodInterface.Get(m_pDemod);
            }
        }

        /// <summary>
        /// The results block is allocated on first use and cleared to default. Reading it before
        /// any successful Analyze therefore gives zeros: GetSyncPosition returns 0.
        /// </summary>
        DSPL.GPDemodResults* GetResults()
        {
            if (m_pResults == null)
            {
                m_pResults = (DSPL.GPDemodResults*)DSPL.Allocate(sizeof(DSPL.GPDemodResults));
                *m_pResults = default(DSPL.GPDemodResults);
            }
            return m_pResults;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsOffsetQPSK()
        {
            // This tests m_usedModulationType, the type of the last successful Analyze, not the
            // type set now.
            return m_usedModulationType == GPModulationType.OQPSK || m_usedModulationType == GPModulationType.SOQPSK;
        }

        #region settings

        public void SetModulationType(GPModulationType modulationType)
        {
            // The type is rejected before anything is stored, so both the managed copy and the
            // engine keep the previous type.
            if (modulationType == GPModulationType.ArbLibrary)
            {
                throw DSPLWrapperException.NewException(new DSPL.DSPLException(DSPL.DSPLErrorCodeTag.ErrorInputParameters, "Modulation type not supported"));
            }
            m_modulationType = modulationType;
            // The cast goes by numeric value, so the members of GPModulationType and
            // DSPL.GPModulation must line up.
            Engine.Modulation = (DSPL.GPModulation)modulationType;
        }

        public void SetSamplingInterval(double samplingInterval)
        {
            m_samplingInterval = samplingInterval;
            Engine.SamplingInterval = samplingInterval;
        }

        public void SetSymbolRate(double symbolRate)
        {
            m_symbolRate = symbolRate;
            Engine.SymbolRate = symbolRate;
        }

        public void SetSamplesPerSymbol(int samplesPerSymbol)
        {
            m_samplesPerSymbol = samplesPerSymbol;
            Engine.PointsPerSymbol = samplesPerSymbol;
        }

        public void SetNofAnalysisSymbols(int symbols)
        {
            // No managed copy is kept, unlike the symbol rate and samples per symbol.
            Engine.Symbols = symbols;
        }

        public void SetAnalysisWindow(int start, int length)
        {
            // Only the start is stored, for GetArrayOffsetSeconds to convert to seconds.
            m_analysisWindowStart = start;
            Engine.WindowStart = start;
            Engine.WindowLength = length;
        }

        /// <summary>A null sync word switches the search off.</summary>
        public void SetSyncWord(ShortArray syncWord)
        {
            // A null or empty word gives length 0. The loop then never indexes syncWord, and the
            // engine receives null.
            m_syncWordLength = syncWord == null ? 0 : syncWord.Count;
            short[] word = new short[m_syncWordLength];
            for (int i = 0; i < word.Length; i++)
            {
                word[i] = syncWord[i];
            }
            Engine.SyncWord = word.Length > 0 ? word : null;
        }

        public void SetDifferentialCoding([MarshalAs(UnmanagedType.U1)] bool differential)
        {
            Engine.Differential = differential;
        }

        /// <summary>Manual: the frequency error is the one given (Hz), not measured.</summary>
        public void SetFrequencyError(GPFrequencyErrorType type, double frequencyError, double samplingFrequency)
        {
            Engine.ManualFrequency = type == GPFrequencyErrorType.Manual;
            // The frequency error is written in both modes; type only sets the manual flag.
            Engine.FrequencyError = frequencyError;
        }

        /// <summary>Burst detection level in dBm.</summary>
        public void SetBurstDetectionThreshold(float threshold)
        {
            Engine.BurstThreshold = threshold;
        }

        public void SetBurstDetectionMode(GPBurstMode mode)
        {
            // Every mode other than On turns burst detection off.
            Engine.BurstDetection = mode == GPBurstMode.On;
        }

        public void SetIQSwap([MarshalAs(UnmanagedType.U1)] bool swap)
        {
            Engine.SwapIQ = swap;
        }

        public void SetEVMReferenceType(GPEVMNormalization normalization)
        {
            // Every normalization other than RMSSymbolMagnitude clears the flag.
            Engine.RmsNormalization = normalization == GPEVMNormalization.RMSSymbolMagnitude;
        }

        public void SetFSKFrequencyDeviation([MarshalAs(UnmanagedType.U1)] bool auto, double deviation)
        {
            // This auto flag is copied into the results settings by Analyze. ManualDeviation also
            // decides whether GetRecommendedBW passes Deviation or 0.
            m_fskFrequencyDeviationAuto = auto;
            Engine.ManualDeviation = !auto;
            Engine.Deviation = deviation;
        }

        /// <summary>The engine always searches the FSK symbol timing; the flag is reported back with the results.</summary>
        public void SetFSKSymbolTimingSearch([MarshalAs(UnmanagedType.U1)] bool search)
        {
            // Nothing is sent to the engine; the value only reaches the m_used snapshot in
            // Analyze.
            m_fskSymbolTimingSearch = search;
        }

        public void SetCPMModulationIndex([MarshalAs(UnmanagedType.U1)] bool auto, GPCPMModulationIndex index)
        {
            Engine.ManualCpmIndex = !auto;
            // The index is written even in auto mode; ManualCpmIndex decides between the two.
            Engine.CpmIndex = (int)index;
        }

        /// <summary>The engine's result points sit at the symbol centres (its decision instants) whichever position is asked.</summary>
        public void SetSymbolPositionLocation(SymbolPositionType position)
        {
        }

        public void SetMeasurementFilter(GPFilterType filter, float parameter)
        {
            Engine.MeasFilter = (DSPL.GPFilter)filter;
            // Both filters share one FilterParameter, so the last setter wins.
            // SetMeasurementFilter(f, 0.35) followed by SetReferenceFilter(g, 0.5) leaves 0.5 for
            // both filters.
            Engine.FilterParameter = parameter;
        }

        public void SetReferenceFilter(GPFilterType filter, float parameter)
        {
            Engine.RefFilter = (DSPL.GPFilter)filter;
            // This overwrites the parameter the measurement filter set, as described above.
            Engine.FilterParameter = parameter;
        }

        public void SetUserMeasFilterParams(IQArray taps, double tapRate)
        {
            Engine.MeasTaps = ToComplex(taps);
            Engine.MeasTapRate = tapRate;
        }

        public void SetUserRefFilterParams(IQArray taps, double tapRate)
        {
            Engine.RefTaps = ToComplex(taps);
            Engine.RefTapRate = tapRate;
        }

        public void SetChannelFilter([MarshalAs(UnmanagedType.U1)] bool enable, double bandwidth)
        {
            Engine.ChannelFilter = enable;
            Engine.ChannelBandwidth = bandwidth;
        }

        public void SetDefaultMap(GPModulationType modulationType)
        {
            // The default comes from the type passed here, not from m_modulationType.
            Engine.Map = DSPL.GPDemodEngine.DefaultMap((DSPL.GPModulation)modulationType);
        }

        /// <summary>map[i] is the symbol value of constellation point (or FSK level) i.</summary>
        public void SetUserMap(GPModulationType modulationType, IntArray map)
        {
            // The map is copied element by element into a plain int array for the engine.
            int[] m = new int[map.Count];
            for (int i = 0; i < m.Length; i++)
            {
                m[i] = map[i];
            }
            Engine.Map = m;
        }

        public void SetIQAutoDumpEnable([MarshalAs(UnmanagedType.U1)] bool enable)
        {
            Engine.AutoDump = enable;
        }

        static System.Numerics.Complex[] ToComplex(IQArray iq)
        {
            System.Numerics.Complex[] c = new System.Numerics.Complex[iq.Count];
            for (int i = 0; i < c.Length; i++)
            {
                c[i] = new System.Numerics.Complex(iq[i].I, iq[i].Q);
            }
            return c;
        }

        #endregion

        #region analysis

        /// <summary>Demodulates the record; on success the settings become the ones the results were made with.</summary>
        public GPDDErrorCode Analyze(IQArray iq)
        {
            // Reading Engine here creates m_pDemod and m_cplxVector when this is the first call,
            // before the next lines use them.
            DSPL.GPDemodEngine engine = Engine;
            Helper.CopyIQ32(iq, m_cplxVector, 0, iq.Count);
            GPDDErrorCode code;
            try
            {
                // An engine failure reported as a code is returned as-is. A thrown exception is
                // rewrapped as a DSPLWrapperException.
                code = (GPDDErrorCode)DSPL.GPDemodInterface.Analyze(m_pDemod, m_cplxVector, GetResults());
            }
            catch (Exception e)
            {
                throw DSPLWrapperException.NewException(e);
            }
            // After a failed analysis the m_used values stay those of the last good one, so the
            // result getters keep matching the results block.
            if (code == GPDDErrorCode.DSPLSuccess)
            {
                m_usedModulationType = m_modulationType;
                m_usedFSKSymbolTimingSearch = m_fskSymbolTimingSearch;
                m_usedFSKFrequencyDeviationAuto = m_fskFrequencyDeviationAuto;
                m_usedSymbolRate = m_symbolRate;
                m_usedSamplesPerSymbol = m_samplesPerSymbol;
                m_usedSyncWordLength = m_syncWordLength;
                m_symbolRateTemp = m_symbolRate;
            }
            return code;
        }

        public void AbortAnalyze()
        {
            // This only sets the engine's abort flag; it does not wait for Analyze to stop.
            Engine.Abort = true;
        }

        /// <summary>Writes the settings and the last record to a file in the temporary folder.</summary>
        public void Dump()
        {
            Engine.Dump();
        }

        #endregion

        #region analysis window limits (samples)

        public int GetMinimumAnalysisWindowStart(double samplingInterval)
        {
            // Samples per symbol are 1 / (samplingInterval * SymbolRate); an interval of 1e-6 s
            // and 100e3 symbols/s give 10. This overload uses the engine's current filter and
            // rate.
            return DSPL.GPDemodEngine.GuardSamples(Engine.MeasFilter, 1 / (samplingInterval * Engine.SymbolRate));
        }

        public int GetMinimumAnalysisWindowStart(double samplingInterval, double symbolRate, GPFilterType measFilter, float filterParameter)
        {
            return DSPL.GPDemodEngine.GuardSamples((DSPL.GPFilter)measFilter, 1 / (samplingInterval * symbolRate));
        }

        public int GetMinimumAnalysisWindowLength(double samplingInterval, double symbolRate, GPModulationType modulationType)
        {
            // The symbol count times samples per symbol is rounded up. With 10 samples per symbol,
            // MinSymbols symbols need MinSymbols * 10 samples.
            return (int)Math.Ceiling(DSPL.GPDemodEngine.MinSymbols / (samplingInterval * symbolRate));
        }

        public int GetDefaultAnalysisWindowLength(double samplingInterval, double symbolRate, GPModulationType modulationType)
        {
            return (int)Math.Ceiling(DSPL.GPDemodEngine.DefaultSymbols / (samplingInterval * symbolRate));
        }

        public int GetMaximumAnalysisWindowLength(GPModulationType modulationType, double samplingInterval, double symbolRate, GPFilterType filter, float filterParameter, int pointsPerSymbol)
        {
            double sps = 1 / (samplingInterval * symbolRate);
            // The symbol span is capped at int.MaxValue / 2 so the int cast stays in range. Guard
            // samples for both ends are added afterwards.
            return (int)Math.Min(int.MaxValue / 2, Math.Ceiling(DSPL.GPDemodEngine.MaxSymbols * sps)) + 2 * DSPL.GPDemodEngine.GuardSamples((DSPL.GPFilter)filter, sps);
        }

        /// <summary>Largest symbol rate whose signal fits the span 1/samplingInterval.</summary>
        public double GetMaxSymbolRate(GPModulationType modulationType, double samplingInterval, GPFilterType filter, float filterParameter)
        {
            // The span 1/samplingInterval is divided by the occupied bandwidth at symbol rate 1,
            // with zero deviation. An interval of 1e-6 s and a value of 1.35 give about 740,741
            // symbols/s.
            return 1 / samplingInterval / DSPL.GPDemodEngine.OccupiedBW((DSPL.GPModulation)modulationType, 1, (DSPL.GPFilter)filter, filterParameter, 0);
        }

        public double GetRecommendedBW(GPModulationType modulationType, double symbolRate, GPFilterType filter, float filterParameter)
        {
            // A manual FSK deviation is included; in auto mode 0 is passed.
            return DSPL.GPDemodEngine.OccupiedBW((DSPL.GPModulation)modulationType, symbolRate, (DSPL.GPFilter)filter, filterParameter, Engine.ManualDeviation ? Engine.Deviation : 0);
        }

        #endregion

        #region results

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool GetIQAtResultPoints(IQArray iqOut, [MarshalAs(UnmanagedType.U1)] bool removedQOffset)
        {
            // Without Q offset removal, the call goes to the one-argument overload and always
            // reports true.
            if (!removedQOffset)
            {
                GetIQAtResultPoints(iqOut);
                return true;
            }
            // The m_pDemod check avoids creating an engine just for this query, so before any
            // analysis the method returns false.
            System.Numerics.Complex[] removed = m_pDemod == null ? null : Engine.QOffsetRemoved;
            // Only OQPSK and SOQPSK, taken from the last successful analysis, have a Q offset
            // removed array.
            if (!IsOffsetQPSK() || removed == null)
            {
                return false;
            }
            iqOut.Count = removed.Length;
            for (int i = 0; i < removed.Length; i++)
            {
                IQ v;
                v.I = (float)removed[i].Real;
                v.Q = (float)removed[i].Imaginary;
                iqOut[i] = v;
            }
            return true;
        }

        /// <summary>Time of the first result point from the analysis window start (the Q offset removed array starts there too).</summary>
        public virtual double GetArrayOffsetSeconds([MarshalAs(UnmanagedType.U1)] bool removedQOffset)
        {
            // The window start is converted from samples to seconds. Starting at 100 samples with
            // a 1e-6 s interval subtracts 100e-6 s from symOffsetPos1.
            return GetResults()->symOffsetPos1 - m_analysisWindowStart * m_samplingInterval;
        }

        public virtual GPCPMModulationIndex GetCPMModulationIndex()
        {
            // This is read live from the engine rather than from the m_used snapshot, and it
            // creates the engine when none exists.
            return (GPCPMModulationIndex)Engine.CpmIndexFound;
        }

        public virtual int GetSyncPosition()
        {
            return GetResults()->syncPos;
        }

        public virtual GPModulationType GetResultsModulationType()
        {
            // This returns the snapshot from the last successful Analyze, not the current setting.
            return m_usedModulationType;
        }

        #endregion

        void ReleaseNative()
        {
            // The flag makes repeat calls no-ops, so the native objects are deleted once.
            if (!m_disposed)
            {
                m_disposed = true;
                DSPL.Delete(m_pDemod);
                DSPL.GPDemodResults.Delete(m_pResults);
                DSPL.VecReal32.Delete(m_vectorOne);
                DSPL.VecReal32.Delete(m_vectorTwo);
                DSPL.VecCplx32.Delete(m_cplxVector);
                DSPL.VecInt16.Delete(m_intVector);
                m_pDemod = null;
                m_pResults = null;
            }
        }
    }
}
