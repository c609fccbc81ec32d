using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    /// <summary>
    /// Implementation of Pulse Modulation VsTime view.
    /// </summary>
    class PmVsTimeView : PMViewBase
    {
        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="system">The system interface.</param>
        /// <param name="measurement">The measurement instance.</param>
        /// <param name="viewId">Identifier for this view.</param>
        public PmVsTimeView(IRSASystem system, IMeasurement measurement, int viewId)
            : base(system, measurement, viewId, new PmVsTimeInformation())
        {
            // The window title comes from the shared static measurement information, not from the
            // information instance passed to the base class.
            Text = PmVsTimeInformation.Information.DisplayName;

            // This is an 'as' cast. The two lines below dereference measure, so the measurement
            // must be a PmMeasurement.
            PmMeasurement measure = measurement as PmMeasurement;

            // Fill in the generic stuff.
            PmParameters = measure.Parameters;
            // PmResults reads m_pmParameters, so parameters must be assigned first. Swapping these
            // two lines would dereference a null field.
            PmResults = measure.Results;
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the information.
        /// </summary>
        public static IMeasurementViewInformation[] Information
        {
            get
            {
                return s_infos;
            }
        }

        /// <summary>
        /// Sets the Pm_VsTime parameters.
        /// </summary>
        public IPmParameters PmParameters
        {
            set
            {
                // The typed copy is kept for PmResults. The base class only holds the parameters
                // as IAnalogDemodVsTimeParameters.
                m_pmParameters = value;
                // Assigning the base property rebinds every control and builds the PM control
                // panel through CreateControlPanel.
                Parameters = value;
            }
        }

        /// <summary>
        /// Sets the Pm_VsTime results.
        /// </summary>
        public IAnalogDemodVsTimeResults PmResults
        {
            set
            {
                // Fill in the generic stuff, and let the base class handle it.
                IAnalogDemodVsTimeResults results = value;
                // Pulse modulation plots a single trace, pairing the PM trace settings with the
                // result trace.
                SetResults(results, new TimePlot.TraceInformation(m_pmParameters.TraceParams, value.ResultTrace));
            }
        }
        #endregion Properties

        #region Other Methods

        /// <summary>
        /// Create the Control Panel.
        /// </summary>
        /// <param name="parameters">The measurement's parameters.</param>
        /// <param name="systemParameters">The system parameters.</param> 
        /// <returns>The correct Control Panel.</returns>
        protected override ControlPanel CreateControlPanel(IAnalogDemodVsTimeParameters parameters, ILancerAnalysisParameters systemParameters)
        {
            // The parameters passed in are the same object given to PmParameters, so this 'as'
            // cast gets the PM-specific interface.
            PMControlPanel panel = new PMControlPanel(parameters as IPmParameters, systemParameters);
            // m_measurementId is already set here, because the base constructor assigns it before
            // the derived constructor sets the parameters.
            panel.MeasurementId = m_measurementId;
            panel.Markers = systemParameters.Markers;
            return panel;
        }
        #endregion Other Methods

        #region Data

        /// <summary>
        /// The Pm_VsTime parameters.
        /// </summary>
        private IPmParameters m_pmParameters;

        /// <summary>
        /// The collection of view information for this view.
        /// </summary>
        private static MeasurementViewInformation[] s_infos =
        {
            PmVsTimeInformation.Information
        };
        #endregion Data
    }
}
