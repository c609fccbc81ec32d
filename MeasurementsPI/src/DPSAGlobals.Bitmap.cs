using Zalrotor.RF.RSA.PiNativeWrapperdll;

public partial class DPSAGlobals
{
    /// <summary>The bitmap as a binary block of its values (density floats or hit counts).</summary>
    public static unsafe void OutputBitmapResult(float[] values, ParseStatusSrun* status, DTOListSrun* outputlist)
    {
        CABase.CA.OutputBlock(values, status, outputlist);
    }

    public static unsafe void OutputBitmapResult(ushort[] values, ParseStatusSrun* status, DTOListSrun* outputlist)
    {
        CABase.CA.OutputBlock(values, status, outputlist);
    }
}
