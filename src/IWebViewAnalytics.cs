/// <summary>
/// Analytics hooks for foreground changes, named view and hidden events, and UX activity.
/// </summary>
public interface IWebViewAnalytics
{
    void OnEnterForeground();
    void OnExitForeground();
    void ViewEvent(string name);
    void HiddenEvent(string name);
    void OnUxActive();
    void OnUxInactive();
}
