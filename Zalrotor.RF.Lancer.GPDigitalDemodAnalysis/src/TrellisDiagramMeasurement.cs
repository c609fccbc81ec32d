/*
 * Trellis diagram measurement. When demodulation reports full or partial results for a non-FSK
 * modulation, it copies the phase at each result point, unnormalized, into an x-scaled waveform.
 * For non-ArbLibrary types with exactly one point per symbol, it also reads the phase at symbol
 * middles into a second waveform shifted by half a result point. For FSK, the main trace is
 * emptied and status condition 1034 follows isFSK. Scalar results and the traces are then written
 * to the result cells in one database transaction, reusing the time span layout of the eye
 * diagram.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using DSPLWrapper = Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    internal class TrellisDiagramMeasurement : DiagramMeasBase, ITrellisDiagramMeasurement
    {
        public TrellisDiagramMeasurement( IRSASystem system )
            : base( system, new TrellisDiagramInformation() )
        {
        }

        public override void Initialize( IAnalysis analysis )
        {
            MakeDisposable( m_dsplMeas = new DSPLWrapper.InstantaneousVectorMeasurements() );
            // Both waveforms start empty; ProcessResults sets their counts.
            m_waveform = new ImplicitXWaveform( 0, false );
            m_waveformAtSymbolMiddle = new ImplicitXWaveform( 0, false ); // Will be used only for a two state modulation type. 
            base.Initialize( analysis );

        }

        protected override void CreateParamAndResultCells( out DiagramParameterCells paramCells, out DiagramResultCells resultCells )
        {
            m_cells = new TrellisDiagramCells( Sys, Analysis, this.Type.MeasurementIdentifier, m_measInfo, m_demodMeasurement );
            paramCells = m_cells.ParameterCells;
            resultCells = m_cells.ResultCells;
        }

        protected override ProcessDataResult ProcessResults( ProcessDataResult result )
        {
            int numberOfPointsPerSymbol = 0;

            // Initialize the results to invalid
            double freqError = ScalarResult.InvalidValue;

            // Initialize the display mode
            GPModulationType gpDigitalModulationType = 0;

            // This count stays 0 unless the symbol-middle read runs. A value of 0 skips both
            // filling and publishing that trace, so its cell keeps the earlier value.
            int numberOfPointsAtSymbolMiddle = 0;

            if( ( result == ProcessDataResult.FullResultsComplete ) || ( result == ProcessDataResult.PartialResultsComplete ) )
            {
                if( ( m_demodMeasurement != null ) && ( m_demodAnalysisParams != null ) )
                {
                    GPDemodScalarResults demodScalarResults = m_demodMeasurement.ScalarResults;
                    freqError = demodScalarResults.FrequencyError;

                    IGPDemodResults results = m_demodMeasurement.Results;
                    gpDigitalModulationType = results.GetResultsModulationType();
                    // A single flag drives both the phase branch and the status condition below.
                    bool isFSK = m_demodAnalysisParams.IsFSK( gpDigitalModulationType );

                    if( !isFSK )
                    {
                        results.GetPhaseAtResultPoints( m_phaseArray );
                        int numberOfPoints = m_phaseArray.Count;
                        // An empty phase read returns an error before any waveform or cell
                        // changes.
                        if( numberOfPoints == 0 )
                            return ProcessDataResult.ErrorEncountered;

                        numberOfPointsPerSymbol = demodScalarResults.PointsPerSymbol;
                        // Symbol-middle phases are read only for non-ArbLibrary types at one point
                        // per symbol.
                        if( gpDigitalModulationType != GPModulationType.ArbLibrary &&
                            numberOfPointsPerSymbol == 1 )
                        {
                            results.GetPhaseAtSymbolMiddle( m_phaseArrayAtSymbolMiddle );
                            numberOfPointsAtSymbolMiddle = m_phaseArrayAtSymbolMiddle.Count;
                            // There must be at least one fewer middle than result points; for
                            // example, 200 points need at least 199 middles, or the pass returns
                            // an error.
                            if( ( numberOfPointsAtSymbolMiddle == 0 ) ||
                                ( numberOfPointsAtSymbolMiddle < ( numberOfPoints - 1 ) ) )
                                return ProcessDataResult.ErrorEncountered;
                        }

                        m_waveform.SetCount( numberOfPoints );
                        m_waveform.SetXScaling( m_demodMeasurement.ArrayOffset,
                            m_demodMeasurement.ArrayOffset + ( numberOfPoints - 1 ) * m_demodMeasurement.SecondsPerResultPoint,
                            UnitsType.s );
                        WaveformPoint point = new WaveformPoint();

                        // Phases are copied as-is, without normalization, and infinite values
                        // become InvalidValue.
                        for( int i = 0; i < numberOfPoints; i++ )
                        {
                            if( !float.IsInfinity( m_phaseArray[i] ) )
                                point.yMaximum = m_phaseArray[i];
                            else
                                point.yMaximum = WaveformPoint.InvalidValue;
                            m_waveform.SetPoint( i, point );
                        }

                        // At symbol middle
                        if( 0 < numberOfPointsAtSymbolMiddle )
                        {
                            m_waveformAtSymbolMiddle.SetCount( numberOfPointsAtSymbolMiddle );
                            // With one point per symbol, half a result point is half a symbol. For
                            // example, offset 0, a spacing of 1 µs and 3 points give x values of
                            // 0.5, 1.5 and 2.5 µs.
                            m_waveformAtSymbolMiddle.SetXScaling( m_demodMeasurement.SymbolOffsetPrimary + 0.5 * m_demodMeasurement.SecondsPerResultPoint,
                                m_demodMeasurement.SymbolOffsetPrimary + ( 0.5 + numberOfPointsAtSymbolMiddle - 1.0 ) * m_demodMeasurement.SecondsPerResultPoint,
                                UnitsType.s );
                            for( int i = 0; i < numberOfPointsAtSymbolMiddle; i++ )
                            {
                                if( !float.IsInfinity( m_phaseArrayAtSymbolMiddle[i] ) )
                                    point.yMaximum = m_phaseArrayAtSymbolMiddle[i];
                                else
                                    point.yMaximum = WaveformPoint.InvalidValue;
                                m_waveformAtSymbolMiddle.SetPoint( i, point );
                            }
                        }
                    }
                    else
                    {
                        // FSK has no phase trace here, so the waveform is emptied and points per
                        // symbol is published as 0.
                        m_waveform.SetCount( 0 );
                    }

                    // Condition 1034 is applied with isFSK as its state on every completed pass.
                    MeasurementStatusCondition( 1034, isFSK );

                    using( ITransaction transaction = Sys.ISDB.BeginTransaction() )
                    {
                        // Same time span as the eye diagram: it starts at TimeOffset and lasts
                        // DataLength * PointsPerSymbol * SecondsPerResultPoint.
                        AcquisitionTimeSpan indexTimeSpan = new AcquisitionTimeSpan( m_demodMeasurement.TimeSpan.TimeReference,
                            m_demodMeasurement.TimeOffset,
                            m_demodMeasurement.ScalarResults.DataLength * m_demodMeasurement.ScalarResults.PointsPerSymbol *
                            m_demodMeasurement.SecondsPerResultPoint,
                            m_demodMeasurement.TimeSpan.RecordId, m_demodMeasurement.TimeSpan.RecordSetId );

                        Results.PointsPerSymbol.SetValue( numberOfPointsPerSymbol, indexTimeSpan );
                        Results.FrequencyError.SetValue( freqError, indexTimeSpan );
                        Results.FrequencyErrorType.SetValue( m_demodAnalysisParams.FrequencyErrorType.Value );
                        Results.ModulationType.SetValue( gpDigitalModulationType );
                        // The symbol-middle trace is written only when it was filled in this pass.
                        if( 0 < numberOfPointsAtSymbolMiddle )
                            this.m_cells.ResultCells.UnwrappedTraceAtSymbolMiddle.SetValue( m_waveformAtSymbolMiddle, indexTimeSpan );
                        this.m_cells.ResultCells.UnwrappedTrace.SetValue( m_waveform, indexTimeSpan );
                    }
                }
            }

            return result;
        }

        public ITrellisDiagramParameters Parameters { get { return m_cells.ParameterCells; } }
        public ITrellisDiagramResults Results { get { return m_cells.ResultCells; } }

        /// <summary>
        /// Reusable buffers refilled by the phase getters on each ProcessResults call.
        /// </summary>
        private FloatArray m_phaseArray = new FloatArray();
        private FloatArray m_phaseArrayAtSymbolMiddle = new FloatArray();
        private TrellisDiagramCells m_cells;
        private ImplicitXWaveform m_waveform;
        private ImplicitXWaveform m_waveformAtSymbolMiddle;
        private DSPLWrapper.InstantaneousVectorMeasurements m_dsplMeas;
    }
}
