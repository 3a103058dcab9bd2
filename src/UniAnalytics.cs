/*
 * Sends analytics through a hidden UniWebView that loads a bridge page from StreamingAssets; each
 * IWebViewAnalytics call becomes a JavaScript function call evaluated in that page. The web view
 * is created by the [Inject] method, after injection, and evaluation results and load failures are
 * only logged.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using UniRx;
using Zenject;
using Object = System.Object;

public class UniAnalytics : IWebViewAnalytics
{
    private const string BRIDGE_PATH = "Analytics/bridge.html";
    private UniWebView _webView;
    
    [Inject]
    internal void PostInject()
    {
        CreateWebView();
    }

    private void CreateWebView()
    {
        var webViewGameObject = new GameObject("AnalyticsWebView");
        _webView = webViewGameObject.AddComponent<UniWebView>();
        _webView.OnLoadComplete +=
            delegate(UniWebView view, bool success, string errorMessage)
            {
                if (!success)
                {
                    Debug.LogError("Loading failed: " + errorMessage);
                }
            };

        // The view is configured without back button, spinner or toolbar and is hidden right after
        // Load is called, so the page runs without being seen.
        _webView.backButtonEnable = false;
        _webView.SetShowSpinnerWhenLoading(false);
        _webView.SetBackgroundColor(Color.red);
        _webView.toolBarShow = false;
        _webView.insets = new UniWebViewEdgeInsets(
            -UniWebViewHelper.screenHeight,
            -UniWebViewHelper.screenWidth,
            -UniWebViewHelper.screenHeight,
            -UniWebViewHelper.screenWidth);
        _webView.OnEvalJavaScriptFinished += OnEvalJavaScriptFinished;
        _webView.url = UniWebViewHelper.streamingAssetURLForPath(BRIDGE_PATH);
        _webView.Load();
        _webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);

        Debug.LogWarning("#UniAnalytics# Analytics webview created");
    }

    private void OnEvalJavaScriptFinished(UniWebView webView, string r)
    {
        Debug.LogWarning("#UniAnalytics# OnEvalJavaScriptFinished: " + r);
    }

    private void RunJavascript(string value)
    {
        // Calls made before the web view exists are logged and dropped.
        if (_webView == null)
        {
            Debug.LogError("#UniAnalytics# WebView not instanciated!");
            return;
        }

        _webView.EvaluatingJavaScript(value);
    }

    private static string EscapeJavascript(string value)
    {
        // Backslashes are doubled before quotes are escaped, so the added escapes are not doubled
        // again; Rock 'n' Roll becomes Rock \'n\' Roll and stays inside the quoted literal.
        return value?.Replace("\\", "\\\\").Replace("'", "\\'");
    }

    public void OnEnterForeground()
    {
        RunJavascript("onEnterForeground();");
    }

    public void OnExitForeground()
    {
        RunJavascript("onExitForeground();");
    }

    public void ViewEvent(string name)
    {
        // The escaped name is placed inside single quotes as the function's string argument.
        RunJavascript($"viewEvent('{EscapeJavascript(name)}');");
    }

    public void HiddenEvent(string name)
    {
        RunJavascript($"hiddenEvent('{EscapeJavascript(name)}');");
    }

    public void OnUxActive()
    {
        RunJavascript("onUxActive();");
    }

    public void OnUxInactive()
    {
        RunJavascript("onUxInactive();");
    }
}
