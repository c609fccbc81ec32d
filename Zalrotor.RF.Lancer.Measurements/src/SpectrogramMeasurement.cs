using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Zalrotor.RF.Lancer.DSPLWrapper; // SteppedSpectrumMCpp
using Zalrotor.RF.Lancer.PluginsShared; // WaveformProcessing
using Zalrotor.RF.Lancer.Sources; // IIQData, IRFInputSourceSettings, IRFInputSourceSettingsDefaults
using Zalrotor.RF.RSA.Server; // Cell
using Zalrotor.RF.RSA.Shared; // IRecordSetCollection

namespace Zalrotor.RF.Lancer.Measurements
{
	/// <summary>
	/// Spectrogram Measurement
	/// </summary>
	public class SpectrogramMeasurement : MeasurementFacade, ISpectrogramMeasurement
	{
        /// <summary>
        /// Enumerated list for the Caching and passing of requests between methods.
        /// </summary>
        private enum RequestType
        {
            /// <summary>
            /// Each value stands for one kind of view request; CacheResultRequests enqueues them in
            /// the order LineRange, MarkerLine, SelectedLineNumberChanged, Clear, AutoScale, and
            /// RunResultRequests dispatches them first in, first out, so that order is kept.
            /// </summary>
            LineRange,
            MarkerLine,
            SelectedLineNumberChanged,
            Clear,
            AutoScale,
            /// <summary>
            /// None has no handler in RunResultRequests and falls through to its default branch.
            /// </summary>
            None,  // Must always be the last enum.
        }

        private delegate bool RangeChanged();

		#region Private Fields

        private const int maxZoomFactor = 30;

        /// <summary>
        /// Queue used to handle result requests in the proper order.
        /// </summary>
        private Queue m_cachedRequests;

        /// <summary>
        /// Spectrum DSP used for just FFTs.
        /// </summary>
		private SteppedSpectrumMCpp ssDSP;

        /// <summary>
        /// Line collection for unbacked lines.
        /// </summary>
		private UnbackedSpectrogramLines m_unbackedLines;

        /// <summary>
        /// Line collection for backed lines.
        /// </summary>
		private BackedSpectrogramLines m_backedLines;

        /// <summary>
        /// Line collection that is currently being used.
        /// </summary>
		private ISpectrogramLineCollection m_lineCollection;

        /// <summary>
        /// Acquisition timespan result. This is processed and is passed to the view.
        /// </summary>
        private AcquisitionTimeSpan m_acqTimespan;


        /// <summary>
        /// Timestamp and trigger position of the acquisition whose lines were last published, set
        /// when the first set is ready; ComputeTimestamps derives both the line reference time and
        /// the trigger time from this pair.
        /// </summary>
        private TimeStamp m_currentAcqTimestamp;
        private decimal m_currentAcqTriggerPoint;
        /// <summary>
        /// Refreshed by SendNewlinesToISDB through ComputeTimestamps and read by
        /// SetTriggerLineNumber to find which line holds the trigger.
        /// </summary>
        private TimeStamp m_triggerTimestamp;

        /// <summary>
        /// The VBW has shortened the analysis length to produce a too-large RBW. Line(s) should not be accepted
        /// </summary>
        private bool m_rbwAchieved;

       
        /// <summary>
        /// Zoom settings at which the pivot timestamp was last captured; until
        /// m_oldZoomFactorsValid is true the first CacheOffsetForZoomChange call only records them
        /// and does not treat them as a change.
        /// </summary>
        private bool m_oldZoomFactorsValid;
        private int m_oldZoomFactor;
        private ZoomMode m_oldZoomMode;

       
        /// <summary>
        /// Middle timestamp of the pivot line, used to find the same moment after a zoom change;
        /// its Valid flag is dropped when a record arrives while running, when offset or pivot
        /// moved since the last zoom adjustment, and during autoscale.
        /// </summary>
        private TimeStamp m_cachedTimestampAtPivot;

        
        /// <summary>
        /// Set when CacheOffsetForZoomChange captured a pivot for a new zoom, and consumed by
        /// ChangeOffsetForZoomChange after the line collections are reconfigured.
        /// </summary>
        private bool m_zoomHasChanged;
        private bool m_zoomFactorIncreased;
        /// <summary>
        /// Copies of the view's pivot line and its validity flag, taken by CacheScaling at each
        /// Setup.
        /// </summary>
        private long m_verticalPivotLine;
        private bool m_verticalPivotLineValid;
        private bool m_zoomOut;
        private int m_zoomFactor;
        /// <summary>
        /// Vertical offset read from the parameters in CacheScaling, truncated to an integer.
        /// </summary>
        private long m_verticalOffset;
        /// <summary>
        /// Offset last written by ChangeOffsetForZoomChange; starts at -1 and is set to
        /// -int.MaxValue by autoscale, so comparing it with m_verticalOffset tells whether the view
        /// moved since the last zoom adjustment.
        /// </summary>
        private long m_verticalOffsetForZoom;
        private decimal m_verticalPivotForZoom;
        /// <summary>
        /// Distance in lines from the vertical offset down to the pivot line, kept so the pivot
        /// stays the same number of lines from the top after the zoom changes.
        /// </summary>
        private long m_verticalPivotOffset;

        
        /// <summary>
        /// Vertical range from the parameters, handed to GetAutoScaleZoomOut by RequestAutoScale.
        /// </summary>
        private int m_verticalRange;
        private bool m_verticalAutoScale;
        /// <summary>
        /// True when RequestAutoScale had its scale value accepted; the next
        /// ChangeOffsetForZoomChange then skips its offset adjustment once, because autoscale
        /// already set the offset to 0.
        /// </summary>
        private bool m_lastScaleChangeFromAutoScale;

        
        /// <summary>
        /// Set by CacheScaling when zoom factor or direction differ from the previous Setup; the
        /// next running record then clears the result cell, and RunResultRequests signals
        /// AppearChanged and resets it.
        /// </summary>
        private bool m_scalingChanged;

        /// <summary>
        /// Set when a record is processed while stopped, so the first record after running again
        /// clears all lines.
        /// </summary>
        private bool m_reanalysisWasDone;
        /// <summary>
        /// Set by SetReanalyzing when reanalysis starts; DoSpectrogramPendingResetTraces treats it
        /// the same as a pending trace reset.
        /// </summary>
        private bool m_resetTracesForReanalysis;

        
        /// <summary>
        /// Last requested range handed to GetValidLineRange by RequestRangeOfLines.
        /// </summary>
        private LineRange m_cachedRangeRequest;
        
        
        
        private IRSASystem m_system;
		private SpectrogramCells m_cells;

        
        /// <summary>
        /// Detector from the trace detection parameter, converted in Setup and handed to both
        /// collections.
        /// </summary>
        private DetectorType m_detector;
		/// <summary>
		/// Trace result cell seen through its internal interface; CreateCells fills it with an
		/// as-cast, and Setup, record processing and the request handlers all read it without a
		/// null check.
		/// </summary>
		private ISpectrogramResultInternal m_resultCell;
		/// <summary>
		/// Given only to the active line collection, so that collection can report status through
		/// SetStatusConditions.
		/// </summary>
		private SetStatusCondition m_statusConditionDelegate;

        /// <summary>
        /// Spectrogram trace processing.
        /// </summary>
        private WaveformProcessing spectrogramTrace;

        /// <summary>
        /// Array for input to generate the spectrogram trace.
        /// </summary>
        private FloatArray spectrogramTraceArray;

        /// <summary>
        /// True from LeavingStoppedState until SetupComplete; in that window ResetTraces keeps the
        /// lines unless a reset is already pending.
        /// </summary>
        private bool m_inLeavingStoppedState;
        /// <summary>
        /// Created in Initialize and disposed explicitly in Dispose; Setup and record processing
        /// require it.
        /// </summary>
        private SpectrumCISPRSequencer m_cisprSequencer;

        /// <summary>
        /// Computed in Setup; while true every record is rejected with ErrorEncountered.
        /// </summary>
        private bool m_analysisLengthAutoError;
        /// <summary>
        /// Implementation cast to the spectrum implementation in Initialize; line collections,
        /// status items, the CISPR sequencer and IQ data all come from it.
        /// </summary>
        private SpectrumMeasurementsImplementation m_measImpl;

