namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// A range of spectrogram line numbers, First to Last inclusive (empty when Last &lt; First).
    /// A value type: copies do not share changes.
    /// </summary>
    public struct LineRange
    {
        public long First;
        public long Last;

        public LineRange(long first, long last)
        {
            First = first;
            Last = last;
        }

        /// <summary>
        /// Gets the number of lines in the range.
        /// </summary>
        public long Range
        {
            get { return Last >= First ? Last - First + 1 : 0; }
        }

        public bool InRange(long lineNumber)
        {
            return lineNumber >= First && lineNumber <= Last;
        }

        /// <summary>
        /// Makes the range empty, keeping its first line.
        /// </summary>
        public void ResetRangeToZero()
        {
            Last = First - 1;
        }

        public static bool operator ==(LineRange a, LineRange b)
        {
            return a.First == b.First && a.Last == b.Last;
        }

        public static bool operator !=(LineRange a, LineRange b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is LineRange && this == (LineRange)obj;
        }

        public override int GetHashCode()
        {
            return First.GetHashCode() ^ Last.GetHashCode();
        }
    }
}
