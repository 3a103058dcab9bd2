using System.Collections.Generic;
using System.Linq;
using Silphid.Extensions;
using Silphid.Loadzup;
using UniRx;

/// <summary>
/// Loads the model from the content server, then joins what the data gives by id: artist types,
/// genres and cities, assets with their label, artist and timeline, the menu and the consulted
/// marks.
/// </summary>
public class ModelLoader : IModelLoader
{
    private readonly ILoader _loader;
    private readonly IConsultationService _consultationService;

    public ModelLoader(ILoader loader, IConsultationService consultationService)
    {
        _loader = loader;
        _consultationService = consultationService;
    }

    public IObservable<Model> Load() => _loader.Load<Model>(Constants.WebDataUri).Select(Join);

    private Model Join(Model model)
    {
        foreach (var artist in model.Artists)
        {
            artist.Type = ArtistType.FromId(artist.TypeInt);
            artist.Genre = model.Genres.FirstOrDefault(x => x.Id == artist.GenreId);
            artist.City = model.Cities.FirstOrDefault(x => x.Id == artist.CityId);
        }

        // An artist without a known type, genre or city has no place in the galaxy and is left out.
        model.Artists = model.Artists.Where(x => x.Type != null && x.Genre != null && x.City != null).ToList();

        // Fixed seed, so the timeline spiral is the same on every run.
        var random = new System.Random(123);
        foreach (var artist in model.Artists)
        {
            artist.Genre.Artists.Add(artist);
            artist.City.Artists.Add(artist);
            artist.Assets = artist.Assets ?? new List<Asset>();

            foreach (var asset in artist.Assets)
            {
                asset.Label = Label.RetrieveFromDataName(asset.LabelData);
                asset.Artist = artist;
                asset.RandomSeed = (float) random.NextDouble();

                asset.IsConsulted.Value = _consultationService.GetAssetConsulted(asset);
                asset.IsConsulted.WhereTrue().Subscribe(_ => _consultationService.SetAssetConsulted(asset));
            }

            artist.IsConsulted.Value = _consultationService.GetArtistConsulted(artist);
            artist.IsConsulted.WhereTrue().Subscribe(_ => _consultationService.SetArtistConsulted(artist));
        }

        model.Genres.ForEach(x => x.Relation = x.Artists.Count);

        // The timeline holds the dated assets only, oldest first; each asset browses along it.
        model.Assets = model.Artists.SelectMany(x => x.Assets).Where(x => x.Date.HasValue).OrderBy(x => x.Date.Value).ToList();
        model.Artists.SelectMany(x => x.Assets).ForEach(x => x.ChronoAssets = model.Assets);
        if (model.Assets.Count > 0)
        {
            model.AssetMinDate = model.Assets.First().Date.Value;
            model.AssetMaxDate = model.Assets.Last().Date.Value;
        }

        model.ArtistMenu = new ArtistMenu(model.Artists.ToArray());
        return model;
    }
}
