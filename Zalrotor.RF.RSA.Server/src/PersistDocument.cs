/*
 * Saves and loads a versioned XML settings document whose root element carries a version attribute
 * and whose first child names the application. For writing, Open creates the file, writes the
 * header and leaves the root element open, so callers fill in the body through Writer. For
 * reading, it copies the whole file into memory, checks the header and leaves Reader just past the
 * application element. Close ends whichever mode Open set; in write mode it ends the root and
 * checks that the writer's nesting depth is back where the header started. ApplicationName must be
 * set before Open, because both header paths use it.
 */
using System;
using System.Text;
using System.Xml;
using Zalrotor.RF.RSA.Shared;
using System.IO;

namespace Zalrotor.RF.RSA.Server
{
    public class PersistDocument : IDisposable
    {
        #region Constants
        /// <summary>
        /// Chooses whether Open creates a reader or a writer, and which of the two Close tears
        /// down.
        /// </summary>
        public enum OpenMode
        {
            Read,
            Write
        };

        /// <summary>
        /// Chunk size for copying the file into memory: a 25,000-byte file is read as 10,000,
        /// 10,000 and 5,000 bytes, and then a zero-length read ends the loop.
        /// </summary>
        const int s_readBufferSize = 10000;
        #endregion

        #region Consts
        const string m_docElement = "RSAPersist";
        const string m_applicationElement = "Application";
        const string s_docVersionAttribute = "version";
        /// <summary>
        /// On read, only the part before the point must match; ConvertToVersionNumbers turns this
        /// value into major 1 and minor 11.
        /// </summary>
        const string s_docVersionValue = "1.11";
        #endregion

        #region Members
        string m_applicationName;
        string m_fileName;
        XmlTextReader m_reader;
        XmlTextWriter m_writer;
        /// <summary>
        /// Starts as Read, so a Close or Dispose before any Open only looks at the reader, which is
        /// still null.
        /// </summary>
        OpenMode m_mode = OpenMode.Read;
        /// <summary>
        /// The writer's depth just before the root element starts; after ending the root, Close
        /// expects the depth to be back at this value.
        /// </summary>
        int m_startDocumentDepth;
        /// <summary>
        /// Holds every byte of the file, so the file itself is closed before any XML is parsed and
        /// the reader works from this buffer.
        /// </summary>
        MemoryStream m_memoryStream;
        /// <summary>
        /// The same object as m_writer, kept with its own type for Depth and the version numbers;
        /// it stays null in read mode.
        /// </summary>
        XmlTextWriterEx m_textWriterEx = null;
        #endregion

        #region Constructors and Destructors
        public PersistDocument()
        {
            // Must equal the Application element text of any file being read, or ReadHeader
            // throws.
            m_applicationName = "RSA6100";
        }
        #endregion

        #region Properties
        /// <summary>
        /// Set this before Open: WriteHeader writes it, and ReadHeader compares the file's
        /// application element against it.
        /// </summary>
        public string ApplicationName
        {
            get { return m_applicationName; }
            set { m_applicationName = value; }
        }

        /// <summary>
        /// Null until an Open succeeds; a failed Open leaves the earlier value in place.
        /// </summary>
        public string Filename
        {
            get { return m_fileName; }
        }

        /// <summary>
        /// Usable only between a successful read-mode Open and Close, and positioned just after the
        /// application element.
        /// </summary>
        public XmlReader Reader
        {
            get { return m_reader; }
        }

        /// <summary>
        /// Null after Close; callers write the document body through it, inside the root element
        /// that Close later ends.
        /// </summary>
        public XmlWriter Writer
        {
            get { return m_writer; }
        }
        #endregion

