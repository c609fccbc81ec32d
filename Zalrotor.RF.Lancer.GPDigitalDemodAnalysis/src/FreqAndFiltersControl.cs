/*
 * A WinForms user control whose entry fields edit the frequency offset, measurement bandwidth and
 * FSK deviation held in an IGPDigitalDemodParameters. After construction, SetParameters binds each
 * parameter to its entry and, where there is one, its Auto checkbox. It then registers three
 * change handlers with the notify helper and calls Initialize. The handlers show the deviation row
 * only for FSK modulation types, relabel the offset row when the frequency error is automatic, and
 * disable the bandwidth entry when the bandwidth selection is Auto.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Provide a set of common controls for setting frequency offset, measurement bandwidth and FSK deviation
    /// </summary>
    public class FreqAndFiltersControl : UserControl
    {
        private IContainer components;
        private NumericParameterAutoCheckBox npacbFSKFreqDeviation;
        private NumericEntryControl necFSKFreqDeviation;
        private Label lblFreqDeviation;
        private NumericEntryControl necFreqOffset;
        private NumericParameterAutoCheckBox npacbFreqOffset;
        private Label lblFreqOffset;
        private NumericEntryControl necMeasurementBW;
        private Label label1;
        private MeasurementBWTypeControl eecMeasurementBWSelection;

        /// <summary>
        /// Stays null until SetParameters runs, and the bandwidth handler checks for that.
        /// </summary>
        private IGPDigitalDemodParameters demodParams;
        
        /// <summary>
        /// Holds the subscriptions that SetParameters registers, and is disposed together with the
        /// designer components.
        /// </summary>
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        /// <summary>
        /// Initializes a new instance of the FreqAndFiltersControl class
        /// </summary>
        public FreqAndFiltersControl()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Reached only when disposing is true, so the helper is disposed on an explicit
                // Dispose and not during finalization.
                helper.Dispose();

                if (this.components != null) this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.npacbFSKFreqDeviation = new NumericParameterAutoCheckBox();
            this.necFSKFreqDeviation = new NumericEntryControl();
            this.lblFreqDeviation = new Label();
            this.necFreqOffset = new NumericEntryControl();
            this.npacbFreqOffset = new NumericParameterAutoCheckBox();
            this.lblFreqOffset = new Label();
            this.necMeasurementBW = new NumericEntryControl();
            this.label1 = new Label();
            this.eecMeasurementBWSelection = new MeasurementBWTypeControl();
            this.SuspendLayout();
            // 
            // npacbFSKFreqDeviation
            // 
            this.npacbFSKFreqDeviation.Location = new Point(258, 108);
            this.npacbFSKFreqDeviation.Name = "npacbFSKFreqDeviation";
            this.npacbFSKFreqDeviation.Size = new Size(53, 24);
            this.npacbFSKFreqDeviation.TabIndex = 9;
            this.npacbFSKFreqDeviation.Text = "Auto";
            this.npacbFSKFreqDeviation.UseVisualStyleBackColor = true;
            // 
            // necFSKFreqDeviation
            // 
            this.necFSKFreqDeviation.Location = new Point(145, 109);
            this.necFSKFreqDeviation.Name = "necFSKFreqDeviation";
            this.necFSKFreqDeviation.Size = new Size(96, 22);
            this.necFSKFreqDeviation.TabIndex = 8;
            // 
            // lblFreqDeviation
            // 
            this.lblFreqDeviation.Location = new Point(6, 109);
            this.lblFreqDeviation.Name = "lblFreqDeviation";
            this.lblFreqDeviation.Size = new Size(133, 23);
            this.lblFreqDeviation.TabIndex = 7;
            this.lblFreqDeviation.Text = "Frequency Deviation:";
            this.lblFreqDeviation.TextAlign = ContentAlignment.MiddleRight;
            // 
            // necFreqOffset
            // 
            this.necFreqOffset.Location = new Point(145, 16);
            this.necFreqOffset.Name = "necFreqOffset";
            this.necFreqOffset.Size = new Size(96, 22);
            this.necFreqOffset.TabIndex = 2;
            // 
            // npacbFreqOffset
            // 
            this.npacbFreqOffset.Location = new Point(258, 16);
            this.npacbFreqOffset.Name = "npacbFreqOffset";
            this.npacbFreqOffset.Size = new Size(53, 24);
            this.npacbFreqOffset.TabIndex = 3;
            this.npacbFreqOffset.Text = "Auto";
            this.npacbFreqOffset.UseVisualStyleBackColor = true;
            // 
            // lblFreqOffset
            // 
            this.lblFreqOffset.Location = new Point(6, 16);
            this.lblFreqOffset.Name = "lblFreqOffset";
            this.lblFreqOffset.Size = new Size(133, 23);
            this.lblFreqOffset.TabIndex = 1;
            this.lblFreqOffset.Text = "Frequency Offset:";
            this.lblFreqOffset.TextAlign = ContentAlignment.MiddleRight;
            // 
            // necMeasurementBW
            // 
            this.necMeasurementBW.Location = new Point(145, 64);
            this.necMeasurementBW.Name = "necMeasurementBW";
            this.necMeasurementBW.Size = new Size(96, 22);
            this.necMeasurementBW.TabIndex = 5;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(31, 67);
            this.label1.Name = "label1";
            this.label1.Size = new Size(108, 14);
            this.label1.TabIndex = 4;
            this.label1.Text = "Measurement BW:";
            this.label1.TextAlign = ContentAlignment.MiddleRight;
            // 
            // eecMeasurementBWSelection
            // 
            this.eecMeasurementBWSelection.FormattingEnabled = true;
            this.eecMeasurementBWSelection.Location = new Point(258, 64);
            this.eecMeasurementBWSelection.Name = "eecMeasurementBWSelection";
            this.eecMeasurementBWSelection.Size = new Size(121, 22);
            this.eecMeasurementBWSelection.TabIndex = 10;
            // 
            // FreqAndFiltersControl
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.Controls.Add(this.eecMeasurementBWSelection);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.necMeasurementBW);
            this.Controls.Add(this.npacbFSKFreqDeviation);
            this.Controls.Add(this.necFSKFreqDeviation);
            this.Controls.Add(this.lblFreqDeviation);
            this.Controls.Add(this.necFreqOffset);
            this.Controls.Add(this.npacbFreqOffset);
            this.Controls.Add(this.lblFreqOffset);
            this.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FreqAndFiltersControl";
            this.Size = new Size(608, 152);
            this.ResumeLayout(false);
            this.PerformLayout();
        }


        /// <summary>
        /// Set Parameters
        /// </summary>
        /// <param name="demodParameters"></param>
        public void SetParameters(IGPDigitalDemodParameters demodParameters)
        {
            this.demodParams = demodParameters;

            // The numeric entry and its Auto checkbox are handed the same parameter object, so
            // both act on one value.
            this.necFreqOffset.Parameter = this.demodParams.ManualFrequencyError;
            this.npacbFreqOffset.Parameter = this.demodParams.ManualFrequencyError;

            this.necMeasurementBW.Parameter = this.demodParams.MeasurementBW;
            // demodParameters is the same object just stored in demodParams, so using either name
            // here makes no difference.
            this.eecMeasurementBWSelection.Parameter = demodParameters.MeasurementBWSelection;
           
            this.necFSKFreqDeviation.Parameter = this.demodParams.FSKFrequencyDeviation;
            this.npacbFSKFreqDeviation.Parameter = this.demodParams.FSKFrequencyDeviation;

            // ManualFrequencyError is subscribed through the event named "AutoChanged" rather than
            // through its value change, because its handler only reacts to the Auto state.
            helper.Add(this.demodParams.ModulationType, new EventHandler(this.ModulationTypeChanged), true);
            helper.Add(this.demodParams.ManualFrequencyError, "AutoChanged", new EventHandler(ManualFrequencyErrorAutoChanged), true);
            helper.Add(demodParameters.MeasurementBWSelection, new EventHandler(MeasurementBWSelection_ValueChanged), true);
            // Called once, after all three Add calls, so every registration is in place before the
            // helper is initialized.
            helper.Initialize();

        }

        private void ModulationTypeChanged(object sender, EventArgs e)
        {
            // Recomputed from the current modulation value on each change, so the three deviation
            // widgets are always shown or hidden together.
            bool isFSK = demodParams.IsFSK(this.demodParams.ModulationType.Value);

            lblFreqDeviation.Visible = isFSK;
            necFSKFreqDeviation.Visible = isFSK;
            npacbFSKFreqDeviation.Visible = isFSK;
        }

        private void ManualFrequencyErrorAutoChanged(object sender, EventArgs e)
        {
            // When Auto is set the row reads "Frequency Error:". Otherwise it goes back to the
            // "Frequency Offset:" text the designer sets.
            if (demodParams.ManualFrequencyError.Auto)
            {
                lblFreqOffset.Text = "Frequency Error:";
            }
            else
            {
                lblFreqOffset.Text = "Frequency Offset:";
            }
        }

        private void MeasurementBWSelection_ValueChanged(object sender, EventArgs e)
        {
            // The handler returns without changing anything while no parameters are bound.
            if (demodParams == null)
            {
                return;
            }
            
            // The manual bandwidth entry is enabled for every selection except
            // MeasurementBWType.Auto.
            necMeasurementBW.Enabled = !(demodParams.MeasurementBWSelection.Value == MeasurementBWType.Auto);
        }

    }

}
