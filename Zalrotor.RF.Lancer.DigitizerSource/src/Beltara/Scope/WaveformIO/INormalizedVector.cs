namespace Beltara.Scope.WaveformIO
{
    /// <summary>
    /// A sampled waveform: Count points spaced Horizontal.Spacing apart, point ZeroIndex at time zero.
    /// </summary>
    public interface INormalizedVector
    {
        long Count { get; set; }
        double this[long index] { get; set; }
        INormalizedHorizontal Horizontal { get; }
        INormalizedVertical Vertical { get; }
        int WindowSize { get; set; }
        double XIncr { get; set; }
        double ZeroIndex { get; set; }
        void Clear();
    }
}
