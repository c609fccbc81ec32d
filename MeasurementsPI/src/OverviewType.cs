/// <summary>The time and the frequency overview.</summary>
public enum OverviewType
{
    Time,
    Frequency
}
