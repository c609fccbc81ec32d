using System;
using Zalrotor.RF.RSA.PiNativeWrapperdll;

/// <summary>
/// Maps the remote keyword for a search scalar operation to its setting name.
/// </summary>
public class SearchGlobals
{
    public static EnumMappings MapSearchScalarOperation = new EnumMappings();
    
    // Static Initializer for Global Variables
    static SearchGlobals()
    {
        // Enum mapping for SCPI SCALar OPERation
        MapSearchScalarOperation.Add("LT", "LessThan");
        // IMASk and OMASk test a value against a mask rather than against one limit.
        MapSearchScalarOperation.Add("GT", "GreaterThan");
        MapSearchScalarOperation.Add("IMASk", "InsideMask");
        MapSearchScalarOperation.Add("OMASk", "OutsideMask");
        MapSearchScalarOperation.FinishedAdds();
    }
}
