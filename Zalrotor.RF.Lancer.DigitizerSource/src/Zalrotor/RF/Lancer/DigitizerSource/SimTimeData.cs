/*
 * Stands in for a time-data source with nothing to deliver: setters keep the analysis, control and
 * data source name, and GetData wraps the stored control in a new record, while run, abort,
 * initialisation and data-finished calls return without effect. Because Control is set-only and
 * never checked, calling GetData before it is set gives records holding null.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
    /// <summary>
    /// Placeholder time data: no samples, zero count and an invalid timestamp, with every record
    /// empty.
    /// </summary>
    public class SimTimeData : ITimeData
    {
        #region local variables
        private Zalrotor.RF.RSA.Shared.IAnalysis analysis;
        /// <summary>
        /// Write-only through Control; its only use is being passed to each new record.
        /// </summary>
        private IAcqControl control;
        private string dataSource;
        #endregion


        public void InitClass() {}
        public void Initialize() {}
        public Zalrotor.RF.RSA.Shared.IAnalysis Analysis
        {
            get { return analysis; }
            set { analysis = value; }
        }
        /// <summary>
        /// The id is ignored, since no data is held to release.
        /// </summary>
        public void FinishedWithData(long dataID)
        {
        }

        /// <summary>
        /// The offset and length are ignored; each call returns a new record holding only the
        /// control.
        /// </summary>
        public ITimeDataRecord GetData(long offset, long length)
        {
            return new SimTimeData.TimeDataRecord(control);
        }

        public void Abort()
        {
        }

        public void Dispose()
        {
        }

        public bool Run
        {
            // Always false, and the setter discards its value, so Run cannot start anything.
            get { return false; }
            set
            {
            }
        }

        public IAcqControl Control
        {
            set { control = value; }
        }

        public string DataSource
        {
            get { return dataSource; }
            set { dataSource = value; }
        }

        public int MaximumDataWindow
        {
            get
            {
                // Zero, like Count, since no samples are ever held.
                return 0;
            }
        }

        public long Count
        {
            get
            {
                return 0;
            }
        }

        public Zalrotor.RF.RSA.Shared.TimeStamp Timestamp
        {
            get
            {
                return Zalrotor.RF.RSA.Shared.TimeStamp.Invalid;
            }
        }


        #region ITimeData Event Members

        public event DataAvailableDelegate DataAvailable;

        #endregion

        #region ITimeData Property Members

        public long ExpectedRecordLength
        {
            set { /* do nothing */ }
        }

        #endregion

        /// <summary>
        /// Record whose indexer, interval, trigger position and count are all zero for every input.
        /// </summary>
        private class TimeDataRecord : ITimeDataRecord
        {
            private IAcqControl control;
            public TimeDataRecord(IAcqControl ctrl)
            {
                control = ctrl;
            }
            #region ITimeDataRecord Members

            public double this[long index]
            {
                // Any index, whether negative or past Count, gives 0.0 without a bounds check.
                get { return 0.0; }

            }

            public double SamplingInterval
            {
                // A caller dividing by this interval gets infinity or NaN from double arithmetic
                // rather than an exception.
                get { return (0.0); }
            }

            public double TriggerPosition
            {
                get
                {
                    return 0.0;
                }
            }

            public long Count
            {
                // Zero, so a loop bounded by Count reads no samples.
                get { return (0); }
            }

            #endregion
        }
    }
}
