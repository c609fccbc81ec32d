/*
 * Shows acquisition status for one analysis in a Windows Forms status bar with four panels.
 * Setting AnalysisId re-registers the bar. It looks up the analysis and the source's settings
 * object, then subscribes handlers for bandwidth, sampling frequency, acquisition span and length,
 * and filtered status conditions. Those subscriptions are removed whenever the id changes. The
 * handlers write the bandwidth, sample-rate and hardware-message panels, while a 100 ms timer
 * polls run, transfer and reanalysis state to fill the run-status panel. The timer and the
 * handlers share m_settings, m_src and m_analysis, which can be null between or after
 * registrations, so each use is guarded.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;




namespace Zalrotor.RF.Lancer.DigitizerSource
{
    public class SourceStatusBar : System.Windows.Forms.StatusBar
    {
        /// <summary>
        /// The constructor adds the panels in this field order, which fixes their left-to-right
        /// order: run status, hardware message, scope bandwidth, sampling frequency.
        /// </summary>
        StatusBarPanel panelRunStatus = new StatusBarPanel();
        StatusBarPanel panelHWStatusMessage = new StatusBarPanel();
        StatusBarPanel panelScopeBW = new StatusBarPanel();
        StatusBarPanel panelSamplingFrequency = new StatusBarPanel();

        private Factory m_factory = null;
        private Zalrotor.RF.RSA.Shared.Identifier m_analysisId;
        private Zalrotor.RF.RSA.Shared.IAnalysis m_analysis = null;
        private IAcqSource m_src = null;
        private IRFInputSourceSettingsInternal m_settings = null;
        /// <summary>
        /// Holds every subscription made during registration; RemoveAll is called on it before each
        /// new registration and when the id becomes null, and Dispose releases it.
        /// </summary>
        private IsdbNotifyHelper m_isdbNotifyHelperSource = new IsdbNotifyHelper();

        private IFilteredStatusConditions m_filteredStatusConditions = null;

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The capitalized digitizer type, set during registration and used as a prefix on the
        /// bandwidth and sample-rate panel text.
        /// </summary>
        private string m_digitizerType; 

        /// <summary>
        /// The panels are built and the timer is started before AnalysisId is assigned, so the
        /// handlers triggered by registration find the panels already in place. Because
        /// m_analysisId starts as null, passing a null id here triggers no registration and leaves
        /// all panels empty.
        /// </summary>
        public SourceStatusBar(Factory factory, Identifier analysisId)
            :
            base()
        {
            InitializeComponent();

            m_factory = factory;

            this.ShowPanels = true;
            this.SizingGrip = false;

            panelRunStatus.Width = 99;
            panelHWStatusMessage.Width = 285;
            panelScopeBW.Width = 150;
            panelSamplingFrequency.Width = 200;

            Panels.Add(panelRunStatus);
            Panels.Add(panelHWStatusMessage);
            Panels.Add(panelScopeBW);
            Panels.Add(panelSamplingFrequency);

            // start the timer that will perform all the housekeeping duties
            m_runStatusTimer.Tick += new EventHandler(this.TimerService);
            // A Forms timer raises Tick on the UI thread, so TimerService can set panel text
            // directly.
            m_runStatusTimer.Interval = 100;
            m_runStatusTimer.Start();

            this.AnalysisId = analysisId; // kick off the registration

        }

        public Identifier AnalysisId
        {
            get { return m_analysisId; }
            set
            {
                // Re-registers only when the new id differs by !=, so assigning the same id again
                // keeps the current subscriptions.
                if (m_analysisId != value)
                {
                    m_analysisId = value;
                    NewAnalysisRegistration(value);
                }
            }
        }

        /// <summary>
        /// Clears the text of every source-related panel.
        /// </summary>
        private void BlankAllSourceRelatedPanels()
        {
            panelScopeBW.Text = "";
            panelSamplingFrequency.Text = "";
            panelHWStatusMessage.Text = "";
            panelRunStatus.Text = "";
        }

        /// <summary>
        /// Clears m_settings first, so the handlers and the timer do nothing while registration is
        /// incomplete or has failed. A null id, or a settings object that is missing or not an
        /// IRFInputSourceSettingsInternal, blanks the panels. A null source leaves the
        /// subscriptions removed but keeps the old panel text.
        /// </summary>
        private void NewAnalysisRegistration(Identifier id)
        {
            m_settings = null;

            if (m_analysisId == null)
            {
                m_analysis = null;
                m_isdbNotifyHelperSource.RemoveAll();
                BlankAllSourceRelatedPanels();
                return;
            }

            m_analysis = RSASystem.System.Analyses.GetAnalysisInstance(m_analysisId);
            m_isdbNotifyHelperSource.RemoveAll();

            m_src = m_factory.AcquisitionSource;


            if (m_src != null)
            {
                m_settings = ((IAcquisitionSourceInternal)m_src).GetSourceSettingsObject(m_analysisId) as IRFInputSourceSettingsInternal;
                if (m_settings == null)
                {
                    BlankAllSourceRelatedPanels();
                    return;
                }

                // set it so the title will start with a newChar
                StringBuilder sbuf = new StringBuilder(m_settings.AcquisitionSettings.DigitizerType.ToLower());
                // The type was lowercased above and only its first character is raised here, so
                // "ABC" becomes "Abc".
                sbuf[0] = Char.ToUpper(sbuf[0]);
                m_digitizerType = sbuf.ToString();

                // Each change is routed to the handler for its panel. Span and length share
                // StatusMessageChanged because both appear in the fallback hardware-message text.
                m_isdbNotifyHelperSource.Add(m_settings.Bandwidth, new EventHandler(OnDigitizerBandwidthChanged), true);
                m_isdbNotifyHelperSource.Add(m_settings.DigitizerSamplingFrequency, new EventHandler(OnDigitizerSamplingFrequencyChanged), true);
                m_isdbNotifyHelperSource.Add(m_settings.AcquisitionSettings.AcquisitionSpan, new EventHandler(StatusMessageChanged), true);
                m_isdbNotifyHelperSource.Add(m_settings.AcquisitionSettings.AcquisitionLength, new EventHandler(StatusMessageChanged), true);

                // Status conditions come from the analysis rather than the source, so m_analysis
                // must already be set at this point.
                IStatusConditionsManager statusManager = m_analysis.SystemParameters.StatusManager;
                m_filteredStatusConditions = statusManager.GetFilteredConditionsInterface();
                if (m_filteredStatusConditions != null)
                {
                    // To ensure any messages that are currently present get displayed immediately
                    // and to produce any CurrentConditionsChanged events NOW:
                    m_filteredStatusConditions.SetMeasurementFilter(null);
                    m_filteredStatusConditions.SetSourceFilter(Identifier.Empty);
                    m_filteredStatusConditions.SetGroupFilter((int)StatusConditionGroupID.GroupID_ALL, 0);

                    // Subscribed by event name, and only after the filters above have been set.
                    m_isdbNotifyHelperSource.Add(m_filteredStatusConditions, "CurrentConditionsChanged",
                        new EventHandler(StatusMessageChanged), true);
                }
                m_isdbNotifyHelperSource.Initialize();

            }

        }

        private void OnDigitizerBandwidthChanged(object sender, EventArgs e)
        {
            if (m_settings == null)
                return;
            panelScopeBW.ToolTipText = m_digitizerType + " Bandwidth";
            // Produces text such as "Abc BW " followed by the bandwidth parameter's own string
            // form.
            panelScopeBW.Text = m_digitizerType + " BW " + m_settings.Bandwidth.ToString();
        }

        private void OnDigitizerSamplingFrequencyChanged(object sender, EventArgs e)
        {
            if (m_settings == null)
                return;
            string title = m_digitizerType + " sample rate";
            panelSamplingFrequency.ToolTipText = title;
            panelSamplingFrequency.Text = title + " " + m_settings.DigitizerSamplingFrequency.ToString();
        }
        

        /// <summary>
        /// Shows the message of the current condition and lists every current condition's message
        /// in the tooltip, one per line. When there is no condition message, it falls back to the
        /// acquisition span and length. Any exception leaves the panel showing a single space.
        /// </summary>
        private void StatusMessageChanged(object sender, EventArgs e)
        {
            string tip = "Hardware Status Messages";
            try
            {
                if (m_filteredStatusConditions != null && m_filteredStatusConditions.CurrentCondition != null && m_filteredStatusConditions.CurrentCondition.Message != null)
                {
                    string msg = m_filteredStatusConditions.CurrentCondition.Message;
                    panelHWStatusMessage.Text = msg;
                    IStatusCondition[] conditions = m_filteredStatusConditions.CurrentConditions;
                    tip += ":";
                    for (int i = 0; i < conditions.Length; i++)
                    {
                        tip += "\n  " + conditions[i].Message;
                    }
                }
                else
                {
                    panelHWStatusMessage.Text = "Acq BW: " + m_settings.AcquisitionSettings.AcquisitionSpan.ToString() + ", Acq Length: " + m_settings.AcquisitionSettings.AcquisitionLength.ToString();
                }
            }
            catch (Exception)
            {
                panelHWStatusMessage.Text = " ";
            }
            // Set outside the try, so the tooltip is refreshed even when building the text throws;
            // it may then hold only part of the list.
            panelHWStatusMessage.ToolTipText = tip;
        }


        private Timer m_runStatusTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Polls on every tick and picks a single run-status text by priority: reanalysis first,
        /// then transfer, stopped, waiting for analysis, and acquiring. A state that matches none
        /// of these leaves the previous text in place.
        /// </summary>
        private void TimerService(object sender, EventArgs e)
        {
            // the first priority items are updated as frequently as possible
            // and have their own code blocks within this timer servicing
            if ((m_settings != null) && (m_src != null) && (m_analysis != null))
            {
                panelRunStatus.ToolTipText = "Run Status";
                double dparam = m_settings.AcquisitionSettings.TransferProgress.Value;
                string sparam = m_settings.AcquisitionSettings.TransferProgress.ToString();
                AcquisitionState acqState = m_settings.AcquisitionSettings.AcqState.Value;
                bool stoppedState = !m_analysis.SystemParameters.Run.Value;
                bool reanalysing = m_analysis.SystemParameters.Reanalysing.Value;

                if (reanalysing)
                {
                    if (m_settings.Reanalysis.Value == ReanalysisState.Active)
                    {
                        // The displayed count is ReanalysisCount plus one, so a count of 0 shows
                        // "Replaying 1"; a result of 0 or less shows plain "Replaying".
                        int i = m_src.DataSrc.ReanalysisCount + 1;
                        if (i > 0)
                        {
                            panelRunStatus.Text = "Replaying " + i;
                        }
                        else
                        {
                            panelRunStatus.Text = "Replaying";
                        }
                    }
                    else if (acqState == AcquisitionState.Transferring)
                    {
                        // Progress is appended only once its value is positive, so a transfer that
                        // has not advanced shows just "Transfer".
                        if (dparam > 0)
                        {
                            panelRunStatus.Text = "Transfer  " + sparam;
                        }
                        else
                        {
                            panelRunStatus.Text = "Transfer";
                        }
                    }
                    else if (Analyzing)
                    {
                        panelRunStatus.Text = "Analyzing";
                    }
                    else
                    {
                        panelRunStatus.Text = "Stopped";
                    }
                }
                else if (acqState == AcquisitionState.Transferring)
                {
                    if (dparam > 0)
                    {
                        panelRunStatus.Text = "Transfer  " + sparam;
                    }
                    else
                    {
                        panelRunStatus.Text = "Transfer";
                    }
                }
                else if (stoppedState)
                {
                    // Reached only when no transfer is in progress, so an active transfer outranks
                    // the stopped run flag.
                    panelRunStatus.Text = "Stopped";
                }
                else if (acqState == AcquisitionState.WaitingForAnalysis)
                {
                    panelRunStatus.Text = "Analyzing";
                }
                else if (acqState == AcquisitionState.Acquiring)
                {
                    panelRunStatus.Text = "Acquiring";
                }
            }
        }


        /// <summary>
        /// True as soon as any non-null consumed-results parameter has a producer that is available
        /// and not stopped; false for an empty collection.
        /// </summary>
        private bool Analyzing
        {
            get
            {
                bool analyzing = false;
                bool running = false;
                foreach (IResultsCollectionParameter p in m_analysis.SystemParameters.ResultsConsumedParameters)
                {
                    if (p != null)
                    {
                        if (p.ProducerAvailable && !p.ProducerStopped)
                        {
                            running = true;
                        }
                    }
                    if (running)
                    {
                        analyzing = true;
                        break;
                    }
                }
                return analyzing;
            }
        }

        /// <summary>
        /// Stops the timer before disposing it and the subscriptions, so no further tick runs
        /// during teardown.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                m_runStatusTimer.Stop();
                m_runStatusTimer.Dispose();
                m_isdbNotifyHelperSource.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
