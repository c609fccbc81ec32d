/*
 * Holds the parameter cells for a frequency-versus-time measurement. On top of the shared
 * signal-vs-time cells, it builds one trace cell and wraps it in a trace collection. It then
 * registers that trace's processing settings so that changing them counts as a settings change.
 * CreateChildren must run before CreateDependencies and before GenericTraces or TraceParams are
 * read, because both backing fields stay null until then.
 */
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class FrequencyVsTimeParameterCells : SignalVsTimeParameterCells, ISignalVsTimeParameters
    {
        private PluginsShared.TraceParametersCollection m_traceParameters;
        private SignalVsTimeTraceParameterCells m_trace;

        public FrequencyVsTimeParameterCells(InstrumentStateDatabase db, string name, 
            IAnalysis analysis, ISignalVsTimeMeasurementInformation measurement) 
            : base(db, name, analysis, measurement)
        {
        }

        /// <summary>
        /// Re-derives the vertical limits from the measurement information, centring bounds on the
        /// offset. For example, MinVerticalOffset -10 with MaxVerticalScale 20 gives a lowest bound
        /// of -10 - 10 = -20. The trailing false is passed to SetRanges as is.
        /// </summary>
        public void ResetVerticalRanges()
        {
            m_verticalCells.SetRanges(
                MeasurementInfo.MinVerticalOffset - MeasurementInfo.MaxVerticalScale / 2,
                MeasurementInfo.MaxVerticalOffset - MeasurementInfo.MinVerticalScale / 2,
                MeasurementInfo.MinVerticalScale,
                MeasurementInfo.MaxVerticalScale,
                MeasurementInfo.MinVerticalOffset - MeasurementInfo.MaxVerticalScale / 2,
                MeasurementInfo.MaxVerticalOffset - MeasurementInfo.MinVerticalOffset / 2,
                MeasurementInfo.MinVerticalOffset,
                MeasurementInfo.MaxVerticalOffset,
                false);
        }

        #region Children & Dependencies

        public override void CreateChildren()
        {
            base.CreateChildren();

            // The same extension is passed for both save and recall, and the trace is bound to
            // Trace1 under MeasurementInfo.Trace1Name.
            m_trace = new SignalVsTimeTraceParameterCells(ISDB, "trace",
                MeasurementInfo.Trace1Name, TraceSelection.Trace1,
                MeasurementInfo.SaveTraceFileExtension, MeasurementInfo.SaveTraceFileExtension, true, true);
            // The |= adds SelectedSetup while keeping whatever subsets the cell already belongs
            // to.
            m_trace.SaveSubsetMembership |= SaveSubset.SelectedSetup;
            AddChild(m_trace);


            // The collection takes an array, so the single trace goes into a one-element array.
            PluginsShared.TraceCells[] traces = new PluginsShared.TraceCells[1];
            traces[0] = m_trace;
            m_traceParameters = new PluginsShared.TraceParametersCollection(ISDB, traces);
            AddChild(m_traceParameters);
        }

        /// <summary>
        /// Establish dependancies between parameters.
        /// </summary>
        public override void CreateDependencies()
        {
            // The base dependencies are set first, then this trace's multi-trace processing, count
            // and detection are registered.
            base.CreateDependencies();

            AddParameterForSettingsChange(m_trace.MultiTraceProcessing);
            AddParameterForSettingsChange(m_trace.NumberOfProcessedTraces);
            AddParameterForSettingsChange(m_trace.Detection);
        }
        #endregion Children & Dependencies

        #region Properties

        public override ITraceParametersCollection GenericTraces
        {
            get { return m_traceParameters; }
        }

        public override ISignalVsTimeTraceParameters TraceParams
        {
            get { return m_trace; }
        }

        #endregion Properties
    }
}
