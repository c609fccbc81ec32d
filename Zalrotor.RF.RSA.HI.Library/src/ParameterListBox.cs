using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Writes the values of a <see cref="IArrayParameter{T}"/> 
    /// parameter inside of this container.  
    /// </summary>
    /// <seealso cref="ListBox">ListBox  class description</seealso>
    public class ParameterListBox : System.Windows.Forms.ListBox
    {
        private IArrayParameter<String> m_parameter = null;
        private RSAArray<String> m_value = null;
        private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
        private System.ComponentModel.Container components = null;


        /// <summary>
        /// Default constructor - initializes the component
        /// </summary>
        public ParameterListBox()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">Determines if we are disposing and not finalizing</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                m_notifyHelper.Dispose();

            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        /// <summary>
        /// Associaties a <see cref="IParameter" /> with this control
        /// </summary>
        public IArrayParameter<String> Parameter
        {
            set
            {
                m_parameter = value;
                m_notifyHelper.RemoveAll();
                // Fired once on Initialize so the list fills from the current value straight away.
                m_notifyHelper.Add(m_parameter, new EventHandler(OnParameterChanged), true);
                m_notifyHelper.Initialize();
            }
        }

        private void OnParameterChanged(object sender, EventArgs a)
        {
            m_value = m_parameter.GetValue();
            Items.Clear();
            // Clear runs before BeginUpdate, so that removal is not batched; the additions are.
            BeginUpdate();
            foreach (String v in m_value)
            {
                Items.Add(v);
            }
            EndUpdate();
            // Selects the first entry so a non-empty list always has a selection.
            if (Items.Count > 0)
                SetSelected(0, true);
        }


    }

}
