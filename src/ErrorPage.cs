/*
 * Page showing an exception, with no UI panel, no back button and zero icon and line intensity.
 */
using System;
using Elmevex.Attributes;
using Silphid.Sequencit;
using Silphid.Showzup;
using Zenject;

[ViewSize(1024, 768), Asset("res://Pages/ErrorPage")]
public class ErrorPage : View<Exception>, IUIInfo, IAnalyticsPage {
	[Inject]
	internal INavigationPresenter NavigationPresenter;

	public float IconIntensity => 0;
	public float LineIntensity => 0;

	public bool CanChangeIntensity(IView view) {
		return true;
	}

	public bool IsUIPanelVisible => false;
	public bool IsBackButtonVisible => false;

	public string AnalyticsName => "Error";

	public void Close() {
		// Pops only when no navigation is in progress, so a call during a transition does nothing.
		if (!NavigationPresenter.IsNavigating.Value) NavigationPresenter.Pop().SubscribeAndForget();
	}
}
