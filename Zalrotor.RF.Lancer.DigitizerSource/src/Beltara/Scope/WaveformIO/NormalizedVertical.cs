/*
 * Stores the vertical axis unit name, which starts as volts until a caller sets it.
 */
namespace Beltara.Scope.WaveformIO
{
    public class NormalizedVertical : INormalizedVertical
    {
        private string m_units = "V";

        public string Units
        {
            get { return m_units; }
            set { m_units = value; }
        }
    }
}
