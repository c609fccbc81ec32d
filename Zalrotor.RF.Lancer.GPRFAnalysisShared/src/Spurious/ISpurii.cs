using System;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// The spurs found: the listed ones by a one-based index (strongest first), all of them by GetSpur.
    /// </summary>
    public interface ISpurii
    {
        int Count { get; }
        ISpurious this[int index] { get; }
        event EventHandler ValueChanged;
        int TotalCount { get; }
        ISpurious GetSpur(int index);
    }
}
