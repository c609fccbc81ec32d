/*
 * Fixed cell names and trace labels shared by the DPSA code.
 */
namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Cell names and labels of the DPSA traces.
    /// </summary>
    internal static class Descriptors
    {
        /// <summary>
        /// Five, matching the five trace cell names below and the track indexes 0 to 4.
        /// </summary>
        public const int StandardTraceCount = 5;
        public const string TraceBitmapName = "bitmap";
        public const string TraceMaxName = "traceMax";
        public const string TraceMinName = "traceMin";
        public const string TraceAvgName = "traceAvg";
        public const string TraceMathName = "traceMath";
        public const string MathTraceName = "Math";
        public const string TraceMinMaxProcessorName = "processingMinMax";
        /// <summary>
        /// Parallel to TraceProcessorNames: index 0 pairs "+Peak" with "processing1".
        /// </summary>
        public static readonly string[] TraceNames = { "+Peak", "-Peak", "Avg" };
        public static readonly string[] TraceProcessorNames = { "processing1", "processing2", "processing3" };
    }
}
