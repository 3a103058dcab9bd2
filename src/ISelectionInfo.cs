/// <summary>
/// Internal contract reporting whether the selection is culled.
/// </summary>
interface ISelectionInfo
{
    bool IsSelectionCulled { get; }
}
