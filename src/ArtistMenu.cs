/*
 * Builds a two-level artist menu: one first-level group holds artists grouped by audition city and
 * opens by default, and the other holds an alphabetical directory whose letter buckets are merged
 * into ranges. The menu is built on the first read of Items and the same list is returned after
 * that. Each leaf item pairs an artist with the list it is browsed within.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;

public class ArtistMenu
{
    /// <summary>
    /// Adjacent letter buckets are merged only while their combined count stays at or below this
    /// value.
    /// </summary>
    const int MaxGroupingItemLimit = 30;
    private readonly Artist[] _artists;

    private List<ArtistMenuItemGroupFirstLevel> _items;
    /// <summary>
    /// The menu is built on first access and cached, so later reads return the same list.
    /// </summary>
    public List<ArtistMenuItemGroupFirstLevel> Items => _items ?? (_items = CreateMenu());

    public ArtistMenu(Artist[] artists)
    {
        _artists = artists;
    }

    /// <summary>
    /// Artists are grouped by their City object, and the groups are ordered by city name. Emergent
    /// artists get no item, but each item's browsing list is the city's own Artists collection
    /// sorted by name, not the filtered group.
    /// </summary>
    private IEnumerable<IArtistMenuItem> GroupByAuditionCity()
    {
        return _artists
                .Where(a => a.City.IsAudition)
                .GroupBy(a => a.City)
                .OrderBy(a => a.Key.Name)
                .Select(a => new ArtistMenuItemGroupSecondLevel(a.Key.Name, a
                        .Where(x => x.Type != ArtistType.Emergent) //Avoid Emergents on the menu
                        .Select(x => (IArtistMenuItem)new ArtistMenuItem(x, a.Key.Artists.OrderBy(o => o.Name).ToList()))
                        .ToList(),
                    false));
    }

    /// <summary>
    /// Buckets artists sorted by name by their first character: digits go to "0-9", and other
    /// characters to their uppercased form after RemoveDiacritics. An empty name would throw on
    /// Name[0].
    /// </summary>
    IEnumerable<IArtistMenuItem> GroupByAlphabeticalOrder()
    {
        var orderedArtists = _artists.OrderBy(a => a.Name);
        var groupedAndSortedArtists = orderedArtists
            .GroupBy(a => char.IsDigit(a.Name[0]) ? "0-9" : a.Name[0].ToString().RemoveDiacritics().ToUpperInvariant())
            .Select(g => new Tuple<string, List<Artist>>(g.Key, g.ToList()));

        // One materialized sorted list is shared as the browsing list of every item in this
        // directory.
        var orderedArtistsList = orderedArtists.ToList();

        // Walks the buckets with one lookahead, and current accumulates merged buckets until it
        // must be emitted.
        var enumerator = groupedAndSortedArtists.GetEnumerator();
        // No artists means no groups at all.
        if (!enumerator.MoveNext())
            yield break;

        var current = enumerator.Current;

        while (enumerator.MoveNext())
        {
            // The digit bucket is always emitted alone. Otherwise the next bucket is merged in
            // only if the total stays at or below 30. For example, A=12 and B=10 give 22, so they
            // merge as "A-B". Adding C=15 would give 37, so "A-B" is emitted and C starts anew. A
            // third merge would give a title such as "A-B-C".
            if (current.Item1 == "0-9" || enumerator.Current.Item2.Count + current.Item2.Count > MaxGroupingItemLimit)
            {
                yield return new ArtistMenuItemGroupSecondLevel(current.Item1, current
                        .Item2
                        .Select(x => (IArtistMenuItem)new ArtistMenuItem(x, orderedArtistsList))
                        .ToList(),
                    false);
                current = enumerator.Current;
                continue;
            }

            current =
                new Tuple<string, List<Artist>>(string.Format("{0}-{1}", current.Item1, enumerator.Current.Item1),
                    current.Item2.Concat(enumerator.Current.Item2).ToList());
        }

        // Emits the last accumulated group, which the loop never reaches.
        yield return new ArtistMenuItemGroupSecondLevel(current.Item1, current
                .Item2
                .Select(x => (IArtistMenuItem) new ArtistMenuItem(x, orderedArtistsList))
                .ToList()
            , false);
    }


    private List<ArtistMenuItemGroupFirstLevel> CreateMenu()
    {
        var items = new List<ArtistMenuItemGroupFirstLevel>();
        // Only the city group opens by default; the directory relies on the false default.
        items.Add(new ArtistMenuItemGroupFirstLevel("Planète BRBR", GroupByAuditionCity().ToList(), true));
        items.Add(new ArtistMenuItemGroupFirstLevel("Répertoire Artistes", GroupByAlphabeticalOrder().ToList()));

        return items;
    }
}

/// <summary>
/// Leaf entry holding the artist and the list used to browse among its neighbours.
/// </summary>
public class ArtistMenuItem : IArtistMenuItem
{
    public Artist Artist { get; }
    public List<Artist> ArtistGroup { get; }

    public ArtistMenuItem(Artist artist, List<Artist> artistGroup)
    {
        Artist = artist;
        ArtistGroup = artistGroup;
    }
}

/// <summary>
/// Group node whose children may be leaves or further groups.
/// </summary>
public class ArtistMenuItemGroup : IArtistMenuItem
{
    public string Title { get; }
    public List<IArtistMenuItem> Childrens { get; }
    public bool OpenByDefault { get; }

    public ArtistMenuItemGroup(string title, List<IArtistMenuItem> childrens, bool openByDefault)
    {
        Title = title;
        Childrens = childrens;
        OpenByDefault = openByDefault;
    }
}

/// <summary>
/// Top-level menu group, distinct from a second-level group only by type.
/// </summary>
public class ArtistMenuItemGroupFirstLevel : ArtistMenuItemGroup
{
    public ArtistMenuItemGroupFirstLevel(string title, List<IArtistMenuItem> childrens, bool openByDefault = false) : base(title, childrens, openByDefault)
    {

    }
}

/// <summary>
/// Nested group, one per city or letter range.
/// </summary>
public class ArtistMenuItemGroupSecondLevel : ArtistMenuItemGroup
{
    public ArtistMenuItemGroupSecondLevel(string title, List<IArtistMenuItem> childrens, bool openByDefault = false) : base(title, childrens, openByDefault)
    {
    }
}
