/*
 * Exposes a single flag reporting whether fading by depth is enabled.
 */
using UnityEngine;

public interface IDepthFaderInfo
{
    bool IsFadeByDepthEnabled { get; }
}
