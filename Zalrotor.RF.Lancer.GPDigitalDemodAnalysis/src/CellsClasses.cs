/*
 * Groups the parameter cell and result cell of one demodulation diagram, IQ or trellis, so they
 * can be created, saved to XML, restored and disposed as one unit. DiagramCellsBase holds both
 * cells in base-typed fields that each subclass fills in its constructor. It saves or restores a
 * cell only when that cell's save-subset flags overlap the requested subset, and does both cells
 * inside one database transaction. Each subclass builds its parameter cells first, passes them to
 * its result cells, then links the result cells back, so each side can reach the other.
 */
using System;
using System.Xml;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;


namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    #region DiagramTraceParameterCells

    public class DiagramTraceParameterCells : SavableTraceCells, IDiagramTraceParameters
    {
        #region Construction

        /// <summary>
        /// Passes null for the two base arguments between trace and defaultActive and forwards
        /// everything else unchanged.
        /// </summary>
        public DiagramTraceParameterCells(InstrumentStateDatabase db, string name,
            string description, TraceSelection trace, bool defaultActive, bool defaultEnabled)
            : base(db, name, description, trace, null, null, defaultActive, defaultEnabled)
        {
        }

        #endregion
    }

    #endregion //DiagramTraceParameterCells

    #region DiagramCellsBase

    public class DiagramCellsBase : IDisposable
    {
        #region Construction

        public DiagramCellsBase(IRSASystem sys)
        {
            m_system = sys;
        }

        #endregion // Construction

        #region IDisposable Implementation

        /// <summary>
        /// Disposes only the cells that were assigned, so a subclass that never set one of the
        /// fields does not fail here.
        /// </summary>
        public void Dispose()
        {
            if (m_params != null)
            {
                m_params.Dispose();
            }

            if (m_results != null)
            {
                m_results.Dispose();
            }
        }
        #endregion

        #region Save and Restore

        /// <summary>
        /// The bitwise AND skips a cell whose membership flags share no bit with saveWhat, so such
        /// a cell writes nothing; the parameters are always written before the results.
        /// </summary>
        public void Save(XmlWriter writer, SaveSubset saveWhat)
        {
            using (m_system.ISDB.BeginTransaction())
            {
                if ((m_params.SaveSubsetMembership & saveWhat) != 0)
                {
                    m_cellArchive.SaveCells(writer, m_params, saveWhat);
                }

                if ((m_results.SaveSubsetMembership & saveWhat) != 0)
                {
                    m_cellArchive.SaveCells(writer, m_results, saveWhat);
                }
            }
        }

        public void Restore(XmlReader reader, SaveSubset restoreWhat)
        {
            // Builds a lookup spec from each cell's own name, which RestoreCell uses to locate
            // that cell's stored data in the reader.
            FindSpec findSpec = new FindSpec(FindSpec.PathSeparator, m_params.Name);
            FindSpec resultsFindSpec = new FindSpec(FindSpec.PathSeparator, m_results.Name);

            using (m_system.ISDB.BeginTransaction())
            {
                if ((m_params.SaveSubsetMembership & restoreWhat) != 0)
                {
                    m_cellArchive.RestoreCell(reader, m_params, findSpec, restoreWhat);
                    // Only the restored parameters are touched; the results cell is restored
                    // without this call.
                    m_params.Touch();
                }

                if ((m_results.SaveSubsetMembership & restoreWhat) != 0)
                {
                    m_cellArchive.RestoreCell(reader, m_results, resultsFindSpec, restoreWhat);
                }
            }
        }
        #endregion // Save and Restore

        #region Data Members

        /// <summary>
        /// Each subclass constructor sets these to the same objects as its typed fields, so Save,
        /// Restore and Dispose here act on the subclass's cells.
        /// </summary>
        protected Cell m_params;
        protected Cell m_results;
        CellArchive m_cellArchive = new CellArchive();
        IRSASystem m_system;

        #endregion // Data Members
    }

    #endregion //DiagramCellsBase

    #region IQDiagramCells

    public class IQDiagramCells : DiagramCellsBase
    {
        #region Construction

        public IQDiagramCells(IRSASystem sys, IAnalysis analysis, string name,
            IDiagramMeasurementInformation measInfo, GPDigitalDemodMeasurement measurement) : base(sys)
		{
			// The parameter cells must exist first because the result cells take them as a
			// constructor argument; the next lines then give the parameters their link back to the
			// results.
			m_paramCells = new IQDiagramParameterCells(sys.ISDB as InstrumentStateDatabase, name, analysis, measInfo);
			m_resultCells = new IQDiagramResultCells(sys.ISDB as InstrumentStateDatabase, name, analysis, measInfo, measurement, m_paramCells);
			m_paramCells.ResultCells = m_resultCells;

            // Mirrors the typed cells into the base fields so that the base Save, Restore and
            // Dispose see them.
            m_params = m_paramCells;
            m_results = m_resultCells;
        }

        #endregion // Construction

        #region Public Members

        /// <summary>
        /// Returns the same object that the base class holds as m_params, typed for IQ-specific
        /// use.
        /// </summary>
        public IQDiagramParameterCells ParameterCells
        {
            get
            {
                return m_paramCells;
            }
        }

        public IQDiagramResultCells ResultCells
        {
            get
            {
                return m_resultCells;
            }
        }
        #endregion // Public Members

        #region Private Members
        IQDiagramParameterCells m_paramCells;
        IQDiagramResultCells m_resultCells;

        #endregion // Private Members
    }
    #endregion // IQDiagramCells

    #region TrellisDiagramCells

    public class TrellisDiagramCells : DiagramCellsBase
    {
        #region Construction

        public TrellisDiagramCells(IRSASystem sys, IAnalysis analysis, string name,
            IDiagramMeasurementInformation measInfo, GPDigitalDemodMeasurement measurement)
            : base(sys)
		{
			// Uses the same order as the IQ diagram: parameters first, then results built from
			// them, then the back link.
			m_paramCells = new TrellisDiagramParameterCells(sys.ISDB as InstrumentStateDatabase, name, analysis, measInfo);
			m_resultCells = new TrellisDiagramResultCells(sys.ISDB as InstrumentStateDatabase, name, analysis, measInfo, measurement, m_paramCells);
			m_paramCells.ResultCells = m_resultCells;

            m_params = m_paramCells;
            m_results = m_resultCells;
        }

        #endregion // Construction

        #region Public Members

        /// <summary>
        /// Returns the same object that the base class holds as m_params, typed for
        /// trellis-specific use.
        /// </summary>
        public TrellisDiagramParameterCells ParameterCells
        {
            get
            {
                return m_paramCells;
            }
        }

        public TrellisDiagramResultCells ResultCells
        {
            get
            {
                return m_resultCells;
            }
        }
        #endregion // Public Members

        #region Private Members

        TrellisDiagramParameterCells m_paramCells;
        TrellisDiagramResultCells m_resultCells;

        #endregion // Private Members
    }

    #endregion // TrellisDiagramCells
}
