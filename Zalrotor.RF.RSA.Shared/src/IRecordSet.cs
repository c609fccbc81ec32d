using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// A set of records aggregated typically representing one acquisition 
	/// </summary>
	public interface IRecordSet:IDisposable
	{
		// Note: The records in a record set may be composed of more than one acquisition / data type.
		// NOTE: All records in a record set have the same size.
		// THIS MEANS THAT IT IS IMPOSSIBLE TO HAVE SEPARATE RECORD SETS WITH TWO DIFFERENT SIZED RECORDS
		// IN THE SAME RECORD SET. SO IF THIS IS WHAT YOU WANT YOU EITHER NEED TO COMBINE THE RECORD INTO
		// ONE RECORD SET OR REWORK THIS CLASS.
		
		// Properties 

		// Size of the all records in this recordset
		int Size{get;}
		/// <summary>
		/// Upper limit on the recordNumber passed to GetRecord.
		/// </summary>
		int NumRecords{get;}
		/// <summary>
		/// The id of the measurement that started the set in BeginRecordSet.
		/// </summary>
		string MeasurementId{get;}

		/// <summary>
		/// Operations 
		/// </summary>
		/// <param name="recordNumber">the number of the record within the record set </param>
		/// <returns>IRecord with the given number or null if no such record exists</returns>
		IRecord GetRecord(int recordNumber);

        // NOTE: On the surface it seems that this does the same thing.   However it is
        // more detailed because it looks at the record date/time, not the record set.
		IRecord GetLatestRecord();
	
		/// <summary>
		/// The id of this record set in the collection.
		/// </summary>
		int ID{get;}
	};

}
