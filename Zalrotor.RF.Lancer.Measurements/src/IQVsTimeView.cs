using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using static Zalrotor.RF.Lancer.PluginsShared.TimePlot;

namespace Zalrotor.RF.Lancer.Measurements
{
    internal class IQVsTimeView : SignalVsTimeView
    {
        // A private reference to the parameters for the I Q vs Time control panel.
        // This is also passed to the base Parameters property via the IQParameters property set below.
        private IIQVsTimeParameters m_iqParameters;

        /// <summary>
        /// The measurement passed in must be an IQVsTimeMeasurement; any other type leaves
        /// iqMeasure null and the next line throws.
        /// </summary>
        public IQVsTimeView(IRSASystem system, IMeasurement measurement, int viewId)
            : base(system, measurement, viewId, new IQVsTimeInformation())
        {
            this.Text = IQVsTimeInformation.Information.DisplayName;

            // Show all I Q vs Time's parameters in the view
            IQVsTimeMeasurement iqMeasure = measurement as IQVsTimeMeasurement;
            // IQParameters must be set before IQResults, because the results setter reads
            // m_iqParameters to pair each trace with its settings.
            IQParameters = iqMeasure.Parameters;
            IQResults = iqMeasure.Results;
        }

        public IIQVsTimeParameters IQParameters
        {
            set
            {
                // We store this private member because we need it later
                m_iqParameters = value;

                // Pass the IQ parameters to the base class
                this.Parameters = value;
            }
        }

        public IIQVsTimeResults IQResults
        {
            set
            {
                // Pass up 1 I TraceInformation, and 1 Q TraceInformation
                IIQVsTimeResults results = value;

                TraceInformation[] traces = new TraceInformation[2];
                traces[0] = new TraceInformation(m_iqParameters.ITrace, value.ITrace);
                traces[1] = new TraceInformation(m_iqParameters.QTrace, value.QTrace);

                SetResults(results, traces);
            }
        }

        /// <summary>
        /// Creates a control panel for the measurement view.
        /// </summary>
        /// <returns>A control panel for the measurement view</returns>
        protected override ControlPanel CreateControlPanel(ISignalVsTimeParameters parameters, ILancerAnalysisParameters systemParameters)
        {
            // A parameters object that is not IIQVsTimeParameters reaches the control panel as
            // null.
            return new IQVsTimeControlPanel(parameters as IIQVsTimeParameters, systemParameters);
        }

        private static MeasurementViewInformation[] s_infos;

        /// <summary>
        /// The array holds exactly one entry, shared by every view instance through the static
        /// Information property.
        /// </summary>
        static IQVsTimeView()
        {
            // Create the Information array
            s_infos = new MeasurementViewInformation[1];
            s_infos[0] = IQVsTimeInformation.Information;
        }

        public static IMeasurementViewInformation[] Information
        {
            get { return s_infos; }
        }
    }
}
