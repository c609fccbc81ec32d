/*
 * Provides the vertical-scale panel for pulse traces: it adds a mid-position knob to the inherited
 * power controls and decides which scale editors are visible. Setting Parameters registers
 * PowerUnits and ResultType with the notify helper. A result-type change rebinds every editor to
 * its matching parameter and decides whether a fixed dB scale applies. A power-units change only
 * reruns the visibility logic. Both paths end in LogModeChanged, which combines the current offset
 * mode, log state and fixed-scale flag. The notify helper is held in a disposable container that
 * Dispose releases before the designer components.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public class PulsePowerVerticalControl : PowerVerticalControl
    {
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Knob labelled "Position:" with its text box hidden; it is bound to MidGraph and shown
        /// only when the vertical offset mode is Mid.
        /// </summary>
        protected LeftStackedTEC tecMidOffset;

        IPulseTraceParameters m_parameters;

        /// <summary>
        /// True only for the two IPR sidelobe result types; when set, it forces the dB-per-div
        /// layout whatever the units or offset mode are.
        /// </summary>
        private bool m_fixedDBScale;

        IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();

        private DisposableContainer m_disposables = new DisposableContainer();

        #region Constructor

        public PulsePowerVerticalControl()
        {
            InitializeComponent();
            // Adding the helper to the container ties its disposal to this control's Dispose.
            m_disposables.Add(m_notifyHelper);
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Write-only; the handlers below dereference m_parameters without a null check, so this
        /// must be assigned before any notification can arrive.
        /// </summary>
        public IPulseTraceParameters Parameters
        {
            set
            {
                m_parameters = value;

                m_notifyHelper.Add(m_parameters.PowerUnits, new EventHandler(PowerUnitsChanged), true);
                m_notifyHelper.Add(m_parameters.ResultType, new EventHandler(ResultTypeValueChanged), true);
                m_notifyHelper.Initialize();
            }
        }

        #endregion

        #region Protected Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_disposables.Dispose();

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Private Methods

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tecMidOffset = new Zalrotor.RF.RSA.HI.LeftStackedTEC();
            this.SuspendLayout();
            //
			// tecMidOffset
            //
			this.tecMidOffset.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.tecMidOffset.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.tecMidOffset.KnobIcon = true;
			this.tecMidOffset.LabelText = "Position:";
			this.tecMidOffset.Location = new System.Drawing.Point(0, 115);
			this.tecMidOffset.Name = "tecMidOffset";
			this.tecMidOffset.Size = new System.Drawing.Size(80, 38);
			this.tecMidOffset.TabIndex = 6;
			this.tecMidOffset.TextBoxVisible = false;
            //
			// PulsePowerVerticalControl
            //
			this.Controls.Add(tecMidOffset);
            this.Name = "PulsePowerVerticalControl";
			this.Controls.SetChildIndex(this.labelLogBOG, 0);
            this.Controls.SetChildIndex(this.tecLinOffset, 0);
			this.Controls.SetChildIndex(this.tecDBPerDiv, 0);
            this.Controls.SetChildIndex(this.tecTOG, 0);
			this.Controls.SetChildIndex(this.tecMidOffset, 0);
            this.ResumeLayout(false);
        }
        #endregion

        private bool LogMode
        {
            get
            {
                // Reads the current power units on every call, so the answer follows unit changes
                // without caching.
                AnalysisPowerUnits powerUnits = m_parameters.PowerUnits.Value;
                return PowerUnitsFormatHelper.LogScale(powerUnits);
            }
        }

        private void ResultTypeValueChanged(object sender, EventArgs e)
        {
            // Offset mode is read fresh on each notification and also passed on to LogModeChanged.
            bool midOffset = m_parameters.VerticalScalingOffsetMode == OffsetMode.Mid;
            if (midOffset)
                tecMidOffset.Parameter = m_parameters.MidGraph;
            tecTOG.Parameter = m_parameters.TopOfGraph;
            tecLinOffset.Parameter = m_parameters.BottomOfGraph;
            labelLogBOG.Parameter = m_parameters.BottomOfGraph;
            tecDBPerDiv.Parameter = m_parameters.dBPerDiv;

            // The flag must be settled before LogModeChanged runs, because that method returns
            // early on it.
            switch (m_parameters.ResultType.Value)
            {
                case PulseResultType.IPRSidelobeOffsetTime:
                case PulseResultType.IPRSidelobeAmplitude:
                    m_fixedDBScale = true;
                    break;
                default:
                    m_fixedDBScale = false;
                    break;
            }

            LogModeChanged(midOffset);
        }

        /// <summary>
        /// Only visibility depends on units, so no editor is rebound here.
        /// </summary>
        private void PowerUnitsChanged(object sender, EventArgs e)
        {
            bool midOffset = m_parameters.VerticalScalingOffsetMode == OffsetMode.Mid;
            LogModeChanged(midOffset);
        }

        private void LogModeChanged(bool midOffset)
        {
            // The fixed layout shows the dB-per-div editor and the log bottom label, and hides
            // both offset editors.
            if (m_fixedDBScale)
            {
                tecDBPerDiv.Visible = true;
                labelLogBOG.Visible = true;
                tecLinOffset.Visible = false;
                tecMidOffset.Visible = false;
                return;
            }

            // Worked cases: log units, non-null dBPerDiv and a non-Mid mode show dB-per-div and
            // the label; linear units in a non-Mid mode show only the linear offset; Mid mode
            // shows the label and the mid knob. Log units with a null dBPerDiv fall back to the
            // linear offset.
            bool logModeDBPerDivVisible = LogMode && m_parameters.dBPerDiv != null && !midOffset;
            tecDBPerDiv.Visible = logModeDBPerDivVisible;
            labelLogBOG.Visible = logModeDBPerDivVisible ? true : midOffset;
            tecLinOffset.Visible = !logModeDBPerDivVisible && !midOffset;
            tecMidOffset.Visible   = midOffset;
        }

        #endregion

    }
}
