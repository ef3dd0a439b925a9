using zaldaNia.Algorithms;

/// <summary>
/// Links the segments of two <see cref="LabelBox"/>es of one shape graph and measures the
/// drawing they give, for <see cref="CrossingMinimizer"/>.
/// </summary>
internal class CrossingCounter
{
  private LabelBox horizontalBox;
  private LabelBox verticalBox;

  public CrossingCounter(LabelBox horizontalBox, LabelBox verticalBox)
  {
    this.horizontalBox = horizontalBox;
    this.verticalBox = verticalBox;
  }

  /// <summary>
  /// Sets the two ends of every segment of each box to the segments of the other box that hold the
  /// segment's first and last node, so a segment spans the layers of its neighbours.
  /// </summary>
  public virtual void Initialize(OrthogonalShapeGraph shapeGraph)
  {
    CrossingCounter.LinkEnds(this.horizontalBox, this.verticalBox);
    CrossingCounter.LinkEnds(this.verticalBox, this.horizontalBox);
  }

  private static void LinkEnds(LabelBox box, LabelBox other)
  {
    ICursor cursor = box.GetSegmentCursor();
    while (cursor.Ok)
    {
      ShapeSegment segment = (ShapeSegment) cursor.Current;
      segment.SetNeighbors(other.GetNodeSegment(segment.FirstNode), other.GetNodeSegment(segment.LastNode));
      cursor.Next();
    }
  }

  /// <summary>
  /// The total length of all edges of the shape graph in the current layers, horizontal edges
  /// measured in the horizontal box and vertical ones in the vertical box. The sweeps stop once
  /// this no longer falls.
  /// </summary>
  public static int CountCrossings(OrthogonalShapeGraph shapeGraph, LabelBox horizontalBox, LabelBox verticalBox)
  {
    int total = 0;
    IEdgeCursor edgeCursor = shapeGraph.GetGraph().GetEdgeCursor();
    while (edgeCursor.Ok)
    {
      Edge edge = edgeCursor.Edge;
      OrthogonalDirection direction = shapeGraph.GetEdgeDirectionSymbol(edge);
      if (direction.IsSameDirection(OrthogonalDirection.Right))
        total += horizontalBox.GetNodeSegment(edge.Target).Layer - horizontalBox.GetNodeSegment(edge.Source).Layer;
      if (direction.IsSameDirection(OrthogonalDirection.Down))
        total += verticalBox.GetNodeSegment(edge.Target).Layer - verticalBox.GetNodeSegment(edge.Source).Layer;
      edgeCursor.Next();
    }
    return total;
  }
}
