/*
 * Header that shows the asset count as text, bound before the base header loads.
 */
using System;
using Elmevex.Attributes;
using Silphid.Showzup;
using Silphid.Showzup.TextMeshPro;
using UniRx;

[ViewSize(152, 116), Asset("res://Views/AssetListHeaderView")]
public class AssetListHeaderView : ArtistItemHeaderView<AssetListHeader>
{
    public TMPro.TextMeshProUGUI Count;

    public override IObservable<Unit> Load()
    {
        this.Bind(Count, ViewModel.AssetCount.ToString());

        return base.Load();
    }
}
