/*
 * Turns exported measurement data into CSV text. The base transform calls the Format overrides,
 * which append rows to three separate buffers for parameters, scalar results and traces.
 * TransformDone then joins the non-empty buffers under bracketed section headers, adding a "Global
 * " prefix when the constructor flag is set, and stores them as ASCII bytes. Exported returns null
 * until TransformDone has run, so every Format call must come before it.
 */
using System;
using System.Text;
using System.Xml;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Summary description for ExportResultsCSV.
	/// </summary>
	public class ExportResultsCSV : ExportResultsTransform
	{
		#region Private Data

		const string s_comma = ",";
        const string s_nl = "\n";
		private StringBuilder	m_parametersStream;
		private StringBuilder	m_resultsStream;
		private StringBuilder	m_waveformStream;
        private StringBuilder m_output;
		/// <summary>
		/// Stays null until TransformDone encodes the joined output.
		/// </summary>
		private byte[] m_formatted;
		private bool m_global;

		#endregion

		#region Constructors

		public ExportResultsCSV(XmlTextReader reader): base (reader)
		{
			Initialize(reader, false);
		}

		public ExportResultsCSV(XmlTextReader reader, bool global) : base(reader)
		{
			Initialize(reader, global);
		}

		#endregion

		#region ExportResultsTransform overrides

        public override void FormatParameter(string name, string val, string units)
        {
            // A parameter row has the form name,value,units and ends with its own newline.
            if (FormatParameterOrResult(name, val, units, m_parametersStream))
            {
                m_parametersStream.Append(s_nl);
            }
        }
		
		public override void FormatScalarResult(string name, string val, string units, string tstart, string tlength)
		{
			if (FormatParameterOrResult(name, val, units, m_resultsStream))
			{
                // A result row adds start and length columns after the units, for example
                // "Power,-10.5,dBm,0,0.001".
                m_resultsStream.Append(s_comma + tstart + s_comma + tlength + s_nl);
			}
		}

		public override void FormatWaveformHeader(string waveformName, string xunits, string yunits, string xstart, string xstop, int count, string tstart, string tlength)
		{
			FormatWfmHdr(@"[Trace]", waveformName, xunits, yunits, xstart, xstop, count, tstart, tlength);
		}

		public override void FormatSpectrogramWaveformHeader(string waveformName, string xunits, string yunits, string xstart, string xstop, decimal timestamp, int count, string tstart, string tlength)
		{
            FormatWfmHdr(@"[SpectrogramTrace]", waveformName, xunits, yunits, xstart, xstop, count, tstart, tlength);
			// The invariant culture makes the timestamp use '.' as its decimal mark on every
			// locale, so it never adds a stray comma field.
			m_waveformStream.Append(@"Timestamp," + timestamp.ToString(System.Globalization.CultureInfo.InvariantCulture) + @",s" + s_nl);
		}

		public override void FormatTwoDMatrixHeader(string waveformName, string xstart, string xstop, int count, int numRows, string tstart, string tlength)
		{
			// DPX traces always use Hz on the x axis and have no y units, so OutputUnits writes
			// only the separating comma.
			FormatWfmHdr("[DPX Trace]", waveformName, "Hz", String.Empty, xstart, xstop, count, tstart, tlength);
			m_waveformStream.Append("NumberRows," + numRows.ToString() + s_nl);
		}

		public override void FormatWaveformValue(string val, string val2)
		{
			m_waveformStream.Append(val);
			// When val2 is null the row has one column; otherwise it has two.
			if (val2 != null)
			{
				m_waveformStream.Append(s_comma + val2);
			}
			m_waveformStream.Append(s_nl);
		}

		public override void FormatTwoDMatrixValue(string val)
		{
			// Each cell is followed by a comma, so a matrix row ends with a trailing comma before
			// FormatEndTwoDMatrixRow adds the newline.
			m_waveformStream.Append(val + s_comma);
		}

        public override void FormatWaveformXValue(string xVal)
        {
            m_waveformStream.Append(xVal + s_comma);
        }

		public override void FormatEndWaveform(string waveformName)
		{
		}

		public override void FormatEndTwoDMatrixRow(string waveformName)
		{
			m_waveformStream.Append(s_nl);
		}

		public override void FormatTraceParametersHeader(string traceName)
		{
			// The blank line keeps each trace parameter block apart from the rows before it.
			m_parametersStream.Append(s_nl);
			m_parametersStream.Append("[Trace Parameters]"+s_nl);
			m_parametersStream.Append(traceName+s_nl);
		}

		public override void FormatEndTraceParameters()
		{
			m_parametersStream.Append(s_nl);
		}

		public override void TransformDone(bool success)
		{
			WriteToOutput();

			// ASCIIEncoding replaces characters outside 7-bit ASCII with '?'.
			ASCIIEncoding enc = new ASCIIEncoding();
			m_formatted = enc.GetBytes(m_output.ToString());
		}

		public override byte[] Exported 
		{
			get
			{
				return m_formatted;
			}
		}
		#endregion

		#region Private Methods

		private void Initialize(XmlTextReader reader, bool global)
		{
			// Whitespace nodes are skipped, so the reader hands over only content nodes.
			reader.WhitespaceHandling = WhitespaceHandling.None;
			m_parametersStream = new StringBuilder();
			m_resultsStream = new StringBuilder();
			m_waveformStream = new StringBuilder();
            m_global = global;
		}

		private void FormatWfmHdr(string traceType, string waveformName, string xunits, string yunits, string xstart, string xstop, int count, string tstart, string tlength)
		{
			m_waveformStream.Append(traceType+s_nl);
			m_waveformStream.Append(waveformName+s_comma);
            OutputUnits(m_waveformStream, yunits);
            m_waveformStream.Append(s_comma + tstart + s_comma + tlength + s_nl);
			m_waveformStream.Append("NumberPoints," + count.ToString() + s_nl);
            
		    // If there is no start value, the header has a single XUnits row in place of the
		    // XStart and XStop rows.
		    if (xstart != null && xstart != string.Empty)
            {
                m_waveformStream.Append("XStart," + xstart + s_comma + xunits + s_nl);
                m_waveformStream.Append("XStop," + xstop + s_comma + xunits + s_nl);
            }
            else
            {
                m_waveformStream.Append("XUnits," + xunits + s_nl);
            }

		}

		private bool FormatParameterOrResult(string name, string val, string units, StringBuilder stream)
		{
			stream.Append(name + s_comma + val);
			OutputUnits(stream, units);
			return true;
		}
        
        /// <summary>
		/// Writes the data to an output stream
		/// </summary>
        private void WriteToOutput()
        {
            m_output = new StringBuilder();
            // With the flag set, the headers read "[Global Parameters]", "[Global Results]" and
            // "[Global Traces]".
            string global = (m_global) ? "Global " : string.Empty;

            if (m_parametersStream.Length > 0)
            {
                m_output.Append("[" + global + "Parameters]" + s_nl);
                // The extra newline leaves a blank line between sections. The traces section comes
                // last and gets none.
                m_output.Append(m_parametersStream.ToString() + s_nl);
            }
            if (m_resultsStream.Length > 0)
            {
                m_output.Append("[" + global + "Results]" + s_nl);
                m_output.Append(m_resultsStream.ToString() + s_nl);
            }
            if (m_waveformStream.Length > 0)
            {
                m_output.Append("[" + global + "Traces]" + s_nl);
                m_output.Append(m_waveformStream.ToString());
            }
        }

        private void OutputUnits(StringBuilder stream, string units)
        {
            // units must not be null. The match on "NONE" ignores case, and an empty field takes
            // its place so the column count stays the same.
            string upperUnits = units.ToUpper();

            if (upperUnits == "NONE")
            {
                stream.Append(s_comma);
            }
            else
            {
                stream.Append(s_comma + units);
            }
        }
        #endregion
    }
}
