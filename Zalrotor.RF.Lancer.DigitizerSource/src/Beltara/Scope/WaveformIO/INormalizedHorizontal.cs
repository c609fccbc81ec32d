/*
 * Maps sample indices to axis values and back, using Spacing and ZeroIndex.
 */
namespace Beltara.Scope.WaveformIO
{
    public interface INormalizedHorizontal
    {
        double Spacing { get; }
        double ZeroIndex { get; }
        string Units { get; set; }
        double IndexToValue(double index);
        double ValueToIndex(double value);
    }
}
