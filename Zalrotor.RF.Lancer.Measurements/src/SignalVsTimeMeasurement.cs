/*
 * Provides the shared base for signal-versus-time measurements, and a subclass supplies only the
 * per-sample processing. CreateParamAndResultCells builds one set of parameter and result cells
 * named after the measurement. It returns the cells to the base and wires the processed waveform
 * to the result trace and the min/max cells.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    internal abstract class SignalVsTimeMeasurement : SignalVsTimeMeasBase, ISignalVsTimeMeasurement
    {
        private SignalVsTimeCells m_cells;

        public SignalVsTimeMeasurement( IRSASystem system, ISignalVsTimeMeasurementInformation measInfo )
            : base( system, measInfo )
        {
        }

        #region overrides

        protected override void CreateParamAndResultCells( out SignalVsTimeParameterCells paramCells,
                                               out SignalVsTimeResultCells m_resultCells )
        {
            // The measurement name becomes the cells' name, so each subclass gets its own cell
            // set.
            m_cells = new SignalVsTimeCells( Sys, Analysis, m_measurement.Name, m_measurement);
            paramCells = m_cells.ParameterCells;
            m_resultCells = m_cells.ResultCells;

            // The waveform output goes to these cells; without this wiring the results would stay
            // empty.
            m_processedWaveform.Result = m_cells.ResultCells.ResultTrace;
            m_processedWaveform.ProcessedTraceParameters = m_cells.ParameterCells.TraceParams;
            m_processedWaveform.MultiTraceProcessingParameter = m_cells.ParameterCells.TraceParams.MultiTraceProcessing;
            m_processedWaveform.SetupMinLocation( m_cells.ResultCells.Min, m_cells.ResultCells.MinLocation );
            m_processedWaveform.SetupMaxLocation( m_cells.ResultCells.Max, m_cells.ResultCells.MaxLocation );
        }

        #endregion

        #region ISignalVsTimeMeasurement Members

        public ISignalVsTimeParameters Parameters
        {
            // Valid only after CreateParamAndResultCells has assigned m_cells.
            get { return m_cells.ParameterCells; }
        }
        public ISignalVsTimeResults Results
        {
            get { return m_cells.ResultCells; }
        }

        #endregion
    }
}
