// Stand-in for the UniWebView plug-in (UniWebView, UniWebViewHelper, UniWebViewEdgeInsets): a web view is not rebuilt; it records and logs what it is asked.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UniWebViewEdgeInsets
{
    public int top, left, bottom, right;

    public UniWebViewEdgeInsets(int top, int left, int bottom, int right)
    {
        this.top = top;
        this.left = left;
        this.bottom = bottom;
        this.right = right;
    }

    public override string ToString() => $"{top},{left},{bottom},{right}";
}

public static class UniWebViewHelper
{
    public static int screenHeight => Screen.height;
    public static int screenWidth => Screen.width;

    public static string streamingAssetURLForPath(string path) => "file://" + Application.streamingAssetsPath + "/" + path;
}

public class UniWebView : MonoBehaviour
{
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public delegate void EvalJavaScriptFinishedDelegate(UniWebView webView, string result);

    public event LoadCompleteDelegate OnLoadComplete;
    public event EvalJavaScriptFinishedDelegate OnEvalJavaScriptFinished;

    public string url;
    public bool backButtonEnable = true;
    public bool toolBarShow;
    private UniWebViewEdgeInsets _insets = new UniWebViewEdgeInsets(0, 0, 0, 0);
    private readonly List<string> _evaluatedScripts = new List<string>();

    public string HTML { get; private set; }
    public bool Visible { get; private set; }
    public IReadOnlyList<string> EvaluatedScripts => _evaluatedScripts;

    public UniWebViewEdgeInsets insets
    {
        get => _insets;
        set
        {
            _insets = value;
            Log("insets " + value);
        }
    }

    public void Load()
    {
        HTML = null;
        Log("load " + url);
        CompleteNextFrame();
    }

    public void LoadHTMLString(string htmlString, string baseUrl)
    {
        url = baseUrl;
        HTML = htmlString;
        Log($"load html ({htmlString.Length} chars) base {baseUrl}");
        CompleteNextFrame();
    }

    // The edge is src's UniWebViewTransitionEdge (that file lives in src/, which this project cannot see).
    public void Show(bool fade = false, Enum direction = null, float duration = 0.4f, Action finishAction = null)
    {
        Visible = true;
        Log(fade ? $"show fade {direction} {duration}" : "show");
        // Runs the finish action at once, even when fading, whereas UniWebView runs it once the
        // transition ends.
        finishAction?.Invoke();
    }

    public void Hide(bool fade = false, Enum direction = null, float duration = 0.4f, Action finishAction = null)
    {
        Visible = false;
        Log(fade ? $"hide fade {direction} {duration}" : "hide");
        finishAction?.Invoke();
    }

    // No script engine: the evaluation finishes next frame with an empty result.
    public void EvaluatingJavaScript(string javaScript)
    {
        _evaluatedScripts.Add(javaScript);
        Log("eval " + javaScript);
        EngineLoop.Post(() =>
        {
            if (this != null)
                OnEvalJavaScriptFinished?.Invoke(this, "");
        });
    }

    // Nothing is drawn: no spinner, no background.
    public void SetShowSpinnerWhenLoading(bool show)
    {
    }

    public void SetBackgroundColor(Color color)
    {
    }

    /// <summary>
    /// Every load reports success with no error one frame later and fetches nothing, unlike
    /// UniWebView, which reports the page's real outcome.
    /// </summary>
    private void CompleteNextFrame() =>
        EngineLoop.Post(() =>
        {
            if (this != null)
                OnLoadComplete?.Invoke(this, true, null);
        });

    private void Log(string action) => Debug.Log($"[UniWebView] {action}");
}
