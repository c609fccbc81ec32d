using System.Windows.Forms;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Touch entry control with the label and the entry box on one row. LabelWidth, when set,
    /// gives the label a fixed width so that the entry boxes of several controls line up.
    /// </summary>
    public class UnstackedTEC : TouchEntryUserControl
    {
        private int labelWidth;

        public int LabelWidth
        {
            get { return labelWidth; }
            set
            {
                labelWidth = value;
                UpdateLabelWidth();
                PositionTextBox();
            }
        }

        public override void UpdateLabelWidth()
        {
            if (labelWidth > 0)
            {
                label.Width = labelWidth;
            }
            else
            {
                base.UpdateLabelWidth();
            }
        }
    }
}
