/// <summary>
/// Artist item that carries biography text and is paired with a fixed biography header.
/// </summary>
public class ArtistBio : ArtistItem
{
    public string Content;

    public ArtistBio(string content)
    {
        Header = new ArtistBioHeader();
        Content = content;
    }
}
