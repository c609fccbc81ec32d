
namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Info:     Defines the processing applied to every acquire data point before being added to the accumulation array
    /// Purpose:  Allows the user to effect the spectrum acquisition and waveform results with each new acquisition
    /// </summary>
    public enum TraceProcessing
    {
        /// <summary>
        /// None is shown as "Normal" to the user.
        /// </summary>
        [ValueDescription("Normal")]
        None = 0,
        Average = 1,
        [ValueDescription("Max Hold")]
        MaxHold = 2,
        [ValueDescription("Min Hold")]
        MinHold = 3,
        /// <summary>
        /// Hold and Average have no description, so their member names appear as is.
        /// </summary>
        Hold = 4
    }
}
