namespace zaldaNia.Algorithms
{
  /// <summary>
  /// Computes an order of the nodes of a graph, e.g. the order of the nodes on a circle.
  /// </summary>
  public interface INodeSequencer
  {
    /// <summary>
    /// Returns a cursor over all nodes of the given graph in the computed order.
    /// </summary>
    INodeCursor Nodes(Graph graph);
  }
}
