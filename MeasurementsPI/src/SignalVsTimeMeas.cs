/// <summary>The signal versus time measurements.</summary>
public enum SignalVsTimeMeas
{
    IQVsTime,
    FrequencyVsTime,
    PhaseVsTime
}
