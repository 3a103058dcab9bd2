using Elmevex.Attributes;
using Silphid.Showzup;
using UniRx;
using Zenject;

/// <summary>
/// Plays the asset's video in the video player while shown, and hides the player on leaving.
/// </summary>
[ViewSize(1024, 768), Asset("res://Pages/VideoPage")]
public class VideoPage : View<VideoPageVM>, IShowable, IUIInfo {
	[Inject]
	internal IVideoPlayer _videoPlayer;

	public Asset Asset => ViewModel.Asset;

	public override string ToString() {
		return "Video";
	}

	public bool IsUIPanelVisible => false;
	public bool IsBackButtonVisible => true;
	public float IconIntensity => 0;
	public float LineIntensity => 0;

	public bool CanChangeIntensity(IView view) {
		// The player covers the galaxy, so the nodes keep the intensity of the page below.
		return false;
	}

	public IObservable<Unit> Show() {
		// The player's own signal never completes, so the navigation does not wait for it.
		_videoPlayer.Show(Asset);
		return Observable.ReturnUnit();
	}

	public IObservable<Unit> Hide() {
		_videoPlayer.Hide();
		return Observable.ReturnUnit();
	}
}
