using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Utils.Annotations;
namespace zaldaNia.Algorithms
{
  /// <summary>
  /// Provides algorithms for shortest path calculations.
  /// </summary>
  /// <remarks>
  /// <para>
  /// Each method computes the shortest paths from one or several start nodes to all
  /// other nodes in the graph.
  /// Shortest paths are returned in a node array or map by the predecessor edge, 
  /// i.e. the first edge as you traverse the path from the given node to the start
  /// node. 
  /// The shortest path is the concatenation of all of these edges.
  /// If a node cannot be reached from the start node then its predecessor edge
  /// is <see langword="null" />.
  /// Also provided is a <see cref="ConstructNodePath(zaldaNia.Algorithms.Node,zaldaNia.Algorithms.Node,IDataProvider)"/> utility method
  /// which returns the shortest path as a list of nodes.
  /// </para>
  /// <para>
  /// This class offers implementations of the algorithms 
  /// that either operate on node arrays or 
  /// provide an object-oriented interface that allows more flexible use of
  /// the algorithms by leveraging <c>IDataProvider</c> and <c>INodeMap</c> instances
  /// for getting/setting maps as parameters.
  /// </para>
  /// </remarks>
  /// <seealso cref="Dijkstra(zaldaNia.Algorithms.Graph,zaldaNia.Algorithms.Node,bool,double[],double[],zaldaNia.Algorithms.Edge[])" />
  /// <seealso cref="Acyclic(zaldaNia.Algorithms.Graph,zaldaNia.Algorithms.Node,double[],double[],zaldaNia.Algorithms.Edge[])" />
  /// <seealso cref="SingleSourceSingleSink(zaldaNia.Algorithms.Graph,zaldaNia.Algorithms.Node,zaldaNia.Algorithms.Node,bool,double[],zaldaNia.Algorithms.Edge[])" />
  /// <seealso cref="BellmanFord(zaldaNia.Algorithms.Graph,zaldaNia.Algorithms.Node,bool,double[],double[],zaldaNia.Algorithms.Edge[])" />
  /// <seealso cref="AStar(zaldaNia.Algorithms.Graph,Node,Node,bool,double[],double[],zaldaNia.Algorithms.Edge[])"/>
  /// <seealso cref="SingleSource(Graph,Node,bool,double[],double[],Edge[])"/>
  /// <seealso cref="ConstructNodePath"/>
  /// <seealso cref="AllPairs"/>
  public static class ShortestPaths
  {
    /// <summary>
    /// Uniform distance from start node to all nodes.
    /// Running time is O(e+n).
    /// </summary>
    /// <param name="graph">The graph</param>
    /// <param name="node">Start node</param>
    /// <param name="directed">Directed vs. undirected</param>
    /// <param name="dist">Array with enough space for dist of each node</param>
    /// <param name="pred">If not null, array with enough space for pred edges 
    /// of each node </param>
    public static void Uniform([NotNull] Graph graph, [NotNull] Node node, bool directed, [NotNull] double[] dist, [CanBeNull] Edge[] pred = null)
    {
      //Create data structure for Pred edges if necessary
      if (pred == null)
        pred = new Edge[graph.N];

      int n = graph.N;

      NodeQueue q = new NodeQueue(n + 1);
      // fill all data structures with initial values

      int i;
      for (i = 0; i < n; i++)
      {
        pred[i] = null;
        dist[i] = double.PositiveInfinity;
      }

      // a node will be inserted into the queue if its distance value
      // has changed.

      dist[node.Index] = 0;
      // The start node gets a temporary non-null marker so that no edge can claim it as unseen,
      // which would give it a predecessor and a distance of 1. The marker is cleared again at the
      // end.
      pred[node.Index] = graph.FirstEdge;
      q.Enqueue(node);

      while (!q.IsEmpty())
      {
        // extract the node with minimal distance from the queue.
        Node u = (Node)q.Dequeue();

        // look for relaxable neighbors
        double alt = dist[u.Index] + 1.0;

        Edge edge;
        // outgoing edges
        for (edge = u.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
        {
          int edgeTarget = edge.Target.Index;
          // if unseen, this is the first path - any other path will be longer
          if (pred[edgeTarget] == null)
          {
            pred[edgeTarget] = edge;
            dist[edgeTarget] = alt;
            q.Enqueue(edge.Target);
          }
        }
        // incoming edges
        if (!directed)
          for (edge = u.FirstInEdge; edge != null; edge = edge.NextInEdge)
          {
            int edgeSource = edge.Source.Index;
            // if unseen, this is the first path - any other path will be longer
            if (pred[edgeSource] == null)
            {
              pred[edgeSource] = edge;
              dist[edgeSource] = alt;
              q.Enqueue(edge.Source);
            }
          }
      }
      // This removes the temporary marker, so the start node reports a null predecessor, the same
      // as any other tree root.
      pred[node.Index] = null;
    }

    /// <summary>
    /// Uniform distance from start node to all nodes.
    /// Running time is O(e+n).
    /// </summary>
    /// <param name="graph">The graph</param>
    /// <param name="node">Start node</param>
    /// <param name="directed">Directed vs. undirected</param>
    /// <param name="dist">Placeholder for final distances</param>
    /// <param name="pred">Placeholder for shortest path edges</param>
    public static void Uniform(Graph graph, Node node, bool directed, INodeMap dist, INodeMap pred)
    {
      double[] _dist = CreateNodeArray(graph);
      Edge[] _pred = CreateNodeArray<Edge>(graph);
      Uniform(graph, node, directed, _dist, _pred);
      CopyFromNodeArray(graph, _dist, dist);
      CopyFromNodeArray(graph, _pred, pred);
    }

    /// <summary>
    /// Shortest paths algorithm for directed acyclic graphs with real edge costs.
    /// Running time is O(e+n).
    /// </summary>
    /// <param name="graph">The underlying graph</param>
    /// <param name="node">The start node</param>
    /// <param name="cost">An array of capacity enough for number of edges in the graph.
    /// Every array position index corresponds to the edge mapped to that index.
    /// The value at each position denotes the edge costs for the shortest paths algorithm.</param>
    /// <param name="dist">An array with the length of the number of the graph's nodes.
    /// This array is filled with the calculated node distances. The distance of the source node is 0.</param>
    /// <param name="pred">An array with the length of the number of the graph's nodes.
    /// This array is filled with the calculated shortest path. Every array position index 
    /// corresponds to the node mapped at that index. Thereby, the calculated predecessor
    /// edges are used as the array values. The predecessor edge of the source node is null.</param>
    /// <returns>
    /// <see langword="true" /> if the graph is acyclic.
    /// <see langword="false" /> if the graph contains at least one cycle.
    /// </returns>
    /// <remarks>
    /// This method quickly finds the single source shortest paths and uses the fact 
    /// that acyclicity can be decided quickly by topological sorting.
    /// </remarks>
    public static bool Acyclic([NotNull] Graph graph, [NotNull] Node node, [NotNull] double[] cost, [NotNull] double[] dist, [CanBeNull] Edge[] pred = null)
    {
      //Create data structure for Pred edges if necessary
      if (pred == null)
        pred = new Edge[graph.N];

      int n = graph.N;

      int[] topOrder = new int[n];
      // If the graph is not acyclic, this returns false before dist or pred are touched.
      if (!NodeOrders.Topological(graph, topOrder))
      {
        // cycle detection
        return false;
      }

      Node[] sortedBytopOrder = new Node[n];

      // index the nodes by topological order
      INodeCursor nce = graph.GetNodeCursor();
      while (nce.Ok)
      {
        Node v = nce.Node;
        // topOrder maps a node index to its position in the order. Inverting it lets the relax
        // loop visit the nodes position by position.
        sortedBytopOrder[topOrder[v.Index]] = v;
        nce.Next();
      }

      for (int i = 0; i < n; i++)
      {
        dist[i] = double.PositiveInfinity;
        pred[i] = null;
      }

      dist[node.Index] = 0.0;
      // This is a non-null marker so the start node counts as reached in the relax loop. With no
      // edges there is nothing to relax, so null is enough. It is cleared before returning.
      pred[node.Index] = graph.E == 0 ? null : graph.FirstEdge;

      // relax all edges in topological order
      for (int i = 0; i < n; ++i)
      {
        Node u = sortedBytopOrder[i];
        int source = u.Index;

        // skip unseen nodes
        if (pred[source] != null)
        {
          double du = dist[source];
          for (Edge edge = u.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
          {
            int eidx = edge.Index;
            int target = edge.Target.Index;
            // The first edge that reaches a node is taken whatever its cost, because the distance
            // is still infinite. Negative costs are allowed here since each node is settled once,
            // in topological order.
            if (pred[target] == null || du + cost[eidx] < dist[target])
            {
              pred[target] = edge;
              dist[target] = du + cost[eidx];
            }
          }
        }
      }
      pred[node.Index] = null;
      return true;
    }

    /// <summary>
    /// Shortest paths algorithm for directed acyclic graphs with real edge costs.
    /// Running time is O(e+n).
    /// </summary>
    /// <param name="graph">The underlying graph</param>
    /// <param name="node">The start node</param>
    /// <param name="cost">The edge costs for the shortest paths algorithm</param>
    /// <param name="dist">The calculated node distances</param>
    /// <param name="pred">The calculated shortest path</param>
    /// <returns>
    /// <see langword="true" /> if the graph is acyclic.
    /// <see langword="false" /> if the graph contains at least one cycle.
    /// </returns>
    /// <remarks>
    /// This method quickly finds the single source shortest paths and uses the fact 
    /// that acyclicity can be decided quickly by topological sorting.
    /// </remarks>
    public static bool Acyclic([NotNull] Graph graph, [NotNull] Node node, [NotNull] IDataProvider cost, [NotNull] INodeMap dist, [NotNull] INodeMap pred)
    {
      double[] _dist = CreateNodeArray(graph);
      double[] _cost = CreateEdgeArray(graph, cost);
      Edge[] _pred = CreateNodeArray<Edge>(graph);
      bool result = Acyclic(graph, node, _cost, _dist, _pred);
      CopyFromNodeArray(graph, _dist, dist);
      CopyFromNodeArray(graph, _pred, pred);

      return result;
    }

    /// <summary>
    /// AStar-Shortest path algorithm.
    /// </summary>
    /// <param name="graph">The graph to calculate the shortest path for</param>
    /// <param name="source">The source node of the shortest path problem</param>
    /// <param name="target">The target node of the shortest path problem</param>
    /// <param name="directed">When set to <see langword="true" />, edge directions are considered</param>
    /// <param name="cost">The edge costs to use for the shortest path calculation</param>
    /// <param name="heuristicCost">The heuristic to use for the estimation of the path distances to the target</param>
    /// <returns>
    /// an <see cref="EdgeList"/> that describes the shortest path
    /// from the <paramref name="source"/> to the <paramref name="target"/>
    /// </returns>
    /// <remarks>
    /// <para>
    /// The algorithm uses <paramref name="cost"/> for calculating and comparing the path distances.
    /// The value of <paramref name="heuristicCost"/> is passed into the priority queue
    /// and added to the cost when each node is compared with the current minimum node.
    /// </para>
    /// <para>
    /// The algorithm allocates arrays of size |V| to store the distances and predecessor edges.
    /// </para>
    /// <para>
    /// If no shortest path exists, the returned list is empty.
    /// </para>
    /// </remarks>
    /// <seealso cref="ConstructNodePath(zaldaNia.Algorithms.Node,zaldaNia.Algorithms.Node,IDataProvider)" />
    /// <seealso cref="ConstructEdgePath(zaldaNia.Algorithms.Node,zaldaNia.Algorithms.Node,IDataProvider)" />
    public static EdgeList AStar([NotNull] Graph graph, [NotNull] Node source, [NotNull] Node target, bool directed, [NotNull] double[] cost, [NotNull] double[] heuristicCost)
    {
      Edge[] pred = new Edge[graph.NodeCount];
      double[] dist = new double[graph.NodeCount];
      double minDist = AStarCore(graph, source, target, directed, cost, heuristicCost, dist, pred);
      return !double.IsPositiveInfinity(minDist) ? ConstructEdgePath(source, target, pred) : new EdgeList();
    }


    /// <summary>
    /// AStar-Shortest path algorithm.
    /// </summary>
    /// <param name="graph">The graph to calculate the shortest path for</param>
    /// <param name="source">The source node of the shortest path problem</param>
    /// <param name="target">The target node of the shortest path problem</param>
    /// <param name="directed">When set to <see langword="true" />, edge directions are considered</param>
    /// <param name="cost">The edge costs to use for the shortest path calculation</param>
    /// <param name="heuristicCost">The heuristic to use for the estimation of the path distances to the target</param>
    /// <returns>
    /// an <see cref="EdgeList"/> that describes the shortest path
    /// from the <paramref name="source"/> to the <paramref name="target"/>.
    /// </returns>
    /// <remarks>
    /// <para>
    /// The algorithm uses <paramref name="cost"/> for calculating and comparing the path distances.
    /// The value of <paramref name="heuristicCost"/> is passed into the priority queue
    /// and added to the cost when each node is compared with the current minimum node.
    /// </para>
    /// <para>
    /// If no shortest path exists, the returned list is empty.
    /// </para>
    /// </remarks>
    /// <seealso cref="ConstructNodePath(zaldaNia.Algorithms.Node,zaldaNia.Algorithms.Node,IDataProvider)" />
    /// <seealso cref="ConstructEdgePath(zaldaNia.Algorithms.Node,zaldaNia.Algorithms.Node,IDataProvider)" />
    public static EdgeList AStar([NotNull] Graph graph, [NotNull] Node source, [NotNull] Node target, bool directed, [NotNull] IDataProvider cost, [NotNull] IDataProvider heuristicCost)
    {
      double[] _cost = CreateEdgeArray(graph, cost);
      double[] _heuristicCost = CreateNodeArray(graph, heuristicCost);
      return AStar(graph, source, target, directed, _cost, _heuristicCost);
    }

    /// <summary>
    /// AStar-Shortest path algorithm.
    /// </summary>
    /// <param name="graph">The graph to calculate the shortest path for</param>
    /// <param name="source">The source node of the shortest path problem</param>
    /// <param name="target">The target node of the shortest path problem</param>
    /// <param name="directed">When set to <see langword="true" />, edge directions are considered</param>
    /// <param name="cost">The edge costs to use for the shortest path calculation</param>
    /// <param name="heuristicCost">The heuristic to use for the estimation of the path distances to the target</param>
    /// <param name="pred">The array with the length of the number of the graph's nodes. This array is filled
    /// with the calculated shortest path. Every array position index corresponds to the node mapped at that index.
    /// Thereby, the calculated predecessor edges are used as the array values. The predecessor edge of the source
    /// node is null.</param>
    /// <returns>The length of the shortest path, or <see langword="+infinity" /> if there is no path
    /// from <paramref name="source"/> to the <paramref name="target"/></returns>
    /// <remarks>
    /// The algorithm uses <paramref name="cost"/> for calculating and comparing the path distances.
    /// The value of <paramref name="heuristicCost"/> is passed into the priority queue
    /// and added to the cost when each node is compared with the current minimum node.
    /// </remarks>
    /// <seealso cref="ConstructNodePath(zaldaNia.Algorithms.Node,zaldaNia.Algorithms.Node,IDataProvider)" />
    /// <seealso cref="ConstructEdgePath(zaldaNia.Algorithms.Node,zaldaNia.Algorithms.Node,IDataProvider)" />
    public static double AStar([NotNull] Graph graph, [NotNull] Node source, [NotNull] Node target, bool directed, [NotNull] double[] cost, [NotNull] double[] heuristicCost, [NotNull] Edge[] pred)
    {
      double[] dist = new double[graph.NodeCount];
      return AStarCore(graph, source, target, directed, cost, heuristicCost, dist, pred);
    }

    /// <summary>
    /// AStar-Shortest path algorithm.
    /// </summary>
    /// <param name="graph">The graph to calculate the shortest path for</param>
    /// <param name="source">The source node of the shortest path problem</param>
    /// <param name="target">The target node of the shortest path problem</param>
    /// <param name="directed">When set to <see langword="true" />, edge directions are considered</param>
    /// <param name="cost">The edge costs to use for the shortest path calculation</param>
    /// <param name="heuristicCost">The heuristic to use for the estimation of the path distances to the target</param>
    /// <param name="pred">The map that records the found predecessor at each node</param>
    /// <returns>The length of the shortest path, or <see langword="+infinity" /> if there is no path
    /// from <paramref name="source"/> to the <paramref name="target"/></returns>
    /// <remarks>
    /// The algorithm uses <paramref name="cost"/> for calculating and comparing the path distances.
    /// The value of <paramref name="heuristicCost"/> is passed into the priority queue
    /// and added to the cost when each node is compared with the current minimum node.
    /// </remarks>
    /// <seealso cref="ConstructNodePath(zaldaNia.Algorithms.Node,zaldaNia.Algorithms.Node,IDataProvider)" />
    /// <seealso cref="ConstructEdgePath(zaldaNia.Algorithms.Node,zaldaNia.Algorithms.Node,IDataProvider)" />
    public static double AStar([NotNull] Graph graph, [NotNull] Node source, [NotNull] Node target, bool directed, [NotNull] IDataProvider cost, [NotNull] IDataProvider heuristicCost, [NotNull] INodeMap pred)
    {
      double[] _cost = CreateEdgeArray(graph, cost);
      double[] _heuristicCost = CreateNodeArray(graph, heuristicCost);
      Edge[] _pred = CreateNodeArray<Edge>(graph);
      double result = AStar(graph, source, target, directed, _cost, _heuristicCost, _pred);
      CopyFromNodeArray(graph, _pred, pred);

      return result;
    }

    /// <summary>
    /// This is the shared best-first search. With target null and heuristicCost null it runs as
    /// plain Dijkstra over all reachable nodes and returns +infinity. With a target, it stops as
    /// soon as the target is extracted from the heap.
    /// </summary>
    private static double AStarCore(Graph graph, Node source, Node target, bool directed, double[] cost, double[] heuristicCost, double[] dist, Edge[] pred)
    {
      var toExplore = new NodeHeap(graph);
      int n = graph.N;
      if (n == 0)
        return double.PositiveInfinity;

      // fill all data structures with initial values
      for (int i = 0; i < n; i++)
      {
        pred[i] = null;
        dist[i] = double.PositiveInfinity;
      }

      // a node will be inserted into the queue if its distance value
      // has changed.

      dist[source.Index] = 0;
      // The heap priority is distance plus heuristic, while dist holds the pure path cost.
      toExplore.Insert(source, 0);

      // Proceed with the search until the queue is empty;
      // this also ensures that only reachable nodes are expanded.
      while (!toExplore.IsEmpty())
      {
        // extract the node with minimal priority from the queue.
        Node u = toExplore.ExtractMin();

        // Once the target has been extracted, its dist is final provided the heuristic never
        // overestimates. Nodes still left in the heap may keep stale distances and predecessors.
        if (target != null && target == u) break;

        int uidx = u.Index;

        // look for relaxable neighbors
        double oldDist = dist[uidx];
        Edge edge;

        // outgoing edges
        for (edge = u.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
        {
          Node t = edge.Target;
          int tidx = t.Index;
          double shorter = oldDist + cost[edge.Index];

          // if unseen, this is the first path
          if (pred[tidx] == null && t != source)
          {
            dist[tidx] = shorter;
            double h = heuristicCost == null ? 0.0 : heuristicCost[tidx];
            toExplore.Insert(t, shorter + h);
          }
          else
          {
            // keep the known path unless the newly traveled distance is shorter
            if (!(shorter < dist[tidx]))
              continue;
            dist[tidx] = shorter;
            double h = heuristicCost == null ? 0.0 : heuristicCost[tidx];
            // A node that has already been extracted is inserted again when a shorter path reaches
            // it. This keeps the results correct when the heuristic is inconsistent.
            if (toExplore.Contains(t))
              toExplore.Decrease(t, shorter + h);
            else
              toExplore.Insert(t, shorter + h);
          }

          // store the predecessor edge
          pred[tidx] = edge;
        }

        if (!directed)
          // incoming edges
          for (edge = u.FirstInEdge; edge != null; edge = edge.NextInEdge)
          {
            Node src = edge.Source;
            int sidx = src.Index;
            double shorter = oldDist + cost[edge.Index];

            // if unseen, this is the first path
            if (pred[sidx] == null && src != source)
            {
              dist[sidx] = shorter;
              double h = heuristicCost == null ? 0.0 : heuristicCost[sidx];
              toExplore.Insert(src, shorter + h);
            }
            else
            {
              // keep the known path unless the newly traveled distance is shorter
              if (!(shorter < dist[sidx]))
                continue;
              dist[sidx] = shorter;
              double h = heuristicCost == null ? 0.0 : heuristicCost[sidx];
              if (toExplore.Contains(src))
                toExplore.Decrease(src, shorter + h);
              else
                toExplore.Insert(src, shorter + h);
            }

            // store the predecessor edge
            pred[sidx] = edge;
          }
      }
      // With a target, this is +infinity exactly when the target was never reached.
      return target != null ? dist[target.Index] : double.PositiveInfinity;
    }


    /// <summary>
    /// Shortest paths algorithm for nonnegative real edge costs.
    /// Running time is O(e+n*log(n)).
    /// </summary>
    /// <param name="graph">The graph for which to calculate the shortest paths</param>
    /// <param name="node">The start node</param>
    /// <param name="directed">When set to <see langword="true" />, edge directions are considered</param>
    /// <param name="cost">The given edge costs</param>
    /// <param name="dist">The distances of each node</param>
    /// <param name="pred">The predecessor edge of each node</param>
    /// <remarks>
    /// This algorithm is faster than <see cref="BellmanFord(zaldaNia.Algorithms.Graph,zaldaNia.Algorithms.Node,bool,double[],double[],zaldaNia.Algorithms.Edge[])" />.
    /// </remarks>
    public static void Dijkstra([NotNull] Graph graph, [NotNull] Node node, bool directed, [NotNull] double[] cost, [NotNull] double[] dist, Edge[] pred = null)
    {
      //Create data structure for Pred edges if necessary
      if (pred == null)
        pred = new Edge[graph.N];
      // AStarCore is called without a target and without a heuristic, so every reachable node gets
      // its final distance.
      AStarCore(graph, node, null, directed, cost, null, dist, pred);
    }


    /// <summary>
    /// Shortest paths algorithm for nonnegative real edge costs.
    /// Running time is O(e+n*log(n)).
    /// </summary>
    /// <param name="graph">The graph for which to calculate the shortest paths</param>
    /// <param name="node">The start node</param>
    /// <param name="directed">When set to <see langword="true" />, edge directions are considered</param>
    /// <param name="cost">The given edge costs</param>
    /// <param name="dist">The distances of each node</param>
    /// <param name="pred">The predecessor edge of each node</param>
    /// <remarks>
    /// This algorithm is faster than <see cref="BellmanFord(zaldaNia.Algorithms.Graph,zaldaNia.Algorithms.Node,bool,IDataProvider,zaldaNia.Algorithms.INodeMap,zaldaNia.Algorithms.INodeMap)" />.
    /// </remarks>
    public static void Dijkstra([NotNull] Graph graph, [NotNull] Node node, bool directed, [NotNull] IDataProvider cost, [NotNull] INodeMap dist, [NotNull] INodeMap pred)
    {
      double[] _dist = CreateNodeArray(graph);
      double[] _cost = CreateEdgeArray(graph, cost);
      Edge[] _pred = CreateNodeArray<Edge>(graph);
      Dijkstra(graph, node, directed, _cost, _dist, _pred);
      CopyFromNodeArray(graph, _dist, dist);
      CopyFromNodeArray(graph, _pred, pred);
    }


    /// <summary>
    /// Retrieves the shortest path that links two given nodes (<c>source</c>
    /// and <c>target</c>).
    /// </summary>
    /// <param name="graph">The graph to calculate the shortest path for</param>
    /// <param name="source">The "source" node of the shortest path problem</param>
    /// <param name="target">The "end" node of the shortest path problem</param>
    /// <param name="directed">When set to <see langword="true" />, edge directions are considered</param>
    /// <param name="cost">The edge costs for shortest paths algorithm</param>
    /// <param name="pred">The predecessor edge for each node</param>
    /// <returns>
    /// The length of the shortest path or <see langword="+infinity" /> if there is
    /// no path from <c>source</c> to 
    /// <c>target</c>
    /// </returns>
    /// <seealso cref="ConstructEdgePath(zaldaNia.Algorithms.Node,zaldaNia.Algorithms.Node,IDataProvider)" />
    /// <seealso cref="ConstructNodePath(zaldaNia.Algorithms.Node,zaldaNia.Algorithms.Node,IDataProvider)" />
    public static double SingleSourceSingleSink([NotNull] Graph graph, [NotNull] Node source, [NotNull] Node target, bool directed, [NotNull] double[] cost, [NotNull] Edge[] pred)
    {
      return BidirectionalSearch(graph, source, target, directed, cost, pred);
    }


    /// <summary>
    /// Retrieves the shortest path that links two given nodes (<c>source</c>
    /// and <c>target</c>).
    /// </summary>
    /// <param name="graph">The graph to calculate the shortest path for</param>
    /// <param name="source">The "source" node of the shortest path problem</param>
    /// <param name="target">The "end" node of the shortest path problem</param>
    /// <param name="directed">When set to <see langword="true" />, edge directions are considered</param>
    /// <param name="cost">The edge costs for shortest paths algorithm</param>
    /// <returns>A list of edges that contains the shortest path. If there is no path from
    /// <c>source</c> to <c>target</c>, the list will be empty.</returns>
    /// <seealso cref="ConstructEdgePath(zaldaNia.Algorithms.Node,zaldaNia.Algorithms.Node,IDataProvider)" />
    /// <seealso cref="ConstructNodePath(zaldaNia.Algorithms.Node,zaldaNia.Algorithms.Node,IDataProvider)" />
    public static EdgeList SingleSourceSingleSink([NotNull] Graph graph, [NotNull] Node source, [NotNull] Node target, bool directed, [NotNull] double[] cost)
    {
      Edge[] pred = new Edge[graph.N];
      return !double.IsPositiveInfinity(SingleSourceSingleSink(graph, source, target, directed, cost, pred)) ? ConstructEdgePath(source, target, pred) : new EdgeList();
    }
    
    /// <summary>
    /// Retrieves the shortest path that links two given nodes (<c>source</c> and <c>target</c>).
    /// </summary>
    /// <param name="graph">The graph to calculate the shortest path for</param>
    /// <param name="source">The "source" node of the shortest path problem</param>
    /// <param name="target">The "end" node of the shortest path problem</param>
    /// <param name="directed">When set to <see langword="true" />, edge directions are considered</param>
    /// <param name="cost">The edge costs for shortest paths algorithm</param>
    /// <returns>A list of edges that contains the shortest path. If there is no path from
    /// <c>source</c> to <c>target</c>, the list will be empty.</returns>
    /// <seealso cref="ConstructEdgePath(zaldaNia.Algorithms.Node,zaldaNia.Algorithms.Node,IDataProvider)" />
    /// <seealso cref="ConstructNodePath(zaldaNia.Algorithms.Node,zaldaNia.Algorithms.Node,IDataProvider)" />
    public static EdgeList SingleSourceSingleSink([NotNull] Graph graph, [NotNull] Node source, [NotNull] Node target, bool directed, [NotNull] IDataProvider cost)
    {
      double[] _cost = CreateEdgeArray(graph, cost);
      return SingleSourceSingleSink(graph, source, target, directed, _cost);
    }


    /// <summary>
    /// Retrieves the shortest path that links two given nodes (<c>source</c>
    /// and <c>target</c>).
    /// </summary>
    /// <param name="graph">The graph to calculate the shortest path for</param>
    /// <param name="source">The "source" node of the shortest path problem</param>
    /// <param name="target">The "end" node of the shortest path problem</param>
    /// <param name="directed">When set to <see langword="true" />, edge directions are considered</param>
    /// <param name="cost">The edge costs for shortest paths algorithm</param>
    /// <param name="pred">The predecessor edge for each node</param>
    /// <returns>
    /// The length of the shortest path or <see langword="+infinity" /> if there is
    /// no path from <c>source</c> to 
    /// <c>target</c>
    /// </returns>
    /// <seealso cref="ConstructNodePath(zaldaNia.Algorithms.Node,zaldaNia.Algorithms.Node,IDataProvider)" />
    /// <seealso cref="ConstructEdgePath(zaldaNia.Algorithms.Node,zaldaNia.Algorithms.Node,IDataProvider)" />
    public static double SingleSourceSingleSink([NotNull] Graph graph, [NotNull] Node source, [NotNull] Node target, bool directed, [NotNull] IDataProvider cost, [NotNull] INodeMap pred)
    {
      double[] _cost = CreateEdgeArray(graph, cost);
      Edge[] _pred = CreateNodeArray<Edge>(graph);
      double result = BidirectionalSearch(graph, source, target, directed, _cost, _pred);
      CopyFromNodeArray(graph, _pred, pred);

      return result;
    }

    /// <summary>
    /// Two-front search: front 0 grows from the source along out-edges and front 1 from the target
    /// along in-edges, and each front keeps its own distance and predecessor arrays so the two
    /// trees never mix.
    /// </summary>
    private static double BidirectionalSearch(Graph graph, Node source, Node target, bool directed, double[] cost, Edge[] pred)
    {
      var starts = new Node[2] { source, target };
      double[][] dist = (double[][])ArrayFactory.NewJaggedArray(typeof(double), 2, graph.N);
      Edge[][] predEdges = (Edge[][])ArrayFactory.NewJaggedArray(typeof(Edge), 2, graph.N);

      var queue = new NodeHeap[] { new NodeHeap(graph), new NodeHeap(graph) };

      queue[0].Insert(starts[0], 0);
      queue[1].Insert(starts[1], 0);


      // preRun stays true until the fronts first meet, so the first meeting sum is taken whatever
      // its size. When source and target are the same node, dbase starts at 0 and preRun is false,
      // so the first extraction ends the search at once with length 0.
      bool preRun = !(source == target);
      // dbase is the smallest known source-to-target length through a node reached by both fronts.
      // It only counts once preRun is false.
      double dbase = 0.0;
      while (!queue[0].IsEmpty() || !queue[1].IsEmpty())
      {
        for (int fronti = 0; fronti < 2; fronti++)
        {
          if (queue[fronti].IsEmpty())
            // an empty front has nothing left to expand
            continue;

          Node node = queue[fronti].ExtractMin();

          int index = node.Index;

          // Check whether the other search has settled this node already
          if ((node == starts[1 - fronti] || predEdges[1 - fronti][index] != null) && !queue[1 - fronti].Contains(node))
          {
            double sum = dist[0][index] + dist[1][index];

            // Check whether this node is really the best so far 
            if (sum == dbase)
            {
              // backtrace from this node up to the source node
              Node current = node;
              int currentIndex = current.Index;
              // This walks front 0's tree back to the source and copies its edges into the
              // caller's pred. The source has no front-0 predecessor, which is why the walk stops
              // there.
              while (current != source)
              {
                pred[currentIndex] = predEdges[0][currentIndex];
                current = pred[currentIndex].Opposite(current);
                currentIndex = current.Index;
              }

              // continue from this node up to the target node
              current = node;
              currentIndex = current.Index;
              Edge backEdge;
              // Front 1's tree points toward the target. Each edge is written at the node farther
              // from the meeting node, so that following pred from the target leads back through
              // the meeting node to the source.
              while ((backEdge = predEdges[1][currentIndex]) != null)
              {
                current = backEdge.Opposite(current);
                currentIndex = current.Index;
                pred[currentIndex] = backEdge;
              }
              return dbase;
            }
          }

          // look for relaxable neighbors
          Edge edge;
          bool inConcern = false;

          // In undirected mode both the out-edges and the in-edges are scanned: out-edges first,
          // then a switch to in-edges at the loop end. If there are no out-edges, the scan starts
          // on in-edges directly.
          if (!directed)
          {
            edge = node.FirstOutEdge;
            if (edge == null)
            {
              edge = node.FirstInEdge;
              inConcern = true;
            }
          }
          else if (fronti == 0)
          {
            edge = node.FirstOutEdge;
          }
          else
          {
            edge = node.FirstInEdge;
            inConcern = true;
          }

          while (edge != null)
          {
            Node neighbor = edge.Opposite(node);
            int neighborIndex = neighbor.Index;
            double shorter = dist[fronti][index] + cost[edge.Index];

            bool improved = true;
            // An empty predecessor means the node is unseen, except for this front's own start
            // node, whose predecessor always stays empty.
            if (predEdges[fronti][neighborIndex] == null && neighbor != starts[fronti])
            {
              dist[fronti][neighborIndex] = shorter;
              queue[fronti].Insert(neighbor, shorter);
            }
            else if (shorter < dist[fronti][neighborIndex])
            {
              queue[fronti].Decrease(neighbor, shorter);
              dist[fronti][neighborIndex] = shorter;
            }
            else
            {
              improved = false;
            }

            if (improved)
            {
              // Store predecessor edge for the construction of a shortest path
              predEdges[fronti][neighborIndex] = edge;

              // The neighbor has now been reached by both fronts, so this path through it is a
              // candidate total length. Only a smaller sum replaces dbase once preRun is false.
              if (neighbor == starts[1 - fronti] || predEdges[1 - fronti][neighborIndex] != null)
              {
                double sum = dist[0][neighborIndex] + dist[1][neighborIndex];
                if (preRun || sum < dbase)
                {
                  preRun = false;
                  dbase = sum;
                }
              }
            }

            // Decide which direction to walk
            edge = inConcern ? edge.NextInEdge : edge.NextOutEdge;
            // When the out-edges of an undirected node run out, the scan continues over its
            // in-edges.
            if (edge == null && !directed && !inConcern)
            {
              edge = node.FirstInEdge;
              inConcern = true;
            }
          }
        }
      }

      // target node is unreachable from the source!
      pred[target.Index] = null;

      return double.PositiveInfinity;

    }


    /// <summary>
    /// Algorithm for computing shortest paths to everywhere from one source.
    /// Running time is O(e*n);
    /// </summary>
    /// <param name="node">the starting node</param>
    /// <param name="directed">Directed vs. undirected</param>
    /// <param name="cost">the array of edge costs</param>
    /// <param name="dist">the array of distances</param>
    /// <param name="pred">the shortest spanning tree</param>
    /// <param name="graph">the underlying graph</param>
    /// <returns>
    /// false if there is a negative cost circle, true else.
    /// </returns>
    /// <remarks>
    /// This is the "modified" version of Bellman-Ford, which uses a queue to
    /// keep track of which nodes to expand next.
    /// </remarks>
    public static bool BellmanFord(Graph graph, Node node, bool directed, double[] cost, double[] dist, Edge[] pred = null)
    {
      // create data structure for pred edges
      if (pred == null)
        pred = new Edge[graph.N];

      int n = graph.N;
      // m counts the completed rounds, which are separated by the null sentinel in the queue.
      // Distances that keep changing after n rounds can only come from a negative-cost cycle.
      int m = 0;

      if (n == 0)
        return true;

      // fill all data structures with initial values

      NodeQueue q = new NodeQueue(n + 1);
      int i;
      bool[] inq = new bool[n];
      for (i = 0; i < n; i++)
      {
        pred[i] = null;
        dist[i] = double.PositiveInfinity;
      }

      //insert start node

      dist[node.Index] = 0.0;
      q.Enqueue(node);
      inq[node.Index] = true;

      // Insert the sentinel

      q.Enqueue(null);

      // a node will be inserted into the queue if its distance value
      // has recently changed.

      while (m < n)
      {
        Node second = (Node)q.Dequeue();

        // did we reach the sentinel
        if (second == null)
        {
          m++;
          // An empty queue right after a sentinel means that nothing changed in the last round, so
          // all distances are final and there is no reachable negative cycle.
          if (q.IsEmpty())
            return true;

          q.Enqueue(null);
          continue;
        }

        int sidx = second.Index;
        inq[sidx] = false;

        double shorter = dist[sidx];

        //outgoing edges
        Edge aEdge = second.FirstOutEdge;
        while (aEdge != null)
        {
          Node first = aEdge.Target;
          int fidx = first.Index;
          double shorter2 = shorter + cost[aEdge.Index];

          // An unseen node other than the start accepts the first distance it is offered, because
          // its distance is still infinite.
          if ((pred[fidx] == null && first != node) || shorter2 < dist[fidx])
          {
            dist[fidx] = shorter2;
            pred[fidx] = aEdge;
            if (!inq[fidx])
            {
              q.Enqueue(first);
              inq[fidx] = true;
            }
          }
          aEdge = aEdge.NextOutEdge;
        }

        // incoming edges
        if (!directed)
        {
          aEdge = second.FirstInEdge;
          while (aEdge != null)
          {
            Node first = aEdge.Source;
            int nidx = first.Index;
            double shorter2 = shorter + cost[aEdge.Index];

            if ((pred[nidx] == null && first != node) || shorter2 < dist[nidx])
            {
              dist[nidx] = shorter2;
              pred[nidx] = aEdge;
              if (!inq[nidx])
              {
                q.Enqueue(first);
                inq[nidx] = true;
              }
            }
            aEdge = aEdge.NextInEdge;
          }
        }
      }

      // The start node has received a predecessor only if a path back to it was cheaper than 0,
      // which means it lies on a negative cycle.
      if (pred[node.Index] != null)
      {
        return false;
      }


      //check which nodes are still reachable from node
      bool[] isNeg = new bool[graph.N];
      // An edge is flagged here when it is not the tree edge of its end node. This set of flags is
      // handed to the reachability marking that follows.
      bool[] isSeen = new bool[graph.E];

      IEdgeCursor ece = graph.GetEdgeCursor();
      while (ece.Ok)
      {
        Edge edge = ece.Edge;
        if (edge != pred[edge.Target.Index])
          isSeen[edge.Index] = true;
        ece.Next();
      }

      if (!directed)
      {
        IEdgeCursor ecer = graph.GetEdgeCursor();
        while (ecer.Ok)
        {
          Edge edge = ecer.Edge;
          if (edge == pred[edge.Source.Index])
            isSeen[edge.Index] = false;
          ecer.Next();
        }
      }
        
      // This marks the nodes reachable from the start in isNeg. The depth-first pass below then
      // re-attaches predecessors only for flagged nodes.
      GraphConnectivity.ResetAndMarkReachable(graph, node, directed, isSeen, isNeg);
      
      bool[] isVisited = new bool[graph.N];
      INodeCursor nest = graph.GetNodeCursor();
      while (nest.Ok)
      {
        Node v = nest.Node;
        int index = v.Index;
        // Nodes still in the queue after n rounds were updated in the last round, so the
        // depth-first walk starts from them to reassign the predecessors of the flagged nodes they
        // reach.
        if (inq[index] && !isVisited[index])
          DFSCore(graph, v, directed, isNeg, isVisited, pred);
        nest.Next();
      }
      
      // This point is reached only when the rounds ran out, which means a negative cycle exists.
      return false;
    }


    /// <summary>
    /// Algorithm for computing shortest paths to everywhere from one source.
    /// Running time is O(e*n);
    /// </summary>
    /// <param name="graph">the underlying graph</param>
    /// <param name="node">the starting node</param>
    /// <param name="directed">Directed vs. undirected</param>
    /// <param name="cost">the costs of the edges</param>
    /// <param name="dist">the distances to the nodes</param>
    /// <param name="pred">the shortest spanning tree which indicates forward- or backward edges</param>
    /// <returns>
    /// false if there is a negative cost circle, true else.
    /// </returns>
    /// <remarks>
    /// This is the "modified" version of Bellman-Ford, which uses a queue to
    /// keep track of which nodes to expand next.
    /// </remarks>
    public static bool BellmanFord([NotNull] Graph graph, [NotNull] Node node, bool directed, [NotNull] IDataProvider cost, [NotNull] INodeMap dist, [NotNull] INodeMap pred)
    {
      double[] _dist = CreateNodeArray(graph);
      double[] _cost = CreateEdgeArray(graph, cost);
      Edge[] _pred = CreateNodeArray<Edge>(graph);
      bool result = BellmanFord(graph, node, directed, _cost, _dist, _pred);
      CopyFromNodeArray(graph, _dist, dist);
      CopyFromNodeArray(graph, _pred, pred);

      return result;
    }

    /// <summary>
    /// Depth-first traversal from the given node that assigns predecessor edges
    /// to the flagged nodes it reaches.
    /// </summary>
    private static void DFSCore(Graph graph, Node node, bool directed, bool[] isNeg, bool[] isVisited, Edge[] pred)
    {
      isVisited[node.Index] = true;
      for (Edge edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
      {
        Node v = edge.Target;
        int index = v.Index;
        if (!isVisited[index])
        {
          if (isNeg[index])
            pred[index] = edge;
          DFSCore(graph, v, directed, isNeg, isVisited, pred);
            
        }
      }
      if (!directed)
      {
        for (Edge edge = node.FirstInEdge; edge != null; edge = edge.NextInEdge)
        {
          Node v = edge.Source;
          int index = v.Index;
          if (!isVisited[index] )
          {
            if (isNeg[index])
              pred[index] = edge;
            DFSCore(graph, v, directed, isNeg, isVisited, pred);
          }
        }
      }
    }

    /// <summary>
    /// Combined shortest paths algorithm for acyclic, dijkstra, (or else BellmanFord) 
    /// cost conditions.
    /// </summary>
    /// <param name="graph">The underlying graph</param>
    /// <param name="node">the starting node</param>
    /// <param name="directed">Directed vs. undirected</param>
    /// <param name="cost">the array of edge costs</param>
    /// <param name="dist">the array of distances</param>
    /// <param name="pred">the shortest spanning tree</param>
    /// <returns>
    /// false if there is a negative cost circle, true else.
    /// </returns>
    public static bool SingleSource([NotNull] Graph graph, [NotNull] Node node, bool directed, [NotNull] double[] cost, [NotNull] double[] dist, Edge[] pred = null)
    {
      // create data structure for Pred edges
      if (pred == null)
        pred = new Edge[graph.N];

      // In directed mode the acyclic method is tried first, because it also accepts negative
      // costs. When it finds a cycle it returns false without writing anything, and the cost scan
      // below takes over.
      if (directed && Acyclic(graph, node, cost, dist, pred))
        return true;
      bool uniform = true;
      
      IEdgeCursor ece = graph.GetEdgeCursor();
      while (ece.Ok)
      {
        double costConstrain = cost[ece.Edge.Index];
        // are costs all non-negative? test if not:
        if(!(costConstrain >= 0.0))
        {
          uniform = false;
          break;
        }
        ece.Next();
      }

      if (uniform)
      {
        Dijkstra(graph, node, directed, cost, dist, pred);
        return  true;
      }

      return BellmanFord(graph, node, directed, cost, dist, pred);
    }

    /// <summary>
    /// Combined shortest paths algorithm for acyclic, dijkstra, (or else BellmanFord) cost conditions.
    /// </summary>
    /// <param name="graph">The underlying graph</param>
    /// <param name="node">the starting node</param>
    /// <param name="directed">Directed vs. undirected</param>
    /// <param name="cost">the edge costs</param>
    /// <param name="dist">the distances</param>
    /// <param name="pred">the shortest spanning tree which indicates forward- or backward edges</param>
    /// <returns>
    /// false if there is a negative cost circle, true else.
    /// </returns>
    public static bool SingleSource([NotNull] Graph graph, [NotNull] Node node, bool directed, [NotNull] IDataProvider cost, [NotNull] INodeMap dist, [NotNull] INodeMap pred)
    {
      double[] _dist = CreateNodeArray(graph);
      double[] _cost = CreateEdgeArray(graph, cost);
      Edge[] _pred = CreateNodeArray<Edge>(graph);
      bool result = SingleSource(graph, node, directed, _cost, _dist, _pred);
      CopyFromNodeArray(graph, _dist, dist);
      CopyFromNodeArray(graph, _pred, pred);

      return result;
    }
    

    /// <summary>
    /// Computes the shortest distances of all pairs and handle negative cost cycles properly
    /// </summary>
    /// <param name="graph">The underlying graph</param>
    /// <param name="directed">Directed vs. undirected</param>
    /// <param name="cost">the edge costs</param>
    /// <param name="dist">the dist array</param>
    /// <returns>
    /// false, when the graph contains negative cycles.
    /// </returns>
    public static bool AllPairs(Graph graph, bool directed, double[] cost, double[][] dist)
    {
      // create an expanded graph
      int numCost = graph.E;
      // Johnson-style reweighting adds a helper node with an edge to every node. One Bellman-Ford
      // run from it gives a potential for each node.
      Node node = graph.CreateNode();
      EdgeList ccStubs = new EdgeList();
      INodeCursor nest = graph.GetNodeCursor();
      while (nest.Ok)
      {
        Node sn = nest.Node;
        if (sn != node)
          ccStubs.Push(graph.CreateEdge(node, sn));
        nest.Next();
      }

      // use cost stored in cost[0..m-1] for the original edges

      double[] cost_ = new double[graph.E];
      double[] dist_ = new double[graph.N];
      Edge[] pred_ = new Edge[graph.N];
      Array.Copy(cost, 0, cost_, 0, numCost);


      // dist from new node obtained by Bellman-Ford
      bool negCost = !BellmanFord(graph, node, directed, cost_, dist_, pred_);

      // remove extra edges
      while (!ccStubs.IsEmpty())
        graph.RemoveEdge(ccStubs.PopEdge());

      // The helper node and its edges are removed before returning, on both the negative and the
      // positive outcome, so the caller's graph is left as it was.
      graph.RemoveNode(node);

      // check if the graph has a negative cost cycle
      if (negCost)
        return false;

      // update costs using reduced values
      IEdgeCursor ece0 = graph.GetEdgeCursor();
      while (ece0.Ok)
      {
        Edge edge = ece0.Edge;
        int id = edge.Index;
        // Reduced cost is h(source) + cost - h(target), which is never negative once h holds
        // shortest distances. For example, with h(u) = -2, cost = 1 and h(v) = -5, the reduced
        // cost is -2 + 1 + 5 = 4.
        cost_[id] = dist_[edge.Source.Index] + cost[id] - dist_[edge.Target.Index];
        ece0.Next();
      }

      // run dijkstra's with updated costs for all nodes
      INodeCursor nee = graph.GetNodeCursor();
      while (nee.Ok)
      {
        // pred_ is scratch space shared by all runs; only the distance rows are kept.
        Dijkstra(graph, nee.Node, directed, cost_, dist[nee.Node.Index], pred_);
        nee.Next();
      }
      
      // recompute original distances
      int nMin = Math.Min(graph.N, dist.Length);
      for (int i = 0; i < nMin; i++)
      {
        double distVal = dist_[i];
        int nMin1 = Math.Min(graph.N, dist_.Length);
        for (int j = 0; j < nMin1; j++)
          dist[i][j] += dist_[j] - distVal;
      }
        
      return true;
    }
    
    /// <summary>
    /// Finds and flags all edges in uniform shortest path from start node to node
    /// </summary>
    public static void FindShortestUniformPaths(Graph graph, Node start, Node node, bool directed, IEdgeMap pathMap)
    {
      if (graph.Empty)
        return;

      INodeMap levelMap = zaldaNia.Algorithms.Util.Maps.CreateIndexNodeMap(new int[graph.N]);
      INodeMap pathNodeMap = zaldaNia.Algorithms.Util.Maps.CreateIndexNodeMap(new bool[graph.N]);
      NodeList addNodesTo = new NodeList(start);
      NodeList[] layers = Bfs.GetLayers(graph, addNodesTo, directed, levelMap, 0);

      // level of the target node
      int eIdx = levelMap.GetInt(node);

      // check edges to other nodes
      Edge inEdge = node.FirstInEdge;
      while (inEdge != null)
      {
        // An edge lies on some shortest unit path exactly when it goes from BFS level L to level L
        // + 1.
        if (levelMap.GetInt(inEdge.Source) + 1 == levelMap.GetInt(inEdge.Target))
        {
          // is element of shortest path
          pathMap.SetBool(inEdge, true);
          // remember that one of its neighbors has been flagged
          pathNodeMap.SetBool(inEdge.Source, true);
        }
        inEdge = inEdge.NextInEdge;
      }

      // undirected: outgoing edges, too
      if (!directed)
      {
        Edge outEdge = node.FirstOutEdge;
        while (outEdge != null)
        {
          if (levelMap.GetInt(outEdge.Target) + 1 == levelMap.GetInt(outEdge.Source))
          {
            // is element of shortest path
            pathMap.SetBool(outEdge, true);
            // remember that one of its neighbors has been flagged
            pathNodeMap.SetBool(outEdge.Target, true);
          }
          outEdge = outEdge.NextOutEdge;
        }
      }

      // process layers in reverse order
      for (int lIndex = eIdx - 1; lIndex > 0; lIndex--)
      {
        NodeList layer = layers[lIndex];
        INodeCursor nce = layer.Nodes();
        while (nce.Ok)
        {
          Node someNode = nce.Node;
          if (pathNodeMap.GetBool(someNode))
          {
            inEdge = someNode.FirstInEdge;
            while (inEdge != null)
            {
              if (levelMap.GetInt(inEdge.Source) + 1 == levelMap.GetInt(inEdge.Target))
              {
                // is element of shortest path
                pathMap.SetBool(inEdge, true);
                // remember that one of its neighbors has been flagged
                pathNodeMap.SetBool(inEdge.Source, true);
              }
              inEdge = inEdge.NextInEdge;
            }
            if (!directed)
            {
              Edge outEdge = someNode.FirstOutEdge;
              while (outEdge != null)
              {
                if (levelMap.GetInt(outEdge.Target) + 1 == levelMap.GetInt(outEdge.Source))
                {
                  // is element of shortest path
                  pathMap.SetBool(outEdge, true);
                  // remember that one of its neighbors has been flagged
                  pathNodeMap.SetBool(outEdge.Target, true);
                }
                outEdge = outEdge.NextOutEdge;
              }
            }
          } // done present nce

          nce.Next();

        } // done with current layer

      }
    }

    /// <summary>
    /// Finds the <c>k</c> shortest paths between the two given nodes <c>start</c>
    /// and <c>node</c>.
    /// </summary>
    /// <param name="graph">underlying graph</param>
    /// <param name="costDP">the data provider giving the edge costs</param>
    /// <param name="start">start node for all paths</param>
    /// <param name="node">end node for all paths</param>
    /// <param name="k">the number of shortest paths to find</param>
    /// <returns><see cref="YList">List</see> that contains the found paths</returns>
    public static YList KShortestPaths(Graph graph, IDataProvider costDP, Node start, Node node, int k)
    {
      return new zaldaNia.Algorithms.KShortestPaths().CollectPaths(graph, costDP, start, node, k);
    }

    /// <summary>
    /// Finds the <c>k</c> shortest paths between the two given nodes <c>start</c>
    /// and <c>node</c> and returns them as a cursor.
    /// </summary>
    /// <param name="graph">underlying graph</param>
    /// <param name="costDP">the data provider giving the edge costs</param>
    /// <param name="start">start node for all paths</param>
    /// <param name="node">end node for all paths</param>
    /// <param name="k">the number of shortest paths to find</param>
    /// <returns>a cursor over the found paths</returns>
    public static ICursor KShortestPathsCursor(Graph graph, IDataProvider costDP, Node start, Node node, int k)
    {
      return new zaldaNia.Algorithms.KShortestPaths().GetPathCursor(graph, costDP, start, node, k);
    }

    /// <summary>
    /// This method creates an edge cost array for a given graph. All edges of that graph have
    /// a uniform cost of 1.
    /// </summary>
    /// <param name="graph">The graph.</param>
    /// <returns> Array with uniform costs.</returns>
    public static double[] UniformCost(Graph graph)
    {
      double[] cost = new double[graph.E];
      for (int i = 0; i < graph.E; i++)
        cost[i] = 1;
      return cost;
    }

    /// <summary>
    /// Constructs a node path from predecessor edges.
    /// </summary>
    /// <param name="source">the start node of the path to construct</param>
    /// <param name="target">the end node of the path to construct</param>
    /// <param name="pred">an array predecessor edges from which to construct a path</param>
    /// <returns>a list of contiguous nodes connected by the predecessor edges in the
    /// <code>pred</code> array from the <c>target</c> node up to the
    /// corresponding start node.</returns>
    /// <seealso cref="Dijkstra(zaldaNia.Algorithms.Graph,zaldaNia.Algorithms.Node,bool,IDataProvider,zaldaNia.Algorithms.INodeMap,zaldaNia.Algorithms.INodeMap)"/>
    /// <seealso cref="ConstructEdgePath(zaldaNia.Algorithms.Node,zaldaNia.Algorithms.Node,IDataProvider)"/>
    public static NodeList ConstructNodePath([NotNull] Node source, [NotNull] Node target, [NotNull] Edge[] pred)
    {
      return ConstructNodePath(source, target, DataProviders.CreateNodeDataProvider(pred));
    }
    /// <summary>
    /// Constructs a node path from predecessor edges.
    /// </summary>
    /// <param name="source">the start node of the path to construct</param>
    /// <param name="target">The end node of the path to construct</param>
    /// <param name="pred">a data provider that returns predecessor edges from which to construct a path.
    /// In particular, a call to <code>pred.Get(node)</code> must return the first
    /// edge of the node path starting at the given node and traversing downward
    /// to the source node. Here, a return value of <see langword="null"/> designates
    /// the end of the path.</param>
    /// <returns>A list of contiguous nodes connected by the predecessor edges in <code>pred</code> from
    /// the <c>target</c> node as given by <c>pred.Get(node)</c> up to the
    /// corresponding start node for which <c>pred.Get(node) == null</c>.</returns>
    /// <seealso cref="Dijkstra(zaldaNia.Algorithms.Graph,zaldaNia.Algorithms.Node,bool,IDataProvider,zaldaNia.Algorithms.INodeMap,zaldaNia.Algorithms.INodeMap)"/>
    /// <seealso cref="ConstructEdgePath(zaldaNia.Algorithms.Node,zaldaNia.Algorithms.Node,IDataProvider)"/>
    public static NodeList ConstructNodePath([NotNull] Node source, [NotNull] Node target, [NotNull] IDataProvider pred)
    {
      // check if a path exists
      NodeList result = new NodeList();
      // When the target has no predecessor, the result is empty. This includes the case where the
      // target is the start node itself.
      Edge e = (Edge)pred.Get(target);
      if (e != null)
      {
        result.Push(target);
        while (e != null)
        {
          target = e.Opposite(target);
          result.Push(target);
          e = (Edge)pred.Get(target);
        }
      }

      return result;
    }


    /// <summary>
    /// Constructs an edge path from predecessor edges.
    /// </summary>
    /// <param name="source">start node of the path to construct</param>
    /// <param name="target">end node of the path to construct</param>
    /// <param name="pred">an array predecessor edges from which to construct a path</param>
    /// <returns>a list of contiguous edges connected by the predecessor edges in the
    /// <code>pred</code> array from the <c>target</c> node up to the
    /// corresponding start node.</returns>
    /// <seealso cref="Dijkstra(zaldaNia.Algorithms.Graph,zaldaNia.Algorithms.Node,bool,IDataProvider,zaldaNia.Algorithms.INodeMap,zaldaNia.Algorithms.INodeMap)"/>
    /// <seealso cref="ConstructNodePath(zaldaNia.Algorithms.Node,zaldaNia.Algorithms.Node,IDataProvider)"/>
    /// <seealso cref="ConstructEdgePath(zaldaNia.Algorithms.Node,zaldaNia.Algorithms.Node,IDataProvider)"/>
    public static EdgeList ConstructEdgePath([NotNull] Node source, [NotNull] Node target, [NotNull] Edge[] pred)
    {
      return ConstructEdgePath(source, target, DataProviders.CreateNodeDataProvider(pred));
    }
    /// <summary>
    /// Constructs an edge path from predecessor edges.
    /// </summary>
    /// <param name="source">start node of the path to construct</param>
    /// <param name="target">end node of the path to construct</param>
    /// <param name="pred">a data provider that returns predecessor edges from which to construct a path.
    /// In particular, a call to <code>pred.Get(node)</code> must return the first
    /// edge of the node path starting at the given node and traversing downward
    /// to the source node. Here, a return value of <see langword="null"/> designates
    /// the end of the path.</param>
    /// <returns>a list of contiguous edges connected by the predecessor edges in
    /// <code>pred</code> from the <c>target</c> node as given by
    /// <code>pred.Get(node)</code> up to the
    /// corresponding start node for which <code>pred.Get(node) == null</code>.</returns>
    /// <seealso cref="Dijkstra(zaldaNia.Algorithms.Graph,zaldaNia.Algorithms.Node,bool,IDataProvider,zaldaNia.Algorithms.INodeMap,zaldaNia.Algorithms.INodeMap)"/>
    /// <seealso cref="ConstructNodePath(zaldaNia.Algorithms.Node,zaldaNia.Algorithms.Node,IDataProvider)"/>
    public static EdgeList ConstructEdgePath([NotNull] Node source, [NotNull] Node target, [NotNull] IDataProvider pred)
    {
      EdgeList result = new EdgeList();
      Edge e = (Edge)pred.Get(target);
      while (e != null)
      {
        result.Push(e);
        target = e.Opposite(target);
        e = (Edge)pred.Get(target);
      }
      return result;
    }

    private static double[] CreateEdgeArray(Graph graph, IDataProvider edgeArray)
    {
      double[] arr = new double[graph.E];
      IEdgeCursor ece = graph.GetEdgeCursor();
      while (ece.Ok)
      {
        Edge edge = ece.Edge;
        arr[edge.Index] = edgeArray.GetDouble(edge);
        ece.Next();
      }
      return arr;
    }

    private static double[] CreateNodeArray(Graph graph, IDataProvider data)
    {
      double[] arr = new double[graph.N];
      INodeCursor nce = graph.GetNodeCursor();
      while (nce.Ok)
      {
        Node node = nce.Node;
        arr[node.Index] = data.GetDouble(node);
        nce.Next();
      }
      return arr;
    }
    private static double[] CreateNodeArray(Graph graph)
    {
      return new double[graph.N];
    }
    private static Edge[] CreateNodeArray<T>(Graph graph)
    {
      return new Edge[graph.N];
    }

    private static void CopyFromNodeArray(Graph graph, double[] src, INodeMap dst)
    {
      INodeCursor nodeCursor = graph.GetNodeCursor();
      while (nodeCursor.Ok)
      {
        Node node = nodeCursor.Node;
        dst.SetDouble(node, src[node.Index]);
        nodeCursor.Next();
      }
    }

    private static void CopyFromNodeArray(Graph graph, Edge[] src, INodeMap dst)
    {
      INodeCursor nodeCursor = graph.GetNodeCursor();
      while (nodeCursor.Ok)
      {
        Node node = nodeCursor.Node;
        dst.Set(node, src[node.Index]);
        nodeCursor.Next();
      }
    }


    /// <summary>
    /// Collects the edges and nodes of all uniform shortest paths that start at the given node
    /// '<code>start</code>', exploring up to the given maximum length.
    /// </summary>
    /// <param name="graph">the graph</param>
    /// <param name="start">start node</param>
    /// <param name="targetMap">if given, a data provider that tests to true for target nodes;
    /// then only the paths to these target nodes are collected.
    /// If <see langword="null"/>, all explored edges and nodes are collected.</param>
    /// <param name="directed">If <see langword="true"/>, directed paths are expected,
    /// otherwise undirected edges in traversing direction are expected during search.</param>
    /// <param name="maxLength">The maximum distance for nodes to be explored.</param>
    /// <param name="pathEdges">if not <see langword="null"/>, the list is filled with all path edges.</param>
    /// <param name="pathNodes">if not <see langword="null"/>, the list is filled with all path nodes.</param>
    public static void FindShortestUniformPaths(Graph graph, Node start, IDataProvider targetMap, bool directed, int maxLength, EdgeList pathEdges, NodeList pathNodes)
    {
      if (start == null || maxLength < 1)
        return;

      if (pathEdges == null && pathNodes == null)
        return;

      // initialize external data
      if (pathNodes != null)
        pathNodes.Clear();

      if (pathEdges != null)
        pathEdges.Clear();

      // initialize path nodes
      NodeList pnl = pathNodes ?? new NodeList();

      // initialize internal BFS data structures
      INodeMap level = zaldaNia.Algorithms.Util.Maps.CreateIndexNodeMap(new int[graph.N]);
      NodeQueue queue = new NodeQueue(graph.N + 1);

      // fill BFS structures

      // insert start node
      queue.Append(start);
      // sentinel that separates the levels
      object dummy = new object();
      queue.Append(dummy);

      // Levels start at 1, so a level of 0 means unvisited. maxLevel is the level given to nodes
      // discovered while the current level is being expanded.
      int maxLevel = 1;

      // the start node gets the first level
      level.SetInt(start, maxLevel++);
      pnl.Add(start);

      // traverse downward while queue is not empty
      while (queue.Size() > 1)
      {
        if (queue.PeekFirst() == dummy)
        {
          // Reaching the sentinel means the current level is finished. The sentinel is moved to
          // the back, and the search stops once the level limit has been passed.
          queue.Append(queue.PopFirst());
          if (maxLevel > maxLength)
            break;
          maxLevel++;
        }

        Node current = (Node)queue.PopFirst();

        // check neighbors
        for (Edge pathEdge = current.FirstOutEdge; pathEdge != null; pathEdge = pathEdge.NextOutEdge)
        {
          Node neighbor = pathEdge.Target;
          int index = level.GetInt(neighbor);

          // new node found
          if (index == 0)
          {
            queue.Append(neighbor);
            level.SetInt(neighbor, maxLevel);
            if (pathEdges != null)
              pathEdges.Add(pathEdge);
            pnl.Add(neighbor);
          }
          else if (index == maxLevel)
          {
            // populate path edge list
            if (pathEdges != null)
              pathEdges.Add(pathEdge);
          }
        }

        if (!directed)
          // check predecessors
          for (Edge pathEdge = current.FirstInEdge; pathEdge != null; pathEdge = pathEdge.NextInEdge)
          {
            Node neighbor = pathEdge.Source;
            int index = level.GetInt(neighbor);

            // new node found 
            if (index == 0)
            {
              queue.Append(neighbor);
              level.SetInt(neighbor, maxLevel);
              if (pathEdges != null)
                pathEdges.Add(pathEdge);
              pnl.Add(neighbor);
            }
            else if (index == maxLevel)
            {
              // populate path edge list
              if (pathEdges != null)
                pathEdges.Add(pathEdge);
            }
          }
      }

      if (targetMap == null)
        return;

      // now find shortest paths to target nodes
      // clear queue - we need all nodes added again

      queue.Clear();

      INodeCursor nce = pnl.Nodes();
      while (nce.Ok)
      {
        Node dataNode = nce.Node;
        if (targetMap.GetBool(dataNode))
        {
          // mark target nodes by negating their level
          level.SetInt(dataNode, -level.GetInt(dataNode));
          queue.Append(dataNode);
        }
        nce.Next();
      }

      // clear lists, as backtracking fills them again

      if (pathNodes != null)
        pathNodes.Clear();
      if (pathEdges != null)
        pathEdges.Clear();

      while (!queue.IsEmpty())
      {
        // fetched target node
        Node target = (Node)queue.PopFirst();
        int currentLevel = -level.GetInt(target);

        if (pathNodes != null)
          pathNodes.Add(target);

        for (Edge pathEdge = target.FirstInEdge; pathEdge != null; pathEdge = pathEdge.NextInEdge)
        {
          Node neighbor = pathEdge.Source;
          int index = level.GetInt(neighbor);

          //target is already used
          if (index < 0 && -index + 1 == currentLevel)
          {
            if (pathEdges != null)
              pathEdges.Add(pathEdge);
            continue;
          }

          // neighbor is nearer to start node
          if (index > 0 && index + 1 == currentLevel)
          {
            if (pathEdges != null)
              pathEdges.Add(pathEdge);
            queue.Append(neighbor);
            // mark it, as it is already added here
            level.SetInt(neighbor, -index);
          }
        }

        if (!directed)
        {
          for (Edge pathEdge = target.FirstOutEdge; pathEdge != null; pathEdge = pathEdge.NextOutEdge)
          {
            Node neighbor = pathEdge.Target;
            int index = level.GetInt(neighbor);

            //target is already used
            if (index < 0 && -index + 1 == currentLevel)
            {
              if (pathEdges != null)
                pathEdges.Add(pathEdge);
              continue;
            }

            // neighbor is nearer to start node
            if (index > 0 && index + 1 == currentLevel)
            {
              if (pathEdges != null)
                pathEdges.Add(pathEdge);
              queue.Append(neighbor);
              // mark it, as it is already added here
              level.SetInt(neighbor, -index);
            }

          }
        }
      }
    }

    /// <summary>
    /// Finds a shortest pair of paths between the source and the target node.
    /// </summary>
    public static EdgeList[] ShortestPair(Graph graph, Node source, Node target, bool directed, IDataProvider costDP)
    {
      // The search edits the graph by adding, hiding and reversing edges, so it runs on a copy.
      // The resulting edges are mapped back to the caller's graph afterwards.
      MappedGraphCopy graphCopy = new MappedGraphCopy(graph);
      IEdgeMap nodes = Maps.CreateHashedEdgeMap();
      graphCopy.PullDoubleData(graphCopy.GetEdgeCursor(), costDP, nodes);

      EdgeList[] result =
      FindShortestPair(graphCopy, graphCopy.GetCopyNode(source), graphCopy.GetCopyNode(target), directed, nodes);

      if (result != null)
      {
        result = new EdgeList[] { graphCopy.MapEdgesToOriginal(result[0]), graphCopy.MapEdgesToOriginal(result[1]) };
      }

      return result;
    }

    /// <summary>
    /// Finds a shortest pair of paths between two nodes in a graph.
    /// A first shortest path is computed, its edges are reversed and a second search
    /// on reduced costs is run; the two resulting predecessor trees are then combined.
    /// </summary>
    /// <param name="graph">the graph</param>
    /// <param name="source">source node where the paths start</param>
    /// <param name="target">target node where the paths end</param>
    /// <param name="directed">if the underlying graph should be used as given by its edges, or should
    /// be seen as bidirectional.</param>
    /// <param name="cost">double costs (lengths) of the edges</param>
    /// <returns>[0] the left path, [1] the right path, or
    /// <see langword="null"/> if there is no path from source to target node.</returns>
    private static EdgeList[] FindShortestPair(Graph graph, Node source, Node target, bool directed, IDataProvider cost)
    {
      EdgeList result0 = new EdgeList();
      IEdgeMap nodesEdgeMap = Maps.CreateHashedEdgeMap();

      //undirected case
      IEdgeMap nodesD2 = null;
      // In undirected mode, each edge gets a reverse twin with the same cost. nodesD2 maps each
      // twin to its edge, and result0 keeps the twins so they can be removed later.
      if (!directed)
      {
        nodesD2 = Maps.CreateHashedEdgeMap();
        IEdgeCursor ece = graph.GetEdgeCursor();
        for (var num = graph.EdgeCount; num > 0; num--)
        {
          Edge edge = ece.Edge;
          nodesEdgeMap.SetDouble(edge, cost.GetDouble(edge) );
          Edge newEdge = graph.CreateEdge(edge.Target, edge.Source);
          nodesD2.Set(newEdge, edge);
          result0.Add(newEdge);
          nodesEdgeMap.SetDouble(newEdge, cost.GetDouble(edge));
          ece.Next();
        }
        cost = nodesEdgeMap;
        nodesEdgeMap = Maps.CreateHashedEdgeMap();
      }
      INodeMap pred = Maps.CreateHashedNodeMap();
      INodeMap nodesR2 = Maps.CreateHashedNodeMap();

      // The fifth argument receives the distances and the sixth the predecessors, so pred holds
      // distances here and nodesR2 holds tree edges.
      SingleSource(graph, source, true, cost, pred, nodesR2);

      // no shortest path exists, remove the added reverse edges
      if (nodesR2.Get(target) == null)
      {        
        IEdgeCursor edgeCursor = result0.Edges();
        while (edgeCursor.Ok)
        {
          graph.RemoveEdge(edgeCursor.Edge);
          edgeCursor.Next();
        }
        
        return null;

      }

      LayoutGraphHider hg2 = new LayoutGraphHider(graph);

      // compute reduced costs
      IEdgeCursor edges = graph.GetEdgeCursor();
      while (edges.Ok)
      {
        Edge edge = edges.Edge;
        double pred_val = pred.GetDouble(edge.Source);
        double pred_val_1 = pred.GetDouble(edge.Target);
        // Reduced cost is cost + d(source) - d(target), which is 0 along the first shortest path.
        // The second search therefore works with non-negative costs except on reversed edges.
        nodesEdgeMap.SetDouble(edge, cost.GetDouble(edge) - pred_val_1 + pred_val);
        // Edges that enter the source can never be part of a pair from the source, so they are
        // hidden for the second search.
        if (edge.Target == source)
          hg2.Hide(edge);
        edges.Next();
      }

      IEdgeMap nodesJDirected = Maps.CreateHashedEdgeMap();

      // reverse the shortest path exactly once
      EdgeList el = ConstructEdgePath(source, target, nodesR2);

      IEdgeCursor ecu1 = el.Edges();
      while (ecu1.Ok)
      {
        Edge edge = ecu1.Edge;
        graph.ReverseEdge(edge);
        // A mark of 1 means the edge was reversed. The second path sets it to 2 when it runs over
        // the reversed edge.
        nodesJDirected.SetInt(edge, 1);
        ecu1.Next();
      }
            
      INodeMap pred3 = Maps.CreateHashedNodeMap();
      INodeMap nodesR3 = Maps.CreateHashedNodeMap();
      // Here the fifth argument receives predecessors and the sixth receives distances, the
      // opposite of the first call.
      SingleSource(graph, source, true, nodesEdgeMap, nodesR3, pred3);

      // result shortest path pair
      EdgeList[] result = null;

      if(pred3.Get(target) != null)
      {
        IEdgeCursor ecu2 = ConstructEdgePath(source, target, pred3).Edges();
        while (ecu2.Ok)
        {
          Edge edge = ecu2.Edge;
          if (nodesJDirected.GetInt(edge) == 1)
            nodesJDirected.SetInt(edge, 2);
          ecu2.Next();
        }
        result = new EdgeList[] {
          Build(graph, source, target, pred3, nodesR2, nodesJDirected, nodesD2),
          Build(graph, source, target, nodesR2, pred3, nodesJDirected, nodesD2)
        };
      }
            
      // restore graph, reverse edges
      hg2.UnhideAll();

      // process edges that have been reversed
      IEdgeCursor ecu3 = graph.GetEdgeCursor();
      while(ecu3.Ok)
      {
        Edge edge = ecu3.Edge;
        if(nodesJDirected.GetInt(edge) !=0)
          graph.ReverseEdge(edge);
        ecu3.Next();
      }
            
      IEdgeCursor ecu = result0.Edges();
      while(ecu.Ok)
      {
        graph.RemoveEdge(ecu.Edge);
        ecu.Next();
      }
      return result;

    }

    private static EdgeList Build(Graph graph, Node source, Node target, INodeMap pred, INodeMap otherPred, IDataProvider reversedMarks, IDataProvider originalEdges)
    {
      EdgeList result = new EdgeList();
      Edge ct = (Edge)pred.Get(target);
      result.Push(Visible(ct, originalEdges));
      Node c = ct.Opposite(target);
      while (c != source)
      {
        ct = (Edge)pred.Get(c);
        // A mark of 2 means the current tree crossed an edge that the other path uses in the
        // opposite direction. The swap continues on the other tree from this node.
        if (reversedMarks.GetInt(ct) == 2)
        {
          INodeMap swap = pred;
          pred = otherPred;
          otherPred = swap;
          ct = (Edge)pred.Get(c);
        }
        result.Push(Visible(ct, originalEdges));
        c = ct.Opposite(c);
      }
      return result;
    }

    /// <summary>
    /// A twin edge created for undirected search is mapped back to the edge it copies. Any other
    /// edge is returned unchanged.
    /// </summary>
    private static Edge Visible(Edge logEdge, IDataProvider originalEdges)
    {
      if (originalEdges != null)
      {
        Edge phyEdge = (Edge)originalEdges.Get(logEdge);
        if (phyEdge != null)
          return phyEdge;
      }
      return logEdge;
    }
  }
}
