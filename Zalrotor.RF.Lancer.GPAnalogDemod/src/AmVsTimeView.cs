/*
 * Shows an AM-versus-time measurement view. The constructor takes the AM measurement's parameters
 * and results and passes them to the base view through write-only properties. Parameters must be
 * assigned before results, because the results setter reads the stored parameters' trace settings.
 */
using System.Windows.Forms;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    internal class AmVsTimeView : AMViewBase
    {
        /// <summary>
        /// Holds this view's one information entry, which the static Information property returns.
        /// </summary>
        private static MeasurementViewInformation[] s_infos = new MeasurementViewInformation[1] { AmVsTimeInformation.Information };
        IAmParameters m_amParameters;

        public AmVsTimeView(IRSASystem system, IMeasurement measurement, int viewId)
            : base(system, measurement, viewId, new AmVsTimeInformation())
        {
            Text = AmVsTimeInformation.Information.DisplayName;

            AmMeasurement amMeasurement = measurement as AmMeasurement;
            // Must come before AmResults, which reads m_amParameters.
            AmParameters = amMeasurement.Parameters;
            AmResults = amMeasurement.Results;
        }

        public IAmParameters AmParameters
        {
            set
            {
                m_amParameters = value;
                // Keeps an AM-typed copy for the results setter while giving the base view the
                // same object.
                Parameters = value;
            }
        }

        public IAmResults AmResults
        {
            set
            {
                // Pairs the current trace settings with the results' first trace for plotting.
                SetResults(value, new TimePlot.TraceInformation(m_amParameters.TraceParams, value.Trace1));
            }
        }

        protected override ControlPanel CreateControlPanel(IAnalogDemodVsTimeParameters parameters, ILancerAnalysisParameters systemParameters)
        {
            return new AMControlPanel(parameters as IAmParameters, systemParameters);
        }

        /// <summary>
        /// Gets the view information for this view object.  This information is required by all view objects and is displayed by the framework.
        /// </summary>
        public static IMeasurementViewInformation[] Information
        {
            get
            {
                return s_infos;
            }
        }
    }
}
