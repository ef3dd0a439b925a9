/// <summary>
/// Orders nodes using flow edges, those whose weight is 1, which edgeCosts splits into costly and
/// plain ones. Endpoints of costly flow edges are placed through a source stack: a node is emitted
/// once its counts of remaining costly and plain outgoing flow edges both reach zero, and emitting
/// it lowers the counts of the nodes whose flow edges point at it. Nodes touching no costly flow
/// edge are emitted one at a time by the inherited minimum-degree choice, which hands control back
/// to the stack as soon as it frees a touched node. The emission order is reversed at the end, and
/// a stall with nodes left raises an exception.
/// </summary>
internal class UpwardTopologicalSorter : FlowCountingBase
{
  /// <summary>
  /// Marks endpoints of costly flow edges; untouched nodes go through the pending list instead of
  /// the stack.
  /// </summary>
  internal bool[] touchedNodes;
  /// <summary>
  /// Remaining costly flow edges leaving each node; the node is pushed when this reaches zero.
  /// </summary>
  internal int[] flowInDegrees2;
  /// <summary>
  /// Remaining plain flow edges leaving each node; a popped node is emitted only at zero.
  /// </summary>
  internal int[] nonFlowCounts;
  internal bool[] visited;
  /// <summary>
  /// Set when a node is popped; IsReadySource requires it, so the count rule can push a node only
  /// after its first pop.
  /// </summary>
  internal bool[] processed;
  internal ObjectArrayList pendingNodes;
  /// <summary>
  /// Set by EmitNode when it pushes a node, which ends the pending phase.
  /// </summary>
  internal bool pushedNewSource;
  internal zaldaNia.Algorithms.NodeList sourceStack;
  internal zaldaNia.Algorithms.IDataProvider edgeCosts;

  public UpwardTopologicalSorter()
  {
  }

  public virtual void SetEdgeCosts(zaldaNia.Algorithms.IDataProvider provider)
  {
    this.edgeCosts = provider;
  }

