/*
 * Maps dates to Z positions and back, within fixed date and Z bounds.
 */
using System;

public interface IChronoSystem
{
    DateTime MinDate { get; }
    DateTime MaxDate { get; }

    float MinZ { get; }
    float MaxZ { get; }
    float GetZFromDate(DateTime date);
    DateTime GetDateFromZ(float pos);
}
