/// <summary>
/// Orients and embeds a graph for upward drawing, using a side value per edge kept in the tracker
/// passed to SetEndPoint: 0 means unassigned, and AssignSides sets 1 when an edge runs from a lower
/// to a higher rank and 2 otherwise. Attach works through a fixed sequence: node order and ranks
/// from ComputeNodeOrder, two edge cuts from MinCutSolver weighted by EdgeWeightAdapter, incoming
/// and outgoing edges per node, sides for edges still at 0, linking edges between consecutive
/// nodes, the cyclic edge order around each node, and finally faces and the outer face. The sorter
/// reads sides through EdgeStateIntProvider and edge costs through edgeCosts, which stays
/// FalseBoolProvider until SetEdgeMap replaces it. GetEdgeList, GetFirstNode and GetLastNode throw
/// until Attach has set planarized.
/// </summary>
internal class UpwardOrientation : UpwardPlanarizer, IEdgeSource, IEdgeList
{
  private EmbeddingTracker tracker;
  private zaldaNia.Algorithms.EdgeList addedEdges;
  private zaldaNia.Algorithms.EdgeList sideEdges;
  private zaldaNia.Algorithms.IDataProvider edgeStates;
  private bool linkFreeNodesOnly = true;
  private bool enforceSourcesSinks;
  private bool breakCycles;
  protected zaldaNia.Algorithms.IDataProvider edgeCosts;

    /// <summary>
    /// Initializes a new instance of the <see cref="UpwardOrientation" /> class.
    /// </summary>
  public UpwardOrientation()
  {
    tracker = null;
    edgeCosts = null;
    addedEdges = new zaldaNia.Algorithms.EdgeList();
    this.EnforceSourcesSinks(true);
    this.BreakCycles(true);
    // Until SetEdgeMap is called, every edge reads as not costly, so EdgeWeightAdapter returns 1
    // for edges with source cost 1 and the sorter finds no costly flow edges. The sorter receives
    // the provider here and again in Attach.
    edgeCosts = new UpwardOrientation.FalseBoolProvider();
    nodeOrderer = new UpwardTopologicalSorter();
    ((UpwardTopologicalSorter) nodeOrderer).SetEdgeCosts(edgeCosts);
  }

  public virtual bool EnforceSourcesSinks()
  {
    return this.enforceSourcesSinks;
  }

  public virtual void EnforceSourcesSinks(bool value)
  {
    this.enforceSourcesSinks = value;
  }

  public virtual bool BreakCycles()
  {
    return this.breakCycles;
  }

  public virtual void BreakCycles(bool value)
  {
    this.breakCycles = value;
  }

  public virtual zaldaNia.Algorithms.EdgeList GetEdgeList()
  {
    if (!this.planarized)
    {
      throw new System.Exception("Invalid Execution Order: call \'assignUpward\' first!");
    }
    return this.addedEdges;
  }

  public override zaldaNia.Algorithms.Node GetFirstNode()
  {
    if (!this.planarized)
    {
      throw new System.Exception("Invalid Execution Order: call \'assignUpward\' first!");
    }
    return this.firstNode;
  }

  public override zaldaNia.Algorithms.Node GetLastNode()
  {
    if (!this.planarized)
    {
      throw new System.Exception("Invalid Execution Order: call \'assignUpward\' first!");
    }
    return this.lastNode;
  }

  public virtual zaldaNia.Algorithms.IEdgeCursor GetEdgeCursor()
  {
    // sideEdges exists only after AssignSides, so this returns null when breakCycles is off or
    // before Attach has run on a non-empty graph.
    if (this.sideEdges != null)
    {
      return this.sideEdges.Edges();
    }
    return null;
  }

  public virtual void SetEndPoint(EmbeddingTracker tracker)
  {
    this.tracker = tracker;
  }

  public virtual void SetEdgeMap(zaldaNia.Algorithms.IEdgeMap edgeMap)
  {
    // Attach hands edgeCosts to the sorter again and EdgeWeightAdapter reads it on every call, so
    // a map set before Attach reaches both.
    this.edgeCosts = edgeMap;
  }

