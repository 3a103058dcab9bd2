/*
 * Base for the model records: Id and Name come from the JSON, and the graph Node is attached
 * separately.
 */
using Newtonsoft.Json;

public abstract class Entity
{
    public int Id;
    public string Name;

    [JsonIgnore] public Node Node;

    public override string ToString() => Name;
}
