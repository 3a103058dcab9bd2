/*
 * Shows a biography item: binds the item's text into the text component, then runs the base header
 * loading and returns its result.
 */
using TMPro;
using UniRx;
using Silphid.Showzup;
using System;
using Elmevex.Attributes;
using Silphid.Showzup.TextMeshPro;

[ViewSize(800, 200)]
[Asset("res://Views/ArtistBioView")]
public class ArtistBioView : ArtistItemView<ArtistBio>
{
    public TextMeshProUGUI Text;

    public override IObservable<Unit> Load()
    {
        this.Bind(Text, ViewModel.Content);
        return base.Load();
    }
}
