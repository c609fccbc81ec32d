using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Control panel hosting the marker settings of the analysis.
	/// </summary>
	public class MarkerSetupControlPanel : ControlPanel
	{
		private MarkerSettingsControl settings = new MarkerSettingsControl();
		private bool haveMarkers;

		public MarkerSetupControlPanel()
			: base()
		{
			this.labelControlPanelName.Text = "Define Markers";
			this.PanelName = "Define Markers";
			this.Name = "MarkerSetupControlPanel";
			settings.Dock = DockStyle.Fill;
			this.panelControlArea.Controls.Add(settings);
		}

		public IAnalysisParameters AnalysisParameters
		{
			set
			{
				settings.Markers = value.Markers;
				haveMarkers = true;
			}
		}

		/// <summary>
		/// Passed on only once the markers are known, as the settings control needs them first.
		/// </summary>
		public RSAView ActiveView
		{
			set
			{
				if (haveMarkers)
				{
					settings.ActiveView = value;
				}
			}
		}
	}
}
