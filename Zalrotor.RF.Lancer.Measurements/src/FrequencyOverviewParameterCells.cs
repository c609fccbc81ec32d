using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
	/// <summary>
	/// Base class of parameter cells used in Measurement to store properties.
	/// </summary>
	public class FrequencyOverviewParameterCells : ParameterCellsBase, IFrequencyOverviewParameters
	{
		#region Protected/Private Data

		private FrequencyOverviewTracesCells m_traceCells;
        private GraphCells m_graphCells;
        private TraceParametersCollection m_traceParameters;
		private FrequencyOverviewVerticalScaleControlCells m_vertCells;
        private EnumCell<OverviewControl> m_overviewControl;

		#endregion

		#region Constructor
		/// <summary>
		/// Standard constructor
		/// </summary>
		/// <param name="db"></param>
		/// <param name="name"></param>
		/// <param name="analysis"></param>
		internal FrequencyOverviewParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis)
			: base(db, name, analysis)
		{
		}

		#endregion
		#region Properties
		/// <summary>
		/// Get traces parameter
        /// </summary>
        public IFrequencyOverviewTraces Traces
        {
            // Null until CreateChildren has run.
            get { return this.m_traceCells; }
        }

        /// <summary>
        /// Gets the Graph
        /// </summary>
        public IGraphParameters Graph
        {
            get { return this.m_graphCells; }
        }
		#endregion

		/// <summary>
		/// Create children of the composite cell
		/// </summary>
		public override void CreateChildren()
		{
			// Base children are created first. The cells below are added after them in this order.
			base.CreateChildren();
            
            m_overviewControl = new EnumCell<OverviewControl>(this.ISDB, "timeOverviewControlParam", OverviewControl.AnalysisLength, OverviewControl.AnalysisLength);
            this.AddChild(m_overviewControl);
            
            // Traces
			m_traceCells = new FrequencyOverviewTracesCells(this.ISDB, "foTraceParams");
			this.AddChild(m_traceCells);

            m_graphCells = new GraphCells(this.ISDB);
            this.AddChild(m_graphCells);

            // Built from m_traceCells.Traces, so it must follow the creation of m_traceCells.
            this.m_traceParameters = new TraceParametersCollection(this.ISDB, this.m_traceCells.Traces);
            this.AddChild(this.m_traceParameters);
            
            // Set up cells for an vertical axis controls
            m_vertCells = new FrequencyOverviewVerticalScaleControlCells(this.ISDB, 2, "sigqual");
            this.AddChild(m_vertCells);
		}

		/// <summary>
		/// Being primary or not changes nothing for these parameters.
		/// </summary>
		public override void SetPrimaryMeasurement(bool primary)
		{
		}

        #region IFrequencyOverviewParameters

        /// <summary>
        /// Gets the generic version of Traces.
        /// </summary>
        public ITraceParametersCollection GenericTraces
        {
            get { return this.m_traceParameters; }
        }

        /// <summary>
        /// Gets the ControlParameter
        /// </summary>
        public IEnumParameter<OverviewControl> ControlParameter
        {
            get { return m_overviewControl; }
        }
        #endregion
    }
}
