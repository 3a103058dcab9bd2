/// <summary>
/// Base for artist page items; each subclass sets the header in its constructor.
/// </summary>
public class ArtistItem
{
    public Header Header { get; protected set; }
}
