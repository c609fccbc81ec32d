// Stands in for the instrument's front-panel device (keys, knob and LEDs): this machine has none.
// The LEDs only keep the state they are given and no panel message is ever dispatched.
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Plain stand-in of the front-panel driver.
	/// </summary>
	public class FrontPanelDriver : IFrontPanelDriver
	{
		private MessageDispatchDelegate dispatcher;

		public void StartMonitor()
		{
		}

		public void StopMonitor()
		{
		}

		public bool AcquireLED { get; set; }
		public bool AnalysisLED { get; set; }
		public bool DisplaysLED { get; set; }
		public bool RunLED { get; set; }
		public bool SettingsLED { get; set; }
		public bool TouchLED { get; set; }
		public bool TriggerLED { get; set; }

		public MessageDispatchDelegate MessageDispatcher
		{
			set { this.dispatcher = value; }
		}
	}
}
