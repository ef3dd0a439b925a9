using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

/// <summary>
/// Evenly spaced slots along one side of a node (GridLayoutBase and its port locators): edges are
/// added, then each call of NextSlotY or NextSlotX hands out the next slot.
/// </summary>
public interface IGraphNetwork
{
  void AddEdge(Edge edge);

  void PrependEdge(Edge edge);

  /// <summary>
  /// The number of edges added.
  /// </summary>
  int EdgeCount();

  EdgeList Edges();

  /// <summary>
  /// The next y slot; each call consumes one.
  /// </summary>
  double NextSlotY();

  /// <summary>
  /// The next x slot; each call consumes one.
  /// </summary>
  double NextSlotX();

  /// <summary>
  /// The extent of all slots plus the bottom margin.
  /// </summary>
  double PaddedExtentY();

  void SetOriginY(double value);

  void SetSpacingAndBottomPadding(double value);

  /// <summary>
  /// The point of the slot coordinates in the node's frame.
  /// </summary>
  YPoint PointAt(double first, double second);

  YPoint ProjectPoint(double first, double second);
}
