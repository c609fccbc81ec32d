using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// RightStackedTEC : Right Stacked TouchEntry Control
	/// Summary description for RightStackedTouchEntryControl.
	/// </summary>
	public class RightStackedTEC : TouchEntryUserControl
	{
		private System.ComponentModel.Container components = null;		
		private int fixedheight;

		/// <summary>
		/// RightStackedTEC
		/// Constructor for this control
		/// </summary>
		public RightStackedTEC()
		{
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			//
			// RightStackedTEC
			//			
			components = new System.ComponentModel.Container();		
		}
		#endregion

		/// <summary>
		/// Main control bounds specification; the height is always the fixed height.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		/// <param name="specified"></param>
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{			
			// The requested height is always ignored in favour of fixedheight. The height can only
			// change through UpdateHeight.
			base.SetBoundsCore(x, y, width, fixedheight, specified);
		}

		/// <summary>
		/// Default size
		/// </summary>
		protected override System.Drawing.Size DefaultSize
		{
			get { return new System.Drawing.Size(100, fixedheight); }
		}


		/// <summary>
		/// Override of OnFontChanged
		/// Since we are overriding UpdateHeight below, we have to recalculate the
		/// height of the entire control here when the font changes.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnFontChanged( EventArgs e)
		{
			base.OnFontChanged(e);
			// The height is updated first, so that ControlHeight reflects the new font before the
			// label and text box are laid out from it.
			UpdateHeight();			
			label.Height = ControlHeight;
			if(KnobIcon)
			{
				// With the knob icon at the origin, the label starts right after the icon's width.
				labelKnobIcon.Location = new Point(0,0);
				Point point = new Point(0,0);
				point = labelKnobIcon.Location;
				point.X = labelKnobIcon.Width;
				label.Location=point;
			}
			else
			{
				label.Location = new Point(0,0);
			}
			label.Font = this.Font;
			UpdateLabelWidth();
			PositionTextBox();
		}

		/// <summary>
		/// UpdateHeight
		/// Specialized height calculation for this control because of its funny shape.
		/// </summary>
		public override void UpdateHeight()
		{
			// The control is two rows tall: the label on the first row and the entry box on the
			// second. For example, a ControlHeight of 20 gives a height of 40.
			this.fixedheight = 2 * ControlHeight;
			this.Height = this.fixedheight;
		}

		/// <summary>
		/// UpdateLabelWidth
		/// This functions just works around the fact that
		/// we are using a generic control that doesn't have bucketwidth defined.
		/// </summary>
		public override void UpdateLabelWidth()
		{
			using(Graphics g = this.CreateGraphics())
			{
				// The measured size is not used. The label simply fills the width left over after
				// the icon.
				SizeF z = g.MeasureString(label.Text, label.Font);
				if(KnobIcon)
				{
					label.Width = this.Width - labelKnobIcon.Width;
				}
				else
				{
					label.Width = this.Width;
				}
			}
		}

		/// <summary>
		/// PositionTextBox
		/// Since our control is "right stacked", we don't want the default behavior
		/// of a TouchEntryUserControl.  The default behavior assumes that the text
		/// box will be lined up with the top of the label.  We don't want that here,
		/// we our label is more or less in the middle of the control, so that is where
		/// the textbox will need to go.
		/// </summary>
		public override void PositionTextBox()
		{
			// We anchor the top so that it stays where we want it
			if(KnobIcon)
			{
				// The entry box starts at ControlHeight, which is the second row. OriginalLocation
				// is saved so AdjustTextBoxLocation can restore it.
				nec.Location = new Point(labelKnobIcon.Width, ControlHeight);
				nec.Width = this.Width - labelKnobIcon.Width;
				OriginalLocation = nec.Location;
			}
			else
			{
				nec.Location = new Point(0, ControlHeight);
				nec.Width = this.Width;
				OriginalLocation = nec.Location;
			}
			label.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			nec.TextAlign = HorizontalAlignment.Right;
			label.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

		}

        /// <summary>
        /// AdjustTextBoxLocation.
        /// Override allows us to shift text box up slightly in
        /// visible state to avoid Invalid configuration warnings.
        /// </summary>
        /// <param name="visible"> Boolean </param>
        public override void AdjustTextBoxLocation(Boolean visible)
        {
            if (visible)
            {
                Point loc = OriginalLocation;
                // A call with visible set to true places the box 4 pixels above OriginalLocation.
                // A call with false restores OriginalLocation.
                loc.Y -= 4;
                nec.Location = loc;
            }
            else
            {
                nec.Location = OriginalLocation;
            }
        }

    }	

}
