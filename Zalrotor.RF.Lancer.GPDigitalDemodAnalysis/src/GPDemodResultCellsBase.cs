using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Result cells tied to a digital demod measurement.
    /// </summary>
    public class GPDemodResultCellsBase : ResultCellsBase
    {
        private GPDigitalDemodMeasurement m_measurement;
        /// <summary>
        /// Default constructor.
        /// </summary>
        public GPDemodResultCellsBase(InstrumentStateDatabase db, string name, IAnalysis analysis, GPDigitalDemodMeasurement measurement)
            : base(db, name, analysis)
        {
            m_measurement = measurement;
        }
        /// <summary>
        /// Initializes the result cells for operation after instantiation.
        /// overrides base class method to account for management of the measurement object
        /// life cycle.
        /// </summary>
        protected override void Initialize()
        {
            // With no measurement, base initialization is skipped entirely, so these cells are
            // used without it.
            if (m_measurement != null)
            {
                base.Initialize();
            }
        }
        protected GPDigitalDemodMeasurement Measurement { get { return m_measurement; } }
    }
}
