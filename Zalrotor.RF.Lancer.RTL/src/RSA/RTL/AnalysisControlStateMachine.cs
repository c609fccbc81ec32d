/*
 * Coordinates one analysis's acquisition sources, measurements and per-data-source data machines
 * from a single state machine thread. Public calls to connect or disconnect sources, add or remove
 * measurements and pick the primary measurement are marshalled onto that thread through
 * base.Invoke, where the On... handlers update the shared dictionaries and pending lists and
 * schedule a rerun. The Setup state then applies the queued work in a fixed order: pending
 * removals, pending activations, the primary change and data source rewiring. Only after that does
 * it call Setup and SetupComplete on the measurements inside one ISDB transaction and start the
 * sources. AddMeasurement and RemoveMeasurement block their caller until a Setup pass has
 * processed the request. ISDB and parameter notifications are subscribed when the thread
 * initializes and released when it closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.RTL
{
    /// <summary>
    /// RTL Specific Control State Machine
    /// </summary>       
    public class AnalysisControlStateMachine : ControlStateMachine
    {
        /// <summary>
        /// Text attached to the fatal errors fired when a marshalled call or one of its handlers
        /// throws.
        /// </summary>
        private static string s_errorMessage = "Analysis State Machine error";
        /// <summary>
        /// The owning analysis, set by Initialize; its ID tags source registration, run and stop
        /// calls, add/remove delegates and fired errors.
        /// </summary>
        private IAnalysisInternal m_analysis;
        /// <summary>
        /// The analysis system parameters seen as IReAnalyze, or null when they don't implement it;
        /// the Dispatch entry code then skips its pause and stop handling.
        /// </summary>
        private IReAnalyze m_reanalysis;

        /// <summary>
        /// Delegates built in Initialize and handed to base.Invoke, so each matching On... handler
        /// runs on the state machine thread; they stay null until Initialize runs.
        /// </summary>
        private SourceDelegate m_connectSrcDelegate;
        private SourceDelegate m_disconnectSrcDelegate;
        private AddMeasurementDelegate m_addMeasDelegate;
        private RemoveMeasurementDelegate m_removeMeasDelegate;
        private SetPrimaryMeasurementDelegate m_setPrimaryMeasDelegate;
        /// <summary>
        /// Holds the ISDB and parameter subscriptions made by ConnectIsdbNotify; disposing it in
        /// DisconnectIsdbNotify releases them together.
        /// </summary>
        private IsdbNotifyHelper m_analysisIsdbNotify = new IsdbNotifyHelper();
        /// <summary>
        /// Connected acquisition sources keyed by source ID; every access in this class, except
        /// GetSourceSettings and GetDataSourcesForMeasurement, locks its ICollection.SyncRoot.
        /// </summary>
        private Dictionary<Identifier, SourceInfo> m_sources = new Dictionary<Identifier, SourceInfo>();
        /// <summary>
        /// Measurements keyed by measurement identifier. An entry exists from the moment it is
        /// added, but it takes part in setup, sources and data only after ActivateAddedMeasurements
        /// marks it activated. Access is guarded by the SyncRoot lock and shared with derived
        /// classes through MeasurementCollection.
        /// </summary>
        private Dictionary<string, MeasurementInfo> m_measurements =
            new Dictionary<string, MeasurementInfo>();
        /// <summary>
        /// MeasurementInfo entries added but not yet activated; filled by OnAddMeasurementHelper
        /// and emptied by ActivateAddedMeasurements on the next Setup pass.
        /// </summary>
        private ArrayList m_measurementsToBeActivated = new ArrayList();
        /// <summary>
        /// MeasurementToBeRemoved entries for measurements that were already activated. They are no
        /// longer in m_measurements, but they keep their sources until RemoveMeasurements runs.
        /// While an entry is present, IsMeasurementRemoved returns false for it.
        /// </summary>
        private ArrayList m_measurementsToBeRemoved = new ArrayList();
        private SrcEventDel m_srcStoppedDelegate;
        /// <summary>
        /// Count of connected acquisition sources, read and changed only under lock(this).
        /// </summary>
        private int m_numConnectedSources = 0;
        private string m_primaryMeasurementId = String.Empty;
        /// <summary>
        /// Pending primary request applied by MakePrimaryMeasurement: null means nothing is
        /// pending, and an identifier not in m_measurements clears the primary.
        /// </summary>
        private string m_measToBeMadePrimary = null;
        private MeasurementInfo m_primaryMeasurement = null;
        /// <summary>
        /// Set when a primary change is applied at the start of a Setup pass and cleared by
        /// InformSystemOfNewPrimaryMeasurement later in the same pass, after the measurements have
        /// been set up.
        /// </summary>
        private bool m_primaryMeasurementChanged;
        /// <summary>
        /// Boolean flags stored as int and read or written only through ThreadSafeGet and
        /// ThreadSafeSet, because handlers on other threads change them.
        /// </summary>
        private int m_acqSourceConnected = AsInteger(false);
        private AutoResetEvent m_measurementsActivated = new AutoResetEvent(false);
        /// <summary>
        /// Signalled by RemoveMeasurements after each removal pass; RemoveMeasurement waits on it
        /// and then rechecks its own request.
        /// </summary>
        private AutoResetEvent m_measurementsRemoved = new AutoResetEvent(false);

        // Parameters
        private IBooleanParameter m_runParameter;
        /// <summary>
        /// These parameters and ISDB must be assigned through their properties before
        /// InitializeThread runs, because ConnectIsdbNotify subscribes to each of them.
        /// </summary>
        private IBooleanParameter m_suspendParameter;
        private IBooleanParameter m_resumeParameter;
        private IBooleanParameter m_abortParameter;
        private IBooleanParameter m_singleShotParameter;
        private IBooleanParameter m_updateSettingsParameter;
        private IStateDatabase m_isdb;

        /// <summary>
        /// Backing flag for Enabled; starts disabled, so Setup returns to Dispatch until the
        /// analysis is enabled.
        /// </summary>
        private int m_enable = AsInteger(false);
        /// <summary>
        /// Starts true, so the first Setup pass while running calls LeavingStoppedState. The flag
        /// toggles so each measurement gets one EnteringStoppedState or LeavingStoppedState call
        /// per transition.
        /// </summary>
        private bool m_inStoppedState = true;

        /// <summary>
        /// Settings version for derived classes; the constructor sets it to -1, meaning no settings
        /// yet.
        /// </summary>
        private int m_settingsVersion;

        /// <summary>
        /// Set when a measurement reports a change in the data sources it uses;
        /// ChangeDataSourceConnections rebuilds the mappings and clears it.
        /// </summary>
        private int m_updateDataSourcesToMeasurements = AsInteger(false);

        private IAnalysisConfiguration m_analysisConfig;
        /// <summary>
        /// Client type behind the last setup change that asked for reanalysis, or null when the
        /// change carried no ClientContext. It is cleared on every entry to Dispatch and read by
        /// AutoReanalysisClient.
        /// </summary>
        private Nullable<ClientType> m_reanalysisClientType = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public AnalysisControlStateMachine()
        {
            // Set settings version to no settings
            m_settingsVersion = -1;
        }

        /// <summary>
        /// Run/Stop parameter
        /// </summary>
        public virtual IBooleanParameter RunStopParameter
        {
            get
            {
                return m_runParameter;
            }

            set
            {
                m_runParameter = value;
            }
        }

        /// <summary>
        /// Suspend parameter
        /// </summary>
        public virtual IBooleanParameter SuspendParameter
        {
            get
            {
                return m_suspendParameter;
            }

            set
            {
                m_suspendParameter = value;
            }
        }

        /// <summary>
        /// Resume parameter
        /// </summary>
        public virtual IBooleanParameter ResumeParameter
        {
            get
            {
                return m_resumeParameter;
            }

            set
            {
                m_resumeParameter = value;
            }
        }

        /// <summary>
        /// Abort parameter
        /// </summary>
        public virtual IBooleanParameter AbortParameter
        {
            get
            {
                return m_abortParameter;
            }

            set
            {
                m_abortParameter = value;
            }
        }

        /// <summary>
        /// Single shot parameter
        /// </summary>
        public virtual IBooleanParameter SingleShotParameter
        {
            get
            {
                return m_singleShotParameter;
            }

            set
            {
                m_singleShotParameter = value;
            }
        }

        /// <summary>
        /// RefreshHardwareSettings parameter
        /// </summary>
        public virtual IBooleanParameter RefreshHardwareSettingsParameter
        {
            get
            {
                return m_updateSettingsParameter;
            }

            set
            {
                m_updateSettingsParameter = value;
            }
        }

        /// <summary>
        /// ISDB parameter
        /// </summary>
        public virtual IStateDatabase ISDB
        {
            // The state database used for the transaction around measurement setup and for the
            // Begin/EndNotifies subscriptions.
            get
            {
                return m_isdb;
            }

            set
            {
                m_isdb = value;
            }
        }

        /// <summary>
        /// Configure the implementation for the new source when it is being added.
        /// </summary>
        /// <param name="srcInfo">Source being added</param>
        protected virtual void ConnectingToSource(SourceInfo srcInfo)
        {
            // Any internal settings change of the source then raises
            // OnSourceInternalSettingsChanged, which impersonates a parameter change and reruns
            // the state machine.
            srcInfo.Settings.InternalSettingsChanged += new EventHandler(OnSourceInternalSettingsChanged);
        }

        /// <summary>
        /// Configure the implementation for the source being disconnected.
        /// </summary>
        /// <param name="srcInfo">Source being disconnected</param>
        protected virtual void DisconnectingFromSource(SourceInfo srcInfo)
        {
            // Delegate removal matches on target and method, so a new delegate instance here
            // removes the one added in ConnectingToSource.
            srcInfo.Settings.InternalSettingsChanged -= new EventHandler(OnSourceInternalSettingsChanged);
        }

        /// <summary>
        /// Setup the implementation for the new measurement when it is being added.
        /// </summary>
        /// <param name="measurement">Measurement being added</param>
        /// <param name="makePrimary">make this measurement the primary</param>
        protected virtual void OnAddMeasurementHelper(IMeasurementInternal measurement, bool makePrimary)
        {
            // Runs on the state machine thread from OnAddMeasurement. A null measurement is
            // ignored.
            if (measurement == null)
                return;

            bool add = false;
            MeasurementInfo measInfo = null;

            // The duplicate test and the insert share one lock, so a second measurement with the
            // same identifier is neither stored nor subscribed.
            lock (((ICollection)m_measurements).SyncRoot)
            {
                add = !m_measurements.ContainsKey(measurement.Type.MeasurementIdentifier);
                if (add)
                {
                    measInfo = new MeasurementInfo(measurement);
                    m_measurements.Add(measurement.Type.MeasurementIdentifier, measInfo);
                }
            }

            // Subscriptions and queuing happen outside the dictionary lock. Only the call that
            // inserted the entry reaches them.
            if (add)
            {
                if (measurement != null)
                    measurement.SetupChanged += new EventHandler(OnMeasurementSetupChanged);
                measurement.SetupChangedSetupAndReanalysis += new EventHandler(OnSetupChangedSetupAndReanalysis);
                
                measurement.DataSourcesUsedChanged += new EventHandler(OnMeasurementDataSourcesUsedChanged);

                // The measurement sees no sources or data machines until the next Setup pass
                // activates it. Setting it primary here only queues the change, which
                // MakePrimaryMeasurement applies after activation.
                m_measurementsToBeActivated.Add(measInfo);

                // Propagate any make primary change
                if (makePrimary)
                    OnSetPrimaryMeasurement(measurement.Type.MeasurementIdentifier);


                // Tell measurement to exit the creation state
                measurement.CreationComplete();
            }
        }

        /// <summary>
        /// Blocks the caller of AddMeasurement by polling every 20 ms. It stops when the
        /// measurement reports MeasurementActivationComplete or when its identifier has left
        /// m_measurements, which happens if it was removed before activation. A null measurement
        /// returns at once.
        /// </summary>
        private void WaitMeasurementActivation(IMeasurementInternal measurement)
        {
            bool exit = measurement == null;

            while (!exit)
            {
                if (this.MeasurementActivated(measurement))
                {
                    exit = true;
                }
                else
                {
                    // A measurement removed before activation is never activated.
                    lock (((ICollection)m_measurements).SyncRoot)
                    {
                        exit = !m_measurements.ContainsKey(measurement.Type.MeasurementIdentifier);
                    }

                    // Wait 20ms
                    if (!exit)
                        Thread.Sleep(20);
                }
            }
        }

        /// <summary>
        /// True only when the measurement is non-null, still present in m_measurements and marked
        /// activation-complete. A missing entry reads as false.
        /// </summary>
        private bool MeasurementActivated(IMeasurementInternal measurement)
        {
            bool activated = false;
            lock (((ICollection)m_measurements).SyncRoot)
            {
                if (measurement != null && m_measurements.ContainsKey(measurement.Type.MeasurementIdentifier))
                {
                    MeasurementInfo measInfo = (MeasurementInfo)m_measurements[measurement.Type.MeasurementIdentifier];
                    if (measInfo != null)
                    {
                        activated = measInfo.MeasurementActivationComplete;
                    }
                }
            }
            return activated;
        }

        /// <summary>
        /// Setup the implementation for the measurement to be removed.
        /// </summary>
        /// <param name="measInfo">Measurement to be removed</param>
        protected virtual void RemoveMeasurementHelper(MeasurementInfo measInfo,
            AddRemoveMeasurement removeDelegate, bool defaulting)
        {
            // Called from RemoveMeasurements for each queued removal. It unhooks the measurement's
            // events, disconnects it from every source and data machine, drops it as primary when
            // needed, and then passes it to the caller's remove delegate with the analysis ID.
            measInfo.Measurement.SetupChanged -= new EventHandler(OnMeasurementSetupChanged);
            measInfo.Measurement.SetupChangedSetupAndReanalysis -= new EventHandler(OnSetupChangedSetupAndReanalysis);
            measInfo.Measurement.DataSourcesUsedChanged -= new EventHandler(OnMeasurementDataSourcesUsedChanged);
            
            DisconnectAcqSourcesFromMeasurement(measInfo);
            DisconnectDataSourcesFromMeasurement(measInfo);

            // Only the MeasurementInfo reference is cleared here; m_primaryMeasurementId keeps its
            // value until the next SetPrimaryMeas.
            if (m_primaryMeasurement != null && measInfo.Measurement == m_primaryMeasurement.Measurement)
                m_primaryMeasurement = null;

            if (removeDelegate != null)
                removeDelegate(m_analysis.ID, measInfo.Measurement, defaulting);

            // Ask .Net to clean garbage here
            GC.Collect();

            // While this runs, the entry is still in m_measurementsToBeRemoved, because
            // RemoveMeasurements clears the list after its loop. The pending count therefore keeps
            // ReadyForSetup true here.
            this.ReadyForSetupFlag = this.ReadyForSetup();
        }

        /// <summary>
        /// Set the implementation's primary measurement
        /// </summary>
        /// <param name="measurement">The primary measurement</param>
        protected virtual void SetPrimaryMeas(IMeasurementInternal measurement)
        {
        }

        /// <summary>
        /// Connect acquisition sources to the measurement.
        /// </summary>
        /// <param name="measInfo">Measurement to connect to</param>
        /// <param name="srcInfo">Source to connect</param>
        /// <param name="settings">Settings for the source</param>
        protected virtual void ConnectAcqSourceToMeasurement(MeasurementInfo measInfo, 
            SourceInfo srcInfo, ISourceSettings settings)
        {
            // Hook that derived classes can override; the default hands the source and its
            // per-analysis settings to the measurement.
            measInfo.Measurement.AddSource(srcInfo.AcqSource, settings);
        }

        /// <summary>
        /// Disconnect the specified source from the measurement.
        /// </summary>
        /// <param name="measInfo">Measurement to be disconnected to</param>
        /// <param name="srcInfo">Source to be disconnected</param>
        protected virtual void DisconnectAcqSourceFromMeasurement(MeasurementInfo measInfo, 
            SourceInfo srcInfo)
        {
            // Default counterpart of ConnectAcqSourceToMeasurement; it is also called for sources
            // never added to the measurement, since disconnect paths don't filter by source type.
            measInfo.Measurement.RemoveSource(srcInfo.AcqSource);
        }

        /// <summary>
        /// Implementation has handled an acquisition source stop event
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">the event args</param>
        protected virtual void SourceStopEvent(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Call setup for all measurements
        /// </summary>
        protected virtual void MeasurementsSetup()
        {
            // Calls Setup on the primary first and then on every other activated measurement in
            // dictionary order, all under the measurements lock. The first exception ends the
            // loop, so the later measurements are skipped for this pass.
            bool outOfMemoryDetected = false;
            MeasurementInfo lastMeasInfo = null;

            lock (((ICollection)m_measurements).SyncRoot)
            {
                try
                {
                    if (m_primaryMeasurement != null)
                    {
                        // lastMeasInfo always names the measurement whose Setup is about to run.
                        // An out-of-memory failure is therefore charged to that measurement as a
                        // status condition.
                        lastMeasInfo = m_primaryMeasurement;
                        if (m_primaryMeasurement.MeasurementActivated)
                            m_primaryMeasurement.Measurement.Setup();
                    }

                    foreach (KeyValuePair<string, MeasurementInfo> pair in m_measurements)
                    {
                        if (pair.Value.MeasurementActivated && pair.Value != m_primaryMeasurement)
                        {
                            lastMeasInfo = pair.Value;
                            pair.Value.Measurement.Setup();
                        }
                    }
                }
                catch (OutOfMemoryException)
                {
                    outOfMemoryDetected = true;
                }
                catch (Exception e)
                {
                    // Any other failure is fired as a fatal error and sets Run/Stop to false,
                    // which stops acquisition through the Run/Stop notification path.
                    new Error(e, (int)LancerPIErrors.FatalError).Fire();
                    RunStopParameter.Value = false;
                }

                // lastMeasInfo stays null only when no measurement reached Setup; in that case no
                // status condition is added.
                if (lastMeasInfo != null)
                {
                    if (outOfMemoryDetected)
                    {
                        lastMeasInfo.MeasStatusConditions.AddStatusCondition((int)LancerPIErrors.OutOfMemory);
                        GC.Collect();
                    }
                }
            }
        }

        /// <summary>
        /// Call setup-complete for all measurements
        /// </summary>
        protected virtual void MeasurementsSetupComplete()
        {
            // Same order as MeasurementsSetup: primary first, then the other activated
            // measurements. The primary's SetupComplete sits outside the try, so an exception from
            // it leaves this method and goes to MeasSetup.
            lock (((ICollection)m_measurements).SyncRoot)
            {
                if (m_primaryMeasurement != null && m_primaryMeasurement.MeasurementActivated)
                {
                    m_primaryMeasurement.Measurement.SetupComplete();
                }

                try
                {
                    foreach (KeyValuePair<string, MeasurementInfo> pair in m_measurements)
                    {
                        if (pair.Value.MeasurementActivated && pair.Value != m_primaryMeasurement)
                        {
                            pair.Value.Measurement.SetupComplete();
                        }
                    }

                }
                catch (Exception e)
                {
                    new Error(e, (int)LancerPIErrors.FatalError).Fire();
                    RunStopParameter.Value = false;
                }
            }
        }

        /// <summary>
        /// Indicated whether reanalysis of a measurement is disable
        /// </summary>
        /// <param name="measInfo">measurement info</param>
        /// <returns>true if reanalysis is disabled</returns>
        protected virtual bool MultiAcqReanalysisDisable(MeasurementInfo measInfo)
        {
            // True only while stopped for a measurement needing more than one acquisition. For
            // example, 3 needed while stopped gives true, 3 while running gives false, and 1 while
            // stopped gives false.
            return !RunRcvFlag && measInfo.Measurement.NumberAcquisitionsNeeded > 1;
        }

        /// <summary>
        /// Create a new implementation for the data machine.
        /// </summary>
        /// <param name="dataSource">Data source data machine is using</param>
        /// <param name="settings">Source settings data machine is using</param>
        /// <param name="dataSourceIndex">Index of the data source data machine is using</param>
        /// <param name="resultsParameter">ResultsCollection used by data machine</param>
        /// <returns>Created implementation</returns>
        protected virtual AnalysisDataStateMachine CreateDataMachine(IDataSource dataSource, ISourceSettings settings,
            int dataSourceIndex, IResultsCollectionParameter resultsParameter)
        {
            // Factory that derived classes can override. GetDataMachine calls it once for each new
            // data source and then registers the result with AddDataMachine.
            AnalysisDataStateMachine dataMachine = new AnalysisDataStateMachine(m_isdb, this);

            dataMachine.Initialize(dataSource, settings, Analysis, dataSourceIndex, resultsParameter);

            return dataMachine;
        }


        #region Analysis (Service) Parent Interface Methods

        /// <summary>
        /// Initialize this object.
        /// </summary>
        /// <param name="parent">The controlling parent</param>
        /// <param name="index">The index number of this instance</param>
        /// <param name="analysisConfig">The analysis configuration</param>
        /// <returns>True if successful, False if failed.</returns>
        public virtual bool Initialize(IAnalysisInternal parent, int index, IAnalysisConfiguration analysisConfig)
        {
            // Must run before any source or measurement call, because it sets the analysis, the
            // identifier and the delegates that Invoke needs. The result is base.Initialize's.
            this.Index = index;

            m_analysis = parent;
            this.SetMyIdentifier(parent.ID);

            m_analysisConfig = analysisConfig;

            m_connectSrcDelegate = new SourceDelegate(OnConnectSource);
            m_disconnectSrcDelegate = new SourceDelegate(OnDisconnectSource);
            m_addMeasDelegate = new AddMeasurementDelegate(OnAddMeasurement);
            m_removeMeasDelegate = new RemoveMeasurementDelegate(OnRemoveMeasurement);
            m_setPrimaryMeasDelegate = new SetPrimaryMeasurementDelegate(OnSetPrimaryMeasurement);
            m_srcStoppedDelegate = new SrcEventDel(OnSourceStop);
            // Read once here; if the system parameters don't implement IReAnalyze the field stays
            // null for the life of the machine.
            m_reanalysis = m_analysis.SystemParameters as IReAnalyze;
            this.InitializationIsComplete();
            return base.Initialize();
        }

        /// <summary>
        /// Connect an acquisition source to the analysis. 
        /// </summary>
        /// <param name="src">The source to connect to</param>
        public void ConnectAcquisitionSource(IAcquisitionSourceInternal src)
        {
            try
            {
                // Runs OnConnectSource on the state machine thread with otherSource false.
                // Failures are fired as fatal errors tagged with the analysis ID rather than
                // thrown to the caller.
                base.Invoke(m_connectSrcDelegate, new object[] { src, false });
            }
            catch (System.Exception e)
            {
                new Error(e, (int)LancerPIErrors.FatalError, s_errorMessage).Fire(this.Analysis.ID);
            }
        }

        /// <summary>
        /// Connect an acquisition source to the analysis. 
        /// </summary>
        /// <param name="src">The source to connect to</param>
        public void ConnectOtherAcquisitionSource(IAcquisitionSourceInternal src)
        {
            try
            {
                // Same as ConnectAcquisitionSource, but otherSource is true, and that value is
                // stored in the new SourceInfo.
                base.Invoke(m_connectSrcDelegate, new object[] { src, true });
            }
            catch (System.Exception e)
            {
                new Error(e, (int)LancerPIErrors.FatalError, s_errorMessage).Fire(this.Analysis.ID);
            }
        }

        /// <summary>
        /// Disconnect an acquisition source from the analysis. 
        /// </summary>
        /// <param name="src">The source to disconnect</param>
        public void DisconnectAcquisitionSource(IAcquisitionSourceInternal src)
        {
            try
            {
                // Runs OnDisconnectSource on the state machine thread; a source that was never
                // connected is ignored there.
                base.Invoke(m_disconnectSrcDelegate, new object[] { src, false });
            }
            catch (System.Exception e)
            {
                new Error(e, (int)LancerPIErrors.FatalError, s_errorMessage).Fire(this.Analysis.ID);
            }
        }

        /// <summary>
        /// Disconnect an acquisition source from the analysis. 
        /// </summary>
        /// <param name="src">The source to disconnect</param>
        public void DisconnectOtherAcquisitionSource(IAcquisitionSourceInternal src)
        {
            try
            {
                base.Invoke(m_disconnectSrcDelegate, new object[] { src, true });
            }
            catch (System.Exception e)
            {
                new Error(e, (int)LancerPIErrors.FatalError, s_errorMessage).Fire(this.Analysis.ID);
            }
        }

        /// <summary>
        /// Add a new measurement to the possible measurements
        /// </summary>
        /// <param name="measurement">The measurement to be added</param>
        /// <param name="addMeasDelegate">Delegate to call to add measurement</param>
        /// <param name="makePrimary">indicated whether this measurement will become primary</param>
        /// <param name="defaulting">defaulting measurement</param>
        public void AddMeasurement(IMeasurementInternal measurement, AddRemoveMeasurement addMeasDelegate,
            bool makePrimary, bool defaulting)
        {
            try
            {
                // Invoke returns OnAddMeasurement's result: the measurement when it was queued, or
                // null for a null input, a duplicate identifier or a failure. A null result makes
                // the wait below return immediately.
                measurement = base.Invoke(m_addMeasDelegate,
                    new object[] { measurement, addMeasDelegate, makePrimary, defaulting }) 
                        as IMeasurementInternal;

                // this is a blocking call
                this.WaitMeasurementActivation(measurement);
            }
            catch (System.Exception e)
            {
                new Error(e, (int)LancerPIErrors.FatalError, s_errorMessage).Fire(this.Analysis.ID);
            }
        }

        /// <summary>
        /// Remove an existing measurement from the possible measurements
        /// </summary>
        /// <param name="request">Contains the information indentifying the measurement to be removed</param>
        /// <param name="removeMeasDelegate">Delegate to call to remove measurement</param>
        public void RemoveMeasurement(MeasurementAddRemoveRequest request, 
            AddRemoveMeasurement removeMeasDelegate)
        {
            try
            {
                // OnRemoveMeasurement removes a measurement that was never activated at once. An
                // activated one is queued for the next Setup pass, so the loop below waits until
                // RemoveMeasurements has taken it off the pending list.
                base.Invoke(m_removeMeasDelegate,
                    new object[] { request, removeMeasDelegate });

                // this is a blocking call
                while (!this.IsMeasurementRemoved(request))
                {
                    // An AutoResetEvent signal left over from an earlier removal pass can wake
                    // this wait early; the loop then rechecks the request and waits again.
                    this.m_measurementsRemoved.WaitOne();
                }
            }
            catch (System.Exception e)
            {
                new Error(e, (int)LancerPIErrors.FatalError, s_errorMessage).Fire(this.Analysis.ID);
            }
        }

        /// <summary>
        /// Set the primary measurement
        /// </summary>
        /// <param name="measurementIdentifier"></param>
        public bool SetPrimaryMeasurement(string measurementIdentifier)
        {
            bool set; 
            try
            {
                // Returns true only when the identifier is known. For example, with primary "A",
                // asking for unknown "X" returns false, but a change is still queued because the
                // identifier no longer matches the primary.
                set = (bool)base.Invoke(m_setPrimaryMeasDelegate,
                    new object[] { measurementIdentifier });
            }
            catch (System.Exception e)
            {
                new Error(e, (int)LancerPIErrors.FatalError, s_errorMessage).Fire(this.Analysis.ID);
                set = false;
            }

            return set;
        }

        /// <summary>
        /// Overriden to make public for IAnalysis to access.
        /// </summary>
        public sealed override void ScheduleRerunStateMachine()
        {
            // Only widens access; the rerun itself is the base class's.
            base.ScheduleRerunStateMachine();
        }

        /// <summary>
        /// Called to request a setup change in the state machine
        /// Updates impersonated setup changed parameter.
        /// </summary>
        public void SetupHasChanged()
        {
            // Behaves like a measurement setup change with abort set and no originating client,
            // and then schedules the state machine to act on it.
            this.ImpersonateParameterChangeNotify(true, true, (ClientContext)null);
            this.ScheduleRerunStateMachine();
        }

        /// <summary>
        /// Offers the reanalysis recordset information to each analysis data machine under the
        /// DataMachines lock. It stops at the first one that accepts and returns true; it returns
        /// false when none accepts or there are no machines.
        /// </summary>
        public bool SetReanalysisRecordSetInformation(IReAnalyze reanalysis)
        {
            bool anyConsumers = false;
            lock (this.DataMachines.SyncRoot)
            {
                foreach (DataMachinesInfo dminfo in this.DataMachines)
                {
                    AnalysisDataStateMachine machine = dminfo.Machine as AnalysisDataStateMachine;
                    if (machine != null)
                    {
                        if (machine.SetReanalysisRecordSetInformation(reanalysis))
                        {
                            anyConsumers = true;
                            break;
                        }
                    }
                }
            }
            return anyConsumers;
        }

        /// <summary>
        /// Enable/disable analysis to run
        /// </summary>
        public bool Enabled
        {
            get
            {
                return this.ThreadSafeGet(ref m_enable);
            }

            set
            {
                // The old value is read before the store so that only a false-to-true change
                // triggers the notify and rerun below.
                bool originalValue = this.Enabled;

                this.ThreadSafeSet(ref m_enable, value);

                // Recomputed on both transitions. Disabling doesn't force a rerun here; the next
                // Setup pass sees Enabled false and returns to Dispatch.
                this.ReadyForSetupFlag = this.ReadyForSetup();

                // If value is changing to Enabled..
                if (value && !originalValue)
                {
                    this.ImpersonateParameterChangeNotify();
                    this.ScheduleRerunStateMachine();
                }
            }
        }

        /// <summary>
        /// The analysis configuration.
        /// </summary>
        public IAnalysisConfiguration AnalysisConfiguration
        {
            get
            {
                return m_analysisConfig;
            }
        }
        #endregion

        #region Analysis Control Handlers

        /// <summary>
        /// Handler for begin notify
        /// </summary>
        /// <param name="send">sender</param>
        /// <param name="arg">event args</param>
        private void OnBeginNotifies(object send, EventArgs arg)
        {
            // The database raises Begin/EndNotifies on the thread that ends the transaction, while its
            // cell notifications reach this machine through its delegator: take both in that order.
            if (Thread.CurrentThread != StateMachineThread)
            {
                // Posts the same handler to the state machine thread and returns; the posted call
                // then passes the thread check and runs OnBeginNotify.
                this.BlindInvoke(new EventHandler(OnBeginNotifies), new object[] { send, arg });
                return;
            }
            this.OnBeginNotify();
        }

        /// <summary>
        /// Handler for end notify
        /// </summary>
        /// <param name="send">sender</param>
        /// <param name="arg">event args</param>
        private void OnEndNotifies(object send, EventArgs arg)
        {
            // Same thread hop as OnBeginNotifies, so the end notification is handled in order on
            // the state machine thread.
            if (Thread.CurrentThread != StateMachineThread)
            {
                this.BlindInvoke(new EventHandler(OnEndNotifies), new object[] { send, arg });
                return;
            }
            // It is possible for events to be delivered to us out of order,
            // thus we need to reset our expected notify message by assuming
            // our notify matches the one we are expecting via TransactionID.
            ClientNotifyArgs end = arg as ClientNotifyArgs;
            if (end != null)
            {
                this.OnEndNotify(end.TransactionID);
            }
            else
            {
                this.OnEndNotify(0);  // Bad-state recovery
            }
            // Runs after the end notify has been recorded, so the state machine acts on the whole
            // batch of notifications gathered since the matching begin.
            this.ScheduleRerunStateMachine();
        }

        private void OnRunStopValueChanged(object sender, EventArgs e)
        {
            // Prefers the boolean carried by the notification and falls back to the parameter's
            // current value when there is none.
            bool val = this.GetBoolNotifyValue(sender, e);
            this.OnRunStopNotify(val);
        }

        private void OnSuspendValueChanged(object sender, EventArgs e)
        {
            // Reads the suspend parameter's current value directly, ignoring any value carried in
            // the notification arguments.
            this.OnSuspendNotify(m_suspendParameter.Value);
        }

        private void OnResumeValueChanged(object sender, EventArgs e)
        {
            bool val = this.GetBoolNotifyValue(sender, e);
            this.OnResumeNotify(val);
        }

        private void OnAbortValueChanged(object sender, EventArgs e)
        {
            bool val = this.GetBoolNotifyValue(sender, e);
            this.OnAbortNotify(val);
        }

        private void OnSingleShotValueChanged(object sender, EventArgs e)
        {
            // The parameter is the analysis's FreeRun (AnalysisBase), so single shot is the inverse
            // of its current value, unlike the other handlers, which read the notify argument.
            bool newValue = !(sender as IBooleanParameter).Value;
            this.OnSingleShotNotify(newValue);
        }

        private void OnReAnalyseStart(object sender, EventArgs e)
        {
            // Starts reanalysis of the selection in ReanalyseWhat; the true argument sets this
            // apart from resuming after a pause, which passes false.
            IReAnalyze reAnalyze = ((IAnalysisInternal)Analysis).SystemParameters as IReAnalyze;
            if(reAnalyze != null)
                this.OnReAnalysisActive(reAnalyze.ReanalyseWhat.Value, true);
        }

        private void OnReAnalyseStop(object sender, EventArgs e)
        {
            // Stops reanalysis without pausing it; nothing happens when the system parameters
            // don't implement IReAnalyze.
            IReAnalyze reAnalyze = ((IAnalysisInternal)Analysis).SystemParameters as IReAnalyze;
            if(reAnalyze != null)
                this.OnReanalyseStop(false);
        }

        private void OnReAnalysePaused(object sender, EventArgs e)
        {
            IReAnalyze reAnalyze = ((IAnalysisInternal)Analysis).SystemParameters as IReAnalyze;
            if (reAnalyze != null)
            {
                // A Paused value of true halts reanalysis as paused; false resumes the current
                // ReanalyseWhat selection.
                if (reAnalyze.Paused.Value)
                {
                    this.OnReanalyseStop(true);
                }
                else
                {
                    this.OnReAnalysisActive(reAnalyze.ReanalyseWhat.Value, false);
                }
            }
        }

        private void OnReAnalyseSelectedChanged(object sender, EventArgs e)
        {
            // Any change to the acquisition or frame range passes the new range to the data
            // machines through SetReanalysisRecordSetInformation.
            this.RefreshReanalysisRecordsetRange(((IAnalysisInternal)Analysis).SystemParameters as IReAnalyze);
        }

        private void OnReAnalyseWhat(object sender, EventArgs e)
        {
            // A new selection stops any reanalysis in progress, and not as a pause.
            OnReanalyseStop(false);
        }
        
        private void OnRefreshHardwareSettingsChanged(object sender, EventArgs e)
        {
            // Only acts while not running; it impersonates a parameter change but leaves
            // scheduling of the rerun to the notification path.
            if (!this.RunRcvFlag)
            {
                this.ImpersonateParameterChangeNotify();
            }
        }

        #endregion

        #region State Methods
        /// <summary>
        /// State machine exit
        /// </summary>
        protected override void MeasExit()
        {
            lock (m_measurementsToBeRemoved.SyncRoot)
            {
            }

            // Every measurement is disposed, and exceptions are swallowed so that one failing
            // Dispose doesn't keep the others from being disposed or base.MeasExit from running.
            lock (((ICollection)m_measurements).SyncRoot)
            {
                foreach (KeyValuePair<string, MeasurementInfo> pair in m_measurements)
                {
                    try
                    {
                        pair.Value.Measurement.Dispose();
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }

            base.MeasExit();
        }

        /// <summary>
        /// State machine entry in Dispatch state
        /// </summary>
        protected override void MeasDispatch()
        {
            // After the base dispatch, and whenever acquisition is stopped or the run state has
            // just changed, this stops the sources (aborting when AbortFlag is set), moves the
            // measurements into the stopped state once, and pushes the reanalysis and pause flags
            // to every measurement.
            base.MeasDispatch();

            // Informing Measurement of entering/exiting stopped state
            if (!this.RunRcvFlag
                || this.RunChangedFlag)
            {
                SourcesStop(this.AbortFlag);
                InformMeasurementsEnteringStoppedState();
                MeasurementsReanalysis(ReAnalysisActiveFlag, ReanalysePauseFlag);
            }
        }

        /// <summary>
        /// State machine entry in Setup state
        /// </summary>
        protected override ControlStateMachine.ControlAnState MeasSetup()
        {
            // Sources begin changing settings before the try, and the finally ends it, so every
            // begin is matched even on the early return to Dispatch or an exception.
            SourcesBeginChangingSettings(false);

            try
            {
                // Removals come first so that a removed measurement can't be activated or made
                // primary. Activation precedes the primary change, so a measurement added with
                // makePrimary is already activated when SetPrimaryMeas runs. Data source rewiring
                // comes last so that it sees the final set of measurements.
                RemoveMeasurements();

                ActivateAddedMeasurements();

                MakePrimaryMeasurement();

                ChangeDataSourceConnections();

                // Any one of these conditions stops the sources and goes back to Dispatch without
                // setting up measurements. For example, an enabled analysis with one source but no
                // measurements stops here.
                if (!this.Enabled ||
                    this.SuspendFlag ||
                    this.NumberOfConnectedAcqSources == 0 ||
                    this.NumberOfMeasurements == 0 ||
                    !this.ReadyForSetupFlag ||
                    this.ExitRcvFlag)
                {
                    SourcesStop(false);

                    return ControlStateMachine.ControlAnState.Dispatch;
                }

                // enteredRunning is true only on the first Setup pass after the stopped state,
                // because InformMeasurementsLeavingStoppedState returns true only when it clears
                // m_inStoppedState.
                bool enteredRunning = false;
                if (RunRcvFlag)
                    enteredRunning = InformMeasurementsLeavingStoppedState();

                MeasurementsReanalysis(ReAnalysisActiveFlag, ReanalysePauseFlag);

                // Measurement setup runs only when a setup parameter changed, acquisition just
                // started or reanalysis is active. Both passes share one ISDB transaction.
                if (SetupParameterHasChanged ||
                    enteredRunning ||
                    ReAnalysisActiveFlag)
                {
                    using (ISDB.BeginTransaction())
                    {
                        this.MeasurementsSetup();
                        this.MeasurementsSetupComplete();
                    }
                }

                // The primary's acquisition count drives the multiple-acquisitions status. For
                // example, 4 needed sets it to true and 1 sets it to false. The preceding
                // SourceMultipleAcquisitionsEnd(true) call happens on every pass that has a
                // primary.
                if (m_primaryMeasurement != null)
                {
                    ((IAnalysis) m_analysis).SystemParameters.StatusManager.SourceMultipleAcquisitionsEnd(true);
                    int numAcqNeeded = m_primaryMeasurement.Measurement.NumberAcquisitionsNeeded;
                    ((IAnalysis) m_analysis).SystemParameters.StatusManager.SourceMultipleAcquisitions = numAcqNeeded > 1;
                }

                // Scope and spectrogram need to setup their multiacq source status parameters
                // before their trigger parameters can come up with values
                InformSystemOfNewPrimaryMeasurement();
                // Tells every analysis data machine to set up its multiple-acquisition status,
                // after the system has learned about any new primary.
                SetupMultiAcqStatus();
            }
            finally
            {
                this.SourcesEndChangingSettings();
            }

            // Sources start only after their settings have finished changing in the finally block.
            // ResumeFlag tells them to resume from a suspend instead of starting fresh.
            if (RunRcvFlag)
                SourcesRun(ResumeFlag);

            return ControlStateMachine.ControlAnState.Setup;
        }

        /// <summary>
        /// State machine entry in Wait Sources Stopped state
        /// </summary>
        protected override ControlStateMachine.ControlAnState MeasWaitSourcesStopped()
        {
            // While the system is stopping, the stop is reissued and the machine stays in this
            // state until no source reports Running. Otherwise it goes straight back to Dispatch.
            if (IsSystemStopping)
            {
                if (SourcesStopped)
                {
                    return ControlStateMachine.ControlAnState.Dispatch;
                }
                else
                {
                    this.SourcesStop(this.AbortFlag);
                    return ControlStateMachine.ControlAnState.WaitSourcesStopped;
                }
            }
            else
            {
                return ControlStateMachine.ControlAnState.Dispatch;
            }
        }

        /// <summary>
        /// Control State Machine override to check for Run-Rcv or Reanalysis state changes.
        /// </summary>
        /// <param name="enteringState">State being entered</param>
        /// <param name="prevState">Previous state</param>
        protected override void MeasOnEnterState(StateMachineBase.AnState enteringState, 
            StateMachineBase.AnState prevState)
        {
            // On entering Dispatch, the state pushed to every source is Disabled while running,
            // Active while stopped and reanalysing, and Enabled while stopped and idle.
            base.MeasOnEnterState(enteringState, prevState);

            switch ((ControlStateMachine.ControlAnState)enteringState)
            {
                case ControlStateMachine.ControlAnState.Dispatch:
                    ReanalysisState rState = ReanalysisState.Disabled;
                    if (!this.RunRcvFlag)
                    {
                        if (this.ReAnalysisActiveFlag)
                            rState = ReanalysisState.Active;
                        else
                            rState = ReanalysisState.Enabled;
                    }
                    SourcesReanalysis(rState);

                    // Cleared on each entry to Dispatch, so AutoReanalysisClient reads as valid
                    // until a new setup change records a client type.
                    m_reanalysisClientType = null;

                    // When stopped, with reanalysis neither paused nor active, the pause flag is
                    // cleared and the Stop parameter is set, unless Dispatch was entered straight
                    // from Run.
                    if (!this.RunRcvFlag
                        && m_reanalysis != null
                        && !m_reanalysis.Paused.Value
                        && !this.ReAnalysisActiveFlag)
                    {
                        this.ReanalysePauseFlag = false;

                        // Reanalysis is stopped unless the previous state was running.
                        if ((ControlStateMachine.ControlAnState)prevState != ControlStateMachine.ControlAnState.Run)
                            m_reanalysis.Stop.Value = true;
                    }
                    break;

                case ControlStateMachine.ControlAnState.WaitSourcesStopped:
                    // The stop is issued on entry as well, so sources get the request before the
                    // first MeasWaitSourcesStopped poll.
                    if (IsSystemStopping)
                        this.SourcesStop(this.AbortFlag);
                    break;
            }
        }

        /// <summary>
        /// Control State Machine override to check for Run-Rcv or Reanalysis state changes.
        /// </summary>
        /// <param name="exitingState">State being exited</param>
        /// <param name="nextState">State being entered</param>
        protected override void MeasOnExitState(StateMachineBase.AnState exitingState, 
            StateMachineBase.AnState nextState)
        {
            // On leaving Dispatch, an active reanalysis takes precedence over running: Active,
            // else Disabled when running, else Enabled.
            base.MeasOnExitState(exitingState, nextState);

            switch ((ControlStateMachine.ControlAnState)exitingState)
            {
                case ControlStateMachine.ControlAnState.Dispatch:
                    ReanalysisState rState;
                    if (this.ReAnalysisActiveFlag)
                        rState = ReanalysisState.Active;
                    else if (this.RunRcvFlag)
                        rState = ReanalysisState.Disabled;
                    else 
                        rState = ReanalysisState.Enabled;

                    SourcesReanalysis(rState);

                    break;
            }
        }
        #endregion

        /// <summary>
        /// Get the time context for a result
        /// </summary>
        /// <param name="id">result id</param>
        /// <returns>correct time context to use; null if the id supplied is not associated
        /// with any known measurement.</returns>
        public ITimeContext GetTimeContext(int id)
        {
            // Maps the result ID to a data stream type and instance through the configuration,
            // then returns the data machine serving that stream. The result is null when none
            // exists.
            string subtype;
            int instance;
            m_analysisConfig.GetDataStreamInformation(id, out subtype, out instance);
            return this.GetDataMachine(subtype, instance);
        }
        #region Helper methods/properties used in derived classes

        /// <summary>
        /// Indicates whether reanalysis is permissible at this time.
        /// </summary>
        public override bool ReAnalysisEnabledFlag
        {
            get
            {
                // True only when no connected source is running and the last setup change did not
                // come from a PI client. With no sources, only the client check applies.
                return this.SourcesStopped
                    && this.AutoReanalysisClient;
            }
        }

        #region Derived Protected Fields

        /// <summary>
        /// Protected property for settings version.
        /// </summary>
        protected int SettingsVersion
        {
            // Derived classes read and write this directly; -1 means no settings version has been
            // recorded.
            get
            {
                return m_settingsVersion;
            }
            set
            {
                m_settingsVersion = value;
            }
        }

        /// <summary>
        /// Protected property for measurement info collection.
        /// </summary>
        protected Dictionary<string, MeasurementInfo> MeasurementCollection
        {
            // Exposes the live dictionary; iteration here always holds its ICollection.SyncRoot,
            // and derived code follows the same rule.
            get
            {
                return m_measurements;
            }
        }

        /// <summary>
        /// Provides access to the IAnalysis object.
        /// </summary>
        public IAnalysisInternal Analysis
        {
            get
            {
                return m_analysis;
            }
        }

        /// <summary>
        /// Exposes the current primary measurement, which may be null if no measurements exist.
        /// </summary>
        public IMeasurement PrimaryMeasurement
        {
            get
            {
                // Null when no primary has been set or the primary was removed.
                if (m_primaryMeasurement != null)
                {
                    return m_primaryMeasurement.Measurement;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Stop the reception
        /// </summary>
        protected void Stop()
        {
            // The flag is cleared before Run/Stop is written, and the sources stop without
            // aborting.
            this.RunRcvFlag = false;
            this.RunStopParameter.Value = false;

            SourcesStop(false);
        }

        #endregion

        #region Private Helper methods/properties

        /// <summary>
        /// Returns the version stored on the matching SourceInfo, or -1 when the source isn't
        /// connected.
        /// </summary>
        private int GetSettingsVersion(IAcquisitionSource acqSource)
        {
            int settingVersion = -1;

            lock (((ICollection)m_sources).SyncRoot)
            {
                if (m_sources.ContainsKey(acqSource.ID))
                    settingVersion = ((SourceInfo)m_sources[acqSource.ID]).SettingsVersion;
            }

            return settingVersion;
        }

        /// <summary>
        /// Method to return data machine associated with specified data source.
        /// </summary>
        /// <param name="dataSource">Data source to find/create the data machine for</param>
        /// <returns>Data machine</returns>
        private AnalysisDataStateMachine GetDataMachine(IDataSource dataSource, bool create)
        {
            // Looks for a data machine bound to this exact data source object. When none exists
            // and create is true, it builds one for the stream index from the configuration and
            // the results parameter at that index, registers it, and points the analysis timing at
            // the new data source. With create false, a missing machine gives null.
            AnalysisDataStateMachine dataMachine = null;

            // Look for existing machine
            foreach (DataMachinesInfo machineInfo in this.DataMachines)
            {
                AnalysisDataStateMachine machine = machineInfo.Machine as AnalysisDataStateMachine;
                if (machine != null && machine.DataSource == dataSource)
                {
                    dataMachine = machine;
                    break;
                }
            }

            if (dataMachine == null)
            {
                if (create)
                {
                    // None found, so create one
                    int dataSourceIndex =
                        m_analysisConfig.GetDataStreamIndexForDataSource(dataSource.Info.SourceType,
                        dataSource.InstanceNumber);

                    IResultsCollectionParameter resultsParameter = m_analysis.SystemParameters.ResultsConsumedParameters[dataSourceIndex];

                    // GetSourceSettings returns null when the data source's parent isn't
                    // connected, and the machine is then initialized with null settings.
                    dataMachine = CreateDataMachine(dataSource, GetSourceSettings(dataSource), 
                        dataSourceIndex, resultsParameter);

                    // Add it to internal array
                    AddDataMachine(dataMachine);
                    // The analysis settings (timing) follow the data source of the new machine.
                    ((IAnalysisParametersInternal)m_analysis.SystemParameters).SetDataSource(dataSource);
                }
            }

            return dataMachine;
        }

        /// <summary>
        /// Method to return data machine associated with specified data source.
        /// </summary>
        /// <param name="dataSource">Data source to find/create the data machine for</param>
        /// <returns>Data machine</returns>
        private AnalysisDataStateMachine GetDataMachine(string dataSourceType, int dataSourceInstance)
        {
            // Looks up a machine by data source type and instance and never creates one; returns
            // null when none matches.
            AnalysisDataStateMachine dataMachine = null;

            // Look for existing machine
            foreach (DataMachinesInfo machineInfo in this.DataMachines)
            {
                AnalysisDataStateMachine machine = machineInfo.Machine as AnalysisDataStateMachine;
                if (machine != null && machine.DataSource.Info.SourceType == dataSourceType && machine.DataSource.InstanceNumber == dataSourceInstance)
                {
                    dataMachine = machine;
                    break;
                }
            }

            return dataMachine;
        }

        /// <summary>
        /// Property indicating the number of measurements.
        /// </summary>
        private int NumberOfMeasurements
        {
            get
            {
                int count = 0;

                // Read under the same lock that guards additions and removals, so the count is
                // consistent with them.
                lock (((ICollection)m_measurements).SyncRoot)
                {
                    count = m_measurements.Count;
                }

                return count;
            }
        }

        /// <summary>
        /// Property indicating the number of connected acq sources.
        /// </summary>
        private int NumberOfConnectedAcqSources
        {
            get
            {
                int count = 0;

                // The connected-source count shares lock(this) with its increment and decrement.
                lock (this)
                {
                    count = m_numConnectedSources;
                }

                return count;
            }
        }

        /// <summary>
        /// Method to increment the source connected count.
        /// </summary>
        private void IncrementNumberOfConnectedAcqSources()
        {
            lock (this)
            {
                m_numConnectedSources++;
            }
        }

        /// <summary>
        /// Method to decrement the source connected count.
        /// </summary>
        private void DecrementNumberOfConnectedAcqSources()
        {
            lock (this)
            {
                m_numConnectedSources--;
            }
        }

        /// <summary>
        /// Property indicating the number of measurement to be removed.
        /// </summary>
        private int NumberOfMeasurementsToBeRemoved
        {
            get
            {
                int count = 0;

                // Counts queued removals; ReadyForSetup treats any pending removal as work for
                // Setup.
                lock (m_measurementsToBeRemoved.SyncRoot)
                {
                    count = m_measurementsToBeRemoved.Count;
                }

                return count;
            }
        }

        /// <summary>
        /// Returns false while a pending removal has the request's identifier. An identifier that
        /// was never queued, including one removed at once before activation, reads as removed.
        /// </summary>
        private bool IsMeasurementRemoved(MeasurementAddRemoveRequest requested)
        {
            bool removed = true;

            lock (m_measurementsToBeRemoved.SyncRoot)
            {
                string measId = MeasurementViewParser.MeasurementIdentifier(requested.MeasurementView);
                foreach (MeasurementToBeRemoved measInfo in m_measurementsToBeRemoved)
                {
                    if(measInfo.MeasInfo.MeasurementId == measId)
                    {
                        removed = false;
                        break;
                    }
                }
            }

            return removed;
        }

        #endregion

        #region Event Handlers

        private delegate IMeasurementInternal AddMeasurementDelegate(IMeasurementInternal measurement, 
            AddRemoveMeasurement addDelegate, bool makePrimary, bool defaulting);

        /// <summary>
        /// Runs on the state machine thread. A null measurement returns null, and a known
        /// identifier returns null without calling addDelegate. Otherwise the caller's delegate is
        /// told first, then the measurement is queued for activation and a rerun is scheduled.
        /// </summary>
        private IMeasurementInternal OnAddMeasurement(IMeasurementInternal measurement,
            AddRemoveMeasurement addDelegate, bool makePrimary, bool defaulting)
        {
            IMeasurementInternal addedMeasurement = measurement;

            try
            {
                if (measurement == null)
                    return addedMeasurement;

                lock (((ICollection)m_measurements).SyncRoot)
                {
                    if (m_measurements.ContainsKey(measurement.Type.MeasurementIdentifier))
                        return null;
                }

                if (addDelegate != null)
                    addDelegate(m_analysis.ID, measurement, defaulting);

                OnAddMeasurementHelper(measurement, makePrimary);

                // Queuing the measurement makes NumberOfMeasurements non-zero, so the ready flag
                // is recomputed before the rerun is requested.
                this.ReadyForSetupFlag = this.ReadyForSetup();
                this.ImpersonateParameterChangeNotify();
                this.ScheduleRerunStateMachine();
            }
            catch (System.Exception e)
            {
                // Any failure is fired as a fatal error and gives null, so AddMeasurement won't
                // wait for activation.
                new Error(e, (int)LancerPIErrors.FatalError, s_errorMessage).Fire(this.Analysis.ID);
                addedMeasurement = null;
            }
            return addedMeasurement;
        }

        private delegate IMeasurementInternal RemoveMeasurementDelegate(MeasurementAddRemoveRequest request, 
            AddRemoveMeasurement removeDelegate);

        /// <summary>
        /// Runs on the state machine thread. The measurement leaves m_measurements at once. If it
        /// was never activated, it is also dropped from the activation queue and handed to
        /// removeDelegate now. If it was activated, it is deactivated and queued for
        /// RemoveMeasurements to finish in the next Setup pass.
        /// </summary>
        private IMeasurementInternal OnRemoveMeasurement(MeasurementAddRemoveRequest request, AddRemoveMeasurement removeDelegate)
        {
            IMeasurementInternal measurement = null;

            try
            {
                MeasurementInfo measInfo = null;

                if (request == null)
                    return measurement;

                // The identifier is parsed from the request's measurement view; the same parsing
                // is used by IsMeasurementRemoved.
                string measId = MeasurementViewParser.MeasurementIdentifier(request.MeasurementView);
                lock (((ICollection)m_measurements).SyncRoot)
                {
                    if (m_measurements.ContainsKey(measId))
                    {
                        MeasurementInfo foundInfo = (MeasurementInfo)m_measurements[measId];
                        if (foundInfo != null)
                        {
                            m_measurements.Remove(measId);
                            measurement = foundInfo.Measurement;

                            if (!foundInfo.MeasurementActivated)
                            {
                                if (m_measurementsToBeActivated.Contains(foundInfo))
                                {
                                    m_measurementsToBeActivated.Remove(foundInfo);
                                }
                                removeDelegate(m_analysis.ID, foundInfo.Measurement, request.Defaulting);
                            }
                            else
                            {
                                // Clearing the activated flag right away keeps MeasurementsSetup,
                                // SetupComplete and source connection from reaching it before
                                // removal completes.
                                foundInfo.MeasurementActivated = false;
                                measInfo = foundInfo;
                                // The data machines are told to deactivate the measurement and
                                // stop while the dictionary lock is still held.
                                SendDeactivateMeasurementToDataMachines(foundInfo.Measurement);
                            }
                        }
                    }
                }

                if (measInfo != null)
                {
                    lock (m_measurementsToBeRemoved.SyncRoot)
                    {
                        // The pending entry keeps the remove delegate and defaulting flag for
                        // RemoveMeasurementHelper. For example, removing the last measurement with
                        // no sources leaves counts 0 and 0 but one pending removal, so
                        // ReadyForSetup stays true.
                        m_measurementsToBeRemoved.Add(
                            new MeasurementToBeRemoved(measInfo, removeDelegate, request.Defaulting));
                        this.ReadyForSetupFlag = this.ReadyForSetup();
                        this.ImpersonateParameterChangeNotify();
                        this.ScheduleRerunStateMachine();
                    }
                }
            }
            catch (System.Exception e)
            {
                new Error(e, (int)LancerPIErrors.FatalError, s_errorMessage).Fire(this.Analysis.ID);
                measurement = null;
            }
            return measurement;
        }

        private delegate void SourceDelegate(IAcquisitionSourceInternal acqSrc, bool otherSource);
        /// <summary>
        /// Runs on the state machine thread. A null source is ignored, and so is an ID that is
        /// already connected.
        /// </summary>
        private void OnConnectSource(IAcquisitionSourceInternal acqSrc, bool otherSource)
        {
            if (acqSrc == null)
                return;

            try
            {
                bool contains = false;
                lock (((ICollection)m_sources).SyncRoot)
                {
                    contains = m_sources.ContainsKey(acqSrc.ID);
                }

                if (!contains)
                {
                    // The source registers the analysis, and its RunStopped event is hooked before
                    // the SourceInfo exists; OnSourceStop ignores stop events for sources not yet
                    // in the map.
                    acqSrc.RegisterAnalysis(m_analysis);
                    acqSrc.RunStopped += new EventHandler(OnSourceRunStopped);

                    IncrementNumberOfConnectedAcqSources();

                    // The settings object is the one the source keeps for this analysis ID, and
                    // otherSource records which public entry point connected it.
                    SourceInfo srcInfo = new SourceInfo(acqSrc, 
                        acqSrc.GetSourceSettingsObject(m_analysis.ID), 
                        otherSource);

                    lock (((ICollection)m_sources).SyncRoot)
                    {
                        m_sources.Add(acqSrc.ID, srcInfo);
                    }

                    this.ConnectingToSource(srcInfo);

                    // Only activated measurements receive the source now; measurements still
                    // waiting are connected when ActivateAddedMeasurements runs.
                    ConnectAcqSourceToMeasurements(srcInfo);

                    // Makes the next Setup pass rebuild the mapping between measurements and data
                    // sources for the new source.
                    AcqSourceConnected = true;

                    this.ReadyForSetupFlag = this.ReadyForSetup();
                    this.ImpersonateParameterChangeNotify();
                    this.ScheduleRerunStateMachine();
                }
            }
            catch (System.Exception e)
            {
                new Error(e, (int)LancerPIErrors.FatalError, s_errorMessage).Fire(this.Analysis.ID);
            }
        }

        private void OnDisconnectSource(IAcquisitionSourceInternal acqSrc, bool otherSource)
        {
            try
            {
                if (acqSrc == null)
                    return;

                SourceInfo srcInfo = null;
                lock (((ICollection)m_sources).SyncRoot)
                {
                    if (m_sources.ContainsKey(acqSrc.ID))
                    {
                        srcInfo = (SourceInfo)m_sources[acqSrc.ID];
                    }
                }

                if (srcInfo != null)
                {
                    // The source leaves the map before the disconnect steps, so they no longer
                    // find it among the connected sources.
                    lock (((ICollection)m_sources).SyncRoot)
                    {
                        m_sources.Remove(srcInfo.AcqSource.ID);
                    }

                    // Every measurement is disconnected, including ones queued for removal, before
                    // the derived hook and the data machine removal run.
                    DisconnectAcqSourceFromMeasurements(srcInfo);
                    this.DisconnectingFromSource(srcInfo);

                    //Disconnect from data source objects
                    DisconnectFromDataSources(srcInfo);

                    acqSrc.RunStopped -= new EventHandler(OnSourceRunStopped);

                    DecrementNumberOfConnectedAcqSources();

                    // Tell source we are finished with it
                    acqSrc.UnRegisterAnalysis(m_analysis.ID);

                    this.ReadyForSetupFlag = this.ReadyForSetup();
                    this.ImpersonateParameterChangeNotify();
                    this.ScheduleRerunStateMachine();
                }
            }
            catch (System.Exception e)
            {
                new Error(e, (int)LancerPIErrors.FatalError, s_errorMessage).Fire(this.Analysis.ID);
            }
        }

        private delegate bool SetPrimaryMeasurementDelegate(string measurementIdentifier);

        /// <summary>
        /// Runs on the state machine thread. A null identifier returns false. An unknown identifier
        /// also returns false, but String.Empty is queued in its place.
        /// </summary>
        private bool OnSetPrimaryMeasurement(string measurementIdentifier)
        {
            bool valid;

            if (measurementIdentifier == null)
                return false;

            try
            {
                valid = false;

                lock (((ICollection)m_measurements).SyncRoot)
                {
                    valid = m_measurements.ContainsKey(measurementIdentifier);
                    if (!valid)
                        measurementIdentifier = String.Empty;
                }

                // priChange is true when there is no current primary or the identifier differs
                // from it.
                bool priChange = m_primaryMeasurement == null
                    || measurementIdentifier != m_primaryMeasurement.MeasurementId;

                // A new request also replaces a different pending one. For example, with primary
                // "A" and "B" pending, asking for "A" queues "A" again. Asking for "A" with
                // nothing pending does nothing.
                if (priChange
                    || (m_measToBeMadePrimary != null
                        && measurementIdentifier != m_measToBeMadePrimary))
                {
                    m_measToBeMadePrimary = measurementIdentifier;

                    this.ImpersonateParameterChangeNotify();
                    this.ScheduleRerunStateMachine();
                }
            }
            catch (System.Exception e)
            {
                new Error(e, (int)LancerPIErrors.FatalError, s_errorMessage).Fire(this.Analysis.ID);
                valid = false;
            }
            return valid;
        }

        private void OnSetupChangedSetupAndReanalysis(object sender, EventArgs e)
        {
            // Measurements raise this on the thread that changed their settings: set the flags on this machine's thread.
            if (Thread.CurrentThread != StateMachineThread)
            {
                this.BlindInvoke(new EventHandler(OnSetupChangedSetupAndReanalysis), new object[] { sender, e });
                return;
            }
            // The client type is reset first, so a notification without a ClientContext leaves it
            // null, and AutoReanalysisClient treats that as valid.
            this.m_reanalysisClientType = null;

            // Reanalysis only if analysis notification
            // and not from VI, SCPI or any special client type
            // post client driven controls.  This avoids reanalysis if
            // the change was caused by an client that isn't a panel
            // client.
            ClientNotifyArgs args = e as ClientNotifyArgs;
            if (args != null)
            {
                ClientContext client = args.OriginatingClientID as ClientContext;
                if (client != null)
                {
                    this.m_reanalysisClientType = client.TypeOfClient;
                }
            }

            // Always requests reanalysis of the current selection, whatever client type was
            // recorded.
            this.OnReAnalysisActive(ReanalysisSelection.Current, true);
        }

        private void OnMeasurementSetupChanged(object sender, EventArgs e)
        {
            if (Thread.CurrentThread != StateMachineThread)
            {
                this.BlindInvoke(new EventHandler(OnMeasurementSetupChanged), new object[] { sender, e });
                return;
            }
            // The abort flag defaults to true and is replaced only by the AbortMeasurements value
            // of a SetupChangedArgs carried in the notification.
            bool abortMeas = false;

            // RS 8.7, SetupChanged was sent from Analysis, reanalysis new config is disabled
            abortMeas = true;
            
            // RS 8.7, the parameter changed notification will be conditional
            ClientNotifyArgs cna = e as ClientNotifyArgs;
            ClientContext client = null;
            if (cna != null)
            {
                SetupChangedArgs args = cna.Argument as SetupChangedArgs;
                if (args != null)
                {
                    abortMeas = args.AbortMeasurements;
                }
                client = cna.OriginatingClientID as ClientContext;
            }
            // The change is reported as a setup change with that abort flag, tagged with the
            // originating client, which is null when the arguments carried none.
            ImpersonateParameterChangeNotify(true, abortMeas, client);
        }

        private void OnMeasurementDataSourcesUsedChanged(object sender, EventArgs e)
        {
            // Only measurement senders count. The flag makes ChangeDataSourceConnections rebuild
            // all data source mappings on the next Setup pass.
            IMeasurementInternal meas = sender as IMeasurementInternal;
            if (meas != null)
            {
                this.MeasurementDataSourcesUsedChanged = true;
                this.ImpersonateParameterChangeNotify();
                this.ScheduleRerunStateMachine();
            }
        }

        #endregion

        #region Helper methods

        private void ConnectAcqSourceToMeasurements(SourceInfo srcInfo)
        {
            // Source types not listed in the configuration are never connected. Measurements that
            // aren't activated are skipped here and get the source when they are activated.
            lock (((ICollection)m_measurements).SyncRoot)
            {
                if (ConnectThisAcqSourceToMeasurements(srcInfo))
                {
                    foreach (KeyValuePair<string, MeasurementInfo> pair in m_measurements)
                    {
                        if (pair.Value.MeasurementActivated)
                        {
                            this.ConnectAcqSourceToMeasurement(pair.Value, srcInfo, srcInfo.Settings);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Connects every configured source to a single measurement, but only once that measurement
        /// is activated.
        /// </summary>
        private void ConnectAcqSourcesToMeasurement(MeasurementInfo measInfo)
        {
            lock (((ICollection)m_sources).SyncRoot)
            {
                foreach (KeyValuePair<Identifier, SourceInfo> pair in m_sources)
                {
                    if (pair.Value != null)
                    {
                        if (this.ConnectThisAcqSourceToMeasurements(pair.Value) && measInfo.MeasurementActivated)
                            this.ConnectAcqSourceToMeasurement(measInfo, pair.Value, pair.Value.Settings);
                    }
                }
            }
        }

        /// <summary>
        /// Measurements queued for removal are no longer in m_measurements but still hold their
        /// sources, so they are disconnected as well.
        /// </summary>
        private void DisconnectAcqSourceFromMeasurements(SourceInfo srcInfo)
        {
            lock (((ICollection)m_measurements).SyncRoot)
            {
                foreach (KeyValuePair<string, MeasurementInfo> pair in m_measurements)
                {
                    this.DisconnectAcqSourceFromMeasurement(pair.Value, srcInfo);
                }
            }

            lock (m_measurementsToBeRemoved.SyncRoot)
            {
                foreach (MeasurementToBeRemoved measurementToRemove in m_measurementsToBeRemoved)
                {
                    MeasurementInfo measInfo = measurementToRemove.MeasInfo;
                    if (measInfo != null)
                    {
                        this.DisconnectAcqSourceFromMeasurement(measInfo, srcInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the connect paths, this disconnects every connected source without checking its
        /// type against the configuration.
        /// </summary>
        private void DisconnectAcqSourcesFromMeasurement(MeasurementInfo measInfo)
        {
            lock (((ICollection)m_sources).SyncRoot)
            {
                foreach (KeyValuePair<Identifier, SourceInfo> pair in m_sources)
                {
                    if (pair.Value != null)
                    {
                        this.DisconnectAcqSourceFromMeasurement(measInfo, pair.Value);
                    }
                }
            }
        }

        private void UpdateDataSourcesForMeasurements()
        {
            // Rebuilds the data source mapping for every measurement in the dictionary, under the
            // dictionary lock.
            lock (((ICollection)m_measurements).SyncRoot)
            {
                foreach (KeyValuePair<string, MeasurementInfo> pair in m_measurements)
                {
                    ConnectDataSourcesToMeasurement(pair.Value.Measurement);
                }
            }
        }

        /// <summary>
        /// The measurement is registered both with the data machine and with the analysis system
        /// parameters.
        /// </summary>
        private void ConnectMeasurementToDataStream(AnalysisDataStateMachine dataMachine, IMeasurementInternal measurement)
        {
            dataMachine.AddMeasurement(measurement);
            ((IAnalysisParametersInternal)m_analysis.SystemParameters).AddMeasurement(measurement);
        }

        /// <summary>
        /// Returns true while the machine still serves other measurements. A null machine also
        /// returns false, and callers then treat it as obsolete.
        /// </summary>
        private bool DisconnectMeasurementFromDataStream(AnalysisDataStateMachine dataMachine, 
            IMeasurementInternal measurement)
        {
            bool measurementsStillExist = false;

            if (dataMachine != null)
            {
                dataMachine.RemoveMeasurement(measurement);
                ((IAnalysisParametersInternal)m_analysis.SystemParameters).RemoveMeasurement(measurement);
                measurementsStillExist = (dataMachine.NumberMeasurements != 0);
            }

            return measurementsStillExist;
        }

        /// <summary>
        /// For each data source the configuration maps to the measurement, a machine is found or
        /// created when the measurement uses that source. When it doesn't, the measurement is
        /// detached from any existing machine, and a machine left with no measurements is removed.
        /// </summary>
        private void ConnectDataSourcesToMeasurement(IMeasurementInternal measurement)
        {
            ArrayList dataSources = GetDataSourcesForMeasurement(measurement);

            foreach (IDataSource dataSource in dataSources)
            {
                bool connectIfMeasurementUsesIt = MeasurementUsingDataSource(dataSource, measurement);
                AnalysisDataStateMachine dataMachine = GetDataMachine(dataSource, connectIfMeasurementUsesIt);

                if (dataMachine != null)
                {
                    if (connectIfMeasurementUsesIt)
                        ConnectMeasurementToDataStream(dataMachine, measurement);
                    else
                    {
                        // This may remove the machine.
                        if (!DisconnectMeasurementFromDataStream(dataMachine, measurement))
                            RemoveDataMachine(dataMachine);
                    }
                }
            }
        }

        /// <summary>
        /// Matches on data source type and instance number; a null measurement or a null
        /// DataSourcesUsed list gives false.
        /// </summary>
        private bool MeasurementUsingDataSource(IDataSource dataSource, IMeasurementInternal measurement)
        {
            bool usesDataSource = false;

            if (measurement != null && measurement.DataSourcesUsed != null)
            {
                foreach (DataSourceInstance sourceInstance in measurement.DataSourcesUsed)
                {
                    if (sourceInstance.DataSourceType == dataSource.Info.SourceType &&
                        sourceInstance.Instance == dataSource.InstanceNumber)
                    {
                        usesDataSource = true;
                        break;
                    }
                }
            }

            return usesDataSource;
        }

        /// <summary>
        /// Removes the measurement from every data machine. Machines left empty are collected first
        /// and removed after the loop, so DataMachines isn't changed while it is being enumerated.
        /// </summary>
        private void DisconnectDataSourcesFromMeasurement(MeasurementInfo measInfo)
        {
            ArrayList obsoleteMachines = null;

            foreach (DataMachinesInfo dataMachine in DataMachines)
            {
                if (!DisconnectMeasurementFromDataStream(dataMachine.Machine as AnalysisDataStateMachine, measInfo.Measurement))
                {
                    if (obsoleteMachines == null)
                        obsoleteMachines = new ArrayList();

                    obsoleteMachines.Add(dataMachine.Machine);
                }
            }

            // This may remove the machine.
            if (obsoleteMachines != null)
            {
                foreach (AnalysisDataStateMachine machine in obsoleteMachines)
                    RemoveDataMachine(machine);
            }
        }

        /// <summary>
        /// Checks every instance the source supports for each data source type. For example,
        /// MaxInstances 2 checks instances 0 and 1 and removes any machine found.
        /// </summary>
        private void DisconnectFromDataSources(SourceInfo srcToBeRemoved)
        {
            foreach (IDataSourceInformation dataSourceInfo in srcToBeRemoved.AcqSource.Info.SupportedDataSources)
            {
                for (int i = 0; i < dataSourceInfo.MaxInstances; i++)
                {
                    AnalysisDataStateMachine dataMachine = GetDataMachine(dataSourceInfo.SourceType, i);
                    if (dataMachine != null)
                        RemoveDataMachine(dataMachine);
                }
            }
        }

        /// <summary>
        /// Every analysis data machine is told to deactivate the measurement and stop, including
        /// machines not serving it.
        /// </summary>
        private void SendDeactivateMeasurementToDataMachines(IMeasurementInternal measurement)
        {
            foreach (DataMachinesInfo dataMachine in DataMachines)
            {
                AnalysisDataStateMachine analysisDataSM = dataMachine.Machine as AnalysisDataStateMachine;
                if (analysisDataSM != null)
                {
                    analysisDataSM.DeactivateMeasurementAndStop(measurement);
                }
            }
        }

        /// <summary>
        /// A source that isn't connected is ignored.
        /// </summary>
        private void SetSourceSettingsVersion(IAcquisitionSourceInternal src, int settingsVersion)
        {
            SourceInfo si = GetSourceInfo(src);
            if (si != null)
                si.SettingsVersion = settingsVersion;
        }

        /// <summary>
        /// Made internal to allow for data machines to access this method
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        internal int GetSourceSettingsVersion(IAcquisitionSourceInternal src)
        {
            // Called by data machines; returns -1 when the source isn't connected.
            int settingsVersion = -1;

            SourceInfo si = GetSourceInfo(src);
            if (si != null)
                settingsVersion = si.SettingsVersion;

            return settingsVersion;
        }

        /// <summary>
        /// Returns the per-analysis settings of the data source's parent acquisition source, or
        /// null when that source isn't connected.
        /// </summary>
        private ISourceSettings GetSourceSettings(IDataSource dataSource)
        {
            ISourceSettings settings = null;

            if (m_sources.ContainsKey(dataSource.ParentSource.ID))
            {
                SourceInfo info = (SourceInfo)m_sources[dataSource.ParentSource.ID];
                settings = info.Settings;
            }

            return settings;
        }

        /// <summary>
        /// Method to instruct all connected sources to start running.
        /// </summary>
        /// <param name="resume">Used to indicate the specified acq source is running and
        /// has been suspended.  Now the source needs to be told to resume.</param>
        private void SourcesRun(bool resume)
        {
            // Sources with no data machine are sent a stop that isn't required, instead of a run.
            // A source that refuses such a stop is marked as running.
            lock (((ICollection)m_sources).SyncRoot)
            {
                foreach (KeyValuePair<Identifier, SourceInfo> pair in m_sources)
                {
                    // If acq source has no data machine in system, then it gets stopped.
                    if (this.NumberDataMachinesForSource(pair.Value) == 0)
                    {
                        this.SourceStop(pair.Value, false, false);
                    }
                    else
                    {
                        SourceRun(pair.Value, resume);
                    }
                }
            }
        }

        /// <summary>
        /// Method to instruct all connected sources to stop running.
        /// </summary>
        private void SourcesStop(bool abort)
        {
            // Every connected source gets a required stop, aborting when abort is true.
            lock (((ICollection)m_sources).SyncRoot)
            {
                foreach (KeyValuePair<Identifier, SourceInfo> pair in m_sources)
                {
                    SourceStop(pair.Value, abort, true);
                }
            }
        }

        /// <summary>
        /// True when no connected source reports Running, which includes the case of no sources at
        /// all.
        /// </summary>
        private bool SourcesStopped
        {
            get
            {
                bool stopped = true;

                lock (((ICollection)m_sources).SyncRoot)
                {
                    foreach (KeyValuePair<Identifier, SourceInfo> pair in m_sources)
                    {
                        if (pair.Value.AcqSource.Running)
                        {
                            stopped = false;
                            break;
                        }
                    }
                }

                return stopped;
            }
        }

        private void SourceRun(SourceInfo srcInfo, bool resume)
        {
            //the acquisition source can return false.
            srcInfo.Running = srcInfo.AcqSource.Run(this.m_analysis.ID, resume);
        }

        private void SourceStop(SourceInfo srcInfo, bool abort, bool required)
        {
            bool stopped = srcInfo.AcqSource.Stop(this.m_analysis.ID, abort, required);
            // A source that was not required to stop and did not stop keeps running.
            if (!required && !stopped)
                srcInfo.Running = true;
        }

        /// <summary>
        /// Called from OnSourceStop after a source reports that it stopped; a null source is
        /// ignored.
        /// </summary>
        private void SourceStopped(SourceInfo info)
        {
            if (info == null)
                return;

            info.Running = false;
        }

        /// <summary>
        /// Method to instruct all connected sources to start changing 
        /// their settings.
        /// </summary>
        public bool SourcesBeginChangingSettings(bool force)
        {
            // Every connected source begins changing settings, and the method returns true
            // regardless; MeasSetup pairs it with SourcesEndChangingSettings.
            lock (((ICollection)m_sources).SyncRoot)
            {
                // Attempt to begin changing settings of all the sources.
                foreach (KeyValuePair<Identifier, SourceInfo> pair in m_sources)
                {
                    pair.Value.CallBeginChangingSettings();
                }
            }
            return true;
        }

        /// <summary>
        /// Method to instruct all the sources to end changing
        /// their settings if they need to.
        /// </summary>
        public void SourcesEndChangingSettings()
        {
            lock (((ICollection)m_sources).SyncRoot)
            {
                // Attempt to End changing settings of all the sources.
                foreach (KeyValuePair<Identifier, SourceInfo> pair in m_sources)
                {
                    pair.Value.EndChangingSettings();
                }
            }
        }

        /// <summary>
        /// Writes the reanalysis state into each connected source's settings parameter.
        /// </summary>
        private void SourcesReanalysis(ReanalysisState reanalysis)
        {
            lock (((ICollection)m_sources).SyncRoot)
            {
                foreach (KeyValuePair<Identifier, SourceInfo> pair in m_sources)
                {
                    pair.Value.Settings.Reanalysis.Value = reanalysis;
                }
            }
        }

        /// <summary>
        /// Every measurement, activated or not, gets the reanalysis and pause flags.
        /// </summary>
        private void MeasurementsReanalysis(bool reanalysis, bool reanalysisPaused)
        {
            lock (((ICollection)m_measurements).SyncRoot)
            {
                foreach (KeyValuePair<string, MeasurementInfo> pair in m_measurements)
                {
                    pair.Value.Measurement.SetReanalyzing(reanalysis, reanalysisPaused);
                }
            }
        }

        private SourceInfo GetSourceInfo(IAcquisitionSourceInternal src)
        {
            SourceInfo info = null;

            lock (((ICollection)m_sources).SyncRoot)
            {
                if (m_sources.ContainsKey(src.ID))
                    info = (SourceInfo)m_sources[src.ID];
            }

            return info;
        }

        /// <summary>
        /// Resolves the identifier under the dictionary lock: a known one becomes the primary, and
        /// anything else clears it. The Primary flags are then switched outside the lock, the old
        /// flag first. After that the derived hook and every analysis data machine learn of the new
        /// primary, which may be null.
        /// </summary>
        private void SetPrimaryMeas(string measurementIdentifier)
        {
            MeasurementInfo oldPrimaryMeas = null;
            IMeasurementInternal primaryMeas;

            lock (((ICollection)m_measurements).SyncRoot)
            {
                oldPrimaryMeas = m_primaryMeasurement;
                if (m_measurements.ContainsKey(measurementIdentifier))
                {
                    m_primaryMeasurementId = measurementIdentifier;
                    m_primaryMeasurement = (MeasurementInfo)m_measurements[m_primaryMeasurementId];
                    primaryMeas = m_primaryMeasurement.Measurement;
                }
                else
                {
                    m_primaryMeasurementId = String.Empty;
                    m_primaryMeasurement = null;
                    primaryMeas = null;
                }
            }

            // Set the primary status on the new primary measurement
            // and remove the primary status from any previous primary status
            // outside of the constraints of ISDB.
            // as part of the measurement setup management at the higher level, an ISDB
            // transaction is needed.
            if (oldPrimaryMeas != null && oldPrimaryMeas.Measurement != null)
                oldPrimaryMeas.Measurement.Primary = false;
            if (primaryMeas != null)
                primaryMeas.Primary = true;

            SetPrimaryMeas(primaryMeas);

            foreach (DataMachinesInfo machineInfo in DataMachines)
            {
                AnalysisDataStateMachine machine = machineInfo.Machine as AnalysisDataStateMachine;
                if (machine != null)
                {
                    machine.SetPrimaryMeasurement(primaryMeas);
                }
            }
        }

        /// <summary>
        /// Runs on the state machine thread at the start of Setup. For each queued measurement it
        /// sets activated first, so the connection helpers see it, then wires sources and data
        /// sources and calls ActivationComplete. MeasurementActivationComplete is set last, so a
        /// waiting AddMeasurement returns only after all of this.
        /// </summary>
        private void ActivateAddedMeasurements()
        {
            foreach (MeasurementInfo measInfo in m_measurementsToBeActivated)
            {
                // Activate the Measurement
                measInfo.MeasurementActivated = true;

                // Tell the measurement which acq sources it is attached to
                ConnectAcqSourcesToMeasurement(measInfo);

                ConnectDataSourcesToMeasurement(measInfo.Measurement);

                this.ReadyForSetupFlag = this.ReadyForSetup();

                // The stop state passed in is true while not running, so the measurement starts
                // consistent with the current run state.
                measInfo.Measurement.InitializeStopState(!this.RunRcvFlag);

                measInfo.Measurement.ActivationComplete();
                measInfo.MeasurementActivationComplete = true;
            }

            m_measurementsToBeActivated.Clear();
            m_measurementsActivated.Set();
        }

        /// <summary>
        /// Completes every queued removal, then clears the list and signals the event that
        /// RemoveMeasurement waits on. The lock is held throughout, so IsMeasurementRemoved sees
        /// either the whole batch pending or none of it.
        /// </summary>
        private void RemoveMeasurements()
        {
            lock (m_measurementsToBeRemoved.SyncRoot)
            {
                foreach (MeasurementToBeRemoved measEntry in m_measurementsToBeRemoved)
                {
                    MeasurementInfo measInfo = measEntry.MeasInfo;
                    if (measInfo != null)
                    {
                        RemoveMeasurementHelper(measInfo, measEntry.RemoveDelegate,
                            measEntry.Defaulting);
                    }
                }
                m_measurementsToBeRemoved.Clear();
                m_measurementsRemoved.Set();
            }
        }

        /// <summary>
        /// Applies the pending primary request, if any, and marks the change so
        /// InformSystemOfNewPrimaryMeasurement reports it later in the same Setup pass.
        /// </summary>
        private void MakePrimaryMeasurement()
        {
            if (m_measToBeMadePrimary != null)
            {
                this.m_primaryMeasurementChanged = true;
                SetPrimaryMeas(m_measToBeMadePrimary);
                m_measToBeMadePrimary = null;
            }
        }

        /// <summary>
        /// Reports the primary, or null when there is none, to the system parameters once per
        /// change. It is skipped when they don't implement IAnalysisParametersInternal.
        /// </summary>
        private void InformSystemOfNewPrimaryMeasurement()
        {
            if (m_primaryMeasurementChanged)
            {
                IAnalysisParametersInternal sysParams = m_analysis.SystemParameters as IAnalysisParametersInternal;
                if (sysParams != null)
                {
                    IMeasurementInternal primMeasurement = m_primaryMeasurement != null ? m_primaryMeasurement.Measurement : null;
                    sysParams.PrimaryMeasurementChanged(primMeasurement);
                }

                m_primaryMeasurementChanged = false;
            }
        }

        /// <summary>
        /// Runs after the system has learned of the new primary, so each data machine sets up its
        /// multiple-acquisition status against it.
        /// </summary>
        private void SetupMultiAcqStatus()
        {
            foreach (DataMachinesInfo machineInfo in this.DataMachines)
            {
                AnalysisDataStateMachine machine = machineInfo.Machine as AnalysisDataStateMachine;
                if (machine != null)
                {
                    machine.SourceMultipleAcquisitionStatus(true);
                }
            }
        }

        /// <summary>
        /// Rebuilds the data source mappings only when a measurement changed the sources it uses or
        /// a source was connected, then clears both flags.
        /// </summary>
        private void ChangeDataSourceConnections()
        {
            if (this.MeasurementDataSourcesUsedChanged || AcqSourceConnected)
            {
                // Map measurements to data sources
                UpdateDataSourcesForMeasurements();

                MeasurementDataSourcesUsedChanged = false;
                AcqSourceConnected = false;
            }
        }
        #endregion

        /// <summary>
        /// Subscribes to notifications only after the base thread has started. If subscribing
        /// throws, the analysis thread is closed and false is returned.
        /// </summary>
        protected override bool InitializeThread()
        {
            bool newInit = false;
            if (base.InitializeThread())
            {
                try
                {
                    ConnectIsdbNotify();

                    newInit = true;
                }
                catch (System.Exception e)
                {
                    new Error(e, (int)LancerPIErrors.FatalError);
                    this.CloseAnalysisThread();
                }
            }

            return newInit;
        }
        /// <summary>
        /// The base thread closes first, and then the subscriptions are released and the ISDB
        /// unregisters.
        /// </summary>
        protected override void CloseAnalysisThread()
        {
            base.CloseAnalysisThread();
            DisconnectIsdbNotify();
        }

        /// <summary>
        /// The database must register for notifies before the handlers are added. Initialize on the
        /// helper is called after all additions.
        /// </summary>
        private void ConnectIsdbNotify()
        {
            m_isdb.RegisterForNotifies();

            this.m_analysisIsdbNotify.Add(this.ISDB, "BeginNotifies",
                new EventHandler(OnBeginNotifies), false);
            this.m_analysisIsdbNotify.Add(this.ISDB, "EndNotifies",
                new EventHandler(OnEndNotifies), false);
            this.m_analysisIsdbNotify.Add(this.RunStopParameter, 
                new EventHandler(OnRunStopValueChanged), true);
            this.m_analysisIsdbNotify.Add(this.SuspendParameter, 
                new EventHandler(OnSuspendValueChanged), true);
            this.m_analysisIsdbNotify.Add(this.ResumeParameter, 
                new EventHandler(OnResumeValueChanged), true);
            this.m_analysisIsdbNotify.Add(this.AbortParameter, 
                new EventHandler(OnAbortValueChanged), true);
            this.m_analysisIsdbNotify.Add(this.SingleShotParameter,
                new EventHandler(OnSingleShotValueChanged), true);
            this.m_analysisIsdbNotify.Add(this.RefreshHardwareSettingsParameter,
                new EventHandler(OnRefreshHardwareSettingsChanged), false);

            // The reanalysis subscriptions are made only when the system parameters implement
            // IReAnalyze; the four range parameters share one handler.
            IReAnalyze reAnalyze = m_analysis.SystemParameters as IReAnalyze;
            if (reAnalyze != null)
            {
                this.m_analysisIsdbNotify.Add(reAnalyze.Start, new EventHandler(OnReAnalyseStart), false);
                this.m_analysisIsdbNotify.Add(reAnalyze.Stop, new EventHandler(OnReAnalyseStop), false);
                this.m_analysisIsdbNotify.Add(reAnalyze.Paused, new EventHandler(OnReAnalysePaused), true);
                this.m_analysisIsdbNotify.Add(reAnalyze.AcquisitionStart, new EventHandler(OnReAnalyseSelectedChanged), false);
                this.m_analysisIsdbNotify.Add(reAnalyze.AcquisitionStop, new EventHandler(OnReAnalyseSelectedChanged), false);
                this.m_analysisIsdbNotify.Add(reAnalyze.FrameStart, new EventHandler(OnReAnalyseSelectedChanged), false);
                this.m_analysisIsdbNotify.Add(reAnalyze.FrameStop, new EventHandler(OnReAnalyseSelectedChanged), true);
                this.m_analysisIsdbNotify.Add(reAnalyze.ReanalyseWhat, new EventHandler(OnReAnalyseWhat), true);
            }

            this.m_analysisIsdbNotify.Initialize();
        }

        private void DisconnectIsdbNotify()
        {
            this.m_analysisIsdbNotify.Dispose();
            this.ISDB.UnregisterForNotifies();
        }

        /// <summary>
        /// True when there is any pending removal, any connected source or any measurement; for
        /// example, one source and no measurements gives true.
        /// </summary>
        private bool ReadyForSetup()
        {
            return (this.NumberOfMeasurementsToBeRemoved != 0
                || this.NumberOfConnectedAcqSources != 0
                || this.NumberOfMeasurements != 0);
        }

        /// <summary>
        /// Acts only on the transition into the stopped state. Each activated measurement is told,
        /// and exceptions are swallowed so every measurement gets the call before m_inStoppedState
        /// is set.
        /// </summary>
        private void InformMeasurementsEnteringStoppedState()
        {
            lock (((ICollection)m_measurements).SyncRoot)
            {
                if (!m_inStoppedState)
                {
                    foreach (KeyValuePair<string, MeasurementInfo> pair in m_measurements)
                    {
                        if (pair.Value.MeasurementActivated)
                        {
                            try
                            {
                                pair.Value.Measurement.EnteringStoppedState();
                            }
                            catch
                            {
                            }
                        }
                    }
                    m_inStoppedState = true;
                }
            }
        }

        /// <summary>
        /// Mirrors InformMeasurementsEnteringStoppedState and passes ResumeFlag to each activated
        /// measurement. It returns true only when it performed the transition, which MeasSetup uses
        /// to force measurement setup.
        /// </summary>
        private bool InformMeasurementsLeavingStoppedState()
        {
            bool exitedStoppedState = false;

            lock (((ICollection)m_measurements).SyncRoot)
            {
                if (m_inStoppedState)
                {
                    exitedStoppedState = true;

                    foreach (KeyValuePair<string, MeasurementInfo> pair in m_measurements)
                    {
                        if (pair.Value.MeasurementActivated)
                        {
                            try
                            {
                                pair.Value.Measurement.LeavingStoppedState(this.ResumeFlag);
                            }
                            catch
                            {
                            }
                        }
                    }
                    m_inStoppedState = false;
                }
            }

            return exitedStoppedState;
        }

        /// <summary>
        /// With no configuration every source is connected; otherwise the source type must appear
        /// in AcqSourceTypes.
        /// </summary>
        private bool ConnectThisAcqSourceToMeasurements(SourceInfo srcInfo)
        {
            bool connect = true;

            if (m_analysisConfig != null)
            {
                connect = false;
                foreach (string source in m_analysisConfig.AcqSourceTypes)
                {
                    if (srcInfo.AcqSource.Info.SourceType == source)
                    {
                        connect = true;
                        break;
                    }
                }
            }

            return connect;
        }

        /// <summary>
        /// For each stream index the configuration gives for the measurement, it collects the data
        /// source object from every connected source that supports that type with a high enough
        /// instance count. For example, instance 1 with MaxInstances 1 is skipped.
        /// </summary>
        private ArrayList GetDataSourcesForMeasurement(IMeasurementInternal measurement)
        {
            ArrayList dsList = new ArrayList();
            int[] indices = m_analysisConfig.GetDataStreamIndicesForMeasurement(measurement.Type.MeasurementIdentifier);

            foreach (int index in indices)
            {
                string subtype;
                int instance;
                if (m_analysisConfig.GetDataStreamInformation(index, out subtype, out instance))
                {
                    foreach (KeyValuePair<Identifier, SourceInfo> pair in m_sources)
                    {
                        foreach (IDataSourceInformation dsInfo in pair.Value.AcqSource.Info.SupportedDataSources)
                        {
                            if (subtype == dsInfo.SourceType && instance < dsInfo.MaxInstances)
                            {
                                IDataSource ds = pair.Value.AcqSource.GetDataSourceObject(subtype, instance);
                                if (ds != null)
                                    dsList.Add(ds);
                            }
                        }
                    }
                }
            }

            return dsList;
        }

        private delegate void SrcEventDel(object sender, EventArgs e);

        /// <summary>
        /// Sources raise RunStopped on their own thread; the handler is posted to the state machine
        /// thread.
        /// </summary>
        private void OnSourceRunStopped(object sender, EventArgs e)
        {
            this.BlindInvoke(m_srcStoppedDelegate, new object[] { sender, e });
        }

        /// <summary>
        /// Stop events from sources not in the map are ignored. If one of this analysis's data
        /// machines uses the source and the stop was requested internally, the analysis stops
        /// itself. In every case the source is marked stopped, the derived hook runs and the state
        /// machine runs again.
        /// </summary>
        private void OnSourceStop(object sender, EventArgs e)
        {
            SourceInfo sourceInfo = null;
            IAcquisitionSourceInternal acqSource = sender as IAcquisitionSourceInternal;

            // Find our source info
            sourceInfo = this.GetSourceInfo(acqSource);

            if (sourceInfo == null)
                return;

            // Find any of our machines using this source
            bool foundDataMachine = false;
            foreach (DataMachinesInfo dmInfo in this.DataMachines)
            {
                AnalysisDataStateMachine dataMachine = dmInfo.Machine as AnalysisDataStateMachine;
                if (dataMachine != null)
                {
                    if (dataMachine.DataSource.ParentSource == sourceInfo.AcqSource)
                    {
                        foundDataMachine = true;
                        break;
                    }
                }
            }

            if (foundDataMachine)
            {
                AcquisitionSourceStopEventArgs stopArgs = e as AcquisitionSourceStopEventArgs;
                if (stopArgs != null)
                {
                    if (stopArgs.InternallyRequestedStop)
                    {
                        this.StopOurself();
                    }
                }
            }

            this.SourceStopped(sourceInfo);
            this.SourceStopEvent(sender, e);

            this.RunStateMachine();
        }

        /// <summary>
        /// A source's internal settings change is treated as a parameter change, and the state
        /// machine reruns to apply it.
        /// </summary>
        private void OnSourceInternalSettingsChanged(object sender, EventArgs e)
        {
            this.ImpersonateParameterChangeNotify();
            this.ScheduleRerunStateMachine();
        }

        /// <summary>
        /// Thread-safe view of m_updateDataSourcesToMeasurements, because the measurement's event
        /// may fire off the state machine thread.
        /// </summary>
        private bool MeasurementDataSourcesUsedChanged
        {
            get
            {
                return this.ThreadSafeGet(ref m_updateDataSourcesToMeasurements);
            }

            set
            {
                this.ThreadSafeSet(ref m_updateDataSourcesToMeasurements, value);
            }
        }

        /// <summary>
        /// Thread-safe flag set by OnConnectSource and cleared by ChangeDataSourceConnections.
        /// </summary>
        private bool AcqSourceConnected
        {
            get
            {
                return this.ThreadSafeGet(ref m_acqSourceConnected);
            }

            set
            {
                this.ThreadSafeSet(ref m_acqSourceConnected, value);
            }
        }

        /// <summary>
        /// Method returns the number of data machines that are connected
        /// to the specified acquisition source object.
        /// </summary>
        /// <param name="acqSource">Acq source of interest.</param>
        /// <returns>Number of data machines.</returns>
        private int NumberDataMachinesForSource(SourceInfo acqSource)
        {
            // Counts the analysis data machines whose data source belongs to this acquisition
            // source; SourcesRun stops sources for which the count is 0.
            int number = 0;

            foreach (DataMachinesInfo machineInfo in this.DataMachines)
            {
                AnalysisDataStateMachine machine = machineInfo.Machine as AnalysisDataStateMachine;
                if (machine != null)
                {
                    if (machine.DataSource.ParentSource == acqSource.AcqSource)
                    {
                        number++;
                    }
                }
            }

            return number;
        }

        /// <summary>
        /// Determines the validity of recordset search/auto client.
        /// </summary>
        private bool AutoReanalysisClient
        {
            // False only when the recorded client type is PI; null or any other type counts as
            // valid.
            get
            {
                bool valid = true;

                if (this.m_reanalysisClientType != null)
                {
                    switch (this.m_reanalysisClientType.Value)
                    {
                        case ClientType.PI:
                            valid = false;
                            break;
                        default:
                            break;

                    }
                }

                return valid;
            }
        }

        /// <summary>
        /// Uses the notification argument as a bool when present, otherwise the sender parameter's
        /// current value.
        /// </summary>
        private bool GetBoolNotifyValue(object sender, EventArgs e)
        {
            bool value;

            ClientNotifyArgs cna = e as ClientNotifyArgs;
            if (cna != null && cna.Argument != null)
            {
                value = (bool)cna.Argument;
            }
            else
            {
                value = (sender as IBooleanParameter).Value;
            }

            return value;
        }

        private void RefreshReanalysisRecordsetRange(IReAnalyze reAnalyze)
        {
            // A null reanalysis interface is ignored.
            if (reAnalyze != null)
            {
                this.SetReanalysisRecordSetInformation(reAnalyze);
            }
        }

        #endregion
    }
}
