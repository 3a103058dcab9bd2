/*
 * Shows the artist menu as a page. Load disables the navigation input layer, binds the close
 * button and the Escape key to the menu service, and presents the menu items into a list, putting
 * each first-level group view into one toggle group and a local list. Show relies on that list
 * being filled by Load: on its first call only, it switches on the toggle of each group marked
 * open by default. Hide disposes the handle that Disable returned in Load.
 */
using System.Linq;
using Elmevex.Attributes;
using Silphid.Extensions;
using Silphid.Sequencit;
using Silphid.Sequencit.Input;
using Silphid.Showzup;
using Silphid.Showzup.TextMeshPro;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

[ViewSize(1024, 768), Asset("res://Pages/ArtistMenuPage")]
public class ArtistMenuPage : View<ArtistMenu>, ILoadable, IShowable, IUIInfo, IAnalyticsPage {
	[Inject]
	internal IMenuService _menu;
	[Inject(Id = "Menu")]
	internal IInputLayer _menuInputLayer;
	[Inject(Id = "Navigation")]
	internal IInputLayer _navigationInputLayer;

	private readonly System.Collections.Generic.List<ArtistMenuItemGroupFirstLevelView> _childrenViews =
			new System.Collections.Generic.List<ArtistMenuItemGroupFirstLevelView>();

	private bool _firstShowDone;
	private System.IDisposable _navigationLayerDisposable;

	public ListControl ListControl;
	public Button Close;
	public ToggleGroup ToggleGroup;

	public override string ToString() {
		return "ArtistMenu";
	}

	public bool IsUIPanelVisible => false;
	public bool IsBackButtonVisible => false;
	public float IconIntensity => 0;
	public float LineIntensity => 0;

	public bool CanChangeIntensity(IView view) {
		return true;
	}

	public string AnalyticsName => "ArtistMenu";

	public IObservable<Unit> Load() {
		// The handle from Disable is stored so that Hide can dispose it when the page is hidden.
		_navigationLayerDisposable = _navigationInputLayer.Disable("Menu Opened");
		Close.BindTo(_menu.CanClose, () => _menu.Close()).AddTo(this);

		// Runs every frame, combined with the latest CanClose value, and closes the menu only when
		// closing is allowed and Escape was released on that frame; nothing fires until CanClose
		// has produced a value.
		this.UpdateAsObservable()
				.CombineLatest(_menu.CanClose, (x, b) => b && Input.GetKeyUp(KeyCode.Escape))
				.Where(b => b)
				.Subscribe(b => _menu.Close()).AddTo(this);
		return ListControl
				.Present(ViewModel.Items)
				.Do(AssignToggleAndAddToChildrenViews)
				.AsUnitObservable();
	}

	void AssignToggleAndAddToChildrenViews(IView view) {
		// Every view presented for the menu items is cast to a first-level group view, so a view
		// of any other type throws InvalidCastException here.
		var v = (ArtistMenuItemGroupFirstLevelView) view;
		v.Toggle.group = ToggleGroup;
		_childrenViews.Add(v);
	}

	public IObservable<Unit> Show() => Observable.ReturnUnit()
			.Do(
				_ => {
					// Only the first Show opens the default groups; later calls leave the toggles
					// in whatever state they are in.
					if (_firstShowDone) return;
					_firstShowDone = true;
					_childrenViews
							.Where(v => v.ItemGroup.OpenByDefault)
							.ForEach(v => v.Toggle.isOn = true);
				});

	public IObservable<Unit> Hide() => Observable.ReturnUnit()
			.Do(_ => _navigationLayerDisposable.Dispose());
}
