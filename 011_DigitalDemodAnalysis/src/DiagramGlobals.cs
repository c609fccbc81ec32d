using System;
using Zalrotor.RF.RSA.PiNativeWrapperdll;

/// <summary>
/// Turns a diagram selector into its measurement id.
/// </summary>
public class DiagramGlobals
{
    /// <summary>
    /// Returns null for any enum value other than eye or trellis.
    /// </summary>
    public static String SetMeasId(DiagramEnum meas)
    {
        switch (meas)
        {
            case DiagramEnum.eye:
                return "eyeDiagram";
            case DiagramEnum.trellis:
                return "trellisDiagram";
        }

        return null;
    }
}
