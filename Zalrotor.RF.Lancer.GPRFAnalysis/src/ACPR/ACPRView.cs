/*
 * Hosts the channel power, ACPR and MCPR view: an ACPRPlot filling the view, bound to the
 * measurement's parameters and results. It also builds a settings panel and attaches status
 * conditions filtered to this measurement's identifier. One view class serves both measurement
 * types listed in Information.
 */
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    /// <summary>
    /// View of the channel power and ACPR and of the MCPR measurement: the spectrum with the channel
    /// bands and their power levels.
    /// </summary>
    public class ACPRView : RSAView
    {
        /// <summary>
        /// Lists both the single-carrier and the multi-carrier measurement, so this view is offered
        /// for both.
        /// </summary>
        static MeasurementViewInformation[] s_infos = new MeasurementViewInformation[] { ACPRMeasurement.Information, MCPRMeasurement.Information };

        ACPRPlot m_plot;
        ACPRControlPanel m_controlPanel;

        public ACPRView(IRSASystem system, IMeasurement measurement, int viewIdentifier)
            : base(system, measurement, viewIdentifier)
        {
            Text = measurement.Type.DisplayName;
            m_plot = new ACPRPlot();
            m_plot.Dock = DockStyle.Fill;
            m_plot.MeasID = measurement.Type.MeasurementIdentifier;
            Controls.Add(m_plot);
            // If the measurement is not an IACPRMeasurement, the plot gets no parameters or
            // results and MeasurementControlPanel returns null.
            IACPRMeasurement acpr = measurement as IACPRMeasurement;
            if (acpr != null)
            {
                m_plot.Parameters = acpr.Parameters;
                m_plot.Results = acpr.Results;
                m_controlPanel = new ACPRControlPanel(Text, acpr.Parameters);
            }
            // Status conditions are attached only when the system parameters are
            // ILancerAnalysisParameters, and the filter restricts them to this measurement.
            ILancerAnalysisParameters systemParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;
            if (systemParameters != null)
            {
                IFilteredStatusConditions conditions = systemParameters.StatusManager.GetFilteredConditionsInterface();
                conditions.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);
                m_plot.StatusConditions = conditions;
            }
        }

        public override ControlPanel MeasurementControlPanel
        {
            get { return m_controlPanel; }
        }

        /// <summary>
        /// The view information supported by this view.
        /// </summary>
        public static IMeasurementViewInformation[] Information
        {
            get { return s_infos; }
        }
    }
}
