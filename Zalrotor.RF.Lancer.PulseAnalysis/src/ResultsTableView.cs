/*
 * Displays the pulse table: a results grid plus frequency-offset and pulse-frequency readouts, all
 * bound to the cells of the ResultsTableMeasurement the view is built for. The constructor creates
 * the controls, then binds them through private setters. The Parameters setter also creates the
 * control panel that MeasurementControlPanel returns. Status messages are filtered to this
 * measurement's identifier.
 */
using System;

using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public partial class ResultsTableView : RSAView
    {
        private static MeasurementViewInformation[] s_infos;

        private ResultsTableControlPanel m_resultsTableControlPanel;

        private IResultsTableParameters m_parameters;
        private IResultsTableResults m_results;
        private ResultsTableMeasurement m_resultsTableMeasurement;
        private IPulseParameters m_pulseAnalysis;
        private ILancerAnalysisParameters m_systemParameters;

        private DisposableContainer m_disposables = new DisposableContainer();

        /// <summary>
        /// The measurement must be a ResultsTableMeasurement. Otherwise the as cast yields null,
        /// and reading its Parameters below throws.
        /// </summary>
        public ResultsTableView(IRSASystem system, IMeasurement measurement, int viewId)
            : base(system, measurement, viewId)
        {
            // This must run first, because the setters below write into resultsGrid and the
            // readout controls.
            InitializeComponent();

            m_resultsTableMeasurement = measurement as ResultsTableMeasurement;
            m_pulseAnalysis = MeasurementsFactory.GetPulseParameters(measurement.Analysis);
            m_systemParameters = measurement.Analysis.SystemParameters as ILancerAnalysisParameters;
            
            this.resultsGrid.Initialize();
            this.resultsGrid.Analysis = m_pulseAnalysis;

            // m_pulseAnalysis and m_systemParameters are assigned above because this setter passes
            // them to the new control panel.
            Parameters = m_resultsTableMeasurement.Parameters;
            Results = m_resultsTableMeasurement.Results;
            ResultsToSynchronize = GetResultsConsumedParameter(measurement);

            // The status controls then only show conditions raised for this measurement's
            // identifier.
            IFilteredStatusConditions statusConditions = m_systemParameters.StatusManager.GetFilteredConditionsInterface();
            statusConditions.SetMeasurementFilter(measurement.Type.MeasurementIdentifier);
            statusMessageControl1.Measurement = measurement;
        }

        /// <summary>
        /// The single entry is the same information object the measurement returns as its Type.
        /// </summary>
        static ResultsTableView()
        {
            s_infos = new MeasurementViewInformation[1];
            s_infos[0] = ResultsTableMeasurement.Information;
        }

        //----------------------------------------------------------------------
        #region Public Properties

        public static IMeasurementViewInformation[] Information
        {
            get { return s_infos; }
        }

        #endregion

        //----------------------------------------------------------------------
        #region RSAView Members

        public override ControlPanel MeasurementControlPanel
        {
            // Set by the Parameters setter in the constructor.
            get { return this.m_resultsTableControlPanel; }
        }

        #endregion

        //----------------------------------------------------------------------
        #region Private Properties
        private IResultsTableParameters Parameters
        {
            set
            {
                m_parameters = value; ;
                this.resultsGrid.Parameters = value;
                // Each assignment builds a new control panel and replaces the previous one.
                m_resultsTableControlPanel = new ResultsTableControlPanel(m_pulseAnalysis, m_parameters, m_systemParameters);
            }
        }
        private IResultsTableResults Results
        {
            get {return m_results; }
            set 
            { 
                m_results = value;
                resultsGrid.Results = value;
                freqErrorReadout.FrequencyErrorType = m_results.FrequencyErrorType;
                freqErrorReadout.FrequencyError = m_results.FrequencyError;
                pulseFreqReadout.PulseFrequency = m_results.PulseFrequency;
                // Selects the all-pulses time window as this view's results time window.
                ResultsTimeWindow.SetSelectedResults(value.AllPulsesTimeWindow);
            }
        }
        private IResultsCollectionParameter ResultsToSynchronize
        {
            set { this.resultsGrid.ResultsToSynchronize = value; }
        }
        #endregion
    }
}
