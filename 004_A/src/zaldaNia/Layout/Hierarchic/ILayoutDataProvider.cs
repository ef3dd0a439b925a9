using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Hierarchic
{
  /// <summary>
  /// Provides local layout data associated with the nodes and
  /// edges of a graph.
  /// When invoking several stages of the layout algorithm in a row, implementations of
  /// ILayoutDataProvider must make sure that the provided local layout data configure
  /// the algorithm as intended. This applies in particular to multiple invocations
  /// of <see cref="ILayerer" /> rankers.
  /// </summary>
  public interface ILayoutDataProvider
  {
    /// <summary>
    /// Gives the INodeData for the node.
    /// </summary>
    INodeData GetNodeData(Node node);

    /// <summary>
    /// Gives the IEdgeData for the edge; the layout stages read edge settings through this record.
    /// </summary>
    IEdgeData GetEdgeData(Edge edge);
  }
}
