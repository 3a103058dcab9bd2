/*
 * Holds one deserialized media item of an artist and derives a display icon and a video id from
 * its link. ChronoAssets is set from outside and is the ordered list that GetNextAsset and
 * GetPreviousAsset step through as a ring.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UniRx;

public class Asset : Entity
{
    private const string VIDEO_IMAGE_URL = "res://ArtistPage/video_content";
    private const string AUDIO_IMAGE_URL = "res://ArtistPage/audio_content";

    public string Title;
    [JsonProperty("Label")]
    public string LabelData;
    public string Description;
    public System.DateTime? Date;
    public System.Uri Link;
    public bool IsAudio;

    [JsonIgnore] public Label Label;
    [JsonIgnore] public Artist Artist;
    [JsonIgnore] public float RandomSeed;
    [JsonIgnore] public List<Asset> ChronoAssets;
    [JsonIgnore] public string IconUrl => IsAudio ? AUDIO_IMAGE_URL : VIDEO_IMAGE_URL;

    private string _youtubeId;
    /// <summary>
    /// Needs a non-null Link. Takes everything after "watch?v=", so any following query parameters
    /// stay in the id; a link without it, such as a short link, gives its last path segment.
    /// </summary>
    [JsonIgnore] public string YoutubeId => _youtubeId ?? (_youtubeId = FilterYoutubeVideoId(Link.ToString()));
    [JsonIgnore] public AssetNode AssetNode => (AssetNode) Node;
    public BoolReactiveProperty IsConsulted { get; } = new BoolReactiveProperty();

    /// <summary>
    /// Hides Entity.Name: read through an Asset reference, Name gives Title; read through an Entity
    /// reference, it gives the base field.
    /// </summary>
    public new string Name => Title;

    public override string ToString() => Name;

    private string FilterYoutubeVideoId(string link)
    {
        var start = link.IndexOf("watch?v=");
        // A link ending in watch?v=abc gives abc, and a link ending in /abc also gives abc.
        return start < 0 ? link.Substring(link.LastIndexOf('/') + 1) : link.Substring(start + "watch?v=".Length);
    }

    public Asset GetNextAsset()
    {
        // Fewer than two assets give null; a null ChronoAssets throws here.
        if (ChronoAssets.Count <= 1)
            return null;

        var assetIndex = ChronoAssets.IndexOf(this);
        // Wraps from the last asset to the first; an asset missing from the list gets index -1 and
        // so yields the first.
        return assetIndex < ChronoAssets.Count - 1 ? ChronoAssets[assetIndex + 1] : ChronoAssets[0];
    }

    public Asset GetPreviousAsset()
    {
        if (ChronoAssets.Count <= 1)
            return null;

        var assetIndex = ChronoAssets.IndexOf(this);
        // Wraps from the first asset to the last; an asset missing from the list also yields the
        // last.
        return assetIndex > 0 ? ChronoAssets[assetIndex - 1] : ChronoAssets[ChronoAssets.Count - 1];
    }
}
