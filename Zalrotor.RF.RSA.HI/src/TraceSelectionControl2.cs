using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Runtime.Remoting.Lifetime;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// A combo box that controls which trace index a measurement marker connects to.
	/// </summary>
	public class TraceSelectionControl2 : System.Windows.Forms.ComboBox
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Both stay null until SetTraceCollection is called; every handler checks marker before
		/// use.
		/// </summary>
		private ITraceParametersCollection traceCollection = null;
		private IMeasurementMarkerParameter marker = null;
		/// <summary>
		/// Parallel to Items: entry i is the trace shown at combo index i, holding only traces
		/// whose Valid is true.
		/// </summary>
		private TraceSelection[] traceSelections = null;
		private IsdbNotifyHelper helper = new IsdbNotifyHelper();

		public TraceSelectionControl2()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// DropDownList keeps the user from typing text that has no matching entry in
			// traceSelections.
			base.DropDownStyle = ComboBoxStyle.DropDownList;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Detaches the trace and marker subscriptions so the sources no longer reference
				// this control.
				helper.Dispose();

				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		/// <summary>
		/// Links this control with the object collection that contains the trace index to control.
		/// </summary>
		/// <param name="traceCollection">Object collection that contains the trace index to control.</param>
		/// <param name="marker">The trace index to control.</param>
		/// <seealso cref="marker_TraceConnectionChanged"/>
		public void SetTraceCollection(ITraceParametersCollection traceCollection, IMeasurementMarkerParameter marker)
		{
			this.traceCollection = traceCollection;
			this.marker = marker;

			// Drops subscriptions from any earlier collection before rebinding, so old traces
			// cannot drive this control.
			helper.RemoveAll();

			Items.Clear();
			this.traceSelections = new TraceSelection[0];

			// With a null or empty collection the box stays empty and nothing is subscribed.
			if ((null != traceCollection) && (null != traceCollection.Traces) && (0 < traceCollection.Traces.Length))
			{
				UpdateTraceSelections();

				foreach (ITraceParameters traceParameters in traceCollection.Traces)
				{
					helper.Add(traceParameters.Valid, new System.EventHandler(trace_ValidChanged), false);
				}

				// The marker handler is added last and, unlike the trace handlers, flagged true,
				// before Initialize runs.
				helper.Add(marker, "TraceConnectionChanged", new System.EventHandler(marker_TraceConnectionChanged), true);
				helper.Initialize();
			}
		}

		private void trace_ValidChanged(object sender, EventArgs e)
		{
			UpdateTraceSelections();
			// Rebuilding the list clears the selection, so the marker's current trace is
			// reselected afterwards.
			marker_TraceConnectionChanged(null, null);
		}

		private void UpdateTraceSelections()
		{
			Items.Clear();
			traceSelections = new TraceSelection[0];

			if ((null != traceCollection) && (null != traceCollection.Traces) && (0 < traceCollection.Traces.Length))
			{
				int count = 0;

				// Sized for every trace; only the first count slots are filled. For example, 4
				// traces with 2 valid give count 2.
				ITraceParameters[] tpTemp = new ITraceParameters[traceCollection.Traces.Length];
				foreach (ITraceParameters tp in traceCollection.Traces)
				{
					if (tp.Valid.Value)
						tpTemp[count++] = tp;
				}
				traceSelections = new TraceSelection[count];

				for (int i = 0; i < count; i++)
				{
					ITraceParameters tp = tpTemp[i];

					Items.Add(tp.ShortDescription);
					traceSelections[i] = tp.Trace;
				}
			}
		}

		/// <summary>
		/// Tell the trace selection combo-box which trace is currently selected.
		/// </summary>
		/// <remarks>
		/// Used to keep the combo-box in sync with the underlying application object.
		/// </remarks>
		private void marker_TraceConnectionChanged(object sender, EventArgs e)
		{
			if (null != marker)
			{
				TraceSelection ts = marker.TraceConnection;

				// If the marker's trace is not among the valid ones, the selection is left
				// unchanged.
				for (int i = 0; i < traceSelections.Length; i++)
				{
					if (traceSelections[i] == ts)
					{
						// Setting SelectedIndex raises OnSelectedIndexChanged, which writes the
						// same trace back to the marker.
						this.SelectedIndex = i;
						return;
					}
				}
			}
		}

		/// <summary>
		/// Tell the underlying marker which trace is selected.
		/// </summary>
		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			if (null != marker)
			{
				// Assumes a valid index; SelectedIndex is -1 after Items.Clear, which would fail
				// here.
				marker.TraceConnection = traceSelections[this.SelectedIndex];
			}

			base.OnSelectedIndexChanged (e);
		}

		/// <summary>
		/// These members are hidden and made read-only so designers and callers cannot replace the
		/// list this control manages.
		/// </summary>
		[Browsable(false)]
		public new System.Windows.Forms.ComboBox.ObjectCollection Items
		{
			get { return base.Items; }
		}
		[Browsable(false)]
		public new object DataSource
		{
			get { return base.DataSource; }
		}
		[Browsable(false)]
		public new string DisplayMember
		{
			get { return base.DisplayMember; }
		}
		[Browsable(false)]
		public new string ValueMember
		{
			get { return base.ValueMember; }
		}
		[Browsable(false)]
		public new System.Windows.Forms.ComboBoxStyle DropDownStyle
		{
			get { return base.DropDownStyle; }
		}
	}
}
