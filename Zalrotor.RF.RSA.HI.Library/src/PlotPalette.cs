/*
 * Holds the colours of one plot colour scheme in a value type, so assigning a palette copies every
 * colour and changing the copy leaves the original as it was. A palette made with default or new
 * has each field Color.Empty until it is set.
 */
using System.Drawing;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// The colours of one plot colour scheme (filled in by <see cref="PlotPaletteManager"/>).
    /// </summary>
    public struct PlotPalette
    {
        public Color Background;
        public Color Foreground;
        public Color Graticule;
        /// <summary>
        /// One colour for each of five traces.
        /// </summary>
        public Color Trace1;
        public Color Trace2;
        public Color Trace3;
        public Color Trace4;
        public Color Trace5;
        public Color MeasurementFrequency;
        public Color StatusText;
        public Color ShadedBackground;
        public Color RefLevel;
        public Color SearchArea;
        public Color SearchMatch;
        public Color HorizontalSpan;
        public Color TriggerBrush;
        public Color TriggerPen;
        public Color ErsatzMarker;
        public Color ConstellationSymbols1;
        public Color ConstellationSymbols2;
        public Color SpuriousRangeAbs;
        public Color SpuriousRangeRel;
        public Color SpuriousHighlight;
        public Color PulseReference;
    }
}
