/*
 * Each search button and MarkerToCenter acts on the active marker's instance in the measurement
 * shown by the active view, so they do nothing until both ActiveView and Parameters are set; Add
 * and Delete need only Parameters. The Define and Table toggles raise their events whenever their
 * checked state changes, whether by a click or through the ShowMarkerSetup and ShowMarkerTable
 * setters. X only raises MarkerBarClosed and leaves the closing to the listener.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Marker toolbar: peak searches and marker moves for the active marker of the active view,
	/// adding/removing markers, and toggles for the marker setup and marker table panels.
	/// </summary>
	public class MarkerBar : UserControl
	{
		private RSAView activeView;
		private IAnalysisParameters parameters;
		private CheckBox checkBoxSetup = new CheckBox();
		private CheckBox checkBoxTable = new CheckBox();

		public event EventHandler ShowMarkerSetupChanged;
		public event EventHandler ShowMarkerTableChanged;
		public event EventHandler MarkerBarClosed;

		public MarkerBar()
		{
			FlowLayoutPanel flow = new FlowLayoutPanel();
			flow.Dock = DockStyle.Fill;
			flow.WrapContents = false;
			AddButton(flow, "Add", delegate { if (parameters != null) { parameters.Markers.EnableNextMarker(); } });
			AddButton(flow, "Delete", delegate { if (parameters != null) { parameters.Markers.DisableLastMarker(); } });
			AddButton(flow, "Peak", delegate { PeakSearch(); });
			AddButton(flow, "<", delegate { NextPeakLeft(); });
			AddButton(flow, ">", delegate { NextPeakRight(); });
			AddButton(flow, "Lower", delegate { NextPeakLower(); });
			AddButton(flow, "Higher", delegate { NextPeakHigher(); });
			AddButton(flow, "To Center", delegate { MarkerToCenter(); });
			checkBoxSetup.Text = "Define";
			checkBoxSetup.Appearance = Appearance.Button;
			checkBoxSetup.AutoSize = true;
			checkBoxSetup.CheckedChanged += delegate { if (ShowMarkerSetupChanged != null) { ShowMarkerSetupChanged(this, EventArgs.Empty); } };
			checkBoxTable.Text = "Table";
			checkBoxTable.Appearance = Appearance.Button;
			checkBoxTable.AutoSize = true;
			checkBoxTable.CheckedChanged += delegate { if (ShowMarkerTableChanged != null) { ShowMarkerTableChanged(this, EventArgs.Empty); } };
			flow.Controls.Add(checkBoxSetup);
			flow.Controls.Add(checkBoxTable);
			AddButton(flow, "X", delegate { if (MarkerBarClosed != null) { MarkerBarClosed(this, EventArgs.Empty); } });
			this.Controls.Add(flow);
			this.Size = new Size(700, 32);
		}

		/// <summary>
		/// Each button sizes to its text, and the non-wrapping flow keeps every button on a single
		/// row.
		/// </summary>
		private static void AddButton(FlowLayoutPanel flow, string text, EventHandler click)
		{
			Button button = new Button();
			button.Text = text;
			button.AutoSize = true;
			button.Click += click;
			flow.Controls.Add(button);
		}

		public RSAView ActiveView
		{
			set { activeView = value; }
		}

		public IAnalysisParameters Parameters
		{
			set { parameters = value; }
		}

		public bool ShowMarkerSetup
		{
			get { return checkBoxSetup.Checked; }
			set { checkBoxSetup.Checked = value; }
		}

		public bool ShowMarkerTable
		{
			get { return checkBoxTable.Checked; }
			set { checkBoxTable.Checked = value; }
		}

		public void PeakSearch()
		{
			Search(SearchMode.Maximum);
		}

		public void NextPeakLeft()
		{
			Search(SearchMode.NextLeft);
		}

		public void NextPeakRight()
		{
			Search(SearchMode.NextRight);
		}

		public void NextPeakLower()
		{
			Search(SearchMode.NextSmaller);
		}

		public void NextPeakHigher()
		{
			Search(SearchMode.NextLarger);
		}

		/// <summary>
		/// Sets the measurement frequency to the active marker's frequency.
		/// </summary>
		public void MarkerToCenter()
		{
			IMeasurementMarkerParameter marker = GetActiveMarker();
			ILancerAnalysisParameters lancer = parameters as ILancerAnalysisParameters;
			if (marker == null || lancer == null)
			{
				return;
			}
			// Uses the first x domain that is measured in Hz and holds a valid value; a marker
			// with none leaves the frequency unchanged.
			foreach (IMarkerXDomain x in marker.X)
			{
				if (x.Info.Units == UnitsType.Hz && x.XValueValid)
				{
					lancer.MeasurementFrequency.Value = x.XValue;
					return;
				}
			}
		}

		/// <summary>
		/// Activates the next enabled marker after the active one, wrapping round.
		/// </summary>
		public void SelectNextMarker()
		{
			if (parameters == null)
			{
				return;
			}
			IMarkerParameter[] all = parameters.Markers.Markers;
			// With no active marker, IndexOf gives -1, so the scan starts at index 0. Example with
			// 4 markers and the active one at 1: indexes 2, 3, 0 and finally 1 are tried, so a
			// lone enabled marker re-activates itself, and with none enabled nothing happens.
			int start = Array.IndexOf(all, parameters.Markers.ActiveMarker);
			for (int i = 1; i <= all.Length; i++)
			{
				IMarkerParameter marker = all[(start + i + all.Length) % all.Length];
				if (marker.Enabled)
				{
					marker.Activate();
					return;
				}
			}
		}

		private void Search(SearchMode mode)
		{
			IMeasurementMarkerParameter marker = GetActiveMarker();
			if (marker != null)
			{
				marker.SetXValues(mode);
			}
		}

		private IMeasurementMarkerParameter GetActiveMarker()
		{
			if (activeView == null || parameters == null)
			{
				return null;
			}
			IMarkers markers = parameters.Markers;
			// Searching with no active marker first turns on and activates the reference marker,
			// so the search has a marker to move.
			if (markers.ActiveMarker == null)
			{
				markers.ReferenceMarker.Enabled = true;
				markers.ReferenceMarker.Activate();
			}
			// The view's measurement identifier picks that measurement's instance of the marker; a
			// null result makes both Search and MarkerToCenter do nothing.
			return markers.ActiveMarker.GetMeasurementMarker(MeasurementViewParser.MeasurementIdentifier(activeView.MeasurementView));
		}
	}
}
