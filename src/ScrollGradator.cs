using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Graded by its scroll rect: 0 at the top, 1 once the content has scrolled up by Max.
/// </summary>
public class ScrollGradator : Gradator
{
    public ScrollRect ScrollRect;
    public float Max = 300;

    [UsedImplicitly]
    private void Update() => GradeTo(Mathf.Clamp01(ScrollRect.content.anchoredPosition.y / Max));
}
