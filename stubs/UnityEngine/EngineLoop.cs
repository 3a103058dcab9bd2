// Stand-in for the Unity engine (UnityEngine): the frame loop the host drives, Time and Debug.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public static class EngineLoop
{
    private static readonly object Gate = new();
    private static List<Action> _posted = new();
    internal static readonly List<Object> Doomed = new();

    public static event Action Ticked;
    public static event Action<bool> Paused;
    public static event Action Resetting;

    // Thread-safe; the action runs in the next Step.
    public static void Post(Action action)
    {
        lock (Gate) _posted.Add(action);
    }

    // One frame: time, posted actions, Start, Update, LateUpdate, visibility messages, Ticked, destroys, input edges.
    public static void Step()
    {
        Time.Advance();
        List<Action> posted;
        lock (Gate) (posted, _posted) = (_posted, new List<Action>());
        posted.ForEach(Safe);
        GameObject[] all;
        MonoBehaviour[] behaviours, starting;
        do
        {
            all = GameObject.Live.ToArray();
            behaviours = all.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray();
            starting = behaviours.Where(b => b.isOn && !b.started).ToArray();
            foreach (var b in starting)
            {
                b.started = true;
                b.Call("Start");
            }
        } while (starting.Length > 0);
        foreach (var b in behaviours) if (b.isOn && b.started) b.Call("Update");
        foreach (var b in behaviours) if (b.isOn && b.started) b.Call("LateUpdate");
        foreach (var r in all.SelectMany(g => g.components.OfType<Renderer>()).Where(r => r.isVisible != r.wasVisible).ToArray())
            r.gameObject.Send((r.wasVisible = !r.wasVisible) ? "OnBecameVisible" : "OnBecameInvisible");
        Raise(Ticked, a => a());
        while (Doomed.Count > 0)
        {
            var doomed = Doomed.ToArray();
            Doomed.Clear();
            foreach (var o in doomed) Object.Kill(o);
        }
        GameObject.Live.RemoveAll(g => g.destroyed);
        Input.EndFrame();
    }

    public static void Pause(bool paused)
    {
        foreach (var g in GameObject.Live.ToArray()) g.Send("OnApplicationPause", paused);
        Raise(Paused, a => a(paused));
    }

    // As at process start (PlayerPrefs.Folder stays as set).
    public static void Reset()
    {
        foreach (var g in GameObject.Live.Where(g => g.transform.parent is null).ToArray()) Safe(() => Object.Kill(g));
        GameObject.Live.Clear();
        Doomed.Clear();
        Paused = null; // the previous run's pause listeners (EveryApplicationPause) went with it
        lock (Gate) _posted.Clear();
        Time.Reset();
        Input.Reset();
        Screen.Reset();
        PlayerPrefs.Reset();
        SceneManager.Reset();
        Raise(Resetting, a => a());
    }

    // Each listener on its own, so that one that throws does not stop the others.
    private static void Raise<T>(T e, Action<T> call) where T : Delegate
    {
        foreach (T a in e?.GetInvocationList() ?? new Delegate[0]) Safe(() => call(a));
    }

    private static void Safe(Action action)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
}

// A fixed 1/60 s per frame, realtimeSinceStartup too: runs are deterministic.
public static class Time
{
    private const float Frame = 1f / 60f;
    private static double _time;

    public static float deltaTime => Frame;
    public static float time => (float)_time;
    public static float realtimeSinceStartup => (float)_time;
    public static int frameCount { get; private set; }

    internal static void Advance()
    {
        frameCount++;
        _time += Frame;
    }

    internal static void Reset() => (frameCount, _time) = (0, 0);
}

public enum LogType
{
    Error, Warning, Log, Exception
}

// Log to standard output, the rest to standard error; Logged lets tests watch.
public static class Debug
{
    public static event Action<LogType, string> Logged;

    public static void Log(object message, Object context = null) => Write(LogType.Log, message);
    public static void LogWarning(object message, Object context = null) => Write(LogType.Warning, message);
    public static void LogError(object message, Object context = null) => Write(LogType.Error, message);
    public static void LogException(Exception exception, Object context = null) => Write(LogType.Exception, exception);

    private static void Write(LogType type, object message)
    {
        var text = message?.ToString() ?? "Null";
        if (type == LogType.Log) Console.Out.WriteLine(text);
        else Console.Error.WriteLine($"{type}: {text}");
        Logged?.Invoke(type, text);
    }
}
