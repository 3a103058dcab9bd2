/*
 * Groups artists by city, with optional coordinates and an audition flag read from the JSON.
 */
using Newtonsoft.Json;

public class City : Group
{
    public float? Latitude;
    public float? Longitude;
    public bool IsAudition;
}
