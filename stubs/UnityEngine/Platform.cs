// Stand-in for the Unity engine (UnityEngine): PlayerPrefs (a JSON file), Application paths, WWW, AsyncOperation.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine;

// Kept in Folder/prefs.json: read on first use, written by Save only.
public static class PlayerPrefs
{
    private static string _folder;
    private static Dictionary<string, object> _data;

    public static string Folder
    {
        get => _folder ?? (Environment.GetEnvironmentVariable("GALAXY_PREFS_DIR") is string s && s != "" ? s : Path.Combine(AppContext.BaseDirectory, "PlayerPrefs"));
        set => (_folder, _data) = (value, null);
    }

    private static string FilePath => Path.Combine(Folder, "prefs.json");

    private static Dictionary<string, object> Data
    {
        get
        {
            if (_data != null) return _data;
            _data = new Dictionary<string, object>();
            if (File.Exists(FilePath))
                foreach (var p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
                    _data[p.Name] = p.Value.Type == JTokenType.Integer ? (int)p.Value : p.Value.Type == JTokenType.Float ? (float)p.Value : (object)(string)p.Value;
            return _data;
        }
    }

    public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
    public static void SetInt(string key, int value) => Data[key] = value;
    public static void SetFloat(string key, float value) => Data[key] = value;

    /// <summary>
    /// Unity also writes its preferences when the application quits; here values set since the last
    /// Save are lost.
    /// </summary>
    public static void Save()
    {
        Directory.CreateDirectory(Folder);
        File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data));
    }

    internal static void Reset() => _data = null;
}

public static class Application
{
    public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    /// <summary>
    /// Derived from PlayerPrefs.Folder and created on every read, unlike Unity, whose path is fixed
    /// per platform and application.
    /// </summary>
    public static string persistentDataPath => Directory.CreateDirectory(Path.Combine(PlayerPrefs.Folder, "Persistent")).FullName;
}

public class WWW
{
    public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));
}

public class AsyncOperation
{
    public bool isDone { get; internal set; }
}
