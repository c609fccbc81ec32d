/*
 * Reports the current record set, and optionally its record, through out parameters, with flags
 * for multi-acquisition reanalysis, unavailable sets and set boundaries.
 */
namespace Zalrotor.RF.RSA.Shared
{
	public interface IRecordInformation
	{
		bool GetRecordInformation(out int recordSetId, out int recordId, 
			out bool reanalysisMultiAcq, out bool cantGetRecordset, 
			out bool firstOfAnalysisSet, out bool lastOfAnalysisSet);

		bool GetRecordSetInformation(out int recordSetId, out bool reanalysisMultiAcq, 
			out bool cantGetRecordset);
	}
}
