/*
 * Holds only the unit name of the vertical axis.
 */
namespace Beltara.Scope.WaveformIO
{
    public interface INormalizedVertical
    {
        string Units { get; set; }
    }
}
