/*
 * A pair of numeric entries under a spectrum graph that shows centre and span, or position and
 * scale while zoomed. SetParameters binds all four entries and subscribes to the zoomed flag,
 * whose changes drive ShowZoomed. Dispose drops that subscription.
 */
using System;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// The frequency entries below a spectrum graph: centre and span, or, while the display is
    /// zoomed, the display position and scale.
    /// </summary>
    public class FrequencyHorizontalControl : UserControl
    {
        protected UnstackedTEC tecCenter;
        protected UnstackedTEC tecSpan;
        protected UnstackedTEC tecOffset;
        protected UnstackedTEC tecScale;

        private IsdbNotifyHelper m_zoomHelper = new IsdbNotifyHelper();
        private IBooleanParameter m_zoomed;

        public FrequencyHorizontalControl()
        {
            tecCenter = Entry("CF:", 0);
            tecSpan = Entry("Span:", 144);
            // Position and scale take the same places as centre and span, so ShowZoomed keeps only
            // one pair visible.
            tecOffset = Entry("Position:", 0);
            tecScale = Entry("Scale:", 144);
            Name = "FrequencyHorizontalControl";
            Size = new System.Drawing.Size(288, 24);
            // Starts with centre and span shown until a zoomed parameter is given.
            ShowZoomed(false);
        }

        private UnstackedTEC Entry(string label, int left)
        {
            UnstackedTEC tec = new UnstackedTEC();
            tec.LabelText = label;
            tec.Location = new System.Drawing.Point(left, 0);
            tec.Size = new System.Drawing.Size(144, 24);
            Controls.Add(tec);
            return tec;
        }

        public void SetParameters(INumericParameter center, INumericParameter offset, INumericParameter span, INumericParameter scale, IBooleanParameter zoomed)
        {
            tecCenter.Parameter = center;
            tecOffset.Parameter = offset;
            tecSpan.Parameter = span;
            tecScale.Parameter = scale;
            m_zoomed = zoomed;
            // Removing earlier subscriptions first keeps a repeated call from leaving the old
            // zoomed parameter hooked up.
            m_zoomHelper.RemoveAll();
            m_zoomHelper.Add(zoomed, "ValueChanged", new EventHandler(OnZoomedChanged), true);
            m_zoomHelper.Initialize();
        }

        private void OnZoomedChanged(object sender, EventArgs e)
        {
            ShowZoomed(m_zoomed.Value);
        }

        private void ShowZoomed(bool zoomed)
        {
            // Exactly one pair is visible: zoomed shows position and scale, otherwise centre and
            // span.
            tecCenter.Visible = tecSpan.Visible = !zoomed;
            tecOffset.Visible = tecScale.Visible = zoomed;
        }

        /// <summary>Puts the keyboard focus on the span (or scale, while zoomed) entry.</summary>
        public virtual void SpanFocus()
        {
            (tecSpan.Visible ? tecSpan : tecScale).Focus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the zoomed subscription only when managed resources are being disposed.
                m_zoomHelper.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
