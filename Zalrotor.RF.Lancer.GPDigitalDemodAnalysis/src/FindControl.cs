/*
 * Builds the Find tab's controls at fixed positions. SetParameters then binds each control to a
 * demodulation parameter, and the Clear button empties the sync word table.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// The Find tab of the GP digital demodulation control panels: burst detection (mode and
    /// threshold) and the sync word searched for in the decoded symbols.
    /// </summary>
    public class FindControl : UserControl
    {
        private Label lblBurstMode;
        private GPBurstModeControl burstModeControl;
        private Label lblBurstThreshold;
        private NumericEntryControl necBurstThreshold;
        private ParameterCheckBox checkBoxSyncWord;
        private SynchWordTable synchWordTable;
        private Button buttonClear;

        public FindControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The constructor leaves the controls unbound. This binds burst mode, threshold and the
        /// sync word switch to their parameters, and gives the table the whole parameter set.
        /// </summary>
        public void SetParameters(IGPDigitalDemodParameters demodParameters)
        {
            burstModeControl.Parameter = demodParameters.BurstMode;
            necBurstThreshold.Parameter = demodParameters.BurstThreshold;
            checkBoxSyncWord.Parameter = demodParameters.SyncWordEntry;
            synchWordTable.DemodParameters = demodParameters;
        }

        private void buttonClear_Click(object sender, EventArgs e)
        {
            synchWordTable.ClearTable();
        }

        /// <summary>
        /// Layout is suspended while the controls are built and added. ResumeLayout(false) then
        /// resumes it without forcing an immediate layout pass.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblBurstMode = new Label();
            this.burstModeControl = new GPBurstModeControl();
            this.lblBurstThreshold = new Label();
            this.necBurstThreshold = new NumericEntryControl();
            this.checkBoxSyncWord = new ParameterCheckBox();
            this.synchWordTable = new SynchWordTable();
            this.buttonClear = new Button();
            this.SuspendLayout();
            this.lblBurstMode.Location = new Point(8, 12);
            this.lblBurstMode.Size = new Size(96, 20);
            this.lblBurstMode.Text = "Burst Detect:";
            this.lblBurstMode.TextAlign = ContentAlignment.MiddleRight;
            this.burstModeControl.Location = new Point(108, 12);
            this.burstModeControl.Size = new Size(96, 21);
            this.lblBurstThreshold.Location = new Point(8, 44);
            this.lblBurstThreshold.Size = new Size(96, 20);
            this.lblBurstThreshold.Text = "Threshold:";
            this.lblBurstThreshold.TextAlign = ContentAlignment.MiddleRight;
            this.necBurstThreshold.Location = new Point(108, 44);
            this.necBurstThreshold.Size = new Size(96, 22);
            this.checkBoxSyncWord.Location = new Point(230, 10);
            this.checkBoxSyncWord.Size = new Size(140, 24);
            this.checkBoxSyncWord.Text = "Use Sync Word";
            this.synchWordTable.GridLines = true;
            this.synchWordTable.Location = new Point(230, 38);
            this.synchWordTable.Size = new Size(300, 96);
            this.buttonClear.Location = new Point(536, 38);
            this.buttonClear.Size = new Size(64, 22);
            this.buttonClear.Text = "Clear";
            this.buttonClear.Click += new EventHandler(this.buttonClear_Click);
            this.Controls.AddRange(new Control[] { lblBurstMode, burstModeControl, lblBurstThreshold, necBurstThreshold, checkBoxSyncWord, synchWordTable, buttonClear });
            this.Font = new Font("Tahoma", 9F);
            this.Name = "FindControl";
            this.Size = new Size(608, 141);
            this.ResumeLayout(false);
        }
    }
}
