/*
 * Holds diagram nodes under two keys: an int element id maps straight to the node, and a string
 * unique key maps to that id, so string lookups go through the id map. Both indexers return null
 * rather than throwing when a key is missing. Count and enumeration read only the id map.
 */
using System.Collections.Generic;
using System.Collections;

namespace Caching
{
  internal class KeyedItemCollection : IEnumerable<DiagramNode>
  {
    // Returns the node stored under the given element id, or null.
    public DiagramNode this[int id]
    {
      get
      {
        if (!itemsById.ContainsKey(id))
          return null;
        return itemsById[id];
      }
    }
    // Returns the node stored under the given unique key, or null.
    public DiagramNode this[string key]
    {
      get
      {
        if (!idsByKey.ContainsKey(key))
          return null;
        return itemsById[idsByKey[key]];
      }
    }

    public void Add(DiagramNode node)
    {
      int key = node.ElementId;
      // The first node stored for an ElementId is kept, and any later node with that id is
      // dropped.
      if (this.itemsById.ContainsKey(key))
      {
        return;
      }
      this.itemsById.Add(key, node);
      // If the UniqueId is already mapped, that mapping stays as it is, so this node can be found
      // by id only.
      if (this.idsByKey.ContainsKey(node.UniqueId))
      {
        return;
      }
      this.idsByKey.Add(node.UniqueId, node.ElementId);
    }

    public void Clear()
    {
      this.itemsById.Clear();
      this.idsByKey.Clear();
    }

    public int Count
    {
      get
      {
        return this.itemsById.Count;
      }
    }

    public IEnumerator<DiagramNode> GetEnumerator()
    {
      foreach (DiagramNode node in this.itemsById.Values)
      {
        yield return node;
      }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    private readonly Dictionary<int, DiagramNode> itemsById = new Dictionary<int, DiagramNode>();
    private readonly Dictionary<string, int> idsByKey = new Dictionary<string, int>();
  }
}
