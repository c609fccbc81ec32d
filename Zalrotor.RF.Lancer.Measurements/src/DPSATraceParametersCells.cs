using System;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;


namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Derived class of TraceParametersCells. This implementation includes specific TA cells to
    /// represent the extra parameters (trace processing) associated with a single TA trace.
    /// </summary>
    public class DPSATraceParametersCells : ProcessedTraceCells, IDPSATraceParameters
    {
        /// <summary>
        /// This cell is supplied by the caller and shared, not created here, so its range and value
        /// can change from outside this trace.
        /// </summary>
        private EnumCell<TraceProcessing> m_processing;
        /// <summary>
        /// Created in CreateChildren; the Detection property and ConfigureTraceIndependence read
        /// it, so both need that call to have run first.
        /// </summary>
        private EnumCell<TraceDetection> m_detection;

        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="DPSATraceParametersCells"/> class.
        /// </summary>
        /// <param name="db">The databse.</param>
        /// <param name="name">The name.</param>
        /// <param name="description">The description.</param>
        /// <param name="trace">The trace.</param>
        /// <param name="defaultActive">if set to <c>true</c> [default active].</param>
        /// <param name="defaultEnabled">if set to <c>true</c> [default enabled].</param>
        /// <param name="traceProcessingCell">The trace processing cell.</param>
        public DPSATraceParametersCells(InstrumentStateDatabase db,
                                        string name,
                                        string description,
                                        TraceSelection trace,
                                        bool defaultActive,
                                        bool defaultEnabled,
                                        EnumCell<TraceProcessing> traceProcessingCell)
            : base(db, name, description, trace,
            DPSAResultCells.TraceFileExtension,
            DPSAResultCells.TraceFileExtension,
            defaultActive,
            defaultEnabled)
        {
            m_processing = traceProcessingCell;
        }
        #endregion


        #region IDPSATraceParameters Members

        IEnumParameter<TraceProcessing> IDPSATraceParameters.MultiTraceProcessing
        {
            get { return m_processing; }
        }

        IEnumParameter<TraceDetection> IDPSATraceParameters.Detection
        {
            get { return m_detection; }
        }

        /// <summary>
        /// Configures the trace independence.
        /// </summary>
        /// <param name="allow">If set to <c>true</c> the UI will allow more
        /// than one trace detection to be added.</param>
        public void ConfigureTraceIndependence(bool allow)
        {
            // When traces may differ, every trace may choose any of the three detections.
            // Otherwise each is pinned to one.
            TraceDetection[] range = new TraceDetection[] { 
                TraceDetection.PositivePeak,
                TraceDetection.NegativePeak,
                TraceDetection.PositiveAndNegativePeak};

            switch (Trace)
            {
                // With allow false, Spectrum1 is limited to Positive and Spectrum2 to Negative, the
                // detections CreateChildren gives them by default.
                case TraceSelection.Trace1:
                    m_detection.Range = allow ? range
                    : new TraceDetection[] { 
                        TraceDetection.PositivePeak };
                    break;
                case TraceSelection.Trace2:
                    m_detection.Range = allow ? range
                    : new TraceDetection[] { 
                        TraceDetection.NegativePeak };
                    break;
                case TraceSelection.Trace5:
                    m_detection.Range = allow ? range
                    : new TraceDetection[] { 
                        TraceDetection.PositiveAndNegativePeak };
                    break;
                // Other trace kinds keep their range unchanged.
                default:
                    break;
            }
        }
        #endregion 

        /// <summary>
        /// Created the cells that are specific to TA.
        /// </summary>
        public override void CreateChildren()
        {
            // Create base cells
            base.CreateChildren();

            // Create TA specific cells
            TraceDetection defaultTraceType;

            switch (Trace)
            {
                case TraceSelection.Trace1:
                    defaultTraceType = TraceDetection.PositivePeak;
                    break;
                case TraceSelection.Trace2:
                    defaultTraceType = TraceDetection.NegativePeak;
                    break;
                case TraceSelection.Trace5:
                default:
                    defaultTraceType = TraceDetection.PositiveAndNegativePeak;
                    break;
            }
            m_detection = new EnumCell<TraceDetection>(ISDB, "detection", defaultTraceType, defaultTraceType);
            // Detection is saved only with the simple limit trace settings subset, not the subset
            // of its parent.
            m_detection.InheritSaveSubsetMembership = false;
            m_detection.SaveSubsetMembership = SaveSubset.SelectedTrace;
            // Not defaultable, so a reset to defaults does not change the detection.
            m_detection.Defaultable = false;
            m_detection.Range = new TraceDetection[] { 
                TraceDetection.PositivePeak,
                TraceDetection.NegativePeak,
                TraceDetection.PositiveAndNegativePeak };               
            AddChild(m_detection);
        }

        /// <summary>
        /// Creates this cell's dependencies in the dependency tree.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // Both cells are dependencies, so a change in either reaches Update and the settings
            // description.
            MakeDependentOn(m_detection);
            MakeDependentOn(m_processing);

            SettingsDescriptionCell.MakeDependentOn(m_detection);
            SettingsDescriptionCell.MakeDependentOn(m_processing);
        }

        #region ParameterCells Overrides

        /// <summary>
        /// Update this cell's value.
        /// </summary>
        public override void Update()
        {
            // Only an assignment to detection narrows the processing range, not any other kind of
            // change.
            if (ISDB.CellChangeReasonIncludes(m_detection, ChangeReason.ValueChanged))
            {
                SetProcessingRange();
            }
            // Counted processing stays on only while Average is selected. Choosing Clear_Write or
            // Hold turns it off.
            if (ISDB.CellChangeReasonIncludes(m_processing, ChangeReason.ValueChanged) &&
                m_processing.Value != TraceProcessing.Average)
            {
                EnableCountedTraceProcessing.Value = false;
            }
        }

        /// <summary>
        /// Restores trace settings from the supplied archive.
        /// </summary>
        /// <param name="archive">The archive.</param>
        /// <param name="restoreWhat">The restore subset.</param>
        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            base.Restore(archive, restoreWhat);

            // Order matters here: detection is validated first, then the processing range is
            // derived from it, and only then is processing validated against that range.
            m_detection.ValidateValue(); // Assures that restored values are within a valid range before using.
            SetProcessingRange();
            m_processing.ValidateValue(); // Assures that restored values are within a valid range before using.
        }

        /// <summary>
        /// Gets a string that describes main settings.
        /// </summary>
        /// <returns>The description</returns>
        protected override string GetDerivedSettingsDescription()
        {
            string tr = base.GetDerivedSettingsDescription();

            // An inactive trace, or one whose processing is not completed, keeps the base
            // description.
            if (TraceContent.Value != TraceDataSource.Off &&
                TraceProcessingCompleted(m_processing.Value))
            {
                // The count appears only when counted processing is on, for example "Avg 10".
                // Otherwise the text ends with a trailing space, as in "Avg ".
                string n = EnableCountedTraceProcessing.Value == true
                    ? NumberOfProcessedTraces.ToString() : string.Empty;

                tr = AttributedEnum.ToString(m_detection.Value) + " ";
                if (m_processing.Value == TraceProcessing.Average)
                {
                    tr += "Avg " + n;
                }
                else if (m_processing.Value == TraceProcessing.MaxHold)
                {
                    tr += "Max " + n;
                }
                else if (m_processing.Value == TraceProcessing.MinHold)
                {
                    tr += "Min " + n;
                }
                else
                {
                    tr += AttributedEnum.ToString(m_processing.Value);
                }
            }
            return tr;
        }

        /// <summary>
        /// Sets the processing range.
        /// </summary>
        private void SetProcessingRange()
        {
            switch (m_detection.Value)
            {
                // Normal detection allows averaging. Positive and Negative allow hold instead, so
                // Average and Hold never appear in the same range. Unknown values get the Normal
                // range.
                case TraceDetection.PositiveAndNegativePeak:
                default:
                    m_processing.Range = new TraceProcessing[] { 
                            TraceProcessing.None,
                            TraceProcessing.Average };
                    break;
                case TraceDetection.NegativePeak:
                case TraceDetection.PositivePeak:
                    m_processing.Range = new TraceProcessing[] { 
                            TraceProcessing.None,
                            TraceProcessing.Hold };
                    break;
            }
        }
        #endregion
    }
}
