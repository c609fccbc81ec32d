/*
 * Builds the Frequency vs Time view from a measurement that must implement
 * ISignalVsTimeMeasurement. It takes the title from the shared view information, passes on the
 * measurement's parameters, and hands over its results with a trace description that pairs the
 * trace settings with the result trace.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// View of the Frequency vs Time measurement.
    /// </summary>
    internal class FrequencyVsTimeView : SignalVsTimeView
    {
        /// <summary>
        /// Single-entry array returned by Information, holding the shared Frequency vs Time view
        /// information.
        /// </summary>
        private static MeasurementViewInformation[] s_infos = { FrequencyVsTimeInformation.Information };

        public FrequencyVsTimeView(IRSASystem system, IMeasurement measurement, int viewId)
            : base(system, measurement, viewId, new FrequencyVsTimeInformation())
        {
            Text = FrequencyVsTimeInformation.Information.DisplayName;
            // If the measurement does not implement ISignalVsTimeMeasurement, meas is null and the
            // next line throws.
            ISignalVsTimeMeasurement meas = measurement as ISignalVsTimeMeasurement;
            Parameters = meas.Parameters;
            // Parameters and Results come from the same measurement, so the trace settings and
            // result trace match.
            SetResults(meas.Results, new TimePlot.TraceInformation(meas.Parameters.TraceParams, meas.Results.ResultTrace));
        }

        public static IMeasurementViewInformation[] Information
        {
            get { return s_infos; }
        }
    }
}
