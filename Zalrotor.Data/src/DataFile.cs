using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System.Collections;

namespace Zalrotor.Data 
{
    /// <summary>
    /// Base Res file class ined to read/write a Res file containing 
    /// headers in XML format and samples in binary format.  File can
    /// have one or more continuous data sets.
    /// </summary>
    public abstract class DataFile : IDisposable
    {
        public enum OpenMode 
        {
            Read,
            Write,
            Closed
        }

        public enum SaveFormat
        {
            Internal,
            CSV
        }

        internal string SchemaBaseURI
        {
            get
            {
                string schemaBaseURI;
                string schemaDirectory = s_defaultSchemaLocation;
                
                // If the file does not exist in this hard-coded "install" directory,
                // see if we can find it via the registry.
                if (Directory.Exists(schemaDirectory) == false)
                {
                    Microsoft.Win32.RegistryKey dataFileSchemaLocationKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Zalrotor\\RSA");
                    if (dataFileSchemaLocationKey != null)
                    {
                        try
                        {
                            string schemaDir = dataFileSchemaLocationKey.GetValue("DataFileSchemaLocation") as string;
                            if (schemaDir != null)
                            {
                                schemaDirectory = schemaDir;
                            }
                        }
                        finally
                        {
                            dataFileSchemaLocationKey.Close();
                        }
                    }
                }

                // A trailing backslash is added so the schema file name can be appended directly.
                schemaBaseURI = "file:///" + schemaDirectory;

                if (schemaBaseURI.EndsWith("\\") == false)
                {
                    schemaBaseURI += "\\";
                }

                return schemaBaseURI;
            }
        }

        private const Int32 sizeOfInt32 = 4;    // in bytes
        private const Int32 sizeOfOffset = 9;    // in bytes
        private DataSetsHeader[] m_dataSetsHeaders;
        private FileStream m_fileStream;
        private DataFile.OpenMode m_mode = DataFile.OpenMode.Closed;
        private Int32 m_dataOffset = -1;
        private Int32 m_offsetAttributePosition = -1;
        private MemoryStream m_headerStream;
        private SaveFormat m_saveFormat;
        private StreamWriter m_samplesWriter;
        private Int32 m_samplesWrittenCount;
        private Boolean m_headerWritten;
        private Boolean m_somethingToWrite;
        private Boolean m_headerRead;
        private String m_persistFileName;
        private Decimal m_fileVersion;
        private Double m_dataScaling = 1.0;
        
        private static String s_offsetAttributeName = "offset";
        private static String s_versionAttributeName = "version";
        /// <summary>
        /// Version 1 files have no version attribute, so they are compared against this default of
        /// 0.1.
        /// </summary>
        private static Decimal s_v1Version = 0.1M; // No real xml there so V1 has a default version of 0.1.
        private static String s_currentVersion = "0.2";
        private static String s_dataSetsCollectionElementName = "DataSetsCollection";
        private static String s_persistElementName = "Setup";
        private static readonly String s_defaultSchemaLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RSA\\Schemas");

        /// <summary>
        /// Construct data file.  Since constructed objects
        /// default to writable this constructor will create
        /// a data sets headers collection with one empty
        /// data sets header.
        /// </summary>
        public DataFile()
        {
            m_dataSetsHeaders = new DataSetsHeader[1];
            m_dataSetsHeaders[0] = CreateDataSetsHeader();
        }

        /// <summary>
        /// Close file.
        /// </summary>
        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Number of data sets.
        /// </summary>
        public Int32 NumberDataSets
        {
            get
            {
                if (m_mode == DataFile.OpenMode.Read)
                {
                    EnsureHeaderRead();
                }

                return m_dataSetsHeaders.Length;
            }

            set
            {
                // Setting the count discards every existing header and creates fresh ones.
                m_dataSetsHeaders = new DataSetsHeader[value];
                for (Int32 index = 0; index < m_dataSetsHeaders.Length; index++)
                {
                    m_dataSetsHeaders[index] = CreateDataSetsHeader();
                }
            }
        }

        /// <summary>
        /// File version of opened file.  Does only make sense when file is opened for reading.
        /// </summary>
        public Decimal FileVersion
        {
            get { return m_fileVersion; }
        }

        public Boolean V1File
        {
            // A file counts as V1 only when its version reads exactly 0.1.
            get { return m_fileVersion == s_v1Version; }
        }
            
