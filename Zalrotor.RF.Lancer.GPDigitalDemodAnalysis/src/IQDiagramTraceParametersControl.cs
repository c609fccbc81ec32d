using System;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class IQDiagramTraceParametersControl : TraceParametersControl
    {
        /// <summary>
        /// Match the item order of comboBoxSelectedTrace: index 0 is "I" and index 1 is "Q".
        /// </summary>
        private const int IndexTrace1 = 0;
        private const int IndexTrace2 = 1;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ComboBox comboBoxSelectedTrace;
        private System.Windows.Forms.Label lblSelectedTrace;
        private System.Windows.Forms.Label label2;
        private GPPointsPerSymbolControl pointsPerSymbolControl1;
        private System.Windows.Forms.Label SymbolPointLocLabel;
        private GPSymbolPointLocatControl SymbolPointLocatContrl;
        private ParameterCheckBox CheckBoxRemoveQOffset;

        /// <summary>
        /// Shared by both setters, each of which adds its subscriptions and then calls Initialize.
        /// </summary>
        IsdbNotifyHelper notifyHelper = new IsdbNotifyHelper();

        public IQDiagramTraceParametersControl()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // notifyHelper is created with the control, so it is disposed here even if neither
                // setter ever ran.
                notifyHelper.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.comboBoxSelectedTrace = new System.Windows.Forms.ComboBox();
            this.lblSelectedTrace = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.SymbolPointLocLabel = new System.Windows.Forms.Label();
            this.CheckBoxRemoveQOffset = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.SymbolPointLocatContrl = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.GPSymbolPointLocatControl();
            this.pointsPerSymbolControl1 = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.GPPointsPerSymbolControl();

            this.SuspendLayout();

            //Hide save options
            this.buttonBrowse.Visible = false;
            this.textBoxSavedTrace.Visible = false;
            this.eecDetection.Size = new System.Drawing.Size(96, 22);
            this.eecDetection.Visible = false;
            this.buttonSaveTrace.Visible = false;
            this.eecProcessing.Size = new System.Drawing.Size(96, 22);
            this.eecProcessing.Visible = false;
            this.checkBoxSavedTrace.Visible = false;
            this.necFunctionParameter.Visible = false;
            this.pcbFreezeTrace.Visible = false;
            this.labelFunction.Visible = false;
            this.labelDetection.Visible = false;
            this.checkBoxCount.Visible = false;

            //
            // comboBoxSelectedTrace
            //
            this.comboBoxSelectedTrace.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSelectedTrace.Items.AddRange(new object[] {
															 "I",
															 "Q"});
            this.comboBoxSelectedTrace.Location = new System.Drawing.Point(122, 16);
            this.comboBoxSelectedTrace.Name = "comboBoxSelectedTrace";
            this.comboBoxSelectedTrace.Size = new System.Drawing.Size(72, 22);
            this.comboBoxSelectedTrace.TabIndex = 17;
            this.comboBoxSelectedTrace.SelectedIndexChanged += new System.EventHandler(this.comboBoxSelectedTrace_SelectedIndexChanged);

            //
            // lblSelectedTrace
            //
            this.lblSelectedTrace.Location = new System.Drawing.Point(52, 16);
            this.lblSelectedTrace.Name = "lblSelectedTrace";
            this.lblSelectedTrace.Size = new System.Drawing.Size(64, 22);
            this.lblSelectedTrace.TabIndex = 16;
            this.lblSelectedTrace.Text = "Trace:";
            this.lblSelectedTrace.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // label2
            //
            this.label2.Location = new System.Drawing.Point(16, 60);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 22);
            this.label2.TabIndex = 18;
            this.label2.Text = "Points/symbol:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // SymbolPointLocLabel
            // 
            this.SymbolPointLocLabel.Location = new System.Drawing.Point(223, 100);
            this.SymbolPointLocLabel.Name = "SymbolPointLocLabel";
            this.SymbolPointLocLabel.Size = new System.Drawing.Size(144, 22);
            this.SymbolPointLocLabel.TabIndex = 28;
            this.SymbolPointLocLabel.Text = "Symbol point location:";
            this.SymbolPointLocLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // CheckBoxRemoveQOffset
            // 
            this.CheckBoxRemoveQOffset.Location = new System.Drawing.Point(243, 60);
            this.CheckBoxRemoveQOffset.Name = "CheckBoxRemoveQOffset";
            this.CheckBoxRemoveQOffset.Size = new System.Drawing.Size(349, 24);
            this.CheckBoxRemoveQOffset.TabIndex = 29;
            this.CheckBoxRemoveQOffset.Text = "Remove Q offset (Constellation, Demod I&&Q, Eye Diagram)";

            // 
            // SymbolPointLocatContrl
            // 
            this.SymbolPointLocatContrl.AbbreviatedNames = false;
            this.SymbolPointLocatContrl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SymbolPointLocatContrl.FormattingEnabled = true;
            this.SymbolPointLocatContrl.Location = new System.Drawing.Point(373, 100);
            this.SymbolPointLocatContrl.Name = "SymbolPointLocatContrl";
            this.SymbolPointLocatContrl.Size = new System.Drawing.Size(124, 22);
            this.SymbolPointLocatContrl.TabIndex = 27;
           
            //
            // pointsPerSymbolControl1
            //
            this.pointsPerSymbolControl1.AbbreviatedNames = false;
            this.pointsPerSymbolControl1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.pointsPerSymbolControl1.ItemHeight = 14;
            this.pointsPerSymbolControl1.Location = new System.Drawing.Point(122, 60);
            this.pointsPerSymbolControl1.Name = "pointsPerSymbolControl1";
            this.pointsPerSymbolControl1.Size = new System.Drawing.Size(72, 22);
            this.pointsPerSymbolControl1.TabIndex = 19;
            //
            // IQDiagramTraceParametersControl
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.CheckBoxRemoveQOffset,
                                                                            this.SymbolPointLocLabel,
																			this.SymbolPointLocatContrl,
                                                                          this.label2,
																		  this.pointsPerSymbolControl1,
																		  this.comboBoxSelectedTrace,
																		  this.lblSelectedTrace});
            this.Name = "IQDiagramTraceParametersControl";

            this.Controls.SetChildIndex(this.pcbEnableTrace, 0);
            this.Controls.SetChildIndex(this.buttonBrowse, 0);
            this.Controls.SetChildIndex(this.checkBoxSavedTrace, 0);
            this.Controls.SetChildIndex(this.textBoxSavedTrace, 0);
            this.Controls.SetChildIndex(this.pcbFreezeTrace, 0);
            this.Controls.SetChildIndex(this.labelDetection, 0);
            this.Controls.SetChildIndex(this.labelFunction, 0);
            this.Controls.SetChildIndex(this.eecDetection, 0);
            this.Controls.SetChildIndex(this.buttonSaveTrace, 0);
            this.Controls.SetChildIndex(this.eecProcessing, 0);
            this.Controls.SetChildIndex(this.necFunctionParameter, 0);
            this.Controls.SetChildIndex(this.checkBoxCount, 0);
            this.Controls.SetChildIndex(this.labelFunctionParameter, 0);
            this.Controls.SetChildIndex(this.lblSelectedTrace, 0);
            this.Controls.SetChildIndex(this.comboBoxSelectedTrace, 0);
            this.Controls.SetChildIndex(this.pointsPerSymbolControl1, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.SymbolPointLocatContrl, 0);
            this.Controls.SetChildIndex(this.SymbolPointLocLabel, 0);
            this.Controls.SetChildIndex(this.CheckBoxRemoveQOffset, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public IIQDiagramParameters IQParameters
        {
            set
            {
                // Must be stored before the Add calls, because they dereference iqParameters; both
                // traces' Active cells report to the same Active_ValueChanged handler.
                this.iqParameters = value;
                //You must subscribe to events before setting the notifyHelper
                notifyHelper.Add(iqParameters.ITrace.Active, new EventHandler(Active_ValueChanged), true);
                notifyHelper.Add(iqParameters.QTrace.Active, new EventHandler(Active_ValueChanged), false);

                notifyHelper.Initialize();
            }
        }

        public IGPDigitalDemodParameters Parameters
        {
            set
            {
                // Stored first because ModulationType_ValueChanged reads this field.
                this.parameters = value;
                pointsPerSymbolControl1.Parameter = parameters.PointsPerSymbol;
                CheckBoxRemoveQOffset.Parameter = parameters.RemoveQOffset;
                SymbolPointLocatContrl.Parameter = parameters.SymbolPositionLocation;
                //You must subscribe to events before setting the notifyHelper
                notifyHelper.Add(parameters.ModulationType, new EventHandler(ModulationType_ValueChanged), true);

                notifyHelper.Initialize();
            }
        }

        /// <summary>
        /// Visibility follows the modulation type. For an FSK type, the trace label, the combo box
        /// and the enable checkbox are hidden. The Q offset checkbox shows only when IsOffsetQPSK
        /// is true, and the symbol point location controls show only when
        /// IsSymbolPositionLocationIssued is true.
        /// </summary>
        private void ModulationType_ValueChanged(object sender, System.EventArgs e)
        {
            GPModulationType modType = parameters.ModulationType.Value;
            bool isFSK = parameters.IsFSK(modType);

            lblSelectedTrace.Visible = !isFSK;      //Removes Trace combobox on FSK Offset like in RSA
            comboBoxSelectedTrace.Visible = !isFSK; //Removes Trace combobox on FSK Offset like in RSA
            pcbEnableTrace.Visible = !isFSK;        //Removes Trace enable checkbox on FSK Offset like in RSA

            CheckBoxRemoveQOffset.Visible = parameters.IsOffsetQPSK(parameters.ModulationType.Value);
            //Symbol Location Pos like in RSA
            bool symLocationPos = parameters.IsSymbolPositionLocationIssued(modType);
            SymbolPointLocatContrl.Visible = symLocationPos;
            SymbolPointLocLabel.Visible = symLocationPos;
        }

        /// <summary>
        /// SetupDisplayDetails must run first so that selectedTrace is current before
        /// SetTraceParameters uses it.
        /// </summary>
        protected override void DoActiveValueChangedActions()
        {
            SetupDisplayDetails();
            SetTraceParameters(selectedTrace);
        }

        private void SetupDisplayDetails()
        {
            if (iqParameters.ITrace.Active.Value)
            {
                selectedTrace = iqParameters.ITrace;
                comboBoxSelectedTrace.SelectedIndex = IndexTrace1;
            }
            else if (iqParameters.QTrace.Active.Value)
            {
                selectedTrace = iqParameters.QTrace;
                comboBoxSelectedTrace.SelectedIndex = IndexTrace2;
            }
        }

        /// <summary>
        /// Only sets the chosen trace active and never clears the other one here. Any other index,
        /// such as -1 when nothing is selected, does nothing.
        /// </summary>
        private void comboBoxSelectedTrace_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (IgnoreSelectedTraceIndexChanged)
                return;

            switch (comboBoxSelectedTrace.SelectedIndex)
            {
                case IndexTrace1:
                    iqParameters.ITrace.Active.Value = true;
                    break;
                case IndexTrace2:
                    iqParameters.QTrace.Active.Value = true;
                    break;
            }
        }

        /// <summary>
        /// Null until the Parameters setter runs; ModulationType_ValueChanged relies on it being
        /// set.
        /// </summary>
        private IGPDigitalDemodParameters parameters;
        private IIQDiagramParameters iqParameters;
        private ITraceParameters selectedTrace;
    }
}
