/*
 * Immutable description of one transition between two modes, with its duration and the Parallel
 * sequence that carries it out.
 */
using Silphid.Extensions;
using Silphid.Sequencit;
using UnityEngine;

public class ModeChange
{
    public Mode Source { get; }
    public Mode Target { get; }
    public float Duration { get; }
    public Parallel Parallel { get; }

    public ModeChange(Mode source, Mode target, float duration, Parallel parallel)
    {
        Source = source;
        Target = target;
        Duration = duration;
        Parallel = parallel;
    }
}
