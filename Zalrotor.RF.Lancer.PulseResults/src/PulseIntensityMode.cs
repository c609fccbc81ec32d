
namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Intensity scaling mode for results
    /// </summary>
    public enum PulseIntensityMode
    {
        /// <summary>
        /// Zero makes linear scaling the default for any unset mode.
        /// </summary>
        LINEAR = 0,
        SQUARE = 1,
        LOG = 2,
    }
}
