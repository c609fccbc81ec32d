/*
 * Draws a constellation diagram on a plot whose axes start at ±ScaleMax, layering a trace
 * renderer, a graticule and a status overlay. Assigning Results hands the results to the trace and
 * graticule renderers and subscribes to the modulation type; when that changes, the X range is
 * widened or restored and the plot is redrawn. Trace, status, symbol position and phase multiplier
 * settings are pushed into the matching renderer through write-only properties. The notify helper
 * sits in a disposable container, so it is released when the plot is disposed.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Forms;

using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class ConstellationPlot : Zalrotor.RF.RSA.HI.Plot
    {
        /// <summary>
        /// Half-width of the default square view in plot units; FSK modulation scales only the X
        /// half-width by a multiple of it.
        /// </summary>
        public const double ScaleMax = 1.5;
        System.ComponentModel.Container components = null;

        IConstellationResults results;
        ConstellationRenderer traceRenderer;
        StatusRenderer statusRenderer;
        ConstellationGraticuleRenderer gr;

        IsdbNotifyHelper notifyHelper;
        DisposableContainer disposables;

        public ConstellationPlot()
        {
            traceRenderer = new ConstellationRenderer();
            statusRenderer = new StatusRenderer();
            gr = new ConstellationGraticuleRenderer();
            notifyHelper = new IsdbNotifyHelper();
            disposables = new DisposableContainer();

            // The axis limits are set after component setup and before UpdateTransform, so the
            // first world-to-screen mapping uses the ±1.5 box.
            InitializeComponent( );

            // Force constellation to inital settings
            XMin = YMin = -ScaleMax;
            XMax = YMax = ScaleMax;
            UpdateTransform( );
            TraceRenderers.Add( traceRenderer );
            AddRenderer( gr ); //graticule need always to be behind
            AddRenderer( statusRenderer );

            // Adding the helper here ties its release to Dispose, which disposes the container.
            disposables.Add(notifyHelper);
        }
        
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if ( components != null ) 
                {
                    components.Dispose( );
                }
                disposables.Dispose();
            }
            base.Dispose( disposing );
        }
        
        public override string MeasurementId
		{
			get { return "constellation"; }
		}
		
		public override IXDomainDescription XDomain
		{
			get { return MarkerX.Time; }
		}

		/// <summary>
		/// Each marker renderer gets the plot's results reference as it is at creation; one created
		/// before Results is assigned receives null.
		/// </summary>
		public override MarkerRenderer CreateMarkerRenderer( IMeasurementMarkerParameter mmp, IXDomainDescription xDomain )
		{
				ConstellationMarkerRenderer mr = new ConstellationMarkerRenderer( mmp );
				mr.Results = results;
				return mr;
		}
		
		public override IGraphParameters GraphParameters
        {
            set
            {
                base.GraphParameters = value;
                gr.GraphParameters = value;
            }
        }
        
        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion

        [Browsable(false)]
        public IConstellationResults Results
        {
            get { return results; }

            set
            {
                // A null assignment is ignored, leaving the previous results and subscriptions in
                // place.
                if ( value == null )
                    return;

                results = value;
                traceRenderer.Results = value;
                if ( gr != null )
                {
                    gr.Results = value;
                }

                // Subscribing ModulationTypeChanged lets the X range follow the modulation;
                // Initialize is called only after the handler has been added.
                notifyHelper.Add( value.ModulationType,
                    new EventHandler( ModulationTypeChanged ), true );

                notifyHelper.Initialize( );
            }
        }

        public Zalrotor.RF.RSA.Shared.IFilteredStatusConditions StatusConditions
        {
            set
            {
                statusRenderer.StatusConditions = value;
            }
        }

        public IConstellationTraces TraceParameters
        {
            set
            {
                traceRenderer.TraceParameters = value.ConstellationTrace;
                // Subscribe is called after the new trace parameters are stored in the renderer.
                this.TraceRenderers.Subscribe();
            }
        }

        public IEnumParameter<GPSymbolPositionType> SymbolPositionLocation
        {
            set
            {
                if ( gr != null )
                {
                    gr.SymbolPositionLocationParameter = value;
                }
            }

        }

        public IEnumParameter<GPConstellationPhaseMultiplier> ConstellationPhaseMultiplier
        {
            set
            {
                if ( gr != null )
                {
                    gr.ConstellationPhaseMultiplier = value;
                }
            }

        }
        /// <summary>
        /// Sets only the X range. Zero FSK levels gives ±1.5; otherwise the range is ±1.5 × (levels
        /// − 1), so 4-FSK gives −4.5 to 4.5 while Y stays ±1.5. The transform is rebuilt before
        /// Invalidate so the repaint uses the new range.
        /// </summary>
        void ModulationTypeChanged( object sender, EventArgs e )
        {
            if ( results == null )
            {
                System.Diagnostics.Debug.Fail( "IConstellationResults not initialized." );
                return;
            }
            int numFSK = results.GetFSKNumber( results.ModulationType.Value );
            if ( numFSK == 0 )
            {
                XMin = -ScaleMax;
                XMax = ScaleMax;
            }
            else
            //fsk
            {
                XMin = -ScaleMax * ( numFSK - 1 );
                XMax = ScaleMax * ( numFSK - 1 );
            }//end if
            UpdateTransform( );
            Invalidate( );
        }

    }
}
