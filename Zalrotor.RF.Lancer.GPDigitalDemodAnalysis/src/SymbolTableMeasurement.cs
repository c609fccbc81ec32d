/*
 * Produces the symbol table from the results of the bound GP digital demod measurement rather than
 * demodulating on its own. On each full or partial result it reads the scalar results, sync
 * position and decoded symbols from that measurement and fills a symbol-unit waveform whose X axis
 * runs in seconds from the symbol offset. It then publishes that waveform, the sync word position
 * and length, the symbol offset and the point info inside one ISDB transaction. Initialize binds
 * the demod measurement before the base setup, and CreationComplete attaches a marker extension to
 * every marker that has a measurement marker for this id.
 */
using System;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer.DSPLWrapper;

using System.Drawing;
using Zalrotor.RF.Lancer.PluginsShared;


namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// This class is associated with the symbol table measurement
    /// </summary>
    internal class SymbolTableMeasurement : Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.GPDigitalDemodMeasurementBase, ISymbolTableMeasurement
    {
        #region Variables

        private IRSASystem m_system;
        private static string s_measurementId = "symboltable";

        private ShortArray m_symbolArray = new ShortArray( );
        private SymbolTableCells m_cells;
        private ImplicitXWaveform m_symbolWaveform;
        private GPDigitalDemodMeasurement m_demodMeasurement;

#endregion

        #region Type/Configuration information
        static MeasurementViewInformation   s_info;

        /// <summary>
        /// Builds the static view description once, from the measurement id and an icon that
        /// GetIcon looks up from SymbolTableView's type and a resource name.
        /// </summary>
        static SymbolTableMeasurement()
        {
            System.Drawing.Icon icon;

            icon = MeasurementBase.GetIcon(typeof(SymbolTableView), "Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.Measurements.SymbolTable.HI.symboltable.ico");

            s_info = new MeasurementViewInformation(s_measurementId,
                0,
                "Symbol Table",
                icon,
                false);
        }

        static internal MeasurementViewInformation Information    { get { return s_info; } }

        static internal string                          MeasId            { get { return s_measurementId; } }

        static Type[] s_supportSources =
            new Type[] { 
                typeof(IRFInputSourceSettings)
            };

        #endregion

        #region constructor
        public SymbolTableMeasurement(IRSASystem system)
            : base( system )
        {
            m_system = system;
            

        }
        #endregion

        #region Public Properties
        public override IMeasurementViewInformation Type
        {
            get
            {
                return Information;
            }
        }

        #endregion
        #region Implementation
        /// <summary>
        /// Markers on this view offer only the marker-to-center and minimum/maximum searches.
        /// </summary>
        protected override AvailableMarkerCapabilities MarkerSearchSupport
        {
            get
            {
                return AvailableMarkerCapabilities.MarkerToCenter | AvailableMarkerCapabilities.MinimumMaximum;
            }
        }
        #endregion

        #region Overrides
        //------------------------------------------------------------------------------
        #region creation and intialization
        public override void CreationComplete()
        {
            base.CreationComplete( );
            // Runs after base completion because it reads Results, which depends on m_cells being
            // created in CreateCells.
            ConnectMeasurementMarkerExtension( );
        }

        public ISymbolTableResults Results
        {
            get
            {
                return m_cells.ResultCells;
            }
        }


        public ISymbolTableParameters Parameters
        {
            get
            {
                return m_cells.ParameterCells;
            }
        }

        public override void Initialize( IAnalysis analysis )
        {
            // The bound demod measurement is captured before the base call, so any step run from
            // that call already sees it.
            m_demodMeasurement = Implementation as GPDigitalDemodMeasurement;
            base.Initialize( analysis );
        }

        protected override void CreateCells( InstrumentStateDatabase db, CompositeCell collection )
        {
            //create the cells used for holding the parameter state information.
            m_cells = new SymbolTableCells( m_system, db, Analysis, this.Type.MeasurementIdentifier,
                m_demodMeasurement );

            collection.AddChild( m_cells.ParameterCells );
            collection.AddChild( m_cells.ResultCells );

            // The waveform object is taken from the result cell, so later point updates go into
            // the cell's own waveform; both Y unit settings are switched to symbols.
            m_symbolWaveform = m_cells.ResultCells.Symbols.GetValue( ) as ImplicitXWaveform;
            m_symbolWaveform.YUnitsInternal = UnitsType.Sym;
            m_symbolWaveform.SetYUnits( UnitsType.Sym );
        }
        #endregion

        protected override ProcessDataResult ProcessResults( ProcessDataResult result )
        {
            // Any other result code is passed back unchanged, leaving the published symbol results
            // as they were.
            if ( ( result == ProcessDataResult.FullResultsComplete ) ||
                ( result == ProcessDataResult.PartialResultsComplete ) )
            {
                // Nothing is published when no demod measurement is bound.
                if ( m_demodMeasurement != null )
                {
                    IGPDemodResults DemodResults = m_demodMeasurement.Results;
                    GPDemodScalarResults DemodScalarResults = m_demodMeasurement.ScalarResults;
                    DemodResults.GetScalarResults( DemodScalarResults );
                    int pos = DemodResults.GetSyncPosition( );
                    int len = DemodScalarResults.SyncLength;
                    DemodResults.GetDecodedSymbols( m_symbolArray );
                    int sCnt = m_symbolArray.Count;
                    double dataInterval = m_demodMeasurement.SecondsPerResultPoint;
                    double minTime = m_demodMeasurement.ResultCells.SymbolOffset.Value;
                    int ptsPerSym = DemodScalarResults.PointsPerSymbol;

                    m_symbolWaveform.SetCount( sCnt );
                    // X spans from the symbol offset to the time of the last symbol, one symbol
                    // period per point.
                    m_symbolWaveform.SetXScaling( minTime, minTime + (sCnt - 1) / DemodScalarResults.SymbolFrequency, UnitsType.s );
                    WaveformPoint p = new WaveformPoint( );
                    for ( int i = 0; i < sCnt; i++ )
                    {
                        // Only yMaximum is set on each point, and it holds the decoded symbol
                        // value.
                        p.yMaximum = m_symbolArray[ i ];
                        m_symbolWaveform.SetPoint( i, p );
                    }

                    AcquisitionTimeSpan timeSpan;
                    using ( ITransaction transaction = Sys.ISDB.BeginTransaction( ) )
                    {
                        // The span covers DataLength × PointsPerSymbol result points from the
                        // demod measurement's time offset; for example, 200 symbols × 8 points ×
                        // 0.1 µs gives 160 µs.
                        timeSpan = new AcquisitionTimeSpan( m_demodMeasurement.TimeSpan.TimeReference,
                            m_demodMeasurement.TimeOffset,
                            m_demodMeasurement.ScalarResults.DataLength * m_demodMeasurement.ScalarResults.PointsPerSymbol * m_demodMeasurement.SecondsPerResultPoint,
                            m_demodMeasurement.TimeSpan.RecordId, m_demodMeasurement.TimeSpan.RecordSetId );

                        // The symbol offset keeps the demod measurement's own time span, while the
                        // other results are stamped with the span computed above.
                        Results.SymbolOffset.SetValue(
                            m_demodMeasurement.ResultCells.SymbolOffset.Value,
                            m_demodMeasurement.ResultCells.SymbolOffset.TimeSpan );

                        m_cells.ResultCells.Symbols.SetValue( m_symbolWaveform, timeSpan );

                        m_cells.ResultCells.SetResultPointInfo( dataInterval, minTime, ptsPerSym );
                        m_cells.ResultCells.SyncWordPosition.SetValue( pos, timeSpan );
                        m_cells.ResultCells.SyncWordLength.SetValue( len, timeSpan );
                    }
                }
            }
            return result;
        }

#endregion

        #region Private Implementation Methods
        private void ConnectMeasurementMarkerExtension( )
        {
            // Extensions receive the result cells and the analysis-wide demod parameters; markers
            // with no measurement marker for this id are left unchanged.
            IGPDigitalDemodParameters gpDemodParameters = MeasurementsFactory.GetGPDigitalDemodParameters( this.Analysis );

            foreach ( IMarkerParameter mp in this.Analysis.SystemParameters.Markers.Markers )
            {
                IMeasurementMarkerParameter mtp = mp.GetMeasurementMarker( s_info.MeasurementIdentifier );
                if ( mtp != null )
                {
                    mtp.Extension = new SymbolTableMeasurementMarkerExtension(
                        Results, gpDemodParameters );
                }
            }
        }

#endregion
    }
}
