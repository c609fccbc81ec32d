/*
 * Finds the analysis factories and measurement plug-ins, and keeps one analysis instance per chain
 * in a locked list. It saves, restores and defaults each analysis as an Analysis element that
 * holds, in this order, the parameter cells, a Factories element, a Measurements element and one
 * Source element per connected source. Creation takes two calls: CreateAnalysis registers and
 * initializes an analysis, then FinishCreateAnalysis gives it settings and marks it finished.
 * Restore parks the XML of any analysis that is not finished in m_pending until then. Restored
 * Measurements XML is also kept in m_restored so RestoreOpenedMeasurements can apply it again
 * later.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// The analysis plug-ins: the analysis factories (in RSA\Plugins and in the application's own
    /// executable), the measurement plug-ins (MeasurementPlugins over RSA\Plugins), and the analysis
    /// instances, one per analysis chain.  Saves, restores and defaults the analyses' settings.
    /// </summary>
    public class AnalysisPlugins : RemotableObject, IAnalysisPluginsInternal, IDisposable
    {
        /// <summary>
        /// Apply reads these elements in the same order that SaveOne writes them.
        /// </summary>
        private const string s_rootElement = "Analyses";
        private const string s_analysisElement = "Analysis";
        private const string s_factoriesElement = "Factories";
        private const string s_measurementsElement = "Measurements";
        private const string s_sourceElement = "Source";

        private IRSASystem m_system;
        private MeasurementPlugins m_measurements;
        private List<IAnalysisFactory> m_factories = new List<IAnalysisFactory>();
        /// <summary>
        /// When two factories report the same analysis type, the one discovered later wins this
        /// entry, as it does in m_info and m_config.
        /// </summary>
        private Dictionary<string, IAnalysisFactory> m_factoryByType = new Dictionary<string, IAnalysisFactory>();
        private Dictionary<string, AnalysisMeasurementsInformation> m_info = new Dictionary<string, AnalysisMeasurementsInformation>();
        private Dictionary<string, AnalysisConfiguration> m_config = new Dictionary<string, AnalysisConfiguration>();
        /// <summary>
        /// Guarded by locking the list itself. Readers use Instances or the lookup methods so that
        /// they never hold the lock while calling into an analysis.
        /// </summary>
        private List<IAnalysisInternal> m_analyses = new List<IAnalysisInternal>();
        /// <summary>Saved settings of analyses not made yet, by analysis id; applied when they are.</summary>
        private Dictionary<Identifier, string> m_pending = new Dictionary<Identifier, string>();
        /// <summary>
        /// Ids that have passed FinishCreateAnalysis. This set, m_pending and m_restored are all
        /// guarded by the m_pending lock.
        /// </summary>
        private HashSet<Identifier> m_finished = new HashSet<Identifier>();
        /// <summary>The measurements' settings restored into each analysis, and their subset, until the restore is done.</summary>
        private Dictionary<Identifier, KeyValuePair<string, SaveSubset>> m_restored = new Dictionary<Identifier, KeyValuePair<string, SaveSubset>>();
        /// <summary>
        /// Optional; when it is set, CreateAnalysis uses it to build each analysis's parameter
        /// cells.
        /// </summary>
        private AnalysisPluginStateCreateDelegate m_stateCreate;
        /// <summary>
        /// Used only when the system has no AnalysisChains; otherwise the active chain decides.
        /// </summary>
        private Identifier m_active;

        public AnalysisPlugins(IRSASystem system)
        {
            m_system = system;
            m_measurements = new MeasurementPlugins(system);
        }

        public MeasurementPlugins Measurements
        {
            get { return m_measurements; }
        }

        /// <summary>
        /// Finds the measurement factories and the analysis factories and describes each analysis
        /// type with the measurement views and the acquisition sources there are.
        /// </summary>
        public void DoDiscovery(IAcquisitionSourceInformation[] availableSources)
        {
            // Measurements are discovered first because every analysis type is described with
            // their views below.
            m_measurements.DoDiscovery();
            List<Type> types = new List<Type>();
            PluginManager.PluginPath = PluginManager.DefaultPluginPath;
            AddTypes(types, PluginManager.LoadPluginTypes(new Type[] { typeof(IAnalysisFactory) }));
            // The application's own analyses live in its executable, beside the core assemblies.
            PluginManager.PluginPath = string.Empty;
            AddTypes(types, PluginManager.LoadPluginTypes(new Type[] { typeof(IAnalysisFactory) }, "*.exe"));
            PluginManager.PluginPath = PluginManager.DefaultPluginPath;

            IMeasurementViewInformation[] views = m_measurements.AvailableMeasurementViews;
            foreach (Type t in types)
            {
                // Types that do not produce an IAnalysisFactory instance are skipped.
                IAnalysisFactory factory = PluginManager.CreateInstance(t) as IAnalysisFactory;
                if (factory == null)
                {
                    continue;
                }
                // Each factory is initialized with the available sources before its
                // SupportedAnalyses are read.
                factory.Initialize(m_system, availableSources);
                m_factories.Add(factory);
                foreach (IAnalysisInformation info in factory.SupportedAnalyses)
                {
                    m_factoryByType[info.AnalysisType] = factory;
                    AnalysisMeasurementsInformation mi = new AnalysisMeasurementsInformation(info);
                    mi.SetMeasurementViews(views);
                    m_info[info.AnalysisType] = mi;
                    m_config[info.AnalysisType] = new AnalysisConfiguration(info, views, availableSources);
                }
            }
        }

        private static void AddTypes(List<Type> list, Type[][] found)
        {
            // Only the first result array is used, which corresponds to the single interface type
            // requested. A type already listed under the same assembly-qualified name is not added
            // twice.
            if (found != null && found.Length > 0 && found[0] != null)
            {
                foreach (Type t in found[0])
                {
                    if (!t.IsAbstract && !list.Exists(x => x.AssemblyQualifiedName == t.AssemblyQualifiedName))
                    {
                        list.Add(t);
                    }
                }
            }
        }

        /// <summary>
        /// The chain made on defaulting: the default analysis type with its default sources and its
        /// default measurement views; null when no analysis is the default.
        /// </summary>
        public DefaultAnalysisChainState GetDefaultAnalysisChainState()
        {
            // If several analysis types are marked Default, the one returned depends on the
            // dictionary's enumeration order.
            foreach (AnalysisMeasurementsInformation info in m_info.Values)
            {
                if (info.Default)
                {
                    List<MeasurementViewInformation> views = new List<MeasurementViewInformation>();
                    foreach (IMeasurementViewInformation v in info.MeasurementViews)
                    {
                        if (v.Default)
                        {
                            views.Add(new MeasurementViewInformation(v));
                        }
                    }
                    // m_config is filled alongside m_info in DoDiscovery, so the lookup finds this
                    // type.
                    string[] srcTypes = m_config[info.AnalysisType].DefaultSourceTypes;
                    AcquisitionSourceInformation[] sources = Array.ConvertAll(srcTypes, s => new AcquisitionSourceInformation(Identifier.NewIdentifier(), s));
                    // The default chain gets a null initialization parameter, and only the views
                    // marked Default.
                    return new DefaultAnalysisChainState(info.AnalysisType, null, views.ToArray(), sources);
                }
            }
            return null;
        }

        #region IAnalysisPlugins
        public RSAView CreateMeasurementView(Identifier analysisIdentifier, string measurementIdentifier, int viewIdentifier)
        {
            IMeasurement measurement = GetMeasurement(analysisIdentifier, measurementIdentifier);
            // Returns null when the analysis or the measurement is missing.
            return measurement == null ? null : m_measurements.CreateMeasurementView(measurement, viewIdentifier);
        }

        public IAnalysis GetAnalysisInstance(Identifier identifier)
        {
            lock (m_analyses)
            {
                // A null id returns null without searching.
                return identifier == null ? null : m_analyses.Find(a => a.ID == identifier);
            }
        }

        public IAnalysis GetAnalysisInstance(string analysisType, int indexInType)
        {
            lock (m_analyses)
            {
                // indexInType counts, in creation order, only analyses of that type. With
                // instances of types A, B and A, asking for A at index 1 gives the third instance;
                // an index out of range gives null.
                List<IAnalysisInternal> ofType = m_analyses.FindAll(a => a.Info.AnalysisType == analysisType);
                return indexInType >= 0 && indexInType < ofType.Count ? ofType[indexInType] : null;
            }
        }

        public IMeasurement GetMeasurement(Identifier analysisId, string measurementId)
        {
            IAnalysisInternal analysis = GetAnalysisInstance(analysisId) as IAnalysisInternal;
            return analysis == null ? null : analysis.GetMeasurement(measurementId);
        }

        public IMeasurement GetMeasurement(string analysisType, int indexInType, string measurementId)
        {
            IAnalysisInternal analysis = GetAnalysisInstance(analysisType, indexInType) as IAnalysisInternal;
            return analysis == null ? null : analysis.GetMeasurement(measurementId);
        }

        public string GetSaveTraceFileExtension(Identifier analysisId, string measurementId)
        {
            IMeasurementInternal m = GetMeasurement(analysisId, measurementId) as IMeasurementInternal;
            return m == null ? null : m.SaveTraceFileExtension;
        }

        /// <summary>
        /// The trace file extension the primary measurement of the analysis recalls.
        /// </summary>
        public string GetRecallTraceFileExtension(Identifier analysisId)
        {
            IAnalysisInternal analysis = GetAnalysisInstance(analysisId) as IAnalysisInternal;
            // The analysis's primary measurement decides the extension; a missing analysis or
            // measurement gives null.
            IMeasurementInternal m = analysis == null ? null : analysis.GetMeasurement(analysis.PrimaryMeasurement);
            return m == null ? null : m.RecallTraceFileExtension;
        }

        public void Save(XmlWriter writer, SaveSubset saveWhat)
        {
            writer.WriteStartElement(s_rootElement);
            // Works on a snapshot, so analyses added or removed during saving do not affect the
            // loop.
            foreach (IAnalysisInternal analysis in Instances)
            {
                SaveOne(analysis, writer, saveWhat);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Each saved analysis goes to the analysis of that id, else to the analysis of its type at
        /// its place; settings of analyses not made yet are kept until FinishCreateAnalysis.
        /// </summary>
        public void Restore(XmlReader reader, SaveSubset restoreWhat)
        {
            reader.MoveToContent();
            // A reader that is not on the Analyses element is left where it is. An empty Analyses
            // element is consumed and restores nothing.
            if (reader.NodeType != XmlNodeType.Element || reader.Name != s_rootElement)
            {
                return;
            }
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }
            reader.ReadStartElement(s_rootElement);
            IAnalysisInternal[] instances = Instances;
            int index = 0;
            while (reader.MoveToContent() == XmlNodeType.Element && reader.Name == s_analysisElement)
            {
                Identifier id = new Identifier(reader.GetAttribute("id"));
                string type = reader.GetAttribute("type");
                // ReadOuterXml moves the reader past the element, which is what advances the loop.
                string xml = reader.ReadOuterXml();
                IAnalysisInternal target = GetAnalysisInstance(id) as IAnalysisInternal;
                // The fallback matches by position and type. For example, if saved element 0 has
                // an id that no longer exists but has the same type as current instance 0, that
                // instance takes the settings. The index advances for every element, whether or
                // not it matched.
                if (target == null && index < instances.Length && instances[index].Info.AnalysisType == type)
                {
                    target = instances[index];
                }
                index++;
                // An analysis still being made (on the chain client's thread) takes them when it is
                // finished, so its defaults do not overwrite them.
                lock (m_pending)
                {
                    // With no target, the XML is kept under the saved id for an analysis made
                    // later. With an unfinished target, it is kept under the target's own id,
                    // because FinishCreateAnalysis looks up that id. Checking m_finished under the
                    // same lock that FinishCreateAnalysis uses means a given XML is either parked
                    // here and taken by FinishCreateAnalysis, or applied below.
                    if (target == null || !m_finished.Contains(target.ID))
                    {
                        m_pending[target == null ? id : target.ID] = xml;
                        target = null;
                    }
                }
                if (target != null)
                {
                    // When the reader is not an RSAXmlTextReader, the cast gives null and the
                    // measurements are read from a plain string reader.
                    Apply(target, xml, restoreWhat, reader as RSAXmlTextReader);
                }
            }
            reader.ReadEndElement();
        }

        public void Default(SaveSubset defaultWhat)
        {
            foreach (IAnalysisInternal analysis in Instances)
            {
                DefaultAnalysis(analysis, defaultWhat);
            }
        }

        /// <summary>
        /// Exports the results (SaveSubset.Result/SelectedResults) or else the settings of the
        /// measurements of the active analysis, each under its title.
        /// </summary>
        public void Export(string fileName, SaveSubset exportWhat, ExportFormat format)
        {
            // The file is created or truncated before the analysis is checked, so with no active
            // analysis the result is an empty file.
            IAnalysisInternal analysis = GetAnalysisInstance(ActiveAnalysis) as IAnalysisInternal;
            if (format == ExportFormat.DetermineFromFileExtension)
            {
                // Only a .csv extension (compared case-insensitively) selects CSV; every other
                // extension gives TXT.
                format = string.Equals(Path.GetExtension(fileName), ".csv", StringComparison.OrdinalIgnoreCase) ? ExportFormat.CSV : ExportFormat.TXT;
            }
            // Either the Result or the SelectedResults bit selects results; anything else exports
            // the setup.
            ExportWhat what = (exportWhat & (SaveSubset.Result | SaveSubset.SelectedResults)) != 0 ? ExportWhat.Results : ExportWhat.Setup;
            using (FileStream f = new FileStream(fileName, FileMode.Create))
            {
                if (analysis == null)
                {
                    return;
                }
                if (what == ExportWhat.Setup)
                {
                    StreamWriter w = new StreamWriter(f);
                    string separator = format == ExportFormat.CSV ? "," : "\t";
                    w.WriteLine(analysis.Info.DisplayName);
                    WriteSettings(w, analysis.SystemParameters as Cell, separator);
                    // Then the acquisition settings of its sources.
                    foreach (IAcquisitionSourceInternal src in ConnectedSources(analysis.ID))
                    {
                        WriteSettings(w, src.GetSourceSettingsObject(analysis.ID) as Cell, separator);
                    }
                    // Flushing here puts the setup text into the stream before the measurement
                    // bytes are written straight to it below.
                    w.Flush();
                }
                // Each measurement's export is written in both modes, preceded by a title line.
                // Measurements that return false or null bytes are left out.
                foreach (IMeasurementInternal m in analysis.Measurements)
                {
                    string title;
                    byte[] export;
                    if (m.Export(what, format, out title, out export) && export != null)
                    {
                        // Falls back to the measurement type's display name when no title is
                        // given.
                        byte[] head = System.Text.Encoding.UTF8.GetBytes((title ?? m.Type.DisplayName) + Environment.NewLine);
                        f.Write(head, 0, head.Length);
                        f.Write(export, 0, export.Length);
                    }
                }
            }
        }

        private static void WriteSettings(StreamWriter w, Cell cell, string separator)
        {
            // Composite cells are walked depth-first over a copy of their children, and only
            // savable leaf cells are written. For example, a leaf with path P and values [a, b] in
            // CSV gives the line "P,a,b".
            CompositeCell composite = cell as CompositeCell;
            if (composite != null)
            {
                foreach (Cell c in composite.Children.ToArray())
                {
                    WriteSettings(w, c, separator);
                }
            }
            else if (cell != null && cell.Savable)
            {
                w.WriteLine(cell.PathName() + separator + string.Join(separator, cell.ToStrings() ?? new string[0]));
            }
        }

        public IAnalysisMeasurementsInformation GetAnalysisInformation(string analysisType)
        {
            AnalysisMeasurementsInformation info;
            // A null type or an unknown type gives null.
            return analysisType != null && m_info.TryGetValue(analysisType, out info) ? info : null;
        }

        public IAnalysisMeasurementsInformation[] AvailableAnalyses
        {
            get { return new List<AnalysisMeasurementsInformation>(m_info.Values).ToArray(); }
        }

        public Identifier[] InstantiatedAnalyses
        {
            get { return Array.ConvertAll(Instances, a => a.ID); }
        }

        /// <summary>
        /// The active analysis is the active analysis chain's.
        /// </summary>
        public Identifier ActiveAnalysis
        {
            // When chains exist they decide the active analysis. The setter still records the
            // value in m_active, which the getter uses only when there are no chains.
            get { return m_system.AnalysisChains != null ? m_system.AnalysisChains.ActiveAnalysis : m_active; }
            set
            {
                m_active = value;
                if (m_system.AnalysisChains != null)
                {
                    m_system.AnalysisChains.ActiveAnalysis = value;
                }
            }
        }
        #endregion

        #region IAnalysisPluginsInternal
        public IAnalysisInternal CreateAnalysis(string analysisType, Identifier identifier, int index, RestoreInstructions restoreInstructions, string initParam)
        {
            IAnalysisFactory factory;
            if (analysisType == null || !m_factoryByType.TryGetValue(analysisType, out factory))
            {
                // An unknown or null type throws before anything is registered.
                throw new ArgumentException("Unknown analysis type " + analysisType);
            }
            IAnalysisInternal analysis = factory.CreateAnalysis(analysisType, initParam);
            analysis.SetIdentifier(identifier);
            analysis.SetIndex(index);
            // The analysis is registered before its parameters and Initialize, so lookups by id
            // already find it during initialization. Settings are applied only later, by
            // FinishCreateAnalysis.
            lock (m_analyses)
            {
                m_analyses.Add(analysis);
            }
            if (m_stateCreate != null)
            {
                analysis.SetSystemParameters(m_stateCreate(m_system, analysis));
            }
            m_measurements.CreateState(identifier);
            analysis.Initialize();
            return analysis;
        }

        /// <summary>
        /// Gives the new analysis its settings: the saved ones of its id, those of the analysis it
        /// clones, or the defaults.
        /// </summary>
        public bool FinishCreateAnalysis(Identifier identifier, RestoreInstructions restoreInstructions)
        {
            IAnalysisInternal analysis = GetAnalysisInstance(identifier) as IAnalysisInternal;
            // Unknown ids return false, and then no settings are applied.
            if (analysis == null)
            {
                return false;
            }
            string xml = null;
            // Taking the parked XML and marking the id finished in one lock step means Restore can
            // no longer park XML for this id after this point.
            lock (m_pending)
            {
                if (m_pending.TryGetValue(identifier, out xml))
                {
                    m_pending.Remove(identifier);
                }
                m_finished.Add(identifier);
            }
            IAnalysisInternal clone = GetAnalysisInstance(restoreInstructions.CloneAnalysisId) as IAnalysisInternal;
            // Cloning takes precedence over XML parked by Restore. The clone's full persistent
            // settings are written through SaveOne and applied just like a saved Analysis element.
            if (restoreInstructions.TypeOfRestore == RestoreType.CloneAnalysis && clone != null)
            {
                using (StringWriter sw = new StringWriter())
                {
                    using (XmlWriter w = XmlWriter.Create(sw, new XmlWriterSettings { OmitXmlDeclaration = true }))
                    {
                        SaveOne(clone, w, SaveSubset.AllPersistent);
                    }
                    xml = sw.ToString();
                }
            }
            if (xml != null)
            {
                Apply(analysis, xml, SaveSubset.AllPersistent);
            }
            else
            {
                // With neither parked nor cloned settings, the analysis gets its defaults.
                DefaultAnalysis(analysis, SaveSubset.AllPersistent);
            }
            // CreationComplete is called only after settings are applied.
            analysis.CreationComplete();
            return true;
        }

        public void RemoveAnalysis(Identifier identifier, SaveType saveType)
        {
            IAnalysisInternal analysis = GetAnalysisInstance(identifier) as IAnalysisInternal;
            if (analysis == null)
            {
                return;
            }
            // Taken out of the list first so that lookups stop finding it. Its finished mark and
            // kept measurements XML are dropped, so a later analysis made with the same id starts
            // fresh.
            lock (m_analyses)
            {
                m_analyses.Remove(analysis);
            }
            lock (m_pending)
            {
                m_finished.Remove(identifier);
                m_restored.Remove(identifier);
            }
            // Disposing is set before Dispose is called. The measurement state and the parameter
            // cells are released after the analysis itself.
            analysis.Disposing = true;
            analysis.Dispose();
            m_measurements.DisposeState(identifier);
            Cell cells = analysis.SystemParameters as Cell;
            if (cells != null)
            {
                cells.Dispose();
            }
        }

        public void ConnectAcquisitionSource(Identifier analysisId, IAcquisitionSourceInternal src)
        {
            IAnalysisInternal analysis = GetAnalysisInstance(analysisId) as IAnalysisInternal;
            if (analysis != null)
            {
                analysis.ConnectAcquisitionSource(src);
            }
        }

        public void DisconnectAcquisitionSource(Identifier analysisId, IAcquisitionSourceInternal src)
        {
            IAnalysisInternal analysis = GetAnalysisInstance(analysisId) as IAnalysisInternal;
            if (analysis != null)
            {
                analysis.DisconnectAcquisitionSource(src);
            }
        }

        /// <summary>
        /// Makes the measurement of the view (one per measurement and analysis, shared by its views)
        /// and adds it to the analysis.
        /// </summary>
        public Identifier AddMeasurement(Identifier analysisId, MeasurementAddRemoveRequest request, bool makePrimary)
        {
            IAnalysisInternal analysis = GetAnalysisInstance(analysisId) as IAnalysisInternal;
            string measId = MeasurementViewParser.MeasurementIdentifier(request.MeasurementView);
            if (analysis == null)
            {
                return null;
            }
            IMeasurementInternal measurement = analysis.GetMeasurement(measId);
            // There is one measurement per measurement id in each analysis. A second view of an
            // existing measurement reuses it and at most makes it primary.
            if (measurement != null)
            {
                if (makePrimary)
                {
                    analysis.SetPrimaryMeasurement(measId);
                }
                return measurement.ID;
            }
            // Null when no plug-in makes that measurement, in which case nothing is added.
            measurement = m_measurements.CreateMeasurement(analysis, measId);
            if (measurement == null)
            {
                return null;
            }
            // The measurement is initialized with its analysis before it is added.
            measurement.Initialize(analysis);
            analysis.AddMeasurement(measurement, null, makePrimary, request.Defaulting);
            return measurement.ID;
        }

        /// <summary>
        /// Removes the measurement of the view when no other view of the chain shows it.
        /// </summary>
        public Identifier RemoveMeasurement(Identifier analysisId, MeasurementAddRemoveRequest request)
        {
            IAnalysisInternal analysis = GetAnalysisInstance(analysisId) as IAnalysisInternal;
            string measId = MeasurementViewParser.MeasurementIdentifier(request.MeasurementView);
            IMeasurementInternal measurement = analysis == null ? null : analysis.GetMeasurement(measId);
            if (measurement == null)
            {
                return null;
            }
            IAnalysisChainParameter chain = m_system.AnalysisChains == null ? null : m_system.AnalysisChains.GetAnalysisChain(analysisId);
            // The view being removed is left out of the check, whether or not the chain still
            // lists it. For example, if the chain shows two views of one measurement and one of
            // them is removed, the other still shows it, so the measurement stays.
            bool shown = chain != null && Array.Exists(chain.MeasurementViews, v => v != request.MeasurementView && MeasurementViewParser.MeasurementIdentifier(v) == measId);
            if (!shown)
            {
                // Once out of the analysis the measurement is disposed: its markers' traces and its
                // share of a shared implementation go with it.
                analysis.RemoveMeasurement(request, delegate(Identifier id, IMeasurementInternal m, bool defaulting) { m.Dispose(); });
            }
            // The measurement's id is returned even when it stays in the analysis.
            return measurement.ID;
        }

        public void NewPrimaryMeasurement(Identifier analysisId, string primaryMeasurementIdentifier)
        {
            IAnalysisInternal analysis = GetAnalysisInstance(analysisId) as IAnalysisInternal;
            if (analysis != null)
            {
                // The argument is a view identifier, reduced here to its measurement identifier.
                analysis.SetPrimaryMeasurement(MeasurementViewParser.MeasurementIdentifier(primaryMeasurementIdentifier));
            }
        }

        public AnalysisPluginStateCreateDelegate PluginStateCreate
        {
            set { m_stateCreate = value; }
        }

        public IAnalysisConfiguration GetConfiguration(string analysisType)
        {
            AnalysisConfiguration config;
            return analysisType != null && m_config.TryGetValue(analysisType, out config) ? config : null;
        }
        #endregion

        public void Dispose()
        {
            // Every analysis is removed through RemoveAnalysis (working on a snapshot), then the
            // measurement plug-ins are disposed, then the factories.
            foreach (IAnalysisInternal analysis in Instances)
            {
                RemoveAnalysis(analysis.ID, SaveType.None);
            }
            m_measurements.Dispose();
            foreach (IAnalysisFactory factory in m_factories)
            {
                factory.Dispose();
            }
        }

        private IAnalysisInternal[] Instances
        {
            // Returns a copy taken under the lock, so callers can iterate while analyses are added
            // or removed.
            get { lock (m_analyses) return m_analyses.ToArray(); }
        }

        private void SaveOne(IAnalysisInternal analysis, XmlWriter writer, SaveSubset saveWhat)
        {
            writer.WriteStartElement(s_analysisElement);
            writer.WriteAttributeString("id", analysis.ID.ToString());
            writer.WriteAttributeString("type", analysis.Info.AnalysisType);
            Cell cells = analysis.SystemParameters as Cell;
            // The parameter cells are written only when their subset membership intersects
            // saveWhat. The Factories and Measurements elements are always written, even when
            // empty.
            if (cells != null && (cells.SaveSubsetMembership & saveWhat) != 0)
            {
                CellArchive archive = new CellArchive(writer);
                cells.Save(archive, saveWhat);
                cells.EndSave(archive);
            }
            writer.WriteStartElement(s_factoriesElement);
            m_measurements.Save(analysis.ID, writer, saveWhat);
            writer.WriteEndElement();
            writer.WriteStartElement(s_measurementsElement);
            analysis.Save(writer, saveWhat);
            writer.WriteEndElement();
            foreach (IAcquisitionSourceInternal src in ConnectedSources(analysis.ID))
            {
                writer.WriteStartElement(s_sourceElement);
                // Each connected source writes its own settings for this analysis under a Source
                // element tagged with the source type, which Apply matches on.
                writer.WriteAttributeString("type", src.Info.SourceType);
                src.Save(analysis.ID, writer, saveWhat);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// The acquisition sources of the analysis's chain.
        /// </summary>
        private List<IAcquisitionSourceInternal> ConnectedSources(Identifier analysisId)
        {
            // Follows the order of the chain's source list and skips identifiers that have no
            // source instance. The list is empty when there are no chains, no source manager, or
            // no chain for the analysis.
            List<IAcquisitionSourceInternal> list = new List<IAcquisitionSourceInternal>();
            IAnalysisChainParameter chain = m_system.AnalysisChains == null ? null : m_system.AnalysisChains.GetAnalysisChain(analysisId);
            if (chain != null && m_system.Sources != null)
            {
                foreach (AcquisitionSourceInformation info in chain.Sources)
                {
                    IAcquisitionSourceInternal src = m_system.Sources.GetSourceInstance(info.Identifier) as IAcquisitionSourceInternal;
                    if (src != null)
                    {
                        list.Add(src);
                    }
                }
            }
            return list;
        }

        private void DefaultAnalysis(IAnalysisInternal analysis, SaveSubset defaultWhat)
        {
            // Defaults are applied in this order: parameter cells (only if defaultable), the
            // measurement plug-ins' state for this analysis, the analysis and its measurements,
            // then each connected source.
            Cell cells = analysis.SystemParameters as Cell;
            if (cells != null && cells.Defaultable)
            {
                cells.MakeDefaultCurrent();
            }
            m_measurements.Default(analysis.ID, defaultWhat);
            analysis.Default(defaultWhat);
            foreach (IAcquisitionSourceInternal src in ConnectedSources(analysis.ID))
            {
                src.Default(analysis.ID);
            }
        }

        /// <summary>
        /// Gives the measurements' settings restored last to the measurements the restored chains
        /// opened after them (once the chains are done), and forgets them.
        /// </summary>
        public void RestoreOpenedMeasurements()
        {
            List<KeyValuePair<Identifier, KeyValuePair<string, SaveSubset>>> restored;
            lock (m_pending)
            {
                // The entries are copied and cleared under the lock, so each one is applied at
                // most once; the restores run outside the lock inside one transaction.
                restored = new List<KeyValuePair<Identifier, KeyValuePair<string, SaveSubset>>>(m_restored);
                m_restored.Clear();
            }
            using (m_system.ISDB.BeginTransaction())
            {
                foreach (KeyValuePair<Identifier, KeyValuePair<string, SaveSubset>> r in restored)
                {
                    IAnalysisInternal analysis = GetAnalysisInstance(r.Key) as IAnalysisInternal;
                    // Analyses removed since their restore are skipped.
                    if (analysis != null)
                    {
                        RestoreMeasurements(analysis, r.Value.Key, r.Value.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Restores a saved Measurements element into the measurements the analysis has; read from a
        /// file, by a reader that knows the file as the trace cells ask (a recalled trace then shows its file).
        /// </summary>
        private static void RestoreMeasurements(IAnalysisInternal analysis, string xml, SaveSubset restoreWhat, RSAXmlTextReader file = null)
        {
            // With a source file, the XML is re-read through an RSAXmlTextReader that carries that
            // file's name; otherwise a plain reader is used.
            using (XmlReader measurements = file == null ? XmlReader.Create(new StringReader(xml))
                : new RSAXmlTextReader(new MemoryStream(Encoding.UTF8.GetBytes(xml)), file.FileName))
            {
                measurements.MoveToContent();
                // An empty Measurements element restores nothing.
                if (!measurements.IsEmptyElement)
                {
                    measurements.ReadStartElement(s_measurementsElement);
                    analysis.Restore(measurements, restoreWhat);
                }
            }
        }

        /// <summary>
        /// Restores one saved Analysis element into the analysis.
        /// </summary>
        private void Apply(IAnalysisInternal analysis, string xml, SaveSubset restoreWhat, RSAXmlTextReader file = null)
        {
            // The whole element is restored in one transaction, and the reads below follow the
            // order SaveOne writes, so each step only looks at the current element.
            using (ITransaction t = m_system.ISDB.BeginTransaction())
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                reader.MoveToContent();
                if (reader.IsEmptyElement)
                {
                    return;
                }
                reader.ReadStartElement(s_analysisElement);
                reader.MoveToContent();
                Cell cells = analysis.SystemParameters as Cell;
                // The first child that is not Factories is taken to be the parameter cells. It is
                // restored only when its name matches the cells' type name and it has content;
                // otherwise it is skipped.
                if (reader.NodeType == XmlNodeType.Element && reader.Name != s_factoriesElement)
                {
                    CellArchive archive = new CellArchive(reader);
                    if (cells != null && reader.Name == cells.CellTypeName && archive.SkipToElementContent())
                    {
                        cells.Restore(archive, restoreWhat);
                        archive.SkipToEndElement(cells.CellTypeName);
                        reader.ReadEndElement();
                    }
                    else
                    {
                        reader.Skip();
                    }
                }
                if (reader.MoveToContent() == XmlNodeType.Element && reader.Name == s_factoriesElement)
                {
                    // An empty Factories element is passed as a null reader. Skip then moves past
                    // the element either way.
                    m_measurements.Restore(analysis.ID, reader.IsEmptyElement ? null : reader, restoreWhat);
                    reader.Skip();
                }
                if (reader.MoveToContent() == XmlNodeType.Element && reader.Name == s_measurementsElement)
                {
                    // Kept for the displays the restored chain opens after this (RestoreOpenedMeasurements).
                    string measurements = reader.ReadOuterXml();
                    lock (m_pending)
                    {
                        // Any earlier entry for this analysis is replaced, so
                        // RestoreOpenedMeasurements applies only the latest restore.
                        m_restored[analysis.ID] = new KeyValuePair<string, SaveSubset>(measurements, restoreWhat);
                    }
                    RestoreMeasurements(analysis, measurements, restoreWhat, file);
                }
                List<IAcquisitionSourceInternal> sources = ConnectedSources(analysis.ID);
                while (reader.MoveToContent() == XmlNodeType.Element && reader.Name == s_sourceElement)
                {
                    string type = reader.GetAttribute("type");
                    // Each Source element goes to the first connected source of the same type.
                    // Elements with no such source, and empty elements, are skipped.
                    IAcquisitionSourceInternal src = sources.Find(x => x.Info.SourceType == type);
                    if (src != null && !reader.IsEmptyElement)
                    {
                        // The source finds its settings cell by name below the Source element.
                        using (XmlReader settings = reader.ReadSubtree())
                        {
                            // This positions the subtree reader on the Source element itself,
                            // below which the source finds its settings cell.
                            settings.Read();
                            src.Restore(type, analysis.ID, settings, restoreWhat);
                        }
                    }
                    reader.Skip();
                }
            }
        }
    }
}
