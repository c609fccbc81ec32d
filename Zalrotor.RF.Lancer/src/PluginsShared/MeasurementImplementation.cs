/*
 * Runs one computation for several MeasurementFacade objects. A facade first becomes pending
 * (PendingAddFacade), then active (AddFacade), and leaves through RemoveFacade; the lock on
 * m_facades guards both lists. Facades call the Request_ methods, and most of them just forward to
 * the inherited measurement members. Sources are counted per facade in m_sourceUsers, and
 * m_proxies maps each source to a facade's proxy. Request_ProcessRecord and
 * Request_ProcessRecordSet run the shared processing once per record or record set, remember which
 * facades took the result, and then hand control to the asking facade's callback.
 */
using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// One computation shared by several measurement facades (views of the same analysis): the
    /// facades forward their requests here; a record is processed once, then each facade takes
    /// the result through its callback.
    /// </summary>
    public abstract partial class MeasurementImplementation : MeasurementBase
    {
        /// <summary>
        /// Active facades; locking this list also guards m_pendingFacades.
        /// </summary>
        protected List<MeasurementFacade> m_facades = new List<MeasurementFacade>();
        /// <summary>
        /// A facade is never in both lists: PendingAddFacade checks both, and AddFacade takes it
        /// out of this one.
        /// </summary>
        private List<MeasurementFacade> m_pendingFacades = new List<MeasurementFacade>();
        /// <summary>
        /// Number of facades using each source; an entry is removed rather than left at zero.
        /// </summary>
        private Dictionary<IAcquisitionSourceInternal, int> m_sourceUsers = new Dictionary<IAcquisitionSourceInternal, int>();
        private bool m_initialized;
        /// <summary>
        /// The last record processed and the facades that have already taken its result; together
        /// they decide whether ProcessRecord runs again.
        /// </summary>
        private IRecordInformation m_lastRecord;
        private IRecordInformation m_lastRecordSet;
        /// <summary>
        /// Grows as each facade takes the current record's result, and is cleared whenever the
        /// record is processed again.
        /// </summary>
        private List<MeasurementFacade> m_servedRecord = new List<MeasurementFacade>();
        private List<MeasurementFacade> m_servedRecordSet = new List<MeasurementFacade>();

        protected MeasurementImplementation(IRSASystem sys)
            : base(sys)
        {
            // The analysis reads the length through the facades it knows, so they announce it too.
            AnalysisLengthChanged += delegate { foreach (MeasurementFacade f in Facades) f.SetAnalysisLength(AnalysisLength, MinimumAnalysisOffset); };
        }

        public bool Initialized { get { return m_initialized; } }
        public ProcessDataResult ProcessRecordResult { get; protected set; }
        public ProcessDataResult ProcessRecordSetResult { get; protected set; }
        public bool LastInRecordSet { get; protected set; }

        protected MeasurementFacade[] Facades
        {
            // Returns a copy taken under the lock, so callers can loop over it while facades are
            // added or removed.
            get { lock (m_facades) return m_facades.ToArray(); }
        }

        public override void Initialize(IAnalysis analysis)
        {
            base.Initialize(analysis);
            // Set only after base.Initialize returns, so it stays false if that call throws.
            m_initialized = true;
        }

        /// <summary>The facade is known but not active yet.</summary>
        public void PendingAddFacade(MeasurementFacade facade)
        {
            lock (m_facades)
            {
                if (!m_pendingFacades.Contains(facade) && !m_facades.Contains(facade))
                {
                    m_pendingFacades.Add(facade);
                }
            }
        }

        public virtual void AddFacade(MeasurementFacade facade)
        {
            lock (m_facades)
            {
                m_pendingFacades.Remove(facade);
                if (!m_facades.Contains(facade))
                {
                    m_facades.Add(facade);
                }
            }
        }

        public virtual void RemoveFacade(MeasurementFacade facade)
        {
            lock (m_facades)
            {
                m_pendingFacades.Remove(facade);
                m_facades.Remove(facade);
            }
            // Called outside the lock; LastFacadeRemoved fires once no active facade is left, and
            // pending facades don't count.
            OnFacadeRemoved();
        }

        public DataSourceInstance[] Request_DataSourcesUsed { get { return DataSourcesUsed; } }

        public void Request_SubscribeDataSourcesUsedChangedEvent(MeasurementFacade facade, EventHandler handler)
        {
            // The handler goes straight onto the implementation's own event, so it fires for
            // changes to the shared computation.
            DataSourcesUsedChanged += handler;
        }

        public void Request_UnsubscribeDataSourcesUsedChangedEvent(MeasurementFacade facade, EventHandler handler)
        {
            DataSourcesUsedChanged -= handler;
        }

        public int Request_DataStreamIndex
        {
            get { return DataStreamIndex; }
            set { DataStreamIndex = value; }
        }

        public int Request_NumberAcquisitionsNeeded { get { return NumberAcquisitionsNeeded; } }
        public double Request_AnalysisLength { get { return AnalysisLength; } }
        public double Request_MinimumAnalysisOffset { get { return MinimumAnalysisOffset; } }
        public bool Request_Optimized { get { return Optimized; } }

        /// <summary>The source is added once, by the first facade using it.</summary>
        public void Request_AddSource(MeasurementFacade facade, IAcquisitionSourceInternal source, ISourceSettings settings)
        {
            int users;
            // A source not seen before leaves users at 0. For example, the first facade moves the
            // count from 0 to 1 and sets the proxy, and a second facade moves it from 1 to 2 and
            // leaves the proxy unchanged.
            m_sourceUsers.TryGetValue(source, out users);
            m_sourceUsers[source] = users + 1;
            if (users == 0)
            {
                // The implementation reaches the source through the proxy of the facade bringing it.
                lock (m_proxies) m_proxies[source] = facade.SourceProxy;
            }
        }

        /// <summary>The source is removed when the last facade using it lets go.</summary>
        public void Request_RemoveSource(MeasurementFacade facade, IAcquisitionSourceInternal source)
        {
            int users;
            if (m_sourceUsers.TryGetValue(source, out users))
            {
                // For example, a count of 2 drops to 1, while a count of 1 removes both the entry
                // and the proxy; a source never added is ignored.
                if (users > 1)
                {
                    m_sourceUsers[source] = users - 1;
                }
                else
                {
                    m_sourceUsers.Remove(source);
                    lock (m_proxies) m_proxies.Remove(source);
                }
            }
        }

        /// <summary>Sets the source up through the facade's proxy: each facade's proxy holds the settings the implementation asks for.</summary>
        public void Request_Setup(MeasurementFacade facade)
        {
            if (facade.SourceProxy != null)
            {
                lock (m_proxies)
                {
                    // Every counted source is pointed at this facade's proxy, so the facade that
                    // last calls Setup with a proxy decides which proxy the sources use. A null
                    // proxy leaves the mapping as it was.
                    foreach (IAcquisitionSourceInternal source in m_sourceUsers.Keys)
                    {
                        m_proxies[source] = facade.SourceProxy;
                    }
                }
            }
            Setup();
        }
        public void Request_ActivationComplete(MeasurementFacade facade) { ActivationComplete(); }
        public void Request_SetupForNextMultiAcquisition(MeasurementFacade facade) { SetupForNextMultiAcquisition(); }
        public void Request_ClearResults(MeasurementFacade facade) { ClearResults(); }
        public void Request_Abort(MeasurementFacade facade) { Abort(); }
        public void Request_EnteringStoppedState(MeasurementFacade facade) { EnteringStoppedState(); }
        public void Request_LeavingStoppedState(MeasurementFacade facade, bool resuming) { LeavingStoppedState(resuming); }
        public void Request_Reanalysing(MeasurementFacade facade, bool reanalysisActive, bool reanalysisPaused) { SetReanalyzing(reanalysisActive, reanalysisPaused); }
        public void Request_SetOptimized(bool optimized) { SetOptimized(optimized); }

        /// <summary>The implementation counts as primary while any of its facades is.</summary>
        public void Request_SetPrimary(MeasurementFacade facade, bool primary)
        {
            // The calling facade's new value replaces its old Primary. For example, with A
            // primary, B sets false: any = false | A.Primary = true, so the implementation stays
            // primary.
            bool any = primary;
            foreach (MeasurementFacade f in Facades)
            {
                any |= f != facade && f.Primary;
            }
            Primary = any;
        }

        public ProcessDataResult Request_ProcessRecord(MeasurementFacade facade, string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singleShotMode, out bool lastInRecordSet)
        {
            // The data machine passes itself as the record information: a facade asking again is a new record.
            if (recordInfo != m_lastRecord || m_servedRecord.Contains(facade))
            {
                // Trace with facades A and B on record R. A asks: R is new, so it is processed and
                // served holds A. B asks for R: no processing, and served holds A and B. A asks
                // for R again: A is already served, so R is processed again and served holds only
                // A.
                m_lastRecord = recordInfo;
                m_servedRecord.Clear();
                bool last;
                ProcessRecordResult = ProcessRecord(dataSourceType, dataSourceIndex, recordSets, recordInfo, singleShotMode, out last);
                // Keeps the shared run's last-in-set flag; the out value returned to the facade
                // comes from its own callback.
                LastInRecordSet = last;
            }
            m_servedRecord.Add(facade);
            // The facade's callback result is returned, not ProcessRecordResult; the callback can
            // read the stored result.
            return facade.ProcessRecordCallback(dataSourceType, dataSourceIndex, recordSets, recordInfo, singleShotMode, out lastInRecordSet);
        }

        public ProcessDataResult Request_ProcessRecordSet(MeasurementFacade facade, string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordSetInfo)
        {
            // Same scheme as for records, with its own last record set and its own list of served
            // facades, so the two do not affect each other.
            if (recordSetInfo != m_lastRecordSet || m_servedRecordSet.Contains(facade))
            {
                m_lastRecordSet = recordSetInfo;
                m_servedRecordSet.Clear();
                ProcessRecordSetResult = ProcessRecordSet(dataSourceType, dataSourceIndex, recordSets, recordSetInfo);
            }
            m_servedRecordSet.Add(facade);
            // Each facade builds its own result from the shared ProcessRecordSetResult through its
            // callback.
            return facade.ProcessRecordSetCallback(dataSourceType, dataSourceIndex, recordSets, recordSetInfo);
        }
    }
}