        public DataSetsHeader GetDataSetsHeader(Int32 index)
        {
            if (m_mode == OpenMode.Read)
            {
                EnsureHeaderRead();
            }
            else if (m_mode == OpenMode.Write)
            {
                // Asking for a header in write mode marks the file as needing its header written
                // on Close, since the caller may fill it in.
                m_somethingToWrite = true;
            }

            // An index out of range returns null instead of throwing.
            try
            {
                return m_dataSetsHeaders[index];
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Open file for read
        /// </summary>
        /// <param name="fileName">Name of file</param>
        /// <returns>True if successful</returns>
        public Boolean OpenRead(String fileName)
        {
            return Open(fileName, DataFile.OpenMode.Read, SaveFormat.Internal);
        }

        /// <summary>
        /// Open file for write
        /// </summary>
        /// <param name="fileName">Name of file</param>
        /// <returns>True if successful</returns>
        public Boolean OpenWrite(String fileName, SaveFormat saveFormat)
        {
            return Open(fileName, DataFile.OpenMode.Write, saveFormat);
        }

        /// <summary>
        /// Close file
        /// </summary>
        public void Close()
        {
            try
            {
                // The header is only written on close when something was requested through
                // GetDataSetsHeader. A file opened for writing with no header access and no
                // samples stays empty.
                if (m_mode == OpenMode.Write && m_somethingToWrite)
                {
                    EnsureHeaderWritten();
                }
            }
            finally
            {
                if (m_mode != OpenMode.Closed)
                {
                    // Flush the streams first so that the data isn't corrupted
                    // when the file is closed.
                    if (m_samplesWriter != null)
                    {
                        m_samplesWriter.Flush();
                    }
                    if (m_fileStream != null)
                    {
                        m_fileStream.Close();
                    }
                    if (m_headerStream != null)
                    {
                        m_headerStream.Close();
                    }
                    m_headerStream = null;
                    m_samplesWriter = null;
                    m_headerWritten = false;
                    m_headerRead = false;
                    m_somethingToWrite = false;

                    m_mode = DataFile.OpenMode.Closed;
                }
            }
        }

        /// <summary>
        /// Write samples to file
        /// </summary>
        /// <param name="dataBuffer">Array containing samples</param>
        /// <param name="startIndex">Index in array where to start</param>
        /// <param name="count">Number of samples to write</param>
        /// <returns>Number of samples written</returns>
        public Int32 WriteSamples(Int32[] dataBuffer, Int32 startIndex, Int32 count)
        {
            if (m_mode != DataFile.OpenMode.Write)
            {
                throw new InvalidOperationException("Object is not open to write");
            }

            // The header is written once, before the first samples, so the samples land right
            // after it at the recorded offset.
            EnsureHeaderWritten();
            return InternalWriteSamples(dataBuffer, startIndex, count);
        }

        /// <summary>
        /// Read samples of a data set from file
        /// </summary>
        /// <param name="dataBuffer"></param>
        /// <param name="startIndex"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public Int32 ReadSamples(Int32[] dataBuffer, Int32 startIndex, Int32 count)
        {
            if (m_mode != DataFile.OpenMode.Read)
            {
                throw new InvalidOperationException("Object is not open to read");
            }

            EnsureHeaderRead();
            return InternalReadSamples(dataBuffer, startIndex, count);
        }

        /// <summary>
        /// Extract a data sets header to a file
        /// </summary>
        /// <param name="fileName">File to write header to</param>
        /// <param name="index">Zero based index of the header to get</param>
        /// <returns>True if successful</returns>
        public Boolean ExtractHeaderToFile(String fileName, Int32 index)
        {
            if (m_mode != DataFile.OpenMode.Read)
            {
                throw new InvalidOperationException("Object is not open to read");
            }

            Boolean success = false;

            try
            {
                ReadHeaderToStream();
                XmlTextReader reader = CreateReader(m_headerStream);

                ReadRootElement(reader);
                reader.ReadStartElement(s_dataSetsCollectionElementName);

                MemoryStream stream = null;
                Int32 i = 0;
                Boolean found = false;
                // The loop leaves stream on the header at the requested index. If the index is
                // past the end, found stays false and nothing is written.
                while ((stream = GetDataSetsHeaderStream(reader)) != null)
                {
                    if (i++ == index)
                    {
                        found = true;
                        break;
                    }
                }

                if (found)
                {
                    FileStream outStream = new FileStream(fileName, FileMode.Create);
                    stream.WriteTo(outStream);
                    outStream.Close();
                    reader.Close();

                    success = true;
                }
            }
            catch (Exception)
            {
                // Don't care about exceptions, just return true or false to indicate
                // success.
            }

            return success;
        }

        /// <summary>
        /// Extract a setup to a file
        /// </summary>
        /// <param name="fileName">File to write setup to</param>
        /// <returns>True if successful</returns>
        public Boolean ExtractSetupToFile(String fileName)
        {
            if (m_mode != DataFile.OpenMode.Read)
            {
                throw new InvalidOperationException("Object is not open to read");
            }

            Boolean success = false;
            try
            {
                m_headerStream = ReadHeaderToStream();
                XmlTextReader reader = CreateReader(m_headerStream);

                ReadRootElement(reader);
                // The data sets collection is skipped, because Setup is always written after it.
                reader.Skip(); // Skip data sets collection
                success = ReadPersistFile(reader, fileName);
                reader.Close();
            }
            catch(Exception)
            {
                // Don't care about exceptions, just return true or false to indicate
                // success.
            }

            return success;
        }

        /// <summary>
        /// Setup file to embed when saving a file to disk.  File is expected
        /// to contain an XML representation of a Vision setup
        /// </summary>
        public String SetupFile
        {
            set { m_persistFileName = value; }
        }

        /// <summary>
        /// If file is open for reading, this function will return
        /// the offset to the binary data within the file.
        /// </summary>
        /// <returns>offset to start of binary data as an Int32</returns>
        public Int32 GetOffsetToBinaryData()
        {
            if (m_mode != DataFile.OpenMode.Read)
            {
                throw new InvalidOperationException("Object is not open to read");
            }

            // Seek to beginning of file.
            m_fileStream.Seek(0, SeekOrigin.Begin);

            // Read the attribute data offset value 
            Int32 offsetToOffset = OffsetToDataOffsetAttribute(m_fileStream);
            if (offsetToOffset < 0)
            {
                // Couldn't find it.
                throw new InvalidOperationException("Cant read data offset in header");
            }

            // Seek to where the attribute value is...
            m_fileStream.Seek(offsetToOffset, SeekOrigin.Begin);
            StreamReader reader = new StreamReader(m_fileStream, Encoding.ASCII);
            // Exactly 9 ASCII characters are read, matching the fixed width used when the offset
            // was written.
            char[] characterBuffer = new char[sizeOfOffset];
            reader.Read(characterBuffer, 0, sizeOfOffset);
            return XmlConvert.ToInt32(new String(characterBuffer));
        }

        /// <summary>
        /// Create the DataSetsHeader used to contain per data set
        /// information.  This can be overloaded to return containers for
        /// product specific headers whish would derive from DataSetsHeader.
        /// </summary>
        /// <returns>DataSetsHeader container</returns>
        protected virtual DataSetsHeader CreateDataSetsHeader()
        {
            return new DataSetsHeader();
        }

        /// <summary>
        /// To be defined by derived classes.  Value is used to name the root element of
        /// the particular XML file.
        /// </summary>
        protected virtual String RootElementName
        {
            get { return "DataFile"; }
        }

        /// <summary>
        /// Get access to the open mode
        /// </summary>
        protected DataFile.OpenMode Mode
        {
            get { return m_mode; }
        }

        /// <summary>
        /// Get the current file format version for this object.
        /// </summary>
        protected Decimal CurrentVersion
        {
            get { return XmlConvert.ToDecimal(s_currentVersion); }
        }

        /// <summary>
        /// To be defined by product specific classes.  It informs the
        /// base class what the name should be of the schema file is.
        /// </summary>
        protected abstract String SchemaFile
        {
            get;
        }

        /// <summary>
        /// Make sure header has been written to the file
        /// </summary>
        private void EnsureHeaderWritten()
        {
            if (m_headerWritten == false)
            {
                WriteFileHeader();
                m_headerWritten = true;
            }
        }

        /// <summary>
        /// Write the file header.
        /// </summary>
        private void WriteFileHeader()
        {
            if (m_fileStream == null)
            {
                throw new InvalidOperationException("File not open");
            }
            if (m_mode != DataFile.OpenMode.Write)
            {
                throw new InvalidOperationException("File not open for write");
            }

            // Order matters: the header must be fully built before its length is known, the offset
            // must be patched in before the header is copied to disk, and only then can samples
            // follow it.
            WriteHeaderToStream();
            WriteHeaderOffset();
            WriteHeaderToFile();
        }

        /// <summary>
        /// Write the header to the clean stream
        /// </summary>
        private void WriteHeaderToStream()
        {
            if (m_headerStream == null)
            {
                m_headerStream = new MemoryStream();

                // Write the data sets collection to a stream so we can calc it's length
                // and therefop write the offset to the file.
                try
                {
                    switch (m_saveFormat)
                    {
                        case SaveFormat.Internal:
                        {
                            WriteHeaderToStreamInternal();
                            break;
                        }
                        case SaveFormat.CSV:
                        {
                            WriteHeaderToStreamCSV();
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    throw new InvalidOperationException("Error in writing header", e);
                }
            }
        }

        /// <summary>
        /// Write the header to the clean stream for an internal format file.
        /// </summary>
        private void WriteHeaderToStreamInternal()
        {
            MemoryStream dataSetsCollectionStream = null;
            try
            {
                dataSetsCollectionStream = new MemoryStream();
                WriteDataSetsCollectionToStream(dataSetsCollectionStream);

                // Now create XML writer, and write the header.
                XmlTextWriter writer = CreateWriter(m_headerStream);
                
                // Create XML header element.
                WriteRootElement(writer, 0);
                WriteDataSetsCollection(writer, dataSetsCollectionStream);
                WritePersistFile(writer);

                WriteEndElement(writer);
                writer.Flush();
                dataSetsCollectionStream.Close();
            }
            finally
            {
                if (dataSetsCollectionStream != null)
                {
                    dataSetsCollectionStream.Close();
                }
                dataSetsCollectionStream = null;
            }
        }

        /// <summary>
        /// Write the header to the clean stream for a CSV format file.
        /// </summary>
        private void WriteHeaderToStreamCSV()
        {
            // Are we a multi data set collection file?
            if (m_dataSetsHeaders.Length == 1)
            {
                StreamWriter writer = null;

                try
                {

                    DataSetsHeader header = m_dataSetsHeaders[0];
                    m_dataScaling = header.Scaling;

                    // Now create CSV writer headers from the stream.
                    writer = new StreamWriter(m_headerStream);

                    // Now add the items from the header to the CSV header.
                    this.AddToCSVHeader(writer, "SamplingFrequency", XmlConvert.ToString(header.SamplingFrequency));
                    this.AddToCSVHeader(writer, "NumberSamples", XmlConvert.ToString(header.NumberSamples));
                    this.AddToCSVHeader(writer, "DateTime", XmlConvert.ToString(header.Timestamp, XmlDateTimeSerializationMode.Local));

                    // Add the product specific items to the CSV header.
                    if (header.CSVProductSpecificHeaderElements != null)
                    {
                        foreach (String key in header.CSVProductSpecificHeaderElements)
                        {
                            String value;
                            Units units;
                            header.GetProductSpecificElement(key, out value, out units);

                            this.AddToCSVHeader(writer, key, value);
                        }
                    }
                }
                finally
                {
                    if (writer != null)
                    {
                        writer.Flush();
                    }
                }
            }
        }

        /// <summary>
        /// Adds a CVS header to the header file.
        /// </summary>
        /// <param name="writer">stream to write header to</param>
        /// <param name="name">Name of parameter</param>
        /// <param name="val">Value of the parameter</param>
        private void AddToCSVHeader(StreamWriter writer, String name, String val)
        {
            if (writer != null)
            {
                 writer.WriteLine(name + "," + val);
            }
        }

        /// <summary>
        /// Write data sets collection root element for multiple data sets.
        /// </summary>
        /// <param name="stream"></param>
        private void WriteDataSetsCollectionToStream(MemoryStream stream)
        {
            XmlTextWriter writer = CreateWriter(stream);

            writer.WriteStartElement(s_dataSetsCollectionElementName);

            for (Int32 index = 0; index < m_dataSetsHeaders.Length; index++)
            {
                MemoryStream tempStream = new MemoryStream();
                m_dataSetsHeaders[index].Write(tempStream, new String[] { SchemaBaseURI + SchemaFile });

                // Now that we have a stream, seek back to start of stream,
                // create a XML reader and copy the reader to the writer.
                tempStream.Seek(0, SeekOrigin.Begin);
                XmlTextReader reader = CreateReader(tempStream);
                writer.WriteNode(reader, true);
                writer.Flush();

                reader.Close();
            }

            writer.WriteEndElement();   // end <data-sets-collection>
            writer.Flush();
        }

        /// <summary>
        /// Write the data sets collection into the real header.
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="hdrStream"></param>
        private void WriteDataSetsCollection(XmlTextWriter writer, Stream hdrStream)
        {
            hdrStream.Seek(0, SeekOrigin.Begin);        
            XmlTextReader reader = CreateReader(hdrStream);
            writer.WriteNode(reader, true);
        }

        /// <summary>
        /// Write persist setup document to the real header.
        /// </summary>
        /// <param name="writer"></param>
        private void WritePersistFile(XmlTextWriter writer)
        {
            // Write Setup element
            writer.WriteStartElement(s_persistElementName);

            if (m_persistFileName != null)
            {
                // Copy file to output instead of loading into a XmlDocument.
                // Doing so will hammer the XmlTextWriter element indention.
                XmlTextReader reader = new XmlTextReader(m_persistFileName);
                reader.WhitespaceHandling = WhitespaceHandling.None;
                reader.XmlResolver = null;

                writer.WriteNode(reader, true);

                reader.Close();
            }

            // Write end element for "Setup"
            writer.WriteEndElement();
        }

        /// <summary>
        /// Write end element to real header
        /// </summary>
        /// <param name="writer"></param>
        private void WriteEndElement(XmlTextWriter writer)
        {
            writer.WriteEndElement();
        }

        /// <summary>
        /// Write offset to binary data at the front of the header.
        /// </summary>
        private void WriteHeaderOffset()
        {
            if (m_headerStream == null)
            {
                throw new InvalidOperationException("Header not available for writing");
            }

            if (m_saveFormat == SaveFormat.Internal)
            {
                // Calculate offset into file where binary samples will go.
                m_dataOffset = (Int32)m_headerStream.Length;

                // Now parse the correct offset value into a stream.
                MemoryStream offsetBuffer = new MemoryStream();
                // Padding to 9 digits keeps the offset the same width as the placeholder written
                // by WriteRootElement, so patching it in place never shifts the header. For
                // example a header of 1234 bytes becomes "000001234".
                String offsetString = m_dataOffset.ToString("d" + sizeOfOffset.ToString());
                StreamWriter writer = new StreamWriter(offsetBuffer, Encoding.ASCII);
                writer.Write(offsetString);
                writer.Close();

                // GetBuffer returns the underlying arrays, so the digits are patched into the
                // header stream directly without rewriting it. The ASCII encoding gives one byte
                // per digit, so 9 bytes copy 9 characters.
                byte[] source = offsetBuffer.GetBuffer();
                byte[] destination = m_headerStream.GetBuffer();
                for (int index = 0; index < sizeOfOffset; index++)
                {
                    destination[index + m_offsetAttributePosition] = source[index];
                }
            }
        }

        /// <summary>
        /// Now that stream is intact, write it to actual file.
        /// </summary>
        private void WriteHeaderToFile()
        {
            m_headerStream.Seek(0, SeekOrigin.Begin);
            m_fileStream.Seek(0, SeekOrigin.Begin);
            StreamReader reader = new StreamReader(m_headerStream);
            StreamWriter writer = new StreamWriter(m_fileStream);
            writer.Write(reader.ReadToEnd());
            writer.Flush();
            reader.Close();
        }

        /// <summary>
        /// Write root element for XML header.  This function will record the
        /// offset value attribute position within the file header for later
        /// updating.
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="offset"></param>
        private void WriteRootElement(XmlTextWriter writer, Int32 offset)
        {
            String offsetString = offset.ToString("d" + sizeOfOffset.ToString());

            // Write root element
            writer.WriteStartElement(this.RootElementName);

            // Write attribute for data offset in file.
            writer.WriteAttributeString(s_offsetAttributeName, offsetString);
            writer.Flush(); // To make sure everything is in stream.
            // The offset value is the last thing written before the closing quote, so after the
            // flush the stream position minus its 9 digits minus 1 for the quote is where the
            // digits start. This only holds because the offset is the first attribute and nothing
            // else was buffered.
            m_offsetAttributePosition = (Int32)writer.BaseStream.Position - offsetString.Length - 1;

            // Write attribute for file format version.
            writer.WriteAttributeString(s_versionAttributeName, s_currentVersion);
        }


        /// <summary>
        /// Write samples to file
        /// </summary>
        /// <param name="dataBuffer">Array of Int32 Ire/Img values</param>
        /// <param name="startIndex">starting point in buffer</param>
        /// <param name="count">number of samples to write</param>
        /// <returns></returns>
        private Int32 InternalWriteSamples(Int32[] dataBuffer, Int32 startIndex, Int32 count)
        {
            switch (m_saveFormat)
            {
                case SaveFormat.Internal:
                {
                    return WriteSamplesInternal(dataBuffer, startIndex, count);
                }
                case SaveFormat.CSV:
                {
                    return WriteSamplesCSV(dataBuffer, startIndex, count);
                }
            }
            return 0;
        }

        /// <summary>
        /// Write samples to Internal file
        /// </summary>
        /// <param name="dataBuffer">Array of Int32 Ire/Img values</param>
        /// <param name="startIndex">starting point in buffer</param>
        /// <param name="count">number of samples to write</param>
        /// <returns></returns>
        private Int32 WriteSamplesInternal(Int32[] dataBuffer, Int32 startIndex, Int32 count)
        {
            // Each Int32 is written as 4 bytes in the machine's byte order from BitConverter, with
            // no buffering, so count values add 4 * count bytes.
            for (int index = startIndex + count, bufferIndex = startIndex; bufferIndex < index; bufferIndex++)
            {
                m_fileStream.Write(BitConverter.GetBytes(dataBuffer[bufferIndex]), 0, sizeOfInt32);
            }

            return count;
        }

        /// <summary>
        /// Write samples to CSV file
        /// </summary>
        /// <param name="dataBuffer">Array of Int32 Ire/Img values</param>
        /// <param name="startIndex">starting point in buffer</param>
        /// <param name="count">number of samples to write</param>
        /// <returns></returns>
        private Int32 WriteSamplesCSV(Int32[] dataBuffer, Int32 startIndex, Int32 count)
        {
            if (m_samplesWriter == null)
            {
                m_samplesWriter = new StreamWriter(m_fileStream);
                m_samplesWrittenCount = 0;
            }
            for (int index = startIndex + count, bufferIndex = startIndex; bufferIndex < index; bufferIndex++)
            {
                // For CSV we are writing I/Q pairs, we are writing the I then the Q.
                // The data is multiplied by m_dataScaling so that it is converted to the correct range.
                if (m_samplesWrittenCount % 2 == 0)
                {
                    // even samples get I space
                    m_samplesWriter.Write(XmlConvert.ToString((dataBuffer[bufferIndex] * m_dataScaling)) + ",");
                }
                else
                {
                    // odd samples get Q return
                    m_samplesWriter.Write(XmlConvert.ToString((dataBuffer[bufferIndex] * m_dataScaling)) + "\n");
                }
                m_samplesWrittenCount++;
            }

            return count;
        }

        /// <summary>
        /// Find the offset of the data offset attribute in the 
        /// file header.
        /// </summary>
        /// <returns></returns>
        public Int32 OffsetToDataOffsetAttribute(Stream stream)
        {
            Byte[] quoteChar = Encoding.ASCII.GetBytes("\"");

            stream.Seek(0, SeekOrigin.Begin);

            Int32 attributeOffset = -1;
            // Only the first double quote in the stream is found. This relies on the offset
            // attribute being the first quoted value in the header, which holds as long as the
            // declaration does not carry quoted attributes ahead of it.
            for (int offset = 0; offset < stream.Length; offset++)
            {
                int byteRead = stream.ReadByte();
                if (byteRead == quoteChar[0])
                {
                    attributeOffset = offset + 1;
                    break;
                }
            }

            return attributeOffset;
        }

        [System.Diagnostics.Conditional("DEBUG")]
        private void DumpStream(Stream stream)
        {
            stream.Seek(0, SeekOrigin.Begin);
            FileStream outStream = File.Open("dump.xml", FileMode.Create);
            BinaryReader reader = new BinaryReader(stream, Encoding.ASCII);
            for (int offset = 0; offset < stream.Length; offset++)
            {
                outStream.WriteByte(reader.ReadByte());
            }
            outStream.Close();
            stream.Seek(0, SeekOrigin.Begin);
        }

        /// <summary>
        /// Make sure that we have read the clean user 
        /// header
        /// </summary>
        private void EnsureHeaderRead()
        {
            if (m_headerRead == false)
            {
                ReadFileHeader();
                m_headerRead = true;
            }
        }

        /// <summary>
        /// Read file header from opened file
        /// </summary>
        private void ReadFileHeader()
        {
            if (m_fileStream == null)
            {
                throw new InvalidOperationException("File not open");
            }
            if (m_mode != DataFile.OpenMode.Read)
            {
                throw new InvalidOperationException("File not open for read");
            }

            // Read header to stream 
            m_headerStream = ReadHeaderToStream();
            m_headerStream.Seek(0, SeekOrigin.Begin);

            XmlTextReader reader = CreateReader(m_headerStream);

            ReadRootElement(reader);
            ReadDataSetsCollection(reader);
            ReadPersistFile(reader, m_persistFileName);

            // Close reader
            reader.Close();

            // Move file pointer to start of data
            m_fileStream.Seek(m_dataOffset, SeekOrigin.Begin);
        }


        /// <summary>
        /// Read entire header from file to stream.  After this function an internal stream
        /// will be valid containing the entire header.
        /// </summary>
        private MemoryStream ReadHeaderToStream()
        {
            if (m_headerStream == null || m_headerStream.CanRead == false)
            {
                Int64 position = m_fileStream.Position;

                // Read length of file from header at the start of the file
                // when writing it
                m_dataOffset = GetOffsetToBinaryData();

                // Read from beginning to start of data to memory stream
                Byte[] buffer = new Byte[m_dataOffset];

                // Move to start of file and read into memory.
                m_fileStream.Seek(0, SeekOrigin.Begin);
                m_fileStream.Read(buffer, 0, buffer.Length);
                m_headerStream = new MemoryStream(buffer);
                m_fileStream.Seek(position, SeekOrigin.Begin);
            }

            m_headerStream.Seek(0, SeekOrigin.Begin);
            return m_headerStream;
        }

        /// <summary>
        /// Read data sets from header and store internally.
        /// </summary>
        /// <param name="reader">stream that is header</param>
        private void ReadDataSetsCollection(XmlTextReader reader)
        {
            reader.ReadStartElement(s_dataSetsCollectionElementName);
            ArrayList dataSetsHeaders = new ArrayList();

            while (true)
            {
                MemoryStream dataSetsHeaderStream = GetDataSetsHeaderStream(reader);
                if (dataSetsHeaderStream == null)
                {
                    break;
                }

                // Create document
                dataSetsHeaderStream.Seek(0, SeekOrigin.Begin);
                DataSetsHeader header = CreateDataSetsHeader();
                header.Read(dataSetsHeaderStream, new String[] { SchemaBaseURI + SchemaFile });
                dataSetsHeaderStream.Close();

                // Add to list
                dataSetsHeaders.Add(header);
            }

            // The element list replaces whatever headers were there, including the default one
            // made by the constructor.
            reader.ReadEndElement(); // should be on </DataSetsCollection>

            // Dump the data sets header list into the internal array
            if (m_dataSetsHeaders.Length != dataSetsHeaders.Count)
            {
                m_dataSetsHeaders = new DataSetsHeader[dataSetsHeaders.Count];
            }
            dataSetsHeaders.CopyTo(m_dataSetsHeaders);
        }

        /// <summary>
        /// Check to see if next thing on the reader is a DataSetsHeader element.  If so return the 
        /// contents as a memory stream, if not return null and leave the reader untouched.
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        private MemoryStream GetDataSetsHeaderStream(XmlTextReader reader)
        {
            MemoryStream stream = null;
            // The reader is left untouched when the current node is not a data sets header, so a
            // null return also marks the end of the collection.
            if (reader.Name == DataSetsHeader.RootElementName)
            {
                stream = new MemoryStream();
                XmlTextWriter writer = CreateWriter(stream);
                writer.WriteNode(reader, true);
                writer.Flush();
            }

            return stream;
        }

        /// <summary>
        /// Read persist element/node by dumping it to a file
        /// </summary>
        /// <param name="reader">stream to read from</param>
        /// <param name="fileName">file to dump contents to</param>
        /// <returns>true if content dumped to file</returns>
        private Boolean ReadPersistFile(XmlTextReader reader, String fileName)
        {
            Boolean writeFile = false;

            // An empty <Setup/> element has no end tag, so it is only stepped over.
            if (reader.IsEmptyElement == false)
            {
                reader.ReadStartElement(s_persistElementName);

                if (fileName != null)
                {
                    FileStream fileStream = new FileStream(fileName, FileMode.Create);
                    XmlTextWriter writer = CreateWriter(fileStream);
                    writer.WriteNode(reader, true);
                    writer.Close();

                    writeFile = true;
                }
                else
                {
                    reader.Skip();
                }

                reader.ReadEndElement(); // should be ending </Setup>
            }
            else
            {
                // If The setup element is an empty element, ie <Setup/>, we can ignore it,
                // just advance the reader past it.
                reader.Read();
            }

            return writeFile;
        }

        /// <summary>
        /// Read the root element of the header file.
        /// </summary>
        /// <param name="reader">Open text reader at the start of header</param>
        private Int32 ReadRootElement(XmlTextReader reader)
        {
            Int32 dataOffset = -1;

            // Read first node.  This should always be the root node.
            reader.Read();

            // Now read off the offset to the binary data
            String offsetValue = ReadAttribute(reader, s_offsetAttributeName);
            if (offsetValue != null)
            {
                dataOffset = XmlConvert.ToInt32(offsetValue);
            }

            // Now read off the file version
            String fileVersionValue = ReadAttribute(reader, s_versionAttributeName);
            if (fileVersionValue != null)
            {
                m_fileVersion = XmlConvert.ToDecimal(fileVersionValue);
            }
            else
            {
                // Version 1 files carry no version attribute, so use the V1 default.
                m_fileVersion = s_v1Version;
            }

            // Make sure file version is supported.
            if (XmlConvert.ToDecimal(s_currentVersion) < m_fileVersion)
            {
                throw new InvalidOperationException("I don't know how to read this newer version of file");
            }
            // All set, just read the start element.
            reader.ReadStartElement(this.RootElementName);

            return dataOffset;
        }

        /// <summary>
        /// Read the attribute on the current element.
        /// </summary>
        /// <param name="reader">Reader to read from</param>
        /// <param name="attributeName">Name of attribute to look for</param>
        /// <returns>If found, value of attribute, is null if not found</returns>
        private String ReadAttribute(XmlReader reader, String attributeName)
        {
            String attributeValue = null;
            if (reader.MoveToAttribute(attributeName))
            {
                attributeValue = reader.Value;
            }

            // Move back cuz we nooed it there since someday we intend to do read validation.
            reader.MoveToElement();

            return attributeValue;
        }

        /// <summary>
        /// Read from file a specified number of Int32 values.
        /// </summary>
        /// <param name="dataBuffer"></param>
        /// <param name="startIndex"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        private Int32 InternalReadSamples(Int32[] dataBuffer, Int32 startIndex, Int32 count)
        {
            Byte[] int32Buffer = new Byte[sizeOfInt32];
            for (int index = startIndex + count, bufferIndex = startIndex; bufferIndex < index; bufferIndex++)
            {
                // Read int32 sized chunk of data.
                int bytesRead = m_fileStream.Read(int32Buffer, 0, sizeOfInt32);

                // Convert bytes to a single Int
                if (bytesRead != sizeOfInt32)
                {
                    throw new InvalidOperationException("Cant read data samples");
                }
                dataBuffer[bufferIndex] = BitConverter.ToInt32(int32Buffer, 0);
            }

            return count;
        }

        /// <summary>
        /// Open file
        /// </summary>
        /// <param name="fileName">name of file</param>
        /// <param name="mode">read write access</param>
        /// <param name="saveFormat">CSV or Internal format used to save file.</param>
        /// <returns>True if successful</returns>
        private Boolean Open(String fileName, DataFile.OpenMode mode, SaveFormat saveFormat)
        {
            // Only one open at a time; call Close before reusing the object.
            if (m_mode != DataFile.OpenMode.Closed)
            {
                throw new InvalidOperationException("Object must be closed first");
            }

            // Check to see if file is read only.
            FileInfo fileInfo = new FileInfo(fileName);
            // A read-only file is rejected before FileMode.Create would try to truncate it.
            if ((mode == DataFile.OpenMode.Write) &&
                (fileInfo.Exists) &&
                ((fileInfo.Attributes & FileAttributes.ReadOnly) != 0))
            {
                throw new InvalidOperationException("File is read-only");
            }

            Boolean success = false;
            try
            {
                switch (mode)
                {
                    case DataFile.OpenMode.Write:
                    {
                        if (fileInfo.Directory.Exists == false)
                        {
                            fileInfo.Directory.Create();
                        }
                        m_saveFormat = saveFormat;
                        m_fileStream = File.Open(fileName, FileMode.Create);
                        success = true;
                        break;
                    }

                    case DataFile.OpenMode.Read:
                    {
                        m_fileStream = File.Open(fileName, FileMode.Open, FileAccess.Read);
                        success = true;
                        break;
                    }
                }
            }
            catch (Exception)
            {
                // We're gonna null the file stream anyway.
            }

            if (success)
            {
                m_mode = mode;
            }
            else
            {
                Close();
            }

            return success;
        }

        /// <summary>
        /// Create an XML text writer so we can write header format properly.
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        private XmlTextWriter CreateWriter(Stream stream)
        {
            XmlTextWriter writer = new XmlTextWriter(stream, Encoding.ASCII);
            
            // Format file nicely.
            writer.Formatting = Formatting.Indented;
            // Zero indentation gives line breaks without leading spaces. This keeps the header
            // compact while keeping its line structure.
            writer.Indentation = 0;

            return writer;
        }

        /// <summary>
        /// Create an XML text reader.
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        private XmlTextReader CreateReader(Stream stream)
        {
            XmlTextReader reader = new XmlTextReader(stream);

            // Set proper value for whitespace handling
            reader.WhitespaceHandling = WhitespaceHandling.None;
            // The resolver is null so that reading a header never fetches external resources.
            reader.XmlResolver = null;
            return reader;
        }
    }
}
