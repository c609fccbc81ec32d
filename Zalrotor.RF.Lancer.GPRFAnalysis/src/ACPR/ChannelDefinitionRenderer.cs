/*
 * Draws an overlay on the spectrum plot. For each channel not marked inactive, it maps the band
 * edges (center frequency plus offset, ± half the bandwidth) to client x, clips them to the plot
 * rectangle, and fills a full-height band. Mains are tinted blue and adjacent channels grey. When
 * the graph's show-power flag is set and the channel has a valid result, the result text is drawn
 * at the band's top-left. Nothing is drawn until Parameters is set; Results is optional.
 */
using System;
using System.Drawing;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    /// <summary>
    /// Shades the band of every active channel around the center frequency (main channels brighter)
    /// and, when the graph asks for it, writes each channel's power above its band.
    /// </summary>
    public class ChannelDefinitionRenderer : Renderer
    {
        IACPRParameters m_parameters;
        IACPRResults m_results;
        /// <summary>
        /// Alpha values 0x40 and 0x30 keep the bands translucent over the trace.
        /// </summary>
        Brush m_mainBrush = new SolidBrush(Color.FromArgb(0x40, 0x00, 0xA0, 0xFF));
        Brush m_adjacentBrush = new SolidBrush(Color.FromArgb(0x30, 0x80, 0x80, 0x80));
        Font m_font = SystemFonts.DefaultFont;

        public ChannelDefinitionRenderer()
        {
            AddDisposable(m_font);
        }

        public IACPRParameters Parameters
        {
            set
            {
                m_parameters = value;
                // Redraws follow channel rebuilds through the collection's ChildChanged event,
                // which its Update raises each time, and follow changes to the show-power flag.
                NotifyHelper.Add(value.ChannelParametersCollection, "ChildChanged", OnChanged, false);
                NotifyHelper.Add(value.Graph.ShowPowerLevelsInGraph, OnChanged, false);
                NotifyHelper.Initialize();
            }
        }

        public IACPRResults Results
        {
            set { m_results = value; }
        }

        public override RenderingPlaneType RenderingPlane
        {
            get { return RenderingPlaneType.Overlay; }
        }

        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            if (m_parameters == null)
            {
                return;
            }
            double cf = m_parameters.CenterFrequency.Value;
            bool showPower = m_parameters.Graph.ShowPowerLevelsInGraph.Value;
            foreach (IACPRChannelParameters ch in m_parameters.ChannelParametersCollection.ChannelParameters)
            {
                if (ch.Inactive.Value)
                {
                    continue;
                }
                double f = cf + ch.FrequencyOffset.Value, half = ch.Bandwidth.Value / 2;
                // For example, a 1 GHz center, 5 MHz offset and 3.84 MHz bandwidth give a band
                // from 1003.08 MHz to 1006.92 MHz before clipping.
                int left = Math.Max(r.Left, ct.MapWorldXToClientX(f - half));
                int right = Math.Min(r.Right, ct.MapWorldXToClientX(f + half));
                // A band wholly outside the plot ends up with right ≤ left after clipping and is
                // skipped, as is a zero-width band.
                if (right <= left)
                {
                    continue;
                }
                g.FillRectangle(ch.IsMain ? m_mainBrush : m_adjacentBrush, left, r.Top, right - left, r.Height);
                // Looked up by channel name, the same key Compute uses when it writes the result.
                IScalarResult power = m_results == null ? null : m_results.GetChannelPower(ch.Name);
                if (showPower && power != null && power.Status != ResultStatus.Invalid)
                {
                    // The result's strings are joined with no separator.
                    g.DrawString(string.Join("", power.ToStrings()), m_font, Brushes.White, left, r.Top + 2);
                }
            }
        }

        void OnChanged(object sender, EventArgs e)
        {
            RequestRedraw();
        }
    }
}
