using System;
using System.Linq;
using Silphid.Abstracam;
using UnityEngine;
using Vectrosity;
using Xunit;
using Object = UnityEngine.Object;

public class ChronoTests
{
    private static Game InChrono()
    {
        var game = AppFixture.AtGalaxy();
        game.Execute("press ChronoButton");
        game.Execute("wait 2");
        return game;
    }

    private static DateTime Date(Game game) => game.MainContainer.Resolve<IChronoInput>().CurrentDate.Value;

    private static Vector3 CameraOf(Game game, string id) => game.MainContainer.ResolveId<ICamera>(id).Perspective.Value.Position;

    private static ChronoMonth[] MonthLabels() => Object.FindObjectsOfType<ChronoMonth>();

    private static string Months() => string.Join(" ", MonthLabels().Select(m => m.Text.text));

    // The highlighted years: the year buttons whose text has the highlight colour.
    private static string Highlighted() => string.Join(" ", Object.FindObjectsOfType<ChronoYear>()
        .Where(y => y.Text.color == y.Hightlight && y.Hightlight != y.Normal).Select(y => y.Year));

    private static bool Near(DateTime a, DateTime b) => Math.Abs((a - b).TotalMinutes) < 1;

    [Fact]
    public void ChronoShowsTheTimelineItsYearsAndMonthsAndLeavesForTheGalaxy()
    {
        var game = InChrono();
        var system = game.MainContainer.Resolve<IChronoSystem>();
        var show = game.Show();
        Assert.Contains("chrono: ChronoPage", show);
        Assert.Contains("Text: 2017\nText: 2018\nText: 2019\n", show);
        Assert.Contains("févr.\nMonthTemplate(Clone): mars\nMonthTemplate(Clone): avr.\nMonthTemplate(Clone): mai\nMonthTemplate(Clone): juin\n", show);
        Assert.Equal("2019", Highlighted());
        // The asset nodes along the timeline, the artist nodes gone, the asset line drawn, the chrono camera in charge.
        var assets = Object.FindObjectsOfType<AssetNode>();
        Assert.Equal(10, assets.Length);
        Assert.All(assets, n => Assert.Equal(system.GetZFromDate(((Asset)n.Entity).Date.Value), n.transform.position.z, 2));
        Assert.Empty(Object.FindObjectsOfType<ArtistNode>());
        var line = Object.FindObjectsOfType<VectorObject3D>().Single(v => v.name == "AssetLine");
        Assert.True(line.GetComponent<Renderer>().enabled);
        Assert.Equal(10, line.Points.Count);
        Assert.Equal(CameraOf(game, "ChronoCamera"), game.Camera.transform.position);

        // The first year: its button highlighted, the months before the first asset's date.
        game.Execute("press 2017");
        game.Execute("wait 3");
        Assert.Equal(system.MinDate, Date(game));
        Assert.Equal("2017", Highlighted());
        Assert.Contains("nov.\nMonthTemplate(Clone): déc.\nMonthTemplate(Clone): janv.\nMonthTemplate(Clone): févr.\nMonthTemplate(Clone): mars\n", game.Show());

        // A drag to the left scrolls to later dates; a vertical drag rolls the view about the timeline, the date kept.
        game.Execute("drag -300 0");
        game.Execute("wait 1");
        var date = Date(game);
        Assert.True(date > system.MinDate.AddMonths(2));
        Assert.NotEqual("nov. déc. janv. févr. mars", Months());
        var before = game.Camera.transform.position;
        game.Execute("drag 0 200");
        game.Execute("wait 1");
        Assert.Equal(date, Date(game));
        Assert.True(Math.Abs(game.Camera.transform.position.y - before.y) > 5);

        // Back to City: artist nodes and the orbit camera return, the Chrono page and asset nodes go.
        game.Execute("press CityButton");
        game.Execute("wait 2");
        Assert.DoesNotContain("chrono:", game.Show());
        Assert.Equal(8, Object.FindObjectsOfType<ArtistNode>().Length);
        Assert.Empty(Object.FindObjectsOfType<AssetNode>());
        Assert.False(line.GetComponent<Renderer>().enabled);
        Assert.Equal(CameraOf(game, "OrbitCamera"), game.Camera.transform.position);
    }

