using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// A collection of RecordSets. 
	/// </summary>
	public interface IRecordSetCollection:IDisposable
	{
		// Note: The records in a record set may be composed of more than one acquisition / data type.

		int NumRecordSets{get;}
		/// <summary>
		/// FirstRecordSet and LastRecordSet give the range of numbers that GetRecordSet accepts.
		/// </summary>
		int FirstRecordSet{get;}
		int LastRecordSet{get;} 

		/// <summary>
		/// Looks a set up by its record set number.
		/// </summary>
		IRecordSet GetRecordSet(int recordSetNumber); // Returns a record set given a record set number
	
		/// <summary>
		/// Gets record set id for an acquisition and frame
		/// </summary>
		int GetRecordSetId(int acquisitionId, int fastFrameRecordId, 
			WhichRecordSetId which);

		/// <summary>
		/// Get information about a record set given its ID.  Each record set is identified by dwell number
		/// or fast frame record id.  First and last record set identify all record sets in an acquisition
		/// </summary>
		/// <param name="recordSetId">input of method.  Record set ID to get information about</param>
		/// <param name="acquisitionId">out: acquisition of the record set</param>
		/// <param name="fastFrameRecordId">out: fast frame record id of the record set</param>
		/// <param name="firstRecordSetId">out: record set id of the first record set in the acquisition</param>
		/// <param name="lastRecordSetId">out: record set id of the last record set in the acquisition</param>
		void GetRecordSetInformation(int recordSetId, out int numberFastFrames, out int acquisitionId, 
			out int fastFrameRecordId, out int firstRecordSetId, out int lastRecordSetId);
		int NumberAcquisitions{get;}
		int NumberFastFrames{get;}
		/// <summary>
		/// The newest record set in the collection.
		/// </summary>
		IRecordSet GetLatestRecordSet();

		// Maintain storage ( point to nothing ). Not to be called by apps 
		void Clear();
	}
}
