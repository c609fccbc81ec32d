/*
 * Saves and restores a pair of cells, parameters and then results, to and from XML, and disposes
 * both. Subclasses must assign m_params and m_results in their constructors, because Save and
 * Restore use them without null checks. Each save or restore runs inside one database transaction.
 * A cell is written or read only when its subset membership flags share a bit with the requested
 * SaveSubset.
 */
using System;
using System.Xml;

using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    public class AnalogDemodVsTimeCellsBase : IDisposable
    {
        private CellArchive m_cellArchive = new CellArchive();
        private IRSASystem m_system;
        protected Cell m_params;
        protected Cell m_results;

        public AnalogDemodVsTimeCellsBase(IRSASystem sys)
        {
            m_system = sys;
        }

        public void Save(XmlWriter writer, SaveSubset saveWhat)
        {
            using (m_system.ISDB.BeginTransaction())
            {
                // A bitwise AND with no common flags gives None, so that cell is skipped without
                // touching the writer.
                if ((m_params.SaveSubsetMembership & saveWhat) != SaveSubset.None)
                {
                    m_cellArchive.SaveCells(writer, m_params, saveWhat);
                }
                if ((m_results.SaveSubsetMembership & saveWhat) != SaveSubset.None)
                {
                    m_cellArchive.SaveCells(writer, m_results, saveWhat);
                }
            }
        }

        public void Restore(XmlReader reader, SaveSubset restoreWhat)
        {
            FindSpec fs = new FindSpec(FindSpec.PathSeparator, m_params.Name);
            FindSpec fsr = new FindSpec(FindSpec.PathSeparator, m_results.Name);

            using (m_system.ISDB.BeginTransaction())
            {
                if ((m_params.SaveSubsetMembership & restoreWhat) != SaveSubset.None)
                {
                    m_cellArchive.RestoreCell(reader, m_params, fs, restoreWhat);
                    m_params.Touch();
                }
                if ((m_results.SaveSubsetMembership & restoreWhat) != SaveSubset.None)
                {
                    m_cellArchive.RestoreCell(reader, m_results, fsr, restoreWhat);
                }
            }
        }

        public void Dispose()
        {
            // The null checks let Dispose run even when a subclass never assigned one of the
            // cells.
            if (m_params != null)
            {
                m_params.Dispose();
            }
            if (m_results != null)
            {
                m_results.Dispose();
            }
        }
    }
}
