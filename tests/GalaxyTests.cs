/*
 * Drives a fixture-started galaxy through text commands such as press, tap, drag, scroll, key and
 * wait, then checks node positions, group labels, line renderers, button label colours, the orbit
 * camera and the page shown. Each test begins from its own AppFixture.AtGalaxy game and reads
 * state through the game's container, node system and navigation control. Animated changes need a
 * "wait" or Step before their end state can be asserted, while Tap, Drag and Step let a test look
 * in between. The two helpers resolve the camera controller and find line renderers by object
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vectrosity;
using Xunit;

// Mode buttons, group and artist pages from the galaxy, orbit input, back.
public class GalaxyTests
{
    /// <summary>
    /// Resolved afresh on each call; tests read its Rotation, Distance and Target reactive values.
    /// </summary>
    private static IOrbitCameraController Orbit(Game game) => game.MainContainer.Resolve<IOrbitCameraController>();

    /// <summary>
    /// Returns every renderer of a VectorObject3D with the given name; an empty result makes
    /// Assert.All pass without checking anything.
    /// </summary>
    private static IEnumerable<Renderer> Lines(string name) =>
        UnityEngine.Object.FindObjectsOfType<VectorObject3D>().Where(v => v.name == name).Select(v => v.GetComponent<Renderer>());

    [Fact]
    public void ModeButtonsChangeTheLayoutLabelsLinesAndButtonColours()
    {
        var game = AppFixture.AtGalaxy();
        var system = game.NodeSystem;
        var stages = new List<string>();
        // The three subscriptions record the stage order of one mode change, checked against will,
        // changing, did below.
        system.ModeWillChange.Subscribe(c => stages.Add("will " + c.Target.Name));
        system.ModeChanging.Subscribe(c => stages.Add("changing " + c.Target.Name));
        system.ModeDidChange.Subscribe(c => stages.Add("did " + c.Target.Name));
        var alma = game.FindNode("Alma Rivière");
        // The starting position is kept to prove the node has left it halfway through the change.
        var from = alma.transform.localPosition;

        game.Execute("press GenreButton");
        // Right after the press a change is running, so no other mode may start.
        Assert.False(system.CanChangeMode.Value);
        Assert.True(system._gradators.Line.Grade.Value < Constants.LineIntensityInGalaxy); // lines fade before nodes move
        system.ChangeMode(Mode.Chrono).Subscribe(); // asked while one runs: ignored
        // Execute answers with a message when a button refuses a press, and with an empty string
        // when the press is taken.
        Assert.Equal("press CityButton: cannot be pressed now", game.Execute("press CityButton"));
        // Thirty frames in, the node must sit away from both its old position and its Genre
        // position.
        game.Step(30); // half way: between the two layouts
        Assert.NotEqual(from, alma.transform.localPosition);
        Assert.NotEqual(alma.Positions[Mode.Genre.Id], alma.transform.localPosition);
        game.Execute("wait 2");

        Assert.Equal(new[] { "will Genre", "changing Genre", "did Genre" }, stages);
        Assert.Equal(Mode.Genre, system.CurrentMode.Value);
        Assert.Equal(alma.Positions[Mode.Genre.Id], alma.transform.localPosition);
        var show = game.Show();
        Assert.Contains("NameText: Rock", show);
        Assert.Contains("NameText: Hip-hop", show);
        Assert.Contains("NameText: Électro", show);
        Assert.DoesNotContain("Québec", show);
        Assert.DoesNotContain("Gatineau", show);
        Assert.All(Lines("GenreLine"), r => Assert.True(r.enabled));
        Assert.All(Lines("CityLine"), r => Assert.False(r.enabled));
        // Guards the Assert.All above, which would pass on an empty set.
        Assert.NotEmpty(Lines("GenreLine"));
        var ui = game.UIController;
        // Only the active mode's button label takes the selected colour.
        Assert.Equal(ui.SelectedLabelColor, ui.GenreButtonLabel.color);
        Assert.Equal(ui.DefaultLabelColor, ui.CityButtonLabel.color);
        Assert.Equal(ui.DefaultLabelColor, ui.ChronoButtonLabel.color);

        // Origin gathers every node at the centre, with no group label; the toggle still on brings its layout back.
        game.Execute("press OriginButton");
        game.Execute("wait 2");
        Assert.Equal(Mode.Origin, system.CurrentMode.Value);
        Assert.Equal(Vector3.zero, alma.transform.localPosition);
        Assert.DoesNotContain("Rock", game.Show());
        // Empty answer: the press is accepted and the Genre layout is brought back.
        Assert.Equal("", game.Execute("press GenreButton"));
        game.Execute("wait 2");
        Assert.Equal(Mode.Genre, system.CurrentMode.Value);
        Assert.Contains("NameText: Rock", game.Show());
        Assert.Equal(ui.SelectedLabelColor, ui.GenreButtonLabel.color);
    }

    [Fact]
    public void TappingACityOpensItsPageFramedThenAnArtistOpensItsPageInThatCity()
    {
        var game = AppFixture.AtGalaxy();
        var quebec = (GroupNode)game.FindNode("Québec");

        game.Execute("tap Québec");
        game.Execute("wait 2");
        var show = game.Show();
        Assert.StartsWith("page: CityPage", show);
        Assert.Contains("NameText: Dario Vent", show);
        Assert.Contains("NameText: Eva Sable", show);
        Assert.DoesNotContain("Alma Rivière", show);
        // The camera is framed on the city node's world position at the distance that node holds,
        // to 3 decimals.
        Assert.Equal(quebec.transform.position, Orbit(game).Target.Value);
        Assert.Equal(quebec.CameraDistance, Orbit(game).Distance.Value, 3);
        // The label's collider spans its three texts, from the name's top (y 0) to the genre's bottom (-0.525), at half height.
        Assert.Equal(0.525f / 2, game.FindNode("Eva Sable").GetComponent<BoxCollider>().size.y, 3);

        game.Execute("tap Eva Sable");
        show = game.Show();
        Assert.StartsWith("page: ArtistPage", show);
        Assert.Contains("NameText: Eva Sable", show);
        // The page's view model is the artist, and its next artist follows the group the page was
        // opened from.
        var eva = (Artist)game.NavigationControl.View.Value.ViewModel;
        Assert.Equal("Dario Vent", eva.GetNextArtist().Name); // browsing Québec, not Hip-hop (Gaby Pluie)
    }

    [Fact]
    public void DragRotatesFasterWhenFartherAndTheWheelZooms()
    {
        var game = AppFixture.AtGalaxy();
        var orbit = Orbit(game);
        var start = orbit.Rotation.Value;

        game.Execute("drag 100 0");
        game.Execute("wait 2");
        // The turn is read as the difference of the two y Euler angles.
        var far = orbit.Rotation.Value.eulerAngles.y - start.eulerAngles.y; // a horizontal drag turns about y only
        // The message carries the angle when the turn is too small.
        Assert.True(far > 1, $"turned {far}°");

        game.Execute("scroll 1");
        Assert.Equal(25, orbit.Distance.Value, 3); // 30 - 1 x DistanceSpeed 5
        var before = orbit.Rotation.Value;
        game.Execute("drag 100 0");
        game.Execute("wait 2");
        // Turn per drag scales with distance: at 25 instead of 30, a 12° turn would become 10°,
        // compared to 1 decimal.
        Assert.Equal(far * 25 / 30, orbit.Rotation.Value.eulerAngles.y - before.eulerAngles.y, 1);
    }

    // A screen that does not report its density (dpi 0) is taken as 96 dpi: taps, drags, swipes and the timeline work.
    [Fact]
    public void AnUnknownScreenDensityIsTakenAs96Dpi()
    {
        var game = AppFixture.AtGalaxy();
        // Set after the game has started, so every gesture below is read with the fallback
        // density.
        Screen.dpi = 0;
        var start = Orbit(game).Rotation.Value;
        game.Execute("drag 100 0");
        game.Execute("wait 2");
        Assert.True(Orbit(game).Rotation.Value.eulerAngles.y - start.eulerAngles.y > 1);
        game.Execute("tap Québec");
        game.Execute("tap Dario Vent");
        // A leftward swipe on the artist page moves to the group's next artist.
        game.Execute("drag -300 0");
        Assert.Contains("NameText: Eva Sable", game.Show());

        // Two pops: artist page to city page, then city page to galaxy.
        game.Execute("key Escape");
        game.Execute("key Escape");
        game.Execute("press ChronoButton");
        game.Execute("wait 2");
        var chrono = game.MainContainer.Resolve<IChronoInput>();
        var date = chrono.CurrentDate.Value;
        // Dragging right on the timeline moves the current date earlier.
        game.Execute("drag 300 0");
        game.Execute("wait 1");
        Assert.True(chrono.CurrentDate.Value < date);
    }

    [Fact]
    public void EscapeAndTheBackButtonPop()
    {
        var game = AppFixture.AtGalaxy();
        // With only the galaxy in the history, Escape leaves the page unchanged.
        game.Execute("key Escape"); // nothing to pop on the galaxy
        Assert.StartsWith("page: GalaxyPage", game.Show());

        game.Execute("tap Québec");
        game.Execute("tap Dario Vent");
        Assert.StartsWith("page: ArtistPage", game.Show());
        game.Execute("key Escape");
        Assert.StartsWith("page: CityPage", game.Show());
        game.Execute("press BackButton");
        Assert.StartsWith("page: GalaxyPage", game.Show());
    }

    // Wheel limits: MinDistanceRatio (0.65) and MaxDistanceRatio (1.5) of the current page's camera distance.
    [Fact]
    public void ZoomStaysWithinTheRatiosOfThePagesDistance()
    {
        var game = AppFixture.AtGalaxy();
        var orbit = Orbit(game);
        // Scrolls far past the limit to show the distance is clamped: 0.65 x 30 gives 19.5.
        game.Execute("scroll 100");
        Assert.Equal(0.65f * 30, orbit.Distance.Value, 3);
        game.Execute("scroll -100");
        // 1.5 x 30 gives 45.
        Assert.Equal(1.5f * 30, orbit.Distance.Value, 3);

        game.Execute("tap Québec");
        // On the city page the limits come from that node's CameraDistance instead of 30.
        var distance = ((GroupNode)game.FindNode("Québec")).CameraDistance;
        game.Execute("scroll 100");
        Assert.Equal(0.65f * distance, orbit.Distance.Value, 3);
        game.Execute("scroll -100");
        Assert.Equal(1.5f * distance, orbit.Distance.Value, 3);
    }

    [Fact]
    public void NothingMovesWhileANavigationRuns()
    {
        var game = AppFixture.AtGalaxy();
        var orbit = Orbit(game);
        var rotation = orbit.Rotation.Value;

        // Tap, unlike Execute, returns at once, so the navigation is still running on the next
        // line.
        game.Tap("Québec");
        Assert.True(game.IsBusy);
        game.Drag(new Vector2(300, 100));
        // A drag and a wheel step arrive while busy and must be ignored.
        Input.SetAxis("Mouse ScrollWheel", 1); // for one frame
        game.Step();
        Assert.True(game.IsBusy);
        game.Execute("wait 1");
        Assert.StartsWith("page: CityPage", game.Show());
        // Unchanged rotation, and a distance equal to the city's, prove the input above had no
        // effect.
        Assert.Equal(rotation, orbit.Rotation.Value);
        Assert.Equal(((GroupNode)game.FindNode("Québec")).CameraDistance, orbit.Distance.Value, 3);

        game.Execute("drag 300 100"); // once arrived, the same drag turns the camera
        Assert.NotEqual(rotation, orbit.Rotation.Value);
    }

    [Fact]
    public void AModeButtonOnAGroupPagePopsToTheGalaxyFirst()
    {
        var game = AppFixture.AtGalaxy();
        string pageAtChange = null;
        // Records which page is shown at the moment the change begins; it must already be the
        // galaxy page.
        game.NodeSystem.ModeWillChange.Subscribe(_ => pageAtChange = game.NavigationControl.View.Value.GetType().Name);
        game.Execute("tap Québec");
        Assert.StartsWith("page: CityPage", game.Show());

        game.Execute("press GenreButton");
        game.Execute("wait 2");
        Assert.Equal("GalaxyPage", pageAtChange);
        Assert.Equal(Mode.Genre, game.NodeSystem.CurrentMode.Value);
        Assert.StartsWith("page: GalaxyPage", game.Show());
        Assert.Contains("NameText: Hip-hop", game.Show());
    }
}
