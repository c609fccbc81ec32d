using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
    {
    /// <summary>
    /// FSK symbol deviations available as results
    /// </summary>
    public interface IFSKSymbolDeviation
        {
        /// <summary>
        /// Maximum symbol deviation
        /// </summary>
        IScalarResult Max { get;}

        /// <summary>
        /// Minimum symbol deviation
        /// </summary>
        IScalarResult Min { get;}

        /// <summary>
        /// Average symbol deviation
        /// </summary>
        IScalarResult Avg { get;}
        }
    }
