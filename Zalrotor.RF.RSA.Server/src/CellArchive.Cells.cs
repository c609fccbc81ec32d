using System.Xml;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    public partial class CellArchive
    {
        /// <summary>Writes the cell (with its children) to the writer.</summary>
        public void SaveCells(XmlWriter writer, Cell cell, SaveSubset saveWhat)
        {
            SetWriter(writer);
            cell.Save(this, saveWhat);
            cell.EndSave(this);
        }

        /// <summary>
        /// Finds the saved cell the spec names (each name within the one before) in the reader and
        /// restores the cell from it. Returns false when it is not there.
        /// </summary>
        public bool RestoreCell(XmlReader reader, Cell cell, FindSpec spec, SaveSubset restoreWhat)
        {
            // No document (a source defaulting through Restore): the cell takes its defaults.
            if (reader == null)
            {
                cell.MakeDefaultCurrent();
                return true;
            }
            SetReader(reader);
            foreach (string name in spec.Names)
            {
                if (!SkipToNamedCell(name))
                {
                    return false;
                }
            }
            if (SkipToElementContent())
            {
                cell.Restore(this, restoreWhat);
            }
            return true;
        }

        private bool SkipToNamedCell(string name)
        {
            while (m_reader.Read())
            {
                if (m_reader.NodeType == XmlNodeType.Element && m_reader.GetAttribute(NameAttribute) == name)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
