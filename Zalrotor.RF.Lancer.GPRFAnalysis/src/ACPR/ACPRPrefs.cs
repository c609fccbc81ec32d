/*
 * WinForms preferences panel for the channel power and ACPR graph, holding a check box for showing
 * power levels and a trace-points selector with its label. Assigning Parameters binds the base
 * graph settings and both controls to one parameter set, so InitializeComponent must already have
 * created the controls.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    public class ACPRPrefs : DisplayUserControl
    {
        private System.ComponentModel.IContainer components;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox pcbShowPowerLevelsInGraph;
        private ACPRTracePointsControl eecTracePoints;
        private System.Windows.Forms.Label label1;

        public ACPRPrefs()
            : base()
        {
            this.InitializeComponent();
        }

        [Browsable(false)]
        public IACPRParameters Parameters
        {
            // Write-only, and both value and value.Graph are read without null checks, so neither
            // may be null.
            set
            {
                this.GraphParameters = value.Graph;
                this.pcbShowPowerLevelsInGraph.Parameter = value.Graph.ShowPowerLevelsInGraph;
                this.eecTracePoints.Parameter = value.NumberTracePoints;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pcbShowPowerLevelsInGraph = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.eecTracePoints = new ACPRTracePointsControl();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // pcbShowPowerLevelsInGraph
            // 
            this.pcbShowPowerLevelsInGraph.AutoSize = true;
            this.pcbShowPowerLevelsInGraph.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.pcbShowPowerLevelsInGraph.Location = new System.Drawing.Point(207, 98);
            this.pcbShowPowerLevelsInGraph.Name = "pcbShowPowerLevelsInGraph";
            this.pcbShowPowerLevelsInGraph.Size = new System.Drawing.Size(183, 19);
            this.pcbShowPowerLevelsInGraph.TabIndex = 4;
            this.pcbShowPowerLevelsInGraph.Text = "Show power levels in graph";
            // 
            // eecTracePoints
            // 
            this.eecTracePoints.FormattingEnabled = true;
            this.eecTracePoints.Location = new System.Drawing.Point(288, 19);
            this.eecTracePoints.Name = "eecTracePoints";
            this.eecTracePoints.Size = new System.Drawing.Size(78, 22);
            this.eecTracePoints.TabIndex = 5;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(203, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(79, 14);
            this.label1.TabIndex = 6;
            this.label1.Text = "Trace points:";
            // 
            // ACPRPrefs
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.eecTracePoints);
            this.Controls.Add(this.pcbShowPowerLevelsInGraph);
            this.Name = "ACPRPrefs";
            this.Controls.SetChildIndex(this.pcbShowPowerLevelsInGraph, 0);
            this.Controls.SetChildIndex(this.eecTracePoints, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
