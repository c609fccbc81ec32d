using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public partial class ResultsTableView
    {
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Panel panel4;
        private FrequencyOffsetReadoutControl freqErrorReadout;
        private ResultsGrid resultsGrid;
        private PulseFrequencyReadoutControl pulseFreqReadout;
        private StatusMessageControl statusMessageControl1;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_disposables.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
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
            this.statusMessageControl1 = new StatusMessageControl();
            this.panel4 = new System.Windows.Forms.Panel();
            this.freqErrorReadout = new FrequencyOffsetReadoutControl();
            this.pulseFreqReadout = new PulseFrequencyReadoutControl();
            this.resultsGrid = new ResultsGrid();
            this.panel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.resultsGrid)).BeginInit();
            this.SuspendLayout();
            //
            // optimizedIndicator
            //
            this.optimizedIndicator.Size = new System.Drawing.Size(56, 24);
            // 
            // statusMessageControl1
            // 
            this.statusMessageControl1.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left) 
            | AnchorStyles.Right));
            this.statusMessageControl1.BackColor = System.Drawing.Color.Yellow;
            this.statusMessageControl1.ForeColor = System.Drawing.Color.Black;
            this.statusMessageControl1.Location = new System.Drawing.Point(6, 252);
            this.statusMessageControl1.Name = "statusMessageControl1";
            this.statusMessageControl1.Size = new System.Drawing.Size(407, 18);
            this.statusMessageControl1.TabIndex = 1;
            this.statusMessageControl1.Text = "statusMessageControl1";
            this.statusMessageControl1.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // panel4
            // 
            this.panel4.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.panel4.BorderStyle = BorderStyle.Fixed3D;
            this.panel4.Controls.Add(this.resultsGrid);
            this.panel4.Location = new System.Drawing.Point(4, 32);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(411, 219);
            this.panel4.TabIndex = 33;
            //
            // freqErrorReadout
            //
            this.freqErrorReadout.Location = new System.Drawing.Point(43, 0);
            this.freqErrorReadout.Name = "freqErrorReadout";
            this.freqErrorReadout.Size = new System.Drawing.Size(185, 32);
            this.freqErrorReadout.TabIndex = 34;
            this.freqErrorReadout.Text = "Freq Offset:";
            this.freqErrorReadout.TextAlign = ContentAlignment.MiddleLeft;
            //
            // pulseFreqReadout
            //
            this.pulseFreqReadout.Location = new System.Drawing.Point(241, 0);
            this.pulseFreqReadout.Name = "pulseFreqReadout";
            this.pulseFreqReadout.Size = new System.Drawing.Size(151, 32);
            this.pulseFreqReadout.TabIndex = 36;
            this.pulseFreqReadout.Text = "Freq:";
            this.pulseFreqReadout.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // resultsGrid
            // 
            this.resultsGrid.AllowUserToOrderColumns = true;
            this.resultsGrid.Dock = DockStyle.Fill;
            this.resultsGrid.Location = new System.Drawing.Point(0, 0);
            this.resultsGrid.Name = "resultsGrid";
            this.resultsGrid.Size = new System.Drawing.Size(407, 215);
            this.resultsGrid.TabIndex = 4;
            // 
            // ResultsTableView
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(419, 272);
            this.Controls.Add(this.freqErrorReadout);
            this.Controls.Add(this.pulseFreqReadout);
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.statusMessageControl1);
            this.Font = new System.Drawing.Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            this.Name = "ResultsTableView";
            this.Text = "Pulse Table";
            this.Controls.SetChildIndex(statusMessageControl1, 0);
            this.Controls.SetChildIndex(panel4, 0);
            this.Controls.SetChildIndex(pulseFreqReadout, 0);
            this.Controls.SetChildIndex(optimizedIndicator, 0);
            this.Controls.SetChildIndex(freqErrorReadout, 0);
            this.panel4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.resultsGrid)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
