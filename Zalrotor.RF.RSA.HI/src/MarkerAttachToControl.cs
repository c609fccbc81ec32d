using System;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Shows one marker's label and lets the user choose the trace of the active measurement
	/// the marker is attached to; it is enabled while the marker is.
	/// </summary>
	public class MarkerAttachToControl : UserControl
	{
		private Label label = new Label();
		private TraceSelectionControl2 traceSelection = new TraceSelectionControl2();
		private IMarkerParameter marker;

		public MarkerAttachToControl()
		{
			label.Dock = DockStyle.Top;
			label.Height = 20;
			traceSelection.Dock = DockStyle.Top;
			this.Controls.Add(traceSelection);
			this.Controls.Add(label);
			this.Size = new Size(80, 56);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && marker != null)
			{
				marker.EnabledChanged -= new EventHandler(marker_EnabledChanged);
			}
			base.Dispose(disposing);
		}

		public IMarkerParameter Marker
		{
			set
			{
				if (marker != null)
				{
					marker.EnabledChanged -= new EventHandler(marker_EnabledChanged);
				}
				marker = value;
				label.Text = marker.MarkerLabel;
				marker.EnabledChanged += new EventHandler(marker_EnabledChanged);
				marker_EnabledChanged(null, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Binds the trace choice to the marker's instance in the given measurement; a null
		/// measurement clears the choices.
		/// </summary>
		public void TraceCollection(string measurementIdentifier, ITraceParametersCollection traceCollection)
		{
			IMeasurementMarkerParameter measurementMarker = null;
			if (marker != null && measurementIdentifier != null)
			{
				measurementMarker = marker.GetMeasurementMarker(measurementIdentifier);
			}
			traceSelection.SetTraceCollection(measurementMarker == null ? null : traceCollection, measurementMarker);
		}

		private void marker_EnabledChanged(object sender, EventArgs e)
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new EventHandler(marker_EnabledChanged), sender, e);
				return;
			}
			this.Enabled = marker.Enabled;
		}
	}
}
