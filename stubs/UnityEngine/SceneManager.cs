// Stand-in for the Unity engine's scene loading (UnityEngine.SceneManagement): scenes are builders the host registers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement;

public enum LoadSceneMode
{
    Single,
    Additive
}

public static class SceneManager
{
    private static readonly Dictionary<int, Action> Builders = new();

    public static void RegisterScene(int buildIndex, Action build) => Builders[buildIndex] = build;

    // The builder runs in the next frame (in Single mode, after the other objects are destroyed).
    public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
    {
        var operation = new AsyncOperation();
        EngineLoop.Post(() =>
        {
            if (mode == LoadSceneMode.Single)
                foreach (var g in GameObject.Live.Where(g => g.transform.parent == null).ToList()) Object.Destroy(g);
            Builders[sceneBuildIndex]();
            operation.isDone = true;
        });
        return operation;
    }

    internal static void Reset() => Builders.Clear();
}