		#endregion

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="system">Receiver system.</param>
        public SpectrogramMeasurement(IRSASystem system)
            : base(system)
        {
            // Invalid timespan and zero timestamp until the first ready set fills them in
            // InternalProcessRecord.
            m_acqTimespan = AcquisitionTimeSpan.InvalidTimeSpan;
            m_currentAcqTimestamp = new TimeStamp(0);

            // The RBW is taken as met until SetStatusConditions reports otherwise.
            m_rbwAchieved = true;

            // Placeholders only; m_oldZoomFactorsValid stays false until CacheOffsetForZoomChange
            // records the first real zoom, so these are never compared.
            m_oldZoomFactor = int.MaxValue;
            m_oldZoomMode = ZoomMode.Undefined;

            // -1 marks that no pivot line, zoom offset or zoom pivot has been recorded yet.
            m_verticalPivotLine = -1;
            m_verticalOffsetForZoom = -1;
            m_verticalPivotForZoom = -1;

            spectrogramTrace = new WaveformProcessing();
            // Buffer of one spectrogram line length; SetSpectrogramTrace sets its Count to each
            // selected line before filling it.
            spectrogramTraceArray = new FloatArray(SpectrogramLine.Length);

            m_cachedRequests = new Queue();

			m_system = system;

			// The FFT-only DSP is registered for disposal with the measurement and shared by both
			// collections through InitLineCollection.
			MakeDisposable(ssDSP = new SteppedSpectrumMCpp());
			DeferResetTraces = false;
		}

		#region MeasurementBase

		/// <summary>
		/// Identifier used for the static measurement information and, through it, for looking up
		/// this measurement's marker parameters.
		/// </summary>
		private static string s_measurementId = "spectrogram";
		
        /// <summary>
        /// Gets the MeasurementId associated with the Spectrogram measurement.
        /// </summary>
        internal static string MeasId
        {
            get { return s_measurementId; }
        }
		
        /// <summary>
        /// Built once by the static constructor and shared by every instance.
        /// </summary>
        private static MeasurementViewInformation s_info;

        /// <summary>
        /// Gets the MeasurementType for this measurement.
        /// </summary>
        internal static MeasurementViewInformation Information
        {
            get { return s_info; }
        }

        /// <summary>
        /// Event fired when the Parameters cell has been created.
        /// </summary>
        internal event EventHandler ParametersCreated = null;

		/// <summary>
		/// Gets the Measurement Type.
		/// </summary>
		public override IMeasurementViewInformation Type
		{
            get { return Information; }
        }

		/// <summary>
		/// Gets whether this plug-in is in spectrum overview mode.
		/// </summary>
		public override bool IsSpectrumOverview
		{
            // Always true for this measurement.
            get { return true; }
        }

		/// <summary>
		/// Adds acquistion source.
		/// </summary>
		/// <param name="source">Acquistion source.</param>
		/// <param name="settings">Acquistion source settings.</param>
		public override void AddSource(IAcquisitionSourceInternal source, ISourceSettings settings)
        {
            // Source settings reach the parameter cells only when they are RF input settings; any
            // other kind goes to the base alone.
            base.AddSource(source, settings);
            IRFInputSourceSettings rfSettings = settings as IRFInputSourceSettings;
            if (rfSettings != null)
            {
                m_cells.ParameterCells.SourceSettings = rfSettings;
            }
        }

		/// <summary>
		/// Processes the specified results to generate the post-DPX result.
		/// </summary>
		/// <param name="result">Result to be processed.</param>
		/// <returns>Post-DPX traces.</returns>
		protected override ProcessDataResult ProcessResults(ProcessDataResult result)
        {
            // Results pass through unchanged.
            return result;
        }

		/// <summary>
		/// Record callback.
		/// </summary>
		/// <param name="recordSets">Records aquired</param>
		/// <returns>Post-DPX traces.</returns>
		public override ProcessDataResult ProcessRecordCallback(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singleShot, out bool lastInRecordSet)
        {
            // Each record is reported as the last one in its set.
            lastInRecordSet = true;
            // An error the implementation already hit short-circuits processing, so no lines are
            // built from this record.
            if (Implementation.ProcessRecordResult == ProcessDataResult.ErrorEncountered)
            {
                return ProcessDataResult.ErrorEncountered;
            }
            // IQ data is taken from the implementation rather than from recordSets; the record
            // sets are passed on so the collections can read backing data.
            return InternalProcessRecord(m_measImpl.IQData, singleShot, recordSets);
        }

		/// <summary>
		/// Record set callback.
		/// </summary>
		/// <param name="recordSets">Record sets aquired</param>
		/// <returns>Post-DPX traces.</returns>
		public override ProcessDataResult ProcessRecordSetCallback(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordSetInfo)
        {
            // Same error short-circuit as the record callback, using the record-set result.
            if (Implementation.ProcessRecordSetResult == ProcessDataResult.ErrorEncountered)
            {
                return ProcessDataResult.ErrorEncountered;
            }
            // Record-set callbacks are always processed as not single-shot.
            return InternalProcessRecord(m_measImpl.IQData, false, recordSets);
        }

		/// <summary>
		/// Resets the traces.
		/// </summary>
		public override void ResetTraces()
        {
            // While leaving a stopped state the lines are kept unless a reset is pending, so
            // resuming keeps the existing spectrogram; the selected-line trace is reset in every
            // case.
            if (!m_inLeavingStoppedState || ResetTracesPending)
            {
                Clear(false);
            }
            ResetSpectrogramTrace();
        }

		/// <summary>
		/// Processing before leaving a stopped state.
		/// </summary>
		/// <param name="resuming">true when resuming from a stopped state.</param>
		public override void LeavingStoppedState(bool resuming)
        {
            // Flag is cleared again in SetupComplete, bracketing the Setup that follows.
            m_inLeavingStoppedState = true;
            base.LeavingStoppedState(resuming);
        }

		/// <summary>
		/// To handled any operations that need to be performed after Setup is complete.
		/// </summary>
		public override void SetupComplete()
        {
            base.SetupComplete();
            m_inLeavingStoppedState = false;
        }

        /// <summary>
        /// Aborts the measurement.
        /// </summary>
        public override void Abort()
        {
            // When the parameters changed for settings, aborting proceeds at once.
            if (ParametersForSettingsChanged)
            {
                base.Abort(); // No analysis work is being done.
            }
            else
            {
                bool anyResultRequests = false;
                // The five outstanding request flags are read inside a database transaction.
                using (Sys.ISDB.BeginTransaction())
                {
                    anyResultRequests = AnyResultRequests();
                }
                // For a fast transition to stopped mode, we want to get Aborting out of the way, unless there is a result request.
                if (!anyResultRequests)
                {
                    base.Abort(); // No analysis work is being done.
                }
            }
        }

        public override void SetReanalyzing(bool reanalysisActive, bool reanalysisPaused)
        {
            // Only a fresh, unpaused start of reanalysis flags a line reset; it is carried out on
            // the next processed record by DoSpectrogramPendingResetTraces.
            if (reanalysisActive && !Reanalyzing && !reanalysisPaused)
                m_resetTracesForReanalysis = true;

            base.SetReanalyzing(reanalysisActive, reanalysisActive);  // Do not set resetTraces in base in non-stopped state;
        }

		/// <summary>
		/// Disposes resources.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();

			// The sequencer is not registered with MakeDisposable, so it is disposed here; it is
			// null if Initialize never ran.
			if (m_cisprSequencer != null)
				m_cisprSequencer.Dispose();
		}

        /// <summary>
        /// Provides a reference to the measurement's parameters.
        /// </summary>
        public ISpectrogramParameters Parameters
        {
            get
            {
                // Null before CreateCells has built the cells.
                return (m_cells == null) ? null : m_cells.ParameterCells;
            }
        }

        /// <summary>
        /// Provides a reference to the measurement's results.
        /// </summary>
        public ISpectrogramResults Results
        {
            get
            {
                return (m_cells == null) ? null : m_cells.ResultCells;
            }
        }

