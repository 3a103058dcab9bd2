/*
 * Base header view: on load it hands its button to the header model and binds the header icon,
 * then completes at once.
 */
using System;
using UniRx;
using Silphid.Showzup;
using Silphid.Showzup.TextMeshPro;
using UnityEngine.UI;

public abstract class ArtistItemHeaderView<TViewModel> : View<TViewModel>, ILoadable
{
    public Image Image;
    public Button Button;

    public Header Header => ViewModel as Header;

    public virtual IObservable<Unit> Load()
    {
        // Stores this view's button on the model, so code holding only the header can reach the
        // button.
        Header.SetButton(Button);
        Bind(Image, Header.IconUri);

        return Observable.ReturnUnit();
    }
}
