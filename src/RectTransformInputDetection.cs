using JetBrains.Annotations;
using UniRx;
using UnityEngine;

/// <summary>
/// Pointer input over this rect transform's screen area (a screen-space canvas, where world units
/// are pixels). PointerUp follows only a press that began inside, wherever the pointer is released.
/// </summary>
public class RectTransformInputDetection : MonoBehaviour
{
    private readonly Subject<Vector2> _pointerDown = new Subject<Vector2>();
    private readonly Subject<Vector2> _pointerUp = new Subject<Vector2>();
    private readonly BoolReactiveProperty _pointerIsInside = new BoolReactiveProperty();
    private bool _isPressed;

    public IObservable<Vector2> PointerDown => _pointerDown;
    public IObservable<Vector2> PointerUp => _pointerUp;
    public IReadOnlyReactiveProperty<bool> PointerIsInside => _pointerIsInside;

    [UsedImplicitly]
    private void Update()
    {
        Vector2 position = Input.mousePosition;
        _pointerIsInside.Value = Contains(position);

        if (Input.GetMouseButtonDown(0) && _pointerIsInside.Value)
        {
            _isPressed = true;
            _pointerDown.OnNext(position);
        }

        if (Input.GetMouseButtonUp(0) && _isPressed)
        {
            _isPressed = false;
            _pointerUp.OnNext(position);
        }
    }

    private bool Contains(Vector2 position)
    {
        var rectTransform = (RectTransform) transform;
        var rect = rectTransform.rect;
        Vector2 min = rectTransform.TransformPoint(rect.min);
        Vector2 max = rectTransform.TransformPoint(rect.max);
        return position.x >= min.x && position.x <= max.x && position.y >= min.y && position.y <= max.y;
    }
}
