using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// A view whose plot other displays can line up with.
    /// </summary>
    public interface IProvideReferencePlot
    {
        Plot ReferencePlot { get; }
    }
}
