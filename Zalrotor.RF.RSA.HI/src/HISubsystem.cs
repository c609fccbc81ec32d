using System;
using System.Windows.Forms;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// The human interface: once the settings are restored it takes down the splash screen and
	/// opens the main window on the system's UI thread; its startup completes when the window is
	/// shown, and closing the window shuts the system down.
	/// </summary>
	public class HISubsystem : IRSASubsystem
	{
		private IRSASystem system;
		private IFrontPanelDriver frontPanel;
		private AnalysisWindow window;
		private bool completed;
		private bool closed;

		public int CreationOrder
		{
			// After the restore of the saved settings, so the window shows the restored analysis.
			get { return 1100; }
		}

		public string Name
		{
			get { return "HI"; }
		}

		public bool StartupCompleted
		{
			get { return this.completed; }
		}

		public event EventHandler StartupCompletedChanged;

		/// <summary>
		/// The main window, once open.
		/// </summary>
		public static AnalysisWindow MainWindow { get; private set; }

		public bool Startup(IRSASystem system)
		{
			this.system = system;
			SplashScreen.Stop();
			this.frontPanel = new FrontPanelDriver();
			this.frontPanel.StartMonitor();
			this.window = new AnalysisWindow((ILancerSystem)system, this.frontPanel, new CloseWindowDelegate(this.OnWindowClosed));
			this.window.Shown += new EventHandler(this.OnWindowShown);
			MainWindow = this.window;
			this.window.Show();
			return true;
		}

		public bool Shutdown(IRSASystem system)
		{
			if (this.window != null && !this.closed && !this.window.IsDisposed)
			{
				this.window.Close();
			}
			MainWindow = null;
			this.frontPanel.StopMonitor();
			return true;
		}

		private void OnWindowShown(object sender, EventArgs e)
		{
			this.completed = true;
			if (this.StartupCompletedChanged != null)
			{
				this.StartupCompletedChanged(this, EventArgs.Empty);
			}
		}

		private void OnWindowClosed()
		{
			this.closed = true;
			if (!this.system.Shutdown.ShuttingDown)
			{
				this.system.Shutdown.ShutdownTheSystem();
			}
		}
	}
}
