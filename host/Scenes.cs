// Plays the engine's part, first half: the two scenes its scene files would hold, built in code. Blank engine data
// comes from UnityEngine.Placeholders; only what the scenes share is wired by hand.
using System;
using System.Collections.Generic;
using Silphid.Showzup;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;

public partial class Game
{
    public DiContainer MainContainer;
    public LoadingController LoadingController;
    public NavigationControl NavigationControl, ChronoNavigationControl;
    public NodeSystem NodeSystem;
    public UIController UIController;
    public Camera Camera;
    public Transform CameraTarget;
    public RectTransform Header;
    public GoogleAnalytics GoogleAnalytics;
    public readonly List<GameObject> Roots = new List<GameObject>(); // the scenes' roots, in hierarchy order

    // As at process start: a 1280x720 landscape screen, the loading scene run, the main scene registered (build index 1).
    public void Build()
    {
        EngineLoop.Reset();
        Roots.Clear();
        (Screen.width, Screen.height, Input.deviceOrientation) = (1280, 720, DeviceOrientation.LandscapeLeft);
        var root = Root("LoadingScene", true);
        root.AddComponent<Canvas>();
        var installer = root.AddComponent<MainInstaller>();
        var initialLoad = root.AddComponent<InitialLoad>();
        installer.LoadingController = LoadingController = root.AddComponent<LoadingController>();
        installer.DeviceOrientationController = root.AddComponent<DeviceOrientationController>();
        (initialLoad.SceneBuildIndex, initialLoad.Mode) = (1, LoadSceneMode.Additive);
        initialLoad.LoadingGroup = Stretch(Add<CanvasGroup>("LoadingGroup", root.transform));
        Placeholders.Fill(LoadingController);
        var loadingContainer = Run(new[] { root }, null);
        SceneManager.RegisterScene(1, () => MainContainer = Run(BuildMainScene(), loadingContainer));
    }

