/*
 * Shows the average deviation of the first and last FSK symbols from a constellation result set,
 * in two label/value pairs. Assigning Results registers OnResultsChanged with the helper for the
 * symbol deviation collection. Each change then calls UpdateResults, which refreshes the labels
 * and values from that collection. Until Results is set, UpdateResults does nothing.
 */
namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Zalrotor.RF.RSA;
    using Zalrotor.RF.RSA.HI;
    using Zalrotor.RF.RSA.Shared;

    public class ConstellationFSKDevControl : UserControl
    {
        private IConstellationResults results;
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();
        private Zalrotor.RF.RSA.HI.ScalarResultsControl resultFSKLeft;
        private Label labelFSKLeft;
        private Label labelDev;
        private ScalarResultsControl resultFSKRight;
        private Label labelFSKRight;
        private IContainer components = null;

        public ConstellationFSKDevControl()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The helper holds the handler registered by the Results setter, so it is disposed
                // together with the designer components.
                this.helper.Dispose();
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IConstellationResults Results
        {
            set
            {
                this.results = value;
                this.helper.Add(this.results.FSKSymbolDeviationCollection, new EventHandler(this.OnResultsChanged), false);
            }
        }

        private void OnResultsChanged(object sender, EventArgs e)
        {
            this.UpdateResults();
        }

        private void UpdateResults()
        {
            if (this.results == null)
            {
                return;
            }

            if (this.results.FSKFrequencyDeviationAuto.Value)
            {
                this.labelDev.Text = "Avg Dev";
            }
            else
            {
                this.labelDev.Text = "Avg Dev";
            }

            IFSKSymbolDeviations devs = this.results.FSKSymbolDeviationCollection;
            // With no deviations, placeholder text and null results replace the values, so figures
            // from an earlier result set are not left showing.
            if (devs.Count == 0)
            {
                this.labelFSKLeft.Text = "--:";
                this.labelFSKRight.Text = "--:";
                this.resultFSKLeft.Result = null;
                this.resultFSKRight.Result = null;
            }
            else
            {
                // Left shows element 0 and right shows element Count - 1, so with one deviation
                // (Count 1) both sides show the same position and average.
                this.labelFSKLeft.Text = devs.GetPosition(0) + ":";
                this.labelFSKRight.Text = devs.GetPosition(devs.Count - 1) + ":";
                this.resultFSKLeft.Result = devs[0].Avg;
                this.resultFSKRight.Result = devs[devs.Count - 1].Avg;
            }
        }

        /// <summary>
        /// Lays out one row of controls: the caption, then the left label and value, then the right
        /// label and value.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelDev = new Label();
            this.labelFSKLeft = new Label();
            this.labelFSKRight = new Label();
            this.resultFSKRight = new ScalarResultsControl();
            this.resultFSKLeft = new ScalarResultsControl();
            base.SuspendLayout();
            this.labelDev.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.labelDev.Location = new Point(4, 0);
            this.labelDev.Name = "labelDev";
            this.labelDev.Size = new Size(0x44, 0x17);
            this.labelDev.TabIndex = 0x18;
            this.labelDev.Text = "Avg Dev";
            this.labelDev.TextAlign = ContentAlignment.MiddleLeft;
            this.labelFSKLeft.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.labelFSKLeft.Location = new Point(70, 0);
            this.labelFSKLeft.Name = "labelFSKLeft";
            this.labelFSKLeft.Size = new Size(30, 0x17);
            this.labelFSKLeft.TabIndex = 0x17;
            this.labelFSKLeft.Text = "--:";
            this.labelFSKLeft.TextAlign = ContentAlignment.MiddleLeft;
            this.labelFSKRight.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.labelFSKRight.Location = new Point(180, 0);
            this.labelFSKRight.Name = "labelFSKRight";
            this.labelFSKRight.Size = new Size(30, 0x17);
            this.labelFSKRight.TabIndex = 0x15;
            this.labelFSKRight.Text = "--:";
            this.labelFSKRight.TextAlign = ContentAlignment.MiddleLeft;
            this.resultFSKRight.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.resultFSKRight.Location = new Point(0xd0, 0);
            this.resultFSKRight.Name = "resultFSKRight";
            this.resultFSKRight.Result = null;
            this.resultFSKRight.Size = new Size(0x48, 0x17);
            this.resultFSKRight.TabIndex = 0x1a;
            this.resultFSKRight.Text = "-- ";
            this.resultFSKRight.TextAlign = ContentAlignment.MiddleLeft;
            this.resultFSKLeft.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.resultFSKLeft.Location = new Point(0x62, 0);
            this.resultFSKLeft.Name = "resultFSKLeft";
            this.resultFSKLeft.Result = null;
            this.resultFSKLeft.Size = new Size(0x48, 0x17);
            this.resultFSKLeft.TabIndex = 0x1b;
            this.resultFSKLeft.Text = "-- ";
            this.resultFSKLeft.TextAlign = ContentAlignment.MiddleLeft;
            base.AutoScaleMode = AutoScaleMode.None;
            base.Controls.Add(this.resultFSKLeft);
            base.Controls.Add(this.resultFSKRight);
            base.Controls.Add(this.labelDev);
            base.Controls.Add(this.labelFSKLeft);
            base.Controls.Add(this.labelFSKRight);
            base.Name = "ConstellationFSKDevControl";
            base.Size = new Size(0x11c, 0x17);
            base.ResumeLayout(false);
        }
    }
}
