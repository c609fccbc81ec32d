using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Time plot of the signal vs time views, with the reference level bar.
    /// </summary>
    public class SignalVsTimeTimePlot : TimePlot
    {
        private ReferenceLevelRenderer reflevRenderer = new ReferenceLevelRenderer();

        public SignalVsTimeTimePlot()
        {
            AddRenderer(reflevRenderer);
        }

        public INumericParameter ReferenceLevel
        {
            set { reflevRenderer.ReferenceLevel = value; }
        }
    }
}
