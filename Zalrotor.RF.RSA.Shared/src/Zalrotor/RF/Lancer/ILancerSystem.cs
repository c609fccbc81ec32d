using Zalrotor.RF.RSA.Shared;
using System.Runtime.Remoting;

namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// Interface for the LancerSystem, the shared data among the three instances.
    /// </summary>
    public interface ILancerSystem : IRSASystem
    {
        /// <summary>
        /// Gets or sets the global H I parameters.
        /// </summary>
        /// <value>The global H I parameters.</value>
        IGlobalHIParameters GlobalHIParameters { get; set; }

        /// <summary>
        /// Gets or sets the global P I parameters.
        /// </summary>
        /// <value>The global P I parameters.</value>
        IGlobalPIParameters GlobalPIParameters { get; set; }

    }
}
