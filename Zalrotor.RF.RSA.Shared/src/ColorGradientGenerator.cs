using System.Collections.Generic;
using System.Linq;
using System.Drawing;

/**
 * @addtogroup RSA_SHARED_LIBRARY
 * @{
 */

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Generates colors based on an incoming ramp.
    /// </summary>
    public static class ColorGradientGenerator
    {
        /// <summary>
        /// The alpha, the color transparency field.
        /// </summary>
        private const int alpha = 224;
        /// <summary>
        /// The threshold.
        /// </summary>
        private const int threshold = 182;

        /// <summary>
        /// Generates colors based on an incoming ramp.
        /// </summary>
        /// <param name="color">The color.</param>
        public static Color[] GenerateColors(IntensityColor color)
        {
            // Index 0 is always a fully transparent entry, so the lowest intensity draws nothing
            // whatever ramp is chosen.
            List<Color> colors = new List<Color>();
            colors.Add(Color.FromArgb(0, Color.Black));

            // An IntensityColor not listed here adds no entries, leaving only the transparent
            // entry; the later steps then make that single entry alpha 160.
            switch (color)
            {
                case IntensityColor.Red:
                    MapRed(colors);
                    break;
                case IntensityColor.Green:
                    MapGreen(colors);
                    break;
                case IntensityColor.Blue:
                    MapBlue(colors);
                    break;
                case IntensityColor.Cyan:
                    MapCyan(colors);
                    break;
                case IntensityColor.Yellow:
                    MapYellow(colors);
                    break;
                case IntensityColor.Magenta:
                    MapMagenta(colors);
                    break;
                case IntensityColor.Gray:
                    MapGray(colors);
                    break;
                case IntensityColor.BinaryCyan:
                    MapBinaryCyan(colors);
                    break;
                case IntensityColor.Temperature:
                    MapTemperature(colors);
                    break;
                case IntensityColor.Spectral:
                    MapSpectral(colors);
                    break;
            }

            // The last entry is never removed, because index 0 is always present, so
            // numberOfColors is at least 1.
            int numberOfColors = colors.Count;
            // The top entry has its alpha lowered to 160 whatever alpha its ramp gave it.
            colors[numberOfColors - 1] = Color.FromArgb(160, colors[numberOfColors - 1]);

            List<Color> newColors = new List<Color>();
            // Each channel is premultiplied by alpha, rounded down. For example, A=224 and R=255
            // gives 255*224/255 = 224, and A=0 gives an all-zero color.
            for (int i = 0; i < colors.Count; i++)
            {
                Color colr = colors[i];
                Color newColor = Color.FromArgb(
                    colr.A,
                    colr.R * colr.A / 0xff,
                    colr.G * colr.A / 0xff,
                    colr.B * colr.A / 0xff);
                newColors.Add(newColor);
            }

            return newColors.ToArray();
        }

        /// <summary>
        /// Maps the red.
        /// </summary>
        /// <param name="colors">The colors.</param>
        private static void MapRed(List<Color> colors)
        {
            // Single-hue ramps start at threshold 182, so each adds 256-182 = 74 entries and the
            // whole array holds 75 colors.
            for (int j = threshold; j < 256; j++)
            {
                // Alpha grows with intensity: j=182 gives 224*182/256 = 159 and j=255 gives 223,
                // which is always below the alpha constant.
                colors.Add(Color.FromArgb(alpha * j / 256, j, 0, 0));
            }
        }

        /// <summary>
        /// Maps the greens.
        /// </summary>
        /// <param name="colors">The colors.</param>
        private static void MapGreen(List<Color> colors)
        {
            for (int j = threshold; j < 256; j++)
            {
                colors.Add(Color.FromArgb(alpha * j / 256, 0, j, 0));
            }
        }

        /// <summary>
        /// Maps the blues.
        /// </summary>
        /// <param name="colors">The colors.</param>
        private static void MapBlue(List<Color> colors)
        {
            for (int j = threshold; j < 256; j++)
            {
                colors.Add(Color.FromArgb(alpha * j / 256, 0, 0, j));
            }
        }

        /// <summary>
        /// Maps the cyan.
        /// </summary>
        /// <param name="colors">The colors.</param>
        private static void MapCyan(List<Color> colors)
        {
            for (int j = threshold; j < 256; j++)
            {
                colors.Add(Color.FromArgb(alpha * j / 256, 0, j, j));
            }
        }

        /// <summary>
        /// Maps the yellows.
        /// </summary>
        /// <param name="colors">The colors.</param>
        private static void MapYellow(List<Color> colors)
        {
            for (int j = threshold; j < 256; j++)
            {
                colors.Add(Color.FromArgb(alpha * j / 256, j, j, 0));
            }
        }

        /// <summary>
        /// Maps the magenta.
        /// </summary>
        /// <param name="colors">The colors.</param>
        private static void MapMagenta(List<Color> colors)
        {
            for (int j = threshold; j < 256; j++)
            {
                colors.Add(Color.FromArgb(alpha * j / 256, j, 0, j));
            }
        }

        /// <summary>
        /// Maps the gray.
        /// </summary>
        /// <param name="colors">The colors.</param>
        private static void MapGray(List<Color> colors)
        {
            for (int j = threshold; j < 256; j++)
            {
                colors.Add(Color.FromArgb(alpha * j / 256, j, j, j));
            }
        }

        /// <summary>
        /// Maps the binary cyan.
        /// </summary>
        /// <param name="colors">The colors.</param>
        private static void MapBinaryCyan(List<Color> colors)
        {
            // Adds one opaque-ish cyan entry, so this table has exactly two colors: transparent,
            // then cyan (made alpha 160 later).
            colors.Add(Color.FromArgb(alpha, 0, 255, 255));
        }

        /// <summary>
        /// Maps the temperature.
        /// </summary>
        /// <param name="colors">The colors.</param>
        private static void MapTemperature(List<Color> colors)
        {
            //from dark blue to blue
            for (int i = threshold; i < 256; i++)
            {
                // Adds the dim fade-in of 74 entries, and the four 256-entry legs follow it,
                // giving 1 + 74 + 1024 = 1099 colors. Neighbouring legs repeat their shared end
                // color once.
                colors.Add(Color.FromArgb(alpha * i / 256, 0, 0, i));
            }

            //from blue to cyan
            for (int i = 0; i < 256; i++)
            {
                // The later legs keep a fixed alpha of 224, so only the first leg fades in.
                colors.Add(Color.FromArgb(alpha, 0, i, 255));
            }

            //from cyan to green
            for (int i = 0; i < 256; i++)
            {
                colors.Add(Color.FromArgb(alpha, 0, 255, 255 - i));
            }

            //from green to yellow
            for (int i = 0; i < 256; i++)
            {
                colors.Add(Color.FromArgb(alpha, i, 255, 0));
            }

            //from yellow to red
            for (int i = 0; i < 256; i++)
            {
                colors.Add(Color.FromArgb(alpha, 255, 255 - i, 0));
            }
        }

        /// <summary>
        /// Maps the spectral.
        /// </summary>
        /// <param name="colors">The colors.</param>
        private static void MapSpectral(List<Color> colors)
        {
            //from dark red to red
            for (int i = threshold; i < 256; i++)
            {
                // The spectral ramp is built the same way as the temperature ramp but runs the
                // other way in hue, with the same count of 1099 colors.
                colors.Add(Color.FromArgb(alpha * i / 256, i, 0, 0));
            }

            //from red to yellow
            for (int i = 0; i < 256; i++)
            {
                colors.Add(Color.FromArgb(alpha, 255, i, 0));
            }

            //from yellow to green
            for (int i = 0; i < 256; i++)
            {
                colors.Add(Color.FromArgb(alpha, 255 - i, 255, 0));
            }

            //from green to cyan
            for (int i = 0; i < 256; i++)
            {
                colors.Add(Color.FromArgb(alpha, 0, 255, i));
            }

            //from cyan to blue
            for (int i = 0; i < 256; i++)
            {
                colors.Add(Color.FromArgb(alpha, 0, 255 - i, 255));
            }
        }
    }
}
