/*
 * Draws one measurement marker on a graph, together with its text readouts. Draw maps the marker's
 * domain values to client coordinates. It draws a square or a diamond at that spot, or an edge
 * arrow when the point is outside the plot rectangle, and remembers that spot in anchor for
 * MeasureProximity. When the readout is enabled, it also draws a text box with the marker's value
 * and its domain positions, plus a second box for delta markers. Marker, mode and redactor events
 * only request a redraw. The pens and brushes are rebuilt in UpdateColors from the current palette
 * and released in CleanupGraphicsResources.
 */
using System;
using System.Drawing;
using Zalrotor.RF.RSA.Shared;
using System.Drawing.Drawing2D;

namespace Zalrotor.RF.RSA.HI
{
    public class MarkerRenderer : Renderer
    {
        /// <summary>
        /// Optional. When it is null the readout is shown without regard to the ShowMarkerReadout
        /// setting.
        /// </summary>
        private IGraphParameters graphParameters;
        private IMeasurementMarkerParameter marker;

        private Pen penActiveForeground;
        private Pen penActiveBackground;

        private Brush brushActiveForeground;
        private Brush brushActiveBackground;

        private Pen penInactiveForeground;
        private Pen penInactiveBackground;

        private Brush brushInactiveForeground;
        private Brush brushInactiveBackground;

        private Font font = new Font("Arial", 8.0f);

        // Anchor is in client coordinates.
        private Point anchor = new Point(0, 0);

        /// <summary>
        /// Domains that give the marker's horizontal and vertical world positions. Either one may
        /// be null, and MapPoint and the readout treat null differently.
        /// </summary>
        private IXDomainDescription hDomain;
        private IXDomainDescription vDomain;

        /// <summary>
        /// Decides whether readout values are replaced with asterisks; its changes trigger a
        /// redraw.
        /// </summary>
        private Redactor redactor = new Redactor();

        public MarkerRenderer(IMeasurementMarkerParameter marker, IXDomainDescription domainForHorizontal, IXDomainDescription domainForVertical)
        {
            this.marker = marker;
            hDomain = domainForHorizontal;
            vDomain = domainForVertical;

            // Each marker event only needs a redraw, except the trace-connection change, which
            // also calls UpdateTraceConnection.
            NotifyHelper.Add(marker, "XValueChanged",
                new EventHandler(marker_XValueChanged));
            NotifyHelper.Add(marker, "ActiveChanged",
                new EventHandler(marker_ActiveChanged));
            NotifyHelper.Add(marker, "EnabledChanged",
                new EventHandler(marker_EnabledChanged));
            NotifyHelper.Add(marker, "TraceConnectionChanged",
                new EventHandler(marker_TraceConnectionChanged), true);
            NotifyHelper.Add(marker, "TraceEnabledChanged",
                new EventHandler(marker_TraceEnabledChanged));
            // Mode is taken from the marker's parent collection, so a mode change on any marker in
            // that collection redraws this one.
            NotifyHelper.Add(marker.ParentCollection.Mode, "ValueChanged",
                new EventHandler(Mode_ValueChanged));
            NotifyHelper.Add(redactor, "SecurityLevelChanged", new EventHandler(redactor_SecurityLevelChanged), true);
            NotifyHelper.Initialize();

            // The font and the redactor are handed to the base class for disposal.
            AddDisposable(font);
            AddDisposable(redactor);
        }

        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            if (this.GlyphEnabled)
            {
                // The anchor is recomputed on every draw, and MeasureProximity uses the last value
                // stored here.
                anchor = this.MapPoint(this.marker, ct);

                // Because this approach requires that we map the point, we have some special cases
                // here to handle points that are out of bounds.

                if (anchor.X < r.Left)
                {
                    // The left and right cases are checked first, so a point that is off a corner
                    // gets a side arrow, not an up or down arrow.
                    anchor.X = r.Left + 2;
                    if (anchor.Y > r.Bottom)
                    {
                        anchor.Y = r.Bottom - 10;
                    }
                    else if (anchor.Y < r.Top)
                    {
                        // When the point is above the plot, the arrows of different markers are
                        // stacked 15 px apart. For example, marker 2 goes at Top + 80.
                        anchor.Y = r.Top + 50 + 15 * marker.MarkerNumber;
                    }

                    DrawLeftArrow(g, r);
                }
                else if (anchor.X > r.Right)
                {
                    // Held 2 px inside the right edge, with the same vertical clamping as the left
                    // case.
                    anchor.X = r.Right - 2;
                    if (anchor.Y > r.Bottom)
                    {
                        anchor.Y = r.Bottom - 10;
                    }
                    else if (anchor.Y < r.Top)
                    {
                        anchor.Y = r.Top + 50 + 15 * marker.MarkerNumber;
                    }

                    DrawRightArrow(g, r);
                }
                else if (anchor.Y > r.Bottom)
                {
                    // Points that are only below or above the plot are held 2 px inside that edge,
                    // and their X is kept.
                    anchor.Y = r.Bottom - 2;
                    DrawDownArrow(g, r);
                }
                else if (anchor.Y < r.Top)
                {
                    anchor.Y = r.Top + 2;
                    DrawUpArrow(g, r);
                }
                else if (marker.Delta)
                {
                    // The diamond is drawn for delta markers that are in bounds; other markers
                    // that are in bounds get a square.
                    DrawDiamond(g, r);
                }
                else
                {
                    DrawSquare(g, r);
                }
            }

