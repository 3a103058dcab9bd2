/*
 * Holds the menu service given at construction and exposes it read-only.
 */
using UniRx;

public class Galaxy
{
    public IMenuService Menu { get; }

    public Galaxy(IMenuService menu)
    {
        Menu = menu;
    }
}