        /// <summary>
        /// Setup method.
        /// </summary>
        public override void Setup()
        {
            base.Setup();

            using (Sys.ISDB.BeginTransaction())
            {
                // In CISPR mode the analysis length must be Auto unless only peak detection is
                // used, and only the primary measurement raises this; while it holds,
                // InternalProcessRecord rejects every record.
                m_analysisLengthAutoError = Parameters.CISPRMode.Value &&
                    !Parameters.CISPRPeakOnly.Value &&
                    !SystemParameters.AnalysisTiming.LengthRequested.Auto &&
                    m_measImpl.Primary;
                MeasurementStatusCondition(m_measImpl.AnalysisLengthNotAutoInfo, m_analysisLengthAutoError);

                // Detector is converted from the trace detection setting and handed to both
                // collections below.
                m_detector = SpectrumMeasurementsSharedParameterCells.ConvertTraceDetection(m_cells.ParameterCells.Traces.Trace.Detection.Value);

                // Autoscale state is read before CacheResultRequests clears the outstanding
                // autoscale flag; reading it afterwards would always give false.
                m_verticalAutoScale = m_resultCell.OutstandingRequestAutoScale;
                // CacheScaling must run before CacheOffsetForZoomChange, which uses the zoom,
                // offset and pivot it stores.
                CacheScaling();
                // Turns outstanding flags into queued requests; they are replayed by
                // RunResultRequests after the collection is chosen.
                CacheResultRequests();
            }

            // Runs while m_lineCollection is still the previous collection, so the pivot timestamp
            // is captured from lines laid out at the old zoom.
            CacheOffsetForZoomChange(m_zoomFactor, m_zoomOut);

            ISpectrogramLineCollection selectedLines = null;
            bool multiAcq = m_cisprSequencer.MultiAcquisition;
            TraceProcessing processingBehavior = m_cells.ParameterCells.Traces.Trace.Processing.Value;
            // Processed traces, multi-acquisition and zoom-out use the unbacked collection; only
            // plain unprocessed single acquisition with zoom-in reads lines from backed record
            // sets.
            if ((processingBehavior != TraceProcessing.None) || multiAcq || m_zoomOut)
            {
                selectedLines = m_unbackedLines;
            }
            else
            {
                selectedLines = m_backedLines;
            }
            selectedLines.MultiAcq = multiAcq;

            // With processed traces or multi-acquisition the backed collection loses its zoom-in
            // parameter and zoom-in is capped at 1; otherwise it takes the parameter and
            // recomputes its allowed zoom range.
            if ((processingBehavior != TraceProcessing.None) || multiAcq)
            {
                m_backedLines.ZoomInParameter = null;
                m_cells.ParameterCells.ZoomIn.Maximum = 1; //not allow zoom in in multi acq.
            }
            else
            {
                m_backedLines.ZoomInParameter = m_cells.ParameterCells.ZoomIn;
                m_backedLines.SetZoomFactorRange();
            }

            // Both collections are configured, not only the selected one, because
            // InternalProcessRecord feeds each record to both and either may become active at a
            // later Setup.
            SetupLineCollection(m_unbackedLines, m_zoomFactor, m_zoomOut, m_detector, Reanalyzing);
            SetupLineCollection(m_backedLines, m_zoomFactor, m_zoomOut, m_detector, Reanalyzing);

            // Called before m_lineCollection is replaced, so it can compare the new choice with
            // the old one.
            SetupStatusReporting(selectedLines);

            selectedLines.SetOverlapAmount();

            // The largest vertical offset follows the capacity of the selected collection.
            m_cells.ParameterCells.SetMaxVerticalOffset(selectedLines.MaxCount);
            m_lineCollection = selectedLines;

            // Needs m_lineCollection to be the new collection already, since it looks up the
            // cached pivot timestamp there.
            ChangeOffsetForZoomChange();

            if (!ParametersForSettingsChanged)
            {
                // Aborting is cleared only when the parameters did not change for settings.
                ResetAborting();
            }

            // Replays the cached requests now that the active collection and zoom are set.
            RunResultRequests();

            if (!Stopped && !Reanalyzing)
            {
                DisplayCisprWaitingMessage(false);
            }
        }

        /// <summary>
        /// Performs measurement initialization.
        /// </summary>
        /// <param name="analysis">Analysis context to use when initializing.</param>
        public override void Initialize(IAnalysis analysis)
        {
            // Cast first, because InitLineCollection and the sequencer below both read m_measImpl.
            m_measImpl = Implementation as SpectrumMeasurementsImplementation;
            base.Initialize(analysis);
            // Both collections are created here and disposed with the measurement.
            MakeDisposable(m_unbackedLines = new UnbackedSpectrogramLines());
            MakeDisposable(m_backedLines = new BackedSpectrogramLines());
            InitLineCollection(m_unbackedLines);
            InitLineCollection(m_backedLines);
            // Both collections combine records into a line as the trace's processing says, one
            // line per update time.
            foreach (UnbackedSpectrogramLines lines in new UnbackedSpectrogramLines[] { m_unbackedLines, m_backedLines })
            {
                lines.TraceProcessingParameter = m_cells.ParameterCells.Traces.Trace.Processing;
                lines.AddLineCompressionTimeParameter = m_cells.ParameterCells.Traces.Trace.UpdateTime;
            }

            // Status reporting is wired before any collection is chosen; SetupStatusReporting
            // hands the delegate over later.
            InitializeMeasurementStatus();
            // Wraps the implementation's shared CISPR sequencer.
            m_cisprSequencer = new SpectrumCISPRSequencer(m_measImpl.CISPRSequencer);
        }

