// Stand-in for UnityEngine.UI: graphics, buttons, toggles, sliders, scroll rects and the vertical layout.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI;

public abstract class Graphic : UIBehaviour
{
    public Color color { get; set; } = Color.white;
    public Material material { get; set; }
}

public class Image : Graphic
{
    public Sprite sprite { get; set; }
}

public class Selectable : UIBehaviour
{
    public bool interactable { get; set; } = true;

    // What a tap needs: active, enabled, interactable and not behind an enabled CanvasGroup that is not
    // interactable or lets taps through.
    protected bool CanPress()
    {
        if (!isActiveAndEnabled || !interactable)
            return false;
        for (var t = transform; t != null; t = t.parent)
        {
            var g = t.GetComponent<CanvasGroup>();
            if (g != null && g.enabled && (!g.interactable || !g.blocksRaycasts))
                return false;
        }
        return true;
    }
}

public class Button : Selectable
{
    [Serializable]
    public class ButtonClickedEvent : UnityEvent
    {
    }

    public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

    // The host's tap: invokes onClick when the button can be pressed; tells whether it was.
    public bool Press()
    {
        if (!CanPress())
            return false;
        onClick.Invoke();
        return true;
    }
}

public class Toggle : Selectable
{
    [Serializable]
    public class ToggleEvent : UnityEvent<bool>
    {
    }

    private bool _isOn;
    private ToggleGroup _group;

    public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

    // A toggle belongs to its group while it is active and enabled.
    public ToggleGroup group
    {
        get => _group;
        set
        {
            _group?.toggles.Remove(this);
            _group = value;
            OnEnable();
        }
    }

    // In a group that does not allow switching off, the last toggle on stays on.
    public bool isOn
    {
        get => _isOn;
        set
        {
            if (value || _group == null || _group.allowSwitchOff || !_group.toggles.Contains(this) || _group.ActiveToggles().Any(t => t != this))
                Set(value);
        }
    }

    internal void Set(bool value)
    {
        if (_isOn == value)
            return;
        _isOn = value;
        if (value && _group != null && _group.toggles.Contains(this))
            _group.NotifyToggleOn(this);
        onValueChanged.Invoke(value);
    }

    // The host's tap: flips isOn, except a toggle already on in a group that does not allow switching off: as the
    // engine's, it stays on and reports on again.
    public bool Press()
    {
        if (!CanPress())
            return false;
        if (_isOn && _group != null && !_group.allowSwitchOff)
            onValueChanged.Invoke(true);
        else
            isOn = !isOn;
        return true;
    }

    private void OnEnable()
    {
        if (_group == null || !isActiveAndEnabled || _group.toggles.Contains(this))
            return;
        _group.toggles.Add(this);
        if (_isOn)
            _group.NotifyToggleOn(this);
    }

    private void OnDisable() => _group?.toggles.Remove(this);
}

public class ToggleGroup : UIBehaviour
{
    internal readonly List<Toggle> toggles = new List<Toggle>();

    public bool allowSwitchOff { get; set; }

    public void NotifyToggleOn(Toggle toggle)
    {
        foreach (var t in toggles.ToArray())
            if (t != toggle)
                t.Set(false);
    }

    public void SetAllTogglesOff() => NotifyToggleOn(null);

    public IEnumerable<Toggle> ActiveToggles() => toggles.Where(t => t.isOn);
}

public class Slider : Selectable
{
    [Serializable]
    public class SliderEvent : UnityEvent<float>
    {
    }

    private float _value;

    public float minValue { get; set; }
    public float maxValue { get; set; } = 1;
    public SliderEvent onValueChanged { get; set; } = new SliderEvent();

    // Clamped to the range; onValueChanged fires when it changes.
    public float value
    {
        get => _value;
        set
        {
            value = Mathf.Clamp(value, minValue, maxValue);
            if (_value == value)
                return;
            _value = value;
            onValueChanged.Invoke(value);
        }
    }

    public float normalizedValue
    {
        get => Mathf.InverseLerp(minValue, maxValue, _value);
        set => this.value = Mathf.Lerp(minValue, maxValue, value);
    }
}

// The content starts at the top left of the viewport (anchoredPosition zero) and moves up (y grows)
// and left as it scrolls; normalized positions are 0 at the left or bottom, 1 at the right or top.
public class ScrollRect : UIBehaviour
{
    [Serializable]
    public class ScrollRectEvent : UnityEvent<Vector2>
    {
    }

