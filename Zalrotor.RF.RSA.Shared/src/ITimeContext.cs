using System;
	
namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Interface to a Time Context. An object placed in a source that forces grouping of
	/// records into a "do with what you wish" bundle.
	/// Defines the fundimental interface of an time context. All time contexts will contain the
	/// ability to create a user interface object that when attached to the time context source active area
	/// that object will be able to access to labels, acceptance or rejection, and much more. So, when 
	/// trying to differentiate between Object A and Object B as far as Polymorphism, the two objects must
	/// be contained in a list of objects having the same interface.
	/// </summary>
	/// <remarks>
	/// The philosiphy behind this interface / services is: 
	/// 1] Analysis and or Source is derived from contains a bin ID. 
	/// 2] Everytime records are completed, the analysis completes processing on this record then send it
	/// 		( as opposed to waiting for other data records to complete) along with the bin ID of the object.
	///		  n.b. This is because the time context knows its sequence of operations, not the analysis.
	///	3] The Time Context decides if it wants to discard the record, process it througout, or use it to 
	///		 release a wait from an asynchronous call or execute a call back in a new thread.
	///	4] Lastly, this record ( as specified by three records sets, start (object), actual completion, end (object) is sent to the data 
	///		 processor.
	///	  n.b. the two objects here can be the same, neither, or one or the other. 
	/// 
	/// 5] Once the record is acknowlede for use ( at this point three some other time, maybe never,
	/// 	or may ) the release timecontextid, irregardless, this bin is free. Currently one bin is emptied once any records are received at a 
	///     particular analysis.
	/// 	
	/// </remarks>
	public interface ITimeContext
	{
		/// <summary>
		/// The id passed to GetTimeContext to look this context up.
		/// </summary>
		int ContextId{get;}
	};

}
