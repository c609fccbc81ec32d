/*
 * Builds a tab-delimited settings listing from the formatting callbacks of ExportResultsTransform
 * and hands it out as ASCII bytes. Only FormatParameter and FormatTraceParametersHeader write
 * anything; the waveform, matrix and scalar callbacks are empty, so results never reach the
 * output. Lines accumulate in m_parametersStream. TransformDone must run before Exported is read,
 * because it places the lines under a "[Global Settings]" or "[Measurement Settings]" header and
 * encodes them. Values in A, Hz, s, V or W are reformatted through FormattedDoubleNumber; all
 * other values are written as given.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>Transforms the settings into text.  This text is modeled 
    /// after what Excel would save in TXT format (tab delimited).  If 
    /// this is opened in Excel, it formats it nicely.</summary>
    public class ExportSetupTXT : ExportResultsTransform
    {
        private const String s_tab = "\t";
        private const String s_nl = "\r\n";

        /// <summary>
        /// Collects every parameter line and trace header in call order until TransformDone.
        /// </summary>
        private StringBuilder m_parametersStream;
        private StringBuilder m_output;

        /// <summary>
        /// Null until TransformDone runs.
        /// </summary>
        private byte[] m_formatted;
        private FormattedDoubleNumber m_formatter = new FormattedDoubleNumber();
        private bool m_global;
        private Type m_unitsTypeType;
        /// <summary>
        /// Values in these units are parsed as numbers and rewritten by m_formatter; any other unit
        /// leaves the value text unchanged.
        /// </summary>
        private List<UnitsType> m_metricUnits = new List<UnitsType>();

        public ExportSetupTXT(XmlTextReader reader)
            : base(reader)
        {
            this.Initialize(reader, false);
        }

        public ExportSetupTXT(XmlTextReader reader, bool global)
            : base(reader)
        {
            this.Initialize(reader, global);
        }


        public override void FormatParameter(String name, String val, String units)
        {
            // The private overload always returns true, so every parameter line ends with CR LF.
            if (true == this.FormatParameter(name, val, units, m_parametersStream) )
            {
                m_parametersStream.Append(s_nl);
            }
        }
        
        public override void FormatScalarResult(String name, String val, String units, String tstart, String tlength)
        {
        }
        
        public override void FormatWaveformHeader(string waveformName, string xunits, string yunits,
            string xstart, string xstop, int count, string tstart, string tlength)
        {
        }

        public override void FormatSpectrogramWaveformHeader(string waveformName, string xunits, string yunits,
            string xstart, string xstop, decimal timestamp, int count, string tstart, string tlength)
        {
        }

        public override void FormatTwoDMatrixHeader(String waveformName, 
            String xstart, String xstop, int count, int numRows, String tstart, String tlength)
        {
        }


        public override void FormatWaveformValue(string val, string val2)
        {
        }


        public override void FormatTwoDMatrixValue(string val)
        {
        }

        public override void FormatWaveformXValue(string xVal)
        {
        }

        public override void FormatEndWaveform(String waveformName)
        {
        }

        public override void FormatEndTwoDMatrixRow(String waveformName)
        {
        }


        /// <summary>
        /// Emits a blank line, then the section title and the trace name on separate lines, ahead
        /// of that trace's parameters.
        /// </summary>
        public override void FormatTraceParametersHeader(string traceName)
        {
            m_parametersStream.Append(s_nl);
            m_parametersStream.Append("[Trace Settings]" + "\r\n");
            m_parametersStream.Append(traceName + s_nl);
        }

        public override void FormatEndTraceParameters()
        {
        }

        public override void TransformDone(bool success)
        {
            this.WriteToOutput();

            ASCIIEncoding converter = new ASCIIEncoding();
            // ASCIIEncoding replaces any character outside ASCII with '?'.
            m_formatted = converter.GetBytes( m_output.ToString() );
        }

        #region Properties

        public override byte[] Exported
        {
            get { return m_formatted; }
        }

        #endregion


        #region Implementation

        private void Initialize(XmlTextReader reader, bool global)
        {
            reader.WhitespaceHandling = WhitespaceHandling.None;
            m_parametersStream = new StringBuilder();
            m_global = global;

            m_metricUnits.Add(UnitsType.A);
            m_metricUnits.Add(UnitsType.Hz);
            m_metricUnits.Add(UnitsType.s);
            m_metricUnits.Add(UnitsType.V);
            m_metricUnits.Add(UnitsType.W);

            m_unitsTypeType = typeof(UnitsType);
        }

        /// <summary>
        /// Writes the name, a tab and the value, plus optional units, without a line end. Example:
        /// name "Mode", val "Auto" and units "" give UnitsType.None. FormatForUnits then returns
        /// null, and the line is Mode, a tab, Auto, with no unit text.
        /// </summary>
        private bool FormatParameter(string name, string val, string units, StringBuilder stream)
        {
            UnitsType unitsT = GetUnitsType(units);
            string[] valUnits = FormatForUnits(val, unitsT);

            if (valUnits != null)
            {
                // valUnits[0] is the rewritten number; OutputUnits places valUnits[1] directly
                // before the unit text.
                stream.Append(name + s_tab + valUnits[0]);
                this.OutputUnits(stream, valUnits[1], unitsT);
            }
            else
            {
                stream.Append(name + s_tab + val);
                this.OutputUnits(stream, string.Empty, unitsT);
            }

            return true;
        }

        private void WriteToOutput()
        {
            m_output = new StringBuilder();
            String globalOrMeasurement = (m_global) ? "Global " : "Measurement ";

            // With no parameters the output stays empty and Exported becomes a zero-length array
            // with no section header.
            if (m_parametersStream.Length > 0)
            {
                m_output.Append("[" + globalOrMeasurement + "Settings]" + "\r\n");
                m_output.Append(m_parametersStream.ToString() + s_nl);
            }
        }

        private void OutputUnits(StringBuilder stream, string prefix, UnitsType units)
        {
            // UnitsType.None writes nothing, not even the separating space.
            if (units != UnitsType.None)
            {
                string value = AttributedEnum.ToString(units);
                foreach (char c in value)
                {
                    // If the display text from AttributedEnum holds any symbol character, the enum
                    // member name is written instead.
                    if (char.IsSymbol(c))
                    {
                        value = units.ToString();
                        break;
                    }
                }
                stream.Append(" " + prefix + value);
            }
        }

        private UnitsType GetUnitsType(string units)
        {
            UnitsType unitsT = UnitsType.None;

            // units must be empty or a UnitsType member name, matched case-insensitively; any
            // other text makes Enum.Parse throw to the caller.
            if (units != String.Empty)
            {
                Object unitsO = Enum.Parse(m_unitsTypeType, units, true);
                if (null != unitsO)
                {
                    try
                    {
                        unitsT = (UnitsType)unitsO;
                    }
                    catch { }
                }
            }

            return unitsT;
        }

        private string[] FormatForUnits(string val, UnitsType units)
        {
            string[] values = null;

            if (m_metricUnits.Contains(units))
            {
                m_formatter.SetupForUnitsType(units);
                values = m_formatter.GetNumberString( Convert.ToDouble(val) );
            }

            return values;
        }

        #endregion
    }
}
