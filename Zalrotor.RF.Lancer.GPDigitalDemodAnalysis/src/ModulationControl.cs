/*
 * Binds a digital demodulation parameter set to a panel of modulation and filter controls, plus
 * thin enum dropdown types used by that panel. SetParameters hands each parameter object to its
 * control, then registers four change handlers with a notify helper that show, hide, enable or
 * disable dependent controls. Choosing one of the last five entries in either filter dropdown
 * opens the user filter dialog or a CSV file picker. SetParameters must run before any handler
 * fires, since every handler reads the stored parameter set without a null check.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	#region Added Controls
	/// <summary>
	/// Each subclass closes EnumControl over one enum type and adds no members;
	/// GPModulationTypeControl, GPFilterTypeControl and GPCPMModulationIndexControl are the ones
	/// used as fields of ModulationControl below.
	/// </summary>
	public class GPPointsPerSymbolControl : EnumControl<GPPointsPerSymbol> { }
	public class GPFilterTypeControl : EnumControl<GPFilterType> { }
	public class GPEVMNormalizationControl : EnumControl<GPEVMNormalization> { }
	public class GPFrequencyErrorTypeControl : EnumControl<GPFrequencyErrorType> { }
	public class GPModulationTypeControl : EnumControl<GPModulationType> { }
	public class GPSymbolCodingControl : EnumControl<GPSymbolCoding> { }
	public class GPSymbolReadoutControl : EnumControl<GPSymbolReadout> { }
	public class GPBurstModeControl : EnumControl<GPBurstMode> { }
	public class GPFSKDecodingFormatControl : EnumControl<GPFSKDecodingFormat> { }
	public class GPCPMModulationIndexControl : EnumControl<GPCPMModulationIndex> { }
	public class GPSymbolPointLocatControl : EnumControl<GPSymbolPositionType> { }
	public class MeasurementBWTypeControl : EnumControl<MeasurementBWType> { }	
	#endregion

	public class ModulationControl : UserControl
	{
		#region Designer Code

		private Zalrotor.RF.RSA.HI.UnstackedTEC tecSymbolRate;
		private GPModulationTypeControl modulationTypeControl;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lblRefFilterParam;
		private Zalrotor.RF.RSA.HI.NumericEntryControl necRefFilterParam;
		private System.Windows.Forms.Label label3;
		private GPFilterTypeControl referenceFilterControl;
		private System.Windows.Forms.Label label2;
		private GPFilterTypeControl measurementFilterControl;
		private System.Windows.Forms.Label lblCPMModulationIndex;
		private GPCPMModulationIndexControl cpmModulationIndexControl;
		private Zalrotor.RF.RSA.HI.NumericParameterAutoCheckBox npacbCPMModulationIndex;
		private System.ComponentModel.Container components;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// helper and loadDialog come from field initializers, so they exist and are
				// disposed even if SetParameters was never called.
				helper.Dispose();
				loadDialog.Dispose();
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.tecSymbolRate = new Zalrotor.RF.RSA.HI.UnstackedTEC();
			this.label1 = new System.Windows.Forms.Label();
			this.lblRefFilterParam = new System.Windows.Forms.Label();
			this.necRefFilterParam = new Zalrotor.RF.RSA.HI.NumericEntryControl();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.lblCPMModulationIndex = new System.Windows.Forms.Label();
			this.cpmModulationIndexControl = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.GPCPMModulationIndexControl();
			this.referenceFilterControl = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.GPFilterTypeControl();
			this.measurementFilterControl = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.GPFilterTypeControl();
			this.modulationTypeControl = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.GPModulationTypeControl();
			this.npacbCPMModulationIndex = new Zalrotor.RF.RSA.HI.NumericParameterAutoCheckBox();
			this.SuspendLayout();
			// 
			// tecSymbolRate
			// 
			this.tecSymbolRate.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tecSymbolRate.KnobIcon = false;
			this.tecSymbolRate.LabelText = "Symbol Rate:";
			this.tecSymbolRate.Location = new System.Drawing.Point(44, 64);
			this.tecSymbolRate.Name = "tecSymbolRate";
			this.tecSymbolRate.Size = new System.Drawing.Size(208, 22);
			this.tecSymbolRate.TabIndex = 2;
			this.tecSymbolRate.TabStop = false;
			this.tecSymbolRate.TextBoxVisible = true;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(24, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Modulation type:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblRefFilterParam
			// 
			this.lblRefFilterParam.Location = new System.Drawing.Point(304, 109);
			this.lblRefFilterParam.Name = "lblRefFilterParam";
			this.lblRefFilterParam.Size = new System.Drawing.Size(100, 23);
			this.lblRefFilterParam.TabIndex = 7;
			this.lblRefFilterParam.Text = "Filter Parameter:";
			this.lblRefFilterParam.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// necRefFilterParam
			// 
			this.necRefFilterParam.Location = new System.Drawing.Point(404, 109);
			this.necRefFilterParam.Name = "necRefFilterParam";
			this.necRefFilterParam.Size = new System.Drawing.Size(72, 22);
			this.necRefFilterParam.TabIndex = 6;
			this.necRefFilterParam.TabStop = false;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(304, 63);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(100, 23);
			this.label3.TabIndex = 5;
			this.label3.Text = "Reference Filter:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(284, 15);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(120, 23);
			this.label2.TabIndex = 3;
			this.label2.Text = "Measurement Filter:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblCPMModulationIndex
			// 
			this.lblCPMModulationIndex.Location = new System.Drawing.Point(12, 108);
			this.lblCPMModulationIndex.Name = "lblCPMModulationIndex";
			this.lblCPMModulationIndex.Size = new System.Drawing.Size(112, 23);
			this.lblCPMModulationIndex.TabIndex = 9;
			this.lblCPMModulationIndex.Text = "Modulation Index:";
			this.lblCPMModulationIndex.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cpmModulationIndexControl
			// 
			this.cpmModulationIndexControl.AbbreviatedNames = false;
			this.cpmModulationIndexControl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cpmModulationIndexControl.FormattingEnabled = true;
			this.cpmModulationIndexControl.Location = new System.Drawing.Point(124, 109);
			this.cpmModulationIndexControl.Name = "cpmModulationIndexControl";
			this.cpmModulationIndexControl.Size = new System.Drawing.Size(95, 22);
			this.cpmModulationIndexControl.TabIndex = 3;
			// 
			// referenceFilterControl
			// 
			this.referenceFilterControl.AbbreviatedNames = false;
			this.referenceFilterControl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.referenceFilterControl.Location = new System.Drawing.Point(404, 63);
			this.referenceFilterControl.Name = "referenceFilterControl";
			this.referenceFilterControl.Size = new System.Drawing.Size(180, 22);
			this.referenceFilterControl.TabIndex = 5;
			this.referenceFilterControl.SelectionChangeCommitted += new System.EventHandler(this.referenceFilterControl_SelectionChangeCommitted);
			// 
			// measurementFilterControl
			// 
			this.measurementFilterControl.AbbreviatedNames = false;
			this.measurementFilterControl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.measurementFilterControl.Location = new System.Drawing.Point(404, 15);
			this.measurementFilterControl.Name = "measurementFilterControl";
			this.measurementFilterControl.Size = new System.Drawing.Size(180, 22);
			this.measurementFilterControl.TabIndex = 4;
			this.measurementFilterControl.SelectionChangeCommitted += new System.EventHandler(this.measurementFilterControl_SelectionChangeCommitted);
			// 
			// modulationTypeControl
			// 
			this.modulationTypeControl.AbbreviatedNames = false;
			this.modulationTypeControl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.modulationTypeControl.Location = new System.Drawing.Point(124, 16);
			this.modulationTypeControl.Name = "modulationTypeControl";
			this.modulationTypeControl.Size = new System.Drawing.Size(128, 22);
			this.modulationTypeControl.TabIndex = 1;
			// 
			// npacbCPMModulationIndex
			// 
			this.npacbCPMModulationIndex.Location = new System.Drawing.Point(229, 112);
			this.npacbCPMModulationIndex.Name = "npacbCPMModulationIndex";
			this.npacbCPMModulationIndex.Size = new System.Drawing.Size(53, 18);
			this.npacbCPMModulationIndex.TabIndex = 10;
			this.npacbCPMModulationIndex.Text = "Auto";
			this.npacbCPMModulationIndex.UseVisualStyleBackColor = true;
			// 
			// ModulationControl
			// 
			this.Controls.Add(this.npacbCPMModulationIndex);
			this.Controls.Add(this.cpmModulationIndexControl);
			this.Controls.Add(this.lblCPMModulationIndex);
			this.Controls.Add(this.lblRefFilterParam);
			this.Controls.Add(this.necRefFilterParam);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.referenceFilterControl);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.measurementFilterControl);
			this.Controls.Add(this.tecSymbolRate);
			this.Controls.Add(this.modulationTypeControl);
			this.Controls.Add(this.label1);
			this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "ModulationControl";
			this.Size = new System.Drawing.Size(608, 152);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	
		/// <summary>
		/// Null until SetParameters runs; the event handlers and filter selection code dereference
		/// it directly.
		/// </summary>
		private IGPDigitalDemodParameters demodParams;
		private IsdbNotifyHelper helper = new IsdbNotifyHelper();
		private const string fileFilter = "User filter (CSV)|*.csv";
		private OpenFileDialog loadDialog = new OpenFileDialog();

		public ModulationControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// demodParams is assigned first because the registered handlers read the field, not the
		/// argument; demodParameters and demodParams refer to the same object throughout.
		/// </summary>
		public void SetParameters(IGPDigitalDemodParameters demodParameters,ILancerAnalysisParameters systemParameters)
		{
			this.demodParams = demodParameters;

			modulationTypeControl.Parameter = demodParameters.ModulationType;
			tecSymbolRate.Parameter = demodParameters.SymbolRate;
			npacbCPMModulationIndex.Parameter = demodParameters.CPMModulationIndexNumber;
			cpmModulationIndexControl.Parameter = demodParameters.CPMModulationIndex;
			measurementFilterControl.Parameter = demodParams.MeasurementFilterForUI;
			referenceFilterControl.Parameter = demodParams.ReferenceFilterForUI;
			necRefFilterParam.Parameter = demodParams.FilterParameter;

			helper.Add(demodParams.ModulationType, new EventHandler(ModulationTypeChanged), true);
			// These two registrations name the "AutoChanged" event; the other two use the helper
			// overload without an event name.
			helper.Add(demodParams.CPMModulationIndexNumber, "AutoChanged",new EventHandler(CPMModulationIndexAutoChanged), true);
			helper.Add(demodParams.FilterParameter, "AutoChanged", new EventHandler(FilterParameterAutoChanged), true);
			helper.Add(demodParams.VisibleFilterParameter, new EventHandler(VisibleFilterParameterChanged), true);

			// Runs once, after all four handlers have been added.
			helper.Initialize();
		}

		private void ModulationTypeChanged(object sender, EventArgs e)
		{
			// The CPM index label, dropdown and Auto box are shown only for CPM; for every other
			// modulation type all three are hidden.
			bool cpmIsSelected = demodParams.ModulationType.Value == GPModulationType.CPM;
			npacbCPMModulationIndex.Visible = cpmIsSelected;
			cpmModulationIndexControl.Visible = cpmIsSelected;
			lblCPMModulationIndex.Visible = cpmIsSelected;
		}

		private void CPMModulationIndexAutoChanged(object sender, EventArgs e)
		{
			// While the index number is in Auto mode the manual dropdown is disabled, so the user
			// cannot pick a value Auto would override.
			cpmModulationIndexControl.Enabled = !demodParams.CPMModulationIndexNumber.Auto;
		}

		private void FilterParameterAutoChanged(object sender, EventArgs e)
		{
			// Same rule as the CPM index: Auto on disables manual entry of the filter parameter.
			necRefFilterParam.Enabled = !demodParams.FilterParameter.Auto;
		}

		private void VisibleFilterParameterChanged(object sender, EventArgs e)
		{
			bool visible = demodParams.VisibleFilterParameter.Value;
			lblRefFilterParam.Visible = visible;
			necRefFilterParam.Visible = visible;
		}

		#region User filter related code

		private void ShowUserFiltersDialog()
		{
			// Modal dialog editing demodParams.UserFilters in place; it is disposed as soon as it
			// closes.
			UserFiltersForm dlg = new UserFiltersForm(demodParams.UserFilters);
			dlg.ShowDialog(this);
			dlg.Dispose();
		}

		private void measurementFilterControl_SelectionChangeCommitted(object sender, EventArgs e)
		{
			// The special entries are counted from the end of the list: Count-5 to Count-3 are
			// user filters 1 to 3, Count-2 loads any CSV, and Count-1 opens the user filter
			// dialog. With 12 items, index 7 maps to user filter 1, index 10 to the file picker
			// and index 11 to the dialog; indexes 0 to 6 do nothing here.
			if (this.measurementFilterControl.SelectedIndex == measurementFilterControl.Items.Count - 5)
			{
				// The dialog opens only when this slot has no file yet; a slot that already has a
				// file is just selected.
				if (demodParams.UserFilters.UserMeasFilter1.FileName.Value == string.Empty)
				{
					ShowUserFiltersDialog();
				}
			}
			else if (this.measurementFilterControl.SelectedIndex == measurementFilterControl.Items.Count - 4)
			{
				if (demodParams.UserFilters.UserMeasFilter2.FileName.Value == string.Empty)
				{
					ShowUserFiltersDialog();
				}
			}
			else if (this.measurementFilterControl.SelectedIndex == measurementFilterControl.Items.Count - 3)
			{
				if (demodParams.UserFilters.UserMeasFilter3.FileName.Value == string.Empty)
				{
					ShowUserFiltersDialog();
				}
			}
			else if (this.measurementFilterControl.SelectedIndex == measurementFilterControl.Items.Count - 2)
			{
				loadDialog.Filter = fileFilter;
				if (DialogResult.OK == loadDialog.ShowDialog(this))
				{
					// Clearing the name first means picking the same path again still sets the
					// value from empty to that path, rather than leaving it unchanged.
					demodParams.UserFilters.UserMeasFilterOther.FileName.Value = string.Empty;
					demodParams.UserFilters.UserMeasFilterOther.FileName.Value = loadDialog.FileName;
					// Checked after the new name is assigned, so any problem with the chosen file
					// is shown right after the picker closes.
					demodParams.UserFilters.UserMeasFilterOther.ShowErrorDialogIfError();
				}
			}
			else if (this.measurementFilterControl.SelectedIndex == measurementFilterControl.Items.Count - 1)
			{
				ShowUserFiltersDialog();
			}
		}

		private void referenceFilterControl_SelectionChangeCommitted(object sender, EventArgs e)
		{
			// Same index mapping as the measurement filter handler, applied to the reference
			// filter slots.
			if (this.referenceFilterControl.SelectedIndex == referenceFilterControl.Items.Count - 5)
			{
				if (demodParams.UserFilters.UserRefFilter1.FileName.Value == string.Empty)
				{
					ShowUserFiltersDialog();
				}
			}
			else if (this.referenceFilterControl.SelectedIndex == referenceFilterControl.Items.Count - 4)
			{
				if (demodParams.UserFilters.UserRefFilter2.FileName.Value == string.Empty)
				{
					ShowUserFiltersDialog();
				}
			}
			else if (this.referenceFilterControl.SelectedIndex == referenceFilterControl.Items.Count - 3)
			{
				if (demodParams.UserFilters.UserRefFilter3.FileName.Value == string.Empty)
				{
					ShowUserFiltersDialog();
				}
			}
			else if (this.referenceFilterControl.SelectedIndex == referenceFilterControl.Items.Count - 2)
			{
				loadDialog.Filter = fileFilter;
				if (DialogResult.OK == loadDialog.ShowDialog(this))
				{
					demodParams.UserFilters.UserRefFilterOther.FileName.Value = string.Empty;
					demodParams.UserFilters.UserRefFilterOther.FileName.Value = loadDialog.FileName;
					demodParams.UserFilters.UserRefFilterOther.ShowErrorDialogIfError();
				}
			}
			else if (this.referenceFilterControl.SelectedIndex == referenceFilterControl.Items.Count - 1)
			{
				ShowUserFiltersDialog();
			}
		}
		#endregion
	}
}
