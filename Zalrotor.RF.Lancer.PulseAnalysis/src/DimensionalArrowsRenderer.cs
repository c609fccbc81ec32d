/*
 * Draws measurement annotations over a pulse trace: for the selected result type and traced pulse
 * it overlays best-fit edge lines, dimension lines with arrows showing the span or level that was
 * measured, and a threshold marker. Draw reads the results object, fetches details for the traced
 * pulse and the one after it, and dispatches on result type to a sub-line method. Those methods
 * share helpers that map world coordinates to client points through the CoordinateTransform and
 * draw through wrappers that discard drawing exceptions. The Parameters setter attaches change
 * handlers, one of which caches the display power units that decide whether best-fit lines appear
 * and where zero volts maps. Palette pens are built in UpdateColors and disposed in
 * CleanupGraphicsResources.
 */
using System;
using System.Linq;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using System.Drawing;

namespace Zalrotor.RF.Lancer.PulseAnalysis {
    public class DimensionalArrowsRenderer : Renderer {
        /// <summary>
        /// Diameter in pixels of the circles marking best-fit corner points. It is halved with
        /// integer division to centre each circle, so 8 gives a 4-pixel offset up and to the left.
        /// </summary>
        private int m_symbolSize = 8;
        /// <summary>
        /// Fraction of the smaller plot-rectangle side by which lines are lengthened past their
        /// ends. For example, a 400x300 rectangle gives (int)(300 * 0.05) = 15 pixels.
        /// </summary>
        private double m_extendRatio = 0.05;
        private IPulseTraceParameters m_parameters;
        private IPulseTraceResults m_results;
        /// <summary>
        /// Set only by OnPowerUnitsChanged; until that handler runs it holds the enum's default
        /// value.
        /// </summary>
        private UnitsType m_powerUnits;

        private Pen penBestFitLinesLine = Pens.Coral;
        /// <summary>
        /// Null until UpdateColors builds it from the palette, and disposed again in
        /// CleanupGraphicsResources.
        /// </summary>
        private Pen penBestFitLinesMark;

        private Pen penSubLinesLine = Pens.DodgerBlue;
        private Brush brushSubLinesArrows = Brushes.DodgerBlue;

        /// <summary>
        /// Also palette-built in UpdateColors and disposed in CleanupGraphicsResources; used for
        /// the zero-level reference line under frequency and phase error plots.
        /// </summary>
        private Pen penReferenceLine;

        /// <summary>
        /// Fixed colour, not taken from the palette, so UpdateColors leaves it alone.
        /// </summary>
        private Brush brushThreasholdArrow = Brushes.Lime;

        public IPulseTraceParameters Parameters {
            set {
                m_parameters = value;
                // Attaches the redraw handler to the new ShowPoints parameter; the handler does
                // nothing while no results object has been set.
                NotifyHelper.Add(m_parameters.ShowPoints, "ValueChanged", new EventHandler(ShowPoints_ValueChanged), false);
                // The power-units handler is the only place m_powerUnits is assigned, so best-fit
                // lines and zero-volt levels depend on NotifyHelper invoking it.
                NotifyHelper.Add(m_parameters.PowerUnits, "ValueChanged", new EventHandler(OnPowerUnitsChanged), true);
                NotifyHelper.Initialize();
            }
        }

        public IPulseTraceResults Results {
            set { m_results = value; }
        }

