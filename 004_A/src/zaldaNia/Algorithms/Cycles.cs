using zaldaNia.Algorithms.Util;

namespace zaldaNia.Algorithms
{
  /// <summary> Cycle Detection.</summary>
  ///
  /// <remarks> Offers methods for cycle detection in
  /// graphs as well as finding cut edges that are necessary to make the graph
  /// acyclic again. The cost of each cut edge must be taken into account, ie.
  /// edges that carry greater cost should be cut preferably.</remarks>

  public static class Cycles
  {
    /// <summary>
    /// Find the cut edges that must be reversed to make a graph acyclic.
    /// such edges are reversed given the edge map costDP.
    /// </summary>
    /// <param name="graph">  the graph</param>
    /// <param name="cycleEdges">A BooleanMap that represents the edges that must be reversed to break cycles,
    /// ie. cycleEdges[edge]==true if the edge must be reversed to break all cycles.
    /// </param>
    /// <param name="costDP">can be null. If not, has to contain <code>Double</code> objects for every edge.</param>
    public static void FindCycleEdges(Graph graph, IEdgeMap cycleEdges, IDataProvider costDP = null)
    {
      if (costDP == null)
      {
        // Without costs every edge costs 1, so the heuristic minimises the number of reversed
        // edges.
        costDP = DataProviders.CreateConstantDataProvider(System.Convert.ToDouble(1));
      }

      IEdgeCursor edges = graph.GetEdgeCursor();
      while (edges.Ok)
      {
        cycleEdges.SetBool(edges.Edge, false);
        edges.Next();
      }

      // Arrays are indexed by Edge.Index and Node.Index, which requires dense indices below E and
      // N.
      var isDeleted = new bool[graph.E];

      var totalOutCost = new double[graph.N];
      var totalInCost = new double[graph.N];

      var sortNodes = new NodeHeap(graph);

      INodeCursor nodes = graph.GetNodeCursor();
      while (nodes.Ok)
      {
        Node actual = nodes.Node;
        double inCost = 0;
        double outCost = 0;
        for (Edge inEdge = actual.FirstOutEdge; inEdge != null; inEdge = inEdge.NextOutEdge)
        {
          outCost += costDP.GetDouble(inEdge);
        }
        for (Edge inEdge = actual.FirstInEdge; inEdge != null; inEdge = inEdge.NextInEdge)
        {
          inCost += costDP.GetDouble(inEdge);
        }
        // Priority is the cheaper side of each node; nodes with the least to lose are handled
        // first.
        sortNodes.Add(actual, System.Math.Min(outCost, inCost));
        totalOutCost[actual.Index] = outCost;
        totalInCost[actual.Index] = inCost;
        nodes.Next();
      }
      while (!sortNodes.IsEmpty())
      {
        Node actual = sortNodes.RemoveMin();
        int id = actual.Index;
        // When in-cost dominates, outgoing edges are reversed and incoming ones kept, so the node
        // acts as a source; ties also take this branch.
        if (totalInCost[id] >= totalOutCost[id])
        {
          //out edges
          for (Edge outEdge = actual.FirstOutEdge; outEdge != null; outEdge = outEdge.NextOutEdge)
          {
            int i = outEdge.Index;
            if (!isDeleted[i])
            {
              Node target = outEdge.Target;
              int designatedTargetId = target.Index;
              // Removing the edge lowers the neighbour's remaining cost, so its priority must be
              // updated before it is popped.
              totalInCost[designatedTargetId] -= costDP.GetDouble(outEdge);
              cycleEdges.SetBool(outEdge, true);
              sortNodes.UpdatePriority(target, System.Math.Min(totalInCost[designatedTargetId], totalOutCost[designatedTargetId]));
              // Each edge is settled exactly once; the flag stops its cost being subtracted again
              // from the other endpoint.
              isDeleted[i] = true;
            }
          }
          //in edges
          for (Edge inEdge = actual.FirstInEdge; inEdge != null; inEdge = inEdge.NextInEdge)
          {
            int i = inEdge.Index;
            if (!isDeleted[i])
            {
              Node source = inEdge.Source;
              int designatedSourceId = source.Index;
              totalOutCost[designatedSourceId] -= costDP.GetDouble(inEdge);
              sortNodes.UpdatePriority(source, System.Math.Min(totalInCost[designatedSourceId], totalOutCost[designatedSourceId]));
              isDeleted[i] = true;
            }
          }
        }
        else
        {
          //out edges
          for (Edge outEdge = actual.FirstOutEdge; outEdge != null; outEdge = outEdge.NextOutEdge)
          {
            int i = outEdge.Index;
            if (!isDeleted[i])
            {
              Node target = outEdge.Target;
              int designatedTargetId = target.Index;
              totalInCost[designatedTargetId] -= costDP.GetDouble(outEdge);
              sortNodes.UpdatePriority(target, System.Math.Min(totalInCost[designatedTargetId], totalOutCost[designatedTargetId]));
              isDeleted[i] = true;
            }
          }
          //in edges
          for (Edge inEdge = actual.FirstInEdge; inEdge != null; inEdge = inEdge.NextInEdge)
          {
            int i = inEdge.Index;
            if (!isDeleted[i])
            {
              Node source = inEdge.Source;
              int designatedSourceId = source.Index;
              totalOutCost[designatedSourceId] -= costDP.GetDouble(inEdge);
              cycleEdges.SetBool(inEdge, true);
              sortNodes.UpdatePriority(source, System.Math.Min(totalInCost[designatedSourceId], totalOutCost[designatedSourceId]));
              isDeleted[i] = true;
            }
          }
        }
      }
    }