            if (this.ReadoutEnabled)
            {
                // Anti-alias the readout font.
                SmoothingMode oldSmoothingMode = g.SmoothingMode;
                // Anti-aliasing is applied only to the readout text, and the caller's mode is
                // restored at the end.
                g.SmoothingMode = SmoothingMode.AntiAlias;

                string s = marker.MarkerLabel + ": ";
                IMeasurementMarkerParameterExtension extension = marker.Extension;
                if (marker.TraceEnabled)
                {
                    // When sensitive data is hidden, the value becomes "******", and the X and
                    // vertical-domain lines below are left out.
                    if (redactor.HideSensitiveInformation)
                    {
                        s += "******";
                    }
                    else
                    {
                        string[] mainReadoutStrings;
                        // Extended results replace the built-in Y value only when the extension
                        // says so and a selection exists.
                        if (extension != null && extension.IgnoreBuiltinResults && extension.SelectedExtendedResults != null)
                        {
                            mainReadoutStrings = extension.SelectedExtendedResults.ToString(ExtendedMarkerResultAttribute.Value);
                        }
                        else
                        {
                            mainReadoutStrings = marker.ToStrings(MarkerAttribute.MarkerY);
                        }
                        // The readout uses only the first two strings returned, joined by a space.
                        s += mainReadoutStrings[0] + " " + mainReadoutStrings[1];
                    }                    
                }
                else
                {
                    s += "-Trace Disabled-";
                }
                s += "\n";

                if (!redactor.HideSensitiveInformation)
                {
                    if (hDomain != null)
                    {
                        string[] xReadoutStrings = marker.X[hDomain].ToStrings(MarkerAttribute.MarkerX);
                        s += xReadoutStrings[0] + " " + xReadoutStrings[1] + "\n";
                    }

                    if (vDomain != null)
                    {
                        // Only the vertical-domain strings are checked for null before they are
                        // used.
                        string[] yReadoutStrings = marker.X[vDomain].ToStrings(MarkerAttribute.MarkerX);
                        if (yReadoutStrings != null)
                        {
                            s += yReadoutStrings[0] + " " + yReadoutStrings[1] + "\n";
                        }
                    }
                }

                SizeF stringSize = g.MeasureString(s, font);
                // The main readout box is always anchored at (10,10), and its background fill is
                // sized to the measured text.
                RectangleF stringRectangle = new RectangleF(new PointF(10, 10), stringSize);

                g.FillRectangle(this.brushActiveBackground, stringRectangle);
                g.DrawString(s, font, this.brushActiveForeground, stringRectangle);

                if (marker.Delta)
                {
                    // The delta readout repeats the main readout's layout using the delta
                    // attributes. For extended results it also needs SupportsDelta to be true.
                    s = "Δ" + marker.MarkerLabel + ": ";
                    if (marker.TraceEnabled)
                    {
                        if (redactor.HideSensitiveInformation)
                        {
                            s += "******";
                        }
                        else
                        {
                            string[] deltaReadoutStrings;
                            if (extension != null && extension.IgnoreBuiltinResults && extension.SelectedExtendedResults != null && extension.SelectedExtendedResults.SupportsDelta)
                            {
                                deltaReadoutStrings = extension.SelectedExtendedResults.ToString(ExtendedMarkerResultAttribute.DeltaValue);
                            }
                            else
                            {
                                deltaReadoutStrings = marker.ToStrings(MarkerAttribute.MarkerDeltaY);
                            }
                            s += deltaReadoutStrings[0] + " " + deltaReadoutStrings[1];
                        }                        
                    }
                    else
                    {
                        s += "-Trace Disabled-";
                    }
                    s += "\n";

                    if (!redactor.HideSensitiveInformation)
                    {
                        if (hDomain != null)
                        {
                            string[] xReadoutStrings = marker.X[hDomain].ToStrings(MarkerAttribute.MarkerDeltaX);
                            s += xReadoutStrings[0] + " " + xReadoutStrings[1] + "\n";
                        }

                        if (vDomain != null)
                        {
                            string[] yReadoutStrings = marker.X[vDomain].ToStrings(MarkerAttribute.MarkerDeltaX);
                            if (yReadoutStrings != null)
                            {
                                s += yReadoutStrings[0] + " " + yReadoutStrings[1] + "\n";
                            }
                        }
                    }

                    SizeF deltaStringSize = g.MeasureString(s, font);
                    // The delta box is placed 110 px in from the right side of the rectangle,
                    // measured by its width.
                    RectangleF deltaStringRectangle = new RectangleF(new PointF(r.Width - 110, 10), deltaStringSize);
                    g.FillRectangle(this.brushActiveBackground, deltaStringRectangle);
                    g.DrawString(s, font, this.brushActiveForeground, deltaStringRectangle);
                }

                // Restore old smoothing mode.
                g.SmoothingMode = oldSmoothingMode;
            }
        }

