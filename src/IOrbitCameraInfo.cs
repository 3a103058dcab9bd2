/*
 * Describes what an orbit camera aims at: target point, distance, radius, and whether targeting is
 * allowed.
 */
using UnityEngine;

public interface IOrbitCameraInfo
{
    Vector3 CameraTarget { get; }
    float CameraDistance { get; }
    float Radius { get; }
    bool CanTarget { get; }
}
