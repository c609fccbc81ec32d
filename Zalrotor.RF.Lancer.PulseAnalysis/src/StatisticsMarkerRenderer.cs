/*
 * Draws a measurement marker only when the statistics plot type is Trend. Parameters can only be
 * set, and until they are set Draw draws nothing.
 */
using System.Drawing;

using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public class StatisticsMarkerRenderer : MarkerRenderer
    {
        private IStatisticsParameters m_parameters;

        public StatisticsMarkerRenderer(IMeasurementMarkerParameter marker, IXDomainDescription domainForHorizontal, IXDomainDescription domainForVertical)
            :base(marker, domainForHorizontal, domainForVertical)
        {
        }

        public IStatisticsParameters Parameters
        {
            set
            {
                this.m_parameters = value;
            }
        }

        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            // A missing parameter set or any plot type other than Trend skips drawing entirely.
            if (m_parameters == null)
                return;

            if (m_parameters.PlotType.Value != PulseStatisticsPlotType.Trend)
                return;

            base.Draw(g, ct, r);
        }
    }
}
