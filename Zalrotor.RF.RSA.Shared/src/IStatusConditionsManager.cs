namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// The status condition manager allows one to store the source of each error condition
	/// so that they all may be removed at once.  In otherwords from the context of two
	/// measurements one may insert three status conditions of the same error, and all of
	/// a measurement's should be removed without forcing the other measurement to delete
	/// it's.  This class provides that type of service to the measurements and other windows.
	/// It also does the heavy lifting of actually adding the actual error for the analysis
	/// to the shared error collection and forwards on a filtered message.
	/// </summary>
	public interface IStatusConditionsManager
	{	
		/// <summary>
		/// Id of the analysis this manager serves.
		/// </summary>
		Identifier AnalysisID{get;}
		// Get the status conditions interfaces to pass to a specific class
		// so that they can have their condition's collected into a certain state
		// These will all eventually be forwarded onto the StatusConditionInformationChanged delegate
		// where the true state conditions will be local to the window
		IStatusConditions GetInterfaceForSourceConditions(Identifier dataSourceId);
		IStatusConditions GetInterfaceForMeasurementConditions(string measurementId);
		IStatusConditions GetInterfaceForDataConditions(string measurementId);
		/// <summary>
		/// Gives the filtered set of conditions passed on to the window.
		/// </summary>
		IFilteredStatusConditions GetFilteredConditionsInterface();

		/// <summary>
		/// Set while the source is acquiring more than once.
		/// </summary>
		bool SourceMultipleAcquisitions {set;}
		/// <summary>
		/// forceRemoval decides whether the conditions kept up during multiple acquisitions are
		/// removed.
		/// </summary>
		void SourceMultipleAcquisitionsEnd(bool forceRemoval);
		
		/// <summary>
		/// Links a measurement to a source so its source conditions are grouped with it.
		/// </summary>
		void AddSourceForMeasurement(string measurementId, Identifier dataSourceId);
		void RemoveSourceForMeasurement(string measurementId, Identifier dataSourceId);

		/// <summary>
		/// Raised when the filtered conditions change.
		/// </summary>
		event StatusConditionDelegate StatusConditionChanged;
	}
}
