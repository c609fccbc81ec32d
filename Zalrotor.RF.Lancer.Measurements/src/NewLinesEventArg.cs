using System;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Tells listeners how many lines were added to the spectrogram.
    /// </summary>
    public class NewLinesEventArg : EventArgs
    {
        public NewLinesEventArg(long numberNewLines)
        {
            NumberNewLines = numberNewLines;
        }

        public long NumberNewLines { get; private set; }
    }
}
