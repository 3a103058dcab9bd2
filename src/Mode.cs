/*
 * Fixed set of four layout modes, each with an id and a minimum selection dot threshold.
 * Node.Positions and Lines index per-mode positions by the id.
 */
using Silphid.Extensions.DataTypes;
using UnityEngine;

public class Mode : ObjectEnum<Mode>
{
    public readonly float MinSelectionDot;

    private Mode(int id, float minSelectionDot) : base(id)
        => MinSelectionDot = minSelectionDot;

    public static readonly Mode Origin = new Mode(0, 1);
    public static readonly Mode City   = new Mode(1, 0.05f);
    public static readonly Mode Genre  = new Mode(2, 0.05f);
    public static readonly Mode Chrono = new Mode(3, -0.5f);
}