    [Fact]
    public void DragIsClampedToTheFirstAndLastAssetDates()
    {
        var game = InChrono();
        var system = game.MainContainer.Resolve<IChronoSystem>();
        var roll = game.Camera.transform.rotation;
        for (var i = 0; i < 8; i++)
            game.Execute("drag 600 100");
        game.Execute("wait 2");
        Assert.Equal(system.MinDate, Date(game));
        Assert.Equal(system.MinZ, game.CameraTarget.position.z);
        Assert.NotEqual(roll, game.Camera.transform.rotation); // the roll is not clamped
        for (var i = 0; i < 8; i++)
            game.Execute("drag -600 0");
        game.Execute("wait 2");
        Assert.Equal(system.MaxDate, Date(game));
        Assert.Equal(system.MaxZ, game.CameraTarget.position.z);
        Assert.Equal("2019", Highlighted());
    }

    // Tap the asset's node, rolling the view by a vertical drag of 100 px (about 43°) while that opens nothing: the
    // current date and the four months before it are on the screen, and less than a full turn brings any node in front.
    private static string Open(Game game, string title)
    {
        for (var i = 0; i < 8 && !(game.NavigationControl.View.Value is AssetPage); i++)
        {
            if (i > 0)
                game.Execute("drag 0 100");
            Assert.Equal("", game.Execute("tap " + title));
        }
        return game.Show();
    }

    [Fact]
    public void AnAssetOfTheMonthsShownOpensOnceARollBringsItInFront()
    {
        var game = InChrono();
        Assert.Contains("DateText: 4 avril 2019", Open(game, "Premières gouttes"));
        game.Execute("key Escape");
        game.Execute("press 2017");
        game.Execute("wait 3");
        Assert.Contains("DateText: 3 mars 2017", Open(game, "Le fleuve"));
    }

    [Fact]
    public void AYearJumpHoldsNavigationInputOffUntilItLands()
    {
        var game = InChrono();
        game.Execute("press 2018");
        Assert.False(InputLayers.Navigation.IsEnabled.Value);
        Assert.StartsWith("press 2019: cannot be pressed now", game.Execute("press 2019"));
        var roll = game.Camera.transform.rotation;
        game.Execute("drag 0 300"); // the page's input is held off too: no roll
        Assert.Equal(roll, game.Camera.transform.rotation);
        game.Execute("wait 3");
        Assert.True(InputLayers.Navigation.IsEnabled.Value);
        Assert.True(Near(new DateTime(2018, 1, 1, 12, 0, 0), Date(game)));
        Assert.Equal("2018", Highlighted());
        Assert.Equal("sept. oct. nov. déc. janv.", Months());
        Assert.Equal("", game.Execute("press 2019"));
    }

    [Fact]
    public void DatesAndTimelinePositionsRoundTrip()
    {
        var game = InChrono();
        var system = game.MainContainer.Resolve<IChronoSystem>();
        Assert.Equal(0, system.MaxZ);
        Assert.Equal(system.MinDate, system.GetDateFromZ(system.MinZ));
        Assert.Equal(system.MaxDate, system.GetDateFromZ(system.MaxZ));
        var dates = Object.FindObjectsOfType<AssetNode>().Select(n => ((Asset)n.Entity).Date.Value)
            .Concat(new[] { new DateTime(2018, 1, 1, 12, 0, 0), new DateTime(2019, 1, 1, 12, 0, 0) }).OrderBy(d => d).ToList();
        Assert.All(dates, d => Assert.True(Near(d, system.GetDateFromZ(system.GetZFromDate(d))), d.ToString("s")));
        // Later dates lie nearer z = 0: the positions fall strictly as the dates rise.
        var zs = dates.Select(system.GetZFromDate).ToList();
        Assert.True(zs.Zip(zs.Skip(1), (a, b) => a > b).All(x => x));
    }

    [Fact]
    public void MonthLabelsFollowTheUprightDeviceOrientation()
    {
        var game = InChrono();
        Assert.All(MonthLabels(), m => Assert.Equal(-155, ((RectTransform)m.transform).anchoredPosition.y));
        Assert.Equal(5, MonthLabels().Select(m => ((RectTransform)m.transform).anchoredPosition.x).Distinct().Count());
        var date = Date(game);
        foreach (var (orientation, column) in new[] { ("Portrait", true), ("FaceUp", true), ("LandscapeRight", false), ("PortraitUpsideDown", true), ("FaceDown", true), ("LandscapeLeft", false) })
        {
            game.Execute("orientation " + orientation);
            Assert.All(MonthLabels(), m => Assert.Equal(column ? 155 : -155, column ? ((RectTransform)m.transform).anchoredPosition.x : ((RectTransform)m.transform).anchoredPosition.y));
        }
        Assert.Equal(date, Date(game)); // turning keeps the timeline's date
    }
}