    /// <summary>
    /// Find the cut edges that must be reversed to make a graph acyclic.
    /// </summary>
    /// <remarks>
    /// Uses DFS and marks all edges whose
    /// reversal makes the graph acyclic with respect to the present dfs
    /// numbering.
    /// </remarks>
    /// <param name="graph"> the graph</param>
    /// <param name="cycleEdges"> receives <code>true</code> for each edge that must be reversed and <code>false</code> otherwise</param>
    public static void FindCycleEdgesDFS(Graph graph, IEdgeMap cycleEdges)
    {
      var depthIndex = new int[graph.N];
      // Edges pointing from a lower to a higher completion number run against the order and are
      // marked for reversal.
      NodeOrders.DfsCompletion(graph, depthIndex);
      IEdgeCursor edges = graph.GetEdgeCursor();
      while (edges.Ok)
      {
        Edge e = edges.Edge;
        cycleEdges.SetBool(e, false);
        if (depthIndex[e.Source.Index] < depthIndex[e.Target.Index])
        {
          cycleEdges.SetBool(e, true);
        }
        edges.Next();
      }
    }

    /// <summary>
    /// Depth first search that collects the edges of the first cycle it encounters.
    /// </summary>
    private sealed class CycleFinderDfs : Dfs
    {
      internal bool cycleFound;

      private readonly EdgeList path;

      public CycleFinderDfs(EdgeList path)
      {
        this.path = path;
        cycleFound = false;
      }

      protected override void PreTraverse(Edge edge, Node node, bool treeEdge)
      {
        if (!cycleFound)
        {
          // Reaching a gray node closes a cycle back onto the current search path.
          if (stateMap.Get(node) == Dfs.Gray)
          {
            //cancel dfs
            cycleFound = true;
            Cancel();
            //erase prefix
            var n = path.Count;
            var it = path.Edges();
            it.ToLast();
            while (it.Ok)
            {
              if (it.Edge.Source == node || it.Edge.Target == node)
              {
                break;
              }

              it.Prev();
              n--;
            }

            // A self-loop is a cycle by itself, so the path is replaced by that single edge.
            if (edge.SelfLoop)
            {
              path.Clear();
            }
            else
            {
              // Pops from the front until only the cycle part of the path remains, then the
              // closing edge is appended.
              while (--n > 0)
              {
                path.Pop();
              }

            }
            path.AddLast(edge);
          }
          else
          {
            // Only tree edges extend the path; non-tree edges to finished nodes do not.
            if (treeEdge)
            {
              path.AddLast(edge);
            }
          }
        }
      }

