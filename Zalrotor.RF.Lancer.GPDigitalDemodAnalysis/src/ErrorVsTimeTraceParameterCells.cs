/*
 * Provides the single error-versus-time trace as a trace cell. Its processing, saving and source
 * settings are not stored here but forwarded to the shared GP digital demod parameters of the
 * owning analysis. Its settings description follows the shared trace description while trace
 * averaging is enabled and reads "Normal" otherwise. Dependencies registered in CreateDependencies
 * make that description recompute when either input changes.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	/// <summary>
	///This class contains the parameters that drive the GPDigitalDemodAnalysis measurement's displays.
	/// </summary>
	/// <remarks> 
	/// </remarks>
	///<TestStage Level="Implemented">Alpha</TestStage>
	public class ErrorVsTimeTraceParameterCells : TraceCells, IErrorVsTimeTraceParameters
	{
        #region Member Variables
        private IGPDigitalDemodParameters m_sharedParameters;
        #endregion

        //------------------------------------------------------------------------------
        #region Constructor
        public ErrorVsTimeTraceParameterCells( InstrumentStateDatabase db, string name, string description,
            TraceSelection trace, bool defaultActive, bool defaultEnabled, IAnalysis analysis )
            : base( db, name, description, trace, defaultActive, defaultEnabled )
        {
            // The shared parameters are looked up once per instance from the analysis, and every
            // forwarding property below reads from their trace parameters.
            m_sharedParameters = MeasurementsFactory.GetGPDigitalDemodParameters( analysis );
        }
        #endregion
        //------------------------------------------------------------------------------
        #region CreateChildren
        public override void CreateChildren()
        {
            base.CreateChildren();
        }
        #endregion
        //------------------------------------------------------------------------------
        #region Update
        public override void Update()
        {
            base.Update();
        }
        #endregion
        //------------------------------------------------------------------------------
        #region CreateDependencies
        public override void CreateDependencies()
        {
            base.CreateDependencies();
            // Both inputs of GetDerivedSettingsDescription are registered, so the description cell
            // is recalculated when the shared description or the averaging switch changes.
            this.SettingsDescriptionCell.MakeDependentOn(((ITraceParameters)m_sharedParameters.TraceParameters).SettingsDescription);
            this.SettingsDescriptionCell.MakeDependentOn(m_sharedParameters.EnableTraceAveraging);
        }
        #endregion

        #region Overrides
        /// <summary>
        /// With averaging on, the text is whatever the shared trace parameters report; with it off,
        /// the fixed string "Normal" is returned whatever their content.
        /// </summary>
        protected override string GetDerivedSettingsDescription()
        {
            if ( m_sharedParameters.EnableTraceAveraging.Value )
            {
                return ((ITraceParameters)m_sharedParameters.TraceParameters).SettingsDescription.Value;
            }
            return "Normal";
        }
        #endregion

        #region ITraceParameters Members

        /// <summary>
        /// Counted-processing state comes straight from the shared trace parameters, so setting a
        /// value through these objects changes it for the analysis.
        /// </summary>
        public INumericParameter NumberOfProcessedTraces
        {
            get
            {
                return m_sharedParameters.TraceParameters.NumberOfProcessedTraces;
            }
        }

        public INumericParameter CurrentProcessedTraceNumber
        {
            get
            {
                return m_sharedParameters.TraceParameters.CurrentProcessedTraceNumber;
            }
        }

        public IBooleanParameter ResetProcessing
        {
            get
            {
                return m_sharedParameters.TraceParameters.ResetProcessing;
            }
        }

        public IBooleanParameter EnableCountedTraceProcessing
        {
            get
            {
                return m_sharedParameters.TraceParameters.EnableCountedTraceProcessing;
            }
        }

        #endregion


        #region ISavableTraceParameters Members

        /// <summary>
        /// Source selection, file name and saved-trace display also forward to the shared trace
        /// parameters.
        /// </summary>
        public IEnumParameter<TraceDataSource> TraceContent
        {
            get
            {
                return m_sharedParameters.TraceParameters.TraceContent;
            }
        }

        public Zalrotor.RF.RSA.Shared.IStringParameter SourceFilename
        {
            get
            {
                return m_sharedParameters.TraceParameters.SourceFilename;
            }
        }

        /// <summary>
        /// Both file extensions are null; this class supplies no extension for saving or recalling.
        /// </summary>
        public string SaveFileExtension
        {
            get
            {
                return null;
            }
        }

        public string RecallFileExtension
        {
            get
            {
                return null;
            }
        }

        public Zalrotor.RF.RSA.Shared.IBooleanParameter ShowSavedTrace
        {
            get
            {
                return m_sharedParameters.TraceParameters.ShowSavedTrace;
            }
        }

        #endregion
    }
}
