// Stand-in for the Unity engine (UnityEngine): Input and Screen as state the host sets before each frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public enum KeyCode
{
    None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32
}

public enum DeviceOrientation
{
    Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown
}

public enum ScreenOrientation
{
    Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5
}

public struct Touch
{
    public Vector2 position { get; set; }
}

// Held state lasts until changed; Down/Up edges and axes last one frame.
public static class Input
{
    private static readonly bool[] Held = new bool[3], Down = new bool[3], Up = new bool[3];
    private static readonly HashSet<KeyCode> Keys = new(), KeysUp = new();
    private static readonly Dictionary<string, float> Axes = new();
    /// <summary>
    /// Always empty, so touchCount is 0 and GetTouch throws for any index, unlike Unity, which
    /// reports the device's current touches.
    /// </summary>
    private static readonly Touch[] _touches = new Touch[0];

    public static Vector3 mousePosition { get; set; }
    public static DeviceOrientation deviceOrientation { get; set; }
    public static int touchCount => _touches.Length;
    public static Touch[] touches => _touches.ToArray();
    public static Touch GetTouch(int index) => _touches[index];
    public static bool GetMouseButton(int button) => Held[button];
    public static bool GetMouseButtonDown(int button) => Down[button];
    public static bool GetMouseButtonUp(int button) => Up[button];
    public static bool GetKeyUp(KeyCode key) => KeysUp.Contains(key);
    /// <summary>
    /// An axis not set this frame gives 0 in this stub, unlike Unity, which throws for an axis not
    /// defined in its input settings.
    /// </summary>
    public static float GetAxis(string axisName) => Axes.TryGetValue(axisName, out var v) ? v : 0f;

    public static void SetMouse(Vector3 position, bool down)
    {
        mousePosition = position;
        SetMouseButton(0, down);
    }

    public static void SetMouseButton(int button, bool down)
    {
        if (Held[button] != down) (down ? Down : Up)[button] = true;
        Held[button] = down;
    }

    public static void SetKeyDown(KeyCode key) => Keys.Add(key);

    public static void SetKeyUp(KeyCode key)
    {
        if (Keys.Remove(key)) KeysUp.Add(key);
    }

    public static void SetAxis(string axisName, float value) => Axes[axisName] = value;

    internal static void EndFrame()
    {
        Array.Clear(Down);
        Array.Clear(Up);
        KeysUp.Clear();
        Axes.Clear();
    }

    internal static void Reset()
    {
        EndFrame();
        Array.Clear(Held);
        Keys.Clear();
        (mousePosition, deviceOrientation) = (default, DeviceOrientation.Unknown);
    }
}

public static class Screen
{
    /// <summary>
    /// Settable here, unlike Unity, where the screen's width and height are read-only.
    /// </summary>
    public static int width { get; set; } = 1280;
    public static int height { get; set; } = 720;
    public static float dpi { get; set; } = 96;
    public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    public static bool autorotateToLandscapeLeft { get; set; } = true;
    public static bool autorotateToLandscapeRight { get; set; } = true;
    public static bool autorotateToPortrait { get; set; } = true;
    public static bool autorotateToPortraitUpsideDown { get; set; } = true;

    internal static void Reset()
    {
        (width, height, dpi, orientation) = (1280, 720, 96, ScreenOrientation.LandscapeLeft);
        autorotateToLandscapeLeft = autorotateToLandscapeRight = autorotateToPortrait = autorotateToPortraitUpsideDown = true;
    }
}
