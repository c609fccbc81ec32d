/*
 * Holds a signal path's algorithm and measurement bandwidth and converts between reference level
 * in dBm and vertical scale in peak volts. The conversion uses a 50 Ω load and peak = √2 × RMS.
 * One direction divides by the parent source's vertical scale margin and the other multiplies by
 * it, so the two are inverses for the same margin.
 */
using System;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
	public class RFSignalPath : IRFInputSourceSignalPathInternal
	{
		public RFSignalPath(IAcqSource parent)
		{
			this.parent = parent;
		}

		#region IRFInputSourceSignalPath members
		public Sources.SignalPathAlgorithm SignalPathAlgorithm
		{
			get { return algorithm; }
			set { algorithm = value; }
		}
		public double MeasurementBandwidth
		{
			get { return bw; }
			set { bw = value; }
		}
		#endregion IRFInputSourceSignalPath members

		#region IRFInputSourceSignalPathInternal members
		public virtual string Type
		{
			get { return "Default"; }
		}

		public double MaximumRealtimeSpan
		{
			get { return parent.AcqControl.Bandwidth; }
		}

		public double GetVerticalScale(double referenceLevel)
		{
			// 0 dBm is 1 mW, about 0.224 V RMS or 0.316 V peak, which is then divided by the
			// margin.
			return Get_peakVoltage(referenceLevel) / ParentSource.AcqControl.GetVerticalScaleMargin();
		}

		public double GetReferenceLevel(double verticalScale)
		{
			return Get_dBm(verticalScale * ParentSource.AcqControl.GetVerticalScaleMargin());
		}
		#endregion IRFInputSourceSignalPathInternal members

		protected IAcqSource ParentSource
		{
			get { return parent; }
		}

		protected double Get_dBm(double peakVoltage)
		{
			// Convert from peak voltage into dBm
			double rmsValue = peakVoltage / System.Math.Sqrt(2);
			return 10.0 * System.Math.Log10((rmsValue * rmsValue) / 50.0) + 30.0;
		}

		/// <summary>Given dBm, return peak volts</summary>
		protected double Get_peakVoltage(double dBm)
		{
			double powerW = System.Math.Pow(10.0, (dBm - 30) / 10);
			double rmsVoltage = System.Math.Sqrt(powerW * 50.0);
			return rmsVoltage * System.Math.Sqrt(2);
		}


		#region Member data
		IAcqSource parent;
		Sources.SignalPathAlgorithm algorithm;
		double bw;
		#endregion Member data
	}
}