        /// <summary>
        /// Returns without drawing unless results and parameters are both set, point display is on,
        /// at least one pulse exists, the selected result is not Invalid and details exist for the
        /// traced pulse.
        /// </summary>
        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r) {
            if(m_results == null || m_parameters == null) { return; }
            if(!m_parameters.ShowPoints.Value) { return; }
            if(m_results.TotalNumOfPulses.ValueDecimal <= 0) { return; }
            
            PulseResultType prt = m_results.TraceResultType.Value;
            // The decimal pulse number is truncated to an int index; the next pulse's details are
            // fetched at this index plus one.
            int pulseNum = (int)m_results.ZeroBasedTracePulseNumber.ValueDecimal;

            // General checks for validity of data            
            if(m_results.SinglePulseResultsArray.GetResult(prt, pulseNum).Status == ResultStatus.Invalid) { return; }
            PulseDetails? pd = m_results.SinglePulseResultsArray.GetDetails(pulseNum);
            if(!pd.HasValue) { return; }

            // Draw the threshold arrow unless it is one of these
            bool drawThresholdArrow = true;

            PulseDetails details = pd.Value;
            // Null when there is no following pulse. The period-based methods check HasValue and
            // skip their drawing in that case.
            PulseDetails? details2 = m_results.SinglePulseResultsArray.GetDetails(pulseNum + 1);

            // Draw some subLines depending on the measurement type
            switch (prt) {
                case PulseResultType.AvgON:
                    DrawBestFitLines(g, ct, r, details, details2, false);
                    double avgOn = m_results.SinglePulseResultsArray.GetResult(PulseResultType.AvgON, pulseNum).Value;
                    DrawAvgONSubLines(g, ct, r, avgOn, details);
                    break;

                case PulseResultType.PkPower:
                    DrawBestFitLines(g, ct, r, details, details2, false);
                    DrawPkPowerSubLines(g, ct, r, details);
                    break;

                case PulseResultType.AvgTx:
                    // AvgTx, RepInt/RepRate and DutyPct/DutyRatio pass true, because their spans
                    // reach the next pulse's rising edge, so that edge's fit is drawn as well.
                    DrawBestFitLines(g, ct, r, details, details2, true);
                    double avgTx = m_results.SinglePulseResultsArray.GetResult(PulseResultType.AvgTx, pulseNum).Value;
                    DrawAvgTxSubLines(g, ct, r, avgTx, details, details2);
                    break;

                case PulseResultType.Width:
                    DrawBestFitLines(g, ct, r, details, details2, false);
                    DrawWidthSubLines(g, ct, r, details);
                    break;

                case PulseResultType.Rise:
                    DrawBestFitLines(g, ct, r, details, details2, false);
                    DrawRiseSubLines(g, ct, r, details);
                    break;

                case PulseResultType.Fall:
                    DrawBestFitLines(g, ct, r, details, details2, false);
                    DrawFallSubLines(g, ct, r, details);
                    break;

                case PulseResultType.RepInt:
                case PulseResultType.RepRate:
                    DrawBestFitLines(g, ct, r, details, details2, true);
                    DrawRepIntSubLines(g, ct, r, details, details2);
                    break;

                case PulseResultType.DutyPct:
                case PulseResultType.DutyRatio:
                    DrawBestFitLines(g, ct, r, details, details2, true);
                    DrawDutyPctSubLines(g, ct, r, details, details2);
                    break;

                case PulseResultType.Ripple:
                case PulseResultType.RippleDB:
                    DrawBestFitLines(g, ct, r, details, details2, false);
                    DrawRippleSubLines(g, ct, r, details);
                    break;

                case PulseResultType.Droop:
                case PulseResultType.DroopDB:
                    DrawBestFitLines(g, ct, r, details, details2, false);
                    DrawDroopSubLines(g, ct, r, details);
                    break;

                case PulseResultType.Overshoot:
                case PulseResultType.OvershootDB:
                    DrawBestFitLines(g, ct, r, details, details2, false);
                    DrawOvershootSubLines(g, ct, r, details);
                    break;

                case PulseResultType.PpPhase:
                case PulseResultType.PpFreq:
                    DrawBestFitLines(g, ct, r, details, details2, false);
                    DrawPpPhaseFreqSubLines(g, ct, r, details);
                    break;

                // Deviation, peak error, RMS error and impulse-response types skip both the
                // best-fit lines and the threshold arrow.
                case PulseResultType.PhaseDev:
                case PulseResultType.FreqDev:
                    drawThresholdArrow = false;
                    DrawDeviationSubLines(g, ct, r, details, prt);
                    break;

                case PulseResultType.PkPhaseErr:
                case PulseResultType.PkFreqErr:
                    drawThresholdArrow = false;
                    DrawPeakErrorSubLines(g, ct, r, details, prt);
                    break;

                case PulseResultType.RMSFreqErr:
                case PulseResultType.RMSPhaseErr:
                    drawThresholdArrow = false;
                    DrawRMSErrorSubLines(g, ct, r, details, prt);
                    break;

                case PulseResultType.IPRSidelobeAmplitude:
                case PulseResultType.IPRSidelobeOffsetTime:
                    double mainlobe = details.YMainlobe;
                    // The sidelobe level always comes from the IPRSidelobeAmplitude result, even
                    // when IPRSidelobeOffsetTime is the selected type.
                    double sidelobe = m_results.SinglePulseResultsArray.GetResult(PulseResultType.IPRSidelobeAmplitude, pulseNum).Value;
                    DrawImpulseResponseSubLines(g, ct, r, details, mainlobe, sidelobe);
                    drawThresholdArrow = false;
                    break;
            }

            if (drawThresholdArrow)
            {
                // Any exception raised while drawing the threshold marker is caught and discarded.
                // It is the last drawing step, so nothing else is skipped.
                try
                {
                    // Draw the threshold arrow
                    DrawThresholdArrow(g, ct, r, m_results.TrainResults);
                }
                catch
                {
                }
            }

        }

        public override RenderingPlaneType RenderingPlane
        {
            // The annotations go on the overlay plane rather than into the trace data itself.
            get { return RenderingPlaneType.Overlay; }
        }

        protected override void UpdateColors() {
            base.UpdateColors();
            // The base palette update runs first so that CurrentPalette is current when the two
            // palette pens are rebuilt.
            penBestFitLinesMark = new Pen(CurrentPalette.PulseReference);
            penReferenceLine = new Pen(CurrentPalette.PulseReference);
        }

        protected override void CleanupGraphicsResources() {
            base.CleanupGraphicsResources();
            // DisposeObject takes the fields by ref, so it can reset them along with disposing the
            // pens built in UpdateColors.
            DisposeObject<Pen>(ref penBestFitLinesMark);
            DisposeObject<Pen>(ref penReferenceLine);
        }

