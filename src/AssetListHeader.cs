/// <summary>
/// Header that takes its name and icon name from a label and records how many assets it covers.
/// </summary>
public class AssetListHeader : Header
{
    public int AssetCount { get; }
    
    public AssetListHeader(Label label, int assetCount)
    {
        Name = label.LabelName;
        IconName = label.HeaderIconName;
        
        AssetCount = assetCount;
    }

}
