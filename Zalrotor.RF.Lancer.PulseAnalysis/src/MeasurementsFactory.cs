using System;
using System.Collections.Specialized;
using System.Collections.Generic;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// The MeasurementsFactory class is derived from MeasurementFactoryBase.
    /// </summary>
    /// MeasurementFactoryBase provides standard implementation for Plugin factory interface methods,
    /// such as SaveAnalysisStateSettings, RecallAnalysisStateSettings, PanelColumnsNeeded.
    /// The developer only needs to implement those interface methods that are
    /// specific to the analysis.
    public class MeasurementsFactory : PluginsShared.MeasurementFactoryBase
    {
        /// <summary>
        /// Set in Initialize; until then GetPulseParameters returns null for every analysis.
        /// </summary>
        static MeasurementsFactory s_factory;

        // Keep track of measurements to support multiple facades
        private ListDictionary m_sharedMeasurements = new ListDictionary();

        /// <summary>
        /// MeasurementsFactory developers should implement their constructor.
        /// </summary>
        public MeasurementsFactory()
        {
        }

        protected override Cell CreateCells(IAnalysis analysis)
        {
            // Every analysis gets its own PulseCells named "Pulse", built on the system state
            // database; CreateMeasImpl later reads it back through GetAnalysisState as the shared
            // cells.
            return new PulseCells(Sys.ISDB as InstrumentStateDatabase, analysis, "Pulse");
        }
        
        /// <summary>
        /// Returns null before Initialize has run, or when the analysis state is not an
        /// IPulseParameters.
        /// </summary>
        public static IPulseParameters GetPulseParameters(IAnalysis analysis)
        {
            if (s_factory != null)
            {
                return s_factory.GetAnalysisState(analysis.ID) as IPulseParameters;
            }

            return null;
        }

        /// <summary>
        /// Developers should define "Name" property.
        /// By convention this should match the name of the assembly / plugin being developed.
        /// </summary>
        public override string Name { get { return "Pulse"; } }

        /// <summary>
        /// This method is called if the module is properly loaded. Developers should perform 
        /// those initialization work here, such as Adding Views and Measurements.
        /// </summary>
        /// <param name="system"></param>
        public override void Initialize(IRSASystem system)
        {
            s_factory = this;
            
            // The views and measurements are registered only when software option 4 or 81 is
            // enabled; without either, the plugin still initializes the base but offers no pulse
            // measurements.
            if (system.Options.EnabledOptions.SoftwareOptionEnabled(4) || system.Options.EnabledOptions.SoftwareOptionEnabled(81))
            {
                // Add Views - Measurement/View pairs must be added in the correct order, as the order here is used to generate the UI
                AddMeasInfo(typeof(ResultsTableMeasurement), (IMeasurementViewInformation)ResultsTableMeasurement.Information);
                foreach (IMeasurementViewInformation info in ResultsTableView.Information)
                {
                    AddViewInfo(typeof(ResultsTableView), info);
                }

                AddMeasInfo(typeof(PulseTraceMeasurement), (IMeasurementViewInformation)PulseTraceMeasurement.Information);
                foreach (IMeasurementViewInformation info in PulseTraceView.Information)
                {
                    AddViewInfo(typeof(PulseTraceView), info);
                }

                AddMeasInfo(typeof(StatisticsMeasurement), (IMeasurementViewInformation)StatisticsMeasurement.Information);
                foreach (IMeasurementViewInformation info in StatisticsView.Information)
                {
                    AddViewInfo(typeof(StatisticsView), info);
                }
            }

            // Runs after the Add calls so the base sees the complete measurement and view list.
            base.Initialize(system);
        }

        /// <summary>
        /// Create the measurement and set up its shared implementation.
        /// </summary>
        /// <param name="analysis"></param>
        /// <param name="measurementIdentifier"></param>
        /// <returns></returns>
        public override IMeasurementInternal CreateMeasurement(IAnalysis analysis, string measurementIdentifier)
        {
            // The facade is set up after the base creates the measurement, so unsupported
            // identifiers pass through unchanged.
            IMeasurementInternal meas = base.CreateMeasurement(analysis, measurementIdentifier);
            InitializeMeasurementFacade(analysis, meas);
            return meas;
        }

        /// <summary>
        /// Set up the measurement implementation for multifacade support.
        /// </summary>
        /// <param name="analysis"></param>
        /// <param name="measurement"></param>
        private void InitializeMeasurementFacade(IAnalysis analysis, IMeasurementInternal measurement)
        {
            if (IsMeasurementSupported(measurement.Type.MeasurementIdentifier))
            {
                // Measurements of one analysis share a single PulseMeasurement, so the table,
                // trace and statistics all work from the same implementation.
                PulseMeasurement measObj = CreateMeasImpl(analysis);

                // Can't directly set the implementation object for single facade measurements.
                MeasurementFacade facade = measurement as MeasurementFacade;
                // A measurement that is not a MeasurementFacade still causes the shared object to
                // be created and registered, but it is not attached.
                if (facade != null)
                {
                    facade.Implementation = measObj;
                }
            }
        }

        /// <summary>
        /// Create the measurement implementation object, or reuse an old one. 
        /// This is done here instead of the measurement itself (as with single facade support) 
        /// to avoid duplicating logic to handle reusing existing objects.
        /// </summary>
        /// <returns></returns>
        private PulseMeasurement CreateMeasImpl(IAnalysis analysis)
        {
            // At most one implementation per analysis ID; a second request for the same analysis
            // returns the stored object instead of building another.
            PulseMeasurement measObj = GetSharedMeasurement(analysis.ID);

            if (measObj == null)
            {
                measObj = new PulseMeasurement(Sys);
                measObj.SharedCells = GetAnalysisState(analysis.ID) as PulseCells;
                // The factory subscribes before storing the object so that removal of the last
                // facade always clears the dictionary entry.
                measObj.LastFacadeRemoved += OnSharedMeasurementLastFacadeRemoved;
                m_sharedMeasurements.Add(analysis.ID, measObj);
            }

            return measObj;
        }

        private void OnSharedMeasurementLastFacadeRemoved(object sender, EventArgs e)
        {
            // Don't need locking, because no external interaction when last facades are removed.
            PulseMeasurement measObj = sender as PulseMeasurement;
            if (measObj != null)
            {
                // Disposes first, then removes the entry; the next CreateMeasImpl for this
                // analysis then builds a fresh object rather than reusing a disposed one.
                measObj.Dispose();
                RemoveSharedMeasurement(measObj.Analysis.ID);
            }
        }

        private PulseMeasurement GetSharedMeasurement(Identifier analysisId)
        {
            PulseMeasurement meas = null;
            // ListDictionary returns null for a missing key anyway; the Contains check keeps the
            // lookup explicit.
            if (m_sharedMeasurements.Contains(analysisId))
            {
                meas = m_sharedMeasurements[analysisId] as PulseMeasurement;
            }
            return meas;
        }

        private void RemoveSharedMeasurement(Identifier analysisId)
        {
            // Removing an ID that is not present is a no-op.
            if (m_sharedMeasurements.Contains(analysisId))
            {
                m_sharedMeasurements.Remove(analysisId);
            }
        }
    }
}
