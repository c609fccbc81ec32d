/*
 * A single frequency and gain pair. CompareTo looks at Frequency alone, so sorting gives ascending
 * frequency, and entries with equal frequencies compare as equal whatever their gain.
 */
using System;

namespace Zalrotor.RF.Lancer
{
	[Serializable]
	public class CorrectionTableElement : IComparable<CorrectionTableElement>
	{
		public double Frequency;
		public double Gain;

		public CorrectionTableElement(double freq, double ampl)
		{
			Frequency = freq;
			Gain = ampl;
		}

		#region IComparable Members
		public int CompareTo(CorrectionTableElement other)
		{
			if (this.Frequency < other.Frequency)
			{
				return -1;
			}
			else if (this.Frequency > other.Frequency)
			{
				return 1;
			}
			return 0;
		}
		#endregion
	}
}
