using System;
using System.Collections;
using System.Collections.Specialized;
using System.Xml;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// A class to manage specific measurement views, containing
    /// and managing measurement factories and creating measurements on demand.
    /// </summary>
    public class MeasurementPlugins : IMeasurementPlugins, IDisposable
    {
        #region Member Data

        /// <summary>
        /// An indexed collection of measurement factories.
        /// </summary>
        private ListDictionary m_factories;

        /// <summary>
        /// A flat listing of measurement views offered by this
        /// collection of measurement factories.
        /// </summary>
        private ArrayList m_availableMeasurements;

        /// <summary>
        /// Local reference of the rsa system.
        /// </summary>
        private IRSASystem m_system;

        /// <summary>
        /// File used to persist measurements that are added during
        /// discovery.
        /// </summary>
        private string m_persistFile;

        /// <summary>
        /// Each factory once, in discovery order; m_factories instead holds one entry per
        /// measurement identifier, so a factory may appear there many times.
        /// </summary>
        private ArrayList m_justTheFactories = new ArrayList();

        #endregion

        #region Constructor


        /// <summary>
        /// No persist file is passed, so Initialize falls back to the system's "persistFile"
        /// subsystem object if present.
        /// </summary>
        public MeasurementPlugins(IRSASystem system)
        {
            this.Initialize(system, null);
        }


        #endregion
        #region Public Methods
        
        /// <summary>
        /// Discovers available measurements.
        /// </summary>
        public void DoDiscovery()
        {
            // Plugin lookup is reset to the default path on every discovery.
            PluginManager.PluginPath = PluginManager.DefaultPluginPath;
            // Only types implementing the criteria type are loaded; the first array matches the
            // single criteria passed.
            Type[][] factoryTypes = PluginManager.LoadPluginTypes(new Type[] {this.CriteriaType});
            DoDiscovery(factoryTypes[0]);


        }

        /// <summary>
        /// Discovers and retrieves measurement factories.
        /// </summary>
        /// <param name="factories">Array of IMeasurementFactory objects.</param>
        public void DoDiscovery(Type[] factories)
        {
            // A null list discovers nothing.
            if (factories == null)
                return;

            object newFac;

            lock (this)
            {
                foreach (Type factory in factories)
                {
                    try
                    {
                        // A factory that cannot be created aborts discovery; factories added
                        // before it stay registered.
                        newFac = PluginManager.CreateInstance(factory);
                    }
                    catch (Exception e)
                    {
                        MeasurementException me = new MeasurementException("Cant create Measurement Factory", e);
                        throw me;
                    }
                    // An instance not implementing the factory interface becomes null and is
                    // ignored by AddMeasurementFactory.
                    this.AddMeasurementFactory(newFac as IMeasurementFactory);
                }
            }
        }

        /// <summary>
        /// Gets the managed criteria type for the plugin Manager.
        /// </summary>
        public Type CriteriaType
        {
            get { return typeof(IMeasurementFactory); }
        }

        /// <summary>
        /// Collection of all available, all offered, measurement views.
        /// </summary>
        public IMeasurementViewInformation[] AvailableMeasurementViews
        {
            get
            {
                IMeasurementViewInformation[] info;

                // A copy is returned so callers can enumerate without holding the lock.
                lock (m_availableMeasurements.SyncRoot)
                {
                    info = new IMeasurementViewInformation[m_availableMeasurements.Count];
                    m_availableMeasurements.CopyTo(info, 0);
                }
                return info;
            }
        }

        /// <summary>
        /// Requests all active factories a create state for their 
        /// measurements.
        /// </summary>
        /// <param name="analysisId">Analysis.</param>
        public void CreateState(Identifier analysisId)
        {
            foreach (IMeasurementFactory mf in m_justTheFactories)
            {
                if (mf != null)
                    mf.CreateState(analysisId);
            }
        }


        /// <summary>
        /// Informs all active factories that an R.I.P. is being performed and any
        /// legacy state associated with this analysis state can be disposed of.
        /// </summary>
        /// <param name="analysisId">RIP'ed Analysis.</param>
        public void DisposeState(Identifier analysisId)
        {
            foreach (IMeasurementFactory mf in m_justTheFactories)
            {
                if (mf != null)
                    mf.DisposeState(analysisId);
            }
        }

        /// <summary>
        /// Retrieves a new measurement if possible.
        /// </summary>
        /// <param name="analysis">Analysis context for the new measurement.</param>
        /// <param name="measurementIdentifier">Identifier for the measurement.</param>
        /// <returns>New measurement.</returns>
        public IMeasurementInternal CreateMeasurement(IAnalysis analysis, string measurementIdentifier)
        {
            IMeasurementInternal newMeasurement = null;
            IMeasurementFactory factory = null;
            string key = String.Empty;

            // Only the lookup is locked; the factory call runs outside it so a slow factory does
            // not block other lookups.
            lock (m_factories.SyncRoot)
            {
                if (m_factories.Contains(measurementIdentifier))
                {
                    key = measurementIdentifier;
                    factory = m_factories[measurementIdentifier] as IMeasurementFactory;
                }
            }

            if (factory != null)
                newMeasurement = factory.CreateMeasurement(analysis, measurementIdentifier);
            return newMeasurement;
        }


        /// <summary>
        /// Retrieves a new measurement view if possible.
        /// </summary>
        /// <param name="measurement">Measurement.</param>
        /// <param name="viewIdentifier">Identifier for the measurement view.</param>
        /// <returns>New measurement view.</returns>
        public RSAView CreateMeasurementView(IMeasurement measurement, int viewIdentifier)
        {
            RSAView newView = null;
            IMeasurementFactory factory = null;
            string key = String.Empty;
            // The view is built by the factory that registered the measurement's identifier;
            // unknown identifiers give null.
            string measurementKey = measurement.Type.MeasurementIdentifier;

            lock (m_factories.SyncRoot)
            {
                if (m_factories.Contains(measurementKey))
                {
                    key = measurementKey;
                    factory = m_factories[measurementKey] as IMeasurementFactory;
                }
            }

            if (factory != null)
            {
                try
                {
                    newView = factory.CreateMeasurementView(measurement, viewIdentifier);
                }
                catch (Exception e)
                {
                    // Any factory failure is wrapped so callers see one exception type.
                    throw new InvalidOperationException("CreateMeasurementView error", e);
                }
            }
            return newView;
        }

        /// <summary>
        /// Saves its internal state to a writer for a designated analysis ID.
        /// </summary>
        /// <param name="analysisId">Identifier.</param>
        /// <param name="writer">Writer.</param>
        /// <param name="saveWhat">Save subset</param>
        public void Save(Identifier analysisId, XmlWriter writer, SaveSubset saveWhat)
        {
            foreach (IMeasurementFactory mf in m_justTheFactories)
            {
                if (mf != null)
                {
                    // Each factory's state is wrapped in an element named after the factory;
                    // Restore matches on that name.
                    writer.WriteStartElement(mf.Name);
                    try
                    {
                        mf.Save(analysisId, writer, saveWhat);
                    }
                    finally
                    {
                        // The element is closed even if the factory throws, keeping the document
                        // well formed.
                        writer.WriteEndElement();
                    }
                }
            }
        }
        
        /// <summary>
        /// Attempts to restore any saved information to the factories.
        /// </summary>
        /// <param name="analysisId">Analysis ID.</param>
        /// <param name="reader">Data with saved information.</param>
        /// <param name="restoreWhat">Subset of data to restore.</param>
        public void Restore(Identifier analysisId, XmlReader reader, SaveSubset restoreWhat)
        {
            // Factories are struck off as they restore; those left are defaulted, so every factory
            // ends either restored or defaulted.
            ArrayList leftovers = new ArrayList(m_justTheFactories);

            string expectedRootName = null;
            // A null reader skips straight to defaulting, which is how Default works.
            while (reader != null)
            {
                // The first element name seen is taken as the enclosing root for the child scan.
                if (expectedRootName == null)
                    expectedRootName = reader.Name;
                string factoryName = XmlHelpers.SkipToNextChildInComplexElement2(reader, expectedRootName);
                if (factoryName == null)
                    break;

                IMeasurementFactory factory = GetFactory(factoryName);
                // Unknown factory names and empty elements are skipped and the factory stays on
                // the leftover list.
                if (factory != null && !reader.IsEmptyElement)
                {
                    reader.ReadStartElement(factoryName);
                    reader.MoveToContent();
                    factory.Restore(analysisId, reader, restoreWhat);
                    leftovers.Remove(factory);
                }
                else
                    reader.Skip();
            }

            // any and all factories that didn't get restored should be defaulted
            foreach (IMeasurementFactory mf in leftovers)
            {
                if (mf != null)
                    mf.Default(analysisId, restoreWhat);
            }
        }


        /// <summary>
        /// Resets to the default state.
        /// </summary>
        /// <param name="analysisId">Analysis ID.</param>
        /// <param name="defaultWhat">Subset to default.</param>
        public void Default(Identifier analysisId, SaveSubset defaultWhat)
        {
            // Restoring from nothing defaults every factory.
            Restore(analysisId, null, defaultWhat);
        }


        /// <summary>
        /// To support the IDisposable pattern.
        /// </summary>
        public void Dispose()
        {
            IMeasurementFactory factory = null;

            foreach (object entry in m_justTheFactories)
            {
                factory = entry as IMeasurementFactory;
                if (factory != null)
                    factory.Dispose();
            }
        }
        #endregion

        #region Private Methods
        private void Initialize(IRSASystem system, string persistFile)
        {
            m_factories = new ListDictionary();
            m_availableMeasurements = new ArrayList();
            m_system = system;
            m_persistFile = null;

            if (persistFile != null)
            {
                m_persistFile = persistFile;
                return;
            }

            // Attempt to get the id from the system instance.
			if (system != null && system.SubsystemObjects.Contains("persistFile"))
			{
				m_persistFile = (string)system.SubsystemObjects["persistFile"];
			}
        }

        /// <summary>
        /// Adds an available measurement to the list of available measurements.
        /// </summary>
        /// <param name="info">Add it.</param>
        private void AddToAvailableMeasurements(IMeasurementViewInformation info)
        {
            m_availableMeasurements.Add(new MeasurementViewInformation(info));
        }

        /// <summary>
        /// Adds a factory and its available measurements to the internal structures.
        /// </summary>
        /// <param name="factory">New measurement factory.</param>
        private void AddMeasurementFactory(IMeasurementFactory factory)
        {
            if (factory != null)
            {
                IMeasurementViewInformation[] viewInfos;
                try
                {
                    // Initialization or view listing failure aborts the add before the factory is
                    // registered.
                    factory.Initialize(m_system);
                    viewInfos = factory.SupportedMeasurementViews;
                }
                catch (Exception e)
                {
                    MeasurementException me = new MeasurementException("Problem initializing measurement factory", e);
                    throw me;
                }

                // Registered only after successful initialization.
                m_justTheFactories.Add(factory);

                foreach (IMeasurementViewInformation viewInfo in viewInfos)
                {
                    if (viewInfo.MeasurementIdentifier != null)
                        m_factories.Add(viewInfo.MeasurementIdentifier, factory);
                    this.AddToAvailableMeasurements(viewInfo);
                }
            }
        }

        /// <summary>
        /// Attempts to retrieve a factory given its managed name.
        /// </summary>
        /// <param name="factoryName">e.g.) TypeInformation.Name</param>
        /// <returns>IMeasurementFactory if it m_justTheFactories[factoryName] exists</returns>
        private IMeasurementFactory GetFactory(string factoryName)
        {
            IMeasurementFactory factory = null;

            foreach (IMeasurementFactory mf in m_justTheFactories)
            {
                if (mf != null && mf.Name == factoryName)
                {
                    factory = mf;
                    break;
                }
            }
            return factory;
        }

        #endregion
    }

    /// <summary>
    /// Internal measurement factory exception.
    /// </summary>
    class MeasurementException : System.ApplicationException
    {
        public MeasurementException(string msg, Exception inner)
            : base(msg, inner)
        {
        }
    }
}
