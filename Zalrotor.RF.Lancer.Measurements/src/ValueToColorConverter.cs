using System;
using System.Drawing;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Maps values from ValueMin to ValueMax onto the color ramp of an intensity color scheme.
    /// </summary>
    public class ValueToColorConverter
    {
        private Color[] m_colors = ColorGradientGenerator.GenerateColors(IntensityColor.Red);

        public int ValueMin { get; set; }

        public int ValueMax { get; set; }

        public IntensityColor ColorScheme
        {
            set { m_colors = ColorGradientGenerator.GenerateColors(value); }
        }

        public Color LookupColor(int value)
        {
            double range = Math.Max(1, ValueMax - ValueMin);
            double fraction = Math.Min(1.0, Math.Max(0.0, (value - ValueMin) / range));
            return m_colors[(int)Math.Round(fraction * (m_colors.Length - 1))];
        }

        /// <summary>
        /// Gets the color of every value from ValueMin to ValueMax, as pixel data.
        /// </summary>
        public PixelData[] PixelDataMap
        {
            get
            {
                PixelData[] map = new PixelData[Math.Max(0, ValueMax - ValueMin) + 1];
                for (int i = 0; i < map.Length; i++)
                {
                    Color c = LookupColor(ValueMin + i);
                    map[i].alpha = c.A;
                    map[i].red = c.R;
                    map[i].green = c.G;
                    map[i].blue = c.B;
                }
                return map;
            }
        }
    }
}
