/*
 * Shows the strings of an array parameter as combo box choices and keeps the selected index in
 * step with a numeric parameter, both ways. When the array changes, the items are replaced and the
 * first one is selected. When the numeric value changes, it is rounded and applied only if it is a
 * valid item index. Any change in selection, whether made by the user or through code, is written
 * back to the numeric parameter. Each parameter has its own notify helper, so replacing one
 * parameter leaves the other's subscription in place.
 */
using System;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Summary description for ParameterComboBox.
	/// </summary>
	public class ParameterComboBox : ComboBox
	{
		IArrayParameter<string>	m_arrayParameter;
		INumericParameter		m_selectionParameter;

		/// <summary>
		/// The last array value read; the items are filled from it.
		/// </summary>
		RSAArray<string>		m_value;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		IsdbNotifyHelper		m_notifyHelper	 = new IsdbNotifyHelper();
		IsdbNotifyHelper		m_selectionHelper = new IsdbNotifyHelper();

		#region initialization and disposal
		public ParameterComboBox()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}

				m_notifyHelper.Dispose();
				m_selectionHelper.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#region member contract

		public IArrayParameter<string> ArrayParameter 
		{
			set 
			{
				m_arrayParameter = value;
				// Handlers from an earlier parameter are removed first, so that only the new
				// parameter drives the items.
				m_notifyHelper.RemoveAll();
				m_notifyHelper.Add(m_arrayParameter, 
					new EventHandler (this.OnArrayParameterChanged) , true );
				m_notifyHelper.Initialize();
			}
		}

		public INumericParameter SelectionParameter 
		{
			set 
			{
				m_selectionParameter = value;
				// This helper is cleared separately, so replacing the selection parameter leaves
				// the array subscription as it is.
				m_selectionHelper.RemoveAll();
				m_selectionHelper.Add(m_selectionParameter, 
					new EventHandler (this.OnSelectionParameterChanged) , true );
				m_selectionHelper.Initialize();
			}
		}

		#endregion

		#region local event handlers

		private void OnArrayParameterChanged(object sender, EventArgs a)
		{
			// update the displayed choices
			m_value = m_arrayParameter.GetValue();
			// The items are cleared before BeginUpdate, and the batched adds that follow are shown
			// once at EndUpdate.
			Items.Clear();
			BeginUpdate();
			foreach (string s in m_value)
			{
				Items.Add(s);
			}
			EndUpdate();

			// select one of them
			if (Items.Count > 0) 
			{
				// Selecting index 0 goes through OnSelectedIndexChanged, so the selection
				// parameter is set to 0 as well. An empty array leaves the selection unchanged.
				SelectedIndex = 0;
			}
		}

		private void OnSelectionParameterChanged(object sender, EventArgs e)
		{
			// The value is rounded to the nearest integer. A value that is negative or not below
			// Items.Count is ignored, so an index of 3 with 3 items is not applied.
			int selection = RSAMath.RoundInt(m_selectionParameter.Value);
			if ( (selection >= 0) && (selection < Items.Count) )
			{
				this.SelectedIndex = selection;
			}
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			if (m_selectionParameter != null)
			{
				// SelectedIndex is written as a double, and -1 is written when nothing is
				// selected.
				m_selectionParameter.Value = (double)SelectedIndex;
			}
		}

		#endregion

		#region Windows.Forms Designer generated code

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