        #region Open and Close Methods
        /// <summary>
        /// Does the work and lets exceptions through; Open is the wrapper that logs them and
        /// returns false. The result is true only when the header was fully written or read. On
        /// every other outcome, thrown or returned, the finally block calls Close for the requested
        /// mode.
        /// </summary>
        public bool Open2(string fileName, OpenMode mode)
        {
            bool rc = false;
            m_mode = mode;

            try
            {
                switch (mode)
                {
                    // If the file is being opened for writing...
                    case OpenMode.Write:
                        FileInfo fileInfo = new FileInfo(fileName);
                        // Missing directories on the path are created, so a save into a new folder
                        // can succeed.
                        if (!fileInfo.Directory.Exists)
                        {
                            fileInfo.Directory.Create();
                        }
                        // An existing read-only file ends the open with an exception, which Open
                        // logs as a write failure.
                        if (fileInfo.Exists &&
                            (fileInfo.Attributes & FileAttributes.ReadOnly) != 0)
                        {
                            throw new InvalidOperationException("File is read-only");
                        }
                        XmlTextWriterEx textWriterEx =
                            new XmlTextWriterEx(fileName, new UTF8Encoding());
                        m_textWriterEx = textWriterEx;
                        if (textWriterEx != null)
                        {
                            m_writer = textWriterEx;
                            // Indented formatting with zero indentation puts each element on its
                            // own line without leading spaces.
                            m_writer.Formatting = Formatting.Indented;
                            m_writer.Indentation = 0;
                            // The root element stays open after this; ending it is Close's job.
                            WriteHeader();
                            rc = true;
                        }
                        break;

                    // Otherwise, mode == OpenMode.Read...
                    case OpenMode.Read:
                        FileInfo info = new FileInfo(fileName);
                        if (info.Exists)
                        {
                            if (m_memoryStream == null)
                            {
                                // Capacity is preset to the file length so the copy loop does not
                                // have to grow the buffer.
                                m_memoryStream = new MemoryStream((int)info.Length);
                            }
                            else
                            {
                                m_memoryStream = new MemoryStream((int)info.Length);
                            }
                            // Read the whole file into memory.
                            FileStream fileStream = null;
                            bool readSuccessful = false;
                            try
                            {
                                fileStream = File.Open(fileName, FileMode.Open, FileAccess.Read);
                                if (fileStream != null)
                                {
                                    byte[] readBuffer = new byte[s_readBufferSize];
                                    while (true)
                                    {
                                        int readCount = fileStream.Read(readBuffer, 0, s_readBufferSize);
                                        if (readCount <= 0)
                                        {
                                            break;
                                        }
                                        m_memoryStream.Write(readBuffer, 0, readCount);
                                    }
                                }
                                // Set only when the copy loop finishes without throwing; on an
                                // exception the finally block still closes the file and the
                                // exception propagates.
                                readSuccessful = true;
                            }
                            finally
                            {
                                if (fileStream != null)
                                {
                                    fileStream.Close();
                                }
                            }

                            if (readSuccessful)
                            {
                                // Rewinds so the first pass starts at the first byte.
                                m_memoryStream.Seek(0, SeekOrigin.Begin);
                                XmlTextReader locateXmlDeclaration = new XmlTextReader(m_memoryStream);
                                if (locateXmlDeclaration != null)
                                {
                                    locateXmlDeclaration.WhitespaceHandling = WhitespaceHandling.None;
                                    locateXmlDeclaration.MoveToContent();
                                    // ReadOuterXml parses the whole root element, so malformed XML
                                    // anywhere in the document throws here, before the header is
                                    // checked.
                                    locateXmlDeclaration.ReadOuterXml();
                                }
                                // Rewinds again because the first pass read to the end.
                                m_memoryStream.Seek(0, SeekOrigin.Begin);
                                // RSAXmlTextReader is the type that carries the document version
                                // numbers ReadHeader sets.
                                m_reader = new RSAXmlTextReader(m_memoryStream, fileName);
                                if (m_reader != null)
                                {
                                    m_reader.WhitespaceHandling = WhitespaceHandling.None;
                                    // ReadHeader returns true or throws, so a bad header reaches
                                    // the finally block with rc still false.
                                    rc = ReadHeader();
                                }
                            }
                        }
                        else
                        {
                            // Open catches this and logs it as a read failure.
                            throw new ArgumentException("File not found");
                        }
                        break;
                }
            }
            finally
            {
                // Any failure closes whatever was partly opened; in write mode that ends and
                // flushes the partly written header.
                if (!rc)
                {
                    Close();
                }
            }

            if (rc)
            {
                m_fileName = fileName;
            }
            // The mode is set even on failure. It is set before the switch, so a failed open
            // tidies up according to the requested mode.
            m_mode = mode;
            return rc;
        }