    private RectTransform _content;
    private Vector2 _last;

    public RectTransform viewport { get; set; }
    public bool horizontal { get; set; } = true;
    public bool vertical { get; set; } = true;
    public Vector2 velocity { get; set; }
    public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

    // A blank scroll rect (a placeholder) gets an empty "Content" child, as the engine's default one has.
    public RectTransform content
    {
        get
        {
            if (_content == null)
            {
                var go = new GameObject("Content");
                _content = go.AddComponent<RectTransform>();
                _content.SetParent(transform, false);
                _last = _content.anchoredPosition;
            }
            return _content;
        }
        set => _last = (_content = value) == null ? Vector2.zero : value.anchoredPosition;
    }

    // How far the content can move: its size beyond the viewport's.
    private Vector2 Hidden
    {
        get
        {
            var v = (viewport != null ? viewport : (RectTransform)transform).rect;
            var c = content.rect;
            return new Vector2(Mathf.Max(0, c.width - v.width), Mathf.Max(0, c.height - v.height));
        }
    }

    public Vector2 normalizedPosition
    {
        get
        {
            Vector2 h = Hidden, p = content.anchoredPosition;
            return new Vector2(h.x == 0 ? 0 : -p.x / h.x, h.y == 0 ? 1 : 1 - p.y / h.y);
        }
        set
        {
            var h = Hidden;
            content.anchoredPosition = new Vector2(-value.x * h.x, (1 - value.y) * h.y);
            Changed();
        }
    }

    public float horizontalNormalizedPosition
    {
        get => normalizedPosition.x;
        set => normalizedPosition = new Vector2(value, normalizedPosition.y);
    }

    public float verticalNormalizedPosition
    {
        get => normalizedPosition.y;
        set => normalizedPosition = new Vector2(normalizedPosition.x, value);
    }

    public void StopMovement() => velocity = Vector2.zero;

    // Content moved by anyone else is reported once a frame.
    private void LateUpdate()
    {
        if (_content != null && _content.anchoredPosition != _last)
            Changed();
    }

    private void Changed()
    {
        _last = content.anchoredPosition;
        onValueChanged.Invoke(normalizedPosition);
    }
}

[Serializable]
public class RectOffset
{
    public int left { get; set; }
    public int top { get; set; }
    public int bottom { get; set; }
    public int vertical => top + bottom;
}

public class LayoutElement : UIBehaviour
{
    public bool ignoreLayout { get; set; }
    public float minHeight { get; set; } = -1;
    public float preferredHeight { get; set; } = -1;
}

public abstract class LayoutGroup : UIBehaviour
{
    public RectOffset padding { get; set; } = new RectOffset();
}

// Each frame, stacks the active children (those not ignoring layout) from the top left corner inside
// the padding, sizing each one's height to its preferred height: a LayoutElement's preferred or min
// height, else a nested layout group's, else the child's own height.
public class VerticalLayoutGroup : LayoutGroup
{
    public float spacing { get; set; }

    private IEnumerable<RectTransform> Children => transform.Cast<Transform>().OfType<RectTransform>()
        .Where(c => c.gameObject.activeSelf && c.GetComponent<LayoutElement>()?.ignoreLayout != true);

    private float PreferredHeight
    {
        get
        {
            var heights = Children.Select(Preferred).ToList();
            return heights.Sum() + spacing * Math.Max(0, heights.Count - 1) + padding.vertical;
        }
    }

    private static float Preferred(RectTransform t)
    {
        var e = t.GetComponent<LayoutElement>();
        var height = e == null || !e.enabled ? -1 : Mathf.Max(e.preferredHeight, e.minHeight);
        if (height >= 0)
            return height;
        var g = t.GetComponent<VerticalLayoutGroup>();
        return g != null && g.enabled ? g.PreferredHeight : t.rect.height;
    }

    private void LateUpdate()
    {
        float y = padding.top;
        foreach (var c in Children.ToList())
        {
            var height = Preferred(c);
            c.anchorMin = c.anchorMax = new Vector2(0, 1);
            c.sizeDelta = new Vector2(c.sizeDelta.x, height);
            c.anchoredPosition = new Vector2(padding.left + c.sizeDelta.x * c.pivot.x, -y - height * (1 - c.pivot.y));
            y += height + spacing;
        }
    }
}
