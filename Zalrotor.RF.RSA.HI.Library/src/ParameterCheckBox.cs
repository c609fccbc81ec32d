using System;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// A system parameter controled by a checkbox
    /// </summary>
    public class ParameterCheckBox : CheckBox
    {
        IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();

        public ParameterCheckBox()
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
                // The helper holds the parameter subscriptions, so disposing it stops further
                // change callbacks.
                m_notifyHelper.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion

        /// <summary>
        /// Sets the detector property 
        /// </summary>
        public IBooleanParameter Parameter
        {
            set 
            { 
                this.m_parameter = value;
                // Drops the subscription to any previously assigned parameter so only one
                // parameter drives the box.
                m_notifyHelper.RemoveAll();

                // Notify us when things changed
                m_notifyHelper.Add(m_parameter, new EventHandler(OnParameterChanged), true);
                // Initialize is called after subscribing so the box can take the parameter's
                // current state at once.
                m_notifyHelper.Initialize();
            }
        }

        private void OnParameterChanged(Object sender, EventArgs a)
        {
            // Guards against a notification arriving before a parameter is assigned.
            if (m_parameter != null)
            {
                // The flag stops the Checked change below from being written back to the
                // parameter, which would loop through its change notification.
                this.inOnParameterChanged = true;
                this.Checked = m_parameter.Value;
                this.inOnParameterChanged = false;
            }
        }

        bool inOnParameterChanged = false;
        IBooleanParameter m_parameter;

        /// <summary>Overridden OnCheckedChanged</summary>
        protected override void OnCheckedChanged(EventArgs e)
        {
            // Only user changes are pushed to the parameter; updates coming from the parameter are
            // skipped.
            if (m_parameter != null && !inOnParameterChanged)
            {
                m_parameter.Value = this.Checked;
            }

            base.OnCheckedChanged(e);
        }
    }
}
