/*
 * Galaxy overview page. The orbit camera is centred on the origin at distance 30, icons are at
 * full intensity and the UI panel is visible. On Start it binds the list-menu button to open the
 * menu while navigation is enabled. It also fades a gradient overlay whenever the mode is changing
 * or the device orientation changes.
 */
using DG.Tweening;
using Elmevex.Attributes;
using JetBrains.Annotations;
using Silphid.Extensions;
using Silphid.Sequencit;
using Silphid.Sequencit.Input;
using Silphid.Showzup;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

[ViewSize(1024, 768), Asset("res://Pages/GalaxyPage")]
public class GalaxyPage : View<Galaxy>, IOrbitCameraInfo, ISelectionInfo, IUIInfo, IAnalyticsPage {
	public Button ListMenuBtn;
	public CanvasGroup Gradient;
	public float GradientFadeDuration;

	[Inject(Id = "Navigation")]
	internal IInputLayer _navigationInputLayer;
	[Inject]
	private IModeService _modeService;
	[Inject]
	private IDeviceOrientationController _deviceOrientation;

	public const float InitialCameraDistance = 30;

	public Vector3 CameraTarget => Vector3.zero;
	public float CameraDistance => InitialCameraDistance;

	public override string ToString() {
		return "Galaxy";
	}

	public float Radius => 13;
	public bool CanTarget => true;
	public string AnalyticsName => "Galaxy-" + _modeService.CurrentMode.Value.Name;
	public bool IsSelectionCulled => true;
	public bool IsUIPanelVisible => true;
	public bool IsBackButtonVisible => false;
	public float IconIntensity => 1;
	public float LineIntensity => Constants.LineIntensityInGalaxy;

	public bool CanChangeIntensity(IView view) {
		return true;
	}

	[UsedImplicitly]
	void Start() {
		ListMenuBtn.BindTo(_navigationInputLayer.IsEnabled, () => ViewModel.Menu.Open()).AddTo(this);
		
		// CombineLatest emits only after both streams have produced a value, then again on every
		// change of either one.
		_modeService.ModeChanging
                .CombineLatest(_deviceOrientation.Orientation, Tuple.Create)
                .Subscribe(
                    t => {
						// Only a change to Chrono while in portrait or upside-down portrait fades
						// the gradient out to 0; every other combination fades it in to 1.
						var v = t.Item1.Target == Mode.Chrono
                                && (t.Item2 == DeviceOrientation.Portrait || t.Item2 == DeviceOrientation.PortraitUpsideDown);

						// Tweens from the current alpha to the target over GradientFadeDuration
						// seconds.
						DOTween.To(
							() => Gradient.alpha, 
							x => Gradient.alpha = x, 
							v ? 0 : 1, 
							GradientFadeDuration
						);
                    }
                ).AddTo(this);
	}
}
