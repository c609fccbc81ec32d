/*
 * Extends the generic graph settings with a switch for showing power levels.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    public interface IACPRGraphParameters : IGraphParameters
    {
        IBooleanParameter ShowPowerLevelsInGraph { get; }
    }
}