  public override void Attach(PlanarizedEmbedding embedding)
  {
    this.host = embedding;
    this.graph = embedding.Graph();
    // A graph with no nodes or no edges skips ordering, cuts and faces; it gets an empty
    // planarization edge list and is marked planarized without calling OnPlanarized.
    if (this.graph.NodeCount != 0 && this.graph.EdgeCount != 0)
    {
      // Reads tracker sides on each call, so sides written later by AssignSides and
      // LinkConsecutiveNodes are seen by the sorter and by SortIncidentEdges.
      this.edgeStates = new UpwardOrientation.EdgeStateIntProvider(this);
      this.nodeOrderer.Graph = this.graph;
      ((UpwardTopologicalSorter) this.nodeOrderer).SetEdgeWeights(this.edgeStates);
      this.nodeOrderer.UseRandomSelection = this.Randomized;
      ((UpwardTopologicalSorter) this.nodeOrderer).SetEdgeCosts(this.edgeCosts);
      int[] ranks = new int[this.graph.N];
      EdgeMapBase edgeWeights = new UpwardOrientation.EdgeWeightAdapter(this);
      MinCutSolver minCut = new MinCutSolver(this.graph, edgeWeights);
      zaldaNia.Algorithms.NodeList nodeList = this.ComputeNodeOrder(ranks, minCut);
      // Ranks from the node order feed the cuts, and the cut edges become the planarization edges.
      minCut.ComputeCuts(nodeList, ranks);
      this.planarizationEdges = minCut.CutEdges();
      zaldaNia.Algorithms.INodeMap incomingEdges = this.graph.CreateNodeMap();
      zaldaNia.Algorithms.INodeMap outgoingEdges = this.graph.CreateNodeMap();
      this.AssignIncomingOutgoing(incomingEdges, outgoingEdges, nodeList);
      // Sides are assigned before linking, so edges added by LinkConsecutiveNodes, which get side
      // 1 directly, stay out of sideEdges. Both steps must precede SortIncidentEdges, which reads
      // sides and the incoming and outgoing maps.
      if (this.breakCycles)
      {
        this.AssignSides(ranks);
      }
      if (this.enforceSourcesSinks)
      {
        this.LinkConsecutiveNodes(incomingEdges, outgoingEdges, nodeList, ranks);
      }
      zaldaNia.Algorithms.EdgeList upEdges = new zaldaNia.Algorithms.EdgeList(minCut.FirstCut().GetIterator());
      zaldaNia.Algorithms.EdgeList downEdges = new zaldaNia.Algorithms.EdgeList(minCut.SecondCut().GetIterator());
      this.SortIncidentEdges(upEdges, downEdges, incomingEdges, outgoingEdges, ranks);
      this.graph.DisposeNodeMap(incomingEdges);
      this.graph.DisposeNodeMap(outgoingEdges);
      // Faces are traced only after every node's edges are sorted. The outer face is the one at
      // startEdge, which SortIncidentEdges sets at firstConnectedNode unless it was already set.
      embedding.TraceFaces();
      embedding.OuterFace(embedding.GetFace(this.startEdge));
      if (this.enforceSourcesSinks)
      {
        // Runs after linking, so with enforceSourcesSinks on, any node other than the first or
        // last rank that still lacks in-edges or out-edges raises an exception.
        this.ValidateSourcesSinks(ranks);
      }
      this.planarized = true;
      this.OnPlanarized();
    }
    else
    {
      this.planarizationEdges = new zaldaNia.Algorithms.EdgeList();
      this.planarized = true;
    }
  }

  protected override void HideAllEdges()
  {
    // Snapshots the edges first so the mirror edges created inside the loop are not visited. Each
    // mirror gets the opposite side: 1 and 2 swap and 0 stays; a mirror of an edge with any other
    // side value is given no side here.
    zaldaNia.Algorithms.EdgeList edgeList = new zaldaNia.Algorithms.EdgeList(this.graph.GetEdgeCursor());
    zaldaNia.Algorithms.IEdgeCursor edgeCursor = edgeList.Edges();
    while (edgeCursor.Ok)
    {
      zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
      zaldaNia.Algorithms.Edge layoutEdge = this.host.CreateMirrorEdge(edge);
      switch (this.tracker.GetSide(edge))
      {
        case 0:
          this.tracker.SetSide(layoutEdge, 0);
          break;
        case 1:
          this.tracker.SetSide(layoutEdge, 2);
          break;
        case 2:
          this.tracker.SetSide(layoutEdge, 1);
          break;
      }
      edgeCursor.Next();
    }
  }

