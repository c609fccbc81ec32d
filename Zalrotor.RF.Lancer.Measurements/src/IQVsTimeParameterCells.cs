using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// IQ Time measurement parameters.
    /// </summary>
    public class IQVsTimeParameterCells : SignalVsTimeParameterCells, IIQVsTimeParameters
    {
        /// <summary>
        /// Set in CreateChildren; null until then, so every member that uses the traces depends on
        /// that call having run.
        /// </summary>
        private SignalVsTimeTraceParameterCells m_iTrace;
        private SignalVsTimeTraceParameterCells m_qTrace;
        private TraceParametersCollection m_iqTraceParameters;

        public IQVsTimeParameterCells(InstrumentStateDatabase db, string name,
            IAnalysis analysis, ISignalVsTimeMeasurementInformation measurement)
            : base(db, name, analysis, measurement)
        {
        }

        int m_count = 0;

        #region Public Members

        public override ITraceParametersCollection GenericTraces
        {
            get { return m_iqTraceParameters; }
        }
        #endregion Public Members

        #region Children & Dependencies

        public override void CreateChildren()
        {
            base.CreateChildren();

            TraceCells[] tcArray = new TraceCells[2];
            m_iTrace = new SignalVsTimeTraceParameterCells(ISDB, "itrace",
                MeasurementInfo.Trace1Name, TraceSelection.Trace1,
                MeasurementInfo.SaveTraceFileExtension, MeasurementInfo.SaveTraceFileExtension, true, true);
            m_iTrace.UpdateFunction = UpdateITrace;
            AddChild(m_iTrace);

            m_qTrace = new SignalVsTimeTraceParameterCells(ISDB, "qtrace",
                MeasurementInfo.Trace2Name, TraceSelection.Trace2,
                MeasurementInfo.SaveTraceFileExtension, MeasurementInfo.SaveTraceFileExtension, false, true);
            m_qTrace.UpdateFunction = UpdateQTrace;
            AddChild(m_qTrace);

            tcArray[0] = m_iTrace;
            tcArray[1] = m_qTrace;
            // Built after both traces exist, because it takes the filled array.
            m_iqTraceParameters = new TraceParametersCollection(ISDB, tcArray);
            AddChild(m_iqTraceParameters);
        }

        /// <summary>
        /// Establish dependancies between parameters.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();

            AddParameterForSettingsChange(m_iTrace.MultiTraceProcessing);
            AddParameterForSettingsChange(m_iTrace.NumberOfProcessedTraces);
            AddParameterForSettingsChange(m_iTrace.Detection);

            // Each trace depends on the other's processing settings, so a change to either one
            // runs the other's UpdateFunction.
            m_qTrace.MakeDependentOn(m_iTrace.NumberOfProcessedTraces);
            m_qTrace.MakeDependentOn(m_iTrace.MultiTraceProcessing);
            m_qTrace.MakeDependentOn(m_iTrace.FreezeInView);
            m_qTrace.MakeDependentOn(m_iTrace.ResetProcessing);
            m_qTrace.MakeDependentOn(m_iTrace.Detection);
            m_qTrace.MakeDependentOn(m_iTrace.EnableCountedTraceProcessing);

            m_iTrace.UpdateFunction = UpdateITrace;
            m_iTrace.MakeDependentOn(m_qTrace.NumberOfProcessedTraces);
            m_iTrace.MakeDependentOn(m_qTrace.MultiTraceProcessing);
            m_iTrace.MakeDependentOn(m_qTrace.FreezeInView);
            m_iTrace.MakeDependentOn(m_qTrace.ResetProcessing);
            m_iTrace.MakeDependentOn(m_qTrace.Detection);
            m_iTrace.MakeDependentOn(m_qTrace.EnableCountedTraceProcessing);
        }

        /// <summary>
        /// The processed results for the various traces.
        /// </summary>
        public override SignalVsTimeResultCells ResultCells
        {
            set
            {
                IWaveformResult[] results = new IWaveformResult[2];
                results[0] = value.ResultTrace;
                results[1] = value.ResultTrace2;

                SetResults(results);
            }
        }

        void UpdateITrace(Cell cell)
        {
            UpdateTrace(m_qTrace, m_iTrace);
        }

        void UpdateQTrace(Cell cell)
        {
            UpdateTrace(m_iTrace, m_qTrace);
        }

        /// <summary>
        /// Copies each of six settings from dependee to dependent, but only when that dependee cell
        /// has ChangeReason.ValueChanged in the current update. Settings that did not change are
        /// left alone.
        /// </summary>
        void UpdateTrace(SignalVsTimeTraceParameterCells dependee, SignalVsTimeTraceParameterCells dependent)
        {
            // Only settings changed with IRQChange are copied, so values already copied from the
            // partner do not bounce back.
            if (ISDB.ParameterChangeReasonIncludes(
                dependee.NumberOfProcessedTraces, ChangeReason.ValueChanged))
            {
                // ValueDecimal is used because the number of processed traces is numeric; the
                // other settings copy Value.
                dependent.NumberOfProcessedTraces.ValueDecimal =
                    dependee.NumberOfProcessedTraces.ValueDecimal;
            }
            if (ISDB.ParameterChangeReasonIncludes(
                dependee.MultiTraceProcessing, ChangeReason.ValueChanged))
            {
                dependent.MultiTraceProcessing.Value =
                    dependee.MultiTraceProcessing.Value;
            }
            if (ISDB.ParameterChangeReasonIncludes(
                dependee.Detection, ChangeReason.ValueChanged))
            {
                dependent.Detection.Value =
                    dependee.Detection.Value;
            }
            if (ISDB.ParameterChangeReasonIncludes(
                dependee.FreezeInView, ChangeReason.ValueChanged))
            {
                dependent.FreezeInView.Value =
                    dependee.FreezeInView.Value;
            }
            if (ISDB.ParameterChangeReasonIncludes(
                dependee.ResetProcessing, ChangeReason.ValueChanged))
            {
                // Reset processing for one trace resets both traces.
                // If this setting came from one, don't send it to the other
                // or the setting toggles to true and back again to false.
                if (m_count++ == 0)
                    dependent.ResetProcessing.Value = true;
                else
                    m_count = 0;
            }
            if (ISDB.ParameterChangeReasonIncludes(
                dependee.EnableCountedTraceProcessing, ChangeReason.ValueChanged))
            {
                dependent.EnableCountedTraceProcessing.Value =
                    dependee.EnableCountedTraceProcessing.Value;
            }
        }

        /// <summary>
        /// IQ Time does not have a single Trace. It Has Two.
        /// </summary>
        public override ISignalVsTimeTraceParameters TraceParams
        {
            // Callers must handle null and use ITrace or QTrace instead.
            get { return null; }
        }

        public ISignalVsTimeTraceParameters ITrace
        {
            get { return m_iTrace; }
        }

        public ISignalVsTimeTraceParameters QTrace
        {
            get { return m_qTrace; }
        }
        #endregion Children & Dependencies
    }
}
