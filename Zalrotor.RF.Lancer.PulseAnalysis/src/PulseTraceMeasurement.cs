/*
 * Pulse-trace measurement that turns the selected pulse of a shared pulse analysis into a
 * displayed intensity waveform with a computed time window. ProcessResults and ReprocessResults
 * both run InternalProcessResults. It reads per-pulse details for the current result type and
 * derives a start, length and horizontal origin through GetRiseFallValues, GetFreqPhaseValues or
 * GetImpulseResponseValues. It then publishes the trace, status conditions and scale settings in
 * one database transaction. Parameter notifications only set m_reprocessNeeded, and Setup consumes
 * it after recording whether the result type or full-scale type changed, so the next valid trace
 * can force auto-scaling. CreateCells reads the pulse measurement and notify helper that
 * Initialize assigns.
 */
namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    using System;
    using Zalrotor.RF.RSA.Shared;
    using Zalrotor.RF.RSA.Server;
    using Zalrotor.RF.Lancer.PluginsShared;
    /// <summary>
    /// MeasurementStatusFlags:	1001, 1006, 1038, 1039
    /// </summary>
    public class PulseTraceMeasurement : PulseMeasurementBase, IPulseTraceMeasurement
    {
        internal static string MeasId { get { return sm_measurementId; } }
        #region work around for MeasurementBase
        /// <summary>
        /// Static identity shared by all instances: the id, the supported source settings and the
        /// view information, all built once in the static constructor.
        /// </summary>
        private static string sm_measurementId;
        private static Type[] sm_supportSources;
        private static MeasurementViewInformation sm_info;
        static PulseTraceMeasurement()
        {
            #region "work around for MeasurementBase"
            sm_measurementId = "pulsetrace";
            sm_supportSources = new[] { typeof(Sources.IRFInputSourceSettings) };
            #endregion

            System.Drawing.Icon icon;
            #region "Retrieve the view information from the assembly resource files"
            icon = GetIcon(typeof(PulseTraceView), "Zalrotor.RF.Lancer.PulseAnalysis.Measurements.PulseTrace.HI.pulsetrace.ico");
            #endregion

            sm_info = new MeasurementViewInformation(
                sm_measurementId,
                0,
                "Pulse Trace",
                icon,
                false);
        }
        internal static MeasurementViewInformation Information { get { return sm_info; } }
        #endregion
        #region "Public Setting/Result Cells"
        public IPulseTraceParameters Parameters { get { return m_cells.ParameterCells; } }
        public IPulseTraceResults Results { get { return m_cells.ResultCells; } }
        /// <summary>
        /// True only when the pulse measurement's filter is NoFilterMaxBW. Any other filter reports
        /// the trace as disabled.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return m_pulseMeasurement.Parameters.MeasurementFilter.Value ==
                    PulseMeasurementFilter.NoFilterMaxBW;
            }
        }
        #endregion

        public override void ClearResults()
        {
            base.ClearResults();
            // Processing NoResults publishes no trace, but it still reports the four status
            // conditions as false and refreshes TraceResultType and ZeroBasedTracePulseNumber.
            // Nothing happens if there is no pulse measurement or the current record is skipped.
            InternalProcessResults(ProcessDataResult.NoResults, false);
        }

        #region "Initialization code"
        public PulseTraceMeasurement(IRSASystem system)
            : base(system)
        {
            m_system = system;
            // The waveform is allocated once and refilled in place by GetIntensityWaveform on each
            // record. Its y values are in dBm.
            m_waveform = new ExplicitXWaveform(0, false);
            m_waveform.YUnitsInternal = UnitsType.dBm;
        }

        public override void Initialize(IAnalysis analysis)
        {
            // Implementation is cast with as, so m_pulseMeasurement is null when it is not a
            // PulseMeasurement. InternalProcessResults and EnteringStoppedState check for that
            // null.
            m_pulseMeasurement = Implementation as PulseMeasurement;
            // The helper is created and registered for disposal before base.Initialize, because
            // CreateCells adds further subscriptions to it.
            MakeDisposable(m_notifyHelper = new IsdbNotifyHelper());

            m_pulseParameters = MeasurementsFactory.GetPulseParameters(analysis);
            base.Initialize(analysis);
            // Changing the result type or the selected pulse only marks a reprocess, and the
            // recomputation itself happens in the next Setup.
            m_notifyHelper.Add(m_pulseParameters.ResultType, ParamsForResultChanged);
            m_notifyHelper.Add(m_pulseParameters.ZeroBasedPulseNumber, ParamsForResultChanged);
            m_notifyHelper.Initialize();
        }

        protected override void CreateCells(
            Zalrotor.RF.RSA.Server.InstrumentStateDatabase db,
            Zalrotor.RF.RSA.Server.CompositeCell collection)
        {
            // The cells take the pulse measurement, so m_pulseMeasurement must already be assigned
            // when this runs.
            m_cells = new PulseTraceCells(m_system, db, Analysis, Type.MeasurementIdentifier, m_pulseMeasurement);
            collection.AddChild(m_cells.ParameterCells);
            collection.AddChild(m_cells.ResultCells);

            // Changes to full-scale type or power units also mark a reprocess for the next Setup.
            m_notifyHelper.Add(m_cells.ParameterCells.FullScaleType, ParamsForResultChanged, false);
            m_notifyHelper.Add(m_cells.ParameterCells.PowerUnits, ParamsForResultChanged, false);
            m_notifyHelper.Initialize();
        }
        #endregion

        protected override ProcessDataResult ProcessResults(ProcessDataResult result)
        {
            m_lastResult = result;
            // Normal processing passes reprocess as false, so a record flagged SkipThisRecord is
            // ignored, unlike in ReprocessResults.
            InternalProcessResults(result, false);
            return result;
        }

        #region "Overridden attributes"
        /// <summary>
        /// Property that is True if the current measurement is the Primary across Modes
        /// The Primary measurement responds to initiate measurements from the front panel.
        /// </summary>
        public override bool Primary
        {
            set
            {
                base.Primary = value;
                // Becoming primary switches off the all-pulses and train-result options on the
                // shared pulse measurement. Clearing Primary leaves them unchanged.
                if (value)
                {
                    m_pulseMeasurement.Parameters.AllPulses.Value = false;
                    m_pulseMeasurement.Parameters.TrainResults.Value = false;
                }
            }
            get
            {
                return base.Primary;
            }
        }
        /// <summary>
        /// Property that provides basic information and resources associated with the measurement type.
        /// </summary>
        public override IMeasurementViewInformation Type
        {
            get { return Information; }
        }
        #endregion
        #region "marker search support"
        protected override AvailableMarkerCapabilities MarkerSearchSupport
        {
            get
            {
                return AvailableMarkerCapabilities.MarkerToCenter |
                    AvailableMarkerCapabilities.MinimumMaximum |
                    AvailableMarkerCapabilities.NextRightLeft;
            }
        }
        #endregion

        public override void Setup()
        {
            base.Setup();

            PulseResultType newResultType;
            PulsePulseTraceFullScaleType newTraceFullScaleType;

            // Both settings are read inside one transaction so they come from the same database
            // state.
            using (this.Sys.ISDB.BeginTransaction())
            {
                newTraceFullScaleType = m_cells.ParameterCells.FullScaleType.Value;
                newResultType = m_cells.ParameterCells.ResultType.Value;
            }

            // A null cached value means no Setup has run yet, so the first call always counts as a
            // change. The flag stays set until a valid trace is published, even if the type later
            // returns to its old value.
            if (!m_resultType.HasValue || newResultType != m_resultType.Value)
            {
                m_resultTypeChanged = true;
            }
            m_resultType = newResultType;

            if (!m_fullScaleType.HasValue || newTraceFullScaleType != m_fullScaleType.Value)
            {
                m_fullScaleTypeChanged = true;
            }
            m_fullScaleType = newTraceFullScaleType;

            // Reprocessing runs after the new types are cached, so the rebuilt trace sees the
            // fresh change flags and rescales.
            if (m_reprocessNeeded)
            {
                ReprocessResults();
                m_reprocessNeeded = false;
            }
        }

        public override void EnteringStoppedState()
        {
            base.EnteringStoppedState();

            // When acquisition stopped before the analysis finished, the trace is rebuilt from the
            // results that exist, and SkipThisRecord is bypassed.
            if (m_pulseMeasurement != null &&
                m_pulseMeasurement.StopBeforeAnalysisComplete)
            {
                ReprocessResults();
            }
        }

        #region "Private Methods"

        private ProcessDataResult m_lastResult = ProcessDataResult.NoResults;
        /// <summary>
        /// Builds the trace for the selected pulse and publishes it. The defaults below describe an
        /// empty result: an invalid descriptor, zero pulses, all status flags false and an invalid
        /// waveform, so any result other than FullResultsComplete only republishes those. Setting
        /// reprocess ignores SkipThisRecord and, for sidelobe result types, forces horizontal
        /// rescaling.
        /// </summary>
        private void InternalProcessResults(ProcessDataResult result, bool reprocess)
        {
            if (m_pulseMeasurement == null || (m_pulseMeasurement.SkipThisRecord && !reprocess))
            {
                return;
            }

            AcquisitionTimeSpan newDescriptor = AcquisitionTimeSpan.InvalidTimeSpan;
            int numOfPulses = 0;

            double start = 0;
            double length = 0;
            double horizontalOrigin = 0.0;
            bool statusFlagPrimaryContentResultsInvalid = false;
            bool statusFlagAvgTxInvalid = false;
            bool statusFlagMeasureFullContentNotSelected = false;
            bool statusFlagFullContentMeasurementInvalid = false;

            PulseValueStatus waveformResultStatus = PulseValueStatus.Invalid;
            bool isRecalledWaveform = false;

            if (result == ProcessDataResult.FullResultsComplete)
            {
                numOfPulses = (int)m_pulseMeasurement.Results.TotalNumOfPulses.ValueDecimal;
                newDescriptor = m_pulseMeasurement.TimeSpan;

                IPulseTrainResults trainResults = m_pulseMeasurement.Results.TrainResults;
                ISinglePulseResultCollectionInternal results = m_pulseMeasurement.Results.SinglePulseResultsArray;

                // The phase-invalid condition is evaluated for any pulse but forced false when the
                // selected pulse is the first one.
                statusFlagPrimaryContentResultsInvalid = results.PulsePulsePhaseInvalid(
                    m_pulseMeasurement.ResultType, m_pulseMeasurement.ZeroBasedPulseNumber);
                if (m_pulseMeasurement.ZeroBasedPulseNumber == 0)
                {
                    statusFlagPrimaryContentResultsInvalid = false;
                }

                statusFlagAvgTxInvalid = trainResults.AverageTxInvalid(m_pulseMeasurement.ResultType);

                PulseDetails? pulseDetails = results.GetDetails(m_pulseMeasurement.ZeroBasedPulseNumber);

                // Sidelobe result types can raise two conditions. One is raised when this pulse's
                // scalar result is Invalid, and the other when the carrier type is not LINEAR_FM.
                if (m_pulseMeasurement.ResultType == PulseResultType.IPRSidelobeAmplitude ||
                    m_pulseMeasurement.ResultType == PulseResultType.IPRSidelobeOffsetTime)
                {
                    IScalarResult sr = results.GetResult(m_pulseMeasurement.ResultType, m_pulseMeasurement.ZeroBasedPulseNumber);
                    if (sr.Status == ResultStatus.Invalid) { statusFlagFullContentMeasurementInvalid = true; }

                    if (m_pulseMeasurement.CarrierType != PulseCarrierType.LINEAR_FM)
                    {
                        statusFlagMeasureFullContentNotSelected = true;
                    }
                }

                // Only a Valid waveform with at least one pulse goes on to the window calculation.
                waveformResultStatus = results.GetIntensityWaveform(
                    m_pulseMeasurement.ResultType,
                    m_pulseMeasurement.ZeroBasedPulseNumber,
                    m_waveform);

                if (waveformResultStatus == PulseValueStatus.Valid && numOfPulses > 0)
                {
                    PulseDetails details = (PulseDetails)pulseDetails;
                    PulseDetails? nextPulseDetails = results.GetDetails(m_pulseMeasurement.ZeroBasedPulseNumber + 1);
                    double beforeRise = 0;
                    double afterFall = 0;
                    double maxPulseWidth = 0;

                    // The 50% rise time is the default horizontal origin. Several cases below
                    // overwrite it, and it stays 0 when the rise point is invalid.
                    if (details.Rise50percentValid != PulseValueStatus.Invalid)
                    {
                        horizontalOrigin = details.Rise50percent;
                    }

                    switch (m_pulseMeasurement.ResultType)
                    {
                        case PulseResultType.AvgTx:
                        case PulseResultType.RepInt:
                        case PulseResultType.RepRate:
                        case PulseResultType.DutyPct:
                        case PulseResultType.DutyRatio:
                            // Interval-type results span from this pulse's BeforeRise to the next
                            // pulse's AfterRise, so the window covers one repetition, and the last
                            // pulse falls back to its own AfterFall. If a next pulse exists but
                            // its margins are invalid, afterFall stays 0 and the window check
                            // below rejects the trace unless beforeRise is negative.
                            if (details.RiseFallAndMarginValid != PulseValueStatus.Invalid)
                            {
                                beforeRise = details.BeforeRise;
                                if (nextPulseDetails.HasValue)
                                {
                                    if (nextPulseDetails.Value.RiseFallAndMarginValid != PulseValueStatus.Invalid)
                                    {
                                        afterFall = nextPulseDetails.Value.AfterRise;
                                    }
                                }
                                else
                                {
                                    afterFall = details.AfterFall;
                                }

                                maxPulseWidth = results.MaxRepetitionInterval;
                            }
                            break;
                        case PulseResultType.Rise:
                            if (details.RiseFallAndMarginValid != PulseValueStatus.Invalid)
                            {
                                // Rise passes the low crossing as xL and the high crossing as xR,
                                // while Fall passes the high crossing as xL and the low one as xR.
                                GetRiseFallValues(PulseResultType.Rise, details.XRiseL,
                                    details.XRiseH, results, trainResults,
                                    out beforeRise, out afterFall, out maxPulseWidth);
                            }
                            break;
                        case PulseResultType.Fall:
                            if (details.RiseFallAndMarginValid != PulseValueStatus.Invalid)
                            {
                                GetRiseFallValues(PulseResultType.Fall, details.XFallH,
                                    details.XFallL, results, trainResults,
                                    out beforeRise, out afterFall, out maxPulseWidth);
                            }
                            break;
                        case PulseResultType.FreqDev:
                            if (details.FreqDeviationValid != PulseValueStatus.Invalid)
                            {
                                // Frequency and phase deviation and error types all use the padded
                                // frequency/phase window, each gated by its own validity flag.
                                GetFreqPhaseValues(details, out beforeRise, out afterFall, out maxPulseWidth, out horizontalOrigin);
                            }
                            break;
                        case PulseResultType.PhaseDev:
                            if (details.PhaseDeviationValid != PulseValueStatus.Invalid)
                            {
                                GetFreqPhaseValues(details, out beforeRise, out afterFall, out maxPulseWidth, out horizontalOrigin);
                            }
                            break;
                        case PulseResultType.RMSFreqErr:
                        case PulseResultType.PkFreqErr:
                            if (details.FreqErrorValid != PulseValueStatus.Invalid)
                            {
                                GetFreqPhaseValues(details, out beforeRise, out afterFall, out maxPulseWidth, out horizontalOrigin);
                            }
                            break;
                        case PulseResultType.RMSPhaseErr:
                        case PulseResultType.PkPhaseErr:
                            if (details.PhaseErrorValid != PulseValueStatus.Invalid)
                            {
                                GetFreqPhaseValues(details, out beforeRise, out afterFall, out maxPulseWidth, out horizontalOrigin);
                            }
                            break;
                        case PulseResultType.IPRSidelobeAmplitude:
                        case PulseResultType.IPRSidelobeOffsetTime:
                            if (details.ImpulseResponseValid != PulseValueStatus.Invalid)
                            {
                                // Sidelobe types take the window from the trace start over the
                                // estimated chirp length. During a reprocess the waveform is
                                // marked as recalled, which forces horizontal rescaling below.
                                GetImpulseResponseValues(details, out beforeRise, out afterFall, out maxPulseWidth, out horizontalOrigin);

                                if (reprocess)
                                {
                                    isRecalledWaveform = true;
                                }
                            }
                            break;
                        default:
                            if (details.RiseFallAndMarginValid != PulseValueStatus.Invalid)
                            {
                                // All other types use the pulse's own margins and scale against
                                // the widest pulse.
                                beforeRise = details.BeforeRise;
                                afterFall = details.AfterFall;
                                maxPulseWidth = results.MaxPulseWidth;
                            }
                            break;
                    }

                    // The window is used only when the waveform has more than two points and
                    // afterFall exceeds beforeRise. Otherwise the status is downgraded to Invalid,
                    // which leads to the trace being invalidated below.
                    if (m_waveform.Count > 2 && beforeRise != afterFall && afterFall > beforeRise)
                    {
                        if (m_fullScaleType == null ||
                            m_fullScaleType == PulsePulseTraceFullScaleType.SelectedPulse)
                        {
                            // With no full-scale type cached yet, or with SelectedPulse, the view
                            // spans exactly this pulse's window.
                            start = beforeRise;
                            length = (afterFall - beforeRise);
                        }
                        else
                        {
                            // The reference width is widened by the margin on both sides and
                            // centred on the pulse window. For example, beforeRise 10, afterFall
                            // 14, maxPulseWidth 6 and margin 0.5 give width 12, start 10 - (12 -
                            // 4) / 2 = 6 and window [6, 18].
                            maxPulseWidth = maxPulseWidth * (1 + 2 * results.PulseMargin);
                            start = beforeRise - (maxPulseWidth - (afterFall - beforeRise)) / 2;
                            length = maxPulseWidth;
                        }

                        switch (m_pulseMeasurement.ResultType)
                        {
                            case PulseResultType.Rise:
                                if (details.XRiseValid != PulseValueStatus.Invalid)
                                {
                                    // The origin is centred between the two crossings, so
                                    // crossings at 10 and 12 give 11.
                                    horizontalOrigin = (details.XRiseL + details.XRiseH) / 2.0;
                                }
                                break;
                            case PulseResultType.Fall:
                                if (details.XFallValid != PulseValueStatus.Invalid)
                                {
                                    horizontalOrigin = (details.XFallH + details.XFallL) / 2.0;
                                }
                                break;
                            case PulseResultType.Ripple:
                            case PulseResultType.RippleDB:
                                if (details.RippleValid == PulseValueStatus.Invalid)
                                {
                                    break;
                                }
                                break;
                            case PulseResultType.Droop:
                            case PulseResultType.DroopDB:
                                if (details.LinesAndIntersectionsValid == PulseValueStatus.Invalid)
                                {
                                    break;
                                }
                                break;
                            case PulseResultType.Overshoot:
                            case PulseResultType.OvershootDB:
                                if (details.OvershootValid == PulseValueStatus.Invalid)
                                {
                                    break;
                                }
                                break;
                            case PulseResultType.IPRSidelobeAmplitude:
                            case PulseResultType.IPRSidelobeOffsetTime:
                                // Sidelobe types always centre maxPulseWidth on the pulse window,
                                // whatever the full-scale type, using the width as it stands at
                                // this point. Unwidened, left 2 and chirp length 5 give start 2
                                // and length 5. With margin 0.1 in the widened mode the width is
                                // 6, giving start 1.5.
                                start = beforeRise - (maxPulseWidth - (afterFall - beforeRise)) / 2;
                                length = maxPulseWidth;
                                break;
                            case PulseResultType.DutyRatio:
                                break;
                            case PulseResultType.RepInt:
                                break;
                            case PulseResultType.RepRate:
                                break;
                            case PulseResultType.DutyPct:
                                break;
                            default:
                                break;
                        }

                        // Only a window that passed the check above reaches the descriptor sent
                        // with the trace.
                        newDescriptor.Start = start;
                        newDescriptor.Length = length;
                    }
                    else
                    {
                        waveformResultStatus = PulseValueStatus.Invalid;
                    }
                }
            }

            // All four conditions are reported on every call that gets past the early return, with
            // false for any check that did not run.
            MeasurementStatusCondition((int)LancerPIErrors.PulsePhaseMeasLocErr, statusFlagPrimaryContentResultsInvalid);
            MeasurementStatusCondition((int)LancerPIErrors.AvgTxNotValidForVoltsUnits, statusFlagAvgTxInvalid);
            MeasurementStatusCondition((int)LancerPIErrors.PulseImpulseResponseRequireChirp, statusFlagMeasureFullContentNotSelected);
            MeasurementStatusCondition((int)LancerPIErrors.PulseImpulseResponseNoSidelobeFound, statusFlagFullContentMeasurementInvalid);

            using (Sys.ISDB.BeginTransaction())
            {
                // It doesn't matter if the current record is used or not. Just set it as the
                // display as soon as possible.
                Results.TraceResultType.SetValue(m_pulseMeasurement.ResultType);

                if (waveformResultStatus == PulseValueStatus.Valid && numOfPulses > 0)
                {
                    // Horizontal rescaling follows the first record or either type change, and
                    // otherwise happens only for a recalled sidelobe waveform. Vertical rescaling
                    // ignores full-scale type changes.
                    bool needsHorizontalReScale = m_firstRecord || m_resultTypeChanged || m_fullScaleTypeChanged ? true : isRecalledWaveform;
                    bool needsVerticalReScale = m_firstRecord || m_resultTypeChanged;

                    // The length can still be 0 here when the reference width was 0, and then no
                    // full scale is written.
                    if (length > 0)
                    {
                        m_cells.ParameterCells.SetHorizontalFullScale(
                            start,
                            length,
                            horizontalOrigin,
                            true);
                    }

                    Results.Trace.SetValue(m_waveform, newDescriptor);
                    if (needsVerticalReScale)
                    {
                        m_cells.ParameterCells.VerticalAutoScale.Value = true;
                    }

                    if (needsHorizontalReScale)
                    {
                        m_cells.ParameterCells.HorizontalAutoScale.Value = true;
                    }

                    // The change flags are cleared only after a valid trace is published, so an
                    // invalid record keeps them pending for the next one.
                    m_firstRecord = false;
                    m_resultTypeChanged = false;
                    m_fullScaleTypeChanged = false;
                }
                else if (result == ProcessDataResult.FullResultsComplete)
                {
                    // Only a complete result invalidates the trace, and NoResults leaves Trace
                    // untouched here.
                    if (waveformResultStatus == PulseValueStatus.Invalid || numOfPulses == 0)
                    {
                        Results.Trace.Invalidate();
                    }
                }

                Results.ZeroBasedTracePulseNumber.SetValue(m_pulseMeasurement.ZeroBasedPulseNumber);
            }
        }

        private void SetScalar(IScalarResult result, double val, AcquisitionTimeSpan ts)
        {
            if (val != ScalarResult.InvalidValue)
            {
                result.SetValue(val, ts);
            }
            else
            {
                result.Invalidate();
            }
        }

        private bool m_reprocessNeeded = false;
        private void ReprocessResults()
        {
            // Treats the stored analysis as complete, rebuilds the trace with reprocess set, then
            // raises ResultsReprocessed.
            InternalProcessResults(ProcessDataResult.FullResultsComplete, true);
            this.Results.ResultsReprocessed.Value = true;
        }

        private decimal QuantizeUp(decimal val, int numSigificantDigit)
        {
            if (val == 0) { return val; }

            decimal sig = (decimal)Math.Pow(10.0, numSigificantDigit - 1);
            int numO10 = 0;
            decimal absVal = Math.Abs(val);
            if ((absVal < 1) && absVal > 0)
            {
                while (absVal < sig)
                {
                    absVal *= 10;
                    numO10--;
                }
            }

            absVal = Math.Ceiling(absVal);
            long longVal = (long)absVal;
            absVal = longVal;

            if (numO10 > 0)
            {
                for (; 0 < numO10; numO10--)
                {
                    absVal *= 10;
                }
            }
            else if (numO10 < 0)
            {
                for (; numO10 < 0; numO10++)
                {
                    absVal *= 0.1m;
                }
            }
            return (val < 0) ? (-(absVal)) : (absVal);
        }

        private void GetImpulseResponseValues(
            PulseDetails details,
            out double left,
            out double right,
            out double width,
            out double horizOrigin)
        {
            width = 0;
            left = 0;
            right = 0;
            horizOrigin = 0;
            if (details.ImpulseResponseValid != PulseValueStatus.Invalid)
            {
                left = details.XTraceStart;
                // The window starts at the trace start and spans the estimated chirp length. For
                // example, start 2 and length 5 give [2, 7], width 5 and origin 4.5. All outputs
                // stay 0 when the impulse response is invalid.
                right = left + details.EstimatedChirpLength;
                width = right - left;
                horizOrigin = (right + left) / 2;
            }
        }

        private void GetFreqPhaseValues(
            PulseDetails details,
            out double left,
            out double right,
            out double width,
            out double horizOrigin)
        {
            left = details.FreqPhaseStartTime;
            right = details.FreqPhaseEndTime;
            // Pads the frequency/phase interval by one eighth of its length on each side. For
            // example, 100 to 180 gives a pad of 10, window [90, 190], width 100 and origin 140.
            double span = (right - left) * (1 / 8.0);
            left = left - span;
            right = right + span;
            width = right - left;
            horizOrigin = (right + left) / 2;
        }

        private void GetRiseFallValues(
            PulseResultType resultType,
            double xL,
            double xR,
            ISinglePulseResultCollection pulseArray,
            IPulseTrainResults trainResults,
            out double left,
            out double right,
            out double width)
        {
            // The window is centred on the edge midpoint with a half-width of 2.5 edge durations.
            // For example, xL 10 and xR 12 give [6, 16].
            left = ((xL + xR) / 2) - ((xR - xL) * (5.0 / 2));
            right = ((xL + xR) / 2) + ((xR - xL) * (5.0 / 2));
            // When the train has a maximum for this result type, the width is that maximum times
            // 2.5, otherwise it is the local window width. Either way it is then widened by the
            // margin on both sides, so margin 0.1 multiplies it by 1.2.
            IScalarResult maxPulseWidthObj = trainResults.GetResult(resultType, StatisticsType.Max);
            if (maxPulseWidthObj != null)
            {
                width = maxPulseWidthObj.Value * (5.0 / 2);
            }
            else
            {
                width = right - left;
            }

            width = width * (1 + 2 * pulseArray.PulseMargin);
        }

        private void ParamsForResultChanged(object sender, EventArgs e)
        {
            // Only marks the need to reprocess, and Setup performs the reprocess and clears the
            // flag.
            m_reprocessNeeded = true;
        }
        #endregion
        #region actual local settings
        private IRSASystem m_system = null;
        private PulseTraceCells m_cells = null;
        private PulseMeasurement m_pulseMeasurement = null;
        private IPulseParameters m_pulseParameters = null;
        private IsdbNotifyHelper m_notifyHelper = null;
        private ExplicitXWaveform m_waveform = null;
        /// <summary>
        /// The cached type from the last Setup, compared with the new value to detect a change.
        /// </summary>
        private PulseResultType? m_resultType = null; //null: initial; 
        private PulsePulseTraceFullScaleType? m_fullScaleType = null; //null: initial
        /// <summary>
        /// True until the first valid trace is published, which forces both horizontal and vertical
        /// auto-scaling on that trace.
        /// </summary>
        private bool m_firstRecord = true;
        private bool m_resultTypeChanged = false;
        private bool m_fullScaleTypeChanged = false;
        #endregion
    }
}