  /// <summary>
  /// Fixes the cyclic order of out-edges at each node as: its incoming edge, the up edges in
  /// ascending rank order, its outgoing edge, then the down edges in descending rank order. Along
  /// the way it records for the tracker the first edge entering and the first edge leaving the
  /// node, judged by side. A side-1 edge enters at its target and leaves at its source; a side-2
  /// edge works the other way round, with its linked edge recorded in its place.
  /// </summary>
  protected override void SortIncidentEdges(zaldaNia.Algorithms.EdgeList upEdges, zaldaNia.Algorithms.EdgeList downEdges, zaldaNia.Algorithms.INodeMap incomingEdges, zaldaNia.Algorithms.INodeMap outgoingEdges, int[] ranks)
  {
    zaldaNia.Algorithms.INodeMap upMap = this.graph.CreateNodeMap();
    zaldaNia.Algorithms.INodeMap downMap = this.graph.CreateNodeMap();
    this.MapEdgesToNodes(upEdges, upMap);
    this.MapEdgesToNodes(downEdges, downMap);
    // Mirror edges are created before the loop because every edge whose source is not the current
    // node is replaced by host.GetLinkedEdge, so ordered holds only edges leaving the node.
    this.HideAllEdges();
    this.ascendingComparer.SetRanks(ranks);
    this.descendingComparer.SetRanks(ranks);
    zaldaNia.Algorithms.INodeCursor nodeCursor = this.graph.GetNodeCursor();
    while (nodeCursor.Ok)
    {
      zaldaNia.Algorithms.Node node = nodeCursor.Node;
      zaldaNia.Algorithms.EdgeList ordered = new zaldaNia.Algorithms.EdgeList();
      zaldaNia.Algorithms.Edge firstIncoming = null;
      zaldaNia.Algorithms.Edge firstOutgoing = null;
      // In the down list the first entering edge overrides any found earlier, once per node; in
      // the other branches the earliest one found is kept.
      bool flag = false;
      zaldaNia.Algorithms.EdgeList upList = (zaldaNia.Algorithms.EdgeList) upMap.Get(node);
      if (upList != null)
      {
        this.ascendingComparer.SetNode(node);
        upList.Sort(this.ascendingComparer);
      }
      zaldaNia.Algorithms.EdgeList downList = (zaldaNia.Algorithms.EdgeList) downMap.Get(node);
      if (downList != null)
      {
        this.descendingComparer.SetNode(node);
        downList.Sort(this.descendingComparer);
      }
      zaldaNia.Algorithms.Edge edge2 = (zaldaNia.Algorithms.Edge) incomingEdges.Get(node);
      if (edge2 != null)
      {
        if (edge2.Source == node)
        {
          ordered.Add(edge2);
        }
        else
        {
          ordered.Add(this.host.GetLinkedEdge(edge2));
        }
        if (this.edgeStates.GetInt(edge2) == 1)
        {
          firstIncoming = edge2;
        }
        else if (this.edgeStates.GetInt(edge2) == 2)
        {
          firstIncoming = this.host.GetLinkedEdge(edge2);
        }
      }
      if (upList != null)
      {
        zaldaNia.Algorithms.IEdgeCursor edgeCursor = upList.Edges();
        while (edgeCursor.Ok)
        {
          edge2 = edgeCursor.Edge;
          if (edge2.Source == node)
          {
            ordered.Add(edge2);
          }
          else
          {
            ordered.Add(this.host.GetLinkedEdge(edge2));
          }
          if (node == this.firstConnectedNode && this.startEdge == null)
          {
            this.startEdge = (zaldaNia.Algorithms.Edge) ordered.Last;
          }
          if (this.edgeStates.GetInt(edge2) == 1)
          {
            if (node == edge2.Target && firstIncoming == null)
            {
              firstIncoming = edge2;
            }
            if (node == edge2.Source && firstOutgoing == null)
            {
              firstOutgoing = edge2;
            }
          }
          else if (this.edgeStates.GetInt(edge2) == 2)
          {
            if (node == edge2.Source && firstIncoming == null)
            {
              firstIncoming = this.host.GetLinkedEdge(edge2);
            }
            if (node == edge2.Target && firstOutgoing == null)
            {
              firstOutgoing = this.host.GetLinkedEdge(edge2);
            }
          }
          edgeCursor.Next();
        }
      }
      zaldaNia.Algorithms.Edge edge3 = (zaldaNia.Algorithms.Edge) outgoingEdges.Get(node);
      if (edge3 != null)
      {
        if (edge3.Source == node)
        {
          ordered.Add(edge3);
          if (this.edgeStates.GetInt(edge3) == 1 && firstOutgoing == null)
          {
            firstOutgoing = edge3;
          }
        }
        else
        {
          ordered.Add(this.host.GetLinkedEdge(edge3));
          if (this.edgeStates.GetInt(edge3) == 2 && firstOutgoing == null)
          {
            firstOutgoing = this.host.GetLinkedEdge(edge3);
          }
        }
        if (node == this.firstConnectedNode && this.startEdge == null)
        {
          this.startEdge = (zaldaNia.Algorithms.Edge) ordered.Last;
        }
      }
      if (downList != null)
      {
        zaldaNia.Algorithms.IEdgeCursor edgeCursor = downList.Edges();
        while (edgeCursor.Ok)
        {
          edge3 = edgeCursor.Edge;
          if (edge3.Source == node)
          {
            ordered.Add(edge3);
          }
          else
          {
            ordered.Add(this.host.GetLinkedEdge(edge3));
          }
          if (node == this.firstConnectedNode && this.startEdge == null)
          {
            this.startEdge = (zaldaNia.Algorithms.Edge) ordered.Last;
          }
          if (this.edgeStates.GetInt(edge3) == 1)
          {
            if (firstOutgoing == null && node == edge3.Source)
            {
              firstOutgoing = edge3;
            }
            if (node == edge3.Target && !flag)
            {
              firstIncoming = edge3;
              flag = true;
            }
          }
          else if (this.edgeStates.GetInt(edge3) == 2)
          {
            if (firstOutgoing == null && node == edge3.Target)
            {
              firstOutgoing = this.host.GetLinkedEdge(edge3);
            }
            if (node == edge3.Source && !flag)
            {
              firstIncoming = this.host.GetLinkedEdge(edge3);
              flag = true;
            }
          }
          edgeCursor.Next();
        }
      }
      // The tracker receives the linked edge of firstIncoming, while firstOutgoing is stored as
      // found.
      this.tracker.SetFirstIncoming(node, firstIncoming == null ? null : this.host.GetLinkedEdge(firstIncoming));
      this.tracker.SetFirstOutgoing(node, firstOutgoing);
      this.edgeOrderComparer.SetOrder(ordered);
      // SortOutEdges applies the order built in ordered through edgeOrderComparer.
      node.SortOutEdges(this.edgeOrderComparer);
      nodeCursor.Next();
    }
    this.graph.DisposeNodeMap(upMap);
    this.graph.DisposeNodeMap(downMap);
  }

