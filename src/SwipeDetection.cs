using JetBrains.Annotations;
using UnityEngine;

/// <summary>
/// A quick horizontal swipe on the artist or asset page holding it changes to the next artist or
/// asset (swiping left) or the previous one (swiping right), as the arrow buttons do.
/// </summary>
public class SwipeDetection : MonoBehaviour
{
    public float MinDistance = 0.5f;
    public float MaxDuration = 0.5f;

    private Vector2? _pressPosition;
    private float _pressTime;

    [UsedImplicitly]
    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            _pressPosition = Input.mousePosition;
            _pressTime = Time.time;
        }
        else if (Input.GetMouseButtonUp(0) && _pressPosition.HasValue)
        {
            // Distances in inches, as the other input controllers measure them.
            Vector2 position = Input.mousePosition;
            var delta = (position - _pressPosition.Value) / Constants.ScreenDpi;
            _pressPosition = null;

            if (Time.time - _pressTime <= MaxDuration && Mathf.Abs(delta.x) >= MinDistance && Mathf.Abs(delta.x) > 2 * Mathf.Abs(delta.y))
                Swipe(delta.x < 0);
        }
    }

    private void Swipe(bool next)
    {
        var artistPage = GetComponentInParent<ArtistPage>();
        if (artistPage != null)
            artistPage.ChangeArtist(next);
        else
            GetComponentInParent<AssetPage>().ChangeAsset(next);
    }
}
