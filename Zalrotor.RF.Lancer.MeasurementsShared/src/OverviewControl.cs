namespace Zalrotor.RF.Lancer.Measurements
{
    using System;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Which analysis time value the overview's time window control edits.
    /// </summary>
    [Serializable]
    public enum OverviewControl
    {
        [ValueDescription("Analysis Offset")]
        AnalysisOffset,
        [ValueDescription("Analysis Length")]
        AnalysisLength,
        [ValueDescription("Spectrum Offset")]
        SpectrumOffset,
        [ValueDescription("Spectrum Length")]
        SpectrumLength
    }
}
