/*
 * Builds measurements and views for a plug-in and keeps one cell tree of settings per analysis.
 * Subclasses register measurement types, keyed by measurement identifier, and view types, kept in
 * a list, with AddMeasInfo and AddViewInfo. CreateMeasurement and CreateMeasurementView then build
 * those types by reflection and pass in the system stored by Initialize, so Initialize has to run
 * before either of them or CreateState. CreateState asks CreateCells for a tree and stores it
 * under the analysis id in a dictionary guarded by its own lock. Save, Restore and Default find
 * that tree through GetAnalysisState and do nothing when there is none, and DisposeState removes
 * the tree and disposes it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// The standard part of a measurement plug-in's factory: the measurement and view types it
    /// registers (AddMeasInfo/AddViewInfo), made through their constructors (system) and
    /// (system, measurement, view id), and the cells each analysis keeps for the plug-in
    /// (CreateCells, GetAnalysisState), saved, restored and defaulted with the analysis.
    /// </summary>
    [IgnorePluginType]
    public abstract class MeasurementFactoryBase : RemotableObject, IMeasurementFactory
    {
        private IRSASystem m_system;
        /// <summary>
        /// Keyed by MeasurementIdentifier, so registering the same identifier a second time
        /// replaces the earlier type.
        /// </summary>
        private Dictionary<string, KeyValuePair<Type, IMeasurementViewInformation>> m_measurements = new Dictionary<string, KeyValuePair<Type, IMeasurementViewInformation>>();
        /// <summary>
        /// A list, so duplicate registrations are kept, and CreateMeasurementView returns the first
        /// match in registration order.
        /// </summary>
        private List<KeyValuePair<Type, IMeasurementViewInformation>> m_views = new List<KeyValuePair<Type, IMeasurementViewInformation>>();
        /// <summary>
        /// Holds an entry only for analyses whose CreateCells returned a cell; every access below
        /// locks the dictionary itself.
        /// </summary>
        private Dictionary<Identifier, Cell> m_states = new Dictionary<Identifier, Cell>();

        public abstract string Name { get; }

        protected IRSASystem Sys
        {
            get { return m_system; }
        }

        public IMeasurementViewInformation[] SupportedMeasurementViews
        {
            // Builds a new array of the view information on each call; the view types are not
            // exposed.
            get { return m_views.ConvertAll(v => v.Value).ToArray(); }
        }

        protected void AddMeasInfo(Type measurementType, IMeasurementViewInformation info)
        {
            m_measurements[info.MeasurementIdentifier] = new KeyValuePair<Type, IMeasurementViewInformation>(measurementType, info);
        }

        protected void AddViewInfo(Type viewType, IMeasurementViewInformation info)
        {
            m_views.Add(new KeyValuePair<Type, IMeasurementViewInformation>(viewType, info));
        }

        protected bool IsMeasurementSupported(string measurementIdentifier)
        {
            return m_measurements.ContainsKey(measurementIdentifier);
        }

        /// <summary>The cells the plug-in keeps for one analysis; none by default.</summary>
        protected virtual Cell CreateCells(IAnalysis analysis)
        {
            return null;
        }

        /// <summary>The cells CreateCells made for the analysis, null before CreateState.</summary>
        public object GetAnalysisState(Identifier analysisId)
        {
            Cell state;
            lock (m_states)
                return m_states.TryGetValue(analysisId, out state) ? state : null;
        }

        public virtual void Initialize(IRSASystem system)
        {
            m_system = system;
        }

        public virtual IMeasurementInternal CreateMeasurement(IAnalysis analysis, string measurementIdentifier)
        {
            KeyValuePair<Type, IMeasurementViewInformation> entry;
            if (!m_measurements.TryGetValue(measurementIdentifier, out entry))
            {
                return null;
            }
            // The registered type needs a public constructor that takes the system, since
            // Activator.CreateInstance finds its constructor from the arguments given.
            IMeasurementInternal measurement = (IMeasurementInternal)Activator.CreateInstance(entry.Key, m_system);
            MeasurementBase measurementBase = measurement as MeasurementBase;
            // Type is filled only when the constructor left it null, so a measurement that sets
            // its own type keeps it.
            if (measurementBase != null && measurementBase.Type == null)
            {
                measurementBase.Type = entry.Value;
            }
            return measurement;
        }

        public virtual RSAView CreateMeasurementView(IMeasurement measurement, int viewIdentifier)
        {
            foreach (KeyValuePair<Type, IMeasurementViewInformation> view in m_views)
            {
                // Both identifiers must match: with views registered as (A,1) and (A,2),
                // measurement A with view 2 gets the second type.
                if (view.Value.MeasurementIdentifier == measurement.Type.MeasurementIdentifier && view.Value.ViewIdentifier == viewIdentifier)
                {
                    return (RSAView)Activator.CreateInstance(view.Key, m_system, measurement, viewIdentifier);
                }
            }
            return null;
        }

        public virtual void CreateState(Identifier analysisId)
        {
            // When CreateCells returns null nothing is stored, so GetAnalysisState returns null
            // and Save, Restore and Default skip that analysis.
            Cell state = CreateCells(m_system.Analyses.GetAnalysisInstance(analysisId));
            if (state != null)
            {
                lock (m_states) m_states[analysisId] = state;
            }
        }

        public virtual void DisposeState(Identifier analysisId)
        {
            Cell state;
            lock (m_states)
            {
                if (!m_states.TryGetValue(analysisId, out state))
                {
                    return;
                }
                m_states.Remove(analysisId);
            }
            // Dispose runs after the lock is released, so the cell's own disposal never holds
            // m_states.
            state.Dispose();
        }

        public virtual void Save(Identifier analysisId, XmlWriter writer, SaveSubset saveWhat)
        {
            Cell state = GetAnalysisState(analysisId) as Cell;
            // The bitwise test passes when the cell belongs to at least one of the requested
            // subsets.
            if (state != null && (state.SaveSubsetMembership & saveWhat) != 0)
            {
                CellArchive archive = new CellArchive(writer);
                state.Save(archive, saveWhat);
                state.EndSave(archive);
            }
        }

        public virtual void Restore(Identifier analysisId, XmlReader reader, SaveSubset restoreWhat)
        {
            Cell state = GetAnalysisState(analysisId) as Cell;
            CellArchive archive = new CellArchive(reader);
            string cellType, cellName;
            // Restores only when the archive's next cell has the same name as this analysis's cell
            // and its content can be reached.
            if (state != null && archive.ReadStartCell(out cellType, out cellName) && cellName == state.Name && archive.SkipToElementContent())
            {
                state.Restore(archive, restoreWhat);
                // Skipping to the cell's end element and then reading the end tag leaves the
                // reader just past this cell for the caller.
                archive.SkipToEndElement(cellType);
                reader.ReadEndElement();
            }
        }

        public virtual void Default(Identifier analysisId, SaveSubset defaultWhat)
        {
            Cell state = GetAnalysisState(analysisId) as Cell;
            // Both checks are needed: the cell must allow defaulting and belong to a requested
            // subset.
            if (state != null && state.Defaultable && (state.SaveSubsetMembership & defaultWhat) != 0)
            {
                state.MakeDefaultCurrent();
            }
        }

        public virtual void Dispose()
        {
            // The keys are copied first because DisposeState removes entries, and removing from a
            // dictionary while enumerating it throws InvalidOperationException.
            foreach (Identifier id in new List<Identifier>(m_states.Keys))
            {
                DisposeState(id);
            }
        }
    }
}
