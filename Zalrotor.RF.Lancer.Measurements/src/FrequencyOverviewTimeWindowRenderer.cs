/*
 * Draws the analysis and spectrum time windows as horizontal lines over the frequency overview.
 * Setting Results subscribes to both time range change events, and setting Parameters subscribes
 * to the overview control selection; each of these events only requests a redraw. Draw then
 * rereads the current control and ranges, sets both pens' dash styles, and draws the two windows.
 * Either property can be set first: Draw skips everything until Results exists, and without
 * Parameters it treats the analysis window as the edited one.
 */
using System;
using System.Drawing;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Marks the analysis window (blue) and the spectrum window (red) on the frequency overview:
    /// horizontal lines at the first and last line each window covers, counted up from the
    /// bottom; the one the time window control edits is drawn solid.
    /// </summary>
    public class FrequencyOverviewTimeWindowRenderer : Renderer
    {
        private IFrequencyOverviewParameters m_parameters;
        private IFrequencyOverviewResults m_results;
        private Pen m_analysisPen = new Pen(Color.Blue);
        private Pen m_spectrumPen = new Pen(Color.Red);

        public IFrequencyOverviewParameters Parameters
        {
            set
            {
                m_parameters = value;
                // Subscribing to the control parameter lets the solid/dashed choice follow the
                // user's control selection, not only range changes.
                NotifyHelper.Add(value.ControlParameter, "ValueChanged", OnChanged, false);
                NotifyHelper.Initialize();
            }
        }

        public IFrequencyOverviewResults Results
        {
            set
            {
                m_results = value;
                NotifyHelper.Add(value, "AnalysisTimeRangeChanged", OnChanged, false);
                NotifyHelper.Add(value, "SpectrumTimeRangeChanged", OnChanged, true);
                NotifyHelper.Initialize();
            }
        }

        public override RenderingPlaneType RenderingPlane
        {
            get { return RenderingPlaneType.Overlay; }
        }

        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            // Without results there are no ranges to read, so nothing is drawn; Parameters alone
            // is not enough.
            if (m_results == null)
            {
                return;
            }
            // Only the two spectrum controls count as spectrum editing; any other control value,
            // or no parameters at all, leaves the analysis window solid.
            bool spectrumControl = m_parameters != null &&
                (m_parameters.ControlParameter.Value == OverviewControl.SpectrumOffset || m_parameters.ControlParameter.Value == OverviewControl.SpectrumLength);
            m_analysisPen.DashStyle = spectrumControl ? System.Drawing.Drawing2D.DashStyle.Dash : System.Drawing.Drawing2D.DashStyle.Solid;
            m_spectrumPen.DashStyle = spectrumControl ? System.Drawing.Drawing2D.DashStyle.Solid : System.Drawing.Drawing2D.DashStyle.Dash;
            // Analysis is drawn before spectrum, so where the lines coincide the red spectrum line
            // is on top.
            DrawWindow(g, r, m_analysisPen, m_results.AnalysisTimeRange);
            DrawWindow(g, r, m_spectrumPen, m_results.SpectrumTimeRange);
        }

        private static void DrawWindow(Graphics g, Rectangle r, Pen pen, LineRange range)
        {
            // A zero or negative range draws nothing, so an empty window leaves no stray lines at
            // its first and last positions.
            if (range.Range <= 0)
            {
                return;
            }
            foreach (long line in new[] { range.First, range.Last })
            {
                // Line numbers are used directly as pixel offsets up from the bottom; with
                // r.Bottom = 400, First = 30 and Last = 90, lines land at y = 370 and y = 310.
                int y = r.Bottom - (int)line;
                g.DrawLine(pen, r.Left, y, r.Right, y);
            }
        }

        private void OnChanged(object sender, EventArgs e)
        {
            RequestRedraw();
        }

        protected override void DoDispose()
        {
            // The renderer creates and owns both pens, so it releases them before the base
            // disposal.
            m_analysisPen.Dispose();
            m_spectrumPen.Dispose();
            base.DoDispose();
        }
    }
}
