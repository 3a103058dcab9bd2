/*
 * Forwards screen views to the GoogleAnalyticsV4 component and starts its session on Start; the
 * other IGoogleAnalytics members do nothing, so pauses and hidden or UX events are not sent.
 */
using UnityEngine;
using UniRx;

public class GoogleAnalytics : MonoBehaviour, IGoogleAnalytics
{
    public GoogleAnalyticsV4 GoogleAnalyticsClass;

    private void Start()
    {
        GoogleAnalyticsClass.StartSession();
    }

    public void OnEnterForeground()
    {
    }

    public void OnExitForeground()
    {
    }

    public void ViewEvent(string name)
    {
        GoogleAnalyticsClass.LogScreen(name);
    }

    public void HiddenEvent(string name)
    {
    }

    public void OnUxActive()
    {
    }

    public void OnUxInactive()
    {
    }
}
