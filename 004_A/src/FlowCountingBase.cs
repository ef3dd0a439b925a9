/// <summary>
/// Extends the node sequencer with a second per-node count: the number of incoming edges whose
/// weight from edgeWeights is 1. Setting Graph allocates that array, CountDegrees refills it after
/// the base counts, CollectMinimumDegree offers only nodes whose count has dropped to zero, and
/// EmitNode lowers the counts of unvisited neighbours as each node is placed. SetEdgeWeights and
/// the Graph setter therefore have to run before CountDegrees.
/// </summary>
internal class FlowCountingBase : NodeSequencer
{
  protected zaldaNia.Algorithms.IDataProvider edgeWeights;
  protected int[] flowInDegrees;

  public override zaldaNia.Algorithms.Graph Graph
  {
    set
    {
      base.Graph = value;
      this.flowInDegrees = new int[value.NodeCount];
    }
  }

  public virtual void SetEdgeWeights(zaldaNia.Algorithms.IDataProvider provider)
  {
    this.edgeWeights = provider;
  }

  protected override void CountDegrees()
  {
    base.CountDegrees();
    for (int index = 0; index < this.Graph.N; ++index)
      this.flowInDegrees[index] = 0;
    for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = this.Graph.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next())
    {
      zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
      if (this.edgeWeights.GetInt(edge) == 1)
        ++this.flowInDegrees[edge.Target.Index];
    }
  }

  /// <summary>
  /// Keeps every lowest-degree node among those with no remaining weighted in-edges. Example: A
  /// (degree 3, count 0), B (degree 2, count 0) and C (degree 2, count 1) give [B]; C is skipped
  /// despite its low degree. The result is empty when every node still has a weighted in-edge.
  /// </summary>
  protected override void CollectMinimumDegree(ObjectArrayList nodes, ObjectArrayList result)
  {
    result.Clear();
    int num = int.MaxValue;
    for (int index = 0; index < nodes.Count; ++index)
    {
      zaldaNia.Algorithms.Node node = (zaldaNia.Algorithms.Node) nodes[index];
      int numOpenOutEdges = this.Degrees[node.Index];
      if (this.flowInDegrees[node.Index] <= 0)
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
    // Candidates must be non-empty; without random selection the first one is taken.
    zaldaNia.Algorithms.Node node = this.UseRandomSelection ? this.PickRandomNode(candidates) : (zaldaNia.Algorithms.Node) candidates[0];
    int index1 = pending.IndexOf(node);
    if (index1 >= 0)
      pending.RemoveAt(index1);
    result.Add(node);
    ready.Clear();
    this.Visited[node.Index] = true;
    for (zaldaNia.Algorithms.IEdgeCursor edgeCursor = node.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next())
    {
      zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
      zaldaNia.Algorithms.Node other = edge.Opposite(node);
      int index2 = other.Index;
      if (!this.Visited[index2])
      {
        // Only a neighbour that is the target of a weighted edge from the emitted node loses a
        // count, while Degrees drops for every unvisited neighbour, and each of those is offered
        // as ready.
        if (this.edgeWeights.GetInt(edge) == 1 && edge.Target.Index == index2)
          --this.flowInDegrees[index2];
        --this.Degrees[index2];
        ready.Add(other);
      }
    }
  }

  public FlowCountingBase()
  {
  }
}
