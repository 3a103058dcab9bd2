/// <summary>
/// Header whose display name and icon name are fixed, so its icon URIs are always the same.
/// </summary>
public class ArtistBioHeader : Header
{
    public ArtistBioHeader()
    {
        Name = "Biographie";
        IconName = "Bio";
    }

}
