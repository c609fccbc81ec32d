namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Internal portion of the record set collection
	/// </summary>
	public interface IRecordSetCollectionInternal:IRecordSetCollection
	{
		/// <summary>
		/// Allocates a record set of RecordSetSize elements with a specific id
		/// </summary>
		IRecordSet BeginRecordSet( int size, string measId);

		// Each of these things segments, or files is identifed by a group number (this number is 
		// mearingless, it is just used to be able to identifiy a sequence of segments as being connected. 
		void EndRecordSet(int recordSetId);
	}
}
