/*
 * Lets a trace show data recalled from a trace-parameters file in place of the live acquisition.
 * The source cell moves between CurrentAcquisition, File and RestoreFromFile: choosing a filename
 * moves it to File. UpdateDoRestore, the update function of both the source and the filename
 * cells, then loads the file through DoTraceRestore and marks the source RestoreFromFile. The
 * showSavedTrace checkbox both mirrors that state through UpdateShowSavedTrace and drives it:
 * checking it triggers a load and clearing it returns to the live acquisition. The settings
 * description names the loaded file.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using System.IO;


namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// A collection of cells used to control the attributes of traces for the Trace View.
    /// Not intended to be used directly by the derived classes.
    /// 
    /// </summary>
    public class SavableTraceCells : TraceCells, ISavableTraceParameters
    {
        /// <summary>
        /// Source cell whose Restore turns a recalled RestoreFromFile into File, so that
        /// UpdateDoRestore's File-with-filename branch loads the named file again.
        /// </summary>
        private class MyTraceSourceCell : EnumCell<TraceDataSource>
        {
            public MyTraceSourceCell(InstrumentStateDatabase db, String name, TraceDataSource init, TraceDataSource def)
                : base(db, name, init, def)
            {
            }

            public override void Restore(CellArchive archive, SaveSubset restoreWhat)
            {
                base.Restore(archive, restoreWhat);

                // A trace shown from file is read from the file again after a restore
                if (Value == TraceDataSource.RestoreFromFile)
                    Value = TraceDataSource.File;

            }
        }

        private MyTraceSourceCell m_traceContent;
        private StringCell m_sourceFilename;

        private BooleanCell m_showSavedTrace;
        /// <summary>
        /// The extensions are only stored here and handed out through SaveFileExtension and
        /// RecallFileExtension.
        /// </summary>
        private String m_saveExtension;
        private String m_recallExtension;


        /// <summary>
        /// Reused for every load in DoTraceRestore; because it is a field initializer, it is set
        /// before any base constructor runs.
        /// </summary>
        private CellArchive m_cellArchive = new CellArchive();

        /// Constructor
        public SavableTraceCells(InstrumentStateDatabase db,
                    String name,
                    String description,
                    TraceSelection trace,
                    String saveExtension,
                    String recallExtension,
                    Boolean defaultActive,
                    Boolean defaultEnabled
            ) : base(db, name, description, trace, defaultActive, defaultEnabled)
        {
            // Runs after CreateChildren, which the TraceCells constructor has already called; the
            // children do not read the extensions.
            SetFileExtensions(saveExtension, recallExtension);
        }

        /// <summary>
        /// With createChildren false, no children are made here, and the cell properties stay null
        /// until CreateChildren is called.
        /// </summary>
        public SavableTraceCells(InstrumentStateDatabase db,
            String name,
            String description,
            TraceSelection trace,
            String saveExtension,
            String recallExtension,
            Boolean defaultActive,
            Boolean defaultEnabled,
            Boolean createChildren
) : base(db, name, description, trace, defaultActive, defaultEnabled, createChildren)
        {
            SetFileExtensions(saveExtension, recallExtension);
        }



        public void SetFileExtensions(String saveExtension, String recallExtension)
        {
            m_saveExtension = saveExtension;
            m_recallExtension = recallExtension;
        }

        // This is pulled out as a separate function so that it may be overridden in derived classes
        public override void CreateChildren()
        {
            base.CreateChildren();

            // The source starts at, and defaults to, the live acquisition; its changes go to
            // UpdateDoRestore.
            m_traceContent = new MyTraceSourceCell(ISDB, "source", TraceDataSource.CurrentAcquisition, TraceDataSource.CurrentAcquisition);
            m_traceContent.SaveSubsetMembershipDontInherit = SaveSubset.SelectedTrace;
            m_traceContent.UpdateFunction = new CellUpdateFunction(UpdateDoRestore);
            AddChild(m_traceContent);

            // An empty filename means no file is chosen; UpdateDoRestore treats emptying it as a
            // return to the live acquisition.
            m_sourceFilename = new StringCell(ISDB, "file", String.Empty, String.Empty);
            m_sourceFilename.SaveSubsetMembershipDontInherit = SaveSubset.SelectedTrace;
            m_sourceFilename.UpdateFunction = new CellUpdateFunction(UpdateDoRestore);
            AddChild(m_sourceFilename);


            // The checkbox starts unchecked; UpdateShowSavedTrace keeps it equal to whether the
            // source is RestoreFromFile.
            m_showSavedTrace = new BooleanCell(ISDB, "showSavedTrace", false, false);
            m_showSavedTrace.UpdateFunction = new CellUpdateFunction(UpdateShowSavedTrace);
            AddChild(m_showSavedTrace);

        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();


            // Each cell depends on itself, so a change to its own value reaches UpdateDoRestore,
            // which checks ChangeReason.ValueChanged on the passed cell.
            m_traceContent.MakeDependentOn(m_traceContent);
            // The source also updates when the checkbox changes, which is how checking the box
            // leads to a load.
            m_traceContent.MakeDependentOn(m_showSavedTrace);

            m_sourceFilename.MakeDependentOn(m_sourceFilename);

            // The saved-trace checkbox follows the trace content
            m_showSavedTrace.MakeDependentOn(m_traceContent);

            this.SettingsDescriptionCell.MakeDependentOn(this.TraceContent);
            this.SettingsDescriptionCell.MakeDependentOn(this.SourceFilename);
        }


        protected override String GetDerivedSettingsDescription()
        {
            String returnValue = String.Empty;
            // Only a trace loaded from a file gets text. For example, traces/a.trc gives
            // "File:a.trc", since FileInfo.Name drops the directory; otherwise, or with an empty
            // filename, the result is empty.
            if (this.TraceContent.Value == TraceDataSource.RestoreFromFile)
            {
                String sourceFile = this.SourceFilename.Value;
                if (sourceFile != String.Empty)
                {
                    FileInfo fInfo = new FileInfo(sourceFile);
                    returnValue = "File:" + fInfo.Name;
                }
            }
            return returnValue;
        }

        /// The UpdateFunction associated with restoring traces from trace-parameters files
        private void UpdateDoRestore(Cell _cell)
        {

            // If filename changed by file dialog, move to normal mode (in the filename's own update:
            // the trace content's updates later in the transaction see the change again)
            if (_cell == m_sourceFilename && ISDB.CellChangeReasonIncludes(m_sourceFilename, ChangeReason.ValueChanged))
            {
                // An emptied filename returns to the live acquisition. A non-empty one switches to
                // File only when a change to this cell started the transaction, not when some
                // other cell's change altered it.
                if (m_sourceFilename.Value == String.Empty)
                {
                    m_traceContent.Value = TraceDataSource.CurrentAcquisition;
                }
                else if (ISDB.TransactionInitiator == m_sourceFilename)
                {
                    m_traceContent.Value = TraceDataSource.File;
                }
            }

            // If content changed by file dialog, do restore
            if (ISDB.CellChangeReasonIncludes(_cell, ChangeReason.ValueChanged))
            {
                // Loads once when the source is File with a filename, then moves to
                // RestoreFromFile; that value no longer matches File, so a later pass does not
                // load again.
                if (m_traceContent.Value == TraceDataSource.File && m_sourceFilename.Value != String.Empty)
                {
                    DoTraceRestore();
                    m_traceContent.Value = TraceDataSource.RestoreFromFile;
                }
            }

            // Check the box if we are doing a restore on the trace
            if (ISDB.CellChangeReasonIncludes(m_showSavedTrace, ChangeReason.ValueChanged))
            {
                // Checking the box loads the file unless the trace already shows it. After a load,
                // for instance, the source is RestoreFromFile and nothing is reloaded. Unchecking
                // drops back to the live acquisition.
                if (m_showSavedTrace.Value == true)
                {
                    if (m_traceContent.Value != TraceDataSource.RestoreFromFile)
                    {
                        DoTraceRestore();
                        m_traceContent.Value = TraceDataSource.RestoreFromFile;
                    }
                }
                else
                {
                    m_traceContent.Value = TraceDataSource.CurrentAcquisition;
                }


            }
        }

        private void UpdateShowSavedTrace(Cell _cell)
        {
            // Update the 'saved' trace checkbox to reflect the current status of the cell
            if (ISDB.CellChangeReasonIncludes(m_traceContent, ChangeReason.ValueChanged))
            {
                // Only a change to the source sets the checkbox, so it is true exactly while the
                // source is RestoreFromFile.
                m_showSavedTrace.Value = (m_traceContent.Value == TraceDataSource.RestoreFromFile);
            }
        }


        /// <summary>
        /// Reads the selected-trace settings from the file into the tree under the root ancestor,
        /// matching cells by path from the root's name; it returns at once if there is no root.
        /// </summary>
        private void DoTraceRestore()
        {
            Cell root = FindRootAncestor();
            if (root == null) return;

            // The trace is made active inside a subtransaction that is always ended, even if
            // setting the value throws.
            ISDB.BeginSubtransaction();
            try
            {
                this.Active.Value = true;
            }
            finally
            {
                ISDB.EndSubtransaction();
            }

            PersistDocument doc = null;
            try
            {
                doc = new PersistDocument();
                if (doc.Open(m_sourceFilename.Value, PersistDocument.OpenMode.Read) == true)
                {
                    FindSpec findSpec = new FindSpec(FindSpec.PathSeparator, root.Name);
                    m_cellArchive.RestoreCell(doc.Reader, root, findSpec, SaveSubset.SelectedTrace);
                }
                else
                {
                    // A file that cannot be opened fires a RestoreError with no exception;
                    // failures while reading fire it with the exception and are not rethrown.
                    new Error((Exception)null, (int)LancerPIErrors.RestoreError).Fire(null);
                }
            }
            catch (Exception ex)
            {
                new Error(ex, (int)LancerPIErrors.RestoreError).Fire(null);
            }

            finally
            {
                // make sure doc is closed
                doc.Close();
            }
        }

        public IEnumParameter<TraceDataSource> TraceContent
        {
            get { return m_traceContent; }
        }

        public IStringParameter SourceFilename
        {
            get { return m_sourceFilename; }
        }

        public String SaveFileExtension
        {
            get { return m_saveExtension; }
        }
        public String RecallFileExtension
        {
            get { return m_recallExtension; }
        }
        public IBooleanParameter ShowSavedTrace
        {
            get
            {
                return m_showSavedTrace;
            }
        }

    }
}
