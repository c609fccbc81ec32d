using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// A span of time from Beginning to End, valid once both are known.
    /// </summary>
    public struct TimeRange
    {
        public TimeStamp Beginning;
        public TimeStamp End;
        public bool Valid;

        public TimeRange(int unused)
        {
            Beginning = new TimeStamp(0);
            End = new TimeStamp(0);
            Valid = false;
        }

        /// <summary>
        /// Gets the length of the range in seconds.
        /// </summary>
        public decimal Range
        {
            get { return TimeStamp.Difference(End, Beginning); }
        }
    }
}
