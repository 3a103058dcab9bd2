/*
 * Holds a camera memento and tells whether it applies to a given view.
 */
using Silphid.Showzup;
using UniRx;
using UnityEngine;

public interface ICameraMementoInfo
{
    bool IsEnabled(IView view);
    ICameraMemento CameraMemento { get; set; }
}
