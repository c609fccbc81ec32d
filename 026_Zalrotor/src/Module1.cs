using std;

/// <summary>
/// Stands in for the native helpers compiled into the pulse wrapper: the trend spectrum's FFT
/// length and the STL copiers of the std types.
/// </summary>
internal static unsafe partial class Module1
{
    internal static int wq(DSPL.SpectrumMetadata* spectrum)
    {
        return DSPL.SpectrumMetadata.FftLength(spectrum);
    }

    internal static void uj(BinaryCopier* destination, BinaryCopier* source)
    {
        *destination = *source;
    }

    internal static void vl(ForwardCopier* destination, ForwardCopier* source)
    {
        *destination = *source;
    }

    internal static void vm(RangeCopier* destination, RangeCopier* source)
    {
        *destination = *source;
    }

    internal static void xv(SwapHelper* destination, SwapHelper* source)
    {
        SwapHelper t = *destination;
        *destination = *source;
        *source = t;
    }
}
