using Silphid.Sequencit;
using Silphid.Showzup;
using UniRx;

/// <summary>
/// Opens the artist menu over the current page and closes it by popping back to that page.
/// </summary>
public class MenuService : IMenuService
{
    private readonly INavigationPresenter _navigationPresenter;
    private readonly Func<ArtistMenu> _artistMenu;

    public MenuService(INavigationPresenter navigationPresenter, Func<ArtistMenu> artistMenu)
    {
        _navigationPresenter = navigationPresenter;
        _artistMenu = artistMenu;
    }

    public IObservable<bool> CanClose =>
        _navigationPresenter.CanPop.CombineLatest(_navigationPresenter.IsNavigating, (canPop, isNavigating) => canPop && !isNavigating);

    public void Open() => _navigationPresenter.Present(_artistMenu()).SubscribeAndForget();

    public void Close() => _navigationPresenter.Pop().SubscribeAndForget();
}