        #region Drawing Subsections

        /// <summary>
        /// Draws horizontal lines at the average-on level and at zero volts, running from the rise
        /// to the fall 50% crossing, joined by a vertical double arrow at their midpoint. For
        /// example, crossings at 10 and 30 put the arrow at x = 20.
        /// </summary>
        private void DrawAvgONSubLines(Graphics g, CoordinateTransform ct, Rectangle r, double avgOn, PulseDetails details) {
            if(avgOn == Constants.InvalidValue) { return; }
            if(details.Rise50percentValid == PulseValueStatus.Invalid) { return; }
            if(details.Fall50percentValid == PulseValueStatus.Invalid) { return; }

            // This is zero volts expressed in the current display units, so the bottom line sits
            // at the true zero level whatever the units.
            double zeroVoltsInPowerUnits = ZeroVoltsInPowerUnits();

            DrawLevelLine(g, ct, r, details.Rise50percent, details.Fall50percent, avgOn);
            DrawLevelLine(g, ct, r, details.Rise50percent, details.Fall50percent, zeroVoltsInPowerUnits);
            DrawLevelArrow(g, ct, r, (details.Rise50percent + details.Fall50percent) / 2,
                avgOn, zeroVoltsInPowerUnits);
        }

        private void DrawPkPowerSubLines(Graphics g, CoordinateTransform ct, Rectangle r, PulseDetails details) {
            if(details.XPeakValid == PulseValueStatus.Invalid) { return; }
            DrawTimingLine(g, ct, r, details, details.XPeak);
        }

        /// <summary>
        /// Like the average-on case, but the span runs from this pulse's 50% rise to the next
        /// pulse's 50% rise, which is one full period. Nothing is drawn without a next pulse.
        /// </summary>
        private void DrawAvgTxSubLines(Graphics g, CoordinateTransform ct, Rectangle r, double avgTx, PulseDetails details, PulseDetails? details2) {
            if(avgTx == Constants.InvalidValue) { return; }
            if(!details2.HasValue) { return; }
            if(details.Rise50percentValid == PulseValueStatus.Invalid) { return; }
            if(details2.Value.Rise50percentValid == PulseValueStatus.Invalid) { return; }

            double zeroVoltsInPowerUnits = ZeroVoltsInPowerUnits();

            DrawLevelLine(g, ct, r, details.Rise50percent, details2.Value.Rise50percent, avgTx);
            DrawLevelLine(g, ct, r, details.Rise50percent, details2.Value.Rise50percent, zeroVoltsInPowerUnits);
            DrawLevelArrow(g, ct, r, (details.Rise50percent + details2.Value.Rise50percent) / 2.0,
                avgTx, zeroVoltsInPowerUnits);
        }

        /// <summary>
        /// Draws two vertical timing lines at the 50% rise and fall crossings, with a horizontal
        /// double arrow between them.
        /// </summary>
        private void DrawWidthSubLines(Graphics g, CoordinateTransform ct, Rectangle r, PulseDetails details) {
            if(details.Rise50percentValid == PulseValueStatus.Invalid ||
                details.Fall50percentValid == PulseValueStatus.Invalid) { return; }
            DrawTimingLine(g, ct, r, details, details.Rise50percent);
            DrawTimingLine(g, ct, r, details, details.Fall50percent);
            DrawTimingArrow(g, ct, r, details, details.Rise50percent, details.Fall50percent);
        }

        /// <summary>
        /// Marks the span from the low to the high rise crossing. DrawTimingArrow sorts its x
        /// values, so argument order does not matter for the arrow.
        /// </summary>
        private void DrawRiseSubLines(Graphics g, CoordinateTransform ct, Rectangle r, PulseDetails details) {
            if(details.XRiseValid == PulseValueStatus.Invalid) { return; }
            DrawTimingLine(g, ct, r, details, details.XRiseL);
            DrawTimingLine(g, ct, r, details, details.XRiseH);
            DrawTimingArrow(g, ct, r, details, details.XRiseL, details.XRiseH);
        }

        /// <summary>
        /// Passes the high crossing before the low one; the arrow helper normalizes the order, so
        /// the result matches the rise case.
        /// </summary>
        private void DrawFallSubLines(Graphics g, CoordinateTransform ct, Rectangle r, PulseDetails details) {
            if(details.XFallValid == PulseValueStatus.Invalid) { return; }
            DrawTimingLine(g, ct, r, details, details.XFallH);
            DrawTimingLine(g, ct, r, details, details.XFallL);
            DrawTimingArrow(g, ct, r, details, details.XFallH, details.XFallL);
        }

