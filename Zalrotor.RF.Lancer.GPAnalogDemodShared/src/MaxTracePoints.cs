/*
 * Selectable limits on trace points. MaxTracePointsHelper turns each of the first four into a
 * point cap, while NoLimit disables decimation instead.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    [Serializable]
    public enum MaxTracePoints
    {
        [ValueDescriptionAttribute("1K")]
        OneK = 0,
        [ValueDescriptionAttribute("10K")]
        TenK,
        [ValueDescriptionAttribute("100K")]
        OneHundredK,
        [ValueDescriptionAttribute("1M")]
        OneM,
        [ValueDescriptionAttribute("Never decimate")]
        NoLimit
    }
}
