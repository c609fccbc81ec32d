/*
 * Clears a trace readout and invalidates the analog demod results it shows, either on a user reset
 * click or when the ClearReadout parameter is set to true. Setting Parameters resubscribes a
 * notify helper to that flag, and setting Result supplies the values to invalidate. Both paths end
 * in the private ClearReadout.
 */
using System;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    /// <summary>
    /// Class derived from TraceReadoutControl, and sets the text for the readout based MeasurementResult results
    /// </summary>
    public class AnalogDemodTraceReadoutControl : TraceReadoutControl
    {
        private IAnalogDemodVsTimeResults resultReadouts;
        private IAnalogDemodVsTimeParameters parameters;

        /// <summary>
        /// Holds the subscription to the current parameters' ClearReadout flag, so it can be
        /// dropped when Parameters is replaced.
        /// </summary>
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        public AnalogDemodTraceReadoutControl()
            : base()
        {
        }

        protected override void ResetClicked()
        {
            this.ClearReadout();
        }

        public IAnalogDemodVsTimeResults Result
        {
            set
            {
                resultReadouts = value;
            }
        }

        public IAnalogDemodVsTimeParameters Parameters
        {
            set
            {
                parameters = value;
                // Removing earlier subscriptions first means a previously assigned parameters
                // object no longer triggers this control; a null value leaves no subscription.
                helper.RemoveAll();
                if (parameters != null)
                {
                    helper.Add(parameters.ClearReadout, ClearReadout_ValidChanged, true);
                    helper.Initialize();
                }
            }
        }

        private void ClearReadout_ValidChanged(object sender, EventArgs e)
        {
            // Reading the flag and resetting it happen inside one ISDB transaction.
            using (RSASystem.System.ISDB.BeginTransaction())
            {
                if (parameters.ClearReadout.Value == true)
                {
                    this.ClearReadout();
                }

                // Setting the flag back to false turns it into a one-shot request; this runs even
                // when the flag was already false.
                parameters.ClearReadout.Value = false;
            }
        }

        private void ClearReadout()
        {
            // Calls the base reset directly, because this class's ResetClicked override calls
            // ClearReadout and would recurse.
            base.ResetClicked();
            if (resultReadouts == null)
            {
                // Without results, only the base readout is cleared.
                return;
            }
            // Each result is checked separately, since any of them may be null.
            if (resultReadouts.PkPls != null)
            {
                resultReadouts.PkPls.Invalidate();
            }
            if (resultReadouts.PkNeg != null)
            {
                resultReadouts.PkNeg.Invalidate();
            }
            if (resultReadouts.PkPk != null)
            {
                resultReadouts.PkPk.Invalidate();
            }
            if (resultReadouts.PkPk_2 != null)
            {
                resultReadouts.PkPk_2.Invalidate();
            }
            if (resultReadouts.RMS_or_TotalAM != null)
            {
                resultReadouts.RMS_or_TotalAM.Invalidate();
            }
            if (resultReadouts.PhaseOffset != null)
            {
                resultReadouts.PhaseOffset.Invalidate();
            }
            if (resultReadouts.FrequencyOffsetOut != null)
            {
                resultReadouts.FrequencyOffsetOut.Invalidate();
            }
        }
    }
}
