using System;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Steps the spectrum measurements through their data: the CISPR pieces (data sets of length
    /// T2) within a record, then the tuning segments of a stepped spectrum, one per acquisition.
    /// A spectrum is ready once the last piece of the last segment has been processed.
    /// The shared implementation owns one; each facade works on its own copy.
    /// </summary>
    public class SpectrumCISPRSequencer : IDisposable
    {
        public delegate int GetNumberSegments();
        public delegate double GetAnalysisLength();
        public delegate int GetNumberCISPRPieces();
        public delegate double GetT2();

        private GetNumberSegments m_getNumberSegments;
        private GetAnalysisLength m_getAnalysisLength;
        private GetNumberCISPRPieces m_getNumberCISPRPieces;
        private GetT2 m_getT2;

        private int m_segmentIndex;
        private int m_pieceIndex;
        private bool m_firstSetDone;
        private bool m_newTuning;
        private bool m_startOfFirstSegment;
        private bool m_usingFastFrame;
        private string m_progressMessage;
        private bool m_waitMessageShown;

        public SpectrumCISPRSequencer(GetNumberSegments getNumberSegments, GetAnalysisLength getAnalysisLength, GetNumberCISPRPieces getNumberCISPRPieces, GetT2 getT2)
        {
            m_getNumberSegments = getNumberSegments;
            m_getAnalysisLength = getAnalysisLength;
            m_getNumberCISPRPieces = getNumberCISPRPieces;
            m_getT2 = getT2;
        }

        public SpectrumCISPRSequencer(SpectrumCISPRSequencer other)
            : this(other.m_getNumberSegments, other.m_getAnalysisLength, other.m_getNumberCISPRPieces, other.m_getT2)
        {
            m_usingFastFrame = other.m_usingFastFrame;
        }

        public bool MultiAcquisition
        {
            get { return m_getNumberSegments() > 1; }
        }

        public int NumberCISPRDatasets
        {
            get { return Math.Max(1, m_getNumberCISPRPieces()); }
        }

        public int CISPRDataSetIndex
        {
            get { return m_pieceIndex; }
        }

        public bool IsNewTuning
        {
            get { return m_newTuning; }
        }

        public bool IsStartOfFirstSegment
        {
            get { return m_startOfFirstSegment; }
        }

        public bool UsingFastFrame
        {
            get { return m_usingFastFrame; }
        }

        public void Reset()
        {
            m_segmentIndex = 0;
            m_pieceIndex = 0;
            m_firstSetDone = false;
            m_newTuning = false;
            m_startOfFirstSegment = false;
        }

        /// <summary>
        /// Samples one CISPR piece needs: the analysis length, or T2 when that is longer.
        /// </summary>
        private int PieceLength(double samplingFrequency)
        {
            double length = Math.Max(m_getAnalysisLength(), NumberCISPRDatasets > 1 ? m_getT2() : 0.0);
            return (int)Math.Ceiling(length * samplingFrequency);
        }

        public int GetAcquisitionLength(double samplingFrequency)
        {
            int pieces = m_usingFastFrame ? 1 : NumberCISPRDatasets;
            return PieceLength(samplingFrequency) * pieces;
        }

        public void SetupFastFrame(IFastFrame fastFrame, out bool fastFrameInUseError, out bool otherMeasurementUsingFastFrame)
        {
            fastFrameInUseError = false;
            otherMeasurementUsingFastFrame = false;
            m_usingFastFrame = false;
            if (fastFrame == null || !fastFrame.Available.Value || NumberCISPRDatasets <= 1)
            {
                return;
            }
            otherMeasurementUsingFastFrame = fastFrame.Enable.Value && (int)fastFrame.RequestedFastFrames.Value != NumberCISPRDatasets;
            fastFrameInUseError = otherMeasurementUsingFastFrame;
            if (!fastFrameInUseError)
            {
                fastFrame.Enable.Value = true;
                fastFrame.RequestedFastFrames.Value = NumberCISPRDatasets;
                m_usingFastFrame = true;
            }
        }

        /// <summary>
        /// Number of CISPR pieces the record holds from acqStart on (at least one).
        /// </summary>
        public int GetActualCisprPieces(IRecord record, IRFInputDataSettings dataSettings, int acqStart)
        {
            if (NumberCISPRDatasets <= 1 || m_usingFastFrame)
            {
                return NumberCISPRDatasets;
            }
            int pieceLength = Math.Max(1, PieceLength(dataSettings.SamplingFrequency));
            int available = (int)(((long)dataSettings.AcquisitionSamples - acqStart) / pieceLength);
            return Math.Max(1, Math.Min(NumberCISPRDatasets, available));
        }

        /// <summary>
        /// Narrows the analysis window to the current CISPR piece of the record.
        /// </summary>
        public bool GetAnalysisWindow(IRFInputDataSettings dataSettings, ref int acqStart, ref int analysisLength, ref double analysisStartTime, out int pieceLength)
        {
            pieceLength = analysisLength;
            if (NumberCISPRDatasets <= 1 || m_usingFastFrame)
            {
                return true;
            }
            pieceLength = PieceLength(dataSettings.SamplingFrequency);
            acqStart += m_pieceIndex * pieceLength;
            analysisStartTime += m_pieceIndex * pieceLength / dataSettings.SamplingFrequency;
            analysisLength = pieceLength;
            return acqStart + pieceLength <= dataSettings.AcquisitionSamples;
        }

        /// <summary>
        /// Moves on after the current piece has been processed.
        /// </summary>
        /// <param name="data">The record processed.</param>
        /// <param name="recordDone">True when every piece of this record has been used.</param>
        /// <param name="datasetDone">True when the data set of the current tuning is complete.</param>
        /// <param name="setReady">True when a full spectrum (all segments) is complete.</param>
        /// <param name="allRecordsDone">True when nothing more is to be taken from this record.</param>
        public void NextData(IIQData data, out bool recordDone, out bool datasetDone, out bool setReady, out bool allRecordsDone)
        {
            int segments = Math.Max(1, m_getNumberSegments());
            m_pieceIndex++;
            datasetDone = m_usingFastFrame || m_pieceIndex >= NumberCISPRDatasets;
            recordDone = datasetDone || m_usingFastFrame;
            allRecordsDone = recordDone;
            setReady = false;
            m_newTuning = false;
            m_startOfFirstSegment = false;
            if (datasetDone)
            {
                m_pieceIndex = 0;
                setReady = m_segmentIndex == segments - 1;
                m_startOfFirstSegment = setReady && !m_firstSetDone;
                if (setReady)
                {
                    m_firstSetDone = true;
                }
                m_segmentIndex = (m_segmentIndex + 1) % segments;
                m_newTuning = segments > 1;
            }
        }

        /// <summary>
        /// Gets the CISPR progress text; returns true when it changed since the last call.
        /// </summary>
        public bool GetProgressMessage(out string message)
        {
            message = NumberCISPRDatasets > 1 && m_pieceIndex > 0
                ? string.Format("CISPR: data set {0} of {1}", m_pieceIndex + 1, NumberCISPRDatasets)
                : null;
            bool changed = message != m_progressMessage;
            m_progressMessage = message;
            return changed;
        }

        /// <summary>
        /// Gets the message shown while a CISPR measurement waits for its data sets.
        /// </summary>
        public bool GetWaitForDataMessage(bool removeOnFirst, out string message)
        {
            message = null;
            if (NumberCISPRDatasets <= 1 || (removeOnFirst && m_firstSetDone))
            {
                return false;
            }
            message = "CISPR: waiting for data";
            m_waitMessageShown = true;
            return true;
        }

        public bool RemoveWaitForDataMessage()
        {
            bool shown = m_waitMessageShown;
            m_waitMessageShown = false;
            return shown;
        }

        public void Dispose()
        {
        }
    }
}