        /// <summary>
        /// Returns false instead of throwing, and the logged error code depends on the mode. It
        /// also catches the IOException that Close rethrows while cleaning up a failed write-mode
        /// open.
        /// </summary>
        public bool Open(string fileName, OpenMode mode)
        {
            try
            {
                return Open2(fileName, mode);
            }
            catch (Exception e)
            {
                if (mode == OpenMode.Read)
                {
                    new Error(e, (int)RSAError.CannotReadFile).Log();
                }
                else
                {
                    new Error(e, (int)RSAError.CannotWriteFile).Log();
                }
                return false;
            }
        }

        /// <summary>
        /// Swallows every exception, including the mismatch exception below, except a written
        /// file that cannot be flushed (a full disk, for example): that one reaches the caller
        /// once the file is closed, so the save is not taken for a good one.
        /// </summary>
        public void Close()
        {
            try
            {
                switch (m_mode)
                {
                    case OpenMode.Write:
                        if (m_writer != null)
                        {
                            // Save off the state of the writer for debugging before we close it
                            bool mismatchedStartEndDocument = false;
                            WriteState writerState = WriteState.Closed;
                            int writerDepth = 0;

                            try
                            {
                                // Ends the innermost open element, which is the root only if
                                // callers balanced their own elements; with no element open, it
                                // throws InvalidOperationException.
                                m_writer.WriteEndElement();    // Close the document tag
                            }
                            catch (InvalidOperationException)
                            {
                                mismatchedStartEndDocument = true;
                                writerState = m_writer.WriteState;
                            }
                            // Once the root is closed, depth should equal m_startDocumentDepth.
                            // Example: the header starts at depth 0 and the root raises it to 1;
                            // if a caller left one child open, the call above ends that child
                            // instead and depth stays at 1, which flags a mismatch.
                            if ((m_textWriterEx != null) &&
                                (m_startDocumentDepth != m_textWriterEx.Depth))
                            {
                                mismatchedStartEndDocument = true;
                                writerState = m_textWriterEx.WriteState;
                                writerDepth = m_textWriterEx.Depth;
                            }

                            try
                            {
                                // Flush sits in a try so the writer is closed and the fields
                                // cleared even when flushing fails; the IOException from a failed
                                // flush then reaches the catch below.
                                m_writer.Flush();
                            }
                            finally
                            {
                                m_writer.Close();
                                // Clearing the fields makes a second Close or a later Dispose do
                                // nothing.
                                m_writer = null;
                                m_textWriterEx = null;
                            }

                            // Throw an exception if the document was closed before the StartDocument/EndDocument pair
                            if (mismatchedStartEndDocument)
                            {
                                throw new XmlException("Save Error\nWriter state = " + writerState.ToString() +
                                    "\nWriter depth = " + writerDepth.ToString() + "\nMismatched End Document");
                            }
                        }
                        break;

                    case OpenMode.Read:
                        if (m_reader != null)
                        {
                            m_reader.Close();
                            m_reader = null;
                        }
                        break;
                }
            }
            catch (IOException)
            {
                // Only write-mode IO failures are rethrown; in read mode they are swallowed along
                // with everything else.
                if (m_mode == OpenMode.Write)
                {
                    throw;
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Lets the class sit in a using block; it behaves exactly like Close, including rethrowing
        /// write-mode IOExceptions.
        /// </summary>
        public void Dispose()
        {
            Close();
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Writes the opening of the document, for example an RSAPersist element with version 1.11
        /// followed by an Application element holding the name, and leaves the root open. The
        /// starting depth is recorded first so Close can compare against it after ending the root.
        /// The parsed version numbers are stored on the writer object, where code holding Writer
        /// can read them.
        /// </summary>
        void WriteHeader()
        {
            if (m_textWriterEx != null)
            {
                m_startDocumentDepth = m_textWriterEx.Depth;
            }

            m_writer.WriteStartElement(m_docElement);
            m_writer.WriteAttributeString(s_docVersionAttribute, s_docVersionValue);
            m_writer.WriteElementString(m_applicationElement, m_applicationName);

            // Set the version of the document on the XmlWriter
            XmlTextWriterEx textWriterEx = m_writer as XmlTextWriterEx;
            // Open2 assigns m_writer an XmlTextWriterEx before calling this, so the cast above
            // yields that object.
            int major, minor;
            ConvertToVersionNumbers(s_docVersionValue, out major, out minor);
            textWriterEx.DocumentMajorVersion = major;
            textWriterEx.DocumentMinorVersion = minor;
        }

        /// <summary>
        /// Moves the reader from the start of the document past the header. It checks, in order,
        /// the root name, that the version attribute is present, that the major version matches,
        /// and the application name; each failure throws XmlException. A file at 1.05 is accepted
        /// and the reader records minor 5, while a file at 2.0 is rejected.
        /// </summary>
        bool ReadHeader()
        {
            m_reader.MoveToContent();
            if (Reader.Name != m_docElement)
            {
                throw new XmlException("Invalid RSAPersist document", null, m_reader.LineNumber, m_reader.LinePosition);
            }
            string fileVersion = m_reader.GetAttribute(s_docVersionAttribute);
            if (fileVersion == null)
            {
                throw new XmlException("Can't read version attribute in header");
            }

            // Convert optional strings to version numbers
            int currentMajor, currentMinor;
            ConvertToVersionNumbers(fileVersion, out currentMajor, out currentMinor);
            int expectedMajor, expectedMinor;
            ConvertToVersionNumbers(s_docVersionValue, out expectedMajor, out expectedMinor);
            if (currentMajor != expectedMajor)
            {
                throw new XmlException("Major version mismatch fileVersion:" + fileVersion + " currentVersion:" + s_docVersionValue);
            }

            // Update the version in the XmlReader
            RSAXmlTextReader reader = m_reader as RSAXmlTextReader;
            // The file's own version is stored on the reader, not the current one.
            reader.DocumentMajorVersion = currentMajor;
            reader.DocumentMinorVersion = currentMinor;

            // ReadStartElement consumes the root start tag, and MoveToContent then skips ahead to
            // the application element.
            m_reader.ReadStartElement();
            m_reader.MoveToContent();
            // ReadElementString throws if the next element is not Application, and it leaves the
            // reader after that element's end tag.
            string appName = m_reader.ReadElementString(m_applicationElement);
            if (appName != m_applicationName)
            {
                throw new XmlException("This is not a " + m_applicationName + " document");
            }

            return true;
        }

        /// <summary>
        /// Splits a decimal version string into a whole part and a hundredths part. Example: "1.11"
        /// parses to 1.11, giving major 1 and minor (0.11 * 100) truncated to 11; "1.5" gives minor
        /// 50, not 5. XmlConvert parses independently of culture, so the separator is always a
        /// point.
        /// </summary>
        void ConvertToVersionNumbers(string versionString, out int majorVersion, out int minorVersion)
        {
            double fileVersionDouble = XmlConvert.ToDouble(versionString);
            majorVersion = (int)fileVersionDouble;
            minorVersion = (int)((fileVersionDouble - majorVersion) * 100);
        }
        #endregion
    }
}
