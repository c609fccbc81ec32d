namespace Zalrotor.RF.Lancer.DigitizerSource
{
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// This delegate defines the Data Available Event method.  A module that
    /// wishes to respond to the data available event may attach to it with a
    /// method of this type.  The first parameter specifies the iqId of this data.
    /// </summary>
    public delegate void DataAvailableDelegate(long dataId, long numSamples);

    /// <summary>
    /// Interface to manage acquisition data.
    /// Some acquisition systems accumulate data by repetitive
    /// captures (acquisitions) and subsequent processing to enhance the signal
    /// over the noise (such as FFTs with averaging for spectrum analyzers).
    /// Such systems can use an ITimeData object that accumulates data over
    /// these repetitive acquisitions before making data available to clients.
    /// 
    /// Other systems that handle one acquisition from start to end may find the
    /// ITimeData iterface cumbersome.  In particular the iqId issue.  The iqId
    /// is typically incremented after each acquisition is completed and analyzed.
    /// So for a one-time acquisition, the analysis code may be forced to wait
    /// almost an infinite amount of time until the iqId becomes 1.  Other systems
    /// may require wasteful copying of data into a larger buffer of additional
    /// data.
    /// </summary>
    public interface ITimeData
    {
        /// <summary>
        /// Initializes the Process IQ instance
        /// </summary>
        void InitClass();

        /// <summary>
        /// Propagate configuration settings from the acquisition subsystem to this module.
        /// This must be called from the A&amp;A Thread while the main control thread and
        /// acquisition hardware are stopped.  It does not actually start those threads.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Gets or sets The current inquiry module if any. DataAvailableEvents will only
        /// be issued if the Analysis object is not null.
        /// </summary>
        IAnalysis Analysis { get; set; }

        /// <summary>
        /// Notifies the acquisition system that the iq data associated with the
        /// specified id is no longer being used and the acquisition system may
        /// reuse that block of memory or increment its iqId.
        /// </summary>
        /// <param name="dataID">Data Id</param>
        void FinishedWithData(long dataID);

        /// <summary>
        /// Gets the data in the specified range.  The data is returned
        /// in a munged format and is not necessarily available as a continuous sequence
        /// of values.
        /// </summary>
        /// <param name="offset">Offset of the first sample</param>
        /// <param name="length">Number of samples</param>
        /// <returns> Returns an ITimeDataRecord, which is the interface to access the data</returns>
        ITimeDataRecord GetData(long offset, long length);

        /// <summary>
        /// Aborts the current acquisition and clears out any outstanding data buffers..
        /// </summary>
        void Abort();

        /// <summary>
        /// Frees up any resources associated with this class
        /// </summary>
        void Dispose();

        /// <summary>
        /// Gets or sets a value indicating whether the acquisition subsystem are
        /// acquiring data.
        /// </summary>
        bool Run { get; set; }

        /// <summary>
        /// Gets or sets the Control object for this Data object.
        /// </summary>
        IAcqControl Control { set; }

        /// <summary>
        /// Gets or sets the type of data to retrieve from the acquisition
        /// system (raw, IQ, etc.)
        /// </summary>
        string DataSource { get; set; }

        /// <summary>
        /// Gets the maximum amount of data available from a call to GetData.
        /// </summary>
        int MaximumDataWindow { get; }

        /// <summary>
        /// Gets the number of valid points acquired (for use with xxxx.Data_PutData)
        /// </summary>
        long Count { get; }

        /// <summary>
        /// Gets the timestamp parameters for the current record
        /// </summary>
        TimeStamp Timestamp { get; }

        /// <summary>
        /// Gets or sets Record Length 
        /// </summary>
        long ExpectedRecordLength { set; }

        /// <summary>
        /// This method attaches other methods to the Data available Event.
        /// </summary>
        event DataAvailableDelegate DataAvailable;
    }
}
