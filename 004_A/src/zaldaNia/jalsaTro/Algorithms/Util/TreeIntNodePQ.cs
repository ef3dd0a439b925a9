using System.Collections;

namespace zaldaNia.jalsaTro.Algorithms.Util
{
  /// <summary>
  /// A priority queue for nodes with integer priorities that is backed by a sorted set.
  /// Nodes with equal priority are ordered by their index.
  /// </summary>
  public class TreeIntNodePQ : IntNodePQ
  {
    private NodeMap priorityMap;
    private bool ownsMap;
    private Graph graph;
    private TreeSet set;

    /// <summary>
    /// Creates an empty queue for the nodes of the given graph.
    /// </summary>
    public TreeIntNodePQ(Graph graph)
    {
      this.graph = graph;
      priorityMap = this.graph.CreateNodeMap();
      // The comparer reads this map, so a node's priority must be stored before the node enters
      // the set.
      Init(priorityMap);
      ownsMap = true;
    }

    /// <summary>
    /// Creates a queue that contains all nodes of the given graph with the
    /// priorities given by the provider.
    /// </summary>
    public TreeIntNodePQ(Graph graph, DataProvider initialPriorities)
    {
      this.graph = graph;
      priorityMap = this.graph.CreateNodeMap();
      Init(priorityMap);
      for (NodeCursor nc = this.graph.GetNodeCursor(); nc.Ok; nc.Next())
      {
        // Every node of the graph is added, and the provider must support GetInt.
        Add(nc.Node, initialPriorities.GetInt(nc.Node));
      }
      ownsMap = true;
    }

    /// <summary>
    /// Creates an empty queue that stores the priorities in the given map.
    /// </summary>
    public TreeIntNodePQ(NodeMap priorityMap)
    {
      Init(priorityMap);
      graph = null;
      // A caller-supplied map is never disposed by this queue.
      ownsMap = false;
    }

    private void Init(NodeMap map)
    {
      priorityMap = map;
      set = new TreeSet(new PriorityComparer(map));
    }

    public virtual bool IsEmpty
    {
      get { return set.IsEmpty(); }
    }

    public virtual bool Contains(Node node)
    {
      return set.Contains(node);
    }

    public virtual void Add(Node node, int priority)
    {
      priorityMap.SetInt(node, priority);
      set.Add(node);
    }

    public virtual void Remove(Node node)
    {
      // The priority stays in the map; only set membership changes.
      set.Remove(node);
    }

    public virtual Node Min
    {
      // Calling this on an empty queue depends on TreeSet.First's behaviour.
      get { return (Node) set.First(); }
    }

    public virtual Node RemoveMin()
    {
      Node min = Min;
      Remove(min);
      return min;
    }

    public virtual void ChangePriority(Node node, int priority)
    {
      // The node must leave the set before its priority changes; otherwise the sorted set could
      // not find it under its old key.
      set.Remove(node);
      priorityMap.SetInt(node, priority);
      set.Add(node);
    }

    public virtual void Clear()
    {
      set.Clear();
    }

    public virtual int GetPriority(Node node)
    {
      return priorityMap.GetInt(node);
    }

    /// <summary>
    /// Clears the queue and releases the priority map if this queue created it.
    /// </summary>
    public virtual void Dispose()
    {
      set.Clear();
      if (ownsMap)
      {
        // graph is non-null here, since only the graph constructors set ownsMap.
        graph.DisposeNodeMap(priorityMap);
      }
    }

    private sealed class PriorityComparer : IComparer
    {
      private readonly NodeMap priorities;

      public PriorityComparer(NodeMap priorities)
      {
        this.priorities = priorities;
      }

      public int Compare(object x, object y)
      {
        Node a = (Node) x;
        Node b = (Node) y;
        int priorityA = priorities.GetInt(a);
        int priorityB = priorities.GetInt(b);
        if (priorityA == priorityB)
        {
          // Equal priorities are broken by node index, so distinct nodes never compare equal and
          // all of them can be in the set.
          return Comparers.Compare(a.Index, b.Index);
        }
        return priorityA < priorityB ? -1 : 1;
      }
    }
  }
}
