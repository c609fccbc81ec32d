/// <summary>
/// Plain stand-in for the module-level helper the DPX support wrapper calls.
/// </summary>
internal static unsafe partial class Module1
{
    internal static int PathTestFunctionMC(DSPL.EastwoodDPXSupport* support)
    {
        return 0;
    }
}
