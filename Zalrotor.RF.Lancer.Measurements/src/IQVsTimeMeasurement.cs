using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;


namespace Zalrotor.RF.Lancer.Measurements
{
    internal class IQVsTimeMeasurement : SignalVsTimeMeasBase, IIQVsTimeMeasurement
    {
        private IQVsTimeCells m_cells;
        /// <summary>
        /// Q counterpart of the base class's m_processedWaveform, which holds I.
        /// </summary>
        private WaveformProcessing m_processedWaveformQ;
        private FloatArray m_resultArrayQ = new FloatArray();

        public IQVsTimeMeasurement(IRSASystem system )
            : base( system, new IQVsTimeInformation() )
        {
        }

        public override void Initialize( IAnalysis analysis )
        {
            // The Q waveform must exist before base.Initialize, because that call reaches
            // CreateParamAndResultCells, which configures it.
            MakeDisposable( m_processedWaveformQ = new WaveformProcessing() );
            base.Initialize( analysis );
        }

        #region overrides

        /// <summary>
        /// Creates the IQ cells and wires each waveform to its own trace result and trace
        /// parameters, but both to the same Min/Max value and location cells.
        /// </summary>
        protected override void CreateParamAndResultCells( out SignalVsTimeParameterCells paramCells,
                                               out SignalVsTimeResultCells m_resultCells )
        {
            m_cells = new IQVsTimeCells( Sys, Analysis, "params", m_measurement );
            paramCells = m_cells.ParameterCells;
            m_resultCells = m_cells.ResultCells;

            m_processedWaveform.Result = m_cells.ResultCells.ITrace;
            m_processedWaveform.ProcessedTraceParameters = m_cells.ParameterCells.ITrace;
            m_processedWaveform.MultiTraceProcessingParameter = m_cells.ParameterCells.ITrace.MultiTraceProcessing;
            m_processedWaveform.SetupMinLocation( m_cells.ResultCells.Min, m_cells.ResultCells.MinLocation );
            m_processedWaveform.SetupMaxLocation( m_cells.ResultCells.Max, m_cells.ResultCells.MaxLocation );

            m_processedWaveformQ.Result = m_cells.ResultCells.QTrace;
            m_processedWaveformQ.ProcessedTraceParameters = m_cells.ParameterCells.QTrace;
            m_processedWaveformQ.MultiTraceProcessingParameter = m_cells.ParameterCells.QTrace.MultiTraceProcessing;
            m_processedWaveformQ.SetupMinLocation( m_cells.ResultCells.Min, m_cells.ResultCells.MinLocation );
            m_processedWaveformQ.SetupMaxLocation( m_cells.ResultCells.Max, m_cells.ResultCells.MaxLocation );
        }

        protected override bool SendResultToISDB( FloatArray resultArray, AcquisitionTimeSpan timeSpan, double stopTime, decimal triggerPosition )
        {
            // process the result
            FloatArray results;
            double resultsActualStopTime;
            int pointCount;
            TraceDetection detection = m_cells.ParameterCells.ITrace.Detection.Value;

            int newDecimationFactor = DecimateResultArray( resultArray, out results, detection,
                m_allowDecimation, m_maxOutputCount, timeSpan.Start, stopTime, out resultsActualStopTime, m_measurement.VerticalUnits, null, out pointCount, false );

            // Initialize the waveform if the previous result was cleared or if results are changing length.
            if( ( ResetTracesPending == true ) || ( pointCount != m_processedWaveform.Count ) )
            {
                m_processedWaveform.Reset( pointCount );
                m_processedWaveformQ.Reset( pointCount );
                ResetTracesPending = false;
            }

            // The decimation factor, unless full results available on the initial time base.
            SetMinMax( m_processedWaveform, detection, newDecimationFactor );
            // The X scaling uses the stop time returned by decimation, which can differ from the
            // requested stopTime.
            m_processedWaveform.SetXScaling( timeSpan.Start, resultsActualStopTime, UnitsType.s );
            m_processedWaveform.AddTrace( results, 0, timeSpan, false );


            // m_resultArrayQ is filled by ProcessResult alongside resultArray; this reuses results
            // and the stop-time variable for Q.
            newDecimationFactor = DecimateResultArray( m_resultArrayQ, out results, detection,
                m_allowDecimation, m_maxOutputCount, timeSpan.Start, stopTime, out resultsActualStopTime, m_measurement.VerticalUnits ) ;

            // The decimation factor, unless full results available on the initial time base.
            SetMinMax( m_processedWaveformQ, detection, newDecimationFactor );
            // The Q scaling uses the stop time returned by the Q decimation call.
            m_processedWaveformQ.SetXScaling( timeSpan.Start, resultsActualStopTime, UnitsType.s );
            m_processedWaveformQ.AddTrace( results, 0, timeSpan, false );


            // Set values on the waveform
            using( Sys.ISDB.BeginTransaction() )
            {

                Results.TriggerPosition.SetValue( (double)triggerPosition, timeSpan );
                m_processedWaveform.SetValue( timeSpan );
                m_processedWaveformQ.SetValue( timeSpan );

                // Set the decimation factor parameter.
                m_paramCells.DecimationFactorParameter.Value = newDecimationFactor;
            }

            // Both waveforms must be complete for the result to count as done, unless the
            // measurement has stopped.
            return ( Stopped || ( m_processedWaveform.FullResultsComplete && m_processedWaveformQ.FullResultsComplete ) );
        }

        protected override void ProcessResult( double sampleRate, FloatArray resultArray, IQArray data, int start, int length, AcquisitionTimeSpan timeSpan )
        {
            resultArray.Count = length;
            m_resultArrayQ.Count = length;

            int limit = start + length;
            for( int ix_in = start; ix_in < limit; ix_in++ )
            {
                IQ iq = data[ix_in];
                resultArray[ix_in] = iq.I;
                m_resultArrayQ[ix_in] = iq.Q;
            }
        }

        public override void ResetTraces()
        {
            base.ResetTraces();
            // After the base reset, the Q waveform's processing is reset too, so both traces
            // restart together.
            m_processedWaveformQ.ResetProcessing();
        }

        #endregion

        #region IIQVsTimeMeasurement Members

        /// <summary>
        /// Reads m_cells, so this is valid only after Initialize has created the cells.
        /// </summary>
        public IIQVsTimeParameters Parameters
        {
            get { return m_cells.ParameterCells; }
        }

        public IIQVsTimeResults Results
        {
            get { return m_cells.ResultCells; }
        }

        #endregion
    }



}
