using System;
namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Defines the desintation of the source data (RF or CT).  
    /// </summary>
    [Serializable()]
    [Flags]
    public enum SourceDestination
    {
        /// <summary>
        /// Flags, so RF | CT = 3 names both destinations.
        /// </summary>
        None = 0,
        RF = 1,
        CT = 2
    }
}
