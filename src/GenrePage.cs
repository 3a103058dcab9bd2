/*
 * Reuses the shared group page asset for a Genre, reporting analytics as "Genre-" plus its name.
 */
using Elmevex.Attributes;
using Silphid.Showzup;

[ViewSize(1920, 1080), Asset("res://Pages/GroupPage")]
public class GenrePage : GroupPage<Genre>, IAnalyticsPage {
	public string AnalyticsName => "Genre-" + ViewModel.Name;
}
