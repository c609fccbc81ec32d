/*
 * Runs pulse analysis on the DSPL pulse train engine and turns its results into the plugin's
 * types. The Engine property creates the native engine and a reusable complex sample vector on
 * first use, and ReleaseNativeResources frees them. A run begins with NewAcquisition(first: true),
 * which resets the engine. Gulps of IQ data then alternate between AnalyzeIQData and
 * GetNextParameters until the latter stops returning Continue. FinishAnalysis then closes the run,
 * and the result getters read it. Sample interval, analysis window and pulse limit are also kept
 * here, because gulp planning and time conversion read them.
 */
using System;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// The half of Pls_Demodulation that calls the DSPL pulse train engine.
    /// </summary>
    public unsafe partial class Pls_Demodulation
    {
        /// <summary>
        /// Start and sample count of the last analyzed gulp, set by AnalyzeIQData and used by
        /// GetNextParameters to place the next gulp and detect the end of the data.
        /// </summary>
        long m_gulpStart;
        int m_gulpLength;

        DSPL.PulseEngine Engine
        {
            get
            {
                // The first access creates the engine and an empty complex vector, and leaves the
                // pulse limit unbounded until SetMaxNofPulses sets it.
                if (m_pDemod == null)
                {
                    m_pDemod = DSPL.PulseTrain.New();
                    m_cplxVector = DSPL.VecCplx32.New(0);
                    m_maxNumPulses = int.MaxValue;
                }
                // Each call wraps the same native object, so every setter and query acts on one
                // engine.
                return DSPL.Engine<DSPL.PulseEngine>(m_pDemod);
            }
        }

        /// <summary>Samples kept at each edge of a gulp for the measurement filter to settle.</summary>
        public int MinOffset()
        {
            return Engine.MinOffset;
        }

        /// <summary>The largest gulp the engine takes at once.</summary>
        public int GetMaxSamples()
        {
            // That is 1,048,576 samples; GetNextParameters never plans a longer gulp.
            return 1 << 20;
        }

        public int CumulativeNumberOfPulses
        {
            // Counts every pulse found since the last reset, across all gulps.
            get { return Engine.Pulses.Count; }
        }

        public int NumberOfPulsesInFragment
        {
            // Only the pulses that the most recent gulp added.
            get { return Engine.NewPulses; }
        }

        /// <summary>Acquisition bandwidth the filter needs: the Gaussian filter is down 40 dB at 1.82 times its bandwidth.</summary>
        public float GetRecommendedBW(PulseFilterType filterType, float filterBW)
        {
            // The factor sqrt(2·ln100/ln2) is about 3.645, so a 10 MHz Gaussian filter needs about
            // 36.45 MHz of acquisition bandwidth; other filter types pass the bandwidth through
            // unchanged.
            return filterType == PulseFilterType.PULSE_GAUSSIAN ? (float)(filterBW * Math.Sqrt(2 * Math.Log(100) / Math.Log(2))) : filterBW;
        }

        /// <summary>Widest filter bandwidth an acquisition bandwidth allows.</summary>
        public float GetRecommendedFilterBW(PulseFilterType filterType, float acquisitionBW)
        {
            // The inverse of GetRecommendedBW: 36.45 MHz of acquisition bandwidth allows a
            // Gaussian filter of about 10 MHz.
            return filterType == PulseFilterType.PULSE_GAUSSIAN ? (float)(acquisitionBW / Math.Sqrt(2 * Math.Log(100) / Math.Log(2))) : acquisitionBW;
        }

        public void SetSamplingRate(double samplingRate)
        {
            // The rate is also kept as decimal and as an interval in seconds; at 100 MS/s the
            // interval is 10 ns, which GetSinglePulseResults uses to scale sample offsets to time.
            m_sampleRate = (decimal)samplingRate;
            m_sampleInterval = 1.0 / samplingRate;
            Engine.Fs = samplingRate;
        }

        public void SetDetectionThresholdIndBc(float threshold) { Engine.ThresholdDbc = threshold; }

        public void SetMaxDipTimeInSec(float seconds) { Engine.MaxDip = seconds; }

        public void SetMeasurementFilter(PulseFilterType filterType, float filterBW)
        {
            // Any filter type other than Gaussian clears the engine's Gaussian flag.
            Engine.Gaussian = filterType == PulseFilterType.PULSE_GAUSSIAN;
            Engine.FilterBW = filterBW;
        }

        public void SetManualFrequencyErrorMode(bool manual) { Engine.ManualFreqMode = manual; }

        public void SetManualFrequencyError(float frequency) { Engine.ManualFreq = frequency; }

        /// <summary>
        /// Only linear FM turns chirp handling on; every other carrier type turns it off.
        /// </summary>
        public void SetCarrierType(PulseCarrierType carrierType) { Engine.Chirp = carrierType == PulseCarrierType.LINEAR_FM; }

        /// <summary>
        /// Only SQUARE makes the engine report levels as power; Watts reads this flag to decide how
        /// to convert.
        /// </summary>
        public void Set50percentUnit(PulseIntensityMode mode) { Engine.PowerLevels = mode == PulseIntensityMode.SQUARE; }

        public void SetHighLevelRatio(float ratio) { Engine.High = ratio; }

        public void SetLowLevelRatio(float ratio) { Engine.Low = ratio; }

        public void SetMaxReferenceMode(PulseReferenceMode mode)
        {
            m_100percentRefMode = mode;
            // Only AVERAGE sets the average reference; any other mode clears it, while the mode
            // itself is kept locally.
            Engine.AverageReference = mode == PulseReferenceMode.AVERAGE;
        }

        public void SetMaxNofPulses(int maxPulses)
        {
            m_maxNumPulses = maxPulses;
            // The local copy lets GetNextParameters return MaxPulsesReached once the engine's
            // count reaches it.
            Engine.MaxPulses = maxPulses;
        }

        public void SetPPPTimeOffset(float seconds) { Engine.PppOffset = seconds; }

        public void SetChirpSlope(bool manual, double slope)
        {
            Engine.ManualChirp = manual;
            Engine.ChirpSlopeSet = slope;
        }

        public void SetIPRAmpCorrection(bool enable) { Engine.IprAmpCorrection = enable; }

        public void SetIPRKeepOutTime(float seconds) { Engine.IprKeepOut = seconds; }

        public void SetPhaseFreqTimings(float refLevel, float startOffset, float absoluteLength, float relativeLength, bool absolute)
        {
            DSPL.PulseEngine e = Engine;
            // All five timing values go to the engine together; the other two timing setters
            // follow the same pattern.
            e.FreqRef = refLevel; e.FreqStart = startOffset; e.FreqAbs = absoluteLength; e.FreqRel = relativeLength; e.FreqAbsolute = absolute;
        }

        public void SetOvershootTimings(float refLevel, float startOffset, float absoluteLength, float relativeLength, bool absolute)
        {
            DSPL.PulseEngine e = Engine;
            e.OverRef = refLevel; e.OverStart = startOffset; e.OverAbs = absoluteLength; e.OverRel = relativeLength; e.OverAbsolute = absolute;
        }

        public void SetImpulseResponseTimings(float refLevel, float startOffset, float absoluteLength, float relativeLength, bool absolute)
        {
            DSPL.PulseEngine e = Engine;
            e.IprRef = refLevel; e.IprStart = startOffset; e.IprAbs = absoluteLength; e.IprRel = relativeLength; e.IprAbsolute = absolute;
        }

        public void SetRippleMeasurePortion(float portion) { Engine.RipplePortion = portion; }

        public void SetAnalysisWindow(int start, int length)
        {
            // Window start and length are in samples within the gulp; AnalyzeIQData passes them to
            // the engine, and GetNextParameters uses them to place the next gulp.
            m_winStart = start;
            m_winLength = length;
        }

        /// <summary>Starts a new analysis on the first record; later records add to it.</summary>
        public void NewAcquisition(TimeStamp timestamp, bool first)
        {
            // Later records leave the engine untouched, so pulses and statistics keep accumulating
            // across records.
            if (first)
            {
                Engine.Reset();
                m_analysisFinished = false;
            }
        }

        public void AbortAnalyze()
        {
            // Before the engine exists there is nothing to abort, and this check avoids creating
            // one.
            if (m_pDemod != null)
            {
                Engine.Abort = true;
            }
        }

        /// <summary>Analyzes one gulp; gulpStart is its first sample in the analysis time base.</summary>
        public DSPLErrorCode AnalyzeIQData(IQArray iq, long gulpStart)
        {
            DSPL.PulseEngine e = Engine;
            // The whole gulp is copied into the reused complex vector before the engine sees it.
            Helper.CopyIQ32(iq, m_cplxVector, 0, iq.Count);
            m_gulpStart = gulpStart;
            m_gulpLength = iq.Count;
            bool found = e.Analyze(m_cplxVector, gulpStart, m_winStart, m_winLength);
            // An error is returned only when this gulp found nothing and the run has no pulses
            // yet; a gulp without pulses after earlier finds still succeeds.
            return !found && e.Pulses.Count == 0 ? DSPLErrorCode.ErrorPulseAmbiguousPulseTrain : DSPLErrorCode.DSPLSuccess;
        }

        /// <summary>The next gulp: it starts before a pulse the last one cut, else where its window ended; limit is the end of the data.</summary>
        public NextFragmentStatus GetNextParameters(out long gulpStart, out int gulpSamples, out int windowStart, out int windowLength, long limit)
        {
            int offset = MinOffset();
            // The engine's NextStart is used only when it lies past the current gulp start.
            // Otherwise the next gulp is placed so its window begins where this window ended. With
            // gulp 0, window start 1000, length 1,046,576 and offset 1000, the next gulp starts at
            // 1,046,576, and its window starts at 1,047,576, the old window's end.
            gulpStart = Engine.NextStart > m_gulpStart ? Engine.NextStart : m_gulpStart + m_winStart + m_winLength - offset;
            // A gulp is at most 2^20 samples and never runs past limit.
            gulpSamples = (int)Math.Min(GetMaxSamples(), limit - gulpStart);
            windowStart = offset;
            // Offset samples are trimmed from each end: a 1,048,576-sample gulp with offset 1000
            // leaves a window of 1,046,576 samples.
            windowLength = gulpSamples - 2 * offset;
            // The pulse limit is checked before the end of the data, so reaching both reports
            // MaxPulsesReached.
            if (Engine.Pulses.Count >= m_maxNumPulses)
            {
                return NextFragmentStatus.MaxPulsesReached;
            }
            // Stops when the last gulp already reached limit, or when the remaining data is too
            // short to leave a window after trimming both edges.
            if (m_gulpStart + m_gulpLength >= limit || windowLength <= 0)
            {
                return NextFragmentStatus.InsufficientData;
            }
            return NextFragmentStatus.Continue;
        }

        /// <summary>Ends the analysis; positions are then given against referenceOffset (samples).</summary>
        public void FinishAnalysis(long referenceOffset)
        {
            // Later position conversions measure against this reference.
            m_analysisReferenceSamples = referenceOffset;
            Engine.Finish();
            m_analysisFinished = true;
        }

        /// <summary>The last gulp's intensity (power, W), one value per sample.</summary>
        public void GetIntensityVector(FloatArray vector, UIntArray positions)
        {
            // Positions are just the indices 0 to n−1 within the last gulp, one per intensity
            // value.
            float[] v = Engine.Intensity;
            vector.Count = v.Length;
            positions.Count = v.Length;
            for (int k = 0; k < v.Length; k++)
            {
                vector[k] = v[k];
                positions[k] = (uint)k;
            }
        }

        public void GetVector(PulseVectors which, int pulseNumber, FloatArray vector)
        {
            // A null vector or a pulse number past the engine's count leaves the vector unchanged.
            if (vector == null || pulseNumber >= Engine.Pulses.Count)
            {
                return;
            }
            DSPL.PulseResult p = Engine.Pulses[pulseNumber];
            // Any kind other than the four named ones falls through to the impulse response
            // vector.
            float[] v = which == PulseVectors.FreqDeviation ? p.FreqDevV : which == PulseVectors.PhaseDeviation ? p.PhaseDevV
                : which == PulseVectors.FreqError ? p.FreqErrV : which == PulseVectors.PhaseError ? p.PhaseErrV : p.IprV;
            vector.Count = v.Length;
            for (int k = 0; k < v.Length; k++)
            {
                vector[k] = v[k];
            }
        }

        DSPL.SinglePulse* GetSglResults(int plsNo)
        {
            // Points at entry plsNo of the engine's raw single-pulse array.
            return Engine.Raw + plsNo;
        }

        PulseValueStatus MapStatus(bool valid, bool incomplete)
        {
            // Incomplete takes precedence: an incomplete value reports Incomplete even when it is
            // also valid.
            return incomplete ? PulseValueStatus.Incomplete : valid ? PulseValueStatus.Valid : PulseValueStatus.Invalid;
        }

        PulseValueStatus MapStatus(DSPL.SinglePulseResultStateTag status, bool incomplete)
        {
            // An Incomplete tag maps to Incomplete, and only the Valid tag maps to Valid; any
            // other tag gives Invalid.
            return MapStatus(status == DSPL.SinglePulseResultStateTag.Valid, incomplete || status == DSPL.SinglePulseResultStateTag.Incomplete);
        }

        static void CopyFFTArrayResult(DSPL.VecReal32* fft, FloatArray arrayResult, int count)
        {
            // Copies count values, or fewer if the FFT vector is shorter.
            int n = Math.Min(count, fft->Length);
            arrayResult.Count = n;
            for (int k = 0; k < n; k++)
            {
                arrayResult[k] = fft->Data[k];
            }
        }

        /// <summary>Power of an intensity level (the engine's levels are watts or peak volts).</summary>
        float Watts(double level)
        {
            // With power levels the value is already in watts; otherwise it is treated as a peak
            // voltage and converted as V²/(2R).
            return (float)(Engine.PowerLevels ? level : level * level / (2 * DSPL.R));
        }

        void Scalar(ref PulseScalarValue val, DSPL.PulseResult p, DSPL.PulseValue v, UnitsType units)
        {
            // Value and status come from p.V and p.S at the same PulseValue index.
            SetScalar(ref val, p.V[(int)v], units, p.S[(int)v]);
        }

        /// <summary>Details (times in seconds against the analysis reference, levels in W) and scalar results of one pulse.</summary>
        public void GetSinglePulseResults(int plsNo, long fragmentOffset, ref PulseDetails d, ref PulseScalars s)
        {
            DSPL.PulseResult p = Engine.Pulses[plsNo];
            // Converts an engine sample position to seconds: it subtracts the pulse's first index,
            // then passes the offset to CalcPositionSeconds with the fragment offset and pulse
            // number.
            Func<double, double> at = x => CalcPositionSeconds(fragmentOffset, (float)(x - p.First), plsNo);
            bool lv = p.LevelsValid, fv = p.FreqValid;
            // rise and fall scale the measured edge span to the full 0 to 100 percent span. With
            // High 0.9, Low 0.1, RiseL 100 and RiseH 180, rise is 80 / 0.8 = 100 samples.
            double hl = Engine.High - Engine.Low, rise = (p.RiseH - p.RiseL) / hl, fall = (p.FallL - p.FallH) / hl;
            d.RiseIndex = p.First;
            d.FallIndex = p.Last;
            // The rise line is extended to 0 and 100 percent. In that example XBaseRise is at 100
            // − 0.1·100 = 90, and XRiseTop is at 180 + 0.1·100 = 190.
            d.XBaseRise = at(p.RiseL - Engine.Low * rise);
            d.XRiseTop = at(p.RiseH + (1 - Engine.High) * rise);
            // The fall edge is extended the same way: the top point lies before FallH and the base
            // point lies after FallL.
            d.XTopFall = at(p.FallH - (1 - Engine.High) * fall);
            d.XFallBase = at(p.FallL + Engine.Low * fall);
            // Base points sit at zero level, and the top points take the fitted start and end
            // levels in watts.
            d.YBaseRise = d.YFallBase = 0;
            d.YRiseTop = Watts(p.FitStart);
            d.YTopFall = Watts(p.FitEnd);
            // Every marker derived from the levels shares one status, taken from LevelsValid.
            d.LinesAndIntersectionsValid = d.Rise50percentValid = d.Fall50percentValid = d.XRiseValid = d.XFallValid = MapStatus(lv, false);
            d.Rise50percent = at(p.Rise50);
            d.Fall50percent = at(p.Fall50);
            d.XRiseL = at(p.RiseL);
            d.XRiseH = at(p.RiseH);
            d.XFallL = at(p.FallL);
            d.XFallH = at(p.FallH);
            d.XPeak = at(p.XPeak);
            // The peak position is always reported valid.
            d.XPeakValid = PulseValueStatus.Valid;
            d.XPhase = at(p.XPhase);
            d.XPhaseValid = d.FreqDeviationValid = d.PhaseDeviationValid = d.FreqErrorValid = d.PhaseErrorValid = MapStatus(fv, false);
            d.FreqPhaseStartTime = d.FreqPhaseVectorsStartTime = at(p.FreqStart);
            d.FreqPhaseEndTime = at(p.FreqEnd);
            d.PosFreqDeviation = (float)p.PosFreqDev;
            d.NegFreqDeviation = (float)p.NegFreqDev;
            d.PosPhaseDeviation = (float)p.PosPhaseDev;
            d.NegPhaseDeviation = (float)p.NegPhaseDev;
            d.PosFreqError = (float)p.PosFreqErr;
            d.XPosFreqError = at(p.XPosFreqErr);
            d.NegFreqError = (float)p.NegFreqErr;
            d.XNegFreqError = at(p.XNegFreqErr);
            d.RMSFreqError = p.V[(int)DSPL.PulseValue.RmsFreqErr];
            d.PosPhaseError = (float)p.PosPhaseErr;
            d.XPosPhaseError = at(p.XPosPhaseErr);
            d.NegPhaseError = (float)p.NegPhaseErr;
            d.XNegPhaseError = at(p.XNegPhaseErr);
            d.RMSPhaseError = p.V[(int)DSPL.PulseValue.RmsPhaseErr];
            // Ripple and overshoot levels are converted as voltages with V²/(2R) directly, not
            // through Watts.
            d.RippleU = (float)(p.RippleU * p.RippleU / (2 * DSPL.R));
            d.RippleL = (float)(p.RippleL * p.RippleL / (2 * DSPL.R));
            d.xRippleU = at(p.XRippleU);
            d.xRippleL = at(p.XRippleL);
            d.RippleValid = MapStatus(p.S[(int)DSPL.PulseValue.RippleV], false);
            // The overshoot position stays a sample offset from the pulse's first index, not
            // seconds.
            d.XOvershootOffsetIndex = (float)(p.XOvershoot - p.First);
            d.YOvershoot = (float)(p.YOvershoot * p.YOvershoot / (2 * DSPL.R));
            d.OvershootValid = MapStatus(p.S[(int)DSPL.PulseValue.OvershootV], false);
            // Mainlobe and sidelobe positions are scaled from samples to seconds by the sample
            // interval.
            d.XMainlobe = (float)(p.XMainlobe * m_sampleInterval);
            d.YMainlobe = (float)p.YMainlobe;
            d.XPosPeakSidelobe = (float)(p.XSidelobe * m_sampleInterval);
            // The impulse response trace starts half its length before zero. For 101 points at 10
            // ns, −(100)/2 = −50 samples gives −500 ns; the integer division truncates toward zero
            // for even lengths.
            d.XTraceStart = (float)(-(p.IprV.Length - 1) / 2 * m_sampleInterval);
            d.EstimatedChirpLength = (float)p.ChirpLength;
            d.ImpulseResponseValid = MapStatus(p.IprValid, false);
            // The pulse-width reference levels are half the left and right references, converted
            // to watts.
            d.RefLevelForPulthWidthRise = Watts(0.5 * p.Left);
            d.RefLevelForPulthWidthFall = Watts(0.5 * p.Right);
            d.RefLevelsForPulseWidthValid = MapStatus(lv, false);

            Scalar(ref s.OnAmplitude, p, DSPL.PulseValue.AvgOn, UnitsType.W);
            Scalar(ref s.PeakAmplitude, p, DSPL.PulseValue.Peak, UnitsType.W);
            Scalar(ref s.AverageTXAmplitude, p, DSPL.PulseValue.AvgTx, UnitsType.W);
            Scalar(ref s.DutyCycle, p, DSPL.PulseValue.DutyRatio, UnitsType.None);
            Scalar(ref s.DutyCyclePct, p, DSPL.PulseValue.DutyPct, UnitsType.Percent);
            Scalar(ref s.PulseWidthTime, p, DSPL.PulseValue.Width, UnitsType.s);
            Scalar(ref s.RepetitionRate, p, DSPL.PulseValue.RepRate, UnitsType.Hz);
            Scalar(ref s.RepetitionInt, p, DSPL.PulseValue.RepInt, UnitsType.s);
            Scalar(ref s.RiseTime, p, DSPL.PulseValue.Rise, UnitsType.s);
            Scalar(ref s.FallTime, p, DSPL.PulseValue.Fall, UnitsType.s);
            Scalar(ref s.TopRippleV, p, DSPL.PulseValue.RippleV, UnitsType.Percent);
            Scalar(ref s.TopRippleW, p, DSPL.PulseValue.RippleW, UnitsType.Percent);
            Scalar(ref s.TopRippleDB, p, DSPL.PulseValue.RippleDB, UnitsType.dB);
            Scalar(ref s.Droop, p, DSPL.PulseValue.Droop, UnitsType.Percent);
            Scalar(ref s.DroopDB, p, DSPL.PulseValue.DroopDB, UnitsType.dB);
            Scalar(ref s.OvershootV, p, DSPL.PulseValue.OvershootV, UnitsType.Percent);
            Scalar(ref s.OvershootW, p, DSPL.PulseValue.OvershootW, UnitsType.Percent);
            Scalar(ref s.OvershootDB, p, DSPL.PulseValue.OvershootDB, UnitsType.dB);
            Scalar(ref s.PulseToPulseCarrierPhase, p, DSPL.PulseValue.PpPhase, UnitsType.deg);
            Scalar(ref s.PulseToPulseCarrierFreq, p, DSPL.PulseValue.PpFreq, UnitsType.Hz);
            Scalar(ref s.RMSFreqErr, p, DSPL.PulseValue.RmsFreqErr, UnitsType.Hz);
            Scalar(ref s.PkFreqErr, p, DSPL.PulseValue.PkFreqErr, UnitsType.Hz);
            Scalar(ref s.RMSPhaseErr, p, DSPL.PulseValue.RmsPhaseErr, UnitsType.deg);
            Scalar(ref s.PkPhaseErr, p, DSPL.PulseValue.PkPhaseErr, UnitsType.deg);
            Scalar(ref s.FreqDeviation, p, DSPL.PulseValue.FreqDev, UnitsType.Hz);
            Scalar(ref s.PhaseDeviation, p, DSPL.PulseValue.PhaseDev, UnitsType.deg);
            Scalar(ref s.SidelobeLevel, p, DSPL.PulseValue.IprLevel, UnitsType.dB);
            Scalar(ref s.SidelobeOffsetTime, p, DSPL.PulseValue.IprOffset, UnitsType.s);
            // Time is the 50 percent rise position in seconds rather than an engine value, but it
            // keeps the engine's Time status.
            SetScalar(ref s.Time, at(p.Rise50), UnitsType.s, p.S[(int)DSPL.PulseValue.Time]);
        }

        /// <summary>
        /// Flat triples of result type, engine value and units; SetTrainPulseResults steps by 3 and
        /// casts by position, so every entry must keep that order.
        /// </summary>
        static readonly object[] s_trainResults =
        {
            PulseResultType.AvgON, DSPL.PulseValue.AvgOn, UnitsType.W, PulseResultType.PkPower, DSPL.PulseValue.Peak, UnitsType.W,
            PulseResultType.AvgTx, DSPL.PulseValue.AvgTx, UnitsType.W, PulseResultType.Width, DSPL.PulseValue.Width, UnitsType.s,
            PulseResultType.Rise, DSPL.PulseValue.Rise, UnitsType.s, PulseResultType.Fall, DSPL.PulseValue.Fall, UnitsType.s,
            PulseResultType.RepInt, DSPL.PulseValue.RepInt, UnitsType.s, PulseResultType.RepRate, DSPL.PulseValue.RepRate, UnitsType.Hz,
            PulseResultType.DutyPct, DSPL.PulseValue.DutyPct, UnitsType.Percent, PulseResultType.DutyRatio, DSPL.PulseValue.DutyRatio, UnitsType.None,
            PulseResultType.RippleDB, DSPL.PulseValue.RippleDB, UnitsType.dB, PulseResultType.Droop, DSPL.PulseValue.Droop, UnitsType.Percent,
            PulseResultType.DroopDB, DSPL.PulseValue.DroopDB, UnitsType.dB, PulseResultType.OvershootDB, DSPL.PulseValue.OvershootDB, UnitsType.dB,
            PulseResultType.PpPhase, DSPL.PulseValue.PpPhase, UnitsType.deg, PulseResultType.PpFreq, DSPL.PulseValue.PpFreq, UnitsType.Hz,
            PulseResultType.RMSFreqErr, DSPL.PulseValue.RmsFreqErr, UnitsType.Hz, PulseResultType.PkFreqErr, DSPL.PulseValue.PkFreqErr, UnitsType.Hz,
            PulseResultType.RMSPhaseErr, DSPL.PulseValue.RmsPhaseErr, UnitsType.deg, PulseResultType.PkPhaseErr, DSPL.PulseValue.PkPhaseErr, UnitsType.deg,
            PulseResultType.FreqDev, DSPL.PulseValue.FreqDev, UnitsType.Hz, PulseResultType.PhaseDev, DSPL.PulseValue.PhaseDev, UnitsType.deg,
            PulseResultType.IPRSidelobeAmplitude, DSPL.PulseValue.IprLevel, UnitsType.dB, PulseResultType.IPRSidelobeOffsetTime, DSPL.PulseValue.IprOffset, UnitsType.s,
        };

        /// <summary>Train statistics (min, max, mean of each result over the pulses) with the FFT of each trend, frequency error, chirp slope, pulse count and threshold.</summary>
        public void SetTrainPulseResults(IPulseTrainResultsInternal train, AcquisitionTimeSpan timeSpan)
        {
            DSPL.PulseEngine e = Engine;
            // One FFT vector is reused for every Statistics call and deleted once all statistics
            // are read.
            DSPL.VecReal32* fft = DSPL.VecReal32.New(0);
            // The average repetition rate is computed once and passed with every statistic.
            float min, max, avg, rate = e.AverageRepRate();
            int count;
            for (int i = 0; i < s_trainResults.Length; i += 3)
            {
                count = e.Statistics((DSPL.PulseValue)s_trainResults[i + 1], out min, out max, out avg, fft);
                // The validity flag passed is count > 1, so a statistic from a single pulse is
                // marked not valid.
                SetStatisticsResults(train, (PulseResultType)s_trainResults[i], timeSpan, (UnitsType)s_trainResults[i + 2], min, max, avg, count > 1, fft, count, rate);
            }
            // Ripple and overshoot are done outside the table, once in voltage and once in power
            // percentage terms.
            foreach (UnitsType units in new[] { UnitsType.V, UnitsType.W })
            {
                count = e.Statistics(units == UnitsType.V ? DSPL.PulseValue.RippleV : DSPL.PulseValue.RippleW, out min, out max, out avg, fft);
                SetStatisticsResultsRipple(train, timeSpan, UnitsType.Percent, units, min, max, avg, count > 1, fft, count, rate);
                count = e.Statistics(units == UnitsType.V ? DSPL.PulseValue.OvershootV : DSPL.PulseValue.OvershootW, out min, out max, out avg, fft);
                SetStatisticsResultsOvershoot(train, timeSpan, UnitsType.Percent, units, min, max, avg, count > 1, fft, count, rate);
            }
            DSPL.VecReal32.Delete(fft);
            // Validity goes in as 1 or 0 from the engine's flags.
            SetScalarResult(train.FrequencyError, timeSpan, (float)e.FrequencyError, UnitsType.Hz, e.FrequencyErrorValid ? 1 : 0);
            SetScalarResult(train.EstimatedChirpSlope, timeSpan, (float)e.EstimatedChirpSlope, UnitsType.None, e.ChirpSlopeValid ? 1 : 0);
            train.CumulativeNofPulses.SetValue(e.Pulses.Count, timeSpan, UnitsType.None);
            // The detection threshold is always marked valid.
            SetScalarResult(train.OnThreshold, timeSpan, (float)e.ThresholdW, UnitsType.W, 1);
        }

        void ReleaseNativeResources()
        {
            // m_disposed makes repeated calls do nothing.
            if (!m_disposed)
            {
                m_disposed = true;
                if (m_pDemod != null)
                {
                    // The engine's own resources are freed before the engine object itself is
                    // deleted.
                    Engine.Free();
                }
                DSPL.Delete(m_pDemod);
                DSPL.VecCplx32.Delete(m_cplxVector);
                // Cleared so that AbortAnalyze's null check sees no engine.
                m_pDemod = null;
                m_cplxVector = null;
            }
        }
    }
}
