namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Status conditions the measurements raise (values are the status
    /// condition numbers).
    /// </summary>
    internal enum StatusEnum
    {
        InvalidSettings = 100,
        AnalysisFailed = 106,
        MathTraceOperandInvalid = 109,
        MathTraceResultInvalid = 126,
        BandwidthRestricted = 1000,
        CorrectionsApplied = 1037
    }

    internal static class StatusEnumExtensions
    {
        public static int AsInt(this StatusEnum status)
        {
            return (int)status;
        }
    }
}
