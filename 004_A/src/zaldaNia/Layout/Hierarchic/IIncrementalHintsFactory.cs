using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Hierarchic
{
  /// <summary>
  /// Makes the hint objects that mark nodes and edges for incremental layout; the hints go into
  /// the data provider under HierarchicLayout.IncrementalHintsDpKey.
  /// </summary>
  public interface IIncrementalHintsFactory
  {
    /// <summary>
    /// The node is placed anew: both its layer and its place in the layer are chosen freely.
    /// </summary>
    object CreateLayerIncrementallyHint(object forNode);

    /// <summary>
    /// The node or edge keeps its layer and gets a new place in the sequence.
    /// </summary>
    object CreateSequenceIncrementallyHint(object forItem);

    object CreateEdgeLayerHint(Edge edge);

    object CreateEdgeSequenceHint(Edge edge);

    /// <summary>
    /// The group and its contents are placed anew.
    /// </summary>
    object CreateIncrementalGroupHint(object forItemId);

    object CreateUseExactCoordinatesHint(object forNode);

    object CreateUseExactLayerCoordinatesHint(object forNodeId);

    object CreateUseExactSequenceCoordinatesHint(object forNodeId);
  }
}
