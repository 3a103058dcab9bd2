/*
 * Displays one artist. Load binds the name, genre and city text, photo and type badge, drives the
 * gradators for optional content, and wires previous and next navigation, then presents the
 * artist's items followed by the header navigation. When both finish, it waits one frame, then
 * enables scrolling only if the list has children and sizes the bottom spacer. ChangeArtist
 * replaces the current page instead of pushing a new one, and does nothing while the navigation
 * input layer is disabled. The orbit camera targets the artist's node, except when the page was
 * loaded from the artist menu.
 */
using System;
using System.Linq;
using Elmevex.Attributes;
using Silphid.Extensions;
using Silphid.Loadzup.Caching;
using Silphid.Sequencit;
using Silphid.Sequencit.Input;
using Silphid.Showzup;
using Silphid.Showzup.TextMeshPro;
using TMPro;
using Unity.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

[ViewSize(1024, 768), Asset("res://Pages/ArtistPage")]
public class ArtistPage : View<Artist>, IOrbitCameraInfo, ILoadable, IUIInfo, IAnalyticsPage {
	[Inject]
	internal INavigationPresenter _navigationPresenter;
	[Inject(Id = "Navigation")]
	internal IInputLayer _navigationInputLayer;

	public TextMeshProUGUI NameText;
	public TextMeshProUGUI GenreCityText;
	public Image Photo;
	public Type _type;
	public GameObject ScrollArrow;
	public GameObject NavParent;
	public Button PreviousButton;
	public Button NextButton;
	public SwipeDetection SwipeDetection;
	public ListControl ListControl;
	public ArtistItemHeaderNavControl HeaderNavControl;
	public ScrollRect ScrollRect;
	public Gradator EmergentTypeGradator;
	public Gradator EPAlbumOrVideoJuryGradator;
	public ScrollGradator ScrollGradator;
	public LayoutElement TopEmptyElement;
	public LayoutElement BottomEmptySpace;
	public float MinBottomSpace;

	public Artist Artist => ViewModel;

	public Vector3 CameraTarget => Artist.Node.transform.position;
	public float CameraDistance => 2.0f;
	public float Radius => 1.0f;
	public bool CanTarget => !Artist.PageLoadedFromArtistMenu;

	public override string ToString() {
		return Artist.Name;
	}

	public bool IsUIPanelVisible => false;
	public bool IsBackButtonVisible => true;
	public float IconIntensity => 0.1f;
	public float LineIntensity => 0.25f;
	public string AnalyticsName => "Artist-" + Artist.Name;

	public bool CanChangeIntensity(IView view) {
		return !(view is ArtistMenuPage) && !(view is ArtistPage);
	}

	void SetNavButtons() {
		// Only the next artist is checked: when there is none, the whole navigation group and
		// swipe detection are destroyed, so previous navigation goes too.
		if (ViewModel.GetNextArtist() == null) {
			Destroy(NavParent);
			Destroy(SwipeDetection);
		} else {
			PreviousButton.BindTo(_navigationInputLayer.IsEnabled, () => ChangeArtist(false)).AddTo(this);
			NextButton.BindTo(_navigationInputLayer.IsEnabled, () => ChangeArtist(true)).AddTo(this);
		}
	}

	public void ChangeArtist(bool next) {
		// Checked again here so that any caller, not only the bound buttons, does nothing while
		// navigation is disabled.
		if (!_navigationInputLayer.IsEnabled.Value) return;

		// Next uses Direction.Left and previous uses Direction.Right; Replace swaps out this page
		// instead of stacking another artist page on it.
		Options options = new Options {Direction = next ? Direction.Left : Direction.Right, PushMode = PushMode.Replace};
		_navigationPresenter.Present(next ? ViewModel.GetNextArtist() : ViewModel.GetPreviousArtist(), options).SubscribeAndForget();
	}

	void SetType() {
		//Emergent artist
		if (ViewModel.Type == ArtistType.Emergent) {
			// Emergent hides both icon and text, Participant shows the text with the icon
			// container deactivated, and any other type binds both text and icon.
			_type.Icon.enabled = _type.Text.enabled = false;
		} else {
			this.Bind(_type.Text, ViewModel.Type.Text);
			if (ViewModel.Type == ArtistType.Participant) {
				_type.IconContainer.SetActive(false);
			}
			else {
				this.Bind(_type.Icon, ViewModel.Type.IconUri);
			}
		}
	}

	public IObservable<Unit> Load() {
		HeaderNavControl.Init(ViewModel, ListControl.transform as RectTransform);

		this.Bind(NameText, ViewModel.Name);
		this.Bind(GenreCityText, $"{ViewModel.Genre.Name} - {ViewModel.City.Name}");
		if (ViewModel.PhotoUri != null) {
			// The photo is cached on disk with the cache refreshed, and load errors are swallowed
			// so the page still completes without a photo.
			this.BindAsync(Photo, ViewModel.PhotoUri, CachePolicy.Disk | CachePolicy.LoadRefreshCache).CatchIgnore().SubscribeAndForget();
		}
		// Each gradator is used as an on/off flag: 1 when the condition holds, 0 otherwise.
		EPAlbumOrVideoJuryGradator.GradeTo(ViewModel.IsEPAlbumExist || ViewModel.IsVideoJuryExist ? 1 : 0);
		EmergentTypeGradator.GradeTo(ViewModel.Type == ArtistType.Emergent ? 1 : 0);
		SetType();
		SetNavButtons();

		return ListControl
				.Present(ViewModel.ArtistItems)
				.Then(
					HeaderNavControl.SetItems(ViewModel.HeaderNavs).DoOnCompleted(
						() => {
							//be sure that after the first frame we have all the informations we need for scroll

							Observable.NextFrame().SubscribeAndForget(
								_ => {
									// Runs one frame after the items and header navigation are
									// presented; with no children in the list, scrolling stays off
									// and the arrow is destroyed.
									var hasContent = ListControl.Container.Children().Any();
									ScrollRect.enabled = hasContent;
									if (!hasContent) Destroy(ScrollArrow);
									if (!ScrollRect.enabled) return;
									// The spacer gets the leftover height, clamped between
									// MinBottomSpace and ScrollGradator.Max: top 200, Max 600,
									// content 500, MinBottomSpace 50 gives 800 - 500 = 300, which
									// is within range, so the spacer is 300.
									var maxContentHeight = TopEmptyElement.preferredHeight + ScrollGradator.Max;
									var stickedContentHeight = maxContentHeight - ScrollRect.content.GetHeight();
									BottomEmptySpace.preferredHeight = Mathf.Clamp(
											stickedContentHeight, MinBottomSpace, maxContentHeight - TopEmptyElement.preferredHeight
									);
								}
							);
						}
					)
				);
	}

	/// <summary>
	/// Serializable group of the type badge's text, icon and icon container, filled in the
	/// inspector.
	/// </summary>
	[Serializable]
	public class Type {
		public TextMeshProUGUI Text;
		public Image Icon;
		public GameObject IconContainer;
	}
}
