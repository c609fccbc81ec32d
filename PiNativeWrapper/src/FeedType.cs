/// <summary>The kind of data a search feed takes its results from.</summary>
public enum FeedType
{
    FEED_RF,
    FEED_IF,
    FEED_IQ,
    FEED_AUDIO,
    FEED_OTHER_TD
}
