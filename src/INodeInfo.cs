/*
 * Reports icon and line intensities and whether a given view may change intensity.
 */
using Silphid.Showzup;

public interface INodeInfo
{
    float IconIntensity { get; }
    float LineIntensity { get; }

    bool CanChangeIntensity(IView view);
}
