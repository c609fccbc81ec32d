namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Singleton providing acquistion (the base interface ). Implementers of this interface
	/// may run acquisiton data through various external processes including the system acquisition subsystem and third-party acquistion
	/// methods ( DB command or even file replay ) 
	/// </summary>
	public interface ISource
	{
		/// <summary>
		/// True while the source is acquiring.
		/// </summary>
		bool Running{get;} // Is running now?

		// Registers an analysis with a source.
		// It returns an event object that it uses to signal the analysis
		ISourceEvents Register(IAnalysisInternal analysis);
		
		// Removes an analysis event object
		void UnRegister(Identifier ID);

		// Requests access to the analysis. If the analysis is allowed to go ahead (doesn't collide with other measurments)
		// the source will cause the analysis to begin.
		bool Run(Identifier ID, bool resume);

		// Requests a stop from the analysis. If the analysis can stop ( is active and wants to ) the source will stop the analysis.
		bool Stop(Identifier analysisId, bool abort, bool required);

		// Returns the set of dataObjects. This is the set of objects containing the existing 
		// analysis settings and datas.
		IRecordSetCollection GetDataSetObject();

		// Returns the settings object for the analysis. This is the active set of settings for this source. The source passes a copy back to
		// the analysis the settings to use.
		ISourceSettings GetSourceSettingsObject(Identifier ID);

		/// <summary>
		/// Returns the same events object that Register gave this analysis.
		/// </summary>
		ISourceEvents GetSourceEventsObject(Identifier ID);

		// Allows the measurement to announce that it is finished with the data it took out of the data structure. 
		// The source can then release/reuse this storage immediately.
		// The parameter identifies the set from GetDataParameters()
		void FinishedWithData(Identifier ID, int recordSetId);

		// When an analysis needs data, it asks the source for a record set. This method is called by the analysis to begin data acquisition writes.
		void BeginRecordSet(Identifier ID, string measurementId, int recordSetSize);

		// When an analysis needs to complete acquisiton of data, it calls this method to signal the source that the record set represented by the
		/// RecordSetNumber parameter is complete
		void EndRecordSet(Identifier ID, int recordSetNumber);
	};
}