        /// <summary>
        /// Measures from this pulse's 50% rise to the next pulse's 50% rise, sharing the sub-line
        /// code for both repetition interval and repetition rate.
        /// </summary>
        private void DrawRepIntSubLines(Graphics g, CoordinateTransform ct, Rectangle r, PulseDetails details, PulseDetails? details2) {
            if(!details2.HasValue) { return; }
            if(details.Rise50percentValid == PulseValueStatus.Invalid) { return; }
            if(details2.Value.Rise50percentValid == PulseValueStatus.Invalid) { return; }

            DrawTimingLine(g, ct, r, details, details.Rise50percent);
            DrawTimingLine(g, ct, r, details, details2.Value.Rise50percent);
            DrawTimingArrow(g, ct, r, details, details.Rise50percent, details2.Value.Rise50percent);
        }

        /// <summary>
        /// DrawWidthSubLines checks rise validity itself. If only the rise is invalid, the on-time
        /// marks are skipped but the off-time line and arrow from this fall to the next rise are
        /// still drawn.
        /// </summary>
        private void DrawDutyPctSubLines(Graphics g, CoordinateTransform ct, Rectangle r, PulseDetails details, PulseDetails? details2) {
            if(!details2.HasValue) { return; }
            if(details.Fall50percentValid == PulseValueStatus.Invalid) { return; }
            if(details2.Value.Rise50percentValid == PulseValueStatus.Invalid) { return; }

            DrawWidthSubLines(g, ct, r, details);
            DrawTimingLine(g, ct, r, details, details2.Value.Rise50percent);
            DrawTimingArrow(g, ct, r, details, details.Fall50percent, details2.Value.Rise50percent);
        }

        /// <summary>
        /// Marks the highest and lowest ripple points with short stub arrows at their own x
        /// positions, not on a shared vertical.
        /// </summary>
        private void DrawRippleSubLines(Graphics g, CoordinateTransform ct, Rectangle r, PulseDetails details) {
            if(details.RippleValid == PulseValueStatus.Invalid) { return; }
            DrawUpperLevelArrow(g, ct, r, details.xRippleU, details.RippleU);
            DrawLowerLevelArrow(g, ct, r, details.xRippleL, details.RippleL);
        }

        /// <summary>
        /// YRiseTop and YTopFall are where the fitted top line meets the rise and fall fits. The
        /// arrow between them shows the drop across the top of the pulse.
        /// </summary>
        private void DrawDroopSubLines(Graphics g, CoordinateTransform ct, Rectangle r, PulseDetails details) {
            if(details.Rise50percentValid == PulseValueStatus.Invalid) { return; }
            if(details.Fall50percentValid == PulseValueStatus.Invalid) { return; }
            if(details.LinesAndIntersectionsValid == PulseValueStatus.Invalid) { return; }

            DrawLevelLine(g, ct, r, details.Rise50percent, details.Fall50percent, details.YRiseTop);
            DrawLevelLine(g, ct, r, details.Rise50percent, details.Fall50percent, details.YTopFall);
            DrawLevelArrow(g, ct, r, (details.Rise50percent + details.Fall50percent) / 2,
                details.YRiseTop, details.YTopFall);
        }

        /// <summary>
        /// Draws the top level and the overshoot level as extended horizontal lines without an
        /// arrow between them.
        /// </summary>
        private void DrawOvershootSubLines(Graphics g, CoordinateTransform ct, Rectangle r, PulseDetails details) {
            if(details.OvershootValid == PulseValueStatus.Invalid) { return; }

            DrawLevelLine(g, ct, r, details.Rise50percent, details.Fall50percent, details.YRiseTop);
            DrawLevelLine(g, ct, r, details.Rise50percent, details.Fall50percent, details.YOvershoot);
        }

        /// <summary>
        /// A single vertical timing line marks the time at which the pulse-to-pulse phase or
        /// frequency was taken.
        /// </summary>
        private void DrawPpPhaseFreqSubLines(Graphics g, CoordinateTransform ct, Rectangle r, PulseDetails details) {
            if(details.XPhaseValid == PulseValueStatus.Invalid) { return; }
            DrawTimingLine(g, ct, r, details, details.XPhase);
        }

        private void DrawDeviationSubLines(Graphics g, CoordinateTransform ct, Rectangle r, PulseDetails details,
            PulseResultType resultType) {
            // Both values stay 0.0 for any other result type; Draw calls this only with FreqDev or
            // PhaseDev.
            double valOne = 0.0;
            double valTwo = 0.0;
            switch (resultType) {
                case PulseResultType.FreqDev:
                    if(details.FreqDeviationValid == PulseValueStatus.Invalid) { return; }
                    valOne = details.PosFreqDeviation;
                    valTwo = details.NegFreqDeviation;
                    break;
                case PulseResultType.PhaseDev:
                    if(details.PhaseDeviationValid == PulseValueStatus.Invalid) { return; }
                    valOne = details.PosPhaseDeviation;
                    valTwo = details.NegPhaseDeviation;
                    break;
            }
            // These use the explicit-pen overload, so they are not extended past the measurement
            // window, unlike DrawLevelLine.
            DrawLine(g, penSubLinesLine, ct, r, details.FreqPhaseStartTime, valOne, details.FreqPhaseEndTime, valOne);
            DrawLine(g, penSubLinesLine, ct, r, details.FreqPhaseStartTime, valTwo, details.FreqPhaseEndTime, valTwo);
            DrawLevelArrow(g, ct, r, (details.FreqPhaseStartTime + details.FreqPhaseEndTime) / 2, valOne, valTwo);
        }

