namespace Zalrotor.RF.RSA.HI.Controls
{
    partial class ReplayBar
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.replayButtonNext = new System.Windows.Forms.CheckBox();
            this.replayButtonCurrent = new System.Windows.Forms.CheckBox();
            this.replayButtonPrev = new System.Windows.Forms.CheckBox();
            this.buttonStop = new System.Windows.Forms.Button();
            this.replayButtonAll = new System.Windows.Forms.CheckBox();
            this.replayButtonLast = new System.Windows.Forms.CheckBox();
            this.replayButtonFirst = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.buttonSelect = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.labelIndices = new System.Windows.Forms.Label();
            this.labelTimestamp = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.buttonInfo = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.checkBoxPause = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.buttonClose = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.buttonSelectAll = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // replayButtonNext
            // 
            this.replayButtonNext.Appearance = System.Windows.Forms.Appearance.Button;
            this.replayButtonNext.AutoSize = true;
            this.replayButtonNext.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.replayButtonNext.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.replayButtonNext.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.replayButtonNext.Image = global::Zalrotor.RF.RSA.HI.Properties.Resources.ReplayNext;
            this.replayButtonNext.Location = new System.Drawing.Point(84, 2);
            this.replayButtonNext.Name = "replayButtonNext";
            this.replayButtonNext.Size = new System.Drawing.Size(22, 22);
            this.replayButtonNext.TabIndex = 15;
            this.replayButtonNext.UseVisualStyleBackColor = true;
            this.replayButtonNext.CheckedChanged += new System.EventHandler(this.replayButtonNext_CheckedChanged);
            // 
            // replayButtonCurrent
            // 
            this.replayButtonCurrent.Appearance = System.Windows.Forms.Appearance.Button;
            this.replayButtonCurrent.AutoSize = true;
            this.replayButtonCurrent.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.replayButtonCurrent.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.replayButtonCurrent.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.replayButtonCurrent.Image = global::Zalrotor.RF.RSA.HI.Properties.Resources.ReplayCurrent;
            this.replayButtonCurrent.Location = new System.Drawing.Point(58, 2);
            this.replayButtonCurrent.Name = "replayButtonCurrent";
            this.replayButtonCurrent.Size = new System.Drawing.Size(22, 22);
            this.replayButtonCurrent.TabIndex = 14;
            this.replayButtonCurrent.UseVisualStyleBackColor = true;
            this.replayButtonCurrent.CheckedChanged += new System.EventHandler(this.replayButtonCurrent_CheckedChanged);
            // 
            // replayButtonPrev
            // 
            this.replayButtonPrev.Appearance = System.Windows.Forms.Appearance.Button;
            this.replayButtonPrev.AutoSize = true;
            this.replayButtonPrev.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.replayButtonPrev.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.replayButtonPrev.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.replayButtonPrev.Image = global::Zalrotor.RF.RSA.HI.Properties.Resources.ReplayPrev;
            this.replayButtonPrev.Location = new System.Drawing.Point(32, 2);
            this.replayButtonPrev.Name = "replayButtonPrev";
            this.replayButtonPrev.Size = new System.Drawing.Size(22, 22);
            this.replayButtonPrev.TabIndex = 13;
            this.replayButtonPrev.UseVisualStyleBackColor = true;
            this.replayButtonPrev.CheckedChanged += new System.EventHandler(this.replayButtonPrev_CheckedChanged);
            // 
            // buttonStop
            // 
            this.buttonStop.AutoSize = true;
            this.buttonStop.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.buttonStop.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonStop.Image = global::Zalrotor.RF.RSA.HI.Properties.Resources.Stop;
            this.buttonStop.Location = new System.Drawing.Point(199, 0);
            this.buttonStop.Name = "buttonStop";
            this.buttonStop.Size = new System.Drawing.Size(28, 26);
            this.buttonStop.TabIndex = 9;
            this.buttonStop.UseVisualStyleBackColor = true;
            this.buttonStop.Click += new System.EventHandler(this.buttonStop_Click);
            // 
            // replayButtonAll
            // 
            this.replayButtonAll.Appearance = System.Windows.Forms.Appearance.Button;
            this.replayButtonAll.AutoSize = true;
            this.replayButtonAll.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.replayButtonAll.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.replayButtonAll.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.replayButtonAll.Image = global::Zalrotor.RF.RSA.HI.Properties.Resources.ReplayAll;
            this.replayButtonAll.Location = new System.Drawing.Point(136, 2);
            this.replayButtonAll.Name = "replayButtonAll";
            this.replayButtonAll.Size = new System.Drawing.Size(22, 22);
            this.replayButtonAll.TabIndex = 8;
            this.replayButtonAll.UseVisualStyleBackColor = true;
            this.replayButtonAll.CheckedChanged += new System.EventHandler(this.replayButtonAll_CheckedChanged);
            // 
            // replayButtonLast
            // 
            this.replayButtonLast.Appearance = System.Windows.Forms.Appearance.Button;
            this.replayButtonLast.AutoSize = true;
            this.replayButtonLast.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.replayButtonLast.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.replayButtonLast.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.replayButtonLast.Image = global::Zalrotor.RF.RSA.HI.Properties.Resources.ReplayLast;
            this.replayButtonLast.Location = new System.Drawing.Point(110, 2);
            this.replayButtonLast.Name = "replayButtonLast";
            this.replayButtonLast.Size = new System.Drawing.Size(22, 22);
            this.replayButtonLast.TabIndex = 7;
            this.replayButtonLast.UseVisualStyleBackColor = true;
            this.replayButtonLast.CheckedChanged += new System.EventHandler(this.replayButtonLast_CheckedChanged);
            // 
            // replayButtonFirst
            // 
            this.replayButtonFirst.Appearance = System.Windows.Forms.Appearance.Button;
            this.replayButtonFirst.AutoSize = true;
            this.replayButtonFirst.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.replayButtonFirst.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.replayButtonFirst.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.replayButtonFirst.Image = global::Zalrotor.RF.RSA.HI.Properties.Resources.ReplayFirst;
            this.replayButtonFirst.Location = new System.Drawing.Point(6, 2);
            this.replayButtonFirst.Name = "replayButtonFirst";
            this.replayButtonFirst.Size = new System.Drawing.Size(22, 22);
            this.replayButtonFirst.TabIndex = 6;
            this.replayButtonFirst.UseVisualStyleBackColor = true;
            this.replayButtonFirst.CheckedChanged += new System.EventHandler(this.replayButtonFirst_CheckedChanged);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label1.Location = new System.Drawing.Point(160, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(11, 18);
            this.label1.TabIndex = 16;
            this.label1.Text = "|";
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label2.Location = new System.Drawing.Point(316, 3);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(11, 18);
            this.label2.TabIndex = 17;
            this.label2.Text = "|";
            // 
            // buttonSelect
            // 
            this.buttonSelect.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.buttonSelect.Location = new System.Drawing.Point(328, 2);
            this.buttonSelect.Name = "buttonSelect";
            this.buttonSelect.Size = new System.Drawing.Size(75, 22);
            this.buttonSelect.TabIndex = 18;
            this.buttonSelect.Text = "Select...";
            this.buttonSelect.UseVisualStyleBackColor = true;
            this.buttonSelect.Click += new System.EventHandler(this.buttonSelect_Click);
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label3.Location = new System.Drawing.Point(405, 3);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(11, 18);
            this.label3.TabIndex = 19;
            this.label3.Text = "|";
            // 
            // labelIndices
            // 
            this.labelIndices.Location = new System.Drawing.Point(415, 7);
            this.labelIndices.Name = "labelIndices";
            this.labelIndices.Size = new System.Drawing.Size(60, 14);
            this.labelIndices.TabIndex = 20;
            this.labelIndices.Text = "1:65,000";
            this.labelIndices.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelTimestamp
            // 
            this.labelTimestamp.Location = new System.Drawing.Point(478, 7);
            this.labelTimestamp.Name = "labelTimestamp";
            this.labelTimestamp.Size = new System.Drawing.Size(180, 14);
            this.labelTimestamp.TabIndex = 21;
            this.labelTimestamp.Text = "12/24/09 23:59:59.123456789";
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label4.Location = new System.Drawing.Point(658, 3);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(11, 18);
            this.label4.TabIndex = 22;
            this.label4.Text = "|";
            // 
            // buttonInfo
            // 
            this.buttonInfo.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.buttonInfo.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.Control;
            this.buttonInfo.Location = new System.Drawing.Point(669, 2);
            this.buttonInfo.Name = "buttonInfo";
            this.buttonInfo.Size = new System.Drawing.Size(75, 22);
            this.buttonInfo.TabIndex = 23;
            this.buttonInfo.Text = "Info...";
            this.buttonInfo.UseVisualStyleBackColor = true;
            this.buttonInfo.Click += new System.EventHandler(this.buttonInfo_Click);
            // 
            // checkBoxPause
            // 
            this.checkBoxPause.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkBoxPause.AutoSize = true;
            this.checkBoxPause.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.checkBoxPause.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.checkBoxPause.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxPause.Image = global::Zalrotor.RF.RSA.HI.Properties.Resources.Pause;
            this.checkBoxPause.Location = new System.Drawing.Point(174, 2);
            this.checkBoxPause.Name = "checkBoxPause";
            this.checkBoxPause.Size = new System.Drawing.Size(22, 22);
            this.checkBoxPause.TabIndex = 10;
            this.checkBoxPause.UseVisualStyleBackColor = true;
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonClose.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonClose.Location = new System.Drawing.Point(888, 2);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(28, 22);
            this.buttonClose.TabIndex = 24;
            this.buttonClose.Text = "X";
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label5.Location = new System.Drawing.Point(229, 3);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(11, 18);
            this.label5.TabIndex = 25;
            this.label5.Text = "|";
            // 
            // buttonSelectAll
            // 
            this.buttonSelectAll.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.buttonSelectAll.Location = new System.Drawing.Point(241, 2);
            this.buttonSelectAll.Name = "buttonSelectAll";
            this.buttonSelectAll.Size = new System.Drawing.Size(75, 22);
            this.buttonSelectAll.TabIndex = 26;
            this.buttonSelectAll.Text = "Select all";
            this.buttonSelectAll.UseVisualStyleBackColor = true;
            this.buttonSelectAll.Click += new System.EventHandler(this.buttonSelectAll_Click);
            // 
            // ReplayBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonSelectAll);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonInfo);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.labelTimestamp);
            this.Controls.Add(this.labelIndices);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.buttonSelect);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.replayButtonNext);
            this.Controls.Add(this.replayButtonCurrent);
            this.Controls.Add(this.replayButtonPrev);
            this.Controls.Add(this.checkBoxPause);
            this.Controls.Add(this.buttonStop);
            this.Controls.Add(this.replayButtonAll);
            this.Controls.Add(this.replayButtonLast);
            this.Controls.Add(this.replayButtonFirst);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "ReplayBar";
            this.Size = new System.Drawing.Size(924, 28);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox replayButtonFirst;
        private System.Windows.Forms.CheckBox replayButtonLast;
        private System.Windows.Forms.CheckBox replayButtonAll;
        private System.Windows.Forms.Button buttonStop;
        private Zalrotor.RF.RSA.HI.ParameterCheckBox checkBoxPause;
        private System.Windows.Forms.CheckBox replayButtonPrev;
        private System.Windows.Forms.CheckBox replayButtonCurrent;
        private System.Windows.Forms.CheckBox replayButtonNext;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button buttonSelect;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label labelIndices;
        private System.Windows.Forms.Label labelTimestamp;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button buttonInfo;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button buttonSelectAll;

    }
}
