/*
 * Draws straight limit lines in the overlay plane of the spurious plot, one per enabled range and
 * limit kind. Each line runs from the range's start frequency and start level to its stop
 * frequency and stop level. Setting Parameters and Results subscribes to the limit display
 * setting, range changes and reference power changes, and each of these only requests a redraw.
 * Draw reads every value anew on each call.
 */
using System;
using System.Drawing;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Draws the limit line of every enabled range across it when limits are shown: the absolute
    /// limit, and the relative limit above the reference power when the reference is valid.
    /// </summary>
    public class RangesRenderer : Renderer
    {
        ISpuriousParameters m_parameters;
        ISpuriousResults m_results;
        /// <summary>
        /// Orange for absolute limits, light green for relative ones.
        /// </summary>
        Pen m_absolute = new Pen(Color.Orange);
        Pen m_relative = new Pen(Color.LightGreen);

        public ISpuriousParameters Parameters
        {
            set
            {
                m_parameters = value;
                // Parameters must be set before Draw can show anything; Results alone draws
                // nothing.
                NotifyHelper.Add(value.ShowLimits, OnChanged, false);
                NotifyHelper.Add(value.Ranges, "FrequencyRangeChanged", OnChanged, false);
                NotifyHelper.Initialize();
            }
        }

        public ISpuriousResults Results
        {
            set
            {
                m_results = value;
                NotifyHelper.Add(value.ReferencePower, "ValueChanged", OnChanged, false);
                NotifyHelper.Initialize();
            }
        }

        public override RenderingPlaneType RenderingPlane
        {
            get { return RenderingPlaneType.Overlay; }
        }

        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            // Nothing is drawn until Parameters is set, or while limits are hidden.
            if (m_parameters == null || m_parameters.ShowLimits.Value == LimitsAppearance.Hidden)
            {
                return;
            }
            // Relative lines need a reference, so without results or with an invalid reference
            // power only absolute lines are drawn.
            bool relativeValid = m_results != null && m_results.ReferencePower.Status != ResultStatus.Invalid;
            double reference = relativeValid ? m_results.ReferencePower.GetValue(UnitsType.dBm) : 0;
            for (int i = 0; i < m_parameters.Ranges.Count; i++)
            {
                ISpuriousMeasurementRange range = m_parameters.Ranges[i];
                // Null or disabled ranges are skipped.
                if (range == null || !range.Enabled.Value)
                {
                    continue;
                }
                LimitType type = range.LimitTypeSelection.Value;
                if (LimitTypeHelper.IncludesAbsolute(type))
                {
                    Line(g, ct, m_absolute, range, range.AbsoluteLimitStart.Value, range.AbsoluteLimitStop.Value);
                }
                if (LimitTypeHelper.IncludesRelative(type) && relativeValid)
                {
                    // Relative limits are dB offsets added to the reference in dBm. Example:
                    // reference -10 dBm with relative limits -50 and -60 draws from -60 dBm to -70
                    // dBm.
                    Line(g, ct, m_relative, range, reference + range.RelativeLimitStart.Value, reference + range.RelativeLimitStop.Value);
                }
            }
        }

        static void Line(Graphics g, CoordinateTransform ct, Pen pen, ISpuriousMeasurementRange range, double start, double stop)
        {
            // X is frequency and Y the level; the transform maps both ends into client pixels.
            g.DrawLine(pen, ct.MapWorldToClientCoordinates(range.StartFrequency.Value, start), ct.MapWorldToClientCoordinates(range.StopFrequency.Value, stop));
        }

        void OnChanged(object sender, EventArgs e)
        {
            // Every subscribed change only asks for a redraw, and Draw then reads the current
            // values.
            RequestRedraw();
        }
    }
}
