/*
 * Runs the Pulse Table measurement on top of a pulse measurement. It builds the table's parameter
 * and result cells, and on each processing pass turns the pulse results into a frequency error, a
 * pulse frequency and a validity flag, which it writes into those cells. Setup snapshots the
 * frequency offset mode and the manual offset. ProcessResults, ClearResults and the reprocess on
 * stop all run through InternalProcessResults and use that snapshot. Making the measurement
 * primary turns all-pulses results on and train results off.
 */
using System;
using System.Diagnostics;
using System.Drawing;

using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public class ResultsTableMeasurement : PulseMeasurementBase, IResultsTableMeasurement, IMeasurement, IDisposable, IAcceptLowerSpan
    {
        //----------------------------------------------------------------------
        #region Static variables

        private static string s_measurementId = "pulseresultstable";
        /// <summary>
        /// Built once in the static constructor and returned both by Type and, through Information,
        /// by ResultsTableView.
        /// </summary>
        private static MeasurementViewInformation s_info;
        private static Type[] s_supportSources = { typeof(IRFInputSourceSettings)};

        #endregion

        //----------------------------------------------------------------------
        #region Private variables

        private IRSASystem m_system;
        /// <summary>
        /// Created in CreateCells. Parameters and Results read through it, so they can only be used
        /// after CreateCells has run.
        /// </summary>
        private ResultsTableCells m_cells;
        private PulseMeasurement m_pulseMeasurement;
        private IPulseParameters m_pulseParameters;

        /// <summary>
        /// This field and the next are copied in Setup and read on every processing pass, so a
        /// later parameter change only takes effect after the next Setup.
        /// </summary>
        private PulseFrequencyOffsetType m_frequencyOffsetType; //setup results
        private double m_manualFrequencyOffset;// setup results

        #endregion

        //----------------------------------------------------------------------
        #region Public methods

        public ResultsTableMeasurement(IRSASystem system)
            : base(system)
        {
            m_system = system;
        }

        #endregion

        //---------------------------------------------------------------------
        #region Internal properties
        internal static string MeasId
        {
            get { return s_measurementId; }
        }
        static ResultsTableMeasurement()
        {
            Icon icon = MeasurementBase.GetIcon(typeof(ResultsTableView), "Zalrotor.RF.Lancer.PulseAnalysis.Measurements.ResultsTable.HI.resultstable.ico");     
            s_info = new MeasurementViewInformation(s_measurementId, 0, "Pulse Table", icon, false);
        }

        internal static MeasurementViewInformation Information
        {
            get { return s_info; }
        }

        #endregion

        #region IResultsTableMeasurement Members

        /// <summary>
        /// Gets the parameter structure for the Pulse Table measurement.
        /// </summary>
        public IResultsTableParameters Parameters { get {return m_cells.ParameterCells;}}

        /// <summary>
        /// Gets the result structure for the Pulse Table measurement.
        /// </summary>
        public IResultsTableResults Results {get {return m_cells.ResultCells;}}

        #endregion

        //----------------------------------------------------------------------
        #region ResultsTableMeasurement Members

        /// <summary>
        /// Gets a flag indicating whether or not the Pulse Table measurement is enabled.
        /// </summary>
        public bool Enabled { get { return m_pulseMeasurement.Parameters.MeasurementFilter.Value ==PulseMeasurementFilter.NoFilterMaxBW; }
        }
        #endregion

        //----------------------------------------------------------------------
        #region MeasurementBase Members

        protected override AvailableMarkerCapabilities MarkerSearchSupport
        {
            get { return AvailableMarkerCapabilities.All; }
        }

        /// <summary>
        /// If the pulse measurement has SkipThisRecord set, the pass below returns early and the
        /// result cells keep their previous values.
        /// </summary>
        public override void ClearResults()
        {
            base.ClearResults();
            // An AcquisitionPending pass leaves resultsAreValid false. That invalidates the
            // frequency error and the pulse frequency and clears ResultsAreValid.
            InternalProcessResults(ProcessDataResult.NoResults, false);
        }

        public override void Initialize(IAnalysis analysis)
        {
            // The as cast yields null when Implementation is not a PulseMeasurement.
            // InternalProcessResults and EnteringStoppedState check for that null.
            this.m_pulseMeasurement = Implementation as PulseMeasurement;
            this.m_pulseParameters = MeasurementsFactory.GetPulseParameters(analysis);
            // The fields are assigned before base.Initialize so they are already set for anything
            // the base runs, such as CreateCells, which passes m_pulseMeasurement into the cells.
            base.Initialize(analysis);
        }

        protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
        {
            this.m_cells = new ResultsTableCells(m_system, db, Analysis, Type.MeasurementIdentifier, m_pulseMeasurement);
            collection.AddChild(this.m_cells.ParameterCells);
            collection.AddChild(this.m_cells.ResultCells);
        }

        /// <summary>
        /// Writes the cells as a side effect and hands the incoming result back unchanged.
        /// </summary>
        protected override ProcessDataResult ProcessResults(ProcessDataResult result)
        {
            InternalProcessResults(result, false);
            return result;
        }        

        #endregion

        //----------------------------------------------------------------------
        #region BaseMeasurement Members

        public override bool Primary
        {
            get
            {
                return base.Primary;
            }
            set
            {
                base.Primary = value;
                // Setting Primary to false leaves AllPulses and TrainResults as they were.
                if (value)
                {
                    m_pulseMeasurement.Parameters.AllPulses.Value = true;
                    m_pulseMeasurement.Parameters.TrainResults.Value = false;
                }
            }
        }

        public override IMeasurementViewInformation Type
        {
            get { return Information; }
        }

        #endregion

        //----------------------------------------------------------------------
        #region Private Methods


        public override void Setup()
        {
            base.Setup();
            // The transaction makes sure the offset type and the manual offset are read together.
            using (Sys.ISDB.BeginTransaction())
            {
                m_frequencyOffsetType = m_pulseMeasurement.Parameters.FrequencyOffsetType.Value;
                m_manualFrequencyOffset = m_pulseMeasurement.Parameters.ManualFrequencyOffset.Value;

            }
        }

        public override void EnteringStoppedState()
        {
            base.EnteringStoppedState();
            // The results are reprocessed only when the pulse measurement stopped before its
            // analysis completed.
            if (m_pulseMeasurement != null && m_pulseMeasurement.StopBeforeAnalysisComplete)
            {
                ReprocessResults();
            }
        }

        /// <summary>
        /// Turns a ProcessDataResult into result cells. Only RecordChanged and PropertyChanged mark
        /// results valid. Every other value, including unknown ones, invalidates the frequency
        /// error and the pulse frequency.
        /// </summary>
        private void InternalProcessResults(ProcessDataResult result, bool reprocess)
        {
            bool carrierTypeSignalBurst = false;
            if (m_pulseMeasurement == null)
            {
                return;
            }
            // This runs before the skip check, so the out-of-memory status is refreshed even for
            // skipped records.
            MeasurementStatusCondition((int)LancerPIErrors.PulseOutOfMemory, m_pulseMeasurement.OutOfMemory);

            // A reprocess pass ignores SkipThisRecord, so ReprocessResults always writes the
            // cells.
            if (m_pulseMeasurement.SkipThisRecord == true && reprocess==false)
            {
                return;
            }

            // For signal/burst carrier type analysis to proceed, a pulse train,
            // a burst or both need to be enabled
            if (m_cells.ParameterCells.GetEnableParameter(PulseResultType.Width).Value ||
                m_cells.ParameterCells.GetEnableParameter(PulseResultType.RepInt).Value)
            {
                // For example, with Width enabled and a non-CW carrier, the flag becomes true and
                // the AcquisitionBandwidthTooSmall condition is raised below. With both enables
                // off, or with a CW carrier, the condition is cleared.
                if (m_pulseMeasurement.CarrierType != PulseCarrierType.CW)
                {
                    carrierTypeSignalBurst = true;
                }
            }
            
            // These defaults are what the cells receive on every path that doesn't fill them in.
            AcquisitionTimeSpan timeSpan = AcquisitionTimeSpan.InvalidTimeSpan;
            double frequencyError = ScalarResult.InvalidValue;
            double pulseFrequency = ScalarResult.InvalidValue;
            bool resultsAreValid = false;
            switch (result)
            {
                case ProcessDataResult.NoResults:
                    break;
                case ProcessDataResult.FullResultsComplete:
                case ProcessDataResult.PartialResultsComplete:
                    Debug.Assert(m_pulseMeasurement != null);
                    timeSpan = m_pulseMeasurement.Results.AllPulsesTimeWindow.TimeSpan;
                    IPulseTrainResults trainResults = m_pulseMeasurement.Results.TrainResults;
                    // The decimal count is truncated to an int before the zero test.
                    int pulseCount = (int)m_pulseMeasurement.Results.TotalNumOfPulses.ValueDecimal;
                    // With zero pulses the results are still marked valid, but the frequency error
                    // and the pulse frequency both stay ScalarResult.InvalidValue and are written
                    // that way.
                    if (0 < pulseCount)
                    {
                        // We only have valid values for effective frequency and
                        // frequency error if there were any pulses found
                        if (this.m_frequencyOffsetType == PulseFrequencyOffsetType.Auto)
                        {
                            frequencyError = trainResults.FrequencyError.Value;
                        }
                        else
                        {
                            frequencyError = this.m_manualFrequencyOffset;
                        }
                        // For example, a measurement frequency of 1e9 Hz and a frequency error of
                        // 2000 Hz give a pulse frequency of 1.000002e9 Hz. In manual mode the
                        // manual offset takes the place of the error.
                        pulseFrequency = this.SystemParameters.MeasurementFrequency.Value + frequencyError;
                    }
                    resultsAreValid = true;
                    break;
                // These cases, like NoResults, leave resultsAreValid false, so the cells below are
                // invalidated.
                case ProcessDataResult.ErrorEncountered:
                case ProcessDataResult.NoConsumerWait:
                    break;
                default:
                    break;
            }

            MeasurementStatusCondition((int)LancerPIErrors.AcquisitionBandwidthTooSmall, carrierTypeSignalBurst);

            // All result cell writes share one transaction. The offset type and the validity flag
            // are written on every pass, whether or not the results are valid.
            using (Sys.ISDB.BeginTransaction())
            {
                // Set results
                if (resultsAreValid)
                {
                    this.Results.FrequencyError.SetValue(frequencyError, timeSpan);
                    this.Results.PulseFrequency.SetValue(pulseFrequency, timeSpan);
                }
                else
                {
                    this.Results.FrequencyError.Invalidate();
                    this.Results.PulseFrequency.Invalidate();
                }

                this.Results.FrequencyErrorType.SetValue(m_frequencyOffsetType);
                this.Results.ResultsAreValid.SetValue(resultsAreValid);
            }
        }

        private void ReprocessResults()
        {
            // The pass is treated as complete full results with reprocess set, so it bypasses
            // SkipThisRecord. ResultsReprocessed is set only after the cells are written.
            InternalProcessResults(ProcessDataResult.FullResultsComplete, true);
            Results.ResultsReprocessed.Value = true;
        }

        #endregion
    }
}
