namespace zaldaNia.Algorithms
{
  /// <summary>
  /// Checks whether a graph is bipartite.
  /// </summary>
  public static class Bipartitions
  {
    /// <summary>
    /// Object, that is asigniged to a node if it belongs to the first partition.
    /// </summary>
    public static readonly object Red = "RED";
    /// <summary>
    /// Object, that is asigniged to a node if it belongs to the second partition.
    /// </summary>
    public static readonly object Blue = "BLUE";

    /// <summary>
    /// Checks whether a <see cref="Graph"/> is bipartite.
    /// </summary>
    /// <param name="graph">The graph to check.</param>
    /// <returns>Whether the graph is bipartite.</returns>
    public static bool IsBipartite(Graph graph)
    {
      var tmpMark = graph.CreateNodeMap();
      var result = GetBipartition(graph, tmpMark);
      // The temporary map is disposed only on normal return; an exception from the search would
      // leave it allocated.
      graph.DisposeNodeMap(tmpMark);
      return result;
    }

    /// <summary>
    /// Checks whether a <see cref="Graph"/> is bipartite and determines its bipartition.
    /// </summary>
    /// <param name="graph">The graph to check.</param>
    /// <param name="markMap">An map that stores marks for the two partitions.
    /// This is either <see cref="Red"/> or <see cref="Blue"/>.</param>
    /// <returns>Whether the graph is bipartite and writes a partition into <paramref name="markMap"/>.</returns>
    public static bool GetBipartition(Graph graph, INodeMap markMap)
    {
      var bcv = new BipartitionDfs(markMap);
      bcv.Start(graph);
      return bcv.isBipartite;
    }

    internal class BipartitionDfs : Dfs
    {
      internal INodeMap markMap;
      internal bool isBipartite = true;

      internal BipartitionDfs(INodeMap markMap)
      {
        this.markMap = markMap;
      }

      protected override void PreVisit(Node node, int dfsNum)
      {
        // A node still unmarked when first visited starts a new component and is coloured red.
        if (markMap.Get(node) == null)
        {
          markMap.Set(node, Bipartitions.Red);
        }
      }

      protected override void PreTraverse(Edge edge, Node node, bool treeEdge)
      {
        // Gives the edge's end at the opposite side from node.
        var o = edge.Opposite(node);
        if (markMap.Get(node) == null)
        {
          // An uncoloured node takes the opposite colour of its neighbour across the edge.
          markMap.Set(node, markMap.Get(o) == Bipartitions.Red ? Bipartitions.Blue : Bipartitions.Red);
        }
        else
        {
          // One edge with equal colours at both ends is enough to rule out a bipartition; the
          // search keeps running, but the result stays false.
          if (markMap.Get(node) == markMap.Get(o))
          {
            isBipartite = false;
          }
        }
      }
    }
  }
}
