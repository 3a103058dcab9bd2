/*
 * Shows a video for an Asset, hides it, and streams error messages as strings.
 */
using System;
using UniRx;

public interface IVideoPlayer
{
    IObservable<Unit> Show(Asset asset);
    IObservable<string> OnError { get; }
    void Hide();
}
