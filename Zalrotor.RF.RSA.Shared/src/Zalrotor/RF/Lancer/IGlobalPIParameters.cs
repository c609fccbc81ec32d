using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// Interface for the GlobalPIParameters.
    /// </summary>
    public interface IGlobalPIParameters
    {
        /// <summary>
        /// Gets the GPIB primary address.
        /// </summary>
        /// <value>The GPIB primary address.</value>
        INumericParameter GPIBPrimaryAddress { get; }
    }
}
