namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    using Zalrotor.RF.RSA;
    using Zalrotor.RF.RSA.Server;
    using Zalrotor.RF.RSA.Shared;
    using Zalrotor.RF.Lancer.PluginsShared;

    /// <summary>
    /// Frequency versus time settings with a single trace.
    /// </summary>
    public class FrequencyVsTimeParameterCells : SignalVsTimeParameterCells, ISignalVsTimeParameters
    {
        private SignalVsTimeTraceParameterCells m_trace;
        private TraceParametersCollection m_traceParameters;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="db">spectrum instrument state database.</param>
        /// <param name="name">name of the parameter cells.</param>
        /// <param name="analysis">analysis for this instance.</param>
        /// <param name="measurement">measurement information for this instance.</param>
        public FrequencyVsTimeParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis, 
            ISignalVsTimeMeasurementInformation measurement)
            : base(db, name, analysis, measurement)
        {
        }

        /// <summary>
        /// Restores the vertical ranges of the vertical cells for this instance
        /// </summary>
        public void ResetVerticalRanges()
        {
            // reset the vertical parameters to their saved values
            this.m_verticalCells.SetRanges(
                MeasurementInfo.MinVerticalOffset - (MeasurementInfo.MaxVerticalScale / 2),
                MeasurementInfo.MaxVerticalOffset - (MeasurementInfo.MinVerticalScale / 2),
                MeasurementInfo.MinVerticalScale,
                MeasurementInfo.MaxVerticalScale,
                MeasurementInfo.MinVerticalOffset - (MeasurementInfo.MaxVerticalScale / 2),
                MeasurementInfo.MaxVerticalOffset - (MeasurementInfo.MinVerticalOffset / 2),
                MeasurementInfo.MinVerticalOffset, 
                MeasurementInfo.MaxVerticalOffset,
                false);
        }        

        /// <summary>
        /// Adds children into the collection of cells
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();           

            m_trace = new SignalVsTimeTraceParameterCells(this.ISDB, "trace", MeasurementInfo.Trace1Name, TraceSelection.Trace1, true, true);
            // The trace is left out of the Traces save subset, so saving or restoring traces does
            // not include this trace's settings.
            m_trace.SaveSubsetMembership &= ~SaveSubset.SelectedTrace;
            this.AddChild(m_trace);

            // update the generic traces collection
            m_traceParameters = new TraceParametersCollection(this.ISDB, new TraceCells[] { m_trace });
            this.AddChild(m_traceParameters);
        }

        /// <summary>
        /// Accessor for the trace parameters associated with this instance
        /// </summary>
        public override ISignalVsTimeTraceParameters TraceParams
        {
            get
            {
                return m_trace;
            }
        }

        /// <summary>
        /// Accessor for the generic parameters collection.
        /// </summary>
        public override ITraceParametersCollection GenericTraces
        {
            get
            {
                return m_traceParameters;
            }
        }
    }
}
