namespace Zalrotor.RF.RSA.HI
{
    partial class AcqHistoryControlPanel
    {
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageSelect = new System.Windows.Forms.TabPage();
            this.labelSelectFrames = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.buttonSelectAll = new System.Windows.Forms.Button();
            this.labelFrameColon2 = new System.Windows.Forms.Label();
            this.labelFrameColon1 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.labelFrameStopTimestamp = new System.Windows.Forms.Label();
            this.labelFrameStartTimestamp = new System.Windows.Forms.Label();
            this.tecFrameStop = new UnstackedTEC();
            this.tecFrameStart = new UnstackedTEC();
            this.labelStopAcqTimestamp = new System.Windows.Forms.Label();
            this.labelStartAcqTimestamp = new System.Windows.Forms.Label();
            this.tecStopAcq = new UnstackedTEC();
            this.tecStartAcq = new UnstackedTEC();
            this.labelLatestFrameTimestamp = new System.Windows.Forms.Label();
            this.labelEarliestFrameTimstamp = new System.Windows.Forms.Label();
            this.labelLatestFrameIndex = new System.Windows.Forms.Label();
            this.labelEarliestFrameIndex = new System.Windows.Forms.Label();
            this.labelLatestAcqTimestamp = new System.Windows.Forms.Label();
            this.labelEarliestAcqTimestamp = new System.Windows.Forms.Label();
            this.labelLatestAcqIndex = new System.Windows.Forms.Label();
            this.labelEarliestAcqIndex = new System.Windows.Forms.Label();
            this.tabPageInfo = new System.Windows.Forms.TabPage();
            this.labelAcqParamsValues2 = new System.Windows.Forms.Label();
            this.labelAcqParamsLabels2 = new System.Windows.Forms.Label();
            this.labelAcqParamsValues1 = new System.Windows.Forms.Label();
            this.buttonDeleteData = new System.Windows.Forms.Button();
            this.tecTimestampDecimalPlaces = new UnstackedTEC();
            this.labelAcqParamsLabels1 = new System.Windows.Forms.Label();
            this.tabPageSpeed = new System.Windows.Forms.TabPage();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.trackBarSpeed = new System.Windows.Forms.TrackBar();
            this.buttonReplay = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.pcbShowToolbar = new ParameterCheckBox();
            this.panelControlArea.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPageSelect.SuspendLayout();
            this.tabPageInfo.SuspendLayout();
            this.tabPageSpeed.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarSpeed)).BeginInit();
            this.SuspendLayout();
            // 
            // panelControlArea
            // 
            this.panelControlArea.Controls.Add(this.tabControl1);
            // 
            // labelControlPanelName
            // 
            this.labelControlPanelName.Size = new System.Drawing.Size(96, 36);
            this.labelControlPanelName.Text = "Replay";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPageSelect);
            this.tabControl1.Controls.Add(this.tabPageInfo);
            this.tabControl1.Controls.Add(this.tabPageSpeed);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(616, 168);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPageSelect
            // 
            this.tabPageSelect.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageSelect.Controls.Add(this.labelSelectFrames);
            this.tabPageSelect.Controls.Add(this.label9);
            this.tabPageSelect.Controls.Add(this.buttonSelectAll);
            this.tabPageSelect.Controls.Add(this.labelFrameColon2);
            this.tabPageSelect.Controls.Add(this.labelFrameColon1);
            this.tabPageSelect.Controls.Add(this.label8);
            this.tabPageSelect.Controls.Add(this.label7);
            this.tabPageSelect.Controls.Add(this.labelFrameStopTimestamp);
            this.tabPageSelect.Controls.Add(this.labelFrameStartTimestamp);
            this.tabPageSelect.Controls.Add(this.tecFrameStop);
            this.tabPageSelect.Controls.Add(this.tecFrameStart);
            this.tabPageSelect.Controls.Add(this.labelStopAcqTimestamp);
            this.tabPageSelect.Controls.Add(this.labelStartAcqTimestamp);
            this.tabPageSelect.Controls.Add(this.tecStopAcq);
            this.tabPageSelect.Controls.Add(this.tecStartAcq);
            this.tabPageSelect.Controls.Add(this.labelLatestFrameTimestamp);
            this.tabPageSelect.Controls.Add(this.labelEarliestFrameTimstamp);
            this.tabPageSelect.Controls.Add(this.labelLatestFrameIndex);
            this.tabPageSelect.Controls.Add(this.labelEarliestFrameIndex);
            this.tabPageSelect.Controls.Add(this.labelLatestAcqTimestamp);
            this.tabPageSelect.Controls.Add(this.labelEarliestAcqTimestamp);
            this.tabPageSelect.Controls.Add(this.labelLatestAcqIndex);
            this.tabPageSelect.Controls.Add(this.labelEarliestAcqIndex);
            this.tabPageSelect.Location = new System.Drawing.Point(4, 23);
            this.tabPageSelect.Name = "tabPageSelect";
            this.tabPageSelect.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageSelect.Size = new System.Drawing.Size(608, 141);
            this.tabPageSelect.TabIndex = 0;
            this.tabPageSelect.Text = "Select data records";
            // 
            // labelSelectFrames
            // 
            this.labelSelectFrames.AutoSize = true;
            this.labelSelectFrames.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSelectFrames.Location = new System.Drawing.Point(313, 11);
            this.labelSelectFrames.Name = "labelSelectFrames";
            this.labelSelectFrames.Size = new System.Drawing.Size(89, 14);
            this.labelSelectFrames.TabIndex = 24;
            this.labelSelectFrames.Text = "Select frames";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label9.Location = new System.Drawing.Point(24, 11);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(120, 14);
            this.label9.TabIndex = 23;
            this.label9.Text = "Select acquisitions";
            // 
            // buttonSelectAll
            // 
            this.buttonSelectAll.Location = new System.Drawing.Point(167, 5);
            this.buttonSelectAll.Name = "buttonSelectAll";
            this.buttonSelectAll.Size = new System.Drawing.Size(75, 23);
            this.buttonSelectAll.TabIndex = 22;
            this.buttonSelectAll.Text = "Select All";
            this.buttonSelectAll.UseVisualStyleBackColor = true;
            this.buttonSelectAll.Click += new System.EventHandler(this.buttonSelectAll_Click);
            // 
            // labelFrameColon2
            // 
            this.labelFrameColon2.AutoSize = true;
            this.labelFrameColon2.Location = new System.Drawing.Point(359, 116);
            this.labelFrameColon2.Name = "labelFrameColon2";
            this.labelFrameColon2.Size = new System.Drawing.Size(11, 14);
            this.labelFrameColon2.TabIndex = 21;
            this.labelFrameColon2.Text = ":";
            this.labelFrameColon2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelFrameColon1
            // 
            this.labelFrameColon1.AutoSize = true;
            this.labelFrameColon1.Location = new System.Drawing.Point(359, 31);
            this.labelFrameColon1.Name = "labelFrameColon1";
            this.labelFrameColon1.Size = new System.Drawing.Size(11, 14);
            this.labelFrameColon1.TabIndex = 20;
            this.labelFrameColon1.Text = ":";
            this.labelFrameColon1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(54, 116);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(11, 14);
            this.label8.TabIndex = 19;
            this.label8.Text = ":";
            this.label8.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(54, 31);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(11, 14);
            this.label7.TabIndex = 18;
            this.label7.Text = ":";
            this.label7.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelFrameStopTimestamp
            // 
            this.labelFrameStopTimestamp.Location = new System.Drawing.Point(477, 81);
            this.labelFrameStopTimestamp.Name = "labelFrameStopTimestamp";
            this.labelFrameStopTimestamp.Size = new System.Drawing.Size(128, 29);
            this.labelFrameStopTimestamp.TabIndex = 17;
            this.labelFrameStopTimestamp.Text = "12/24/2009 23:59:50.123456789";
            // 
            // labelFrameStartTimestamp
            // 
            this.labelFrameStartTimestamp.Location = new System.Drawing.Point(478, 49);
            this.labelFrameStartTimestamp.Name = "labelFrameStartTimestamp";
            this.labelFrameStartTimestamp.Size = new System.Drawing.Size(130, 29);
            this.labelFrameStartTimestamp.TabIndex = 16;
            this.labelFrameStartTimestamp.Text = "12/24/2009 23:59:50.32";
            // 
            // tecFrameStop
            // 
            this.tecFrameStop.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecFrameStop.KnobIcon = false;
            this.tecFrameStop.LabelText = "Stop:";
            this.tecFrameStop.LabelWidth = 40;
            this.tecFrameStop.Location = new System.Drawing.Point(335, 85);
            this.tecFrameStop.Name = "tecFrameStop";
            this.tecFrameStop.Size = new System.Drawing.Size(130, 22);
            this.tecFrameStop.TabIndex = 3;
            this.tecFrameStop.TextBoxVisible = true;
            // 
            // tecFrameStart
            // 
            this.tecFrameStart.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecFrameStart.KnobIcon = false;
            this.tecFrameStart.LabelText = "Start:";
            this.tecFrameStart.Location = new System.Drawing.Point(336, 53);
            this.tecFrameStart.Name = "tecFrameStart";
            this.tecFrameStart.Size = new System.Drawing.Size(130, 22);
            this.tecFrameStart.TabIndex = 2;
            this.tecFrameStart.TextBoxVisible = true;
            // 
            // labelStopAcqTimestamp
            // 
            this.labelStopAcqTimestamp.Location = new System.Drawing.Point(179, 81);
            this.labelStopAcqTimestamp.Name = "labelStopAcqTimestamp";
            this.labelStopAcqTimestamp.Size = new System.Drawing.Size(130, 29);
            this.labelStopAcqTimestamp.TabIndex = 13;
            this.labelStopAcqTimestamp.Text = "12/24/2009 23:59:50.123456789";
            // 
            // labelStartAcqTimestamp
            // 
            this.labelStartAcqTimestamp.Location = new System.Drawing.Point(180, 49);
            this.labelStartAcqTimestamp.Name = "labelStartAcqTimestamp";
            this.labelStartAcqTimestamp.Size = new System.Drawing.Size(130, 29);
            this.labelStartAcqTimestamp.TabIndex = 12;
            this.labelStartAcqTimestamp.Text = "12/24/2009 23:59:50.32";
            // 
            // tecStopAcq
            // 
            this.tecStopAcq.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecStopAcq.KnobIcon = false;
            this.tecStopAcq.LabelText = "Stop:";
            this.tecStopAcq.LabelWidth = 40;
            this.tecStopAcq.Location = new System.Drawing.Point(37, 85);
            this.tecStopAcq.Name = "tecStopAcq";
            this.tecStopAcq.Size = new System.Drawing.Size(130, 22);
            this.tecStopAcq.TabIndex = 1;
            this.tecStopAcq.TextBoxVisible = true;
            // 
            // tecStartAcq
            // 
            this.tecStartAcq.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecStartAcq.KnobIcon = false;
            this.tecStartAcq.LabelText = "Start:";
            this.tecStartAcq.Location = new System.Drawing.Point(37, 53);
            this.tecStartAcq.Name = "tecStartAcq";
            this.tecStartAcq.Size = new System.Drawing.Size(130, 22);
            this.tecStartAcq.TabIndex = 0;
            this.tecStartAcq.TextBoxVisible = true;
            // 
            // labelLatestFrameTimestamp
            // 
            this.labelLatestFrameTimestamp.Location = new System.Drawing.Point(369, 116);
            this.labelLatestFrameTimestamp.Name = "labelLatestFrameTimestamp";
            this.labelLatestFrameTimestamp.Size = new System.Drawing.Size(203, 13);
            this.labelLatestFrameTimestamp.TabIndex = 9;
            this.labelLatestFrameTimestamp.Text = "12/24/2009 23:59:50.123456789";
            // 
            // labelEarliestFrameTimstamp
            // 
            this.labelEarliestFrameTimstamp.Location = new System.Drawing.Point(369, 31);
            this.labelEarliestFrameTimstamp.Name = "labelEarliestFrameTimstamp";
            this.labelEarliestFrameTimstamp.Size = new System.Drawing.Size(203, 13);
            this.labelEarliestFrameTimstamp.TabIndex = 8;
            this.labelEarliestFrameTimstamp.Text = "12/24/2009 23:59:50.123456789";
            // 
            // labelLatestFrameIndex
            // 
            this.labelLatestFrameIndex.Location = new System.Drawing.Point(307, 116);
            this.labelLatestFrameIndex.Name = "labelLatestFrameIndex";
            this.labelLatestFrameIndex.Size = new System.Drawing.Size(53, 14);
            this.labelLatestFrameIndex.TabIndex = 7;
            this.labelLatestFrameIndex.Text = "65,000";
            this.labelLatestFrameIndex.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelEarliestFrameIndex
            // 
            this.labelEarliestFrameIndex.Location = new System.Drawing.Point(307, 31);
            this.labelEarliestFrameIndex.Name = "labelEarliestFrameIndex";
            this.labelEarliestFrameIndex.Size = new System.Drawing.Size(53, 13);
            this.labelEarliestFrameIndex.TabIndex = 6;
            this.labelEarliestFrameIndex.Text = "1";
            this.labelEarliestFrameIndex.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelLatestAcqTimestamp
            // 
            this.labelLatestAcqTimestamp.Location = new System.Drawing.Point(62, 116);
            this.labelLatestAcqTimestamp.Name = "labelLatestAcqTimestamp";
            this.labelLatestAcqTimestamp.Size = new System.Drawing.Size(203, 13);
            this.labelLatestAcqTimestamp.TabIndex = 5;
            this.labelLatestAcqTimestamp.Text = "12/24/2009 23:59:50.123456789";
            // 
            // labelEarliestAcqTimestamp
            // 
            this.labelEarliestAcqTimestamp.Location = new System.Drawing.Point(62, 31);
            this.labelEarliestAcqTimestamp.Name = "labelEarliestAcqTimestamp";
            this.labelEarliestAcqTimestamp.Size = new System.Drawing.Size(203, 13);
            this.labelEarliestAcqTimestamp.TabIndex = 4;
            this.labelEarliestAcqTimestamp.Text = "12/24/2009 23:59:50.12";
            // 
            // labelLatestAcqIndex
            // 
            this.labelLatestAcqIndex.Location = new System.Drawing.Point(3, 116);
            this.labelLatestAcqIndex.Name = "labelLatestAcqIndex";
            this.labelLatestAcqIndex.Size = new System.Drawing.Size(53, 14);
            this.labelLatestAcqIndex.TabIndex = 3;
            this.labelLatestAcqIndex.Text = "99,999";
            this.labelLatestAcqIndex.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelEarliestAcqIndex
            // 
            this.labelEarliestAcqIndex.Location = new System.Drawing.Point(3, 31);
            this.labelEarliestAcqIndex.Name = "labelEarliestAcqIndex";
            this.labelEarliestAcqIndex.Size = new System.Drawing.Size(53, 13);
            this.labelEarliestAcqIndex.TabIndex = 2;
            this.labelEarliestAcqIndex.Text = "1";
            this.labelEarliestAcqIndex.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // tabPageInfo
            // 
            this.tabPageInfo.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageInfo.Controls.Add(this.labelAcqParamsValues2);
            this.tabPageInfo.Controls.Add(this.labelAcqParamsLabels2);
            this.tabPageInfo.Controls.Add(this.labelAcqParamsValues1);
            this.tabPageInfo.Controls.Add(this.buttonDeleteData);
            this.tabPageInfo.Controls.Add(this.tecTimestampDecimalPlaces);
            this.tabPageInfo.Controls.Add(this.labelAcqParamsLabels1);
            this.tabPageInfo.Location = new System.Drawing.Point(4, 23);
            this.tabPageInfo.Name = "tabPageInfo";
            this.tabPageInfo.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageInfo.Size = new System.Drawing.Size(608, 141);
            this.tabPageInfo.TabIndex = 1;
            this.tabPageInfo.Text = "Acquisition Info";
            // 
            // labelAcqParamsValues2
            // 
            this.labelAcqParamsValues2.Location = new System.Drawing.Point(416, 65);
            this.labelAcqParamsValues2.Name = "labelAcqParamsValues2";
            this.labelAcqParamsValues2.Size = new System.Drawing.Size(77, 73);
            this.labelAcqParamsValues2.TabIndex = 17;
            this.labelAcqParamsValues2.Text = "Values2";
            // 
            // labelAcqParamsLabels2
            // 
            this.labelAcqParamsLabels2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelAcqParamsLabels2.Location = new System.Drawing.Point(272, 65);
            this.labelAcqParamsLabels2.Name = "labelAcqParamsLabels2";
            this.labelAcqParamsLabels2.Size = new System.Drawing.Size(134, 73);
            this.labelAcqParamsLabels2.TabIndex = 16;
            this.labelAcqParamsLabels2.Text = "Descriptions2:";
            // 
            // labelAcqParamsValues1
            // 
            this.labelAcqParamsValues1.Location = new System.Drawing.Point(169, 65);
            this.labelAcqParamsValues1.Name = "labelAcqParamsValues1";
            this.labelAcqParamsValues1.Size = new System.Drawing.Size(77, 73);
            this.labelAcqParamsValues1.TabIndex = 15;
            this.labelAcqParamsValues1.Text = "Values1";
            // 
            // buttonDeleteData
            // 
            this.buttonDeleteData.Location = new System.Drawing.Point(492, 17);
            this.buttonDeleteData.Name = "buttonDeleteData";
            this.buttonDeleteData.Size = new System.Drawing.Size(95, 37);
            this.buttonDeleteData.TabIndex = 13;
            this.buttonDeleteData.Text = "Delete all data";
            this.buttonDeleteData.UseVisualStyleBackColor = true;
            this.buttonDeleteData.Click += new System.EventHandler(this.buttonDeleteData_Click);
            // 
            // tecTimestampDecimalPlaces
            // 
            this.tecTimestampDecimalPlaces.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tecTimestampDecimalPlaces.KnobIcon = false;
            this.tecTimestampDecimalPlaces.LabelText = "Timestamp decimal places:";
            this.tecTimestampDecimalPlaces.Location = new System.Drawing.Point(19, 17);
            this.tecTimestampDecimalPlaces.Name = "tecTimestampDecimalPlaces";
            this.tecTimestampDecimalPlaces.Size = new System.Drawing.Size(207, 22);
            this.tecTimestampDecimalPlaces.TabIndex = 11;
            this.tecTimestampDecimalPlaces.TextBoxVisible = true;
            // 
            // labelAcqParamsLabels1
            // 
            this.labelAcqParamsLabels1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelAcqParamsLabels1.Location = new System.Drawing.Point(25, 65);
            this.labelAcqParamsLabels1.Name = "labelAcqParamsLabels1";
            this.labelAcqParamsLabels1.Size = new System.Drawing.Size(134, 73);
            this.labelAcqParamsLabels1.TabIndex = 12;
            this.labelAcqParamsLabels1.Text = "Descriptions1:";
            // 
            // tabPageSpeed
            // 
            this.tabPageSpeed.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageSpeed.Controls.Add(this.label6);
            this.tabPageSpeed.Controls.Add(this.label5);
            this.tabPageSpeed.Controls.Add(this.trackBarSpeed);
            this.tabPageSpeed.Location = new System.Drawing.Point(4, 23);
            this.tabPageSpeed.Name = "tabPageSpeed";
            this.tabPageSpeed.Size = new System.Drawing.Size(608, 141);
            this.tabPageSpeed.TabIndex = 2;
            this.tabPageSpeed.Text = "Replay Speed";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(403, 50);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(29, 14);
            this.label6.TabIndex = 2;
            this.label6.Text = "Fast";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(116, 50);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(33, 14);
            this.label5.TabIndex = 1;
            this.label5.Text = "Slow";
            // 
            // trackBarSpeed
            // 
            this.trackBarSpeed.LargeChange = 1;
            this.trackBarSpeed.Location = new System.Drawing.Point(155, 45);
            this.trackBarSpeed.Maximum = 5;
            this.trackBarSpeed.Name = "trackBarSpeed";
            this.trackBarSpeed.Size = new System.Drawing.Size(242, 45);
            this.trackBarSpeed.TabIndex = 0;
            this.trackBarSpeed.Scroll += new System.EventHandler(this.trackBarSpeed_Scroll);
            // 
            // buttonReplay
            // 
            this.buttonReplay.Appearance = System.Windows.Forms.Appearance.Button;
            this.buttonReplay.Image = global::Zalrotor.RF.RSA.HI.Properties.Resources.ReplayAll;
            this.buttonReplay.Location = new System.Drawing.Point(27, 64);
            this.buttonReplay.Name = "buttonReplay";
            this.buttonReplay.Size = new System.Drawing.Size(43, 40);
            this.buttonReplay.TabIndex = 11;
            this.buttonReplay.TextImageRelation = System.Windows.Forms.TextImageRelation.TextAboveImage;
            this.buttonReplay.UseVisualStyleBackColor = true;
            this.buttonReplay.Click += new System.EventHandler(this.buttonReplay_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(78, 109);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(203, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "12/24/2009 23:59:50.123456789";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(78, 36);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(203, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "12/24/2009 23:59:50.12";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(5, 109);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(78, 14);
            this.label3.TabIndex = 3;
            this.label3.Text = "999,999:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(5, 36);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(78, 13);
            this.label4.TabIndex = 2;
            this.label4.Text = "1: ";
            this.label4.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // radioButton1
            // 
            this.radioButton1.AutoSize = true;
            this.radioButton1.Location = new System.Drawing.Point(300, 11);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new System.Drawing.Size(186, 17);
            this.radioButton1.TabIndex = 1;
            this.radioButton1.TabStop = true;
            this.radioButton1.Text = "Select frames from one acquisition";
            this.radioButton1.UseVisualStyleBackColor = true;
            // 
            // radioButton2
            // 
            this.radioButton2.AutoSize = true;
            this.radioButton2.Location = new System.Drawing.Point(39, 11);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new System.Drawing.Size(119, 17);
            this.radioButton2.TabIndex = 0;
            this.radioButton2.TabStop = true;
            this.radioButton2.Text = "Select acquisition(s)";
            this.radioButton2.UseVisualStyleBackColor = true;
            // 
            // pcbShowToolbar
            // 
            this.pcbShowToolbar.Location = new System.Drawing.Point(9, 114);
            this.pcbShowToolbar.Name = "pcbShowToolbar";
            this.pcbShowToolbar.Size = new System.Drawing.Size(99, 55);
            this.pcbShowToolbar.TabIndex = 10;
            this.pcbShowToolbar.Text = "Show toolbar";
            // 
            // AcqHistoryControlPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonReplay);
            this.Controls.Add(this.pcbShowToolbar);
            this.Name = "AcqHistoryControlPanel";
            this.PanelName = "Replay";
            this.Controls.SetChildIndex(this.pcbShowToolbar, 0);
            this.Controls.SetChildIndex(this.buttonReplay, 0);
            this.Controls.SetChildIndex(this.labelControlPanelName, 0);
            this.Controls.SetChildIndex(this.panelControlArea, 0);
            this.Controls.SetChildIndex(this.buttonRestoreDefaults, 0);
            this.Controls.SetChildIndex(this.buttonClose, 0);
            this.panelControlArea.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPageSelect.ResumeLayout(false);
            this.tabPageSelect.PerformLayout();
            this.tabPageInfo.ResumeLayout(false);
            this.tabPageSpeed.ResumeLayout(false);
            this.tabPageSpeed.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarSpeed)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPageSelect;
        private System.Windows.Forms.TabPage tabPageInfo;
        private System.Windows.Forms.TabPage tabPageSpeed;
        private ParameterCheckBox pcbShowToolbar;
        private System.Windows.Forms.CheckBox buttonReplay;
        private System.Windows.Forms.Label labelEarliestAcqTimestamp;
        private System.Windows.Forms.Label labelLatestAcqIndex;
        private System.Windows.Forms.Label labelEarliestAcqIndex;
        private System.Windows.Forms.Label labelLatestAcqTimestamp;
        private System.Windows.Forms.Label labelLatestFrameTimestamp;
        private System.Windows.Forms.Label labelEarliestFrameTimstamp;
        private System.Windows.Forms.Label labelLatestFrameIndex;
        private System.Windows.Forms.Label labelEarliestFrameIndex;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.Label labelStopAcqTimestamp;
        private System.Windows.Forms.Label labelStartAcqTimestamp;
        private UnstackedTEC tecStopAcq;
        private UnstackedTEC tecStartAcq;
        private System.Windows.Forms.Label labelFrameStopTimestamp;
        private System.Windows.Forms.Label labelFrameStartTimestamp;
        private UnstackedTEC tecFrameStop;
        private UnstackedTEC tecFrameStart;
        private System.Windows.Forms.Button buttonDeleteData;
        private System.Windows.Forms.Label labelAcqParamsLabels1;
        private UnstackedTEC tecTimestampDecimalPlaces;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TrackBar trackBarSpeed;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label labelFrameColon2;
        private System.Windows.Forms.Label labelFrameColon1;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Button buttonSelectAll;
        private System.Windows.Forms.Label labelAcqParamsValues2;
        private System.Windows.Forms.Label labelAcqParamsLabels2;
        private System.Windows.Forms.Label labelAcqParamsValues1;
        private System.Windows.Forms.Label labelSelectFrames;
        private System.Windows.Forms.Label label9;
    }
}
