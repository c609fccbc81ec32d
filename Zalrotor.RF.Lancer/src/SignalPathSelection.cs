namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// Which signal path of the RF input a spectrum measurement asks for (optimized for the RF
    /// end, the midpoint or the IF end, or chosen interactively).
    /// </summary>
    public enum SignalPathSelection
    {
        RfOptimized,
        MidpointOptimized,
        IfOptimized,
        Interactive
    }
}
