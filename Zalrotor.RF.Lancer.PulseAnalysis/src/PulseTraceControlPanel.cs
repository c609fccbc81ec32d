/*
 * Builds the pulse trace settings panel: the constructor lays out the tabbed child controls, then
 * hands each one the parameter objects it edits. The pulse analysis parameters are shared by four
 * tabs. The trace parameters drive the scale tab, and their Graph settings feed the display tab.
 * Disposal releases both containers before the base panel.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public partial class PulseTraceControlPanel : ControlPanel
    {
        #region Private Member Variables

        IContainer components = new Container();
        DisposableContainer m_disposables = new DisposableContainer();

        private ILancerAnalysisParameters m_systemParameters;
        private IPulseTraceParameters m_pulseTraceParams;

        #endregion

        #region Co/Destructor

        public PulseTraceControlPanel(
            IPulseParameters analysisParams,
            IPulseTraceParameters pulseTraceParams,
            ILancerAnalysisParameters systemParameters)
        {
            // Must run first, because the child control fields assigned below are created here and
            // are null until it returns.
            InitializeComponent();

            m_systemParameters = systemParameters;
            m_pulseTraceParams = pulseTraceParams;

            scaleControl1.Parameters = pulseTraceParams;
            parametersControl1.SetParameters(analysisParams, systemParameters);
            defineMeasControl1.Parameters = analysisParams;
            levelsControl1.Parameters = analysisParams;
            freqEstimationControl1.Parameters = analysisParams;
            displayUserControl1.GraphParameters = pulseTraceParams.Graph;
        }

        protected override void Dispose( bool disposing )
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                m_disposables.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Supplies the pulse trace parameters as this panel's defaultable object.
        /// </summary>
        protected override IDefaultable Defaultable { get { return m_pulseTraceParams; } }

        #endregion
    }
}
