using System.Collections.Generic;
using DG.Tweening;
using Silphid.Showzup;
using UniRx;
using UnityEngine;

/// <summary>
/// The artist page's row of section icons; tapping one scrolls the page to its section.
/// </summary>
public class ArtistItemHeaderNavControl : MonoBehaviour
{
    public ListControl ListControl;
    public float ScrollDuration = 0.4f;

    private Artist _artist;
    private RectTransform _content;

    public void Init(Artist artist, RectTransform content)
    {
        _artist = artist;
        _content = content;
    }

    /// <summary>
    /// Completes once every header view is presented; each view has handed its button to its header.
    /// </summary>
    public IObservable<Unit> SetItems(IEnumerable<Header> headers) =>
        ListControl.Present(headers)
            .Do(view =>
            {
                var header = (Header) view.ViewModel;
                header.Button.OnClickAsObservable().Subscribe(_ => ScrollTo(header)).AddTo(this);
            })
            .AsSingleUnitObservable();

    /// <summary>
    /// The first section rests at the top; any other is scrolled up to where the first one rests.
    /// </summary>
    private void ScrollTo(Header header)
    {
        _artist.SetHeaderScrollTransform(_content);
        var scrolled = GetComponentInParent<ArtistPage>().ScrollRect.content;
        var target = _artist.FirstContentPosition - header.ContentPosition;

        DOTween.To(() => scrolled.anchoredPosition.y, y => scrolled.anchoredPosition = new Vector2(scrolled.anchoredPosition.x, y), target, ScrollDuration)
            .SetEase(Ease.InOutQuad);
    }
}
