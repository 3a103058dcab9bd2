/*
 * Shows a loading display, optionally skipping its delay or animation, and returns a disposable
 * handle.
 */
using System;

public interface ILoadingController
{
    IDisposable Show(bool skipDelay = false, bool skipAnimation = false);
}
