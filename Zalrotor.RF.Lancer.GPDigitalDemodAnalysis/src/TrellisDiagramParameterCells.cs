/*
 * Builds the settings for a trellis diagram with one trace. CreateChildren adds that trace and a
 * collection holding only it after the base graph and vertical cells, and the ResultCells setter
 * passes one max-only result to the vertical cells.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Trellis diagram settings with a single trace.
    /// </summary>
    public class TrellisDiagramParameterCells : DiagramParameterCells, ITrellisDiagramParameters
    {
        private DiagramTraceParameterCells m_trace;
        private TraceParametersCollection m_traceParameters;

        public TrellisDiagramParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis, IDiagramMeasurementInformation measInfo)
            : base(db, name, analysis, measInfo)
        {
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            // The trace is bound to the first trace slot and takes its name from the measurement
            // information.
            m_trace = new DiagramTraceParameterCells(ISDB, "trace", MeasurementInfo.Trace1Name, TraceSelection.Trace1, true, true);
            // Regions of interest are not saved or restored for this trace.
            m_trace.SaveSubsetMembership &= ~SaveSubset.Search;
            AddChild(m_trace);

            // Base CreateDependencies reads this collection through GenericTraces, so it must
            // exist before dependencies are created.
            m_traceParameters = new TraceParametersCollection(ISDB, new TraceCells[] { m_trace });
            AddChild(m_traceParameters);
        }

        public override DiagramResultCells ResultCells
        {
            set
            {
                IWaveformResult[] results = new IWaveformResult[1];
                // One result to match the single trace.
                results[0] = value.MaxOnlyResultTrace;
                SetResults(results);
            }
        }

        /// <summary>
        /// Unlike the base class, which returns null, this exposes the one trace directly.
        /// </summary>
        public override IDiagramTraceParameters TraceParams
        {
            get { return m_trace; }
        }

        public override ITraceParametersCollection GenericTraces
        {
            get { return m_traceParameters; }
        }
    }
}
