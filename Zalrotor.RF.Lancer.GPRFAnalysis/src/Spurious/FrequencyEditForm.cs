/*
 * A small dialog that binds numeric entry controls to the start and stop frequency of the spurious
 * range selected for editing. Each entry is bound to the parameter itself, and OK closes the
 * dialog with DialogResult.OK.
 */
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Edits the start and stop frequencies of the range selected for editing.
    /// </summary>
    public class FrequencyEditForm : Form
    {
        public FrequencyEditForm(ILancerAnalysisParameters analysisParameters, ISpuriousParameters parameters)
        {
            // The range is looked up by the number in RangeSelectedForEditing, which also titles
            // the form.
            ISpuriousMeasurementRange range = parameters.Ranges.GetRange(parameters.RangeSelectedForEditing.Value);
            Text = "Range " + parameters.RangeSelectedForEditing.Value;
            Width = 320;
            Height = 140;
            // When no range comes back, the form keeps only its title and size, with no entries
            // and no OK button.
            if (range == null)
            {
                return;
            }
            // Rows sit at 10 and 40 px; each label is 3 px below its entry's top so the text lines
            // up.
            AddRow("Start:", range.StartFrequency, 10);
            AddRow("Stop:", range.StopFrequency, 40);
            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.Top = 72;
            ok.Left = 200;
            Controls.Add(ok);
            // Enter presses OK.
            AcceptButton = ok;
        }

        void AddRow(string label, INumericParameter parameter, int top)
        {
            Label l = new Label();
            l.Text = label;
            l.Top = top + 3;
            l.Left = 10;
            l.Width = 50;
            Controls.Add(l);
            NumericEntryControl entry = new NumericEntryControl();
            entry.Top = top;
            entry.Left = 70;
            entry.Width = 200;
            entry.Parameter = parameter;
            Controls.Add(entry);
        }
    }
}
