using System;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Lancer.Tests
{
    public class HiTests
    {
        [Fact]
        public void NumericEntrySetsParameterFromTextWithUnits()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                NumberParameter frequency = new NumberParameter(UnitsType.Hz, "Hz", 1e9);
                NumberParameter level = new NumberParameter(UnitsType.dBm, "dBm", 0);
                using (Entry entry = new Entry())
                {
                    entry.Parameter = frequency;
                    Assert.Equal("1000000000 Hz", entry.Text);
                    entry.Type("1.5 GHz");
                    Assert.Equal(1.5e9, frequency.Value);
                    Assert.Equal("1500000000 Hz", entry.Text);
                    entry.Type("10 k");
                    Assert.Equal(1e4, frequency.Value);
                    entry.Type("abc");
                    Assert.Equal(1e4, frequency.Value);
                    entry.Type("12 Q");
                    Assert.Equal(1e4, frequency.Value);
                    Assert.Equal("10000 Hz", entry.Text);

                    entry.Parameter = level;
                    entry.Type("-20 dBm");
                    Assert.Equal(-20, level.Value);
                    entry.Type("-");
                    Assert.Equal(-20, level.Value);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void PlotMapsWorldCoordinatesToPixels()
        {
            // World x 0..100 over 200 px, y -100..0 over 100 px: (25, -35) lands on pixel (50, 35).
            using (TestPlot plot = new TestPlot())
            using (Bitmap bitmap = new Bitmap(200, 100))
            {
                plot.Size = bitmap.Size;
                plot.SetWorld(0, -100, 100, 0);
                plot.Show(new VerticalCursorRenderer(), new NumberParameter(UnitsType.Hz, "Hz", 25), new NumberParameter(UnitsType.dBm, "dBm", -35));
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    plot.RenderTo(g);
                }

                Color cursor = Color.DodgerBlue;
                Assert.Equal(cursor.ToArgb(), bitmap.GetPixel(50, 80).ToArgb());
                Assert.Equal(cursor.ToArgb(), bitmap.GetPixel(45, 35).ToArgb());
                Assert.Equal(cursor.ToArgb(), bitmap.GetPixel(55, 35).ToArgb());
                Assert.NotEqual(cursor.ToArgb(), bitmap.GetPixel(44, 35).ToArgb());
                Assert.NotEqual(cursor.ToArgb(), bitmap.GetPixel(51, 80).ToArgb());
                // Graticule: ten divisions, so a vertical line every 20 px.
                Color graticule = PlotPaletteManager.GetPalette(Zalrotor.RF.Lancer.ColorSchemeSelection.Light).Graticule;
                Assert.Equal(graticule.ToArgb(), bitmap.GetPixel(20, 5).ToArgb());
                Assert.NotEqual(graticule.ToArgb(), bitmap.GetPixel(21, 5).ToArgb());
            }

            CoordinateTransform ct = new CoordinateTransform();
            ct.Update(new Rectangle(0, 0, 300, 100), 1e6, 0, 1e9, 1);
            ct.LogX = true;
            Assert.Equal(new Point(100, 50), ct.MapWorldToClientCoordinates(1e7, 0.5));
            Assert.Equal(1e8, ct.MapClientXToWorldX(200), 3);
        }

        class Entry : NumericEntryControl
        {
            public void Type(string text)
            {
                Text = text;
                OnKeyDown(new KeyEventArgs(Keys.Enter));
            }
        }

        class TestPlot : Plot
        {
            public void SetWorld(double xMin, double yMin, double xMax, double yMax)
            {
                XMin = xMin;
                YMin = yMin;
                XMax = xMax;
                YMax = yMax;
            }

            public void Show(VerticalCursorRenderer cursor, INumericParameter x, INumericParameter y)
            {
                AddRenderer(new GraticuleRenderer());
                cursor.SetParameters(x, y);
                AddRenderer(cursor);
            }

            public void RenderTo(Graphics g)
            {
                Render(g, ClientRectangle);
            }
        }

        /// <summary>
        /// A numeric parameter holding a value in base units; only what the controls read is implemented.
        /// </summary>
        class NumberParameter : INumericParameter
        {
            private double value;
            private UnitsType units;
            private string unitsString;

            public NumberParameter(UnitsType units, string unitsString, double value)
            {
                this.units = units;
                this.unitsString = unitsString;
                this.value = value;
            }

            public event EventHandler ValueChanged;
            public event EventHandler BaseUnitsChanged;

            public double Value
            {
                get { return value; }
                set
                {
                    this.value = value;
                    ValueChanged?.Invoke(this, EventArgs.Empty);
                }
            }

            public UnitsType BaseUnits { get { return units; } }
            public string BaseUnitsString { get { return unitsString; } }
            public string[] ToStrings() { return new string[] { value.ToString(CultureInfo.InvariantCulture), "" }; }

            event EventHandler IDisposed2.Disposed2 { add { } remove { } }
            event EventHandler IReadOnlyNumericSetting.RangeChanged { add { } remove { } }
            event EventHandler INumericParameter.MinimumChanged { add { } remove { } }
            event EventHandler INumericParameter.MaximumChanged { add { } remove { } }
            event EventHandler INumericParameter.IncrementSizeChanged { add { } remove { } }
            event EventHandler INumericParameter.AutoChanged { add { } remove { } }
            bool IDisposed2.Disposed { get { return false; } }
            void IDefaultable.ResetToDefaults() { throw new NotSupportedException(); }
            string IParameter.ShortName { get { return unitsString; } }
            string IParameter.LongName { get { return unitsString; } }
            SetVal INumericSetting.SetValue(double val) { throw new NotSupportedException(); }
            void IReadOnlyNumericSetting.GetRange(out double minimum, out double maximum) { throw new NotSupportedException(); }
            SetVal INumericParameter.SetValueDecimal(decimal val) { throw new NotSupportedException(); }
            SetVal INumericParameter.SetValue(double val, UnitsType u) { throw new NotSupportedException(); }
            SetVal INumericParameter.SetValueDecimal(decimal val, UnitsType u) { throw new NotSupportedException(); }
            double INumericParameter.GetValue(UnitsType u) { throw new NotSupportedException(); }
            decimal INumericParameter.GetValueDecimal(UnitsType u) { throw new NotSupportedException(); }
            SetVal INumericParameter.SetMinimum(double m) { throw new NotSupportedException(); }
            SetVal INumericParameter.SetMinimumDecimal(decimal m) { throw new NotSupportedException(); }
            SetVal INumericParameter.SetMaximum(double m) { throw new NotSupportedException(); }
            SetVal INumericParameter.SetMaximumDecimal(decimal m) { throw new NotSupportedException(); }
            SetVal INumericParameter.SetMinimum(double m, UnitsType u) { throw new NotSupportedException(); }
            SetVal INumericParameter.SetMinimumDecimal(decimal m, UnitsType u) { throw new NotSupportedException(); }
            SetVal INumericParameter.SetMaximum(double m, UnitsType u) { throw new NotSupportedException(); }
            SetVal INumericParameter.SetMaximumDecimal(decimal m, UnitsType u) { throw new NotSupportedException(); }
            SetVal INumericParameter.SetIncrementSize(IncrementPolicySet p, double s) { throw new NotSupportedException(); }
            SetVal INumericParameter.SetIncrementSizeDecimal(IncrementPolicySet p, decimal s) { throw new NotSupportedException(); }
            SetVal INumericParameter.SetIncrementSize(IncrementPolicySet p, double s, UnitsType u) { throw new NotSupportedException(); }
            SetVal INumericParameter.SetIncrementSizeDecimal(IncrementPolicySet p, decimal s, UnitsType u) { throw new NotSupportedException(); }
            double INumericParameter.GetIncrementSize(IncrementPolicySet p) { throw new NotSupportedException(); }
            decimal INumericParameter.GetIncrementSizeDecimal(IncrementPolicySet p) { throw new NotSupportedException(); }
            SetVal INumericParameter.Decrement(IncrementPolicySet p, long n) { throw new NotSupportedException(); }
            SetVal INumericParameter.Increment(IncrementPolicySet p, long n) { throw new NotSupportedException(); }
            SetVal INumericParameter.SetRange(double a, double b) { throw new NotSupportedException(); }
            SetVal INumericParameter.SetRangeDecimal(decimal a, decimal b) { throw new NotSupportedException(); }
            SetVal INumericParameter.SetRange(double a, double b, UnitsType u) { throw new NotSupportedException(); }
            SetVal INumericParameter.SetRangeDecimal(decimal a, decimal b, UnitsType u) { throw new NotSupportedException(); }
            void INumericParameter.GetRangeDecimal(out decimal a, out decimal b) { throw new NotSupportedException(); }
            SetVal INumericParameter.SetRangeAndSize(double a, double b, IncrementPolicySet p, double s) { throw new NotSupportedException(); }
            SetVal INumericParameter.SetRangeAndSizeDecimal(decimal a, decimal b, IncrementPolicySet p, decimal s) { throw new NotSupportedException(); }
            SetVal INumericParameter.SetRangeAndSize(double a, double b, IncrementPolicySet p, double s, UnitsType u) { throw new NotSupportedException(); }
            SetVal INumericParameter.SetRangeAndSizeDecimal(decimal a, decimal b, IncrementPolicySet p, decimal s, UnitsType u) { throw new NotSupportedException(); }
            SetVal INumericParameter.SetAuto(bool auto) { throw new NotSupportedException(); }
            string[] INumericParameter.ToStrings(NumericAttribute a) { throw new NotSupportedException(); }
            string[] INumericParameter.ToStrings(NumericAttribute a, MetricPrefix p, RoundMode m, int n) { throw new NotSupportedException(); }
            string[] INumericParameter.ToStrings(MetricPrefix p, RoundMode m, int n) { throw new NotSupportedException(); }
            string[] INumericParameter.ToStrings(RoundMode m, int n) { throw new NotSupportedException(); }
            string[] INumericParameter.ToStrings(double val) { throw new NotSupportedException(); }
            decimal INumericParameter.ValueDecimal { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            double INumericParameter.DefaultValue { get { throw new NotSupportedException(); } }
            decimal INumericParameter.DefaultValueDecimal { get { throw new NotSupportedException(); } }
            double INumericParameter.Minimum { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            decimal INumericParameter.MinimumDecimal { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            double INumericParameter.Maximum { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            decimal INumericParameter.MaximumDecimal { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            bool INumericParameter.Auto { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            bool INumericParameter.Sensitive { get { throw new NotSupportedException(); } }
        }
    }
}
