using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// A single result of an analysis
	/// </summary>
	public interface IResult : IDisposed2
	{
		/// <summary>
		/// The source and units used when the result is tested against a limit.
		/// </summary>
		ResultLimitInformation ResultInformation{get;} // Something ("source") with "units" that can be limit tested
		AcquisitionTimeSpan TimeSpan{get;} // Identifies start/end of result in terms of records, time
		ResultStatus Status{get;}
		/// <summary>
		/// Goes up only when a new value is set, not when the existing value is validated again, so
		/// comparing counts shows whether a result is new.
		/// </summary>
		ulong NewValueCount{get;} // Used to test new results as opposed to values just being revalidated

		// Set this to invalid
		void Invalidate();
	
		event EventHandler TimeSpanChanged;
		event EventHandler StatusChanged;
	};

}
