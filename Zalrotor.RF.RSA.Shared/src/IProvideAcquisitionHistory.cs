namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// OPerations & parameters that allow targeting to acquired records 
	/// </summary>
	/// <remarks>
	/// Each record acquired by the system is assigned an ID. These IDs are unique 
	/// and increase by one for each acquired record. The formula for the record ID is 
	/// ( acquisition id * 100,000) + frame Id
	/// Acquisition Id is shared between records in a fast frame. That means the frameId is
	/// increased every time a record is acuquired. Frame Id starts at 0 for each acquisition id
	/// </remarks>
	public interface IProvideAcquisitionHistory
	{
		// Parameters 
		// True if the history mode is enabled
		IBooleanParameter Enabled{get;}

		// The Newest ( most recent) acquisition 
		INumericParameter LatestAcquisitionID{get;}
		// The Oldest ( earliest) available acquisition number
		INumericParameter OldestAcquisitionID{get;} 
		// The Newest ( most recent) frame ID 
		INumericParameter LatestFrameID{get;}
		// The Oldest ( earliest) frame ID 
		INumericParameter OldestFrameId{get;}
		// The number of distinct acquisitions currently contained in the history
		INumericParameter NumberAcquisitions{get;}
		// The number of total frames currently contained in history
		INumericParameter NumberFastFramesPerAcquisition{get;}
		// True if the current record is a fast frame
		IBooleanParameter FastFrameEnabled {get;}

		/// <summary>
		/// gets information about an acquisition from a record set id 
		/// </summary>
		/// <param name="recordSetId">record set id of a record in the acuqisition that is of 
		/// interest</param>
		/// <param name="numberFastFrames">number of frames in the acquisition where recordSetId is</param>
		/// <param name="firstRecordSetId">record set id of the first frame in the acquisition of recordSetId</param>
		/// <param name="lastRecordSetId">record set id of the last frame in the acquisition of recordSetId</param>
		/// <param name="fastFrameRecordId">fast frame record id of the input record ( id of this record within acquisition)</param>
		/// <param name="acquisitionId">acquisition Id of the input record</param>
		void GetAcquisitionInformation(int recordSetId, out int numberFastFrames, out int firstRecordSetId, 
			out int lastRecordSetId, out int fastFrameRecordId, out int acquisitionId);

		/// <summary>
		/// Gets record set id for an acquisition and frame
		/// </summary>
		/// <param name="acquisitionId">acquisition id</param>
		/// <param name="fastFrameRecordId">frame within acquisition to get record set id for</param> 
		/// <param name="which">The type of data  Records of interest are : Spectrum, IQ, Demodulation</param>
		/// <returns>the record set id corresponding to acuqisition and frame ( and data type of interest)</returns>
		int GetRecordSetId(int acquisitionId, int fastFrameRecordId, WhichRecordSetId which);

		/// <summary>
		/// The timestamp is looked up by acquisition and frame, not by record set id.
		/// </summary>
		TimeStamp GetTimestamp(int acquisitionId, int fastFrameRecordId);

		/// <summary>
		/// Holds the acquisition settings for the records kept in the history.
		/// </summary>
		IArrayParameter<Setting> AcqSettingsInfo{get;}

		/// <summary>
		/// Clear empties the stored history; Refresh reloads the ID and count parameters.
		/// </summary>
		void Clear();

		void Refresh();
	};
}
