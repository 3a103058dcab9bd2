/// <summary>
/// Contract for pages that expose a name used for analytics.
/// </summary>
public interface IAnalyticsPage
{
    string AnalyticsName { get; }
}
