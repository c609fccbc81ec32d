/*
 * Walks an XML results stream forward with one shared reader and turns each recognized element
 * into calls on abstract Format methods, which a subclass implements to build its export format.
 * Transform consumes the root's start tag, then keeps handing the current node to ProcessElement.
 * ProcessElement classifies the node by name, or by a TraceParameters attribute, and passes it to
 * a reader for parameters and results, waveforms, spectrograms, two-dimensional matrices or
 * trace-parameter groups. Most of these readers consume their element through its end tag, so the
 * next pass starts at the following sibling, and they return false once the reader hits end of
 * file. Trace-parameter groups call back into ProcessElement for their children, and TransformDone
 * always receives the final outcome.
 */
using System;
using System.Xml;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// This is the base class for transforming measurement results into various export formats.  
	/// </summary>
	public abstract class ExportResultsTransform
	{
		/// <summary>
		/// The reader is stored by reference and advanced by every later call; Transform expects it
		/// before or on the root element's start tag.
		/// </summary>
		public ExportResultsTransform(XmlTextReader reader)
		{
			m_reader = reader;
		}

		/// <summary>
		/// Returns true only if the whole walk ran without an exception; output already passed to
		/// the Format methods before a failure is not undone, and TransformDone runs in both cases.
		/// </summary>
		public bool Transform()
		{
			bool isNext = true;
			bool success = false;

			try
			{
				// You can't just read a fragment, you have to skip to the first child of the parent root element.  
				m_reader.ReadStartElement();
				// Preceading whitespace in XML markup is returned as an XmlNodeType.Whitespace node.  
				m_reader.MoveToContent();

				// Each pass handles the node at the reader's current position; ProcessElement
				// returns false at end of file, which ends the walk.
				while (isNext)
					isNext = ProcessElement();

				success = true;
			}
			catch (Exception)
			{
				// Malformed XML, or bad text in numeric or boolean fields such as Count or MinMax,
				// throws from the reader or XmlConvert and ends up here, so the caller sees only
				// false.
				success = false;
			}

			TransformDone(success);
			return success;
		}

		/// <summary>
		/// For waveforms, spectrogram lines and matrices, a header call comes first, then one call
		/// per value, then FormatEndWaveform; matrices also get FormatEndTwoDMatrixRow after each
		/// row.
		/// </summary>
		public abstract void FormatParameter(string name, string val, string units);
		public abstract void FormatScalarResult(string name, string val, string units, string timeStart, string timeLength);
		public abstract void FormatWaveformHeader(string waveformName, string xunits, string yunits, string xstart, string xstop, int count, string timeStart, string timeLength);
		public abstract void FormatSpectrogramWaveformHeader(string waveformName, string xunits, string yunits, string xstart, string xstop, decimal timestamp, int count, string timeStart, string timeLength);
		public abstract void FormatTwoDMatrixHeader(string waveformName, string xstart, string xstop, int count, int numRows, string timeStart, string timeLength);
        public abstract byte[] Exported {get;}
        /// <summary>
        /// val2 holds the second y of a min/max pair and is null for single-valued points and
        /// spectrogram values.
        /// </summary>
        public abstract void FormatWaveformValue(string val, string val2);
		public abstract void FormatWaveformXValue(string xVal);
		public abstract void FormatTwoDMatrixValue(string val);
		public abstract void FormatEndTwoDMatrixRow(string waveformName);
		public abstract void FormatEndWaveform(string waveformName);
		public abstract void FormatTraceParametersHeader(string traceName);
		public abstract void FormatEndTraceParameters();
		public abstract void TransformDone(bool success);

		#region PRIVATE
		/// <summary>
		/// The chosen reader must leave the reader on the next node to handle, because the
		/// Transform loop calls this again from wherever it stops.
		/// </summary>
		private bool ProcessElement()
		{
			bool isNext = true;

			string elementName = m_reader.Name;
			ElementType type = GetElementType(elementName);

			switch (type)
			{
			case ElementType.Parameter:
			case ElementType.ScalarResult:
				isNext = ProcessParameterOrResult(elementName, type);
				break;
			case ElementType.Waveform:
				isNext = ProcessWaveform(elementName);
				break;
			case ElementType.Spectrogram:
				isNext = ProcessSpectrogram(elementName);
				break;
			case ElementType.TraceParameter:
				isNext = ProcessTraceParameters(elementName);
				break;
			case ElementType.TwoDMatrix:
				isNext = ProcessTwoDMatrix(elementName);
				break;
			case ElementType.None:
				isNext = ProcessNone(elementName);
				break;
			}
			return isNext;
		}

		/// <summary>
		/// Tests are case-insensitive through ToUpper and run in order, so a name such as
		/// "SpanParameter" is a Parameter even if it also carries a TraceParameters attribute;
		/// "Result" or "PassFailResult" maps to ScalarResult.
		/// </summary>
		private ElementType GetElementType(string elementName)
		{
			if (elementName.ToUpper().EndsWith("PARAMETER"))
			{
				return ElementType.Parameter;
			}
			else if (elementName.ToUpper() == "SCALARRESULT" 
					|| elementName.ToUpper() == "RESULT"
					|| elementName.ToUpper() == "PASSFAILRESULT")
			{
				return ElementType.ScalarResult;
			}
			else if (elementName.ToUpper() == "WAVEFORM")
			{
				return ElementType.Waveform;
			}
			else if (elementName.ToUpper() == "SPECTROGRAMRESULT")
			{
				return ElementType.Spectrogram;
			}
			else if (elementName.ToUpper() == "TWODMATRIX")
			{
				return ElementType.TwoDMatrix;
			}
			else if (m_reader.GetAttribute("TraceParameters") != null)
			{
				// Keeps the reader on the element node itself, where the trace-parameter reader
				// expects it.
				m_reader.MoveToElement();
				return ElementType.TraceParameter;
			}
			return ElementType.None;
		}

		/// <summary>
		/// Collects the Value, Units, TimeSpanStart and TimeSpanLength children in any order and
		/// ignores other children, then makes one Format call after the end tag is consumed.
		/// Missing children stay empty strings, and an empty element makes no Format call.
		/// </summary>
		private bool ProcessParameterOrResult(string name, ElementType elType)
		{
			if (!m_reader.IsEmptyElement)
			{
				string val      = String.Empty;
				string units    = String.Empty;
				string spanStart = String.Empty;
				string spanLength = String.Empty;
				// Read while still on the start tag, since GetAttribute only sees the current
				// element.
				string paramName = m_reader.GetAttribute("name");

				while (true)
				{
					m_reader.MoveToContent();
					// The first call is made on the parent's start tag and steps inside it; later
					// calls skip non-element nodes and return the next child's name, or null at
					// the parent's end tag.
					string childElementName = XmlHelpers.SkipToNextChildInComplexElement2(m_reader, name);
					if (childElementName == null)
						break;
					if (childElementName == "Value")
					{
						val = m_reader.ReadElementString("Value");
						if (val == "NaN")
							val = "Invalid";
					}
					else if (childElementName == "Units")
						units = m_reader.ReadElementString("Units");
					else if (childElementName == "TimeSpanStart")
						spanStart = m_reader.ReadElementString("TimeSpanStart");
					else if (childElementName == "TimeSpanLength")
						spanLength = m_reader.ReadElementString("TimeSpanLength");
					else
						m_reader.ReadElementString();
				}
				// After the loop the reader normally sits on this element's end tag;
				// ReadEndElement then moves to the next sibling.
				XmlHelpers.SkipToEndElement(m_reader, name);
				m_reader.ReadEndElement();

				if (elType == ElementType.Parameter)
					FormatParameter(paramName, val, units);
				else if (elType == ElementType.ScalarResult)
					FormatScalarResult(paramName, val, units, spanStart, spanLength);
			}
			else
				m_reader.Read();	// move past this element.  
			// False only at end of file, which stops the Transform loop.
			return !XmlHelpers.EOF(m_reader);
		}

		/// <summary>
		/// Reads header children until the first x or y element, so header fields after the data
		/// are never seen; the points are then streamed one at a time rather than collected.
		/// </summary>
		private bool ProcessWaveform(string name)
		{
			if (!m_reader.IsEmptyElement)
			{
				string xstart			= String.Empty;
				string xstop			= String.Empty;
				string spanStart		= String.Empty;
				string spanLength		= String.Empty;
				string xUnits			= String.Empty;
				string yUnits			= String.Empty;
				int    count			= 0;
				bool   minmax			= false;
                string waveformName     = m_reader.GetAttribute("name");
				string nextElement		= null;

				while (true)
				{
					m_reader.MoveToContent();
					nextElement = XmlHelpers.SkipToNextChildInComplexElement2(m_reader, name);
					if (nextElement == "y" || nextElement == "x" || nextElement == null)
						break;
					if (nextElement == "XUnits")
						xUnits = m_reader.ReadElementString("XUnits");
					else if (nextElement == "YUnits")
						yUnits = m_reader.ReadElementString("YUnits");
					else if (nextElement == "XStart")
						xstart = m_reader.ReadElementString("XStart");
					else if (nextElement == "XStop")
						xstop = m_reader.ReadElementString("XStop");
					else if (nextElement == "TimeSpanStart")
						spanStart = m_reader.ReadElementString("TimeSpanStart");
					else if (nextElement == "TimeSpanLength")
						spanLength = m_reader.ReadElementString("TimeSpanLength");
					else if (nextElement == "Count")
						count = XmlConvert.ToInt32(m_reader.ReadElementString("Count"));
					else if (nextElement == "MinMax")
						minmax = XmlConvert.ToBoolean(m_reader.ReadElementString("MinMax"));
					else
						m_reader.ReadElementString();
				}

				// nextElement is null when no x or y child exists; no header, values or end call
				// is then made for this waveform.
				if (nextElement != null)
				{
					FormatWaveformHeader(waveformName, xUnits, yUnits, 
                                            xstart, xstop, count, spanStart, spanLength);

					bool done         = false;
					int loopCount     = (minmax ? 2 : 1);						// # of coordinates per point.  
					string val        = null;
					string val2       = null;
					int y             = 0;

					while (!done)
					{
						// The loop ends at the first node that is neither x nor y, normally the
						// waveform's end tag.
						done = (m_reader.Name != "y" && m_reader.Name != "x");
						if (!done)
						{
							bool format = false;
							if (m_reader.Name == "x")
							{
								string xVal = m_reader.ReadElementString("x");
								FormatWaveformXValue(xVal);
								format = false;								// Cause the point data not to be written to _trc file.
							}
							else if (m_reader.Name == "y")
							{
								// With MinMax, the y counter running 0,1,2,3 gives z of 0,1,0,1: z
								// 0 fills val, z 1 fills val2 and triggers output, so four y
								// elements make two FormatWaveformValue calls. Without MinMax, z
								// is always 0 and each y is written at once with val2 null.
								int z = y++ % loopCount;					// Find out which of up to 2 (minmax case) coordinates would be next.
                                format = (minmax ? z == 1 : z == 0);        // Write out a point once all of its coordinates are read.

                                if (z == 0)
                                    val = m_reader.ReadElementString("y");
                                else
                                    val2 = m_reader.ReadElementString("y");
							}
							else
								done = true;
							if (format)
							{
								FormatWaveformValue(val, val2);
								// Cleared so a later point cannot carry a stale second value; val
								// is simply overwritten by the next z-0 read.
								val2 = null;
							}
						}
						// ReadElementString already leaves the reader past the end tag;
						// MoveToContent skips whitespace so the name test sees the next element or
						// end tag.
						m_reader.MoveToContent();	// Move to the next y element.
					}
					FormatEndWaveform(waveformName);
				}
				XmlHelpers.SkipToEndElement(m_reader, name);
				m_reader.ReadEndElement();
			}
			else
				m_reader.Read();	// move past this element.  
			return !XmlHelpers.EOF(m_reader);
		}
        
        private void CheckInvalid(ref string val)
        {
            // The maximum single value represents Invalid.
            if(val == "3.40282347E+38")
                val = "Invalid";
        }

		/// <summary>
		/// Lines are written only when RefTimestamp comes before Lines. The element is read to its
		/// end either way, so the results after it are still exported.
		/// </summary>
		private bool ProcessSpectrogram(string name)
		{
            if (!m_reader.IsEmptyElement)
            {
                decimal refTimestamp = 0;
                string xstart, xstop;

                // The second and third out values are the header's TimeSpanStart and
                // TimeSpanLength, not X bounds, and are passed unchanged to every line.
                if(ReadSpectrogramHeader(name, out refTimestamp, out xstart, out xstop))
                {
                    ReadLines(refTimestamp, xstart, xstop);
                }
                XmlHelpers.SkipToEndElement(m_reader, name);
                m_reader.ReadEndElement();
            } 
            else
                m_reader.Read();						// move past this element.  
            return !XmlHelpers.EOF(m_reader);
        }

        /// <summary>
        /// Stops at the Lines child or at the spectrogram's end; children after Lines are left for
        /// the caller's SkipToEndElement.
        /// </summary>
        private bool ReadSpectrogramHeader(string name,
                                           out decimal refTimestamp, out string tstart, out string tlength)
        {
            bool foundRefTimestamp = false;
            refTimestamp = 0;
            tstart       = string.Empty;
            tlength      = string.Empty;
            while (true)
            {
                m_reader.MoveToContent();
                string childElementName = XmlHelpers.SkipToNextChildInComplexElement2(m_reader, name);
                if (childElementName == "Lines" || childElementName == null)
                    break;
                if (childElementName == "RefTimestamp")
                {
                    refTimestamp = XmlConvert.ToDecimal(m_reader.ReadElementString("RefTimestamp"));
                    foundRefTimestamp = true;
                }
                else if (childElementName == "TimeSpanStart")
                    tstart = m_reader.ReadElementString("TimeSpanStart");
                else if (childElementName == "TimeSpanLength")
                    tlength = m_reader.ReadElementString("TimeSpanLength");
                else
                    m_reader.ReadElementString();
            }
            return foundRefTimestamp;
        }

        /// <summary>
        /// Steps into Lines and on to its first Line child, then reads Line elements while each is
        /// the next content node; n numbers them from zero so each line gets a distinct waveform
        /// name.
        /// </summary>
        private bool ReadLines(decimal refTimestamp, string tstart, string tlength)
        {
            if (XmlHelpers.SkipToNextChildInComplexElement(m_reader, "Lines", "Line"))
            {
                int n = 0;
                do
                {
                    // ReadLine returns false only when the reader has reached end of file.
                    if (!ReadLine(refTimestamp, n++, tstart, tlength))
                        break;
                    m_reader.MoveToContent();
                } while (m_reader.Name == "Line");
            }
            return !XmlHelpers.EOF(m_reader);
        }

        /// <summary>
        /// Reads the header children up to Data. If Valid was true, it emits a header, one value
        /// per decoded float and an end call. Invalid lines and lines without Data emit nothing,
        /// but every line is still consumed through its end tag so the next Line can follow.
        /// </summary>
        private bool ReadLine(decimal refTimestamp, int n, string tstart, string tlength)
        {
            string name        = m_reader.Name;
            string xstart      = String.Empty;
            string xrange      = String.Empty;
            // X units are always Hz here; only the Y units come from the Units child.
            string xUnits      = "Hz";
            string yUnits      = String.Empty;
            int numPoints      = 0;
            decimal timestamp  = 0;
            bool valid         = false;
            string nextElement = String.Empty;

            while (true)
            {
                m_reader.MoveToContent();
                nextElement = XmlHelpers.SkipToNextChildInComplexElement2(m_reader, name);
                if (nextElement == "Data" || nextElement == null)
                    break;
                if (nextElement == "TS")
                    timestamp = XmlConvert.ToDecimal(m_reader.ReadElementString("TS"));
                else if (nextElement == "Units")
                    yUnits = m_reader.ReadElementString("Units");
                else if (nextElement == "XStart")
                    xstart = m_reader.ReadElementString("XStart");
                else if (nextElement == "XRange")
                    xrange = m_reader.ReadElementString("XRange");
                else if (nextElement == "Valid")
                    valid = XmlConvert.ToBoolean(m_reader.ReadElementString("Valid"));
                else if (nextElement == "NumPoints")
                    numPoints = XmlConvert.ToInt32(m_reader.ReadElementString("NumPoints"));
                else
                    m_reader.ReadElementString();
            }

            if (nextElement != null)                // At <Data>
            {
                if (valid)
                {
                    string waveformName = "SpectrogramLine" + n.ToString();     // string unique to each trace file.
                    // XStart 1000 with XRange 500 gives xend 1500; the timestamp passed below is
                    // relative, e.g. TS 12.5 with RefTimestamp 10 gives 2.5.
                    string xend = XmlConvert.ToString(XmlConvert.ToDecimal(xstart) + XmlConvert.ToDecimal(xrange));
                    FormatSpectrogramWaveformHeader(waveformName, xUnits, yUnits, xstart, xend,
                                                     timestamp - refTimestamp, numPoints, tstart, tlength);

                    // The next chunk of data is a binary HEX string that represents a series of 4-byte,
                    // single-precision, values.
                    if (m_bytes == null || m_bytes.Length != numPoints * 4)     // null or wrong size?
                        m_bytes = new byte[numPoints * 4];

                    // Note that the second argument to ReadElementContentAsBinHex() is zero; this indicates
                    // this is the start of the (byte) buffer.
                    int read = 0;
                    m_reader.MoveToContent();
                    if (m_reader.Name == "Data")
                    {
                        // The first BinHex call returns the number of bytes decoded. The further
                        // calls count any bytes beyond the buffer and move past the end of Data.
                        read = m_reader.ReadElementContentAsBinHex(m_bytes, 0, m_bytes.Length);
                        // Read to including </Data>
                        byte[] rest = new byte[4];
                        int extra;
                        // Calls continue until zero is returned, which leaves the reader past the
                        // Data end tag; a Data longer than NumPoints makes read exceed the
                        // expected size and fail the check below.
                        while ((extra = m_reader.ReadElementContentAsBinHex(rest, 0, rest.Length)) > 0)
                            read += extra;
                    }
                    // Values are written only when the decoded byte count matches NumPoints
                    // exactly; short or long Data writes no values.
                    if (read == numPoints * 4)
                    {
                        // Point x occupies bytes 4x to 4x+3, so point 2 is bytes 8 to 11.
                        for (int x = 0; x < numPoints; x++)
                        {
                            // Values are decoded in the machine's byte order and formatted in the
                            // invariant culture.
                            FormatWaveformValue(BitConverter.ToSingle(m_bytes, x * 4).ToString(System.Globalization.CultureInfo.InvariantCulture), null);
                        }
                        FormatEndWaveform(waveformName);
                    }
                }
            }
            // Reached whatever was emitted, so the reader always ends up past this Line.
            XmlHelpers.SkipToEndElement(m_reader, name);
            m_reader.ReadEndElement();
            return !XmlHelpers.EOF(m_reader);
        }
        
        /// <summary>
        /// Brackets the children of a TraceParameters-tagged element between a header call, which
        /// gets the attribute text unsplit, and an end call. Children go through ProcessElement one
        /// at a time until the reader returns to the depth of this start tag or shallower. If it
        /// ends up shallower, the end call is skipped and false is returned, ending the loop that
        /// called this.
        /// </summary>
        private bool ProcessTraceParameters(string name)
		{
            string delimitedTraceParamNames = m_reader.GetAttribute("TraceParameters");
			m_reader.MoveToElement();
			int depth     = m_reader.Depth;
			if(delimitedTraceParamNames != null)
			{	
				FormatTraceParametersHeader(delimitedTraceParamNames);
				m_reader.ReadStartElement(name);
				bool next = true;
				while(next)
				{
					next = ProcessElement();
					if(m_reader.Depth <= depth)
						break;
				}
			} 
			if(m_reader.Depth < depth)
				return false;
			FormatEndTraceParameters();
			return !XmlHelpers.EOF(m_reader);	
		}

		/// <summary>
		/// Reads header children until Rows, then decodes each Row's BinHex content into 4-byte
		/// floats when DensityMode is true, or into 2-byte unsigned integers otherwise. Rows are
		/// read until Count points are used up or a Row yields no bytes. A row-end call follows
		/// each Row, and one FormatEndWaveform closes the whole matrix.
		/// </summary>
		private bool ProcessTwoDMatrix(string name)
		{
			if (!m_reader.IsEmptyElement)
			{
				string xstart = String.Empty;
				string xstop = String.Empty;
				string spanStart = String.Empty;
				string spanLength = String.Empty;
                string matrixName = m_reader.GetAttribute("name");
				int numRows = 0;
				int numPoints = 0;
				bool densityMode = false;

                string nextElement;
				while (true)
				{
					m_reader.MoveToContent();
					nextElement = XmlHelpers.SkipToNextChildInComplexElement2(m_reader, name);
					if (nextElement == "Rows" || nextElement == null)
						break;
					if (nextElement == "XStart")
						xstart = m_reader.ReadElementString("XStart");
					else if (nextElement == "XStop")
						xstop = m_reader.ReadElementString("XStop");
					else if (nextElement == "TimeSpanStart")
						spanStart = m_reader.ReadElementString("TimeSpanStart");
					else if (nextElement == "TimeSpanLength")
						spanLength = m_reader.ReadElementString("TimeSpanLength");
					else if (nextElement == "Count")
						numPoints = XmlConvert.ToInt32(m_reader.ReadElementString("Count"));
					else if (nextElement == "NumRows")
						numRows = XmlConvert.ToInt32(m_reader.ReadElementString("NumRows"));
					else if (nextElement == "DensityMode")
						densityMode = XmlConvert.ToBoolean(m_reader.ReadElementString("DensityMode"));
					else
						m_reader.ReadElementString();
				}

				if (nextElement != null)
				{
					FormatTwoDMatrixHeader(matrixName, xstart, xstop, numPoints, numRows, 
						                    spanStart, spanLength);

					// Count 1000 and NumRows 4 give 250 points per row, so the buffer is 500
					// bytes, or 1000 bytes in density mode; integer division drops any remainder,
					// so 1001 points also give 250.
					int pointsPerRow    = numPoints / numRows;
					int bytesPerPoint   = (densityMode ? 4 : 2);
					byte [] buffer      = new byte[pointsPerRow * bytesPerPoint];
					int pointsLeft      = numPoints;

					m_reader.MoveToContent();
					m_reader.ReadStartElement("Rows");
					m_reader.MoveToContent();
					if (m_reader.Name == "Row")
					{
						while (pointsLeft > 0)
						{
							// One call takes at most one row's worth of bytes from the current
							// Row.
							int read = m_reader.ReadElementContentAsBinHex(buffer, 0, buffer.Length);
							if(read == 0)
								break;	// Nothing read, so stop reading.
							for (int i = 0; i < read / bytesPerPoint; i++)
							{
								string n = (densityMode ? BitConverter.ToSingle(buffer, i * bytesPerPoint).ToString(System.Globalization.CultureInfo.InvariantCulture) 
									                    : BitConverter.ToUInt16(buffer, i * bytesPerPoint).ToString());
								FormatTwoDMatrixValue(n);
							}
							// A full 500-byte row without density mode takes 250 points off
							// pointsLeft.
							pointsLeft -= (read / bytesPerPoint);

							// Read next element, which is the end element to move to None (or should be).
							m_reader.ReadElementContentAsBinHex(buffer, 0, buffer.Length);
							m_reader.MoveToContent();
							FormatEndTwoDMatrixRow(matrixName);
						}
						FormatEndWaveform(matrixName);
					}
				}
				XmlHelpers.SkipToEndElement(m_reader, name);
				m_reader.ReadEndElement();
			}
			else
				m_reader.Read();	// move past this element.  
			return !XmlHelpers.EOF(m_reader);
		}

		/// <summary>
		/// Empty elements and other non-element nodes are stepped over and end tags are consumed.
		/// An unknown element with children is entered, and its first child is classified in turn,
		/// so results inside wrapper elements are still found.
		/// </summary>
		private bool ProcessNone(string name)
		{
			if (m_reader.IsEmptyElement)
				return m_reader.Read();
			else if (m_reader.NodeType == XmlNodeType.EndElement)
			{
				m_reader.ReadEndElement();
				return true;
			}
			else if (m_reader.NodeType == XmlNodeType.Element)
			{
				// Steps inside the unknown element; null means it held no child elements, and the
				// reader then sits on its end tag, which Read moves past.
				string nextElement = XmlHelpers.SkipToNextChildInComplexElement2(m_reader, m_reader.Name);
				if (nextElement != null)
					return ProcessElement();					// Sub-element.
				else
					return m_reader.Read();						// Move to next element.
			}
			return m_reader.Read();
		}
		#endregion

		#region DATA
		private enum ElementType
		{
            Parameter,
			ScalarResult,
			Waveform,
			Spectrogram,
			TraceParameter,
			TwoDMatrix,
			None
		}

		/// <summary>
		/// Every method shares this reader, and each must leave it where the next call expects.
		/// </summary>
		private XmlTextReader m_reader = null;
		private byte[] m_bytes;							// bytes of data for binary hex value.
		#endregion
	}
}
