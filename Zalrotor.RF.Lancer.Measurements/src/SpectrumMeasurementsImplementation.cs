/*
 * Runs a stepped spectrum measurement over an RF input source. Setup reads the spectrum parameter
 * cells inside one ISDB transaction, picks a signal path, caps the RBW against the source sampling
 * rate, and asks the stepped-spectrum DSP for a list of tuning segments. It then tunes the source
 * to the first segment. Each multi-acquisition pass can move stepIndex to the next segment,
 * wrapping around, and retune. InternalProcessRecord gives each IQ record to the CISPR sequencer,
 * which decides when a new tuning starts and reads the segment count, analysis length, CISPR piece
 * count and T2 back through delegates. Facades are tracked so the spectrogram trace is disabled
 * unless both a spectrogram and a spectrum analyzer facade are attached.
 */
using System;

using System.Xml;

using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Its segment array, step index and the settings captured in Setup are shared with the CISPR
    /// sequencer through the delegates bound in the constructor.
    /// </summary>
    public class SpectrumMeasurementsImplementation : MeasurementImplementation, ISpectrumMeasurement
    {
        public SpectrumMeasurementsImplementation(IRSASystem sys)
            : base(sys)
        {
            // A value of -1 means no data has been received yet; Setup restores these acquired
            // values only when m_dataSpan is at least zero.
            m_dataCenterFrequency = -1;
            m_dataSpan = -1;
            
            // These lambdas are evaluated at each call, so the sequencer sees the segments and
            // CISPR settings from the latest Setup, not the values held at construction.
            SpectrumCISPRSequencer.GetNumberSegments getNumberSegments = () => { return SegmentsCount; };
            SpectrumCISPRSequencer.GetAnalysisLength getAnalysisLength = () => { return MyAnalysisLength; };
            SpectrumCISPRSequencer.GetNumberCISPRPieces getNumberCISPRPieces = () => { return NumberCISPRPieces; };
            SpectrumCISPRSequencer.GetT2 getT2 = () => { return CISPRT2; };

            // The two DSP wrappers and the notify helper are handed to MakeDisposable, while the
            // sequencer below is not.
            MakeDisposable(ssDSP = new SteppedSpectrumMCpp());
            MakeDisposable(m_disposedHelper = new IsdbNotifyHelper());
            MakeDisposable(cisprDSP = new CISPRWrapper());
            m_cisprSequencer = new SpectrumCISPRSequencer(getNumberSegments, getAnalysisLength, getNumberCISPRPieces, getT2);
        }

        /// <summary>
        /// Pending adds for this facade are removed before it is inserted in order, and then the
        /// spectrogram and spectrum analyzer references are updated.
        /// </summary>
        public override void AddFacade(MeasurementFacade facade)
        {
            RemovePendingAddFacades(facade);

            AddFacadeOrdered(facade);

            AddMeasurement(facade);
        }

        /// <summary>
        /// The base removal runs first, then the tracked facade references are cleared, which may
        /// turn the spectrogram trace off.
        /// </summary>
        public override void RemoveFacade(MeasurementFacade facade)
        {
            base.RemoveFacade(facade);

            RemoveMeasurement(facade);
        }

        protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
        {
            collection.AddChildNotParent(MeasurementsFactory.GetSpecanSharedCells(Analysis));
        }

        public override Type[] SupportedSourcesSettings
        {
            get { return s_supportedSources; }
        }

        /// <summary>
        /// The order of steps matters: snapshot the settings, configure the signal path, clamp the
        /// RBW, compute the segments, tune to segment 0, then set up fast frame and publish the
        /// source limits. A DSP setup failure returns early with segments left null.
        /// </summary>
        public override void Setup()
        {
            base.Setup();

            IRFInputSourceSettings rfSS = GetRFSettings();

            if (rfSS != null)
            {
                double span;
                WindowType window;
                SpectrumTracePoints tracePoints;
                bool traceCorrectionInUse;

                using (this.Sys.ISDB.BeginTransaction())
                {
                    // make local copies to ensure no ISDB notifications between settings
                    m_centerFrequency = m_cells.SpecanParameterCells.CenterFrequency.Value;
                    span = m_cells.SpecanParameterCells.Span.Value;
                    m_rbw = m_cells.SpecanParameterCells.ResolutionBandwidth.Value;
                    this.SystemParameters.RFReferenceLevel.GetValue(UnitsType.dBm);
                    window = ConvertToWindowType(m_cells.SpecanParameterCells.ResolutionBandwidthWindowType.Value);
                    tracePoints = m_cells.SpecanParameterCells.SpectrumMeasurementTracePoints.Value;
                    m_cisprMode = m_cells.SpecanParameterCells.CISPRMode.Value;
                    m_cisprPeakDetectorsOnly = m_cells.SpecanParameterCells.CISPRPeakDetectorOnly.Value;
                    m_vbwEnabled = m_cells.SpecanParameterCells.VideoBandwidthEnable.Value;
                    m_vbw = m_cells.SpecanParameterCells.VideoBandwidth.Value;
                    // CISPR processing needs CISPR mode with peak-only detection off;
                    // NumberCISPRPieces and CISPRT2 consult the CISPR DSP only when this is true.
                    m_cisprProcessing = m_cisprMode && !m_cisprPeakDetectorsOnly;
                    traceCorrectionInUse = this.SystemParameters.ExternalCorrections.TraceCorrectionsInUse.Value;
                }


                // RSA6100A & RSA5000B has trouble with spurs with high noise floor at very low RBW.  Use dither for the high RBWs.
                rfSS.DitherControl.Value = (m_rbw > m_cells.SpecanParameterCells.MaxAutoRBW) ? DitherControl.DoNotCare : DitherControl.On;

                // While stopped, a pending reset puts the center frequency and span back to the
                // last values seen in received data. The cells are read back because they may
                // coerce what is written. The reset flag is cleared even when no data has arrived
                // yet.
                if (this.Stopped)
                {
                    if (m_cells.SpecanParameterCells.ResetAcqSettings && m_dataSpan >= 0.0)
                    {
                        using (this.Sys.ISDB.BeginTransaction())
                        {
                            m_cells.SpecanParameterCells.CenterFrequency.Value = m_dataCenterFrequency;
                            m_centerFrequency = m_cells.SpecanParameterCells.CenterFrequency.Value;
                            m_cells.SpecanParameterCells.Span.Value = m_dataSpan;
                            span = m_cells.SpecanParameterCells.Span.Value;
                        }
                    }

                    m_cells.SpecanParameterCells.ResetAcqSettings = false;
                }
                

                // setup the source settings
                m_spo = GetSignalPathObject(rfSS);
                m_spo.MeasurementBandwidth = m_rbw;
                IRFInputSourceSignalPathHighestSFDRSettings spo = m_spo as IRFInputSourceSignalPathHighestSFDRSettings;
                if (spo != null)
                {
                    spo.NoiseFloorImprovement = 0;              // make it 'coherent' and not 'random', so max NF improvement is diversity signal
                    spo.IsSignalModulated = false;
                }
                // The first segment uses the reference algorithm; SetupForNextMultiAcquisition
                // switches later segments to the non-reference one.
                m_spo.SignalPathAlgorithm = SignalPathAlgorithm.SingleAcquisitionMultipleAcquisitionRef;
                rfSS.SetSignalPathObject(m_spo);
                IInteractiveSignalPath iisp = m_spo as IInteractiveSignalPath;
                if (iisp != null)
                {
                    // Settings changes on an interactive path touch the span cell and set tweak,
                    // so the next Setup toggles dither once.
                    iisp.SettingsChangeFunction = TweakSignalPathSettingsChange;
                }

                if (this.tweak)
                {
                    // Toggle the dither value twice to expose
                    // any bugs introduced by a LO frequency
                    // change.

                    DitherControl val = rfSS.DitherControl.Value;
                    rfSS.DitherControl.Value =
                        ( val == DitherControl.Off ) ?
                            DitherControl.On : DitherControl.Off;
                    rfSS.DitherControl.Value = val;

                    this.tweak = false;
                }
                
                double delta;
                double fs, fsMax;

                // For the requested span and center this returns the maximum sample rate, the
                // sample rate and a span delta, in that order.
                rfSS.GetSampleFreqAndSpanLimit(span, m_centerFrequency, out fsMax, out fs, out delta);

                // The RBW cap scales with the sample rate; for example, a ratio of 0.01 at fs =
                // 100 MHz caps the RBW at 1 MHz.
                m_rbwMax = m_cells.SpecanParameterCells.MaxRBWToSpanRatio * fs;
                m_rbwDecreased = false;

                if (this.m_rbw > m_rbwMax)
                {
                    this.m_rbw = m_rbwMax;
                    m_rbwDecreased = true;
                }

                // A clamp in CISPR mode makes InternalProcessRecord drop the data and raise
                // condition 1030 instead of the RBW message.
                m_acqBwTooLarge_CISPRMode = (m_rbwDecreased && m_cisprMode);

                m_tracePoints = 0;
                // Any trace-point setting not listed falls back to 801 points.
                switch (tracePoints)
                {
                    case SpectrumTracePoints.Points10401:
                        m_tracePoints = 10401;
                        break;
                    case SpectrumTracePoints.Points8001:
                        m_tracePoints = 8001;
                        break;
                    case SpectrumTracePoints.Points4001:
                        m_tracePoints = 4001;
                        break;
                    case SpectrumTracePoints.Points2401:
                        m_tracePoints = 2401;
                        break;
                    case SpectrumTracePoints.Points801:
                        m_tracePoints = 801;
                        break;
                    default:
                        m_tracePoints = 801;
                        break;
                }
                
                // A span wider than the sample rate cannot be taken in one acquisition and is
                // covered by stepping across several segments.
                bool isSpanModifiable = span > fs;
                // For example, fs = 100 MHz and RBW = 1 MHz give min(80, 95.3) = 80 MHz; with RBW
                // = 5 MHz this becomes min(80, 76.5) = 76.5 MHz.
                double maxSpan = Math.Min(fs * 0.8, fs - 4.7 * m_rbw);
                double multiSegmentSpan = (isSpanModifiable ? maxSpan : span);
                // The segment span is never below just over half the sample rate; at fs = 100 MHz
                // this floor is 50.001 MHz.
                double minSegmentSpan = fs * 0.50001;

                if (multiSegmentSpan < minSegmentSpan)  // Step transform needs more buffer
                   multiSegmentSpan = minSegmentSpan;

                // start the tuning process
                // this uses all the RSA settings in one big batch.
                // the control returns with the settings updated to the first parameters
                try
                {
                    // The DSP returns the full tuning plan as a segment array, each entry holding
                    // a center, a span and a sample count.
                    segments =
                        ssDSP.InitializeEnquiryOnly(this.m_centerFrequency, span, this.m_rbw,
                                                    window, m_tracePoints, multiSegmentSpan, fsMax,
                                                    this.m_vbwEnabled, this.m_vbw);

                    MeasurementStatusCondition(m_setupFailureInfo, false);
                }
                catch (Exception ex)
                {
                    // The following will occur when too many points are requested (memory failure in internal loop)
                    if (ex is System.OutOfMemoryException)
                        throw;
                    // Likely cause is that user tried to configure too many points at too high an SFDR.  All
                    // error codes from Digi Comms land in an Arg exception.  Report a setup failure instead.
                    segments = null;
                    MeasurementStatusCondition(m_setupFailureInfo, true);
                    return;
                }

                // With a single segment, the exact requested span is used in place of the segment
                // span from the DSP.
                if (segments.Length == 1)
                    segments[0].span = span;

                // Reset reads the fresh segments and CISPR state through the delegates, so it must
                // follow InitializeEnquiryOnly.
                m_cisprSequencer.Reset();
                bool multipleAcquisitions = m_cisprSequencer.MultiAcquisition;
                // A multi-acquisition schedule asks for int.MaxValue acquisitions so the run
                // continues; otherwise one is enough.
                SetNumberAcquisitionsNeeded(multipleAcquisitions ? int.MaxValue : 1);

                // Get the sampling frequency.
                // If the span is modifiable (no Fast Frame),
                // read the value from the source settings.
                // Otherwise, save a copy of the initial sampling frequency.
                if (isSpanModifiable)
                {
                    // The rate is queried again using fs as the span. m_samplingFrequency takes
                    // the first output, the same slot that gave fsMax above.
                    rfSS.GetSampleFreqAndSpanLimit(fs, m_centerFrequency, out m_samplingFrequency, out fs, out delta);
                }
                else
                {
                    m_samplingFrequency = fsMax;  // use the maximum sampling frequency
                }

                // Dividing a sample count by the sample rate gives seconds; for example, len =
                // 1023 at 1 MHz gives (1023 + 1) / 1e6 = 1.024 ms.
                int len = m_cisprSequencer.GetAcquisitionLength(m_samplingFrequency);

                // set the max analysis length
                SetAnalysisLength((len + 1) / m_samplingFrequency, 0);

                // Starting at -1 lets IncrementSegment wrap to segment 0 through NextSegmentIndex.
                stepIndex = -1;
                IncrementSegment();

                rfSS.MultipleAcquisitions.Value = multipleAcquisitions;
                RequestCF(rfSS);
                // The requested span is stored because GetIQDataFromRecordset uses it when
                // extracting each record.
                m_requestedAcqSpan = segments[stepIndex].span;
                rfSS.Span.Value = m_requestedAcqSpan;
                bool otherMeasurementUsingFastFrame = false;
                // The sequencer reports a fast-frame conflict, which stops InternalProcessRecord
                // from processing records.
                m_cisprSequencer.SetupFastFrame(rfSS as IFastFrame, out m_fastFrameInUseError, out otherMeasurementUsingFastFrame);
                MeasurementStatusCondition(m_fastFrameInUseInfo, m_fastFrameInUseError);

                // The source limits are copied into the cells after tuning, so they reflect the
                // configured span and center.
                m_cells.SpecanParameterCells.MaxRealtimeBW = rfSS.MaximumRealtimeSpan;
                double minimumSpan, maximumSpan;
                rfSS.Span.GetRange(out minimumSpan, out maximumSpan);
                m_cells.SpecanParameterCells.MaxRealtimeSpan = maximumSpan;

                MeasurementStatusCondition(StatusEnum.CorrectionsApplied.AsInt(), traceCorrectionInUse);
            }
        }

        protected override ParameterCellsBase ParameterCells
        {
            get { return m_cells.SpecanParameterCells; }
        }

        public MeasurementsSharedCells SharedCells
        {
            get { return m_cells; }
            set { m_cells = value; }
        }

        public int StepIndex
        {
            get { return stepIndex; }
        }

        /// <summary>
        /// Returns zero when setup failed and no segments exist.
        /// </summary>
        public int SegmentsCount
        {
            get { return segments == null ? 0 : segments.Length; }
        }

        public int FrameLength
        {
            // Gives the sample count of the current segment, or zero when no segments exist.
            get { return segments == null ? 0 : segments[stepIndex].samples; }
        }

        public IIQData IQData
        {
            get { return m_iqData; }
        }

        public IRFInputDataSettings RFDataSettings
        {
            get { return m_rfDataSettings; }
        }

        public SteppedSpectrumMCpp SteppedSpectrum
        {
            get { return ssDSP; }
        }

        public double RBWMax
        {
            get { return m_rbwMax; }
        }

        private const double rbwSpec = 0.1;
        public double RBWSpec
        {
            get { return rbwSpec; }
        }

        private const double vbwSpec = 0.01;
        public double VBWLengthSpec
        {
            get { return vbwSpec; }
        }

        public bool VBWEnabled
        {
            get { return m_vbwEnabled; }
        }

        /// <summary>
        /// Returns true when the requested RBW is more than 10% above the RBW the DSP achieved. For
        /// example, with an actual RBW of 1000 Hz a request of 1200 Hz is true. Only then is the
        /// formatted value written to additionalMessage; otherwise the message is left as passed
        /// in.
        /// </summary>
        public bool RBWIncreased( double rbw, ref string additionalMessage )
        {
            bool desiredRBWIncreased = false;

            if (rbw > ssDSP.ActualRBW * 1.1)
            {
                desiredRBWIncreased = true;
                string[] s = m_cells.SpecanParameterCells.ResolutionBandwidth.ToStrings(rbw);
                additionalMessage = s[0] + s[1] + UnitsType.Hz.ToString();
            }

            return desiredRBWIncreased;
        }

        /// <summary>
        /// Matches when both values round to the same whole hertz, or when the request is under 1.1
        /// times the cap. For example, with a 1 MHz cap a request of 1.05 MHz counts as achieved.
        /// </summary>
        public bool RBWAchieved( double rbw )
        {
            return Math.Round( rbw ) == Math.Round( ssDSP.ActualRBW ) ||
                   rbw < m_rbwMax * 1.1;
        }

        public int TracePoints
        {
            get { return m_tracePoints; }
        }

        public SpectrumCISPRSequencer CISPRSequencer
        {
            get { return m_cisprSequencer; }
        }

        public StatusConditionInformation CISPRProgressMessageInfo
        {
            get { return m_cisprMessageInfo; }
        }

        public StatusConditionInformation AnalysisLengthNotAutoInfo
        {
            get { return m_lengthNotAutoInfo; }
        }

        public StatusConditionInformation InsufficientCISPRPiecesInfo
        {
            get { return m_insufficientCISPRPiecesInfo; }
        }

        public StatusConditionInformation FastFrameUsedByOtherMeasurementInfo
        {
            get { return m_fastFrameInUseByOtherMeasurementInfo; }
        }

        /// <summary>
        /// Change handlers are registered through the notify helper. Each status condition is
        /// created with RetainForMultiAcq off.
        /// </summary>
        public override void Initialize(IAnalysis analysis)
        {
            base.Initialize(analysis);

            // Length and spectrum-mode changes share one handler, which resets the settings only
            // in CISPR mode.
            m_disposedHelper.Add(SystemParameters.AnalysisTiming.LengthRequested, "AutoChanged", OnAnalysisLengthAutoChanged, false);
            m_disposedHelper.Add(SystemParameters.AnalysisTiming.SpectrumLengthRequested, "AutoChanged", OnAnalysisLengthAutoChanged, false);
            m_disposedHelper.Add(SystemParameters.AnalysisTiming.SpectrumMode, OnAnalysisLengthAutoChanged, false);
            m_disposedHelper.Add(m_cells.SpecanParameterCells.CISPRMode, OnCISPRModeChanged, false);

            m_cisprMessageInfo = new StatusConditionInformation(1028);
            m_cisprMessageInfo.RetainForMultiAcq = false;

            m_fastFrameInUseInfo = new StatusConditionInformation(1025);
            m_fastFrameInUseInfo.RetainForMultiAcq = false;

            m_setupFailureInfo = new StatusConditionInformation(StatusEnum.InvalidSettings.AsInt());
            m_setupFailureInfo.RetainForMultiAcq = false;

            m_lengthNotAutoInfo = new StatusConditionInformation(1026);
            m_lengthNotAutoInfo.RetainForMultiAcq = false;

            m_insufficientCISPRPiecesInfo = new StatusConditionInformation(1029);
            m_insufficientCISPRPiecesInfo.RetainForMultiAcq = false;

            m_fastFrameInUseByOtherMeasurementInfo = new StatusConditionInformation(1031);
            m_fastFrameInUseByOtherMeasurementInfo.RetainForMultiAcq = false;

        }

        /// <summary>
        /// The fast-frame hook needs the source already added by the base, because
        /// GetFastFrameControl looks up the RF settings.
        /// </summary>
        public override void AddSource(IAcquisitionSourceInternal source, ISourceSettings sourceSettings)
        {
            base.AddSource(source, sourceSettings);

            IFastFrame fastFrameSettings = GetFastFrameControl();
            if (fastFrameSettings != null)
            {
                m_disposedHelper.Add(fastFrameSettings.Available,
                    new EventHandler(OnFastFrameChanged), false);
            }
        }

        /// <summary>
        /// The source is retuned only when the sequencer starts a new tuning and there is more than
        /// one segment to step through.
        /// </summary>
        public override void SetupForNextMultiAcquisition()
        {
            if (segments != null)
            {
                if (m_cisprSequencer.IsNewTuning && segments.Length > 1)
                {
                    IncrementSegment();
                    // Returning to segment 0 restores the reference algorithm that Setup used for
                    // the first acquisition.
                    m_spo.SignalPathAlgorithm = (stepIndex == 0) ? SignalPathAlgorithm.SingleAcquisitionMultipleAcquisitionRef : SignalPathAlgorithm.MultipleAcquisitionNonReference;

                    SourceInterfaces source = GetSource(typeof(IRFInputSourceSettings));
                    if (source != null)
                    {
                        IRFInputSourceSettings rfSS = source.Settings as IRFInputSourceSettings;
                        rfSS.Span.Value = segments[stepIndex].span;
                        RequestCF(rfSS);
                    }
                }
            }
        }

        public override void FinishRestore(XmlReader reader, SaveSubset restoreWhat)
        {
            base.FinishRestore(reader, restoreWhat);

            // When the Restoring flag is not set, touching the cells pushes the restored values
            // through as a settings change.
            if ((restoreWhat & SaveSubset.Restoring) == 0)
                m_cells.SpecanParameterCells.Touch();
        }

        public override void EnteringStoppedState()
        {
            base.EnteringStoppedState();
            // The CISPR progress message is cleared each time the measurement stops.
            MeasurementStatusCondition(m_cisprMessageInfo, false);
        }

        /// <summary>
        /// Spectrogram facades go to the front of the list and all others go to the end. If the
        /// list throws InvalidOperationException, the facade is left out without notice.
        /// </summary>
        private void AddFacadeOrdered(MeasurementFacade facade)
        {
            // This ordering is very important.  The spectrogram can't receive data until
            // the spectrum analyzer has done all it's processing.
            try
            {
                if (facade is SpectrogramMeasurement)
                {
                    m_facades.Insert(0, facade); // put in front
                }
                else
                {
                    m_facades.Add(facade); // put at the end, after any spectrograms.
                }
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Touching the span cell starts a new measurement, and tweak makes that Setup toggle
        /// dither away from its value and back.
        /// </summary>
        private void TweakSignalPathSettingsChange()
        {
            NumericCell cell = m_cells.SpecanParameterCells.Span;
            cell.Touch(); // Forces a BeginMeasurement.
            tweak = true;
        }

        protected override ProcessDataResult InternalProcessRecord(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singleShot, bool recordSet, out bool lastInRecordSet)
        {
            ProcessDataResult returnValue = ProcessDataResult.NoResults;
            lastInRecordSet = true;

            // With no segments, after a setup failure, or with a fast-frame conflict, no result is
            // produced.
            if (segments == null || m_fastFrameInUseError)
                return returnValue;

            m_iqData = GetIQDataFromRecordset(recordSets, recordInfo, recordSet, m_requestedAcqSpan);
            if (m_iqData == null)
                return this.ProcessDataFramesLost;

            m_rfDataSettings = m_iqData.GetDataSettingsObject() as IRFInputDataSettings;
            if (m_rfDataSettings == null)
                return returnValue;

            // These values feed the reset-to-acquired-settings path in Setup.
            m_dataCenterFrequency = m_rfDataSettings.CenterFrequency;
            m_dataSpan = m_rfDataSettings.Span;

            // this occurs when the source decided it can not give us a narrower RBW due to blocksize limitations,
            // so it gave us a wider RBW.  That's OK, this condition tells the user about it.
            string desiredRBW = string.Empty;
            // The message text is built only when Setup had to lower the RBW below the requested
            // value.
            if (m_rbwDecreased)
            {
                string[] s = m_cells.SpecanParameterCells.ResolutionBandwidth.ToStrings(m_rbw);
                desiredRBW = s[0] + s[1] + UnitsType.Hz.ToString();
            }

            bool processNewTuning, processDataChunk, processDataCycle;
            // The sequencer takes the new IQ data and decides whether this record ends the record
            // set.
            m_cisprSequencer.NextData(m_iqData, out lastInRecordSet, out processNewTuning, out processDataChunk, out processDataCycle);

            // Condition 1003 reports an RBW clamp outside CISPR mode, and 1030 reports the
            // CISPR-mode case.
            MeasurementStatusCondition(1003, m_rbwDecreased && !m_cisprMode, desiredRBW);
            MeasurementStatusCondition(1030, m_acqBwTooLarge_CISPRMode);

            // Skip any processing of newly acquired data if acquisition bandwidth is too large for CISPR quasi peak processing
            if (m_acqBwTooLarge_CISPRMode)
            {
                return ProcessDataFramesLost;
            }

            return ProcessDataOkWait;
        }

        /// <summary>
        /// Only spectrogram and spectrum analyzer facades are tracked, and a newer facade of either
        /// kind replaces the older one.
        /// </summary>
        private void AddMeasurement(MeasurementFacade facade)
        {
            SpectrogramMeasurement spectrogramMeas = facade as SpectrogramMeasurement;
            if (spectrogramMeas != null)
            {
                m_spectrogramMeas = spectrogramMeas;
            }
            else
            {
                SpectrumAnalyzerMeasurement specanMeas = facade as SpectrumAnalyzerMeasurement;
                if (specanMeas != null)
                {
                    m_specanMeas = specanMeas;
                }
            }
            DisableSpectrogramTrace();
        }

        private void RemoveMeasurement(MeasurementFacade facade)
        {
            if (facade == m_spectrogramMeas)
            {
                m_spectrogramMeas = null;
            }
            else if (facade == m_specanMeas)
            {
                m_specanMeas = null;
            }
            DisableSpectrogramTrace();
        }

        private void DisableSpectrogramTrace()
        {
            // The spectrogram trace stays disabled unless both a spectrogram and a spectrum
            // analyzer facade are attached.
            m_cells.SpecanParameterCells.DisableSpectrogramTrace.Value = (m_spectrogramMeas == null || m_specanMeas == null);
        }

        /// <summary>
        /// A new path object is created on the first call or when the selection changes.
        /// MinimizeNoise maps to LowestNoise, MinimizeSweep to HighestSFDR, and anything else to
        /// Default.
        /// </summary>
        private IRFInputSourceSignalPath GetSignalPathObject(IRFInputSourceSettings rfSS)
        {
            IRFInputSourceSignalPath spo = m_spo;

            // test for a new signal path
            SignalPathSelection sps = m_cells.SpecanParameterCells.SignalPath.Value;
            if (!m_oldSignalPathSelectionValid || sps != m_oldSignalPathSelection)
            {
                switch (sps)
                {
                    case SignalPathSelection.MinimizeNoise:
                        spo = rfSS.CreateSignalPathObject(SignalPathType.LowestNoise);
                        break;

                    case SignalPathSelection.MinimizeSweep:
                        spo = rfSS.CreateSignalPathObject(SignalPathType.HighestSFDR);
                        break;

                    case SignalPathSelection.Auto:
                        spo = rfSS.CreateSignalPathObject(SignalPathType.Default);
                        break;

                    default:
                        spo = rfSS.CreateSignalPathObject(SignalPathType.Default);
                        break;
                }
            }

            m_oldSignalPathSelection = sps;
            m_oldSignalPathSelectionValid = true;

            return spo;
        }

        private void IncrementSegment()
        {
            stepIndex = NextSegmentIndex;
        }

        /// <summary>
        /// The source gets the current segment center, plus a hint for the next center when that
        /// segment lies in the source's range. With one segment the hint is the same segment.
        /// </summary>
        private void RequestCF(IRFInputSourceSettings rfSS)
        {
            rfSS.CenterFrequency.Value = segments[stepIndex].center;

            if (IsSegmentValid(NextSegmentIndex))
            {
                double cf = segments[NextSegmentIndex].center;
                rfSS.NextCenterFrequencyHint.Value = cf;
            }
        }

        /// <summary>
        /// Wraps around the segment array; for example, with three segments, step 2 is followed by
        /// step 0.
        /// </summary>
        private int NextSegmentIndex
        {
            get
            {
                int i = stepIndex;
                ++i;
                if (i >= segments.Length)
                {
                    i = 0;
                }
                return i;
            }
        }

        /// <summary>
        /// This is an inclusive range check against the source center-frequency limits, and it
        /// returns false when no RF source settings are available.
        /// </summary>
        internal bool IsSegmentValid(StepSegment segment)
        {
            SourceInterfaces src = GetSource(typeof(IRFInputSourceSettings));
            if (src == null)
            {
                return false;
            }

            IRFInputSourceSettings rfSS = src.Settings as IRFInputSourceSettings;
            if (rfSS == null)
            {
                return false;
            }

            double minCF;
            double maxCF;
            rfSS.CenterFrequency.GetRange(out minCF, out maxCF);

            return (segment.center >= minCF && segment.center <= maxCF);
        }

        internal bool IsSegmentValid(int segmentIndex)
        {
            // Checks only that segments exist and that the index is below their count before
            // testing the range.
            return (segments != null && segmentIndex < segments.Length && IsSegmentValid(segments[segmentIndex]));
        }

        /// <summary>
        /// Takes the largest sample count among segments with a positive span and divides it by the
        /// sample rate. For example, 4096 samples at 200 MHz give 20.48 µs.
        /// </summary>
        private double MyAnalysisLength
        {
            get
            {
                int maxSampleCount = 0;
                foreach (StepSegment segment in segments)
                {
                    if (segment.span > 0 && maxSampleCount < segment.samples)
                        maxSampleCount = segment.samples;
                }

                return ((double)maxSampleCount / m_samplingFrequency);
            }
        }

        private IFastFrame GetFastFrameControl()
        {
            return GetRFSettings() as IFastFrame;
        }

        /// <summary>
        /// Stays at 1 unless CISPR processing is active without an RBW clamp, in which case the
        /// CISPR DSP derives it from the center frequency and RBW.
        /// </summary>
        private int NumberCISPRPieces
        {
            get
            {
                int numberCISPRPieces = 1;
                if (m_cisprProcessing && !m_acqBwTooLarge_CISPRMode)
                {
                    double t2;
                    cisprDSP.GetAcqParameters(this.m_centerFrequency, this.m_rbw, out t2, out numberCISPRPieces);
                }

                return numberCISPRPieces;
            }
        }

        /// <summary>
        /// Stays at zero under the same conditions in which NumberCISPRPieces stays at 1.
        /// </summary>
        private double CISPRT2
        {
            get
            {
                double t2 = 0;
                if (m_cisprProcessing && !m_acqBwTooLarge_CISPRMode)
                {
                    int numberCISPRPieces;
                    cisprDSP.GetAcqParameters(this.m_centerFrequency, this.m_rbw, out t2, out numberCISPRPieces);
                }

                return t2;
            }
        }

        private WindowType ConvertToWindowType(RBW_WindowType rbwType)
        {
            WindowType window;

            // Any window type not listed falls back to Gaussian.
            switch (rbwType)
            {
                case RBW_WindowType.Gaussian:
                    window = WindowType.Gaussian;
                    break;

                case RBW_WindowType.Kaiser:
                    window = WindowType.Kaiser;
                    break;

                case RBW_WindowType.FlatTop:
                    window = WindowType.Flattop;
                    break;

                case RBW_WindowType.BlackmanHarris:
                    window = WindowType.BlackmanHarris;
                    break;

                case RBW_WindowType.Hamming:
                    window = WindowType.Hamming;
                    break;

                case RBW_WindowType.Hann:
                    window = WindowType.Hann;
                    break;

                case RBW_WindowType.FourTermMinimumSidelobe:
                    window = WindowType.FourTermMinimumSidelobe;
                    break;

                default:
                    window = WindowType.Gaussian;
                    break;
            }

            return window;
        }

        private void OnFastFrameChanged(object sender, EventArgs e)
        {
            // Fast-frame availability changes restart only the primary measurement, and only when
            // the sequencer is using fast frame.
            if (this.Primary && m_cisprSequencer.UsingFastFrame)
            {
                ParameterCells.FireSettingsChangedEvent(true);
            }
        }

        private void OnAnalysisLengthAutoChanged(object sender, EventArgs e)
        {
            // In CISPR mode the acquisition schedule needs to be recalculated
            if (m_cisprMode)
            {
                ParameterCells.FireSettingsChangedEvent(true);
            }
        }
        private void OnCISPRModeChanged(object sender, EventArgs e)
        {
            // The settings are always reset here; the following call resets them again only if the
            // CISPR mode stored by the last Setup is on.
            ParameterCells.FireSettingsChangedEvent(true);
            OnAnalysisLengthAutoChanged(sender, e);
        }

#region members

        /// <summary>
        /// Only RF input source settings are accepted as a source.
        /// </summary>
        private static Type[] s_supportedSources = new Type[] {
            typeof(IRFInputSourceSettings)
            };

        private IsdbNotifyHelper m_disposedHelper;
        private IIQData m_iqData;
        private IRFInputDataSettings m_rfDataSettings;
        private MeasurementsSharedCells m_cells;
        private IRFInputSourceSignalPath m_spo;
        private SteppedSpectrumMCpp ssDSP;
        private CISPRWrapper cisprDSP;
        /// <summary>
        /// Stays null until Setup gets a segment plan from the DSP, and is cleared again when that
        /// step fails.
        /// </summary>
        private StepSegment[] segments;
        /// <summary>
        /// Indexes segments; it is -1 only between its reset and the first IncrementSegment in
        /// Setup.
        /// </summary>
        private int stepIndex;
        private int m_tracePoints;
        /// <summary>
        /// Set by TweakSignalPathSettingsChange and cleared by the next Setup after the dither
        /// toggle.
        /// </summary>
        private bool tweak = false;
        private SpectrogramMeasurement m_spectrogramMeas;
        private SpectrumAnalyzerMeasurement m_specanMeas;
        private double m_centerFrequency;
        private double m_rbw;
        private double m_rbwMax;
        private bool m_rbwDecreased;
        private double m_requestedAcqSpan;
        private bool m_oldSignalPathSelectionValid;
        private SignalPathSelection m_oldSignalPathSelection;
        /// <summary>
        /// Taken from the last received data settings and used by the reset path in Setup while
        /// stopped.
        /// </summary>
        private double m_dataCenterFrequency;
        private double m_dataSpan;
        private bool m_vbwEnabled;
        private double m_vbw;
        private SpectrumCISPRSequencer m_cisprSequencer;
        private double m_samplingFrequency;
        private bool m_cisprMode;
        private bool m_cisprPeakDetectorsOnly;
        private bool m_cisprProcessing;
        /// <summary>
        /// Set during fast-frame setup in Setup; while true, records are ignored.
        /// </summary>
        private bool m_fastFrameInUseError;
        private bool m_acqBwTooLarge_CISPRMode;
        private StatusConditionInformation m_cisprMessageInfo;
        private StatusConditionInformation m_fastFrameInUseInfo;
        private StatusConditionInformation m_setupFailureInfo;
        private StatusConditionInformation m_lengthNotAutoInfo;
        private StatusConditionInformation m_insufficientCISPRPiecesInfo;
        private StatusConditionInformation m_fastFrameInUseByOtherMeasurementInfo;

#endregion
    }
}
