/*
 * Builds a checked list of the measurement views that the chain's analysis type describes, and
 * ticks those the chain already shows. Each row's combined identifier is kept in a parallel list
 * at the same index, and SelectedMeasurementViews maps the checked rows back through it. With no
 * system, analysis identifier, chain or analysis information, the list stays empty.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Lists the measurement views the chain's analysis offers, checked when shown now. OK returns
	/// the checked ones; the presets button closes with Ignore so the caller opens AppPresets.
	/// </summary>
	public class SelectDisplaysForm : Form
	{
		private CheckedListBox list = new CheckedListBox();
		/// <summary>
		/// Rows and identifiers are added together, so entry n here belongs to list item n.
		/// </summary>
		private ArrayList identifiers = new ArrayList();

		public SelectDisplaysForm(IRSASystem system, Identifier analysisId)
		{
			this.Text = "Select Displays";
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(360, 330);
			this.Font = new Font("Tahoma", 9F);
			list.CheckOnClick = true;
			list.SetBounds(10, 10, 340, 275);

			IAnalysisChainParameter chain = (system == null || analysisId == null) ? null : system.AnalysisChains.GetAnalysisChain(analysisId);
			IAnalysisMeasurementsInformation info = (chain == null) ? null : system.Analyses.GetAnalysisInformation(chain.AnalysisType);
			if (info != null)
			{
				foreach (IMeasurementViewInformation view in info.MeasurementViews)
				{
					string id = MeasurementViewParser.MeasurementViewIdentifier(view.MeasurementIdentifier, view.ViewIdentifier);
					identifiers.Add(id);
					// A row starts checked when its combined identifier appears in
					// chain.MeasurementViews.
					list.Items.Add(view.DisplayName, System.Array.IndexOf(chain.MeasurementViews, id) >= 0);
				}
			}

			Button presets = new Button();
			presets.Text = "Presets...";
			presets.DialogResult = DialogResult.Ignore;
			presets.SetBounds(10, 295, 90, 25);
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(190, 295, 75, 25);
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(275, 295, 75, 25);
			this.AcceptButton = ok;
			this.CancelButton = cancel;
			this.Controls.AddRange(new Control[] { list, presets, ok, cancel });
		}

		public string[] SelectedMeasurementViews
		{
			get
			{
				ArrayList selected = new ArrayList();
				// CheckedIndices runs in row order, so the result follows the order of the
				// analysis information, not the order of the clicks.
				foreach (int index in list.CheckedIndices)
				{
					selected.Add(identifiers[index]);
				}
				return (string[])selected.ToArray(typeof(string));
			}
		}
	}
}
