using System;

namespace Zalrotor.RF.RSA.Shared
{

	/// <summary>
	/// Only one of Src and DataSource is set, depending on the constructor used, and the other
	/// stays null. All fields are public and writable.
	/// </summary>
	public class SrcDataReadyEventArgs : EventArgs
	{
		/// <summary>The source that raised the event</summary>
		public ISource Src;
        /// <summary>The data source</summary>
        public IDataSource DataSource;
        /// <summary>Version of the source settings that were current when the data was acquired. Things like
        /// changing center frequency, span, ref level, etc. will increment this value.</summary>
        public int SettingsVersion;
        /// <summary>
        /// Together with RecordSetId, this identifies a record within its record set.
        /// </summary>
        public int RecordSetId;
        public int RecordId;
        public DataReadyReason ReasonForEvent;
        public double RecordLength;
        public double PreAcquisitionLength;
        public double PostAcquisitionLength;
        /// <summary>
        /// Seconds from the start of the capture.
        /// </summary>
        public decimal TriggerPosition;
        /// <summary>
        /// TimeStamp is a struct, so handlers get their own copy of the value.
        /// </summary>
        public TimeStamp Timestamp;

        /// <summary>An enum to identify the reason for this event</summary>
        [Flags, Serializable]
        public enum DataReadyReason : int
        {
            /// <summary>
            /// Flag values. AllComplete is NewRecord | RecordSetComplete, so a mask test for either
            /// single flag also matches AllComplete.
            /// </summary>
            NewRecord = 0x01,
            RecordSetComplete = 0x02,
            AllComplete = 0x03
        }

        /// <param name="src">The source that raised the event.</param>
        /// <param name="settingsVersion">The version of the source settings that was 
        /// current when the data was acquired.</param>
        /// <param name="recordSetId">The record set id.</param>
        /// <param name="recordID">The data record number in a recordset.</param>
        /// <param name="reason">The purpose for this event.</param>
        /// <param name="recordLength">The length of each record in seconds.</param>
        /// <param name="preAcqLength">The length of the data taken before the trigger.</param>
        /// <param name="postAcqLength">The length of the data taken after the trigger.</param>
        /// <param name="triggerPosition">The position in seconds between the beginning and the end of capture.</param>
        /// <param name="timestamp ">the timestamp marking the data collection time</param>
        public SrcDataReadyEventArgs(ISource src, int settingsVersion, int recordSetId,
            int recordID, DataReadyReason reason, double recordLength, double preAcqLength, double postAcqLength,
            decimal triggerPosition, TimeStamp timestamp)
        {
            // DataSource stays null with this constructor.
            this.Src = src;
            this.SettingsVersion = settingsVersion;
            this.RecordSetId = recordSetId;
            this.RecordId = recordID;
            this.ReasonForEvent = reason;
            this.RecordLength = recordLength;
            this.PreAcquisitionLength = preAcqLength;
            this.PostAcquisitionLength = postAcqLength;
            this.TriggerPosition = triggerPosition;
            this.Timestamp = timestamp;
        }

        /// <param name="src">The data source that raised the event.</param>
        /// <param name="settingsVersion">The version of the source settings that was 
        /// current when the data was acquired.</param>
        /// <param name="recordSetId">The record set id.</param>
        /// <param name="recordID">The data record number in a recordset.</param>
        /// <param name="reason">The purpose for this event.</param>
        /// <param name="recordLength">The length of each record in seconds.</param>
        /// <param name="preAcqLength">The length of the data taken before the trigger.</param>
        /// <param name="postAcqLength">The length of the data taken after the trigger.</param>
        /// <param name="triggerPosition">The position in seconds between the beginning and the end of capture.</param>
        /// <param name="timestamp ">the timestamp marking the data collection time</param>
        public SrcDataReadyEventArgs(IDataSource src, int settingsVersion, int recordSetId,
            int recordID, DataReadyReason reason, double recordLength, double preAcqLength, double postAcqLength,
            decimal triggerPosition, TimeStamp timestamp)
        {
            // Src stays null with this constructor.
            this.DataSource = src;
            this.SettingsVersion = settingsVersion;
            this.RecordSetId = recordSetId;
            this.RecordId = recordID;
            this.ReasonForEvent = reason;
            this.RecordLength = recordLength;
            this.PreAcquisitionLength = preAcqLength;
            this.PostAcquisitionLength = postAcqLength;
            this.TriggerPosition = triggerPosition;
            this.Timestamp = timestamp;
        }

    }
}
