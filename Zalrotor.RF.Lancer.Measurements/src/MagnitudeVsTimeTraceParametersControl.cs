/*
 * A trace-settings panel that lets the user pick one of three normal traces or a Math trace from a
 * drop-down and edits that trace's settings. Choosing an entry in comboBoxSelectedTrace sets that
 * trace's Active cell to true. The Traces setter subscribes Active_ValueChanged to all four Active
 * cells. The DoActiveValueChangedActions override then finds the first active trace, syncs the
 * combo box and the visible widgets to it, and hands it to SetTraceParameters. Traces must be set
 * before the combo box is used, because both the handler and SetupDisplayDetails dereference
 * m_traces.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class MagnitudeVsTimeTraceParametersControl : TraceParametersControl
    {
        #region Private variables
        
        /// <summary>
        /// Picks which detail widgets are shown: Normal shows the function label and the processing
        /// editor, and Math shows the two operand selectors around the "minus" label.
        /// </summary>
        private enum DetailDisplay
        {
            Normal,
            Math
        }

        /// <summary>
        /// These indexes must match the order of the items added to comboBoxSelectedTrace in
        /// InitializeComponent ("Trace 1", "Trace 2", "Trace 3", "Math"), so reordering the items
        /// means changing these values too.
        /// </summary>
        private const int IndexTrace1 = 0;
        private const int IndexTrace2 = 1;
        private const int IndexTrace3 = 2;
        private const int IndexMathTrace = 3;

        private System.ComponentModel.Container components = null;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxSelectedTrace;
        private TraceSelectionControl traceSelectionControlLeftOperand;
        private System.Windows.Forms.Label labelMathMinus;
        private TraceSelectionControl traceSelectionControlRightOperand;

        /// <summary>
        /// Holds the subscriptions to the four Active cells and is disposed with the control.
        /// </summary>
        private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
        private IMagnitudeVsTimeTraces m_traces;
        /// <summary>
        /// Set by SetupDisplayDetails to the first active trace; if no trace is active it keeps its
        /// previous value, which may still be null.
        /// </summary>
        private ITraceParameters m_selectedTrace;

        #endregion

        #region Construction, dispose and initialization

        public MagnitudeVsTimeTraceParametersControl()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the helper here releases its subscriptions to the Active cells as part
                // of disposing the control.
                m_notifyHelper.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.comboBoxSelectedTrace = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.traceSelectionControlLeftOperand = new TraceSelectionControl();
            this.labelMathMinus = new System.Windows.Forms.Label();
            this.traceSelectionControlRightOperand = new TraceSelectionControl();
            this.SuspendLayout();
            // 
            // eecDetection
            // 
            this.eecDetection.Size = new System.Drawing.Size(96, 22);
            // 
            // eecProcessing
            // 
            this.eecProcessing.Size = new System.Drawing.Size(96, 22);
            // 
            // pcbFreezeTrace
            // 
            this.pcbFreezeTrace.Location = new System.Drawing.Point(320, 16);
            // 
            // pcbEnableTrace
            // 
            this.pcbEnableTrace.Location = new System.Drawing.Point(224, 16);
            // 
            // comboBoxSelectedTrace
            // 
            this.comboBoxSelectedTrace.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSelectedTrace.Items.AddRange(new object[] {
                                                                       "Trace 1",
                                                                       "Trace 2",
                                                                       "Trace 3",
                                                                       "Math"});
            this.comboBoxSelectedTrace.Location = new System.Drawing.Point(88, 16);
            this.comboBoxSelectedTrace.Name = "comboBoxSelectedTrace";
            this.comboBoxSelectedTrace.Size = new System.Drawing.Size(96, 22);
            this.comboBoxSelectedTrace.TabIndex = 1;
            this.comboBoxSelectedTrace.SelectedIndexChanged += new System.EventHandler(this.comboBoxSelectedTrace_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "Trace:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // traceSelectionControlLeftOperand
            // 
            this.traceSelectionControlLeftOperand.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.traceSelectionControlLeftOperand.Location = new System.Drawing.Point(88, 103);
            this.traceSelectionControlLeftOperand.Name = "traceSelectionControlLeftOperand";
            this.traceSelectionControlLeftOperand.Size = new System.Drawing.Size(96, 22);
            this.traceSelectionControlLeftOperand.TabIndex = 62;
            // 
            // labelMathMinus
            // 
            this.labelMathMinus.AutoSize = true;
            this.labelMathMinus.Location = new System.Drawing.Point(196, 106);
            this.labelMathMinus.Name = "labelMathMinus";
            this.labelMathMinus.Size = new System.Drawing.Size(38, 14);
            this.labelMathMinus.TabIndex = 14;
            this.labelMathMinus.Text = "minus";
            // 
            // traceSelectionControlRightOperand
            // 
            this.traceSelectionControlRightOperand.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.traceSelectionControlRightOperand.Location = new System.Drawing.Point(248, 104);
            this.traceSelectionControlRightOperand.Name = "traceSelectionControlRightOperand";
            this.traceSelectionControlRightOperand.Size = new System.Drawing.Size(96, 22);
            this.traceSelectionControlRightOperand.TabIndex = 15;
            // 
            // MagnitudeVsTimeTraceParametersControl
            // 
            this.Controls.Add(this.traceSelectionControlRightOperand);
            this.Controls.Add(this.labelMathMinus);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBoxSelectedTrace);
            this.Controls.Add(this.traceSelectionControlLeftOperand);
            this.Name = "MagnitudeVsTimeTraceParametersControl";
            this.Size = new System.Drawing.Size(608, 144);
            this.Controls.SetChildIndex(this.traceSelectionControlLeftOperand, 0);
            this.Controls.SetChildIndex(this.eecProcessing, 0);
            this.Controls.SetChildIndex(this.pcbEnableTrace, 0);
            this.Controls.SetChildIndex(this.buttonBrowse, 0);
            this.Controls.SetChildIndex(this.checkBoxSavedTrace, 0);
            this.Controls.SetChildIndex(this.textBoxSavedTrace, 0);
            this.Controls.SetChildIndex(this.pcbFreezeTrace, 0);
            this.Controls.SetChildIndex(this.labelDetection, 0);
            this.Controls.SetChildIndex(this.labelFunction, 0);
            this.Controls.SetChildIndex(this.eecDetection, 0);
            this.Controls.SetChildIndex(this.buttonSaveTrace, 0);
            this.Controls.SetChildIndex(this.necFunctionParameter, 0);
            this.Controls.SetChildIndex(this.labelFunctionParameter, 0);
            this.Controls.SetChildIndex(this.comboBoxSelectedTrace, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.labelMathMinus, 0);
            this.Controls.SetChildIndex(this.traceSelectionControlRightOperand, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Write-only; a null value throws at the first access to m_traces.Trace4.
        /// </summary>
        public IMagnitudeVsTimeTraces Traces
        {
            set 
            { 
                m_traces = value;

                // math sources
                traceSelectionControlLeftOperand.Parameter = m_traces.Trace4.LeftOperand;
                // Trace4 is the Math trace, and its two operands are bound to the selectors that
                // appear only in the Math detail.
                traceSelectionControlRightOperand.Parameter = m_traces.Trace4.RightOperand;

                // This will add a delegate to call for each trace on its active cell
                // The last trace, has to call last, tell we get the event. 
                m_notifyHelper.Add(m_traces.Trace1.Active, this.Active_ValueChanged, false);
                m_notifyHelper.Add(m_traces.Trace2.Active, this.Active_ValueChanged, false);
                m_notifyHelper.Add(m_traces.Trace3.Active, this.Active_ValueChanged, false);
                m_notifyHelper.Add(m_traces.Trace4.Active, this.Active_ValueChanged, true);

                m_notifyHelper.Initialize();
            }
        }

        #endregion

        #region Private functions

        // Sets the detail panel chooser dropdown box to what trace is enabled.
        private void SetupDisplayDetails()
        {
            // Stays Normal when no trace is active; in that case the combo selection is left
            // unchanged.
            DetailDisplay thisDetail = DetailDisplay.Normal;

            // Traces are checked in order 1, 2, 3, 4, so the first active one wins: with Trace2
            // and Trace4 both active, Trace2 is chosen, the index becomes 1 and the detail stays
            // Normal.
            if (m_traces.Trace1.Active.Value == true)
            {
                m_selectedTrace = m_traces.Trace1;
                comboBoxSelectedTrace.SelectedIndex = IndexTrace1;
            }
            else if (m_traces.Trace2.Active.Value == true)
            {
                m_selectedTrace = m_traces.Trace2;
                comboBoxSelectedTrace.SelectedIndex = IndexTrace2;
            }
            else if (m_traces.Trace3.Active.Value == true)
            {
                m_selectedTrace = m_traces.Trace3;
                comboBoxSelectedTrace.SelectedIndex = IndexTrace3;
            }
            else if (m_traces.Trace4.Active.Value == true)
            {
                m_selectedTrace = m_traces.Trace4;
                comboBoxSelectedTrace.SelectedIndex = IndexMathTrace;
                // Only the Math trace switches the detail to Math.
                thisDetail = DetailDisplay.Math;
            }

            // detailNormal selections
            labelFunction.Visible = thisDetail == DetailDisplay.Normal;
            eecProcessing.Visible = thisDetail == DetailDisplay.Normal;

            // detailMath selections
            traceSelectionControlLeftOperand.Visible = thisDetail == DetailDisplay.Math;
            labelMathMinus.Visible = thisDetail == DetailDisplay.Math;
            traceSelectionControlRightOperand.Visible = thisDetail == DetailDisplay.Math;

            // in Phase 2, math can save/load traces as well. SO these need to be shared, so don't disable them.
            // But we still only want them enabled if normal has been selected.
            bool isNormalDetail = thisDetail == DetailDisplay.Normal;
            // Enable, freeze and save stay on for both details, while the saved-trace checkbox,
            // text box and browse button follow isNormalDetail; for example, selecting Math
            // disables those three.
            pcbEnableTrace.Enabled = true;
            pcbFreezeTrace.Enabled = true;
            buttonSaveTrace.Enabled = true;
            checkBoxSavedTrace.Enabled = isNormalDetail;
            textBoxSavedTrace.Enabled = isNormalDetail;
            buttonBrowse.Enabled = isNormalDetail;
        }

        // Receives notification that the active trace has changed.
        protected override void DoActiveValueChangedActions()
        {
            // Must run first, because it updates m_selectedTrace, which the casts below read.
            SetupDisplayDetails();

            // The casts pick the most specific call: signal-vs-time traces also pass processing
            // and detection, savable traces pass only themselves, and other traces fall through to
            // the plain overload; if m_selectedTrace is null, none of the calls runs.
            ISignalVsTimeTraceParameters sigTrace = m_selectedTrace as ISignalVsTimeTraceParameters;
            ISavableTraceParameters savableTrace = m_selectedTrace as ISavableTraceParameters;
            ITraceParameters mathTrace = m_selectedTrace;

            // if it is a Math trace, we have no trace processing type, etc, so we just enable/disable the display
            if (sigTrace != null)
            {
                SetTraceParameters(sigTrace, sigTrace.MultiTraceProcessing, sigTrace.Detection);
            }
            else if (savableTrace != null)
            {
                SetTraceParameters(savableTrace);
            }
            else if (mathTrace != null)
            {
                // need to let the trace controls know enough was tweaked that it needs to sync up everything
                SetTraceParameters(mathTrace);
            }
        }
        #endregion

        #region Event Handlers

        // Sets the enable cell on the correct trace when you change the selection in the combobox
        private void comboBoxSelectedTrace_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // While the base-class flag is set, a selection change is not written back to any
            // Active cell.
            if (IgnoreSelectedTraceIndexChanged)
            {
                return;
            }

            // Any index outside 0–3, such as -1 when nothing is selected, matches no case and
            // changes nothing.
            switch (comboBoxSelectedTrace.SelectedIndex)
            {
                case IndexTrace1:
                    m_traces.Trace1.Active.Value = true;
                    break;
                case IndexTrace2:
                    m_traces.Trace2.Active.Value = true;
                    break;
                case IndexTrace3:
                    m_traces.Trace3.Active.Value = true;
                    break;
                case IndexMathTrace:
                    m_traces.Trace4.Active.Value = true;
                    break;
            }
        }
        #endregion

    }
}
