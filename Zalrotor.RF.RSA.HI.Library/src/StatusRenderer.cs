/*
 * Draws the message of the current status condition at the top left of a plot. Setting
 * StatusConditions moves the change subscription from the old source to the new one and asks for a
 * redraw. Each later condition change asks for another, and Draw reads the current condition
 * afresh every time, so no message is kept between draws.
 */
using System;
using System.Drawing;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Writes the message of the current status condition (of a measurement's filtered conditions)
    /// at the top left of a plot, and redraws when the condition changes.
    /// </summary>
    public class StatusRenderer : Renderer
    {
        private IFilteredStatusConditions m_conditions;
        private Font m_font = SystemFonts.DefaultFont;

        public StatusRenderer()
        {
            AddDisposable(m_font);
        }

        public IFilteredStatusConditions StatusConditions
        {
            set
            {
                // Unhooking the old source first stops it from requesting redraws of this renderer
                // after it has been replaced.
                if (m_conditions != null)
                {
                    m_conditions.CurrentConditionChanged -= OnConditionChanged;
                }
                m_conditions = value;
                if (m_conditions != null)
                {
                    m_conditions.CurrentConditionChanged += OnConditionChanged;
                }
                RequestRedraw();
            }
        }

        private void OnConditionChanged(object sender, EventArgs e)
        {
            RequestRedraw();
        }

        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            // A null source or no current condition draws nothing, which leaves the overlay blank.
            IStatusCondition condition = m_conditions == null ? null : m_conditions.CurrentCondition;
            if (condition != null)
            {
                using (Brush b = new SolidBrush(CurrentPalette.StatusText))
                {
                    g.DrawString(condition.Message, m_font, b, r.Left + 2, r.Top + 2);
                }
            }
        }

        public override RenderingPlaneType RenderingPlane
        {
            get { return RenderingPlaneType.Overlay; }
        }
    }
}
