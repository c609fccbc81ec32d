/*
 * Builds an options panel with four tabs whose controls are bound in the constructor to global
 * parameter objects. Most controls get their binding by having their Parameter property set. The
 * pair of save-time radio buttons is wired by hand: a helper subscription on SaveDataTime updates
 * the buttons, and the entire-record button's CheckedChanged handler writes the parameter back.
 * The TIQ save button hands the work to the parent analysis window. Dispose releases the helper
 * subscription along with the designer components.
 */
using System;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Binds option controls straight to global parameter objects, so edits take effect without an
	/// apply step and outside changes show here.
	/// </summary>
	public class OptionsControlPanel : ControlPanel
	{
		private TabPage tabPageSaveExport;
		private TabControl tabControlOptions;
		private TabPage tabPageGPIB;
		private UnstackedTEC tecPrimaryAddress;
		private ParameterCheckBox pcbAutoIncrement;
		private TabPage tabPageSecurity;
		private ParameterCheckBox pcbHideSecretInformation;
		private TabPage tabPageColors;
		private ColorSchemeControl eecColorScheme;
		private Label label1;
        private GroupBox groupBox3;
        private GroupBox groupBox2;
        private RadioButton radioButtonAnalysisLength;
        private RadioButton radioButtonEntireRecord;
        private GroupBox groupBox1;
        private Button buttonSaveTIQ;
        private Label label2;
        private RecordsToSaveControl comboBoxRecordsToSave;
        /// <summary>
        /// InitializeComponent never assigns this, so it stays null and the null check in Dispose
        /// skips it.
        /// </summary>
        private System.ComponentModel.Container components = null;

		/// <summary>
		/// This is set once in the constructor, and both radio handlers read it.
		/// </summary>
		private Lancer.IGlobalHIParameters m_hiParams;
        IsdbNotifyHelper m_helper = new IsdbNotifyHelper();
        /// <summary>
        /// This may be null, which is why the TIQ click handler checks it before use.
        /// </summary>
        private AnalysisWindow m_parent = null;

		public OptionsControlPanel(ILancerSystem system, AnalysisWindow parent)
		{
			// This call has to come first, because the Parameter assignments below dereference the
			// controls it creates.
			InitializeComponent();

			m_hiParams = system.GlobalHIParameters;
            m_parent = parent;

			this.pcbAutoIncrement.Parameter = m_hiParams.GeneratedSaveFilenameEnable;

            // The GPIB address comes from GlobalPIParameters, so it is the one binding not reached
            // through m_hiParams.
            this.tecPrimaryAddress.Parameter = system.GlobalPIParameters.GPIBPrimaryAddress;

            this.pcbHideSecretInformation.Parameter = m_hiParams.HideSensitiveInformation;


            this.eecColorScheme.Parameter = m_hiParams.ColorScheme;

            this.comboBoxRecordsToSave.Parameter = m_hiParams.SaveDataRecords;

            // Monitor the GlobalHIParameters.SaveDataTime parameter directly. When
            // the parameter is changed, just reset the setting of those two radiobuttons.

            m_helper.Add(m_hiParams.SaveDataTime, OnSaveDataTimeChanged, true);
            // The true flag and Initialize are meant to push the current SaveDataTime value into
            // the radio buttons once at startup, before any user change.
            m_helper.Initialize();
		}

		/// <summary>
		/// This only switches the visible tab and leaves every parameter value unchanged.
		/// </summary>
		public void ShowSavePage()
		{
			this.tabControlOptions.SelectedTab = tabPageSaveExport;
		}

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null )
				{
					components.Dispose();
				}

                // Releases the SaveDataTime subscription so the shared parameter no longer calls
                // back into a disposed panel.
                m_helper.Dispose();
			}
			// The base cleanup runs for both values of disposing, after this panel's own cleanup.
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tabControlOptions = new System.Windows.Forms.TabControl();
			this.tabPageSaveExport = new System.Windows.Forms.TabPage();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.buttonSaveTIQ = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.radioButtonAnalysisLength = new System.Windows.Forms.RadioButton();
            this.radioButtonEntireRecord = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.pcbAutoIncrement = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
			this.tabPageGPIB = new System.Windows.Forms.TabPage();
			this.tecPrimaryAddress = new Zalrotor.RF.RSA.HI.UnstackedTEC();
			this.tabPageSecurity = new System.Windows.Forms.TabPage();
			this.pcbHideSecretInformation = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
			this.tabPageColors = new System.Windows.Forms.TabPage();
			this.label1 = new System.Windows.Forms.Label();
            this.comboBoxRecordsToSave = new Zalrotor.RF.RSA.HI.RecordsToSaveControl();
            this.eecColorScheme = new Zalrotor.RF.RSA.HI.ColorSchemeControl();
			this.panelControlArea.SuspendLayout();
			this.tabControlOptions.SuspendLayout();
			this.tabPageSaveExport.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabPageGPIB.SuspendLayout();
			this.tabPageSecurity.SuspendLayout();
			this.tabPageColors.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelControlArea
			// 
			this.panelControlArea.Controls.Add(this.tabControlOptions);
			// 
			// labelControlPanelName
			// 
			this.labelControlPanelName.Text = "Options";
			// 
			// tabControlOptions
			// 
			this.tabControlOptions.Controls.Add(this.tabPageSaveExport);
			this.tabControlOptions.Controls.Add(this.tabPageGPIB);
			this.tabControlOptions.Controls.Add(this.tabPageSecurity);
			this.tabControlOptions.Controls.Add(this.tabPageColors);
			this.tabControlOptions.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControlOptions.Location = new System.Drawing.Point(0, 0);
			this.tabControlOptions.Name = "tabControlOptions";
			this.tabControlOptions.SelectedIndex = 0;
			this.tabControlOptions.Size = new System.Drawing.Size(616, 168);
			this.tabControlOptions.TabIndex = 0;
			// 
			// tabPageSaveExport
			// 
			this.tabPageSaveExport.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageSaveExport.Controls.Add(this.groupBox3);
            this.tabPageSaveExport.Controls.Add(this.groupBox2);
            this.tabPageSaveExport.Controls.Add(this.groupBox1);
			this.tabPageSaveExport.Location = new System.Drawing.Point(4, 23);
			this.tabPageSaveExport.Name = "tabPageSaveExport";
			this.tabPageSaveExport.Size = new System.Drawing.Size(608, 141);
			this.tabPageSaveExport.TabIndex = 2;
			this.tabPageSaveExport.Text = "Save and Export";
			// 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.buttonSaveTIQ);
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Controls.Add(this.comboBoxRecordsToSave);
            this.groupBox3.Location = new System.Drawing.Point(388, 11);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(181, 110);
            this.groupBox3.TabIndex = 3;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "TIQ acquisition data files";
            // 
            // buttonSaveTIQ
            // 
            this.buttonSaveTIQ.Location = new System.Drawing.Point(25, 71);
            this.buttonSaveTIQ.Name = "buttonSaveTIQ";
            this.buttonSaveTIQ.Size = new System.Drawing.Size(121, 28);
            this.buttonSaveTIQ.TabIndex = 2;
            this.buttonSaveTIQ.Text = "Save TIQ file now";
            this.buttonSaveTIQ.UseVisualStyleBackColor = true;
            this.buttonSaveTIQ.Click += new System.EventHandler(this.buttonSaveTIQ_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(22, 20);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(124, 14);
            this.label2.TabIndex = 1;
            this.label2.Text = "Data records to save:";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.radioButtonAnalysisLength);
            this.groupBox2.Controls.Add(this.radioButtonEntireRecord);
            this.groupBox2.Location = new System.Drawing.Point(203, 11);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(165, 110);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Acquisition data files";
            // 
            // radioButtonAnalysisLength
            // 
            this.radioButtonAnalysisLength.AutoSize = true;
            this.radioButtonAnalysisLength.Location = new System.Drawing.Point(17, 65);
            this.radioButtonAnalysisLength.Name = "radioButtonAnalysisLength";
            this.radioButtonAnalysisLength.Size = new System.Drawing.Size(131, 18);
            this.radioButtonAnalysisLength.TabIndex = 1;
            this.radioButtonAnalysisLength.TabStop = true;
            this.radioButtonAnalysisLength.Text = "Analysis length only";
            this.radioButtonAnalysisLength.UseVisualStyleBackColor = true;
            // 
            // radioButtonEntireRecord
            // 
            this.radioButtonEntireRecord.AutoSize = true;
            this.radioButtonEntireRecord.Location = new System.Drawing.Point(17, 27);
            this.radioButtonEntireRecord.Name = "radioButtonEntireRecord";
            this.radioButtonEntireRecord.Size = new System.Drawing.Size(96, 18);
            this.radioButtonEntireRecord.TabIndex = 0;
            this.radioButtonEntireRecord.TabStop = true;
            this.radioButtonEntireRecord.Text = "Entire record";
            this.radioButtonEntireRecord.UseVisualStyleBackColor = true;
            this.radioButtonEntireRecord.CheckedChanged += new System.EventHandler(this.radioButtonEntireRecord_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.pcbAutoIncrement);
            this.groupBox1.Location = new System.Drawing.Point(28, 11);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(156, 110);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "All files";
            // 
            // pcbAutoIncrement
            // 
            this.pcbAutoIncrement.Location = new System.Drawing.Point(14, 17);
            this.pcbAutoIncrement.Name = "pcbAutoIncrement";
            this.pcbAutoIncrement.Size = new System.Drawing.Size(123, 73);
            this.pcbAutoIncrement.TabIndex = 0;
            this.pcbAutoIncrement.Text = "Automatically increment filename/number";
            // 
			// tabPageGPIB
			// 
            this.tabPageGPIB.Controls.Add(this.tecPrimaryAddress);
			this.tabPageGPIB.Location = new System.Drawing.Point(4, 22);
			this.tabPageGPIB.Name = "tabPageGPIB";
			this.tabPageGPIB.Size = new System.Drawing.Size(608, 142);
			this.tabPageGPIB.TabIndex = 6;
            this.tabPageGPIB.Text = "GPIB";
            this.tabPageGPIB.BackColor = System.Drawing.SystemColors.Control;
			// 
            // tecPrimaryAddress
            // 
            this.tecPrimaryAddress.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.tecPrimaryAddress.KnobIcon = true;
            this.tecPrimaryAddress.LabelText = "Primary Address: ";
            this.tecPrimaryAddress.Location = new System.Drawing.Point(136, 48);
            this.tecPrimaryAddress.Name = "tecPrimaryAddress";
            this.tecPrimaryAddress.Size = new System.Drawing.Size(168, 22);
            this.tecPrimaryAddress.TabIndex = 0;
            this.tecPrimaryAddress.TextBoxVisible = true;
			// 
			// tabPageSecurity
			// 
			this.tabPageSecurity.Controls.Add(this.pcbHideSecretInformation);
			this.tabPageSecurity.Location = new System.Drawing.Point(4, 22);
			this.tabPageSecurity.Name = "tabPageSecurity";
			this.tabPageSecurity.Padding = new System.Windows.Forms.Padding(3);
			this.tabPageSecurity.Size = new System.Drawing.Size(608, 142);
			this.tabPageSecurity.TabIndex = 8;
			this.tabPageSecurity.Text = "Security";
			this.tabPageSecurity.BackColor = System.Drawing.SystemColors.Control;
			// 
			// pcbHideSecretInformation
			// 
			this.pcbHideSecretInformation.AutoSize = true;
			this.pcbHideSecretInformation.Location = new System.Drawing.Point(136, 48);
			this.pcbHideSecretInformation.Name = "pcbHideSecretInformation";
			this.pcbHideSecretInformation.Size = new System.Drawing.Size(152, 18);
			this.pcbHideSecretInformation.TabIndex = 0;
			this.pcbHideSecretInformation.Text = "Hide sensitive readouts";
			this.pcbHideSecretInformation.UseVisualStyleBackColor = true;
			// 
			// tabPageColors
			// 
			this.tabPageColors.Controls.Add(this.label1);
			this.tabPageColors.Controls.Add(this.eecColorScheme);
			this.tabPageColors.Location = new System.Drawing.Point(4, 22);
			this.tabPageColors.Name = "tabPageColors";
			this.tabPageColors.Size = new System.Drawing.Size(608, 142);
			this.tabPageColors.TabIndex = 9;
			this.tabPageColors.Text = "Colors";
			this.tabPageColors.BackColor = System.Drawing.SystemColors.Control;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(136, 48);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(84, 14);
			this.label1.TabIndex = 1;
			this.label1.Text = "Color scheme:";
            // 
            // comboBoxRecordsToSave
            // 
            this.comboBoxRecordsToSave.AbbreviatedNames = false;
            this.comboBoxRecordsToSave.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxRecordsToSave.FormattingEnabled = true;
            this.comboBoxRecordsToSave.Location = new System.Drawing.Point(19, 41);
            this.comboBoxRecordsToSave.Name = "comboBoxRecordsToSave";
            this.comboBoxRecordsToSave.Size = new System.Drawing.Size(134, 22);
            this.comboBoxRecordsToSave.TabIndex = 0;
            // 
            // eecColorScheme
            // 
            this.eecColorScheme.AbbreviatedNames = false;
            this.eecColorScheme.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.eecColorScheme.FormattingEnabled = true;
            this.eecColorScheme.Location = new System.Drawing.Point(226, 45);
            this.eecColorScheme.Name = "eecColorScheme";
            this.eecColorScheme.Size = new System.Drawing.Size(160, 22);
            this.eecColorScheme.TabIndex = 0;
			// 
			// OptionsControlPanel
			// 
			this.Name = "OptionsControlPanel";
			this.PanelName = "Options";
			this.panelControlArea.ResumeLayout(false);
			this.tabControlOptions.ResumeLayout(false);
			this.tabPageSaveExport.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.tabPageGPIB.ResumeLayout(false);
			this.tabPageSecurity.ResumeLayout(false);
			this.tabPageSecurity.PerformLayout();
			this.tabPageColors.ResumeLayout(false);
			this.tabPageColors.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

        private void OnSaveDataTimeChanged(object sender, EventArgs e)
        {
            // Any selection other than EntireRecord checks the analysis-length button, so the two
            // buttons always show exactly one choice.
            bool entireRecord = m_hiParams.SaveDataTime.Value == SaveDataTimeSelection.EntireRecord;
            // When this assignment changes the checked state, it raises
            // radioButtonEntireRecord_CheckedChanged, which writes SaveDataTime again. For
            // example, a value of Selection unchecks this button and the handler writes Selection.
            this.radioButtonEntireRecord.Checked = entireRecord;
            this.radioButtonAnalysisLength.Checked = !entireRecord;
        }

        private void radioButtonEntireRecord_CheckedChanged(object sender, EventArgs e)
        {
            // Only this radio button's CheckedChanged writes the parameter; it fires on both check
            // and uncheck, so one handler covers both choices. Attaching it to the other button
            // too would write the value twice per click.
            m_hiParams.SaveDataTime.Value = radioButtonEntireRecord.Checked ? SaveDataTimeSelection.EntireRecord : SaveDataTimeSelection.Selection;
        }

        private void buttonSaveTIQ_Click(object sender, EventArgs e)
        {
            // With no parent window the click does nothing.
            if (m_parent != null)
            {
                m_parent.OpenSaveAsTIQ();
            }
        }
	}
}
