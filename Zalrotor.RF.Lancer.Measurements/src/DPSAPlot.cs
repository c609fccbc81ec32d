/*
 * Hosts the DPSA display: a plot control that stacks a bitmap renderer under four line-trace
 * renderers and adds density, measurement-frequency, reference-level, graticule and status
 * renderers. The Parameters, Results, PowerUnits and AnalysisParameters setters pass each
 * parameter or result to the matching renderers. They also subscribe handlers that recompute the
 * axis limits or toggle menu items and renderers. The selected power units set logUnits, which
 * gates both the density drag and the Trigger On This item. That item turns the mouse-press point
 * into a quantized region and writes a DPx density trigger into the source trigger settings.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// DPSAPlot is the plot control that display's DPSA Unit's data
    /// </summary>
    public class DPSAPlot : Plot
    {
        /// <summary>
        /// Null until the Parameters setter runs; the handlers and the trigger menu check for this.
        /// </summary>
        private IDPSAParameters parameters;

        /// <summary>
        /// The result of the DPSA measurement. This house's all information about a DPSA bitmap measurement
        /// </summary>
        private IDPSAResults results;
        
        /// <summary>
        /// The display units
        /// </summary>
        private UnitsType displayUnits = UnitsType.dBm;

        /// <summary>
        /// True for log-scale power units; the handler added in the PowerUnits setter keeps it
        /// current, and it is read when choosing a drag activity and when the menu opens.
        /// </summary>
        private bool logUnits = true;

        /// <summary>
        /// The power units
        /// </summary>
        private IEnumParameter<AnalysisPowerUnits> powerUnits;

        #region Renderers

        /// <summary>
        /// Fed the matrix by Results, its parameters by TraceParameters, and color and units by
        /// IntensityColor and PowerUnits.
        /// </summary>
        private DPSABitmapRenderer rendererBitmap = new DPSABitmapRenderer();

        /// <summary>
        /// Trace renderers 1 to 4 receive the max, min, average and math traces, in that order.
        /// </summary>
        private TraceRenderer rendererTrace1 = new TraceRenderer();

        private TraceRenderer rendererTrace2 = new TraceRenderer();

        private TraceRenderer rendererTrace3 = new TraceRenderer();

        private TraceRenderer rendererTrace4 = new TraceRenderer();

        /// <summary>
        /// Gets the parameters and the same matrix as the bitmap renderer; its drag handle is
        /// offered only with log units.
        /// </summary>
        private DensityAreaRenderer rendererDensity = new DensityAreaRenderer();

        /// <summary>
        /// Enabled or disabled by SupportsStitching; its drag handle has first priority.
        /// </summary>
        private MeasurementFrequencyRenderer rendererMF = new MeasurementFrequencyRenderer();

        private ReferenceLevelRenderer rendererRefLevel = new ReferenceLevelRenderer();

        private StatusRenderer rendererStatus = new StatusRenderer();

        private GraticuleRenderer rendererGraticule = new GraticuleRenderer();

        #endregion

        /// <summary>
        /// The separator and item are visible only when SupportsDensity is true; the item's Enabled
        /// state is recomputed each time the context menu opens.
        /// </summary>
        private ToolStripSeparator tssDPxItems = new ToolStripSeparator();
        private ToolStripMenuItem tsmiTriggerOnThis = new ToolStripMenuItem();

        /// <summary>
        /// Holds the subscriptions made in the setters and is disposed with the plot.
        /// </summary>
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        /// <summary>
        /// Initializes a new instance of the <see cref="DPSAPlot" /> class.
        /// </summary>
        public DPSAPlot() : base()
        {
            // The bitmap is forced beneath every other trace so the line traces are drawn over it.
            TraceRenderers.Add(rendererBitmap);
            TraceRenderers.ForceToBottomOfZOrder(rendererBitmap);
            TraceRenderers.Add(rendererTrace4);
            TraceRenderers.Add(rendererTrace3);
            TraceRenderers.Add(rendererTrace2);
            TraceRenderers.Add(rendererTrace1);

            AddRenderer(rendererDensity);
            AddRenderer(rendererMF);
            AddRenderer(rendererRefLevel);
            AddRenderer(rendererGraticule);
            AddRenderer(rendererStatus);
            AppendContextMenu();
            // Enabling is decided on opening because results and units can change after
            // construction.
            cms.Opening += cms_Opening;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The subscriptions are released only on explicit disposal.
                helper.Dispose();
            }
            base.Dispose(disposing);
        }

        public override MarkerRenderer CreateMarkerRenderer(IMeasurementMarkerParameter mmp, IXDomainDescription xDomain)
        {
            return new DPSAMarkerRenderer(mmp, xDomain);
        }

        protected override IDragActivity CreateMarkerDragActivity(Point anchor, CoordinateTransform transform, IMeasurementMarkerParameter marker, EventHandler finished)
        {
            // Passes this plot's frequency domain, so a drag moves the marker in frequency, and
            // for Trace5 in amplitude too.
            return new DPSAMarkerDragActivity(anchor, transform, marker, XDomain, finished);
        }

        /// <summary>
        /// Priority order: a measurement-frequency handle first, then a density handle only with
        /// log units, then the base selection.
        /// </summary>
        protected override IDragActivity DetermineSelectDragActivity(Point point)
        {
            IDragActivity da = null;
            da = rendererMF.GetDragActivity(point, transform, ClientRectangle);
            if (da != null)
                return da;

            if (logUnits)
            {
                da = rendererDensity.GetDragActivity(point, transform, ClientRectangle);
                if (da != null)
                    return da;
            }

            return base.DetermineSelectDragActivity(point);
        }

        /// <summary>
        /// Gets the measurement id.
        /// </summary>
        /// <value>The measurement id.</value>
        public override string MeasurementId
        {
            get { return "dpsa"; }
        }

        /// <summary>
        /// Gets the XDomain.
        /// </summary>
        public override IXDomainDescription XDomain
        {
            get { return MarkerX.Frequency; }
        }

        /// <summary>
        /// Indicates trace legend is supported.
        /// </summary>
        protected override bool TraceLegendSupported
        {
            get { return true; }
        }

        /// <summary>
        /// Gets and sets the measurement parameters
        /// </summary>
        [Browsable(false)]
        public IDPSAParameters Parameters
        {
            set
            {
                // A null value is ignored and the previous parameters are kept.
                if (value == null)
                {
                    return;
                }

                parameters = value;

                // Offset and scale drive the X limits; top, bottom and units drive the Y limits.
                helper.Add(parameters.FrequencyOffset, FrequencyAxis_ValueChanged, true);
                helper.Add(parameters.FrequencyScale, FrequencyAxis_ValueChanged, true);
                helper.Add(parameters.TopOfGraph, VerticalAxis_ValueChanged, true);
                helper.Add(parameters.PowerUnits, VerticalAxis_ValueChanged, true);
                helper.Add(parameters.BottomOfGraph, VerticalAxis_ValueChanged, true);
                helper.Add(parameters.SupportsDensity, SupportsDensity_ValueChanged);
                helper.Add(parameters.SupportsStitching, SupportsStitching_ValueChanged);
                helper.Initialize();

                rendererRefLevel.ReferenceLevel = parameters.ReferenceLevel;

                rendererDensity.Parameters = parameters;

                // Goes through the private setter that wires every trace renderer.
                TraceParameters = value.Traces;

                rendererGraticule.GraphParameters = value.Graph;
                HorizontalWindow = parameters.HorizontalAxisWindow;
                FrequencyWindow = parameters.FrequencyAxisWindow;
                VerticalWindow = parameters.VerticalAxisWindow;
            }
        }

        /// <summary>
        /// Gets the traces
        /// </summary>
        private IDPSATraces TraceParameters
        {
            set
            {

                // The bitmap trace parameters serve the bitmap renderer twice: as its color and
                // enable settings and as its ordinary trace parameters.
                rendererBitmap.BitmapParameters = value.BitmapTrace;
                rendererBitmap.TraceParameters = value.BitmapTrace;

                rendererTrace1.TraceParameters = value.MaxTrace;
                rendererTrace2.TraceParameters = value.MinTrace;
                rendererTrace3.TraceParameters = value.AvgTrace;
                rendererTrace4.TraceParameters = value.MathTrace;

                TraceRenderers.Subscribe(); // Subscribe mechanism for trace renderers is in TraceRenderers

            }
        }

        /// <summary>
        /// Gets and sets the results used by this plot
        /// </summary>
        [Browsable(false)]
        public IDPSAResults Results
        {
            set
            {
                // Kept for the trigger menu; the matrix goes to both the bitmap and the density
                // renderers.
                results = value;

                rendererBitmap.DPSAMatrix = value.DPSAMatrix;

                rendererTrace1.TraceResult = value.MaxTrace;
                rendererTrace2.TraceResult = value.MinTrace;
                rendererTrace3.TraceResult = value.AvgTrace;
                rendererTrace4.TraceResult = value.MathTrace;
                rendererDensity.DPxBitmap = value.DPSAMatrix;
            }
        }

        /// <summary>
        /// Gets and sets the analysis params used by this plot.
        /// </summary>
        [Browsable(false)]
        public ILancerAnalysisParameters AnalysisParameters
        {
            set {
                rendererMF.AnalysisParameters =  value;

                // Markers come from the same analysis parameters.
                Markers = value.Markers;
            }
        }

        /// <summary>
        /// Handles the FrequencyAxis Measurement Parameters ValueChanged event
        /// </summary>
        /// <param name="sender">The object on which the event occured</param>
        /// <param name="e">The event arguments</param>
        private void FrequencyAxis_ValueChanged(object sender, EventArgs e)
        {
            // The view is centered on the offset and spans the scale. Example: offset 1 GHz and
            // scale 100 MHz give XMin 950 MHz and XMax 1.05 GHz.
            double halfFrequencyScale = parameters.FrequencyScale.Value / 2.0;
            double frequencyOffset = parameters.FrequencyOffset.Value;

            XMin = frequencyOffset - halfFrequencyScale;
            XMax = frequencyOffset + halfFrequencyScale;

            UpdateTransform();
            Refresh();
        }

        /// <summary>
        /// Handles the VerticalAxis Measurement Parameters ValueChanged event
        /// </summary>
        /// <param name="sender">The object on which the event occured</param>
        /// <param name="e">The event arguments</param>
        private void VerticalAxis_ValueChanged(object sender, EventArgs e)
        {
            // Top of graph becomes the Y maximum and bottom the Y minimum; the transform is
            // rebuilt before repainting so renderers map with the new limits.
            YMax = parameters.TopOfGraph.Value;
            YMin = parameters.BottomOfGraph.Value;

            UpdateTransform();
            Refresh();
        }

        private void SupportsDensity_ValueChanged(object sender, EventArgs e)
        {
            if (parameters == null)
            {
                return;
            }

            // Both the separator and the item follow the density support flag.
            bool supportsDPx = parameters.SupportsDensity.Value;
            tssDPxItems.Visible = supportsDPx;
            tsmiTriggerOnThis.Visible = supportsDPx;
        }

        private void SupportsStitching_ValueChanged(object sender, EventArgs e)
        {
            if (parameters == null)
            {
                return;
            }

            bool supportsStitching = parameters.SupportsStitching.Value;
            rendererMF.Enabled = supportsStitching;
        }

        private void cms_Opening(object sender, CancelEventArgs e)
        {
            // Opening the menu before Results has been set leaves the item disabled, since
            // there is no matrix to read yet.
            tsmiTriggerOnThis.Enabled = results != null && results.DPSAMatrix.DensityMode && logUnits;
        }


        private void tsmiTriggerOnThis_Click(object sender, EventArgs e)
        {
            // The item is enabled only when results is set (see cms_Opening), which lets results
            // be read here without its own check.
            if (parameters != null)
            {
                Point mousePressPoint = MousePressLocation;

                // World frequency and amplitude at the mouse press, each then snapped by the
                // matrix quantizers.
                double f = transform.MapClientXToWorldX(mousePressPoint.X);
                double a = transform.MapClientYToWorldY(mousePressPoint.Y);

                // Frequency in the center of the small region
                f = results.DPSAMatrix.QuantizeFrequency(f);

                // Amplitude in the center of the small region
                a = results.DPSAMatrix.QuantizeAmplitude(a);

                // The point one twentieth of the client width to the right; integer division gives
                // 50 pixels for width 1000, or 49 for width 999.
                double smallFreqSize = transform.MapClientXToWorldX(mousePressPoint.X + ClientRectangle.Width / 20);

                // Smallish region of interest = 5% width
                double smallRoiFreqSize = results.DPSAMatrix.QuantizeFrequency(smallFreqSize) - f;

                double tallAmplSize = transform.MapClientYToWorldY(mousePressPoint.Y - ClientRectangle.Height / 20);

                // Tallish region of interest = 5% height
                double tallRoiAmplSize = results.DPSAMatrix.QuantizeAmplitude(tallAmplSize) - a;

                // After the region is written, the trigger is switched to DPx density on the RF
                // input, comparing higher, with free run off and only triggered frames shown.
                ITriggerSettings s = parameters.SourceSettings.TriggerSettings;

                s.DPxDensityFrequencySetting.Value = f;
                s.DPxDensityFrequencyToleranceSetting.Value = smallRoiFreqSize;
                s.DPxDensityAmplitudeSetting.Value = a;
                s.DPxDensityAmplitudeToleranceSetting.Value = tallRoiAmplSize;

                // Get the total density, summed over the ROI rectangle, then apply it to the trigger level

                double regionDensity = results.DPSAMatrix.GetDensityInRegion(f, smallRoiFreqSize, a, tallRoiAmplSize);
                // The level is 80% of the density now measured in the region, e.g. 50 gives 40.
                s.DPxDensityTriggerLevelSetting.Value = regionDensity * 0.8;
                s.Source.Value = TriggerSource.RFInput;
                s.SelectionSetting.Value = TriggerType.DPxDensity;
                s.DPxDensityThresholdComparisonSetting.Value = TriggerThresholdComparison.Higher;
                s.FreeRunModeSetting.Value = false;
                parameters.ShowOnlyTriggerFrames.Value = true;
            }
        }

        public IFilteredStatusConditions StatusConditions
        {
            set 
            { 
                rendererStatus.StatusConditions = value; 
            }
        }

        /// <summary>
        /// Gets and sets the IntensityColor data
        /// </summary>
        public IEnumParameter<IntensityColor> IntensityColor
        {
            set { rendererBitmap.IntensityColorParameter = value; }
        }

        public override IGraphParameters GraphParameters
        {
            set 
            { 
                rendererGraticule.GraphParameters = value;
                base.GraphParameters = value;
            }
        }

        /// <summary>
        /// Sets the power units
        /// </summary>
        public IEnumParameter<AnalysisPowerUnits> PowerUnits
        {
            set
            {
                rendererBitmap.PowerUnits = value;
                powerUnits = value;
                // The handler recomputes the display units and the log-scale flag from the
                // selected power units.
                helper.Add(powerUnits, delegate(object sender, EventArgs e)
                {
                    AnalysisPowerUnits apu = powerUnits.Value;
                    displayUnits = PowerUnitsFormatHelper.LookupDisplayUnits(apu);
                    logUnits = PowerUnitsFormatHelper.LogScale(apu);
                }, true);
                helper.Initialize();
            }
        }

        #region Context Menu
        private void AppendContextMenu()
        {
            // Click and placement are wired once, from the constructor.
            tsmiTriggerOnThis.Text = "Trigger On This";
            tsmiTriggerOnThis.Click += tsmiTriggerOnThis_Click;

            AddToContextMenu(new ToolStripItem[]{tssDPxItems, tsmiTriggerOnThis});
        }
        #endregion

        /// <summary>
        /// On Trace5 the marker gets an amplitude vertical domain, so it is placed in both
        /// frequency and amplitude; on other traces VDomain is cleared to null.
        /// </summary>
        private class DPSAMarkerRenderer : MarkerRenderer
        {
            public DPSAMarkerRenderer(IMeasurementMarkerParameter marker, IXDomainDescription xDomain) :
                base(marker, xDomain, null) { }

            protected override void UpdateTraceConnection()
            {
                base.UpdateTraceConnection();
                bool twodTrace = (Marker.TraceConnection == TraceSelection.Trace5);
                VDomain = twodTrace ? MarkerX.Amplitude : null;
            }
        }

        private class DPSAMarkerDragActivity : MarkerDragActivity
        {
            /// <summary>
            /// Created on the first Trace5 drag and reused for the rest of this activity: index 0
            /// holds frequency and index 1 amplitude.
            /// </summary>
            private MarkerXValue[] markerXValues;
            public DPSAMarkerDragActivity(Point anchor, CoordinateTransform transform, IMeasurementMarkerParameter marker, IXDomainDescription xDomain, EventHandler finished)
                : base(anchor, transform, marker, xDomain, finished)
            { }

            protected override void DragMarker(Point point)
            {
                if (marker.TraceConnection == TraceSelection.Trace5)
                {
                    if (markerXValues == null)
                    {
                        markerXValues = new MarkerXValue[2];
                        markerXValues[0] = new MarkerXValue(MarkerX.Frequency);
                        markerXValues[1] = new MarkerXValue(MarkerX.Amplitude);
                    }
                    // Both values are set in one SetXValues call inside a transaction scope that
                    // ends when the scope is disposed.
                    using (ITransaction transactionSet = RSASystem.System.ISDB.BeginTransaction())
                    {
                        double f = transform.MapClientXToWorldX(point.X);
                        markerXValues[0].XValue = f;
                        double g = transform.MapClientYToWorldY(point.Y);
                        markerXValues[1].XValue = g;
                        marker.SetXValues(SearchMode.Maximum, markerXValues);
                    }
                }
                else
                {
                    // Other traces use the base drag behavior.
                    base.DragMarker(point);
                }

            }
        }
    }
}
