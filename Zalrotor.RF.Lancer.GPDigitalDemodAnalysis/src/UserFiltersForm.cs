/*
 * Builds a fixed-size dialog with eight rows, one for each measurement and reference user-filter
 * slot. Each row has a label, a read-only text box showing the slot's file name, and a Browse
 * button. Choosing a file in the file dialog writes the file name into the filter parameter,
 * refreshes the text box from it, and shows the filter's error dialog if loading went wrong. One
 * Close button serves as both the accept and cancel button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Dialog managing the user filter files: for each measurement and reference filter slot the
    /// file it is loaded from; choosing a file loads the filter (its errors are shown).
    /// </summary>
    public class UserFiltersForm : Form
    {
        public UserFiltersForm(IUserFilters filters)
        {
            Text = "Manage User Filters";
            Font = new Font("Tahoma", 9F);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            Row("Meas filter 1", filters.UserMeasFilter1, 0);
            Row("Meas filter 2", filters.UserMeasFilter2, 1);
            Row("Meas filter 3", filters.UserMeasFilter3, 2);
            Row("Meas filter (other)", filters.UserMeasFilterOther, 3);
            Row("Ref filter 1", filters.UserRefFilter1, 4);
            Row("Ref filter 2", filters.UserRefFilter2, 5);
            Row("Ref filter 3", filters.UserRefFilter3, 6);
            Row("Ref filter (other)", filters.UserRefFilterOther, 7);
            Button close = new Button();
            close.Text = "Close";
            close.DialogResult = DialogResult.OK;
            // Placed just below the last row: 8 + 8 × 28 = 232.
            close.SetBounds(440, 8 + 8 * 28, 80, 24);
            Controls.Add(close);
            // Enter and Esc both close the dialog, and both return OK.
            AcceptButton = CancelButton = close;
            // 44 + 224 = 268, which leaves room under the Close button that ends at 256.
            ClientSize = new Size(530, 44 + 8 * 28);
        }

        private void Row(string name, IUserFilter filter, int row)
        {
            // Rows are 28 pixels apart: row 0 sits at y = 8 and row 7 at y = 204.
            int y = 8 + row * 28;
            Label label = new Label();
            label.Text = name;
            label.SetBounds(8, y + 3, 130, 20);
            TextBox file = new TextBox();
            file.ReadOnly = true;
            file.Text = filter.FileName.Value;
            file.SetBounds(140, y, 290, 22);
            Button browse = new Button();
            browse.Text = "Browse...";
            browse.SetBounds(440, y, 80, 24);
            // The anonymous delegate captures this row's filter and text box, so each Browse
            // button updates only its own slot.
            browse.Click += delegate
            {
                using (OpenFileDialog dlg = new OpenFileDialog())
                {
                    dlg.Filter = "Filter files (*.csv)|*.csv|All files (*.*)|*.*";
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        filter.FileName.Value = dlg.FileName;
                        // Read back from the parameter after assignment, so the box shows the
                        // value the parameter actually holds.
                        file.Text = filter.FileName.Value;
                        filter.ShowErrorDialogIfError();
                    }
                }
            };
            Controls.AddRange(new Control[] { label, file, browse });
        }
    }
}
