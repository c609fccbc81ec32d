/*
 * Draws the spurious measurement's trace, detected spurs, frequency ranges, reference level,
 * status and graticule, and lets the user select a spur by clicking near it. Setting Parameters
 * gives each renderer its settings and sets the axis windows. It also subscribes axis handlers
 * that copy the start/stop and top/bottom values into the plot limits and redraw. Results then
 * supplies the data that the renderers and the marker menu item read. Two added context-menu items
 * switch between all ranges and a single range, and move the active marker to the selected spur's
 * frequency. The drag and menu code tests the parameters and results fields for null, so it does
 * nothing until those setters have run.
 */
using System;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer.GPRFAnalysis;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
	/// <summary>
	/// Plot that shows the spurious trace, the measured spurs and the frequency ranges.
	/// </summary>
	public class SpuriousPlot : Plot
	{ 
        private IContainer components;
        /// <summary>
        /// Null until the Parameters setter runs. The drag and menu code test it before use, while
        /// the axis handlers rely on being subscribed only from that setter.
        /// </summary>
        private ISpuriousParameters parameters = null;
        /// <summary>
        /// Kept only so the marker menu item can look up the selected spur; null until Results is
        /// set.
        /// </summary>
        private ISpuriousResults results = null;
        GraticuleRenderer graticuleRenderer = new GraticuleRenderer();
        StatusRenderer statusRenderer = new StatusRenderer();
        SpurRenderer spurRenderer = new SpurRenderer();
        RangesRenderer rangesRenderer = new RangesRenderer();
        TraceRenderer traceRenderer = new TraceRenderer();
        ReferenceLevelRenderer referenceLevelRenderer = new ReferenceLevelRenderer();

        /// <summary>
        /// Its text names the mode a click would switch to, and WhichRanges_ValueChanged keeps it
        /// current.
        /// </summary>
        private ToolStripMenuItem tsmiMode = new ToolStripMenuItem();
        private ToolStripMenuItem tsmiMarker = new ToolStripMenuItem();

		// helpers
		IsdbNotifyHelper helper = new IsdbNotifyHelper();
		/// <summary>
		/// Separate from helper; it holds only the PowerUnits subscription added by the
		/// AnalysisParameters setter.
		/// </summary>
		IsdbNotifyHelper analysisHelper = new IsdbNotifyHelper();

		#region construction/destruction

		/// <summary>
		/// Initializes a new instance of the <see cref="SpuriousPlot"/> class.
		/// </summary>
		public SpuriousPlot()
		{
            this.InitializeComponent();
            AddRenderer(graticuleRenderer);
            AddRenderer(statusRenderer);
            AddRenderer(spurRenderer);
            AddRenderer(rangesRenderer);
            AddRenderer(referenceLevelRenderer);
            TraceRenderers.Add(traceRenderer);

            // Appends a separator plus the range-mode and marker items to the base plot's context
            // menu.
            this.AppendContextMenu();
		}

        /// <summary>
        /// Initializes the component container.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
        }

        /// <summary>
        /// The unique measurement ID to be used for this measurment
        /// </summary>
        public override string MeasurementId
        {
            // The identifier is fixed by the measurement's info rather than stored per plot
            // instance.
            get { return SpuriousMeasurement.Info.MeasurementIdentifier; }
        }

        /// <summary>
        /// Gets the x-axis enumeration that defines the sweep modes associated with this plot.
        /// </summary>
        public override IXDomainDescription XDomain
        {
            get { return MarkerX.Frequency; }
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">True indicates the user wants to release resources.</param>
		protected override void Dispose(bool disposing)
		{
            base.Dispose(disposing);

			if (disposing)
			{
				helper.Dispose();
				analysisHelper.Dispose();
			}
		}

        /// <summary>
        /// Determines whether the mouse in over one of our content objects.
        /// </summary>
        /// <param name="point">The location of the mouse.  The origin is this Control's origin.</param>
        /// <returns>A new activity or null for no activity.</returns>
        protected override IDragActivity DetermineSelectDragActivity(Point point)
        {
            IDragActivity activity = null;

            // A spur selection is written into the parameters, so without them the base class
            // decides the activity.
            if (parameters != null)
            {
                int spurNumber;
                int distance = spurRenderer.MeasureProximity(point.X, point.Y, out spurNumber);
                // A hit needs a distance under 10 and a non-negative spur index. For example,
                // distance 7 with index 2 starts a spur selection, while distance 12 falls through
                // to the base behaviour.
                if (distance < 10 && spurNumber >= 0)
                {
                    activity = new SpuriousDragActivity(parameters, spurNumber);
                }
            }

            if (activity == null)
            {
                return base.DetermineSelectDragActivity(point);
            }
            return activity;
        }

        private class SpuriousDragActivity : IDragActivity
        {
            /// <summary>
            /// Shared by every instance and loaded once, from an embedded resource, in the static
            /// constructor.
            /// </summary>
            static Cursor cursor;
            ISpuriousParameters parameters;
            int spurNumber = -1;

            static SpuriousDragActivity()
            {
                Assembly asm = Assembly.GetAssembly(typeof(SpuriousPlot));
                // The stream is needed only while the Cursor is constructed from it, so the using
                // block disposes it right afterwards.
                using (Stream str = asm.GetManifestResourceStream("Zalrotor.RF.Lancer.GPRFAnalysis.Measurements.Spurious.HI.SelectSpur.cur"))
                {
                    cursor = new System.Windows.Forms.Cursor(str);
                }
            }

            public SpuriousDragActivity(ISpuriousParameters parameters, int spurNumber)
            {
                this.parameters = parameters;
                this.spurNumber = spurNumber;
            }

            public bool HasDragActivated
            {
                // Returns true unconditionally, so the activity reports itself as active as soon
                // as it is created.
                get { return true; }
            }

            public bool SuspendAnalysisDuringDrag
            {
                get { return false; }
            }

            public Cursor Cursor
            {
                get { return cursor; }
            }

            public void BeginDrag()
            {
                if (spurNumber > 0)
                {
                    parameters.SpurNumber.ValueDecimal = (decimal)spurNumber;
                }
            }

            /// <summary>
            /// The drag's only effect is what BeginDrag writes. Moving or releasing the mouse
            /// afterwards leaves the selection as it is.
            /// </summary>
            public void ContinueDrag(Point point, CoordinateTransform ct)
            {
            }

            public void EndDrag()
            {
            }
        }

		#endregion construction/destruction

        #region ISdbComponent
        /// <summary>
        /// Sets the spurious measurement parameters and starts listening to them.
        /// </summary>
        public ISpuriousParameters Parameters
        {
            set
            {
                // Stored first because every handler subscribed below reads the scale values
                // through this field.
                parameters = value;

                // add renderer parameters
                graticuleRenderer.SetXLogDisplayParameters(parameters.Scale.LogFrequencyDisplay, parameters.Scale.FrequencyStart, parameters.Scale.FrequencyStop);
                graticuleRenderer.GraphParameters = value.Graph;
                // The plot and the graticule renderer share the same graph parameters, so both
                // react to the same settings.
                GraphParameters = value.Graph;
                rangesRenderer.Parameters = value;
                traceRenderer.TraceParameters = value.TraceParameters;
                spurRenderer.Parameters = value;

                // add display axis parameters
                HorizontalWindow = value.Scale.LogFrequencyDisplayAxisWindow;
                VerticalWindow = value.Scale.VerticalAxisWindow;

                // A range-mode change only relabels the mode menu item; the scale parameters drive
                // the axis limits.
                helper.Add(value.WhichRanges, WhichRanges_ValueChanged, true);
                helper.Add(value.Scale.FrequencyStart, FrequencyAxis_ValueChanged, true);
                helper.Add(value.Scale.FrequencyStop, FrequencyAxis_ValueChanged, true);
                helper.Add(value.Scale.TopOfGraph, VerticalAxis_ValueChanged, true);
                helper.Add(value.Scale.BottomOfGraph, VerticalAxis_ValueChanged, true);

                helper.Add(parameters.Scale.LogFrequencyDisplay, "ValueChanged", LogFrequencyDisplay_ValueChanged, true);

                helper.Initialize();
            }
        }

        public ILancerAnalysisParameters AnalysisParameters
        {
            set
            {
                referenceLevelRenderer.ReferenceLevel = value.RFReferenceLevel;

                // A power-unit change reuses the vertical-axis handler to re-read the top and
                // bottom values and redraw. That handler reads the parameters field, so Parameters
                // has to be set first.
                analysisHelper.Add(value.PowerUnits, VerticalAxis_ValueChanged, true);

                analysisHelper.Initialize();
            }
        }

        public ISpuriousResults Results
        {
            set
            {
                // Kept for the marker menu item; each renderer receives only the part of the
                // results it draws.
                results = value;
                spurRenderer.Results = value.SpurCollection;
                rangesRenderer.Results = value;
                traceRenderer.TraceResult = value.Waveform;
            }
        }

        /// <summary>
        /// Sets the status conditions.
        /// </summary>
        /// <value>The status conditions.</value>
        public IFilteredStatusConditions StatusConditions
        {
            set { statusRenderer.StatusConditions = value; }
        }
        #endregion ISdbComponent

        #region IVertical Markers

        private void FrequencyAxis_ValueChanged(object sender, EventArgs e)
        {
            XMin = parameters.Scale.FrequencyStart.Value;
            XMax = parameters.Scale.FrequencyStop.Value;
            // The transform is rebuilt from the new limits before Invalidate, so the repaint maps
            // points with them.
            UpdateTransform();
            Invalidate();
        }

        /// <summary>
        /// Also subscribed to PowerUnits in AnalysisParameters, so a unit change re-reads the same
        /// top and bottom values.
        /// </summary>
        private void VerticalAxis_ValueChanged(object sender, EventArgs e)
        {

            YMax = parameters.Scale.TopOfGraph.Value;
            YMin = parameters.Scale.BottomOfGraph.Value;
            UpdateTransform();
            Invalidate();
        }

        void LogFrequencyDisplay_ValueChanged(object sender, System.EventArgs e)
        {
            bool logDisplay = parameters.Scale.LogFrequencyDisplay.Value;

            // Log and linear display each have their own axis window, so switching modes swaps the
            // window as well as the transform's log flag.
            HorizontalWindow = logDisplay ? parameters.Scale.LogFrequencyDisplayAxisWindow : parameters.Scale.LinFrequencyDisplayAxisWindow;
            transform.LogX = logDisplay;
        }

        #endregion IVertical Markers

        private void AppendContextMenu()
        {
            tsmiMode.Text = string.Empty;  // will be modified by WhichRanges_ValueChanged event handler
            tsmiMode.Click += tsmiMode_Click;

            tsmiMarker.Text = "Marker -> Sel Spur";
            tsmiMarker.Click += tsmiMarker_Click;

            AddToContextMenu(new ToolStripItem[] { new ToolStripSeparator(), tsmiMode, tsmiMarker });
        }

        private void tsmiMarker_Click(object sender, System.EventArgs e)
        {
            // All three must be present; if any is missing, the item does nothing.
            if ((markers != null) && (parameters != null) &&  (results != null))
            {
                IMeasurementMarkerParameter marker = GetActiveMeasurementMarker();
                if (marker != null)
                {
                    // SpurNumber is a decimal parameter truncated to an index, so 3 selects
                    // SpurCollection[3]. A null entry leaves the marker where it is.
                    ISpurious spur = results.SpurCollection[(int)parameters.SpurNumber.ValueDecimal];
                    if (spur != null)
                    {
                        // Put at the spur's frequency directly, as a marker dragged off any peak is.
                        marker.X[MarkerX.Frequency].SetValue(spur.Frequency.Value);
                    }
                }
            }
        }

        private void tsmiMode_Click(object sender, System.EventArgs e)
        {
            if (parameters != null)
            {
                // In all-ranges mode, the item narrows the display to the range under the mouse
                // press, converted from client pixels to a frequency through the current
                // transform. In single-range mode it restores all ranges.
                if (parameters.WhichRanges.Value == FrequencyRangeSelection.AllRanges)
                {
                    double xWorldLocation = transform.MapClientXToWorldX(MousePressLocation.X);
                    parameters.SelectSingleRange(xWorldLocation);
                }
                else
                {
                    // user wants to go back to multi range
                    parameters.WhichRanges.Value = FrequencyRangeSelection.AllRanges;
                }
            }
        }

        private void WhichRanges_ValueChanged(object sender, EventArgs e)
        {
            // The value is taken from the sender, so an event from anything other than the enum
            // parameter is ignored.
            IEnumParameter<FrequencyRangeSelection> parameter = sender as IEnumParameter<FrequencyRangeSelection>;

            if (parameter == null)
            {
                return;
            }

            // The label offers the opposite mode: Single-range while all ranges are shown,
            // otherwise Multi-range.
            this.tsmiMode.Text = parameter.Value == FrequencyRangeSelection.AllRanges ? "Single-range" : "Multi-range";
        }
    }
}
