/*
 * Records one spur as a frequency and an absolute amplitude in dBm.
 */
using System;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
	[Serializable]
	public class Spur
	{
		public double Frequency;
		public double AbsoluteAmplitudeDbm;

	}
}
