using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;

namespace Zalrotor.RF.Lancer.Sources.SaveOnTrigger
{
    /// <summary>
    /// Cell to handle linkage between parameters and save on trigger actions.
    /// </summary>
    public class SaveOnTriggerCell : CompositeCell, ISaveOnTrigger
    {
        private delegate void VoidDelegate();

        // helper to spin our action thread
        private AutoResetEvent m_actionThreadStarted = new AutoResetEvent(false);

        // actions are executed in the context of this thread
        private Thread m_actionThread;

        // post an action to the action queue
        private STADelegate m_doActionsDelegate;

        // send the exit signal to the action thread
        private STADelegate m_actionThreadExitDelegate;

        // analysis id to specify what source to save
        private Identifier m_analysisId;

        // if savedata causes run stop, we don't want to have an infinite loop
        private bool m_actionPending = false;

        // the current number of data/picture saves
        private int m_currentSaveCount = 0;

        // run stop depends on value of run
        private IBooleanParameter m_runParameter;

        private BooleanCell m_saveData;
        private StringArrayCell m_availSaveDataFormats;
        private NumericCell m_selSaveDataFormat;
        private BooleanCell m_savePicture;
        private EnumCell<ImageFileFormat> m_selSavePictureFormat;
        private BooleanCell m_enableMaxSaves;
        private NumericCell m_maxSaves;

        // notify client when there's an action to be done
        private ISaveOnTriggerClient m_client;

        /// <summary>
        /// Initialize the SaveOnTrigger cell, load settings from database and setup child cells.
        /// </summary>
        public SaveOnTriggerCell(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
            // Child cells are created inside one implicit transaction so their database entries
            // are set up together.
            using (ISDB.BeginImplicitTransaction())
            {
                CreateChildren();
            }
        }

        /// <summary>
        /// Flag whether to save data when measurements are made.
        /// </summary>
        public IBooleanParameter SaveData
        {
            get { return m_saveData; }
        }

        /// <summary>
        /// Available data formats.
        /// </summary>
        public IArrayParameter<string> AvailableSaveDataFormats
        {
            get
            {
                // The format list is not savable, so it is filled lazily the first time it is
                // read. An empty result is fetched again on each read.
                if (m_availSaveDataFormats.Count == 0)
                {
                    m_availSaveDataFormats.SetValue(GetAvailableDataFormats());
                }
                return m_availSaveDataFormats;
            }
        }

        /// <summary>
        /// Selected data format to be saved.
        /// </summary>
        public INumericParameter SelectedSaveDataFormat
        {
            get { return m_selSaveDataFormat; }
        }

        /// <summary>
        /// Flag whether to save picture when measurements are made.
        /// </summary>
        public IBooleanParameter SavePicture
        {
            get { return m_savePicture; }
        }

        /// <summary>
        /// Selected picture format to be saved.
        /// </summary>
        public IEnumParameter<ImageFileFormat> SavePictureFormat
        {
            get { return m_selSavePictureFormat; }
        }

        /// <summary>
        /// Flag whether to enable max saves.
        /// </summary>
        public IBooleanParameter EnableMaxSaves
        {
            get { return m_enableMaxSaves; }
        }

        /// <summary>
        /// Number of saves per run, measurement mode is single.
        /// </summary>
        public INumericParameter MaxSaves
        {
            get { return m_maxSaves; }
        }

        /// <summary>
        /// Clients should only call this once during setup.
        /// </summary>
        public void SetClient(ISaveOnTriggerClient client)
        {
            if (client != null)
            {
                // A null client is ignored and keeps any earlier client. A non-null client has its
                // PerformActionDelegate pointed at this cell.
                m_client = client;
                m_client.PerformActionDelegate = this.OnClientReadyForAction;
            }
        }

        /// <summary>
        /// Sets an analysis ID.
        /// </summary>
        public Identifier AnalysisId
        {
            get { return m_analysisId; }
            // Setting the id also hooks the Run parameter and starts a new action thread, so it
            // should happen once; each set creates another thread.
            set { Initialize(value); }
        }

        /// <summary>
        /// Create child cells.
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            m_saveData = new BooleanCell(ISDB, "saveData", false, false);
            AddChild(m_saveData);

            m_savePicture = new BooleanCell(ISDB, "savePic", false, false);
            AddChild(m_savePicture);

            m_availSaveDataFormats = new StringArrayCell(ISDB, "availDataF", null, null);
            m_availSaveDataFormats.Savable = false;
            m_availSaveDataFormats.Defaultable = false;
            AddChild(m_availSaveDataFormats);

            m_selSaveDataFormat = new NumericCell(ISDB, "selDataF", 0.0M, 0.0M);
            AddChild(m_selSaveDataFormat);

            m_selSavePictureFormat = new EnumCell<ImageFileFormat>(ISDB, "selPixF", ImageFileFormat.Png, ImageFileFormat.Png);
            AddChild(m_selSavePictureFormat);

            m_enableMaxSaves = new BooleanCell(ISDB, "enableMaxSaves", true, true);
            AddChild(m_enableMaxSaves);

