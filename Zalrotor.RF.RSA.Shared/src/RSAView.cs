using System;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Shared
{
	public class RSAView : Form
	{
		#region Sub-Windows
		protected OptimizedIndicator optimizedIndicator;
		#endregion

		protected SelectedResultsTimeWindow ResultsTimeWindow;
		
		private IMeasurement measurement;
		private IRSASystem system;
		private string mvid;
		private bool locked = true;
        private System.ComponentModel.Container components;
		
		protected RSAView()
		{
			InitializeComponent();
		}
		
		public RSAView(IRSASystem system, IMeasurement measurement, int viewIdentifer)
		{
			this.system = system;
			this.MinimizeBox = false;
			this.measurement = measurement;
			this.mvid = MeasurementViewParser.MeasurementViewIdentifier(measurement.Type.MeasurementIdentifier, viewIdentifer);
			InitializeComponent();


			this.optimizedIndicator.Measurement = measurement;

			// Initialize these after the parameters have value
			if (this.ResultsTimeWindow == null)
			{
				this.ResultsTimeWindow = new SelectedResultsTimeWindow(system, measurement, this.mvid);
			}
		}
		
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if (this.ResultsTimeWindow != null)
				{
					this.ResultsTimeWindow.Dispose();
				}
				// The base property returns null; subclasses that return a panel have it disposed
				// with the view.
				if (MeasurementControlPanel != null)
				{
					this.MeasurementControlPanel.Dispose();
				}
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		private void InitializeComponent()
        {
            this.optimizedIndicator = new OptimizedIndicator();
            this.SuspendLayout();
            // 
            // optimizedIndicator
            // 
            this.optimizedIndicator.Location = new System.Drawing.Point(0, 0);
            this.optimizedIndicator.Name = "optimizedIndicator";
            this.optimizedIndicator.Size = new System.Drawing.Size(24, 24);
            this.optimizedIndicator.TabIndex = 0;
            // 
            // RSAView
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.Controls.Add(this.optimizedIndicator);
            this.Name = "RSAView";
            this.ResumeLayout(false);

		}

		public IResultsCollectionParameter GetResultsConsumedParameter(IMeasurement meas)
		{
			IResultsCollectionParameter consumed = null;
			if (meas != null && meas.Analysis != null && 
				meas.Analysis.SystemParameters != null && 
				meas.Analysis.SystemParameters.ResultsConsumedParameters != null &&
				meas.Analysis.SystemParameters.ResultsConsumedParameters.Length > meas.DataStreamIndex)
			{
				consumed = meas.Analysis.SystemParameters.ResultsConsumedParameters[meas.DataStreamIndex];
			}
			return consumed;
		}

		public void RequestClose()
		{
			// NOTE: Order is very important here
			//		 Remove the Measurement View prior to removing the measurement (if we have one)
			IAnalysisChainParameter chain = system.AnalysisChains.GetAnalysisChain(measurement.Analysis.ID);
			chain.RequestRemoveMeasurementView(MeasurementView, false);
		}
		
		#region Properties

		public IRSASystem RSASystem { get { return system; } }
		public string MeasurementView { get { return this.mvid; } }
		public virtual ControlPanel MeasurementControlPanel { get { return null; } }
		public virtual ITraceParametersCollection Traces { get { return null; } }
		public bool Locked
		{
			set
			{
				locked = value;
				this.FormBorderStyle = (locked) ? FormBorderStyle.FixedSingle : FormBorderStyle.Sizable;
			}
		}
		public IMeasurementViewInformation MeasurementInformation { get { return measurement.Type; } }


		#endregion Properties
		
		protected void ShowMeasurementControlPanel()
		{
			IAnalysisWindow window = this.MdiParent as IAnalysisWindow;
			if (window != null)
			{
				window.OpenMeasurementControlPanel();
			}
		}

		protected override void WndProc(ref Message m)
		{
			// The system-menu close is routed through RequestClose so the chain removes the view
			// first.
			if ((m.Msg == Zalrotor.RF.RSA.Shared.RSAMessage.WM_SYSCOMMAND) && (((Int32)m.WParam & 0xFFF0) == RSAMessage.SC_CLOSE))
			{
				RequestClose();
				return;
			}

			// Disable normal window movement.
			if (locked && (m.Msg == Zalrotor.RF.RSA.Shared.RSAMessage.WM_NCLBUTTONDOWN))
			{
				// While locked, a click on the caption is swallowed so the window cannot be
				// dragged.
				if (m.WParam.ToInt32() == RSAMessage.HTCAPTION)
				{
					// Cancel the message.
					return;
				}
			}

			base.WndProc (ref m);
			// Mono activates a view on the caption press swallowed above: the release (Mono gives it no
			// hit-test code) activates it, after the caption's buttons have acted.
			if (locked && m.Msg == RSAMessage.WM_NCLBUTTONUP)
			{
				this.Activate();
			}
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Under Mono the caption's close button closes the form without WM_SYSCOMMAND/SC_CLOSE:
			// while the chain still lists the view, that close is routed through RequestClose too,
			// and the window closes the view once the chain has removed it.
			if (e.CloseReason == CloseReason.UserClosing &&
				Array.IndexOf(system.AnalysisChains.GetAnalysisChain(measurement.Analysis.ID).MeasurementViews, mvid) >= 0)
			{
				e.Cancel = true;
				RequestClose();
			}
			base.OnFormClosing(e);
		}
	}
}
