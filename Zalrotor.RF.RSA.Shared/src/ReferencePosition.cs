using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Defines the various postion of a waveform or point.
    /// </summary>
    [Serializable()]
    public enum ReferencePosition
    {
        /// <summary>
        /// Reference position is bases on the location of the Measurement Frequency.
        /// </summary>
        MeasurementFrequency = 0,

        /// <summary>
        /// Reference position is bases upon a Analysis display window.
        /// </summary>
        AnalysisWindow = 1,

        /// <summary>
        /// Reference position is a specified value defined by RefPoint.
        /// </summary>
        Value = 2
    }
}
