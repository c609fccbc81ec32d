/*
 * Shows a phase versus time measurement through the shared signal-vs-time view, supplying a phase
 * information object and a phase control panel.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// View of the Phase vs Time measurement.
    /// </summary>
    internal class PhaseVsTimeView : SignalVsTimeView
    {
        private static MeasurementViewInformation[] s_infos = { PhaseVsTimeInformation.Information };

        public PhaseVsTimeView(IRSASystem system, IMeasurement measurement, int viewId)
            : base(system, measurement, viewId, new PhaseVsTimeInformation())
        {
            Text = PhaseVsTimeInformation.Information.DisplayName;
            // The measurement must implement IPhaseVsTimeMeasurement; otherwise meas is null and
            // the next line throws.
            IPhaseVsTimeMeasurement meas = measurement as IPhaseVsTimeMeasurement;
            Parameters = meas.Parameters;
            // The plotted trace pairs the trace parameters with the result trace of the same
            // measurement.
            SetResults(meas.Results, new TimePlot.TraceInformation(meas.Parameters.TraceParams, meas.Results.ResultTrace));
        }

        protected override ControlPanel CreateControlPanel(ISignalVsTimeParameters parameters, ILancerAnalysisParameters systemParameters)
        {
            // The parameters are cast to the phase interface the panel expects.
            return new PhaseVsTimeControlPanel(parameters as IPhaseVsTimeParameters, systemParameters);
        }

        public static IMeasurementViewInformation[] Information
        {
            get { return s_infos; }
        }
    }
}
