/*
 * Keeps a component collection's XML in a reusable in-memory buffer, so components can build and
 * rewrite their data before it goes to disk. Restore replaces the buffer with a node copied from a
 * reader, and Save copies the buffered root element into a writer. Subclasses write one root
 * element holding one child per component, which carries its identifier in an attribute. When an
 * extended writer is present, the start and end helpers check that writer depth is balanced.
 * ReadStartComponent walks the stored children, and GetMainStreamCopy gives a separate snapshot,
 * so old content can be read while the main buffer is truncated and rewritten.
 */
using System.Xml;
using System.IO;
using System.Text;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Temporary data store that components can use to build up their data
    /// before being saved to disk.  Specifically meant to allow the migration
    /// of older data inside plugin measurements, up to newer data.
    /// </summary>
    public abstract class ComponentPluginTempArchive : XmlArchive
    {
        /// <summary>
        /// Main buffer holding the archived XML; it is created once and reused, and
        /// GetMainStream(false) empties it.
        /// </summary>
        private MemoryStream m_stream;
        /// <summary>
        /// Depth of the root element in the current reader; subclasses must set it before calling
        /// ReadStartComponent, which uses it to tell when it has returned to the root.
        /// </summary>
        protected int m_readerRootDepth;
        /// <summary>
        /// Writer depth just before the root start tag, compared again after the end tag.
        /// </summary>
        private int m_startDepth;
        /// <summary>
        /// Writer depth just before the current component start tag, compared again after its end
        /// tag.
        /// </summary>
        private int m_startComponentDepth;

        public abstract string ComponentsElement
        {
            get;
        }

        public abstract string ComponentElement
        {
            get;
        }

        public abstract string ComponentElementNameAttribute
        {
            get;
        }

        public ComponentPluginTempArchive()
        {
            m_stream = new MemoryStream();
            // A second buffer, so a snapshot of the main data can be read while the main buffer is
            // being rewritten.
            m_tempStream = new MemoryStream();
        }

        public void Save(XmlWriter writer)
        {
            Stream stream = GetMainStream(true);
            XmlTextReader reader = new XmlTextReader(stream);
            reader.WhitespaceHandling = WhitespaceHandling.None;
            // MoveToContent skips the XML declaration so that WriteNode copies the root element
            // and its whole subtree; false means default attributes from a DTD are not added.
            reader.MoveToContent();
            writer.WriteNode(reader, false);
            Close(stream);
        }

        public void Restore(XmlReader reader)
        {
            // Passing false truncates the buffer, so restored data replaces the old data; a null
            // reader therefore leaves the buffer empty.
            Stream stream = GetMainStream(false);
            if(reader != null)
            {
                XmlTextWriter writer = GetWriter(stream);
                writer.WriteNode(reader, false);
                // Only flushed, not closed, so the buffered output reaches the memory stream while
                // the stream stays open.
                writer.Flush();
            }
            Close(stream);
        }

        private MemoryStream m_tempStream;

        protected Stream GetMainStreamCopy()
        {
            // An empty buffer yields null, which callers treat as having no stored data.
            if(m_stream.Length > 0)
            {
                m_stream.Seek(0, SeekOrigin.Begin);
                m_tempStream.SetLength(0);
                m_tempStream.Seek(0, SeekOrigin.Begin);
                // WriteTo copies the whole buffer regardless of position; m_tempStream is
                // truncated first, so no bytes from a longer earlier copy remain after the new data.
                m_stream.WriteTo(m_tempStream);
                m_tempStream.Seek(0, SeekOrigin.Begin);
                return m_tempStream;
            }
            return null;
        }

        /// <summary>
        /// With read set, the content is kept and the stream is rewound for reading; otherwise it
        /// is emptied for a fresh write.
        /// </summary>
        protected Stream GetMainStream(bool read)
        {
            if(!read)
            {
                m_stream.SetLength(0);
            }
            m_stream.Seek(0, SeekOrigin.Begin);
            return m_stream;
        }

        /// <summary>
        /// Does nothing, so the shared buffers stay open for later calls.
        /// </summary>
        protected void Close(Stream stream)
        {
        }

        protected void WriteStartRootElement()
        {
            if (m_textWriterEx != null)
            {
                m_startDepth = m_textWriterEx.Depth;
            }
            m_writer.WriteStartElement(ComponentsElement);
        }

        protected void WriteEndRootElement()
        {
            m_writer.WriteEndElement();
            if (m_textWriterEx != null)
            {
                // After the end tag, the depth must equal the depth recorded before the start tag;
                // any other value means unbalanced writes in between.
                if (m_startDepth != m_textWriterEx.Depth)
                {
                    ThrowSaveError("Mismatched EndRoot");
                }
            }
        }

        protected void WriteStartComponent(string componentId)
        {
            if (m_textWriterEx != null)
            {
                m_startComponentDepth = m_textWriterEx.Depth;
            }
            m_writer.WriteStartElement(ComponentElement);
            // For example, a component "X" is written as a component element whose name attribute
            // is "X".
            m_writer.WriteAttributeString(ComponentElementNameAttribute, componentId);

        }

        protected void WriteEndComponent()
        {
            m_writer.WriteEndElement();

            if (m_textWriterEx != null)
            {
                if (m_startComponentDepth != m_textWriterEx.Depth)
                {
                    ThrowSaveError("Mismatched EndComponent");
                }
            }
        }

        /// <summary>
        /// Moves to the next component element that has the name attribute, returning true with its
        /// identifier and leaving the reader on its start tag. The caller must consume that element
        /// before calling again. Returns false at the end of the root, including for an empty root.
        /// </summary>
        protected bool ReadStartComponent(out string componentId)
        {
            componentId = null;
            bool returnVal = false;
            m_reader.MoveToContent();
            // Being at root depth means the reader is still on the root start tag (first call) or
            // on its end tag.
            if(m_reader.Depth == m_readerRootDepth)
            {
                if(AtEndElement(ComponentsElement))
                {
                    return returnVal;
                }
                // Steps past the root start tag into its children.
                m_reader.ReadStartElement();
            }
            if(SkipToElement(ComponentElement))
            {
                while(true)
                {
                    m_reader.MoveToContent();
                    // Returning to root depth means the root end tag has been reached, so no
                    // components remain.
                    if(m_reader.Depth == m_readerRootDepth)
                    {
                        break;
                    }
                    if(m_reader.Name == ComponentElement)
                    {
                        componentId = m_reader.GetAttribute(ComponentElementNameAttribute);
                        if(componentId != null)
                        {
                            returnVal = true;
                            break;
                        }
                    }
                    // Skip passes the whole element and its children, so non-component elements
                    // and components lacking the attribute are ignored.
                    m_reader.Skip();
                }
            }
            return returnVal;
        }

        protected XmlTextWriter GetWriter(Stream stream)
        {
            // NOTE: DO NOT CLOSE MAIN WRITING STREAM!
            XmlTextWriter writer = new XmlTextWriter(stream, new UTF8Encoding());
            // The parameterless UTF8Encoding writes no byte order mark; zero indentation puts each
            // element on its own line with no leading spaces.
            writer.Formatting = Formatting.Indented;
            writer.Indentation = 0;
            return writer;
        }
    }
}
