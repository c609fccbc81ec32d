/*
 * Calls SetMeasId for the time overview before reading MeasurementId, then returns that
 * measurement's parameters, or null when the lookup yields nothing of that type.
 */
using Zalrotor.RF.Lancer.Measurements;
using Zalrotor.RF.RSA.PiNativeWrapperdll;

public partial class OverviewGlobals
{
    public static unsafe ITimeOverviewParameters GetTimeOverviewParams(ParseStatusSrun* status)
    {
        SetMeasId(OverviewType.Time);
        ITimeOverviewMeasurement measurement = CABase.CA.GetMeasurement(MeasurementId, status) as ITimeOverviewMeasurement;
        return measurement == null ? null : measurement.Parameters;
    }
}
