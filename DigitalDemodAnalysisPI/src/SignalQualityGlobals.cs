/*
 * Fixes the measurement identifier string for the signal quality measurement.
 */
using Zalrotor.RF.RSA.PiNativeWrapperdll;

public class SignalQualityGlobals
{
    public static string MeasurementId = "signalquality";
}
