using System;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI.Controls
{
    /// <summary>
    /// This user control represent a special toolbar which provides all of the
    /// replay behavior previously found _only_ on IMMEDIATE mode (MDBC).  In an effort
    /// to consolidate where this behavior lives, all these controls are going to
    /// sit on their own toolbar.
    /// </summary>
    public partial class ReplayBar : UserControl
    {
        #region publicly-exposed data

        /// <summary>
        /// Event raised when the bar is closed
        /// </summary>
        public event EventHandler ReplayBarClosed;

        #endregion publicly-exposed data

        #region Private Data

        private IAnalysisParameters analysisParameters;
        private AnalysisWindow analysisWindow;
        private IReAnalyze m_reanalysis = null;
        private bool m_reanalysing = false;
        private bool m_reanalysisPaused = false;
        private ReanalysisSelection m_reanalysisSelection = ReanalysisSelection.None;
        private bool m_run = false;
        private bool m_externalButtonChange = false;
        private bool m_enabled = false;
        private ToolStripMenuItem m_menuStop = null;
        private ToolStripMenuItem m_menuPause = null;
        private ToolStripMenuItem m_menuReplayAll = null;
        private ToolStripMenuItem m_menuReplayCurrent = null;
        private ToolStripMenuItem m_menuReplayFirst = null;
        private ToolStripMenuItem m_menuReplayLast = null;
        private ToolStripMenuItem m_menuReplayNext = null;
        private ToolStripMenuItem m_menuReplayPrevious = null;
        private CheckBox m_replayAllButton = null;
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();
        #endregion Private Data

        #region Construction / Destruction

        /// <summary>
        /// Constructor
        /// </summary>
        public ReplayBar()
        {
            InitializeComponent();

            // These labels hold sample text at design time, so they are cleared until the first
            // UpdateCurrentInfo.
            labelIndices.Text = String.Empty;
            labelTimestamp.Text = String.Empty;

            toolTip1.SetToolTip(replayButtonAll, "Replay All"); 
            toolTip1.SetToolTip(replayButtonCurrent, "Replay Current");
            toolTip1.SetToolTip(replayButtonFirst, "Replay First");
            toolTip1.SetToolTip(replayButtonLast, "Replay Last");
            toolTip1.SetToolTip(replayButtonNext, "Replay Next");
            toolTip1.SetToolTip(replayButtonPrev, "Replay Prev");
            toolTip1.SetToolTip(buttonStop, "Stop");
            toolTip1.SetToolTip(checkBoxPause, "Pause");
            toolTip1.SetToolTip(labelIndices, "Acquisition:Frame");
            toolTip1.SetToolTip(labelTimestamp, "Timestamp");

            timer1.Tick += OnTimerTick;
            // While a replay runs, the timer re-reads the current acquisition index and timestamp
            // every 500 ms, which is twice a second. UpdateTimer starts and stops it.
            timer1.Interval = 500; // 1/2 second increments
        }

        /// <summary>
        /// Clean up resources
        /// </summary>
        /// <param name="disposing">True if unmanaged resources should be
        /// released</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // The helper owns the parameter subscriptions made in AnalysisParameters, and
                // disposing it releases them.
                helper.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Construction

        #region publicly-exposed methods

        /// <summary>
        /// This sets all the menus associated with replays, so that we keep them in sync, all
        /// things that act like buttons for replay play.
        /// </summary>
        /// <param name="replayAllButton">the overview replayAll checkbox</param>
        public void SetMenuItems(ToolStripMenuItem stop, ToolStripMenuItem pause,
            ToolStripMenuItem replayAll, ToolStripMenuItem replayCurrent,
            ToolStripMenuItem replayFirst, ToolStripMenuItem replayLast,
            ToolStripMenuItem replayNext, ToolStripMenuItem replayPrevious,
            CheckBox replayAllButton)
        {
            // Each call adds another set of handlers and never removes the earlier ones. Calling
            // it twice makes each menu click run its handler twice. None of the arguments may be
            // null.
            m_menuStop = stop;
            // Stop reacts to Click, so setting its Enabled or any state from code never sends a
            // stop request.
            m_menuStop.Click += menuReplayStop_Click;

            m_menuPause = pause;
            // The pause item and all the replay items react to CheckedChanged, not Click. That
            // means the Checked assignments in UpdateReplayButtonState also reach them, and only
            // m_externalButtonChange keeps those assignments from starting a replay.
            m_menuPause.CheckedChanged += menuReplayPause_Click;

            m_menuReplayAll = replayAll;
            m_menuReplayAll.CheckedChanged += menuReplayAll_Click;

            m_menuReplayCurrent = replayCurrent;
            m_menuReplayCurrent.CheckedChanged += menuReplayCurrent_Click;

            m_menuReplayFirst = replayFirst;
            m_menuReplayFirst.CheckedChanged += menuReplayFirst_Click;

            m_menuReplayLast = replayLast;
            m_menuReplayLast.CheckedChanged += menuReplayLast_Click;

            m_menuReplayNext = replayNext;
            m_menuReplayNext.CheckedChanged += menuReplayNext_Click;

            m_menuReplayPrevious = replayPrevious;
            m_menuReplayPrevious.CheckedChanged += menuReplayPrevious_Click;

            m_replayAllButton = replayAllButton;
            // The overview checkbox only ever replays All.
            m_replayAllButton.CheckedChanged += buttonReplay_Click;
        }

        /// <summary>
        /// Set the required analysis parameters
        /// and subscribe to the required items.
        /// </summary>
        public IAnalysisParameters AnalysisParameters
        {
            set
            {
                analysisParameters = value;

                // NOTE: this must returns 'as and not the straight cast, since the device type could also
                //       be an IAnalysis which is _not_ IReAnalyze
                m_reanalysis = value as IReAnalyze; 
                // Parameters that are not IReAnalyze get no subscriptions. All the replay handlers
                // then do nothing, and the labels stay empty.
                if (m_reanalysis != null)
                {
                    helper.Add(analysisParameters.Reanalysing, OnReanalysing);
                    helper.Add(m_reanalysis.ReanalyseWhat, OnReanalysisWhat);
                    helper.Add(m_reanalysis.Paused, OnReanalysisPaused);
                    helper.Add(analysisParameters.Run, OnRunChanged);
                    helper.Add(analysisParameters.AcquisitionHistoryProvider.Enabled, OnEnabledChanged);
                    // This is the only registration that passes false, unlike the others.
                    // UpdateCurrentInfo is the only handler it drives.
                    helper.Add(analysisParameters.AcquisitionHistoryProvider.LatestAcquisitionID, OnLatestAcqIdChanged, false);
                    // Initialize is called once, after every Add.
                    helper.Initialize();

                    // this needs to be done outside of the notify stuff for thread safety
                    checkBoxPause.Parameter = m_reanalysis.Paused;
                }
            }
        }

        /// <summary>
        /// client must provide window, since this is really the only way to pop open stuff for the selection stuff
        /// </summary>
        public AnalysisWindow Window
        {
            set { this.analysisWindow = value; }
        }
        #endregion publicly-exposed methods

        #region Button Handlers

        /// <summary>
        /// First replay handler.
        /// </summary>
        private void replayButtonFirst_CheckedChanged(object sender, EventArgs e)
        {
            Replay(replayButtonFirst.Checked, ReanalysisSelection.FirstOfSelected);
        }

        /// <summary>
        /// Last replay handler.
        /// </summary>
        private void replayButtonLast_CheckedChanged(object sender, EventArgs e)
        {
            Replay(replayButtonLast.Checked, ReanalysisSelection.LastOfSelected);
        }

        /// <summary>
        /// All replay handler.
        /// </summary>
        private void replayButtonAll_CheckedChanged(object sender, EventArgs e)
        {
            Replay(replayButtonAll.Checked, ReanalysisSelection.AllOfSelected);
        }

        /// <summary>
        /// Previous replay handler.
        /// </summary>
        private void replayButtonPrev_CheckedChanged(object sender, EventArgs e)
        {
            Replay(replayButtonPrev.Checked, ReanalysisSelection.PreviousInSelected);
        }

        /// <summary>
        /// Current replay handler.
        /// </summary>
        private void replayButtonCurrent_CheckedChanged(object sender, EventArgs e)
        {
            Replay(replayButtonCurrent.Checked, ReanalysisSelection.Current);
        }

        /// <summary>
        /// Next replay handler.
        /// </summary>
        private void replayButtonNext_CheckedChanged(object sender, EventArgs e)
        {
            Replay(replayButtonNext.Checked, ReanalysisSelection.NextInSelected);
        }

        /// <summary>
        /// Button's stop handler.
        /// </summary>
        private void buttonStop_Click(object sender, EventArgs e)
        {
            // The bar only requests a stop. Button states change later, when the Reanalysing
            // notification reaches OnReanalysing.
            if (m_reanalysis != null)
            {
                m_reanalysis.Stop.Value = true;
            }
        }

        /// <summary>
        /// Button's select handler.
        /// </summary>
        private void buttonSelect_Click(object sender, EventArgs e)
        {
            if (analysisWindow != null)
            {
                // The second argument tells the window the request came from the bar. With no
                // Window assigned, the click does nothing.
                analysisWindow.OpenAcquisitionHistoryControlPanelSelect(AnalysisWindow.AcqHistoryControlPanelTab.Select, true /* a bar button means that the panel is on the bar */);
            }
        }

        /// <summary>
        /// Button's information handler.
        /// </summary>
        private void buttonInfo_Click(object sender, EventArgs e)
        {
            if (analysisWindow != null)
            {
                analysisWindow.OpenAcquisitionHistoryControlPanelSelect(AnalysisWindow.AcqHistoryControlPanelTab.Info, true /* a bar button means that the panel is on the bar */);
            }
        }

        /// <summary>
        /// Button's close handler.
        /// </summary>
        private void buttonClose_Click(object sender, EventArgs e)
        {
            // Closing only raises the event, and the owner decides what to do with the bar.
            // Subscriptions and the timer stay active until Dispose.
            if (ReplayBarClosed != null)
            {
                ReplayBarClosed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Button's select all handler.
        /// </summary>
        private void buttonSelectAll_Click(object sender, EventArgs e)
        {
            if (m_reanalysis != null)
            {
                m_reanalysis.SelectAll();
            }
        }

        #endregion Button Handlers

        #region Isdbnotify handlers

        private void OnReanalysing(object sender, EventArgs e)
        {
            if (analysisParameters != null)
            {
                // Reanalysing drives both the checked state of the buttons and the refresh timer,
                // so both are updated together.
                m_reanalysing = analysisParameters.Reanalysing.Value;
                UpdateReplayButtonState();
                UpdateTimer();
            }
        }

        private void OnReanalysisWhat(object sender, EventArgs e)
        {
            if (m_reanalysis != null)
            {
                m_reanalysisSelection = m_reanalysis.ReanalyseWhat.Value;
                UpdateReplayButtonState();
            }
        }

        private void OnReanalysisPaused(object sender, EventArgs e)
        {
            if (m_reanalysis != null)
            {
                m_reanalysisPaused = m_reanalysis.Paused.Value;
                UpdateReplayButtonState();
            }
        }

        private void OnRunChanged(object sender, EventArgs e)
        {
            // This handler dereferences analysisParameters without a null check. Only the
            // AnalysisParameters setter subscribes it, after a non-null value is assigned.
            m_run = analysisParameters.Run.Value;
            // During a live run the index and timestamp are hidden, and UpdateButtonsEnabled
            // disables every replay button.
            labelTimestamp.Visible = !m_run;
            labelIndices.Visible = !m_run;
            UpdateCurrentInfo();
            UpdateButtonsEnabled();
        }

        private void OnEnabledChanged(object sender, EventArgs e)
        {
            m_enabled = analysisParameters.AcquisitionHistoryProvider.Enabled.Value;
            UpdateButtonsEnabled();
        }

        private void OnLatestAcqIdChanged(object sender, EventArgs e)
        {
            UpdateCurrentInfo();
        }

        #endregion Isdbnotify handlers

        #region Menu Handlers

        /// <summary>
        /// Current replay menu item handler.
        /// </summary>
        private void menuReplayCurrent_Click(object sender, EventArgs e)
        {
            Replay(m_menuReplayCurrent.Checked, ReanalysisSelection.Current);
        }

        /// <summary>
        /// All replay menu item handler.
        /// </summary>
        private void menuReplayAll_Click(object sender, EventArgs e)
        {
            Replay(m_menuReplayAll.Checked, ReanalysisSelection.AllOfSelected);
        }

        /// <summary>
        /// First replay menu item handler.
        /// </summary>
        private void menuReplayFirst_Click(object sender, EventArgs e)
        {
            Replay(m_menuReplayFirst.Checked, ReanalysisSelection.FirstOfSelected);
        }

        /// <summary>
        /// Previous replay menu item handler.
        /// </summary>
        private void menuReplayPrevious_Click(object sender, EventArgs e)
        {
            Replay(m_menuReplayPrevious.Checked, ReanalysisSelection.PreviousInSelected);
        }

        /// <summary>
        /// Next replay menu item handler.
        /// </summary>
        private void menuReplayNext_Click(object sender, EventArgs e)
        {
            Replay(m_menuReplayNext.Checked, ReanalysisSelection.NextInSelected);
        }

        /// <summary>
        /// Last replay menu item handler.
        /// </summary>
        private void menuReplayLast_Click(object sender, EventArgs e)
        {
            Replay(m_menuReplayLast.Checked, ReanalysisSelection.LastOfSelected);
        }

        /// <summary>
        /// Pause menu item handler.
        /// </summary>
        private void menuReplayPause_Click(object sender, EventArgs e)
        {
            if (m_reanalysis != null)
            {
                m_reanalysis.Paused.Value = m_menuPause.Checked;
            }
        }

        /// <summary>
        /// Stop menu item handler.
        /// </summary>
        private void menuReplayStop_Click(object sender, EventArgs e)
        {
            if (m_reanalysis != null)
            {
                m_reanalysis.Stop.Value = true;
            }
        }

        private void buttonReplay_Click(object sender, EventArgs e)
        {
            Replay(m_replayAllButton.Checked, ReanalysisSelection.AllOfSelected);
        }

        #endregion Menu Handlers

        #region private helper methods

        /// <summary>
        /// Private method for conducting a Replay.
        /// </summary>
        /// <param name="itemChecked">The state for the reanalysis operation.</param>
        /// <param name="selection">The selection to use for reanalysis.</param>
        private void Replay(bool itemChecked, ReanalysisSelection selection)
        {
            if (m_reanalysis != null)
            {
                if (itemChecked)
                {
                    // Only a user action may start a replay. When UpdateReplayButtonState is
                    // mirroring a notification, the flag is set and m_reanalysing, which that
                    // mirror follows, is left as the notifications set it.
                    if (!m_externalButtonChange)
                    {
                        m_reanalysing = true;
                        // The selection is written before Start, so the replay that Start triggers
                        // uses this selection rather than the previous one.
                        m_reanalysis.ReanalyseWhat.Value = selection;
                        m_reanalysis.Start.Value = true;
                    }
                }
                else
                {
                    // Unchecking any replay control stops the whole reanalysis, whichever
                    // selection was running. The deselection of the other buttons comes back
                    // through the notifications, not from here.
                    if (!m_externalButtonChange)
                    {
                        m_reanalysing = false;
                        m_reanalysis.Stop.Value = true;
                    }
                }
            }
        }

        private void UpdateReplayButtonState()
        {
            // Raised for the whole update so that the Checked changes made below, which fire the
            // CheckedChanged handlers of the bar buttons, menu items and overview button, reach
            // Replay without writing ReanalyseWhat, Start or Stop back to the reanalysis. Every
            // assignment between here and the reset must stay inside this window, or one
            // notification would start or stop a replay.
            m_externalButtonChange = true;

            if (m_reanalysing)
            {
                replayButtonAll.Checked = m_reanalysisSelection == ReanalysisSelection.AllOfSelected;
                replayButtonFirst.Checked = m_reanalysisSelection == ReanalysisSelection.FirstOfSelected;
                replayButtonLast.Checked = m_reanalysisSelection == ReanalysisSelection.LastOfSelected;
                replayButtonNext.Checked = m_reanalysisSelection == ReanalysisSelection.NextInSelected;
                replayButtonPrev.Checked = m_reanalysisSelection == ReanalysisSelection.PreviousInSelected;
                replayButtonCurrent.Checked = m_reanalysisSelection == ReanalysisSelection.Current;
            }
            else
            {
                replayButtonAll.Checked = false;
                replayButtonFirst.Checked = false;
                replayButtonLast.Checked = false;
                replayButtonNext.Checked = false;
                replayButtonPrev.Checked = false;
                replayButtonCurrent.Checked = false;
            }

            // All the mirrored controls come from one SetMenuItems call, so a null m_menuReplayAll
            // means that call has not happened and none of the others have been set. Before that
            // call only the bar's own buttons are updated.
            if (m_menuReplayAll != null)
            {
                m_menuPause.Checked = m_reanalysisPaused;
                m_menuReplayAll.Checked = replayButtonAll.Checked;
                m_menuReplayFirst.Checked = replayButtonFirst.Checked;
                m_menuReplayLast.Checked = replayButtonLast.Checked;
                m_menuReplayNext.Checked = replayButtonNext.Checked;
                m_menuReplayPrevious.Checked = replayButtonPrev.Checked;
                m_menuReplayCurrent.Checked = replayButtonCurrent.Checked;
                // The overview checkbox copies replayButtonAll, because it only starts the All
                // selection (see buttonReplay_Click).
                m_replayAllButton.Checked = replayButtonAll.Checked;
            }

            // Enabled state depends on m_reanalysing and m_reanalysisSelection, so it is
            // recomputed after every notification that changes them.
            UpdateButtonsEnabled();

            m_externalButtonChange = false;
        }

        private void UpdateTimer()
        {
            if (m_reanalysing)
            {
                timer1.Start();
            }
            else
            {
                timer1.Stop();
            }
            UpdateCurrentInfo();
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            UpdateCurrentInfo();
        }

        private void UpdateCurrentInfo()
        {
            // When there is no reanalysis, both labels are cleared.
            String indices = String.Empty;
            String timestamp = String.Empty;
            if (m_reanalysis != null)
            {
                Int32 currentAcqBlockCounter;
                Int32 currentAcqFrameCounter;
                // The block and frame counters are returned but not shown; only the formatted
                // strings go to the labels.
                m_reanalysis.GetCurrentAnalysis(
                    out indices,
                    out timestamp,
                    out currentAcqBlockCounter,
                    out currentAcqFrameCounter);
            }
            labelIndices.Text = indices;
            labelTimestamp.Text = timestamp;
        }

        private void UpdateButtonsEnabled()
        {
            // Stop requires an active, unpaused replay with the acquisition history enabled.
            buttonStop.Enabled = m_reanalysing && m_enabled && !m_reanalysisPaused && !m_reanalysisPaused;

            // The pause button has been enabled in "All" mode to allow the user to pause at the last acquisition only in ALL mode
            checkBoxPause.Enabled = m_reanalysing && m_enabled && m_reanalysisSelection == ReanalysisSelection.AllOfSelected;

            // Every replay button is disabled during a live run, while the history is disabled,
            // and while a replay is paused. Paused replays can therefore only be resumed through
            // pause.
            replayButtonAll.Enabled = !m_run && m_enabled && !m_reanalysisPaused;
            replayButtonCurrent.Enabled = !m_run && m_enabled && !m_reanalysisPaused;
            replayButtonFirst.Enabled = !m_run && m_enabled && !m_reanalysisPaused;
            replayButtonLast.Enabled = !m_run && m_enabled && !m_reanalysisPaused;
            replayButtonNext.Enabled = !m_run && m_enabled && !m_reanalysisPaused;
            replayButtonPrev.Enabled = !m_run && m_enabled && !m_reanalysisPaused;

            // these are redundant controls, but there is the complication/hassle of having many
            // ways of exposing the same thing, so we just have to mirror the state of the buttons
            if (m_menuReplayAll != null)
            {
                m_menuStop.Enabled = buttonStop.Enabled;
                m_menuPause.Enabled = checkBoxPause.Enabled;
                m_menuReplayAll.Enabled = replayButtonAll.Enabled;
                m_menuReplayCurrent.Enabled = replayButtonCurrent.Enabled;
                m_menuReplayFirst.Enabled = replayButtonFirst.Enabled;
                m_menuReplayLast.Enabled = replayButtonLast.Enabled;
                m_menuReplayNext.Enabled = replayButtonNext.Enabled;
                m_menuReplayPrevious.Enabled = replayButtonPrev.Enabled;
                m_replayAllButton.Enabled = replayButtonAll.Enabled;
            }
        }
        #endregion private helper methods
    }
}
