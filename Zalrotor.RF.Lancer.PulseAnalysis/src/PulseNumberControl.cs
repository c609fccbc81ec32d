/*
 * Marks a labeled control with an asterisk while a bound boolean parameter is true. Assigning Gap
 * subscribes OnGapChanged to that parameter through a notify helper. Each notification either
 * appends an asterisk to LabelText or strips the trailing asterisks. Dispose releases the helper
 * alongside the designer container.
 */
namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    using System;
    using Zalrotor.RF.RSA.HI;
    using Zalrotor.RF.RSA.Shared;

    public class PulseNumberControl : UnstackedTEC
    {
        private IBooleanParameter gapResult;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private IsdbNotifyHelper helper = new IsdbNotifyHelper();
        #region "Public properties"
        public IBooleanParameter Gap { set { gapResult = value; helper.Add(gapResult, OnGapChanged); helper.Initialize(); } }
        #endregion

        /// <summary>
        /// A true value appends one '*' per notification, so two true notifications in a row add
        /// two asterisks. A false value or a null parameter removes every trailing '*' at once
        /// through TrimEnd.
        /// </summary>
        private void OnGapChanged(object sender, EventArgs e)
        {
            if (gapResult != null && gapResult.Value)
            { this.LabelText += '*'; }
            else { this.LabelText = this.LabelText.TrimEnd(new char[] { '*' }); }
        }

        #region Constructor, Dispose

        public PulseNumberControl()
        {
            InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // The helper is disposed only on the managed path, together with the designer
                // container.
                helper.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            // 
            // PulseNumberControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        #endregion
    }
}
