using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;


namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Another TouchEntry Control that has the label on top of the interaction object
    /// </summary>
    public class LeftStackedTEC : TouchEntryUserControl
    {
        /// <summary>Designer component container</summary>
        private System.ComponentModel.Container components;

        /// <summary>Holds the height of the control</summary>
        private int fixedheight;

        /// <summary>
        /// Default constructor that initializes this control
        /// </summary>
        public LeftStackedTEC()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The dispose method for this object, releases the comopnents and passes
        /// the dispose command to the base class
        /// </summary>
        /// <param name="disposing">determines if the control is being disposed</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion

        /// <summary>
        /// Used to set the bounds, taking into account the specified height
        /// </summary>
        /// <param name="x">x-coordinate</param>
        /// <param name="y">y-coordinate</param>
        /// <param name="width">width</param>
        /// <param name="height">the specified height of the control</param>
        /// <param name="specified">bounds specified</param>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // The requested height is ignored so the control always keeps the two-row height from
            // UpdateHeight; callers cannot resize it vertically.
            base.SetBoundsCore(x, y, width, fixedheight, specified);
        }

        /// <summary>
        /// This control's height
        /// </summary>
        protected override Size DefaultSize
        {
            get
            {
                // Uses the stored two-row height, so before UpdateHeight has run this is 100 wide
                // by 0 high.
                return new Size(100, fixedheight);
            }
        }

        /// <summary>
        /// This method calls the base class method, updates the height, the label height must be set,
        /// handles the knobicon location based on if it is visible or not, and updates the label width and the textbox
        /// </summary>
        /// <param name="e">the standard EventArgs parameter</param>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);

            // Runs first because the label height and the text box Y position below both depend on
            // ControlHeight, which follows the new font.
            UpdateHeight();
            //set the label height to the height of a textbox
            label.Height = ControlHeight;

            if (KnobIcon)
            {
                //if the knob icon is showing then set it's icon to (0,0)
                this.labelKnobIcon.Location = new Point(0, 0);
                // The label sits just right of the knob icon on the top row; the icon's width is
                // its X offset.
                Point labelLocation = new Point(0, 0);
                labelLocation = labelKnobIcon.Location;
                labelLocation.X = labelKnobIcon.Width;
                //the label will be at the x value of the knobicon label but it will be on top
                label.Location = labelLocation;
            }
            else
            {
                //otherwise the label goes to (0,0)
                label.Location = new Point(0, 0);
            }
            // The font must be on the label before UpdateLabelWidth, which measures the text with
            // the label's font.
            label.Font = Font;
            // Width is set before positioning the text box so both rows share the same left edge
            // and right edge.
            UpdateLabelWidth();
            PositionTextBox();
        }

        #region LeftStackedTEC Members

        /// <summary>
        /// This sets the height of the control
        /// </summary>
        public override void UpdateHeight()
        {
            //set the fixed height to two times the control height, and give one controlheight to the textbox and one to the label
            fixedheight = ControlHeight * 2;
            // Setting Height goes through SetBoundsCore, which now reads the new fixedheight, so
            // the order of these two lines matters. For example, ControlHeight 20 gives a
            // 40-pixel-high control.
            this.Height = fixedheight;
        }

        /// <summary>
        /// This sets the width of the label, taking into acount wheather the knobIcon is visible or not
        /// </summary>
        public override void UpdateLabelWidth()
        {
            // The measured string size is not used for the width; the label always fills the row
            // beside the icon.
            using (Graphics g = CreateGraphics())
            {
                //take in the size of the label Text to measure the string
                SizeF stringSize = g.MeasureString(label.Text, label.Font);

                if (KnobIcon)
                {
                    //if the knobIcon is visible then give the label the rest of the width of the control once it subtracts the width of the LabelKnobIcon
                    label.Width = Width - labelKnobIcon.Width;
                }
                else
                {
                    //otherwise set the label width to the whole control
                    label.Width = Width;
                }
            }
        }

        /// <summary>
        /// This sets the position of the textbox, again taking into consideration if the knobicon is visible
        /// </summary>
        public override void PositionTextBox()
        {
            // The text box takes the second row (Y = ControlHeight), directly under the label,
            // with the same X offset as the label.
            if (KnobIcon)
            {
                //set the textbox's location to the x value of the knob icon label
                nec.Location = new Point(labelKnobIcon.Width, ControlHeight);
                //set the textbox's width to the width of the control minus the width of the LabelKnobIcon
                nec.Width = Width - labelKnobIcon.Width;
                // OriginalLocation is recorded so AdjustTextBoxLocation can undo its shift later.
                OriginalLocation = nec.Location;
            }
            else
            {
                //otherwise the textbox will have the whole control's width and it will be at (0,controlheight)
                nec.Location = new Point(0, ControlHeight);
                nec.Width = Width;
                OriginalLocation = nec.Location;
            }


            label.TextAlign = ContentAlignment.MiddleLeft;
            nec.TextAlign = HorizontalAlignment.Left;
            // Anchoring left, top and right lets the label stretch with the control's width after
            // layout.
            label.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
        }

        /// <summary>
        /// This method positions the textbox to make more room for the label
        /// </summary>
        /// <param name="visible">determines whether the label is visible or not</param>
        public override void AdjustTextBoxLocation(bool visible)
        {
            // A call with true places the box 4 pixels above OriginalLocation; a call with false
            // restores OriginalLocation.
            if (visible)
            {
                //if the label is visible then shift the textbox up 4 pixels(this is arbitrary)
                Point newTextBoxLocation = OriginalLocation;
                newTextBoxLocation.Y -= 4;
                nec.Location = newTextBoxLocation;
            }
            else
            {
                //otherwsie just set the location back to the original location
                nec.Location = OriginalLocation;
            }
        }

        #endregion
    }
}
