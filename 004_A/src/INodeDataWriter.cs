using zaldaNia.Algorithms;
using zaldaNia.Layout;
using zaldaNia.Layout.Hierarchic;

/// <summary>
/// The writable side of a hierarchic node record: the layout stages move the node between layers
/// and groups through it.
/// </summary>
public interface INodeDataWriter : INodeData
{
  /// <summary>
  /// Sets the group node the node belongs to.
  /// </summary>
  void SetNode(Node groupNode);

  void SetSwimlane(SwimlaneDescriptor swimlane);

  void SetLayer(ILayer layer);

  void SetIndex(int index);

  NodeHalo Halo();

  /// <summary>
  /// Registers the same-layer edge with the node and returns its cell in the node's list of
  /// same-layer edges.
  /// </summary>
  ListCell GetCell(Edge sameLayerEdge);

  void SetCell(ListCell cell);
}
