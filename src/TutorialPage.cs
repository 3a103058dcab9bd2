/*
 * Tutorial page with no UI panel or back button and zero icon and line intensity; loading it hooks
 * the close button to the view model's Close and completes at once.
 */
using Elmevex.Attributes;
using Silphid.Showzup;
using UniRx;
using UnityEngine.UI;

/// <summary>
/// Shown on the first start; its close button completes the tutorial.
/// </summary>
[ViewSize(1024, 768), Asset("res://Pages/TutorialPage")]
public class TutorialPage : View<Tutorial>, ILoadable, IUIInfo, IAnalyticsPage {
	public Button CloseButton;

	public override string ToString() {
		return "Tutorial";
	}

	public bool IsUIPanelVisible => false;
	public bool IsBackButtonVisible => false;
	public float IconIntensity => 0;
	public float LineIntensity => 0;

	public bool CanChangeIntensity(IView view) {
		return true;
	}

	public string AnalyticsName => "Tutorial";

	public IObservable<Unit> Load() {
		// AddTo(this) disposes the click subscription when this page's game object is destroyed.
		CloseButton.OnClickAsObservable().Subscribe(_ => ViewModel.Close()).AddTo(this);
		return Observable.ReturnUnit();
	}
}
