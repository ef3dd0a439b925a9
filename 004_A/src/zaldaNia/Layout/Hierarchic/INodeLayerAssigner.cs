using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Hierarchic
{
  /// <summary>
  /// Assigns each node a layer number without building the layers.
  /// </summary>
  public interface INodeLayerAssigner
  {
    /// <summary>
    /// Writes each node's layer into layerID, adds the edges that must be reversed to
    /// reversedEdges and returns the number of layers.
    /// </summary>
    int AssignNodeLayer(LayoutGraph graph, INodeMap layerID, EdgeList reversedEdges);
  }
}
