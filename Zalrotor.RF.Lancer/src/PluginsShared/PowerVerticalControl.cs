/*
 * Provides a WinForms panel of entry controls for a power plot's vertical axis, bound to
 * parameters through SetParameters. The dB/div editor and the bottom-of-graph editor occupy the
 * same spot and one of them is shown at a time: in log units dB/div is editable and the bottom of
 * graph is only displayed in a label, in linear units the bottom is entered directly. Visibility
 * is recomputed whenever the power-units value changes, through a notify helper that is disposed
 * with the control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Vertical controls beside a power plot: top of graph, and either dB per division with the
    /// bottom of graph shown (log units) or the bottom of graph to enter (linear units).
    /// </summary>
    public class PowerVerticalControl : UserControl
    {
        protected UnstackedTEC tecTOG;
        protected LeftStackedTEC tecDBPerDiv;
        protected LeftStackedTEC tecLinOffset;
        protected ParameterLabel labelLogBOG;
        private IEnumParameter<AnalysisPowerUnits> m_powerUnits;
        private bool m_alwaysLog;
        private IsdbNotifyHelper m_helper = new IsdbNotifyHelper();

        public PowerVerticalControl()
        {
            Font font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            tecTOG = new UnstackedTEC { Font = font, KnobIcon = true, Location = new Point(0, 0), Size = new Size(80, 19), TextBoxVisible = false, Name = "tecTOG" };
            // Same location and size as tecLinOffset; PowerUnits_ValueChanged makes exactly one of
            // the two visible.
            tecDBPerDiv = new LeftStackedTEC { Font = font, KnobIcon = true, LabelText = "/div:", Location = new Point(0, 60), Size = new Size(80, 38), TextBoxVisible = false, Name = "tecDBPerDiv" };
            tecLinOffset = new LeftStackedTEC { Font = font, KnobIcon = true, LabelText = "Bottom:", Location = new Point(0, 60), Size = new Size(80, 38), TextBoxVisible = false, Name = "tecLinOffset" };
            labelLogBOG = new ParameterLabel { Anchor = AnchorStyles.Bottom | AnchorStyles.Left, Location = new Point(0, 130), Size = new Size(80, 19), Name = "labelLogBOG" };
            Controls.AddRange(new Control[] { tecTOG, tecDBPerDiv, tecLinOffset, labelLogBOG });
            Name = "PowerVerticalControl";
            Size = new Size(80, 150);
        }

        public void SetParameters(INumericParameter topOfGraph, INumericParameter bottomOfGraph, INumericParameter dBPerDiv, IEnumParameter<AnalysisPowerUnits> powerUnits)
        {
            SetParameters(topOfGraph, bottomOfGraph, dBPerDiv, powerUnits, false);
        }

        /// <param name="alwaysLog">True when the display stays in dB whatever the power units.</param>
        public void SetParameters(INumericParameter topOfGraph, INumericParameter bottomOfGraph, INumericParameter dBPerDiv, IEnumParameter<AnalysisPowerUnits> powerUnits, bool alwaysLog)
        {
            tecTOG.Parameter = topOfGraph;
            tecDBPerDiv.Parameter = dBPerDiv;
            tecLinOffset.Parameter = bottomOfGraph;
            labelLogBOG.Parameter = bottomOfGraph;
            m_powerUnits = powerUnits;
            m_alwaysLog = alwaysLog;
            // Drops the subscription to any previously bound units parameter, so calling
            // SetParameters again leaves no old handler behind.
            m_helper.RemoveAll();
            if (powerUnits != null)
            {
                m_helper.Add(powerUnits, new EventHandler(PowerUnits_ValueChanged), true);
                m_helper.Initialize();
            }
            else
            {
                // No units to watch: visibility is applied once, and with m_powerUnits null that
                // selects the log layout.
                PowerUnits_ValueChanged(this, EventArgs.Empty);
            }
        }

        protected bool LogMode
        {
            // alwaysLog, or a missing units parameter, forces the dB layout whatever unit is
            // selected.
            get { return m_alwaysLog || m_powerUnits == null || PowerUnitsFormatHelper.LogScale(m_powerUnits.Value); }
        }

        private void PowerUnits_ValueChanged(object sender, EventArgs e)
        {
            // Units notifications can arrive off the UI thread; BeginInvoke reposts the call to
            // the control's thread without waiting for it.
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler(PowerUnits_ValueChanged), sender, e);
                return;
            }
            tecDBPerDiv.Visible = LogMode;
            labelLogBOG.Visible = LogMode;
            tecLinOffset.Visible = !LogMode;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the units subscription so a disposed control gets no further
                // notifications.
                m_helper.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
