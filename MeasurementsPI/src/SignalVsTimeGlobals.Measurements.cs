/*
 * Each lookup sets the shared static MeasurementId from meas via SetMeasId, then fetches that
 * measurement from CABase.CA.
 */
using Zalrotor.RF.Lancer.Measurements;
using Zalrotor.RF.RSA.PiNativeWrapperdll;

public partial class SignalVsTimeGlobals
{
    public static unsafe IIQVsTimeMeasurement GetIQmeas(ParseStatusSrun* status, SignalVsTimeMeas meas)
    {
        SetMeasId(meas);
        return CABase.CA.GetMeasurement(MeasurementId, status) as IIQVsTimeMeasurement;
    }

    public static unsafe ISignalVsTimeParameters GetMeasurementParameters(SignalVsTimeMeas meas, ParseStatusSrun* status)
    {
        // An unlisted meas keeps the previous id, and a measurement of another type gives null.
        SetMeasId(meas);
        ISignalVsTimeMeasurement measurement = CABase.CA.GetMeasurement(MeasurementId, status) as ISignalVsTimeMeasurement;
        return measurement == null ? null : measurement.Parameters;
    }
}
