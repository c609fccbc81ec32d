/*
 * Lays out the bandwidth controls of the spectrum measurements in fixed rows and binds them to
 * parameters. The constructor places the controls without any parameter, so SetParameters must be
 * called afterwards to attach them. The RBW parameter drives both the numeric entry and the Auto
 * checkbox.
 */
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Bandwidth settings of the spectrum measurements: RBW (with auto), span/RBW ratio, RBW
    /// window, signal path, CISPR mode and video bandwidth.
    /// </summary>
    public class SpectrumBWControl : UserControl
    {
        private NumericEntryControl necRBW = new NumericEntryControl();
        private NumericParameterAutoCheckBox acbRBW = new NumericParameterAutoCheckBox();
        private ParameterCheckBox pcbRBWMode = new ParameterCheckBox();
        private NumericEntryControl necSpanToRBW = new NumericEntryControl();
        private RBW_WindowTypeControl eecWindow = new RBW_WindowTypeControl();
        private SignalPathSelectionControl eecSignalPath = new SignalPathSelectionControl();
        private ParameterCheckBox pcbCISPR = new ParameterCheckBox();
        private ParameterCheckBox pcbVBW = new ParameterCheckBox();
        private NumericEntryControl necVBW = new NumericEntryControl();

        public SpectrumBWControl()
        {
            SuspendLayout();
            // Rows are 30 pixels apart starting at 8. After RBW, Span:RBW, Window, Signal path,
            // CISPR and VBW, y ends at 188, which becomes the control's height.
            int y = 8;
            AddRow("RBW:", necRBW, ref y);
            // AddRow has already advanced y, so y - 30 puts the Auto box on the RBW row, right of
            // the entry, which ends at x 240.
            acbRBW.Location = new Point(250, y - 30);
            acbRBW.Text = "Auto";
            Controls.Add(acbRBW);
            pcbRBWMode.Text = "Span:RBW";
            AddRow(pcbRBWMode, necSpanToRBW, ref y);
            AddRow("Window:", eecWindow, ref y);
            AddRow("Signal path:", eecSignalPath, ref y);
            pcbCISPR.Text = "CISPR";
            // The CISPR checkbox fills a row alone without AddRow, so y is advanced by hand.
            pcbCISPR.Location = new Point(8, y);
            Controls.Add(pcbCISPR);
            y += 30;
            pcbVBW.Text = "VBW";
            AddRow(pcbVBW, necVBW, ref y);
            Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            Name = "SpectrumBWControl";
            Size = new Size(400, y);
            ResumeLayout(false);
        }

        private void AddRow(string label, Control control, ref int y)
        {
            AddRow(new Label { Text = label, AutoSize = true }, control, ref y);
        }

        private void AddRow(Control label, Control control, ref int y)
        {
            // The label sits 3 pixels lower than its control to line up with the entry text; every
            // control is 120 by 22 at x 120.
            label.Location = new Point(8, y + 3);
            control.Location = new Point(120, y);
            control.Size = new Size(120, 22);
            Controls.Add(label);
            Controls.Add(control);
            y += 30;
        }

        public void SetParameters(INumericParameterEx rbw, IBooleanParameter rbwMode, INumericParameter spanToRBW,
            IEnumParameter<RBW_WindowType> window, IEnumParameter<SignalPathSelection> signalPath, IBooleanParameter cisprMode,
            IBooleanParameter vbwEnable, INumericParameter vbw)
        {
            // The same RBW parameter drives the entry and its Auto checkbox.
            necRBW.Parameter = rbw;
            acbRBW.Parameter = rbw;
            pcbRBWMode.Parameter = rbwMode;
            necSpanToRBW.Parameter = spanToRBW;
            eecWindow.Parameter = window;
            eecSignalPath.Parameter = signalPath;
            pcbCISPR.Parameter = cisprMode;
            pcbVBW.Parameter = vbwEnable;
            necVBW.Parameter = vbw;
        }

        /// <summary>
        /// Puts the focus on the RBW entry.
        /// </summary>
        public void SelectBWControl()
        {
            necRBW.Focus();
        }
    }
}
