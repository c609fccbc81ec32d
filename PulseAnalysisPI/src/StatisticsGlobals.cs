/*
 * Holds the statistics measurement id, matching the STATistics entry in PulseGlobals, and two
 * keyword tables for the statistics plot kind and the histogram vertical unit, both built in the
 * static constructor.
 */
using Zalrotor.RF.RSA.PiNativeWrapperdll;

public class StatisticsGlobals
{
    public static string MeasurementId = "pulsestatistics";

    public static EnumMappings MapPulseStatisticsPlot;
    public static EnumMappings MapPulseStatisticsHistogramVertUnit;
    
    static StatisticsGlobals()
    {
        MapPulseStatisticsPlot = new EnumMappings();
        MapPulseStatisticsPlot.Add( "TRENd",        "Trend" );
        MapPulseStatisticsPlot.Add( "FFT",          "FFT" );
        // TTRend and TRENd differ only by the leading T, and they map to separate values,
        // TimeTrend and Trend.
        MapPulseStatisticsPlot.Add( "TTRend",       "TimeTrend" );
        MapPulseStatisticsPlot.Add( "HISTogram",    "Histogram" );
        MapPulseStatisticsPlot.FinishedAdds();

        MapPulseStatisticsHistogramVertUnit = new EnumMappings();
        MapPulseStatisticsHistogramVertUnit.Add( "PERCent",        "Percent" );
        MapPulseStatisticsHistogramVertUnit.Add( "COUNt",        "Count" );
        MapPulseStatisticsHistogramVertUnit.FinishedAdds();
    }
}
