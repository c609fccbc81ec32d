/*
 * Keeps a strip bitmap in step with the spectrogram result. Setting Parameters, Result or
 * GlobalHIParameters registers change notices, and each notice rebuilds every strip and asks for a
 * redraw. Resizing asks the measurement for as many lines as there are strips and then rebuilds.
 * The two mapping methods convert between spectrogram line numbers and display rows around the
 * vertical offset.
 */
using System;
using System.Drawing;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Draws the spectrogram: one pixel row per line, line 0 (the newest) at the bottom and the
    /// vertical offset's line first, each point coloured by where its value lies between the
    /// colour mapping minimum and maximum, on the intensity colour scheme.
    /// </summary>
    public class SpectrogramRenderer : OGramRendererBase
    {
        private ISpectrogramParameters m_parameters;
        private ISpectrogramResult m_result;
        /// <summary>
        /// Starts with the default scheme's gradient, so Rebuild has colours before
        /// GlobalHIParameters is set.
        /// </summary>
        private Color[] m_colors = ColorGradientGenerator.GenerateColors(default(IntensityColor));
        private IEnumParameter<IntensityColor> m_intensityColor;
        private FloatArray m_spectrum = new FloatArray();

        public ISpectrogramParameters Parameters
        {
            set
            {
                m_parameters = value;
                RequestLines();
                NotifyHelper.Add(value.ColorMappingMinY, "ValueChanged", OnDisplayChanged, false);
                NotifyHelper.Add(value.ColorMappingMaxY, "ValueChanged", OnDisplayChanged, false);
                NotifyHelper.Add(value.VerticalOffset, "ValueChanged", OnDisplayChanged, false);
                NotifyHelper.Initialize();
            }
        }

        public ISpectrogramResult Result
        {
            set
            {
                m_result = value;
                NotifyHelper.Add(value, "NewLines", OnDisplayChanged, false);
                NotifyHelper.Add(value, "LineChanged", OnDisplayChanged, false);
                NotifyHelper.Add(value, "RangeOfLinesChanged", OnDisplayChanged, false);
                NotifyHelper.Add(value, "ValueChanged", OnDisplayChanged, true);
                NotifyHelper.Initialize();
            }
        }

        public IGlobalHIParameters GlobalHIParameters
        {
            set
            {
                m_intensityColor = value.IntensityColorGradient;
                NotifyHelper.Add(m_intensityColor, "ValueChanged", OnColorChanged, true);
                NotifyHelper.Initialize();
            }
        }

        /// <summary>
        /// StripCount can change with the size, so the line count is requested again before the
        /// strips are recoloured.
        /// </summary>
        public override void ResizeBitmap(int width, int height)
        {
            base.ResizeBitmap(width, height);
            RequestLines();
            Rebuild();
        }

        /// <summary>
        /// The measurement sends as many lines as the display has pixel rows.
        /// </summary>
        private void RequestLines()
        {
            if (m_parameters != null && StripCount > 0)
            {
                m_parameters.VerticalRange.Value = StripCount;
            }
        }

        private long LineOffset
        {
            get { return m_parameters == null ? 0 : (long)m_parameters.VerticalOffset.Value; }
        }

        public int MapSpectrogramLineToDisplayLine(long line)
        {
            return (int)(border + StripCount - 1 - (line - LineOffset));
        }

        public long MapDisplayLineToSpectrogramLine(long line)
        {
            return LineOffset + (border + StripCount - 1 - line);
        }

        private void OnColorChanged(object sender, EventArgs e)
        {
            // The gradient is regenerated from the new scheme before the rebuild, so the strips
            // are recoloured with it.
            m_colors = ColorGradientGenerator.GenerateColors(m_intensityColor.Value);
            OnDisplayChanged(sender, e);
        }

        private void OnDisplayChanged(object sender, EventArgs e)
        {
            Rebuild();
            RequestRedraw();
        }

        /// <summary>
        /// Colours every strip from its spectrogram line.
        /// </summary>
        private void Rebuild()
        {
            if (strips == null || m_result == null)
            {
                return;
            }
            // Without parameters the colour range defaults to -100 to 0. The range is floored at
            // 1e-12, so equal or crossed limits don't divide by zero.
            double min = m_parameters == null ? -100 : m_parameters.ColorMappingMinY.Value;
            double max = m_parameters == null ? 0 : m_parameters.ColorMappingMaxY.Value;
            double range = Math.Max(max - min, 1e-12);
            LineRange lines = m_result.RangeOfLines;
            Color[] row = new Color[StripWidth];
            for (int i = 0; i < strips.Length; i++)
            {
                // Strip i shows line LineOffset + i. A line that is outside the result's range,
                // missing or invalid, or a zero-width row, marks the strip invalid instead.
                long lineNumber = LineOffset + i;
                SpectrogramLine line = lines.InRange(lineNumber) ? m_result.GetLine(lineNumber) : null;
                if (line == null || !line.Valid || row.Length == 0)
                {
                    strips[i].Valid = false;
                    continue;
                }
                line.GetSpectrum(m_spectrum, line.Units);
                for (int c = 0; c < row.Length; c++)
                {
                    // Columns are spread evenly over the line's points. With 801 points and 401
                    // columns, column 200 reads point 200 * 800 / 400 = 400. The long product
                    // keeps c times the point count from overflowing.
                    int point = row.Length > 1 ? (int)((long)c * (SpectrogramLine.Length - 1) / (row.Length - 1)) : 0;
                    // The value's place between min and max is clamped to 0..1 and then picked
                    // from the gradient. With a range of -100 to 0, a value of -25 gives 0.75, the
                    // colour three quarters of the way along.
                    double fraction = Math.Min(1.0, Math.Max(0.0, (m_spectrum[point] - min) / range));
                    row[c] = m_colors[(int)Math.Round(fraction * (m_colors.Length - 1))];
                }
                strips[i].SetColors(row);
            }
        }
    }
}
