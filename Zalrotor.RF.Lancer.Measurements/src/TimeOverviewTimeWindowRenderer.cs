#region

using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;
using System;

#endregion

namespace Zalrotor.RF.Lancer.Measurements
{

    /// <summary>
    /// The TimeOverviewTimeWindowRenderer is responsible for drawing the shaded area on the
    /// main plot (the section indicating areas 
    /// outside the measurement analysis range)
    /// </summary>
    public class TimeOverviewTimeWindowRenderer : Renderer
    {
        /// <summary>
        /// Negative start values mean nothing has been drawn yet; DrawBand overwrites both on every
        /// draw.
        /// </summary>
        private int offsetLocation = -100;
        private int lengthLocation = -100;
        private ITimeOverviewParameters parameters;
        private IAnalysisTimingParameters timing;
        private ITimeOverviewResults results;
        private Brush brush;

        /// <summary>
        /// Draws the shaded areas outside the analysis time range
        /// </summary>
        /// <param name="g">Graphics context</param>
        /// <param name="ct">Result of plot's GetRangeCoordinateTransform() function</param>
        /// <param name="r">Rectangle that is the parent plot's client area</param>
        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            // Nothing is shaded until both parameter sets are attached, because the band edges
            // come from them.
            if (parameters == null || timing == null  )
                return;

                // Draw shaded spaces outside the spectrum analysis range.
            // (offset, stop)
            double start = 0, stop = 0;

            // The mode and the timing values are read in one transaction so the pair comes from
            // one consistent state.
            using (RSASystem.System.ISDB.BeginTransaction())
            {
                // The spectrum timing pair is used only when spectrum offset or length control is
                // selected and the spectrum mode is not Common; every other case uses the regular
                // offset and stop.
                if (parameters.ControlParameter.Value == OverviewControl.AnalysisOffset ||
                    parameters.ControlParameter.Value == OverviewControl.AnalysisLength ||
                    timing.SpectrumMode.Value == SpectrumAnalysisTimeMode.Common)
                {
                    // in power control mode or if in normal analysis mode in spectrum control use regular analysis time markers
                    start = timing.Offset.Value;
                    stop = timing.Stop.Value;
                }
                else // in spectrum analysis mode and spectrum control is enabled use spectrum analysis time markers
                {
                    start = timing.SpectrumOffset.Value;
                    stop = timing.SpectrumStop.Value;
                }
            }

            // Shades two bands: from the left edge up to start, and from stop to the right edge.
            DrawBand(g, ct, r, brush, start, stop);
        }

        /// <summary>
        /// Indicates the rendering plane this renderer draws into.
        /// </summary>
        public override RenderingPlaneType RenderingPlane
        {
            get { return RenderingPlaneType.Overlay; }
        }

        protected override void UpdateColors()
        {
            base.UpdateColors();
            // A new brush is built each time the palette changes; CleanupGraphicsResources
            // releases it.
            brush = new SolidBrush(CurrentPalette.ShadedBackground);
        }

        protected override void CleanupGraphicsResources()
        {
            base.CleanupGraphicsResources();
            DisposeObject<Brush>(ref brush);
        }

        public ITimeOverviewParameters Parameters
        {
            set
            {
                parameters = value;
                // A control mode change flips which timing pair is drawn, so it has to force a
                // redraw.
                NotifyHelper.Add(parameters.ControlParameter, "ValueChanged", TimingParameter_ValueChanged, true);
            }
        }

        public IAnalysisTimingParameters AnalysisTimingParameters
        {
            set
            {
                timing = value;

                // Hook up monitors to all interesting timing parameters
                NotifyHelper.Add(timing.Offset, "ValueChanged", TimingParameter_ValueChanged, true);
                NotifyHelper.Add(timing.Stop, "ValueChanged", TimingParameter_ValueChanged, true);
                NotifyHelper.Add(timing.SpectrumOffset, "ValueChanged", TimingParameter_ValueChanged, true);
                NotifyHelper.Add(timing.SpectrumStop, "ValueChanged", TimingParameter_ValueChanged, true);
                NotifyHelper.Add(timing.SpectrumMode, "ValueChanged", TimingParameter_ValueChanged, true);

                // Initialized once, after every timing hook has been added.
                NotifyHelper.Initialize();
            }
        }

        public ITimeOverviewResults Results
        {
            set
            {
                results = value;
            }
        }

        public int OffsetLocation { get { return offsetLocation; } }
        public int LengthLocation { get { return lengthLocation; } }

        [SuppressMessage( "Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope" )]
        private void DrawBand(Graphics g, CoordinateTransform ct, Rectangle r,
                              Brush brush, double start, double stop)
        {
            // Map the start and stop values into client space
            int x0 = ct.MapWorldXToClientX(start);
            // If stop maps left of the right edge the end band has positive width; a start left of
            // the plot edge gives a negative width for the first band.
            int x1 = ct.MapWorldXToClientX(stop);

            // draw beginning shaded area
            g.FillRectangle(brush, r.Left, r.Top, x0 - r.Left, r.Height);

            // draw end shaded area
            g.FillRectangle(brush, x1, r.Top, r.Right - x1, r.Height);
            
            // Store this off so that we can tell, if the render moves without
            // an access from the TimeWindowRelationshipEditor
            offsetLocation = x0;
            // Pixel edges recorded so a caller can see whether the band has moved since it last
            // looked.
            lengthLocation = x1;
        }

        /// <summary>
        /// Tear off handlers for the most common events
        /// </summary>
        private void TimingParameter_ValueChanged(object sender, EventArgs e)
        {
            RequestRedraw();
        }
    }
}
