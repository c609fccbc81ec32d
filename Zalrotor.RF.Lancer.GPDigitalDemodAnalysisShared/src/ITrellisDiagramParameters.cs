using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Configuration parameters for the trellis diagram measurement.
    /// </summary>
    public interface ITrellisDiagramParameters : IDiagramParameters
    {
    }
}
