using UnityEngine;

/// <summary>
/// Keeps the consulted marks in the player preferences, one key per artist or asset id.
/// </summary>
public class ConsultationService : IConsultationService
{
    public void SetArtistConsulted(Artist artist) => PlayerPrefs.SetInt(ArtistKey(artist), 1);

    public void SetAssetConsulted(Asset asset) => PlayerPrefs.SetInt(AssetKey(asset), 1);

    public bool GetArtistConsulted(Artist artist) => PlayerPrefs.GetInt(ArtistKey(artist), 0) == 1;

    public bool GetAssetConsulted(Asset asset) => PlayerPrefs.GetInt(AssetKey(asset), 0) == 1;

    private static string ArtistKey(Artist artist) => "Consulted.Artist." + artist.Id;

    private static string AssetKey(Asset asset) => "Consulted.Asset." + asset.Id;
}