        private void DrawPeakErrorSubLines(Graphics g, CoordinateTransform ct, Rectangle r, PulseDetails details,
            PulseResultType resultType) {
            bool posError = false;
            double x = 0.0;
            double y = 0.0;
            switch (resultType) {
                case PulseResultType.PkFreqErr:
                    if(details.FreqErrorValid == PulseValueStatus.Invalid) { return; }
                    // Picks whichever error has the larger magnitude, and a tie goes to the
                    // negative side. For example, +3 and -5 compare 3 > 5 as false, so a down
                    // arrow is drawn at the negative error's time and value.
                    if(Math.Abs(details.PosFreqError) > Math.Abs(details.NegFreqError)) {
                        posError = true;
                        x = details.XPosFreqError;
                        y = details.PosFreqError;
                    } else {
                        posError = false;
                        x = details.XNegFreqError;
                        y = details.NegFreqError;
                    }
                    break;
                case PulseResultType.PkPhaseErr:
                    if(details.PhaseErrorValid == PulseValueStatus.Invalid) { return; }
                    if(Math.Abs(details.PosPhaseError) > Math.Abs(details.NegPhaseError)) {
                        posError = true;
                        x = details.XPosPhaseError;
                        y = details.PosPhaseError;
                    } else {
                        posError = false;
                        x = details.XNegPhaseError;
                        y = details.NegPhaseError;
                    }
                    break;
            }

            // The zero reference line is drawn before the arrow, so the arrow is painted on top of
            // it.
            DrawFreqPhaseRefLine(g, ct, r, details);

            if (posError) {
                DrawUpperLevelArrow(g, ct, r, x, y);
            } else {
                DrawLowerLevelArrow(g, ct, r, x, y);
            }
        }

        private void DrawRMSErrorSubLines(Graphics g, CoordinateTransform ct, Rectangle r, PulseDetails details,
            PulseResultType resultType) {
            double yValue = 0.0;
            switch (resultType) {
                case PulseResultType.RMSFreqErr:
                    if(details.FreqErrorValid == PulseValueStatus.Invalid) { return; }
                    yValue = details.RMSFreqError;
                    break;
                case PulseResultType.RMSPhaseErr:
                    if(details.PhaseErrorValid == PulseValueStatus.Invalid) { return; }
                    yValue = details.RMSPhaseError;
                    break;
            }

            DrawFreqPhaseRefLine(g, ct, r, details);
            
            DrawLine(g, penSubLinesLine, ct, r, details.FreqPhaseStartTime, yValue, details.FreqPhaseEndTime, yValue);
            double xValue = (details.FreqPhaseStartTime + details.FreqPhaseEndTime) / 2;
            // Puts arrows at both ends of the span from zero to the RMS value, with the up arrow
            // always on the larger value. For example, an RMS value of 2 gives an up arrow at 2
            // and a down arrow at 0. A value of exactly 0 takes the else branch.
            if (yValue > 0.0) {
                DrawUpperLevelArrow(g, ct, r, xValue, yValue);
                DrawLowerLevelArrow(g, ct, r, xValue, 0.0);
            } else {
                DrawUpperLevelArrow(g, ct, r, xValue, 0.0);
                DrawLowerLevelArrow(g, ct, r, xValue, yValue);
            }
        }

        private void DrawFreqPhaseRefLine(Graphics g, CoordinateTransform ct, Rectangle r, PulseDetails details) {
            double midX = details.FreqPhaseVectorsStartTime;
            // The length is twice the lead-in from the vectors start to the window start, plus the
            // window itself. For example, vectors starting at 0 with a window from 2 to 8 give 2*2
            // + 6 = 10, so the line runs from 0 to 10, as far past the window end as the vectors
            // start before its beginning.
            double vectorSizeX = 
                ((details.FreqPhaseStartTime - details.FreqPhaseVectorsStartTime) * 2.0) + 
                (details.FreqPhaseEndTime - details.FreqPhaseStartTime);
            
            DrawLine(g, penReferenceLine, ct, r, midX, 0.0, midX + vectorSizeX, 0.0);
        }

        private void DrawImpulseResponseSubLines(Graphics g, CoordinateTransform ct, Rectangle r, PulseDetails details,
            double mainlobe, double sidelobe) {

            // Unlike the other checks, this requires exactly Valid rather than merely not Invalid.
            if (details.ImpulseResponseValid != PulseValueStatus.Valid) { return; }  

            // Mainlobe and sidelobe reference lines
            DrawUpperLevelArrow(g, ct, r, details.XPosPeakSidelobe, sidelobe);
            // A vertical line at the sidelobe peak time joins the mainlobe and sidelobe levels, so
            // it shows their difference.
            DrawLine(g, penSubLinesLine, ct, r, details.XPosPeakSidelobe, mainlobe, details.XPosPeakSidelobe, sidelobe);

            double midX = details.XTraceStart;
            // Despite its name this is an end x: the trace start plus the estimated chirp length,
            // used as the right end of both level lines.
            double midWidth = details.XTraceStart + details.EstimatedChirpLength;

            DrawLine(g, penSubLinesLine, ct, r, midX, mainlobe, midWidth, mainlobe);
            DrawLine(g, penSubLinesLine, ct, r, midX, sidelobe, midWidth, sidelobe);
        }

