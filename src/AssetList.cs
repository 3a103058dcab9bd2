/*
 * Artist item holding a list of assets, with a header built from the label and the asset count.
 */
using System.Collections.Generic;

public class AssetList : ArtistItem
{
    public List<Asset> Assets;

    public AssetList(Label label, List<Asset> assets)
    {
        Assets = assets;
        Header = new AssetListHeader(label, assets.Count);
    }
}
