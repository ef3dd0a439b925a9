namespace A
{
  using System;
  using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

  /// <summary>
  /// Utility class that holds static graph search and shortest path algorithms.
  /// </summary>
  /// <remarks>
  /// <list type="bullet">
  /// <item>breadth-first search</item>
  /// <item>single-source, bidirectional and all-pairs shortest paths</item>
  /// <item>shortest path edges between two nodes</item>
  /// <item>pairs of edge-disjoint shortest paths</item>
  /// <item>path extraction from predecessor information</item>
  /// </list>
  /// </remarks>
  public class GSE {
    private GSE() {
    }

    /// <summary>
    /// Performs a breadth-first search in the graph starting at node <c>root</c>.
    /// </summary>
    /// <param name="graph">the graph to search</param>
    /// <param name="root">the starting node to search from</param>
    /// <param name="directed">determines if directed or undirected search is performed:
    /// <c>true</c>: search explores only outgoing edges of the current node;
    /// <c>false</c>: search uses both incoming and outgoing edges of the current node.</param>
    /// <param name="dist">non-null array; after the search completes <c>dist[i]</c> holds
    /// the level of node <em>i</em> in the BFS tree, i.e., the minimum number
    /// of edges required to reach node <em>i</em> starting at node <c>root</c>.
    /// </param>
    public static void S(Graph graph, KSE root, bool directed, double[] dist) {
      S(graph, root, directed, dist, new ABE[graph.XE]);
    }

    /// <summary>
    /// Performs a breadth-first search in the graph starting at node <c>root</c>.
    /// </summary>
    /// <param name="graph">the graph to search</param>
    /// <param name="root">the starting node to search from</param>
    /// <param name="directed">determines if directed or undirected search is performed:
    /// <c>true</c>: search explores only outgoing edges of the current node;
    /// <c>false</c>: search uses both incoming and outgoing edges of the current node.</param>
    /// <param name="dist">non-null array; after the search completes <c>dist[i]</c> holds
    /// the level of node <em>i</em> in the BFS tree.</param>
    /// <param name="pred">non-null array; after the search completes <c>pred[i]</c> holds
    /// the edge that has been used to discover node <em>i</em>.</param>
    /// <remarks>The search stops when all reachable nodes have been explored.</remarks>
    public static void S(Graph graph, KSE root, bool directed, double[] dist, ABE[] pred) {
      int n = graph.XE;
      // Each node is enqueued at most once because it is only added when its predecessor is still
      // null. A capacity of n + 1 therefore always suffices.
      JCS fifo = new JCS(n + 1);

      for (int i = 0; i < n; i++) {
        pred[i] = null;
        dist[i] = double.PositiveInfinity;
      }
      dist[root.U] = 0;
      // During the search, a null predecessor means the node has not been discovered yet. The
      // graph-level sentinel marks the root as discovered, so edges leading back to it are not
      // followed again.
      pred[root.U] = graph.RS;

      fifo.P(root);
      while (!fifo.P()) {
        KSE node = (KSE) fifo.R();
        // All neighbours found from this node lie one level below it. BFS dequeues nodes in
        // nondecreasing level order, so the first discovery of a node already gives its minimum
        // edge count.
        double d = dist[node.U] + 1;
        for (ABE e = node.AE; e != null; e = e.SE) {
          int j = e.G.U;
          // Only the first discovery is kept. Later edges to an already reached node cannot give a
          // smaller level.
          if (pred[j] == null) {
            pred[j] = e;
            dist[j] = d;
            fifo.P(e.G);
          }
        }
        if (!directed) {
          for (ABE e = node.IE; e != null; e = e.CE) {
            int j = e.O.U;
            if (pred[j] == null) {
              pred[j] = e;
              dist[j] = d;
              fifo.P(e.O);
            }
          }
        }
      }
      // Clearing the root's entry last keeps the rule that a null entry means unreached for every
      // node except the root. While the search runs, the root's slot holds a non-null sentinel so
      // that no edge back into the root can rediscover it.
      pred[root.U] = null;
    }

    /// <summary>
    /// Performs a breadth-first search in the graph starting at node <c>root</c>.
    /// </summary>
    /// <param name="graph">the graph to be traversed</param>
    /// <param name="root">the starting node to search from</param>
    /// <param name="directed">determines if directed or undirected search is performed</param>
    /// <param name="distMap">mapper receiving for each node its level in the BFS tree</param>
    /// <param name="predMap">mapper receiving for each node the edge that has been used to
    /// discover it</param>
    public static void S(Graph graph, KSE root, bool directed, IEE distMap, IEE predMap) {
      double[] distance = CreateDistanceArray(graph);
      ABE[] pred = CreatePredecessorArray(graph);
      S(graph, root, directed, distance, pred);
      StoreDistances(graph, distance, distMap);
      StorePredecessors(graph, pred, predMap);
    }

    /// <summary>
    /// Computes the shortest paths from a given node to all other nodes of an acyclic graph.
    /// </summary>
    /// <param name="graph">the graph model</param>
    /// <param name="source">the starting node to search from</param>
    /// <param name="cost">an array containing for each edge the cost of transiting the edge</param>
    /// <param name="dist">receives for each node the length of the shortest path from <c>source</c></param>
    /// <returns><c>false</c> if the graph contains a cycle, <c>true</c> otherwise</returns>
    public static bool P(Graph graph, KSE source, double[] cost, double[] dist) {
      return P(graph, source, cost, dist, new ABE[graph.XE]);
    }

    /// <summary>
    /// Computes the shortest paths from a given node to all other nodes of an acyclic graph.
    /// </summary>
    /// <param name="graph">graph to be traversed</param>
    /// <param name="source">the starting node to search from</param>
    /// <param name="cost">an array containing for each edge the cost of transiting the edge</param>
    /// <param name="dist">receives for each node the length of the shortest path from <c>source</c></param>
    /// <param name="pred">receives for each node the predecessor edge in the shortest path</param>
    /// <returns><c>false</c> if the graph contains a cycle, <c>true</c> otherwise</returns>
    /// <remarks>The nodes are processed in topological order, so the time complexity
    /// is O(N + E), where N is the number of nodes and E the number of edges.</remarks>
    public static bool P(Graph graph, KSE source, double[] cost, double[] dist, ABE[] pred) {
      int n = graph.XE;
      int[] topOrder = new int[n];
      // The topological sort fails on a cycle. In that case dist and pred are left untouched, and
      // the caller must not read them.
      if (!ISE.S(graph, topOrder)) {
        return false;
      }
      KSE[] nodes = new KSE[n];
      for (REE nc = graph.IS(); nc.O; nc.G()) {
        KSE v = nc.RE;
        // The topological ranks are a permutation of 0..n-1, so this inverts the rank array into
        // the processing order.
        nodes[topOrder[v.U]] = v;
      }
      for (int i = 0; i < n; i++) {
        dist[i] = double.PositiveInfinity;
        pred[i] = null;
      }
      dist[source.U] = 0;
      // On a graph with no edges, no edge loop ever reads the predecessor array, so the source can
      // stay null. Otherwise the sentinel marks the source as reached so that its outgoing edges
      // get relaxed. The source's entry is reset to null when the method finishes.
      pred[source.U] = graph.ES == 0 ? null : graph.RS;

      for (int i = 0; i < n; i++) {
        KSE v = nodes[i];
        int k = v.U;
        // A null predecessor here means the node is unreachable from the source, or it comes
        // before the source in topological order. Skipping it keeps infinite distances from
        // spreading.
        if (pred[k] == null) {
          continue;
        }
        double d = dist[k];
        for (ABE e = v.AE; e != null; e = e.SE) {
          int l = e.G.U;
          double q = d + cost[e.U];
          // The first edge to reach a node is always taken, even when its distance is infinite or
          // NaN. After that, only a strictly shorter path replaces it, so ties keep the earlier
          // edge.
          if (pred[l] != null && q >= dist[l]) continue;
          pred[l] = e;
          dist[l] = q;
        }
      }
      pred[source.U] = null;
      return true;
    }

    /// <summary>
    /// Computes the shortest paths from a given node to all other nodes of an acyclic graph.
    /// </summary>
    /// <param name="graph">graph to be traversed</param>
    /// <param name="source">the starting node to search from</param>
    /// <param name="cost">mapper providing for each edge the cost of transiting the edge</param>
    /// <param name="distMap">receives for each node the length of the shortest path</param>
    /// <param name="predMap">receives for each node the predecessor edge in the shortest path</param>
    /// <returns><c>false</c> if the graph contains a cycle, <c>true</c> otherwise</returns>
    public static bool P(Graph graph, KSE source, OBE cost, IEE distMap, IEE predMap) {
      double[] costs = GetEdgeCosts(graph, cost);
      double[] dist = CreateDistanceArray(graph);
      ABE[] pred = CreatePredecessorArray(graph);

      bool b = P(graph, source, costs, dist, pred);
      StoreDistances(graph, dist, distMap);
      StorePredecessors(graph, pred, predMap);
      return b;
    }

    /// <summary>
    /// Computes the shortest paths from a given node to all other nodes (Dijkstra's algorithm).
    /// </summary>
    /// <param name="graph">graph to be traversed</param>
    /// <param name="source">the starting node to search from</param>
    /// <param name="directed">determines if directed or undirected search is performed</param>
    /// <param name="cost">non-negative cost for each edge</param>
    /// <param name="dist">receives for each node the length of the shortest path from <c>source</c></param>
    public static void L(Graph graph, KSE source, bool directed, double[] cost, double[] dist) {
      L(graph, source, directed, cost, dist, new ABE[graph.XE]);
    }

    /// <summary>
    /// Computes the shortest paths from a given node to all other nodes (Dijkstra's algorithm).
    /// </summary>
    /// <param name="graph">graph to be traversed</param>
    /// <param name="source">the starting node to search from</param>
    /// <param name="directed">determines if directed or undirected search is performed:
    /// <c>true</c>: search explores only outgoing edges of the current node;
    /// <c>false</c>: search uses both incoming and outgoing edges of the current node.</param>
    /// <param name="cost">non-negative cost for each edge</param>
    /// <param name="dist">receives for each node the length of the shortest path from <c>source</c></param>
    /// <param name="pred">receives for each node the predecessor edge in the shortest path</param>
    public static void L(Graph graph, KSE source, bool directed, double[] cost, double[] dist, ABE[] pred) {
      AMC dijkstra = new IMC(graph);
      int n = graph.XE;
      for (int i = 0; i < n; i++) {
        pred[i] = null;
        dist[i] = double.PositiveInfinity;
      }

      dist[source.U] = 0;
      dijkstra.K(source, 0.0);
      // Each node is inserted once, when it is first reached, and removed once. This only holds
      // when the costs are non-negative.
      while (!dijkstra.T) {
        KSE node = dijkstra.F();
        int nodeIndex = node.U;
        double nodeCost = dist[nodeIndex];

        for (ABE e = node.AE; e != null; e = e.SE) {
          KSE t = e.G;
          int tIndex = t.U;
          double d = nodeCost + cost[e.U];

          // The source is never assigned a predecessor. Without the source check, a cycle leading
          // back to it would insert it into the queue a second time.
          if (pred[tIndex] == null && t != source) {
            dist[tIndex] = d;
            dijkstra.K(t, d);
            pred[tIndex] = e;
          } else if (d < dist[tIndex]) {
            dist[tIndex] = d;
            dijkstra.I(t, d);
            pred[tIndex] = e;
          }
        }
        if (!directed) {
          for (ABE e = node.IE; e != null; e = e.CE) {
            KSE t = e.O;
            int tIndex = t.U;
            double d = nodeCost + cost[e.U];

            if (pred[tIndex] == null && t != source) {
              dist[tIndex] = d;
              dijkstra.K(t, d);
              pred[tIndex] = e;
            } else if (d < dist[tIndex]) {
              dist[tIndex] = d;
              dijkstra.I(t, d);
              pred[tIndex] = e;
            }
          }
        }
      }
    }

    /// <summary>
    /// Computes the shortest paths from a given node to all other nodes (Dijkstra's algorithm).
    /// </summary>
    /// <param name="graph">graph to be traversed</param>
    /// <param name="source">the starting node to search from</param>
    /// <param name="directed">determines if directed or undirected search is performed</param>
    /// <param name="cost">mapper providing the non-negative cost of each edge</param>
    /// <param name="distMap">receives for each node the distance from the source node</param>
    /// <param name="predMap">receives for each node the predecessor edge in the shortest path</param>
    public static void L(Graph graph, KSE source, bool directed, OBE cost, IEE distMap, IEE predMap) {
      double[] costs = GetEdgeCosts(graph, cost);
      double[] distance = CreateDistanceArray(graph);
      ABE[] pred = CreatePredecessorArray(graph);

      L(graph, source, directed, costs, distance, pred);
      StoreDistances(graph, distance, distMap);
      StorePredecessors(graph, pred, predMap);
    }

    /// <summary>
    /// Bidirectional version of Dijkstra's shortest path algorithm between two nodes.
    /// </summary>
    /// <param name="graph">graph to be traversed</param>
    /// <param name="source">the start node</param>
    /// <param name="target">the end node</param>
    /// <param name="directed">determines if directed or undirected search is performed</param>
    /// <param name="cost">non-negative cost for each edge</param>
    /// <param name="pred">receives the predecessor edges of the nodes on the path</param>
    /// <returns>the length of the shortest path, or positive infinity if there is none</returns>
    public static double T(Graph graph, KSE source, KSE target, bool directed, double[] cost, ABE[] pred) {
      return BidirectionalShortestPath(graph, source, target, directed, cost, pred);
    }

    /// <summary>
    /// Returns the edges of a shortest path between two nodes, or an empty list if there is none.
    /// </summary>
    public static UBE T(Graph graph, KSE source, KSE target, bool directed, double[] cost) {
      ABE[] predecessors = new ABE[graph.XE];
      // An infinite result means no path exists. Following the predecessors in that case could
      // walk into stale data, so an empty list is returned instead.
      if (T(graph, source, target, directed, cost, predecessors) != double.PositiveInfinity) {
        return J(source, target, predecessors);
      }
      return new UBE();
    }

    /// <summary>
    /// Returns the edges of a shortest path between two nodes, or an empty list if there is none.
    /// </summary>
    public static UBE T(Graph graph, KSE source, KSE target, bool directed, OBE cost) {
      double[] edgeLengths = GetEdgeCosts(graph, cost);

      return T(graph, source, target, directed, edgeLengths);
    }

    /// <summary>
    /// Computes the length of a shortest path between two nodes and stores its predecessor edges.
    /// </summary>
    public static double T(Graph graph, KSE source, KSE target, bool directed, OBE cost, IEE predMap) {
      double[] edgeLengths = GetEdgeCosts(graph, cost);
      ABE[] predecessors = CreatePredecessorArray(graph);

      double result = BidirectionalShortestPath(graph, source, target, directed, edgeLengths, predecessors);
      StorePredecessors(graph, predecessors, predMap);
      return result;
    }

    private static double BidirectionalShortestPath(Graph graph, KSE source, KSE target, bool directed, double[] cost, ABE[] pred) {
      // start and end nodes
      KSE[] ends = new KSE[2];
      ends[0] = source;
      ends[1] = target;

      // distance from both ends to the current nodes
      double[][] distances = (double[][]) MAC.S(typeof(double), 2, graph.XE);
      // predecessor edges of both search trees
      ABE[][] preds = (ABE[][]) MAC.S(typeof(ABE), 2, graph.XE);

      // queues holding the currently open nodes
      AMC[] openNodes = new AMC[2];
      openNodes[0] = new IMC(graph);
      openNodes[1] = new IMC(graph);

      // start at both source and target node
      openNodes[0].K(ends[0], 0.0);
      openNodes[1].K(ends[1], 0.0);

      // no connection found yet unless source is equal to target
      bool noConnection = source != target;
      // The value of best only counts once noConnection is false. While noConnection is true, the
      // first meeting sum always replaces best. When source equals target, best starts at 0 and is
      // already valid.
      double best = 0.0;

      while (!openNodes[0].T || !openNodes[1].T) {
        for (int side = 0; side < 2; ++side) {
          if (openNodes[side].T) {
            continue;
          }

          KSE min = openNodes[side].F();
          int minIndex = min.U;

          // The searches can stop when the node taken from the queue has been reached by the other
          // side, has already been removed from the other side's queue, and the sum of its two
          // distances equals the best meeting sum seen so far. At that point no shorter connection
          // can still be found.
          if ((min == ends[1 - side] || preds[1 - side][minIndex] != null)
              && !openNodes[1 - side].R(min)
              && distances[0][minIndex] + distances[1][minIndex] == best) {
            // both searches meet on a shortest path, collect its edges
            KSE v = min;
            int vIndex = v.U;
            // The forward half is copied from the source tree. This walks from the meeting point
            // back to the source, writing each edge on the way.
            while (v != source) {
              pred[vIndex] = preds[0][vIndex];
              v = pred[vIndex].W(v);
              vIndex = v.U;
            }
            v = min;
            vIndex = v.U;
            ABE back;
            // The backward half stores each edge under its far endpoint. For example, with meeting
            // node m and edge (m, x) in the target tree, pred[x] becomes that edge. Following pred
            // from the target therefore leads back through m to the source.
            while ((back = preds[1][vIndex]) != null) {
              v = back.W(v);
              vIndex = v.U;
              pred[vIndex] = back;
            }
            return best;
          }

          // the forward search follows outgoing edges, the backward search incoming edges
          bool incoming = false;
          ABE edge;
          // In directed mode, the backward search walks incoming edges so that it traces paths
          // toward the target. In undirected mode, both sides scan outgoing edges first and then
          // incoming edges.
          if (directed) {
            if (side == 0) {
              edge = min.AE;
            } else {
              edge = min.IE;
              incoming = true;
            }
          } else {
            edge = min.AE;
            // A node with no outgoing edges would otherwise never reach the switch near the loop's
            // end, so its incoming edges are started here.
            if (edge == null) {
              edge = min.IE;
              incoming = true;
            }
          }

          while (edge != null) {
            KSE t = edge.W(min);
            int tIndex = t.U;
            double d = distances[side][minIndex] + cost[edge.U];
            bool improved = false;
            // A first visit has a null predecessor. The side's own start node is excluded so it
            // never gets a predecessor edge.
            if (preds[side][tIndex] == null && t != ends[side]) {
              distances[side][tIndex] = d;
              openNodes[side].K(t, d);
              improved = true;
            } else if (d < distances[side][tIndex]) {
              openNodes[side].I(t, d);
              distances[side][tIndex] = d;
              improved = true;
            }
            if (improved) {
              preds[side][tIndex] = edge;
              // best = min(dist0(v) + dist1(v)) for all nodes v reached from both sides
              if (t == ends[1 - side] || preds[1 - side][tIndex] != null) {
                double sum = distances[0][tIndex] + distances[1][tIndex];
                if (noConnection || sum < best) {
                  noConnection = false;
                  best = sum;
                }
              }
            }

            // After the last outgoing edge in undirected mode, scanning switches to the incoming
            // edges. The incoming flag then makes sure the switch happens only once.
            edge = incoming ? edge.CE : edge.SE;
            if (edge == null && !directed && !incoming) {
              edge = min.IE;
              incoming = true;
            }
          }
        }
      }
      // No connection was found, so the target's entry is cleared to keep any path extraction from
      // starting.
      pred[target.U] = null;
      return double.PositiveInfinity;
    }

    /// <summary>
    /// Computes the shortest paths from a given node to all other nodes, allowing
    /// negative edge costs.
    /// </summary>
    /// <param name="graph">the graph to be traversed</param>
    /// <param name="source">the starting node to search from</param>
    /// <param name="directed">determines if directed or undirected search is performed</param>
    /// <param name="cost">cost for each edge</param>
    /// <param name="dist">receives for each node the length of the shortest path from <c>source</c></param>
    /// <returns><c>true</c> if no negative cycle was found, <c>false</c> otherwise</returns>
    public static bool K(Graph graph, KSE source, bool directed, double[] cost, double[] dist) {
      return K(graph, source, directed, cost, dist, new ABE[graph.XE]);
    }

    /// <summary>
    /// Computes the shortest paths from a given node to all other nodes, allowing
    /// negative edge costs (label-correcting algorithm).
    /// </summary>
    /// <param name="graph">the graph to be traversed</param>
    /// <param name="source">the starting node to search from</param>
    /// <param name="directed">determines if directed or undirected search is performed:
    /// <c>true</c>: search explores only outgoing edges of the current node;
    /// <c>false</c>: search uses both incoming and outgoing edges of the current node.</param>
    /// <param name="cost">cost for each edge</param>
    /// <param name="dist">receives for each node the length of the shortest path from <c>source</c></param>
    /// <param name="pred">receives for each node the predecessor edge in the shortest path</param>
    /// <returns><c>true</c> if no negative cycle was found, <c>false</c> otherwise</returns>
    /// <remarks>The nodes are relaxed in at most N phases, where N is the number of nodes,
    /// so the time complexity is O(NE), where E is the number of edges.</remarks>
    public static bool K(Graph graph, KSE source, bool directed, double[] cost, double[] dist, ABE[] pred) {
      int count = graph.XE;
      int phase = 0;
      JCS fifo = new JCS(count + 1);
      bool[] queued = new bool[count];

      for (int i = 0; i < count; i++) {
        pred[i] = null;
        dist[i] = double.PositiveInfinity;
      }
      dist[source.U] = 0;
      fifo.P(source);
      queued[source.U] = true;
      // A null entry marks the end of a phase. Phase p ends once every improvement that uses p
      // edges has been processed.
      fifo.P(null);

      // Without a negative cycle, the distances settle within N phases. If the queue is still not
      // empty after N phases, a negative cycle can be reached from the source.
      while (phase < count) {
        KSE node = (KSE) fifo.R();
        if (node == null) {
          // end of a phase
          phase++;
          // An empty queue at a phase boundary means no label changed, so the distances are final.
          if (fifo.P()) {
            return true;
          }
          fifo.P(null);
          continue;
        }

        int nodeIndex = node.U;
        // The flag is cleared before relaxing, so a node that improves again while it is being
        // processed is queued again.
        queued[nodeIndex] = false;
        double nodeDist = dist[nodeIndex];
        for (ABE e = node.AE; e != null; e = e.SE) {
          KSE t = e.G;
          int tIndex = t.U;
          double d = nodeDist + cost[e.U];
          // The first edge reaching a node is taken whatever its value. The source is never given
          // a predecessor unless a shorter path back to it exists, which only happens on a
          // negative cycle.
          if ((pred[tIndex] == null && t != source) || d < dist[tIndex]) {
            dist[tIndex] = d;
            pred[tIndex] = e;
            if (!queued[tIndex]) {
              fifo.P(t);
              queued[tIndex] = true;
            }
          }
        }
        if (!directed) {
          for (ABE e = node.IE; e != null; e = e.CE) {
            KSE t = e.O;
            int tIndex = t.U;
            double d = nodeDist + cost[e.U];
            if ((pred[tIndex] == null && t != source) || d < dist[tIndex]) {
              dist[tIndex] = d;
              pred[tIndex] = e;
              if (!queued[tIndex]) {
                fifo.P(t);
                queued[tIndex] = true;
              }
            }
          }
        }
      }

      // a negative cycle exists
      if (pred[source.U] != null) {
        return false;
      }

      bool[] marked = new bool[graph.XE];
      bool[] nonTreeEdges = new bool[graph.ES];
      for (YBE ec = graph.ZS(); ec.O; ec.G()) {
        ABE e = ec.PE;
        // Non-tree edges are those that are not the recorded predecessor of their head. In
        // undirected mode, they also must not be the predecessor of their tail.
        if (e != pred[e.G.U]) {
          nonTreeEdges[e.U] = true;
        }
      }
      if (!directed) {
        for (YBE ec = graph.ZS(); ec.O; ec.G()) {
          ABE e = ec.PE;
          if (e == pred[e.O.U]) {
            nonTreeEdges[e.U] = false;
          }
        }
      }
      PEE.Z(graph, source, directed, nonTreeEdges, marked);

      bool[] visited = new bool[graph.XE];
      for (REE nc = graph.IS(); nc.O; nc.G()) {
        KSE v = nc.RE;
        int vIndex = v.U;
        // Nodes still queued after the last phase lie on or after a negative cycle. Traversal
        // starts from them so the predecessor edges of affected nodes can be overwritten.
        if (queued[vIndex] && !visited[vIndex]) {
          MarkReachable(graph, v, directed, marked, visited, pred);
        }
      }
      return false;
    }

    /// <summary>
    /// Computes the shortest paths from a given node to all other nodes, allowing
    /// negative edge costs.
    /// </summary>
    /// <param name="graph">the graph to be traversed</param>
    /// <param name="source">the starting node to search from</param>
    /// <param name="directed">determines if directed or undirected search is performed</param>
    /// <param name="cost">mapper providing the cost of each edge</param>
    /// <param name="distMap">receives for each node the distance from the source node</param>
    /// <param name="predMap">receives for each node the predecessor edge in the shortest path</param>
    /// <returns><c>true</c> if no negative cycle was found, <c>false</c> otherwise</returns>
    public static bool K(Graph graph, KSE source, bool directed, OBE cost, IEE distMap, IEE predMap) {
      double[] costs = GetEdgeCosts(graph, cost);
      double[] dist = CreateDistanceArray(graph);
      ABE[] pred = CreatePredecessorArray(graph);

      bool b = K(graph, source, directed, costs, dist, pred);
      StoreDistances(graph, dist, distMap);
      StorePredecessors(graph, pred, predMap);
      return b;
    }

    /// <summary>
    /// Depth-first traversal used after a negative cycle was found; sets the predecessor
    /// edge of each newly reached marked node.
    /// </summary>
    private static void MarkReachable(Graph graph, KSE node, bool directed, bool[] marked, bool[] visited, ABE[] pred) {
      visited[node.U] = true;
      for (ABE e = node.AE; e != null; e = e.SE) {
        KSE t = e.G;
        int tindex = t.U;
        // Visited nodes are skipped, so each node's predecessor is set by the first traversal that
        // reaches it.
        if (visited[tindex]) {
          continue;
        }
        if (marked[tindex]) {
          pred[tindex] = e;
        }
        MarkReachable(graph, t, directed, marked, visited, pred);
      }
      if (!directed) {
        for (ABE e = node.IE; e != null; e = e.CE) {
          KSE t = e.O;
          int tindex = t.U;
          if (visited[tindex]) {
            continue;
          }
          if (marked[tindex]) {
            pred[tindex] = e;
          }
          MarkReachable(graph, t, directed, marked, visited, pred);
        }
      }
    }

    /// <summary>
    /// Computes the shortest paths from a given node to all other nodes and chooses
    /// a suitable algorithm.
    /// </summary>
    /// <param name="graph">graph to be traversed</param>
    /// <param name="source">the starting node to search from</param>
    /// <param name="directed">determines if directed or undirected search is performed</param>
    /// <param name="cost">cost for each edge</param>
    /// <param name="dist">receives for each node the length of the shortest path from <c>source</c></param>
    /// <returns>true if a shortest path can be established, i.e. no negative cycles could
    /// be found, false otherwise</returns>
    public static bool F(Graph graph, KSE source, bool directed, double[] cost, double[] dist) {
      return F(graph, source, directed, cost, dist, new ABE[graph.XE]);
    }

    /// <summary>
    /// Computes the shortest paths from a given node to all other nodes and chooses
    /// a suitable algorithm.
    /// </summary>
    /// <param name="graph">graph to be traversed</param>
    /// <param name="source">the starting node to search from</param>
    /// <param name="directed">determines if directed or undirected search is performed</param>
    /// <param name="cost">cost for each edge</param>
    /// <param name="dist">receives for each node the length of the shortest path from <c>source</c></param>
    /// <param name="pred">receives for each node the predecessor edge in the shortest path</param>
    /// <returns>true if a shortest path can be established, i.e. no negative cycles could
    /// be found, false otherwise</returns>
    /// <remarks>For directed acyclic graphs the topological algorithm is used, for
    /// non-negative costs Dijkstra's algorithm, otherwise the label-correcting algorithm.</remarks>
    public static bool F(Graph graph, KSE source, bool directed, double[] cost, double[] dist, ABE[] pred) {
      if (directed) {
        // first try the algorithm for acyclic graphs
        if (P(graph, source, cost, dist, pred)) {
          return true;
        }
      }

      // Even one negative cost makes Dijkstra's algorithm unreliable, so the label-correcting
      // method is needed then.
      bool nonNegative = true;
      for (YBE se = graph.ZS(); se.O; se.G()) {
        if (cost[se.PE.U] < 0.0) {
          nonNegative = false;
          break;
        }
      }
      if (nonNegative) {
        L(graph, source, directed, cost, dist, pred);
        return true;
      }

      return K(graph, source, directed, cost, dist, pred);
    }

    /// <summary>
    /// Computes the shortest paths from a given node to all other nodes and chooses
    /// a suitable algorithm.
    /// </summary>
    /// <param name="graph">graph to be traversed</param>
    /// <param name="source">the starting node to search from</param>
    /// <param name="directed">determines if directed or undirected search is performed</param>
    /// <param name="cost">mapper with the cost of each edge</param>
    /// <param name="distMap">receives for each node the distance from the source node</param>
    /// <param name="predMap">receives for each node the predecessor edge in the shortest path</param>
    /// <returns>true if a shortest path can be established, i.e. no negative cycles could
    /// be found, false otherwise</returns>
    public static bool F(Graph graph, KSE source, bool directed, OBE cost, IEE distMap, IEE predMap) {
      double[] costs = GetEdgeCosts(graph, cost);
      double[] dist = CreateDistanceArray(graph);
      ABE[] pred = CreatePredecessorArray(graph);

      bool b = F(graph, source, directed, costs, dist, pred);
      StoreDistances(graph, dist, distMap);
      StorePredecessors(graph, pred, predMap);
      return b;
    }

    /// <summary>
    /// Computes the shortest path distances between all pairs of nodes.
    /// </summary>
    /// <param name="graph">the graph</param>
    /// <param name="directed">determines if directed or undirected search is performed</param>
    /// <param name="cost">cost for each edge, may be negative</param>
    /// <param name="dist">receives in <c>dist[i][j]</c> the distance from node <em>i</em> to node <em>j</em></param>
    /// <returns><c>false</c> if the graph contains a negative cycle, <c>true</c> otherwise</returns>
    /// <remarks>The edge costs are made non-negative by node potentials that are computed
    /// from a temporary node connected to all nodes (Johnson's algorithm).</remarks>
    public static bool V(Graph graph, bool directed, double[] cost, double[][] dist) {
      int edgeCount = graph.ES;
      // A temporary node with zero-cost edges to every other node lets one label-correcting run
      // compute a potential for each node. Every potential is at most 0.
      KSE helper = graph.IE();

      UBE helperEdges = new UBE();
      for (REE nen = graph.IS(); nen.O; nen.G()) {
        KSE v = nen.RE;
        if (v != helper) {
          helperEdges.EE(graph.ZE(helper, v));
        }
      }

      double[] reducedCost = new double[graph.ES];
      double[] potential = new double[graph.XE];
      ABE[] pred = new ABE[graph.XE];
      // Only the original edges are copied. The helper edges keep their default zero cost because
      // they come after the original edge indices.
      Array.Copy(cost, 0, reducedCost, 0, edgeCount);
      bool negativeCycle = !K(graph, helper, directed, reducedCost, potential, pred);

      // The temporary edges and node are removed before the result is checked, so the graph is
      // restored on both return paths.
      while (!helperEdges.G) {
        graph.ME(helperEdges.US());
      }
      graph.QE(helper);
      if (negativeCycle) {
        return false;
      }

      for (YBE ec = graph.ZS(); ec.O; ec.G()) {
        ABE e = ec.PE;
        int ei = e.U;
        // The reduced cost is p(u) + c - p(v), which is non-negative for every edge. For example,
        // with p(u) = -3, c = 2 and p(v) = -5, the reduced cost is -3 + 2 + 5 = 4.
        reducedCost[ei] = potential[e.O.U] + cost[ei] - potential[e.G.U];
      }
      for (REE nen = graph.IS(); nen.O; nen.G()) {
        L(graph, nen.RE, directed, reducedCost, dist[nen.RE.U], pred);
      }

      int rows = Math.Min(graph.XE, dist.Length);
      for (int i = 0; i < rows; i++) {
        double rowPotential = potential[i];
        int columns = Math.Min(graph.XE, potential.Length);
        for (int j = 0; j < columns; j++) {
          // The potentials are undone here: real distance = reduced distance - p(i) + p(j). An
          // infinite reduced distance stays infinite.
          dist[i][j] += potential[j] - rowPotential;
        }
      }
      return true;
    }

    /// <summary>
    /// Marks all edges that lie on a path with the minimum number of edges between
    /// two nodes.
    /// </summary>
    /// <param name="graph">the graph</param>
    /// <param name="source">the start node</param>
    /// <param name="target">the end node</param>
    /// <param name="directed">determines if directed or undirected search is performed</param>
    /// <param name="onPath">mapper; receives <c>true</c> for each edge on such a path</param>
    public static void I(Graph graph, KSE source, KSE target, bool directed, XBE onPath) {
      IEE layerMap = TJC.S(new int[graph.XE]);
      IEE marked = TJC.S(new bool[graph.XE]);

      // Each node's layer is its BFS level from the source. An edge lies on a shortest path
      // exactly when it connects consecutive layers and leads back from the target.
      VSE[] layers = MX.S(graph, new VSE(source), directed, layerMap);
      int targetLayer = layerMap.J(target);

      // Incoming edges of the target that come from the layer just above it are the last edges of
      // minimum paths. Their tails become the frontier for the backward walk.
      for (ABE e = target.IE; e != null; e = e.CE) {
        if (layerMap.J(e.O) + 1 == layerMap.J(e.G)) {
          onPath.U(e, true);
          marked.U(e.O, true);
        }
      }
      if (!directed) {
        for (ABE e = target.AE; e != null; e = e.SE) {
          if (layerMap.J(e.G) + 1 == layerMap.J(e.O)) {
            onPath.U(e, true);
            marked.U(e.G, true);
          }
        }
      }

      // walk the layers back towards the source
      for (int i = targetLayer - 1; i > 0; i--) {
        for (REE it = layers[i].OS(); it.O; it.G()) {
          KSE u = it.RE;
          // Only nodes already known to lie on a minimum path spread the marking further back.
          if (!marked.M(u)) {
            continue;
          }
          for (ABE e = u.IE; e != null; e = e.CE) {
            if (layerMap.J(e.O) + 1 == layerMap.J(e.G)) {
              onPath.U(e, true);
              marked.U(e.O, true);
            }
          }
          if (!directed) {
            for (ABE e = u.AE; e != null; e = e.SE) {
              if (layerMap.J(e.G) + 1 == layerMap.J(e.O)) {
                onPath.U(e, true);
                marked.U(e.G, true);
              }
            }
          }
        }
      }
    }

    public static MBE Z(Graph graph, OBE cost, KSE source, KSE target, int k) { return new YSS().S(graph, cost, source, target, k); }
    public static JU Q(Graph graph, OBE cost, KSE source, KSE target, int k) { return new YSS().P(graph, cost, source, target, k); }

    /// <summary>
    /// Returns an edge cost array in which each edge has the cost 1.
    /// </summary>
    public static double[] M(Graph graph) {
      double[] lengths = new double[graph.ES];
      for (int i = 0; i < graph.ES; ++i) {
        lengths[i] = 1.0d;
      }
      return lengths;
    }

    /// <summary>
    /// Returns the nodes of the path ending at <c>target</c> described by the predecessor edges.
    /// </summary>
    public static VSE D(KSE source, KSE target, ABE[] pred) {
      return D(source, target, TDC.P(pred));
    }

    /// <summary>
    /// Returns the nodes of the path ending at <c>target</c> described by the predecessor edges.
    /// </summary>
    public static VSE D(KSE source, KSE target, OBE pred) {
      VSE list = new VSE();
      ABE e = (ABE) pred.Q(target);
      if (e != null) {
        list.EE(target);
        // The loop stops when an entry is null. The source argument is never checked, so the walk
        // ends only where the predecessor data ends. Because entries are added at the end, the
        // list runs from the target back toward the start.
        while (e != null) {
          target = e.W(target);
          list.EE(target);
          e = (ABE) pred.Q(target);
        }
      }
      return list;
    }

    /// <summary>
    /// Returns the edges of the path ending at <c>target</c> described by the predecessor edges.
    /// </summary>
    public static UBE J(KSE source, KSE target, ABE[] pred) {
      return J(source, target, TDC.P(pred));
    }

    /// <summary>
    /// Returns the edges of the path ending at <c>target</c> described by the predecessor edges.
    /// </summary>
    public static UBE J(KSE source, KSE target, OBE pred) {
      UBE list = new UBE();
      ABE e = (ABE) pred.Q(target);
      // Edges are listed from the target back toward the source. If the target has no predecessor,
      // the result is empty.
      while (e != null) {
        list.EE(e);
        target = e.W(target);
        e = (ABE) pred.Q(target);
      }
      return list;
    }

    private static double[] GetEdgeCosts(Graph graph, OBE cost) {
      double[] data = new double[graph.ES];
      for (YBE op = graph.ZS(); op.O; op.G()) {
        ABE e = op.PE;
        data[e.U] = cost.D(e);
      }
      return data;
    }

    private static double[] GetNodeValues(Graph graph, OBE values) {
      double[] data = new double[graph.XE];
      for (REE op = graph.IS(); op.O; op.G()) {
        KSE n = op.RE;
        data[n.U] = values.D(n);
      }
      return data;
    }

    private static double[] CreateDistanceArray(Graph graph) {
      return new double[graph.XE];
    }

    private static ABE[] CreatePredecessorArray(Graph graph) {
      return new ABE[graph.XE];
    }

    private static void StoreDistances(Graph graph, double[] dist, IEE distMap) {
      for (REE op = graph.IS(); op.O; op.G()) {
        KSE n = op.RE;
        distMap.O(n, dist[n.U]);
      }
    }

    private static void StorePredecessors(Graph graph, ABE[] pred, IEE predMap) {
      for (REE op = graph.IS(); op.O; op.G()) {
        KSE n = op.RE;
        predMap.H(n, pred[n.U]);
      }
    }

    /// <summary>
    /// Collects the nodes and edges reached by a breadth-first search from <c>source</c>
    /// up to a maximum depth.
    /// </summary>
    /// <param name="graph">the graph</param>
    /// <param name="source">the start node</param>
    /// <param name="targets">optional mapper; if given, only the nodes and edges on
    /// shortest paths from <c>source</c> to the nodes marked <c>true</c> are collected</param>
    /// <param name="directed">determines if directed or undirected search is performed</param>
    /// <param name="maxDepth">the maximum search depth</param>
    /// <param name="edges">optional list receiving the collected edges</param>
    /// <param name="nodes">optional list receiving the collected nodes</param>
    public static void I(Graph graph, KSE source, OBE targets, bool directed, int maxDepth, UBE edges, VSE nodes) {
      // no source - nothing to collect
      if (source == null) return;
      // A depth of 1 or more is needed because the source itself counts as depth 1.
      if (maxDepth < 1) return;
      if (edges == null && nodes == null) return;

      if (nodes != null) nodes.Clear();
      if (edges != null) edges.Clear();
      VSE reached = nodes != null ? nodes : new VSE();

      // depth of each node, 0 for unvisited nodes
      IEE depth = TJC.S(new int[graph.XE]);

      // perform breadth-first search, a marker separates the layers
      JCS fifo = new JCS(graph.XE + 1);
      object marker = new object();
      fifo.S(source);
      fifo.S(marker);
      // Depth 0 is reserved to mean unvisited, so reached nodes are stored as their BFS level plus
      // one.
      depth.G(source, 1);
      reached.M(source);

      int currentDepth = 2;
      // Only the marker left in the queue means no nodes remain to expand.
      while (fifo.K() > 1) {
        // When the marker is dequeued, it is put back at the end to separate the next layer. The
        // search stops when the next layer would go deeper than maxDepth.
        if (fifo.S() == marker) {
          fifo.S(fifo.T());
          if (currentDepth > maxDepth) {
            break;
          }
          currentDepth++;
          continue;
        }

        KSE u = (KSE) fifo.T();
        for (ABE e = u.AE; e != null; e = e.SE) {
          KSE t = e.G;
          int d = depth.J(t);
          if (d == 0) {
            fifo.S(t);
            depth.G(t, currentDepth);
            if (edges != null) edges.M(e);
            reached.M(t);
          } else if (d == currentDepth && edges != null) {
            edges.M(e);
          }
        }
        if (!directed) {
          for (ABE e = u.IE; e != null; e = e.CE) {
            KSE t = e.O;
            int d = depth.J(t);
            if (d == 0) {
              fifo.S(t);
              depth.G(t, currentDepth);
              if (edges != null) edges.M(e);
              reached.M(t);
            } else if (d == currentDepth && edges != null) {
              edges.M(e);
            }
          }
        }
      }

      if (targets == null) {
        return;
      }

      // walk back from the marked targets towards the source, visited nodes get negative depths
      fifo.F();
      for (REE it = reached.OS(); it.O; it.G()) {
        KSE v = it.RE;
        if (targets.M(v)) {
          // Negating a node's depth marks it as on a kept path while still keeping its level, so
          // it is queued only once.
          depth.G(v, -depth.J(v));
          fifo.S(v);
        }
      }
      if (nodes != null) nodes.Clear();
      if (edges != null) edges.Clear();

      while (!fifo.P()) {
        KSE u = (KSE) fifo.T();
        int uDepth = -depth.J(u);
        if (nodes != null) nodes.M(u);

        for (ABE e = u.IE; e != null; e = e.CE) {
          KSE s = e.O;
          int d = depth.J(s);
          if (d < 0) {
            // A predecessor that is already kept still contributes its edge when it lies exactly
            // one layer above, but it is not queued again.
            if (-d + 1 == uDepth && edges != null) edges.M(e);
          } else if (d > 0 && d + 1 == uDepth) {
            if (edges != null) edges.M(e);
            fifo.S(s);
            depth.G(s, -d);
          }
        }
        if (!directed) {
          for (ABE e = u.AE; e != null; e = e.SE) {
            KSE s = e.G;
            int d = depth.J(s);
            if (d < 0) {
              if (-d + 1 == uDepth && edges != null) edges.M(e);
            } else if (d > 0 && d + 1 == uDepth) {
              if (edges != null) edges.M(e);
              fifo.S(s);
              depth.G(s, -d);
            }
          }
        }
      }
    }

    /// <summary>
    /// Computes two edge-disjoint paths between two nodes with minimum total cost.
    /// </summary>
    /// <param name="graph">the graph</param>
    /// <param name="source">the start node</param>
    /// <param name="target">the end node</param>
    /// <param name="directed">determines if the edges are treated as directed</param>
    /// <param name="cost">mapper providing the non-negative cost of each edge</param>
    /// <returns>the two paths, or <c>null</c> if the target is not reachable</returns>
    public static UBE[] U(Graph graph, KSE source, KSE target, bool directed, OBE cost) {
      // work on a copy of the graph
      TBS g2 = new TBS(graph);
      XBE edgeLengths = TJC.R();
      // Costs are copied onto the duplicate's edges, so the original graph is never modified.
      g2.P((JU) g2.ZS(), cost, (WBE) edgeLengths);
      UBE[] result = FindEdgeDisjointPaths(g2, g2.P(source), g2.P(target), directed, edgeLengths);
      if (result != null) {
        UBE[] result2 = new UBE[2];
        // The paths are translated back to the caller's edges, which lets the duplicate graph be
        // discarded.
        result2[0] = g2.S(result[0]);
        result2[1] = g2.S(result[1]);
        result = result2;
      }
      return result;
    }

    private static UBE[] FindEdgeDisjointPaths(Graph graph, KSE source, KSE target, bool directed, OBE cost) {
      UBE addedEdges = new UBE();
      XBE reducedCost = TJC.R();
      XBE originalEdges = null;

      if (!directed) {
        // add a reverse copy of each edge
        originalEdges = TJC.R();
        // The count is taken before adding edges, because new reverse edges are appended to the
        // same edge sequence being walked.
        int count = graph.SS;
        YBE ec = graph.ZS();
        while (count > 0) {
          ABE e = ec.PE;
          reducedCost.O(e, cost.D(e));
          // In undirected mode, each edge gets a reverse copy with the same cost. The copy maps
          // back to its original edge, so results name the caller's edges.
          ABE reverse = graph.ZE(e.G, e.O);
          originalEdges.H(reverse, e);
          addedEdges.M(reverse);
          reducedCost.O(reverse, cost.D(e));
          ec.G();
          count--;
        }
        cost = reducedCost;
        reducedCost = TJC.R();
      }

      // first shortest path
      IEE dist = TJC.L();
      IEE pred = TJC.L();
      F(graph, source, true, cost, dist, pred);
      if (pred.Q(target) == null) {
        // The added reverse edges must be removed on every exit.
        for (YBE ec = addedEdges.DS(); ec.O; ec.G()) {
          graph.ME(ec.PE);
        }
        return null;
      }

      // reduced costs; edges into the source are hidden
      KDC hider = new KDC(graph);
      for (YBE ec = graph.ZS(); ec.O; ec.G()) {
        ABE e = ec.PE;
        double sourceDist = dist.D(e.O);
        double targetDist = dist.D(e.G);
        // The reduced cost c - d(v) + d(u) is non-negative, and it is zero along shortest paths.
        // After the first path's edges are reversed, Dijkstra's algorithm can still run.
        reducedCost.O(e, cost.D(e) - targetDist + sourceDist);
        // Edges into the source are hidden because the second path must not return to the source.
        if (e.G == source) {
          hider.J(e);
        }
      }

      // reverse the edges of the first path
      XBE pathMark = TJC.R();
      UBE firstPath = J(source, target, pred);
      for (YBE ec = firstPath.DS(); ec.O; ec.G()) {
        ABE e = ec.PE;
        // Reversing each edge of the first path lets the second search cancel out parts of the
        // first path.
        graph.UE(e);
        pathMark.G(e, 1);
      }

      // second shortest path in the modified graph
      IEE secondPred = TJC.L();
      IEE secondDist = TJC.L();
      F(graph, source, true, reducedCost, secondDist, secondPred);
      UBE[] result = null;
      if (secondPred.Q(target) != null) {
        UBE secondPath = J(source, target, secondPred);
        for (YBE ec = secondPath.DS(); ec.O; ec.G()) {
          ABE e = ec.PE;
          if (pathMark.J(e) == 1) {
            // A mark of 2 means both searches used the edge in opposite directions. BuildPath
            // switches to the other predecessor map when it meets such an edge, so shared edges
            // are dropped from both paths.
            pathMark.G(e, 2);
          }
        }
        result = new UBE[2];
        result[0] = BuildPath(graph, source, target, secondPred, pred, pathMark, originalEdges);
        result[1] = BuildPath(graph, source, target, pred, secondPred, pathMark, originalEdges);
      }

      // restore the graph
      hider.Q();
      // Every edge with a mark was reversed once, so reversing it again restores the original
      // direction.
      for (YBE ec = graph.ZS(); ec.O; ec.G()) {
        ABE e = ec.PE;
        if (pathMark.J(e) != 0) {
          graph.UE(e);
        }
      }
      for (YBE ec = addedEdges.DS(); ec.O; ec.G()) {
        graph.ME(ec.PE);
      }
      return result;
    }

    /// <summary>
    /// Builds a path from <c>target</c> back to <c>source</c>, switching to the other
    /// predecessor map at edges used by both shortest paths.
    /// </summary>
    private static UBE BuildPath(Graph graph, KSE source, KSE target,
      IEE pred, IEE otherPred, OBE pathMark, OBE originalEdges) {
      UBE r = new UBE();
      ABE e = (ABE) pred.Q(target);
      r.EE(ToOriginalEdge(e, originalEdges));
      KSE u = e.W(target);
      while (u != source) {
        e = (ABE) pred.Q(u);
        // On an edge shared with the other path, following this map's predecessor would reuse the
        // edge. The map is switched and the lookup redone at this node.
        if (pathMark.J(e) == 2) {
          IEE tmp = pred;
          pred = otherPred;
          otherPred = tmp;
          e = (ABE) pred.Q(u);
        }
        r.EE(ToOriginalEdge(e, originalEdges));
        u = e.W(u);
      }
      return r;
    }

    /// <summary>
    /// Returns the original edge of an added reverse edge, or the edge itself.
    /// </summary>
    private static ABE ToOriginalEdge(ABE edge, OBE originalEdges) {
      if (originalEdges != null) {
        ABE r = (ABE) originalEdges.Q(edge);
        if (r != null) {
          return r;
        }
      }
      return edge;
    }
  }
}
