/*
 * A resizable window listing the spurious ranges in a details view: one row per range, keyed by
 * its name, then one cell per property value.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Review of the range table: one row per range with all its settings.
    /// </summary>
    public class RangesForm : Form
    {
        public RangesForm(ISpuriousParameters parameters)
        {
            Text = "Spurious Ranges";
            Width = 900;
            Height = 400;
            ListView list = new ListView();
            list.Dock = DockStyle.Fill;
            list.View = View.Details;
            list.FullRowSelect = true;
            Controls.Add(list);
            list.Columns.Add("Range");
            // Row order follows the order in which GetRangesProperties returns the ranges.
            foreach (KeyValuePair<string, PropertyValue[]> range in parameters.Ranges.GetRangesProperties())
            {
                ListViewItem item = new ListViewItem(range.Key);
                foreach (PropertyValue v in range.Value)
                {
                    // Columns are added on demand with blank headers, so the range with the most
                    // values sets the column count and shorter rows leave trailing cells empty.
                    if (list.Columns.Count <= item.SubItems.Count)
                    {
                        list.Columns.Add(string.Empty);
                    }
                    // Units, when present, follow the value after a space.
                    item.SubItems.Add(v.Units.HasValue ? v.Value + " " + v.Units.Value : v.Value);
                }
                list.Items.Add(item);
            }
        }
    }
}
