using System;
using UnityEngine;
using DG.Tweening;
using Silphid.Sequencit.Input;
using Silphid.Showzup;
using Silphid.Sequencit;
using UniRx;

public class Constants
{
    public static readonly float LineIntensityInGalaxy = 0.3f;

    public static readonly float TimelineYearShortcutAnimationDuration = 2f;

    public static readonly string PlayerPrefTutorial = "Tutorial";
    
    public static readonly Uri WebDataUri = new Uri("http://cms.example/assets/publish/data.json");

    /// <summary>
    /// Ends with a slash, so a file name can be appended directly.
    /// </summary>
    public static readonly string ArtistPhoto = "http://cms.example/assets/images/artists/";

    // Screen.dpi is 0 where the device does not report its density; input distances then take 96 dpi.
    public static float ScreenDpi => Screen.dpi > 0 ? Screen.dpi : 96;
}
