/*
 * Reroutes edges of a planarized embedding along shortest paths through a dual graph, so that each
 * edge crosses as few others as the edge costs allow. Each public routine builds a DualEmbedding,
 * calls FindRoute for each edge and passes the resulting list of crossed primal edges to the
 * rerouter. FindRoute adds two temporary nodes, fills costs per dual edge and runs RunDijkstra on
 * a 1-based binary heap whose entries are reused per node index. RouteEdgesWithLimit repeats this
 * under a round limit and a time budget counted from construction. The work arrays are shared
 * across calls and grow by doubling.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Layout.Orthogonal;
internal class BudgetedRouter
{
  private PlanarizedEmbedding embedding;
  private EmbeddingEdgeRerouter rerouter;
  /// <summary>
  /// Min-heap used by RunDijkstra; it is cleared at the start of each run, so calls must not
  /// overlap.
  /// </summary>
  internal BudgetedRouter.HeapQueue Queue;
  /// <summary>
  /// Heap entries cached by dual node index and handed back to Insert, so later runs reuse the
  /// objects instead of allocating new ones.
  /// </summary>
  internal BudgetedRouter.HeapEntry[] Entries;
  /// <summary>
  /// Cost of stepping over each dual edge, indexed by dual edge index; FindRoute refills it before
  /// every search.
  /// </summary>
  private int[] edgeCosts;
  private int[] distances;
  private Edge[] predecessors;
  private IEdgeMap costMap;
  /// <summary>
  /// Time budget in the units of LangSupport.GetFixedTimeMillis; long.MaxValue switches the limit
  /// off in CanContinue.
  /// </summary>
  private readonly long maxDuration;
  /// <summary>
  /// Taken once in the constructor, so the budget covers every round run by this router, not each
  /// call separately.
  /// </summary>
  private readonly long startTime;
  private readonly zaldaNia.Algorithms.AbortHandler abortHandler;

  public BudgetedRouter(PlanarizedEmbedding embedding, long maxDuration)
  {
    this.costMap = null;
    this.embedding = embedding;
    // Initial size for the per-node arrays; FindRoute doubles them when the dual graph has more
    // nodes than this.
    int num = 2 * this.embedding.Graph().N;
    this.rerouter = new EmbeddingEdgeRerouter(embedding);
    this.edgeCosts = new int[2 * this.embedding.Graph().E];
    this.distances = new int[num];
    this.predecessors = new Edge[num];
    this.Queue = new BudgetedRouter.HeapQueue(num);
    this.Entries = new BudgetedRouter.HeapEntry[num];
    this.startTime = LangSupport.GetFixedTimeMillis();
    this.abortHandler = zaldaNia.Algorithms.AbortHandler.GetFromGraph(embedding.Graph());
    this.maxDuration = maxDuration;
  }

  /// <summary>
  /// Write-only; while it is null, FindRoute uses a cost of 1 per edge or the graph's crossing-cost
  /// data provider.
  /// </summary>
  public virtual IEdgeMap CostMap
  {
    set => this.costMap = value;
  }

  /// <summary>The layouters set the cost map under this name.</summary>
  public virtual void SetCostMap(IEdgeMap costMap) => this.CostMap = costMap;

  /// <summary>The improvement pass of the layouters: reroutes edges while that lowers their crossings.</summary>
  public virtual void ImproveRoutes(int maxRounds, EdgeList edges) => this.RouteEdgesWithLimit(maxRounds, edges);

  public virtual void RouteEdges(EdgeList edges)
  {
    // One DualEmbedding serves the whole list: Prepare runs before any route is searched, and
    // Restore then RemoveFlaggedEdges run after the last reroute.
    DualEmbedding triangulator = new DualEmbedding(this.embedding, edges);
    triangulator.Prepare();
    IEdgeCursor cursor = edges.Edges();
    while (cursor.Ok)
    {
      Edge edge = cursor.Edge;
      // A null route means the target faces were unreachable; it is passed to RerouteEdge
      // unchanged.
      EdgeList route = this.FindRoute(edge, SideSetting.Maximum, triangulator, null);
      this.rerouter.RerouteEdge(route, edge);
      cursor.Next();
    }
    triangulator.Restore();
    triangulator.RemoveFlaggedEdges();
  }

  /// <summary>
  /// Returns the total number of dual edges over all found routes; edges with no route add nothing,
  /// and no edge is moved.
  /// </summary>
  public virtual int CountRoutedEdges(EdgeList edges)
  {
    int num = 0;
    DualEmbedding triangulator = new DualEmbedding(this.embedding, edges);
    triangulator.Prepare();
    IEdgeCursor cursor = edges.Edges();
    while (cursor.Ok)
    {
      Edge edge = cursor.Edge;
      // Minimum returns the dual path itself, so its Count is the number of dual edges the route
      // steps over.
      EdgeList route = this.FindRoute(edge, SideSetting.Minimum, triangulator, null);
      if (route != null)
        num += route.Count;
      cursor.Next();
    }
    triangulator.Restore();
    triangulator.RemoveFlaggedEdges();
    return num;
  }

  public virtual void RouteEdge(Edge edge)
  {
    // Unlike the list variants, this one calls neither Prepare nor Restore, only
    // RemoveFlaggedEdges.
    DualEmbedding triangulator = new DualEmbedding(this.embedding);
    EdgeList route = this.FindRoute(edge, SideSetting.Maximum, triangulator, null);
    this.rerouter.RerouteEdge(route, edge);
    triangulator.RemoveFlaggedEdges();
  }

  protected virtual EdgeList FindRoute(
    Edge edge,
    SideSetting setting,
    DualEmbedding triangulator,
    Edge[] freeEdges)
  {
    // Aborts here, before the dual graph is changed, so an abort leaves no temporary nodes behind.
    this.abortHandler.Check();
    zaldaNia.Algorithms.Graph dualGraph = triangulator.Graph();
    // Temporary endpoints: sourceNode gets an edge to every face around edge.Source, and every
    // face around edge.Target gets an edge into targetNode. This lets the search start and end in
    // any incident face.
    Node sourceNode = dualGraph.CreateNode();
    Node targetNode = dualGraph.CreateNode();
    IEdgeCursor outEdgeCursor1 = edge.Source.GetOutEdgeCursor(null);
    while (outEdgeCursor1.Ok)
    {
      Edge edgeEnd = outEdgeCursor1.Edge;
      Node faceNode = triangulator.GetFaceNode(this.embedding.GetFace(edgeEnd));
      dualGraph.CreateEdge(sourceNode, faceNode);
      outEdgeCursor1.Next();
    }
    IEdgeCursor outEdgeCursor2 = edge.Target.GetOutEdgeCursor(null);
    while (outEdgeCursor2.Ok)
    {
      Edge edgeEnd = outEdgeCursor2.Edge;
      Node faceNode = triangulator.GetFaceNode(this.embedding.GetFace(edgeEnd));
      dualGraph.CreateEdge(faceNode, targetNode);
      outEdgeCursor2.Next();
    }
    // The dual graph now has more nodes and edges, so the arrays are doubled until they fit; their
    // old contents are dropped because every entry is refilled below or in RunDijkstra.
    while (this.predecessors.Length < dualGraph.N)
      this.predecessors = new Edge[2 * this.predecessors.Length];
    while (this.edgeCosts.Length < dualGraph.E)
      this.edgeCosts = new int[2 * this.edgeCosts.Length];
    while (this.distances.Length < dualGraph.N)
      this.distances = new int[2 * this.distances.Length];
    // Default cost of 1 per dual edge, which also covers the temporary connector edges and makes
    // every route cost two more than the edges it crosses.
    ArrayUtilities.FillInts(this.edgeCosts, 1);
    // A cost map set by the caller takes precedence over the graph's crossing-cost provider; each
    // primal edge's cost is written at the index of its dual edge.
    if (this.costMap != null)
    {
      IEdgeCursor edgeCursor = this.embedding.Graph().GetEdgeCursor();
      while (edgeCursor.Ok)
      {
        Edge primalEdge = edgeCursor.Edge;
        Edge dualEdge = triangulator.GetDualEdge(primalEdge);
        this.edgeCosts[dualEdge.Index] = this.GetEdgeCost(primalEdge);
        edgeCursor.Next();
      }
    }
    else if (this.embedding.Graph().GetDataProvider(OrthogonalLayout.EdgeCrossingCostDpKey) != null)
    {
      // Used only when no cost map is set and the graph registers a provider under
      // EdgeCrossingCostDpKey.
      IEdgeCursor edgeCursor = this.embedding.Graph().GetEdgeCursor();
      while (edgeCursor.Ok)
      {
        Edge primalEdge = edgeCursor.Edge;
        Edge dualEdge = triangulator.GetDualEdge(primalEdge);
        this.edgeCosts[dualEdge.Index] = this.embedding.SourceCost(primalEdge);
        edgeCursor.Next();
      }
    }
    // Free edges cost 0, so stepping over them does not count; RouteEdgesWithLimit passes the dual
    // edges of the edge's own segments here.
    if (freeEdges != null)
    {
      for (int index = 0; index < freeEdges.Length; ++index)
        this.edgeCosts[freeEdges[index].Index] = 0;
    }
    // Directed search, so the connector edges can only be used outward from sourceNode and inward
    // to targetNode.
    this.RunDijkstra(dualGraph, sourceNode, targetNode, true, this.edgeCosts, this.distances, this.predecessors);
    EdgeList path = ShortestPaths.ConstructEdgePath(sourceNode, targetNode, this.predecessors);
    // A distance still at int.MaxValue means RunDijkstra never reached targetNode, so no route
    // exists.
    if (this.distances[targetNode.Index] == int.MaxValue)
      path = null;
    if (path != null)
    {
      // Drops the first and last edge, which join the temporary nodes, leaving only the dual edges
      // between real faces.
      path.PopEdge();
      path.Remove(path.Last);
    }
    // Removing the temporary nodes also removes their connector edges, so the dual graph is back
    // to its earlier shape for the next call.
    dualGraph.RemoveNode(sourceNode);
    dualGraph.RemoveNode(targetNode);
    switch (setting)
    {
      case SideSetting.Maximum:
        return this.MapToPrimalEdges(triangulator, path);
      case SideSetting.Minimum:
        return path;
      default:
        throw new Exception("Unknown return type style in EdgeRouter.routeEdge()");
    }
  }

  /// <summary>
  /// A flagged edge takes its cost from the edge linked to it in the embedding, and any other edge
  /// takes its own cost from the map.
  /// </summary>
  private int GetEdgeCost(Edge edge)
  {
    return this.embedding.IsEdgeFlagged(edge) ? this.costMap.GetInt(this.embedding.GetLinkedEdge(edge)) : this.costMap.GetInt(edge);
  }

  /// <summary>
  /// Turns a dual path into the primal edges it crosses, in the same order: a null path gives null
  /// and an empty path gives an empty list.
  /// </summary>
  private EdgeList MapToPrimalEdges(DualEmbedding triangulator, EdgeList path)
  {
    EdgeList edgeList = new EdgeList();
    if (path == null)
      return null;
    if (path.IsEmpty())
      return edgeList;
    IEdgeCursor edgeCursor = path.Edges();
    // Walks backward and prepends each edge, so the order of the output matches the order of the
    // path.
    edgeCursor.ToLast();
    while (edgeCursor.Ok)
    {
      Edge primalEdge = triangulator.GetPrimalEdge(edgeCursor.Edge);
      edgeList.AddFirst(primalEdge);
      edgeCursor.Prev();
    }
    return edgeList;
  }

  /// <summary>
  /// Returns false as soon as the abort handler reports an abort; otherwise small graphs with fewer
  /// than 20 edges always continue.
  /// </summary>
  private bool CanContinue(zaldaNia.Algorithms.Graph graph)
  {
    if (this.abortHandler.Check())
      return false;
    // Example: with maxDuration 500, construction at time 1000 and the clock now at 1400, the
    // elapsed time 400 is below 500, so routing goes on.
    return graph.EdgeCount < 20 || this.maxDuration == long.MaxValue || this.maxDuration > LangSupport.GetFixedTimeMillis() - this.startTime;
  }

  /// <summary>
  /// Each round reroutes at most one edge: the first candidate, in order of most segments, whose
  /// best route crosses fewer edges than now. It stops when no such edge exists, when no edge has
  /// more than one segment, when maxRounds rounds have run (-1 means no limit), or when CanContinue
  /// fails.
  /// </summary>
  public virtual void RouteEdgesWithLimit(int maxRounds, EdgeList edges)
  {
    bool done = false;
    int rounds = 0;
    DualEmbedding triangulator = new DualEmbedding(this.embedding);
    triangulator.Prepare();
    while (!done && this.CanContinue(this.embedding.Graph()))
    {
      EdgeList candidates = new EdgeList(edges.Edges());
      for (IEdgeCursor edgeCursor = candidates.Edges(); edgeCursor.Ok; edgeCursor.Next())
      {
        Edge edge = edgeCursor.Edge;
        // An edge made of one segment has no crossings and cannot improve.
        if (this.embedding.GetSegments(edge).Size == 1)
          candidates.Remove(edge);
      }
      if (candidates.Count != 0 && (maxRounds == -1 || rounds < maxRounds))
      {
        ++rounds;
        // Edges with more segments, and so more crossings, are tried first.
        candidates.Sort(new BudgetedRouter.EdgeDegreeComparer(this));
        Edge improvable = null;
        for (IEdgeCursor edgeCursor1 = candidates.Edges(); edgeCursor1.Ok; edgeCursor1.Next())
        {
          Edge candidate = edgeCursor1.Edge;
          // Both the dual edge of each segment and its linked partner are made free, so the search
          // is not charged for crossing the edge's current route.
          Edge[] freeEdges = new Edge[2 * this.embedding.GetSegments(candidate).Size];
          int index = 0;
          IEdgeCursor segments = this.embedding.GetSegments(candidate);
          while (segments.Ok)
          {
            Edge dualEdge = triangulator.GetDualEdge(segments.Edge);
            freeEdges[index++] = dualEdge;
            freeEdges[index++] = triangulator.GetLinkedEdge(dualEdge);
            segments.Next();
          }
          // A Minimum route is a dual path, which lets the loop read the cost of each dual edge in
          // edgeCosts.
          EdgeList route = this.FindRoute(candidate, SideSetting.Minimum, triangulator, freeEdges);
          if (route == null)
            continue;
          int newCrossings = 0;
          if (route.Count != 0)
          {
            for (IEdgeCursor routeCursor = route.Edges(); routeCursor.Ok; routeCursor.Next())
            {
              // Only dual edges with a positive cost count as crossings; free edges and zero-cost
              // edges do not.
              if (this.edgeCosts[routeCursor.Edge.Index] > 0)
                ++newCrossings;
            }
          }
          // An edge split into k segments has k - 1 crossings. Example: 4 segments give 3
          // crossings, and a route over 2 costed dual edges gives 2, so the edge improves.
          int currentCrossings = this.embedding.GetSegments(candidate).Size - 1;
          if (currentCrossings > newCrossings)
          {
            improvable = candidate;
            break;
          }
        }
        if (improvable == null)
        {
          done = true;
        }
        else
        {
          // The old crossings are undone before the search, so the new route is planned on an
          // embedding without them.
          this.RemoveCrossings(improvable);
          // This second search uses no free edges, because the old segments are already merged
          // away.
          EdgeList newRoute = this.FindRoute(improvable, SideSetting.Maximum, triangulator, null);
          this.rerouter.RerouteEdge(newRoute, improvable);
        }
      }
      else
        break;
    }
    triangulator.Restore();
    triangulator.RemoveFlaggedEdges();
  }

  /// <summary>
  /// Passes -1 as maxRounds, so only the improvement test, the edge set and CanContinue end the
  /// loop.
  /// </summary>
  public virtual void RouteAllEdges(EdgeList edges) => this.RouteEdgesWithLimit(-1, edges);

  /// <summary>
  /// Collects the crossing nodes first, meaning every segment target other than the edge's real
  /// target, and merges the faces across each segment. Only then are the crossings removed, because
  /// removing them changes the segment chain being walked.
  /// </summary>
  private void RemoveCrossings(Edge edge)
  {
    NodeList nodeList = new NodeList();
    for (IEdgeCursor cursor = this.embedding.GetSegments(edge); cursor.Ok; cursor.Next())
    {
      Edge segment = cursor.Edge;
      if (segment.Target != edge.Target)
        nodeList.Add(segment.Target);
      this.embedding.MergeFacesAcrossEdge(segment);
    }
    INodeCursor nodeCursor = nodeList.Nodes();
    while (nodeCursor.Ok)
    {
      this.embedding.RemoveCrossing(nodeCursor.Node);
      nodeCursor.Next();
    }
  }

  /// <summary>
  /// Dijkstra from source that stops as soon as target leaves the heap; unreached nodes keep dist
  /// int.MaxValue and a null pred. The arrays must hold at least graph.N entries and costs must
  /// cover every edge index.
  /// </summary>
  public virtual void RunDijkstra(
    zaldaNia.Algorithms.Graph graph,
    Node source,
    Node target,
    bool directed,
    int[] costs,
    int[] dist,
    Edge[] pred)
  {
    int nodeCount = graph.N;
    while (this.Entries.Length < nodeCount)
      this.Entries = new BudgetedRouter.HeapEntry[2 * this.Entries.Length];
    // Resets only the first nodeCount slots; FindRoute reads the target's distance from the same
    // array afterward.
    for (int index = 0; index < nodeCount; ++index)
    {
      pred[index] = null;
      dist[index] = int.MaxValue;
    }
    int sourceIndex = source.Index;
    dist[sourceIndex] = 0;
    this.Queue.Clear();
    this.Entries[sourceIndex] = this.Queue.Insert(0, source, this.Entries[sourceIndex], sourceIndex);
    while (!this.Queue.IsEmpty)
    {
      BudgetedRouter.HeapEntry entry = this.Queue.Peek();
      this.Queue.Remove(entry);
      Node current = entry.Node;
      // Stopping here leaves the distance and predecessor chain of target final, which is all
      // ConstructEdgePath needs.
      if (current == target)
        break;
      int nodeIndex = entry.NodeIndex;
      int currentDistance = dist[nodeIndex];
      for (Edge edge = current.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
      {
        Node next = edge.Target;
        int nextIndex = next.Index;
        int newDistance = currentDistance + costs[edge.Index];
        // A null predecessor on any node other than the source marks a node not yet queued, so it
        // is inserted instead of having its key decreased.
        if (pred[nextIndex] == null && next != source)
        {
          dist[nextIndex] = newDistance;
          this.Entries[nextIndex] = this.Queue.Insert(newDistance, next, this.Entries[nextIndex], nextIndex);
        }
        else if (newDistance < dist[nextIndex])
        {
          dist[nextIndex] = newDistance;
          this.Queue.DecreaseKey(this.Entries[nextIndex], newDistance);
        }
        else
          continue;
        // Reached only when the node was inserted or its distance improved; the continue above
        // skips this for no improvement.
        pred[nextIndex] = edge;
      }
    }
  }

  /// <summary>
  /// Sorts edges by segment count, the largest first; equal counts compare as 0.
  /// </summary>
  private sealed class EdgeDegreeComparer : IComparer<object>
  {
    private readonly BudgetedRouter router;

    public EdgeDegreeComparer(BudgetedRouter router) => this.router = router;

    public int Compare(object edge1, object edge2)
    {
      Edge first = (Edge) edge1;
      Edge second = (Edge) edge2;
      int size1 = this.router.embedding.GetSegments(first).Size;
      int size2 = this.router.embedding.GetSegments(second).Size;
      if (size1 == size2)
        return 0;
      return size1 > size2 ? -1 : 1;
    }
  }

  /// <summary>
  /// One heap slot: Distance is the key, HeapIndex is the current 1-based position kept up to date
  /// by the sift methods, and NodeIndex points back into the distance arrays.
  /// </summary>
  internal class HeapEntry
  {
    internal int Distance;
    internal Node Node;
    internal int NodeIndex;
    internal int HeapIndex;

    internal HeapEntry(int distance, Node node, int heapIndex, int nodeIndex)
    {
      this.Distance = distance;
      this.Node = node;
      this.HeapIndex = heapIndex;
      this.NodeIndex = nodeIndex;
    }
  }

  /// <summary>
  /// Binary min-heap over HeapEntry stored from index 1; the root is at heap[1], and the children
  /// of slot i are 2i and 2i+1.
  /// </summary>
  internal class HeapQueue
  {
    private BudgetedRouter.HeapEntry[] heap;
    private int size;
    private int capacity;

    internal HeapQueue(int capacity)
    {
      // Two spare slots: index 0 holds the SiftUp sentinel, and index size+1 takes a copy in
      // SiftDown.
      this.heap = new BudgetedRouter.HeapEntry[capacity + 2];
      this.size = 0;
      this.capacity = capacity;
    }

    public virtual BudgetedRouter.HeapEntry Insert(
      int distance,
      Node node,
      BudgetedRouter.HeapEntry entry,
      int nodeIndex)
    {
      // When full, capacity grows by 1024 and the old slots are copied over.
      if (this.size == this.capacity)
      {
        this.capacity += 1024;
        BudgetedRouter.HeapEntry[] grown = new BudgetedRouter.HeapEntry[this.capacity + 2];
        Array.Copy(this.heap, 0, grown, 0, this.heap.Length);
        this.heap = grown;
      }
      ++this.size;
      BudgetedRouter.HeapEntry result;
      // An entry passed in is overwritten and reused, so the caller must not hold it in the heap
      // twice.
      if (entry == null)
      {
        result = new BudgetedRouter.HeapEntry(distance, node, this.size, nodeIndex);
      }
      else
      {
        result = entry;
        entry.Distance = distance;
        entry.Node = node;
        entry.HeapIndex = this.size;
        entry.NodeIndex = nodeIndex;
      }
      this.SiftUp(this.size, result);
      return result;
    }

    public virtual void Clear()
    {
      for (int index = 1; index <= this.size; ++index)
        this.heap[index] = null;
      this.size = 0;
    }

    /// <summary>
    /// Putting the entry at heap[0] stops the loop at the root without a bounds check, because the
    /// entry's distance is never greater than its own.
    /// </summary>
    public virtual void SiftUp(int position, BudgetedRouter.HeapEntry entry)
    {
      this.heap[0] = entry;
      int index = position / 2;
      BudgetedRouter.HeapEntry parent = this.heap[index];
      while (parent.Distance > entry.Distance)
      {
        this.heap[position] = parent;
        parent.HeapIndex = position;
        position = index;
        index >>= 1;
        parent = this.heap[index];
      }
      this.heap[position] = entry;
      entry.HeapIndex = position;
    }

    /// <summary>
    /// Moves entry down from position, swapping in the smaller child while that child's distance is
    /// lower.
    /// </summary>
    public virtual void SiftDown(int position, BudgetedRouter.HeapEntry entry)
    {
      int index1 = position << 1;
      this.heap[this.size + 1] = this.heap[this.size];
      for (; index1 <= this.size; index1 <<= 1)
      {
        BudgetedRouter.HeapEntry child = this.heap[index1];
        if (index1 < this.size && this.heap[index1 + 1].Distance < child.Distance)
          child = this.heap[++index1];
        if (entry.Distance > child.Distance)
        {
          this.heap[position] = child;
          child.HeapIndex = position;
          position = index1;
        }
        else
          break;
      }
      this.heap[position] = entry;
      entry.HeapIndex = position;
    }

    /// <summary>
    /// The last entry is moved into the removed slot and sifted down or up, whichever way its
    /// distance relative to the removed one requires.
    /// </summary>
    public virtual void Remove(BudgetedRouter.HeapEntry entry)
    {
      BudgetedRouter.HeapEntry last = this.heap[this.size];
      this.heap[this.size] = null;
      --this.size;
      if (entry == last)
        return;
      if (last.Distance > entry.Distance)
        this.SiftDown(entry.HeapIndex, last);
      else
        this.SiftUp(entry.HeapIndex, last);
    }

    /// <summary>
    /// Only lowers keys, so sifting toward the root is enough to restore the heap order.
    /// </summary>
    public virtual void DecreaseKey(BudgetedRouter.HeapEntry entry, int distance)
    {
      entry.Distance = distance;
      this.SiftUp(entry.HeapIndex, entry);
    }

    public virtual BudgetedRouter.HeapEntry Peek() => this.heap[1];

    public virtual bool IsEmpty => this.size == 0;

    public virtual int GetCount() => this.size;
  }
}
