using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// This control is used to indicate that a measurement is optimized.  
	/// </summary>
	public class OptimizedIndicator : UserControl
	{
		private System.Windows.Forms.Label labelOptimized;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Ctor.  
		/// </summary>
		public OptimizedIndicator()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up resources.  
		/// </summary>
		/// <param name="disposing">Dispose of resources.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				// m_notifyHelper is always created by its field initializer, so it is disposed
				// here without a null check.
				m_notifyHelper.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(OptimizedIndicator));
			this.labelOptimized = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// labelOptimized
			// 
			this.labelOptimized.BackColor = System.Drawing.Color.Transparent;
			this.labelOptimized.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelOptimized.Image = ((System.Drawing.Image)(resources.GetObject("labelOptimized.Image")));
			this.labelOptimized.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelOptimized.Location = new System.Drawing.Point(0, 0);
			this.labelOptimized.Name = "labelOptimized";
			this.labelOptimized.Size = new System.Drawing.Size(80, 24);
			this.labelOptimized.TabIndex = 0;
			// 
			// OptimizedIndicator
			// 
			this.Controls.Add(this.labelOptimized);
			this.Name = "OptimizedIndicator";
			this.Size = new System.Drawing.Size(80, 24);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Set the IMeasurement to indicate when it is optimized.  
		/// </summary>
		public IMeasurement Measurement
		{
			set
			{
				m_measurement = value;
				Initialize();
			}
		}

		#region PRIVATE

		/// <summary>
		/// Initialize the control.  
		/// </summary>
		private void Initialize()
		{
			// Subscribes each non-null measurement the first time it is assigned.
			if (m_measurement != null && m_measurement != m_subscribed)
			{
				m_optimizedHandler = new VoidDelegate(OptimizedChangedHandler);
				m_notifyHelper.Add(m_measurement, "OptimizedChanged", new EventHandler(OnOptimizedChanged), false);
				// Sets the label's visibility at once so it matches the current state before any
				// change event arrives.
				OptimizedChangedHandler();
				m_initialized = true;
				m_subscribed = m_measurement;
			}
		}

		/// <summary>
		/// Event indicating that measurement is optimized.  
		/// </summary>
		/// <param name="sender">The measurement.</param>
		/// <param name="e">Event args.</param>
		private void OnOptimizedChanged(object sender, EventArgs e)
		{
			// The event may be raised on another thread, so the update is posted to the control's
			// thread rather than run here.
			try
			{
				// Marshall to main thread.  
				BeginInvoke(m_optimizedHandler);
			}
			catch
			{
				// Control was disposed.  The delegate is invalid in this case.  
			}
		}

		/// <summary>
		/// Handle the optimized changed event.  
		/// </summary>
		private void OptimizedChangedHandler()
		{
			// m_disposed is never set in the shown code, so this check passes for any non-null
			// measurement.
			if (m_measurement != null && !m_disposed)
			{
				labelOptimized.Visible = m_measurement.Optimized;
			}
		}

		#endregion PRIVATE

		#region DATA
		private delegate void VoidDelegate();
		private VoidDelegate m_optimizedHandler = null;
		private IMeasurement m_measurement = null;
		private bool m_initialized = false;
		private IMeasurement m_subscribed = null;
		private bool m_disposed = false;
		private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
		#endregion
	}
}
