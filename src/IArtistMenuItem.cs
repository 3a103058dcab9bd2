/// <summary>
/// An entry of the artist menu: an artist or a group of entries.
/// </summary>
public interface IArtistMenuItem
{
}
