using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Ties the parameters to the results of one spurious search.
    /// </summary>
    public interface ISpuriousMeasurement : IMeasurement, IDisposable
    {
        ISpuriousParameters Parameters { get; }
        ISpuriousResults Results { get; }
    }
}
