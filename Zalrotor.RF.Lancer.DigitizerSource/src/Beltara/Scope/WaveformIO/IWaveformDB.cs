namespace Beltara.Scope.WaveformIO
{
    /// <summary>
    /// A waveform database: hit counts per (vertical, horizontal) cell.
    /// </summary>
    public interface IWaveformDB
    {
        IWaveformDBDirection Vertical { get; }
        IWaveformDBDirection Horizontal { get; }
        ulong this[long vIndex, long hIndex] { get; set; }
        string SourceName { get; set; }
        ulong WriteCount { get; set; }
    }
}
