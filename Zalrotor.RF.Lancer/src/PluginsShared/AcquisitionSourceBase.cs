using System;
using System.Collections.Generic;
using System.Xml;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// An object to help build a status condition list of statuses for a given source
    /// </summary>
    public class SourceStatusConditionInformation
    {
        public Int32 StatusID;
        public string AdditionalMsg;
        /// <summary>
        /// The field is stored as given whatever DataCondition holds; only the consumers of the
        /// list decide whether to ignore it when DataCondition is true.
        /// </summary>
        public bool RetainForMultiAcq;                 // applies only if DataConditions == false
        public bool DataCondition;
        public SourceDestination? Destination;

        public SourceStatusConditionInformation(
            Int32 statusID,
            string additionalMsg,
            bool retainForMultiacq,
            bool dataCondition,
            SourceDestination? destination
        )
        {
            StatusID = statusID;
            AdditionalMsg = additionalMsg;
            RetainForMultiAcq = retainForMultiacq;
            DataCondition = dataCondition;
            Destination = destination;
        }
    }

    public class SourceStatusConditionInformationList: List<SourceStatusConditionInformation>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="list">optional list of conditions to initialize with (deep copied)</param>
        public SourceStatusConditionInformationList(List<SourceStatusConditionInformation> list)
            : base()
        {
            // A null list leaves the collection empty. Items go through StatusCondition rather
            // than AddRange, so new entries are built and duplicate StatusIDs in the input
            // collapse to the first one.
            if (list != null)
                foreach (SourceStatusConditionInformation item in list)
                    StatusCondition(item.StatusID, /* add */ true, item.AdditionalMsg, item.RetainForMultiAcq, item.DataCondition, item.Destination);
                        
        }
        /// <summary>
        /// Default constructor, use when there are no initial start-up conditions
        /// </summary>
        public SourceStatusConditionInformationList() : base()
        {
        }

        /// <summary>
        /// Add or remove status conditions to a source or machine
        /// </summary>
        /// <param name="errorNum">The condition to use</param>
        /// <param name="add">Add or remove condition</param>
        /// <param name="additionalMsg">Optional additional message to associate with the condition</param>
        /// <param name="retainForMultiAcq">If true, condition will carry over to next acqusition from control hardware.  Ignored if dataCondition = true.  When retainForMultiAcq is true, it makes
        /// no different if gloom is true or false</param>
        /// <param name="dataCondition">If true, condition will ONLY carry over into next data acquistion from hw (for iq blocks only right now.)  If false, retainForMultiAcq SHOULD also be set false.</param>
        /// <param name="destination">Destination to apply the condition to, null if it should not be a Source or Destination condition</param>
        public void StatusCondition(int errorNum, bool add, string additionalMsg, bool retainForMultiAcq, bool dataCondition, SourceDestination? destination)
        {
            // Adding an ID already present is a no-op and keeps the first message and flags; the
            // new message and flags are dropped, not merged.
            if (add)
            {
                // The error has not been added since the last invokation of StartAcquisition,
                // so go ahead and put the condition in the list.  Not adding it again is necessary since machines pull
                // the list from the datasource.
                if (!ContainsCondition(errorNum))
                    AddCondition(errorNum, additionalMsg, retainForMultiAcq, dataCondition, destination);
            }
            else
            {
                // Removing an ID that is absent does nothing, so remove calls need no guard from
                // the caller.
                if (ContainsCondition(errorNum))
                    RemoveCondition(errorNum);

            }
        }
        #region Support Functions

        /// <summary>
        /// Checks for the presence of a condition in the list
        /// </summary>
        /// <param name="conditionId">Condition to check for</param>
        private bool ContainsCondition(Int32 conditionId)
        {
            // Matching is by StatusID alone; message, flags and destination play no part in
            // identity.
            bool retVal = false;
            foreach (SourceStatusConditionInformation item in this)
            {
                if (item.StatusID == conditionId)
                {
                    retVal = true;
                    break;
                }
            }
            return retVal;
        }
        /// <summary>
        /// Adds a status condition
        /// </summary>
        /// <param name="errorNum">The condition to add</param>
        /// <param name="additionalMsg">Additional information about the condition being added</param>
        private void AddCondition(Int32 errorNum, string additionalMsg, bool retainForMultiAcq, bool dataCondition, SourceDestination? destination)
        {
            Add(new SourceStatusConditionInformation(errorNum, additionalMsg, retainForMultiAcq, dataCondition, destination));
        }

        /// <summary>
        /// Removes a Status Condition
        /// </summary>
        private bool RemoveCondition(Int32 conditionId)
        {
            // Only the first match is removed, which is enough because StatusCondition never lets
            // an ID appear twice.
            bool retVal = false;
            int index = -1;
            for (int i = 0; i < Count; i++)
            {
                SourceStatusConditionInformation item = this[i];
                if (item.StatusID == conditionId)
                {
                    index = i;
                    break;
                }
            }
            if (index >= 0)
            {
                RemoveAt(index);
                retVal = true;
            }
            return retVal;
        }

        #endregion
    }

    /// <summary>
    /// Abstract class capabable of being the base to all AcquisitionSource objects.
    /// </summary>
    public abstract class AcquisitionSourceBase : AcquisitionSourceStateMachine, IAcquisitionSourceInternal
    {
        /// <summary>
        /// Should be implemented in all data sources.
        /// </summary>
        /// <param name="type">Type of data source requested</param>
        /// <param name="index">Which data source can be returned</param>
        /// <returns>An object configured with feed pointers into the acquisition source</returns>
        public abstract IDataSource GetDataSourceObject(string type, int index);

        /// <summary>
        /// Information describing this acquisition source.
        /// </summary>
        public abstract IAcquisitionSourceInformation Info { get; }

        /// <summary>
        /// Creates the settings object for this acquisition source.
        /// </summary>
        public abstract ISourceSettings CreateSettings();

        /// <summary>
        /// Parameter controlling the synchronization of the data machines.
        /// </summary>
        protected abstract IBooleanParameter SyncDataMachinesParameter { get; }

        /// <summary>
        /// Parameter controlling whether actions are enabled.
        /// </summary>
        protected abstract IBooleanParameter EnableActionsParameter { get; }

        /// <summary>
        /// Default constructor for acquisition system interface.  Should be used by derived class
        /// construct.
        /// </summary>
        /// <param name="suspended">True if processing should not start while in constructor</param>
        /// <param name="startupConditions">optionally sets initial start up conditions (provides for proper order of initialization)</param>
        public AcquisitionSourceBase(bool suspended, List<SourceStatusConditionInformation> startupConditions)
            : base(suspended)
        {
            // The list is built from the start-up conditions in the constructor so they are in
            // place before any state-machine processing can report conditions.
            m_currentStatusConditions = new SourceStatusConditionInformationList(startupConditions);
        }

        /// <summary>
        /// Sets the identification for this source
        /// </summary>
        /// <param name="sourceId">Unique identifier for this source</param>
        public void SetIdentifier(Identifier sourceId)
        {
            m_id = sourceId;
        }

        #region IAcquisitionSourceInternal Members

        /// <summary>
        /// Performs the initialization of the acquisition source.
        /// </summary>
        void IAcquisitionSourceInternal.Initialize()
        {
            Initialize();
        }

        /// <summary>
        /// Initialize the acquisition source after spawning of new thread.
        /// </summary>
        /// <returns></returns>
        public override bool Initialize()
        {
            // Settings are created after the base initialization, so CreateSettings in a derived
            // class may rely on whatever base.Initialize sets up.
            bool retVal = base.Initialize();

            m_settings = CreateSettings();

            return retVal;
        }

        /// <summary>
        /// Should be implemented by the derived classes if interaction with the dispatcher hardware is required.
        /// This is only necessary if there is only one data source connected to a control object.  In the 
        /// event that more than one data source exists, then the control system has to be informed that
        /// it is not the primary data source
        /// </summary>
        /// <param name="control">True if this system has control, false if not.</param>
        public void SetControlHardware(bool control)
        {
            // Do nothing
        }

        /// <summary>
        /// Should be implemented by the derived classes to register an analysis object.
        /// </summary>
        /// <param name="analysis">Object to register</param>
        public virtual void RegisterAnalysis(IAnalysisInternal analysis)
        {
            // Only the first registration is kept; later calls are ignored until
            // UnRegisterAnalysis clears the slot, so one source serves one analysis at a time.
            if (m_analysis == null)
            {
                m_analysis = analysis;
            }
        }

        /// <summary>
        /// Should be implemented to unregister this acquisition source
        /// </summary>
        /// <param name="analysisId">Analysis object to unregister</param>
        public void UnRegisterAnalysis(Identifier analysisId)
        {
            // An identifier other than the registered one leaves the registration untouched.
            if (CheckRegistration(analysisId))
            {
                m_analysis = null;
            }
        }

        /// <summary>
        /// Should be implemented to provide information for this acquisition source.
        /// </summary>
        /// <param name="analysisId">Client of this request</param>
        /// <returns>Interface to match the client</returns>
        public ISourceSettings GetSourceSettingsObject(Identifier analysisId)
        {
            // Callers that are not the registered analysis get null, not an exception.
            ISourceSettings retVal = null;

            if (CheckRegistration(analysisId))
            {
                retVal = m_settings;
            }
            return retVal;
        }

        /// <summary>
        /// Should be implemented to determine if this acquisition source has control
        /// over the hardware or not.
        /// </summary>
        /// <returns>True if this source has control, this default implementation defaults to true.</returns>
        public bool GetControlHardware()
        {
            return true;
        }

        /// <summary>
        /// Should be implemented to allow the passed analysis object to save its state as desired.
        /// </summary>
        /// <param name="analysisId">Analysis object to allow save</param>
        /// <param name="writer">XML document writer instance</param>
        /// <param name="saveWhat">Guidelines to what should be included in the save</param>
        public virtual void Save(Identifier analysisId, XmlWriter writer, SaveSubset saveWhat)
        {
            // Settings that are not a Cell are never saved; the call then returns without writing
            // anything.
            Cell cell = m_settings as Cell;
            if (cell != null)
            {
                if (CheckRegistration(analysisId))
                {
                    // The archive is written inside an instrument-state-database transaction, so
                    // the cell tree does not change while it is serialized.
                    using (ITransaction t = ISDB.BeginTransaction())
                    {
                        CellArchive archiver = new CellArchive();
                        archiver.SaveCells(writer, cell, saveWhat);
                    }
                }
            }
        }

        /// <summary>
        /// Should be implemented to allow the passed analysis object to restore its state as desired.
        /// </summary>
        /// <param name="sourceType">Type of source that needs to be restored</param>
        /// <param name="analysisId">Analysis object to allow save</param>
        /// <param name="reader">XML document reader instance</param>
        /// <param name="restoreWhat">Optional subset of saved state to restore.</param>
        public virtual void Restore(string sourceType, Identifier analysisId, XmlReader reader, SaveSubset restoreWhat)
        {
            Cell cell = m_settings as Cell;
            if (cell != null)
            {
                // A saved state made for another source type is skipped, so one document can hold
                // settings for several kinds of source.
                if (CheckRegistration(analysisId) && sourceType == this.Info.SourceType)
                {
                    InternalRestore(cell, reader, restoreWhat);
                }
            }
        }

        /// <summary>
        /// Should be implemented to allow the passed analysis object to restore its state to defaults.
        /// </summary>
        /// <param name="analysisId">Analysis object to allow default reset</param>
        public virtual void Default(Identifier analysisId)
        {
            // A null reader with the Basic subset is what this class passes to CellArchive to mean
            // "reset to defaults".
            Restore(this.Info.SourceType, analysisId, null, SaveSubset.ApplicationSetup);
        }

        /// <summary>
        /// Should be implemented to allow the analysis object using a resource to run.
        /// </summary>
        /// <param name="id">Identifier of analysis object requesting the run</param>
        /// <param name="resume">True if this run is a resume type run</param>
        /// <returns>True if request accepted, false if rejected.</returns>
        public virtual bool Run(Identifier id, bool resume)
        {
            bool retVal = false;
            if (CheckRegistration(id))
            {
                // Resume is set before the run message is sent, so the state machine sees the new
                // mode when it acts on the message.
                Resume = resume;

                SendRunMessage(true, false);

                retVal = true;
                // The running flag is set here and cleared only in MeasStopped after a requested
                // stop has completed.
                m_acqSrcRunning = true;
            }

            return retVal;
        }

        /// <summary>
        /// Should be implemented to allow the analysis object using a resource to stoped normally.
        /// </summary>
        /// <param name="analysisId">Identifier of analysis object requesting the stop</param>
        /// <param name="abort">If true, the acquisition is to be aborted</param>
        /// <param name="required">If true, then the calling object wants to be notified
        /// when the source is actually really truely stopped.</param>
        public bool Stop(Identifier analysisId, bool abort, bool required)
        {
            bool retVal = false;
            if (CheckRegistration(analysisId))
            {
                // Stops requested by the analysis are marked external, which makes the RunStopped
                // event report a stop that was not normal.
                InternalStop(abort, required, true);

                retVal = true;
            }

            return retVal;
        }

        bool IAcquisitionSourceInternal.Running
        {
            get
            {
                return m_acqSrcRunning;
            }
        }

        /// <summary>
        /// Should be implemented to return a hardware identifier for the hardware being used by this acquisition source
        /// </summary>
        public string HardwareIdentifier
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Event used to signal that the run has started
        /// </summary>
        public event EventHandler RunStarted
        {
            add { m_running += value; }
            remove { m_running -= value; }
        }

        /// <summary>
        /// Event used to signal that the run has completed
        /// </summary>
        public event EventHandler RunStopped
        {
            add { m_stopped += value; }
            remove { m_stopped -= value; }
        }

        #endregion

        #region IAcquisitionSource implementation

        public Identifier ID { get { return m_id; } }

        public IAnalysisInternal Analysis
        {
            get { return m_analysis; }
        }

        public bool Stop(bool abort)
        {
            // A stop from the source itself counts as internal and always asks to be told when the
            // stop finishes.
            InternalStop(abort, true, false);
            return true;
        }

        public void StatusCondition(int errorNum, bool add, string additionalMsg, bool retainForMultiAcq)
        {
            StatusCondition(errorNum, add, additionalMsg, retainForMultiAcq, null);
        }

        public void StatusCondition(int errorNum, bool add, string additionalMsg, bool retainForMultiAcq, SourceDestination? destination)
        {
            // Source-level conditions are never data conditions; each one is stored here and also
            // forwarded to every data machine.
            m_currentStatusConditions.StatusCondition(errorNum, add, additionalMsg, retainForMultiAcq, false, destination);

            // pass along to children:

            CallOnAllDataMachines(m_addStatusConditionDelegate, errorNum, add, additionalMsg, retainForMultiAcq, destination);
        }

        public void StatusConditionForData(int errorNum, bool add, string additionalMsg)
        {
            // Data conditions are never retained across acquisitions and carry no destination.
            m_currentStatusConditions.StatusCondition(errorNum, add, additionalMsg, false, true, null); // false => don't retain for multiAcq; true => for data only

            CallOnAllDataMachines(m_addDataStatusConditionDelegate, errorNum, add, additionalMsg);
        }

        #endregion

        #region Support Functions

        /// <summary>
        /// Adds a status condition (should only be called when it's not already in the list)
        /// </summary>
        /// <param name="errorNum">The condition to add</param>
        protected void StatusCondition(int errorNum, bool add)
        {
            // Conditions added this way are retained for multiple acquisitions and have no message
            // or destination.
            StatusCondition(errorNum, add, null, true);
        }

        /// <summary>
        /// Called to see if caller is in fact the IAcquisitionSource that was registered.
        /// </summary>
        /// <param name="id">Identifier of the client</param>
        /// <returns>True if match, false otherwise</returns>
        protected bool CheckRegistration(Identifier id)
        {
            // A source with no registered analysis rejects every identifier.
            if (m_analysis != null && m_analysis.ID == id)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Called to actually do the restore of a settings portion of an object.
        /// </summary>
        /// <param name="restoreCell">Cell to search that has saved settings.</param>
        /// <param name="reader">XML Document object that has the settings information.</param>
        /// <param name="restoreWhat">Optional flag to restore a subset of settings.</param>
        protected void InternalRestore(Cell restoreCell, XmlReader reader, SaveSubset restoreWhat)
        {
            if (restoreCell != null)
            {
                using (ITransaction t = ISDB.BeginTransaction())
                {
                    // The restore is matched by the cell's own name, so a renamed settings cell no
                    // longer finds its saved state.
                    FindSpec find = new FindSpec(FindSpec.PathSeparator, restoreCell.Name);

                    CellArchive archiver = new CellArchive();
                    archiver.RestoreCell(reader, restoreCell, find, restoreWhat);
                    // Touch follows the restore so that listeners to the cell are told it has
                    // changed.
                    restoreCell.Touch();
                }
            }
        }

        #endregion

        #region Data Members

        private Identifier m_id;
        private IAnalysisInternal m_analysis;
        private InstrumentStateDatabase m_isdb;
        private bool m_resume;
        private bool m_stopRequired;
        private EventHandler m_running;
        private EventHandler m_stopped;
        private IsdbNotifyHelper m_parameterHelper = new IsdbNotifyHelper();
        private ISourceSettings m_settings;
        private bool m_internalStopRequested = false;
        private bool m_externalStopRequested = false;
        private bool m_acqSrcRunning = false;

        // Accumulate status conditions here for connecting to datasources for next acquisition, and to provide
        // startup information for the next acquisition
        protected SourceStatusConditionInformationList m_currentStatusConditions;
        private DataMachineInvokeDelegate m_addStatusConditionDelegate; // callback from contained machines, who do not derive from this class
        private DataMachineInvokeDelegate m_addDataStatusConditionDelegate; // callback from contained machines, who do not derive from this class

        /// <summary>
        /// Starts true so the first SetupHardware raises RunStarted; after that it is raised once
        /// per run, until MeasStopped sets the flag again.
        /// </summary>
        private bool m_stoppedEventFired = true;

        #endregion

        #region Protected Properties

        protected InstrumentStateDatabase ISDB
        {
            get
            {
                if (m_isdb == null)
                {
                    // Looked up lazily on first use; the value stays null if the system database
                    // is not an InstrumentStateDatabase.
                    m_isdb = RSASystem.System.ISDB as InstrumentStateDatabase;
                }
                return m_isdb;
            }
        }

        protected bool Resume
        {
            get { return m_resume; }
            set { m_resume = value; }
        }

        protected bool StopRequired
        {
            get { return m_stopRequired; }
            set { m_stopRequired = value; }
        }

        #endregion

        #region StateMachineBase Methods

        protected override StateMachineBase.AnState MeasInit()
        {
            StateMachineBase.AnState retVal = base.MeasInit();

            // The forwarding delegates are only created here, so StatusCondition calls made before
            // MeasInit pass null to CallOnAllDataMachines.
            m_addStatusConditionDelegate = new DataMachineInvokeDelegate(AddStatusConditionToChild);
            m_addDataStatusConditionDelegate = new DataMachineInvokeDelegate(AddDataStatusConditionToChild);

            return retVal;
        }

        #endregion

        #region Base Object Overrides

        public override void Dispose()
        {
            base.Dispose();
            m_parameterHelper.Dispose();
        }
        #endregion

        #region Lazy Evaluator overrides

        protected override void MeasOnEnterState(StateMachineBase.AnState enteringState, StateMachineBase.AnState prevState)
        {
            // The state machine's generic state is read as an AcquisitionSourceState through its
            // integer value, so the two enumerations must keep the same numbering.
            AcquisitionSourceState state = (AcquisitionSourceState)(int)enteringState;

            switch (state)
            {
                case AcquisitionSourceState.SetupHardware:
                    if (m_stoppedEventFired)
                    {
                        m_stoppedEventFired = false;
                        if (m_running != null)
                            m_running(this, EventArgs.Empty);
                    }
                    break;
            }
            base.MeasOnEnterState(enteringState, prevState);
        }

        protected override void MeasStopped()
        {
            base.MeasStopped();

            // A stop that nobody requested through Stop does not clear the running flag or raise
            // RunStopped.
            if (m_internalStopRequested || m_externalStopRequested)
            {
                m_acqSrcRunning = false;
                // The stop counts as normal only when the source alone asked for it; any request
                // from the analysis makes it abnormal.
                bool normalStop = m_internalStopRequested && !m_externalStopRequested;
                if (m_internalStopRequested)
                {
                    m_internalStopRequested = false;
                }

                if (m_externalStopRequested)
                {
                    m_externalStopRequested = false;
                }

                m_stoppedEventFired = true;
                if (m_stopped != null)
                {
                    m_stopped(this, new AcquisitionSourceStopEventArgs(normalStop));
                }
            }
        }

        protected override bool InitializeThread()
        {
            bool retVal = false;
            if (base.InitializeThread() == true)
            {
                try
                {
                    ConnectIsdbNotify();
                    retVal = true;
                }
                catch (Exception e)
                {
                    // On failure the error is reported, the thread is closed and false is
                    // returned, so the caller sees that thread initialization failed.
                    new Error(e, (int)LancerPIErrors.FatalError);

                    CloseAnalysisThread();
                }
            }
            return retVal;
        }

        protected override void CloseAnalysisThread()
        {
            base.CloseAnalysisThread();

            DisconnectIsdbNotify();
        }

        #endregion

        #region Support Functions

        /// <summary>
        /// This allows a class derived from this to override this method and have it called during
        /// parameter initialization.
        /// </summary>
        /// <param name="sender">Object sending the event.</param>
        /// <param name="e">Event Args, should be null</param>
        private void OnSyncDataValueChanged(object sender, EventArgs e)
        {
            bool val = SyncDataMachinesParameter != null ? SyncDataMachinesParameter.Value : false;

            OnSyncDataMachines(val);
        }

        /// <summary>
        /// This allows a class derived from this to override this method and have it called during
        /// parameter initialization.
        /// </summary>
        /// <param name="sender">Object sending the event.</param>
        /// <param name="e">Event Args, should be null</param>
        private void OnEnableActionsValueChanged(object sender, EventArgs e)
        {
            bool val = EnableActionsParameter != null ? EnableActionsParameter.Value : false;

            OnEnableActions(val);
        }

        /// <summary>
        /// Connects up the required isdb notification messages
        /// </summary>
        private void ConnectIsdbNotify()
        {
            ISDB.RegisterForNotifies();
            // The value-changed handlers are added before Initialize so they run once with the
            // starting values of the parameters.
            m_parameterHelper.Add(this.SyncDataMachinesParameter, OnSyncDataValueChanged, true);
            m_parameterHelper.Add(this.EnableActionsParameter, OnEnableActionsValueChanged, true);
            m_parameterHelper.Initialize();
        }

        /// <summary>
        /// Disconnects the isdb notification messages
        /// </summary>
        private void DisconnectIsdbNotify()
        {
            // The helper is disposed here and again in Dispose, so its Dispose is called twice
            // when both paths run.
            m_parameterHelper.Dispose();
            ISDB.UnregisterForNotifies();
        }

        // Passed along to children (Data sources and NR Block, if number of points is different).

        private void AddStatusConditionToChild(DataSourceStateMachine machine, params object[] args)
        {
            DataSourceBase dataSource = machine as DataSourceBase;
            if (dataSource != null)
            {
                // The order of the arguments must match the CallOnAllDataMachines call in
                // StatusCondition: id, add, message, retain, destination.
                int errorNum = (int)args[0];
                bool add = (bool)args[1];
                string additionalMsg = args[2] as string;
                bool retainForMultiAcq = (bool)args[3];
                // A nullable unboxing cast, so a null destination argument comes through as null.
                SourceDestination? destination = (SourceDestination?)args[4];

                dataSource.StatusCondition(errorNum, add, additionalMsg, retainForMultiAcq, destination);
            }
        }

        // Set on DataSources, which currently uses the info to clear gloom
        private void AddDataStatusConditionToChild(DataSourceStateMachine machine, params object[] args)
        {
            DataSourceBase dataSource = machine as DataSourceBase;
            if (dataSource != null)
            {
                int errorNum = (int)args[0];
                bool add = (bool)args[1];
                string additionalMsg = args[2] as string;

                dataSource.StatusConditionForData(errorNum, add, additionalMsg);
            }
        }

        private void InternalStop(bool abort, bool required, bool externalRequest)
        {
            // StopRequired is set before the run message is sent, so the stop handling sees it.
            StopRequired = required;

            if (externalRequest)
            {
                m_externalStopRequested = true;
            }
            else
            {
                m_internalStopRequested = true;
            }

            SendRunMessage(false, abort);
        }

        #endregion
    }
}
