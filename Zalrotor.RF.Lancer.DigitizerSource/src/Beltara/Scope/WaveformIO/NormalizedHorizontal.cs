/*
 * Implements the time axis with seconds and a spacing of 1 as defaults, so an untouched axis maps
 * an index to index minus ZeroIndex.
 */
namespace Beltara.Scope.WaveformIO
{
    /// <summary>
    /// Time axis of a NormalizedVector: time = (index - ZeroIndex) * Spacing.
    /// </summary>
    public class NormalizedHorizontal : INormalizedHorizontal
    {
        private string m_units = "s";

        public double Spacing { get; set; } = 1.0;

        public double ZeroIndex { get; set; }

        public string Units
        {
            get { return m_units; }
            set { m_units = value; }
        }

        public double IndexToValue(double index)
        {
            return (index - ZeroIndex) * Spacing;
        }

        public double ValueToIndex(double value)
        {
            // This is the inverse of IndexToValue. For example, Spacing 1e-9 and ZeroIndex 500
            // send 2e-7 to index 700. A zero Spacing yields infinity or NaN.
            return value / Spacing + ZeroIndex;
        }
    }
}
