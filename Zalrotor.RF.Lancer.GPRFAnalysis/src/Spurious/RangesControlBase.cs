using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer.GPRFAnalysis;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Base class for the ranges control shared amongst installations.
    /// </summary>
    public class RangesControlBase : UserControl
    {
        private const string filter = "Spurious table|*.csv";
		protected ISpuriousParameters parameters = null;
        protected ILancerAnalysisParameters analysisParameters = null;
        private ISpuriousMeasurementRange selectedRange = null;
        private bool ignoreSelectedRangeChange = false;
        private IContainer components;
        private Button buttonLoadTable;
        private Button buttonSaveTable;
        private Button buttonReviewTable;
        private Label label20;
        private Label label21;
        private Label label22;
        private GroupBox groupBox5;
        private Button buttonEdit;
        private ParameterLabel parameterLabelStop;
        private ParameterLabel parameterLabelStart;
        private ComboBox comboBoxRangeRange;
        private ParameterCheckBox parameterCheckBoxEnabled;
        private SaveFileDialog saveDialog = new SaveFileDialog();
        private OpenFileDialog loadDialog = new OpenFileDialog();
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        #region initialize

        /// <summary>
        /// Initializes a new instance of the RangesControlBase class.
        /// </summary>
        public RangesControlBase()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True indicates the user wants to release resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                helper.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the required parameters.
        /// </summary>
        /// <param name="analysisParameters">The analysis parameters.</param>
        /// <param name="parameters">The parameters.</param>
        public virtual void SetParameters(ILancerAnalysisParameters analysisParameters, ISpuriousParameters parameters)
        {
            this.parameters = parameters;
            this.analysisParameters = analysisParameters;

            // With null parameters, no list is filled and no listener is added. The button
            // handlers still dereference parameters, so they throw in that state.
            if (parameters == null)
            {
                return;
            }

            // append the combox box object with the valid names from the ranges collection
            this.ignoreSelectedRangeChange = true;
            // Items are appended without clearing, so each further call adds the range names
            // again.
            for (int i = 0; i < parameters.Ranges.Count; i++)
            {
                this.comboBoxRangeRange.Items.Add(parameters.Ranges[i].RangeName);
            }

            if (this.comboBoxRangeRange.Items.Count > 0)
            {
                this.comboBoxRangeRange.SelectedIndex = 0;
            }

            this.ignoreSelectedRangeChange = false;

            // Listen for a change in the currently selected range in order to update the HI controls to the selected range.
            this.helper.Add(parameters.RangeSelectedForEditing, OnRangeSelectedForEditingChanged, true);
            this.helper.Initialize();
        }

        #endregion initialize

        #region HI Callbacks

        /// <summary>
        /// Called when the combo box selection changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void comboBoxRangeRange_SelectedIndexChanged(object sender, EventArgs e)
		{
            // only change stuff in the event of a user initiated change.
			if (!this.ignoreSelectedRangeChange)
			{
				// A user selection only writes the parameter. The UI update then comes back
				// through OnRangeSelectedForEditingChanged.
				string rangeName = this.comboBoxRangeRange.SelectedItem as string;
				this.parameters.RangeSelectedForEditing.Value = rangeName;
			}
		}

        /// <summary>
        /// Called when the Review Table button is pressed
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void buttonReviewTable_Click(object sender, System.EventArgs e)
		{
			// The dialog is modal and is disposed only after it closes. An exception during
			// ShowDialog would skip Dispose.
			RangesForm form = new RangesForm(this.parameters);
			form.ShowDialog(this);
			form.Dispose();
		}

        /// <summary>
        /// Called when the Save Table button is pressed
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void buttonSaveTable_Click(object sender, System.EventArgs e)
		{
			this.saveDialog.Filter = RangesControlBase.filter;
			this.saveDialog.InitialDirectory = FileNames.GeneratedSaveFilenameFolder;
			if (this.saveDialog.ShowDialog(this) == DialogResult.OK)
			{
				// The file is written only when the user confirms the dialog. Cancel leaves the
				// table unchanged.
				this.parameters.Ranges.SaveCSV(this.saveDialog.FileName);
			}
		}

        /// <summary>
        /// Called when the Load Table... button is pressed
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void buttonLoadTable_Click(object sender, System.EventArgs e)
		{
			this.loadDialog.Filter = RangesControlBase.filter;
			this.loadDialog.InitialDirectory = FileNames.GeneratedSaveFilenameFolder;
			if (this.loadDialog.ShowDialog(this) == DialogResult.OK)
			{
				// Loading replaces the table through the parameters. The combo box items are not
				// rebuilt here, so its names can differ from the loaded ranges.
				this.parameters.Ranges.LoadCSV(this.loadDialog.FileName);
			}
		}

        #endregion HI Callbacks

        private void buttonEdit_Click(object sender, System.EventArgs e)
        {
            FrequencyEditForm form = new FrequencyEditForm(analysisParameters, this.parameters);
            form.ShowDialog(this);
            form.Dispose();
        }

        /// <summary>
        /// Called when the currently selected range name parameter is changed to update the HI objects.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void OnRangeSelectedForEditingChanged(object sender, EventArgs e)
		{
            if (this.parameters != null)
            {
                string name = this.parameters.RangeSelectedForEditing.Value;
                // A name that is not in the list is ignored, and the previous selectedRange is
                // kept.
                if (this.comboBoxRangeRange.Items.Contains(name))
                {
                    // Setting SelectedItem raises SelectedIndexChanged, which writes the same name
                    // back to the parameter.
                    this.comboBoxRangeRange.SelectedItem = name;

                    // Get the spur frequency range for the selected name and update the UI.
                    this.selectedRange = this.parameters.Ranges.GetRange(name);
                    // If the name has no matching range, selectedRange stays null and the controls
                    // keep showing the previous range.
                    if ( this.selectedRange != null )
                    {
                        this.SelectedRangeChanged();
                    }
                }
            }
		}

        /// <summary>
        /// Update the HI controls to the currently selected range.
        /// </summary>
        protected virtual void SelectedRangeChanged()
        {
            // update the frequency range items
            this.parameterLabelStart.Parameter = this.SelectedRange.StartFrequency;
            this.parameterLabelStop.Parameter = this.SelectedRange.StopFrequency;
            this.parameterCheckBoxEnabled.Parameter = this.SelectedRange.Enabled;
        }

        /// <summary>
        /// Gets the current selected range.
        /// </summary>
        /// <value>The selected range.</value>
        protected ISpuriousMeasurementRange SelectedRange
        {
            get { return this.selectedRange; }
        }

        /// <summary>
        /// Creates and lays out the child controls.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonLoadTable = new Button();
            this.buttonSaveTable = new Button();
            this.buttonReviewTable = new Button();
            this.label20 = new Label();
            this.label21 = new Label();
            this.label22 = new Label();
            this.groupBox5 = new GroupBox();
            this.buttonEdit = new Button();
            this.parameterLabelStop = new ParameterLabel();
            this.parameterLabelStart = new ParameterLabel();
            this.comboBoxRangeRange = new ComboBox();
            this.parameterCheckBoxEnabled = new ParameterCheckBox();
            this.groupBox5.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonLoadTable
            // 
            this.buttonLoadTable.Location = new Point(524, 100);
            this.buttonLoadTable.Name = "buttonLoadTable";
            this.buttonLoadTable.Size = new Size(86, 34);
            this.buttonLoadTable.TabIndex = 31;
            this.buttonLoadTable.Text = "Load table...";
            this.buttonLoadTable.UseVisualStyleBackColor = true;
            this.buttonLoadTable.Click += new EventHandler(this.buttonLoadTable_Click);
            // 
            // buttonSaveTable
            // 
            this.buttonSaveTable.Location = new Point(524, 55);
            this.buttonSaveTable.Name = "buttonSaveTable";
            this.buttonSaveTable.Size = new Size(86, 34);
            this.buttonSaveTable.TabIndex = 30;
            this.buttonSaveTable.Text = "Save table...";
            this.buttonSaveTable.UseVisualStyleBackColor = true;
            this.buttonSaveTable.Click += new EventHandler(this.buttonSaveTable_Click);
            // 
            // buttonReviewTable
            // 
            this.buttonReviewTable.Location = new Point(524, 9);
            this.buttonReviewTable.Name = "buttonReviewTable";
            this.buttonReviewTable.Size = new Size(86, 34);
            this.buttonReviewTable.TabIndex = 29;
            this.buttonReviewTable.Text = "Review table";
            this.buttonReviewTable.UseVisualStyleBackColor = true;
            this.buttonReviewTable.Click += new EventHandler(this.buttonReviewTable_Click);
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new Point(17, 10);
            this.label20.Name = "label20";
            this.label20.Size = new Size(45, 14);
            this.label20.TabIndex = 28;
            this.label20.Text = "Range:";
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new Point(233, 3);
            this.label21.Name = "label21";
            this.label21.Size = new Size(33, 14);
            this.label21.TabIndex = 27;
            this.label21.Text = "Stop";
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new Point(134, 3);
            this.label22.Name = "label22";
            this.label22.Size = new Size(34, 14);
            this.label22.TabIndex = 26;
            this.label22.Text = "Start";
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.buttonEdit);
            this.groupBox5.Controls.Add(this.parameterLabelStop);
            this.groupBox5.Controls.Add(this.parameterLabelStart);
            this.groupBox5.Location = new Point(97, 16);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new Size(293, 45);
            this.groupBox5.TabIndex = 25;
            this.groupBox5.TabStop = false;
            // 
            // buttonEdit
            // 
            this.buttonEdit.Location = new Point(208, 15);
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.Size = new Size(75, 23);
            this.buttonEdit.TabIndex = 2;
            this.buttonEdit.Text = "Edit...";
            this.buttonEdit.UseVisualStyleBackColor = true;
            this.buttonEdit.Click += new EventHandler(this.buttonEdit_Click);
            // 
            // parameterLabelStop
            // 
            this.parameterLabelStop.AutoSize = true;
            this.parameterLabelStop.Location = new Point(103, 18);
            this.parameterLabelStop.Name = "parameterLabelStop";
            this.parameterLabelStop.Size = new Size(100, 14);
            this.parameterLabelStop.TabIndex = 1;
            this.parameterLabelStop.Text = "123.456789 MHz";
            // 
            // parameterLabelStart
            // 
            this.parameterLabelStart.AutoSize = true;
            this.parameterLabelStart.Location = new Point(2, 18);
            this.parameterLabelStart.Name = "parameterLabelStart";
            this.parameterLabelStart.Size = new Size(100, 14);
            this.parameterLabelStart.TabIndex = 0;
            this.parameterLabelStart.Text = "123.456789 MHz";
            // 
            // comboBoxRangeRange
            // 
            this.comboBoxRangeRange.FormattingEnabled = true;
            this.comboBoxRangeRange.Location = new Point(18, 30);
            this.comboBoxRangeRange.Name = "comboBoxRangeRange";
            this.comboBoxRangeRange.Size = new Size(63, 22);
            this.comboBoxRangeRange.TabIndex = 24;
            this.comboBoxRangeRange.SelectedIndexChanged += new EventHandler(this.comboBoxRangeRange_SelectedIndexChanged);
            // 
            // parameterCheckBoxEnabled
            // 
            this.parameterCheckBoxEnabled.AutoSize = true;
            this.parameterCheckBoxEnabled.Location = new Point(420, 32);
            this.parameterCheckBoxEnabled.Name = "parameterCheckBoxEnabled";
            this.parameterCheckBoxEnabled.Size = new Size(69, 18);
            this.parameterCheckBoxEnabled.TabIndex = 40;
            this.parameterCheckBoxEnabled.Text = "Enabled";
            this.parameterCheckBoxEnabled.UseVisualStyleBackColor = true;
            // 
            // RangesControlBase
            // 
            this.AutoScaleDimensions = new SizeF(7F, 14F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.parameterCheckBoxEnabled);
            this.Controls.Add(this.buttonLoadTable);
            this.Controls.Add(this.buttonSaveTable);
            this.Controls.Add(this.buttonReviewTable);
            this.Controls.Add(this.label20);
            this.Controls.Add(this.label21);
            this.Controls.Add(this.label22);
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.comboBoxRangeRange);
            this.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "RangesControlBase";
            this.Size = new Size(709, 155);
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
