namespace Zalrotor.RF.Lancer.Measurements
{
    partial class DPSATraceParametersControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                collectionHelper.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.comboBoxSelectedTrace = new System.Windows.Forms.ComboBox();
            this.labelDetectionSetting = new System.Windows.Forms.Label();
            this.labelMathMinus = new System.Windows.Forms.Label();
            this.traceSelectionControlRightOperand = new Zalrotor.RF.Lancer.PluginsShared.TraceSelectionControl();
            this.traceSelectionControlLeftOperand = new Zalrotor.RF.Lancer.PluginsShared.TraceSelectionControl();
            this.checkBoxDotPersistence = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.radioButtonVariableDotPersistence = new System.Windows.Forms.RadioButton();
            this.necVariablePersistence = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.radioButtonInfinitePersistence = new System.Windows.Forms.RadioButton();
            this.labelIntensity = new System.Windows.Forms.Label();
            this.necIntensity = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.label1 = new System.Windows.Forms.Label();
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
            // comboBoxSelectedTrace
            // 
            this.comboBoxSelectedTrace.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSelectedTrace.Items.AddRange(new object[] {
            "Bitmap",
            "+Peak Trace",
            "-Peak Trace",
            "Avg Trace",
            "Math Trace"});
            this.comboBoxSelectedTrace.Location = new System.Drawing.Point(88, 16);
            this.comboBoxSelectedTrace.Name = "comboBoxSelectedTrace";
            this.comboBoxSelectedTrace.Size = new System.Drawing.Size(96, 22);
            this.comboBoxSelectedTrace.TabIndex = 1;
            this.comboBoxSelectedTrace.SelectedIndexChanged += new System.EventHandler(this.comboBoxSelectedTrace_SelectedIndexChanged);
            // 
            // labelDetectionSetting
            // 
            this.labelDetectionSetting.Location = new System.Drawing.Point(88, 60);
            this.labelDetectionSetting.Name = "labelDetectionSetting";
            this.labelDetectionSetting.Size = new System.Drawing.Size(88, 23);
            this.labelDetectionSetting.TabIndex = 57;
            this.labelDetectionSetting.Text = "--Detection--";
            this.labelDetectionSetting.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelMathMinus
            // 
            this.labelMathMinus.Location = new System.Drawing.Point(200, 104);
            this.labelMathMinus.Name = "labelMathMinus";
            this.labelMathMinus.Size = new System.Drawing.Size(56, 23);
            this.labelMathMinus.TabIndex = 19;
            this.labelMathMinus.Text = "minus";
            this.labelMathMinus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // traceSelectionControlRightOperand
            // 
            this.traceSelectionControlRightOperand.AbbreviatedNames = false;
            this.traceSelectionControlRightOperand.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.traceSelectionControlRightOperand.Location = new System.Drawing.Point(248, 104);
            this.traceSelectionControlRightOperand.Name = "traceSelectionControlRightOperand";
            this.traceSelectionControlRightOperand.Size = new System.Drawing.Size(96, 22);
            this.traceSelectionControlRightOperand.TabIndex = 22;
            // 
            // traceSelectionControlLeftOperand
            // 
            this.traceSelectionControlLeftOperand.AbbreviatedNames = false;
            this.traceSelectionControlLeftOperand.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.traceSelectionControlLeftOperand.Location = new System.Drawing.Point(88, 104);
            this.traceSelectionControlLeftOperand.Name = "traceSelectionControlLeftOperand";
            this.traceSelectionControlLeftOperand.Size = new System.Drawing.Size(96, 22);
            this.traceSelectionControlLeftOperand.TabIndex = 21;
            // 
            // checkBoxDotPersistence
            // 
            this.checkBoxDotPersistence.Location = new System.Drawing.Point(216, 52);
            this.checkBoxDotPersistence.Name = "checkBoxDotPersistence";
            this.checkBoxDotPersistence.Size = new System.Drawing.Size(120, 24);
            this.checkBoxDotPersistence.TabIndex = 16;
            this.checkBoxDotPersistence.Text = "Dot Persistence";
            // 
            // radioButtonVariableDotPersistence
            // 
            this.radioButtonVariableDotPersistence.Location = new System.Drawing.Point(232, 80);
            this.radioButtonVariableDotPersistence.Name = "radioButtonVariableDotPersistence";
            this.radioButtonVariableDotPersistence.Size = new System.Drawing.Size(80, 24);
            this.radioButtonVariableDotPersistence.TabIndex = 17;
            this.radioButtonVariableDotPersistence.Text = "Variable:";
            this.radioButtonVariableDotPersistence.CheckedChanged += new System.EventHandler(this.radioButtonVariable_CheckedChanged);
            // 
            // necVariablePersistence
            // 
            this.necVariablePersistence.Location = new System.Drawing.Point(304, 80);
            this.necVariablePersistence.Name = "necVariablePersistence";
            this.necVariablePersistence.Size = new System.Drawing.Size(64, 22);
            this.necVariablePersistence.TabIndex = 18;
            this.necVariablePersistence.TabStop = false;
            // 
            // radioButtonInfinitePersistence
            // 
            this.radioButtonInfinitePersistence.Location = new System.Drawing.Point(232, 112);
            this.radioButtonInfinitePersistence.Name = "radioButtonInfinitePersistence";
            this.radioButtonInfinitePersistence.Size = new System.Drawing.Size(104, 24);
            this.radioButtonInfinitePersistence.TabIndex = 20;
            this.radioButtonInfinitePersistence.Text = "Infinite";
            // 
            // labelIntensity
            // 
            this.labelIntensity.Location = new System.Drawing.Point(16, 72);
            this.labelIntensity.Name = "labelIntensity";
            this.labelIntensity.Size = new System.Drawing.Size(64, 24);
            this.labelIntensity.TabIndex = 14;
            this.labelIntensity.Text = "Intensity:";
            this.labelIntensity.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.labelIntensity.Visible = false;
            // 
            // necIntensity
            // 
            this.necIntensity.Location = new System.Drawing.Point(88, 72);
            this.necIntensity.Name = "necIntensity";
            this.necIntensity.Size = new System.Drawing.Size(72, 22);
            this.necIntensity.TabIndex = 15;
            this.necIntensity.TabStop = false;
            this.necIntensity.Visible = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(40, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(42, 14);
            this.label1.TabIndex = 58;
            this.label1.Text = "Trace:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // DPSATraceParametersControl
            // 
            this.Controls.Add(this.label1);
            this.Controls.Add(this.traceSelectionControlRightOperand);
            this.Controls.Add(this.radioButtonInfinitePersistence);
            this.Controls.Add(this.necVariablePersistence);
            this.Controls.Add(this.radioButtonVariableDotPersistence);
            this.Controls.Add(this.checkBoxDotPersistence);
            this.Controls.Add(this.labelMathMinus);
            this.Controls.Add(this.comboBoxSelectedTrace);
            this.Controls.Add(this.necIntensity);
            this.Controls.Add(this.labelIntensity);
            this.Controls.Add(this.labelDetectionSetting);
            this.Controls.Add(this.traceSelectionControlLeftOperand);
            this.Name = "DPSATraceParametersControl";
            this.Controls.SetChildIndex(this.checkBoxCount, 0);
            this.Controls.SetChildIndex(this.traceSelectionControlLeftOperand, 0);
            this.Controls.SetChildIndex(this.eecProcessing, 0);
            this.Controls.SetChildIndex(this.labelDetectionSetting, 0);
            this.Controls.SetChildIndex(this.labelDetection, 0);
            this.Controls.SetChildIndex(this.labelIntensity, 0);
            this.Controls.SetChildIndex(this.necIntensity, 0);
            this.Controls.SetChildIndex(this.labelFunctionParameter, 0);
            this.Controls.SetChildIndex(this.necFunctionParameter, 0);
            this.Controls.SetChildIndex(this.buttonBrowse, 0);
            this.Controls.SetChildIndex(this.checkBoxSavedTrace, 0);
            this.Controls.SetChildIndex(this.textBoxSavedTrace, 0);
            this.Controls.SetChildIndex(this.labelFunction, 0);
            this.Controls.SetChildIndex(this.buttonSaveTrace, 0);
            this.Controls.SetChildIndex(this.comboBoxSelectedTrace, 0);
            this.Controls.SetChildIndex(this.labelMathMinus, 0);
            this.Controls.SetChildIndex(this.checkBoxDotPersistence, 0);
            this.Controls.SetChildIndex(this.radioButtonVariableDotPersistence, 0);
            this.Controls.SetChildIndex(this.necVariablePersistence, 0);
            this.Controls.SetChildIndex(this.radioButtonInfinitePersistence, 0);
            this.Controls.SetChildIndex(this.pcbEnableTrace, 0);
            this.Controls.SetChildIndex(this.pcbFreezeTrace, 0);
            this.Controls.SetChildIndex(this.eecDetection, 0);
            this.Controls.SetChildIndex(this.traceSelectionControlRightOperand, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ComboBox comboBoxSelectedTrace;
        private System.Windows.Forms.Label labelMathMinus;
        private PluginsShared.TraceSelectionControl traceSelectionControlRightOperand;
        private PluginsShared.TraceSelectionControl traceSelectionControlLeftOperand;
        private RSA.HI.ParameterCheckBox checkBoxDotPersistence;
        private System.Windows.Forms.RadioButton radioButtonVariableDotPersistence;
        private RSA.HI.NumericEntryControl necVariablePersistence;
        private System.Windows.Forms.RadioButton radioButtonInfinitePersistence;
        private System.Windows.Forms.Label labelDetectionSetting;
        private System.Windows.Forms.Label labelIntensity;
        private RSA.HI.NumericEntryControl necIntensity;
        private System.Windows.Forms.Label label1;
    }
}
