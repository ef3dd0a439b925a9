using System.Collections.Generic;
using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Hierarchic
{
  /// <summary>
  /// Sequence constraints as the sequencer sees them: which nodes must come before which inside
  /// a layer.
  /// </summary>
  public interface INodeOrdering
  {
    /// <summary>
    /// Forgets what an earlier run computed.
    /// </summary>
    void Reset();

    bool IsSameLayer(Graph graph, Node source, Node target);

    /// <summary>
    /// Reorders positions inside each range so the constraints hold.
    /// </summary>
    void SortOrders(Graph graph, int[] positions, int[] ranges);

    void BuildLayers(Graph graph, ILayers layers, ILayoutDataProvider layoutData);

    /// <summary>
    /// Comparer of nodes that puts constrained nodes in their required order.
    /// </summary>
    IComparer<object> CreateComparer(Graph graph, YList[] layers, int[] ranks);

    void ApplyPriorities(Graph graph, ILayoutDataProvider layoutData, bool incremental);

    void AssignLayers(Graph graph, ILayoutDataProvider layoutData, bool incremental);
  }
}
