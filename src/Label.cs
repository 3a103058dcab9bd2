/*
 * Defines the fixed set of asset labels. Each label maps a data code from the JSON to a display
 * name, a header icon name and a sort priority, and codes that match no label resolve to Unknown.
 */
using System.Linq;
using Silphid.Extensions.DataTypes;

public class Label : ObjectEnum<Label>
{
    public static Label EPAlbum = new Label("EP-Album", "EP", "EP", 0);
    public static Label Performances = new Label("Performances", "PERFORMANCE", "Performances", 2);
    public static Label Entrevues = new Label("Entrevues", "ENTREVUE", "Entrevues", 3);
    public static Label Capsules = new Label("Capsules", "CAPSULE", "Capsules", 4);
    public static Label VideoJury = new Label("Vidéo du juré", "JURY", "Jury", 1);
    public static Label Unknown = new Label("Unknown", string.Empty, string.Empty, 99);

    private readonly string _dataName;

    public string LabelName { get; }
    public string HeaderIconName { get; }
    public int Priority { get; }

    /// <summary>
    /// The constructor is private, so the six static instances are the only labels.
    /// </summary>
    private Label(string labelName, string dataName, string headerIconName, int priority)
    {
        LabelName = labelName;
        _dataName = dataName;
        HeaderIconName = headerIconName;
        Priority = priority;
    }

    public static Label RetrieveFromDataName(string labelName)
    {
        // For example, "JURY" gives VideoJury. Any code that matches no label, null included,
        // falls back to Unknown, which sorts last with priority 99.
        return All.FirstOrDefault(x => x._dataName == labelName) ?? Unknown;
    }
}
