/*
 * Gathers the controls for rerunning analysis over stored records: start, stop and pause switches,
 * what to reanalyse, acquisition and frame bounds, the current record set, replay speed and
 * timestamp text.
 */
namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Summary description for IReanalyze.
	/// </summary>
	public interface IReAnalyze
	{
		IBooleanParameter Start {get;}
		IBooleanParameter Stop {get;}
		IBooleanParameter Paused{get;}
		
		IEnumParameter<ReanalysisSelection> ReanalyseWhat {get;}

		/// <summary>
		/// These take a record set id, while the bounds below are split into acquisition and frame.
		/// </summary>
		void SetStart(int recordSetId);
		void SetStop(int recordSetId);

		INumericParameter AcquisitionStart {get;}
		INumericParameter AcquisitionStop {get;}
		INumericParameter FrameStart{get;}
		INumericParameter FrameStop{get;}

		INumericParameter CurrentRecordSetId{get;}
		/// <summary>
		/// The plain and stacked forms both take an acquisition and frame pair, not a record set
		/// id.
		/// </summary>
		string GetTimestampString(int acquisitionId, int frameId);

		string GetTimestampStringStacked(int acquisitionId, int frameId);

		INumericParameter TimestampDecimalPlaces{get;}

		INumericParameter ReplaySpeed{get;}
		void SelectAll();

		// composition for the UI
		void GetCurrentAnalysis(out string indexText, out string timeStampText, out int acqId, out int frameId);
	}
}
