/*
 * Lets the user edit advanced demodulation settings and keeps them in step with a shared parameter
 * model. SetParameters must be called first: it stores the model, binds the parameter-aware
 * controls and registers listeners for the channel-filter enable flag, the modulation type and the
 * user symbol map filename and use flag. Edits to the form write straight into the model, and the
 * listeners copy model changes back into the form. The user symbol map inputs act as a working
 * copy: on each modulation type change they are reloaded from that type's slot in a per-modulation
 * array, and listener changes are saved back into that slot.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	/// <summary>
	/// User control that displays advanced parameters.
	/// </summary>
	public class AdvancedParamsControl : System.Windows.Forms.UserControl
	{
		#region GUI vars
		private ParameterCheckBox checkBoxSwapIQ;
		private GPEVMNormalizationControl evmNormalizationControl;
		private System.Windows.Forms.Label lblEvmNormalizationControl;
		private NumericEntryControl necChannelFilter;
		private System.Windows.Forms.CheckBox checkBoxChannelFilter;
		private GPFSKDecodingFormatControl fskDecodingFormatControl;
		private System.Windows.Forms.Label lblDecodingFormat;
		private System.Windows.Forms.CheckBox checkBoxUserSymbolMap;
		private System.Windows.Forms.TextBox textBoxUserSymFilePath;
		private System.Windows.Forms.Button buttonBrowseUserSym;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox checkBoxFSKSymbolTimingSearch;
        #endregion

		#region Parameters
		private System.ComponentModel.Container components = null;
		private IGPDigitalDemodParameters demodParams;
		#endregion
		
		private IUserSymbolMapParameters userSymbolMapParameters;
		/// <summary>
		/// Holds every listener registration made in SetParameters, so disposing it detaches them
		/// all.
		/// </summary>
		private IsdbNotifyHelper helper = new IsdbNotifyHelper();
		
		#region Constructors, destructors
		public AdvancedParamsControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				// The helper is disposed before the designer components and the base control.
				helper.Dispose();
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region GUI methods
		//<summary>Sets the parameters that will be used by this control.</summary>
		public void SetParameters(IGPDigitalDemodParameters demodParameters)
		{
			demodParams = demodParameters;
			userSymbolMapParameters = demodParameters.UserSymbolMapParameters;
			
			necChannelFilter.Parameter = demodParameters.ChannelizationFilterBandwidth;
			evmNormalizationControl.Parameter = demodParams.EVMNormalization;
			checkBoxSwapIQ.Parameter = demodParams.SwapIQ;
            fskDecodingFormatControl.Parameter = demodParams.FSKDecodingFormat;
            checkBoxFSKSymbolTimingSearch.Parameter = demodParams.FSKSymbolTimingSearch;

			textBoxUserSymFilePath.Text = userSymbolMapParameters.UserInputSymbolMapFilename.Value;
			
			checkBoxUserSymbolMap.Checked = userSymbolMapParameters.UserInputSymbolMapUse.Value;
						
			// Runs before any listener is registered. Its writes to the working filename and use
			// flag therefore do not reach this control's handlers yet, and the text box and check
			// box shown are the values set just above.
			UpdateUserSymbolMapControls();
			helper.Add(demodParams.EnableChannelFilterBandwidth,
				new EventHandler(EnableChannelFilterBWChanged), true);
			helper.Add(demodParams.ModulationType,
				new EventHandler(ModulationTypeChanged), true);
			helper.Add(userSymbolMapParameters.UserInputSymbolMapFilename,
				new EventHandler(UserInputSymbolMapFilenameChanged), true);
			helper.Add(userSymbolMapParameters.UserInputSymbolMapUse,
				new EventHandler(UserInputSymbolMapUseChanged), true);
			helper.Initialize();
		}

		#region Windows Forms Designer Goo
		private void InitializeComponent()
		{
			this.checkBoxSwapIQ = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
			this.lblEvmNormalizationControl = new System.Windows.Forms.Label();
			this.necChannelFilter = new Zalrotor.RF.RSA.HI.NumericEntryControl();
			this.checkBoxChannelFilter = new System.Windows.Forms.CheckBox();
			this.lblDecodingFormat = new System.Windows.Forms.Label();
			this.checkBoxUserSymbolMap = new System.Windows.Forms.CheckBox();
			this.textBoxUserSymFilePath = new System.Windows.Forms.TextBox();
			this.buttonBrowseUserSym = new System.Windows.Forms.Button();
			this.checkBoxFSKSymbolTimingSearch = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
			this.fskDecodingFormatControl = new Zalrotor.RF.Lancer.
                GPDigitalDemodAnalysis.GPFSKDecodingFormatControl();
			this.evmNormalizationControl = new Zalrotor.RF.Lancer.
                GPDigitalDemodAnalysis.GPEVMNormalizationControl();
			this.SuspendLayout();
			// 
			// checkBoxSwapIQ
			// 
			this.checkBoxSwapIQ.Location = new System.Drawing.Point(349, 16);
			this.checkBoxSwapIQ.Name = "checkBoxSwapIQ";
			this.checkBoxSwapIQ.Size = new System.Drawing.Size(104, 24);
			this.checkBoxSwapIQ.TabIndex = 11;
			this.checkBoxSwapIQ.Text = "Swap I and Q";
			// 
			// lblEvmNormalizationControl
			// 
			this.lblEvmNormalizationControl.Location = new System.Drawing.Point(24, 16);
			this.lblEvmNormalizationControl.Name = "lblEvmNormalizationControl";
			this.lblEvmNormalizationControl.Size = new System.Drawing.Size(96, 23);
			this.lblEvmNormalizationControl.TabIndex = 9;
			this.lblEvmNormalizationControl.Text = "Mag Normalize:";
			this.lblEvmNormalizationControl.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// necChannelFilter
			// 
			this.necChannelFilter.Location = new System.Drawing.Point(148, 130);
			this.necChannelFilter.Name = "necChannelFilter";
			this.necChannelFilter.Size = new System.Drawing.Size(144, 22);
			this.necChannelFilter.TabIndex = 13;
			this.necChannelFilter.TabStop = false;
			this.necChannelFilter.Visible = false;
			// 
			// checkBoxChannelFilter
			// 
			this.checkBoxChannelFilter.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxChannelFilter.Location = new System.Drawing.Point(20, 130);
			this.checkBoxChannelFilter.Name = "checkBoxChannelFilter";
			this.checkBoxChannelFilter.Size = new System.Drawing.Size(120, 24);
			this.checkBoxChannelFilter.TabIndex = 12;
			this.checkBoxChannelFilter.TabStop = false;
			this.checkBoxChannelFilter.Text = "Channel Filter BW:";
			this.checkBoxChannelFilter.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.checkBoxChannelFilter.Visible = false;
			this.checkBoxChannelFilter.CheckedChanged += new System.EventHandler(this.checkBoxChannelFilter_CheckedChanged);
			// 
			// lblDecodingFormat
			// 
			this.lblDecodingFormat.Location = new System.Drawing.Point(12, 64);
			this.lblDecodingFormat.Name = "lblDecodingFormat";
			this.lblDecodingFormat.Size = new System.Drawing.Size(108, 23);
			this.lblDecodingFormat.TabIndex = 7;
			this.lblDecodingFormat.Text = "Decoding Format:";
			this.lblDecodingFormat.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblDecodingFormat.Visible = false;
			// 
			// checkBoxUserSymbolMap
			// 
			this.checkBoxUserSymbolMap.Location = new System.Drawing.Point(349, 93);
			this.checkBoxUserSymbolMap.Name = "checkBoxUserSymbolMap";
			this.checkBoxUserSymbolMap.Size = new System.Drawing.Size(251, 19);
			this.checkBoxUserSymbolMap.TabIndex = 14;
			this.checkBoxUserSymbolMap.Text = "User Symbol Map (per Modulation Type):";
			this.checkBoxUserSymbolMap.CheckedChanged += new System.EventHandler(this.checkBoxUserSymbolMap_CheckedChanged);
			// 
			// textBoxUserSymFilePath
			// 
			this.textBoxUserSymFilePath.Location = new System.Drawing.Point(349, 115);
			this.textBoxUserSymFilePath.Name = "textBoxUserSymFilePath";
			this.textBoxUserSymFilePath.Size = new System.Drawing.Size(207, 22);
			this.textBoxUserSymFilePath.TabIndex = 15;
			this.textBoxUserSymFilePath.Leave += new System.EventHandler(this.textBoxFilePath_Leave);
			this.textBoxUserSymFilePath.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBoxFilePath_KeyUp);
			// 
			// buttonBrowseUserSym
			// 
			this.buttonBrowseUserSym.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonBrowseUserSym.Location = new System.Drawing.Point(562, 115);
			this.buttonBrowseUserSym.Name = "buttonBrowseUserSym";
			this.buttonBrowseUserSym.Size = new System.Drawing.Size(24, 23);
			this.buttonBrowseUserSym.TabIndex = 16;
			this.buttonBrowseUserSym.Text = "...";
			this.buttonBrowseUserSym.Click += new System.EventHandler(this.buttonBrowse_Click);
			// 
			// checkBoxFSKSymbolTimingSearch
			// 
			this.checkBoxFSKSymbolTimingSearch.Location = new System.Drawing.Point(349, 53);
			this.checkBoxFSKSymbolTimingSearch.Name = "checkBoxFSKSymbolTimingSearch";
			this.checkBoxFSKSymbolTimingSearch.Size = new System.Drawing.Size(151, 24);
			this.checkBoxFSKSymbolTimingSearch.TabIndex = 17;
			this.checkBoxFSKSymbolTimingSearch.Text = "Symbol rate search";
			// 
			// fskDecodingFormatControl
			// 
			this.fskDecodingFormatControl.AbbreviatedNames = false;
			this.fskDecodingFormatControl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.fskDecodingFormatControl.FormattingEnabled = true;
			this.fskDecodingFormatControl.Location = new System.Drawing.Point(126, 65);
			this.fskDecodingFormatControl.Name = "fskDecodingFormatControl";
			this.fskDecodingFormatControl.Size = new System.Drawing.Size(166, 22);
			this.fskDecodingFormatControl.TabIndex = 8;
			this.fskDecodingFormatControl.Visible = false;
			// 
			// evmNormalizationControl
			// 
			this.evmNormalizationControl.AbbreviatedNames = false;
			this.evmNormalizationControl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.evmNormalizationControl.Location = new System.Drawing.Point(126, 17);
			this.evmNormalizationControl.Name = "evmNormalizationControl";
			this.evmNormalizationControl.Size = new System.Drawing.Size(166, 22);
			this.evmNormalizationControl.TabIndex = 10;
			// 
			// AdvancedParamsControl
			// 
			this.Controls.Add(this.checkBoxFSKSymbolTimingSearch);
			this.Controls.Add(this.textBoxUserSymFilePath);
			this.Controls.Add(this.buttonBrowseUserSym);
			this.Controls.Add(this.checkBoxUserSymbolMap);
			this.Controls.Add(this.lblDecodingFormat);
			this.Controls.Add(this.fskDecodingFormatControl);
			this.Controls.Add(this.necChannelFilter);
			this.Controls.Add(this.checkBoxChannelFilter);
			this.Controls.Add(this.checkBoxSwapIQ);
			this.Controls.Add(this.evmNormalizationControl);
			this.Controls.Add(this.lblEvmNormalizationControl);
			this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "AdvancedParamsControl";
			this.Size = new System.Drawing.Size(608, 152);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Pushes the check box state into the model. EnableChannelFilterBWChanged then sets
		/// Checked back to the same value. A WinForms CheckBox raises CheckedChanged only when the
		/// value actually changes, so the round trip stops there.
		/// </summary>
		private void checkBoxChannelFilter_CheckedChanged(object sender, System.EventArgs e)
		{
			//turn the text box on and off based on the state of the check box
            necChannelFilter.Enabled = checkBoxChannelFilter.Checked;
			demodParams.EnableChannelFilterBandwidth.Value = checkBoxChannelFilter.Checked;
		}
		
		#endregion
		
		#region Listeners
		private void EnableChannelFilterBWChanged(object sender, EventArgs e)
		{
			checkBoxChannelFilter.Checked = demodParams.EnableChannelFilterBandwidth.Value;
			necChannelFilter.Enabled = checkBoxChannelFilter.Checked;
		}
		
		private void ModulationTypeChanged(object sender, EventArgs e)
		{
			bool showDecodingFormat;
			bool showEVMNormalize;
			bool showForFSKMod;

            showDecodingFormat = false;

            // EVM normalization is shown only for non-FSK types. The symbol rate search box is
            // shown only for FSK types that are not EightPSK.
            showForFSKMod = demodParams.IsFSK(demodParams.ModulationType.Value);
            bool showForPSK8Mod = (demodParams.ModulationType.Value == GPModulationType.EightPSK);

			showEVMNormalize = !showForFSKMod;
			
			lblEvmNormalizationControl.Visible = showEVMNormalize;
			evmNormalizationControl.Visible = showEVMNormalize;
			
			lblDecodingFormat.Visible = showDecodingFormat;
			fskDecodingFormatControl.Visible = showDecodingFormat;
 			
			checkBoxFSKSymbolTimingSearch.Visible = showForFSKMod && !showForPSK8Mod;
						
			// Reloads the working symbol map filename and use flag from the new modulation type's
			// slot. If the listeners below fire on those writes, they store into that same slot
			// the values just read from it, so the slot keeps its contents.
			UpdateUserSymbolMapControls();
		}
		
		private void UserInputSymbolMapFilenameChanged(object sender, EventArgs e)
		{
			textBoxUserSymFilePath.Text = userSymbolMapParameters.UserInputSymbolMapFilename.Value;

			//Store the last user input path and filename text box to
			//the current modulation map file for later restore
			int i = (int) demodParams.ModulationType.Value;
			// The modulation enum's integer value indexes the per-modulation array. For example, a
			// value of 3 writes slot 3, so the array needs an entry for every modulation value.
			userSymbolMapParameters.UserSymbolMapParameters[i].UserSymbolMapFilename.Value
				= userSymbolMapParameters.UserInputSymbolMapFilename.Value;
		}

		private void UserInputSymbolMapUseChanged(object sender, EventArgs e)
		{
			checkBoxUserSymbolMap.Checked = userSymbolMapParameters.UserInputSymbolMapUse.Value;

			//Store the last user input use to the current modulation map file
			//for later restore
			int i = (int) demodParams.ModulationType.Value;
			userSymbolMapParameters.UserSymbolMapParameters[i].UserSymbolMapUse.Value
				= userSymbolMapParameters.UserInputSymbolMapUse.Value;
		}

		private void SymbolMapParametersChanged(object sender, EventArgs e)
		{
			int i = (int) demodParams.ModulationType.Value;
			userSymbolMapParameters.UserInputSymbolMapUse.Value =
				userSymbolMapParameters.UserSymbolMapParameters[i].UserSymbolMapUse.Value;
			userSymbolMapParameters.UserInputSymbolMapFilename.Value =
				userSymbolMapParameters.UserSymbolMapParameters[i].UserSymbolMapFilename.Value;
		}

		private void buttonBrowse_Click(object sender, System.EventArgs e)
		{
			if (userSymbolMapParameters == null)
				return;

			using (OpenFileDialog ofd = new OpenFileDialog())
			{
				string filterString;

				// MakeFilter returns a string with a leading bar, and the Substring strips
				// everything up to and including the first bar. If the extension were txt, "|User
				// symbol map (TXT)|*.txt" becomes "User symbol map (TXT)|*.txt".
				filterString = MakeFilter("User symbol map (TXT)", userSymbolMapParameters.SaveFileExtension);

				// Set the filter.
				ofd.Filter = filterString.Substring(filterString.IndexOf('|') + 1);
						
				//Show the dialog.
				if (ofd.ShowDialog() == DialogResult.OK)
				{
					// Only an OK result changes the model. On cancel the filename stays as it was.
					userSymbolMapParameters.UserInputSymbolMapFilename.Value =
						ofd.FileName;
				}
			}
		}
		
		private string MakeFilter(string description, string extension)
		{
			return String.Format("|{0}|*.{1}", description, extension);
		}
		
		private void checkBoxUserSymbolMap_CheckedChanged(object sender, System.EventArgs e)
		{
			if (userSymbolMapParameters == null)
				return;
			
			//Model updated when GUI changes
			userSymbolMapParameters.UserInputSymbolMapUse.Value = checkBoxUserSymbolMap.Checked;
		}

		private void textBoxFilePath_Leave(object sender, System.EventArgs e)
		{
			if (userSymbolMapParameters == null)
				return;
			
			// If the model rejects the typed path by throwing, the text box is reset to the
			// model's current value, so the form never shows a path the model refused.
			try
			{
				//Model updated it path is changed
				userSymbolMapParameters.UserInputSymbolMapFilename.Value = textBoxUserSymFilePath.Text;
			}
			catch (Exception)
			{	
				//Set back to the current value if error
				textBoxUserSymFilePath.Text = userSymbolMapParameters.UserInputSymbolMapFilename.Value;
			}
		}

		private void textBoxFilePath_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Only Return commits the path here. Other keys just edit the text until focus leaves
			// the box.
			if (userSymbolMapParameters != null && e.KeyCode == Keys.Return)
			{
				//Prevent the enter key form reaching the parent control
				e.Handled = true;
				
				try
				{
					//Model updated it path is changed
					userSymbolMapParameters.UserInputSymbolMapFilename.Value = textBoxUserSymFilePath.Text;
				}
				catch (Exception)
				{	
					//Set back to the current value if error
					textBoxUserSymFilePath.Text = userSymbolMapParameters.UserInputSymbolMapFilename.Value;
				}
			}
		}
		
		private void UpdateUserSymbolMapControls()
		{
			if (userSymbolMapParameters != null)
			{
				// Tells the symbol map parameters which modulation type is current before the
				// working values are loaded from that type's slot.
				userSymbolMapParameters.CurrentModulationType = demodParams.ModulationType.Value;
	
				int modulationTypeIndex = (int) demodParams.ModulationType.Value;
				userSymbolMapParameters.UserInputSymbolMapFilename.Value =
					userSymbolMapParameters.UserSymbolMapParameters[modulationTypeIndex].UserSymbolMapFilename.Value;
				userSymbolMapParameters.UserInputSymbolMapUse.Value =
					userSymbolMapParameters.UserSymbolMapParameters[modulationTypeIndex].UserSymbolMapUse.Value;
			}
		}
		#endregion
	}
}
