using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class IQVsTimeParameterCells : SignalVsTimeParameterCells, IIQVsTimeParameters, ISignalVsTimeParameters
    {
        private SignalVsTimeTraceParameterCells m_iTrace;
        private SignalVsTimeTraceParameterCells m_qTrace;
        private TraceParametersCollection m_traceParameters;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="db">spectrum instrument state database.</param>
        /// <param name="name">name of signal vs. time parameter cells.</param>
        /// <param name="analysis">analysis specification for this instance.</param>
        /// <param name="measInfo">measurement information for this instance</param>
        public IQVsTimeParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis, 
            ISignalVsTimeMeasurementInformation measInfo)
            : base(db, name, analysis, measInfo)
        {
        }

        /// <summary>
        /// Adds children into the collection of cells
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            m_iTrace = new SignalVsTimeTraceParameterCells(this.ISDB, "itrace", this.MeasurementInfo.Trace1Name, TraceSelection.Trace1, true, true);
            this.AddChild(m_iTrace);

            m_qTrace = new SignalVsTimeTraceParameterCells(this.ISDB, "qtrace", this.MeasurementInfo.Trace2Name, TraceSelection.Trace2, false, true);
            this.AddChild(m_qTrace);

            // update the generic traces collection
            m_traceParameters = new TraceParametersCollection(this.ISDB, new TraceCells[] { m_iTrace, m_qTrace });
            this.AddChild(m_traceParameters);
        }

        /// <summary>
        /// Sets the result model corresponding to this parameter.
        /// </summary>
        public override SignalVsTimeResultCells ResultCells
        {
            set
            {
                IWaveformResult[] waveforms = new IWaveformResult[2];
                waveforms[0] = value.ResultTrace;
                waveforms[1] = value.ResultTrace2;

                SetResults(waveforms);
            }
        }

        /// <summary>
        /// Accessor for the trace parameters associated with this instance
        /// </summary>
        public override ISignalVsTimeTraceParameters TraceParams
        {
            get { return null; }
        }

        /// <summary>
        /// Accessor for the I Trace parameters
        /// </summary>
        public ISignalVsTimeTraceParameters ITrace
        {
            get { return m_iTrace; }
        }

        /// <summary>
        /// Accessor for the Q Trace parameters
        /// </summary>
        public ISignalVsTimeTraceParameters QTrace
        {
            get { return m_qTrace; }
        }

        /// <summary>
        /// Accessor for the generic parameters collection.
        /// </summary>
        public override ITraceParametersCollection GenericTraces
        {
            get { return m_traceParameters; }
        }
    }
}
