/*
 * Computes signal phase over time from IQ data, either wrapped or unwrapped, relative to a
 * user-set phase reference. Initialize creates the notify helper before calling the base, because
 * CreateParamAndResultCells adds the phase reference subscription to that helper. The handler
 * caches the reference in m_phaseRef, and Setup caches the wrap mode. ProcessResult reads both
 * cached values on each call.
 */
using System;
using Zalrotor.RF.Lancer.GPAnalogDemod;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    internal class PhaseVsTimeMeasurement : SignalVsTimeMeasBase, IPhaseVsTimeMeasurement
    {
        private PhaseVsTimeCells m_cells;
        private PhaseWrap m_phaseWrap;
        private IsdbNotifyHelper m_notifyHelper;
        /// <summary>
        /// Holds 0 until OnPhaseReferenceChange first copies the parameter value.
        /// </summary>
        private double m_phaseRef;

        public PhaseVsTimeMeasurement( IRSASystem system )
            : base( system, new PhaseVsTimeInformation() )
        {
        }

        #region overrides

        protected override void CreateParamAndResultCells(out SignalVsTimeParameterCells paramCells, 
                              out SignalVsTimeResultCells resultCells)
        {
            // The cells are always named "phase", whatever the measurement name.
            m_cells = new PhaseVsTimeCells( Sys, Analysis, "phase", m_measurement );
            paramCells = m_cells.ParameterCells;
            resultCells = m_cells.ResultCells;

            // Connects the processed waveform to the result trace, trace parameters and min/max
            // result cells, so its output lands in these cells.
            m_processedWaveform.Result = m_cells.ResultCells.ResultTrace;
            m_processedWaveform.ProcessedTraceParameters = m_cells.ParameterCells.TraceParams;
            m_processedWaveform.MultiTraceProcessingParameter = m_cells.ParameterCells.TraceParams.MultiTraceProcessing;
            m_processedWaveform.SetupMinLocation( m_cells.ResultCells.Min, m_cells.ResultCells.MinLocation );
            m_processedWaveform.SetupMaxLocation( m_cells.ResultCells.Max, m_cells.ResultCells.MaxLocation );

            m_notifyHelper.Add( m_cells.ParameterCells.PhaseReference, OnPhaseReferenceChange, true );
            m_notifyHelper.Initialize();
        }

        protected override void ProcessResult( double sampleRate, FloatArray resultArray, IQArray data,
                                            int start, int length, AcquisitionTimeSpan timeSpan )
        {
            // Only ModuloPi selects the wrapped phase; every other PhaseWrap value takes the
            // unwrapped path.
            if( m_phaseWrap == PhaseWrap.ModuloPi )
            {
                m_dsplMeas.Phase( resultArray, data, start, length, timeSpan.Start, timeSpan.Length, m_phaseRef );
            }
            else
            {
                m_dsplMeas.PhaseUnwrapped( resultArray, data, start, length, timeSpan.Start, timeSpan.Length, m_phaseRef );
            }
        }

        public override void Setup()
        {
            base.Setup();
            // The wrap mode is read only here, so a change to the Y-axis behaviour takes effect at
            // the next Setup.
            m_phaseWrap = m_cells.ParameterCells.YAxisBehaviour.Value;
        }

        public override void Initialize( IAnalysis analysis )
        {
            // MakeDisposable ties the helper's lifetime, and so the subscription, to this
            // measurement.
            MakeDisposable( m_notifyHelper = new IsdbNotifyHelper() );
            base.Initialize( analysis );
        }

        #endregion

        #region IPhaseVsTimeMeasurement Members

        public IPhaseVsTimeParameters Parameters
        {
            // m_cells is null until CreateParamAndResultCells has run, so reading this earlier
            // throws NullReferenceException.
            get { return m_cells.ParameterCells; }
        }

        public ISignalVsTimeResults Results
        {
            get { return m_cells.ResultCells; }
        }

        #endregion

        #region event handlers

        private void OnPhaseReferenceChange( object sender, EventArgs e )
        {
            m_phaseRef = m_cells.ParameterCells.PhaseReference.Value;
        }

        #endregion
    }
}
