/*
 * Draws a spectrogram and routes mouse drags to one of three activities: a measurement-frequency
 * activity, a two-value marker drag, or a vertical axis-window drag, each of which writes changes
 * inside ISDB transactions. The Parameters setter wires the spectrogram and selection renderers to
 * the parameters, links the horizontal, vertical and frequency windows, and registers change
 * handlers through the notify helper. Results supplies the trace that the renderer, the marker
 * drag and the line mapping all read. Parameters and Results are expected to be set before any
 * drag begins, because the drag activities and MapDisplayLineToSpectrogramLine use them directly.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class SpectrogramPlot : Zalrotor.RF.RSA.HI.Plot, IMapSpectrogramLine
    {
        #region - Fields -

        /// <summary>
        /// Set through Parameters; the axis drag activity later writes its vertical pivot, scale
        /// and offset.
        /// </summary>
        private ISpectrogramParameters parameters;

        /// <summary>
        /// Holds the last non-null results; the marker drag and MapDisplayLineToSpectrogramLine
        /// read its trace, so Results must be set before either runs.
        /// </summary>
        private ISpectrogramResults results;

        /// <summary>
        /// Created in the constructor rather than as a field initializer, because it takes this
        /// plot as an argument.
        /// </summary>
        private SpectrogramSelectedLineRenderer selectionRenderer;

        /// <summary>
        /// Draws the trace data and owns the row-to-line mapping; it is registered as a trace
        /// renderer, not through AddRenderer.
        /// </summary>
        private SpectrogramRenderer spectrogramRenderer = new SpectrogramRenderer();

        /// <summary>
        /// Besides drawing, this renderer gets the first claim on select drags in
        /// DetermineSelectDragActivity.
        /// </summary>
        private MeasurementFrequencyRenderer rendererMF = new MeasurementFrequencyRenderer();

        private StatusRenderer statusRenderer = new StatusRenderer();

        /// <summary>
        /// Holds the ISDB change subscriptions made in the Parameters setter and is disposed with
        /// the plot.
        /// </summary>
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        #endregion

        #region - Special Members -

        public SpectrogramPlot()
        {
            // The spectrogram renderer joins TraceRenderers, which the Parameters setter
            // subscribes later; the other three renderers are added directly.
            TraceRenderers.Add(spectrogramRenderer);

            selectionRenderer = new SpectrogramSelectedLineRenderer(this);

            AddRenderer(selectionRenderer);
            AddRenderer(rendererMF);
            AddRenderer(statusRenderer);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the subscriptions only on explicit disposal, while the helper is still
                // a usable managed object.
                helper.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // A minimized or zero-size control has an empty client rectangle, and in that case the
            // bitmap keeps its old size.
            if (!ClientRectangle.IsEmpty)
            {
                // Update the renderer to match the new rectangle
                spectrogramRenderer.ResizeBitmap(ClientRectangle.Width, ClientRectangle.Height);    
            }
        }

        #region - Methods -

        public override string MeasurementId
        {
            get { return "spectrogram";}
        }

        public override IXDomainDescription XDomain
        {
            // Markers on this plot use frequency as their X domain, although a marker drag also
            // sets a time value.
            get { return MarkerX.Frequency; }
        }

        protected override IDragActivity DetermineSelectDragActivity(System.Drawing.Point point)
        {
            // If the measurement-frequency renderer returns an activity for the press point, it
            // wins; only a null result falls back to the base plot.
            IDragActivity activity = rendererMF.GetDragActivity(point, transform, ClientRectangle);

            if (activity != null)
            {
                return activity;
            }
            return base.DetermineSelectDragActivity(point);
        }

        public override MarkerRenderer CreateMarkerRenderer(IMeasurementMarkerParameter mmp, IXDomainDescription xDomain)
        {
            // The xDomain argument is ignored, and the marker renderer takes this plot as its line
            // mapping.
            return new SpectrogramMarkerRenderer(mmp, this);
        }

        protected override IDragActivity CreateMarkerDragActivity(System.Drawing.Point anchor, CoordinateTransform transform, IMeasurementMarkerParameter marker, EventHandler finished)
        {
            // Passes the plot's current results, and the plot itself as the mapping, so the drag
            // can turn a Y position into a time offset.
            return new SpectrogramMarkerDragActivity(anchor, transform, marker, finished, XDomain, results, this);
        }

        protected override IDragActivity CreateAxisWindowDragActivity(System.Drawing.Point point, System.Drawing.Size size, IAxisWindow xAxisWindow, IAxisWindow yAxisWindow, DragMode mode)
        {
            return new SpectrogramAxisWindowDragActivity(point, size, xAxisWindow, yAxisWindow, mode, this, parameters);
        }

        /// <summary>
        /// Moves a marker in two dimensions: pointer X becomes a frequency, and pointer Y selects a
        /// spectrogram line whose mid-line time, relative to the trace reference timestamp, becomes
        /// the time value.
        /// </summary>
        protected class SpectrogramMarkerDragActivity : MarkerDragActivity
        {
            private ISpectrogramResults results;
            private IMapSpectrogramLine mapping;

            /// <summary>
            /// Built lazily on the first move and reused for every later move; index 0 holds
            /// frequency and index 1 holds time.
            /// </summary>
            private Zalrotor.RF.RSA.Shared.MarkerXValue[] markerXValues;

            public SpectrogramMarkerDragActivity(System.Drawing.Point anchor, CoordinateTransform transform, IMeasurementMarkerParameter marker, EventHandler finished, IXDomainDescription xDomain, ISpectrogramResults results, IMapSpectrogramLine mapping)
                : base(anchor, transform, marker, xDomain, finished)
            {
                this.results = results;
                this.mapping = mapping;
            }

            protected override void DragMarker(System.Drawing.Point point)
            {
                long spectrogramLine;
                SpectrogramLine line;

                if (markerXValues == null)
                {
                    markerXValues = new MarkerXValue[2];
                    markerXValues[0] = new MarkerXValue(MarkerX.Frequency);
                    markerXValues[1] = new MarkerXValue(MarkerX.Time);
                }

                // Both X values are computed and set on the marker within one transaction.
                using (RSASystem.System.ISDB.BeginTransaction())
                {
                    double frequency = transform.MapClientXToWorldX(point.X);
                    markerXValues[0].XValue = (double)frequency;

                    spectrogramLine = mapping.MapDisplayLineToSpectrogramLine(point.Y);

                    // A negative line is forced to 0 before the trace lookup.
                    if (spectrogramLine < 0)
                    {
                        spectrogramLine = 0;
                    }

                    line = results.Trace.GetLine(spectrogramLine);

                    // GetLine can return null; then only the time value is marked invalid, and the
                    // frequency value still applies.
                    if (line != null)
                    {
                        var timestamp = results.Trace.ReferenceTimestamp;
                        var deltaTime = TimeStamp.Difference(line.MidLineTimestamp, timestamp);
                        markerXValues[1].XValue = (double)deltaTime;
                    }
                    else
                    {
                        markerXValues[1].Valid = false;
                    }

                    marker.SetXValues(SearchMode.None, markerXValues); // ignore any search mode for this type of marker
                }
            }
        }

        /// <summary>
        /// Drags the vertical zoom window, changing its scale or offset live during the drag, then
        /// copies the final value into the spectrogram parameters on release.
        /// </summary>
        protected class SpectrogramAxisWindowDragActivity : AxisWindowDragActivity
        {
            private IMapSpectrogramLine mapping;
            private ISpectrogramParameters parameters;

            public SpectrogramAxisWindowDragActivity(System.Drawing.Point point, System.Drawing.Size size, IAxisWindow xAxisWindow, IAxisWindow yAxisWindow, DragMode mode, IMapSpectrogramLine mapping, ISpectrogramParameters parameters)
                : base(point, size, xAxisWindow, yAxisWindow, mode)
            {
                this.mapping = mapping;
                this.parameters = parameters;
            }

            public override void BeginDrag()
            {
                base.BeginDrag();
                // Zooming pivots on the row where the drag began; EndDrag converts this row into a
                // spectrogram line.
                yAxisWindow.PivotPosition = AnchorY;
            }

            protected override void DragY(int y)
            {
                // Flips Y so it grows upward from the bottom: with a height of 200, a client Y of
                // 50 becomes 150.
                y = size.Height - y;
                // Dragging downward makes dy positive; yPrevious advances only when a step is
                // applied, so small zoom movements build up until they reach a whole step.
                int dy = yPrevious - y;

                switch (mode)
                {
                    case DragMode.CFPan:
                    case DragMode.Pan:
                        if (dy != 0)
                        {
                            using (RSASystem.System.ISDB.BeginTransaction())
                            {
                                // Pan adds each pixel of movement straight to the offset.
                                yAxisWindow.Offset.Value += dy;
                            }
                            yPrevious = y;
                        }
                        break;
                    case DragMode.Zoom:
                    case DragMode.SpanZoom:
                        // A full-height drag gives 20 scale steps: with a height of 200, dy = 25
                        // gives (int)2.5 = 2, while dy = 9 gives 0, so nothing changes yet.
                        int dScale = (int)(20.0 * dy / size.Height);
                        if (dScale != 0)
                        {
                            using (RSASystem.System.ISDB.BeginTransaction())
                            {
                                // Dragging downward lowers the scale value.
                                yAxisWindow.Scale.Value -= dScale;
                            }
                            yPrevious = y;
                        }
                        break;
                }
            }

            public override void EndDrag()
            {
                base.EndDrag();

                // Commits the drag in a single transaction: zoom stores the pivot line and scale,
                // and pan stores the offset.
                using (RSASystem.System.ISDB.BeginTransaction())
                {
                    switch (mode)
                    {
                        case DragMode.Zoom:
                        case DragMode.SpanZoom:
                            // The pivot row is rounded, mapped to a spectrogram line, clipped to
                            // the trace's line range, and then flagged as valid.
                            parameters.VerticalPivotLine = mapping.MapDisplayLineToSpectrogramLine(RSAMath.RoundInt(yAxisWindow.PivotPosition));
                            parameters.VerticalPivotLineValid = true;
                            parameters.VerticalScale.ValueDecimal = parameters.VerticalZoomWindow.Scale.ValueDecimal;
                            break;
                        case DragMode.CFPan:
                        case DragMode.Pan:
                            parameters.VerticalOffset.ValueDecimal = parameters.VerticalZoomWindow.Offset.ValueDecimal;
                            break;
                    }
                }
            }
        }

        #endregion

        #region - Properties -

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ISpectrogramParameters Parameters
        {
            get { return parameters; }
            // The value is dereferenced immediately, so it must not be null.
            set
            {
                parameters = value;

                spectrogramRenderer.Parameters = value;
                spectrogramRenderer.TraceParameters = value.Traces.Trace;
                TraceRenderers.Subscribe();

                selectionRenderer.Parameters = value;

                // Link our renderer to the same X and Y axes as the Plot.
                // We link from the parameters object instead of directly to the UI plot
                // so that we can udpate a remote display through ISDB.ForceUpdate.
                HorizontalWindow = parameters.HorizontalAxisWindow;
                VerticalWindow = parameters.VerticalZoomWindow;
                FrequencyWindow = parameters.FrequencyAxisWindow;

                // A change to either the frequency offset or the frequency scale recomputes the X
                // range through the same handler.
                helper.Add(parameters.FrequencyOffset, FrequencyAxis_ValueChanged, true);
                helper.Add(parameters.FrequencyScale, FrequencyAxis_ValueChanged, true);

                // Changes to the vertical zoom window only trigger a repaint.
                helper.Add(parameters.VerticalZoomWindow.Scale, VerticalZoomWindowScaleOffsetChanged, false);
                helper.Add(parameters.VerticalZoomWindow.Offset, VerticalZoomWindowScaleOffsetChanged, false);

                // Runs after all four registrations.
                helper.Initialize();

                GraphParameters = value.Graph;
            }
        }

        public ILancerAnalysisParameters AnalysisParameters
        {
            set
            {
                rendererMF.AnalysisParameters = value;
                //Markers needed to be handled this way because we cannot let spectrogram be informed of each marker change.
                //This is due to we want to control when to render the new marker position to the spectrogram data.
                this.Markers = value.Markers;
            }
        }

        public IGlobalHIParameters GlobalHIParameters
        {
            set
            {
                spectrogramRenderer.GlobalHIParameters = value;
            }
        }

        public ISpectrogramResults Results
        {
            set
            {
                // A null value is ignored, and the previous results stay in place.
                if (value == null)
                {
                    return;
                }

                results = value;

                spectrogramRenderer.Result = value.Trace;
            }
        }

        private void FrequencyAxis_ValueChanged(object sender, EventArgs e)
        {
            // The frequency offset is the centre and the frequency scale is the full span: a
            // centre of 1e9 and a scale of 2e6 give XMin 999e6 and XMax 1001e6.
            double halfspan = ((double)parameters.FrequencyScale.Value) / 2;
            double center = parameters.FrequencyOffset.Value;

            XMin = center - (halfspan);
            XMax = center + (halfspan);

            // The transform is updated before the refresh, so the repaint uses the new X range.
            UpdateTransform();
            Refresh();
        }

        private void VerticalZoomWindowScaleOffsetChanged(object sender, EventArgs e)
        {
            Refresh();
        }

        public Zalrotor.RF.RSA.Shared.IFilteredStatusConditions StatusConditions
        {
            set
            {
                statusRenderer.StatusConditions = value;
            }
        }

        #endregion

        #region IMapSpectrogramLine Members

        public int MapSpectrogramLineToDisplayLine(long line)
        {
            // Pure delegation; unlike the reverse mapping, this applies no clipping.
            return spectrogramRenderer.MapSpectrogramLineToDisplayLine(line);
        }

        public long MapDisplayLineToSpectrogramLine(int line)
        {
            // The renderer's raw line for a pixel row is clamped to the trace's first and last
            // line: with a range of 100..400, a raw 50 becomes 100 and 420 becomes 400.
            long result = spectrogramRenderer.MapDisplayLineToSpectrogramLine(line);
            LineRange range = results.Trace.RangeOfLines;
            //clip to the range of lines
            result = Math.Max(result, range.First);
            result = Math.Min(result, range.Last);

            return result;
        }

        #endregion
    }
}
