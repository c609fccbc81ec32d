using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// A result that represents a Pass Fail
	/// </summary>
	public interface IPassFailResult : IResult
	{
		/// <summary>
		/// Value is read-only here; the SetValue overloads are the only way to change it, and they
		/// also record the time span.
		/// </summary>
		PassFail Value{get;}
		SetVal SetValue(PassFail val, AcquisitionTimeSpan timeSpan); 
		/// <summary>
		/// fullResults marks whether the value comes from a complete result set.
		/// </summary>
		SetVal SetValue(PassFail val, AcquisitionTimeSpan timeSpan, bool fullResults);

		string[] ToStrings();

		event EventHandler ValueChanged;
	};
}
