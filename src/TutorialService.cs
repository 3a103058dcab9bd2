using UniRx;
using UnityEngine;

/// <summary>
/// The tutorial's completion, kept in the player preferences so that later starts skip it.
/// </summary>
public class TutorialService : ITutorialService
{
    private readonly BoolReactiveProperty _isTutorialCompleted;

    public IReadOnlyReactiveProperty<bool> IsTutorialCompleted => _isTutorialCompleted;

    public TutorialService()
    {
        _isTutorialCompleted = new BoolReactiveProperty(PlayerPrefs.GetInt(Constants.PlayerPrefTutorial, 0) == 1);
    }

    public void CompleteTutorial()
    {
        PlayerPrefs.SetInt(Constants.PlayerPrefTutorial, 1);
        PlayerPrefs.Save();
        _isTutorialCompleted.Value = true;
    }
}
