using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// This class defines the base measurement parameter class for all traces in the Frequency Overview measurement.
    /// </summary>
    public class FrequencyOverviewTraceParameterCells : ProcessedTraceCells, IFrequencyOverviewTraceParameters
    {
        private EnumCell<TraceProcessing> m_traceProcessing;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="db">State database</param>
        /// <param name="name">Identifying name of the cell</param>
        /// <param name="description">Description of the cell</param>
        /// <param name="trace">Trace associated with the cell</param>
        /// <param name="defaultActive">Active when enabled (true) or inactive (false) by default</param>
        /// <param name="defaultEnabled">Enabled (true) or disabled (false) by default</param>
        public FrequencyOverviewTraceParameterCells(InstrumentStateDatabase db, string name, string description, TraceSelection trace, 
                                                    bool defaultActive, bool defaultEnabled)
            : base(db, name, description, trace, null, null, defaultActive, defaultEnabled)
        {
        }

        /// <summary>
        /// Creates child cells
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            // Processing defaults to averaged log.
            m_traceProcessing = new EnumCell<TraceProcessing>(ISDB, "process", TraceProcessing.Average, TraceProcessing.Average);
            AddChild(m_traceProcessing);
        }

#region DemoizeMethods

        /// <summary>
        /// Used for system state
        /// </summary>
        /// <returns>Settings description for the measurement</returns>
        protected override string GetDerivedSettingsDescription()
        {
            // Returns a fixed text rather than a description of the current settings.
            return "TBD...";
        }

#endregion DemoizeMethods

        public IEnumParameter<TraceProcessing> MultiTraceProcessing
        {
            get { return m_traceProcessing;}
        }

    }
}
