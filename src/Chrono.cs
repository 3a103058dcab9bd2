/// <summary>
/// Empty class that declares no members, fields or behaviour of its own.
/// </summary>
public class Chrono
{
}
