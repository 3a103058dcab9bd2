/*
 * Defines the fixed set of artist statuses as object-enum instances, each with a display name and
 * a priority, plus an icon resource URI and a caption derived from them.
 */
using System;
using Silphid.Extensions.DataTypes;

public class ArtistType : ObjectEnum<ArtistType>
{
    private Uri _iconUri;
    private string _text;

    public static ArtistType Emergent = new ArtistType("Émergent", 4);
    public static ArtistType Participant = new ArtistType("Participant", 2);
    public static ArtistType Finaliste = new ArtistType("Finaliste", 1);
    public static ArtistType Gagnant = new ArtistType("Gagnant", 0);
    public static ArtistType Jury = new ArtistType("Juré", 3);

    public string Name;

    public int Priority { get; private set; }

    /// <summary>
    /// Built from base.Name, the name held by ObjectEnum, not from the Name field declared in this
    /// class.
    /// </summary>
    public Uri IconUri => _iconUri ?? (_iconUri = new Uri($"res://ArtistPage/Icon_Status_{base.Name}"));
    /// <summary>
    /// Cached on first read; for Gagnant it reads "Gagnant de planète BRBR".
    /// </summary>
    public string Text => string.IsNullOrEmpty(_text) ? _text = $"{Name} de planète BRBR" : _text;

    public ArtistType(string name, int priority)
    {
        Name = name;
        Priority = priority;
    }
}
