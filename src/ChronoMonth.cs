/*
 * Month label whose text and anchored position follow its two reactive properties; Skip(1) ignores
 * their initial defaults, and the text is the abbreviated month name in fr-CA culture.
 */
using System;
using DG.Tweening;
using JetBrains.Annotations;
using Silphid.Extensions;
using UniRx;
using UnityEngine;

public class ChronoMonth : MonoBehaviour
{
    public TMPro.TextMeshProUGUI Text;
    
    public readonly ReactiveProperty<DateTime> Date = new ReactiveProperty<DateTime>();
    public readonly ReactiveProperty<Vector2> Position = new ReactiveProperty<Vector2>();

    private RectTransform _transform;
    
    [UsedImplicitly]
    private void Start()
    {
        _transform = GetComponent<RectTransform>();

        Date.Skip(1).Subscribe(date => Text.text = date.ToString("MMM", new System.Globalization.CultureInfo("fr-CA"))).AddTo(this);
        Position.Skip(1).Subscribe(position => _transform.anchoredPosition = position).AddTo(this);
    }
}
