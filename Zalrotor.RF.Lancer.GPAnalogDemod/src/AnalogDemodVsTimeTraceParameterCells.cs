using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    /// <summary>
    /// Specific trace settings for this plugin
    /// </summary>
    public class AnalogDemodVsTimeTraceParameterCells : FunctionDetectionProcessedTraceCells, IAnalogDemodVsTimeTraceParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AnalogDemodVsTimeTraceParameterCells"/> class.
        /// </summary>
        /// <param name="db">The db.</param>
        /// <param name="name">The name.</param>
        /// <param name="description">The description.</param>
        /// <param name="trace">The trace.</param>
        /// <param name="saveExtension">The save extension.</param>
        /// <param name="recallExtension">The recall extension.</param>
        /// <param name="defaultActive">if set to <c>true</c> [default active].</param>
        /// <param name="defaultEnabled">if set to <c>true</c> [default enabled].</param>
        public AnalogDemodVsTimeTraceParameterCells(InstrumentStateDatabase db, string name, string description,
                                                    TraceSelection trace, string saveExtension, string recallExtension,
                                                    bool defaultActive, bool defaultEnabled) :
            base(db, name, description, trace, saveExtension, recallExtension, defaultActive, defaultEnabled)
        { }


        /// <summary>
        /// Creates the cells.
        /// </summary>
        public override void CreateChildren()
        {
            // The base creates the processing and detection parameters, so this must run before
            // their ranges are narrowed below.
            base.CreateChildren();

            // Clear is the only multi-trace processing allowed, so traces are not combined across
            // acquisitions.
            m_multiTraceProcessing.Range = new TraceProcessing[] { TraceProcessing.None };
            // Detection is limited to Peak, Average and Normal; other detector types from the base
            // are not offered for this trace.
            m_detection.Range = new TraceDetection[] { TraceDetection.PositivePeak, TraceDetection.Average, TraceDetection.PositiveAndNegativePeak };
        }

        #region IAnalogDemodVsTimeTraceParameters Members

        /// <summary>
        /// Gets the multi trace processing parameter.
        /// </summary>
        /// <value>The multi trace processing.</value>
        public IEnumParameter<TraceProcessing> MultiTraceProcessing
        {
            // This returns the same parameter object whose range was narrowed in CreateChildren,
            // so it is only set up after that call.
            get { return m_multiTraceProcessing; }
        }

        /// <summary>
        /// Gets the detection parameter.
        /// </summary>
        /// <value>The detection.</value>
        public IEnumParameter<TraceDetection> Detection
        {
            get { return m_detection; }
        }

        #endregion
    }
}