  /// <summary>
  /// Adds an edge from each node to the next one in nodeList when the next node has no incoming
  /// edge and either the previous node has no higher-ranked neighbour or the next node has no
  /// lower-ranked neighbour. Example: ranks A=1, B=2 and C=3, with only the edge A to C. B has no
  /// neighbours, so A to B is added if B has no incoming entry, and B to C is added if C has none.
  /// </summary>
  private void LinkConsecutiveNodes(zaldaNia.Algorithms.INodeMap incomingEdges, zaldaNia.Algorithms.INodeMap outgoingEdges, zaldaNia.Algorithms.NodeList nodeList, int[] ranks)
  {
    bool[] noLowerNeighbour = new bool[this.graph.NodeCount];
    bool[] noHigherNeighbour = new bool[this.graph.NodeCount];
    for (int index = 0; index < this.graph.NodeCount; ++index)
    {
      noLowerNeighbour[index] = true;
      noHigherNeighbour[index] = true;
    }
    if (this.linkFreeNodesOnly)
    {
      zaldaNia.Algorithms.IEdgeCursor edgeCursor = this.graph.GetEdgeCursor();
      while (edgeCursor.Ok)
      {
        zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
        // Equal ranks take the else branch, treating the source as the higher end.
        if (ranks[edge.Source.Index] < ranks[edge.Target.Index])
        {
          noLowerNeighbour[edge.Target.Index] = false;
          noHigherNeighbour[edge.Source.Index] = false;
        }
        else
        {
          noLowerNeighbour[edge.Source.Index] = false;
          noHigherNeighbour[edge.Target.Index] = false;
        }
        edgeCursor.Next();
      }
    }
    zaldaNia.Algorithms.INodeCursor nodeCursor = nodeList.Nodes();
    zaldaNia.Algorithms.Node node = nodeCursor.Node;
    nodeCursor.Next();
    while (nodeCursor.Ok)
    {
      zaldaNia.Algorithms.Node previous = node;
      node = nodeCursor.Node;
      if (incomingEdges.Get(node) == null && (noHigherNeighbour[previous.Index] || noLowerNeighbour[node.Index]))
      {
        // The new edge gets side 1 and goes into both maps, so SortIncidentEdges places it as the
        // node's incoming edge and the previous node's outgoing edge; addedEdges is what
        // GetEdgeList returns.
        zaldaNia.Algorithms.Edge edge = this.graph.CreateEdge(previous, node);
        this.host.MarkAsOriginal(edge);
        incomingEdges.Set(node, edge);
        outgoingEdges.Set(previous, edge);
        this.tracker.SetSide(edge, 1);
        this.addedEdges.Add(edge);
      }
      nodeCursor.Next();
    }
  }

