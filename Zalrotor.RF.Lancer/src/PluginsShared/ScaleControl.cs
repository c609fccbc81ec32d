/*
 * Builds a WinForms panel with two group boxes laid out alike, horizontal above and vertical
 * below, each with offset and scale entry controls plus a command button. Entry controls are bound
 * straight to numeric parameters; the buttons do no scaling themselves but set a bound boolean
 * command parameter to true, leaving the reaction to the cells that own it, and do nothing while
 * unbound. Derived controls reuse the protected fields to relabel or extend the layout and can
 * override the auto-scale action.
 */
using System;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Settings of a view's scales: horizontal offset and scale with a reset button (groupBox1),
    /// vertical offset and scale with an auto scale button (groupBox2).
    /// </summary>
    public partial class ScaleControl : UserControl
    {
        protected GroupBox groupBox1;
        protected GroupBox groupBox2;
        protected Label labelHorizOffset;
        protected Label labelHorizScale;
        protected NumericEntryControl necHorizOffset;
        protected NumericEntryControl necHorizScale;
        protected Button buttonResetHorizScale;
        protected Label labelVertOffset;
        protected Label labelVertScale;
        protected NumericEntryControl necVertOffset;
        protected NumericEntryControl necVertScale;
        protected Button buttonVertAutoScale;

        /// <summary>
        /// Command parameters the buttons set to true; null until bound, which turns the buttons
        /// into no-ops.
        /// </summary>
        private IBooleanParameter m_horizReset;
        private IBooleanParameter m_vertAutoScale;

        public ScaleControl()
        {
            groupBox1 = new GroupBox();
            groupBox2 = new GroupBox();
            labelHorizOffset = new Label();
            labelHorizScale = new Label();
            necHorizOffset = new NumericEntryControl();
            necHorizScale = new NumericEntryControl();
            buttonResetHorizScale = new Button();
            labelVertOffset = new Label();
            labelVertScale = new Label();
            necVertOffset = new NumericEntryControl();
            necVertScale = new NumericEntryControl();
            buttonVertAutoScale = new Button();
            // Layout is suspended while both boxes are built, so all positions take effect in one
            // pass at ResumeLayout.
            SuspendLayout();
            Layout(groupBox1, "Horizontal", 0, labelHorizOffset, "Offset", necHorizOffset, labelHorizScale, "Scale", necHorizScale, buttonResetHorizScale, "Reset Scale");
            // The vertical box starts at 110: the horizontal box covers 0 to 105, leaving a 5
            // pixel gap, and both fit in the control's 220 height.
            Layout(groupBox2, "Vertical", 110, labelVertOffset, "Offset", necVertOffset, labelVertScale, "Scale", necVertScale, buttonVertAutoScale, "Auto Scale");
            buttonResetHorizScale.Click += new EventHandler(OnResetHorizScale);
            buttonVertAutoScale.Click += new EventHandler(OnVertAutoScale);
            Name = "ScaleControl";
            Size = new System.Drawing.Size(240, 220);
            ResumeLayout(false);
        }

        /// <summary>
        /// Places one group: labels at x 8, entry controls at x 80 on rows 19 and 45, the button on
        /// row 72, then adds the group to this control.
        /// </summary>
        private void Layout(GroupBox box, string text, int top, Label offsetLabel, string offsetText, NumericEntryControl offset,
            Label scaleLabel, string scaleText, NumericEntryControl scale, Button button, string buttonText)
        {
            box.Text = text;
            box.Location = new System.Drawing.Point(3, top);
            box.Size = new System.Drawing.Size(230, 105);
            offsetLabel.Text = offsetText;
            offsetLabel.Location = new System.Drawing.Point(8, 22);
            offsetLabel.AutoSize = true;
            offset.Location = new System.Drawing.Point(80, 19);
            offset.Size = new System.Drawing.Size(140, 20);
            scaleLabel.Text = scaleText;
            scaleLabel.Location = new System.Drawing.Point(8, 48);
            scaleLabel.AutoSize = true;
            scale.Location = new System.Drawing.Point(80, 45);
            scale.Size = new System.Drawing.Size(140, 20);
            button.Text = buttonText;
            button.Location = new System.Drawing.Point(80, 72);
            button.Size = new System.Drawing.Size(140, 24);
            box.Controls.AddRange(new Control[] { offsetLabel, offset, scaleLabel, scale, button });
            Controls.Add(box);
        }

        /// <summary>Binds the horizontal controls; offsetEnabled false leaves the offset read-only.</summary>
        public void SetHorizParameters(INumericParameter offset, INumericParameter scale, IBooleanParameter resetScale, bool offsetEnabled)
        {
            necHorizOffset.Parameter = offset;
            necHorizScale.Parameter = scale;
            m_horizReset = resetScale;
            // Disables both the offset entry and its label; the parameter stays bound either way.
            necHorizOffset.Enabled = offsetEnabled;
            labelHorizOffset.Enabled = offsetEnabled;
        }

        public void SetVerticalParamters(INumericParameter offset, INumericParameter scale, IBooleanParameter autoScale)
        {
            necVertOffset.Parameter = offset;
            necVertScale.Parameter = scale;
            m_vertAutoScale = autoScale;
        }

        public IBooleanParameter HorizontalResetScaleParameter
        {
            get { return m_horizReset; }
            set { m_horizReset = value; }
        }

        protected IBooleanParameter VerticalAutoScaleParameter
        {
            get { return m_vertAutoScale; }
            set { m_vertAutoScale = value; }
        }

        private void OnResetHorizScale(object sender, EventArgs e)
        {
            if (m_horizReset != null)
            {
                m_horizReset.Value = true;
            }
        }

        /// <summary>
        /// Virtual so a derived control can replace auto scale; the base only requests it through
        /// the bound parameter.
        /// </summary>
        protected virtual void OnVertAutoScale(object sender, EventArgs e)
        {
            if (m_vertAutoScale != null)
            {
                m_vertAutoScale.Value = true;
            }
        }
    }
}
