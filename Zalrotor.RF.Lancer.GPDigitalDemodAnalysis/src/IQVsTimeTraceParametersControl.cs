using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;


namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	/// <summary>
	/// Summary description for IQVsTimeTraceParametersControl.
	/// </summary>
	public class IQVsTimeTraceParametersControl : TraceParametersControl
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ComboBox comboBoxSelectedTrace;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;

		private const int IndexTrace1 = 0;
		private const int IndexTrace2 = 1;

		private GPPointsPerSymbolControl pointsPerSymbolControl1;
		IGPDigitalDemodParameters parameters;
		IIQVsTimeParameters iqParameters;
		ITraceParameters selectedTrace;
		IsdbNotifyHelper collectionHelper = new IsdbNotifyHelper();

		public IQVsTimeTraceParametersControl()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.comboBoxSelectedTrace = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.pointsPerSymbolControl1 = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.GPPointsPerSymbolControl();
			this.SuspendLayout();
			// 
			// buttonBrowse
			// 
			this.buttonBrowse.Visible = false;
			// 
			// textBoxSavedTrace
			// 
			this.textBoxSavedTrace.Visible = false;
			// 
			// eecDetection
			// 
			this.eecDetection.Size = new System.Drawing.Size(96, 22);
			this.eecDetection.Visible = false;
			// 
			// buttonSaveTrace
			// 
			this.buttonSaveTrace.Visible = false;
			// 
			// eecProcessing
			// 
			this.eecProcessing.Size = new System.Drawing.Size(96, 22);
			this.eecProcessing.Visible = false;
			// 
			// checkBoxSavedTrace
			// 
			this.checkBoxSavedTrace.Visible = false;
			// 
			// necFunctionParameter
			// 
			this.necFunctionParameter.Visible = false;
			// 
			// pcbFreezeTrace
			// 
			this.pcbFreezeTrace.Visible = false;
			// 
			// labelFunction
			// 
			this.labelFunction.Visible = false;
			// 
			// labelDetection
			// 
			this.labelDetection.Visible = false;
			// 
			// checkBoxCount
			// 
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
			this.comboBoxSelectedTrace.SelectedIndexChanged += 
				new System.EventHandler(this.comboBoxSelectedTrace_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(52, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 22);
			this.label1.TabIndex = 16;
			this.label1.Text = "Trace:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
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
			// IQVsTimeTraceParametersControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.pointsPerSymbolControl1);
			this.Controls.Add(this.comboBoxSelectedTrace);
			this.Controls.Add(this.label1);
			this.Name = "IQVsTimeTraceParametersControl";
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
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.comboBoxSelectedTrace, 0);
			this.Controls.SetChildIndex(this.pointsPerSymbolControl1, 0);
			this.Controls.SetChildIndex(this.label2, 0);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}

				// The helper holds the Active-value subscriptions made in IQParameters, so it is
				// disposed along with the control.
				collectionHelper.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Properties
		public IIQVsTimeParameters IQParameters
		{
			set
			{
				this.iqParameters = value;
				this.collectionHelper.Add(iqParameters.ITrace.Active, 
					new System.EventHandler(base.Active_ValueChanged), true);
				this.collectionHelper.Add(iqParameters.QTrace.Active, 
					new System.EventHandler(base.Active_ValueChanged), false);
				this.collectionHelper.Initialize();
			}
		}

		public IGPDigitalDemodParameters Parameters
		{
			set
			{
				this.parameters = value;
				this.pointsPerSymbolControl1.Parameter = this.parameters.PointsPerSymbol;
			}
		}

		#endregion

		#region Event handlers

		protected override void DoActiveValueChangedActions()
		{
			// Setup other local and base object fields
			SetupDisplayDetails();
			base.SetTraceParameters(selectedTrace);
		}

		#endregion

		#region Functions

		private void SetupDisplayDetails()
		{
			if (iqParameters.ITrace.Active.Value == true)
			{
				selectedTrace = iqParameters.ITrace;
				comboBoxSelectedTrace.SelectedIndex = IndexTrace1;
			}
			else if (iqParameters.QTrace.Active.Value == true)
			{
				selectedTrace = iqParameters.QTrace;
				comboBoxSelectedTrace.SelectedIndex = IndexTrace2;
			}
		}

		#endregion

		private void comboBoxSelectedTrace_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// While the inherited IgnoreSelectedTraceIndexChanged flag is set, a selection change
			// leaves the trace parameters untouched.
			if (IgnoreSelectedTraceIndexChanged) return;

			switch(comboBoxSelectedTrace.SelectedIndex)
			{
				case 0:
					this.iqParameters.ITrace.Active.Value = true;
					break;
				case IndexTrace2:
					this.iqParameters.QTrace.Active.Value = true;
					break;
			}
		}
		
	}
}
