/*
 * Displays one dated asset of an artist. Load binds the date, the artist details, the title and
 * type icon, starts loading the artist photo, sets the type badge and the previous/next
 * navigation, then completes at once. The asset button presents a video page built from this
 * asset. Navigation replaces the current page and is ignored while the navigation input layer is
 * disabled.
 */
using System;
using System.Globalization;
using Elmevex.Attributes;
using Silphid.Loadzup.Caching;
using Silphid.Sequencit;
using Silphid.Sequencit.Input;
using Silphid.Showzup;
using Silphid.Showzup.TextMeshPro;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

[ViewSize(1024, 768), Asset("res://Pages/AssetPage")]
public class AssetPage : View<Asset>, ILoadable, IUIInfo, IAnalyticsPage {
	[Inject]
	internal INavigationPresenter _navigationPresenter;
	[Inject(Id = "Navigation")]
	internal IInputLayer _navigationInputLayer;

	public TextMeshProUGUI DateText;
	public TextMeshProUGUI NameText;
	public TextMeshProUGUI GenreCityText;
	public Image Photo;
	public TextMeshProUGUI AssetTitle;
	public Image AssetTypeIcon;
	public Button AssetButton;
	public Gradator EmergentGradator;
	public Type _type;
	public GameObject NavParent;
	public Button PreviousButton;
	public Button NextButton;
	public SwipeDetection SwipeDetection;

	Artist Artist => ViewModel.Artist;

	public override string ToString() {
		return "Asset";
	}

	public bool IsUIPanelVisible => false;
	public bool IsBackButtonVisible => true;
	public float IconIntensity => 0;
	public float LineIntensity => 0;

	public bool CanChangeIntensity(IView view) {
		return !(view is AssetPage);
	}

	void SetNavButtons() {
		// With no next asset, both previous and next navigation and swipe detection are destroyed.
		if (ViewModel.GetNextAsset() == null) {
			Destroy(NavParent);
			Destroy(SwipeDetection);
		} else {
			PreviousButton.BindTo(_navigationInputLayer.IsEnabled, () => ChangeAsset(false)).AddTo(this);
			NextButton.BindTo(_navigationInputLayer.IsEnabled, () => ChangeAsset(true)).AddTo(this);
		}
	}

	public void ChangeAsset(bool next) {
		if (!_navigationInputLayer.IsEnabled.Value) return;

		Options options = new Options {Direction = next ? Direction.Left : Direction.Right, PushMode = PushMode.Replace};
		_navigationPresenter.Present(next ? ViewModel.GetNextAsset() : ViewModel.GetPreviousAsset(), options).SubscribeAndForget();
	}

	void SetType() {
		// For emergent artists the gradator goes to 1 and the icon and text objects are
		// deactivated; for other types the gradator is left as it is.
		if (Artist.Type == ArtistType.Emergent) {
			EmergentGradator.GradeTo(1);
			_type.IconContainer.SetActive(false);
			_type.Text.gameObject.SetActive(false);
		} else {
			this.Bind(_type.Text, Artist.Type.Text);
			if (Artist.Type == ArtistType.Participant) {
				_type.IconContainer.SetActive(false);
			}
			else this.Bind(_type.Icon, Artist.Type.IconUri);
		}
	}

	public IObservable<Unit> Load() {
		// Formats the day, full month name and four-digit year with French month names.
		this.Bind(DateText, ViewModel.Date.Value.ToString("d MMMM yyyy", CultureInfo.GetCultureInfo("fr-FR")));
		this.Bind(NameText, Artist.Name);
		this.Bind(GenreCityText, $"{Artist.Genre.Name} - {Artist.City.Name}");
		this.Bind(AssetTitle, ViewModel.Title);
		// Throws if IconUrl is null or not an absolute URI.
		this.Bind(AssetTypeIcon, new Uri(ViewModel.IconUrl));
		AssetButton.OnClickAsObservable().Subscribe(
			_ => _navigationPresenter.Present(new VideoPageVM(ViewModel)).SubscribeAndForget()
		).AddTo(this);

		if (Artist.PhotoUri != null) {
			this.BindAsync(Photo, Artist.PhotoUri, CachePolicy.Disk | CachePolicy.LoadRefreshCache).CatchIgnore().SubscribeAndForget();
		}

		SetType();
		SetNavButtons();

		// Nothing is awaited, so loading completes at once while the photo keeps loading in the
		// background.
		return Observable.ReturnUnit();
	}

	public string AnalyticsName => "Chrono-" + ViewModel.Artist.Name;

	[Serializable]
	public class Type {
		public TextMeshProUGUI Text;
		public Image Icon;
		public GameObject IconContainer;
	}
}
