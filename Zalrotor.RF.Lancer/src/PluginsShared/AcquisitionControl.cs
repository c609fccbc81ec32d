/*
 * Picks what sets an acquisition's extent: automatic, time length, sample count or frequency
 * range.
 */
namespace Zalrotor.RF.Lancer.PluginsShared
{
    public enum AcquisitionControl
    {
        Auto,
        TimeLength,
        Samples,
        FrequencyRange
    }
}
