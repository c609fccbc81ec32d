using System;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// A WindowsForms.CheckBox that binds to an ContinousParameter.NumericParameter by
	/// setting and displaying the Auto property.
	/// </summary>
	public class NumericParameterAutoCheckBox : CheckBox
	{
		#region Private Members

		private IContainer components = null;

		// When OnParameterAutoChanged is invoked, the class is going to change
		// the state of its own gui.
		// If in this function the class would change the Auto property of the
		// INumericParameter interface pointer, this would cause an infinite loop.
		// In order to go around this problem, this variable must be checked
		// everytime the above function gets invoked.

		/// <summary>
		/// Indicates if the checkbox is currently in the OnParameterAutoChanged method.
		/// </summary>
		private bool inOnParameterChanged = false;

		// Member variables

		private INumericParameter m_parameter = null;

		private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
		#endregion

		#region Public Methods
        /// <summary>
        /// Initializes a new instance of the <see cref="NumericParameterAutoCheckBox"/> class.
        /// </summary>
		public NumericParameterAutoCheckBox()
		{
			InitializeComponent();

			this.CheckedChanged += new EventHandler(NumericParameterAutoCheckBox_CheckedChanged);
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
				// The helper is created with the control, so it is disposed here whether or not a
				// parameter was ever bound.
				m_notifyHelper.Dispose();
			}
			base.Dispose(disposing );
		}
		#endregion

		#region Private Methods
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

        /// <summary>
        /// Sets the <see cref="INumericParameter"/> that you want to bind to.
        /// </summary>
        /// <value>The <see cref="INumericParameter"/>.</value>
		public INumericParameter Parameter
		{
			set
			{
				m_notifyHelper.RemoveAll();
				m_parameter = value;
				m_notifyHelper.Add(m_parameter, "AutoChanged", new EventHandler(OnParameterAutoChanged), true );
				m_notifyHelper.Initialize();
			}
		}

		private void OnParameterAutoChanged(object sender, EventArgs a)
		{
			this.inOnParameterChanged = true;

			// With no parameter bound, the box keeps its current state.
			if (m_parameter != null)
			{
				this.Checked = m_parameter.Auto;
			}

			this.inOnParameterChanged = false;
		}

		private void NumericParameterAutoCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			if ((m_parameter != null) && (!this.inOnParameterChanged))
			{
				// If the parameter rejects the new Auto state, the box is reset to the parameter's
				// actual state. That assignment raises CheckedChanged again, which sends the
				// parameter's own value back to SetAuto.
				if (m_parameter.SetAuto(this.Checked) != SetVal.OK)
				{
					this.Checked = this.m_parameter.Auto;
				}
			}
		}
		#endregion

	}
}
