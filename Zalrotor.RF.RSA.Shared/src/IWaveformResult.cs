/*
 * Declares a result that wraps an IWaveform, set together with an AcquisitionTimeSpan and exposing
 * the current and prefiltered waveforms, point lookup, ranges, units and change events.
 */
namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Result holding a waveform.
    /// </summary>
    public interface IWaveformResult : IResult, IDisposed2
    {
        SetVal SetValue(IWaveform waveform, AcquisitionTimeSpan timeSpan);
        SetVal SetValue(IWaveform waveform, AcquisitionTimeSpan timeSpan, bool fullResults);
        IWaveform GetPrefilteredValue();
        IWaveform GetValue();
        WaveformPoint GetClosestPoint(double x);
        void GetYRange(out float min, out float max);
        void GetXRange(out double min, out double max);
        /// <summary>
        /// Takes an X interval and returns a start and an end TimeStamp through out parameters.
        /// </summary>
        void GetInputDataRange(double startX, double endX, out TimeStamp startTimestamp, out TimeStamp endTimestamp);
        double ConvertX(double val, UnitsType fromUnits, UnitsType toUnits);
        /// <summary>
        /// Returns double even though the Y value comes in as float, unlike IWaveform.ConvertY,
        /// which returns float.
        /// </summary>
        double ConvertY(float val, UnitsType fromUnits, UnitsType toUnits);
        bool MinMax { get; set; }
        WaveformPoint this[int index] { get; }
        int Count { get; }
        UnitsType XUnits { get; }
        UnitsType YUnits { get; }
        ITraceParameters Parameters { get; }
        bool EquallySpacedX { get; }
        event System.EventHandler ValueChanged;
        event System.EventHandler CountChanged;
        event System.EventHandler ValueChanged2;
        event System.EventHandler YUnitsChanged;
        event System.EventHandler XUnitsChanged;
    }
}
