/*
 * Holds the XmlReader or XmlWriter that a subclass installs through SetReader or SetWriter and
 * exposes it to save and restore code. The navigation helpers all forward to XmlHelpers with the
 * current reader, so they need a reader installed. The document version is copied from the
 * extended reader or writer types and stays -1 otherwise. The error helpers always throw an
 * XmlException carrying reader position or writer state, and Dispose flushes and closes whatever
 * is installed.
 */
using System;
using System.Xml;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    public class XmlArchive : IDisposable
    {
        protected XmlReader m_reader;
        protected XmlWriter m_writer;
        protected XmlTextWriterEx m_textWriterEx;

        /// <summary>
        /// -1 marks an unknown version; only SetReader or SetWriter with the extended types replace
        /// it.
        /// </summary>
        private int docMajorVersion = -1;   // invalid version value.
        private int docMinorVersion = -1;
        

        /// <summary>
        /// Subclasses must install a reader or writer; until then Reader and Writer return null.
        /// </summary>
        protected XmlArchive()
        {
        }		        

        public XmlReader Reader
        {
            get { return m_reader; }
        }

        public XmlWriter Writer
        {
            get { return m_writer; }
        }

        public int DocumentMajorVersion
        {
            get { return docMajorVersion; }
        }


        public int DocumentMinorVersion
        {
            get { return docMinorVersion; }            
        }

        public bool SkipToElementContent()
        {
            return XmlHelpers.SkipToElementContent(m_reader);
        }

        public bool SkipToElement(string element)
        {
            return XmlHelpers.SkipToElement(m_reader, element);
        }

        public string SkipToElement(string[] elements)
        {
            return XmlHelpers.SkipToElement(m_reader, elements);
        }

        public string SkipToElement(string[] elements, string endElement)
        {
            return XmlHelpers.SkipToElement(m_reader, elements, endElement);
        }

        public bool SkipToEndElement(string element)
        {
            return XmlHelpers.SkipToEndElement(m_reader, element);
        }

        public bool AtEndElement(string element)
        {
            return XmlHelpers.AtEndElement(m_reader, element);
        }

        public bool AtElement(string element)
        {
            return XmlHelpers.AtElement(m_reader, element);
        }

        public bool SkipToNextChildInComplexElement(string parentElement, string childElement)
        {
            return XmlHelpers.SkipToNextChildInComplexElement(m_reader, parentElement, childElement);
        }

        public bool EOF()
        {
            return XmlHelpers.EOF(m_reader);
        }

        #region IDisposable Members

        /// <summary>
        /// The writer is flushed before closing so buffered output reaches its target.
        /// </summary>
        public virtual void Dispose()
        {
            if (m_writer != null)
            {
                m_writer.Flush();
                m_writer.Close();
            }

            if (m_reader != null)
                m_reader.Close();
        }

        #endregion

        /// <summary>
        /// Sets the xml writer
        /// </summary>
        /// <param name="writer"></param>
        protected void SetWriter(XmlWriter writer)
        {
            // Keeps the extended writer, if the writer is one, for its version numbers and for the
            // state and depth ThrowSaveError reports. A null writer leaves earlier version values
            // untouched.
            m_writer = writer;
            if (writer != null)
            {
                m_textWriterEx = m_writer as XmlTextWriterEx;
                if (m_textWriterEx != null)
                {
                    docMajorVersion = m_textWriterEx.DocumentMajorVersion;
                    docMinorVersion = m_textWriterEx.DocumentMinorVersion;
                }
            }
        }

        protected void SetReader(XmlReader reader)
        {
            m_reader = reader;
            // Versions change only for an RSAXmlTextReader; any other reader keeps the earlier
            // values.
            RSAXmlTextReader rsaReader = reader as RSAXmlTextReader;
            if(rsaReader != null)
            {
                docMajorVersion = rsaReader.DocumentMajorVersion;
                docMinorVersion = rsaReader.DocumentMinorVersion;
            }
        }

        /// <summary>
        /// Always throws, wrapping e as the inner exception; line and position are included only
        /// when the reader is an XmlTextReader.
        /// </summary>
        public void ThrowRestoreError(Exception e)
        {
            XmlTextReader textReader = m_reader as XmlTextReader;
            if (textReader != null)
            {
                throw new XmlException("Restore Error\n", e, textReader.LineNumber, textReader.LinePosition);
            }
            else
            {
                throw new XmlException("Restore Error\n", e);
            }
        }

        public void ThrowRestoreError(string message)
        {
            ThrowRestoreError(new Exception(message));
        }

        public void ThrowSaveError(string message)
        {
            // Chooses the most detailed message available: state and depth for the extended
            // writer, state alone for a plain XmlTextWriter, otherwise the message only. Always
            // throws.
            XmlTextWriter textWriter = m_writer as XmlTextWriter;

            if (m_textWriterEx != null)
            {
                throw new XmlException("Save Error\nWriter state = " + m_textWriterEx.WriteState + "\nWriter depth = " + m_textWriterEx.Depth + "\n" + message);
            }
            else if (textWriter != null)  // if m_writer is not defined as XmlTextWriterEx, it will be defined by XmlTextWriter
            {
                throw new XmlException("Save Error\nWriter state = " + textWriter.WriteState + "\n" + message);                
            }
            else // if m_writer is not XmlTextWriter
            {
                throw new XmlException("SaveError\n" + message);
            }
        }
    }       
}
