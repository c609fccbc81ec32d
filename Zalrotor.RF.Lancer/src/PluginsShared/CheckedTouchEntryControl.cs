/*
 * Pairs a check box bound to a boolean parameter with a numeric entry field bound to a numeric
 * parameter, and shows the entry field only while that boolean parameter is true. SetParameters
 * binds both child controls, keeps the boolean parameter and registers OnEnableChanged with the
 * notify helper, which Dispose later disposes. TextBoxVisible changes only the entry field's
 * styling, never its visibility, which stays under the control of OnEnableChanged.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;


namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Numeric entry field enabled by a check box
    /// </summary>
    public class CheckedTouchEntryControl : System.Windows.Forms.UserControl
    {
        public CheckedTouchEntryControl()
        {
            InitializeComponent();
        }

        protected override void Dispose( bool disposing )
        {
            if ( disposing )
            {
                // The notify helper holding the OnEnableChanged registration made in SetParameters
                // is disposed together with the designer components.
                helper.Dispose();

                if ( components != null )
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Public Methods

        /// <summary>
        /// Neither argument is checked for null. The enable parameter is stored before the handler
        /// is registered and the helper initialized because OnEnableChanged reads that field and
        /// would fail on a null reference if it ran first.
        /// </summary>
        public void
        SetParameters( INumericParameter numericParameter, IBooleanParameter enableParameter )
        {
            this.nec.Parameter = numericParameter;
            this.checkBox.Parameter = enableParameter;

            this.enableParameter = enableParameter;
            helper.Add( enableParameter, OnEnableChanged );
            helper.Initialize();
        }

        [Category( "Appearance" ),
         Description( "Sets whether or not the text box is visible or not" )]
        public bool
        TextBoxVisible
        {
            set
            {
                textBoxVisible = value;

                // When shown, the field gets a window background and a 3D border, and its text is
                // selected ready for typing. When hidden, it takes the control background with no
                // border, so it reads as plain text while staying visible and enabled.
                if ( textBoxVisible )
                {
                    this.nec.BackColor = System.Drawing.SystemColors.Window;
                    this.nec.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
                    this.nec.SelectAll();
                }
                else
                {
                    this.nec.BackColor = SystemColors.Control;
                    RemoveBorder();
                }
            }
            get
            {
                return textBoxVisible;
            }
        }

        [Category( "Appearance" ),
         Description( "Sets the text for the control" )]
        public string LabelText
        {
            set
            {
                this.checkBox.Text = value;
            }
            get
            {
                return this.checkBox.Text;
            }
        }

        #endregion Public Methods

        #region Private Methods

        private void RemoveBorder()
        {
            this.nec.BorderStyle = System.Windows.Forms.BorderStyle.None;
        }

        #endregion Private Methods

        #region Control and parameter events

        /// <summary>
        /// Reads the stored parameter rather than the sender, so it relies on SetParameters having
        /// run.
        /// </summary>
        private void OnEnableChanged( object sender, EventArgs e )
        {
            this.nec.Visible = enableParameter.Value;
        }
        #endregion Controll events

        #region Private data
        /// <summary>
        /// The designer does not apply this styling, so the entry field keeps its default look
        /// until TextBoxVisible is first assigned.
        /// </summary>
        private bool textBoxVisible = false;
        private IBooleanParameter enableParameter = null;
        private System.ComponentModel.IContainer components;
        private NumericEntryControl nec;
        private ParameterCheckBox checkBox;

        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        #endregion Private data


        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.nec = new Zalrotor.RF.RSA.HI.NumericEntryControl();
            this.checkBox = new Zalrotor.RF.RSA.HI.ParameterCheckBox();
            this.SuspendLayout();
            // 
            // nec
            // 
            this.nec.Anchor = (( System.Windows.Forms.AnchorStyles )((( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right )));
            this.nec.Location = new System.Drawing.Point( 13, 18 );
            this.nec.Name = "nec";
            this.nec.Size = new System.Drawing.Size( 116, 22 );
            this.nec.TabIndex = 0;
            // 
            // checkBox
            // 
            this.checkBox.AutoSize = true;
            this.checkBox.Font = new System.Drawing.Font( "Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (( Byte )( 0 )) );
            this.checkBox.Location = new System.Drawing.Point( 0, 0 );
            this.checkBox.Name = "checkBox";
            this.checkBox.Size = new System.Drawing.Size( 15, 14 );
            this.checkBox.TabIndex = 1;
            this.checkBox.UseVisualStyleBackColor = true;
            // 
            // CheckedTouchEntryControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 7F, 14F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Font = new System.Drawing.Font( "Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (( Byte )( 0 )) );
            this.Controls.Add( this.checkBox );
            this.Controls.Add( this.nec );
            this.Font = new System.Drawing.Font( "Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (( Byte )( 0 )) );
            this.Name = "CheckedTouchEntryControl";
            this.Size = new System.Drawing.Size( 130, 43 );
            this.ResumeLayout( false );
            this.PerformLayout();

        }

        #endregion

    }
}
