using System;
using System.Xml;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using System.Threading;
using System.Drawing;
using Zalrotor;
using Zalrotor.Data;
using Zalrotor.RF.Lancer.Sources.SaveOnTrigger;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
    /// <summary>
    /// AcqSource implements the RSA IAcquisitionSource (and IDisposable) interfaces.  It also provides all of
    /// the support functions needed by its analysis assignments and its data sources.
    /// The object itself must support remoting to operate on the RSA API Server and both
    /// shared and independent remoting for its data sources.
    /// </summary>
    public class AcqSource : RemotableObject, IAcqSource, IAcquisitionSourceInternal, IProvideAcquisitionSetupUI,
        IProvideConfigurationPersistence, IProvideConfigurationPersistence2, IProvideTriggerSetupUI
    {
        /// <summary>
        /// Creates a new RFInputSourceAcqSource.  The string parameter
        /// represents serialized data for this source instance, and
        /// should be null if no data is available.
        /// </summary>
        public AcqSource(string initParameter)
        {
        }

        #region Custom Public Members
        /// <summary>
        /// Runs once per type, before any instance exists, so infotype and interfaces are ready
        /// when Info is read.
        /// </summary>
        static AcqSource()
        {
            // This source implementation supports the IRFInputSourceSettings
            interfaces = new string[] { "IRFInputSourceSettings" };

            // This source registers and supports exactly one data source
            IDataSourceInformation[] list = new IDataSourceInformation[] { DataSource.s_dataInfoType };

            // Exactly one data source type is listed and sharing is off, so GetDataSourceObject
            // only ever returns the single m_dataSource.
            infotype = new AcqSourceInfo(null,
                "Zalrotor.RF.Lancer.Sources.RFInputSource"         /* type */,
                null                                                /* description */,
                "RF Input"                                                     /* label */,
                null                                                /* icon */,
                interfaces                                          /* supportedInterfaces */,
                list                                                /* supportedDataSources */,
                false                                               /* supportsDataSourceSharing */,
                RSA6100DataFile.FileExtension, "Acquisition data (with Setup)",
                "csv|mat", "Acquisition data export (CSV)|Acquisition data export (MAT)",
                RSA6100DataFile.FileExtension + "|wfm", "Acquisition data (with Setup)|Scope waveform (wfm)" );
        }

        /// <summary>
        /// Gets the nyquist plus multiplier.
        /// </summary>
        public static double NyquistPlus
        {
            get
            {
                // Fixed multiplier applied on top of the Nyquist rate.
                return 2.5;
            }
        }
        #endregion

        #region Private Members
        // Run started event sink
        System.EventHandler m_runStarted;
        // Run stopped event sink
        System.EventHandler m_runStopped;

        // Instance ID
        private Identifier m_id;

        // Source settings
        private Settings m_settings;

        private IAnalysisInternal m_analysis;
        private DataSource m_dataSource;

        // Digitizer connection
        private DigitizerProxy m_digitizerProxy;
        private IAcqControl m_acqControl;

        // Helps detect when there are changes that will matter (that warrant disrupting the data capture)
        private IsdbNotifyHelper analysisHelper = new IsdbNotifyHelper();
        private SaveOnTriggerCell m_saveOnTrigger;

        private bool m_disposed;
        private int m_settingsVersion;
        private bool m_running;
        /// <summary>
        /// Set by StopInternal and cleared by RunInternal, so OnAcqControlRunningChanged ignores
        /// only stops requested since the last run.
        /// </summary>
        private bool m_stop;
        /// <summary>
        /// True only while OnSettingsChanged stops and restarts capture, so the stop event it
        /// triggers is not reported as a real stop.
        /// </summary>
        private bool m_pendingSettingsChange;
        private bool m_settingsChanged;
        private bool m_systemStopped;
        private bool m_restoring;
        // privates to determine if the acq was stopped internaly or by user command
        private bool m_externalStopRequested;
        private bool m_internalStopRequested;
        /// <summary>
        /// Signalled by OnDataSourceStopped once the settings-driven stop has finished; auto-reset,
        /// so each Set releases a single wait.
        /// </summary>
        private AutoResetEvent m_pendingSettingsChangeEvent = new AutoResetEvent(false);
        /// <summary>
        /// Held by OnSettingsChanged while it stops the source and by OnDataSourceStopped while it
        /// runs it again, so the digitizer's stopped notice is handled before the restart.
        /// </summary>
        private object m_settingsChangeStopLock = new object();


        // Static instance of info
        static string[] interfaces;
        #endregion

        #region IAcqSource Members
        /// <summary>
        /// Initializes the digitizer.
        /// </summary>
        public void InitializeDigitizer()
        {
            InitializeDigitizer(null);
        }
        /// <summary>
        /// Gets the acq control.
        /// </summary>
        /// <value>The acq control.</value>
        public IAcqControl AcqControl
        {
            get { return m_acqControl; }
        }
        #endregion

        #region IDLLAcqControl Members
        /// <summary>
        /// Gets the data object.
        /// </summary>
        /// <value>The data object.</value>
        public ITimeData DataObject
        {
            get { return m_digitizerProxy; }
        }
        /// <summary>
        /// Gets the settings version.
        /// </summary>
        /// <value>The settings version.</value>
        public int SettingsVersion
        {
            get { return m_settingsVersion; }
        }
        /// <summary>
        /// Gets the source settings for this source
        /// </summary>
        public IRFInputSourceSettingsInternal Settings
        {
            get { return m_settings; }
        }
        public int GetMaxIQRecordLength(double cf, double span, double digitizer_sf, int maxDigitizerRecord)
        {
            int maxRecordLength = 0;
            if (m_dataSource != null)
                maxRecordLength = m_dataSource.GetIQRecordLength(cf, digitizer_sf, span, maxDigitizerRecord);
            return maxRecordLength;
        }
        /// <summary>
        /// Gets the data source associated with this source
        /// </summary>
        public IDataSource DataSrc
        {
            get { return m_dataSource; }
        }
        public IAnalysis RegisteredAnalysis
        {
            get
            {
                return m_analysis;
            }
        }
        /// <summary>
        /// Sets this source up for Digital IF. This does not artificially stop
        /// the source.
        /// </summary>
        public void SetupDigitalIF()
        {
            SetupAcquisition(false);
        }
        #endregion
        #region ILancerAcqControl Members
        /// <summary>
        /// Gets the sample freq and span limit.
        /// </summary>
        /// <param name="desiredSpan">The desired span.</param>
        /// <param name="desiredCenterFreq">The desired center freq.</param>
        /// <param name="sampleFreq">The sample freq.</param>
        /// <param name="maxSpan">The max span.</param>
        /// <param name="maxBoardSpan">The max board span.</param>
        public void GetSampleFreqAndSpanLimit(double desiredSpan, double desiredCenterFreq,
            out double sampleFreq, out double maxSpan,
            out double maxBoardSpan)
        {
            sampleFreq = 0.0;
            maxSpan = 0.0;
            maxBoardSpan = 0.0;

            // Until the data source exists every output stays 0.
            if (m_dataSource != null)
                m_dataSource.GetSampleFreqAndSpanLimit(desiredSpan,
                    desiredCenterFreq, out sampleFreq, out maxSpan, out maxBoardSpan);
        }
        /// <summary>
        /// Gets the max sampling info.
        /// </summary>
        /// <param name="span">The span.</param>
        /// <param name="maxSamplingFrequency">The max sampling frequency.</param>
        /// <param name="maxSpan">The max span.</param>
        public void GetMaxSamplingInfo(double span, out double maxSamplingFrequency,
            out double maxSpan)
        {
            maxSamplingFrequency = 0.0;
            maxSpan = 0.0;

            if (m_dataSource != null)
                m_dataSource.GetMaxSamplingInfo(span, out maxSamplingFrequency, out maxSpan);
        }
        #endregion

        #region IAcquisitionSource Members
        /// <summary>
        /// Setter for the restoring flag 
        /// </summary>
        public bool Restoring
        {
            get { return m_restoring; }
            set { m_restoring = value; }
        }
        /// <summary>
        /// Returns and clears the settings changed flag.
        /// </summary>
        public bool SettingsChanged
        {
            get
            {
                // Reading resets the flag, so two readers of the same change see true only once.
                var r = m_settingsChanged;
                m_settingsChanged = false;
                return r;
            }
        }
        /// <summary>
        /// Instructs the acquisition source to identify itself.  No further
        /// initialization is done.  All other API calls require that this
        /// method has been called.
        /// </summary>
        public void SetIdentifier(Identifier sourceId)
        {
            this.m_id = sourceId;
        }

        /// <summary>
        /// Instructs the acquisition source to initialize its connection
        /// to its ISDB.  No analysis or data sources are registered at this
        /// time.
        /// </summary>
        public void Initialize()
        {
            Initialize(null);
        }

        public void Initialize(IAcqControl acqControl)
        {
            // The digitizer is connected only once; a second Initialize reuses the existing proxy.
            if (m_digitizerProxy == null)
                InitializeDigitizer(acqControl);

            // We need to create a notification loop between the AcqControl object (probably GDIDigitizer)
            // and ourself, especially when the AcqControl is terminated spontaneously.  This happens when
            // the user calls ActiveLabTech.exe, which reinitializes the digitizer, which shuts down the
            // control thread (via its '_shutdown' method - see GDIDigitizer.cs) - in our case, it turns
            // the acq control 'Run' member false.  So nobody notices the GDI specific stop has happened -
            // especially us and consequently by extension, the Agent.
            m_acqControl.RunningChanged += new EventHandler(OnAcqControlRunningChanged);

            // Create the settings cell for this source
            m_settings = new Settings(RSASystem.System.ISDB as InstrumentStateDatabase, "DigSource", this);
            // Dependencies are built inside one transaction so the ISDB sees them all together.
            using (RSASystem.System.ISDB.BeginTransaction())
            {
                m_settings.CreateDependencies();
            }

            // Install a notification loop to raise a 'is dirty' flag for
            // queries against ourself
            m_settings.SettingsChanged += new EventHandler(OnSettingsChanged);

            // Create the RF Input Source's data source
            this.m_dataSource = new DataSource();
            m_dataSource.ID = Identifier.NewIdentifier();

            // Setup a notification loop between the active data source and ourself
            // to detect when it stops (not very likely).
            m_dataSource.Stopped += new EventHandler(OnDataSourceStopped);

            // Point the data source back at this active source
            // to enable the data source to call back to this AcqSource using 
            // its interface, IAcqSource, instead of using a reference to this
            // (concrete) AcqSource class
            m_dataSource.ParentSource = this;

            // Do this last - after we've exercised the ISDB
            m_dataSource.Initialize();
        }

        /// <summary>
        /// Sets and clears the control hardware flag.
        /// </summary>
        public void SetControlHardware(bool control)
        {
        }

        /// <summary>
        /// Register an analysis with this acquisition source
        /// </summary>
        public void RegisterAnalysis(IAnalysisInternal analysis)
        {
            // Only the first analysis is kept; later calls are ignored until UnRegisterAnalysis
            // clears it.
            if (m_analysis == null)
            {
                m_analysis = analysis;

                // Setup notification handler to detect when the system goes to 'zero' mode.
                analysisHelper.Add(analysis.SystemParameters.Run, OnSystemRunChanged, true);

                // Set us up for automatic settings change notification
                analysisHelper.Initialize();

                m_settings.SystemParameters = analysis.SystemParameters as ILancerAnalysisParameters;
                ((IAnalysisParametersInternal)analysis.SystemParameters).SetAcquisitionHistoryProvider(m_dataSource);
            }
        }

        /// <summary>
        /// Unregister an analysis with this acquisition source
        /// </summary>
        public void UnRegisterAnalysis(Identifier analysisId)
        {
            if (CheckRegistration(analysisId))
            {
                m_analysis = null;
                // Need this to stop system notif
                analysisHelper.RemoveAll();

                m_settings.SystemParameters = null;
            }
        }

        /// <summary>
        /// Gets the data source object specified by type and index.
        /// </summary>
        public IDataSource GetDataSourceObject(string type, int index)
        {
            IDataSourceInformation info = infotype.SupportedDataSources[0];
            // The index must be below MaxInstances and the type must match exactly; otherwise the
            // result is null.
            if (info.SourceType == type && info.MaxInstances > index)
            {
                return m_dataSource;
            }

            return null;
        }

        /// <summary>
        /// Gets the source settings object that corresponds to the source
        /// settings interface supplied.
        /// </summary>
        public ISourceSettings GetSourceSettingsObject(Identifier analysisId)
        {
            if (CheckRegistration(analysisId))
            {
                return m_settings;
            }

            return null;
        }

        public bool GetControlHardware()
        {
            return true;
        }
        /// <summary>
        /// Saves the specified subset of state.
        /// </summary>
        /// <remarks>
        /// Saves only the RF Input settings
        /// </remarks>
        /// <param name="analysisId">
        /// Unique identifier for the analysis
        /// </param>
        public void Save(Identifier analysisId, XmlWriter writer, Zalrotor.RF.RSA.Shared.SaveSubset saveWhat)
        {
            if (CheckRegistration(analysisId))
            {
                CellArchive archive;
                using (RSASystem.System.ISDB.BeginTransaction())
                {
                    archive = new CellArchive();
                    // Save just our cell with its children
                    archive.SaveCells(writer, m_settings, saveWhat);
                }
            }
        }

        /// <summary>
        /// Restores the specified subset of state.
        /// </summary>
        /// <remarks>
        /// Restores only the RF Input Source settings
        /// </remarks>
        /// <param name="analysisId">
        /// Unique identifier for the analysis 
        /// </param>
        public void Restore(string sourceType, Identifier analysisId, XmlReader reader, Zalrotor.RF.RSA.Shared.SaveSubset restoreWhat)
        {
            // A restore aimed at another source type or another analysis does nothing.
            if (CheckRegistration(analysisId) && sourceType == Info.SourceType)
            {
                try
                {
                    // Stop setting up the digitizer.
                    Restoring = true;

                    // When xml is empty (like when called by Default) restore system set defaults.
                    // Simplifies multi-point default handling.
                    FindSpec findSpec = null;
                    CellArchive archive;

                    using (ITransaction scope = RSASystem.System.ISDB.BeginTransaction())
                    {
                        findSpec = new FindSpec(FindSpec.PathSeparator, m_settings.Name);
                        archive = new CellArchive();
                        archive.RestoreCell( reader, m_settings, findSpec, restoreWhat );

                        // When no settings are restored, Touch still raises a change so that
                        // dependent state is re-evaluated.
                        if( (restoreWhat & Zalrotor.RF.RSA.Shared.SaveSubset.AllPersistent) == 0 )
                        {
                            m_settings.Touch();
                        }
                    }
                }
                finally
                {
                    // Enable digitizer setup
                    Restoring = false;
                }
            }
        }

        /// <summary>
        /// Restores the default user preferences
        /// </summary>
        /// <param name="analysisId">
        /// Unique identifier for the analysis
        /// </param>
        public void Default(Identifier analysisId)
        {
            // A null reader means a restore from the system defaults.
            Restore(Info.SourceType, analysisId, null, SaveSubset.All);
        }

        /// <summary>
        /// Starts acquisitions.
        /// </summary>
        /// <param name="analysisId"></param>
        /// <param name="resume">Resume from where the last hold occurred</param>
        public bool Run(Identifier analysisId, bool resume)
        {
            if (CheckRegistration(analysisId))
            {
                // A restore in progress makes Run report false without starting.
                if (Restoring)
                {
                    return false;
                }

                // After a system stop the digitizer is fully set up again before capture resumes,
                // since settings changes were deferred while stopped.
                if (m_systemStopped)
                {
                    // Clear the internal and external stop requests.
                    m_internalStopRequested = false;
                    m_externalStopRequested = false;

                    SetupAcquisition(true);
                    m_systemStopped = false;
                }

                RunInternal();

                // Raise our 'started' event
                if (m_runStarted != null)
                    m_runStarted(this, EventArgs.Empty);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stops acquisitions.
        /// </summary>
        /// <param name="analysisId"></param>
        public bool Stop(Identifier analysisId, bool abort, bool @required)
        {
            if (CheckRegistration(analysisId))
            {
                // Stop on a source that is not running still returns true; StopInternal is
                // skipped.
                if (m_running)
                {
                    StopInternal(abort, true);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true if this source is currently running.
        /// Returns false when this source is stopped.
        /// </summary>
        public bool Running
        {
            get
            {
                return m_running;
            }
        }
        /// <summary>
        /// Returns device id as defined in instrument settings
        /// </summary>
        public string HardwareIdentifier
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Raised when the source has started.
        /// </summary>
        public event EventHandler RunStarted
        {
            // Synchronized accessors lock the instance, so adding and removing handlers from
            // several threads cannot lose one.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                m_runStarted += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                m_runStarted -= value;
            }
        }

        /// <summary>
        /// Raised when the source has ended.
        /// </summary>
        public event EventHandler RunStopped
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                m_runStopped += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                m_runStopped -= value;
            }
        }

        /// <summary>
        /// Gets back object for this acquisition source that uniquely
        /// identifies it between ISDB sessions. This can only be assigned single time. Any more assignments
        /// are silently ignored.
        /// </summary>
        public Identifier ID
        {
            get { return m_id; }
        }

        /// <summary>
        /// Gets back a 'className:displayName' string that identifies
        /// this acq source as well as gives the human reader something
        /// they can 'read'.
        /// This shared descriptor enables the analysis (or the layer above that
        /// is shared by the analysis and the acq source - the Application Engine)
        /// to know where this source came from (the GPA essentially).
        /// Even though the acquisition source may pick its own 'ID', it will know
        /// about the canned 'type' interface (see IAcquisitionSourceInformation.SourceType), so
        /// it can carry that specifically as part
        /// of the identification process.
        /// </summary>
        public IAcquisitionSourceInformation Info
        {
            get { return infotype as IAcquisitionSourceInformation; }
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Instructs the acquisition source to terminate its connections
        /// and previously acquired resources.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            // The guard lets Dispose run safely more than once.
            if (!m_disposed)
            {
                m_disposed = true;

                analysisHelper.Dispose();

                if (m_saveOnTrigger != null)
                {
                    m_saveOnTrigger.Dispose();
                }

                if (m_dataSource != null)
                {
                    m_dataSource.Dispose();
                }

                if (m_acqControl != null)
                {
                    // Unhook event
                    m_acqControl.RunningChanged -= new EventHandler(OnAcqControlRunningChanged);
        
                    m_acqControl.Run = false;
                    m_acqControl.Dispose();
                }
            }
        }
        #endregion

        #region IProvideAcquisitionSetupUI Members
        public System.Windows.Forms.Control CreateAcquisitionSetupUI(Identifier analysisId )
        {
          // Throws if no analysis is registered, because m_analysis is null.
          ILancerAnalysisParameters a = m_analysis.SystemParameters as ILancerAnalysisParameters;
        return new AcquisitionSetupControl(m_settings.AcquisitionSettings, m_settings, a.RFReferenceLevel);
        }
        #endregion
        #region IProvideTriggerSetupUI Members
        public ControlPanel CreateTriggerSetupUI(Identifier analysisId, object analysisWindow)
        {
            // One save on trigger cell for the source, its client the data source.
            if (m_saveOnTrigger == null)
            {
                m_saveOnTrigger = new SaveOnTriggerCell(RSASystem.System.ISDB as InstrumentStateDatabase, "digSaveOnTrigger");
                m_saveOnTrigger.SetClient(m_dataSource);
                m_saveOnTrigger.AnalysisId = analysisId;
            }
            return new TriggerControlPanel((TriggerSettings)m_settings.TriggerSettings, m_settings.TriggerPosition, m_saveOnTrigger);
        }
        #endregion

        #region IProvideConfigurationPersistence Members
        // The digitizer holds the serial number, nomenclature and option mask; it keeps no option
        // key string and stores none of them.
        public bool GetOptionKeyString(out string key)
        {
            key = null;
            return false;
        }

        public bool GetSerialNumber(out string serial)
        {
            string nomenclature;
            Zalrotor.RF.RSA.Options.OptionMaskWrapper options;
            return m_acqControl.GetConfiguration(out nomenclature, out serial, out options);
        }

        public bool GetProductNomenclature(out string nomenclature)
        {
            string serial;
            Zalrotor.RF.RSA.Options.OptionMaskWrapper options;
            return m_acqControl.GetConfiguration(out nomenclature, out serial, out options);
        }

        public bool GetOptionMask(out object optionMaskObject)
        {
            string nomenclature, serial;
            Zalrotor.RF.RSA.Options.OptionMaskWrapper options;
            bool read = m_acqControl.GetConfiguration(out nomenclature, out serial, out options);
            optionMaskObject = options;
            return read;
        }

        public bool SetOptionKeyString(string key)
        {
            return false;
        }

        public bool SetSerialNumber(string serial)
        {
            return false;
        }

        public bool SetProductNomenclature(string nomenclature)
        {
            return false;
        }
        #endregion

        #region Private Methods
        private void InitializeDigitizer(IAcqControl acqControl)
        {
            m_digitizerProxy = new DigitizerProxy( acqControl, null );

            // The same proxy serves as both the time data object and the acquisition control.
            m_acqControl = m_digitizerProxy;

            // Connect to the digitizer.
            m_acqControl.Initialize();
        }

        /// <summary>
        /// Stop the digitizer, but DataSource.DcoStop will start it.
        /// </summary>
        private void StopInternal(bool abort, bool externalStop)
        {
            if (externalStop)
            {
                m_externalStopRequested = true;
            }
            else
            {
                m_internalStopRequested = true;
            }

            // Marks the stop as requested here, so OnAcqControlRunningChanged does not issue a
            // second stop.
            m_stop = true;

            if (abort)
            {
                m_dataSource.Abort();
            }

            // The digitizer is stopped after the data source abort.
            m_acqControl.Run = false;
        }

        private void RunInternal()
        {
            // The digitizer starts before the data source, and m_running is set last.
            m_stop = false;
            m_acqControl.Run = true;
            m_dataSource.Run = true;
            m_running = true;
        }

        /// <summary>
        /// Event handler for System.EventRunDone.
        /// </summary>
        private void OnSystemRunChanged(object sender, EventArgs e)
        {
            // Set up system stopped flag.  If system RUN stops, user Run (through SetupDLL) will stop.
            if (m_analysis != null && m_analysis.SystemParameters.Run.Value == false)
            {
                m_systemStopped = true;
            }
        }

        private bool CheckRegistration(Identifier id)
        {
            if (m_analysis != null && m_analysis.ID == id)
            {
                return true;
            }
            return false;
        }

        // Event handler for data source stop
        private void OnDataSourceStopped(object sender, EventArgs e)
        {
            // This event may be executed 2, 3, 4, 5, 6 or more times for one stop operation.
            // The internal and/or the external flag will most LIKELY be set.
            bool fromUserStop = false;

            // This control mechanism effectively blocks all extraneous events (we hope)
            if (m_internalStopRequested || m_externalStopRequested)
            {
                // A user stop here means only the internal request was set: an internal stop
                // counts as user-driven and an external one does not.
                fromUserStop = m_internalStopRequested && !m_externalStopRequested;

                if (m_internalStopRequested)
                {
                    m_internalStopRequested = false;
                }
                if (m_externalStopRequested)
                {
                    m_externalStopRequested = false;
                }
            }
            // if m_pendingSettingsChange is true, this source was stopped due to PropertyChangedEvent:
            // it is set up at the new settings and runs again, however long its stop took.
            if (m_pendingSettingsChange)
            {
                // Source stops but the stopped event does not propagate.
                // Tell other threads that this source has stopped, once it runs again.
                // Note: The version is counted first, the waiting thread released last!
                // The thread that stopped it may still be handling the digitizer's stopped notice:
                // handled after the restart, that notice stopped the source for good (the run
                // ended, a display opened meanwhile got no record). The restart waits for it.
                lock (m_settingsChangeStopLock)
                {
                    m_settingsVersion++;
                    SetupAcquisition(true);

                    // Cleared before RunInternal, so any stop after the restart is handled as a
                    // real stop.
                    m_pendingSettingsChange = false;

                    RunInternal();
                }
                m_pendingSettingsChangeEvent.Set();
            }
            else
            {
                // Source is really stopping
                this.m_running = false;

                // Raise our 'stopped' event
                if (m_runStopped != null)
                    m_runStopped(this, new AcquisitionSourceStopEventArgs(fromUserStop));
            }
        }

        // Event handler for system property settings changed.
        private void OnSettingsChanged(object sender, EventArgs e)
        {
            // A running source must be stopped, reconfigured and restarted for new settings to
            // take effect. One still in Stopped, restarted by its stop (OnDataSourceStopped), would
            // drop the stop as it leaves Stopped: it is set up at once, as a stopped source.
            if (m_dataSource.Run && m_dataSource.CurState != (StateMachineBase.AnState)DataSource.State.Stopped)
            {
                lock (m_settingsChangeStopLock)
                {
                    m_pendingSettingsChange = true;
                    m_settingsChanged = true;

                    StopInternal(true, false);
                }
                // The source's stop sets it up and runs it again (OnDataSourceStopped); the wait
                // times out after 2 seconds, and a later stop still restarts it.
                m_pendingSettingsChangeEvent.WaitOne( 2000, false );
            }
            else
            {
                // These settings get stored and used later (we don't stop/start the source)
                // In this case (BBC for instance) we don't actually need to change anything if the system is stopped. 
                // The proper settings will be set when the system is run again. This has the dual benefit of helping the
                // responsiveness of the UI as well as putting off the settings changes until we really need them.

                if (!m_systemStopped)
                {
                    m_settingsVersion++;
                    SetupAcquisition(true);
                }
            }
        }

        private void SetupAcquisition(bool setupDigitizerSettings)
        {
            if (m_acqControl == null)
                throw new InvalidOperationException( "Acquisition Control object is null" );

            // Update DIM input if any setting changed.
            double sa, pre, post, span, cf, refLevel;
            InputTermination termination;
            int input;
            bool cSampleRate;
            bool cVertParams;
            bool cAcqParams;
            bool resetDigitizer;

            // All settings are read in one transaction so the snapshot stays consistent.
            using (RSASystem.System.ISDB.BeginTransaction())
            {
                sa = m_settings.AcquisitionSettings.AcquisitionLength.Value;
                pre = m_settings.PreAcquisitionLength;
                post = m_settings.PostAcquisitionLength;
                span = m_settings.AcquisitionSettings.AcquisitionSpan.Value;
                cf = m_settings.CenterFrequency.Value;
                refLevel = m_settings.ReferenceLevel.Value;
                termination = m_settings.Termination.Value;
                input = RSAMath.RoundInt(m_settings.SelectedInput.Value);
                cSampleRate = m_settings.AcquisitionSettings.ControlSampleRate.Value;
                cVertParams = m_settings.AcquisitionSettings.ControlVerticalParameters.Value;
                cAcqParams = m_settings.AcquisitionSettings.ControlAcquisitionParameters.Value;
                resetDigitizer = m_settings.AcquisitionSettings.ResetDigitizerToDefaults.Value;
            }

            if (setupDigitizerSettings)
            {
                if( resetDigitizer )
                {
                    m_acqControl.SetToDefaultSettings();
                    // The reset request is one-shot: it is cleared after the defaults are applied.
                    m_settings.AcquisitionSettings.ResetDigitizerToDefaults.Value = false;
                }

                m_digitizerProxy.ControlSamplingFrequency = cSampleRate;
                m_digitizerProxy.ControlVertParameters = cVertParams;
                m_digitizerProxy.ControlAcqParameters = cAcqParams;
                m_digitizerProxy.InputSelected = input;

                m_acqControl.VerticalScale = GetVerticalScale( refLevel );
                m_acqControl.Termination = termination;
            }

            // Retrieve sample frequency.
            double newSpan;
            int numSamples;
            double digSF;
            // The digitizer's actual rate is read after any vertical or termination change made
            // above.
            double actualSampleFreq = m_acqControl.SamplingFrequency;
            // The first pass passes 0 samples only to learn the effective span for this sampling
            // frequency.
            m_dataSource.SetDigitalIFParameters(cf, actualSampleFreq, span, 0, out newSpan, out numSamples, out digSF);

            // Check record size now that we know the board SF
            int totalSA = RSAMath.RoundInt((sa + pre + post) * newSpan);
            this.m_dataSource.SetDigitalIFParameters(cf, actualSampleFreq, span, totalSA, out newSpan, out numSamples, out digSF);

            if (setupDigitizerSettings)
            {
                m_digitizerProxy.FinishedWithSetupChanges(numSamples);
                m_dataSource.CacheSettings(numSamples, cAcqParams);
            }
        }

        private void OnAcqControlRunningChanged(object sender, EventArgs e)
        {
            // Only a spontaneous digitizer stop triggers an internal stop; stops we requested or
            // settings restarts are ignored.
            if (!m_acqControl.Running && !m_stop && !m_pendingSettingsChange)
            {
                StopInternal(true, false);
            }
        }
        private double GetVerticalScale(double refLevel)
        {
            // Throws if the signal path object does not implement
            // IRFInputSourceSignalPathInternal.
            return (m_settings.SignalPathObject as IRFInputSourceSignalPathInternal).GetVerticalScale(refLevel);
        }
        private double GetReferenceLevel(double verticalScale)
        {
            return (m_settings.SignalPathObject as IRFInputSourceSignalPathInternal).GetReferenceLevel(verticalScale);
        }
        #endregion

        public static AcqSourceInfo infotype;
    }
}
