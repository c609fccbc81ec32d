/*
 * Holds the result cells of an ACPR measurement: a reference power value, a spectrum waveform, an
 * actual RBW value and a composite whose children are per-channel power cells. A static
 * constructor builds one result-limit description that all instances share and that the spectrum
 * cell receives. The instance constructor stores the parameter cells before calling Initialize,
 * which skips the base setup while they are null; the overrides below read them. The channel
 * composite depends on the channel list and the reference channel, and its update function
 * rebuilds its children from the current channel parameters.
 */
using System.Collections.Generic;

using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    public class ACPRResultCells : PluginsShared.ResultCellsBase, IACPRResults
    {
        // indexes for the waveform types
        static int Trace1Index = 0;
        /// <summary>
        /// Shared by every instance, filled once by the static constructor and handed out by
        /// ResultsInfo.
        /// </summary>
        static ResultLimitInformation[] s_resultInfos;

        ACPRParameterCells paramCells;
        ScalarResultCell referencePower;
        PluginsShared.PowerWaveformCell spectrum;
        CompositeCell channelPowers;
        ScalarResultCell actualRbw;

        /// <summary>
        /// paramCells must be assigned before Initialize runs, or Initialize skips the base setup.
        /// </summary>
        internal ACPRResultCells( InstrumentStateDatabase db, string name, IAnalysis analysis, ACPRParameterCells paramCells )
            : base( db, name, analysis )
        {
            this.paramCells = paramCells;
            Initialize();
        }

        static ACPRResultCells()
        {
            string measId = ACPRMeasurement.MeasId;

            // create result traces
            s_resultInfos = new ResultLimitInformation[ 1 ];
            DisplayAttributes disp;

            // Trace1, Spectrum
            disp = new DisplayAttributes( "Power", UnitsType.dBm, MetricPrefix.None, RoundMode.Significant, 0 ); ;
            // The entry carries the measurement id, display name and index 0; CreateChildren
            // passes it to the spectrum cell.
            s_resultInfos[ Trace1Index ] = new ResultLimitInformation( measId, ACPRMeasurement.Information.DisplayName, Trace1Index, disp );
        }

        #region Public Methods

        /// <summary>
        /// Callers receive the shared array itself, not a copy.
        /// </summary>
        internal static ResultLimitInformation[] ResultsInfo
        {
            get {
                return s_resultInfos;
            }
        }

        /// <summary>
        /// Channel cells are named after their channel, so name is a channel name; the as cast
        /// turns a child of another type into null.
        /// </summary>
        public IScalarResult GetChannelPower(string name)
        {
            return channelPowers.FindChild(name) as IScalarResult;
        }

        public IScalarResult ReferencePower
        {
            get
            {
                return referencePower;
            }
        }

        public IWaveformResult SpectrumTrace
        {
            get
            {
                return spectrum;
            }
        }

        public IScalarResult ActualResolutionBandwidth
        {
            get
            {
                return actualRbw;
            }
        }

        protected override void Initialize()
        {
            if ( paramCells != null )
            {
                base.Initialize();
            }
        }

        #endregion
        #region ResultCellsBase overrides

        public override void CreateChildren()
        {
            base.CreateChildren();

            // The composite starts empty; UpdateChannels fills it from the channel list.
            channelPowers = new CompositeCell( this.ISDB, "channelPowers" );
            channelPowers.UpdateFunction = new CellUpdateFunction( UpdateChannels );
            this.AddChild( channelPowers );

            // Stored in watts and shown in the analysis power units.
            referencePower = new PluginsShared.PowerScalarResultCell( this.AnalysisParameters.PowerUnits, ISDB, "refPower", UnitsType.W );
            referencePower.SetDisplayAttributes( "Reference Power" );
            this.AddChild( referencePower );

            // Y values are converted for display with AmplitudeConverter starting in dBm; X values
            // are kept in Hz.
            ImplicitXWaveform wfm = new ImplicitXWaveform( 0, false );
            wfm.InitializeDynamicYUnits( new AmplitudeConverter(), UnitsType.dBm );
            wfm.XUnitsInternal = UnitsType.Hz;

            // Markers on this trace are placed by frequency, and the trace is tied to the spectrum
            // trace parameter from paramCells.
            spectrum = new PluginsShared.PowerWaveformCell( this.AnalysisParameters.PowerUnits, ISDB, "acpr", wfm, MarkerX.Frequency, paramCells.SpectrumTrace, s_resultInfos[ Trace1Index ] );
            spectrum.SetXDisplayAttributes( new DisplayAttributes( string.Empty, UnitsType.Hz, MetricPrefix.Auto, RoundMode.Significant, 0 ) );
            spectrum.SearchHelper = new BasicFeatureSearch( AnalysisParameters.Markers );
            this.AddChild( spectrum );
            
            actualRbw = new ScalarResultCell( ISDB, "actualRBW" );
            actualRbw.SetDisplayAttributes( "Actual RBW" );
            AddChild( actualRbw );
        }

        /// <summary>
        /// These links make UpdateChannels run when the channel list or the reference channel
        /// changes.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();
            channelPowers.MakeDependentOn( paramCells.ChannelParametersCollection );
            channelPowers.MakeDependentOn( paramCells.ReferenceChannel );
        }
        #endregion

        private void UpdateChannels( Cell cell )
        {
            // Cells are rebuilt only when channels are inserted or removed, or when the list or
            // reference channel changes value. Other edits keep the existing cells.
            if ( ISDB.ParameterChangeReasonIncludes( paramCells.ChannelParametersCollection, ChangeReason.Change1 | ChangeReason.Change2 )
                || ISDB.ParameterChangeReasonIncludes( paramCells.ChannelParametersCollection, ChangeReason.ValueChanged )
                || ISDB.ParameterChangeReasonIncludes( paramCells.ReferenceChannel, ChangeReason.ValueChanged ) )
            {
                IACPRChannelParameters[] channels = paramCells.ChannelParametersCollection.ChannelParameters;
                // All old cells are dropped first, so the composite ends with exactly one cell per
                // channel; a list that shrinks from three channels to two leaves two cells.
                channelPowers.RemoveAllChildren();
                // One converter instance serves every non-reference channel cell built in this
                // pass.
                IUnitsConverter c = new PowerRatioConverter();

                foreach ( IACPRChannelParameters ch in channels )
                {
                    ScalarResultCell channelPowerCell = null;
                    string displayName = ch.Name + ": Power";
                    // The reference channel shows absolute power in the chosen power units. The
                    // others hold their power ratio to it and show it in dBc to 2 decimals.
                    if ( paramCells.IsReferenceChannel( ch ) )
                    {
                        channelPowerCell = new PluginsShared.PowerScalarResultCell( this.AnalysisParameters.PowerUnits, ISDB, ch.Name, UnitsType.W );
                        channelPowerCell.SetDisplayAttributes( displayName );
                    }
                    else
                    {
                        channelPowerCell = new ScalarResultCell( ISDB, ch.Name );
                        channelPowerCell.InitializeDynamicUnits( c );
                        channelPowerCell.SetDisplayAttributes( new DisplayAttributes( displayName, UnitsType.dBc, MetricPrefix.None, RoundMode.Decimal, 2 ) );
                    }
                    // Each new cell is marked invalid so it is treated as having no current value
                    // until it is computed.
                    channelPowerCell.Invalidate();
                    channelPowers.AddChild( channelPowerCell );
                }
            }
        }
    }
}
