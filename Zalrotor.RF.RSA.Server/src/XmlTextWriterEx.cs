/*
 * Extends XmlTextWriter to count how deeply the elements being written are nested, and to carry
 * the version numbers of the document being written. PersistDocument reads Depth before the root
 * element and again after ending it, to detect unbalanced elements.
 */
using System.Text;
using System.Xml;

namespace Zalrotor.RF.RSA.Server
{
    public class XmlTextWriterEx : XmlTextWriter
    {
        #region Members
        int m_depth;
        bool m_writingNode;
        /// <summary>
        /// Both version numbers are -1 until the header writer sets them.
        /// </summary>
        int docMajorVersion = -1;
        int docMinorVersion = -1;
        #endregion

        #region Constructors
        public XmlTextWriterEx(string fileName, Encoding enc)
            : base(fileName, enc)
        {
            m_depth = 0;
            m_writingNode = false;
        }
        #endregion

        #region Properties
        public int Depth
        {
            get { return m_depth; }
        }

        public int DocumentMajorVersion
        {
            get { return docMajorVersion; }
            set { docMajorVersion = value; }
        }

        public int DocumentMinorVersion
        {
            get { return docMinorVersion; }
            set { docMinorVersion = value; }
        }
        #endregion

        #region XmlTextWriter Overrides
        /// <summary>
        /// Depth rises before the base call; elements written while WriteNode copies a subtree are
        /// not counted.
        /// </summary>
        public override void WriteStartElement(string prefix, string localName, string ns)
        {
            if (!m_writingNode)
            {
                m_depth++;
            }
            base.WriteStartElement(prefix, localName, ns);
        }

        public override void WriteEndElement()
        {
            // The base call runs first, so a WriteEndElement with no open element throws before
            // the depth changes.
            base.WriteEndElement();
            if (!m_writingNode)
            {
                m_depth--;
            }
        }

        public override void WriteNode(XmlReader reader, bool defattr)
        {
            // The base copy writes its elements through the overrides above, and this flag keeps
            // them out of the count, so a copied subtree leaves Depth as it was.
            m_writingNode = true;
            try
            {
                base.WriteNode(reader, defattr);
            }
            finally
            {
                // This is reset even if the base WriteNode throws, so depth keeps being tracked.
                m_writingNode = false;
            }
        }
        #endregion
    }
}
