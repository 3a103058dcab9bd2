/*
 * Base view for artist page items that shows the header name and scrolled icon only after the icon
 * sprite has loaded. Subclasses bind their own content and then return this Load, so their load
 * completes when the icon step does.
 */
using UnityEngine.UI;
using TMPro;
using UniRx;
using Silphid.Showzup;
using System;
using Silphid.Extensions;
using Silphid.Loadzup;
using Silphid.Showzup.TextMeshPro;
using UnityEngine;
using Zenject;

public abstract class ArtistItemView<TViewModel> : View<TViewModel>, ILoadable
{
    public Image HeaderImage;
    public TextMeshProUGUI HeaderText;
    
    [Inject]
    internal ILoader _loader;
    
    private ArtistItem _item => ViewModel as ArtistItem;

    public virtual IObservable<Unit> Load()
    {
        // Both stay hidden until the sprite arrives. If loading fails, the error is replaced by an
        // empty sequence, so the load still completes but neither the text nor the image is shown.
        HeaderImage.enabled = false;
        HeaderText.enabled = false;
        
        return _loader.Load<Sprite>(_item.Header.ScrolledIconUri)
            .Do(sprite =>
            {
                this.Bind(HeaderText, _item.Header.Name);
                HeaderText.enabled = true;
            })
            .Catch((Exception ex) => Observable.Empty<Sprite>())
            .AutoDetach()
            .Do(sprite =>
            {
                HeaderImage.sprite = sprite;
                HeaderImage.enabled = true;
            })
            .AsUnitObservable();
    }

}
