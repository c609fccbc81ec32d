/*
 * Binds a replay control panel to analysis parameters and an acquisition history, showing their
 * values in labels and editors and writing user actions back to them. Setting Parameters registers
 * change handlers with a notify helper, initializes it, then binds the editors. From then on the
 * handlers refresh timestamp text, visibility and enabled state. The flags m_run and m_enabled are
 * shared by the Update methods and combined as "not running and history enabled" to decide whether
 * the selection editors and the replay button can be used.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    public partial class AcqHistoryControlPanel : ControlPanel
    {
        #region Member variables

        /// <summary>
        /// Holds every change-handler registration made in the Parameters setter; it is disposed
        /// with the panel.
        /// </summary>
        private IsdbNotifyHelper m_helper = new IsdbNotifyHelper();

        private IAnalysisParameters analysisParameters;
        private IReAnalyze reanalysis;
        private IProvideAcquisitionHistory acqHistory;

        /// <summary>
        /// Mirrors the Run parameter, written only by OnRunChanged; while true, selection editors
        /// and the replay button are disabled and timestamp labels are hidden.
        /// </summary>
        private bool m_run = false;
        /// <summary>
        /// Mirrors the acquisition history's Enabled parameter, written only by
        /// OnAcqHistoryEnabledChanged.
        /// </summary>
        private bool m_enabled = false;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public AcqHistoryControlPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Designer components and the helper are released only when disposing is true, so the
        /// handler registrations go away with the panel.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                m_helper.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Write-only. Nothing is registered or bound unless the value is also an IReAnalyze and
        /// exposes a non-null AcquisitionHistoryProvider; in that case the panel keeps showing
        /// designer placeholder text.
        /// </summary>
        public IAnalysisParameters Parameters
        {
            set
            {
                this.analysisParameters = value;
                this.reanalysis = value as IReAnalyze;

                this.acqHistory = analysisParameters.AcquisitionHistoryProvider;

                if (this.acqHistory != null && this.reanalysis != null)
                {
                    m_helper.Add(this.reanalysis.AcquisitionStart, OnAcquisitionStartChanged, false);
                    m_helper.Add(this.reanalysis.AcquisitionStop, OnAcquisitionStopChanged, false);
                    m_helper.Add(this.reanalysis.FrameStart, OnFrameStartChanged, false);
                    m_helper.Add(this.reanalysis.FrameStop, OnFrameStopChanged, false);
                    m_helper.Add(this.acqHistory.NumberAcquisitions, OnNumberAcquisitionsChanged, false);
                    m_helper.Add(this.acqHistory.NumberFastFramesPerAcquisition, OnNumberFastFramesChanged, false);
                    m_helper.Add(this.reanalysis.TimestampDecimalPlaces, OnTimestampDecimalPlacesChanged, true);
                    m_helper.Add(this.reanalysis.ReplaySpeed, OnReplaySpeedChanged, true);
                    m_helper.Add(this.analysisParameters.Run, OnRunChanged, true);
                    m_helper.Add(this.analysisParameters.Reanalysing, OnReanalysing, true);
                    m_helper.Add(this.reanalysis.Paused, OnPaused, true);
                    m_helper.Add(this.acqHistory.AcqSettingsInfo, OnAcqSettingsInfoChanged, true);
                    m_helper.Add(this.acqHistory.Enabled, OnAcqHistoryEnabledChanged, true);

                    // Called after all Add calls and before the editors and the track bar are set
                    // up.
                    m_helper.Initialize();

                    this.tecStartAcq.Parameter = this.reanalysis.AcquisitionStart;
                    this.tecStopAcq.Parameter = this.reanalysis.AcquisitionStop;
                    this.tecFrameStart.Parameter = this.reanalysis.FrameStart;
                    this.tecFrameStop.Parameter = this.reanalysis.FrameStop;
                    this.tecTimestampDecimalPlaces.Parameter = this.reanalysis.TimestampDecimalPlaces;

                    this.trackBarSpeed.Minimum = 0;
                    // Track bar range is 0 to the replay speed maximum, truncated to int; the
                    // position is the inverse of the speed value (see trackBarSpeed_Scroll).
                    this.trackBarSpeed.Maximum = (int)this.reanalysis.ReplaySpeed.Maximum;

                    // Casts the global system to ILancerSystem to reach the shared show-toolbar
                    // parameter.
                    this.pcbShowToolbar.Parameter = (RSASystem.System as ILancerSystem).GlobalHIParameters.ShowReplayToolbar;
                }
            }
        }

        public void ShowSelectTab()
        {
            tabControl1.SelectedTab = tabPageSelect;
        }

        public void ShowInfoTab()
        {
            tabControl1.SelectedTab = tabPageInfo;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Inverts the position: with Maximum 5, a track bar value of 5 gives ReplaySpeed 0 and a
        /// value of 0 gives 5. OnReplaySpeedChanged applies the same inversion, so the two map back
        /// and forth consistently.
        /// </summary>
        private void trackBarSpeed_Scroll(object sender, EventArgs e)
        {
            this.reanalysis.ReplaySpeed.Value = (int)this.reanalysis.ReplaySpeed.Maximum - this.trackBarSpeed.Value;
        }

        /// <summary>
        /// The replay button is a toggle. Checking it selects AllOfSelected and then sets Start, so
        /// the selection is in place before replay begins. Unchecking it sets Stop. OnReanalysing
        /// sets Checked from code, which does not raise Click, so this handler does not run again.
        /// </summary>
        private void buttonReplay_Click(object sender, EventArgs e)
        {
            if (this.buttonReplay.Checked)
            {
                this.reanalysis.ReanalyseWhat.Value = ReanalysisSelection.AllOfSelected;
                this.reanalysis.Start.Value = true;
            }
            else
            {
                this.reanalysis.Stop.Value = true;
            }
        }

        private void buttonDeleteData_Click(object sender, EventArgs e)
        {
            this.acqHistory.Clear();
        }

        private void buttonSelectAll_Click(object sender, EventArgs e)
        {
            this.reanalysis.SelectAll();
        }

        /// <summary>
        /// Shows the start acquisition's timestamp, using the frame id returned by
        /// GetEarliestFrameId for that acquisition. The frame labels are refreshed too, because
        /// they read AcquisitionStart.
        /// </summary>
        private void OnAcquisitionStartChanged(object sender, EventArgs e)
        {
            if (this.acqHistory != null && this.reanalysis != null)
            {
                int acqId = (int)this.reanalysis.AcquisitionStart.Value;

                this.labelStartAcqTimestamp.Text = this.reanalysis.GetTimestampStringStacked(acqId, GetEarliestFrameId(acqId));
                UpdateFrameTimestamps();
            }
        }

        private void OnAcquisitionStopChanged(object sender, EventArgs e)
        {
            if (this.acqHistory != null && this.reanalysis != null)
            {
                int acqId = (int)this.reanalysis.AcquisitionStop.Value;

                this.labelStopAcqTimestamp.Text = this.reanalysis.GetTimestampStringStacked(acqId, GetEarliestFrameId(acqId));
                UpdateFrameTimestamps();
            }
        }

        /// <summary>
        /// The frame start is always paired with the start acquisition, and the frame stop with the
        /// stop acquisition.
        /// </summary>
        private void OnFrameStartChanged(object sender, EventArgs e)
        {
            if (this.acqHistory != null && this.reanalysis != null)
            {
                this.labelFrameStartTimestamp.Text = this.reanalysis.GetTimestampStringStacked((int)this.reanalysis.AcquisitionStart.Value, (int)this.reanalysis.FrameStart.Value);
            }
        }

        private void OnFrameStopChanged(object sender, EventArgs e)
        {
            if (this.acqHistory != null && this.reanalysis != null)
            {
                this.labelFrameStopTimestamp.Text = this.reanalysis.GetTimestampStringStacked((int)this.reanalysis.AcquisitionStop.Value, (int)this.reanalysis.FrameStop.Value);
            }
        }

        /// <summary>
        /// The earliest index shows "1" when any acquisitions exist and "0" otherwise. The latest
        /// index is the count itself. Timestamps are requested for acquisition 1 and for numAcqs
        /// even when the count is 0.
        /// </summary>
        private void OnNumberAcquisitionsChanged(object sender, EventArgs e)
        {
            if (this.acqHistory != null && this.reanalysis != null)
            {
                int numAcqs = (int)this.acqHistory.NumberAcquisitions.Value;

                this.labelEarliestAcqIndex.Text = (numAcqs > 0) ? "1" : "0";
                this.labelEarliestAcqTimestamp.Text = this.reanalysis.GetTimestampString(1, GetEarliestFrameId(1));

                this.labelLatestAcqIndex.Text = numAcqs.ToString();
                this.labelLatestAcqTimestamp.Text = this.reanalysis.GetTimestampString(numAcqs, GetEarliestFrameId(numAcqs));
            }
        }

        /// <summary>
        /// Frame labels depend on the frame count, so they are fully refreshed.
        /// </summary>
        private void OnNumberFastFramesChanged(object sender, EventArgs e)
        {
            UpdateFrameTimestamps();
        }

        /// <summary>
        /// Re-runs every label handler so that each timestamp is formatted again with the new
        /// number of decimal places.
        /// </summary>
        private void OnTimestampDecimalPlacesChanged(object sender, EventArgs e)
        {
            if (this.reanalysis != null)
            {
                this.OnNumberAcquisitionsChanged(null, EventArgs.Empty);
                this.OnNumberFastFramesChanged(null, EventArgs.Empty);
                this.OnAcquisitionStartChanged(null, EventArgs.Empty);
                this.OnAcquisitionStopChanged(null, EventArgs.Empty);
                this.OnFrameStartChanged(null, EventArgs.Empty);
                this.OnFrameStopChanged(null, EventArgs.Empty);
            }
        }

        private void OnReplaySpeedChanged(object sender, EventArgs e)
        {
            this.trackBarSpeed.Value = (int)((this.reanalysis.ReplaySpeed.Maximum - this.reanalysis.ReplaySpeed.Value));
        }

        /// <summary>
        /// The flag is stored first because every Update method below reads it.
        /// </summary>
        private void OnRunChanged(object sender, EventArgs e)
        {
            m_run = this.analysisParameters.Run.Value;

            UpdateAcqEnabled();
            UpdateFrameEnabled();
            UpdateReanalysisButtonEnabled();
            UpdateFrameTimestamps();
            UpdateAcqTimestampsVisible();
        }

        private void OnReanalysing(object sender, EventArgs e)
        {
            // Keeps the toggle's checked state in step with whether reanalysis is actually
            // running.
            this.buttonReplay.Checked = this.analysisParameters.Reanalysing.Value;
        }

        private void OnPaused(object sender, EventArgs e)
        {
            // While paused, the replay button is disabled on top of the run and enabled
            // conditions. A later run or enabled change can set it again through
            // UpdateReanalysisButtonEnabled, which ignores Paused.
            buttonReplay.Enabled = !this.reanalysis.Paused.Value && !m_run && m_enabled;
        }

        /// <summary>
        /// Splits the settings into two columns with halfCount = ceiling(Count / 2). For 7
        /// settings, halfCount is 4: entries 0–3 go in the first column and 4–6 in the second. With
        /// 0 settings, all four labels end up empty. Each entry ends with a newline so description
        /// and value rows line up.
        /// </summary>
        private void OnAcqSettingsInfoChanged(object sender, EventArgs e)
        {
            RSAArray<Setting> acqParams = this.acqHistory.AcqSettingsInfo.GetValue();

            int halfCount = (int)Math.Ceiling((double)acqParams.Count / 2);

            labelAcqParamsLabels1.Text = string.Empty;
            labelAcqParamsLabels2.Text = string.Empty;
            labelAcqParamsValues1.Text = string.Empty;
            labelAcqParamsValues2.Text = string.Empty;

            for (int i = 0; i < halfCount; i++)
            {
                this.labelAcqParamsLabels1.Text += (acqParams[i].Description + ":\n");
                this.labelAcqParamsValues1.Text += (acqParams[i].Value + "\n");
            }

            for (int i = halfCount; i < acqParams.Count; i++)
            {
                this.labelAcqParamsLabels2.Text += (acqParams[i].Description + ":\n");
                this.labelAcqParamsValues2.Text += (acqParams[i].Value + "\n");
            }
        }

        /// <summary>
        /// Refreshes only the enabled state; visibility depends on m_run and the frame count, not
        /// on this flag.
        /// </summary>
        private void OnAcqHistoryEnabledChanged(object sender, EventArgs e)
        {
            m_enabled = this.acqHistory.Enabled.Value;

            UpdateAcqEnabled();
            UpdateFrameEnabled();
            UpdateReanalysisButtonEnabled();
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Timestamps are hidden while running; the index labels stay visible.
        /// </summary>
        private void UpdateAcqTimestampsVisible()
        {
            this.labelEarliestAcqTimestamp.Visible = !m_run;
            this.labelLatestAcqTimestamp.Visible = !m_run;
            this.labelStartAcqTimestamp.Visible = !m_run;
            this.labelStopAcqTimestamp.Visible = !m_run;
        }

        /// <summary>
        /// UpdateFrameVisible is called for its visibility changes as well as its result. Frame
        /// timestamp text is rewritten only when frames exist, but the latest frame index is always
        /// updated, showing 0 in the ungated case. The latest frame timestamp pairs
        /// AcquisitionStart's maximum with the last frame number.
        /// </summary>
        private void UpdateFrameTimestamps()
        {
            bool frameVisible = UpdateFrameVisible();
            int numFramesPerAcq = (int)this.acqHistory.NumberFastFramesPerAcquisition.Value;

            if (frameVisible)
            {
                this.labelEarliestFrameTimstamp.Text = this.reanalysis.GetTimestampString(1, 1);
                this.labelLatestFrameTimestamp.Text = this.reanalysis.GetTimestampString((int)this.reanalysis.AcquisitionStart.Maximum, numFramesPerAcq);
                this.labelFrameStartTimestamp.Text = this.reanalysis.GetTimestampStringStacked((int)this.reanalysis.AcquisitionStart.Value, (int)this.reanalysis.FrameStart.Value);
                this.labelFrameStopTimestamp.Text = this.reanalysis.GetTimestampStringStacked((int)this.reanalysis.AcquisitionStop.Value, (int)this.reanalysis.FrameStop.Value);
            }

            this.labelLatestFrameIndex.Text = numFramesPerAcq.ToString();
        }

        /// <summary>
        /// Visibility of frame controls
        /// </summary>
        /// <returns>"true" if Fast Frame, "false" if Ungated</returns>
        private bool UpdateFrameVisible()
        {
            bool frameVisible = (this.acqHistory.NumberFastFramesPerAcquisition.Value > 0);
            // While running, frame timestamps are hidden but the frame editors and index labels
            // stay visible. For example, with 10 frames and Run set, tecFrameStart is shown but
            // labelFrameStartTimestamp is not.
            bool frameTimesVisible = m_run ? false : frameVisible;

            this.labelEarliestFrameTimstamp.Visible = frameTimesVisible;
            this.labelEarliestFrameIndex.Visible = frameVisible;
            this.labelLatestFrameTimestamp.Visible = frameTimesVisible;
            this.labelLatestFrameIndex.Visible = frameVisible;
            this.labelFrameStartTimestamp.Visible = frameTimesVisible;
            this.tecFrameStart.Visible = frameVisible;
            this.labelFrameStopTimestamp.Visible = frameTimesVisible;
            this.tecFrameStop.Visible = frameVisible;
            this.labelFrameColon1.Visible = frameVisible;
            this.labelFrameColon2.Visible = frameVisible;
            this.labelSelectFrames.Visible = frameVisible;

            return frameVisible;
        }

        /// <summary>
        /// Update enabled of frame controls
        /// </summary>
        private void UpdateFrameEnabled()
        {
            // Same condition as UpdateAcqEnabled and UpdateReanalysisButtonEnabled; all three are
            // called together so the controls agree.
            bool enabled = (!m_run && m_enabled);

            this.tecFrameStart.Enabled = enabled;
            this.tecFrameStop.Enabled = enabled;
        }

        /// <summary>
        /// Update enabled of Acq controls
        /// </summary>
        private void UpdateAcqEnabled()
        {
            bool enabled = (!m_run && m_enabled);

            this.tecStartAcq.Enabled = enabled;
            this.tecStopAcq.Enabled = enabled;
        }

        /// <summary>
        /// Update enabled of Reanalysis button
        /// </summary>
        private void UpdateReanalysisButtonEnabled()
        {
            this.buttonReplay.Enabled = (!m_run && m_enabled);
        }

        private int GetEarliestFrameId(int acqId)
        {
            // Looks up the record set of frame 1 of the given acquisition with an exact match,
            // then reads that record set's acquisition information.
            int firstFrameRecordSetId = this.acqHistory.GetRecordSetId(acqId, 1, WhichRecordSetId.Exact);

            int timeYear, timeMonth, timeDay, timeSampleBlockId, timeNanoSeconds;

            this.acqHistory.GetAcquisitionInformation(firstFrameRecordSetId, out timeYear, out timeMonth, out timeDay, out timeSampleBlockId, out timeNanoSeconds);

            // Only the sample block id output is used. Callers pass it as the frame argument to
            // the timestamp formatting methods; the date and nanosecond outputs are discarded.
            return timeSampleBlockId;
        }

        #endregion

    }
}
