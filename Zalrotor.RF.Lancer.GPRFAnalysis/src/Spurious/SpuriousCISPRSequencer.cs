using System;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Steps the spurious search through its acquisitions: every tuning of every range plan, and for a
    /// CISPR range every piece (data set) of a tuning, one acquisition each (fast frames are not used).
    /// NextData says when a tuning is done (its trace can be added), when a range is done (its spurs
    /// can be searched) and when all ranges are done.
    /// </summary>
    public class SpuriousCISPRSequencer
    {
        Func<RangePlan> m_currentPlan;
        Func<int> m_planCount;
        int m_range, m_tuning, m_dataSet;
        bool m_newRange = true, m_newTuning = true;
        int m_totalPieces, m_piecesDone;
        string m_progressMessage;

        public SpuriousCISPRSequencer(Func<RangePlan> currentPlan, Func<int> planCount)
        {
            m_currentPlan = currentPlan;
            m_planCount = planCount;
        }

        /// <summary>Index of the carrier (reference) range plan, -1 when there is none.</summary>
        public int CarrierRangePlanIndex { get; set; }

        public int CurrentRangePlanIndex { get { return m_range; } }
        public int TuningIndex { get { return m_tuning; } }
        public int CISPRDataSetIndex { get { return m_dataSet; } }
        public bool IsFirstTuning { get { return m_tuning == 0 && m_dataSet == 0; } }
        public bool IsNewRange { get { return m_newRange; } }
        public bool IsNewTuning { get { return m_newTuning; } }
        public bool UsingFastFrame { get { return false; } }

        /// <summary>Pieces (acquisitions) combined for each tuning of the current range.</summary>
        public int NumberCISPRDatasets
        {
            get
            {
                RangePlan plan = m_currentPlan();
                return plan == null ? 1 : Math.Max(1, plan.NumberOfPieces);
            }
        }

        /// <summary>
        /// More than one acquisition is needed for more than one tuning or piece; ranges planned on
        /// one same tuning are all served by its acquisition.
        /// </summary>
        public bool MultiAcquisition
        {
            get
            {
                RangePlan first = m_currentPlan();
                bool multi = NumberCISPRDatasets > 1 || (first != null && first.TuningFrequency.Count > 1);
                // The plans are read through the current range index, which is put back after.
                int range = m_range;
                for (m_range = range + 1; m_range < m_planCount() && !multi; m_range++)
                {
                    RangePlan plan = m_currentPlan();
                    multi = first == null || plan == null || NumberCISPRDatasets > 1 || plan.TuningFrequency.Count > 1
                        || plan.TuningFrequency[0] != first.TuningFrequency[0] || plan.TuningSpan[0] != first.TuningSpan[0];
                }
                m_range = range;
                return multi;
            }
        }

        public void Reset()
        {
            m_range = m_tuning = m_dataSet = 0;
            m_newRange = m_newTuning = true;
            m_piecesDone = 0;
        }

        public void SetProgressInfo(int totalCisprPieces)
        {
            m_totalPieces = totalCisprPieces;
            m_piecesDone = 0;
        }

        /// <summary>
        /// Samples analysed per acquisition: the FFT length of the current tuning; the longest of all
        /// ranges' when one acquisition serves them all.
        /// </summary>
        public int GetAcquisitionLength(double samplingRate)
        {
            RangePlan plan = m_currentPlan();
            int length = plan == null || m_tuning >= plan.Samples.Count ? 0 : plan.Samples[m_tuning];
            if (!MultiAcquisition)
            {
                // The plans are read through the current range index, which is put back after.
                int range = m_range;
                for (m_range = 0; m_range < m_planCount(); m_range++)
                {
                    RangePlan rangePlan = m_currentPlan();
                    length = rangePlan == null ? length : Math.Max(length, rangePlan.Samples[0]);
                }
                m_range = range;
            }
            return length;
        }

        public void SetupFastFrame(IFastFrame fastFrame, out bool fastFrameInUseError, out bool insufficientFastFramesError)
        {
            fastFrameInUseError = insufficientFastFramesError = false;
        }

        /// <summary>One acquisition gives one piece.</summary>
        public int GetActualCisprPieces(IRecord record, IRFInputDataSettings dataSettings, int acqStart)
        {
            return NumberCISPRDatasets;
        }

        /// <summary>The analysis window is the measurement's own; no fast frame part is picked.</summary>
        public bool GetAnalysisWindow(IRFInputDataSettings dataSettings, ref int acqStart, ref int analysisLength, ref double analysisStartTime, out bool fastFrame)
        {
            fastFrame = false;
            return true;
        }

        /// <summary>
        /// Moves past the data just analysed. triggered: its tuning has all its pieces; moreLooks: its
        /// range has all its tunings; fullResultsComplete: every range is done (the sequence starts over).
        /// </summary>
        public void NextData(IRecord record, out bool moreLooks, out bool fullResultsComplete, out bool triggered, out bool success)
        {
            success = true;
            moreLooks = fullResultsComplete = false;
            RangePlan plan = m_currentPlan();
            int tunings = plan == null ? 1 : plan.TuningFrequency.Count;
            int pieces = NumberCISPRDatasets;
            if (pieces > 1)
            {
                m_piecesDone++;
                m_progressMessage = "CISPR " + m_piecesDone + " of " + m_totalPieces;
            }
            triggered = m_dataSet + 1 >= pieces;
            m_newRange = m_newTuning = false;
            if (!triggered)
            {
                m_dataSet++;
                return;
            }
            m_dataSet = 0;
            m_newTuning = true;
            if (m_tuning + 1 < tunings)
            {
                m_tuning++;
                return;
            }
            moreLooks = true;
            m_tuning = 0;
            m_newRange = true;
            if (m_range + 1 < m_planCount())
            {
                m_range++;
                return;
            }
            fullResultsComplete = true;
            m_range = 0;
            m_piecesDone = 0;
        }

        /// <summary>The CISPR progress text; true when there is one to show.</summary>
        public bool GetProgressMessage(out string message)
        {
            message = m_progressMessage;
            m_progressMessage = null;
            return message != null;
        }

        /// <summary>No message is shown while waiting for data (no fast frames are awaited).</summary>
        public bool GetWaitForDataMessage(bool removeOnFirst, out string messageOrNullToRemove)
        {
            messageOrNullToRemove = null;
            return false;
        }

        public bool RemoveWaitForDataMessage()
        {
            return false;
        }
    }
}
