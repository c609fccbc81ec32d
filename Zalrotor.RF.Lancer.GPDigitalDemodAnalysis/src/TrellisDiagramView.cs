/*
 * Trellis diagram view that supplies a trellis plot and the generic diagram control panel to
 * DiagramView and shows one yellow result trace. The constructor assigns parameters before results
 * because the results setter reads the stored trace parameters.
 */
using System.Windows.Forms;

using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

using WaveForms = System.Collections.Generic.List<Zalrotor.RF.RSA.Shared.IWaveformResult>;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    internal class TrellisDiagramView : DiagramView
    {
        private ITrellisDiagramParameters m_trellisParameters;
        private static MeasurementViewInformation[] s_infos;

        public TrellisDiagramView(IRSASystem system, IMeasurement measurement,
            int viewId)
            : base(system, measurement, viewId, new TrellisDiagramInformation())
        {
            this.Text = TrellisDiagramInformation.Information.DisplayName;
            TrellisDiagramMeasurement tdMeas = measurement as TrellisDiagramMeasurement;
            // Must precede TrellisResults, whose setter reads m_trellisParameters.TraceParams.
            TrellisParameters = tdMeas.Parameters;
            TrellisResults = tdMeas.Results;
        }

        public ITrellisDiagramParameters TrellisParameters
        {
            set
            {
                m_trellisParameters = value;
                this.Parameters = value;
            }
        }

        public ITrellisDiagramResults TrellisResults
        {
            set
            {
                ITrellisDiagramResults results = value;
                // Pairs the single result trace with its trace parameters, drawn in yellow.
                this.SetResults(results, new DiagramPlot.TraceInformation(m_trellisParameters.TraceParams, value.ResultTrace,
                        System.Drawing.Color.Yellow));
            }
        }

        protected override ControlPanel CreateControlPanel(IDiagramMeasurementInformation measInfo,
            IGPDigitalDemodParameters analysisParams, 
            IDiagramParameters parameters, ILancerAnalysisParameters systemParameters)
        {
             // Called from the base Parameters setter; uses the generic diagram control panel with
             // the parameters unchanged.
             return new DiagramControlPanel(measInfo, analysisParams, parameters, systemParameters);
        }

        protected override DiagramPlot GetDiagramPlot()
        {
            return new TrellisDiagramPlot();
        }

        /// <summary>
        /// Runs once per type, so all instances share the same information array.
        /// </summary>
        static TrellisDiagramView()
        {
            s_infos = new MeasurementViewInformation[] { TrellisDiagramInformation.Information };
        }

        public static IMeasurementViewInformation[] Information
        {
            get { return s_infos; }
        }
    }
}
