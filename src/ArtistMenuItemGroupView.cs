/*
 * Expandable menu group that loads its child views only when first toggled. Load binds the group
 * title and listens to the toggle, which recolors the name and rotates the arrow on every change.
 * The first toggle event also loads the children and keeps each one hidden. When loading
 * completes, OnLoaded adds a second toggle subscription that animates the group's minimum height
 * open or closed and shows or hides the children. Show switches the toggle on for groups that open
 * by default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Elmevex.Attributes;
using Silphid.Extensions;
using Silphid.Showzup;
using Silphid.Showzup.TextMeshPro;
using Silphid.Showzup.UnityUI;
using Silphid.Showzup.UnityUI.Transitions;
using Silphid.Sequencit;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public abstract class ArtistMenuItemGroupView<TViewModel> : View<TViewModel>, ILoadable, IShowable 
{
    private bool _childrenLoaded;
    /// <summary>
    /// Holds the running height tween, so a new toggle can cancel the previous one before starting
    /// its own.
    /// </summary>
    private IDisposable _toggleExpand = Disposable.Empty;
    private readonly List<GameObject> _childGameObjects = new List<GameObject>();

    public float ParentHeight = 60;
    public float ChildrenHeight = 60;

    public ArtistMenuItemGroup ItemGroup => ViewModel as ArtistMenuItemGroup;

    public ListControl ListControl;
    public TMPro.TextMeshProUGUI Name;
    public Toggle Toggle;
    public LayoutElement LayoutElement;
    public Color NameNotToggled;
    public Color NameToggled;
    public RectTransform ArrowImage;
    public VerticalLayoutGroup VerticalLayout;
    public RectOffset ToggledChildrenPaddingOffset;

    protected abstract IObservable<IView> LoadChildren();

    public virtual IObservable<Unit> Load()
    {
        // Registers the initial empty disposable with this view; each later tween registers itself
        // in CollapseExpand.
        _toggleExpand.AddTo(this);

        this.Bind(Name, ItemGroup.Title);

        Toggle
            .OnToggleAsObservable()
            .Subscribe(OnToggleChanged)
            .AddTo(this);

        return Observable.ReturnUnit();
    }

    private void OnToggleChanged(bool toggled)
    {
        Name.color = toggled ? NameToggled : NameNotToggled;
        ArrowImage.localRotation = Quaternion.AngleAxis(toggled ? 180f : 270f, Vector3.forward);

        // Children load once, on the first toggle event, whether that event turns the toggle on or
        // off.
        if (_childrenLoaded)
            return;
        _childrenLoaded = true;

        // Each child's GameObject is hidden as it arrives, and completion runs OnLoaded; the
        // stream stops if this object is destroyed first.
        LoadChildren()
            .Do(view => AddGameObject(view.GameObject))
            .DoOnCompleted(OnLoaded)
            .TakeUntilDestroy(gameObject)
            .SubscribeAndForget();
    }

    private void OnLoaded()
    {
        // StartWith applies the toggle's current state right away, so a group already on expands
        // as soon as its children exist.
        Toggle.OnToggleAsObservable()
            .StartWith(Toggle.isOn)
            .Subscribe(CollapseExpand)
            .AddTo(this);


        // Removes the "Separator" object under the last child so no divider trails the list; with
        // no children there is nothing to remove.
        var lastGO = _childGameObjects.LastOrDefault();
        if (lastGO == null) return;

        var sep = lastGO.transform.Find("Separator");
        if (sep)
            Destroy(sep.gameObject);
    }

    /// <summary>
    /// Example: 3 children, ChildrenHeight 60, ParentHeight 60 and padding 10 top and 10 bottom
    /// give a target of 3*60+60+20 = 260 over 0.05*min(4,3) = 0.15s. The duration stops growing
    /// after 4 children. Expanding shows the children when the tween completes, and collapsing
    /// hides them when it starts.
    /// </summary>
    private void CollapseExpand(bool toggled)
    {
        _toggleExpand.Dispose();
        _toggleExpand = toggled
            ? DOTween.To(() => LayoutElement.minHeight, x => LayoutElement.minHeight = x, ItemGroup.Childrens.Count * ChildrenHeight + ParentHeight + ToggledChildrenPaddingOffset.top + ToggledChildrenPaddingOffset.bottom, 0.05f * Mathf.Min(4, ItemGroup.Childrens.Count))
                .OnComplete(() => _childGameObjects.ForEach(g => g.SetActive(true)))
                .AsDisposable()
                .AddTo(this)
            : DOTween.To(() => LayoutElement.minHeight, x => LayoutElement.minHeight = x, ParentHeight, 0.05f * Mathf.Min(4, ItemGroup.Childrens.Count))
                .OnStart(() => _childGameObjects.ForEach(g => g.SetActive(false)))
                .AsDisposable()
                .AddTo(this);

        VerticalLayout.padding = toggled
            ? ToggledChildrenPaddingOffset
            : new RectOffset();
    }

    /// <summary>
    /// Children start inactive and only appear when an expand tween completes.
    /// </summary>
    void AddGameObject(GameObject go)
    {
        go.SetActive(false);
        _childGameObjects.Add(go);
    }

    /// <summary>
    /// Setting isOn raises the toggle event, which triggers the first child load and, after that,
    /// the expansion.
    /// </summary>
    public IObservable<Unit> Show()
    {
        if (ItemGroup.OpenByDefault)
            Toggle.isOn = true;

        return Observable.ReturnUnit();
    }

    public IObservable<Unit> Hide()
    {
        return Observable.ReturnUnit();
    }
}