        public override RenderingPlaneType RenderingPlane
        {
            get
            {
                return RenderingPlaneType.Readout;
            }
        }

        protected override void UpdateColors()
        {
            base.UpdateColors();

            Color f = this.CurrentPalette.Foreground;
            Color b = this.CurrentPalette.Background;

            this.penActiveForeground = new Pen(f);
            // Backgrounds use alpha 160, so they are partly transparent in both the active and the
            // inactive state; the background pens are 3 px wide so they show as an outline around
            // the 1 px foreground.
            this.penActiveBackground = new Pen(Color.FromArgb(160, b), 3.0f);

            this.brushActiveForeground = new SolidBrush(f);
            this.brushActiveBackground = new SolidBrush(Color.FromArgb(160, b));

            // Inactive foreground resources are the palette foreground at alpha 160, which dims
            // inactive markers.
            this.penInactiveForeground = new Pen(Color.FromArgb(160, f), 1.0f);
            this.penInactiveBackground = new Pen(Color.FromArgb(160, b), 3.0f);

            this.brushInactiveForeground = new SolidBrush(Color.FromArgb(160, f));
            this.brushInactiveBackground = new SolidBrush(Color.FromArgb(160, b));
        }

        protected override void CleanupGraphicsResources()
        {
            base.CleanupGraphicsResources();

            // Each of the eight resources created in UpdateColors is released here.
            DisposeObject(ref penActiveForeground);
            DisposeObject(ref penActiveBackground);
            DisposeObject(ref brushActiveForeground);
            DisposeObject(ref brushActiveBackground);
            DisposeObject(ref penInactiveForeground);
            DisposeObject(ref penInactiveBackground);
            DisposeObject(ref brushInactiveForeground);
            DisposeObject(ref brushInactiveBackground);
        }

        public int MeasureProximity(int x, int y)
        {
            if (!this.GlyphEnabled)
            {
                // A marker without a glyph reports the largest distance, so it never comes out as
                // nearest.
                return int.MaxValue;
            }

            int xp = Math.Abs(x - anchor.X);
            int yp = Math.Abs(y - anchor.Y);

            // The distance is the larger of the horizontal and vertical offsets from the last
            // drawn anchor. For example, a click 3 px right of and 7 px below the anchor gives 7.
            return Math.Max(xp, yp);
        }

        public IMeasurementMarkerParameter Marker
        {
            get
            {
                return marker;
            }
        }

