namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Interface for a status condition.  a status condition is an error, warning or message.
	/// An error generates an error message ( typically a dialog ) presented to the user
	/// The user is forced to close the error message, typically by acknowledging it. 
	/// A warning is more like information but it is brighter colored to let a user know 
	/// that they should pay attention to this message. Messages are less severe than
	/// warnings but are also platform specific.
	/// </summary>
	public interface IStatusCondition
	{
		string Message{get;}

		/// <summary>
		/// Used to order conditions by severity.
		/// </summary>
		int Priority{get;}

		SourceOfStatusCondition SourceOfCondition {get;}
		
		/// <summary>
		/// The measurement that owns this condition.
		/// </summary>
		string MeasurementIdentifier{get;}
		
		Identifier SourceIdentifier{get;}

		/// <summary>
		/// Extra error details.
		/// </summary>
		PIErrorInformation ErrorInformation{get;}

		// arbitrary grouping number
		int Group{get;}
	}
}
