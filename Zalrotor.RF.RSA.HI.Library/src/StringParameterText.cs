using System;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// A WindowsForms.TextBox that binds to a StringParameter.Entry.
	/// </summary>
	public class StringParameterText : TextBox
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="StringParameterText"/> class.
		/// </summary>
		public StringParameterText()
		{
			InitializeComponent();

			// Text is committed to the parameter on focus loss and on Return, not on each
			// keystroke.
			this.Leave += new EventHandler(textBox_Leave);
			this.KeyUp += new KeyEventHandler(textBox_KeyUp);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}

                this.m_notifyHelper.Dispose();
			}
			base.Dispose(disposing );
		}
        
        #region Component Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		/// <summary>
        /// Sets the <see cref="IStringParameter"/> that you want to bind to
        /// </summary>
		public IStringParameter Parameter
		{
			set
			{
				m_parameter = value;
                // Only one parameter is bound at a time, so the previous one no longer updates
                // this box.
                this.m_notifyHelper.RemoveAll();
                this.m_notifyHelper.Add(m_parameter, new EventHandler(OnParameterChanged), true);
                this.m_notifyHelper.Initialize();
			}
		}

        private void OnParameterChanged(object sender, EventArgs a)
        {
            // The box shows the parameter's ToString form, not its raw Value.
            this.Text = this.m_parameter.ToString();
        }

		private void textBox_Leave(object sender, System.EventArgs e)
		{
		    if (m_parameter == null)
		    {
                return;
		    }

            try
            {
                m_parameter.Value = this.Text;
            }
            catch (Exception)
            {
                // Text that the parameter rejects with an exception resets the parameter to its
                // default value.
                m_parameter.Value = m_parameter.DefaultValue;
            }
		}

		private void textBox_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
		    if (m_parameter != null)
		    {
                if (e.KeyCode == Keys.Return)
                {
                    // Marked handled so the Return key is not processed further by the text box.
                    e.Handled = true;
					try
					{
						m_parameter.Value = this.Text;
					}
					catch (Exception)
					{
						m_parameter.Value = m_parameter.DefaultValue;
					}
                }
		    }
		}

		private IContainer components;

        private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
        
        private IStringParameter m_parameter;
    }
}
