/*
 * Provides the settings panel for an IQ vs time measurement: the designer builds the tabbed
 * sub-controls, and the parameterized constructor binds each one to the shared analysis
 * parameters, the IQ-vs-time parameters and the system parameters. A notify helper ties the
 * modulation type to ModulationTypeChanged, which shows or hides the Q-offset checkbox and the
 * symbol point location controls. Dispose releases the helper before the designer components.
 */
using System;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public partial class IQVsTimeControlPanel : GPDemodControlPanel
    {
        private IIQVsTimeParameters iqVsTimeParams;
        /// <summary>
        /// Kept so ModulationTypeChanged can read the current modulation type after construction.
        /// </summary>
        private IGPDigitalDemodParameters analysisParams;
        /// <summary>
        /// Created at field initialization, so both constructors have one and Dispose can always
        /// release it.
        /// </summary>
        private IsdbNotifyHelper notifyHelper = new IsdbNotifyHelper();
        
        /// <summary>
        /// Only lays out the controls; no parameters are bound and no modulation handler is
        /// registered.
        /// </summary>
        public IQVsTimeControlPanel()
            : base()
        {
            InitializeComponent();
        }

        public IQVsTimeControlPanel(ISignalVsTimeMeasurementInformation measInfo, IGPDigitalDemodParameters analysisParams,
                                    IIQVsTimeParameters iqVsTimeParams, ILancerAnalysisParameters systemParameters)
            : base(analysisParams)
        {
            // Must run first, because it creates every sub-control that the following lines
            // configure.
            InitializeComponent();
            this.analysisParams = analysisParams;

            // For example, a measurement named "IQ vs Time" gives the title "IQ vs Time Settings".
            this.labelControlPanelName.Text = measInfo.Name + " Settings";
            this.iqVsTimeParams = iqVsTimeParams;

            this.modulationControl1.SetParameters(analysisParams, systemParameters);
            this.freqAndFiltersControl1.SetParameters(analysisParams);
            this.advancedParamsControl1.SetParameters(analysisParams);
            this.findControl1.SetParameters(analysisParams);

            this.analysisTimeControl1.SetParameters(systemParameters,
                                                    analysisParams.TimeUnits,
                                                    analysisParams.AnalysisLengthRequested,
                                                    analysisParams.AnalysisLengthActual);
            this.gpDemodDispCtrl.GraphParameters = iqVsTimeParams.Graph;
            this.gpDemodDispCtrl.symbolReadoutControl.Parameter = analysisParams.SymbolReadout;
            this.scaleControl1.SetHorizParameters(analysisParams.TimeOffset, analysisParams.TimeScale, analysisParams.ResetTimeScale, true);
            this.scaleControl1.SetVerticalParamters(iqVsTimeParams.VerticalOffset, iqVsTimeParams.VerticalScale, iqVsTimeParams.VerticalAutoScale);
            this.iqTraceParametersControl1.SetTraceParameters(iqVsTimeParams.ITrace);
            this.iqTraceParametersControl1.IQParameters = iqVsTimeParams;
            this.iqTraceParametersControl1.Parameters = analysisParams;
            this.CheckBoxRemoveQOffset.Parameter = analysisParams.RemoveQOffset;
            this.SymbolPointLocatContrl.Parameter = analysisParams.SymbolPositionLocation;
            // The handler is added before Initialize is called on the helper; both run only after
            // every control above is bound.
            notifyHelper.Add(analysisParams.ModulationType, new System.EventHandler(this.ModulationTypeChanged), true);
            notifyHelper.Initialize();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Released while still disposing managed resources, so the modulation-type
                // subscription does not outlive the panel.
                notifyHelper.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void ModulationTypeChanged(object sender, System.EventArgs e)
        {
            // The label and the drop-down use the same test, so they are always shown or hidden
            // together.
            this.CheckBoxRemoveQOffset.Visible = analysisParams.IsOffsetQPSK(analysisParams.ModulationType.Value);
            this.SymbolPointLocatContrl.Visible = analysisParams.IsSymbolPositionLocationIssued(analysisParams.ModulationType.Value);
            this.SymbolPointLocLabel.Visible = analysisParams.IsSymbolPositionLocationIssued(analysisParams.ModulationType.Value);
        }

        /// <summary>
        /// ModulationTypeChanged also sets this checkbox's visibility, so whichever of the two runs
        /// last decides it.
        /// </summary>
        public void VisibleCheckBoxRemoveQOffset(bool show)
        {
            if (show)
            {
                CheckBoxRemoveQOffset.Visible = true;
            }
            else
            {
                CheckBoxRemoveQOffset.Visible = false;
            }

        }
    }
}
