using System;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Tells listeners which spectrogram line changed.
    /// </summary>
    public class ChangedLineEventArg : EventArgs
    {
        public ChangedLineEventArg(long lineNumber)
        {
            LineNumber = lineNumber;
        }

        public long LineNumber { get; private set; }
    }
}
