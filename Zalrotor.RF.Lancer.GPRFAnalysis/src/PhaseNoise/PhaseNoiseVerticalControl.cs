/*
 * A narrow vertical panel of vertical-scale editors for a phase noise graph, laid out by
 * InitializeComponent. Nothing is bound until the Parameters setter hands each control its
 * setting, so after the constructor alone the editors show no values.
 */
namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    using System.Windows.Forms;
    using System.Drawing;
    using System.ComponentModel;
    using Zalrotor.RF.RSA.Shared;
    using Zalrotor.RF.RSA.HI;

    public class PhaseNoiseVerticalControl : UserControl
    {
        private IContainer components = null;

        protected UnstackedTEC tecTOG;
        protected LeftStackedTEC tecDBPerDiv;
        protected ParameterLabel labelLogBOG;
        private Button buttonEatFocusHACK;
        protected LeftStackedTEC tecMarkerOffset;

        private IPhaseNoiseParameters parameters;

        private void InitializeComponent()
        {
            this.tecTOG = new UnstackedTEC();
            this.tecDBPerDiv = new LeftStackedTEC();
            this.labelLogBOG = new ParameterLabel();
            this.buttonEatFocusHACK = new Button();
            this.tecMarkerOffset = new LeftStackedTEC();
            this.SuspendLayout();
            // 
            // tecTOG
            // 
            this.tecTOG.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.tecTOG.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.tecTOG.KnobIcon = true;
            this.tecTOG.LabelText = "";
            this.tecTOG.Location = new Point(0, 0);
            this.tecTOG.Name = "tecTOG";
            this.tecTOG.Size = new Size(72, 19);
            this.tecTOG.TabIndex = 2;
            this.tecTOG.TextBoxVisible = false;
            // 
            // tecDBPerDiv
            // 
            this.tecDBPerDiv.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.tecDBPerDiv.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.tecDBPerDiv.KnobIcon = true;
            this.tecDBPerDiv.LabelText = "dB/div:";
            this.tecDBPerDiv.Location = new Point(0, 26);
            this.tecDBPerDiv.Name = "tecDBPerDiv";
            this.tecDBPerDiv.Size = new Size(72, 38);
            this.tecDBPerDiv.TabIndex = 3;
            this.tecDBPerDiv.TextBoxVisible = false;
            // 
            // labelLogBOG
            // 
            this.labelLogBOG.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.labelLogBOG.Location = new Point(9, 173);
            this.labelLogBOG.Name = "labelLogBOG";
            this.labelLogBOG.Size = new Size(72, 19);
            this.labelLogBOG.TabIndex = 5;
            // 
            // buttonEatFocusHACK
            // 
            this.buttonEatFocusHACK.Location = new Point(200, 120);
            this.buttonEatFocusHACK.Name = "buttonEatFocusHACK";
            this.buttonEatFocusHACK.Size = new Size(40, 32);
            this.buttonEatFocusHACK.TabIndex = 0;
            this.buttonEatFocusHACK.Text = "eat focus";
            // 
            // tecMarkerOffset
            // 
            this.tecMarkerOffset.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.tecMarkerOffset.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.tecMarkerOffset.KnobIcon = true;
            this.tecMarkerOffset.LabelText = "Marker:";
            this.tecMarkerOffset.Location = new Point(0, 70);
            this.tecMarkerOffset.Name = "tecMarkerOffset";
            this.tecMarkerOffset.Size = new Size(72, 38);
            this.tecMarkerOffset.TabIndex = 3;
            this.tecMarkerOffset.TextBoxVisible = false;
            // 
            // PhaseNoiseVerticalControl
            // 
            this.AutoScaleDimensions = new SizeF(7F, 14F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.buttonEatFocusHACK);
            this.Controls.Add(this.labelLogBOG);
            this.Controls.Add(this.tecMarkerOffset);
            this.Controls.Add(this.tecDBPerDiv);
            this.Controls.Add(this.tecTOG);
            this.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "PhaseNoiseVerticalControl";
            this.Size = new Size(72, 192);
            this.ResumeLayout(false);

        }

        public PhaseNoiseVerticalControl()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        public IPhaseNoiseParameters Parameters
        {
            set
            {
                // A null value throws at the first dereference below, after the field has already
                // been assigned.
                parameters = value;
                tecTOG.Parameter = parameters.Scale.TopOfGraph;
                // Bottom-of-graph is only displayed through a label, so it is cast to the
                // read-only setting interface; the explicit cast throws if the object does not
                // implement it.
                labelLogBOG.Parameter = (IReadOnlyNumericSetting)parameters.Scale.BottomOfGraph;
                tecDBPerDiv.Parameter = parameters.Scale.dBPerDiv;
                tecMarkerOffset.Parameter = parameters.MarkerOffset;
            }
        }
    }
}
