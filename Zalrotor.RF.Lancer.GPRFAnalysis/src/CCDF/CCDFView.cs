/*
 * Shows a CCDF measurement as a Windows Forms view, with a plot filling the window and a one-row
 * table docked below it. The constructor lays out the table columns and the empty row. Only when
 * the measurement implements ICCDFMeasurement does it bind the plot and table to the parameters
 * and results and build the control panel. The plot adds one trace renderer per trace, pairing
 * each trace setting with the result curve of the same number.
 */
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
    /// <summary>
    /// View of the CCDF measurement: the curves (percent of samples vs dB above average power) and the
    /// table of the levels at the six probabilities.
    /// </summary>
    public class CCDFView : RSAView
    {
        /// <summary>
        /// One entry, the CCDF measurement's own information; the factory enumerates it to register
        /// this view.
        /// </summary>
        static MeasurementViewInformation[] s_infos = new MeasurementViewInformation[] { CCDFMeasurement.Information };

        CCDFPlot m_plot = new CCDFPlot();
        CCDFResultsTable m_table = new CCDFResultsTable();
        /// <summary>
        /// Stays null when the measurement is not a CCDF one, and MeasurementControlPanel then
        /// returns null.
        /// </summary>
        CCDFControlPanel m_controlPanel;

        public CCDFView(IRSASystem system, IMeasurement measurement, int viewIdentifier)
            : base(system, measurement, viewIdentifier)
        {
            Text = measurement.Type.DisplayName;
            m_table.Dock = DockStyle.Bottom;
            m_table.Height = 48;
            // The table's row of dB above the average power at each probability, as it fills it.
            m_table.View = System.Windows.Forms.View.Details;
            // Seven columns 64 px wide: a blank header over the unit label, then one per
            // probability.
            foreach (string column in new[] { "", "10 %", "1 %", "0.1 %", "0.01 %", "0.001 %", "0.0001 %" })
            {
                m_table.Columns.Add(column, 64);
            }
            // The single row starts with the unit dB and six blank cells for the levels.
            m_table.Items.Add(new ListViewItem(new[] { "dB", "", "", "", "", "", "" }));
            m_plot.Dock = DockStyle.Fill;
            m_plot.MeasID = measurement.Type.MeasurementIdentifier;
            // The fill plot is added before the bottom table, so the table is docked first and the
            // plot takes the rest.
            Controls.Add(m_plot);
            Controls.Add(m_table);
            ICCDFMeasurement ccdf = measurement as ICCDFMeasurement;
            // Cast with as, so it is null when the system parameters are not Lancer ones.
            ILancerAnalysisParameters systemParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;
            if (ccdf != null)
            {
                m_plot.Show(ccdf.Parameters, ccdf.Results);
                m_table.Results = ccdf.Results;
                m_table.ResultsToSynchronize = GetResultsConsumedParameter(measurement);
                m_controlPanel = new CCDFControlPanel(systemParameters, ccdf.Parameters);
            }
        }

        public static IMeasurementViewInformation[] Information
        {
            get { return s_infos; }
        }

        public override ControlPanel MeasurementControlPanel
        {
            get { return m_controlPanel; }
        }

        /// <summary>The CCDF graph: 0 to 20 dB above average across, 0 to 100 percent up.</summary>
        class CCDFPlot : Plot
        {
            /// <summary>
            /// Set by the view to the measurement identifier; MeasurementId returns it.
            /// </summary>
            public string MeasID;
            GraticuleRenderer m_graticule = new GraticuleRenderer();

            public CCDFPlot()
            {
                AddRenderer(m_graticule);
                XMin = 0;
                XMax = 20;
                YMin = 0;
                YMax = 100;
            }

            public override string MeasurementId
            {
                get { return MeasID; }
            }

            public void Show(ICCDFParameters parameters, ICCDFResults results)
            {
                // The two arrays pair by index, so trace i is drawn from curve i; both must list
                // the traces in the same order.
                ICCDFTraceParameters[] traces = { parameters.Traces.Trace1, parameters.Traces.Trace2, parameters.Traces.Trace3 };
                IWaveformResult[] curves = { results.Trace1, results.Trace2, results.Trace3 };
                for (int i = 0; i < traces.Length; i++)
                {
                    TraceRenderer renderer = new TraceRenderer();
                    renderer.TraceParameters = traces[i];
                    renderer.TraceResult = curves[i];
                    TraceRenderers.Add(renderer);
                }
                // Subscribe is called once, after all three renderers are in the list.
                TraceRenderers.Subscribe();
                GraphParameters = parameters.Graph;
                m_graticule.GraphParameters = parameters.Graph;
                // The transform is recomputed after the graph parameters are assigned, so it uses
                // them.
                UpdateTransform();
            }
        }
    }
}
