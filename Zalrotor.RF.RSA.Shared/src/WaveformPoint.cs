namespace Zalrotor.RF.RSA.Shared
{
	using System;
	

	/// <summary>
	/// Represents a point on a waveform graph.
	/// </summary>
	[Serializable]
	public struct WaveformPoint
	{
		/// <summary>
		/// Sentinel whose x, yMaximum and yMinimum all hold InvalidValue; it is assigned in the
		/// static constructor, so its IsValid is false unless InvalidValue is NaN or infinite.
		/// </summary>
		public static WaveformPoint Invalid;

		/// <summary>
		/// The X coordinate or horizontal position of this point on the graph.
		/// </summary>
		public double x;
		/// <summary>
		/// Y1 coordinate or vertical position of this point on the graph.
		/// </summary>
		public float yMaximum;
		/// <summary>
		/// Y2 coordinate or vertical position of this point on the graph.
		/// </summary>
		public float yMinimum;

		/// <summary>
		/// If the curve has contiguous points, this is where it ends. This bool
		/// is valid as long as LowLevelProcessing::ProcessPartialSpectrumTrace is
		/// first called with bIsContiguous false (trace complete first), then
		/// called with bIsContiguous true (only contiguous from now)
		/// </summary>
		public bool LastOfContiguous;

		/// <summary>
		/// Static and not readonly, so a reassignment changes what IsValid rejects, but does not
		/// change the already built Invalid sentinels.
		/// </summary>
		static public float InvalidValue = Constants.InvalidValue;

		static WaveformPoint()
		{
			// Uses the single value constructor, so x also receives InvalidValue, widened to
			// double.
			Invalid = new WaveformPoint( InvalidValue );
		}

		public WaveformPoint(double x, float yMax, float yMin)
		{
			this.x = x;
			yMaximum = yMax;
			yMinimum = yMin;
			LastOfContiguous = false;
		}

		/// <summary>
		/// Fills x and both y values with the same value; this is used for the Invalid sentinel.
		/// </summary>
		public WaveformPoint(float val)
		{
			x = val;
			yMaximum = yMinimum = val;
			LastOfContiguous = false;
		}

		/// <summary>
		/// Only yMaximum is compared with InvalidValue, so a point whose yMinimum alone equals it
		/// still counts as valid. NaN and infinity are rejected in either y value.
		/// </summary>
		public bool IsValid
		{
			get
			{
				return (yMaximum != InvalidValue) && !float.IsNaN(yMaximum) &&
					   !float.IsNaN(yMinimum) && !float.IsInfinity(yMaximum) &&
					   !float.IsInfinity(yMinimum);
			}
		}
	}

	/// <summary>
	/// Represents a value (y-coordinate) of a waveform. Typically a waveform
	/// consists of an array of WaveformValues. The corresponding x coordinates
	/// are typically determined from span and the index of the array.
	/// </summary>
	[Serializable]
	public struct WaveformValue
	{
		public static WaveformValue Invalid;

		/// <summary>
		/// Y1 coordinate or vertical position of this point on the graph.
		/// </summary>
		public float yMaximum;
		/// <summary>
		/// Y2 coordinate or vertical position of this point on the graph.
		/// </summary>
		public float yMinimum;

		/// <summary>
		/// Copies WaveformPoint.InvalidValue when this type is initialized; later changes to either
		/// field are not mirrored in the other.
		/// </summary>
		public static float InvalidValue = WaveformPoint.InvalidValue;

		static WaveformValue()
		{
			Invalid = new WaveformValue( InvalidValue );
		}

		public WaveformValue(float yMax, float yMin)
		{
			yMaximum = yMax;
			yMinimum = yMin;
		}

		public WaveformValue(float val)
		{
			yMaximum = yMinimum = val;
		}

		/// <summary>
		/// Drops x and LastOfContiguous; only the two y values are carried over.
		/// </summary>
		public WaveformValue(WaveformPoint pt)
		{
			yMaximum = pt.yMaximum;
			yMinimum = pt.yMinimum;
		}
	}
}
