/*
 * Draws the density measurement region of a bitmap plot as a rectangle with a readout of the
 * density measured inside it, and lets the user drag that region to change it. Parameter and
 * source-setting change handlers copy the region's centre and tolerances into cached fields and
 * request a redraw. Draw maps those fields to client pixels, draws an edge arrow instead when the
 * region lies off the plot, and records the rectangle and readout bounds. GetDragActivity
 * hit-tests against those recorded bounds and returns a nested drag activity. That activity writes
 * new centre and tolerance values straight into the same trigger settings the change handlers
 * watch.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using static Zalrotor.RF.RSA.HI.Plot;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// This class renders the DensityArea rectangle to show where the Density
    /// measurement is taking place.
    /// </summary>
    public class DensityAreaRenderer : Renderer
    {
        #region IDragActivity Implementation

        /// <summary>
        /// Carries one drag gesture on the density region. The constructor fixes which edges, or
        /// the whole region, the gesture moves, along with the grab offsets. BeginDrag opens an
        /// update scope on the source settings, and each ContinueDrag snaps the pointer to the
        /// bitmap's grid and rewrites the centre and tolerance settings. EndDrag closes the scope.
        /// </summary>
        class DensityAreaDragActivity : DragActivityBase, IDragActivity
        {
            // Drag anchoring
            [Flags]
            public enum DensityDragOp
            {
                /// <summary>
                /// Edge flags combine with bitwise OR, so a corner grab carries two bits; Move
                /// stands apart and is never combined with them here. GetDragActivity starts from
                /// None before OR-ing in edge bits.
                /// </summary>
                None = 0,
                AdjustLeft = 1,
                AdjustRight = 2,
                AdjustTop = 4,
                AdjustBottom = 8,
                /// <summary>
                /// Corners are unions of one horizontal and one vertical edge; ContinueDrag lists
                /// them in both the frequency and the amplitude switch, so a corner drag changes
                /// both axes.
                /// </summary>
                AdjustLeftTop = AdjustLeft | AdjustTop,
                AdjustLeftBottom = AdjustLeft | AdjustBottom,
                AdjustRightTop = AdjustRight | AdjustTop,
                AdjustRightBottom = AdjustRight | AdjustBottom,
                Move = 16
            }

            /// <summary>
            /// Picks which switch cases in ContinueDrag apply, and the cursor once in the
            /// constructor.
            /// </summary>
            DensityDragOp            operation = DensityDragOp.Move;          // either Move or Adjust
            IRFInputSourceSettings   sourceSettings;
            /// <summary>
            /// Supplies the frequency and amplitude grid that pointer positions are snapped to.
            /// </summary>
            IDPSABitmapResult        bitmap;
            /// <summary>
            /// Units of the plot's Y axis; the settings hold dBm, so every amplitude written back
            /// is converted from these units.
            /// </summary>
            UnitsType                displayUnits = UnitsType.dBm;
            readonly Cursor          cursor;
            /// <summary>
            /// Grab offsets from GetDragActivity: the snapped centre minus the snapped pointer, in
            /// frequency and display-amplitude units; Move adds them so the grabbed point keeps its
            /// place relative to the centre.
            /// </summary>
            double                   frequencyOffset;
            double                   amplitudeOffset;

            /// <summary>
            /// Holds the IDisposable returned by BeginUpdate between BeginDrag and EndDrag; it is
            /// null outside a drag.
            /// </summary>
            IDisposable              endUpdate;

            public DensityAreaDragActivity(Point anchor, DensityDragOp operation, IRFInputSourceSettings sourceSettings, IDPSABitmapResult bitmap, double frequencyOffset, double amplitudeOffset, UnitsType displayUnits)
                :base(anchor)
            {
                this.operation          = operation;
                this.sourceSettings     = sourceSettings;
                this.bitmap             = bitmap;
                this.frequencyOffset    = frequencyOffset;
                this.amplitudeOffset    = amplitudeOffset;
                this.displayUnits       = displayUnits;

                // A single vertical edge gets the east–west cursor and a single horizontal edge
                // the north–south one. Each corner gets the diagonal that matches it, and Move or
                // any other value gets the four-way cursor.
                switch (operation)
                {
                case DensityDragOp.AdjustLeft:
                case DensityDragOp.AdjustRight:
                    cursor = Cursors.SizeWE;
                    break;
                case DensityDragOp.AdjustTop:
                case DensityDragOp.AdjustBottom:
                    cursor = Cursors.SizeNS;
                    break;
                case DensityDragOp.AdjustLeftTop:
                case DensityDragOp.AdjustRightBottom:
                    cursor = Cursors.SizeNWSE;
                    break;
                case DensityDragOp.AdjustRightTop:
                case DensityDragOp.AdjustLeftBottom:
                    cursor = Cursors.SizeNESW;
                    break;
                case DensityDragOp.Move:
                default:
                    cursor = Cursors.SizeAll;
                    break;
                }
            }

            Cursor IDragActivity.Cursor
            {
                get { return cursor; }
            }

            void IDragActivity.BeginDrag()
            {
                // The scope stays open across every ContinueDrag write until EndDrag disposes it.
                endUpdate = sourceSettings.BeginUpdate();
            }

            void IDragActivity.ContinueDrag(Point point, CoordinateTransform ct)
            {
                UpdateLocation(point);

                // Nothing is written unless the base reports a drag axis enabled; once it does,
                // both switches run and the operation flags alone decide what changes.
                if (XDragEnabled || YDragEnabled)
                {
                    double frequency, lastFrequency, center;

                    // Handle Frequency changes
                    double qLast = bitmap.QuantizeFrequency(ct.MapClientXToWorldX(point.X));
                    // Current centre frequency, compared below with the snapped new centre.
                    double value = sourceSettings.TriggerSettings.DPxDensityFrequencySetting.Value;

                    lastFrequency = frequency = center = 0;

                    switch (operation)
                    {
                    // Move: the new centre is the snapped pointer frequency plus the grab offset.
                    // Example, ignoring snapping: centre 100 MHz grabbed at 95 MHz gives an offset
                    // of 5 MHz, and dragging to 120 MHz sets the centre to 125 MHz.
                    case DensityDragOp.Move:
                        sourceSettings.TriggerSettings.DPxDensityFrequencySetting.Value = qLast + frequencyOffset;
                        break;

                    // Right-edge drags keep the left edge (centre minus tolerance) fixed and put
                    // the other edge at the pointer. The new centre is their snapped midpoint and
                    // the tolerance is its distance from the left edge. Example: centre 100,
                    // tolerance 10 fixes the left edge at 90; a pointer at 130 gives centre 110
                    // and tolerance 20.
                    case DensityDragOp.AdjustRight:
                    case DensityDragOp.AdjustRightTop:
                    case DensityDragOp.AdjustRightBottom:
                        lastFrequency = value - sourceSettings.TriggerSettings.DPxDensityFrequencyToleranceSetting.Value;
                        frequency =  bitmap.QuantizeFrequency(ct.MapClientXToWorldX(point.X));
                        center = bitmap.QuantizeFrequency((lastFrequency + frequency) / 2);

                        // Settings are written only when the snapped centre moves, so pointer
                        // motion within one grid step writes nothing; the tolerance could not
                        // change without it.
                        if (center != value)
                        {
                            sourceSettings.TriggerSettings.DPxDensityFrequencySetting.Value = center;
                            sourceSettings.TriggerSettings.DPxDensityFrequencyToleranceSetting.Value = center - lastFrequency;
                        }
                        break;

                    // Left-edge drags mirror this with the right edge (centre plus tolerance)
                    // fixed. Example: centre 100, tolerance 10 fixes 110; a pointer at 70 gives
                    // centre 90 and tolerance 20.
                    case DensityDragOp.AdjustLeft:
                    case DensityDragOp.AdjustLeftTop:
                    case DensityDragOp.AdjustLeftBottom:
                        frequency = value + sourceSettings.TriggerSettings.DPxDensityFrequencyToleranceSetting.Value;
                        lastFrequency = bitmap.QuantizeFrequency(ct.MapClientXToWorldX(point.X));
                        center = bitmap.QuantizeFrequency((lastFrequency + frequency) / 2);

                        if (center != value)
                        {
                            sourceSettings.TriggerSettings.DPxDensityFrequencySetting.Value = center;
                            sourceSettings.TriggerSettings.DPxDensityFrequencyToleranceSetting.Value = frequency - center;
                        }
                        break;
                    }


                    // Handle Amplitude changes
                    double qAml = bitmap.QuantizeAmplitude(ct.MapClientYToWorldY(point.Y));
                    // Current centre amplitude in display units, comparable with the snapped new
                    // centre, which is also in display units.
                    double aml = AmplitudeConverter.convert(sourceSettings.TriggerSettings.DPxDensityAmplitudeSetting.Value, UnitsType.dBm, displayUnits);
                    double amp, ampc, ampl;

                    amp = ampc = ampl = 0;

                    switch(operation)
                    {
                    // Move: the snapped pointer amplitude plus the grab offset, both in display
                    // units, is converted to dBm for storage.
                    case DensityDragOp.Move:
                        sourceSettings.TriggerSettings.DPxDensityAmplitudeSetting.Value = AmplitudeConverter.convert(qAml + amplitudeOffset, displayUnits, UnitsType.dBm);
                        break;

                    // Top-edge drags keep centre minus tolerance fixed and take the other bound
                    // from the pointer. The two are averaged in dBm, then converted back and
                    // snapped. Example with a dBm display: centre -50, tolerance 5 fixes -55; a
                    // pointer at -30 gives centre -42.5 and tolerance 12.5 before snapping.
                    case DensityDragOp.AdjustTop:
                    case DensityDragOp.AdjustLeftTop:
                    case DensityDragOp.AdjustRightTop:
                        ampl = AmplitudeConverter.convert(sourceSettings.TriggerSettings.DPxDensityAmplitudeSetting.Value - sourceSettings.TriggerSettings.DPxDensityAmplitudeToleranceSetting.Value, UnitsType.dBm, displayUnits);
                        amp = bitmap.QuantizeAmplitude(ct.MapClientYToWorldY(point.Y));
                        ampc = bitmap.QuantizeAmplitude(AmplitudeConverter.convert((ToDbm(amp) + ToDbm(ampl)) / 2, UnitsType.dBm, displayUnits));

                        // As for frequency, nothing is written while the snapped centre equals the
                        // current one.
                        if (ampc != aml)
                        {
                            sourceSettings.TriggerSettings.DPxDensityAmplitudeSetting.Value = AmplitudeConverter.convert(ampc, displayUnits, UnitsType.dBm);
                            // The tolerance is written as a difference of dBm values, like the
                            // centre.
                            sourceSettings.TriggerSettings.DPxDensityAmplitudeToleranceSetting.Value = ToDbm(ampc) - ToDbm(ampl);
                        }

                        break;

                    // Bottom-edge drags keep centre plus tolerance fixed and move the other bound
                    // to the pointer. Example with a dBm display: centre -50, tolerance 5 fixes
                    // -45; a pointer at -65 gives centre -55 and tolerance 10 before snapping.
                    case DensityDragOp.AdjustBottom:
                    case DensityDragOp.AdjustLeftBottom:
                    case DensityDragOp.AdjustRightBottom:
                        amp = AmplitudeConverter.convert(sourceSettings.TriggerSettings.DPxDensityAmplitudeSetting.Value + sourceSettings.TriggerSettings.DPxDensityAmplitudeToleranceSetting.Value, UnitsType.dBm, displayUnits);
                        ampl = bitmap.QuantizeAmplitude(ct.MapClientYToWorldY(point.Y));
                        ampc = bitmap.QuantizeAmplitude(AmplitudeConverter.convert((ToDbm(amp) + ToDbm(ampl)) / 2, UnitsType.dBm, displayUnits));

                        if (ampc != aml)
                        {
                            sourceSettings.TriggerSettings.DPxDensityAmplitudeSetting.Value = AmplitudeConverter.convert(ampc, displayUnits, UnitsType.dBm);
                            sourceSettings.TriggerSettings.DPxDensityAmplitudeToleranceSetting.Value = ToDbm(amp) - ToDbm(ampc);
                        }
                        break;
                    }
                }
            }

            /// <summary>
            /// Converts a display-unit amplitude to dBm, so averages and tolerances are worked out
            /// in the units the settings store.
            /// </summary>
            private double ToDbm(double value)
            {
                return AmplitudeConverter.convert(value, displayUnits, UnitsType.dBm);
            }

            void IDragActivity.EndDrag()
            {
                // The null check makes a second EndDrag, or one without BeginDrag, do nothing.
                if (endUpdate != null)
                {
                    endUpdate.Dispose();
                    endUpdate = null;
                }
            }

            bool IDragActivity.SuspendAnalysisDuringDrag
            {
                get
                {
                    // Reports that analysis need not be suspended while this drag runs.
                    return false;
                }
            }
        }
        #endregion

        private IDPSAParameters                        parameters;
        /// <summary>
        /// Passes the readout text through RedactString; its SecurityLevelChanged event triggers a
        /// redraw.
        /// </summary>
        private Redactor                               redactor = new Redactor();
        private IDPSABitmapResult                      result;
        private Font                                   font = new Font("Arial", 8);
        
        private UnitsType                              displayUnits = UnitsType.dBm;
        /// <summary>
        /// These mirror ShowDensityMeasurement and the trigger state; Draw shows the region when
        /// either is true.
        /// </summary>
        private bool                                   showDensityMeasurement;
        private bool                                   densityTriggerActive;
        private bool                                   valid;                          // Set when the area was drawn; enables hit testing

        // Cached settings
        private IRFInputSourceSettings                 rfSS;
        /// <summary>
        /// Cached region: frequency centre and tolerance, dBm centre and tolerance, and left/right
        /// frequencies and top/bottom amplitudes in display units, all refreshed together by
        /// OnDPxDensitySettingValueChanged.
        /// </summary>
        private double                                 frequency;
        private double                                 deltaF;
        private double                                 amplitude;
        private double                                 deltaA;
        private double                                 frequencyLeft;
        private double                                 frequencyRight;
        private double                                 displayAmplitudeTop;
        private double                                 displayAmplitudeBottom;

        // Display rendering parameters
        int                                            left, right, top, bottom;
        /// <summary>
        /// Client bounds of the readout from the last Draw; a pointer inside it starts a Move.
        /// </summary>
        Rectangle                                      rText;
        /// <summary>
        /// Records on which side the region lay off the plot at the last Draw; GetDragActivity uses
        /// the left and right flags for the grab offset.
        /// </summary>
        bool                                           offscreenTop,  offscreenBottom;
        bool                                           offscreenRight, offscreenLeft;
        /// <summary>
        /// Heights reserved for the side arrow (a 12 px triangle) and the up/down arrow (a 6 px
        /// triangle); the first also serves as the readout's margin.
        /// </summary>
        const int                                      lrArrowGlyphHeight = 14;
        const int                                      udArrowGlyphHeight = 8;

        // Cached pens and brushes
        Pen                                            penForeground;
        /// <summary>
        /// Created in UpdateColors from the palette and disposed in CleanupGraphicsResources; the
        /// background pen and brush use alpha 160, and the background pen is 3 px wide so it rims
        /// the 1 px foreground stroke.
        /// </summary>
        Pen                                            penBackground;
        Brush                                          brushReadout;
        Brush                                          brushBackground;

        // Notify Helpers.
        private IsdbNotifyHelper parametersHelper = new IsdbNotifyHelper();

        /// <summary>
        /// The readout passes through the redactor, so a security level change must redraw it.
        /// </summary>
        public DensityAreaRenderer()
        {
            this.AddDisposable(this.font);
            this.AddDisposable(this.redactor);
            this.NotifyHelper.Add(this.redactor, "SecurityLevelChanged", this.redactor_SecurityLevelChanged, false);
        }

        /// <summary>
        /// Draws the region rectangle, or an arrow at the nearest plot edge when the region is off
        /// the plot, and then the density readout. It records the client edges, off-plot flags and
        /// readout bounds that GetDragActivity hit-tests.
        /// </summary>
        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            // Cleared first so that any early return leaves hit testing disabled.
            valid = false;

            // Do not render when the source settings or the result is null
            if (rfSS == null || result == null)
                return;

            if (result.DensityMode == false)
                return;

            // Do not render when neither the measurement nor the density trigger is active
            if (showDensityMeasurement == false && densityTriggerActive == false)
                return;

            // The DensityArea rectangle..
            int x = ct.MapWorldXToClientX(frequency);

            // From here the region counts as drawn, whichever of the three shapes follows.
            valid = true;

            left = ct.MapWorldXToClientX(frequencyLeft);
            right = ct.MapWorldXToClientX(frequencyRight);
            top = ct.MapWorldYToClientY(displayAmplitudeTop);
            bottom = ct.MapWorldYToClientY(displayAmplitudeBottom);

            int arrowTop = top, arrowBottom = bottom;

            // Off the top when the client Y of the bottom-amplitude edge is above the plot; off
            // the bottom when the top-amplitude edge is below it.
            offscreenTop = bottom < r.Top;
            offscreenBottom = top > r.Bottom;

            bool offscreenVertical = offscreenTop || offscreenBottom;

            // A region is off to a side when it lies wholly beyond it or, if already off
            // vertically, when its midpoint does; the side arrow then takes precedence. Example:
            // with the plot's right at 500 and edges at 480 and 540 off the top, the midpoint 510
            // exceeds 500, so a right arrow is drawn.
            offscreenRight = left > r.Right || (offscreenVertical && (left + right) / 2 > r.Right);
            offscreenLeft = right < r.Left || (offscreenVertical && (left + right) / 2 < r.Left);

            bool offscreenHorizontal = offscreenLeft || offscreenRight;

            if (offscreenHorizontal)
            {
                // The side arrow follows the region's top edge, clamped so its 14 px glyph stays
                // between y 2 and the plot bottom.
                if (arrowTop < 2)
                    arrowTop = 2;
                if (arrowTop > r.Bottom - lrArrowGlyphHeight)
                    arrowTop = r.Bottom - lrArrowGlyphHeight;
                arrowBottom = arrowTop + lrArrowGlyphHeight;


                Point point = new Point(offscreenLeft ? r.Left + 2 : r.Right - 2, arrowTop);
                // k turns the triangle toward its edge: the tip sits 2 px inside the edge and the
                // base 6 px further in, 12 px tall.
                int k = offscreenLeft ? 1 :-1;

                Point[] points = new Point[] {
                    new Point(point.X, point.Y + 6),
                    new Point(point.X + k * 6,  point.Y + 12),
                    new Point(point.X + k * 6,  point.Y),
                };
                DrawArrow(g, points);
            }
            else if (offscreenVertical)
            {
                // Up/down arrows sit 2 px inside the top or 3 px inside the bottom, at the
                // horizontal midpoint, with the tip pointing toward the hidden region.
                if (offscreenTop)
                {
                    arrowTop = r.Top + 2;
                    arrowBottom = arrowTop + udArrowGlyphHeight;
                }
                else
                {
                    arrowBottom = r.Bottom - 3;
                    arrowTop = arrowBottom - udArrowGlyphHeight;
                }
                
                Point point = new Point((left + right) / 2, offscreenTop ? arrowTop : arrowBottom);
                int k = offscreenTop ? 1 : -1;

                Point[] points = new Point[] {
                    new Point(point.X, point.Y),
                    new Point(point.X - 6, point.Y + k * 6),
                    new Point(point.X + 6,  point.Y + k * 6),
                };
                DrawArrow(g, points);
            }
            else
            {
                Rectangle dr = new Rectangle(left, top, right - left, bottom - top);

                // Stroked twice, first wide and translucent in the background colour and then in
                // the foreground, so the outline gets a contrasting rim.
                g.DrawRectangle(penBackground, dr);
                g.DrawRectangle(penForeground, dr);
            }

            // Display readout

            // Turn antialiasing on when possible..
            SmoothingMode smoothingMode = g.SmoothingMode;

            // The saved mode is restored at the end, so Graphics leaves Draw in the smoothing mode
            // it arrived with.
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // Update read out with the result of the analysis
            double density = result.GetDensityInRegion(frequency, deltaF, amplitude, deltaA);
            // Density is measured over the cached centre ± tolerance region, formatted by the
            // result and then redacted.
            string  s = redactor.RedactString(result.FormatDensity(density));

            SizeF ss = g.MeasureString(s, font);

            // Find a place for the readout: ideally the readout goes above the
            // density rectangle.
            //
            // If there's not room for that position, try below.
            //
            // For the left and right extremes, make sure that the string is visible
            // and doesn't extend out of the display area.
            int yText = arrowTop - (int)ss.Height - 2;

            // Text goes first above the arrow or upper edge, and below the lower edge if it would
            // start within 2 px of the top. It is reset to r.Top + 14 if yText + 14 lies above
            // r.Top. If text plus 14 px would pass r.Bottom, it is pulled up to end 14 px above
            // it.
            if (yText < 2)
                yText = arrowBottom + 2;
            if (yText + lrArrowGlyphHeight < r.Top)
                yText = r.Top + lrArrowGlyphHeight;
            if (yText + lrArrowGlyphHeight + (int)ss.Height > r.Bottom)
                yText = r.Bottom - lrArrowGlyphHeight - (int)ss.Height;

            // The text is centred on the centre frequency, shifted 2 px left. If it would start
            // left of the plot it moves to client x 0, and if it would pass the right edge it ends
            // there.
            int xText = x - (int)((ss.Width) / 2) - 2;

            if (xText < r.Left)
                xText = 0;
            else if (xText + (int)ss.Width > r.Right)
                xText = r.Right - (int)ss.Width;

            RectangleF rs = new RectangleF(xText, yText , ss.Width, ss.Height);

            // Rounded out to whole pixels and kept for the Move hit test.
            rText = Rectangle.Ceiling(rs);

            g.FillRectangle(brushBackground, rText);
            g.DrawString(s, font, brushReadout, rText.X, rText.Y);

            g.SmoothingMode = smoothingMode;
        }

        public override RenderingPlaneType RenderingPlane
        {
            get { return RenderingPlaneType.Data;}
        }

        /// <summary>
        /// Rebuilds the pens and brushes from the current palette's foreground and background.
        /// </summary>
        protected override void UpdateColors()
        {
            base.UpdateColors();

            Color fg = CurrentPalette.Foreground;
            Color bg = CurrentPalette.Background;

            penForeground   = new Pen(fg);
            penBackground   = new Pen(Color.FromArgb(160, bg), 3);

            brushReadout    = new SolidBrush(fg);
            brushBackground = new SolidBrush(Color.FromArgb(160, bg));
        }

        protected override void CleanupGraphicsResources()
        {
            base.CleanupGraphicsResources();

            DisposeObject(ref penForeground);
            DisposeObject(ref penBackground);
            DisposeObject(ref brushReadout);
            DisposeObject(ref brushBackground);
        }

        protected override void DoDispose()
        {
            base.DoDispose();

            this.parametersHelper.Dispose();
        }

        /// <summary>
        /// Chooses an operation from where the pointer lies relative to the last drawn shapes, with
        /// a 6 px tolerance, and captures grab offsets. It returns null if nothing was drawn, there
        /// are no source settings, or the pointer is near neither the readout nor an edge.
        /// </summary>
        internal IDragActivity GetDragActivity(Point point, CoordinateTransform transform, Rectangle r)
        {
            if (valid == false || rfSS == null)
                return null;

            // These bands reach 6 px beyond the rectangle; an edge hit needs the pointer within 6
            // px of that edge and inside the other axis's band.
            bool horizontalHit = point.X > left - 6 && point.X < right + 6;
            bool verticalHit   = point.Y > top  - 6 && point.Y < bottom + 6;
            bool insideHit     = rText.Contains(point);
            // rightHit tests the left client edge and leftHit the right one; on a rectangle under
            // 12 px wide both could match, and rightHit wins. bottomHit likewise tests the top
            // edge and wins over topHit.
            bool rightHit      = verticalHit    && Math.Abs(point.X - left) < 6;
            bool leftHit       = verticalHit    && Math.Abs(point.X - right) < 6 && !rightHit;
            bool bottomHit     = horizontalHit  && Math.Abs(point.Y - top) < 6;
            bool topHit        = horizontalHit  && Math.Abs(point.Y - bottom) < 6 && !bottomHit;

            if (insideHit || leftHit || rightHit || bottomHit || topHit)
            {
                DensityAreaDragActivity.DensityDragOp operation = DensityAreaDragActivity.DensityDragOp.None;

                // Moving the thing...
                if (insideHit)
                {
                    // Only the readout box starts a Move; a point in the rectangle's interior away
                    // from its edges starts nothing.
                    operation = DensityAreaDragActivity.DensityDragOp.Move;
                }
                else
                {
                    // Near the left client edge sets AdjustLeft, near the right sets AdjustRight.
                    if (rightHit)
                        operation |= DensityAreaDragActivity.DensityDragOp.AdjustLeft;
                    else if (leftHit)
                        operation |= DensityAreaDragActivity.DensityDragOp.AdjustRight;

                    // Near the top client edge sets AdjustTop and near the bottom sets
                    // AdjustBottom; a corner carries one bit from each pair.
                    if (bottomHit)
                        operation |= DensityAreaDragActivity.DensityDragOp.AdjustTop;
                    else if (topHit)
                        operation |= DensityAreaDragActivity.DensityDragOp.AdjustBottom;
                }

                double worldX = transform.MapClientXToWorldX(point.X);
                double worldY = transform.MapClientYToWorldY(point.Y);

                // When the region is off to the left or right, the visible plot edge's frequency
                // replaces the centre, so a Move starts the centre from that edge.
                double f = rfSS.TriggerSettings.DPxDensityFrequencySetting.Value;
                if (offscreenLeft)
                    f = transform.MapClientXToWorldX(r.Left);
                if (offscreenRight)
                    f = transform.MapClientXToWorldX(r.Right);
                // Stored amplitude in display units, matching the world Y the transform returns.
                double aml = AmplitudeConverter.convert(rfSS.TriggerSettings.DPxDensityAmplitudeSetting.Value, UnitsType.dBm, displayUnits);

                // Example: centre 100 MHz with the pointer at 95 MHz gives fo = 5 MHz after
                // snapping both.
                double fo = (result.QuantizeFrequency(f) - result.QuantizeFrequency(worldX));
                double ao = (result.QuantizeAmplitude(aml) - result.QuantizeAmplitude(worldY));                

                return new DensityAreaDragActivity(point, operation, rfSS, result, fo, ao, displayUnits);
            }
            return null;
        }

        #region Data or Parameter Observing

        /// <summary>
        /// Stores the parameters and registers handlers for the show flag, source-settings
        /// availability and power units, then initializes the helper.
        /// </summary>
        internal IDPSAParameters Parameters
        {
            set 
            {
                this.parameters = value;

                this.parametersHelper.Add(this.parameters.ShowDensityMeasurement, this.ShowDensityMeasurement_ValueChanged, true);
                this.parametersHelper.Add(this.parameters.SourceSettingsProvided, this.SourceSettingsProvided_ValueChanged, true);
                this.parametersHelper.Add(this.parameters.PowerUnits, this.PowerUnits_ValueChanged, true);
                this.parametersHelper.Initialize();
            }
        }
        
        /// <summary>
        /// Draw and GetDragActivity read this bitmap for density, formatting and snapping.
        /// </summary>
        internal IDPSABitmapResult DPxBitmap
        {
            set { result = value; }
        }

        void ShowDensityMeasurement_ValueChanged(object sender, EventArgs e)
        {
            // If Disposing.
            if (this.parameters == null)
                return;

            showDensityMeasurement = parameters.ShowDensityMeasurement.Value;
            RequestRedraw();
        }

        void SourceSettingsProvided_ValueChanged(object sender, EventArgs e)
        {
            // If Disposing.
            if (this.parameters == null)
                return;

            // Caches the settings and subscribes to the four region settings and the three trigger
            // settings that decide densityTriggerActive.
            rfSS = parameters.SourceSettings;
            this.NotifyHelper.Add(this.rfSS.TriggerSettings.DPxDensityFrequencySetting, this.OnDPxDensitySettingValueChanged, true);
            this.NotifyHelper.Add(this.rfSS.TriggerSettings.DPxDensityAmplitudeSetting, this.OnDPxDensitySettingValueChanged, true);
            this.NotifyHelper.Add(this.rfSS.TriggerSettings.DPxDensityFrequencyToleranceSetting, this.OnDPxDensitySettingValueChanged, true);
            this.NotifyHelper.Add(this.rfSS.TriggerSettings.DPxDensityAmplitudeToleranceSetting, this.OnDPxDensitySettingValueChanged, true);
            this.NotifyHelper.Add(this.rfSS.TriggerSettings.Source, this.OnTriggerSettingChanged, true);
            this.NotifyHelper.Add(this.rfSS.TriggerSettings.SelectionSetting, this.OnTriggerSettingChanged, true);
            this.NotifyHelper.Add(this.rfSS.TriggerSettings.FreeRunModeSetting, this.OnTriggerSettingChanged, true);
            this.NotifyHelper.Initialize();
        }

        void PowerUnits_ValueChanged(object sender, EventArgs e)
        {
            // If Disposing.
            if (this.parameters == null)
                return;

            // The display-unit amplitude edges depend on units, so the region is recomputed before
            // the redraw.
            displayUnits = PowerUnitsFormatHelper.LookupDisplayUnits(parameters.PowerUnits.Value);	
            OnDPxDensitySettingValueChanged(sender, e);
            RequestRedraw();
        }

        void OnDPxDensitySettingValueChanged(object sender, EventArgs e)
        {            
            // Refreshes every cached region field together, so Draw never mixes old and new
            // values.
            frequency             = rfSS.TriggerSettings.DPxDensityFrequencySetting.Value;
            deltaF                = rfSS.TriggerSettings.DPxDensityFrequencyToleranceSetting.Value;

            // Example: centre 1 GHz with tolerance 5 MHz gives 995 MHz to 1.005 GHz.
            frequencyLeft         = frequency - deltaF;
            frequencyRight        = frequency + deltaF;

            amplitude             = rfSS.TriggerSettings.DPxDensityAmplitudeSetting.Value;
            deltaA                = rfSS.TriggerSettings.DPxDensityAmplitudeToleranceSetting.Value;

            // Bounds are summed in dBm as decimal, converted to display units and cast back.
            // Example: -40 dBm with tolerance 10 gives -30 dBm top and -50 dBm bottom before
            // conversion.
            decimal aTop          = (decimal)(amplitude + deltaA);
            decimal aBottom       = (decimal)(amplitude - deltaA);

            displayAmplitudeTop    = (double)AmplitudeConverter.convert(aTop, UnitsType.dBm, displayUnits);
            displayAmplitudeBottom = (double)AmplitudeConverter.convert(aBottom, UnitsType.dBm, displayUnits);

            RequestRedraw();
        }

        void OnTriggerSettingChanged(object sender, EventArgs e)
        {
            // Active only for an RF input source with the density trigger type selected and
            // free-run off.
            densityTriggerActive = rfSS.TriggerSettings.Source.Value == TriggerSource.RFInput && 
                rfSS.TriggerSettings.SelectionSetting.Value == TriggerType.DPxDensity && 
                !rfSS.TriggerSettings.FreeRunModeSetting.Value;
                
            RequestRedraw();
        }

        #endregion

        private void redactor_SecurityLevelChanged(object sender, EventArgs e)
        {
            this.RequestRedraw();
        }

        private void DrawArrow(Graphics g, Point[] points)
        {
            // Same two-pass stroke as the rectangle: wide translucent background first, then
            // foreground.
            g.DrawPolygon(penBackground, points);
            g.DrawPolygon(penForeground, points);
        }
    }
}
