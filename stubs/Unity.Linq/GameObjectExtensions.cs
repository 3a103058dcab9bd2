// Stand-in for LINQ to GameObject (Unity.Linq): the tree traversals the app calls.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Linq;

public static class GameObjectExtensions
{
    public static IEnumerable<GameObject> Children(this GameObject origin) => origin.transform.Cast<Transform>().Select(t => t.gameObject);
}
