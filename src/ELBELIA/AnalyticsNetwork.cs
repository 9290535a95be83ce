namespace ELBELIA
{
    /// <summary>
    /// Which networks an event is sent to: ForAnalytics reaches every network set up for tracking.
    /// </summary>
    public enum AnalyticsNetwork
    {
        ForAnalytics
    }
}
