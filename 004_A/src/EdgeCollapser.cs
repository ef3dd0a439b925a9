/// <summary>
/// Collapses parallel edges so that each pair of adjacent nodes keeps one visible representative
/// edge. CollapseParallelEdges walks every node's incident edges using a node map from neighbour to
/// the current representative. Each duplicate is hidden in the graph, pushed onto a shared hidden
/// list and appended to a list stored for the representative in an edge map. A duplicate takes over
/// as representative when it has edge state 1 and the current one does not, or when it is preferred
/// and the current one is not; the stored list then moves to it. GetMultiplicity and SplitEdges
/// read these results afterwards. ReleaseEdgeMap disposes the edge map, so it has to come last.
/// </summary>
internal class EdgeCollapser
{
  private zaldaNia.Algorithms.IDataProvider edgeStates;
  private zaldaNia.Algorithms.IDataProvider preferredEdges;
  private zaldaNia.Algorithms.EdgeList hiddenEdges;
  private zaldaNia.Algorithms.IEdgeMap collapsedEdges;
  private zaldaNia.Algorithms.Graph graph;

  public EdgeCollapser(zaldaNia.Algorithms.Graph graph, zaldaNia.Algorithms.IDataProvider edgeStates, zaldaNia.Algorithms.IDataProvider preferredEdges)
  {
    this.graph = graph;
    this.edgeStates = edgeStates;
    this.preferredEdges = preferredEdges;
    this.hiddenEdges = new zaldaNia.Algorithms.EdgeList();
    this.collapsedEdges = this.graph.CreateEdgeMap();
  }

  public virtual void CollapseParallelEdges()
  {
    // Holds neighbour to representative only for the node being scanned; the second loop below
    // resets its entries before the next node.
    zaldaNia.Algorithms.INodeMap nodeMap = this.graph.CreateNodeMap();
    zaldaNia.Algorithms.INodeCursor nodeCursor = this.graph.GetNodeCursor();
    while (nodeCursor.Ok)
    {
      zaldaNia.Algorithms.Node node = nodeCursor.Node;
      for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = node.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next())
      {
        zaldaNia.Algorithms.Edge edge1 = edgeCursor.Edge;
        zaldaNia.Algorithms.Node other = edge1.Opposite(node);
        zaldaNia.Algorithms.Edge edge2 = (zaldaNia.Algorithms.Edge) nodeMap.Get(other);
        if (edge2 != edge1)
        {
          if (edge2 == null)
          {
            nodeMap.Set(other, edge1);
          }
          else
          {
            if (this.collapsedEdges.Get(edge2) == null)
              this.collapsedEdges.Set(edge2, new zaldaNia.Algorithms.EdgeList());
            // Since && binds tighter than ||, this reads (old not state 1 and new state 1) or (old
            // not preferred and new preferred), so a preferred edge can also replace a state-1
            // edge.
            if (!this.IsUpward(edge2) && this.IsUpward(edge1) || !this.preferredEdges.GetBool(edge2) && this.preferredEdges.GetBool(edge1))
            {
              // Example: edges a, b and c join u and v. a is stored first and b is hidden into a's
              // list {b}. If c has state 1 and a does not, the list moves to c and becomes {b, a},
              // so GetMultiplicity(c) is 3 and both a and b are hidden.
              zaldaNia.Algorithms.EdgeList edgeList = (zaldaNia.Algorithms.EdgeList) this.collapsedEdges.Get(edge2);
              nodeMap.Set(other, edge1);
              this.collapsedEdges.Set(edge1, edgeList);
              this.collapsedEdges.Set(edge2, null);
              edgeList.Add(edge2);
              this.hiddenEdges.Push(edge2);
              this.graph.Hide(edge2);
            }
            else
            {
              ((zaldaNia.Algorithms.EdgeList) this.collapsedEdges.Get(edge2)).Add(edge1);
              this.hiddenEdges.Push(edge1);
              this.graph.Hide(edge1);
            }
          }
        }
      }
      for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = node.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next())
      {
        zaldaNia.Algorithms.Node other = edgeCursor.Edge.Opposite(node);
        nodeMap.Set(other, null);
      }
      nodeCursor.Next();
    }
    this.graph.DisposeNodeMap(nodeMap);
  }

  public virtual int GetMultiplicity(zaldaNia.Algorithms.Edge edge)
  {
    // Counts the edge itself plus every edge collapsed into it; an edge that was hidden, replaced
    // or never had duplicates reports 1.
    int num = 1;
    if (this.collapsedEdges.Get(edge) != null)
      num += ((zaldaNia.Algorithms.EdgeList) this.collapsedEdges.Get(edge)).Count;
    return num;
  }

  public virtual void ReleaseEdgeMap()
  {
    this.graph.DisposeEdgeMap(this.collapsedEdges);
  }

  public virtual void SplitEdges(PlanarizedEmbedding embedding, zaldaNia.Algorithms.EdgeList otherEdges, zaldaNia.Algorithms.EdgeList upwardEdges)
  {
    // Splits every hidden duplicate by edge state: state 1 goes to upwardEdges and any other state
    // to otherEdges; both lists are appended to, not cleared.
    for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = this.hiddenEdges.Edges(); edgeCursor.Ok; edgeCursor.Next())
    {
      zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
      if (this.IsUpward(edge))
        upwardEdges.Add(edge);
      else
        otherEdges.Add(edge);
    }
  }

  private bool IsUpward(zaldaNia.Algorithms.Edge edge)
  {
    return this.edgeStates.GetInt(edge) == 1;
  }
}
