namespace Zalrotor.RF.Lancer.Measurements
{
    using System;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// DPX trace points; each value is its point count (callers compare it with the bitmap width).
    /// </summary>
    [Serializable]
    public enum DPxTracePointsType
    {
        [ValueDescription("501")]
        Points501 = 501,
        [ValueDescription("801")]
        Points801 = 801,
        [ValueDescription("2401")]
        Points2401 = 2401,
        [ValueDescription("4001")]
        Points4001 = 4001,
        [ValueDescription("10401")]
        Points10401 = 10401
    }
}
