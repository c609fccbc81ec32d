using System;
using System.Text;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.RTL
{
	#region NonPublic Helper classes
	
	/// <summary>
	/// Holds one data source and the record set range, position and progress of its reanalysis. The
	/// ids are -1 until a range or position is set, and -1 means "use the stored first or last
	/// set".
	/// </summary>
	public class InternalDataSourceInfo
	{
		//The source itself
		public IDataSource      DataSource = null;
		public IDataSourceInformation DataSourceInformation;
		private IRecordSetCollection RecordSets;

		private int m_startRSID;
		private int m_endRSID;
		private int m_startFrameId;
		private int m_stopFrameId;
				
		//Record Set info for normal data analysis
		// Indicates whether the initial Data Ready State has fired for threshold
		// triggered captures. 
		public bool DataReadyFired;
		public int CurrentRecordSetId;
		public int CurrentRecordId;
		private int m_currentReanalysisRSID = -1;
		internal bool Active = false;
		internal bool DoSettingsVersionCheck=false;
		internal ISourceSettings ParentSettings = null;
		internal IAcquisitionSourceInternal ParentAcqSource;

		private ReanalysisSelection m_reanalyseWhat;
		private AnalysisDataStateMachine m_parentDataMachine;
		private IReAnalyze m_reanalyse;
		private IProvideAcquisitionHistory m_historyProvider;
		
		//====================================================================================
		public InternalDataSourceInfo(IDataSource dataSource, IRecordSetCollection recordSets, ISourceSettings sourceSettings, AnalysisDataStateMachine parentMachine)
		{
			DataSource = dataSource;
			m_historyProvider = dataSource as IProvideAcquisitionHistory;
			RecordSets = recordSets;
			DataSourceInformation = dataSource.Info;
			DataReadyFired = false;
			CurrentRecordSetId = -1;
			CurrentRecordId = -1;
			m_currentReanalysisRSID = -1;
			m_startRSID = -1;
			m_endRSID = -1;
			Active = dataSource.Active;
			DoSettingsVersionCheck = false;
			ParentSettings = sourceSettings;
			ParentAcqSource = dataSource.ParentSource as IAcquisitionSourceInternal;
			m_parentDataMachine = parentMachine;
			m_reanalyse = ((IAnalysis)parentMachine.Analysis).SystemParameters as IReAnalyze;
		}

		public void SetCurrentInformation(int recordSetId, int recordId)
		{
			CurrentRecordSetId = recordSetId;
			CurrentRecordId = recordId;
		}

		public bool SetReanalysisInformation(IReAnalyze reanalysis)
		{
			bool retVal = false;
			if (m_historyProvider != null)
			{
				int start = (int)reanalysis.FrameStart.Value;
				int stop = (int)reanalysis.FrameStop.Value;

				// The earliest set of the start acquisition and the latest set of the stop
				// acquisition bound the range. Without a history provider, these stay -1 and the
				// method returns false, so the range falls back to the first and last stored sets.
				m_startRSID = m_historyProvider.GetRecordSetId((int)reanalysis.AcquisitionStart.Value, start, WhichRecordSetId.EarliestValid);
				m_endRSID = m_historyProvider.GetRecordSetId((int)reanalysis.AcquisitionStop.Value, stop, WhichRecordSetId.LatestValid);

				// Frame numbers from the reanalysis settings are 1-based; the stored frame ids are
				// 0-based to match FastFrameRecordID.
				m_startFrameId = start - 1;
				m_stopFrameId = stop - 1;
				retVal = true;
			}
			return retVal;
		}

		public IRecordSet CurrentReanalysisRecordSet
		{
			get { return RecordSets.GetRecordSet(CurrentReanalysisRecordSetId); }
		}

		public bool ReanalysisComplete
		{
			get { return CurrentReanalysisRecordSetId >= EndReanalyzeRecordSetId; }
		}

		public bool AdvanceReanalysis()
		{
			// Progress is published before the completion test and before moving on, so it
			// reflects the set just handled.
			DataSource.ReanalysisCount = ReanalysisProgressCount;
			// Returns true when the current set has already reached the end; the position then
			// stays where it is.
			bool returnVal = ReanalysisComplete;
			if (!returnVal)
			{
				CurrentReanalysisRecordSetId = NextRecordSet(+1);
			}
			return returnVal;
		}

		public void ReanalysisAborted()
		{
			// After an abort, the position returns to the start of the range, or to the first
			// stored set when no range was set.
			int set = (m_startRSID < 0) ? GetEarliestRecordsetId() : m_startRSID;
			CurrentReanalysisRecordSetId = set;
		}

		public void ResetReanalysis(ReanalysisSelection which)
		{
			m_reanalyseWhat = which;
			// With the control run flag set, the position is reset to -1 so the first
			// AdvanceReanalysis steps to set 0; NextRecordSet adds the increment to -1.
			if (m_parentDataMachine.ControlRunFlag)
			{
				// First reanalysis iteration
				CurrentReanalysisRecordSetId = -1;
			}
			else if (!m_parentDataMachine.ParentMachine.ReanalysePauseFlag 
				&& !m_parentDataMachine.ParentMachine.ReAnalysisContinueFlag
				|| ReanalysisComplete 
				|| m_parentDataMachine.ParentMachine.ReAnalysisRestartFlag)
			{
				CurrentReanalysisRecordSetId = this.GetNewCurrentReanalysisRecordsetId(which);
			}
			// Progress is published after the position is settled so the data source shows the
			// reset count.
			DataSource.ReanalysisCount = ReanalysisProgressCount;
			
		}

		public void GetRecordStatus(bool reanalysis, out bool firstOfAnalysis, out bool lastOfAnalysis) 
		{
			// With no set or record found, the record counts as both first and last.
			firstOfAnalysis = lastOfAnalysis = true;
			if (reanalysis)
			{
				// During reanalysis, first and last come from set progress rather than from the
				// record, so record positions are ignored.
				firstOfAnalysis = this.ReanalysisProgressCount <= 0;
				lastOfAnalysis = ReanalysisComplete;
				return;
			}

			IRecordSet r_set = RecordSets.GetRecordSet(CurrentRecordSetId);
			if (r_set != null)
			{
				IRecord r = r_set.GetRecord(CurrentRecordId);
				if (r != null)
				{
					// First of analysis needs record 0 of the set and either no fast frame or the
					// first fast frame record.
					firstOfAnalysis = ((r.ID == 0) && (!(r.FastFrameRecordID > 0)));
					bool fast_lastOfAcq = (r.FastFrameRecordID < 0 || r.FastFrameRecordID == r.NumberRecordsInFastFrame - 1);
					// Only the last record of the set can end an analysis, and then only if it is
					// not fast frame (negative FastFrameRecordID) or is the last record of its
					// fast frame.
					lastOfAnalysis = ((r.ID != r_set.NumRecords - 1) ? false : fast_lastOfAcq);
				}
			}
		}

		#region NonPublic Elements
		//====================================================================================
		private int CurrentReanalysisRecordSetId
		{
			get { return m_currentReanalysisRSID; }
			// Each new position is mirrored to the reanalysis system parameter only when both a
			// history provider and that parameter exist.
			set 
			{ 
				m_currentReanalysisRSID = value;
				if ((m_historyProvider != null) && (m_reanalyse != null))
				{
					m_reanalyse.CurrentRecordSetId.Value = value;
				}
			}
		}

		//====================================================================================
		private int GetNewCurrentReanalysisRecordsetId(ReanalysisSelection which)
		{
			// output value -- the currentReAnalysisRecordSet
			int outputValue = StartReanalyzeRecordSetId;
			
			// For ThisAndBackward and All the start set is used as is, with no clamping.
			if(which != ReanalysisSelection.LatestRecord && which != ReanalysisSelection.All)
			{
                int start = (m_startRSID < 0) ? GetEarliestRecordsetId() : m_startRSID;
                int stop = m_endRSID < 0 ? GetLatestRecordsetId(false) : m_endRSID;

                // With no start found, the start falls back to the last set in range.
                if (outputValue < 0)
                {
                    outputValue = stop;
                }

                switch (which)
                {
                    case ReanalysisSelection.NextInSelected:
                        outputValue = NextRecordSet(+1);
                        break;

                    case ReanalysisSelection.PreviousInSelected:
                        outputValue = NextRecordSet(-1);
                        break;
                }

                // The result is clamped to the range [start, stop], with start winning if the
                // range is empty.
                outputValue = Math.Min(outputValue, stop);
                outputValue = Math.Max(outputValue, start);
			}
			return outputValue;
		}

		//====================================================================================
		private int StartReanalyzeRecordSetId
		{
			get
			{
				int start = m_startRSID;
                if (start < 0)
                {
                    start = GetEarliestRecordsetId();
                }
				switch(m_reanalyseWhat)
				{
					// Backward reanalysis starts at the end of the range.
					case ReanalysisSelection.LatestRecord:	// backward from end
						start = EndReanalyzeRecordSetId;
						break;
						
					case ReanalysisSelection.All: 
						start = GetEarliestFrame();
						break;
						
					// CurrentAcquisition starts at the last set of the range or, without one, at
					// the last stored set.
					case ReanalysisSelection.LastOfSelected:
						start = m_endRSID;
						
						if (start < 0)
							start = GetLatestRecordsetId(false);
						break;

					case ReanalysisSelection.Current:
					case ReanalysisSelection.PreviousInSelected:
					case ReanalysisSelection.NextInSelected:
						// These selections start at the current position, so they depend on it
						// having been set first.
						start = this.CurrentReanalysisRecordSetId;
						break;

					case ReanalysisSelection.AllOfSelected :
						//just start at the beginning
						break;

					default:
						break;
				}
				return start;
			}
		}

		//====================================================================================
		private int EndReanalyzeRecordSetId
		{
			get
			{
				int end = m_endRSID;

				if (end < 0)
					end = GetLatestRecordsetId(false);
				switch(m_reanalyseWhat)
				{
					case ReanalysisSelection.LatestRecord:		// backward from end
					case ReanalysisSelection.All:		// whole list
						end = GetLatestRecordsetId(false);
						break;
						
					case ReanalysisSelection.Current:
					case ReanalysisSelection.PreviousInSelected:
					case ReanalysisSelection.NextInSelected:
						end = this.CurrentReanalysisRecordSetId;
						break;

					// SelectedStart ends at the start of the range, so only that set is covered
					// when starting there.
					case ReanalysisSelection.FirstOfSelected:
                        end = m_startRSID;
                        if(end < 0)
						    end = GetEarliestRecordsetId();
						break;

					case ReanalysisSelection.LastOfSelected:
						break;

					case ReanalysisSelection.AllOfSelected :
						break;

					default :
						break;
				}
				return end;
			}
		}

		//====================================================================================
		private int GetLatestRecordsetId(bool useCurrentId)
		{
			int retVal = -1;
			if (useCurrentId)
				retVal = CurrentRecordSetId;

			if (retVal < 0)
				retVal = RecordSets.LastRecordSet;

			IRecordSet r_set = RecordSets.GetRecordSet(retVal);
			if (r_set != null)
			{
				// A last set with no records is still being filled, so the one before it is used;
				// this may give -1 when the first set is empty.
				if (r_set.NumRecords == 0)
					retVal --;
			}

			return retVal;
		}

		//====================================================================================
		private int GetEarliestFrame()
		{
			int tmp_set;
			IRecord tmp_record;

			// Walks back from the end set while each earlier set's first record has the same
			// FastFrameID, returning the earliest set of that run. A null set stops the walk; an
			// empty set has FastFrameID -1 and so also stops it.
			int end = EndReanalyzeRecordSetId;

			//current Record Set identifier and frame Id
			tmp_set = end;
			IRecordSet end_set = RecordSets.GetRecordSet(tmp_set);

			// An empty or missing end set gives -1, which skips the walk and returns the end set
			// itself.
			int current_frame = (end_set != null && end_set.NumRecords >= 1) ? end_set.GetRecord(0).FastFrameID : -1;

			if (current_frame >= 0)
			{
				// count down through the frames until the frame count changes
				tmp_set = end - 1;
				while (tmp_set >= 0)
				{
					int fid = -1;
					//Step back one RecordSet
					IRecordSet r_set = RecordSets.GetRecordSet(tmp_set);
					if (r_set == null)
						break;

					if (r_set.NumRecords > 0)
					{
						tmp_record = r_set.GetRecord(0);			
						fid = tmp_record.FastFrameID;
					}
					
					if (fid != current_frame)
					{
						// the fast frame counter changed, so
						// we are done
						break;
					}
					tmp_set--;

					end--;
				}
			}

			return end;
		}

		//====================================================================================		
		private int GetEarliestRecordsetId()
		{
			return RecordSets.FirstRecordSet;
		}

		//====================================================================================
		private int ReanalysisProgressCount   
		{
			get
			{
				// Progress is 1-based once past the start: current 12 with start 10 gives 3. At or
				// before the start it is -1, which GetRecordStatus reads as the first record of
				// the reanalysis.
				int cnt = this.CurrentReanalysisRecordSetId - StartReanalyzeRecordSetId;
				return cnt > 0 ? cnt + 1: -1;
			}
		}

		//====================================================================================
		private int NextRecordSet(int increment)
		{	
			return CurrentReanalysisRecordSetId + increment; 
		}

		//====================================================================================
		private IRecord GetRecord(int recordSetId)
		{
			IRecord rec = null;
			IRecordSet rs = RecordSets.GetRecordSet(recordSetId);
			if (rs != null)
			{
				// Get the latest record of the set
				rec = rs.GetLatestRecord();
			}
			return rec;
		}

		/*
		 * The API's view of fast frame is very confusing.  This: 
		 *
		 *	if (r.FastFrameRecordID < 0 || r.FastFrameRecordID == r.NumberRecordsInFastFrame - 1)
		 *
		 * was the previous way the code determined that it was the 
		 * end of an acquisition.  However IQ DataHelper.cs removes
		 * records from the end of fast frame and doesn't recalculate
		 * NumberRecordsInFastFrame.  This is done so that DataHelper
		 * can work with non-sequential fast frame records.  This return
		 * a number in this condition that doesn't end in the preceding
		 * if condition i.e. r.FastFrameRecordID != r.NumberRecordsInFastFrame - 1.
		 * 
		 * This new method of determining an acq-stop attempts to try
		 * and calculate what r.NumberRecordsInFastFrame would be supposed
		 * to return in a robust manner.
		 *
		*/
		private enum WhichNext
		{
			StartNextAcq,
			StopCurAcq,
			StartCurAcq,
			StopPrevAcq,
		}

		private int GetNextAcqFrame(IRecord r, WhichNext which)
		{
			//NOTE: r and frameCounter are the same, numCounter and frameEnd could be different.
			//For example, changing the number of frames in a fast frame sample rate while iq file is streaming.
			//so we are using the "which" as a way to distinguish the two and decide the index calculation,
			// depending whether the code is seeking the frame start or frame stop
			int id;
			int frameId;

			switch(which)
			{
				case WhichNext.StartCurAcq:
					frameId = m_startFrameId;
					id = r.RecordSetID + (frameId - r.FastFrameRecordID);
					break;
				case WhichNext.StartNextAcq:
					frameId = m_startFrameId;
					id = r.RecordSetID + (r.NumberRecordsInFastFrame - r.FastFrameRecordID + frameId);
					break;
				case WhichNext.StopCurAcq:
					frameId = m_stopFrameId;
					id = r.RecordSetID - (r.FastFrameRecordID - frameId);
					break;
				case WhichNext.StopPrevAcq:
					frameId = m_stopFrameId;
					id = r.RecordSetID - r.FastFrameRecordID - r.NumberRecordsInFastFrame + frameId;
					break;
				default:
					frameId = -1;
					id = -1;	
					break;
			}

			// The computed id is only accepted if the set there exists and its latest record sits
			// at the wanted frame position; otherwise -1 is returned, so a changed fast frame size
			// yields -1 instead of a wrong set.
			IRecord r_temp = GetRecord(id);

			//frame need to be in the same fast frame
			if(r_temp == null)
				id = -1;
			else if(r_temp.FastFrameRecordID != frameId)
				id = -1;

			return id;
		}

		#endregion
	}

	#region Private Helper Classes
	
	// helper class
	//Helper class all the measurement information
	public class DataMeasurementInfo
	{
		// The measurement
		public IMeasurementInternal Measurement = null;
		
		// the measurement type's identifier
		public string               MeasurementId;
		/// <summary>
		/// Backing field for FullResultsComplete.
		/// </summary>
		private bool m_fullResultsComplete;
		// measurement-has-partial-results flag
		internal bool     PartialResults= false;
		// measurement-is-waiting-for-full-results flag
		internal bool     WaitingForFullResults= false;
		// measurement-has-no-results flag
		internal bool     NoResults = true;
		// measurement-results-are-ready-for-consumption flag
		internal bool     WaitForConsumers = true;
		internal bool     Activated = false;

		// status conditions for the measurement
		public IStatusConditions MeasStatusConditions;

		//Constructor
		public DataMeasurementInfo(IMeasurementInternal measurement)
		{			
			Measurement = measurement;
			MeasurementId = measurement.Type.MeasurementIdentifier;
			// Starts with no results and waiting for consumers, then marks the measurement active.
			ResetFlags();
			Activated = true;
			MeasStatusConditions = measurement.Analysis.SystemParameters.StatusManager.GetInterfaceForMeasurementConditions(MeasurementId);
		}

		//====================================================================================
		internal void ResetFlags()
		{
			this.FullResultsComplete = false;
			this.WaitingForFullResults = false;
			this.PartialResults = false;
			this.NoResults = true;
			this.WaitForConsumers = true;
		}

		internal bool FullResultsComplete
		{
			get 
			{
				return m_fullResultsComplete; 
			}
			set 
			{
				m_fullResultsComplete = value; 
			}
		}
	}
	#endregion

	#region Error Classes
	//Classes representing custom errors
	public class RtlInvalidOperationError : Error
	{
		public RtlInvalidOperationError(string msg)
		{
			message = "Invalid Operation";
			errorLevel = Zalrotor.RF.RSA.Shared.Severity.High;
			logError = true;
			additionalMessage = msg;
			helpLink = string.Empty;
		}

		public RtlInvalidOperationError(string msg, Exception e)
		{
            message = "Invalid Operation";
			errorLevel = Zalrotor.RF.RSA.Shared.Severity.High;
			logError = true;
            // The exception text follows the message on a new line.
            StringBuilder sb = new StringBuilder(msg);
            sb.Append("\n");
            sb.Append(e);
            additionalMessage = sb.ToString();
			helpLink = string.Empty;
		}
	}
	#endregion

	#endregion
}
