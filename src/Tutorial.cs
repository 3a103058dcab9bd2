using UniRx;

public class Tutorial
{
    private readonly ITutorialService _tutorialService;
    
    public Tutorial(ITutorialService tutorialService)
    {
        _tutorialService = tutorialService;
    }

    /// <summary>
    /// Closing only marks the tutorial as completed through the service.
    /// </summary>
    public void Close()
    {
        _tutorialService.CompleteTutorial();
    }
}
