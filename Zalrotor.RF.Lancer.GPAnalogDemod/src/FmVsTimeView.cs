using System.Windows.Forms;
using System.Runtime.Versioning;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;
using static Zalrotor.RF.Lancer.PluginsShared.TimePlot;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPAnalogDemod
{
    /// <summary>
    /// Summary description for FmVsTimeView
    /// </summary>
    class FmVsTimeView : AnalogDemodVsTimeView
    {
        private IAnalogDemodVsTimeParameters m_fmParameters;  // set by the FmMeasurement
        
        private static MeasurementViewInformation[] s_infos =
            {   FmVsTimeInformation.Information                    };

        public FmVsTimeView(IRSASystem system, IMeasurement measurement, int viewId)
            : base(system, measurement, viewId, new FmVsTimeInformation())
        {
            // Set the name to be the view's name:
            this.Text = FmVsTimeInformation.Information.DisplayName;

            // The cast yields null for any other measurement type, so the next line would throw;
            // this view must be built with an FmMeasurement.
            FmMeasurement fmMeas = measurement as FmMeasurement;

            // order matters here - tell the measurement to show itself and register the view to create
            // the results.
            FmParameters = fmMeas.Parameters;
            // Parameters must be set before results, because the FmResults setter reads
            // m_fmParameters to build the trace information.
            FmResults = fmMeas.Results;
        }

        /// <summary>
        /// Set the FM parameters
        /// </summary>
        public IAnalogDemodVsTimeParameters FmParameters
        {
            // Keeps a typed copy for this view and also hands the same object to the base class.
            set 
            {
                m_fmParameters = value;
                Parameters = value;
            }
        }

        /// <summary>
        /// Generate a FM result object and pass it to the base class.
        /// </summary>
        public IAnalogDemodVsTimeResults FmResults
        {
            set
            {
                // value is already this interface type, so the cast changes nothing.
                IAnalogDemodVsTimeResults resultCells = (IAnalogDemodVsTimeResults)value;

                // One trace, pairing the FM trace parameters with the result trace; this relies on
                // FmParameters having been set first.
                TraceInformation[] tracesInfo = new TraceInformation[]
                {
                    new TraceInformation(m_fmParameters.TraceParams, value.ResultTrace)
                };
            
                SetResults(resultCells, tracesInfo);
            }
        }

        protected override
        ControlPanel CreateControlPanel(IAnalogDemodVsTimeParameters parameters, ILancerAnalysisParameters systemParameters)
        {
            FMControlPanel panel = new FMControlPanel(parameters, systemParameters, "FM Settings");
            // The panel gets the same measurement id as the view.
            panel.MeasurementId = m_measurementId;
            panel.Markers = systemParameters.Markers;
            return panel;
        }

        public static IMeasurementViewInformation[] Information
        {
            get
            {
                return s_infos;
            }
        }

    } // End FmVsTimeView
}
