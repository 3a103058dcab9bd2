using UnityEngine;

public static class RectTransformExtensions
{
    /// <summary>
    /// The rect's area on screen, in pixels, for a rect on a screen-space canvas: placed at its
    /// lower-left world corner, sized in canvas units times the canvas's scale factor.
    /// </summary>
    public static Rect GetScreenRect(this RectTransform rectTransform, Canvas canvas)
    {
        var corners = new Vector3[4];
        rectTransform.GetWorldCorners(corners);
        var size = rectTransform.rect.size * canvas.scaleFactor;
        return new Rect(corners[0].x, corners[0].y, size.x, size.y);
    }
}