        private void DrawThresholdArrow(Graphics g, CoordinateTransform ct, Rectangle r, IPulseTrainResults trainResults)
        {
            if (trainResults.OnThreshold.Status == ResultStatus.Invalid) { return; }
            // Only the y of the mapped point is used. The arrow sits at a fixed client x of 5 +
            // DefaultSize, pointing right, so it stays at the left side whatever the horizontal
            // scroll or zoom.
            Point p1 = ct.MapWorldToClientCoordinates(0.0, trainResults.OnThreshold.Value);

            SafeDrawArrow(g, 5 + GraphicsHelper.DefaultSize, p1.Y,
                GraphicsHelper.ArrowOrientation.Right, brushThreasholdArrow);  
        }

        private void DrawBestFitLines(Graphics g, CoordinateTransform ct, Rectangle r,
            PulseDetails details, PulseDetails? details2, bool twoPulses) {
            // Best-fit geometry is drawn only when the display units are volts, and not at all
            // while the fit data is Invalid.
            if(m_powerUnits != UnitsType.V) { return; }
            if(details.LinesAndIntersectionsValid == PulseValueStatus.Invalid) { return; }

            // The same extension length is used for every segment and stub drawn here, so all the
            // fit lines overshoot their corners equally.
            int extend = (int)(Math.Min(r.Width, r.Height) * m_extendRatio);
            Point pBaseRise = ct.MapWorldToClientCoordinates(details.XBaseRise, (double)details.YBaseRise);
            Point pRiseTop = ct.MapWorldToClientCoordinates(details.XRiseTop, (double)details.YRiseTop);
            Point pTopFall = ct.MapWorldToClientCoordinates(details.XTopFall, (double)details.YTopFall);
            Point pFallBase = ct.MapWorldToClientCoordinates(details.XFallBase, (double)details.YFallBase);

            // The baseline ends get horizontal stubs centred on them, while the rise, top and fall
            // fits are drawn as lines extended past each corner point.
            DrawExtendedPoint(g, penBestFitLinesLine, extend, pBaseRise);
            DrawExtendedLine(g, penBestFitLinesLine, extend, pBaseRise, pRiseTop);
            DrawExtendedLine(g, penBestFitLinesLine, extend, pRiseTop, pTopFall);
            DrawExtendedLine(g, penBestFitLinesLine, extend, pTopFall, pFallBase);
            DrawExtendedPoint(g, penBestFitLinesLine, extend, pFallBase);

            // Subtracting half the symbol size centres each circle on its corner point, because
            // DrawEllipse takes the top-left corner of the bounding box.
            SafeDrawEllipse(g, penBestFitLinesMark, pBaseRise.X - m_symbolSize / 2, pBaseRise.Y - m_symbolSize / 2,
                m_symbolSize, m_symbolSize);
            SafeDrawEllipse(g, penBestFitLinesMark, pRiseTop.X - m_symbolSize / 2, pRiseTop.Y - m_symbolSize / 2,
                m_symbolSize, m_symbolSize);
            SafeDrawEllipse(g, penBestFitLinesMark, pTopFall.X - m_symbolSize / 2, pTopFall.Y - m_symbolSize / 2,
                m_symbolSize, m_symbolSize);
            SafeDrawEllipse(g, penBestFitLinesMark, pFallBase.X - m_symbolSize / 2, pFallBase.Y - m_symbolSize / 2,
                m_symbolSize, m_symbolSize);

            // For the second pulse only the rising-edge fit is drawn. If that pulse is missing or
            // its fit is Invalid, it is skipped without any error.
            if (twoPulses && details2.HasValue) {
                if (details2.Value.LinesAndIntersectionsValid != PulseValueStatus.Invalid) {
                    Point p2BaseRise = ct.MapWorldToClientCoordinates(details2.Value.XBaseRise,
                        (double)details2.Value.YBaseRise);
                    Point p2RiseTop = ct.MapWorldToClientCoordinates(details2.Value.XRiseTop,
                        (double)details2.Value.YRiseTop);

                    DrawExtendedPoint(g, penBestFitLinesLine, extend, p2BaseRise);
                    DrawExtendedPoint(g, penBestFitLinesLine, extend, p2RiseTop);
                    DrawExtendedLine(g, penBestFitLinesLine, extend, p2BaseRise, p2RiseTop);

                    SafeDrawEllipse(g, penBestFitLinesMark, p2BaseRise.X - m_symbolSize / 2, p2BaseRise.Y - m_symbolSize / 2,
                        m_symbolSize, m_symbolSize);
                    SafeDrawEllipse(g, penBestFitLinesMark, p2RiseTop.X - m_symbolSize / 2, p2RiseTop.Y - m_symbolSize / 2,
                        m_symbolSize, m_symbolSize);
                }
            }
        }

