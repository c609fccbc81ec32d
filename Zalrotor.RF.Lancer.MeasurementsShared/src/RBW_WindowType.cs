/*
 * Lists the window shapes that can be chosen for the spectrum RBW filter. Each member carries its
 * description text in a ValueDescription attribute, and the member name is what the code compares.
 */
namespace Zalrotor.RF.Lancer.Measurements
{
    using System;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Window of the spectrum RBW filter.
    /// </summary>
    [Serializable]
    public enum RBW_WindowType
    {
        [ValueDescription("Kaiser (RBW)")]
        Kaiser,
        [ValueDescription("Flat-Top")]
        FlatTop,
        [ValueDescription("Gaussian")]
        Gaussian,
        [ValueDescription("Blackman-Harris 4B")]
        BlackmanHarris,
        [ValueDescription("Hamming")]
        Hamming,
        [ValueDescription("Hann")]
        Hann,
        /// <summary>
        /// The description drops the four-term detail that the member name carries.
        /// </summary>
        [ValueDescription("Minimum Sidelobe")]
        FourTermMinimumSidelobe,
        [ValueDescription("CISPR")]
        CISPR
    }
}
