/// <summary>Which end of the replay selection a reanalysis command sets or queries.</summary>
public enum ReanalyzeSelect
{
    SELECT_ALL,
    START,
    STOP,
    MIN,
    MAX,
    PLAYING
}
