/*
 * Checks the content and browsing of the artist, asset, video and artist menu pages, mostly
 * through the text of game.Show and the fields of the page currently shown. Page<T> asserts the
 * type of the current view and returns it, so a test fails at once when navigation lands
 * elsewhere. Until polls in real time for loads that answer over HTTP, and Before checks that one
 * text appears ahead of another. Video tests read the HTML and visibility of the web view, and the
 * last test builds an ArtistMenu straight from artists to check how the directory groups names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class PageTests
{
    /// <summary>
    /// Assert.IsType throws when the view is another type and otherwise returns it typed.
    /// </summary>
    private static T Page<T>(Game game) => Assert.IsType<T>(game.NavigationControl.View.Value);

    // Real time for an HTTP answer (the photo) to arrive.
    private static bool Until(Game game, Func<bool> condition)
    {
        // Up to 2000 rounds of a 2 ms sleep and one frame, so at least about 4 s before giving up.
        for (var i = 0; i < 2000 && !condition(); i++)
        {
            Thread.Sleep(2);
            game.Step();
        }
        // The condition is tested once more so the caller can assert the final outcome.
        return condition();
    }

    /// <summary>
    /// First must be present and ahead of then; a missing then gives IndexOf -1 and fails, and the
    /// text is passed as the failure message.
    /// </summary>
    private static void Before(string first, string then, string text) => Assert.True(text.IndexOf(first) >= 0 && text.IndexOf(first) < text.IndexOf(then), text);

    [Fact]
    public void ArtistPageShowsTheArtistItsSectionsAndBrowsesItsGroup()
    {
        var game = AppFixture.AtGalaxy();
        game.Execute("tap Québec");
        game.Execute("tap Dario Vent");
        var show = game.Show();
        // The name, the genre with city, and the type text must be adjacent lines in this order.
        Assert.Contains("NameText: Dario Vent\nGenreCityText: Rock - Québec\nText: Juré de planète BRBR", show);
        Before("HeaderText: Vidéo du juré", "HeaderText: Biographie", show);
        var page = Page<ArtistPage>(game);
        // The photo arrives over HTTP, so the test polls rather than stepping a fixed number of
        // frames.
        Assert.True(Until(game, () => page.Photo.sprite != null));
        // This artist's type shows an icon container with a loaded sprite.
        Assert.True(page._type.IconContainer.activeSelf && page._type.Icon.sprite != null);

        // The header navigation: the bio's icon scrolls down to the bio, the first one back to the top.
        var headers = page.Artist.HeaderNavs;
        Assert.Equal(new[] { "Vidéo du juré", "Biographie" }, headers.Select(h => h.Name));
        headers[1].Button.Press();
        game.Wait(1);
        // A positive content y means the scroll view has moved down toward the biography.
        Assert.True(page.ScrollRect.content.anchoredPosition.y > 0);
        headers[0].Button.Press();
        game.Wait(1);
        Assert.Equal(0, page.ScrollRect.content.anchoredPosition.y, 3);

        // Next: Eva Sable has no photo and her page shows all the same; a swipe goes round to Dario.
        game.Execute("press NextButton");
        Assert.Contains("NameText: Eva Sable\nGenreCityText: Hip-hop - Québec\nText: Finaliste de planète BRBR", game.Show());
        Assert.Null(Page<ArtistPage>(game).Photo.sprite);
        game.Execute("drag -300 0");
        Assert.Contains("NameText: Dario Vent", game.Show());
    }

    [Fact]
    public void BrowsingWrapsWithinTheGroupShowingEachTypeAndAGroupOfOneHasNoArrows()
    {
        var game = AppFixture.AtGalaxy();
        // Genre mode is needed so that the Hip-hop group node exists to be tapped.
        game.Execute("press GenreButton");
        game.Execute("wait 2");
        game.Execute("tap Hip-hop");
        game.Execute("tap Bruno Lac");
        var participant = Page<ArtistPage>(game);
        Assert.Contains("Text: Participant de planète BRBR", game.Show());
        // A participant shows no type icon.
        Assert.False(participant._type.IconContainer.activeSelf);
        game.Execute("press PreviousButton"); // Bruno is the first of Hip-hop: round to the last, emergent
        var emergent = Page<ArtistPage>(game);
        Assert.Equal("Gaby Pluie", emergent.Artist.Name);
        // An emergent artist shows neither type text nor icon.
        Assert.False(emergent._type.Text.enabled || emergent._type.Icon.enabled);
        game.Execute("press NextButton");
        Assert.Equal("Bruno Lac", Page<ArtistPage>(game).Artist.Name);

        // A fresh game, so the camera starts from its default rotation.
        game = AppFixture.AtGalaxy();
        for (var i = 0; i < 4; i++)
            game.Execute("drag 300 0"); // Sherbrooke comes round to the front
        game.Execute("wait 1");
        game.Execute("tap Sherbrooke");
        game.Execute("tap 2Frères");
        var alone = Page<ArtistPage>(game);
        // A group of one gets neither a parent for browsing nor swipe detection.
        Assert.True(alone.NavParent == null && alone.SwipeDetection == null);
        game.Execute("press NextButton");
        game.Execute("drag -300 0");
        // Same instance: neither the press nor the swipe replaced the page.
        Assert.Same(alone, Page<ArtistPage>(game));
    }

    [Fact]
    public void AssetPageShowsTheAssetInFrenchAndBrowsesByDate()
    {
        var game = AppFixture.AtGalaxy();
        game.Execute("press ChronoButton");
        game.Execute("wait 2");
        // The year button moves the timeline so the asset node can be tapped.
        game.Execute("press 2018");
        game.Execute("wait 2");
        game.Execute("tap Frangins");
        Assert.Contains("DateText: 24 décembre 2017\nNameText: 2Frères\nGenreCityText: Électro - Sherbrooke\nAssetTitle: Frangins\nText: Participant de planète BRBR", game.Show());
        game.Execute("press NextButton");
        // Next goes to the asset that follows by date, across artists and cities.
        Assert.Contains("DateText: 3 mars 2018\nNameText: Céline Nord\nGenreCityText: Électro - Montréal\nAssetTitle: Aurores", game.Show());
        game.Execute("press PreviousButton");
        // Two steps back from the March asset lead past the first one to an earlier date.
        game.Execute("press PreviousButton");
        Assert.Contains("DateText: 15 septembre 2017\nNameText: Bruno Lac", game.Show());
        game.Execute("press AssetButton");
        // The asset button opens the video page for the asset currently shown.
        Assert.Equal("Quartier", Page<VideoPage>(game).Asset.Title);
    }

    [Fact]
    public void VideoPagePlaysTheArtistsPlaylistAtTheAssetAndBlanksOnLeaving()
    {
        // Shown before the first galaxy page: the caller hears it loaded, and the galaxy page makes no second web view.
        var game = AppFixture.NewGame();
        var player = game.MainContainer.Resolve<IVideoPlayer>();
        var loaded = false;
        // The loaded notice arrives before the next line, with no frame stepped.
        player.Show(game.MainContainer.Resolve<Application>().RootViewModel.Assets[0]).Subscribe(_ => loaded = true);
        Assert.True(loaded);
        player.Hide();
        // Closing the tutorial leads to the galaxy page.
        game.Execute("press CloseButton");

        game.Execute("press GenreButton");
        game.Execute("wait 2");
        game.Execute("tap Hip-hop");
        game.Execute("tap Bruno Lac");
        game.Execute("press Avant-première");
        Page<VideoPage>(game);
        // Exactly one web view carries this name, so Single also checks that no second one was
        // made.
        var web = UnityEngine.Object.FindObjectsOfType<UniWebView>().Single(w => w.name == "WebView");
        Assert.True(web.Visible);
        // The HTML holds the artist's playlist and the position of the pressed video.
        Assert.Contains("var playlist = ['bruno21','bruno22'];", web.HTML);
        Assert.Contains("var index = 1;", web.HTML);
        game.Execute("key Escape");
        Assert.Equal("Bruno Lac", Page<ArtistPage>(game).Artist.Name);
        // Leaving the video page hides the web view and points it at a blank page.
        Assert.False(web.Visible);
        Assert.Equal("about:blank", web.url);
    }

    [Fact]
    public void WebViewPlayerPlaysOnItsWebViewAndReportsItsErrors()
    {
        var game = AppFixture.AtGalaxy();
        // The player is built on the game's header and given its dependencies through the
        // container.
        var player = new WebViewPlayer(game.Header);
        game.MainContainer.Inject(player);
        var errors = new List<string>();
        player.OnError.Subscribe(errors.Add);
        var model = game.MainContainer.Resolve<Application>().RootViewModel;
        var loaded = false;
        player.Show(model.Assets.Single(a => a.Title == "Rencontre avec Alma")).Subscribe(_ => loaded = true);
        Assert.True(loaded);
        game.Execute("tap Québec");
        game.Execute("press BackButton"); // its first galaxy page after Show: the same web view
        // Single: only one WebViewObject exists across both pages.
        var web = UnityEngine.Object.FindObjectsOfType<WebViewObject>().Single();
        Assert.True(web.Visible);
        Assert.Contains("var playlist = ['alma11','alma12','alma13'];", web.HTML);
        Assert.Contains("var index = 2;", web.HTML);
        // A raised error reaches the player's OnError stream unchanged.
        web.RaiseError("net::ERR_FAILED");
        Assert.Equal(new[] { "net::ERR_FAILED" }, errors);
        player.Hide();
        Assert.False(web.Visible);
        Assert.Equal("about:blank", web.Url);
    }

    [Fact]
    public void ArtistMenuOpensGroupsAndArtistsAndClosesInPortrait()
    {
        var game = AppFixture.AtGalaxy();
        game.Execute("press ListMenuBtn");
        var show = game.Show();
        Assert.StartsWith("page: ArtistMenuPage", show);
        foreach (var text in new[] { "Counter: (2 artistes)\nName: Montréal", "Name: Québec", "Name: Planète BRBR", "Name: Répertoire Artistes" })
            Assert.Contains(text, show);
        // The menu holds portrait even after landscape is asked for below.
        Assert.True(Screen.height > Screen.width);
        game.Execute("orientation LandscapeLeft");
        Assert.True(Screen.height > Screen.width);

        game.Execute("press Répertoire Artistes");
        game.Execute("wait 0.5");
        show = game.Show();
        Assert.DoesNotContain("Montréal", show); // one section open at a time
        // Counters use the singular for one artist and the plural otherwise.
        Assert.Contains("Counter: (1 artiste)\nName: 0-9\nCounter: (7 artistes)\nName: A-B-C-D-E-F-G", show);
        game.Execute("press A-B-C-D-E-F-G");
        game.Execute("wait 0.5");
        game.Execute("press Bruno Lac");
        Assert.Contains("NameText: Bruno Lac", game.Show());
        game.Execute("press NextButton"); // the directory's group, emergent artists included
        Assert.Contains("NameText: Céline Nord", game.Show());

        // Escape from the artist page goes back to the menu, not to the galaxy.
        game.Execute("key Escape");
        Page<ArtistMenuPage>(game);
        game.Execute("press Close");
        Page<GalaxyPage>(game);
        // Closing the menu applies the landscape orientation requested while it was open.
        Assert.True(Screen.width > Screen.height);
        game.Execute("press ListMenuBtn");
        // Escape on the menu page itself returns to the galaxy.
        game.Execute("key Escape");
        Page<GalaxyPage>(game);
    }

    [Fact]
    public void DirectoryMergesLettersUpTo30AndKeepsDigitsApart()
    {
        Artist A(string name) => new Artist { Name = name, City = new City(), Type = ArtistType.Participant };
        // Twenty names starting with A, ten with B, then one C, two starting with digits and one
        // accented E.
        var artists = Enumerable.Range(10, 20).Select(i => A("A" + i)).Concat(Enumerable.Range(10, 10).Select(i => A("B" + i)))
            .Concat(new[] { A("Carl"), A("1Up"), A("9Lives"), A("Éric") });
        // Items[1] is taken as the directory section, whose children are the letter groups.
        var directory = new ArtistMenu(artists.ToArray()).Items[1].Childrens.Cast<ArtistMenuItemGroupSecondLevel>().ToList();
        // A and B merge because 20 + 10 = 30 stays within the limit; C and É join as C-E, and the
        // digits stay apart as 0-9.
        Assert.Equal(new[] { "0-9", "A-B", "C-E" }, directory.Select(g => g.Title));
        Assert.Equal(new[] { 2, 30, 2 }, directory.Select(g => g.Childrens.Count));
    }
}
