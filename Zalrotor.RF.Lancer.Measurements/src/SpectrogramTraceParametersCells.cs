/*
 * Holds the state-database cells for one spectrogram trace: processing function, detection and
 * update time. Detection is stored in three cells. Two internal cells keep the CISPR and non-CISPR
 * choices apart. An external cell, returned by Detection, mirrors whichever internal cell matches
 * the shared CISPRMode. CreateChildren must run before CreateDependencies, because the second
 * links cells the first creates. ChangeCISPRMode rewires the mirror whenever Update sees CISPRMode
 * change. Update functions copy values in both directions, so each internal cell keeps its own
 * value while the other mode is active.
 */
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.PluginsShared;

using Zalrotor.RF.RSA.Server;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class SpectrogramTraceParametersCells : ProcessedTraceCells, ISpectrogramTraceParameters
    {
        #region Constructors
        public SpectrogramTraceParametersCells(InstrumentStateDatabase database, string name, string description,
                                               ISpectrogramParameters parameters, TraceSelection trace,
                                               bool defaultActive, bool defaultEnabled)
            : base(database, name, description, trace, SpectrogramTracesCells.TraceFileExtension, SpectrogramTracesCells.TraceFileExtension, defaultActive, defaultEnabled)
        {
            // Supplies CISPRMode, which decides which internal detection cell the external one
            // mirrors.
            m_parameters = parameters;
        }
        #endregion


        #region Private Properties
        private ISpectrogramParameters m_parameters;
        private EnumCell<TraceProcessing> m_processing;
        private EnumCell<TraceDetection> m_detectionExternal;
        private EnumCell<TraceDetection> m_detection_NonCISPR;
        private EnumCell<TraceDetection> m_detection_CISPR;
        private NumericCell m_updateTime;
        #endregion


        #region Public Properties
        public IEnumParameter<TraceProcessing> Processing
        {
            get { return m_processing; }
        }

        /// <summary>
        /// Returns the external mirror, not either internal cell, so callers see the detection for
        /// the current mode.
        /// </summary>
        public IEnumParameter<TraceDetection> Detection
        {
            get { return m_detectionExternal; }
        }

        public INumericParameter UpdateTime
        {
            get { return m_updateTime; }
        }
        #endregion


        #region Public methods
        public override void CreateChildren()
        {
            base.CreateChildren();

            m_processing = new EnumCell<TraceProcessing>(ISDB, "process", TraceProcessing.None, TraceProcessing.None);
            m_processing.SetDisplayAttributes("Function");
            m_processing.Range = new TraceProcessing[] { TraceProcessing.None, TraceProcessing.Average, TraceProcessing.MaxHold, TraceProcessing.MinHold };
            AddChild(m_processing);

            TraceDetection traceDetection = TraceDetection.PositiveAndNegativePeak;
            // This external cell is left out of the export subset and is not defaultable, because
            // its value is always derived from an internal cell. Its range offers both CISPR and
            // non-CISPR detectors, so picking one can switch modes in UpdateDetectionInternal.
            m_detectionExternal = new EnumCell<TraceDetection>(ISDB, "detectionExternal", traceDetection, traceDetection);
            m_detectionExternal.InheritSaveSubsetMembership = false;
            m_detectionExternal.SaveSubsetMembership = SaveSubset.NotExport;
            m_detectionExternal.Defaultable = false;
            m_detectionExternal.UpdateFunction = this.UpdateDetectionExternal;
            m_detectionExternal.Range = new TraceDetection[] { TraceDetection.PositiveAndNegativePeak, TraceDetection.PositivePeak, TraceDetection.Average, TraceDetection.CISPRQuasiPeak };
            m_detectionExternal.SetDisplayAttributes("Detection", "Detection");
            AddChild(m_detectionExternal);

            traceDetection = TraceDetection.PositiveAndNegativePeak;
            m_detection_NonCISPR = new EnumCell<TraceDetection>(ISDB, "detection", traceDetection, traceDetection);
            m_detection_NonCISPR.SaveSubsetMembershipDontInherit = SaveSubset.NotExport;
            // Both internal cells share UpdateDetectionInternal. It only acts when the external
            // cell changed, pushing that value back into the cell for the current mode.
            m_detection_NonCISPR.UpdateFunction = this.UpdateDetectionInternal;
            m_detection_NonCISPR.Range = new TraceDetection[] { TraceDetection.Average, TraceDetection.PositivePeak, TraceDetection.PositiveAndNegativePeak };
            AddChild(m_detection_NonCISPR);

            traceDetection = TraceDetection.CISPRQuasiPeak;
            m_detection_CISPR = new EnumCell<TraceDetection>(ISDB, "detection_cispr", traceDetection, traceDetection);
            m_detection_CISPR.SaveSubsetMembershipDontInherit = SaveSubset.NotExport;
            m_detection_CISPR.UpdateFunction = this.UpdateDetectionInternal;
            m_detection_CISPR.Range = new TraceDetection[] { TraceDetection.CISPRQuasiPeak };
            AddChild(m_detection_CISPR);

            m_updateTime = new NumericCell(ISDB, "updateTime", 0.02m, 0.02m);
            // The range runs from 1/60 s, about 0.0167, up to 60 s. The default 0.02 lies inside
            // it. With two decimals shown, the lower bound also displays as 0.02.
            m_updateTime.InitRange(1m / 60m, 60m);
            m_updateTime.SetDisplayAttributes(new DisplayAttributes("Update Time", UnitsType.s, MetricPrefix.None, RoundMode.Decimal, 2));
            AddChild(m_updateTime);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();

            this.MakeDependentOn(m_parameters.CISPRMode);
            // Wires the external cell to the right internal cell once at startup. Later mode
            // changes arrive through Update, because this cell now depends on CISPRMode.
            this.ChangeCISPRMode(m_parameters.CISPRMode.Value);
            SettingsDescriptionCell.MakeDependentOn(m_processing);
            SettingsDescriptionCell.MakeDependentOn(m_detectionExternal);
        }

        protected override string GetDerivedSettingsDescription()
        {
            string settingsDescription = base.GetDerivedSettingsDescription();

            // For restored traces the base description is kept. Otherwise it becomes detection
            // then function, for example the display strings of PositiveAndNegativePeak and None
            // joined by a space.
            if (TraceContent.Value != TraceDataSource.RestoreFromFile)
            {
                settingsDescription = AttributedEnum.ToString(m_detectionExternal.Value) + " " + AttributedEnum.ToString(m_processing.Value);
            }

            return settingsDescription;
        }

        public override void Update()
        {
            base.Update();

            // Rewiring happens only on a value change of CISPRMode, not on other change reasons.
            if (ISDB.ParameterChangeReasonIncludes(m_parameters.CISPRMode, ChangeReason.ValueChanged))
            {
                this.ChangeCISPRMode(m_parameters.CISPRMode.Value);
            }
        }
        #endregion


        #region Private methods
        private void UpdateDetectionExternal(Cell _cell)
        {
            bool cisprMode = m_parameters.CISPRMode.Value;

            // Copies only when the internal cell for the active mode changed. For example, with
            // CISPR mode on, a change to the non-CISPR cell is ignored, and the external value
            // stays as it was.
            if ((cisprMode && (ISDB.CellChangeReasonIncludes(m_detection_CISPR, ChangeReason.ValueChanged))) || (!cisprMode && (ISDB.CellChangeReasonIncludes(m_detection_NonCISPR, ChangeReason.ValueChanged))))
            {
                this.SetDetectionExternal(cisprMode);
            }
        }

        private void UpdateDetectionInternal(Cell _cell)
        {            
            if (ISDB.CellChangeReasonIncludes(m_detectionExternal, ChangeReason.ValueChanged))
            {
                TraceDetection detection = m_detectionExternal.Value;

                // update CISPRMode for history/load operations
                m_parameters.CISPRMode.Value = CISPRWrapper.IsCISPRDetector(SpectrumMeasurementsSharedParameterCells.ConvertTraceDetection(detection));

                this.SetDetectionInternal(detection);
            }
        }

        public bool FastFrameSupported
        {
            set
            {
                // Only true widens the ranges to add CISPRAvg and CISPRPk. False leaves whatever
                // ranges are in place.
                if (value == true)
                {
                    m_detection_CISPR.Range = new TraceDetection[] { TraceDetection.CISPRAvg, TraceDetection.CISPRQuasiPeak, TraceDetection.CISPRPk };
                    m_detectionExternal.Range = new TraceDetection[] { TraceDetection.PositiveAndNegativePeak, TraceDetection.PositivePeak, TraceDetection.Average, TraceDetection.CISPRAvg, TraceDetection.CISPRQuasiPeak, TraceDetection.CISPRPk };
                }
            }
        }

        private void ChangeCISPRMode(bool cisprMode)
        {
            // Every link is removed first, so only one internal cell stays tied to the external
            // cell. Without this, both modes could feed it.
            m_detectionExternal.RemoveDependencyOn(m_detection_CISPR);
            m_detectionExternal.RemoveDependencyOn(m_detection_NonCISPR);
            m_detection_CISPR.RemoveDependencyOn(m_detectionExternal);
            m_detection_NonCISPR.RemoveDependencyOn(m_detectionExternal);

            if (cisprMode)
            {
                m_detectionExternal.MakeDependentOn(m_detection_CISPR);
                m_detection_CISPR.MakeDependentOn(m_detectionExternal);
            }
            else
            {
                m_detectionExternal.MakeDependentOn(m_detection_NonCISPR);
                m_detection_NonCISPR.MakeDependentOn(m_detectionExternal);
            }

            // Refreshes the mirror from the newly linked cell. For example, switching to non-CISPR
            // at defaults gives PositiveAndNegativePeak.
            this.SetDetectionExternal(cisprMode);
        }

        private void SetDetectionExternal(bool cisprMode)
        {
            m_detectionExternal.Value = cisprMode ? m_detection_CISPR.Value : m_detection_NonCISPR.Value;
        }

        private void SetDetectionInternal(TraceDetection detection)
        {
            // Routes the value by the current mode, so the other mode's stored detector is left
            // untouched.
            if (m_parameters.CISPRMode.Value)
            {
                m_detection_CISPR.Value = detection;
            }
            else
            {
                m_detection_NonCISPR.Value = detection;
            }
        }
        #endregion
    }
}
