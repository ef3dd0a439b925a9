/*
 * Turns the edges of each face of the shape graph into a cyclic sequence of LayerEdge entries and
 * rewrites that sequence until no rewrite applies. A rewrite collapses a kind 1, kind 0, kind 0
 * run near the tail into one kind 0 entry. It also adds separation constraints between the outer
 * segment lists in the horizontal or vertical box. PlaceLabel stores the graph and boxes in fields
 * that the other methods read, so it comes first.
 */
using zaldaNia.Algorithms;

internal class EdgeRotationPass : ILabelPlacer
{
  private LabelBox horizontalBox;
  private LabelBox verticalBox;
  private OrthogonalShapeGraph shapeGraph;

  public virtual void PlaceLabel(OrthogonalShapeGraph graph, LabelBox horizontal, LabelBox vertical)
  {
    this.shapeGraph = graph;
    this.horizontalBox = horizontal;
    this.verticalBox = vertical;
    this.ProcessNodes();
  }

  public virtual void ProcessNodes()
  {
    IBendCursor faceCursor = this.shapeGraph.GetFaceCursor();
    while (faceCursor.Ok)
    {
      this.RotateUntilStable(this.BuildEdgeSequence(faceCursor.GetBend()));
      faceCursor.Next();
    }
  }

  private void RotateUntilStable(YList sequence)
  {
    int count = sequence.Count;
    int unchanged = 0;
    // After each failed attempt the sequence turns one step, so count failures in a row means
    // every rotation was tried. Each success removes two entries and resets the count, which
    // bounds the loop.
    while (unchanged < count)
    {
      if (this.TryRewrite(sequence))
      {
        unchanged = 0;
        count = sequence.Count;
      }
      else
      {
        sequence.Add(sequence.Pop());
        ++unchanged;
      }
    }
  }

  private YList BuildEdgeSequence(Face face)
  {
    YList sequence = new YList();
    IEdgeCursor edgeCursor = face.GetEdgeCursor();
    while (edgeCursor.Ok)
    {
      Edge edge = edgeCursor.Edge;
      // Angle 2 adds nothing. Angles 1 and 3 add one entry of kind 0 or 1, angle 4 adds two, and
      // any other value adds none.
      if (this.shapeGraph.GetEdgeAngle(edge) != 2)
      {
        LabelBox nodeBox;
        LabelBox edgeBox;
        if ((object) this.shapeGraph.GetEdgeDirectionSymbol(edge) == (object) OrthogonalDirection.Up || (object) this.shapeGraph.GetEdgeDirectionSymbol(edge) == (object) OrthogonalDirection.Down)
        {
          nodeBox = this.verticalBox;
          edgeBox = this.horizontalBox;
        }
        else
        {
          nodeBox = this.horizontalBox;
          edgeBox = this.verticalBox;
        }
        ShapeSegment edgeSegment = edgeBox.GetEdgeSegment(edge);
        Node source = edge.Source;
        SegmentList edgeSegments = new SegmentList(edgeSegment);
        SegmentList nodeSegments = new SegmentList(nodeBox.GetNodeSegment(source));
        switch (this.shapeGraph.GetEdgeAngle(edge))
        {
          case 1:
            sequence.Add(new LayerEdge(nodeSegments, edgeSegments, 0, this.shapeGraph.GetEdgeDirectionSymbol(edge), 2));
            break;
          case 3:
            sequence.Add(new LayerEdge(nodeSegments, edgeSegments, 1, this.shapeGraph.GetEdgeDirectionSymbol(edge), 2));
            break;
          case 4:
            OrthogonalDirection rotatedDirection = this.shapeGraph.GetEdgeDirectionSymbol(edge).RotateCounterclockwise();
            // Angle 4 first adds a kind 1 entry with the two lists swapped and the direction
            // turned counterclockwise, then the usual kind 1 entry.
            sequence.Add(new LayerEdge(edgeSegments, nodeSegments, 1, rotatedDirection, 2));
            sequence.Add(new LayerEdge(nodeSegments, edgeSegments, 1, this.shapeGraph.GetEdgeDirectionSymbol(edge), 2));
            break;
        }
      }
      edgeCursor.Next();
    }
    return sequence;
  }

  public virtual bool TryRewrite(YList sequence)
  {
    if (sequence.Count < 4)
      return false;
    ListCell lastCell = sequence.LastCell;
    LayerEdge last = (LayerEdge) lastCell.Info;
    ListCell secondLastCell = lastCell.Pred();
    LayerEdge secondLast = (LayerEdge) secondLastCell.Info;
    ListCell thirdLastCell = secondLastCell.Pred();
    LayerEdge thirdLast = (LayerEdge) thirdLastCell.Info;
    LayerEdge fourthLast = (LayerEdge) thirdLastCell.Pred().Info;
    // Needs a kind 1 entry fourth from the end, followed by two kind 0 entries; the last entry can
    // be of any kind.
    if (fourthLast.GetKind() != 1 || thirdLast.GetKind() != 0 || secondLast.GetKind() != 0)
      return false;
    sequence.PopLast();
    sequence.PopLast();
    sequence.PopLast();
    sequence.PopLast();
    // Four tail entries become two, so [1,0,0,x] becomes [0,x]. The new entry runs from the
    // fourth-last's source list to the second-last's target list.
    sequence.Add(new LayerEdge(fourthLast.GetSourceList(), secondLast.GetTargetList(), 0, secondLast.GetDirection(), 2));
    sequence.Add(last);
    SegmentList from = fourthLast.GetSourceList();
    SegmentList to = last.GetTargetList();
    // The removed kind 1 entry's direction picks the box and the pair order. Left and Up keep the
    // order from-to, while Right and Down reverse it. Any other direction adds no constraint but
    // still counts as a rewrite.
    if (fourthLast.GetDirection().IsSameDirection(OrthogonalDirection.Left))
    {
      SegmentList.ApplyToPairs(this.horizontalBox, from, to, 1);
      return true;
    }
    if (fourthLast.GetDirection().IsSameDirection(OrthogonalDirection.Right))
    {
      SegmentList.ApplyToPairs(this.horizontalBox, to, from, 1);
      return true;
    }
    if (fourthLast.GetDirection().IsSameDirection(OrthogonalDirection.Down))
    {
      SegmentList.ApplyToPairs(this.verticalBox, to, from, 1);
      return true;
    }
    if (!fourthLast.GetDirection().IsSameDirection(OrthogonalDirection.Up))
      return true;
    SegmentList.ApplyToPairs(this.verticalBox, from, to, 1);
    return true;
  }
}
