/*
 * Turns an eye or trellis diagram enum value into its measurement identifier string; any other
 * value yields null.
 */
using System;
using Zalrotor.RF.RSA.PiNativeWrapperdll;

public partial class DiagramGlobals
{
    public static String SetMeasId(DiagramEnum meas)
    {
        switch (meas)
        {
            case DiagramEnum.EyeDiagram:
                return "eyeDiagram";
            case DiagramEnum.TrellisDiagram:
                return "trellisDiagram";
        }

        return null;
    }
}
