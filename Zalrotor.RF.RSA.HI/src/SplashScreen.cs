using System.Threading;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Shows the splash form on a thread of its own while the application starts.
	/// </summary>
	public static class SplashScreen
	{
		private static SplashControl control;
		private static SplashForm form;
		private static ManualResetEvent shown = new ManualResetEvent(false);
		private static Thread thread;

		public static void Start()
		{
			if (control != null)
			{
				return;
			}
			control = new SplashControl();
			shown.Reset();
			thread = new Thread(Run);
			thread.Name = "Splash";
			thread.IsBackground = true;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			shown.WaitOne();
		}

		public static void Stop()
		{
			// The form's timer sees Dismissed and closes the form on its own thread. The caller, which
			// makes the main window next, waits till that thread has ended: libgdiplus breaks when two
			// threads make or draw fonts at once.
			if (control != null)
			{
				control.Dismissed = true;
				control = null;
				form = null;
				thread.Join();
			}
		}

		public static void SetDemoMessage(string message)
		{
			SplashForm f = form;
			if (f != null)
			{
				f.SetDemoUnitMessage(message);
			}
		}

		private static void Run()
		{
			form = new SplashForm(control);
			// The handle is made before Start returns, so SetDemoMessage can Invoke onto this thread.
			System.IntPtr handle = form.Handle;
			shown.Set();
			Application.Run(form);
		}
	}
}
