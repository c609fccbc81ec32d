/*
 * Declares a two-member range category whose default value, zero, is Reference.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    public enum RangeType
    {
        Spurious = 1,
        Reference = 0
    }
}