        /// <summary>
        /// Creats the cells used by the analyzer.
        /// </summary>
        /// <param name="db">The instrument state database used when creating cells.</param>
        /// <param name="collection">Collection for cells.</param>
        protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
        {
            // Cells use the identifier from the static information and the implementation's shared
            // cells; the trace result cell is then cast for internal access.
            m_cells = new SpectrogramCells(m_system, db, Analysis, Type.MeasurementIdentifier, m_measImpl.SharedCells);
            collection.AddChild(m_cells.ParameterCells);
            collection.AddChild(m_cells.ResultCells);
            m_resultCell = m_cells.ResultCells.Trace as ISpectrogramResultInternal;

            // The selected-line trace has no multi-trace processing, writes to SelectedLineResult,
            // and starts with a full line length.
            spectrogramTrace.MultiTraceProcessing = TraceProcessing.None;
            spectrogramTrace.Result = m_cells.ResultCells.SelectedLineResult;
            spectrogramTraceArray.Count = SpectrogramLine.Length;

            // Subscribers are told once the parameter and result cells exist.
            if (ParametersCreated != null)
            {
                ParametersCreated(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Does additional actions before going to stop state. Use it to stop the searching operation.
        /// </summary>
        public override void EnteringStoppedState()
        {
            base.EnteringStoppedState();
            // On stopping, a line still being built is published when the newest line in the cell
            // belongs to another record set, so the latest partial data stays visible.
            SpectrogramLine newestLine = m_lineCollection.GetIncompleteLatestLine();
            if (newestLine != null)
            {
                SpectrogramLine latestLine = m_resultCell.GetLine(0);
                if (latestLine == null || latestLine.RecordSetId != newestLine.RecordSetId)
                {
                    SendNewlinesToISDB(1, newestLine.RecordSetId, false);
                }
            }

            // Any CISPR wait message is removed on stopping.
            RemoveCisprWaitingMessage();
        }

        /// <summary>
        /// This method resets the spectrogram information, usually used when the settings change
        /// </summary>
        private void ResetSpectrogramTrace()
        {
            // Setup spectrum trace.
            spectrogramTrace.Reset(SpectrogramLine.Length, Parameters.StartFrequency.Value, Parameters.StopFrequency.Value);
        }

        /// <summary>
        /// Helper method to convert a range bool to the enum used by the DSPL.
        /// </summary>
        /// <param name="zoomOut">The range bool.</param>
        /// <returns>The zoom enum.</returns>
        private ZoomMode GetZoomMode(bool zoomOut)
        {
            return zoomOut ? ZoomMode.Out : ZoomMode.In;
        }

        #endregion //MeasurementBase

        static SpectrogramMeasurement()
        {
            // The icon is loaded from an embedded resource in the assembly holding SpectrogramView
            // and stored, with the id and display name, in the shared information.
            Icon icon = MeasurementBase.GetIcon(typeof(SpectrogramView),
                "Zalrotor.RF.Lancer.Measurements.Measurements.Spectrogram.HI.spectrogram.ico");
            s_info = new MeasurementViewInformation(SpectrogramMeasurement.MeasId, 0, "Spectrogram", icon, true);
        }

		#region Private Methods

        /// <summary>
        /// Wires settings that do not change between Setups, once in Initialize: the FFT DSP owned
        /// here, the implementation's stepped-spectrum DSP for settings, timing and overlap
        /// parameters, the frame cap and an abort check.
        /// </summary>
        private void InitLineCollection(ISpectrogramLineCollection lineCollection)
        {
            lineCollection.SpectrumDSP = ssDSP;
            lineCollection.DSPForSettings = m_measImpl.SteppedSpectrum;

            lineCollection.TimingParameters = SystemParameters.AnalysisTiming;

            lineCollection.OverlapEnableParameter = m_cells.ParameterCells.OverlapEnable;
            lineCollection.OverlapAmountParameter = m_cells.ParameterCells.OverlapAmount;

            // The frame cap is read once here; a later option change reaches the collection only
            // through another Initialize.
            lineCollection.MaxNumberFrames = MaxNumberFrames;
            // Lets the collection poll the measurement's Aborting state during long work.
            lineCollection.AbortingDelegate = MeasurementAborting;
		}

        private bool MeasurementAborting()
        {
            return Aborting;
        }


		/// <summary>
		/// Applies the settings that can change at each Setup: zoom factor and mode, detector, and
		/// frame length and sampling rate from the stepped-spectrum DSP; the allowed zoom range is
		/// recomputed after these values are in place.
		/// </summary>
		private void SetupLineCollection(ISpectrogramLineCollection lineCollection, int zoomFactor, bool zoomOut, DetectorType detector, bool reanalysis)
		{
			lineCollection.ZoomFactor = zoomFactor;
			lineCollection.Detector = detector;
			lineCollection.ZoomFactorMode = GetZoomMode(zoomOut);
            double samplingFrequency = m_measImpl.SteppedSpectrum.SamplingFrequency;
            // Frame length is the sample count of step 0.
            lineCollection.FrameLength = m_measImpl.SteppedSpectrum.GetNumberSamples(0);
			lineCollection.SamplingFrequency = samplingFrequency;

			lineCollection.SetZoomFactorRange();
		}

		private void SetupStatusReporting(ISpectrogramLineCollection lineCollection)
		{
            // Only acts when the active collection changes, including the first Setup when
            // m_lineCollection is null: the other collection stops reporting, old conditions are
            // cleared and the new one gets the delegate.
            if (m_lineCollection != lineCollection)
			{
                // Remove the delegate from the other line collection.
                if (lineCollection == m_backedLines)
                    m_unbackedLines.StatusConditionDelegate = null;
                else if (lineCollection == m_unbackedLines)
                    m_backedLines.StatusConditionDelegate = null;

				ClearAllStatusConditions();
				lineCollection.StatusConditionDelegate = m_statusConditionDelegate;
            }
		}

		private void InitializeMeasurementStatus()
		{
			m_statusConditionDelegate = SetStatusConditions;
		}

        private ProcessDataResult InternalProcessRecord(IIQData iqData, bool singleShot, IRecordSetCollection recordSets)
        {
            // Removes any CISPR wait message at entry, since data has arrived.
            RemoveCisprWaitingMessage();

            bool firstSetReady = false;
            int actualCisprPieces = 1;
            bool aborted = false;
            bool newData = false;

            // Outcome flags; aborted takes precedence, then a settings reset or new data give
            // FullResultsComplete, otherwise NoResults.
            bool resetForSettingsChange = false;
            bool spanChanged = false;
            bool cisprInsufficientPieces = false;
            bool cisprWaiting = false;

            // With the CISPR analysis length error active or no IQ data, the record is aborted and
            // the sequencer reset.
            if (!m_analysisLengthAutoError && iqData != null)
            {
                int recordSetId = iqData.RecordSetID;

                // While running, the first record after reanalysis clears all lines, or a zoom
                // change clears only the result cell; either way the pivot timestamp is dropped
                // because lines are about to move.
                if (!Stopped)
                {
                    if (m_reanalysisWasDone)
                    {
                        Clear(true);
                    }
                    else if (m_scalingChanged)
                    {
                        m_resultCell.Clear(true);
                    }

                    m_reanalysisWasDone = false;
                    m_cachedTimestampAtPivot.Valid = false;
                }
                else
                {
                    // A record processed while stopped marks reanalysis, so the next record while
                    // running starts from an empty spectrogram.
                    m_reanalysisWasDone = true;
                }

                int firstLine = 0;
                double sampleRate = m_measImpl.RFDataSettings.SamplingFrequency;
                int numberSamples = 0;

                int myAcqStart, myAnalysisLength;
                double myAnalysisStartTime;

                bool allRecordsDone = false;
                // Loops until the CISPR sequencer reports all records done; any failure breaks out
                // with aborted set.
                while (!allRecordsDone)
                {
                    // The analysis window is always taken from the implementation's current IQ
                    // data.
                    if (!GetMyAnalysisWindow(m_measImpl.IQData, m_measImpl.RFDataSettings, out myAcqStart, out myAnalysisLength, out myAnalysisStartTime, out actualCisprPieces))
                    {
                        aborted = true;
                        break;
                    }

                    int cisprAnalysisLength = m_cisprSequencer.GetAcquisitionLength(m_measImpl.RFDataSettings.SamplingFrequency);
                    // The window length is adjusted for the VBW filter against the CISPR
                    // acquisition length before both collections see it.
                    myAnalysisLength = VBW_Helper.GetValidVBWLength(this, myAnalysisLength, cisprAnalysisLength, m_measImpl.VBWEnabled);

                    // Pending resets run before any line is built from this record, so old lines
                    // are not mixed with new settings.
                    DoSpectrogramPendingResetTraces(myAcqStart, myAnalysisLength);

                    LinesStatus newLinesResult = LinesStatus.Success;
                    //Clear the RBW bad flag.
                    m_rbwAchieved = true;

                    try
                    {
                        //	Need segments, or an empty PDW cannot be handled
                        if (m_measImpl.SegmentsCount == 0)
                        {
                            aborted = true;
                            break;
                        }

                        // Both collections get the record sets, zoom range and window, so either
                        // can become active at a later Setup.
                        m_backedLines.RecordSets = recordSets;
                        m_unbackedLines.RecordSets = recordSets;

                        m_unbackedLines.SetZoomFactorRange();
                        m_backedLines.SetZoomFactorRange();

                        m_unbackedLines.SetAnalysisWindow(myAcqStart, myAnalysisLength);
                        m_backedLines.SetAnalysisWindow(myAcqStart, myAnalysisLength);

                        // Validity is taken for the implementation's current step.
                        bool validDataSet = m_measImpl.IsSegmentValid(m_measImpl.StepIndex);
                        int cisprDataset = m_cisprSequencer.CISPRDataSetIndex;
                        // Only the active collection's first line, sample count and span-changed
                        // flag are kept; the other collection is fed with its outputs discarded.
                        newLinesResult = m_lineCollection.NewRecord(iqData, m_measImpl.StepIndex, validDataSet, cisprDataset, actualCisprPieces, out firstLine, out numberSamples, out spanChanged);
                        // When the active collection is either of the two, this pair feeds the
                        // other one: active backed feeds unbacked in the first branch, active
                        // unbacked feeds backed in the second.
                        if (m_lineCollection != m_unbackedLines)
                        {
                            m_unbackedLines.NewRecord(iqData, m_measImpl.StepIndex, validDataSet, cisprDataset, actualCisprPieces, out _, out _, out _);
                        }
                        else if (m_lineCollection != m_backedLines)
                        {
                            m_backedLines.NewRecord(iqData, m_measImpl.StepIndex, validDataSet, cisprDataset, actualCisprPieces, out _, out _, out _);
                        }

                        // m_rbwAchieved was set true just before NewRecord, so only a
                        // SpectrogramLessRBW report arriving during NewRecord can reject the
                        // record here.
                        if ((newLinesResult != LinesStatus.Success) || !m_rbwAchieved)
                        {
                            aborted = true;
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Out of memory propagates to the caller; any other exception becomes an
                        // aborted record.
                        if (ex is OutOfMemoryException)
                        {
                            throw;
                        }
                        else
                        {
                            aborted = true;
                            break;
                        }
                    }

                    bool newdata;
                    bool datasetDone;
                    // Advances the sequencer, which reports whether the first set is ready and
                    // whether all records are done, ending the loop.
                    m_cisprSequencer.NextData(iqData, out newdata, out datasetDone, out firstSetReady, out allRecordsDone);

                    string progressMessage;
                    if (m_cisprSequencer.GetProgressMessage(out progressMessage))
                    {
                        MeasurementStatusCondition(m_measImpl.CISPRProgressMessageInfo, progressMessage != null, progressMessage);
                    }

                    // Fewer pieces than the sequencer's dataset count, for example 2 of 3, means
                    // incomplete CISPR data.
                    cisprInsufficientPieces = (actualCisprPieces < m_cisprSequencer.NumberCISPRDatasets);
                    // A non-primary measurement on fast frame treats the shortfall as waiting and
                    // stops; for the primary it raises a status condition but processing
                    // continues.
                    cisprWaiting = (cisprInsufficientPieces && !m_measImpl.Primary && m_cisprSequencer.UsingFastFrame);
                    bool cisprWaitingUnexpectedly = cisprInsufficientPieces && m_measImpl.Primary;
                    MeasurementStatusCondition(m_measImpl.InsufficientCISPRPiecesInfo, cisprWaitingUnexpectedly);

                    if (cisprWaiting)
                    {
                        aborted = true;
                        break;
                    }

                    // When the first set is ready, the acquisition timestamp, trigger position and
                    // timespan are recorded and the lines published in one transaction.
                    if (firstSetReady)
                    {
                        // A ready set at the start of the first segment reports full results even
                        // if no new line was published.
                        resetForSettingsChange = m_cisprSequencer.IsStartOfFirstSegment;

                        using (Sys.ISDB.BeginTransaction())
                        {
                            m_currentAcqTimestamp = iqData.Timestamp;
                            m_currentAcqTriggerPoint = iqData.TriggerPosition;

                            m_acqTimespan.TimeReference = iqData.Timestamp;
                            m_acqTimespan.Start = myAnalysisStartTime;
                            // Length is samples over rate, for example 1024 samples at 1.024 MHz
                            // gives 0.001 s.
                            m_acqTimespan.Length = numberSamples / sampleRate;
                            m_acqTimespan.RecordId = iqData.ID;
                            m_acqTimespan.RecordSetId = recordSetId;

                            newData = true;
                            // The firstLine value from NewRecord is passed as the number of new
                            // lines to publish.
                            SendNewlinesToISDB(firstLine, recordSetId, spanChanged);
                            // Requests queued in Setup and not yet run are dispatched after each
                            // ready set.
                            RunResultRequests();
                        }
                    }
                }
            }
            else
            {
                aborted = true;
            }

            // Any abort resets the implementation's CISPR sequencer so the next record starts a
            // fresh sequence.
            if (aborted)
            {
                m_measImpl.CISPRSequencer.Reset();
            }

            // The fast-frame condition is raised exactly while this measurement is waiting for
            // CISPR data.
            MeasurementStatusCondition(m_measImpl.FastFrameUsedByOtherMeasurementInfo, cisprWaiting);
            // The wait message is refreshed once a set has been published.
            if (firstSetReady)
            {
                DisplayCisprWaitingMessage(false);
            }

            if (aborted)
            {
                return ProcessDataResult.ErrorEncountered;
            }
            if (resetForSettingsChange)
            {
                return ProcessDataResult.FullResultsComplete;
            }
            if (newData)
            {
                return ProcessDataResult.FullResultsComplete;
            }

            return ProcessDataResult.NoResults;
        }

        private bool GetMyAnalysisWindow(IRecord record, IRFInputDataSettings dataSettings, out int acqStart, out int analysisLength, out double analysisStartTime, out int actualCisprPieces)
        {
            // One piece is reported unless the sequencer counts otherwise after a successful
            // window.
            actualCisprPieces = 1;

            // Uses the sample period from the data settings, for example 100 MHz sampling gives 10
            // ns; only acquisition start, analysis length and start time are kept from the base
            // window.
            bool success = base.GetAnalysisWindow(m_measImpl.IQData, 1.0 / dataSettings.SamplingFrequency, (int)dataSettings.AcquisitionSamples, 0, 3, 1000000000, out acqStart, out int winStart, out int trigStart, out analysisLength, out int trigDelay, out int wpTrigDelay, out bool winStartFoundInData, out analysisStartTime, 0.0);

            if (success)
            {
                // Only after a good base window does the sequencer count the pieces and narrow
                // start, length and start time; its result decides success.
                actualCisprPieces = m_cisprSequencer.GetActualCisprPieces(record, dataSettings, acqStart);
                success = (m_cisprSequencer.GetAnalysisWindow(dataSettings, ref acqStart, ref analysisLength, ref analysisStartTime, out _));
            }

            return success;
        }

        private void ConnectMeasurementMarkerExtension()
        {
            // Attaches a spectrogram extension backed by this measurement's results to every
            // system marker that has a measurement marker for this measurement's id.
            foreach (IMarkerParameter markerParameter in Analysis.SystemParameters.Markers.Markers)
            {
                IMeasurementMarkerParameter markerMeas = markerParameter.GetMeasurementMarker(s_info.MeasurementIdentifier);
                if (markerMeas != null)
                {
                    markerMeas.Extension = new SpectrogramMeasurementMarkerExtension(Results);
                }
            }
        }

        private void SendNewlinesToISDB(int numberNewLines, int recordSetId, bool latestLineChanged)
        {
            // A frozen result cell receives no lines, timestamps or trace updates.
            if (m_resultCell.Frozen)
                return;

            if (numberNewLines > 0)
            {
                // A record set id at or below the one last published resets the cell's line count
                // before inserting.
                if (recordSetId <= m_resultCell.CurrentRecordSetId)
                {
                    m_resultCell.ResetNumberLines(false);
                }

                TimeStamp reference;
                // Also refreshes m_triggerTimestamp, which SetTriggerLineNumber reads below.
                ComputeTimestamps(out reference, out m_triggerTimestamp);

                double resolutionBandwidth = 0.0;

                // Numbering starts at the first line of the requested range, clamped at 0.
                long firstLineNumber = Math.Max(0, m_resultCell.RequestedValidRange.First);

                // Insert session with the time bounds and timespan; it is disposed in the finally
                // even on early return.
                IDisposable t = m_resultCell.BeginInsertLine(reference, m_lineCollection.EarliestTimestamp, m_lineCollection.LatestTimestamp, m_acqTimespan);
                try
                {
                    for (int i = numberNewLines - 1; i >= 0; i--)
                    {
                        // Returning early skips setting the record set id, RBW, trace and trigger
                        // line, though the finally still closes the session.
                        if (Aborting)
                            return;

                        long lineNumber = firstLineNumber + i;

                        if (m_resultCell.RequestedValidRange.InRange(lineNumber))
                        {
                            SpectrogramLine newLine;
                            LinesStatus lineStatus = m_lineCollection.GetLine(lineNumber, out newLine);

                            if (lineStatus == LinesStatus.Aborted)
                            {
                                return;
                            }
                            else if (newLine != null)
                            {
                                m_resultCell.InsertLine(newLine);
                                // Keeps the RBW of the last inserted line.
                                resolutionBandwidth = newLine.ResolutionBandwidth;
                            }
                        }
                    }

                    // Markers and selected line are refreshed inside the session, after the new
                    // lines are in.
                    SetNumberLinesPerRecord();
                    SetMarkerLines();
                    SetSelectedLine();
                }
                finally
                {
                    if (t != null)
                        t.Dispose();
                }

                // Recorded after inserting, so the next call can compare ids against it.
                m_resultCell.SetCurrentRecordSetId(recordSetId);

                // Update the RBW for all new lines because the actual RBW is the same for all lines.
                m_cells.ResultCells.ActualResolutionBandwidth.SetValue(resolutionBandwidth, m_acqTimespan);
                SetSpectrogramTrace();
                SetTriggerLineNumber();
            }
            else if (latestLineChanged)
            {
                SpectrogramLine line;
                LinesStatus lineStatus = m_lineCollection.GetLine(0, out line);
                if (lineStatus != LinesStatus.Aborted && line != null)
                {
                    m_resultCell.ChangeLine(0, line);
                }
                SetSpectrogramTrace();
                SetTriggerLineNumber();
            }
        }

        /// <summary>
        /// Callback given to the active line collection; each reported item becomes a status
        /// condition, and the RBW items ask the implementation to judge val.
        /// </summary>
        public void SetStatusConditions(int err, double val, bool enable, string analysisFailureMessage)
        {
            switch (err)
            {
                case SanityItem.SpectrogramAnalysisFailue:
                    // The failure message travels with the condition.
                    MeasurementStatusCondition(err, enable, analysisFailureMessage);
                    break;

                case SanityItem.SpectrogramCantGetIQData:
                    MeasurementStatusCondition(err, enable);
                    break;

                case SanityItem.SpectrogramMoreRBW:
                    // MoreRBW shows only when enabled and the implementation confirms an increase,
                    // together with its option text.
                    bool rbwIncreased = false;
                    string optionText = string.Empty;
                    if (enable)
                        rbwIncreased = m_measImpl.RBWIncreased(val, ref optionText);
                    MeasurementStatusCondition(err, rbwIncreased, optionText);
                    break;

                case SanityItem.SpectrogramLessRBW:
                    // LessRBW also sets m_rbwAchieved, which makes InternalProcessRecord reject
                    // the record when the RBW is not met.
                    m_rbwAchieved = true;
                    if (enable)
                        m_rbwAchieved = m_measImpl.RBWAchieved(val);
                    MeasurementStatusCondition(err, !m_rbwAchieved);
                    break;

                // These values are accepted without any status change.
                case 105:
                case 1003:
                    break;
            }
        }

        private void ClearAllStatusConditions()
        {
            // Clears the conditions the previous collection may have raised, before the new one
            // takes over reporting.
            MeasurementStatusCondition(SanityItem.SpectrogramAnalysisFailue, false);
            MeasurementStatusCondition(SanityItem.SpectrogramCantGetIQData, false);
            MeasurementStatusCondition(SanityItem.SpectrogramMoreRBW, false);
            MeasurementStatusCondition(1003, false);
            MeasurementStatusCondition(SanityItem.SpectrogramLessRBW, false);
        }

        /// <summary>
        /// Sets the spectrogram trace, with the currently selected line
        /// </summary>
        private void SetSpectrogramTrace()
        {
            // Updates the single selected-line trace, unless the spectrogram trace is disabled or
            // frozen in the view.
            using (ITransaction transaction = Sys.ISDB.BeginTransaction())
            {
                if (!m_cells.ParameterCells.DisableSpectrogramTrace.Value)
                {
                    if (m_cells.ParameterCells.SelectedSpectrogramTraceParameters.FreezeInView.Value == false)
                    {
                        int selectedLineNumber = (int)m_cells.ParameterCells.SelectedLineNumber.Value;
                        string selectedLineInformation = null;

                        // The line comes from the result cell, not the collection, so only
                        // published lines appear.
                        SpectrogramLine selectedLine = m_resultCell.GetLine(selectedLineNumber);
                        if (selectedLine != null)
                        {
                            spectrogramTraceArray.Count = selectedLine.Count;
                            selectedLine.GetSpectrum(spectrogramTraceArray, spectrogramTrace.YUnits);

                            // Find the Selected line information
                            string[] times = m_resultCell.RelativeTimeString(selectedLine);
                            selectedLineInformation = string.Format("Line {0}, {1}{2}", selectedLineNumber, times[0], times[1]);
                        }
                        else
                        {
                            // A missing line empties the buffer and marks the information as
                            // invalid.
                            spectrogramTraceArray.Count = 0;
                            selectedLineInformation = "invalid";
                        }
                        m_cells.ParameterCells.SelectedSpectrogramTraceInformation.Value = selectedLineInformation;

                        if (spectrogramTraceArray.Count > 0)
                        {
                            spectrogramTrace.AddTrace(spectrogramTraceArray, 0, AcquisitionTimeSpan.InvalidTimeSpan);
                        }
                        else
                        {
                            // Reset the processing when there is a trace of nulls.
                            spectrogramTrace.ResetProcessing();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines the line number for the trigger, if it is in the view.
        /// </summary>
        private void SetTriggerLineNumber()
        {
            // Maps the trigger time to a line of the active collection; with no line there the
            // number becomes -1, otherwise the flag tells whether the trigger time lies inside
            // that line.
            long triggerNumber = m_lineCollection.GetLineNumber(m_triggerTimestamp);
            m_lineCollection.GetLine(triggerNumber, out SpectrogramLine triggerLine);
            bool timestampInLine;
            if (triggerLine == null)
            {
                timestampInLine = false;
                triggerNumber = -1;
            }
            else
            {
                timestampInLine = triggerLine.ContainsTime(m_triggerTimestamp);
            }

            m_resultCell.SetTriggerLineNumber(triggerNumber, timestampInLine);
        }

        /// <summary>
        /// Sets the number of lines per record in the ISDB.
        /// </summary>
        private void SetNumberLinesPerRecord()
        {
            // Copied from the active collection after new lines or a new range.
            m_resultCell.SetNumberOfLinesPerRecord(m_lineCollection.NumberLinesPerRecord);
        }

        /// <summary>
        /// Gets the maximum number of frames.
        /// </summary>
        /// <returns>The maximum number of frames.</returns>
        private int MaxNumberFrames
        {
            get
            {
                // The extended memory option allows four times as many frames, 125000 instead of
                // 31250.
                return Sys.Options.EnabledOptions.SoftwareOptionEnabled((int)LancerSoftwareOptions.FMT_ExtendedMemory) ? 125000 : 31250;
            }
        }

        /// <summary>
        /// Cache the scaling values needed for changing the offset with zoom changes.
        /// </summary>
        private void CacheScaling()
        {
            // New zoom is compared with the values stored at the previous Setup before they are
            // overwritten.
            m_cells.ParameterCells.GetZoomInformation(out int zoomFactor, out bool zoomOut);
            m_scalingChanged = zoomFactor != m_zoomFactor || zoomOut != m_zoomOut;

            // Offset and range decimals are truncated to integers.
            m_verticalOffset = (int)m_cells.ParameterCells.VerticalOffset.ValueDecimal;

            m_verticalPivotLine = m_cells.ParameterCells.VerticalPivotLine;
            m_verticalPivotLineValid = m_cells.ParameterCells.VerticalPivotLineValid;

            m_verticalRange = (int)m_cells.ParameterCells.VerticalRange.ValueDecimal;

            m_zoomFactor = zoomFactor;
            m_zoomOut = zoomOut;
        }

        /// <summary>
        /// Clear the plot when the parameters change and update the reset trace request and status.
        /// </summary>
        /// <param name="anOffset">The new record offset.</param>
        /// <param name="anLength">The new record length.</param>
        private void DoSpectrogramPendingResetTraces(int anOffset, int anLength)
        {
            // Either a pending reset or a reanalysis start clears lines silently and resets the
            // trace, then both flags are cleared so it happens once.
            bool aParameterChange = ResetTracesPending || m_resetTracesForReanalysis;

            if (aParameterChange)
            {
                ResetTraces(true);
                ResetTracesPending = false;
                m_resetTracesForReanalysis = false;
            }
        }

        /// <summary>
        /// Resets the trace and both trace representations.
        /// </summary>
        /// <param name="silent">When true supress the state change.</param>
        private void ResetTraces(bool silent)
        {
            // Clears both line collections and the result cell, then restarts the selected-line
            // trace.
            Clear(silent);
            ResetSpectrogramTrace();
        }

        private void DisplayCisprWaitingMessage(bool removeOnFirst)
        {
            // The sequencer decides whether there is a message; a null message removes the
            // condition.
            if (m_cisprSequencer.GetWaitForDataMessage(removeOnFirst, out string message))
            {
                MeasurementStatusCondition(m_measImpl.CISPRProgressMessageInfo, message != null, message);
            }
        }

        private void RemoveCisprWaitingMessage()
        {
            // The condition is cleared only when the sequencer had a wait message to remove.
            if (m_cisprSequencer.RemoveWaitForDataMessage())
            {
                MeasurementStatusCondition(m_measImpl.CISPRProgressMessageInfo, false);
            }
        }

        /// <summary>
        /// Clears the lines.
        /// </summary>
        private void Clear(bool silentClear)
        {
            // Both collections are emptied together, so neither keeps lines from before.
            m_backedLines.Clear();
            m_unbackedLines.Clear();

            m_resultCell.ResetNumberLines(silentClear);

            // Last of -1 gives an empty range from the current first line when that line is 0 or
            // more.
            LineRange reqRange = new LineRange(m_resultCell.RequestedValidRange.First, -1);
            m_backedLines.SetLineRange(reqRange, null);
            m_unbackedLines.SetLineRange(reqRange, null);
            m_resultCell.ResetRangeOfLines(silentClear);
        }

        private long GetInstalledMemory()
        {
            // dwLength must hold the struct size before the Windows call fills in the rest; total
            // physical bytes are returned.
            MEMORYSTATUSEX memStatus = new MEMORYSTATUSEX();
            memStatus.dwLength = (uint)Marshal.SizeOf(memStatus);
            GlobalMemoryStatusEx(ref memStatus);
            return (long)memStatus.ullTotalPhys;
        }

        /// <summary>
        /// Sequential layout keeps the field order the native call expects.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct MEMORYSTATUSEX
        {
            public uint dwLength;
            public uint dwMemoryLoad;
            public ulong ullTotalPhys;
            public ulong ullAvailPhys;
            public ulong ullTotalPageFile;
            public ulong ullAvailPageFile;
            public ulong ullTotalVirtual;
            public ulong ullAvailVirtual;
            public ulong ullAvailExtendedVirtual;
        }

        [DllImport("kernel32.dll", EntryPoint = "GlobalMemoryStatusEx")]
        static extern bool GlobalMemoryStatusEx(ref MEMORYSTATUSEX lpBuffer);

        /// <summary>
        /// This caches the requests that come in that if not handled will cause the measurement to hang.
        /// </summary>
        private void CacheResultRequests()
        {
            // The queue is rebuilt at each Setup; each set flag becomes one request and is
            // cleared, because the request handlers return early while their flag is still set.
            m_cachedRequests.Clear();

            if (m_resultCell.OutstandingRequestRangeOfLinesRequest)
            {
                m_cachedRequests.Enqueue(RequestType.LineRange);
                m_resultCell.OutstandingRequestRangeOfLinesRequest = false;
            }

            if (m_resultCell.OutstandingRequestMarkerLineRequest)
            {
                m_cachedRequests.Enqueue(RequestType.MarkerLine);
                m_resultCell.OutstandingRequestMarkerLineRequest = false;
            }

            if (m_resultCell.OutstandingSelectedLineNumberChangedRequest)
            {
                m_cachedRequests.Enqueue(RequestType.SelectedLineNumberChanged);
                m_resultCell.OutstandingSelectedLineNumberChangedRequest = false;
            }

            if (m_resultCell.OutstandingRequestClear)
            {
                m_cachedRequests.Enqueue(RequestType.Clear);
                m_resultCell.OutstandingRequestClear = false;
            }

            if (m_resultCell.OutstandingRequestAutoScale)
            {
                m_cachedRequests.Enqueue(RequestType.AutoScale);
                m_resultCell.OutstandingRequestAutoScale = false;
            }
        }

        private bool AnyResultRequests()
        {
            // Checks the same five flags as CacheResultRequests but leaves them set.
            if (m_resultCell.OutstandingRequestRangeOfLinesRequest)
            {
                return true;
            }

            if (m_resultCell.OutstandingRequestMarkerLineRequest)
            {
                return true;
            }

            if (m_resultCell.OutstandingSelectedLineNumberChangedRequest)
            {
                return true;
            }

            if (m_resultCell.OutstandingRequestClear)
            {
                return true;
            }

            if (m_resultCell.OutstandingRequestAutoScale)
            {
                return true;
            }

            return false;
        }

        private void RunResultRequests()
        {
            while (m_cachedRequests.Count > 0)
            {
                // Requests run in the order they were queued.
                RequestType request = (RequestType)m_cachedRequests.Dequeue();

                switch (request)
                {
                    case RequestType.LineRange:
                        this.RequestRangeOfLines();
                        break;
                    case RequestType.MarkerLine:
                        this.RequestMarkerLine();
                        break;
                    case RequestType.SelectedLineNumberChanged:
                        this.SelectedLineNumberChanged();
                        break;
                    case RequestType.Clear:
                        // Clear runs the public ResetTraces, so it also follows the
                        // leaving-stopped rule.
                        this.ResetTraces();
                        break;
                    case RequestType.AutoScale:
                        this.RequestAutoScale();
                        break;
                    default:
                        break;
                }
            }

            // A zoom change is announced once, after all queued requests ran.
            if (m_scalingChanged)
            {
                m_resultCell.AppearChanged();
                m_scalingChanged = false;
            }
        }

        private void RequestRangeOfLines()
        {
            long vertLength = 0;
            LineRange reqRange;
            ZoomMode zoomMode;

            using (Sys.ISDB.BeginTransaction())
            {
                // Nothing happens before Setup has chosen a collection.
                if (m_lineCollection == null)
                {
                    return;
                }

                // A range request raised since Setup is still flagged and will be cached by the
                // next Setup, so this one is skipped.
                if (m_resultCell.OutstandingRequestRangeOfLinesRequest)
                    return;

                reqRange = m_resultCell.RequestedValidRange;
                zoomMode = GetZoomMode(m_zoomOut);
                // Zoom is applied to the active collection before its line count is read.
                m_lineCollection.ZoomFactor = m_zoomFactor;
                m_lineCollection.ZoomFactorMode = zoomMode;
                vertLength = m_lineCollection.Count;

                // The requested range is kept in m_cachedRangeRequest.
                m_cachedRangeRequest = reqRange;

                GetValidLineRange(reqRange, vertLength, null, m_zoomFactor, zoomMode);
            }
        }

        private void RequestMarkerLine()
        {
            using (Sys.ISDB.BeginTransaction())
            {
                if (m_lineCollection == null)
                {
                    return;
                }

                // Skipped while a newer marker request is still flagged, same as the range
                // request.
                if (m_resultCell.OutstandingRequestMarkerLineRequest)
                    return;

                m_lineCollection.ZoomFactor = m_zoomFactor;
                m_lineCollection.ZoomFactorMode = GetZoomMode(m_zoomOut);
                SetMarkerLines();
            }
        }

        private void SelectedLineNumberChanged()
        {
            using (Sys.ISDB.BeginTransaction())
            {
                if (m_lineCollection == null)
                {
                    return;
                }

                // Skipped while a newer selection change is still flagged; otherwise the selected
                // line and its trace are refreshed.
                if (m_resultCell.OutstandingSelectedLineNumberChangedRequest)
                    return;

                m_lineCollection.ZoomFactor = m_zoomFactor;
                m_lineCollection.ZoomFactorMode = GetZoomMode(m_zoomOut);
                SetSelectedLine();
                SetSpectrogramTrace();
            }
        }

        private void RequestAutoScale()
        {
            using (Sys.ISDB.BeginTransaction())
            {
                if (m_lineCollection == null)
                {
                    return;
                }

                if (m_resultCell.OutstandingRequestAutoScale)
                    return;

                // The unbacked collection gives the zoom-out needed for m_verticalRange, whichever
                // collection is active.
                int zoomOut = this.m_unbackedLines.GetAutoScaleZoomOut(m_verticalRange);
                // The scale is the negated zoom-out, for example 4 becomes -4; the flag records
                // whether the value was accepted.
                m_lastScaleChangeFromAutoScale = m_cells.ParameterCells.VerticalScale.SetValueDecimal((decimal)-zoomOut) == SetVal.OK;
                m_cells.ParameterCells.VerticalOffset.ValueDecimal = 0;
            }
        }

        /// <summary>
        /// Determines a range of lines starting at the earliest available time or at the time of the line 
        /// pointed to by the trace start sequence number, up to a max of vertLength lines, provided that
        /// the range contains at least firstLineSeqNum.
        /// newest lines are first (first = 0), Higher sequence numbers are older lines.
        /// </summary>
        /// <param name="reqRange">The range of lines requested.</param>
        /// <param name="lineCollectionCount">The total number of lines captured.</param>
        /// <param name="rangeHasChanged">Used when the range is being requested again and does not want to tie up the SDB.</param>
        /// <param name="zoomFactor">The zoom factor used to determine detector zoom factor.</param>
        /// <param name="zoomMode">The zoom mode used to determine the detector zoom mode.</param>
        /// <returns>Returns true if the requested range is valid.</returns>
        private bool GetValidLineRange(LineRange reqRange, long lineCollectionCount, AbortPrepare rangeHasChanged, int zoomFactor, ZoomMode zoomMode)
        {
            // This clamps the range to only the actual number of lines.
            reqRange.Last = Math.Min(lineCollectionCount - 1, reqRange.Last);
            // FirstLine is actually the index into the line collection in terms of the number of spaces older than the newest one.
            // LastLine is FirstLine + DesiredVertLength - 1, since the line numbers get larger as they get older.

            m_resultCell.RequestedRangeInProcess();

            // The clamped range, for example 0..250 with 100 lines captured becoming 0..99, is
            // handed to the collection before any line is fetched.
            m_lineCollection.SetLineRange(reqRange, rangeHasChanged);

            // Compute some time information that applies to all lines
            ComputeTimestamps(out TimeStamp reference, out _);

            // Loop through all the lines in the requested range, and insert what we get
            // Process lines such that the ISDB records are ordered by their line number.
            using (IDisposable transaction = m_resultCell.BeginSetRequestedRange(reference, m_lineCollection.EarliestTimestamp, m_lineCollection.LatestTimestamp, reqRange))
            {
                // Only lines the collection returns are set; missing lines leave gaps in the cell.
                for (long lineNum = reqRange.First; lineNum <= reqRange.Last; lineNum++)
                {
                    m_lineCollection.GetLine(lineNum, out SpectrogramLine line);
                    if (line != null)
                    {
                        m_resultCell.SetRequestedLineInRange(lineNum, line);
                    }
                }
            }

            // Marker lines if necessary
            SetMarkerLines();
            // Dependent results are refreshed for the new range.
            SetSelectedLine();
            SetSpectrogramTrace();
            SetNumberLinesPerRecord();
            SetTriggerLineNumber();

            // Always returns true.
            return true;
        }


        /// <summary>
        /// This function caches the data around the current view appearance that is needed to determine what the vertical offset should
        /// be if the zoom factor changes.
        /// </summary>
        /// <param name="zoomFactor">The new zoom factor.</param>
        /// <param name="zoomOut">The new zoom state indicator.</param>
        private void CacheOffsetForZoomChange(int zoomFactor, bool zoomOut)
        {
            // Uses m_verticalOffset, the pivot and m_lineCollection as stored by CacheScaling and
            // the previous Setup.
            ZoomMode newZoomMode = GetZoomMode(zoomOut);

            if (!m_verticalAutoScale)
            {
                if (!m_oldZoomFactorsValid)
                {
                    // This is the first time after opening the plugin.
                    m_zoomFactorIncreased = false;

                    m_oldZoomFactor = zoomFactor;
                    m_oldZoomMode = newZoomMode;
                    m_oldZoomFactorsValid = true;
                }
                else if (m_oldZoomFactor != zoomFactor || m_oldZoomMode != newZoomMode)
                {
                    // If the view's offset differs from the first line the active collection
                    // holds, the range is requested again before the pivot is looked up.
                    bool doRequestRangeOfLines = (m_verticalOffset != m_lineCollection.CurrentLineRange.First);
                    if (doRequestRangeOfLines)
                        RequestRangeOfLines();

                    // Moving the offset or pivot since the last zoom adjustment makes the cached
                    // pivot timestamp stale.
                    if (m_verticalOffset != m_verticalOffsetForZoom || m_verticalPivotLine != m_verticalPivotForZoom)
                    {
                        m_cachedTimestampAtPivot.Valid = false;
                    }

                    // The old zoom is replaced only when a pivot timestamp is available; otherwise
                    // the old values stay and the change is tried again at the next Setup.
                    if (UpdateTimestampAtPivot())
                    {
                        // True when, for example, the factor goes from 2 to 4.
                        m_zoomFactorIncreased = m_oldZoomFactor < zoomFactor;

                        m_oldZoomFactor = zoomFactor;
                        m_oldZoomMode = newZoomMode;
                        m_zoomHasChanged = true;
                    }
                }
            }
            else // autoScaling.
            {
                // Autoscale sets the offset, so the zoom is recorded without a pivot.
                m_oldZoomFactor = zoomFactor;
                m_oldZoomMode = newZoomMode;

                // -int.MaxValue makes the next non-autoscale change see the offset and pivot as
                // moved and capture a new pivot.
                m_verticalPivotForZoom = -int.MaxValue;
                m_verticalOffsetForZoom = -int.MaxValue;

                m_cachedTimestampAtPivot.Valid = false;
            }
        }

        private bool UpdateTimestampAtPivot()
        {
            // True when a pivot timestamp is cached already or can be captured now.
            bool retVal = true;
            if (!m_cachedTimestampAtPivot.Valid)
            {
                retVal = false;

                // Try to remember the timestamp of the pivot line to look for next time it's needed.
                long pivotLine = Math.Max(0, m_verticalPivotLineValid ? m_verticalPivotLine : m_verticalOffset);
                // The parameter's pivot flag is used up once read.
                m_cells.ParameterCells.VerticalPivotLineValid = false;
                m_lineCollection.GetLine(pivotLine, out SpectrogramLine pivot);
                if (pivot != null)
                {
                    m_cachedTimestampAtPivot = pivot.MidLineTimestamp;
                    m_cachedTimestampAtPivot.Valid = true;
                    m_verticalPivotOffset = pivotLine - m_verticalOffset;
                    retVal = true;
                }
            }

            return retVal;
        }

        /// <summary>
        /// This function calculates the new vertical offset when the zoom factor changes, and does not trigger a result change.
        /// </summary>
        private void ChangeOffsetForZoomChange()
        {
            // Runs only after CacheOffsetForZoomChange captured a pivot and only without
            // autoscale.
            if (m_zoomHasChanged && !m_verticalAutoScale)
            {
                // After an autoscale change both flags are cleared and the offset stays as
                // autoscale set it.
                if (m_lastScaleChangeFromAutoScale)
                {
                    this.m_lastScaleChangeFromAutoScale = false;
                    m_zoomHasChanged = false;
                    return;
                }

                m_zoomHasChanged = false;

                // The line now holding the cached timestamp in the rezoomed collection, with
                // negative results clamped to 0.
                long chosenLineNumber = m_lineCollection.GetLineNumber(m_cachedTimestampAtPivot);
                chosenLineNumber = Math.Max(0, chosenLineNumber);

                SpectrogramLine chosenTimeLine;
                m_lineCollection.GetLine(chosenLineNumber, out chosenTimeLine);
                if (chosenLineNumber >= 0 && chosenTimeLine != null)
                {
                    // trace offset equals the vertical offset required to display the line that required the same timestamp.
                    m_verticalOffsetForZoom = chosenLineNumber - m_verticalPivotOffset;

                    // Copy values for future compares.
                    m_verticalPivotForZoom = m_verticalPivotLine;

                    using (Sys.ISDB.BeginTransaction())
                    {
                        // Written to the parameter, which the next CacheScaling reads back into
                        // m_verticalOffset.
                        m_cells.ParameterCells.VerticalOffset.Value = m_verticalOffsetForZoom;
                    }
                }
            }
        }

        private void SetMarkerLines()
        {
            // Skipped before Setup or when the cell has no marker lines.
            if (m_lineCollection == null || m_resultCell.MarkerLines == null)
                return;

            // All marker lines are set within one marker-line session.
            using (IDisposable transaction = m_resultCell.BeginSetMarkerLine())
            {
                foreach (IMarkerLineInternal markerLine in m_resultCell.MarkerLines)
                {
                    IMeasurementMarkerParameter marker = markerLine.Marker;

                    long lineNum;

                    // If out of range, set to invalid.
                    if (markerLine.Valid)
                    {
                        lineNum = markerLine.LineNumber;
                    }
                    else
                    {
                        double time = marker.Xs[MarkerX.Time].XValue;
                        TimeStamp markerLineTimeStamp = new TimeStamp(m_resultCell.ReferenceTimestamp, RSAMath.SafeConvert(time));
                        // Times after the latest or before the earliest line give -1.
                        if ((((TimeStamp.Difference(markerLineTimeStamp, m_lineCollection.LatestTimestamp)) > 0)
                        ||   ((TimeStamp.Difference(m_lineCollection.EarliestTimestamp, markerLineTimeStamp)) > 0)))
                            lineNum = -1;
                        else
                            lineNum = m_lineCollection.GetLineNumber(markerLineTimeStamp);
                    }

                    if (lineNum >= 0)
                    {
                        // Lines outside the displayed range are fetched and sent only if they
                        // exist; lines inside are sent without data, since the cell already holds
                        // them.
                        if (!m_resultCell.RangeOfLines.InRange(lineNum))
                        {
                            m_lineCollection.GetLine(lineNum, out SpectrogramLine line);
                            if (line != null)
                            {
                                m_resultCell.SetMarkerLine(marker.MarkerNumber, lineNum, line);
                            }
                        }
                        else
                        {
                            m_resultCell.SetMarkerLine(marker.MarkerNumber, lineNum, null);
                        }
                    }
                    else
                    {
                        // Negative line numbers are passed on with no line.
                        m_resultCell.SetMarkerLine(marker.MarkerNumber, lineNum, null);
                    }
                }
            }
        }

        private void SetSelectedLine()
        {
            if (m_lineCollection == null) return;

            // Same rules as SetMarkerLines for the one selected line.
            long selectedLineNum = m_resultCell.SelectedLineNumber;
            if (selectedLineNum >= 0)
            {
                // If a line outside the range is not found, nothing is set and the cell keeps its
                // previous selected line.
                if (!m_resultCell.RangeOfLines.InRange(selectedLineNum))
                {
                    m_lineCollection.GetLine(selectedLineNum, out SpectrogramLine line);
                    if (line != null)
                    {
                        m_resultCell.SetSelectedLine(selectedLineNum, line);
                        return;
                    }
                }
                else
                {
                    m_resultCell.SetSelectedLine(selectedLineNum, null);
                    return;
                }
            }
            else
            {
                m_resultCell.SetSelectedLine(selectedLineNum, null);
            }
        }

        /// <summary>
        /// Compute the reference time for Line Timestamps, and the Trigger Time
        /// </summary>
        private void ComputeTimestamps(out TimeStamp referenceTimestamp, out TimeStamp triggerTimestamp)
        {
            // With TriggerPoint the reference is the acquisition timestamp itself;
            // AcquisitionStart and EXT2RisingEdge shift it by the trigger position, and any other
            // value leaves it unshifted.
            TimingReference reference = SystemParameters.AnalysisTiming.StartReference.Value;
            decimal referenceAdjustment = 0;

            switch (reference)
            {
                case TimingReference.TriggerPoint:
                    {
                        referenceAdjustment = 0;
                    }
                    break;
                case TimingReference.AcquisitionStart:
                case TimingReference.EXT2RisingEdge:
                    {
                        referenceAdjustment = m_currentAcqTriggerPoint;
                    }
                    break;
            }

            referenceTimestamp = new TimeStamp(m_currentAcqTimestamp, referenceAdjustment);
            // The trigger time is always the acquisition timestamp plus the trigger position,
            // whatever the reference.
            triggerTimestamp = new TimeStamp(m_currentAcqTimestamp, m_currentAcqTriggerPoint);
        }

        private void DebugWrite(String msg)
        {
        }

		#endregion // Private Methods
	}  // end class SpectrogramMeasurement

}
