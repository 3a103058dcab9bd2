/*
 * Holds one artist's deserialized data and builds, on first use, the content sections shown on its
 * page. Assets are grouped by label and sorted by label priority, then a bio section follows when
 * one exists. The section list feeds the header list, the video playlist and the EP/jury checks;
 * each of these caches is built once and never rebuilt, so Assets and Bio must be set before any
 * of them is read. The previous/next methods walk a shared artist group as a ring and hand that
 * group on to the artist they return.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;
using Silphid.Extensions;
using UniRx;
using UnityEngine;

public class Artist : Entity
{
    /// <summary>
    /// Set by SetCurrentArtistGroup; GetPreviousArtist and GetNextArtist read it, so it must be set
    /// before either is called.
    /// </summary>
    private List<Artist> _currentArtistGroup;
    private ReadOnlyCollection<ArtistItem> _artistItems;
    private ReadOnlyCollection<Header> _headerNavs;
    private ReadOnlyCollection<string> _videoPlaylist;
    private Uri _photoUri;
    private RectTransform _firstHeaderScrollTransform;

    public string Bio;
    [JsonProperty("Type")] public int TypeInt;
    public string Image;
    public int? GenreId;
    public int? CityId;
    public List<Asset> Assets;
    public BoolReactiveProperty IsConsulted { get; } = new BoolReactiveProperty();

    public ArtistNode ArtistNode => (ArtistNode) Node;
    [JsonIgnore] public ArtistType Type;
    [JsonIgnore] public Genre Genre;
    [JsonIgnore] public City City;
    [JsonIgnore] public bool PageLoadedFromArtistMenu;
    public ReadOnlyCollection<ArtistItem> ArtistItems => _artistItems ?? (_artistItems = CreateArtistItemList().AsReadOnly());
    /// <summary>
    /// Built from the cached ArtistItems, so these are the same Header objects that
    /// SetHeaderScrollTransform matches against the views' headers.
    /// </summary>
    public ReadOnlyCollection<Header> HeaderNavs => _headerNavs ?? (_headerNavs = ArtistItems.Select(x => x.Header).ToList().AsReadOnly());
    public ReadOnlyCollection<string> VideoPlaylist => _videoPlaylist ?? (_videoPlaylist = CreateVideoPlayList().ToList().AsReadOnly());
    /// <summary>
    /// Null when Image is empty; otherwise Image is appended to Constants.ArtistPhoto, and a
    /// malformed result throws from the Uri constructor on first read.
    /// </summary>
    public Uri PhotoUri => _photoUri ?? (_photoUri = string.IsNullOrEmpty(Image) ? null : new Uri(Constants.ArtistPhoto + Image));
    /// <summary>
    /// Zero until SetHeaderScrollTransform has stored the first header's transform.
    /// </summary>
    public float FirstContentPosition => _firstHeaderScrollTransform != null ? _firstHeaderScrollTransform.anchoredPosition.y : 0f;

    public void SetHeaderScrollTransform(RectTransform content)
    {
        // Once a transform is stored, later calls return here, even when they pass different
        // content.
        if(_firstHeaderScrollTransform != null) return;
        var firstHeader = HeaderNavs.FirstOrDefault();
        if(firstHeader == null) return;
        
        // Each bio and asset-list view under content is paired with the header of its view model.
        var bioTransforms = content.GetComponentsInChildren<ArtistBioView>().Select(x => Tuple.Create(x.ViewModel.Header, x.transform as RectTransform));
        var assetTransforms = content.GetComponentsInChildren<AssetListView>().Select(x => Tuple.Create(x.ViewModel.Header, x.transform as RectTransform));
        var destinationTransform = bioTransforms.Concat(assetTransforms).ToList();

        // First throws if a view's header matches no entry in HeaderNavs.
        destinationTransform.ForEach((i, o) => HeaderNavs.First(h => h == o.Item1).SetScrollTransform(o.Item2));

        _firstHeaderScrollTransform = HeaderNavs.First().HeaderScrollTransform;
    }

    public void SetCurrentArtistGroup(List<Artist> currentArtistGroup)
    {
        _currentArtistGroup = currentArtistGroup;
    }

    public Artist GetPreviousArtist()
    {
        // A group of zero or one artist gives null; a null group throws here.
        if (_currentArtistGroup.Count <= 1)
            return null;

        var artistIndex = _currentArtistGroup.IndexOf(this);
        // Wraps around: with 3 artists, index 0 returns index 2. If this artist is not in the
        // group, IndexOf gives -1 and the last artist is returned as well.
        var previousArtist = artistIndex > 0 ? _currentArtistGroup[artistIndex - 1] : _currentArtistGroup[_currentArtistGroup.Count - 1];
        // The neighbour inherits the menu flag and the group, so navigation can continue from it.
        previousArtist.PageLoadedFromArtistMenu = this.PageLoadedFromArtistMenu;
        previousArtist.SetCurrentArtistGroup(_currentArtistGroup);
        return previousArtist;
    }

    public Artist GetNextArtist()
    {
        if (_currentArtistGroup.Count <= 1)
            return null;

        var artistIndex = _currentArtistGroup.IndexOf(this);
        // Wraps around: with 3 artists, index 2 returns index 0. If this artist is missing,
        // IndexOf's -1 also gives index 0.
        var nextArtist = artistIndex < _currentArtistGroup.Count - 1 ? _currentArtistGroup[artistIndex + 1] : _currentArtistGroup[0];
        nextArtist.PageLoadedFromArtistMenu = this.PageLoadedFromArtistMenu;
        nextArtist.SetCurrentArtistGroup(_currentArtistGroup);
        return nextArtist;
    }

    public bool IsEPAlbumExist => ArtistItems.Any(x => x.Header.Name == Label.EPAlbum.LabelName);

    public bool IsVideoJuryExist => ArtistItems.Any(x => x.Header.Name == Label.VideoJury.LabelName);

    private List<ArtistItem> CreateArtistItemList()
    {
        return OrderArtistItem(Assets, Bio).ToList();
    }

    private IEnumerable<ArtistItem> OrderArtistItem(IEnumerable<Asset> assets, string bio)
    {
        // Assets with equal Label form one AssetList, and the lists are ordered by Label.Priority,
        // for example EP (0), then Jury (1), then Performances (2). Assets must be non-null.
        var assetLists = assets
            .GroupBy(a => a.Label)
            .Select(x => new {Label = x.Key, List = new AssetList(x.Key, x.ToList())})
            .OrderBy(x => x.Label.Priority)
            .Select(x => x.List);

        foreach (var assetList in assetLists)
            yield return assetList;

        // The bio section always comes after every asset list and is skipped when the bio is null
        // or empty.
        if (!string.IsNullOrEmpty(bio))
            yield return new ArtistBio(bio);
    }

    private IEnumerable<string> CreateVideoPlayList() 
    { 
        // Collects the YoutubeId of each asset across all asset lists in section order, so every
        // asset needs a Link.
        return 
            ArtistItems
               .OfType<AssetList>()
               .SelectMany(x => x.Assets)
               .Select(asset => asset.YoutubeId);
    }
}
