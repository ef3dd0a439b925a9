using zaldaNia.Algorithms;

/// <summary>
/// The port slots of a node for the hierarchic layout's self-loops and ports, side by side: per
/// side (0 to 3) three slot sets, and the edges stored with the node.
/// </summary>
public interface IEdgeStore
{
  IGraphNetwork GetNetwork(int side);

  IGraphNetwork GetTargetNetwork(int side);

  IGraphNetwork GetLayerNetwork(int side);

  /// <summary>
  /// The length of the side: the node width for sides 0 and 2, its height for 1 and 3.
  /// </summary>
  double GetWeight(int side);

  /// <summary>
  /// The number of edges in the side's three slot sets.
  /// </summary>
  int GetIndex(int side);

  double GetScale(int side);

  double GetOffset(int side);

  /// <summary>
  /// The stored edges, or null before the first StoreEdge.
  /// </summary>
  EdgeList Edges();

  ListCell FirstCell();

  void StoreEdge(Edge edge);
}
