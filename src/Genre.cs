/*
 * Groups artists by genre; Relation is not serialized, so it is set after loading.
 */
using Newtonsoft.Json;

public class Genre : Group
{
    [JsonIgnore] public int Relation;
}