        #endregion Drawing Subsections

        #region Helper Functions

        private void DrawLevelLine(Graphics g, CoordinateTransform ct, Rectangle r,
            double wx1, double wx2, double wy) {
            // Goes through the overload without a pen, so the horizontal line uses the sub-line
            // pen and is extended at both ends.
            DrawLine(g, ct, r, wx1, wy, wx2, wy);
        }

        /// <summary>
        /// This overload draws exactly between the two mapped points with the given pen and no
        /// extension; the overload below always extends.
        /// </summary>
        private void DrawLine(Graphics g, Pen pen, CoordinateTransform ct, Rectangle r,
            double wx1, double wy1, double wx2, double wy2) {
            Point p1 = ct.MapWorldToClientCoordinates(wx1, wy1);
            Point p2 = ct.MapWorldToClientCoordinates(wx2, wy2);
            SafeDrawLine(g, pen, p1.X, p1.Y, p2.X, p2.Y);
        }

        private void DrawLine(Graphics g, CoordinateTransform ct, Rectangle r,
            double wx1, double wy1, double wx2, double wy2) {
            // The extension length is recomputed from the current plot rectangle on every call.
            int extend = (int)(Math.Min(r.Width, r.Height) * m_extendRatio);
            Point p1 = ct.MapWorldToClientCoordinates(wx1, wy1);
            Point p2 = ct.MapWorldToClientCoordinates(wx2, wy2);
            DrawExtendedLine(g, penSubLinesLine, extend, p1, p2);
        }

        private void DrawLevelArrow(Graphics g, CoordinateTransform ct, Rectangle r,
            double wx, double wy1, double wy2) {
            // normalize y1 and y2 where y1 is < y2
            double y1 = Math.Min(wy1, wy2);
            // For example, inputs 5 and 1 give y1 = 1 and y2 = 5. The larger world value gets the
            // Down arrow and the smaller one the Up arrow, whatever order the caller used.
            double y2 = Math.Max(wy1, wy2);
            Point p1 = ct.MapWorldToClientCoordinates(wx, y1);
            Point p2 = ct.MapWorldToClientCoordinates(wx, y2);
            SafeDrawLine(g, penSubLinesLine, p2.X, p2.Y, p1.X, p1.Y);
            SafeDrawArrow(g, p2.X, p2.Y, GraphicsHelper.ArrowOrientation.Down, brushSubLinesArrows);
            SafeDrawArrow(g, p1.X, p1.Y, GraphicsHelper.ArrowOrientation.Up, brushSubLinesArrows);
        }

        private void DrawUpperLevelArrow(Graphics g, CoordinateTransform ct, Rectangle r,
            double wx, double wy) {
            Point p1 = ct.MapWorldToClientCoordinates(wx, wy);
            // Draws a fixed 15-pixel stub toward smaller client y, so its length on screen does
            // not depend on the zoom.
            SafeDrawLine(g, penSubLinesLine, p1.X, p1.Y, p1.X, p1.Y - 15);
            SafeDrawArrow(g, p1.X, p1.Y, GraphicsHelper.ArrowOrientation.Up, brushSubLinesArrows);
        }

        private void DrawLowerLevelArrow(Graphics g, CoordinateTransform ct, Rectangle r,
            double wx, double wy) {
            Point p1 = ct.MapWorldToClientCoordinates(wx, wy);
            // Mirrors the upper arrow, with the stub running 15 pixels toward larger client y.
            SafeDrawLine(g, penSubLinesLine, p1.X, p1.Y, p1.X, p1.Y + 15);
            SafeDrawArrow(g, p1.X, p1.Y, GraphicsHelper.ArrowOrientation.Down, brushSubLinesArrows);
        }

        private void DrawTimingLine(Graphics g, CoordinateTransform ct, Rectangle r,
            PulseDetails details, double wx) {
            // Every timing line and timing arrow returns here when the pulse-width reference
            // levels are Invalid, which also blanks the width, rise, fall and period marks.
            if(details.RefLevelsForPulseWidthValid == PulseValueStatus.Invalid) { return; }

            int extend = (int)(Math.Min(r.Width, r.Height) * m_extendRatio);
            Point p1 = ct.MapWorldToClientCoordinates(wx, ZeroVoltsInPowerUnits());
            // The vertical line runs from the zero-volt level up to the rise reference level, and
            // is extended past both ends.
            Point p2 = ct.MapWorldToClientCoordinates(wx, (double)details.RefLevelForPulthWidthRise);
            DrawExtendedLine(g, penSubLinesLine, extend, p1, p2);
        }

