/*
 * A preferences panel with a histogram readout unit drop-down and a histogram bin count entry with
 * an Auto checkbox. Assigning Parameters binds the controls to the statistics parameters. The bin
 * entry and the Auto checkbox are both bound to the same ManualHistogramBins parameter.
 */
using System;
using System.Windows.Forms;

using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public class StatisticsPrefControl : DisplayUserControl
    {
        private System.ComponentModel.IContainer components;
        private UnstackedTEC tecNumBins;
        private NumericParameterAutoCheckBox checkboxNumBinsAuto;
        private PulseStatisticsHistogramVerticalTypeControl pulseStatisticsHistogramVerticalTypeControl;
        private Label label1;

        private IStatisticsParameters m_parameters;

        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
                components.Dispose();
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.tecNumBins = new UnstackedTEC();
            this.checkboxNumBinsAuto = new NumericParameterAutoCheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.pulseStatisticsHistogramVerticalTypeControl = new Zalrotor.RF.Lancer.PulseAnalysis.PulseStatisticsHistogramVerticalTypeControl();
            this.SuspendLayout();

            // 
            // tecNumBins
            // 
            tecNumBins.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
            tecNumBins.KnobIcon = false;
            tecNumBins.LabelText = "Bins:";
            tecNumBins.Location = new System.Drawing.Point(423, 111);
            tecNumBins.Name = "tecNumBins";
            tecNumBins.Size = new System.Drawing.Size(97, 22);
            tecNumBins.TabIndex = 5;
            tecNumBins.TextBoxVisible = true;
            // 
            // checkboxNumBinsAuto
            // 
            checkboxNumBinsAuto.AutoSize = true;
            checkboxNumBinsAuto.Checked = true;
            checkboxNumBinsAuto.CheckState = CheckState.Checked;
            checkboxNumBinsAuto.Location = new System.Drawing.Point(530, 113);
            checkboxNumBinsAuto.Name = "checkboxNumBinsAuto";
            checkboxNumBinsAuto.Size = new System.Drawing.Size(53, 18);
            checkboxNumBinsAuto.TabIndex = 6;
            checkboxNumBinsAuto.Text = "Auto";
            checkboxNumBinsAuto.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(207, 115);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(112, 14);
            this.label1.TabIndex = 7;
            this.label1.Text = "Histogram readout:";
            // 
            // pulseStatisticsHistogramVerticalTypeControl
            // 
            pulseStatisticsHistogramVerticalTypeControl.AbbreviatedNames = false;
            this.pulseStatisticsHistogramVerticalTypeControl.DropDownStyle =
            System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.pulseStatisticsHistogramVerticalTypeControl.FormattingEnabled = true;
            this.pulseStatisticsHistogramVerticalTypeControl.Location = new System.Drawing.Point(322, 111);
            this.pulseStatisticsHistogramVerticalTypeControl.Name = "pulseStatisticsHistogramVerticalTypeControl";
            this.pulseStatisticsHistogramVerticalTypeControl.Size = new System.Drawing.Size(85, 22);
            this.pulseStatisticsHistogramVerticalTypeControl.TabIndex = 4;
            //
            // StatisticsPrefControl
            //
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pulseStatisticsHistogramVerticalTypeControl);
            this.Controls.Add(checkboxNumBinsAuto);
            this.Controls.Add(tecNumBins);
            this.Name = "StatisticsPrefControl";
            this.Controls.SetChildIndex(tecNumBins, 0);
            this.Controls.SetChildIndex(checkboxNumBinsAuto, 0);
            this.Controls.SetChildIndex(this.pulseStatisticsHistogramVerticalTypeControl, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        public StatisticsPrefControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Bind the control to its display parameters
        /// </summary>
        public IStatisticsParameters Parameters
        {
            set
            {
                m_parameters = value;
                // The bin entry and the Auto checkbox get the same parameter, so they show and
                // change one shared bin setting.
                this.tecNumBins.Parameter = m_parameters.ManualHistogramBins;
                this.checkboxNumBinsAuto.Parameter = m_parameters.ManualHistogramBins;
                // The unit drop-down is bound separately, to HistogramVertUnit.
                this.pulseStatisticsHistogramVerticalTypeControl.Parameter = m_parameters.HistogramVertUnit;
            }
        }
    }
}