    private GameObject[] BuildMainScene()
    {
        var cameras = Root("Cameras");
        Camera = Add<Camera>("Main Camera", cameras.transform);
        Camera.gameObject.tag = "MainCamera";
        CameraTarget = Add<Transform>("CameraTarget", cameras.transform);

        // Shared by the node system, the nodes, the lines and the depth fader: one object for each field.
        var gradators = Root("Gradators");
        var g = new NodeSystem.Gradators();
        foreach (var f in typeof(NodeSystem.Gradators).GetFields())
            f.SetValue(g, Add<Gradator>(f.Name, gradators.transform));
        var m = new NodeSystem.Materials();
        foreach (var f in typeof(NodeSystem.Materials).GetFields())
            f.SetValue(m, new Material(Shader.Find(f.Name)) { name = f.Name });
        var line = new Material(Shader.Find("Line")) { name = "Line" };
        var texture = new Texture2D(1, 1) { name = "Line" };

        // One screen-space canvas: the input area over the whole screen, the navigation controls, the buttons, the header.
        var canvas = Root("Canvas", true);
        canvas.AddComponent<Canvas>();
        var canvasRect = (RectTransform)canvas.transform;
        var inputArea = Stretch(Add<RectTransformInputDetection>("InputArea", canvasRect));
        ChronoNavigationControl = Stretch(Add<NavigationControl>("ChronoNavigationControl", canvasRect));
        NavigationControl = Stretch(Add<NavigationControl>("NavigationControl", canvasRect));
        UIController = BuildUI(Stretch(Add<UIController>("UI", canvasRect)));
        Header = Add<RectTransform>("Header", canvasRect);
        (Header.anchorMin, Header.anchorMax, Header.pivot, Header.sizeDelta) = (Vector2.up, Vector2.one, new Vector2(0.5f, 1), new Vector2(0, 100));
        Header.anchoredPosition = Vector2.zero;

        var app = Root("App");
        var installer = app.AddComponent<AppInstaller>();
        var billboards = app.AddComponent<BillboardController>();
        (billboards.Camera, billboards.CameraTarget) = (Camera.transform, CameraTarget);
        var fader = app.AddComponent<FadeNodesByDepth>();
        (fader.Camera, fader.CameraTarget, fader.FadeGradator) = (Camera.transform, CameraTarget, g.Fade);
        (fader.Materials, fader.LineTransitionMaterial) = (new[] { m.Icon, m.TransitionIcon, m.ArtistText, m.CityGroupText, m.GenreGroupText, m.AssetIcon, line }, m.TransitionLine);
        var orbitInput = app.AddComponent<OrbitInputController>();
        orbitInput.InputArea = inputArea;
        var chrono = app.AddComponent<ChronoInputController>();
        // In landscape the current date sits right of the centre, the four months before it to its left; a horizontal drag
        // scrolls the date, the timeline following the pointer, and a vertical one rolls the view around the timeline.
        (chrono.InputArea, chrono.CameraTarget, chrono.Distance, chrono.DistanceContribution) = (inputArea, CameraTarget, 70, Vector3.back);
        (chrono.Offset, chrono.OffsetXContribution, chrono.OffsetYContribution) = (new Vector2(-18, 0), Vector3.right, Vector3.up);
        (chrono.ScrollContribution, chrono.RollContribution) = (new Vector2(-5, 0), new Vector2(0, -5)); // in inches of drag
        chrono.enabled = false; // until its IsEnabled turns it on in Chrono mode
        GoogleAnalytics = app.AddComponent<GoogleAnalytics>();
        app.AddComponent<PlayerPrefSaveOnPause>();
        (installer.OrbitInputController, installer.ChronoInputController, installer.GoogleAnalytics) = (orbitInput, chrono, GoogleAnalytics);
        (installer.Camera, installer.CameraTarget, installer.Header, installer.NavigationControl) = (Camera, CameraTarget, Header, NavigationControl);
        installer.CameraController = app.AddComponent<CameraController>();
        installer.OrbitCameraController = app.AddComponent<OrbitCameraController>();
        installer.OrbitCameraController.CameraTarget = CameraTarget;
        installer.NodeSelectionController = app.AddComponent<NodeSelectionController>();
        installer.NodeSelectionController.InputArea = inputArea;
        installer.TransitionResolver = app.AddComponent<TransitionResolver>();
        Array.ForEach(new Component[] { orbitInput, chrono, GoogleAnalytics }, Placeholders.Fill);

        // The node system and its node prefabs (kept under an inactive object).
        var galaxy = Root("Galaxy");
        installer.NodeSystem = NodeSystem = Add<NodeSystem>("NodeSystem", galaxy.transform);
        var assetLines = NodeSystem.AssetLines = NodeSystem.gameObject.AddComponent<AssetLines>();
        (assetLines.ModeGradator, assetLines.LineGradator, assetLines.Texture) = (g.Chrono, g.Line, texture);
        (assetLines.LineMaterial, assetLines.TransitionLineMaterial) = (line, m.TransitionLine);
        var prefabs = Add<Transform>("NodeTemplates", galaxy.transform);
        prefabs.gameObject.SetActive(false);
        var artist = Template<ArtistNode>("ArtistNode", 8, m.Icon, g.Artist, null);
        artist.NameText = Label("NameText", artist.transform, -0.1f, 2, m.ArtistText);
        artist.CityText = Label("CityText", artist.transform, -0.3f, 1.5f, m.ArtistText);
        artist.GenreText = Label("GenreText", artist.transform, -0.45f, 1.5f, m.ArtistText);
        (artist.CityGradator, artist.GenreGradator, artist.FadeGradator) = (g.City, g.Genre, g.Fade);
        (artist.IconMaterial, artist.TransitionIconMaterial, artist.EmergentNameTextColor) = (m.Icon, m.TransitionIcon, new Color(1, 0.8f, 0.3f));
        NodeSystem._nodeTemplates = new NodeSystem.NodeTemplates
        {
            Artist = artist.gameObject, Asset = Template<AssetNode>("AssetNode", 9, m.AssetIcon, null, null).gameObject,
            City = Group("CityNode", g.City, m.CityGroupText), Genre = Group("GenreNode", g.Genre, m.GenreGroupText)
        };
        (NodeSystem._gradators, NodeSystem._materials, NodeSystem.ChronoNavigationControl) = (g, m, ChronoNavigationControl);
        Placeholders.Fill(NodeSystem);
        foreach (var slider in new[] { NodeSystem._radiusSliders.Galaxy, NodeSystem._radiusSliders.City, NodeSystem._radiusSliders.Genre })
            slider.maxValue = 20; // the radii's range: a blank slider's 0..1 would clamp them

        // The Chrono page's own content (its prefab's): the year buttons and the month labels.
        ChronoNavigationControl.PreNavigation.To<ChronoPage>().Subscribe(nav => AddChronoScales(nav.View));
        return new[] { cameras, gradators, canvas, app, galaxy };

        GameObject Group(string name, Gradator mode, Material text)
        {
            var node = Template<GroupNode>(name, 9, m.Icon, g.Transition, mode);
            node.NameText = Label("NameText", node.transform, 0, 5, text);
            node.EmphasizedNameText = Label("EmphasizedNameText", node.transform, 0, 7, text);
            node.Lines = node.gameObject.AddComponent<Lines>();
            (node.Lines.ModeGradator, node.Lines.LineGradator, node.Lines.Texture) = (mode, g.Line, texture);
            (node.Lines.LineMaterial, node.Lines.TransitionLineMaterial) = (line, m.TransitionLine);
            return node.gameObject;
        }

        // A node component (off until the node system has given it its entity), an icon quad facing the camera, a
        // sphere collider, and for text nodes the label's box collider.
        T Template<T>(string name, int layer, Material icon, Gradator nameGradator, Gradator groupGradator) where T : Node
        {
            var go = Add<Transform>(name, prefabs).gameObject;
            go.layer = layer;
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh
            {
                vertices = new[] { new Vector3(-0.5f, -0.5f), new Vector3(-0.5f, 0.5f), new Vector3(0.5f, 0.5f), new Vector3(0.5f, -0.5f) },
                uv = new[] { Vector2.zero, Vector2.up, Vector2.one, Vector2.right }, triangles = new[] { 0, 1, 2, 0, 2, 3 }
            };
            go.AddComponent<MeshRenderer>().sharedMaterial = icon;
            go.AddComponent<SphereCollider>();
            var node = go.AddComponent<T>();
            (node.enabled, node.GroupGradator, node.Billboard) = (false, groupGradator, go.AddComponent<Billboard>());
            (node.Billboard.BillboardController, node.Billboard.RegisterOnEnable) = (billboards, true);
            if (node is TextNode text)
            {
                go.AddComponent<BoxCollider>();
                (text.Camera, text.CameraTarget, text.NameGradator) = (Camera.transform, CameraTarget, nameGradator);
                text.MinFadeDotProduct = -1.2f; // labels fade with depth, hidden only well behind the target
            }
            return node;
        }
    }

