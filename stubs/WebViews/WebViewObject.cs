// Stand-in for the WebViewObject web view plug-in: a web view is not rebuilt; it records and logs what it is asked.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    private Action<string> _onError, _onLoaded;

    public string Url { get; private set; }
    public string HTML { get; private set; }
    public bool Visible { get; private set; }

    public void Init(Action<string> cb = null, bool transparent = false, string ua = "", Action<string> err = null, Action<string> ld = null, bool enableWKWebView = false)
    {
        _onError = err;
        _onLoaded = ld;
        Log("init");
    }

    public void LoadURL(string url)
    {
        Url = url;
        HTML = null;
        Log("load " + url);
        LoadedNextFrame(url);
    }

    public void LoadHTML(string html, string baseUrl)
    {
        Url = baseUrl;
        HTML = html;
        Log($"load html ({html.Length} chars) base {baseUrl}");
        LoadedNextFrame(baseUrl);
    }

    public void SetVisibility(bool visible)
    {
        Visible = visible;
        Log(visible ? "show" : "hide");
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
        Log($"margins {left},{top},{right},{bottom}");
    }

    // For the host and tests: the page reports an error.
    public void RaiseError(string message)
    {
        Log("error " + message);
        _onError?.Invoke(message);
    }

    private void LoadedNextFrame(string url) =>
        EngineLoop.Post(() =>
        {
            if (this != null)
                _onLoaded?.Invoke(url);
        });

    private void Log(string action) => Debug.Log($"[WebViewObject] {action}");
}
