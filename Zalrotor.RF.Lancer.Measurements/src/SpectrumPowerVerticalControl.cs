/*
 * Extends the power vertical control with an RBW entry and a label that reads out the video
 * bandwidth and the CISPR mode. The VBW value, its enable flag and the CISPR flag are watched
 * through one notify helper. Whenever any of these parameters is replaced, all subscriptions are
 * rebuilt, and each change rewrites the label on the UI thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Vertical controls of the spectrum displays, with the RBW entry and the VBW / CISPR readouts.
    /// </summary>
    public class SpectrumPowerVerticalControl : PowerVerticalControl
    {
        private LeftStackedTEC tecRBW;
        private Label labelVBW;
        private INumericParameter m_vbw;
        private IBooleanParameter m_vbwEnable;
        private IBooleanParameter m_cisprMode;
        /// <summary>
        /// Holds the ValueChanged subscriptions of the readout parameters; it is disposed together
        /// with the control.
        /// </summary>
        private IsdbNotifyHelper m_helper = new IsdbNotifyHelper();

        public SpectrumPowerVerticalControl()
        {
            // Fixed layout: the RBW entry sits at y 100 and the label below it at y 140, inside an
            // 80 by 180 control.
            tecRBW = new LeftStackedTEC { Font = Font, KnobIcon = true, LabelText = "RBW:", Location = new Point(0, 100), Size = new Size(80, 38), TextBoxVisible = false, Name = "tecRBW" };
            labelVBW = new Label { Location = new Point(0, 140), Size = new Size(80, 16), Name = "labelVBW" };
            Controls.Add(tecRBW);
            Controls.Add(labelVBW);
            Size = new Size(80, 180);
        }

        public INumericParameter ResolutionBandwidth
        {
            set { tecRBW.Parameter = value; }
        }

        public IBooleanParameter CISPRMode
        {
            set
            {
                m_cisprMode = value;
                Subscribe();
            }
        }

        /// <summary>
        /// Both parameters are needed for the VBW text; if either one is null, the readout shows no
        /// VBW.
        /// </summary>
        public void SetVideoBandwidth(INumericParameter vbw, IBooleanParameter enable)
        {
            m_vbw = vbw;
            m_vbwEnable = enable;
            Subscribe();
        }

        public void ResolutionBandwidthFocus()
        {
            tecRBW.Focus();
        }

        private void Subscribe()
        {
            // Removing every subscription first stops replaced parameters from raising events here
            // and prevents double subscriptions to the ones that are kept.
            m_helper.RemoveAll();
            // Null entries are skipped, so this works no matter which of the setters have been
            // called so far.
            foreach (object p in new object[] { m_vbw, m_vbwEnable, m_cisprMode })
            {
                if (p != null)
                {
                    m_helper.Add(p, "ValueChanged", new EventHandler(Readout_ValueChanged), true);
                }
            }
            m_helper.Initialize();
        }

        private void Readout_ValueChanged(object sender, EventArgs e)
        {
            // Parameter events may arrive on another thread, so the handler reposts itself to the
            // control's thread before it touches the label.
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler(Readout_ValueChanged), sender, e);
                return;
            }
            string text = string.Empty;
            if (m_vbw != null && m_vbwEnable != null && m_vbwEnable.Value)
            {
                string[] s = m_vbw.ToStrings();
                // Joins the first two strings returned by ToStrings ahead of "Hz"; ToStrings must
                // return at least two entries.
                text = "VBW: " + s[0] + s[1] + "Hz";
            }
            if (m_cisprMode != null && m_cisprMode.Value)
            {
                // CISPR is appended after a space, or stands alone when VBW is off; with neither
                // set, the label is emptied.
                text = text.Length > 0 ? text + " CISPR" : "CISPR";
            }
            labelVBW.Text = text;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_helper.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
