using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    internal class IQDiagramMeasurement : DiagramMeasBase, IIQDiagramMeasurement
    {
        public IQDiagramMeasurement( IRSASystem system )
            : base( system, new IQDiagramInformation() )
        {
        }

        public override void Initialize( IAnalysis analysis )
        {
            // Both waveforms start empty; ProcessResults resizes them with SetCount on every pass.
            m_waveform = new ImplicitXWaveform( 0, true ); // true for unwrapped 4-state.
            m_waveformRemovedQOffset = new ImplicitXWaveform( 0, true ); // For QPSK and OQPSK only. 

            base.Initialize( analysis );
        }

        protected override void CreateParamAndResultCells( out DiagramParameterCells paramCells, out DiagramResultCells resultCells )
        {
            // m_demodMeasurement is already set by DiagramMeasBase.Initialize. The cells object is
            // kept so the Parameters and Results properties can return its typed members.
            m_cells = new IQDiagramCells( Sys, Analysis, this.Type.MeasurementIdentifier, m_measInfo, m_demodMeasurement );
            paramCells = m_cells.ParameterCells;
            resultCells = m_cells.ResultCells;
        }

        protected override ProcessDataResult ProcessResults( ProcessDataResult result )
        {
            // These defaults are published only when an FSK branch does not replace them, so a
            // non-FSK result publishes freqDev as InvalidValue.
            int numberOfPointsPerSymbol = 0;

            // Initialize the results to invalid
            double freqError = ScalarResult.InvalidValue;
            double freqDev = ScalarResult.InvalidValue;

            // Initialize the display mode
            GPModulationType gpDigitalModulationType = 0;

            // For any other result state, the cells are left untouched and the incoming state is
            // returned unchanged.
            if( ( result == ProcessDataResult.FullResultsComplete ) || ( result == ProcessDataResult.PartialResultsComplete ) )
            {
                if( ( m_demodMeasurement != null ) && ( m_demodAnalysisParams != null ) )
                {
                    IGPDemodResults results = m_demodMeasurement.Results;
                    gpDigitalModulationType = results.GetResultsModulationType();

                    int numberOfPoints;
                    // The arrays are reused across calls and refilled by the getter; FSK
                    // modulation reads frequency values and every other type reads I/Q pairs.
                    if( m_demodAnalysisParams.IsFSK( gpDigitalModulationType ) == true )
                    {
                        results.GetFrequencyAtResultPoints( m_freqArray );
                        numberOfPoints = m_freqArray.Count;
                    }
                    else
                    {
                        results.GetIQAtResultPoints( m_iq );
                        numberOfPoints = m_iq.Count;
                    }
                    // An empty read returns an error before any waveform or cell is changed, so
                    // the previously published traces stay.
                    if( numberOfPoints == 0 )
                        return ProcessDataResult.ErrorEncountered;

                    GPDemodScalarResults demodScalarResults = m_demodMeasurement.ScalarResults;
                    numberOfPointsPerSymbol = demodScalarResults.PointsPerSymbol;
                    freqError = demodScalarResults.FrequencyError;

                    m_waveform.SetCount( numberOfPoints );
                    // The x axis runs from ArrayOffset to ArrayOffset + (n - 1) * dt. For example,
                    // 1000 points at 1 µs with offset 0 give 0 to 999 µs.
                    m_waveform.SetXScaling( m_demodMeasurement.ArrayOffset,
                        m_demodMeasurement.ArrayOffset + ( numberOfPoints - 1 ) * m_demodMeasurement.SecondsPerResultPoint,
                        UnitsType.s );
                    // One point object is reused for every SetPoint; the FSK branch assigns only
                    // yMaximum.
                    WaveformPoint point = new WaveformPoint();

                    if( m_demodAnalysisParams.IsFSK( gpDigitalModulationType ) == true )
                    {
                        double freqDevHz = demodScalarResults.FrequencyDeviation;
                        if( freqDevHz == 0 )
                            return ProcessDataResult.ErrorEncountered;
                        int fskNumber = m_demodAnalysisParams.GetFSKNumber( gpDigitalModulationType );
                        // The unit deviation is the total deviation split over the FSK levels
                        // minus one. For 4-FSK with 3000 Hz, the unit is 1000 Hz, so a point at
                        // 3000 Hz plots as 3.
                        freqDev = freqDevHz / ( fskNumber - 1 );
                        if( freqDev == 0 )
                            return ProcessDataResult.ErrorEncountered;

                        for( int i = 0; i < numberOfPoints; i++ )
                        {
                            // Infinite samples are stored as WaveformPoint.InvalidValue instead of
                            // being divided.
                            if( !float.IsInfinity( m_freqArray[i] ) )
                                point.yMaximum = (float)( m_freqArray[i] / freqDev );
                            else
                                point.yMaximum = WaveformPoint.InvalidValue;
                            m_waveform.SetPoint( i, point );
                        }

                        // FSK has no second trace, so a count of 0 empties it before it is
                        // published.
                        m_waveformRemovedQOffset.SetCount( 0 );
                    }
                    else
                    {
                        for( int i = 0; i < numberOfPoints; i++ )
                        {
                            if( !float.IsInfinity( m_iq[i].I ) )
                                point.yMaximum = m_iq[i].I / demodScalarResults.SymbolAmplitude;
                            else
                                point.yMaximum = WaveformPoint.InvalidValue;
                            if( !float.IsInfinity( m_iq[i].Q ) )
                                point.yMinimum = m_iq[i].Q / demodScalarResults.SymbolAmplitude;
                            else
                                point.yMinimum = WaveformPoint.InvalidValue;
                            m_waveform.SetPoint( i, point );
                        }

                        // This second read overwrites m_iq. That is allowed because the first
                        // waveform has already been filled. When the call returns false, the
                        // second trace is emptied instead.
                        if( results.GetIQAtResultPoints( m_iq, true ) == true )
                        {
                            int numberOfPointsPreservedQOffset = m_iq.Count;
                            // Returning here skips the transaction, so neither waveform from this
                            // pass is published.
                            if( numberOfPointsPreservedQOffset == 0 )
                                return ProcessDataResult.ErrorEncountered;

                            m_waveformRemovedQOffset.SetCount( numberOfPointsPreservedQOffset );
                            // This trace starts at ArrayOffsetRemovedQOffset rather than
                            // ArrayOffset but uses the same point spacing.
                            m_waveformRemovedQOffset.SetXScaling( m_demodMeasurement.ArrayOffsetRemovedQOffset,
                                m_demodMeasurement.ArrayOffsetRemovedQOffset + ( numberOfPointsPreservedQOffset - 1 ) * m_demodMeasurement.SecondsPerResultPoint,
                                UnitsType.s );
                            for( int i = 0; i < numberOfPointsPreservedQOffset; i++ )
                            {
                                if( !float.IsInfinity( m_iq[i].I ) )
                                    point.yMaximum = m_iq[i].I / demodScalarResults.SymbolAmplitude;
                                else
                                    point.yMaximum = WaveformPoint.InvalidValue;
                                if( !float.IsInfinity( m_iq[i].Q ) )
                                    point.yMinimum = m_iq[i].Q / demodScalarResults.SymbolAmplitude;
                                else
                                    point.yMinimum = WaveformPoint.InvalidValue;
                                m_waveformRemovedQOffset.SetPoint( i, point );
                            }
                        }
                        else
                        {
                            m_waveformRemovedQOffset.SetCount( 0 );
                        }
                    }

                    // All writes go through one transaction. The time span starts at TimeOffset
                    // and lasts DataLength * PointsPerSymbol * SecondsPerResultPoint; for example,
                    // 500 symbols at 4 points of 1 µs each give 2 ms.
                    using( ITransaction transaction = Sys.ISDB.BeginTransaction() )
                    {
                        AcquisitionTimeSpan indexTimeSpan = new AcquisitionTimeSpan( m_demodMeasurement.TimeSpan.TimeReference,
                            m_demodMeasurement.TimeOffset,
                            m_demodMeasurement.ScalarResults.DataLength * m_demodMeasurement.ScalarResults.PointsPerSymbol *
                            m_demodMeasurement.SecondsPerResultPoint,
                            m_demodMeasurement.TimeSpan.RecordId, m_demodMeasurement.TimeSpan.RecordSetId );

                        Results.FSKUnitDeviation.SetValue( freqDev, indexTimeSpan );
                        // The modulation type and frequency error type are written without a time
                        // span.
                        Results.ModulationType.SetValue( gpDigitalModulationType );
                        Results.PointsPerSymbol.SetValue( numberOfPointsPerSymbol, indexTimeSpan );
                        Results.FrequencyError.SetValue( freqError, indexTimeSpan );
                        Results.FrequencyErrorType.SetValue( m_demodAnalysisParams.FrequencyErrorType.Value );

                        // The second trace is written even when its count is 0, which replaces any
                        // earlier content.
                        this.m_cells.ResultCells.UnwrappedTraceRemovedQOffset.SetValue( m_waveformRemovedQOffset, indexTimeSpan );
                        this.m_cells.ResultCells.UnwrappedTrace.SetValue( m_waveform, indexTimeSpan );
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Both properties read m_cells, which is null until CreateParamAndResultCells has run.
        /// </summary>
        public IIQDiagramParameters Parameters { get { return m_cells.ParameterCells; } }
        public IIQDiagramResults Results { get { return m_cells.ResultCells; } }

        /// <summary>
        /// Reusable buffers filled by the demodulation result getters on each ProcessResults call.
        /// </summary>
        private IQArray m_iq = new IQArray();
        private FloatArray m_freqArray = new FloatArray();
        private IQDiagramCells m_cells;
        private ImplicitXWaveform m_waveform;
        private ImplicitXWaveform m_waveformRemovedQOffset;
    }
}
