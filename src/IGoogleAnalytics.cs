/// <summary>
/// Analytics hooks for foreground transitions, named view and hidden events, and UX activity
/// changes.
/// </summary>
public interface IGoogleAnalytics
{
    void OnEnterForeground();
    void OnExitForeground();
    void ViewEvent(string name);
    void HiddenEvent(string name);
    void OnUxActive();
    void OnUxInactive();
}
