/*
 * Shows a dialog that lists the wireless standards parameter. On OK it presets the analysis to the
 * selected standard and closes. Cancel only closes the dialog, and the hidden Test button asks the
 * parameters to test the standard file.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	public class StandardSettingsForm : System.Windows.Forms.Form
	{

		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private ParameterListBox listBox1;
		private System.Windows.Forms.Button buttonTest;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public StandardSettingsForm()
		{
			//
			// Required for Windows Form Designer support
			//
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
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.listBox1 = new ParameterListBox();
			this.buttonTest = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(72, 192);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(80, 31);
			this.buttonOK.TabIndex = 0;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Location = new System.Drawing.Point(168, 192);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(80, 31);
			this.buttonCancel.TabIndex = 1;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// listBox1
			// 
			this.listBox1.Location = new System.Drawing.Point(72, 16);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new System.Drawing.Size(176, 147);
			this.listBox1.TabIndex = 2;
			// 
			// buttonTest
			// 
			this.buttonTest.Location = new System.Drawing.Point(272, 192);
			this.buttonTest.Name = "buttonTest";
			this.buttonTest.Size = new System.Drawing.Size(40, 23);
			this.buttonTest.TabIndex = 3;
			this.buttonTest.Text = "Test";
			this.buttonTest.Visible = false;
			this.buttonTest.Click += new System.EventHandler(this.buttonTest_Click);
			// 
			// StandardSettingsForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(320, 251);
			this.ControlBox = false;
			this.Controls.Add(this.buttonTest);
			this.Controls.Add(this.listBox1);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Name = "StandardSettingsForm";
			this.Text = "Select Standard";
			this.ResumeLayout(false);

		}
		#endregion

        IGPDigitalDemodParameters m_parameters;
		/// <summary>
		/// Set this before OK or Test is clicked, because both handlers use m_parameters without a
		/// null check. A null value leaves the list unbound.
		/// </summary>
		public IGPDigitalDemodParameters Parameters
		{
			set
			{
				m_parameters = value;
				if (m_parameters != null)
				{
					listBox1.Parameter = m_parameters.WirelessStandards;
				}
			}
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// If nothing is selected, or the selection isn't a string, OK does nothing and the
			// dialog stays open.
			string standard = this.listBox1.SelectedItem as string;
			if (standard != null)
			{
				this.m_parameters.PresetWirelessStandard(standard);
				this.Close();
			}
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void buttonTest_Click(object sender, System.EventArgs e)
		{
			this.m_parameters.TestWirelessStandardFile();
		}
	}
}
