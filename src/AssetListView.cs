/*
 * Loads the base item view and presents the assets with the "Simple" variant in parallel. Load
 * completes when both have finished.
 */
using System;
using Elmevex.Attributes;
using Silphid.Showzup;
using Silphid.Showzup.TextMeshPro;
using UniRx;

[ViewSize(800, 200), Asset("res://Views/AssetListView")]
public class AssetListView : ArtistItemView<AssetList>
{
    public ListControl ListControl;

    public override IObservable<Unit> Load()
    {
        return Observable.WhenAll
        (
            base.Load(),

            ListControl.Present(ViewModel.Assets, new Options { Variants = new[] { "Simple" } })
                .AsSingleUnitObservable()
        );
    }
}
