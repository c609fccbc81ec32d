namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Indexes of the DPSA tracks (bitmap and traces) in the trace arrays.
    /// </summary>
    internal static class DPxLancerMeasurement
    {
        public const int BitmapTrackIndex = 0;
        public const int MaxTraceTrackIndex = 1;
        public const int MinTraceTrackIndex = 2;
        public const int AvgTraceTrackIndex = 3;
        public const int MathTraceTrackIndex = 4;
    }
}