            m_maxSaves = new NumericCell(ISDB, "maxSaves", 100, 100);
            // The cap allows 1 to 10000 whole saves, with steps of 1 on the right and 10 on the
            // left.
            m_maxSaves.InitRange(1, 10000);
            m_maxSaves.IntegerMode = true;
            m_maxSaves.SetNumericDisplayAttributes(UnitsType.None, MetricPrefix.None, RoundMode.Decimal, 0);
            m_maxSaves.InitIncrementPolicy(IncrementPolicySet.Coarse, IncrPolicy.Incr124);
            m_maxSaves.InitIncrementSize(IncrementPolicySet.Coarse, 1);
            m_maxSaves.InitIncrementPolicy(IncrementPolicySet.Fine, IncrPolicy.Incr124);
            m_maxSaves.InitIncrementSize(IncrementPolicySet.Fine, 10);
            AddChild(m_maxSaves);
        }

        /// <summary>
        /// Override and clean up non-child cell resource here.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            // The thread is closed after base disposal, and only if AnalysisId was ever set.
            CloseActionThread();
        }

        /// <summary>
        /// Update (e.g. notify client of changes...).
        /// </summary>
        public override void Update()
        {
            base.Update();

            if (m_runParameter != null && ISDB.ParameterChangeReasonIncludes(m_runParameter, ChangeReason.ValueChanged))
            {
                if (m_runParameter.Value)
                {
                    // A Trigger change of Run to true marks a new run, so the save count starts
                    // again; a change to false leaves the count as it is.
                    m_currentSaveCount = 0;
                }
            }
        }

        /// <summary>
        /// Spin a thread with the sole purpose of executing the save actions.
        /// </summary>
        private void CreateActionThread()
        {
            m_actionThread = new Thread(this.ThreadProc);
            m_actionThread.Name = "SaveOnTrigger";
            m_actionThread.Start();

            // be sure the thread starts (main thread waits up to 5 secs for this event to signal)
            // thread execution can be aborted in tickRunAndEmitAutoProcessing and no more actions could be taken
            if (!m_actionThreadStarted.WaitOne(5000, true))
            {
                throw new InvalidOperationException("SaveOnTrigger action thread failed to start");
            }
        }

        /// <summary>
        /// Close up shop
        /// </summary>
        private void CloseActionThread()
        {
            if (m_actionThread != null)
            {
                // delegate application.exit to the thread
                m_actionThreadExitDelegate.BlindInvoke(new object[] { this, EventArgs.Empty });
                m_actionThread.Join(20000);
            }
        }

        /// <summary>
        /// Thread procedure
        /// </summary>
        private void ThreadProc()
        {
            // Need to initialize both .NET framework and RSA context.

            if (InitializeThread())
            {
                // thread started
                Application.ThreadException += Application_ThreadException;

                try
                {
                    // signal main thread that we started
                    m_actionThreadStarted.Set();

                    // Runs a message loop so that actions posted through the STADelegate run on
                    // this thread. It returns only after OnExit calls ExitThread.
                    DelegatorLoop.Current.Run();
                }
                catch (Exception ex)
                {
                    // Exceptions escaping the loop are reported. Cleanup below still runs, so
                    // notifications are unregistered.
                    new Error(ex, (int)LancerPIErrors.FatalError).Fire(null);
                }

                // Unhook before cleanup so this handler does not outlive the thread's message
                // loop.
                Application.ThreadException -= Application_ThreadException;

                CloseThread();
            }
        }

        /// <summary>
        /// Client context and WinForm initialization.
        /// </summary>
        private bool InitializeThread()
        {
            DelegatorLoop.Initialize();
            ClientContext.Initialize();

            ISDB.RegisterForNotifies();

            // when someone wants an action, the action delegator will take care of getting the action posted to the thread
            m_doActionsDelegate = new STADelegate(ClientContext.ClientID.Delegator);
            m_doActionsDelegate.Target = new VoidDelegate(this.OnPerformActionsQueued);

            // deliver exit to the action thread
            m_actionThreadExitDelegate = new STADelegate(ClientContext.ClientID.Delegator);
            m_actionThreadExitDelegate.Target = new EventHandler(this.OnExit);

            return true;
        }

        /// <summary>
        /// Client cleanup
        /// </summary>
        private void CloseThread()
        {
            ISDB.UnregisterForNotifies();

            // Clear the targets so that posts arriving after the loop has ended have nothing to
            // invoke.
            m_doActionsDelegate.Target = null;
            m_actionThreadExitDelegate.Target = null;
        }

        /// <summary>
        /// Exit
        /// </summary>
        private void OnExit(object sender, EventArgs e)
        {
            DelegatorLoop.Current.ExitThread();
        }

        /// <summary>
        /// Handles unmanaged exceptions on the thread.
        /// </summary>
        private void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            new Error(e.Exception, (int)LancerPIErrors.FatalError).Fire(null);
        }

        /// <summary>
        /// Execute any actions required by client.
        /// </summary>
        private void OnPerformActionsQueued()
        {
            DoActions();
            // PostActions runs even when nothing was saved, so the client is always told the
            // action finished and can reinstrument.
            PostActions();
        }

        /// <summary>
        /// Execute any actions required by the client.
        /// </summary>
        private void DoActions()
        {
            bool doSaveData = false;
            bool doSavePicture = false;
            // Read the settings inside one transaction so they form a consistent snapshot. The
            // saves themselves run outside it.
            using (ISDB.BeginImplicitTransaction())
            {
                // With the cap on, no save is attempted once m_currentSaveCount reaches MaxSaves.
                // The count is per action, so saving data and a picture adds two. With a cap of
                // 100 and both enabled, 50 triggers use it up.
                if (!m_enableMaxSaves.Value || m_currentSaveCount < m_maxSaves.Value)
                {
                    doSaveData = m_saveData.Value;
                    doSavePicture = m_savePicture.Value;
                }
            }

            if (doSaveData)
            {
                SaveDataAction();
            }

            if (doSavePicture)
            {
                SavePictureAction();
            }
        }

        private void PostActions()
        {
            m_actionPending = false;
            if (m_client != null)
            {
                // tell client we're done, it can now reinstrument
                m_client.ActionComplete();
            }
        }

        private void SaveDataAction()
        {
            int iSelectedFormat = (int)m_selSaveDataFormat.ValueDecimal;
            // The selected index can point past the list when the available formats shrink. In
            // that case nothing is saved.
            if (iSelectedFormat < AvailableSaveDataFormats.Count)
            {
                string fileExtension = AvailableSaveDataFormats[iSelectedFormat];
                if (m_client != null)
                {
                    if (m_client.ShouldSaveData(fileExtension))
                    {
                        PerformSaveData(fileExtension);
                    }
                }
            }
        }

        private void SavePictureAction()
        {
            ImageFileFormat selFormat = m_selSavePictureFormat.Value;
            if (m_client != null)
            {
                if (m_client.ShouldSavePicture(selFormat))
                {
                    PerformSavePicture(selFormat);
                }
            }
        }

        protected virtual void PerformSaveData(string fileExtension)
        {
            // Set the default save action before every save, because data and picture saves use
            // different defaults.
            FileNames.DefaultSaveAction = SaveAction.SaveAcquisitionData;

            // use the same file name, append the file extension (Spectrum ACPR -> Spectrum ACPR.tiq)
            string sTargetFileName = FileNames.GenerateSaveFilename(m_analysisId, null, null, fileExtension, true);
            RSASystem.System.SaveData(sTargetFileName, true,
                // the format the file extension names
                DataFormat.DetermineFromFileExtension,
                // the analysis should format its own data for display
                m_analysisId);

            m_currentSaveCount++;
        }

        protected virtual void PerformSavePicture(ImageFileFormat format)
        {
            FileNames.DefaultSaveAction = SaveAction.ExportScreenDump;

            // use the same file name, append the file extension (Spectrum ACPR -> Spectrum ACPR.png)
            string sTargetFileName = FileNames.GenerateSaveFilename(m_analysisId, null, null, format.ToString(), true);
            RSASystem.System.Save(sTargetFileName,
                // image
                SaveSubset.Screen,
                // the analysis image
                m_analysisId);

            m_currentSaveCount++;
        }

        private void Initialize(Identifier analysisId)
        {
            m_analysisId = analysisId;
            MakeDependentOnRun();

            // create the thread that will wait for and execute actions
            CreateActionThread();
        }

        // get the data formats from the current source
        private string[] GetAvailableDataFormats()
        {
            // pull out all supported extensions
            List<string> availableFormats = new List<string>();

            string[] sourceFormats = FileExtensions.GetPrimarySourceFilter(
                RSASystem.System,
                m_analysisId,
                false /*specific format*/)
                // e.g. .iq|*.iq|.tiq|*.tiq -> |.IQ|*.IQ|.TIQ|*.TIQ (strip leading '|')
                .TrimStart('|').ToUpper()
                .Split('|');

            // After the split, even entries are labels and odd entries are patterns.
            // "|.IQ|*.IQ|.TIQ|*.TIQ" trimmed becomes [".IQ","*.IQ",".TIQ","*.TIQ"], and the
            // patterns give "IQ" and "TIQ".
            for (int i = 1; i < sourceFormats.Length; i += 2)
            {
                availableFormats.Add(sourceFormats[i].TrimStart('*', '.'));
            }

            return availableFormats.ToArray();
        }

        private void OnClientReadyForAction()
        {
            // Mark the action pending before posting it. The posted work runs on the action
            // thread, not on the caller's thread.
            m_actionPending = true;
            m_doActionsDelegate.BlindInvoke(null);
        }

        private void MakeDependentOnRun()
        {
            IAnalysis analysis = RSASystem.System.Analyses.GetAnalysisInstance(m_analysisId);
            if (analysis != null)
            {
                // need to know when to reset save counter
                m_runParameter = analysis.SystemParameters.Run;

                using (ISDB.BeginImplicitTransaction())
                {
                    MakeDependentOn(m_runParameter);
                }
            }
        }

        [Conditional("DEBUGTRACE")]
        private void DebugTrace(string msg)
        {
            DebugFile.dfile.Write(msg);
        }
    }
}
