/*
 * Maps the IQ-versus-time and frequency-versus-time enum values to measurement identifiers; any
 * other value makes SetMeasId return null.
 */
using System;
using Zalrotor.RF.RSA.PiNativeWrapperdll;

public partial class SignalVsTimeGlobals
{
    public static String SetMeasId(SignalVsTimeEnum meas)
    {
        switch (meas)
        {
            case SignalVsTimeEnum.IQVsTime:
                return "gpddIqVsTime";
            case SignalVsTimeEnum.FrequencyVsTime:
                return "freqDevVsTime";
        }

        return null;
    }
}
