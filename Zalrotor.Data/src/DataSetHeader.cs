using System;
using System.Collections;

namespace Zalrotor.Data
{
    /// <summary>
    /// Header element in a DataSetsCollection
    /// </summary>
    public class DataSetHeader
    {
        private Decimal m_triggerPosition;
        private Decimal m_timestampOffset;
        private Int32 m_fastFrameId;
        private Int32 m_fastFrameDataSetId;
        private Int32 m_numDataSetsInFastFrame;
        private ArrayList m_errors;

        /// <summary>
        /// Construct a data set header from its values.
        /// </summary>
        public DataSetHeader(Decimal triggerPosition, Decimal timestampOffset, Int32 fastFrameId, Int32 fastFrameDataSetId, Int32 numDataSetsInFastFrame)
        {
            m_triggerPosition = triggerPosition;
            m_timestampOffset = timestampOffset;
            m_fastFrameId = fastFrameId;
            m_fastFrameDataSetId = fastFrameDataSetId;
            m_numDataSetsInFastFrame = numDataSetsInFastFrame;
        }

        /// <summary>
        /// Time from trigger of first sample
        /// </summary>
        public Decimal TriggerPosition
        {
            get { return m_triggerPosition; }
        }

        /// <summary>
        /// Offset in mircroseconds from real time timestamp contained in the DataSetsHeader
        /// of fastframe, 0 for non fastframe.
        /// </summary>
        public Decimal TimestampOffset
        {
            get { return m_timestampOffset; }
        }

        /// <summary>
        /// FastFrame acquisition sequencr
        /// </summary>
        public Int32 FastFrameID
        {
            get { return m_fastFrameId; }
        }

        /// <summary>
        /// Id in fastframe sequence
        /// </summary>
        public Int32 FastFrameDataSetID
        {
            get { return m_fastFrameDataSetId; }
        }

        /// <summary>
        /// Total data sets in the fastframe sequence
        /// </summary>
        public Int32 NumberDataSetsInFastFrame
        {
            get { return m_numDataSetsInFastFrame; }
        }

        /// <summary>
        /// Array of errors which occurred during acquisitions
        /// </summary>
        public ErrorInformation[] Errors
        {
            // Returns a new array each time, which is empty when no errors were added.
            get
            {
                // A header with no errors yields a zero-length array, never null.
                Int32 length = 0;
                if (m_errors != null)
                {
                    length = m_errors.Count;
                }
                ErrorInformation[] retVal = new ErrorInformation[length];

                if (length > 0)
                {
                    m_errors.CopyTo(retVal);
                }

                return retVal;
            }
        }

        /// <summary>
        /// The error list is created on the first error, so headers with no errors carry no list.
        /// </summary>
        public void AddError(Int32 id, String message)
        {
            if (m_errors == null)
            {
                m_errors = new ArrayList();
            }

            m_errors.Add(new ErrorInformation(id, message));
        }
    }

}