        public IGraphParameters GraphParameters
        {
            set {
                graphParameters = value;
                // The readout setting is watched only when a non-null value is assigned.
                if (graphParameters != null)
                {
                    NotifyHelper.Add(graphParameters.ShowMarkerReadout,
                        new EventHandler(this.MarkerReadout_ValueChanged));
                    NotifyHelper.Initialize();
                }
            }
        }

        protected bool GlyphEnabled
        {
            get
            {
                // The glyph needs an enabled marker on an enabled trace, and it is drawn whether
                // or not the marker is active.
                return marker != null && marker.Enabled && marker.TraceEnabled;
            }
        }

        protected virtual bool ReadoutEnabled
        {
            get
            {
                // Unlike the glyph, the readout also needs the marker to be active.
                return marker != null && marker.Enabled && marker.Active &&
                    (graphParameters == null || graphParameters.ShowMarkerReadout.Value);
            }
        }

        protected IXDomainDescription VDomain
        {
            set
            {
                vDomain = value;
            }
        }

        protected virtual Point MapPoint(IMeasurementMarkerParameter marker, CoordinateTransform ct)
        {
            double x, y;

            // With no vertical domain, the marker's waveform maximum is used as the world Y.
            if (vDomain == null)
            {
                WaveformValue waveform;
                marker.GetValue(out waveform);
                y = waveform.yMaximum;
            }
            else
            {
                y = marker.X[vDomain].XValue;
            }

            if (hDomain == null)
            {
                // With no horizontal domain, the world X is fixed at 0.
                x = 0.0;
            }
            else
            {
                x = marker.X[hDomain].XValue;
            }

            // World values become client coordinates through the caller's transform, so the result
            // can lie outside the plot, and Draw clamps it there.
            return ct.MapWorldToClientCoordinates(x, y);
        }

        protected virtual void UpdateTraceConnection()
        {
            // no-op
        }

        private void DrawUpArrow(Graphics g, Rectangle r)
        {
            // Each arrow is a triangle whose tip is at the clamped anchor, with a 6 px base
            // opening away from the tip.
            Point[] points = new Point[] {
                new Point(anchor.X,     anchor.Y    ),
                new Point(anchor.X - 6, anchor.Y + 6),
                new Point(anchor.X + 6, anchor.Y + 6)
            };

            DrawMarkerShape(g, points);
            // The label offsets differ for each shape so that the label sits beside the glyph
            // rather than on top of it.
            DrawLabel(anchor.X - 9, anchor.Y + 8, this.BrushForeground, g, r);
        }

        private void DrawRightArrow(Graphics g, Rectangle r)
        {
            Point[] points = new Point[] {
                new Point(anchor.X,     anchor.Y    ),
                new Point(anchor.X - 6, anchor.Y + 6),
                new Point(anchor.X - 6, anchor.Y - 6)
            };

            DrawMarkerShape(g, points);
            DrawLabel(anchor.X - 26, anchor.Y - 6, this.BrushForeground, g, r);
        }

        private void DrawDownArrow(Graphics g, Rectangle r)
        {
            Point[] points = new Point[] {
                new Point(anchor.X,     anchor.Y    ),
                new Point(anchor.X - 6, anchor.Y - 6),
                new Point(anchor.X + 6, anchor.Y - 6)
            };

            DrawMarkerShape(g, points);
            DrawLabel(anchor.X - 9, anchor.Y - 20, this.BrushForeground, g, r);
        }

        private void DrawLeftArrow(Graphics g, Rectangle r)
        {
            Point[] points = new Point[] {
                new Point(anchor.X,     anchor.Y    ),
                new Point(anchor.X + 6, anchor.Y - 6),
                new Point(anchor.X + 6, anchor.Y + 6)
            };

            DrawMarkerShape(g, points);
            DrawLabel(anchor.X + 8, anchor.Y - 6, this.BrushForeground, g, r);
        }

        private void DrawDiamond(Graphics g, Rectangle r)
        {
            Point[] points = new Point[] {
                new Point(anchor.X,     anchor.Y + 6),
                new Point(anchor.X - 6, anchor.Y    ),
                new Point(anchor.X,     anchor.Y - 6),
                new Point(anchor.X + 6, anchor.Y    )
            };

            DrawMarkerShape(g, points);
            DrawLabel(anchor.X - 8, anchor.Y - 20, this.BrushForeground, g, r);
        }

