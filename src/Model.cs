/*
 * Holds the loaded data set: the artist, city, genre and asset lists, the asset date range and the
 * artist menu.
 */
using System;
using System.Collections.Generic;

public class Model
{
    public List<Artist> Artists;
    public List<City> Cities;
    public List<Genre> Genres;
    public List<Asset> Assets;

    public DateTime AssetMinDate;
    public DateTime AssetMaxDate;

    public ArtistMenu ArtistMenu;
}
