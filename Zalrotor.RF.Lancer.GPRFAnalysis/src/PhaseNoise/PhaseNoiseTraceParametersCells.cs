using System;
using System.Linq;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    /// <summary>
    /// Phase Noise trace parameters.
    /// </summary>
    public class PhaseNoiseTraceParametersCells : ProcessedTraceCells, IPhaseNoiseTraceParameters
    {
        /// <summary>
        /// Determines how the data is processed over multiple acquisitions.
        /// </summary>
        EnumCell<TraceProcessing> m_traceProcessing;

        /// <summary>
        /// Per acquisition trace detection.
        /// </summary>
        EnumCell<TraceDetection> m_detection;

        /// <summary>
        /// Enables the smoothing of the trace.
        /// </summary>
        BooleanCell m_smoothingEnable;

        /// <summary>
        /// Number of data points used for the trace smoothing.
        /// </summary>
        NumericCell m_smoothingCount;

        /// <summary>
        /// Construct a new phase noise trace parameters.
        /// </summary>
        /// <param name="db">Instrument state database.</param>
        /// <param name="name">Cell composite name.</param>
        /// <param name="description">GUI description for this trace.</param>
        /// <param name="trace">Trace selection.</param>
        /// <param name="defaultActive">Whether this trace is active by default.</param>
        /// <param name="defaultEnabled">Whether this trace is enabled by default.</param>
        public PhaseNoiseTraceParametersCells(InstrumentStateDatabase db, string name, string description, TraceSelection trace, bool defaultActive, bool defaultEnabled)
            : base(db, name, description, trace, PhaseNoiseTracesCells.TraceFileExtension, PhaseNoiseTracesCells.TraceFileExtension, defaultActive, defaultEnabled)
        {
        }

        /// <summary>
        /// Create children cells.
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            // Trace1 defaults to Normal detection and Trace2 to Average; only those two values are
            // allowed.
            TraceDetection detectionDefault = (Trace == TraceSelection.Trace1) ? TraceDetection.PositiveAndNegativePeak : TraceDetection.Average;
            m_detection = new EnumCell<TraceDetection>(ISDB, "m_detection", detectionDefault, detectionDefault);
            m_detection.SetDisplayAttributes("Detection", "Detection");
            EnumCell<TraceDetection> detectionCell = m_detection;
            detectionCell.Range = new TraceDetection[] { TraceDetection.PositiveAndNegativePeak, TraceDetection.Average };
            AddChild(m_detection);

            m_traceProcessing = new EnumCell<TraceProcessing>(ISDB, "process", TraceProcessing.None, TraceProcessing.None);
            m_traceProcessing.SetDisplayAttributes("Function");

            // User can not change the processing of a trace (no Min Max selections)
            EnumCell<TraceProcessing> processingCell = m_traceProcessing;
            // Only None and Average are allowed, matching what the averaging settings on the
            // parameter cells write here.
            processingCell.Range = new TraceProcessing[] { TraceProcessing.None, TraceProcessing.Average };
            // Not defaultable, so the value set from the averaging cells is not put back to None
            // by a defaults reset.
            m_traceProcessing.Defaultable = false;

            AddChild(m_traceProcessing);

            // Smoothing is on by default only for Trace1.
            bool defaultActive = (Trace == TraceSelection.Trace1) ? true : false;

            m_smoothingEnable = new BooleanCell(ISDB, "smoothingEnable", defaultActive, defaultActive);
            AddChild(m_smoothingEnable);

            // Integer count with default 3, limited to 3 to 50.
            m_smoothingCount = new NumericCell(ISDB, "smoothingCount", 3, 3);
            m_smoothingCount.IntegerMode = true;
            m_smoothingCount.InitRange(3,50);
            AddChild(m_smoothingCount);
        }

        /// <summary>
        /// Create dependencies.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // The settings description is rebuilt when processing or detection changes; detection
            // also marks this trace dependent.
            SettingsDescriptionCell.MakeDependentOn(m_traceProcessing);
            SettingsDescriptionCell.MakeDependentOn(m_detection);
            MakeDependentOn(m_detection);
        }

        protected override string GetDerivedSettingsDescription()
        {
            string desc = base.GetDerivedSettingsDescription();

            // A blank trace keeps the base description unchanged.
            if (TraceContent.Value != TraceDataSource.Off)
            {
                // The count text is empty when counted processing is off, so the text reads, for
                // example, "Normal Avg " with no number.
                string count = EnableCountedTraceProcessing.Value ? NumberOfProcessedTraces.ToString() : string.Empty;

                if (TraceProcessingCompleted(m_traceProcessing.Value))
                {
                    // Once processing is completed the base text is replaced, not appended to, as
                    // detection then processing, such as "Average Avg 10".
                    desc = AttributedEnum.ToString(m_detection.Value) + " ";

                    if (m_traceProcessing.Value == TraceProcessing.Average)
                    {
                        desc += "Avg " + count;
                    }
                    else if (m_traceProcessing.Value == TraceProcessing.MaxHold)
                    {
                        desc += "Max " + count;
                    }
                    else if (m_traceProcessing.Value == TraceProcessing.MinHold)
                    {
                        desc += "Min " + count;
                    }
                    else
                    {
                        desc += AttributedEnum.ToString(m_traceProcessing.Value);
                    }
                }
            }

            return desc;
        }

        #region IPhaseNoiseTraceParameters Members

        /// <summary>
        /// The multi trace processing flag.
        /// </summary>
        IEnumParameter<TraceProcessing> IPhaseNoiseTraceParameters.MultiTraceProcessing
        {
            get { return m_traceProcessing; }
        }

        /// <summary>
        /// The trace detection.
        /// </summary>
        IEnumParameter<TraceDetection> IPhaseNoiseTraceParameters.Detection
        {
            get { return m_detection; }
        }

        /// <summary>
        /// Whether the trace is smoothed or not.
        /// </summary>
        IBooleanParameter IPhaseNoiseTraceParameters.SmoothingEnable
        {
            get { return m_smoothingEnable; }
        }

        /// <summary>
        /// The number of smoothed results to average.
        /// </summary>
        INumericParameter IPhaseNoiseTraceParameters.SmoothingCount
        {
            get { return m_smoothingCount; }
        }

        #endregion
    }
}
