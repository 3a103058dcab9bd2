/*
 * Reuses the shared group page asset for a City, reporting analytics as "City-" plus its name.
 */
using Elmevex.Attributes;
using Silphid.Showzup;

[ViewSize(1920, 1080), Asset("res://Pages/GroupPage")]
public class CityPage : GroupPage<City>, IAnalyticsPage {
	public string AnalyticsName => "City-" + ViewModel.Name;
}
