/*
 * Base for city and genre groups; it holds their artists, which are not serialized, and casts Node
 * to a GroupNode.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public abstract class Group : Entity
{
    [JsonIgnore] public GroupNode GroupNode => (GroupNode) Node;
    
    [JsonIgnore] public List<Artist> Artists = new List<Artist>();
}
