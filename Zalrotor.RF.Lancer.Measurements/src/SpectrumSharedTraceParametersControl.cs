/*
 * Adds to the trace parameters control an orange warning label. The label is visible only when the
 * warning is enabled and the CISPR mode parameter is true. Either setter, or a change of the CISPR
 * parameter, re-evaluates that condition on the UI thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Trace settings control shared by the spectrum and spectrogram control panels; in CISPR mode
    /// it can warn that the CISPR detectors take several acquisitions.
    /// </summary>
    public class SpectrumSharedTraceParametersControl : TraceParametersControl
    {
        private Label labelCISPRWarning = new Label();
        private IBooleanParameter m_cisprMode;
        private bool m_enableCISPRWarning;
        private IsdbNotifyHelper m_helper = new IsdbNotifyHelper();

        public SpectrumSharedTraceParametersControl()
        {
            labelCISPRWarning.Text = "CISPR detectors: results need several acquisitions";
            labelCISPRWarning.AutoSize = true;
            labelCISPRWarning.ForeColor = Color.DarkOrange;
            labelCISPRWarning.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            // The position is taken from the height at construction; the bottom-left anchor keeps
            // the label at the bottom edge when the control is resized.
            labelCISPRWarning.Location = new Point(8, Height - 20);
            labelCISPRWarning.Visible = false;
            Controls.Add(labelCISPRWarning);
        }

        public IBooleanParameter CISPRMode
        {
            set
            {
                m_cisprMode = value;
                // Drops the subscription to any previous CISPR parameter before subscribing to the
                // new one.
                m_helper.RemoveAll();
                m_helper.Add(value, "ValueChanged", new EventHandler(CISPRMode_ValueChanged), true);
                m_helper.Initialize();
            }
        }

        public bool EnableCISPRWarning
        {
            set
            {
                m_enableCISPRWarning = value;
                // Re-evaluates the condition at once. This can run before CISPRMode is set, and
                // the label then stays hidden.
                CISPRMode_ValueChanged(this, EventArgs.Empty);
            }
        }

        private void CISPRMode_ValueChanged(object sender, EventArgs e)
        {
            // The parameter may raise ValueChanged from another thread, so the visibility change
            // is posted to the control's thread.
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler(CISPRMode_ValueChanged), sender, e);
                return;
            }
            labelCISPRWarning.Visible = m_enableCISPRWarning && m_cisprMode != null && m_cisprMode.Value;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The helper's subscriptions are released only on explicit disposal.
                m_helper.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
