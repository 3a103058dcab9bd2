// The start, the tutorial, a failed load, analytics and the consulted marks,
// through the host's scenes and input lines; then the rules of the data's join that the start leaves.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Silphid.Showzup;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class StartTests
{
    private static Model ModelOf(Game game) => game.MainContainer.Resolve<global::Application>().RootViewModel;

    // The loading display first, then the data joined, the galaxy in City mode, the loading gone, the tutorial.
    [Fact]
    public void StartShowsLoadingThenBuildsTheGalaxyThenTheTutorial()
    {
        var states = new List<string>();
        Action watch = () =>
        {
            var loading = Object.FindObjectOfType<LoadingController>();
            var mode = Object.FindObjectOfType<NodeSystem>()?.CurrentMode.Value;
            var page = Object.FindObjectsOfType<NavigationControl>().FirstOrDefault(n => n.name == "NavigationControl")?.View.Value;
            var state = $"{(loading != null && loading.IsVisible.Value ? "loading" : "-")} {mode?.Name ?? "-"} {page?.GetType().Name ?? "-"}";
            if (states.LastOrDefault() != state)
                states.Add(state);
        };
        EngineLoop.Ticked += watch;
        Game game;
        try
        {
            game = AppFixture.NewGame();
        }
        finally
        {
            EngineLoop.Ticked -= watch;
        }
        Assert.Equal("loading - -", states.First());
        Assert.Equal("- City TutorialPage", states.Last());
        Assert.DoesNotContain(states, s => s.StartsWith("loading") && !s.EndsWith(" -"));
        Assert.Equal(new[] { "Montréal", "Québec", "Sherbrooke", "Gatineau" }, ModelOf(game).Cities.Select(c => c.Name));
        Assert.All(ModelOf(game).Artists, a => Assert.Same(a, a.Node.Entity));
        Assert.All(ModelOf(game).Assets, a => Assert.Same(a, a.Node.Entity));
        game.Execute("wait 1");
        Assert.Null(GameObject.Find("LoadingGroup"));
        Assert.Equal("page: TutorialPage", game.Show());
    }

    // Closing the tutorial records it and presents the galaxy alone in the history; the next start skips it.
    [Fact]
    public void ClosingTheTutorialPresentsTheGalaxyAndLaterStartsSkipIt()
    {
        var game = AppFixture.NewGame();
        Assert.Equal("", game.Execute("press CloseButton"));
        var galaxy = game.Show();
        Assert.StartsWith("page: GalaxyPage", galaxy);
        Assert.Contains("EmphasizedNameText: Montréal", galaxy);
        Assert.Contains("NameText: Gatineau", galaxy);
        Assert.Single(game.NavigationControl.History);
        Assert.False(game.NavigationControl.CanPop.Value);
        Assert.Equal(1, PlayerPrefs.GetInt(Constants.PlayerPrefTutorial));

        game = AppFixture.Restart();
        Assert.StartsWith("page: GalaxyPage", game.Show());
        Assert.Single(game.NavigationControl.History);
    }

    // No content server: the error page, no loading left shown, and nothing thrown in the frames after.
    [Fact]
    public void UnreachableContentServerShowsTheErrorPage()
    {
        var logs = new List<string>();
        Action<LogType, string> watch = (type, text) =>
        {
            if (type == LogType.Error || type == LogType.Exception)
                logs.Add(text);
        };
        Debug.Logged += watch;
        try
        {
            var game = AppFixture.NewGame(serverUp: false);
            Assert.Equal("page: ErrorPage", game.Show());
            game.Execute("pause");
            game.Execute("resume");
            game.Execute("wait 2");
            Assert.Equal("page: ErrorPage", game.Show());
        }
        finally
        {
            Debug.Logged -= watch;
        }
        Assert.StartsWith("Startup failed: ", Assert.Single(logs));
    }

    // Each page shown and each mode change reach both the analytics web view and Google Analytics; pause and
    // resume reach the web view; names are quoted with their quotes escaped.
    [Fact]
    public void PagesModesAndPausesAreReported()
    {
        var game = AppFixture.AtGalaxy();
        game.Execute("press GenreButton");
        game.Execute("wait 2");
        game.Execute("tap Hip-hop");
        game.Execute("pause");
        game.Execute("resume");

        var names = new[] { "City", "Tutorial", "Galaxy-City", "Genre", "Genre-Hip-hop" };
        var webView = Object.FindObjectsOfType<UniWebView>().Single(w => w.name == "AnalyticsWebView");
        Assert.Equal(names.Select(n => $"viewEvent('{n}');").Concat(new[] { "onExitForeground();", "onEnterForeground();" }),
            webView.EvaluatedScripts);
        Assert.Equal(names, game.GoogleAnalytics.GoogleAnalyticsClass.Screens);
        Assert.True(game.GoogleAnalytics.GoogleAnalyticsClass.SessionStarted);

        game.MainContainer.Resolve<IWebViewAnalytics>().ViewEvent(@"Artist-L'Orage \o/");
        Assert.Equal(@"viewEvent('Artist-L\'Orage \\o/');", webView.EvaluatedScripts.Last());
    }

    // An opened artist page and an opened video page mark their nodes consulted; saved on pause, the marks
    // come back after a restart, and only on those nodes.
    [Fact]
    public void ConsultedMarksSurviveARestart()
    {
        var game = AppFixture.AtGalaxy();
        game.Execute("tap Québec");
        Assert.Equal("", game.Execute("tap Dario Vent"));
        Assert.StartsWith("page: ArtistPage", game.Show());
        Assert.Equal("", game.Execute("press Le mot du juré"));
        Assert.StartsWith("page: VideoPage", game.Show());
        Assert.Equal(NodeIconUVs.GetUVs(ArtistType.Jury, true), game.FindNode("Dario Vent").GetComponent<MeshFilter>().mesh.uv);
        game.Execute("pause");

        game = AppFixture.Restart();
        Assert.StartsWith("page: GalaxyPage", game.Show());
        game.Execute("press ChronoButton"); // asset nodes show (and take their icon) in Chrono
        game.Execute("wait 2");
        var model = ModelOf(game);
        Vector2[] Uvs(string name) => model.Artists.Select(a => (Entity)a).Concat(model.Assets)
            .Single(e => (e is Asset a ? a.Title : e.Name) == name).Node.GetComponent<MeshFilter>().mesh.uv;
        Assert.Equal(NodeIconUVs.GetUVs(ArtistType.Jury, true), Uvs("Dario Vent"));
        Assert.Equal(NodeIconUVs.GetUVs(ArtistType.Jury, true), Uvs("Le mot du juré"));
        Assert.Equal(NodeIconUVs.GetUVs(ArtistType.Finaliste, false), Uvs("Eva Sable"));
        Assert.Equal(NodeIconUVs.GetUVs(ArtistType.Finaliste, false), Uvs("Sable chaud"));
    }

    // The join as the start leaves it: types from TypeInt (Id in declaration order), groups' artists, labels with the
    // unknown one falling back, the timeline of dated assets only, oldest first, and its bounds; a type name in the data
    // that is not one of the app's types is refused.
    [Fact]
    public void TheStartJoinsTheData()
    {
        var game = AppFixture.NewGame();
        var model = ModelOf(game);
        Artist A(string name) => model.Artists.Single(a => a.Name == name);
        Asset Of(string title) => model.Artists.SelectMany(a => a.Assets).Single(a => a.Title == title);

        Assert.Same(ArtistType.Emergent, A("Céline Nord").Type);
        Assert.Same(ArtistType.Participant, A("Bruno Lac").Type);
        Assert.Same(ArtistType.Finaliste, A("Eva Sable").Type);
        Assert.Same(ArtistType.Gagnant, A("Alma Rivière").Type);
        Assert.Same(ArtistType.Jury, A("Dario Vent").Type);
        Assert.Equal(new[] { "Alma Rivière", "Bruno Lac", "Céline Nord" }, model.Cities[0].Artists.Select(a => a.Name));
        Assert.Equal(new[] { "Bruno Lac", "Eva Sable", "Gaby Pluie" }, model.Genres[1].Artists.Select(a => a.Name));
        Assert.Same(model.Genres[1], A("Gaby Pluie").Genre);
        Assert.Same(model.Cities[3], A("Gaby Pluie").City);

        Assert.Same(Label.VideoJury, Of("Le mot du juré").Label);
        Assert.Same(Label.Capsules, Of("Quartier").Label);
        Assert.Same(Label.Unknown, Of("Avant-première").Label);
        Assert.Same(A("2Frères"), Of("Sans date").Artist);

        Assert.Equal(new[]
        {
            "Le fleuve", "Quartier", "Frangins", "Aurores", "En direct du Club", "Sable chaud", "Rencontre avec Alma",
            "Avant-première", "Premières gouttes", "Le mot du juré"
        }, model.Assets.Select(a => a.Title));
        Assert.Same(model.Assets, Of("Sans date").ChronoAssets);
        Assert.Equal(new DateTime(2017, 3, 3), model.AssetMinDate);
        Assert.Equal(new DateTime(2019, 6, 21), model.AssetMaxDate);

        var settings = game.MainContainer.Resolve<JsonSerializerSettings>();
        Assert.Throws<JsonSerializationException>(() => JsonConvert.DeserializeObject<object>("{\"$type\": \"System.Object\"}", settings));
    }
}
