/*
 * Implements IVideoPlayer by filling an HTML template from Resources with an artist's YouTube
 * playlist and start index, then showing it in a UniWebView. One web view is created lazily, on
 * the first navigation to GalaxyPage or on the first Show, whichever comes first. It is then
 * reused. Hide hides it and blanks it rather than destroying it. The web view's top inset follows
 * the header's on-screen height: it is set at creation and again whenever the header is resized.
 * Load failures reach callers through OnError.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using Silphid.Sequencit;
using Silphid.Showzup;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

public class UniWebViewPlayer : IVideoPlayer
{
    private readonly Subject<Unit> _loadComplete = new Subject<Unit>();
    private readonly Subject<string> _onError = new Subject<string>();

    private readonly Canvas _canvas;
    private readonly RectTransform _header;

    public IObservable<string> OnError => _onError;

    private const string HTML_VIDEO_TEMPLATE = "video-template";
    [Inject]
    internal IWebViewAnalytics Analytics;
    [Inject]
    internal IGoogleAnalytics GoogleAnalytics;
    [Inject] internal INavigationPresenter _navigationPresenter;  
    private string _template;
    private UniWebView _webView;
    private bool _isVisible;
    
    public UniWebViewPlayer(RectTransform header)
    {
        _header = header;
        _canvas = header.GetComponentInParent<Canvas>();
        // Before the web view exists this does nothing, so CreateWebView calls SetTopMargin itself
        // to apply the first inset.
        _header.OnRectTransformDimensionsChangeAsObservable().Subscribe(_ => SetTopMargin()); 
    }

    [Inject]
    internal void PostInject()
    {
        // Builds the web view once, on the first navigation to a GalaxyPage, unless Show already has.
        _navigationPresenter.PostNavigation
            .To<GalaxyPage>()
            .FirstOrDefault()
            .Where(_ => _webView == null)
            .SubscribeAndForget(_ => CreateWebView());
    }

    public IObservable<Unit> Show(Asset asset)
    {
        if (_template == null)
        {
            // The template is read from Resources once and cached for later calls.
            var resource = Resources.Load<TextAsset>(HTML_VIDEO_TEMPLATE);
            _template = resource.text;
        }
                    
        // Quotes each id and joins them into a script array literal, e.g. ids a and b become
        // "['a','b']".
        var idArray = asset.Artist.VideoPlaylist
            .Select(id => "'" + id + "'")
            .ToArray();

        var list = string.Join(",", idArray);
        list = string.Format("[{0}]", list);
            
        // Strings are immutable, so the replacements below build a new string and the cached
        // template keeps its placeholders for the next Show.
        var html = _template;
        // The start index is the clip's position in the playlist: YoutubeId "b" in [a, b] puts "1"
        // in place of "#video_index#".
        var index = asset.Artist.VideoPlaylist.IndexOf(asset.YoutubeId);
        html = html.Replace("#video_index#", index.ToString());
        html = html.Replace("#video_playlist#", list);
        
        Analytics.ViewEvent("Video player");
        GoogleAnalytics.ViewEvent("Video player");
        
        if (_webView == null)
        {
            CreateWebView();
        }
        _isVisible = true;

        _webView.LoadHTMLString(html, null);
        _webView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
        // Fires as soon as loading is requested: to observers already subscribed, and to the
        // caller's when it subscribes.
        _loadComplete.OnNext(Unit.Default);
        
        return _loadComplete.StartWith(Unit.Default);
    }

    private void CreateWebView()
    {
        var webViewGameObject = new GameObject("WebView");
        _webView = webViewGameObject.AddComponent<UniWebView>();
        // Only failures are acted on; a successful load does nothing here.
        _webView.OnLoadComplete += delegate(UniWebView view, bool success, string errorMessage)
        {
            // A failed load is logged and forwarded to OnError subscribers.
            if (!success)
            {
                Debug.LogError("Loading failed: " + errorMessage);
                _onError.OnNext(errorMessage);
                return;
            }
        };
        _webView.backButtonEnable = false;
        _webView.SetShowSpinnerWhenLoading(false);
        _webView.SetBackgroundColor(Color.black);
        _webView.toolBarShow = true;
        SetTopMargin();
    }
        
    /// <summary>
    /// If no web view has been created yet, Hide only clears the flag.
    /// </summary>
    public void Hide()
    {
        _isVisible = false;
        _webView?.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
        // Loading "about:blank" replaces the video page, so the hidden view no longer holds it.
        if(_webView != null)_webView.url = "about:blank";
        _webView?.Load();
    }
    
    private void SetTopMargin()
    {
        // The header's screen height becomes the top inset, truncated to whole pixels: a height of
        // 120.7 gives 120.
        if (_webView != null)_webView.insets = new UniWebViewEdgeInsets((int)_header.GetScreenRect(_canvas).height, 0, 0, 0);
    }
}
