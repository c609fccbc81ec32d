using std;

/// <summary>
/// Stands in for the native helpers compiled into the pulse wrapper: the trend spectrum's FFT
/// length and the STL copiers of the std types.
/// </summary>
internal static unsafe partial class Module1
{
    internal static int FftLength(DSPL.SpectrumMetadata* spectrum)
    {
        return DSPL.SpectrumMetadata.FftLength(spectrum);
    }

    internal static void CopyBinary(BinaryCopier* destination, BinaryCopier* source)
    {
        *destination = *source;
    }

    internal static void CopyForward(ForwardCopier* destination, ForwardCopier* source)
    {
        *destination = *source;
    }

    internal static void CopyRange(RangeCopier* destination, RangeCopier* source)
    {
        *destination = *source;
    }

    internal static void SwapValues(SwapHelper* destination, SwapHelper* source)
    {
        SwapHelper t = *destination;
        *destination = *source;
        *source = t;
    }
}
