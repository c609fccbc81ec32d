/*
 * Shows marker readouts in a MarkerListView that fills the base panel's control area, and passes
 * measurement additions, removals and the active measurement on to it. The list view exists only
 * after Markers has been set, so before that the three measurement calls do nothing.
 */
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Control panel with the table of marker readouts of the analysis.
	/// </summary>
	public class MarkerTableControlPanel : ControlPanel
	{
		private MarkerListView listView;

		public MarkerTableControlPanel()
			: base()
		{
			this.labelControlPanelName.Text = "Marker Table";
			this.PanelName = "Marker Table";
			this.Name = "MarkerTableControlPanel";
		}

		public IMarkers Markers
		{
			set
			{
				// Setting Markers again first removes and disposes the previous list, so the
				// control area never holds two of them.
				if (listView != null)
				{
					this.panelControlArea.Controls.Remove(listView);
					listView.Dispose();
				}
				listView = new MarkerListView(value);
				listView.Dock = DockStyle.Fill;
				this.panelControlArea.Controls.Add(listView);
			}
		}

		public void AddMeasurement(string measurement)
		{
			if (listView != null)
			{
				listView.AddMeasurement(measurement);
			}
		}

		public void RemoveMeasurement(string measurement)
		{
			if (listView != null)
			{
				listView.RemoveMeasurement(measurement);
			}
		}

		public void SetActiveMeasurement(string measurement)
		{
			if (listView != null)
			{
				listView.SetActiveMeasurement(measurement);
			}
		}
	}
}
