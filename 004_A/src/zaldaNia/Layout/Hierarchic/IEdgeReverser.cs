using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Hierarchic
{
  /// <summary>
  /// Reverses edges so that all of them point downwards, and turns them back at the end.
  /// </summary>
  public interface IEdgeReverser
  {
    void Reverse(LayoutGraph graph, ILayoutDataProvider layoutDataProvider, Edge edge);

    /// <summary>
    /// Reverses every edge whose source lies in a lower layer than its target.
    /// </summary>
    void NormalizeEdges(LayoutGraph graph, ILayoutDataProvider layoutDataProvider);

    void RestoreEdgeDirections(LayoutGraph graph, ILayoutDataProvider layoutDataProvider);
  }
}
