using Zalrotor.RF.Lancer.GPRFAnalysis;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// The spur search ranges.
    /// </summary>
    public interface ISpuriousMeasurementRangeCollection : IMeasurementRangesParameters<ISpuriousMeasurementRange>
    {
    }
}
