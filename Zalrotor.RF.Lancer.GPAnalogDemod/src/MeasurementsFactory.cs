using System.Collections.Specialized;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    /// <summary>
    /// Factory for creating GPAnalogDemod measurements in RSA
    /// </summary>
    public class MeasurementsFactory : MeasurementFactoryBase
    {
        #region private member data

        private MeasurementsSharedCells m_sharedCells = null;

        // This is required in order to access non-static methods.
        private static MeasurementsFactory s_factory = null;

        private ListDictionary m_sharedSpectrumMeasurements = new ListDictionary();

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public MeasurementsFactory()
            : base()
        {
            // Each new instance replaces the static reference that the accessors use.
            s_factory = this;
        }

        #endregion

        #region For Internal Plugin Use

        public static AnalogDemodVsTimeSharedParameterCells AnalogDemodVTimeParamCells
        {
            get
            {
                // Returns null until a factory exists and CreateCells has run at least once.
                if (s_factory != null && s_factory.m_sharedCells != null)
                {
                    return s_factory.m_sharedCells.AnalogDemodVTimeParameterCells;
                }
                return null;
            }
        }

        public static MeasurementsSharedCells GetSpecanSharedCells(IAnalysis analysis)
        {
            if (s_factory != null)
            {
                // Takes the state stored for this analysis and returns null when it is not
                // MeasurementsSharedCells; a null analysis throws here.
                return s_factory.GetAnalysisState(analysis.ID) as MeasurementsSharedCells;
            }
            return null;
        }
       
        #endregion

        #region Public methods
        /// <summary>
        /// Gets the plugin name, which must match the plugin directory name
        /// where this plugin is installed.
        /// </summary>
        public override string Name
        {
            get
            {
                // This must match the directory the plugin is installed in, or it will not be
                // located.
                return "GPAnalogDemod";
            }
        }

        /// <summary>
        /// Perform startup tasks for this plugin.  This method is called at startup so that
        /// plugin creation can be handled quickly when creating analyses.
        /// </summary>
        /// <param name="system">Measurement namespace used for this plugin.</param>
        public override void Initialize(IRSASystem system)
        {
            //Add all of the Measurements in this plugin here
            AddMeasInfo(typeof(FmMeasurement), FmVsTimeInformation.Information);

            // Add all of the FM Vs Time views.
            foreach (IMeasurementViewInformation vi in FmVsTimeView.Information)
            {
                AddViewInfo(typeof(FmVsTimeView), vi);
            }

            //Add all of the Measurements in this plugin here
            AddMeasInfo(typeof(PmMeasurement), PmVsTimeInformation.Information);

            // Add all of the PM Vs Time views.
            foreach (IMeasurementViewInformation vi in PmVsTimeView.Information)
            {
                AddViewInfo(typeof(PmVsTimeView), vi);
            }

            //Add all of the Measurements in this plugin here
            AddMeasInfo(typeof(AmMeasurement), AmVsTimeInformation.Information);

            // Add all of the AM Vs Time views.
            foreach (IMeasurementViewInformation vi in AmVsTimeView.Information)
            {
                AddViewInfo(typeof(AmVsTimeView), vi);
            }


            // The base call comes last so that every registration added above is present when it
            // runs.
            base.Initialize(system);
        }

        /// <summary>
        /// This method creates a measurement and initializes its facade.
        /// </summary>
        /// <param name="analysis">The Analysis to which the measurement will be added.</param>
        /// <param name="measurementIdentifier">The identifier the measurement should have when
        /// it is created.</param>
        /// <returns>The created measurement instance.</returns>
        public override IMeasurementInternal CreateMeasurement(IAnalysis analysis,
         string measurementIdentifier)
        {
            // The base creates the measurement instance, and the facade is set up afterwards.
            IMeasurementInternal measurement = base.CreateMeasurement(analysis, measurementIdentifier);

            InitializeMeasurementFacade(analysis, measurement, measurementIdentifier);

            // Return a reference to the created measurement.
            return measurement;
        }

        /// <summary>
        /// This method creates the shared cells needed to support the plugin.
        /// </summary>
        /// <param name="analysis">The current analysis</param>
        /// <returns>The created cell</returns>
        protected override Cell CreateCells(IAnalysis analysis)
        {
            // Each call replaces the shared field, so AnalogDemodVTimeParamCells returns the cells
            // of the analysis created last rather than the current one.
            m_sharedCells = new MeasurementsSharedCells(Sys.ISDB as InstrumentStateDatabase, "common", analysis);
            // The returned cell is what the base keeps as this analysis's state, which
            // GetSpecanSharedCells reads back.
            return m_sharedCells;
        }

        #endregion

        /// <summary>
        /// Initializes the facade of a newly created measurement.
        /// </summary>
        /// <param name="analysis"></param>
        /// <param name="measurement"></param>
        /// <param name="measId"></param>
        private void InitializeMeasurementFacade(IAnalysis analysis, IMeasurementInternal measurement, string measId)
        {
        }

    }
}