    /// <summary>
    /// Checks that only the first node in rank order is a source
    /// and only the last node in rank order is a sink.
    /// </summary>
  public virtual void ValidateSourcesSinks(int[] ranks)
  {
    int nodeCount = this.graph.NodeCount;
    zaldaNia.Algorithms.INodeCursor nodeCursor = this.graph.GetNodeCursor();
    // A single node is both first and last, so it is exempt.
    if (nodeCursor.Size == 1)
    {
      return;
    }
    while (nodeCursor.Ok)
    {
      zaldaNia.Algorithms.Node node = nodeCursor.Node;
      // Ranks are expected to run from 1 to nodeCount. Example with 5 nodes: a rank-3 node with
      // in-degree 0 fails as a source, while a rank-5 node may have out-degree 0.
      if (ranks[node.Index] != 1 && node.InDegree == 0)
      {
        throw new System.Exception("Node " + node?.ToString() + " is an invalid source!");
      }
      if (ranks[node.Index] != nodeCount && node.OutDegree == 0)
      {
        throw new System.Exception("Node " + node?.ToString() + " is an invalid sink!");
      }
      nodeCursor.Next();
    }
  }

  private void AssignSides(int[] ranks)
  {
    this.sideEdges = new zaldaNia.Algorithms.EdgeList();
    zaldaNia.Algorithms.IEdgeCursor edgeCursor = this.graph.GetEdgeCursor();
    while (edgeCursor.Ok)
    {
      zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
      // Only unassigned edges change: side 1 when the source rank is lower, otherwise 2, so equal
      // ranks also give 2. Example: an edge from rank 4 to rank 2 gets side 2. Changed edges are
      // kept for GetEdgeCursor.
      if (this.tracker.GetSide(edge) == 0)
      {
        this.sideEdges.Add(edge);
        if (ranks[edge.Source.Index] < ranks[edge.Target.Index])
        {
          this.tracker.SetSide(edge, 1);
        }
        else
        {
          this.tracker.SetSide(edge, 2);
        }
      }
      edgeCursor.Next();
    }
  }

  public override void OnPlanarized()
  {
  }

  private sealed class FalseBoolProvider : zaldaNia.Algorithms.Util.DataProviderAdapter
  {
    public FalseBoolProvider()
    {
    }

    /// <summary>
    /// Reports every edge as not costly.
    /// </summary>
    public override bool GetBool(object dataHolder)
    {
      return false;
    }
  }

  private sealed class EdgeStateIntProvider : zaldaNia.Algorithms.Util.DataProviderAdapter
  {
    private readonly UpwardOrientation owner;

    public EdgeStateIntProvider(UpwardOrientation owner)
    {
      this.owner = owner;
    }

    public override int GetInt(object dataHolder)
    {
      // Side values are read live from the tracker on each call.
      return this.owner.tracker.GetSide((zaldaNia.Algorithms.Edge) dataHolder);
    }
  }

  private sealed class EdgeWeightAdapter : EdgeMapBase
  {
    private readonly UpwardOrientation owner;

    public EdgeWeightAdapter(UpwardOrientation owner)
    {
      this.owner = owner;
    }

    public override int GetInt(object dataHolder)
    {
      // Example: a source cost of 3 is returned as is; a cost of 1 becomes 1000 for a costly edge
      // and stays 1 otherwise.
      int minLength = this.owner.host.SourceCost((zaldaNia.Algorithms.Edge) dataHolder);
      if (minLength != 1)
      {
        return minLength;
      }
      if (!this.owner.edgeCosts.GetBool(dataHolder))
      {
        return 1;
      }
      return 1000;
    }
  }
}
