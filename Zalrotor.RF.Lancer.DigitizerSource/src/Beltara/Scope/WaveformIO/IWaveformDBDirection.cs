/*
 * Describes one axis of a waveform database grid and converts between cell index and axis value.
 */
namespace Beltara.Scope.WaveformIO
{
    public interface IWaveformDBDirection
    {
        long Count { get; set; }
        double Spacing { get; set; }
        double Offset { get; set; }
        string Units { get; set; }
        double Scale { get; set; }
        double IndexToValue(double index);
        double ValueToIndex(double value);
    }
}
