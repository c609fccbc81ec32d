/*
 * Builds the spurious window: a plot filling the view, fed from the measurement, and a control
 * panel returned by MeasurementControlPanel. The constructor tries two casts. The spurious
 * measurement supplies the parameters, the results and the panel, and the Lancer system parameters
 * supply the markers and status conditions. A failed cast skips its part, so the panel can stay
 * null.
 */
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// View of the spurious measurement: the trace of all ranges with the spurs and the limit lines.
    /// </summary>
    public class SpuriousView : RSAView
    {
        static MeasurementViewInformation[] s_infos = new MeasurementViewInformation[] { SpuriousMeasurement.Info };

        SpuriousPlot m_plot = new SpuriousPlot();
        SpuriousControlPanel m_controlPanel;

        public SpuriousView(IRSASystem system, IMeasurement measurement, int viewIdentifier)
            : base(system, measurement, viewIdentifier)
        {
            Text = measurement.Type.DisplayName;
            m_plot.Dock = DockStyle.Fill;
            Controls.Add(m_plot);
            ISpuriousMeasurement spurious = measurement as ISpuriousMeasurement;
            ILancerAnalysisParameters systemParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;
            if (spurious != null)
            {
                m_plot.Parameters = spurious.Parameters;
                m_plot.Results = spurious.Results;
                // The panel gets systemParameters even when that cast failed, so it may receive
                // null.
                m_controlPanel = new SpuriousControlPanel(systemParameters, spurious.Parameters);
            }
            if (systemParameters != null)
            {
                m_plot.AnalysisParameters = systemParameters;
                m_plot.Markers = systemParameters.Markers;
                IFilteredStatusConditions conditions = systemParameters.StatusManager.GetFilteredConditionsInterface();
                // The filter is set on the conditions object before the plot receives it, keyed by
                // this measurement's identifier.
                conditions.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);
                m_plot.StatusConditions = conditions;
            }
        }

        public override ControlPanel MeasurementControlPanel
        {
            get { return m_controlPanel; }
        }

        public static IMeasurementViewInformation[] Information
        {
            get { return s_infos; }
        }
    }
}
