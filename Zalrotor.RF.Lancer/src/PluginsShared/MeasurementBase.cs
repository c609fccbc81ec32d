/*
 * Holds what every measurement shares: its identity, analysis and cells, a source proxy for each
 * RF acquisition source, stopped and reanalysis flags, and the entry points that hand records to
 * InternalProcessRecord. The expected order is construction with the system, Type set, Initialize
 * (which builds the cells and subscribes to parameter changes), then CreationComplete, AddSource
 * and processing. Setting changes reach the analysis through the SetupChanged and
 * SetupChangedSetupAndReanalysis events. Dispose undoes the registration: markers, proxies, cells,
 * and the objects registered with MakeDisposable.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Base of every measurement: its identity and analysis, the sources it is connected to
    /// (RF sources through a source proxy of the analysis' SourceProxyManager), the stopped and
    /// reanalysis state, and the record processing entry points that end in InternalProcessRecord.
    /// </summary>
    public abstract partial class MeasurementBase : RemotableObject, IMeasurementInternal
    {
        private IRSASystem m_system;
        private Identifier m_id = Identifier.NewIdentifier();
        private IMeasurementViewInformation m_type;
        private IAnalysis m_analysis;
        private int m_dataStreamIndex;
        private bool m_primary;
        private bool m_optimized;
        private bool m_reanalyzing;
        private bool m_reanalyzingPaused;
        private bool m_stopped;
        private bool m_disposed;
        private TimeStamp m_latestRecordProcessed;
        /// <summary>
        /// SourceProxy, AcquisitionDataProperties, AddSource and RemoveSource lock on this
        /// dictionary itself.
        /// </summary>
        protected Dictionary<IAcquisitionSourceInternal, SourceProxy> m_proxies = new Dictionary<IAcquisitionSourceInternal, SourceProxy>();
        /// <summary>
        /// The manager made by the latest AddSource; RemoveSource gives proxies back to it.
        /// </summary>
        private SourceProxyManager m_proxyManager;
        private EventHandler m_setupChanged;
        private EventHandler m_dataSourcesUsedChanged;
        private CompositeCell m_cells;
        /// <summary>
        /// Disposed by Dispose in the order they were added.
        /// </summary>
        private List<IDisposable> m_disposables = new List<IDisposable>();

        /// <summary>
        /// Only the system is kept here; analysis-dependent members work after Initialize.
        /// </summary>
        protected MeasurementBase(IRSASystem system)
        {
            m_system = system;
        }

        public IRSASystem Sys { get { return m_system; } }
        public Identifier ID { get { return m_id; } }
        public IAnalysis Analysis { get { return m_analysis; } }
        /// <summary>
        /// Null before Initialize, or when the analysis parameters are not
        /// ILancerAnalysisParameters.
        /// </summary>
        public ILancerAnalysisParameters SystemParameters { get { return m_analysis == null ? null : m_analysis.SystemParameters as ILancerAnalysisParameters; } }
        public bool Stopped { get { return m_stopped; } }
        public bool Reanalyzing { get { return m_reanalyzing; } }
        public bool ReanalyzingPaused { get { return m_reanalyzingPaused; } }

        public virtual IMeasurementViewInformation Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        /// <summary>The source proxy of the measurement on its RF source, null without one.</summary>
        public SourceProxy SourceProxy
        {
            // Returns the first proxy in enumeration order, which is the only one when a single RF
            // source was added; null when there is none.
            get
            {
                lock (m_proxies)
                    foreach (SourceProxy p in m_proxies.Values) return p;
                return null;
            }
        }

        public virtual int DataStreamIndex
        {
            get { return m_dataStreamIndex; }
            set { m_dataStreamIndex = value; }
        }

        /// <summary>
        /// Backed by the field SetNumberAcquisitionsNeeded sets, 1 until changed.
        /// </summary>
        public virtual int NumberAcquisitionsNeeded { get { return m_numberAcquisitionsNeeded; } }
        public virtual IMarkerTrace[] Traces { get { return new IMarkerTrace[0]; } }
        /// <summary>
        /// Both stay 0 until SetAnalysisLength is called.
        /// </summary>
        public virtual double AnalysisLength { get { return m_neededLength; } }
        public virtual double MinimumAnalysisOffset { get { return m_neededOffset; } }
        public virtual string SaveTraceFileExtension { get { return ParameterCells == null ? null : ParameterCells.SaveTraceFileExtension; } }
        public virtual string RecallTraceFileExtension { get { return ParameterCells == null ? null : ParameterCells.RecallTraceFileExtension; } }
        public virtual bool IsOverview { get { return false; } }
        public virtual bool IsSpectrumOverview { get { return false; } }
        /// <summary>The data settings of the latest record of the measurement's data stream, null without one.</summary>
        public virtual IAcquisitionDataProperties AcquisitionDataProperties
        {
            // Reads only the first source and the first data source in use (the main stream
            // Initialize adds); any missing link along the way gives null.
            get
            {
                DataSourceInstance[] used = DataSourcesUsed;
                lock (m_proxies)
                    foreach (IAcquisitionSourceInternal source in m_proxies.Keys)
                    {
                        IDataSource data = used == null ? null : source.GetDataSourceObject(used[0].DataSourceType, used[0].Instance);
                        IRecordSet set = data == null ? null : data.GetDataSetObject().GetLatestRecordSet();
                        IRecord record = set == null ? null : set.GetLatestRecord();
                        return record == null ? null : record.GetDataSettingsObject() as IAcquisitionDataProperties;
                    }
                return null;
            }
        }
        /// <summary>
        /// Returns a copy, and null instead of an empty array.
        /// </summary>
        public virtual DataSourceInstance[] DataSourcesUsed { get { return m_dataSourcesUsed.Count == 0 ? null : m_dataSourcesUsed.ToArray(); } }
        public virtual Type[] SupportedSourcesSettings { get { return null; } }
        public virtual bool ParametersForSettingsChanged { get { return false; } }

        public virtual bool Primary
        {
            get { return m_primary; }
            set { m_primary = value; }
        }

        public virtual bool Optimized { get { return m_optimized; } }

        /// <summary>
        /// The event fires only when the value actually changes.
        /// </summary>
        protected virtual void SetOptimized(bool optimized)
        {
            if (m_optimized != optimized)
            {
                m_optimized = optimized;
                if (OptimizedChanged != null)
                {
                    OptimizedChanged(this, EventArgs.Empty);
                }
            }
        }

        public virtual TimeStamp LatestRecordProcessed
        {
            get { return m_latestRecordProcessed; }
        }

        protected void SetLatestRecordProcessed(TimeStamp timeStamp)
        {
            m_latestRecordProcessed = timeStamp;
        }

        public virtual void SetReanalyzing(bool reanalysisActive, bool reanalysisPaused)
        {
            m_reanalyzing = reanalysisActive;
            m_reanalyzingPaused = reanalysisPaused;
        }

        /// <summary>The settings and results cells of the measurement (made by CreateCells).</summary>
        public CompositeCell Cells { get { return m_cells; } }

        protected virtual ParameterCellsBase ParameterCells { get { return null; } }

        /// <summary>Adds the measurement's cells to the collection.</summary>
        protected virtual void CreateCells(InstrumentStateDatabase db, CompositeCell collection) { }

        /// <summary>The object is disposed with the measurement.</summary>
        protected void MakeDisposable(IDisposable disposable)
        {
            m_disposables.Add(disposable);
        }

        public virtual void Initialize(IAnalysis analysis)
        {
            m_analysis = analysis;
            InstrumentStateDatabase db = (InstrumentStateDatabase)m_system.ISDB;
            // The cells of the measurement are built inside one implicit transaction of the state
            // database.
            using (db.BeginImplicitTransaction())
            {
                // Named after the display, so a trace file of another session finds it (a recalled trace).
                m_cells = new CompositeCell(db, "meas" + (Type == null ? null : Type.MeasurementIdentifier));
                m_cells.Savable = false;
                CreateCells(db, m_cells);
            }
            // A changed setting sets the measurement up again and, while stopped, re-analyses the record.
            if (ParameterCells != null)
            {
                // Both notifications go out for every settings change, SetupChanged first.
                ParameterCells.SettingsChanged += delegate
                {
                    OnSetupChanged();
                    OnSetupChangedSetupAndReanalysis();
                };
            }
            // A measurement uses the analysis's main data stream (DPX replaces it with its own).
            string dataSourceType;
            ((IAnalysisPluginsInternal)m_system.Analyses).GetConfiguration(analysis.Info.AnalysisType).GetDataStreamForAnalysisTiming(out dataSourceType);
            // The main stream becomes the first entry of the list, which AcquisitionDataProperties
            // reads as used[0].
            m_dataSourcesUsed.Add(new DataSourceInstance(dataSourceType, 0));
        }

        /// <summary>Markers are placed on the measurement's traces from now on, as far as it supports them.</summary>
        public virtual void CreationComplete()
        {
            // Dereferences SystemParameters and Type unchecked, so both must be set (Initialize
            // done, Type assigned) before this is called.
            SystemParameters.Markers.AddMeasurement(Type.MeasurementIdentifier, Traces);
            SystemParameters.Markers.SetAvailableMarkerCapabilities(Type.MeasurementIdentifier, MarkerSearchSupport);
        }
        /// <summary>A display opened while stopped sets up and analyses the record at hand at once.</summary>
        public virtual void ActivationComplete() { if (m_stopped) OnSetupChangedSetupAndReanalysis(); }
        /// <summary>New settings restart the trace processing.</summary>
        public virtual void Setup() { ResetTracesPending = true; }
        /// <summary>
        /// These default hooks do nothing; derived measurements override them as they need.
        /// </summary>
        public virtual void SetupComplete() { }
        public virtual void SetupForNextMultiAcquisition() { }
        public virtual void ClearResults() { }
        public virtual void Abort() { }
        public virtual void ResetTraces() { ResetTracesPending = true; }

        /// <summary>An RF source is reached through a source proxy of the analysis.</summary>
        public virtual void AddSource(IAcquisitionSourceInternal source, ISourceSettings settings)
        {
            // Non-RF settings, or an analysis without IAnalysisInternal, leave the source without
            // a proxy.
            IRFInputSourceSettings rfSettings = settings as IRFInputSourceSettings;
            IAnalysisInternal analysis = m_analysis as IAnalysisInternal;
            if (rfSettings != null && analysis != null)
            {
                // A new manager is made on each call and replaces m_proxyManager.
                m_proxyManager = SourceProxyManager.Create(m_system, rfSettings, analysis);
                SourceProxy proxy = m_proxyManager.AllocateProxy(m_system, settings);
                proxy.Measurement = this;
                // The indexer replaces any earlier proxy of the same source.
                lock (m_proxies) m_proxies[source] = proxy;
                // Its span counts in the span the analysis' measurements share.
                SpanAccomodation.GetAccomodator(analysis.ID).AddProxy(proxy);
            }
        }

        public virtual void RemoveSource(IAcquisitionSourceInternal source)
        {
            SourceProxy proxy;
            // The entry is taken out under the lock; the accomodator and the manager are told
            // after it is released.
            lock (m_proxies)
            {
                if (!m_proxies.TryGetValue(source, out proxy))
                {
                    return;
                }
                m_proxies.Remove(source);
            }
            // GetAccomodator may return null here, which is checked.
            SpanAccomodation accomodator = SpanAccomodation.GetAccomodator(m_analysis.ID);
            if (accomodator != null)
            {
                accomodator.RemoveProxy(this);
            }
            // The manager forgets it as it disposes it: the display opened again finds its new proxy.
            m_proxyManager.RemoveProxy(proxy);
        }

        /// <summary>
        /// A single record: recordSet is false, and the derived processing sets lastInRecordSet.
        /// </summary>
        public virtual ProcessDataResult ProcessRecord(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singleShotMode, out bool lastInRecordSet)
        {
            return InternalProcessRecord(dataSourceType, dataSourceIndex, recordSets, recordInfo, singleShotMode, false, out lastInRecordSet);
        }

        /// <summary>
        /// A whole record set: recordSet is true, single-shot is false, and the last-in-set result
        /// is discarded.
        /// </summary>
        public virtual ProcessDataResult ProcessRecordSet(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordSetInfo)
        {
            bool last;
            return InternalProcessRecord(dataSourceType, dataSourceIndex, recordSets, recordSetInfo, false, true, out last);
        }

        /// <summary>The measurement's own processing of one record (or a whole record set).</summary>
        protected abstract ProcessDataResult InternalProcessRecord(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singleShot, bool recordSet, out bool lastInRecordSet);

        /// <summary>
        /// The stopped flag feeds Aborting and ActivationComplete; LeavingStoppedState clears it
        /// whether or not it is resuming.
        /// </summary>
        public virtual void EnteringStoppedState() { m_stopped = true; }
        public virtual void LeavingStoppedState(bool resuming) { m_stopped = false; }
        public virtual void InitializeStopState(bool stop) { m_stopped = stop; }

        public virtual void Save(XmlWriter writer, SaveSubset saveWhat)
        {
            if (m_cells != null)
            {
                // Without cells nothing is written.
                new CellArchive().SaveCells(writer, m_cells, saveWhat);
            }
        }

        public virtual void Restore(XmlReader reader, SaveSubset restoreWhat)
        {
            if (m_cells != null)
            {
                CellArchive archive = new CellArchive(reader);
                // Cells are restored only when the archive finds element content; FinishRestore
                // runs either way, even without cells.
                if (archive.SkipToElementContent())
                {
                    m_cells.Restore(archive, restoreWhat);
                }
            }
            FinishRestore(reader, restoreWhat);
        }

        public virtual void FinishRestore(XmlReader reader, SaveSubset restoreWhat) { }

        public virtual void Default(SaveSubset defaultWhat)
        {
            if (m_cells != null)
            {
                // defaultWhat is not consulted: every cell of the measurement goes back to its
                // default.
                m_cells.MakeDefaultCurrent();
            }
        }

        /// <summary>
        /// Archives the measurement's results (or setup) in memory and transforms that XML into
        /// CSV (ExportResultsCSV) or tab-delimited text (ExportSetupTXT).
        /// </summary>
        public virtual bool Export(ExportWhat what, ExportFormat format, out string title, out byte[] export)
        {
            title = null;
            export = null;
            // Both outputs stay null and the result is false when there are no cells.
            if (m_cells == null)
            {
                return false;
            }
            System.IO.StringWriter xml = new System.IO.StringWriter();
            // The using block closes the writer, which flushes the XML into the StringWriter
            // before ToString reads it.
            using (XmlWriter writer = XmlWriter.Create(xml))
            {
                // A setup export holds the settings kept and the cells only exports add.
                new CellArchive().SaveCells(writer, m_cells, what == ExportWhat.Results ? SaveSubset.Result : SaveSubset.All | SaveSubset.SelectedSetup);
            }
            XmlTextReader reader = new XmlTextReader(new System.IO.StringReader(xml.ToString()));
            reader.MoveToContent();
            // Only ExportFormat.CSV picks the CSV transform; every other format uses
            // ExportSetupTXT, also for a results export.
            ExportResultsTransform transform = format == ExportFormat.CSV ? (ExportResultsTransform)new ExportResultsCSV(reader) : new ExportSetupTXT(reader);
            bool done = transform.Transform();
            export = transform.Exported;
            return done;
        }

        /// <summary>
        /// Subscriptions go through virtual methods, so a derived class can route these handlers
        /// elsewhere.
        /// </summary>
        protected virtual void SubscribeSetupChangedEvent(EventHandler handler) { m_setupChanged += handler; }
        protected virtual void UnsubscribeSetupChangedEvent(EventHandler handler) { m_setupChanged -= handler; }
        protected virtual void SubscribeDataSourcesUsedChangedEvent(EventHandler handler) { m_dataSourcesUsedChanged += handler; }
        protected virtual void UnsubscribeDataSourcesUsedChangedEvent(EventHandler handler) { m_dataSourcesUsedChanged -= handler; }

        /// <summary>Tells the analysis the measurement's setup changed.</summary>
        protected void OnSetupChanged()
        {
            // Copying to a local means a handler removed between the null check and the call
            // cannot leave a null delegate to invoke.
            EventHandler h = m_setupChanged;
            if (h != null) h(this, EventArgs.Empty);
        }

        /// <summary>Tells the analysis to set up and, while stopped, reanalyse the current record.</summary>
        protected void OnSetupChangedSetupAndReanalysis()
        {
            EventHandler h = SetupChangedSetupAndReanalysis;
            if (h != null) h(this, EventArgs.Empty);
        }

        protected void OnDataSourcesUsedChanged()
        {
            EventHandler h = m_dataSourcesUsedChanged;
            if (h != null) h(this, EventArgs.Empty);
        }

        public event EventHandler SetupChanged
        {
            add { SubscribeSetupChangedEvent(value); }
            remove { UnsubscribeSetupChangedEvent(value); }
        }

        public event EventHandler DataSourcesUsedChanged
        {
            add { SubscribeDataSourcesUsedChangedEvent(value); }
            remove { UnsubscribeDataSourcesUsedChangedEvent(value); }
        }

        public event EventHandler SetupChangedSetupAndReanalysis;
        public event EventHandler AnalysisLengthChanged;
        public event EventHandler MinimumAnalysisOffsetChanged;
        public event EventHandler NumberAcquisitionsNeededChanged;
        public event EventHandler OptimizedChanged;
        public event EventHandler Disposed;

        public virtual void Dispose()
        {
            // A second call returns at once, so the steps below run once.
            if (m_disposed)
            {
                return;
            }
            m_disposed = true;
            // A shared implementation has no type: its facades hold the markers.
            if (SystemParameters != null && Type != null)
            {
                // The measurement's markers are removed when it has both parameters and a type.
                SystemParameters.Markers.RemoveMeasurement(Type.MeasurementIdentifier);
            }
            // The keys are copied because RemoveSource removes entries from the dictionary while
            // the loop runs.
            foreach (IAcquisitionSourceInternal source in new List<IAcquisitionSourceInternal>(m_proxies.Keys))
            {
                RemoveSource(source);
            }
            if (m_cells != null)
            {
                m_cells.Dispose();
            }
            foreach (IDisposable d in m_disposables)
            {
                d.Dispose();
            }
            // Disposed is raised last, after proxies, cells and registered objects are gone.
            if (Disposed != null)
            {
                Disposed(this, EventArgs.Empty);
            }
        }
    }
}
