/*
 * Binds the pulse analysis parameter objects to its entry controls and keeps those controls in
 * step with parameter changes. After construction, SetParameters attaches each parameter to a
 * control and registers change handlers through the notify helper. The bandwidth entry is shared:
 * it is bound to MeasurementFilterBW while the filter is Gaussian and to MeasurementBW otherwise.
 * It is enabled only while the bound parameter is not on Auto. The max-pulses entry is likewise
 * disabled while its parameter is on Auto.
 */
using System;
using System.Windows.Forms;

using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Summary description for ParametersControl.
    /// </summary>
    public partial class ParametersControl : UserControl
    {
        private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
        private DisposableContainer m_disposables = new DisposableContainer();
		/// <summary>
		/// Kept so the change handlers can read the current filter and bandwidth parameters; null
		/// until SetParameters runs.
		/// </summary>
		private IPulseParameters m_pulseParams;

        /// <summary>
        /// Create a new instance of ParametersControl
        /// </summary>
        public ParametersControl()
        {
            InitializeComponent();

            // The notify helper is owned by the disposables container, so disposing the control
            // also disposes the helper.
            m_disposables.Add(m_notifyHelper);
        }

        /// <summary>
        /// Release any resources held by this object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_disposables.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Set the analysis parameters from which this control gets its values.
        /// </summary>
        public void SetParameters(IPulseParameters pulseParameters, ILancerAnalysisParameters systemParameters)
        {
			// Stored first because the handlers registered below read it.
			m_pulseParams = pulseParameters;

            necPowerThreshold.Parameter = pulseParameters.PowerThreshold;
            necTimeThreshold.Parameter = pulseParameters.TimeThreshold;
            measurementFilterControl.Parameter = pulseParameters.MeasurementFilter;
            necMeasurementFilterBW.Parameter = pulseParameters.MeasurementFilterBW;
			pcbMaxNumberOfPulses.Parameter = pulseParameters.EnableMaxNumberOfPulses;
			necMaxNumberOfPulses.Parameter = pulseParameters.MaxNumberOfPulses;

            m_notifyHelper.Add(pulseParameters.MeasurementFilter, MeasurementFilterChanged, true);
            // Auto changes on either bandwidth parameter go to one handler, which checks the
            // current filter to decide which Auto flag matters.
            m_notifyHelper.Add(pulseParameters.MeasurementBW, "AutoChanged", MeasurementBWAutoChanged, false);
            m_notifyHelper.Add(pulseParameters.MeasurementFilterBW, "AutoChanged", MeasurementBWAutoChanged, true);
            m_notifyHelper.Add(pulseParameters.MaxNumberOfPulses, "AutoChanged", MaxNumberOfPulsesAutoChanged, true);
            m_notifyHelper.Initialize();
        }

        #region Parameter changed event handlers

        private void MeasurementFilterChanged(object sender, EventArgs e)
        {
            IEnumParameter<PulseMeasurementFilter> en = sender as IEnumParameter<PulseMeasurementFilter>;
            if (en.Value == PulseMeasurementFilter.Gaussian)
            {
                necMeasurementFilterBW.Parameter = m_pulseParams.MeasurementFilterBW;
            }
            else
            {
                necMeasurementFilterBW.Parameter = m_pulseParams.MeasurementBW;
            }
            // Rebinding changes which Auto flag applies, so the enabled state is recomputed; for
            // example, switching away from Gaussian while MeasurementBW is on Auto disables the
            // entry.
            MeasurementBWAutoChanged(sender, e);
        }

        private void MeasurementBWAutoChanged(object sender, EventArgs e)
        {
            if (m_pulseParams.MeasurementFilter.Value == PulseMeasurementFilter.Gaussian)
            {
                necMeasurementFilterBW.Enabled = !m_pulseParams.MeasurementFilterBW.Auto;
            }
            else
            {
                necMeasurementFilterBW.Enabled = !m_pulseParams.MeasurementBW.Auto;
            }
        }

        private void MaxNumberOfPulsesAutoChanged(object sender, EventArgs e)
        {
            INumericParameter p = sender as INumericParameter;
            necMaxNumberOfPulses.Enabled = !p.Auto;
        }

        #endregion // Parameter change event handlers
    }
}
