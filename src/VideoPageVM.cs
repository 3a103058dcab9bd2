/// <summary>
/// View model for the video page, holding the asset it presents.
/// </summary>
public class VideoPageVM
{
    public Asset Asset;

    public VideoPageVM(Asset asset)
    {
        this.Asset = asset;
    }
}
