using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

/// <summary>
/// Evenly spaced slots along one side of a node (GridLayoutBase and its port locators): edges are
/// added, then each call of Weight or Cost hands out the next slot.
/// </summary>
public interface IGraphNetwork
{
  void AddEdge(Edge edge);

  void RemoveEdge(Edge edge);

  /// <summary>
  /// The number of edges added.
  /// </summary>
  int NodeCount();

  EdgeList Edges();

  /// <summary>
  /// The next y slot; each call consumes one.
  /// </summary>
  double Weight();

  /// <summary>
  /// The next x slot; each call consumes one.
  /// </summary>
  double Cost();

  /// <summary>
  /// The extent of all slots plus the bottom margin.
  /// </summary>
  double Damping();

  void LeftMargin(double value);

  void BottomMargin(double value);

  /// <summary>
  /// The point of the slot coordinates in the node's frame.
  /// </summary>
  YPoint PointAt(double first, double second);

  YPoint ProjectPoint(double first, double second);
}
