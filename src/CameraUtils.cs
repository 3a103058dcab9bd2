/*
 * Returns the cosine of the angle between target-to-camera and target-to-position; camera
 * (0,0,10), target origin, position (0,0,-5) give -1.
 */
using Silphid.Extensions;
using UnityEngine;

public static class CameraUtils
{
    public static float GetDotProductForDepth(Vector3 position, Vector3 cameraPosition, Vector3 cameraTargetPosition)
    {
        var cameraForwardNorm = (cameraPosition - cameraTargetPosition).normalized;
        var positionDirectionNorm = (position - cameraTargetPosition).normalized;

        return cameraForwardNorm.Dot(positionDirectionNorm);
    }
}
