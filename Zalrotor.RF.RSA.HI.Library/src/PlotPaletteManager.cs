/*
 * Builds one PlotPalette per colour scheme when the class is first used and hands them out by
 * scheme key. The static constructor fills the dictionary once with the Classic, Light and Dark
 * entries, and nothing else writes to it afterwards. GetPalette is a plain lookup, so every caller
 * asking for the same scheme gets the entry built here.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Mapping scheme names to struct PlotPalette objects (use the <see cref="GetPalette"/> class to get a reference to it)
    /// </summary>
    public static class PlotPaletteManager
    {
        /// <summary>
        /// Filled only by the static constructor, with exactly three keys.
        /// </summary>
        private static Dictionary<ColorSchemeSelection, PlotPalette> palettes;

        /// <summary>
        /// Initialize the structure to the preferred colors for each of the three palettes
        /// </summary>
        static PlotPaletteManager()
        {
            // The static constructor runs once, before the first GetPalette call.
            palettes = new Dictionary<ColorSchemeSelection, PlotPalette>();

            ////////////////
            PlotPalette palette;
            // Each scheme starts from a freshly constructed PlotPalette, so no field set for one
            // scheme carries over into the next.
            palette = new PlotPalette();

            palette.Background = Color.FromArgb(5, 5, 54); // Navy blue
            palette.Foreground = Color.White;
            palette.Graticule = Color.DimGray;
            palette.Trace1 = Color.FromArgb(128, 255, 255);
            palette.Trace2 = Color.FromArgb(255, 255, 128);
            palette.Trace3 = Color.FromArgb(0, 255, 128);
            palette.Trace4 = Color.FromArgb(62, 158, 255);
            palette.Trace5 = Color.FromArgb(255, 128, 64);
            palette.MeasurementFrequency = Color.Magenta;
            palette.StatusText = Color.Yellow;
            // The four-argument FromArgb takes alpha first, so 159 makes this shading partly
            // transparent over the plot.
            palette.ShadedBackground = Color.FromArgb(159, 56, 56, 94);
            palette.RefLevel = Color.LightGray;
            palette.SearchArea = Color.Orange;
            palette.SearchMatch = Color.Red;
            palette.HorizontalSpan = Color.DodgerBlue;
            // Translucent fill paired with the opaque TriggerPen below, which has the same RGB.
            palette.TriggerBrush = Color.FromArgb(127, 158, 62, 255);
            palette.TriggerPen = Color.FromArgb(158, 62, 255);
            palette.ErsatzMarker = Color.Magenta;
            palette.ConstellationSymbols1 = Color.FromArgb(255, 128, 64);
            palette.ConstellationSymbols2 = Color.FromArgb(255, 0, 128);

            palette.SpuriousRangeAbs = Color.LightGreen;
            palette.SpuriousRangeRel = Color.PowderBlue;
            palette.SpuriousHighlight = Color.Chartreuse;

            palette.PulseReference = Color.White;

            // Stored under Classic only after every field is set.
            palettes[ColorSchemeSelection.Classic] = palette;


            ////////////////
            palette = new PlotPalette();

            palette.Background = Color.White;
            palette.Foreground = Color.Black;
            palette.Graticule = Color.LightGray;
            palette.Trace1 = Color.MediumBlue;
            palette.Trace2 = Color.SaddleBrown;
            palette.Trace3 = Color.ForestGreen;
            palette.Trace4 = Color.DarkViolet;
            palette.Trace5 = Color.MediumVioletRed;
            palette.MeasurementFrequency = Color.Magenta;
            palette.StatusText = Color.FromArgb(0, 82, 164);
            // The alpha of 191 keeps the light-grey shading partly see-through on the white
            // background.
            palette.ShadedBackground = Color.FromArgb(191, 216, 216, 216);
            palette.RefLevel = Color.DarkGray;
            palette.SearchArea = Color.Gold;
            palette.SearchMatch = Color.Red;
            palette.HorizontalSpan = Color.DodgerBlue;
            // This overload keeps Teal's RGB and swaps in an alpha of 95, which matches the fill
            // to TriggerPen.
            palette.TriggerBrush = Color.FromArgb(95, Color.Teal);
            palette.TriggerPen = Color.Teal;
            palette.ErsatzMarker = Color.Magenta;
            palette.ConstellationSymbols1 = Color.FromArgb(255, 128, 64);
            palette.ConstellationSymbols2 = Color.FromArgb(255, 0, 128);

            palette.SpuriousRangeAbs = Color.Green;
            palette.SpuriousRangeRel = Color.Blue;
            palette.SpuriousHighlight = Color.Chartreuse;

            palette.PulseReference = Color.DarkGray;

            // The Light scheme swaps to dark traces and text, so they contrast with the white
            // background.
            palettes[ColorSchemeSelection.Light] = palette;


            ////////////////
            palette = new PlotPalette();

            palette.Background = Color.Black;
            palette.Foreground = Color.White;
            palette.Graticule = Color.DimGray;
            palette.Trace1 = Color.FromArgb(255, 255, 64);
            palette.Trace2 = Color.FromArgb(64, 255, 255);
            palette.Trace3 = Color.FromArgb(0, 255, 128);
            palette.Trace4 = Color.FromArgb(0, 128, 255);
            palette.Trace5 = Color.FromArgb(255, 128, 64);
            palette.MeasurementFrequency = Color.Magenta;
            palette.StatusText = Color.Yellow;
            // Mid-grey shading at alpha 191, the same transparency as in the Light scheme.
            palette.ShadedBackground = Color.FromArgb(191, 95, 95, 95);
            palette.RefLevel = Color.LightGray;
            palette.SearchArea = Color.Orange;
            palette.SearchMatch = Color.Red;
            palette.HorizontalSpan = Color.DodgerBlue;
            // Same pattern as in Light: alpha 159 applied to the colour used by TriggerPen.
            palette.TriggerBrush = Color.FromArgb(159, Color.DarkCyan);
            palette.TriggerPen = Color.DarkCyan;
            palette.ErsatzMarker = Color.Magenta;
            // The two constellation symbol colours are reversed compared with the Classic and
            // Light schemes.
            palette.ConstellationSymbols1 = Color.FromArgb(255, 0, 128);
            palette.ConstellationSymbols2 = Color.FromArgb(255, 128, 64);

            palette.SpuriousRangeAbs = Color.LightGreen;
            palette.SpuriousRangeRel = Color.PowderBlue;
            palette.SpuriousHighlight = Color.Chartreuse;

            palette.PulseReference = Color.White;

            palettes[ColorSchemeSelection.Dark] = palette;
        }

        /// <summary>
        /// Returns a reference to the PlotPalette object containing all the preferred colors
        /// </summary>
        /// <param name="scheme">The scheme object to compare against</param>
        /// <returns></returns>
        public static PlotPalette GetPalette(ColorSchemeSelection scheme)
        {
            // The dictionary indexer throws KeyNotFoundException for any ColorSchemeSelection
            // other than the three keys added above.
            return palettes[scheme];
        }

    }
}
