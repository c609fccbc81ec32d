using System;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// A labelled numeric entry: an optional knob icon, a label and a <see cref="NumericEntryControl"/>
    /// bound to a numeric parameter. By default the parts sit on one row (icon, label, entry box);
    /// derived controls arrange them differently by overriding the layout methods.
    /// </summary>
    public class TouchEntryUserControl : UserControl
    {
        /// <summary>The label in front of or above the entry box.</summary>
        protected Label label;

        /// <summary>The entry box.</summary>
        protected NumericEntryControl nec;

        /// <summary>Marks the control as adjustable with the knob.</summary>
        protected Label labelKnobIcon;

        private bool knobIcon;
        private bool textBoxVisible = true;
        private Point originalLocation;

        public TouchEntryUserControl()
        {
            label = new Label();
            nec = new NumericEntryControl();
            labelKnobIcon = new Label();
            labelKnobIcon.Size = new Size(16, 16);
            labelKnobIcon.Visible = false;
            label.AutoSize = false;
            label.TextAlign = ContentAlignment.MiddleLeft;
            Controls.Add(labelKnobIcon);
            Controls.Add(label);
            Controls.Add(nec);
        }

        /// <summary>The numeric parameter shown and set by the entry box.</summary>
        public INumericParameter Parameter
        {
            get { return nec.Parameter; }
            set { nec.Parameter = value; }
        }

        /// <summary>The label text.</summary>
        public string LabelText
        {
            get { return label.Text; }
            set
            {
                label.Text = value;
                LayoutParts();
            }
        }

        /// <summary>Shows the knob icon in front of the label.</summary>
        public bool KnobIcon
        {
            get { return knobIcon; }
            set
            {
                knobIcon = value;
                labelKnobIcon.Visible = value;
                LayoutParts();
            }
        }

        /// <summary>
        /// Shows the entry as a box, or (false) as plain text: the field takes the panel colour and
        /// loses its border, so it reads as the parameter's value beside the label.
        /// </summary>
        public bool TextBoxVisible
        {
            get { return textBoxVisible; }
            set
            {
                textBoxVisible = value;
                nec.BackColor = value ? SystemColors.Window : SystemColors.Control;
                nec.BorderStyle = value ? BorderStyle.Fixed3D : BorderStyle.None;
            }
        }

        /// <summary>Height of one row: the height of the entry box in the current font.</summary>
        protected int ControlHeight
        {
            get { return nec.PreferredHeight; }
        }

        /// <summary>Where the layout last put the entry box.</summary>
        protected Point OriginalLocation
        {
            get { return originalLocation; }
            set { originalLocation = value; }
        }

        /// <summary>Sets the control's height from the row height.</summary>
        public virtual void UpdateHeight()
        {
            Height = ControlHeight;
        }

        /// <summary>Sizes the label to its text.</summary>
        public virtual void UpdateLabelWidth()
        {
            label.Width = TextRenderer.MeasureText(label.Text, label.Font).Width;
        }

        /// <summary>Puts the entry box after the label, filling the rest of the row.</summary>
        public virtual void PositionTextBox()
        {
            nec.Location = new Point(label.Right, 0);
            nec.Width = Math.Max(0, Width - label.Right);
            OriginalLocation = nec.Location;
        }

        /// <summary>Moves the entry box for a visible status label; the one-row layout keeps it in place.</summary>
        public virtual void AdjustTextBoxLocation(bool visible)
        {
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            label.Font = Font;
            nec.Font = Font;
            LayoutParts();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateLabelWidth();
            PositionTextBox();
        }

        private void LayoutParts()
        {
            UpdateHeight();
            label.Height = ControlHeight;
            labelKnobIcon.Location = new Point(0, 0);
            label.Location = new Point(knobIcon ? labelKnobIcon.Width : 0, 0);
            UpdateLabelWidth();
            PositionTextBox();
        }
    }
}