    private static TextMeshPro Label(string name, Transform node, float y, float fontSize, Material material)
    {
        var text = Add<TextMeshPro>(name, node);
        text.gameObject.AddComponent<MeshRenderer>();
        (text.transform.localPosition, text.fontSize, text.material) = (new Vector3(0, y), fontSize, material);
        return text;
    }

    // The mode toggles (City on, in one group) under the panel's canvas group, the back button under its own.
    private static UIController BuildUI(UIController ui)
    {
        Placeholders.Fill(ui);
        var group = ui.PanelGroup.gameObject.AddComponent<ToggleGroup>();
        ui.BackButton.transform.SetParent(ui.BackButtonGroup.transform, false);
        ui.OriginButton.transform.SetParent(ui.PanelGroup.transform, false);
        foreach (var (toggle, label, text) in new[] { (ui.CityButton, ui.CityButtonLabel, "Villes"), (ui.GenreButton, ui.GenreButtonLabel, "Genres"), (ui.ChronoButton, ui.ChronoButtonLabel, "Chrono") })
        {
            toggle.transform.SetParent(ui.PanelGroup.transform, false);
            label.transform.SetParent(toggle.transform, false);
            (label.text, toggle.isOn, toggle.group) = (text, toggle == ui.CityButton, group);
        }
        (ui.DefaultLabelColor, ui.SelectedLabelColor) = (new Color(0.85f, 0.85f, 0.85f), new Color(1, 0.75f, 0.2f));
        return ui;
    }

    private void AddChronoScales(ChronoPage page)
    {
        if (page.GetComponentInChildren<ChronoYears>(true) != null)
            return;
        var years = Add<ChronoYears>("ChronoYears", page.transform);
        (years.Parent, years.Template) = (Add<RectTransform>("Years", years.transform), Add<ChronoYear>("YearTemplate", years.transform));
        years.Template.gameObject.SetActive(false);
        (years.Template.Button, years.Template.Text) = (years.Template.gameObject.AddComponent<Button>(), Add<TextMeshProUGUI>("Text", years.Template.transform));
        (years.Template.Normal, years.Template.Hightlight) = (new Color(0.6f, 0.6f, 0.6f), Color.white);
        var months = Add<ChronoMonths>("ChronoMonths", page.transform);
        (months.Parent, months.Template) = (Add<RectTransform>("Months", months.transform), Add<ChronoMonth>("MonthTemplate", months.transform));
        months.Template.gameObject.SetActive(false);
        months.Template.Text = months.Template.gameObject.AddComponent<TextMeshProUGUI>();
        MainContainer.InjectGameObject(years.gameObject);
        MainContainer.InjectGameObject(months.gameObject);
    }

    // Injected while active, as Zenject's scene context does in the engine.
    private DiContainer Run(GameObject[] roots, DiContainer parent)
    {
        Roots.AddRange(roots);
        PlaceCanvases();
        Array.ForEach(roots, r => r.SetActive(true));
        return SceneContext.Run(roots, parent);
    }

    // A screen-space canvas is centred on the screen, its units pixels.
    private void PlaceCanvases() => Roots.ForEach(r =>
    {
        if (r != null && r.GetComponent<Canvas>() != null)
            r.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f);
    });

    // Built inactive, activated when the scene runs.
    private static GameObject Root(string name, bool ui = false)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (ui)
            go.AddComponent<RectTransform>();
        return go;
    }

    private static T Add<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name);
        if (parent is RectTransform || typeof(T).Namespace == "UnityEngine.UI" || typeof(T) == typeof(TextMeshProUGUI))
            go.AddComponent<RectTransform>();
        go.transform.SetParent(parent, false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    private static T Stretch<T>(T c) where T : Component
    {
        var r = (RectTransform)c.transform;
        (r.anchorMin, r.anchorMax, r.sizeDelta) = (Vector2.zero, Vector2.one, Vector2.zero);
        return c;
    }
}
