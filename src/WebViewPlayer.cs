/*
 * Video player that plays an artist's playlist inside a single native web view placed below a
 * header. The web view is created on first navigation to the galaxy page or by Show, whichever
 * comes first. Its top margin follows the header's on-screen height. Show fills an HTML template
 * with the playlist and the start index, loads it and makes the view visible. Hide hides the view
 * and loads a blank page. Errors reported by the web view are logged and forwarded through
 * OnError.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Linq;
using Silphid.Sequencit;
using Silphid.Showzup;
using Zenject;

public class WebViewPlayer : IVideoPlayer
{
    // Public Fields

    public IObservable<string> OnError => _onError;

    // Private Fields

    private const string HTML_VIDEO_TEMPLATE = "video-template";
    private readonly Canvas _canvas;
    private readonly RectTransform _header;

    private string _template;
    private WebViewObject _webView;
    private readonly Subject<Unit> _loadComplete = new Subject<Unit>();
    private readonly Subject<string> _onError = new Subject<string>();
    private bool _isVisible;

    [Inject]
    internal INavigationPresenter _navigationPresenter;

    // Constructors

    public WebViewPlayer(RectTransform header)
    {
        _header = header;
        // The canvas is needed to convert the header rectangle into screen space for the margin.
        _canvas = header.GetComponentInParent<Canvas>();
        
        // Keeps the top margin equal to the header height whenever the header resizes. Before the
        // web view exists, this does nothing.
        _header.OnRectTransformDimensionsChangeAsObservable().Subscribe(_ =>
        {
            SetTopMargin();
        });
    }

    /// <summary>
    /// Creates the web view once, on the first navigation to the galaxy page, unless Show already has.
    /// </summary>
    [Inject]
    internal void PostInject()
        => _navigationPresenter.PostNavigation.To<GalaxyPage>().FirstOrDefault().Where(_ => _webView == null).SubscribeAndForget(_ => CreateWebView());
    
    // Public Methods

    public IObservable<Unit> Show(Asset asset)
    {
        // The template is loaded from Resources once and cached. Replace returns new strings, so
        // the cached copy keeps its placeholders for later calls.
        if (_template == null)
        {
            var text = Resources.Load<TextAsset> (HTML_VIDEO_TEMPLATE);
            _template = text.text;
        }

        // For example, ids a and b give the array text ['a','b'], and an empty playlist gives [].
        var playlist = asset.Artist.VideoPlaylist.Select(id => "'" + id + "'").ToArray();
        var playlistStr = string.Join(",", playlist);
        playlistStr = string.Format("[{0}]", playlistStr);
        
        var html = _template;
        // IndexOf gives -1 when the asset's video is not in its artist's playlist, and that value
        // is written into the page.
        var videoIndex = asset.Artist.VideoPlaylist.IndexOf(asset.YoutubeId);
        html = html.Replace("#video_index#", videoIndex.ToString());
        html = html.Replace("#video_playlist#", playlistStr);
        // Creates the web view here if navigation has not done so yet. PostInject's null check
        // then stops a second one from being created.
        if (_webView == null)
        {
            CreateWebView();
        }
        _isVisible = true;
        _webView.LoadHTML(html, null);
        _webView.SetVisibility(true);
        // Fires as soon as loading is requested. The same subject is returned on every call, so
        // earlier subscribers also get this signal; the caller's gets it when it subscribes.
        _loadComplete.OnNext(Unit.Default);
        return _loadComplete.StartWith(Unit.Default);
    }

    private void CreateWebView()
    {
        var webViewGameObject = new GameObject("WebViewObject");
        _webView = webViewGameObject.AddComponent<WebViewObject>();
        // Of the callbacks passed here, only the one that logs forwards its message to OnError;
        // the others ignore their messages.
        _webView.Init (
            msg => {},
            true,
            "Mozilla/5.0 (iPhone; CPU iPhone OS 7_1_2 like Mac OS X) AppleWebKit/537.51.2 (KHTML, like Gecko) Version/7.0 Mobile/11D257 Safari/9537.53",
            msg => {
                Debug.LogError("CallOnError[" + msg + "]"); 
                _onError.OnNext(msg);
            },
            msg => {},
            true
        );
        // Applies the current header height right away, since the resize subscription only reacts
        // to later changes.
        SetTopMargin();
    }

    public void Hide()
    {
        _isVisible = false;
        _webView?.SetVisibility(false);
        // Loading a blank page replaces the video page, so it no longer runs behind the hidden
        // view.
        _webView?.LoadURL("about:blank");
    }

    private void SetTopMargin()
    {
        // Left, right and bottom margins are zero. The top margin is the header's screen height,
        // truncated to whole pixels by the cast.
        _webView?.SetMargins(0, (int) _header.GetScreenRect(_canvas).height, 0, 0);
    }
}
