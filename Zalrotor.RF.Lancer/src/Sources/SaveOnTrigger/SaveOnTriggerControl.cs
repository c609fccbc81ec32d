/*
 * A settings panel that binds check boxes, two format combo boxes and a count entry control to the
 * parameters of an ISaveOnTrigger object; the designer builds the controls at construction, but
 * nothing is bound until Parameters is set.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources.SaveOnTrigger
{
    /// <summary>
    /// Target controls for the SaveOnTrigger Pane
    /// </summary>
    public class SaveOnTriggerControl : System.Windows.Forms.UserControl
	{
		#region ivars
        
        ISaveOnTrigger parameters;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        protected Zalrotor.RF.RSA.HI.ParameterCheckBox pcbSaveData;
        protected Zalrotor.RF.RSA.HI.ParameterCheckBox pcbSavePicture;
    private Zalrotor.RF.RSA.HI.ParameterComboBox comboBoxDataFormat;
    private Zalrotor.RF.Lancer.PluginsShared.PictureFormatControl comboBoxPictureFormat;
    protected Zalrotor.RF.RSA.HI.ParameterCheckBox pcbEnableMaxSave;
    protected Zalrotor.RF.RSA.HI.UnstackedTEC tecMaxSaves;

        #endregion

        /// <summary>
        /// InitializeComponent must run first, since the Parameters setter assigns to the controls
        /// it creates.
        /// </summary>
        public SaveOnTriggerControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();          
        }

        /// <summary> 
        /// Setting the parameters object for the control
        /// </summary>
        public ISaveOnTrigger Parameters
        {
            set
            {
                parameters = value;

                // Connect the events
                pcbSaveData.Parameter = parameters.SaveData;
                pcbSavePicture.Parameter = parameters.SavePicture;
                // The data format combo takes two parameters: the array listing the available
                // formats and the one holding the current selection.
                comboBoxDataFormat.ArrayParameter = parameters.AvailableSaveDataFormats;
                comboBoxDataFormat.SelectionParameter = parameters.SelectedSaveDataFormat;
                comboBoxPictureFormat.Parameter = parameters.SavePictureFormat;
            
                // The max-saves check box and its numeric entry each bind to their own parameter.
                pcbEnableMaxSave.Parameter = parameters.EnableMaxSaves;
                tecMaxSaves.Parameter = parameters.MaxSaves;
            }
        }

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only a disposing call releases the components container; the base call runs either
            // way.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }   
		#endregion

      /// <summary>
      /// SuspendLayout and ResumeLayout batch the placement of the six child controls so layout is
      /// done once, by PerformLayout.
      /// </summary>
      private void InitializeComponent()
      {
         this.pcbSaveData = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
         this.pcbSavePicture = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
         this.comboBoxDataFormat = new Zalrotor.RF.RSA.HI.ParameterComboBox();
         this.pcbEnableMaxSave = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
         this.tecMaxSaves = new Zalrotor.RF.RSA.HI.UnstackedTEC();
         this.comboBoxPictureFormat = new Zalrotor.RF.Lancer.PluginsShared.PictureFormatControl();
         this.SuspendLayout();
         // 
         // pcbSaveData
         // 
         this.pcbSaveData.Location = new System.Drawing.Point(42, 36);
         this.pcbSaveData.Name = "pcbSaveData";
         this.pcbSaveData.Size = new System.Drawing.Size(190, 36);
         this.pcbSaveData.TabIndex = 15;
         this.pcbSaveData.Text = "Save acq data on Trigger: (not valid when swept)";
         this.pcbSaveData.UseVisualStyleBackColor = true;
         // 
         // pcbSavePicture
         // 
         this.pcbSavePicture.AutoSize = true;
         this.pcbSavePicture.Location = new System.Drawing.Point(42, 78);
         this.pcbSavePicture.Name = "pcbSavePicture";
         this.pcbSavePicture.Size = new System.Drawing.Size(159, 18);
         this.pcbSavePicture.TabIndex = 16;
         this.pcbSavePicture.Text = "Save picture on Trigger:";
         this.pcbSavePicture.UseVisualStyleBackColor = true;
         // 
         // comboBoxDataFormat
         // 
         this.comboBoxDataFormat.FormattingEnabled = true;
         this.comboBoxDataFormat.Location = new System.Drawing.Point(227, 34);
         this.comboBoxDataFormat.Name = "comboBoxDataFormat";
         this.comboBoxDataFormat.Size = new System.Drawing.Size(68, 22);
         this.comboBoxDataFormat.TabIndex = 17;
         // 
         // pcbEnableMaxSave
         // 
         this.pcbEnableMaxSave.Location = new System.Drawing.Point(366, 45);
         this.pcbEnableMaxSave.Name = "pcbEnableMaxSave";
         this.pcbEnableMaxSave.Size = new System.Drawing.Size(117, 41);
         this.pcbEnableMaxSave.TabIndex = 19;
         this.pcbEnableMaxSave.Text = "Max total files saved per Run:";
         this.pcbEnableMaxSave.UseVisualStyleBackColor = true;
         // 
         // tecMaxSaves
         // 
         this.tecMaxSaves.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.tecMaxSaves.KnobIcon = false;
         this.tecMaxSaves.LabelText = "";
         this.tecMaxSaves.Location = new System.Drawing.Point(489, 54);
         this.tecMaxSaves.Name = "tecMaxSaves";
         this.tecMaxSaves.Size = new System.Drawing.Size(79, 22);
         this.tecMaxSaves.TabIndex = 20;
         this.tecMaxSaves.TabStop = false;
         this.tecMaxSaves.TextBoxVisible = true;
         // 
         // comboBoxPictureFormat
         // 
         this.comboBoxPictureFormat.AbbreviatedNames = false;
         this.comboBoxPictureFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.comboBoxPictureFormat.FormattingEnabled = true;
         this.comboBoxPictureFormat.Location = new System.Drawing.Point(227, 76);
         this.comboBoxPictureFormat.Name = "comboBoxPictureFormat";
         this.comboBoxPictureFormat.Size = new System.Drawing.Size(68, 22);
         this.comboBoxPictureFormat.TabIndex = 18;
         // 
         // SaveOnTriggerControl
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.Add(this.tecMaxSaves);
         this.Controls.Add(this.pcbEnableMaxSave);
         this.Controls.Add(this.comboBoxPictureFormat);
         this.Controls.Add(this.comboBoxDataFormat);
         this.Controls.Add(this.pcbSavePicture);
         this.Controls.Add(this.pcbSaveData);
         this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.Name = "SaveOnTriggerControl";
         this.Size = new System.Drawing.Size(709, 152);
         this.ResumeLayout(false);
         this.PerformLayout();

      }
	}
}
