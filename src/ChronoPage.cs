/*
 * Page for a Chrono view model that only supplies the analytics name "Chrono".
 */
using Elmevex.Attributes;
using Silphid.Showzup;

[ViewSize(1024, 768), Asset("res://Pages/ChronoPage")]
public class ChronoPage : View<Chrono>, IAnalyticsPage {
	public string AnalyticsName => "Chrono";
}
