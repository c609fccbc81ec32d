/*
 * Loads the factory plug-in types, creates and initializes one instance of each, and routes each
 * request to the responsible factory, found either by source type or by source identifier. Sources
 * are made through a factory and recorded in two maps, one for the source and one for the factory
 * that made it, both guarded by the lock on m_sources. Global settings are written as one Factory
 * element per supported source type inside a Sources element, and restoring hands each element's
 * content back to the matching factory. Saving and recalling data split the ranges by their owning
 * factory. Dispose removes every source before it disposes the factories.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// The acquisition-source plug-ins: the IAcquisitionSourceFactory types found in RSA\Plugins,
    /// the sources they made, their global settings and the saving and recall of acquisition data.
    /// </summary>
    public class AcquisitionSourcePlugins : RemotableObject, IAcquisitionSourcePluginsInternal, IDisposable
    {
        private const string s_rootElement = "Sources";
        private const string s_factoryElement = "Factory";

        private IRSASystem m_system;
        /// <summary>
        /// Filled only by DoDiscovery. Its order decides which factory wins when two of them claim
        /// the same source type, and it also sets the order of the saved Factory elements.
        /// </summary>
        private List<IAcquisitionSourceFactory> m_factories = new List<IAcquisitionSourceFactory>();
        private Dictionary<Identifier, IAcquisitionSourceInternal> m_sources = new Dictionary<Identifier, IAcquisitionSourceInternal>();
        /// <summary>
        /// Holds the factory that created each source. It is written and cleared together with
        /// m_sources under the same lock, so both maps always hold the same keys.
        /// </summary>
        private Dictionary<Identifier, IAcquisitionSourceFactory> m_madeBy = new Dictionary<Identifier, IAcquisitionSourceFactory>();
        /// <summary>
        /// Optional callback, told true for each source created and false for each one removed. It
        /// is called outside the lock.
        /// </summary>
        private AcquisitionSourceCreationHook m_hook;

        public AcquisitionSourcePlugins(IRSASystem system)
        {
            m_system = system;
        }

        public void DoDiscovery()
        {
            // One interface type is asked for, so only types[0] holds results.
            PluginManager.PluginPath = PluginManager.DefaultPluginPath;
            Type[][] types = PluginManager.LoadPluginTypes(new Type[] { typeof(IAcquisitionSourceFactory) });
            if (types == null || types.Length == 0 || types[0] == null)
            {
                return;
            }
            foreach (Type t in types[0])
            {
                // Abstract types are skipped. A type whose instance is not a factory gives null
                // and is dropped. Each factory is initialized with the system before it is kept.
                IAcquisitionSourceFactory factory = t.IsAbstract ? null : PluginManager.CreateInstance(t) as IAcquisitionSourceFactory;
                if (factory != null)
                {
                    factory.Initialize(m_system);
                    m_factories.Add(factory);
                }
            }
        }

        private IAcquisitionSourceFactory FactoryOf(string sourceType)
        {
            // A type matches either a supported SourceType or its AlternateRestoreType. When
            // several factories match, Find returns the first in discovery order.
            return m_factories.Find(f => Array.Exists(f.SupportedSources, s => s.SourceType == sourceType || s.AlternateRestoreType == sourceType));
        }

        private IAcquisitionSourceFactory FactoryOf(Identifier sourceId)
        {
            IAcquisitionSourceFactory f;
            // Returns null for a null identifier and for one never created or already removed.
            lock (m_sources) return sourceId != null && m_madeBy.TryGetValue(sourceId, out f) ? f : null;
        }

        #region IAcquisitionSourcePlugins
        /// <summary>
        /// The first factory or source (of the type, when given) that implements the interface.
        /// </summary>
        public object GetClassSetupUIObject(Type interfaceType, string type)
        {
            foreach (IAcquisitionSourceFactory f in m_factories)
            {
                // Factories are searched before sources, so a factory that implements the
                // interface shadows its sources. When a type is given, the factory must also be
                // the one FactoryOf picks for that type.
                if (interfaceType.IsInstanceOfType(f) && (type == null || f == FactoryOf(type)))
                {
                    return f;
                }
            }
            foreach (IAcquisitionSourceInternal s in GetInstantiatedSources())
            {
                // Sources are compared by their exact SourceType; the alternate restore type is
                // not checked here.
                if (interfaceType.IsInstanceOfType(s) && (type == null || s.Info.SourceType == type))
                {
                    return s;
                }
            }
            return null;
        }

        public object GetInstanceSetupUIObject(Type interfaceType, Identifier sourceId)
        {
            IAcquisitionSource s = GetSourceInstance(sourceId);
            // A missing source is null, and IsInstanceOfType(null) is false, so the result is null
            // then too.
            return interfaceType.IsInstanceOfType(s) ? s : null;
        }

        public IAcquisitionSource GetSourceInstance(Identifier identifier)
        {
            IAcquisitionSourceInternal s;
            lock (m_sources) return identifier != null && m_sources.TryGetValue(identifier, out s) ? s : null;
        }

        public void SaveGlobal(XmlWriter writer, SaveSubset saveWhat)
        {
            writer.WriteStartElement(s_rootElement);
            foreach (IAcquisitionSourceFactory f in m_factories)
            {
                foreach (IAcquisitionSourceInformation info in f.SupportedSources)
                {
                    // A factory with several supported types is asked to save once for each type,
                    // each time inside its own Factory element.
                    writer.WriteStartElement(s_factoryElement);
                    writer.WriteAttributeString("type", info.SourceType);
                    f.Save(info.SourceType, writer, saveWhat);
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        public void RestoreGlobal(XmlReader reader, SaveSubset restoreWhat)
        {
            reader.MoveToContent();
            // Returns without consuming anything when the content is not a Sources element, which
            // leaves the reader for the caller.
            if (reader.NodeType != XmlNodeType.Element || reader.Name != s_rootElement)
            {
                return;
            }
            // An empty Sources element has no end tag for ReadEndElement to match, so it is
            // consumed with a single Read instead.
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }
            reader.ReadStartElement(s_rootElement);
            // Only Factory elements may sit between the Sources tags: the loop stops at any other
            // node, and ReadEndElement then expects the closing Sources tag.
            while (reader.MoveToContent() == XmlNodeType.Element && reader.Name == s_factoryElement)
            {
                string type = reader.GetAttribute("type");
                IAcquisitionSourceFactory f = FactoryOf(type);
                // Elements of an unknown type and empty Factory elements reach no factory; Skip
                // simply steps over them.
                if (f != null && !reader.IsEmptyElement)
                {
                    using (XmlReader sub = reader.ReadSubtree())
                    {
                        // The subtree reader starts before the element: Read moves onto it and
                        // ReadStartElement steps inside, so the factory sees only this element's
                        // content and cannot read past its end.
                        sub.Read();
                        sub.ReadStartElement(s_factoryElement);
                        f.Restore(type, sub, restoreWhat);
                    }
                }
                // Disposing the subtree reader leaves the outer reader on the Factory end tag, and
                // Skip moves past it. For an element that was not handed on, Skip passes the whole
                // element.
                reader.Skip();
            }
            reader.ReadEndElement();
        }

        public void DefaultGlobal()
        {
            foreach (IAcquisitionSourceFactory f in m_factories)
            {
                foreach (IAcquisitionSourceInformation info in f.SupportedSources)
                {
                    f.Default(info.SourceType);
                }
            }
        }

        /// <summary>
        /// Each factory saves the ranges of its own sources (the first source when none are given).
        /// </summary>
        public SourceRecordsetRange[] SaveData(string fileName, string setupFileName, DataFormat format, params SourceRecordsetRange[] sources)
        {
            // Example: ranges for source A, made by factory F1, and source B, made by F2, give two
            // calls, F1 with [A] and F2 with [B]. A range whose source has no recorded factory
            // matches none and is not saved. The ranges actually used are returned, including the
            // default one.
            SourceRecordsetRange[] ranges = Ranges(sources);
            foreach (IAcquisitionSourceFactory f in m_factories)
            {
                SourceRecordsetRange[] own = Array.FindAll(ranges, r => FactoryOf(r.SourceId) == f);
                if (own.Length > 0)
                {
                    f.SaveData(fileName, setupFileName, format, own);
                }
            }
            return ranges;
        }

        public SourceRecordsetRange[] RestoreData(string fileName, string setupFileName, DataFormat format, params SourceRecordsetRange[] sources)
        {
            SourceRecordsetRange[] ranges = Ranges(sources);
            foreach (IAcquisitionSourceFactory f in m_factories)
            {
                SourceRecordsetRange[] own = Array.FindAll(ranges, r => FactoryOf(r.SourceId) == f);
                if (own.Length > 0)
                {
                    f.RestoreData(fileName, setupFileName, format, own);
                }
            }
            return ranges;
        }

        private SourceRecordsetRange[] Ranges(SourceRecordsetRange[] sources)
        {
            if (sources != null && sources.Length > 0)
            {
                return sources;
            }
            // When no ranges are given, only the first source that GetInstantiatedSources returns
            // is used, with its current acquisition and entire record. With no sources at all the
            // result is empty and no factory is called.
            IAcquisitionSourceInternal[] all = GetInstantiatedSources();
            return all.Length == 0 ? new SourceRecordsetRange[0] : new SourceRecordsetRange[] {
                new SourceRecordsetRange(all[0].ID, SaveDataRecordSelection.CurrentAcquisition, SaveDataTimeSelection.EntireRecord, 0, 0) };
        }

        public IAcquisitionSourceInformation GetSourceInformation(string sourceType)
        {
            IAcquisitionSourceFactory f = FactoryOf(sourceType);
            // The entry returned may be one matched by its alternate restore type.
            return f == null ? null : Array.Find(f.SupportedSources, s => s.SourceType == sourceType || s.AlternateRestoreType == sourceType);
        }

        public bool CanSaveData(Identifier idSource)
        {
            IAcquisitionSourceFactory f = FactoryOf(idSource);
            // A source without a recorded factory reports that it cannot be saved.
            return f != null && f.CanSaveData(idSource);
        }

        public IAcquisitionSourceInformation[] AvailableSources
        {
            get
            {
                List<IAcquisitionSourceInformation> list = new List<IAcquisitionSourceInformation>();
                foreach (IAcquisitionSourceFactory f in m_factories)
                {
                    list.AddRange(f.SupportedSources);
                }
                return list.ToArray();
            }
        }

        public string[] HWInventoryStrings
        {
            get
            {
                List<string> list = new List<string>();
                foreach (IAcquisitionSourceFactory f in m_factories)
                {
                    list.AddRange(f.GetHWInventoryVersionStrings());
                }
                return list.ToArray();
            }
        }

        public double? DefaultCF
        {
            get
            {
                // Comes from the first factory or source that implements IProvideDefaultSettings,
                // and is null when none does.
                IProvideDefaultSettings d = GetClassSetupUIObject(typeof(IProvideDefaultSettings), null) as IProvideDefaultSettings;
                return d == null ? (double?)null : d.CF;
            }
        }

        public double? DefaultSpan
        {
            get
            {
                IProvideDefaultSettings d = GetClassSetupUIObject(typeof(IProvideDefaultSettings), null) as IProvideDefaultSettings;
                return d == null ? (double?)null : d.Span;
            }
        }
        #endregion

        #region IAcquisitionSourcePluginsInternal
        public IAcquisitionSourceInternal CreateSource(string sourceType, Identifier identifier, string initializationParameter)
        {
            IAcquisitionSourceFactory f = FactoryOf(sourceType);
            // The factory receives the primary SourceType of the matched information, so a request
            // made with an alternate restore type creates the primary type. Because f was found
            // with the same test, the information lookup here finds an entry.
            IAcquisitionSourceInternal src = f == null ? null : f.CreateSource(GetSourceInformation(sourceType).SourceType, identifier, initializationParameter);
            if (src == null)
            {
                return null;
            }
            // The identifier is set and Initialize runs before the source enters the maps, so
            // lookups through GetSourceInstance find only initialized sources. A repeated
            // identifier overwrites both entries.
            src.SetIdentifier(identifier);
            src.Initialize();
            lock (m_sources)
            {
                m_sources[identifier] = src;
                m_madeBy[identifier] = f;
            }
            if (m_hook != null)
            {
                m_hook(sourceType, identifier, true);
            }
            return src;
        }

        public void RemoveSource(Identifier identifier)
        {
            IAcquisitionSourceInternal src;
            lock (m_sources)
            {
                // An unknown identifier returns at once, so a second removal does nothing.
                if (!m_sources.TryGetValue(identifier, out src))
                {
                    return;
                }
                m_sources.Remove(identifier);
                m_madeBy.Remove(identifier);
            }
            // The hook is told about the removal before Dispose runs.
            if (m_hook != null)
            {
                m_hook(src.Info.SourceType, identifier, false);
            }
            src.Dispose();
        }

        public IAcquisitionSourceInternal[] GetInstantiatedSources()
        {
            // Copies the values under the lock, so callers can loop over the result, or remove
            // sources as Dispose does, while the maps change.
            lock (m_sources) return new List<IAcquisitionSourceInternal>(m_sources.Values).ToArray();
        }

        public void SetDiagnosticsState(DiagnosticsState state)
        {
            foreach (IAcquisitionSourceFactory f in m_factories)
            {
                f.SetDiagnosticsState(state);
            }
        }

        public void RegisterAnalysis(Identifier analysisId)
        {
            foreach (IAcquisitionSourceFactory f in m_factories)
            {
                f.RegisterAnalysis(analysisId);
            }
        }

        public void UnregisterAnalysis(Identifier analysisId)
        {
            foreach (IAcquisitionSourceFactory f in m_factories)
            {
                f.UnregisterAnalysis(analysisId);
            }
        }

        public AcquisitionSourceCreationHook HookCreation
        {
            set { m_hook = value; }
        }
        #endregion

        public void Dispose()
        {
            // Sources are removed first, each with its hook call and Dispose, while the factories
            // that made them still exist. The factories are disposed last.
            foreach (IAcquisitionSourceInternal s in GetInstantiatedSources())
            {
                RemoveSource(s.ID);
            }
            foreach (IAcquisitionSourceFactory f in m_factories)
            {
                f.Dispose();
            }
        }
    }
}
