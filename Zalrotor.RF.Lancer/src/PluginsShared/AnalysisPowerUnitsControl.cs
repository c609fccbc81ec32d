/*
 * Specializes the generic EnumControl base for the AnalysisPowerUnits enum.
 */
namespace Zalrotor.RF.Lancer.PluginsShared
{
    using Zalrotor.RF.RSA.HI;

    public class AnalysisPowerUnitsControl : EnumControl<AnalysisPowerUnits>
    {
        public AnalysisPowerUnitsControl() : base()
        {
        }
    }
}
