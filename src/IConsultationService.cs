/// <summary>
/// Contract for recording and querying whether an artist or an asset has been consulted.
/// </summary>
public interface IConsultationService
{
    void SetArtistConsulted(Artist artist);
    void SetAssetConsulted(Asset asset);
    bool GetArtistConsulted(Artist artist);
    bool GetAssetConsulted(Asset asset);
}
