using System.Xml;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Owns one parameter collection and one result collection for a signal quality measurement.
    /// Both register under the given name in the system's instrument state database; the db
    /// argument is not used.
    /// </summary>
    public class SignalQualityCells : System.IDisposable
    {
        // cell archives
        private SignalQualityParameterCells m_paramCells;
        private SignalQualityResultCells m_resultCells;
        private CellArchive m_cellArchive = new CellArchive();
        private IRSASystem m_system;

        /// <summary>
        /// Create parameter and result cells used for generating signal quality results.
        /// </summary>
        /// <param name="sys">RSA system information.</param>
        /// <param name="db">The RSA instrument state database.</param>
        /// <param name="analysis">The main analysis settings.</param>
        /// <param name="name">The name with which to register new cells.</param>
        /// <param name="measurement">The measurement for which results will be produced.</param>
        public SignalQualityCells(IRSASystem sys, InstrumentStateDatabase db,
                                    IAnalysis analysis, string name, GPDigitalDemodMeasurement measurement)
        {
            // Kept for parity with SignalVsTimeCellsBase, though this class has no Save or Restore
            // that reads it.
            m_system = sys;

            // Register the cells as InstrumentState collections.
            m_paramCells = new SignalQualityParameterCells(sys.ISDB as InstrumentStateDatabase,
                                                           name, analysis);

            // Built after the parameter cells so both collections exist under the same name before
            // either property is read.
            m_resultCells = new SignalQualityResultCells(sys.ISDB as InstrumentStateDatabase,
                                                           name, analysis, measurement);
        }

        public SignalQualityParameterCells ParameterCells
        {
            get { return m_paramCells; }
        }

        public SignalQualityResultCells ResultCells
        {
            get { return m_resultCells; }
        }

        #region IDisposable Members

        /// <summary>
        /// Disposes both collections; the null checks keep a second call or a partly built object
        /// from throwing here.
        /// </summary>
        public void Dispose()
        {
            if (m_paramCells != null)
            {
                m_paramCells.Dispose();
            }
            if (m_resultCells != null)
            {
                m_resultCells.Dispose();
            }
        }

        #endregion
    }

    /// <summary>
    /// A class that manage both parameter and results in session file.
    /// </summary>
    public class SignalVsTimeCellsBase : System.IDisposable
    {
        /// <summary>
        /// Derived constructors must set both top cells, because Save, Restore and Dispose read
        /// them without a null check on the save path.
        /// </summary>
        protected Cell m_params;
        protected Cell m_results;

        // cell archives
        private CellArchive m_cellArchive = new CellArchive();
        private IRSASystem m_system;

        public SignalVsTimeCellsBase(IRSASystem sys)
        {
            m_system = sys;
        }

        /// <summary>
        /// Writes parameters before results. Restore reads them back in the same order, so changing
        /// one order without the other breaks the round trip.
        /// </summary>
        public void Save(XmlWriter writer, SaveSubset saveWhat)
        {
            // if the ISDB throws an exception in BeginTransaction(), it's
            // likely that this is being called from outside the main thread
            // (?).  So we lock the ISDB.
            using (m_system.ISDB.BeginTransaction())
            {
                // A collection is written only when its subset membership shares at least one flag
                // with saveWhat; with no common flag nothing is written for it.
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

        /// <summary>
        /// Reads parameter and result cells from the reader inside one transaction. Cells are
        /// located by their own names, so a session saved under another name will not match.
        /// </summary>
        public void Restore(XmlReader reader, SaveSubset restoreWhat)
        {
            FindSpec vtSpec = new FindSpec(FindSpec.PathSeparator, m_params.Name);
            FindSpec vtResultSpec = new FindSpec(FindSpec.PathSeparator, m_results.Name);

            // if the ISDB throws an exception in BeginTransaction(), it's
            // likely that this is being called from outside the main thread
            // (?).  So we lock the ISDB.
            using (m_system.ISDB.BeginTransaction())
            {
                if ((m_params.SaveSubsetMembership & restoreWhat) != 0)
                {
                    // Touch is called only when parameters were restored; restoring results alone
                    // does not force the recompute.
                    m_cellArchive.RestoreCell(reader, m_params, vtSpec, restoreWhat);

                    // We need to trigger a recompute of the set's PointsPerSymbol cell, because ResetDependents()
                    // will not do that for us.
                    m_params.Touch();
                }

                // Results come after parameters, matching the order Save wrote them.
                if ((m_results.SaveSubsetMembership & restoreWhat) != 0)
                {
                    m_cellArchive.RestoreCell(reader, m_results, vtResultSpec, restoreWhat);
                }
            }
        }
        
        #region IDisposable Members

        /// <summary>
        /// Disposes the top cells only; derived classes hold the same objects in typed fields and
        /// must not dispose them again.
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
    }

    /// <summary>
    /// Frequency-versus-time cells: the results take the parameter cells, and the parameters get
    /// the results back, so each side can reach the other.
    /// </summary>
    public class FrequencyVsTimeCells : SignalVsTimeCellsBase
    {
        private FrequencyVsTimeParameterCells m_paramCells;
        private SignalVsTimeResultCells m_resultCells;

        public FrequencyVsTimeCells(IRSASystem sys,
            IAnalysis analysis, string name, ISignalVsTimeMeasurementInformation measInfo,
            GPDigitalDemodMeasurement measurement)
            : base(sys)
        {
            // create parameters
            m_paramCells = new FrequencyVsTimeParameterCells(
                sys.ISDB as InstrumentStateDatabase, name, analysis, measInfo);

            // create results
            m_resultCells = new SignalVsTimeResultCells(
                sys.ISDB as InstrumentStateDatabase, name, analysis, measInfo, measurement, m_paramCells);

            // Completes the two-way link; it can only be set once both objects exist.
            m_paramCells.ResultCells = m_resultCells;

            // register top cells
            m_params = m_paramCells as Cell;
            // The base class saves, restores and disposes through these two references.
            m_results = m_resultCells as Cell;
        }

        public FrequencyVsTimeParameterCells ParameterCells
        {
            get { return m_paramCells; }
        }

        public SignalVsTimeResultCells ResultCells
        {
            get { return m_resultCells; }
        }
    }

    /// <summary>
    /// I/Q-versus-time cells, wired the same way as the frequency variant but with I/Q-specific
    /// collections.
    /// </summary>
    public class IQVsTimeCells
        : SignalVsTimeCellsBase
    {
        private IQVsTimeParameterCells m_paramCells;
        private IQVsTimeResultCells m_resultCells;

        public IQVsTimeCells(IRSASystem sys,
            IAnalysis analysis, string name, ISignalVsTimeMeasurementInformation measInfo,
            GPDigitalDemodMeasurement measurement)

            : base(sys)
        {
            // create parameters
            m_paramCells = new IQVsTimeParameterCells(
                sys.ISDB as InstrumentStateDatabase, name, analysis, measInfo);

            // create results
            m_resultCells = new IQVsTimeResultCells(
                sys.ISDB as InstrumentStateDatabase, name, analysis, measInfo, measurement, m_paramCells);

            // Links parameters back to results after both are built, as in the frequency variant.
            m_paramCells.ResultCells = m_resultCells;

            // register top cells
            m_params = m_paramCells as Cell;
            m_results = m_resultCells as Cell;
        }

        public IQVsTimeParameterCells ParameterCells
        {
            get { return m_paramCells; }
        }

        public IQVsTimeResultCells ResultCells
        {
            get { return m_resultCells; }
        }
    }

}