        private void DrawSquare(Graphics g, Rectangle r)
        {
            Point[] points = new Point[] {
                new Point(anchor.X - 5, anchor.Y - 5),
                new Point(anchor.X + 5, anchor.Y - 5),
                new Point(anchor.X + 5, anchor.Y + 5),
                new Point(anchor.X - 5, anchor.Y + 5)
            };

            DrawMarkerShape(g, points);
            DrawLabel(anchor.X - 9, anchor.Y - 20, this.BrushForeground, g, r);
        }

        private void DrawMarkerShape(Graphics g, Point[] points)
        {
            // The wider translucent background outline is drawn first, and the thin foreground
            // line is drawn over it.
            g.DrawPolygon(this.PenBackground, points);
            g.DrawPolygon(this.PenForeground, points);
        }

        private void DrawLabel(int x, int y, Brush b, Graphics g, Rectangle r)
        {
            // Anti-alias the markerlabel font.
            SmoothingMode oldSmoothingMode = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            PointF location;
            // A label at or above the top edge would land under the readout box, so it is moved 26
            // px down.
            if (y > r.Top)
            {
                location = new PointF(x, y);
            }
            else
            {
                location = new PointF(x, y + 26);    // Adding additional value from the readout to
                                                    // make up for the height of the upper readout box.
            }
            SizeF stringSize = g.MeasureString(marker.MarkerLabel, font);
            RectangleF stringRectangle = new RectangleF(location, stringSize);
            // The fill is truncated to whole pixels, and the text is drawn at the unrounded
            // location.
            Rectangle fillRect = Rectangle.Truncate(stringRectangle);

            g.FillRectangle(this.BrushBackground, fillRect);
            g.DrawString(marker.MarkerLabel, font, this.BrushForeground, location);

            // Restore old smoothing mode.
            g.SmoothingMode = oldSmoothingMode;
        }

        #region EventHandlers

        private void marker_XValueChanged(object sender, EventArgs e)
        {
            RequestRedraw();
        }

        private void marker_ActiveChanged(object sender, EventArgs e)
        {
            RequestRedraw();
        }

        private void marker_EnabledChanged(object sender, EventArgs e)
        {
            RequestRedraw();
        }

        private void MarkerReadout_ValueChanged(object sender, EventArgs e)
        {
            RequestRedraw();
        }

        private void marker_TraceConnectionChanged(object sender, EventArgs e)
        {
            // The subclass hook runs before the redraw is requested, so the new trace connection
            // is in place when the marker is drawn.
            this.UpdateTraceConnection();
            RequestRedraw();
        }

        private void marker_TraceEnabledChanged(object sender, EventArgs e)
        {
            RequestRedraw();
        }

        private void Mode_ValueChanged(object sender, EventArgs e)
        {
            RequestRedraw();
        }

        private void redactor_SecurityLevelChanged(object sender, EventArgs e)
        {
            RequestRedraw();
        }

        #endregion EventHandlers

        #region Dynamic Brushes

        // Dynamic graphic resources. Return an inactive or an active resource from these
        // getters depending on whether the marker is active.
        private Pen PenForeground
        {
            get
            {
                // Each of these four getters picks the active or the inactive resource from
                // marker.Active, so a marker's look follows its active state on the next draw.
                if (this.Active)
                {
                    return this.penActiveForeground;
                }

                return this.penInactiveForeground;
            }
        }

        private Pen PenBackground
        {
            get
            {
                if (this.Active)
                {
                    return this.penActiveBackground;
                }

                return this.penInactiveBackground;
            }
        }

        private Brush BrushForeground
        {
            get
            {
                if (this.Active)
                {
                    return this.brushActiveForeground;
                }

                return this.brushInactiveForeground;
            }
        }

        private Brush BrushBackground
        {
            get
            {
                if (this.Active)
                {
                    return this.brushActiveBackground;
                }

                return this.brushInactiveBackground;
            }
        }

        private bool Active
        {
            get
            {
                return marker != null && marker.Active;
            }
        }
        #endregion Dynamic Brushes
    }
}
