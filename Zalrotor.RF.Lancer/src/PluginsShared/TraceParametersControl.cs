/*
 * Binds one set of trace parameters to the Show, Freeze, Detection, Function, Count, save and
 * recall controls in this panel. SetTraceParameters is the entry point: it drops all earlier
 * subscriptions, then wires the optional processing, savable and base trace parameters in turn,
 * registering change handlers with a shared IsdbNotifyHelper. Those handlers later show, hide or
 * enable controls as the parameter values change. Derived controls can hook
 * DoActiveValueChangedActions and read IgnoreSelectedTraceIndexChanged to tell their own reactions
 * apart from other events.
 */
using System.Windows.Forms;
using System;
using System.Diagnostics;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.PluginsShared
{
	/// <summary>
	/// Summary description for TraceParametersControl.
	/// </summary>
	public class TraceParametersControl : UserControl
	{
		#region Instance variables and code to handle property notification
		IEnumParameter<Zalrotor.RF.RSA.Shared.TraceProcessing> traceProcessing;
		IEnumParameter<Zalrotor.RF.RSA.Shared.TraceDetection> traceDetection;
		IProcessedTraceParameters processedTraceParameters;
		ISavableTraceParameters savableParameters;
		protected ITraceParameters traceParameters;
		/// <summary>
		/// Holds every event subscription this control makes; SetTraceParameters clears it and
		/// Dispose releases it.
		/// </summary>
		IsdbNotifyHelper isdbNotifyHelper = new IsdbNotifyHelper();
		#endregion // Instance variables and code to handle property notification
		protected Button buttonBrowse;
		protected TextBox textBoxSavedTrace;
		protected TraceDetectionControl eecDetection;
		protected Button buttonSaveTrace;
		protected TraceProcessingControl eecProcessing;

		protected ParameterCheckBox checkBoxSavedTrace;
		protected NumericEntryControl necFunctionParameter;
		protected ParameterCheckBox pcbFreezeTrace;
		protected ParameterCheckBox pcbEnableTrace;
		protected Label labelFunction;
		protected Label labelDetection;
		/// <summary>
		/// Null when the current parameters do not support saving; UpdateSaveControls treats null
		/// or empty as "save not supported".
		/// </summary>
		private string SaveTraceFileExtension
		{
			get
			{
				if (null != savableParameters)
				{
					return savableParameters.SaveFileExtension;
				}
				else
				{
					return null;
				}
			}
		}
		private string RecallTraceFileExtension
		{
			get
			{
				if (null != savableParameters)
				{
					return savableParameters.RecallFileExtension;
				}
				else
				{
					return null;
				}
			}
		}
		protected ParameterCheckBox checkBoxCount;
		protected Label labelFunctionParameter;
		/// <summary>
		/// Remembers the caller's choice from EnableCountCheckboxVisible, so
		/// ShowFunctionParameterControls cannot show the Count box again once it has been turned
		/// off.
		/// </summary>
		private bool enableCheckBox = true;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TraceParametersControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Sets the trace parameters to be displayed by this window.
		/// </summary>
		/// <param name="traceParameters">Any trace paramters to be displayed</param>
		/// <param name="traceProcessing">null if no "function" processing for the trace is available</param>
		/// <param name="traceDetection">null if no "detection" processing for the trace is available</param>
		public void SetTraceParameters(ITraceParameters traceParameters, 
			IEnumParameter<TraceProcessing> traceProcessing,
			IEnumParameter<TraceDetection> traceDetection)
		{
			// Clears earlier subscriptions first so a control that is rebound does not keep
			// reacting to the previous parameter objects.
			isdbNotifyHelper.RemoveAll();
			
			// The as casts give null when the parameters lack that capability; the Add methods
			// below then hide or skip the matching controls.
			IProcessedTraceParameters processed = traceParameters as IProcessedTraceParameters;
			AddProcessedParameters(processed, traceProcessing, traceDetection);
			
			ISavableTraceParameters savableTraceParameters = traceParameters as ISavableTraceParameters;
			AddSavableParameters(savableTraceParameters);

			AddTraceParameters(traceParameters);

			isdbNotifyHelper.Initialize();
			// Runs last because it reads savableParameters, which AddSavableParameters has just
			// set.
			UpdateSaveControls();
		}

		/// <summary>
		/// Sets the trace parameters to be displayed by this window.
		/// </summary>
		/// <param name="traceParameters">Any trace paramters to be displayed</param>
		public void SetTraceParameters(ITraceParameters traceParameters)
		{
			SetTraceParameters(traceParameters, null, null);
		}

		public bool EnableTraceVisible
		{
			set
			{
				pcbEnableTrace.Visible = value;
			}
		}

		public bool EnableCountCheckboxVisible
		{
			set
			{
				// Stored as well as applied, because a later processing change would otherwise
				// reset the checkbox visibility.
				enableCheckBox = value;
				checkBoxCount.Visible = value;
			}
		}
		#region Component Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				isdbNotifyHelper.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.checkBoxSavedTrace = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
			this.buttonBrowse = new System.Windows.Forms.Button();
			this.textBoxSavedTrace = new System.Windows.Forms.TextBox();
			this.labelFunction = new System.Windows.Forms.Label();
			this.labelDetection = new System.Windows.Forms.Label();
			this.pcbFreezeTrace = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
			this.eecDetection = new Zalrotor.RF.Lancer.PluginsShared.TraceDetectionControl();
			this.buttonSaveTrace = new System.Windows.Forms.Button();
			this.eecProcessing = new Zalrotor.RF.Lancer.PluginsShared.TraceProcessingControl();
			this.necFunctionParameter = new Zalrotor.RF.RSA.HI.NumericEntryControl();
			this.pcbEnableTrace = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
			this.checkBoxCount = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
			this.labelFunctionParameter = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// checkBoxSavedTrace
			// 
			this.checkBoxSavedTrace.Location = new System.Drawing.Point(416, 72);
			this.checkBoxSavedTrace.Name = "checkBoxSavedTrace";
			this.checkBoxSavedTrace.Size = new System.Drawing.Size(152, 16);
			this.checkBoxSavedTrace.TabIndex = 11;
			this.checkBoxSavedTrace.Text = "Show recalled trace";
			// 
			// buttonBrowse
			// 
			this.buttonBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonBrowse.Location = new System.Drawing.Point(568, 104);
			this.buttonBrowse.Name = "buttonBrowse";
			this.buttonBrowse.Size = new System.Drawing.Size(24, 23);
			this.buttonBrowse.TabIndex = 13;
			this.buttonBrowse.Text = "...";
			this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
			// 
			// textBoxSavedTrace
			// 
			this.textBoxSavedTrace.Location = new System.Drawing.Point(416, 104);
			this.textBoxSavedTrace.Name = "textBoxSavedTrace";
			this.textBoxSavedTrace.Size = new System.Drawing.Size(152, 22);
			this.textBoxSavedTrace.TabIndex = 12;
			this.textBoxSavedTrace.Leave += new System.EventHandler(this.textBoxSavedTrace_Leave);
			this.textBoxSavedTrace.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBoxSavedTrace_KeyUp);
			// 
			// labelFunction
			// 
			this.labelFunction.AutoSize = true;
			this.labelFunction.Location = new System.Drawing.Point(24, 108);
			this.labelFunction.Name = "labelFunction";
			this.labelFunction.Size = new System.Drawing.Size(58, 14);
			this.labelFunction.TabIndex = 5;
			this.labelFunction.Text = "Function:";
			// 
			// labelDetection
			// 
			this.labelDetection.AutoSize = true;
			this.labelDetection.Location = new System.Drawing.Point(17, 63);
			this.labelDetection.Name = "labelDetection";
			this.labelDetection.Size = new System.Drawing.Size(65, 14);
			this.labelDetection.TabIndex = 3;
			this.labelDetection.Text = "Detection:";
			// 
			// pcbFreezeTrace
			// 
			this.pcbFreezeTrace.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.pcbFreezeTrace.Location = new System.Drawing.Point(320, 15);
			this.pcbFreezeTrace.Name = "pcbFreezeTrace";
			this.pcbFreezeTrace.Size = new System.Drawing.Size(64, 24);
			this.pcbFreezeTrace.TabIndex = 9;
			this.pcbFreezeTrace.Text = "Freeze";
			// 
			// eecDetection
			// 
			this.eecDetection.AbbreviatedNames = false;
			this.eecDetection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.eecDetection.Location = new System.Drawing.Point(88, 60);
			this.eecDetection.Name = "eecDetection";
			this.eecDetection.Size = new System.Drawing.Size(96, 22);
			this.eecDetection.TabIndex = 4;
			// 
			// buttonSaveTrace
			// 
			this.buttonSaveTrace.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonSaveTrace.Location = new System.Drawing.Point(416, 16);
			this.buttonSaveTrace.Name = "buttonSaveTrace";
			this.buttonSaveTrace.Size = new System.Drawing.Size(136, 23);
			this.buttonSaveTrace.TabIndex = 10;
			this.buttonSaveTrace.Text = "Save Trace As...";
			this.buttonSaveTrace.Click += new System.EventHandler(this.buttonSaveTrace_Click);
			// 
			// eecProcessing
			// 
			this.eecProcessing.AbbreviatedNames = false;
			this.eecProcessing.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.eecProcessing.Location = new System.Drawing.Point(88, 104);
			this.eecProcessing.Name = "eecProcessing";
			this.eecProcessing.Size = new System.Drawing.Size(96, 22);
			this.eecProcessing.TabIndex = 6;
			// 
			// necFunctionParameter
			// 
			this.necFunctionParameter.Location = new System.Drawing.Point(216, 104);
			this.necFunctionParameter.Name = "necFunctionParameter";
			this.necFunctionParameter.Size = new System.Drawing.Size(88, 22);
			this.necFunctionParameter.TabIndex = 8;
			this.necFunctionParameter.TabStop = false;
			// 
			// pcbEnableTrace
			// 
			this.pcbEnableTrace.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.pcbEnableTrace.Location = new System.Drawing.Point(216, 15);
			this.pcbEnableTrace.Name = "pcbEnableTrace";
			this.pcbEnableTrace.Size = new System.Drawing.Size(64, 24);
			this.pcbEnableTrace.TabIndex = 2;
			this.pcbEnableTrace.Text = "Show";
			// 
			// checkBoxCount
			// 
			this.checkBoxCount.AutoSize = true;
			this.checkBoxCount.Location = new System.Drawing.Point(216, 81);
			this.checkBoxCount.Name = "checkBoxCount";
			this.checkBoxCount.Size = new System.Drawing.Size(59, 18);
			this.checkBoxCount.TabIndex = 14;
			this.checkBoxCount.Text = "Count";
			this.checkBoxCount.UseVisualStyleBackColor = true;
			// 
			// labelFunctionParameter
			// 
			this.labelFunctionParameter.AutoSize = true;
			this.labelFunctionParameter.Location = new System.Drawing.Point(216, 82);
			this.labelFunctionParameter.Name = "labelFunctionParameter";
			this.labelFunctionParameter.Size = new System.Drawing.Size(0, 14);
			this.labelFunctionParameter.TabIndex = 15;
			this.labelFunctionParameter.Visible = false;
			// 
			// TraceParametersControl
			// 
			this.Controls.Add(this.labelFunctionParameter);
			this.Controls.Add(this.checkBoxCount);
			this.Controls.Add(this.necFunctionParameter);
			this.Controls.Add(this.eecProcessing);
			this.Controls.Add(this.buttonSaveTrace);
			this.Controls.Add(this.eecDetection);
			this.Controls.Add(this.labelFunction);
			this.Controls.Add(this.labelDetection);
			this.Controls.Add(this.pcbFreezeTrace);
			this.Controls.Add(this.textBoxSavedTrace);
			this.Controls.Add(this.checkBoxSavedTrace);
			this.Controls.Add(this.buttonBrowse);
			this.Controls.Add(this.pcbEnableTrace);
			this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "TraceParametersControl";
			this.Size = new System.Drawing.Size(608, 141);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#endregion // Component Designer generated code
		#region Active
		protected bool inActiveValueChanged = false;
		
		protected void Active_ValueChanged(object sender, EventArgs e)
		{
			// The flag stays true only while DoActiveValueChangedActions runs, so overrides can
			// detect events that this call triggers itself.
			inActiveValueChanged = true;
			DoActiveValueChangedActions();
			inActiveValueChanged = false;
		}

		/// <summary>
		/// Do the actions associated with a displayed file being made active or inactive.
		/// The default implementation does nothing.
		/// </summary>
		protected virtual void DoActiveValueChangedActions()
		{ }

		/// <summary>
		/// Indicates whether events being generated locally in this control should be ignored.
		/// </summary>
		protected bool IgnoreSelectedTraceIndexChanged
		{
			get { return inActiveValueChanged; }
		}
		#endregion
		#region Event handling for save-related controls
		private void SourceFilenameChanged(object sender, EventArgs e)
		{
			// With no savable parameters the text box has nothing to mirror.
			if (null == savableParameters) return;
			textBoxSavedTrace.Text = savableParameters.SourceFilename.Value;
			UpdateSaveControls();
		}

		private void textBoxSavedTrace_Leave(object sender, System.EventArgs e)
		{
			if (null == savableParameters) return;

			try
			{
				// Writing the value can throw, for example when the parameter rejects the text;
				// the catch puts the text box back to the value the parameter actually holds.
				savableParameters.SourceFilename.Value = textBoxSavedTrace.Text;
			}
			catch (Exception)
			{
				textBoxSavedTrace.Text = savableParameters.SourceFilename.Value;
			}
		}

		private void textBoxSavedTrace_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Return commits the typed filename right away, the same way leaving the box does;
			// Handled stops further processing of the key.
			if (null != savableParameters && e.KeyCode == Keys.Return)
			{
				e.Handled = true;
				
				try
				{
					savableParameters.SourceFilename.Value = textBoxSavedTrace.Text;
				}
				catch (System.Exception)
				{
					textBoxSavedTrace.Text = savableParameters.SourceFilename.Value;
				}
			}
		}

		private void buttonBrowse_Click(object sender, System.EventArgs e)
		{
			if (null == savableParameters) return;

			OpenFileDialog dlg = new OpenFileDialog();
			dlg.InitialDirectory = FileNames.GeneratedSaveFilenameFolder;
			string filesTypes = FileExtensions.GetSaveTraceFilter(RSASystem.System, null);
			// Drops everything up to and including the first '|', so "A|*.x|B|*.y" becomes
			// "*.x|B|*.y"; with no '|' IndexOf gives -1 and the whole string is kept.
			dlg.Filter = filesTypes.Substring(filesTypes.IndexOf('|') + 1);
			if (DialogResult.OK == dlg.ShowDialog())
			{
				// Setting the parameter raises SourceFilenameChanged, which updates the text box
				// and the save controls.
				savableParameters.SourceFilename.Value = dlg.FileName;
			}
		}

		private void buttonSaveTrace_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			if (FileNames.GeneratedSaveFilenameEnable)
			{
				// The save action is set before the name is generated, and only the file name part
				// is used because InitialDirectory supplies the folder.
				FileNames.DefaultSaveAction = SaveAction.SaveTrace;
				string generatedFilename = FileNames.GenerateSaveFilename(null, null);
				System.IO.FileInfo fi = new System.IO.FileInfo(generatedFilename);
				dlg.FileName = fi.Name;
			}
			dlg.InitialDirectory = FileNames.GeneratedSaveFilenameFolder;
			string filesTypes = FileExtensions.GetSaveTraceFilter(RSASystem.System, null);
			dlg.Filter = filesTypes.Substring(filesTypes.IndexOf('|') + 1);
			if (DialogResult.OK == dlg.ShowDialog())
			{
				// Saves only the selected trace subset through the global system object; this does
				// not depend on savableParameters.
				RSASystem.System.Save(dlg.FileName, SaveSubset.SelectedTrace, null);
			}
		}
		#endregion //Event handling for save-related controls

		#region Utility methods
		private void AddProcessedParameters(IProcessedTraceParameters traceParameters, IEnumParameter<Zalrotor.RF.RSA.Shared.TraceProcessing> traceProcessing, IEnumParameter<Zalrotor.RF.RSA.Shared.TraceDetection> traceDetection)
		{			
			this.traceProcessing = traceProcessing;
			this.traceDetection = traceDetection;
			this.processedTraceParameters = traceParameters;
			// The Detection combo box appears only when a detection parameter was supplied.
			bool showDetection = (null != traceDetection) ? true : false;
			eecDetection.Visible = showDetection;
			if (showDetection)
			{
				eecDetection.Parameter = traceDetection;
			}
			if (null != traceProcessing)
			{
				eecProcessing.Parameter = traceProcessing;
				eecProcessing.Visible = true;
				// These bindings read traceParameters, so they only run when a processing
				// parameter exists.
				necFunctionParameter.Parameter = traceParameters.NumberOfProcessedTraces;
				checkBoxCount.Parameter = traceParameters.EnableCountedTraceProcessing;
				isdbNotifyHelper.Add(traceProcessing, "ValueChanged", new EventHandler(traceProcessing_ValueChanged), true);
				isdbNotifyHelper.Add(traceParameters.EnableCountedTraceProcessing, "ValueChanged", new EventHandler(traceProcessing_EnableCountChanged), true);
			}
			else
			{
				eecProcessing.Visible = false;
				// Without a processing parameter, the Count box and the numeric entry are hidden
				// along with the Function combo box.
				ShowFunctionParameterControls(false);

			}
			isdbNotifyHelper.Initialize();
		}

		private void traceProcessing_ValueChanged(object sender, EventArgs e)
		{
			bool show = false;
			if (null != traceProcessing)
			{
				TraceProcessing traceProcessingMode = traceProcessing.Value;
				// show is true only for the Average processing mode; any other mode, or no
				// processing parameter, hides the count controls.
				show =
					(TraceProcessing.Average == traceProcessingMode)
					|| (TraceProcessing.Average == traceProcessingMode)
					|| (TraceProcessing.Average == traceProcessingMode);
			}
			ShowFunctionParameterControls(show);
		}

		private void traceProcessing_EnableCountChanged(object sender, EventArgs e)
		{
			if(null != processedTraceParameters)
			{
				// The numeric count entry can be edited only while counted processing is switched
				// on.
				necFunctionParameter.Enabled = processedTraceParameters.EnableCountedTraceProcessing.Value;
			}
		}

		private void ShowFunctionParameterControls(bool show)
		{
			// Both the processing mode and the caller's EnableCountCheckboxVisible setting must
			// allow the Count box.
			checkBoxCount.Visible = show && enableCheckBox;
			necFunctionParameter.Visible = show;
		}
		
		private void AddSavableParameters(ISavableTraceParameters traceParameters)
		{			
			this.savableParameters = traceParameters;
			if(null != savableParameters)
			{
				// Keeps the text box in step with the recall filename whenever that parameter
				// changes.
				isdbNotifyHelper.Add(traceParameters.SourceFilename, new EventHandler(SourceFilenameChanged), true);
				checkBoxSavedTrace.Parameter = traceParameters.ShowSavedTrace;
			}
		}

		private void AddTraceParameters(ITraceParameters traceParameters)
		{			
			this.traceParameters = traceParameters;		
			if (null != traceParameters)
			{
				pcbEnableTrace.Parameter = traceParameters.Enable;
				pcbFreezeTrace.Parameter = traceParameters.FreezeInView;
				isdbNotifyHelper.Add(traceParameters.Valid, new EventHandler(Valid_ValueChanged), true);
				isdbNotifyHelper.Initialize();
			}
		}

		private void Valid_ValueChanged(object sender, EventArgs e)
		{
			// A null or invalid trace disables the show, freeze, save and recall controls
			// together.
			bool valid = (null != traceParameters) && traceParameters.Valid.Value;
			pcbEnableTrace.Enabled = valid;
			pcbFreezeTrace.Enabled = valid;
			buttonSaveTrace.Enabled = valid;
			checkBoxSavedTrace.Enabled = valid;
			textBoxSavedTrace.Enabled = valid;
			buttonBrowse.Enabled = valid;
		}

		private void UpdateSaveControls()
		{
			string saveFileExtension = SaveTraceFileExtension;
			string recallFileExtension = RecallTraceFileExtension;
			bool hasRecallTraceFile = false;
			if (null != savableParameters)
			{
				string recallTraceFile = savableParameters.SourceFilename.Value;
				// A null or empty filename counts as "no recalled trace", which disables the Show
				// recalled trace checkbox.
				hasRecallTraceFile = (null != recallTraceFile && recallTraceFile != string.Empty);
			}
			bool supportsSave = (null != saveFileExtension && saveFileExtension != string.Empty);
			bool supportsRecall = (null != recallFileExtension && recallFileExtension != string.Empty);
			buttonSaveTrace.Visible = supportsSave;
			checkBoxSavedTrace.Visible = supportsRecall;
			// Because this runs after the Valid handler is registered, it can enable the
			// recalled-trace checkbox that Valid_ValueChanged would disable, until Valid changes
			// again.
			checkBoxSavedTrace.Enabled = hasRecallTraceFile;
			textBoxSavedTrace.Visible = supportsRecall;
			buttonBrowse.Visible = supportsRecall;
		}
		#endregion // Utility methods
	}
}
