/*
 * Adapts the measurement interface to a separate MeasurementImplementation object. Nearly every
 * override runs the base behaviour first, then forwards the call to the implementation, passing
 * this facade along. Processed data comes back through the public callbacks and is turned into
 * results by the subclass's ProcessResults. Until an implementation has been assigned and reports
 * Initialized, queries return fallback values (null, -1, 0.0 or NoResults) and commands reach only
 * the base class. The expected order is: assign Implementation, Initialize, Setup, then
 * ActivationComplete, which registers the facade with AddFacade after the pending registration
 * made on assignment.
 */
using System;
using System.Diagnostics;

using System.Xml;

using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public abstract class MeasurementFacade : MeasurementBase
    {
        /// <summary>
        /// Null until Implementation is set; forwarding goes through ImplementationAvailable, which
        /// also requires the implementation to report Initialized.
        /// </summary>
        MeasurementImplementation m_impl = null;
        /// <summary>
        /// Set by the first Setup call, even when no implementation exists, and never cleared in
        /// this class; exposed as Activated.
        /// </summary>
        bool m_setupCalled = false;
        ProcessDataResult m_lastResult;

        /// <summary>
        /// Subclass hook that receives the implementation's latest record or record-set result and
        /// returns what this facade reports.
        /// </summary>
        protected abstract ProcessDataResult ProcessResults(ProcessDataResult result);


        public MeasurementFacade(IRSASystem system) : base(system)
        {
            // No work will be done here - we do not have an implementation yet
        }
  
        public MeasurementImplementation Implementation
        {
            get { return m_impl; }
            // The value must be non-null because it is dereferenced at once. Each assignment
            // registers the facade as pending and subscribes an anonymous handler that relays the
            // implementation's setup-and-reanalysis change to OnSetupChangedSetupAndReanalysis.
            set
            {
                m_impl = value;

                // Add a ref to us in the impl for later reactivations (and to provide access to result from the stopped state)
                m_impl.PendingAddFacade(this);
                m_impl.SetupChangedSetupAndReanalysis += delegate { OnSetupChangedSetupAndReanalysis(); };
            }
        }

        public bool Activated
        {
            get { return m_setupCalled; }
        }

        public ProcessDataResult LastResult
        {
            get { return m_lastResult; }
            set { m_lastResult = value; }
        }


        #region IMeasurement Upcalls

        // Override data
        public override IAcquisitionDataProperties AcquisitionDataProperties
        {
            get { return ImplementationAvailable ? m_impl.AcquisitionDataProperties : null; }
        }
        /// <summary>
        /// Initializes the implementation only when it is not yet initialized, so a repeat call
        /// leaves it as is; the base runs afterwards in either case.
        /// </summary>
        public override void Initialize(IAnalysis analysis)
        {
            if (m_impl != null && !m_impl.Initialized)
                m_impl.Initialize(analysis);

            base.Initialize(analysis);
        }
        public override DataSourceInstance[] DataSourcesUsed
        {
            get { return ImplementationAvailable ? m_impl.Request_DataSourcesUsed : null; }
        }
        protected override void SubscribeDataSourcesUsedChangedEvent(EventHandler handler)
        {
            if (ImplementationAvailable)
                m_impl.Request_SubscribeDataSourcesUsedChangedEvent(this, handler);
        }
        protected override void UnsubscribeDataSourcesUsedChangedEvent(EventHandler handler)
        {
            if (ImplementationAvailable)
                m_impl.Request_UnsubscribeDataSourcesUsedChangedEvent(this, handler);
        }
        public sealed override int DataStreamIndex
        {
            get { return ImplementationAvailable ? m_impl.Request_DataStreamIndex : -1; }
            // Unlike the getter, the setter forwards whenever an implementation is assigned, even
            // before it is initialized; the getter returns -1 until it is available.
            set { if (m_impl != null) m_impl.Request_DataStreamIndex = value; }
        }
        public sealed override int NumberAcquisitionsNeeded
        {
            get { return ImplementationAvailable ? m_impl.Request_NumberAcquisitionsNeeded : -1; }
        }
        public override double AnalysisLength
        {
            get { return ImplementationAvailable ? m_impl.Request_AnalysisLength : -1.0; }
        }
        public override double MinimumAnalysisOffset
        {
            get { return ImplementationAvailable ? m_impl.Request_MinimumAnalysisOffset : 0.0; }
        }
        /// <summary>
        /// Base first, then implementation; RemoveSource, ClearResults, Abort and the stopped-state
        /// calls keep the same order.
        /// </summary>
        public override void AddSource(IAcquisitionSourceInternal source, ISourceSettings settings)
        {
            base.AddSource(source, settings); // handle our SourceProxy
            if (ImplementationAvailable)
                m_impl.Request_AddSource(this, source, settings);
        }
        public override void RemoveSource(IAcquisitionSourceInternal source)
        {
            base.RemoveSource(source);
            if (ImplementationAvailable)
                m_impl.Request_RemoveSource(this, source);
        }
        public override void Setup()
        {
            // Allow SourceProxy objects to calculate validity on source settings changes
            base.Setup();

            m_setupCalled = true;

            // Explicitly initialize because instrument state database may have changed
            if (ImplementationAvailable)
                m_impl.Request_Setup(this);
        }
        public override void ActivationComplete() // responsibility: pull asynchronous results if needed
        {
            // The return value of ProcessResults is discarded. The call only runs the subclass
            // hook over the implementation's most recent record result.
            base.ActivationComplete();
            if (ImplementationAvailable)
            {
                // Make sure the impl has a facade reference to process data
                m_impl.AddFacade(this);

                // Explicitly initialize because instrument state database may have changed
                m_impl.Request_ActivationComplete(this);
                ProcessResults(m_impl.ProcessRecordResult);
            }
        }
        /// <summary>
        /// With no implementation available, the record is treated as ending its set and yields
        /// NoResults; otherwise the implementation's answer is returned unchanged.
        /// </summary>
        public sealed override ProcessDataResult ProcessRecord(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singleShotMode, out bool lastInRecordSet)
        {
            if (ImplementationAvailable)
                return m_impl.Request_ProcessRecord(this, dataSourceType, dataSourceIndex, recordSets, recordInfo, singleShotMode, out lastInRecordSet);

            lastInRecordSet = true;
            return ProcessDataResult.NoResults;
        }
        public sealed override ProcessDataResult ProcessRecordSet(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordSetInfo)
        {
            if (ImplementationAvailable)
                return m_impl.Request_ProcessRecordSet(this, dataSourceType, dataSourceIndex, recordSets, recordSetInfo);

            return ProcessDataResult.NoResults;
        }
        protected sealed override ProcessDataResult InternalProcessRecord(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singleShot, bool recordSet, out bool lastInRecordSet)
        {
            lastInRecordSet = true;
            // This should never happen when we are fascading -- we always outsource the above two IMeasurement.Process*() methods
            return ProcessDataResult.NoResults; 
        }
        public override void SetupForNextMultiAcquisition()
        {
            if (ImplementationAvailable)
                m_impl.Request_SetupForNextMultiAcquisition(this);
        }
        public override void ClearResults()
        {
            base.ClearResults();
            if (ImplementationAvailable)
                m_impl.Request_ClearResults(this);
        }
        public override void Abort()
        {
            base.Abort();
            if (ImplementationAvailable)
                m_impl.Request_Abort(this);
        }
        public override void EnteringStoppedState()
        {
            base.EnteringStoppedState();
            if (ImplementationAvailable)
                m_impl.Request_EnteringStoppedState(this);
        }
        public override void LeavingStoppedState(bool resuming)
        {
            base.LeavingStoppedState(resuming);
            if (ImplementationAvailable)
                m_impl.Request_LeavingStoppedState(this, resuming);
        }
        public override Type[] SupportedSourcesSettings
        {
            get { return ImplementationAvailable ? m_impl.SupportedSourcesSettings : null; }
        }
        public override void Save(XmlWriter writer, SaveSubset saveWhat)
        {
            base.Save(writer, saveWhat);

            // The implementation writes its state only when saveWhat contains at least one
            // AllPersistent bit; other subsets save the base state alone.
            if (ImplementationAvailable && (saveWhat & SaveSubset.AllPersistent) != 0)
                m_impl.Save(writer, saveWhat);
        }
        #endregion

        #region Callbacks

        // Our own
        public virtual ProcessDataResult ProcessRecordCallback(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singleShotMode, out bool lastInRecordSet) // not protected -- we want to access it from impl but do not want to override
        {
            // The incoming arguments are ignored. Both outputs come from what the implementation
            // stored for its latest record, and Implementation must be non-null here because it is
            // not checked.
            lastInRecordSet = Implementation.LastInRecordSet;
            return this.ProcessResults(Implementation.ProcessRecordResult);
        }

        public virtual ProcessDataResult ProcessRecordSetCallback(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordSetInfo) // not protected -- we want to access it from impl but do not want to override
        {
            // Same as the record callback, but over the implementation's stored record-set result.
            return this.ProcessResults(Implementation.ProcessRecordSetResult);
        }

        #endregion

        
        #region Miscellaneous

        // Events
        protected sealed override void SubscribeSetupChangedEvent(EventHandler handler)
        {
            // A handler subscribed while no implementation is available goes to the base only and
            // is not added to the implementation later.
            base.SubscribeSetupChangedEvent(handler);
            if (ImplementationAvailable)
                m_impl.SetupChanged += handler;
        }
         protected sealed override void UnsubscribeSetupChangedEvent(EventHandler handler)
        {
            base.UnsubscribeSetupChangedEvent(handler);
            if (ImplementationAvailable)
                m_impl.SetupChanged -= handler;
        }

        #endregion


        #region IXmlRestorable Upcalls

        public override void FinishRestore(XmlReader reader, SaveSubset restoreWhat)
        {
            // always call the base
            base.FinishRestore(reader, restoreWhat);

            // then call ours
            if (ImplementationAvailable)
                m_impl.FinishRestore(reader, restoreWhat);
        }

        #endregion


        #region Our Overrides

        public override bool ParametersForSettingsChanged // meta-implementation
        {
            get
            {
                // Both flags are read before combining, so the implementation's property is
                // evaluated even when the base already reports a change.
                bool rsaIsChanged = base.ParametersForSettingsChanged;
                bool myIsChanged = false;
                if (ImplementationAvailable)
                    myIsChanged = m_impl.ParametersForSettingsChanged;
                return rsaIsChanged || myIsChanged;
            }
        }


        public override TimeStamp LatestRecordProcessed
        {
            // Return transcendant Facade record timestamp if needed to break the deadlock, otherwise
            // return singleton record timestamp (necessary for persistence to recording)
            get
            {               
                // Example: if the base timestamp is invalid and the implementation is not yet
                // initialized, the result is TimeStamp(0).
                return base.LatestRecordProcessed.Valid ? // Is there a valid transcendant record time stamp?
                    base.LatestRecordProcessed : 
                    ImplementationAvailable ?
                    m_impl.LatestRecordProcessed : new TimeStamp(0);
            }
        }        

        // Reanalysis
        public override void SetReanalyzing(bool reanalysisActive, bool reanalysisPaused)
        {
            base.SetReanalyzing(reanalysisActive, reanalysisActive); // if we are reanalyzing we are always pausing also
            // The implementation still receives the caller's paused flag unchanged.
            if (ImplementationAvailable)
                m_impl.Request_Reanalysing(this, reanalysisActive, reanalysisPaused);
        }

        // Optimization
        protected sealed override void SetOptimized(bool optimized)
        {
            // The optimization setting lives in one place only: the implementation when it is
            // available, otherwise the base. Optimized reads from the same side.
            if (ImplementationAvailable)
                m_impl.Request_SetOptimized(optimized);
            else
                base.SetOptimized(optimized);
        }
        public override bool Optimized
        {
            get { return ImplementationAvailable ? m_impl.Request_Optimized : base.Optimized; }
        }

        // Primary
        public override bool Primary
        {
            get { return base.Primary; }
            set {
                base.Primary = value;
                if (ImplementationAvailable)
                    m_impl.Request_SetPrimary(this, value);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            // Checks m_impl rather than ImplementationAvailable, so the facade is unregistered
            // even from an implementation that never finished initializing.
            if (m_impl != null)
                m_impl.RemoveFacade(this);
        }


        #endregion


        #region Private

        /// <summary>
        /// True only after an implementation is assigned and reports Initialized. Most forwarding
        /// waits on this; Initialize, the DataStreamIndex setter, Dispose and the callbacks do not.
        /// </summary>
        bool ImplementationAvailable { get { return m_impl != null && m_impl.Initialized; } }

        #endregion
    }
}
