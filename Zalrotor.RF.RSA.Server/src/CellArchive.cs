using System;
using System.Xml;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// The XML archive handed to Cell.Save and Cell.Restore.  A cell is saved as an element named
    /// after its cell type with a name attribute; cells held in a collection sit inside a Cells element.
    /// </summary>
    public partial class CellArchive : XmlArchive
    {
        public const string NameAttribute = "name";
        private const string s_collectionElement = "Cells";

        public CellArchive()
        {
        }

        public CellArchive(XmlWriter writer)
        {
            SetWriter(writer);
        }

        public CellArchive(XmlReader reader)
        {
            SetReader(reader);
        }

        /// <summary>
        /// Moves to the next start element of a cell and reads its type and name, leaving the reader
        /// on it.  False at an end element or the end of the document.
        /// </summary>
        public bool ReadStartCell(out string cellType, out string cellName)
        {
            cellType = null;
            cellName = null;
            m_reader.MoveToContent();
            if (m_reader.NodeType != XmlNodeType.Element)
            {
                return false;
            }
            cellType = m_reader.Name;
            cellName = m_reader.GetAttribute(NameAttribute);
            return true;
        }

        public void WriteStartCollectionCellCollection()
        {
            m_writer.WriteStartElement(s_collectionElement);
        }

        public void WriteEndCollectionCellCollection()
        {
            m_writer.WriteEndElement();
        }

        /// <summary>
        /// Enters the collection element; false when there is none or it is empty.
        /// </summary>
        public bool SkipToCollectionCellCollection()
        {
            m_reader.MoveToContent();
            if (!AtElement(s_collectionElement))
            {
                return false;
            }
            return SkipToElementContent();
        }
    }
}
