/*
 * Maps each error-versus-time enum value (EVM, phase error, magnitude error) to its measurement
 * identifier string; any value outside these three cases makes SetMeasId return null.
 */
using System;
using Zalrotor.RF.RSA.PiNativeWrapperdll;

public partial class ErrorVsTimeGlobals
{
    public static EnumMappings MapConstellationDrawing;
    public static string MeasurementId;

    public static String SetMeasId(EvsTimeEnum meas)
    {
        switch (meas)
        {
            case EvsTimeEnum.EVM:
                return "evmVsTime";
            case EvsTimeEnum.PhaseError:
                return "phaseErrorVsTime";
            case EvsTimeEnum.MagnitudeError:
                return "magnitudeErrorVsTime";
        }

        return null;
    }
}
