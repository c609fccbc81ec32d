namespace Beltara.Scope.WaveformIO
{
    using System;

    /// <summary>
    /// Supplies a NormalizedVector's samples on demand: Read fills buf from index 0 with up to
    /// length samples starting at offset and returns how many it read.
    /// </summary>
    public interface IReadWaveformData : IDisposable
    {
        long Read(long offset, long length, double[] buf);
    }
}