        private void DrawTimingArrow(Graphics g, CoordinateTransform ct, Rectangle r,
            PulseDetails details, double wx1, double wx2) {
            if(details.RefLevelsForPulseWidthValid == PulseValueStatus.Invalid) { return; }

            // normalize wx1 and wx2 where wx1 is < wx2
            double x1 = Math.Min(wx1, wx2);
            // For example, inputs 30 and 10 give x1 = 10 and x2 = 30, so the Left arrow is always
            // at the earlier time and the Right arrow at the later one.
            double x2 = Math.Max(wx1, wx2);
            // Both ends use the rise reference level, so the arrow is horizontal even when it
            // spans a fall edge.
            Point p1 = ct.MapWorldToClientCoordinates(x1, (double)details.RefLevelForPulthWidthRise);
            Point p2 = ct.MapWorldToClientCoordinates(x2, (double)details.RefLevelForPulthWidthRise);
            SafeDrawLine(g, penSubLinesLine, p1.X, p1.Y, p2.X, p2.Y);
            SafeDrawArrow(g, p1.X, p1.Y, GraphicsHelper.ArrowOrientation.Left, brushSubLinesArrows);
            SafeDrawArrow(g, p2.X, p2.Y, GraphicsHelper.ArrowOrientation.Right, brushSubLinesArrows);
        }

        private void DrawExtendedLine(Graphics g, Pen pen, int extend, Point p1, Point p2) {
            // make a copy of the points
            Point e1 = p1;
            Point e2 = p2;

            // calculate the vector coordinates and magnitude of the line
            double vectorX = p2.X - p1.X;
            double vectorY = p2.Y - p1.Y;
            // The direction is turned into a unit vector scaled by the extension and truncated to
            // whole pixels. For example, p1 (0,0), p2 (30,40) and extend 15 give a length of 50
            // and offsets (9,12), so the ends become (-9,-12) and (39,52).
            double vectorM = Math.Sqrt(vectorX * vectorX + vectorY * vectorY);

            // extend the points outwards on the vector
            if (vectorM > 0.0) {
                int extendX = (int)(extend * vectorX / vectorM);
                int extendY = (int)(extend * vectorY / vectorM);
                e1.X = p1.X - extendX;
                e1.Y = p1.Y - extendY;
                e2.X = p2.X + extendX;
                e2.Y = p2.Y + extendY;
            }

            // draw the extended line
            SafeDrawLine(g, pen, e1.X, e1.Y, p1.X, p1.Y);
            SafeDrawLine(g, pen, p1.X, p1.Y, p2.X, p2.Y);
            SafeDrawLine(g, pen, p2.X, p2.Y, e2.X, e2.Y);
        }

        /// <summary>
        /// Draws a horizontal segment 2 * extend pixels wide centred on the point, as two halves
        /// meeting at the point.
        /// </summary>
        private void DrawExtendedPoint(Graphics g, Pen pen, int extend, Point p) {
            // make a copy of the points
            Point e1 = p;
            Point e2 = p;

            // extend the points outwards on the x
            e1.X = p.X - extend;
            e2.X = p.X + extend;

            // draw the extended line
            SafeDrawLine(g, pen, e1.X, e1.Y, p.X, p.Y);
            SafeDrawLine(g, pen, p.X, p.Y, e2.X, e2.Y);
        }

        private void SafeDrawArrow(Graphics g, int x, int y, GraphicsHelper.ArrowOrientation orientation,
            Brush brush) {
            // Any exception from the arrow drawing is discarded, so one failed shape does not stop
            // the rest of the overlay.
            try {
                GraphicsHelper.DrawArrow(g, x, y, orientation, brush);
            } catch(Exception) {
            }
        }

        /// <summary>
        /// Fills the polygon and discards any exception, the same way as the other Safe wrappers.
        /// </summary>
        private void SafeFillPolygon(Graphics g, Brush brush,Point[] points) {
            try {
                g.FillPolygon(brush,points);
            }
            catch (Exception) {
            }
        }

        private void SafeDrawLine(Graphics g, Pen pen, int x1, int y1, int x2, int y2) {
            try {
                // Any exception raised by GDI+ while drawing the line is caught and ignored.
                g.DrawLine(pen, x1, y1, x2, y2);
            } catch(Exception) {
            }
        }

        private void SafeDrawEllipse(Graphics g, Pen pen, int x, int y, int width, int height) {
            try {
                // Any exception raised while drawing the ellipse is caught and ignored.
                g.DrawEllipse(pen, x, y, width, height);
            } catch(Exception) {
            }
        }

        private void ShowPoints_ValueChanged(object sender, EventArgs e) {
            // Before a results object is set, Draw would return straight away, so no redraw is
            // requested.
            if(m_results == null) { return; }
            RequestRedraw();
        }

        private void OnPowerUnitsChanged(object sender, EventArgs e) {
            // Only refreshes the cached units and does not request a redraw itself; the new units
            // take effect on the next Draw.
            m_powerUnits = PowerUnitsFormatHelper.LookupDisplayUnits(m_parameters.PowerUnits.Value);
        }

        private double ZeroVoltsInPowerUnits() {
            // Converts 0 V into the cached display units for the zero reference lines; the result
            // follows whatever m_powerUnits holds at call time.
            return AmplitudeConverter.convert(0.0, UnitsType.V, m_powerUnits);
        }

        #endregion Helper Functions
    }
}
