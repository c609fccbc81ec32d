namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Status condition numbers the spectrogram line collections report.
    /// </summary>
    internal static class SanityItem
    {
        public const int SpectrogramCantGetIQData = 104;
        public const int SpectrogramAnalysisFailue = 106;
        public const int SpectrogramMoreRBW = 1002;
        public const int SpectrogramLessRBW = 1004;
    }
}
