/*
 * Event data recording whether an acquisition source stop was requested internally.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
	[Serializable]
	public class AcquisitionSourceStopEventArgs : System.EventArgs
	{
		public bool InternallyRequestedStop;

		public AcquisitionSourceStopEventArgs(bool internallyRequested)
		{
			InternallyRequestedStop = internallyRequested;
		}
	}
}
