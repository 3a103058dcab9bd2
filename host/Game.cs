// Plays the engine's part, second half: runs the frame loop and turns a person's input lines into the engine's input
// state (pointer, wheel, keys, device orientation, pause) and the screen into text ("show").
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Silphid.Showzup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public partial class Game
{
    // Real time allowed for the start, or for a line, to settle (HTTP answers arrive asynchronously).
    public float Timeout { get; } = 15;

    // Builds the loading scene, then runs frames until the first page is shown and navigation is over. False when that
    // did not happen within Timeout.
    public bool Start()
    {
        Build();
        return RunUntil(() => NavigationControl != null && NavigationControl.View.Value != null && !IsBusy);
    }

    public void Step(int frames = 1)
    {
        for (var i = 0; i < frames; i++)
        {
            FollowScreenOrientation();
            EngineLoop.Step();
            FollowScreenOrientation();
        }
    }

    // As the engine does when the app sets Screen.orientation: an upright one turns the screen; AutoRotation turns it
    // to the device's orientation if that one is allowed.
    private ScreenOrientation _screenOrientation;

    private void FollowScreenOrientation()
    {
        if (Screen.orientation == _screenOrientation)
            return;
        _screenOrientation = Screen.orientation;
        if (Screen.orientation >= ScreenOrientation.Portrait && Screen.orientation <= ScreenOrientation.LandscapeRight)
            Turn((DeviceOrientation)(int)Screen.orientation);
        else if (Allowed(Input.deviceOrientation))
            Turn(Input.deviceOrientation);
    }

    private static bool Allowed(DeviceOrientation o) => o switch
    {
        DeviceOrientation.Portrait => Screen.autorotateToPortrait,
        DeviceOrientation.PortraitUpsideDown => Screen.autorotateToPortraitUpsideDown,
        DeviceOrientation.LandscapeLeft => Screen.autorotateToLandscapeLeft,
        DeviceOrientation.LandscapeRight => Screen.autorotateToLandscapeRight,
        _ => false
    };

    public void Wait(float seconds) => Step((int)Math.Round(seconds * 60));

    // A few frames, then more until no navigation control is navigating or loading.
    private bool Settle(int frames)
    {
        Step(frames);
        return !IsBusy || RunUntil(() => !IsBusy);
    }

    public bool IsBusy => new[] { NavigationControl, ChronoNavigationControl }
        .Any(n => n != null && (n.IsNavigating.Value || n.IsLoading.Value));

    // Frames until the condition holds, a millisecond apart so that asynchronous results can arrive, then half a second
    // more for what fades in once a navigation is over. False when the condition did not hold within Timeout.
    private bool RunUntil(Func<bool> condition)
    {
        var watch = Stopwatch.StartNew();
        while (!condition() && watch.Elapsed.TotalSeconds <= Timeout)
        {
            Thread.Sleep(1);
            Step();
        }
        var held = condition();
        Wait(0.5f);
        return held;
    }

    // One input line; returns what it prints (empty when there is nothing to say).
    public string Execute(string line)
    {
        var words = line.Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return "";
        var argument = words.Length > 1 ? words[1].Trim() : "";
        try
        {
            switch (words[0])
            {
                case "show": return Show();
                case "press": return After(Press(argument));
                case "tap": return After(Tap(argument));
                case "drag":
                    var d = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(Number).ToArray();
                    return After(Drag(new Vector2(d[0], d[1])));
                case "scroll":
                    Input.SetAxis("Mouse ScrollWheel", Number(argument));
                    return After("");
                case "key": return After(Key(Enum.Parse<KeyCode>(argument, true)));
                case "orientation": return After(Orient(Enum.Parse<DeviceOrientation>(argument, true)));
                case "pause":
                case "resume":
                    EngineLoop.Pause(words[0] == "pause");
                    return After("");
                case "wait":
                    Wait(Number(argument));
                    return After("", 0);
                default: return $"unknown input: {line} (press, tap, drag, scroll, key, orientation, pause, resume, wait, show)";
            }
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
        {
            return $"cannot read: {line} ({e.Message})";
        }
    }

    private string After(string output, int frames = 15)
    {
        if (!Settle(frames))
            output += (output == "" ? "" : "\n") + $"(still navigating after {Timeout} s)";
        return output;
    }

    private static float Number(string s) => float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);

    // The screen's stand-in: the current page (and the Chrono view if any), then every visible text.
    public string Show()
    {
        var s = new StringBuilder();
        s.Append("page: ").Append(NavigationControl?.View.Value?.GetType().Name ?? "none").AppendLine();
        if (ChronoNavigationControl?.View.Value != null)
            s.Append("chrono: ").Append(ChronoNavigationControl.View.Value.GetType().Name).AppendLine();
        if (LoadingController != null && LoadingController.IsVisible.Value)
            s.AppendLine("loading");
        foreach (var text in VisibleTexts())
            s.Append(text.name).Append(": ").Append(text.text.Replace("\n", " / ")).AppendLine();
        return s.ToString().TrimEnd('\n');
    }

    // Active, enabled, non-empty texts in hierarchy order: a 3D text with its renderer on, a UI text not under a
    // transparent canvas group.
    public IEnumerable<TMP_Text> VisibleTexts() => Roots.Where(r => r != null).SelectMany(r => Visible(r.transform, false));

    private static IEnumerable<TMP_Text> Visible(Transform t, bool transparent)
    {
        if (!t.gameObject.activeInHierarchy)
            yield break;
        var group = t.GetComponent<CanvasGroup>();
        transparent |= group != null && group.enabled && group.alpha <= 0.001f;
        foreach (var text in t.GetComponents<TMP_Text>())
            if (text.enabled && !string.IsNullOrWhiteSpace(text.text) && (text is TextMeshPro ? text.renderer.enabled : !transparent && text.color.a > 0))
                yield return text;
        foreach (Transform child in t)
            foreach (var text in Visible(child, transparent))
                yield return text;
    }

    // The button or toggle named so, else one showing that text: in the current views first, then anywhere.
    public string Press(string name)
    {
        var views = new[] { NavigationControl, ChronoNavigationControl }.Select(n => n?.View.Value?.GameObject).Where(g => g != null);
        var scopes = views.Concat(Roots.Where(r => r != null)).ToList();
        var selectables = scopes.SelectMany(g => g.GetComponentsInChildren<Selectable>()).Distinct().ToList();
        var found = selectables.Where(s => s.name == name).ToList();
        if (found.Count == 0)
            found = selectables.Where(s => s.GetComponentsInChildren<TMP_Text>().Any(t => t.text == name)).ToList();
        if (found.Count == 0) // a prefab's button or toggle beside the text, in the innermost view showing it
            found = selectables.Where(s => OwnerView(s.transform) is Component v
                && v.GetComponentsInChildren<TMP_Text>().Any(t => t.text == name && OwnerView(t.transform) == v)).ToList();
        if (found.Count == 0)
            return PressView(name, views.ToList());
        return found.Any(s => s is Button b ? b.Press() : s is Toggle t && t.Press()) ? "" : $"press {name}: cannot be pressed now";
    }

    private static Component OwnerView(Transform t)
    {
        for (; t != null; t = t.parent)
            if (t.GetComponents<MonoBehaviour>().FirstOrDefault(b => b is IView) is Component view)
                return view;
        return null;
    }

    // A prefab's button calls a method of its view: the view's method named so, else the one method of a view showing
    // that text.
    private static string PressView(string name, List<GameObject> scopes)
    {
        foreach (var view in scopes.SelectMany(g => g.GetComponentsInChildren<MonoBehaviour>()).Where(b => b is IView && b.gameObject.activeInHierarchy))
        {
            var actions = view.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(m => m.ReturnType == typeof(void) && m.GetParameters().Length == 0 && !m.IsSpecialName).ToList();
            var action = actions.FirstOrDefault(m => m.Name == name)
                ?? (actions.Count == 1 && view.GetComponentsInChildren<TMP_Text>().Any(t => t.text == name) ? actions[0] : null);
            if (action != null)
            {
                action.Invoke(view, null);
                return "";
            }
        }
        return $"press {name}: no button, toggle or view action named or showing \"{name}\"";
    }

    // The node whose entity (a group, an artist, or an asset by its title) is named so.
    public Node FindNode(string name) => Object.FindObjectsOfType<Node>()
        .Where(n => n.Entity != null && (n.Entity is Asset a ? a.Title : n.Entity.Name) == name)
        .OrderByDescending(n => n.SphereCollider != null && n.SphereCollider.enabled)
        .FirstOrDefault();

    // Press and release the pointer on the node's screen point.
    public string Tap(string name)
    {
        var node = FindNode(name);
        if (node == null)
            return $"tap {name}: no node shown for \"{name}\"";
        var p = Camera.main.WorldToScreenPoint(node.transform.position);
        if (p.z <= 0 || p.x < 0 || p.y < 0 || p.x > Screen.width || p.y > Screen.height)
            return $"tap {name}: not on the screen";
        var point = new Vector3(p.x, p.y);
        Input.SetMouse(point, true);
        Step(2);
        Input.SetMouse(point, false);
        Step();
        return "";
    }

    // Down for a frame, then up (the app reads the release).
    public string Key(KeyCode key)
    {
        Input.SetKeyDown(key);
        Step();
        Input.SetKeyUp(key);
        return "";
    }

    // From the screen's centre, over ten frames.
    public string Drag(Vector2 by)
    {
        var from = new Vector3(Screen.width / 2f, Screen.height / 2f);
        Input.SetMouse(from, true);
        Step();
        for (var i = 1; i <= 10; i++)
        {
            Input.SetMouse(from + (Vector3)(by * (i / 10f)), true);
            Step();
        }
        Input.SetMouse(from + (Vector3)by, false);
        Step();
        return "";
    }

    // The device turns; an upright orientation (Portrait to LandscapeRight) that autorotation allows turns the screen
    // with it.
    public string Orient(DeviceOrientation orientation)
    {
        Input.deviceOrientation = orientation;
        if (Allowed(orientation))
            Turn(orientation);
        return "";
    }

    private void Turn(DeviceOrientation orientation)
    {
        var portrait = orientation <= DeviceOrientation.PortraitUpsideDown;
        int large = Math.Max(Screen.width, Screen.height), small = Math.Min(Screen.width, Screen.height);
        (Screen.width, Screen.height) = portrait ? (small, large) : (large, small);
        PlaceCanvases();
    }
}
