/*
 * Tracks tutorial completion as a read-only reactive flag and lets callers mark it complete.
 */
using UniRx;

public interface ITutorialService
{
    IReadOnlyReactiveProperty<bool> IsTutorialCompleted { get; }
    void CompleteTutorial();
}
