/*
 * IQ diagram view that supplies an IQ plot and IQ control panel to DiagramView and shows I, Q and
 * frequency-deviation traces. The constructor assigns IQ parameters before IQ results because the
 * results setter reads the stored parameters to pair each result trace. The view title tracks the
 * modulation type through a change handler registered on the shared notify helper.
 */
using System;
using System.Windows.Forms;

using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    internal class IQDiagramView : DiagramView
    {
        private IIQDiagramParameters m_iqParameters;
        private IIQDiagramResults m_iqResults;
        /// <summary>
        /// Built once by the static constructor and returned by Information.
        /// </summary>
        private static MeasurementViewInformation[] s_infos;

        public IQDiagramView(IRSASystem system, IMeasurement measurement,
            int viewId)
            : base(system, measurement, viewId, new IQDiagramInformation())
        {
            this.Text = IQDiagramInformation.Information.DisplayName;
            IQDiagramMeasurement iqMeas = measurement as IQDiagramMeasurement;
            // Must precede IQResults, whose setter reads m_iqParameters for each trace's
            // parameters.
            IQParameters = iqMeas.Parameters;
            IQResults = iqMeas.Results;
        }

        public IIQDiagramParameters IQParameters
        {
            set
            {
                m_iqParameters = value;
                this.Parameters = value;
                // The readout takes the Q trace's enable cell.
                QoffsetRemovedReadout.QTraceUserCheckEnable = value.QTrace.Enable;
            }
        }

        public IIQDiagramResults IQResults
        {
            set
            {
                m_iqResults = value;
                IIQDiagramResults results = value;
                this.SetResults(results, 
                    new DiagramPlot.TraceInformation(m_iqParameters.ITrace, value.ITrace, 
                        System.Drawing.Color.Yellow),
                    new DiagramPlot.TraceInformation(m_iqParameters.QTrace, value.QTrace, 
                        System.Drawing.Color.Cyan),
                    new DiagramPlot.TraceInformation(m_iqParameters.FreqDevTrace, value.FreqDevTrace, 
                        System.Drawing.Color.Yellow));
                QoffsetRemovedReadout.IsRemovedQOffset = value.IsRemovedQOffset;

                // Registers the modulation type handler and then initializes the helper.
                notifyHelper.Add(value.ModulationType, ModulationType_ValueChanged, true);
                notifyHelper.Initialize();

            }
        }

        protected override ControlPanel CreateControlPanel(IDiagramMeasurementInformation measInfo,
            IGPDigitalDemodParameters analysisParams, 
            IDiagramParameters parameters, ILancerAnalysisParameters systemParameters)
        {
            IIQDiagramParameters iqdp = parameters as IIQDiagramParameters;
            return new IQDiagramControlPanel(measInfo, analysisParams, iqdp, systemParameters);
        }

        protected override DiagramPlot GetDiagramPlot()
        {
            return new IQDiagramPlot();
        }

        /// <summary>
        /// Retitles the view from the current modulation type: an FSK type gives "&lt;name&gt; -
        /// Frequency", any other gives "&lt;name&gt; - I &amp; Q".
        /// </summary>
        private void ModulationType_ValueChanged(object sender, EventArgs e)
        {
            String modType;
            if (m_iqResults.IsFSK(m_iqResults.ModulationType.Value))
            {
                modType = "Frequency";
            }
            else
            {
                modType = "I & Q";
            }

            this.Text = IQDiagramInformation.Information.DisplayName + " - " + modType;
        }

        /// <summary>
        /// Runs once per type, so all instances share the same information array.
        /// </summary>
        static IQDiagramView()
        {
            s_infos = new MeasurementViewInformation[] { IQDiagramInformation.Information };
        }

        public static IMeasurementViewInformation[] Information
        {
            get { return s_infos; }
        }
    }
}
