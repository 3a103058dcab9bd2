// Stand-in for the Google Analytics V4 plug-in: the analytics service is not rebuilt; sessions and screens are recorded and logged.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    private readonly List<string> _screens = new List<string>();

    public bool SessionStarted { get; private set; }
    public IReadOnlyList<string> Screens => _screens;

    public void StartSession()
    {
        SessionStarted = true;
        Debug.Log("[GoogleAnalytics] start session");
    }

    public void LogScreen(string title)
    {
        _screens.Add(title);
        Debug.Log("[GoogleAnalytics] screen " + title);
    }
}
