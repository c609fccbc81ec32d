using System;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Analysis length for video bandwidth (VBW) filtering: with VBW on, the filtered length may
    /// not pass the samples of one acquisition (maxLength); with VBW off the length stands.
    /// </summary>
    public static class VBW_Helper
    {
        public static int GetValidVBWLength(MeasurementBase measurement, int length, int maxLength, bool vbwEnabled)
        {
            return vbwEnabled ? Math.Min(length, maxLength) : length;
        }

        public static int GetValidVBWLength(MeasurementBase measurement, int length, int maxLength, bool vbwEnabled, string rangeMessage)
        {
            return GetValidVBWLength(measurement, length, maxLength, vbwEnabled);
        }
    }
}