  private zaldaNia.Algorithms.NodeList SequenceNodes(zaldaNia.Algorithms.NodeList result)
  {
    this.CountDegrees();
    this.sourceStack = new zaldaNia.Algorithms.NodeList();
    this.pendingNodes = new ObjectArrayList();
    zaldaNia.Algorithms.NodeList nodeList = new zaldaNia.Algorithms.NodeList();
    zaldaNia.Algorithms.INodeCursor inodeCursor;
    for (zaldaNia.Algorithms.INodeCursor nodeCursor = this.Graph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next())
    {
      zaldaNia.Algorithms.Node node = nodeCursor.Node;
      // Seeds: touched nodes with no costly outgoing flow edge go onto the stack, and every
      // untouched node goes into pending.
      if (this.touchedNodes[node.Index] && this.flowInDegrees2[node.Index] == 0)
        nodeList.Add(node);
      if (!this.touchedNodes[node.Index])
        this.pendingNodes.Add(node);
    }
    for (inodeCursor = !this.UseRandomSelection ? nodeList.Nodes() : this.ShuffleNodes(nodeList.Nodes()); inodeCursor.Ok; inodeCursor.Next())
      this.sourceStack.Push(inodeCursor.Node);
    this.visited = new bool[this.Graph.NodeCount];
    this.processed = new bool[this.Graph.NodeCount];
    while (result.Count < this.Graph.NodeCount)
    {
      while (!this.sourceStack.IsEmpty())
      {
        zaldaNia.Algorithms.Node node1 = this.sourceStack.PopNode();
        this.processed[node1.Index] = true;
        // A popped node with plain outgoing flow edges left is only marked processed; it is pushed
        // again when the last of them is counted down below.
        if (this.nonFlowCounts[node1.Index] == 0)
        {
          result.Add(node1);
          if (this.visited[node1.Index])
            throw new System.Exception("UpwardGT: already seen node " + node1?.ToString());
          this.visited[node1.Index] = true;
          for (zaldaNia.Algorithms.IEdgeCursor inEdgeCursor = !this.UseRandomSelection ? node1.GetInEdgeCursor(null) : this.ShuffleEdges(node1.GetInEdgeCursor(null)); inEdgeCursor.Ok; inEdgeCursor.Next())
          {
            zaldaNia.Algorithms.Edge edge = inEdgeCursor.Edge;
            zaldaNia.Algorithms.Node source;
            // The source of a costly incoming flow edge is pushed once all its costly outgoing flow
            // edges are placed.
            if (this.edgeCosts.GetBool(edge) && this.IsFlowEdge(edge) && --this.flowInDegrees2[edge.Source.Index] == 0)
            {
              source = edge.Source;
              this.sourceStack.Push(source);
            }
          }
          for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = node1.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next())
          {
            zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
            zaldaNia.Algorithms.Node node2 = edge.Opposite(node1);
            int index = node2.Index;
            // An unemitted neighbour whose plain flow edge leads to node1 has one fewer such edge
            // left.
            if (!this.visited[index] && this.IsCountedOutEdge(node2, edge))
            {
              --this.nonFlowCounts[index];
              if (this.IsReadySource(node2))
                this.sourceStack.Push(node2);
            }
            // Degrees falls for every neighbour, visited or not.
            --this.Degrees[index];
          }
        }
      }
      // Pending phase: prefers Ready, the untouched neighbours of the last node emitted here, then
      // all pending nodes, and stops once EmitNode pushes a freed source.
      this.pushedNewSource = false;
      while (!this.pendingNodes.IsEmpty())
      {
        if (!this.pushedNewSource)
        {
          this.CollectMinimumDegree(this.Ready, this.Candidates);
          if (this.Candidates.IsEmpty())
            this.CollectMinimumDegree(this.pendingNodes, this.Candidates);
          // No pending node is free of plain outgoing flow edges.
          if (this.Candidates.IsEmpty())
            throw new System.Exception("UpwardGT: Graph contains a directed circle");
          this.EmitNode(this.pendingNodes, this.Candidates, this.Ready, result);
        }
        else
          break;
      }
      if (this.sourceStack.IsEmpty() && this.pendingNodes.IsEmpty() && result.Count < this.Graph.NodeCount)
        throw new System.Exception("UpwardGT: Graph contains a directed circle");
    }
    // Emission starts from nodes with no outgoing flow edges left; reversing puts the node emitted
    // last first.
    result.Reverse();
    return result;
  }

  /// <summary>
  /// Recounts from scratch without the base counts. Example: a node with one costly flow out-edge,
  /// one plain flow out-edge and one non-flow edge gets 1 and 1, its Degrees entry is its full
  /// degree, and both ends of the costly edge become touched.
  /// </summary>
  protected override void CountDegrees()
  {
    this.touchedNodes = new bool[this.Graph.NodeCount];
    this.Degrees = new int[this.Graph.NodeCount];
    this.flowInDegrees2 = new int[this.Graph.NodeCount];
    this.nonFlowCounts = new int[this.Graph.NodeCount];
    for (zaldaNia.Algorithms.INodeCursor nodeCursor = this.Graph.GetNodeCursor(); nodeCursor.Ok; nodeCursor.Next())
    {
      zaldaNia.Algorithms.Node node = nodeCursor.Node;
      int num1 = 0;
      int num2 = 0;
      for (zaldaNia.Algorithms.IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null); outEdgeCursor.Ok; outEdgeCursor.Next())
      {
        zaldaNia.Algorithms.Edge edge = outEdgeCursor.Edge;
        if (this.IsFlowEdge(edge))
        {
          if (this.edgeCosts.GetBool(edge))
          {
            ++num1;
            this.touchedNodes[edge.Source.Index] = true;
            this.touchedNodes[edge.Target.Index] = true;
          }
          else
            ++num2;
        }
      }
      this.Degrees[node.Index] = node.Degree;
      this.flowInDegrees2[node.Index] = num1;
      this.nonFlowCounts[node.Index] = num2;
    }
  }

  /// <summary>
  /// Same selection as the base class, but filtered on remaining plain outgoing flow edges instead
  /// of weighted in-edges.
  /// </summary>
  protected override void CollectMinimumDegree(ObjectArrayList nodes, ObjectArrayList result)
  {
    result.Clear();
    int num = int.MaxValue;
    for (int index = 0; index < nodes.Count; ++index)
    {
      zaldaNia.Algorithms.Node node = (zaldaNia.Algorithms.Node) nodes[index];
      int numOpenOutEdges = this.Degrees[node.Index];
      if (this.nonFlowCounts[node.Index] <= 0)
      {
        if (numOpenOutEdges < num)
        {
          num = numOpenOutEdges;
          result.Clear();
        }
        if (numOpenOutEdges == num)
          result.Add(node);
      }
    }
  }

  public override void EmitNode(ObjectArrayList pending, ObjectArrayList candidates, ObjectArrayList ready, zaldaNia.Algorithms.NodeList result)
  {
    zaldaNia.Algorithms.Node node = this.UseRandomSelection ? this.PickRandomNode(candidates) : (zaldaNia.Algorithms.Node) candidates[0];
    int index1 = pending.IndexOf(node);
    if (index1 >= 0)
    {
      pending.RemoveAt(index1);
    }
    result.Add(node);
    this.visited[node.Index] = true;
    ready.Clear();
    // Unlike the base class, this lowers the plain outgoing count of a neighbour whose flow edge
    // points at the node, may push that neighbour as a ready source, offers only untouched
    // neighbours as ready, and lowers Degrees for visited neighbours too.
    for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = node.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next())
    {
      zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
      zaldaNia.Algorithms.Node other = edge.Opposite(node);
      int index2 = other.Index;
      if (!this.visited[index2])
      {
        if (this.IsCountedOutEdge(other, edge))
        {
          --this.nonFlowCounts[index2];
          if (this.IsReadySource(other))
          {
            this.sourceStack.Push(other);
            this.pushedNewSource = true;
          }
        }
        if (!this.touchedNodes[index2])
          ready.Add(other);
      }
      --this.Degrees[index2];
    }
  }

  private zaldaNia.Algorithms.IEdgeCursor ShuffleEdges(zaldaNia.Algorithms.IEdgeCursor edgeCursor)
  {
    // Copies the cursor's edges into an array, shuffles it with RandomSource and returns a cursor
    // over the shuffled copy.
    zaldaNia.Algorithms.Edge[] edgeArray = new zaldaNia.Algorithms.EdgeList(edgeCursor).ToEdgeArray();
    this.RandomSource.Shuffle(edgeArray);
    return new zaldaNia.Algorithms.EdgeList(edgeArray).Edges();
  }

  private zaldaNia.Algorithms.INodeCursor ShuffleNodes(zaldaNia.Algorithms.INodeCursor nodeCursor)
  {
    zaldaNia.Algorithms.Node[] nodeArray = new zaldaNia.Algorithms.NodeList(nodeCursor).ToNodeArray();
    this.RandomSource.Shuffle(nodeArray);
    return new zaldaNia.Algorithms.NodeList(nodeArray).Nodes();
  }

  private bool IsReadySource(zaldaNia.Algorithms.Node node)
  {
    if (this.touchedNodes[node.Index] && this.processed[node.Index])
      return this.nonFlowCounts[node.Index] == 0;
    else
      return false;
  }

  private bool IsCountedOutEdge(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.Edge edge)
  {
    if (!this.edgeCosts.GetBool(edge) && this.IsFlowEdge(edge))
      return edge.Source == node;
    else
      return false;
  }

  private bool IsFlowEdge(zaldaNia.Algorithms.Edge edge)
  {
    return this.edgeWeights.GetInt(edge) == 1;
  }

  public override void Sequence(zaldaNia.Algorithms.NodeList result)
  {
    // Clearing matters because SequenceNodes loops until result holds as many entries as the graph
    // has nodes.
    result.Clear();
    this.SequenceNodes(result);
  }
}
