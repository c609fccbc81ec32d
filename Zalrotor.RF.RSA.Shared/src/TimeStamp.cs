using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Structure used to save time information since the DateTime Ticks property has resolution of 100 ns.  This
    /// structure stores a DateTime object and a decimal offset from the base DateTime object.  The decimal offset 
    /// has a resolution of 0.0000001 seconds(100 ns), so the combination of the DateTime object and the offset can
    /// be used to save a precise time for each piece of data.<P>
    /// NOTE: Because we are doing very little arithmetic with TimeStamp objects, no attempt has been made to 
    /// carefully verify the correctness of the arithmetic routines.  This class has been tested for a few
    /// small time differences, but will need to be re-examined if TimeStamp is used for anything more than 
    /// comparing the times of data captures.
    /// </summary>
    [Serializable]
    public struct TimeStamp
    {
        /// <summary>
        /// Seconds (contained in decimal value) Per Tick
        /// </summary>
        private static readonly decimal secondsPerTick = 0.0000001M;
        /// <summary>
        /// Ticks (contained in decimal value) Per Second
        /// </summary>
        private static readonly decimal ticksPerSecond = 10000000M;
        /// <summary>
        /// m_baseTime holds the time at 100 ns tick resolution and m_highResOffset holds extra
        /// seconds on top of it, which may be finer than one tick. A default(TimeStamp) has m_valid
        /// false, the same as Invalid.
        /// </summary>
        private DateTime m_baseTime;
        private decimal m_highResOffset;
        private bool m_valid;
        
        #region Constructors
        /// <summary>
		/// Initializes a new instance of a timestamp object
		/// </summary>
		/// <param name="baseTime">The baseTime</param>
		/// <param name="offset">The offset timestamp with a value relative to the baseTime.</param>
        public TimeStamp(DateTime baseTime, decimal offset)
        {
            // The offset is stored as given, whether negative or several seconds long. It is not
            // folded into the base time.
            m_baseTime = baseTime;
            m_highResOffset = offset;
            m_valid = true;
        }
		/// <summary>
		/// Initializes a new instance of a timestamp object
		/// </summary>
		/// <param name="timestamp">The timestamp to base another timestamp on.</param>
		/// <param name="offset">The offset timestamp with value relative to the time reference</param>
        public TimeStamp(TimeStamp timestamp, decimal offset)
        {
            // An invalid source gives an invalid result at tick zero, and the offset argument is
            // dropped.
            if (timestamp.Valid)
            {
                m_baseTime = timestamp.m_baseTime;
                m_highResOffset = timestamp.m_highResOffset + offset;
                m_valid = true;
            }
            else
            {
                m_baseTime = new DateTime(0);
                m_highResOffset = 0M;
                m_valid = false;
            }
        }

        /// <summary>
        /// Initializes a valid TimeStamp instance at time zero
        /// </summary>
        /// <param name="unused">Unused.</param>
        public TimeStamp(int unused)
        {
            // The int argument is ignored. It only selects this overload, because a struct cannot
            // declare its own parameterless constructor.
            m_baseTime = new DateTime(0);
            m_highResOffset = 0M;
            m_valid = true;
        }

        /// <summary>
        /// Initializes a TimeStamp instance at time zero
        /// </summary>
        /// <param name="valid">Indicates whether this TimeStamp is valid.</param>
        public TimeStamp(bool valid)
        {
            m_baseTime = new DateTime(0);
            m_highResOffset = 0M;
            m_valid = valid;
        }
        #endregion


        #region Static properties

        /// <summary>
        /// Get an object of type TimeStamp containing the current time.
        /// </summary>
        public static TimeStamp Now
        {
            get
            {
                // The offset starts at zero, so all of the precision comes from the DateTime
                // returned by HighResClock.Now.
                return (new TimeStamp(HighResClock.Now, 0M));
            }
        }

        /// <summary>
        /// TimeStamp value indicating that the timestamp is not valid (has not been set).
        /// </summary>
        public static TimeStamp Invalid
        {
            get
            {
                // TimeStamp is a struct, so callers get a copy. Setting Valid on the returned
                // value does not change the shared Invalid value.
                return s_invalidTimestamp;
            }
        }
        #endregion


        #region Instance Properties

        /// <summary>
        /// Time of this timestamp, base time plus offset.
        /// </summary>
        public DateTime Time
        {
            get
            {
                // The offset is turned into ticks and rounded to a whole tick, so anything finer
                // than 100 ns is lost here. For example, an offset of 0.00000015 s is 1.5 ticks
                // before RSAMath.RoundLong rounds it.
                return new DateTime(m_baseTime.Ticks + RSAMath.RoundLong(m_highResOffset * ticksPerSecond));
            }
        }

        /// <summary>
        /// Time as total accumulated seconds.
        /// </summary>
        public decimal Seconds
        {
            get
            {
                // Counts seconds from DateTime tick zero and ignores Valid. For example,
                // 10,000,000 base ticks plus an offset of 0.25 gives 1.25.
                decimal ticks = m_baseTime.Ticks;
                return ticks * secondsPerTick + m_highResOffset;
            }
            set
            {
                // Need to calculate things in full precision and then assign to the members
                decimal valueInTicks = value / secondsPerTick;
                // The cast truncates toward zero, and the fractional tick moves into the offset.
                // For example, 1.00000025 s is 10,000,002.5 ticks, which gives a base of
                // 10,000,002 ticks and an offset of 0.00000005 s. Ticks below zero or past
                // DateTime.MaxValue make the DateTime constructor throw.
                long newBaseTicks = (long)valueInTicks;
                m_baseTime = new DateTime(newBaseTicks);
                m_highResOffset = (valueInTicks - newBaseTicks) * secondsPerTick;
                // Assigning Seconds always marks the stamp valid.
                m_valid = true;
            }
        }

        /// <summary>
        /// Indicates whether this TimeStamp is valid
        /// </summary>
        public bool Valid
        {
            get
            {
                return m_valid;
            }
            set
            {
                // Clearing Valid keeps the stored time, and the comparison operators still use it.
                m_valid = value;
            }
        }
        #endregion


        #region TimeStamp formatting

        /// <summary>Returns a string representation of the timestamp</summary>
        /// <returns>String representation of the timestamp.</returns>
        public override string ToString()
        {
            // Ignores Valid and uses the current culture's DateTime format, with the offset
            // already rounded to a tick.
            return this.Time.ToString();
        }

        /// <summary>Returns a string representation of the TimeStamp object in the format dd-mm-yyyy hh:mm:ss.ssssss.</summary>
        /// <param name="numDecimalPlacesSeconds">Decimal places to display in the seconds field(even if 0).</param>
        /// <returns>String representation of the TimeStamp object in 
        /// format dd-mm-yyyy hh:mm:ss.sssss</returns>
        public string ToString(int numDecimalPlacesSeconds)
        {
            return ToString(numDecimalPlacesSeconds, false);
        }

        /// <summary>Returns a string representation of the TimeStamp object with the date and the time on separate lines.</summary>
        /// <param name="numDecimalPlacesSeconds">Decimal places to display in the seconds field(even if 0).</param>
        /// <returns>String representation of the TimeStamp object in 
        /// format dd-mm-yyyy hh:mm:ss.sssss</returns>
        public string ToStringStacked(int numDecimalPlacesSeconds)
        {
            return ToString(numDecimalPlacesSeconds, true);
        }

        /// <summary>
        /// Returns a string representation of the TimeStamp object in the format dd-mm-yyyy hh:mm:ss.ssssss.
        /// </summary>
        /// <param name="numDecimalPlacesSeconds">Decimal places to display in the seconds field(even if 0).</param>
        /// <param name="stacked">if true - timestamp is stacked, otherwise in single line</param>
        /// <returns>String representation of the TimeStamp object in 
        /// format dd-mm-yyyy hh:mm:ss.sssss</returns>
        public string ToString(int numDecimalPlacesSeconds, bool stacked)
        {
            string retStr; 
            // An invalid stamp prints a fixed dash string instead of a time.
            if (m_valid == true)
            {
                // Get day part
                DateTime totalDateTime = this.Time;
                // Follows the current culture's short date pattern.
                string dayPart = totalDateTime.ToShortDateString();

                // Get hours part
                DateTime midnight = new DateTime(totalDateTime.Year, totalDateTime.Month, totalDateTime.Day);
                TimeStamp ms = new TimeStamp(midnight, 0M);
                decimal diff = TimeStamp.Difference(this, ms);
                int hours = (int)(diff / 3600);
                diff = diff - (hours * 3600);

                // Get seconds part
                int minutes = (int)(diff / 60);
                diff = diff - (minutes * 60);
                decimal d = RSAMath.Round(diff, numDecimalPlacesSeconds);
                string formatStr = "F" + numDecimalPlacesSeconds.ToString();
                // Hours and minutes are not zero-padded, and the seconds use fixed-point with
                // numDecimalPlacesSeconds digits. For example, this prints 9:5:7.25 for two
                // places.
                string timePart = hours + ":" + minutes + ":" + diff.ToString(formatStr);

                if (stacked == true)
                {
                    // The stacked form puts the date and time on separate lines with a bare "\n".
                    retStr = dayPart + "\n" + timePart;
                }
                else
                {
                    retStr = dayPart + " " + timePart;
                }
            }
            else
            {
                retStr = "---------";
            }
            return retStr;
        }
        #endregion


        #region Timestamp functions

        /// <summary>
        /// Set the value of this timestamp.
        /// </summary>
        /// <param name="baseTime">The baseTime.</param>
        /// <param name="offset">The offset timestamp with a value relative to the base time.</param>
        public void SetTime(DateTime baseTime, decimal offset)
        {
            m_baseTime = baseTime;
            m_highResOffset = offset;
            m_valid = true;
        }

        /// <summary>
        /// Set the value of this timestamp
        /// </summary>
        /// <param name="baseTime">The baseTime.</param>
        /// <param name="offset">The offset timestamp with a value relative to the base time.</param>
        public void SetTime(TimeStamp baseTime, decimal offset)
        {
            // The offset is added to the source's own offset. An invalid source resets this stamp
            // to an invalid one at tick zero.
            if (baseTime.Valid)
            {
                m_baseTime = baseTime.m_baseTime;
                m_highResOffset = baseTime.m_highResOffset + offset;
                m_valid = true;
            }
            else
            {
                m_baseTime = new DateTime(0);
                m_highResOffset = 0M;
                m_valid = false;
            }
        }


        /// <summary>Return the difference between a pair of TimeStamp objects as a decimal 
        /// containing the number of seconds</summary>
        /// <param name="ts1">First TimeStamp</param>
        /// <param name="ts2">Second TimeStamp</param>
        /// <returns>Difference between ts1 and ts2 in seconds</returns>
        public static decimal Difference(TimeStamp ts1, TimeStamp ts2)
        {    
            // Valid is not checked, so invalid stamps take part through their stored time. For
            // Invalid that time is tick zero.
            return ts1.Seconds - ts2.Seconds;
        }

        /// <summary>Add an offset to a TimeStamp</summary>
        /// <param name="ts">TimeStamp to add</param>
        /// <param name="offset">Offset to add to the TimeStamp</param>
        /// <returns>New TimeStamp that is equal to ts + offset</returns>
        public static TimeStamp Add(TimeStamp ts, decimal offset)
        {
			// Always returns a valid stamp, even when ts is invalid.
			return new TimeStamp(ts.m_baseTime, ts.m_highResOffset + offset);
        }
        #endregion
#region Operator Overloading

        /// <summary>Two timestamps are equal if they represent the same time</summary>
        /// <param name="ts1">First TimeStamp to compare</param>
        /// <param name="ts2">Second TimeStamp to compare</param>
        /// <returns>True if the TimeStamps are equal, false otherwise.</returns>
        public static bool operator ==(TimeStamp ts1, TimeStamp ts2)
        {
            // Compares only the total time, so different splits between base and offset are equal.
            // For example, base 1 s with offset 0 equals base 0 with offset 1. Valid is not part
            // of the test.
            return (Difference(ts1, ts2) == 0);
        }

        /// <summary>Two timestamps are unequal if they represent different times</summary>
        /// <param name="ts1">First TimeStamp to compare</param>
        /// <param name="ts2">Second TimeStamp to compare</param>
        /// <returns>True if the TimeStamps are not equal, false otherwise.</returns>
        public static bool operator !=(TimeStamp ts1, TimeStamp ts2)
        {
            return !(ts1==ts2);
        }

        /// <summary>The difference between the two timestamps is calculated, and the test
        /// is performed on that resulting decimal value</summary>
        /// <param name="ts1">First TimeStamp to compare</param>
        /// <param name="ts2">Second TimeStamp to compare</param>
        /// <returns>True if ts1 &lt;= ts2, false otherwise.</returns>
        public static bool operator <=(TimeStamp ts1, TimeStamp ts2)
        {
            return (Difference(ts1, ts2) <= 0);
        }

        /// <summary>The difference between the two timestamps is calculated, and the test
        /// is performed on that resulting decimal value</summary>
        /// <param name="ts1">First TimeStamp to compare</param>
        /// <param name="ts2">Second TimeStamp to compare</param>
        /// <returns>True if ts1 &gt;= ts2, false otherwise.</returns>
        public static bool operator >=(TimeStamp ts1, TimeStamp ts2)
        {
            return (Difference(ts1, ts2) >= 0);
        }

        /// <summary>The difference between the two timestamps is calculated, and the test
        /// is performed on that resulting decimal value</summary>
        /// <param name="ts1">First TimeStamp to compare</param>
        /// <param name="ts2">Second TimeStamp to compare</param>
        /// <returns>True if ts1 &lt; ts2, false otherwise.</returns>
        public static bool operator <(TimeStamp ts1, TimeStamp ts2)
        {
            return (Difference(ts1, ts2) < 0);
        }

        /// <summary>The difference between the two timestamps is calculated, and the test
        /// is performed on that resulting decimal value</summary>
        /// <param name="ts1">First TimeStamp to compare</param>
        /// <param name="ts2">Second TimeStamp to compare</param>
        /// <returns>True if ts1 &gt; ts2, false otherwise.</returns>
        public static bool operator >(TimeStamp ts1, TimeStamp ts2)
        {
            return (Difference(ts1, ts2) > 0);
        }

        /// <summary>Determines if the object passed in is equal to this instance.</summary>
        /// <param name="obj">Possible TimeStamp object</param>
        /// <returns>True if the object passed in is equal to this instance.  False otherwise.</returns>
        public override bool Equals(object obj)
        {
            try
            {
                // A null or non-TimeStamp obj makes the unboxing cast throw, and the catch hands
                // it to ValueType.Equals.
                TimeStamp ts = (TimeStamp)obj;
                return (this == ts);
            }
            catch
            {
                return base.Equals(obj);
            }
        }

        /// <summary>Returns a hashcode for the instance.</summary>
        /// <returns>hashcode for the instance.</returns>
        public override int GetHashCode()
        {
            return Seconds.GetHashCode();
        }

        #endregion


        #region Static members

        /// <summary>
        /// Built at tick zero with valid false. Invalid returns copies of this value.
        /// </summary>
        private static TimeStamp s_invalidTimestamp = new TimeStamp(false);
        #endregion
    }   // end of public struct TimeStamp
}   // end of Zalrotor.RF.RSA.Shared
