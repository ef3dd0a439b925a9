namespace zaldaNia.Algorithms
{
  /// <summary> Utility methods for graphs.</summary>
  ///
  /// <remarks> Simple methods that allow to check if a graph has
  /// special properties. Useful as Conditionals in layout tasks.</remarks>
  public static class GraphChecker
  {
    /// <summary> Check if a graph is acyclic, that is has no cycles.</summary>
    ///
    /// <remarks> The underlying algorithm computes a topological ordering.</remarks>
    /// <param name="graph">The graph to test.</param>
    public static bool IsAcyclic(Graph graph)
    {
      // The array only receives the order; the result is whether a topological order exists.
      return NodeOrders.Topological(graph, new int[graph.NodeCount]);
    }

    /// <summary> Check if a graph is cyclic, that is contains cycles.</summary>
    ///
    /// <remarks> The result of this methods is compleentary to isAcyclic().</remarks>
    /// <param name="graph">The graph to test.</param>
    public static bool IsCyclic(Graph graph)
    {
      return !GraphChecker.IsAcyclic(graph);
    }

    /// <summary> Check if a graph is planar.</summary>
    ///
    /// <param name="graph">The graph to test.</param>
    public static bool IsPlanar(Graph graph)
    {
      var algorithm = new PlanarityTester();
      return algorithm.IsPlanar(graph);
    }

    /// <summary> Check if a graph is connected.</summary>
    ///
    /// <remarks> The underlying algorithm calls Dfs.</remarks>
    ///
    /// <param name="graph">The graph to test.</param>
    public static bool IsConnected(Graph graph)
    {
      return GraphConnectivity.IsConnected(graph);
    }

    /// <summary> Check if a graph is strongly connected.</summary>
    ///
    /// <remarks> The underlying algorithm calls Dfs.</remarks>
    /// <param name="graph">The graph to test.</param>
    public static bool IsStronglyConnected(Graph graph)
    {
      return GraphConnectivity.IsStronglyConnected(graph);
    }

    /// <summary> Check if a graph is biconnected.</summary>
    ///
    /// <remarks> The underlying algorithm calls Dfs.</remarks>
    /// <param name="graph">The graph to test.</param>
    public static bool IsBiconnected(Graph graph)
    {
      return GraphConnectivity.IsBiconnected(graph);
    }

    /// <summary> Check if a graph is bipartite.</summary>
    ///
    /// <remarks> The underlying algorithm calls Dfs.</remarks>
    /// <param name="graph">The graph to test.</param>
    public static bool IsBipartite(Graph graph)
    {
      return Bipartitions.IsBipartite(graph);
    }

    /// <summary> Check if a graph is an n-ary tree.</summary>
    ///
    /// <remarks> The underlying algorithm calls Dfs.</remarks>
    /// <param name="graph">The graph to test.</param>
    /// <param name="n">-1 indicates any n.</param>
    public static bool IsNaryTree(Graph graph, int n)
    {
      return Trees.IsNaryTree(graph, n);
    }

    /// <summary> Check if a graph is a rooted tree.</summary>
    ///
    /// <remarks> The underlying algorithm calls Dfs.</remarks>
    /// <param name="graph">The graph to test.</param>
    public static bool IsRootedTree(Graph graph)
    {
      return Trees.IsRootedTree(graph);
    }

    /// <summary> Check if a graph is a (unrooted) tree.</summary>
    ///
    /// <remarks> The underlying algorithm calls Dfs.</remarks>
    /// <param name="graph">The graph to test.</param>
    public static bool IsTree(Graph graph)
    {
      return Trees.IsTree(graph);
    }

    /// <summary> Check if a graph is a forest, that is a set of trees.</summary>
    ///
    /// <remarks> The underlying algorithm calls Dfs.</remarks>
    /// <param name="graph">The graph to test.</param>
    public static bool IsForest(Graph graph)
    {
      return Trees.IsForest(graph);
    }

    /// <summary> Check if the graph is self-loop free.</summary>
    ///
    /// <param name="graph">The graph to test.</param>
    public static bool IsSelfLoopFree(Graph graph)
    {
      IEdgeCursor edgesEnum = graph.GetEdgeCursor();
      while (edgesEnum.Ok)
      {
        if (edgesEnum.Edge.SelfLoop)
        {
          return false;
        }
        edgesEnum.Next();
      }
      return true;
    }

    /// <summary> Check if the graph is simple.</summary>
    ///
    /// <param name="graph">the graph to test.</param>
    /// <returns>
    /// <code>true</code> if a given graph is simple, ie. contains no two edges with the same source and target, <code>false</code> otherwise.
    /// </returns>
    public static bool IsSimple(Graph graph)
    {
      var visited = new int[graph.N];

      INodeCursor nodes = graph.GetNodeCursor();
      while (nodes.Ok)
      {
        var actual = nodes.Node;
        // Marks are index+1 so the zero-initialised array never matches node 0's mark, and one
        // array serves all nodes without clearing.
        int mark = actual.Index + 1;
        INodeCursor successors = actual.GetSuccessorCursor();
        while (successors.Ok)
        {
          var successor = successors.Node;
          // Only successors are checked, so edges a->b and b->a are both allowed.
          if (visited[successor.Index] == mark)
          {
            return false;
          }
          visited[successor.Index] = mark;
          successors.Next();
        }
        nodes.Next();
      }
      return true;
    }

    /// <summary> Check if the graph is multiple edge free.</summary>
    ///
    /// <param name="graph">the graph to test.</param>
    /// <returns>
    /// Whether the graph is multiple edge free.
    /// </returns>
    public static bool IsMultipleEdgeFree(Graph graph)
    {
      var visited = new int[graph.N];

      INodeCursor nodes = graph.GetNodeCursor();
      while (nodes.Ok)
      {
        var actual = nodes.Node;
        int mark = actual.Index + 1;
        Edge selfLoop = null;
        IEdgeCursor edges = actual.GetEdgeCursor();
        while (edges.Ok)
        {
          Edge edge = edges.Edge;
          if (edge.SelfLoop)
          {
            // A self-loop appears twice in its node's edge cursor; seeing the same loop again is
            // allowed, a second distinct loop is not.
            if (selfLoop != null && selfLoop != edge)
            {
              return false;
            }
            selfLoop = edge;
          }
          else
          {
            // Edges in both directions are checked, so a->b together with b->a counts as a
            // multiple edge.
            int idx = edge.Opposite(actual).Index;
            if (visited[idx] == mark)
            {
              return false;
            }
            visited[idx] = mark;
          }
          edges.Next();
        }
        nodes.Next();
      }
      return true;
    }
  }
}
