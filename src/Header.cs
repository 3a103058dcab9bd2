/*
 * Header model shared by artist items. Subclasses set a name and an icon name, and views attach a
 * button and a scroll transform.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Header
{
      private Uri _activeIconUri;
    public RectTransform HeaderScrollTransform { get; private set; }
    public string Name { get; protected set; }
    public Uri ScrolledIconUri => _scrolledIconUri ?? (_scrolledIconUri = new Uri($"res://ArtistPage/Icon_{IconName}_Scrolled"));
    public Uri IconUri => _activeIconUri ?? (_activeIconUri = new Uri($"res://ArtistPage/Icon_{IconName}"));
    public Button Button { get; private set; }
    /// <summary>
    /// SetScrollTransform must have supplied a transform before this is read.
    /// </summary>
    public float ContentPosition => HeaderScrollTransform.anchoredPosition.y;

    private Uri _scrolledIconUri;
    protected string IconName;

    public void SetButton(Button button)
    {
        
        Button = button;
    }
    
    public void SetScrollTransform(RectTransform transform)
    {
        HeaderScrollTransform = transform;
    }
}
