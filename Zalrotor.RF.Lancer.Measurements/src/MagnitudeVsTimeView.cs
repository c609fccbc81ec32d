/*
 * Builds the magnitude-versus-time view. The constructor takes the parameters and results from the
 * measurement, passes the parameters to the base view, and pairs each of the four configured
 * traces with its result data. It also creates the measurement's control panel and exposes static
 * view information.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    internal class MagnitudeVsTimeView : MagnitudeVsTimeViewBase
    {
        /// <summary>
        /// All instances share this array, which the static Information property returns; it holds
        /// the single magnitude-versus-time entry.
        /// </summary>
        private static MeasurementViewInformation[] s_infos = new MeasurementViewInformation[]
        {
            MagnitudeVsTimeInformation.Information
        };

        private IMagnitudeVsTimeParameters m_magParameters;

        public MagnitudeVsTimeView(IRSASystem system, IMeasurement measurement, int viewId)
            : base(system, measurement, viewId, new MagnitudeVsTimeInformation())
        {
            this.Text = MagnitudeVsTimeInformation.Information.DisplayName;

            // The measurement must be a MagnitudeVsTimeMeasurement; otherwise the as-cast gives
            // null and the next line throws NullReferenceException.
            MagnitudeVsTimeMeasurement magMeas = measurement as MagnitudeVsTimeMeasurement;

            // Parameters are set before results because the MagnitudeResults setter reads trace
            // settings from m_magParameters.
            this.MagnitudeParameters = magMeas.Parameters;
            this.MagnitudeResults = magMeas.Results;
        }

        public IMagnitudeVsTimeParameters MagnitudeParameters
        {
            set
            {
                this.m_magParameters = value;
                // The object is kept here for trace lookup and also passed to the base view's
                // Parameters.
                this.Parameters = value;
            }
        }

        public IMagnitudeVsTimeResults MagnitudeResults
        {
            set
            {
                // Builds four TraceInformation pairs, matching trace settings 1 to 4 with result
                // traces 1 to 4 in the same order.
                SetResults(value, new PluginsShared.TimePlot.TraceInformation(m_magParameters.Traces.Trace1, 
                    value.Trace1), new PluginsShared.TimePlot.TraceInformation(m_magParameters.Traces.Trace2, 
                    value.Trace2), new PluginsShared.TimePlot.TraceInformation(m_magParameters.Traces.Trace3, 
                    value.Trace3), new PluginsShared.TimePlot.TraceInformation(m_magParameters.Traces.Trace4, value.Trace4));
            }
        }

        protected override ControlPanel CreateControlPanel(ISignalVsTimeParameters parameters, Zalrotor.RF.Lancer.ILancerAnalysisParameters systemParameters)
        {
            // The as-cast yields null when the parameters are not magnitude-versus-time
            // parameters, and the panel then receives null.
            return new MagnitudeVsTimeControlPanel(parameters as IMagnitudeVsTimeParameters, systemParameters);
        }

        public static IMeasurementViewInformation[] Information
        {
            get { return s_infos; }
        }
    }
}