      protected override void PostTraverse(Edge edge, Node node)
      {
        if (!cycleFound)
        {
          // Backtracking removes the edge just finished; after a cycle is found the path is
          // frozen.
          path.RemoveCell(path.LastCell);
        }
      }
    }

    /// <summary>
    /// Find a cycle in the given graph.
    /// </summary>
    /// <param name="graph"> the graph</param>
    /// <param name="directed">if true takes directed edges as defining direction</param>
    /// <returns>An <code>EdgeList</code> that contains a cycle of the given graph or an empty list if no cycle exists.</returns>
    public static EdgeList FindCycle(Graph graph, bool directed)
    {
      EdgeList result = new EdgeList();
      var finder = new CycleFinderDfs(result) { DirectedMode = directed };
      finder.Start(graph);
      return result;
    }

    /// <summary>
    /// Find all edges that are part of a cycle
    /// </summary>
    /// <param name="graph"> the graph</param>
    /// <param name="directed">if true a minimum cycle cover for directed edges is returned.</param>
    /// <returns>the list of all cycle edges - empty if no edge is part of a cycle</returns>
    public static EdgeList FindAllCycleEdges(Graph graph, bool directed)
    {
      if (directed)
      {
        return StronglyConnectedCycleEdges(graph);
      }
      return BiconnectedCycleEdges(graph);
    }

    internal static EdgeList StronglyConnectedCycleEdges(Graph graph)
    {
      var result = new EdgeList();

      INodeMap mapping = Maps.CreateIndexNodeMap(new int[graph.N]);
      GraphConnectivity.StronglyConnectedComponents(graph, mapping);
      var edgeCur = graph.GetEdgeCursor();
      while (edgeCur.Ok)
      {
        var edge = edgeCur.Edge;
        // An edge lies on a directed cycle exactly when both ends share a strongly connected
        // component; self-loops pass this test too.
        if (mapping.GetInt(edge.Source) == mapping.GetInt(edge.Target))
        {
          result.Add(edge);
        }
        edgeCur.Next();
      }

      return result;
    }

    internal static EdgeList BiconnectedCycleEdges(Graph graph)
    {
      //returns all edges that are part of any cycle

      IEdgeMap biconnectedCompMap =
          Maps.CreateIndexEdgeMap(new int[graph.E]);
      // Counter array is sized by the component count that the call returns.
      var edgeCounter = new int[GraphConnectivity.BiconnectedComponents(graph, biconnectedCompMap)];

      //compute how many edges are contained in the biconnected components
      var edgeCur = graph.GetEdgeCursor();
      while (edgeCur.Ok)
      {
        var edge = edgeCur.Edge;
        //self loop might be a component in its own but must not considered a cycle
        if (!edge.SelfLoop)
        {
          edgeCounter[biconnectedCompMap.GetInt(edge)]++;
        }
        edgeCur.Next();
      }

      //fetch the requested edges
      EdgeList result = new EdgeList();
      edgeCur = graph.GetEdgeCursor();
      while (edgeCur.Ok)
      {
        var edge = edgeCur.Edge;
        // Self-loops are always cycle edges; a component with only one non-loop edge is a bridge
        // and is excluded.
        if (edge.SelfLoop ||
            edgeCounter[biconnectedCompMap.GetInt(edge)] > 1)
        {
          result.Add(edge);
        }
        edgeCur.Next();
      }

      return result;
    }
  }
}
