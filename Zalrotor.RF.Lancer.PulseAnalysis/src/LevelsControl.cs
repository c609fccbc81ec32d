/*
 * Shows the pulse level settings as three label/control pairs in a two-column table. These are the
 * 50% level, the rise/fall levels and the ripple/droop point location, and each is bound directly
 * to its IPulseParameters setting when Parameters is set.
 */
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Levels tab of the pulse settings: the 50% level, the rise/fall levels and how the ripple and
    /// droop points are located.
    /// </summary>
    public class LevelsControl : UserControl
    {
        EnumControl<PulseFiftyPercentLevel> m_fiftyPercent = new EnumControl<PulseFiftyPercentLevel>();
        EnumControl<PulseRiseFall> m_riseFall = new EnumControl<PulseRiseFall>();
        EnumControl<PulsePointLocationMethod> m_pointLocation = new EnumControl<PulsePointLocationMethod>();

        public LevelsControl()
        {
            TableLayoutPanel t = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };
            t.Controls.Add(new Label { Text = "50% level:", AutoSize = true });
            t.Controls.Add(m_fiftyPercent);
            t.Controls.Add(new Label { Text = "Rise/fall levels:", AutoSize = true });
            t.Controls.Add(m_riseFall);
            t.Controls.Add(new Label { Text = "Ripple/droop points:", AutoSize = true });
            t.Controls.Add(m_pointLocation);
            // Only the point-location control is given a fixed width of 220; the other two keep
            // their default size.
            m_pointLocation.Width = 220;
            Controls.Add(t);
        }

        /// <summary>
        /// This property can only be set; setting it again rebinds all three controls to the new
        /// object.
        /// </summary>
        public IPulseParameters Parameters
        {
            set
            {
                m_fiftyPercent.Parameter = value.FiftyPercentLevel;
                m_riseFall.Parameter = value.RiseFall;
                m_pointLocation.Parameter = value.PointLocationMethod;
            }
        }
    }
}
