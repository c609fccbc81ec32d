/*
 * A trace-parameter panel for spurious measurements that reuses the shared trace controls, hides
 * the detection selector, its label and the trace enable box, and binds to the trace parameters of
 * a spurious parameter set.
 */
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
    {
    public class SpuriousTraceParametersControl : TraceParametersControl
        {
        private System.ComponentModel.IContainer components;

        public SpuriousTraceParametersControl()
            {
            InitializeComponent();
            }

        public ISpuriousParameters Parameters
            {
            set
                {
                // The property is write-only and passes the trace parameters and their multi-trace
                // setting. A null value throws NullReferenceException.
                SetTraceParameters(value.TraceParameters, value.TraceParameters.MultiTraceProcessing, null);
                }
            }

        protected override void Dispose(bool disposing)
            {
            if (disposing && components != null)
                {
                components.Dispose();
                }
            base.Dispose(disposing);
            }

        private void InitializeComponent()
            {
            this.SuspendLayout();
            // 
            // eecDetection
            // 
            this.eecDetection.Size = new System.Drawing.Size(96, 22);
            this.eecDetection.Visible = false;
            // 
            // eecProcessing
            // 
            this.eecProcessing.Size = new System.Drawing.Size(96, 22);
            // 
            // pcbEnableTrace
            // 
            this.pcbEnableTrace.Visible = false;
            // 
            // labelDetection
            // 
            this.labelDetection.Visible = false;
            // 
            // SpuriousTraceParametersControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "SpuriousTraceParametersControl";
            this.ResumeLayout(false);
            this.PerformLayout();
            }
        }
    }
