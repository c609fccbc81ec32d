/*
 * Rebuilds the amplitude setup each time an analysis chain is assigned. The analysis instance is
 * looked up by the chain's identifier, its reference level is bound to the Ref Level entry, each
 * source that offers an amplitude setup UI adds its pages as tabs, and an External Gain tab edits
 * the analysis's external corrections. The External Gain tab is added whenever parameters are
 * found, so Valid (any tab present) is true exactly when the analysis resolves to
 * ILancerAnalysisParameters.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Control panel with the reference level, the amplitude setup tabs the chain's sources
	/// provide and the analysis's external gain; it is valid once it has an analysis.
	/// </summary>
	public class AmplitudeControlPanel : ControlPanel
	{
		private ILancerSystem system;
		private UnstackedTEC tecRefLevel = new UnstackedTEC();
		private TabControl tabControl = new TabControl();

		public AmplitudeControlPanel(ILancerSystem system)
			: base()
		{
			this.system = system;
			this.labelControlPanelName.Text = "Amplitude";
			this.PanelName = "Amplitude";
			this.Name = "AmplitudeControlPanel";
			tecRefLevel.LabelText = "Ref Level";
			tecRefLevel.Location = new Point(4, 4);
			tecRefLevel.Width = 200;
			tabControl.Location = new Point(210, 0);
			tabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			// The tab area takes the width to the right of the entry but never less than 100
			// pixels: a 250-pixel area gives 250 - 210 = 40, which is raised to 100.
			tabControl.Size = new Size(Math.Max(100, this.panelControlArea.Width - 210), this.panelControlArea.Height);
			this.panelControlArea.Controls.Add(tecRefLevel);
			this.panelControlArea.Controls.Add(tabControl);
		}

		public event EventHandler ValidChanged;

		public bool Valid
		{
			get { return tabControl.TabPages.Count > 0; }
		}

		public IAnalysisChainParameter AnalysisChain
		{
			set
			{
				// Old tabs are cleared first, so an assignment that finds no parameters leaves the
				// panel with no tabs and Valid false.
				tabControl.TabPages.Clear();
				IAnalysis analysis = (value == null) ? null : this.system.Analyses.GetAnalysisInstance(value.AnalysisIdentifier);
				ILancerAnalysisParameters parameters = (analysis == null) ? null : analysis.SystemParameters as ILancerAnalysisParameters;
				if (parameters != null)
				{
					tecRefLevel.Parameter = parameters.RFReferenceLevel;
					foreach (AcquisitionSourceInformation source in value.Sources)
					{
						IProvideAmplitudeSetupUI provider = this.system.Sources.GetInstanceSetupUIObject(typeof(IProvideAmplitudeSetupUI), source.Identifier) as IProvideAmplitudeSetupUI;
						SourceTabPage[] pages = (provider == null) ? null : provider.CreateAmplitudeSetupUI(value.AnalysisIdentifier, parameters.RFReferenceLevel);
						if (pages == null)
						{
							continue;
						}
						// Each source's pages are ordered by their Index, so indexes 2, 0, 1
						// become tabs in the order 0, 1, 2; the pages of a later source always
						// follow those of an earlier one.
						Array.Sort(pages, delegate(SourceTabPage a, SourceTabPage b) { return a.Index.CompareTo(b.Index); });
						foreach (SourceTabPage page in pages)
						{
							TabPage tab = new TabPage(page.Text);
							page.TabPageControl.Dock = DockStyle.Fill;
							tab.Controls.Add(page.TabPageControl);
							tabControl.TabPages.Add(tab);
						}
					}
					ExternalCorrectionControl corrections = new ExternalCorrectionControl();
					corrections.ExternalCorrections = parameters.ExternalCorrections;
					corrections.Dock = DockStyle.Fill;
					TabPage external = new TabPage("External Gain");
					external.Controls.Add(corrections);
					tabControl.TabPages.Add(external);
				}
				if (ValidChanged != null)
				{
					ValidChanged(this, EventArgs.Empty);
				}
			}
		}

		public void SelectRefLevelControl()
		{
			tecRefLevel.Focus();
		}
	}
}
