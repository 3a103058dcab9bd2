/*
 * Empty class in the Assets.UI namespace, with no members.
 */
namespace Assets.UI
{
    public class HeaderNavPosition
    {
    }
}
