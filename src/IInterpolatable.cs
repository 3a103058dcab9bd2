/// <summary>
/// Lets an object update its state from a single float interpolation value.
/// </summary>
public interface IInterpolatable
{
    void Interpolate(float interpolation);
}
