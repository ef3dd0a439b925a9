/*
 * Builds separation constraints for one label box with a sweep line, then re-ranks that box,
 * alternating between the vertical box swept Down and the horizontal box swept Right. AlignLabel
 * counts crossings after each sweep. It continues only while the count strictly drops, the abort
 * handler stays quiet and the time budget holds. SweepSide opens each segment at its previous
 * neighbour's layer and closes it at its next neighbour's layer. It keeps the active segments in
 * layer order and links each new segment to the nearest suitable active segments on both sides.
 * CompactionRanker or SimplexRanker then resolves the new constraints, as PostProcessMode selects.
 */
using System.Collections.Generic;
using zaldaNia.Algorithms;

internal class CrossingMinimizer : ILabelAligner
{
  public const int ModeCompact = 0;
  public const int ModeSimplex = 1;
  public const int ModeSimplexWithCompaction = 2;
  /// <summary>
  /// The default of 2 selects SimplexRanker. A value outside 0 to 2 leaves the box without any
  /// post-processing after a sweep.
  /// </summary>
  private int postProcessMode = 2;
  private long timeBudget = long.MaxValue;
  private long startTime;
  private AbortHandler abortHandler;

  public virtual int PostProcessMode
  {
    get
    {
      return this.postProcessMode;
    }
    set
    {
      this.postProcessMode = value;
    }
  }

  public virtual long TimeBudget
  {
    get
    {
      return this.timeBudget;
    }
    set
    {
      // The setter stores value; long.MaxValue turns off the time check
      // in CanContinue.
      this.timeBudget = value;
    }
  }

  public virtual void AlignLabel(OrthogonalShapeGraph shapeGraph, LabelBox horizontalBox, LabelBox verticalBox)
  {
    // CanContinue runs before every sweep and reads the start time and abort handler from these
    // fields.
    this.startTime = LangSupport.GetFixedTimeMillis();
    this.abortHandler = AbortHandler.GetFromGraph(shapeGraph.GetGraph());
    new CrossingCounter(horizontalBox, verticalBox).Initialize(shapeGraph);
    // Starting at int.MaxValue lets any real crossing count from the first sweep pass as an
    // improvement.
    int lastCrossings = int.MaxValue;
    int nextPass = 0;
    // Pass 1 sweeps the vertical box and pass 0 the horizontal one. Each branch sets the other as
    // next, so sweeps alternate vertical, horizontal, vertical and so on. The loop ends right
    // after the first sweep that leaves the count equal or higher.
    int pass = 1;
    bool improved = true;
    while (improved)
    {
      if (!this.CanContinue(shapeGraph.GetGraph()))
        break;
      improved = false;
      if (pass == 1)
      {
        nextPass = 0;
        this.SweepSide(shapeGraph, verticalBox, OrthogonalDirection.Down);
        int crossings = CrossingCounter.CountCrossings(shapeGraph, horizontalBox, verticalBox);
        if (crossings < lastCrossings)
          improved = true;
        lastCrossings = crossings;
      }
      else if (pass == 0)
      {
        nextPass = 1;
        this.SweepSide(shapeGraph, horizontalBox, OrthogonalDirection.Right);
        int crossings = CrossingCounter.CountCrossings(shapeGraph, horizontalBox, verticalBox);
        if (crossings < lastCrossings)
          improved = true;
        lastCrossings = crossings;
      }
      pass = nextPass;
    }
  }

  private bool CanContinue(Graph graph)
  {
    if (this.abortHandler.Check())
      return false;
    // The clock is read only for graphs with 20 or more edges and a budget other than
    // long.MaxValue. For example, a budget of 500 with 600 ms elapsed stops the loop.
    if (graph.EdgeCount >= 20 && this.timeBudget != long.MaxValue)
    {
      long now = LangSupport.GetFixedTimeMillis();
      if (this.timeBudget <= now - this.startTime)
        return false;
    }
    return true;
  }

  public virtual void SweepSide(OrthogonalShapeGraph shapeGraph, LabelBox box, OrthogonalDirection direction)
  {
    // Clearing first means each sweep rebuilds the constraints from the layers as they are now.
    box.ResetConstraints();
    ICursor cursor = this.BuildEventList(box.GetSegmentCursor()).Cursor();
    CrossingMinimizer.SweepList sweepList = new CrossingMinimizer.SweepList(box);
    while (cursor.Ok)
    {
      CrossingMinimizer.SweepEvent sweepEvent = (CrossingMinimizer.SweepEvent) cursor.Current;
      switch (sweepEvent.Kind)
      {
        case 1:
          sweepList.Remove(sweepEvent.Segment);
          break;
        case 0:
          ShapeSegment segment = sweepEvent.Segment;
          ListCell insertedCell = sweepList.Insert(segment);
          // The new segment's start layer decides below where each neighbour walk stops.
          int startLayer = segment.Previous.Layer;
          ListCell predecessorCell = insertedCell.Pred();
          while (predecessorCell != null)
          {
            ShapeSegment predecessor = (ShapeSegment) predecessorCell.Info;
            // Neighbours on the same layer as the new segment, or joined to it by a step, are
            // passed over and get no constraint.
            while (predecessor != null && (predecessor.Layer == segment.Layer || CrossingMinimizer.IsJoinedByStep(segment, predecessor)))
            {
              predecessorCell = predecessorCell.Pred();
              predecessor = predecessorCell != null ? (ShapeSegment) predecessorCell.Info : null;
            }
            if (predecessor != null)
            {
              if (!CrossingMinimizer.HasConnectingEdge(shapeGraph, predecessor, segment))
              {
                int distance = 1;
                // Segments that share a previous or next neighbour are kept 1 apart. Otherwise the
                // facing costs are added: RightCost 2 and LeftCost 1 give 4.
                if (!CrossingMinimizer.SharesNeighbor(predecessor, segment))
                  distance += predecessor.RightCost + segment.LeftCost;
                box.AddConstraint(predecessor, segment, distance);
              }
              // The walk stops at a predecessor whose span strictly contains the start layer, such
              // as one running from layer 2 to 8 when the new segment starts at 5. Otherwise it
              // moves one cell further out.
              if (predecessor.Previous.Layer < startLayer && startLayer < predecessor.Next.Layer)
                predecessorCell = null;
              else
                predecessorCell = predecessorCell.Pred();
            }
          }
          ListCell successorCell = insertedCell.Succ();
          while (successorCell != null)
          {
            ShapeSegment successor = (ShapeSegment) successorCell.Info;
            while (successor != null && (successor.Layer == segment.Layer || CrossingMinimizer.IsJoinedByStep(segment, successor)))
            {
              successorCell = successorCell.Succ();
              successor = successorCell != null ? (ShapeSegment) successorCell.Info : null;
            }
            if (successor != null)
            {
              // Same walk to the right, with the new segment as the left side of each constraint.
              if (!CrossingMinimizer.HasConnectingEdge(shapeGraph, segment, successor))
              {
                int distance = 1;
                if (!CrossingMinimizer.SharesNeighbor(segment, successor))
                  distance += segment.RightCost + successor.LeftCost;
                box.AddConstraint(segment, successor, distance);
              }
              if (successor.Previous.Layer < startLayer && startLayer < successor.Next.Layer)
                successorCell = null;
              else
                successorCell = successorCell.Succ();
            }
          }
          break;
      }
      cursor.Next();
    }
    switch (this.postProcessMode)
    {
      case ModeCompact:
        new CompactionRanker().Compact(box);
        break;
      case ModeSimplex:
      // Both simplex modes follow the same path. With RunCompaction true, SimplexRanker starts
      // from the layers already on the segments and does not run CompactionRanker first.
      case ModeSimplexWithCompaction:
        SimplexRanker simplexRanker = new SimplexRanker();
        simplexRanker.RunCompaction = true;
        simplexRanker.AssignRanks(box);
        break;
    }
  }

  private static bool IsJoinedByStep(ShapeSegment first, ShapeSegment second)
  {
    // When the previous layers are equal, the second argument becomes the lower segment.
    ShapeSegment lower = first.Previous.Layer < second.Previous.Layer ? first : second;
    ShapeSegment upper = (object) lower != (object) first ? first : second;
    ShapeSegment lowerNext = lower.Next;
    ShapeSegment upperPrevious = upper.Previous;
    // A step needs the two inner neighbours, lower's next and upper's previous, to be different
    // segments on one layer, each holding exactly two nodes.
    if (lowerNext.Layer != upperPrevious.Layer || (object) lowerNext == (object) upperPrevious || lowerNext.NodeCount != 2.0 || upperPrevious.NodeCount != 2.0)
      return false;
    Node lowerLast = lower.LastNode;
    Node upperFirst = upper.FirstNode;
    // Either both inner neighbours end at lower's last node and upper's first node and share a
    // Previous, or both start at those nodes and share a Next.
    return (object) lowerNext.LastNode == (object) lowerLast && (object) upperPrevious.LastNode == (object) upperFirst && (object) lowerNext.Previous == (object) upperPrevious.Previous || (object) lowerNext.FirstNode == (object) lowerLast && (object) upperPrevious.FirstNode == (object) upperFirst && (object) lowerNext.Next == (object) upperPrevious.Next;
  }

  private static bool SharesNeighbor(ShapeSegment first, ShapeSegment second)
  {
    // Compares by reference; a shared neighbour at either end is enough.
    return (object) first.Previous == (object) second.Previous || (object) first.Next == (object) second.Next;
  }

  protected virtual YList BuildEventList(ICursor segmentCursor)
  {
    YList events = new YList();
    while (segmentCursor.Ok)
    {
      ShapeSegment segment = (ShapeSegment) segmentCursor.Current;
      events.Add(new CrossingMinimizer.SweepEvent(segment.Previous.Layer, 0, segment));
      events.Add(new CrossingMinimizer.SweepEvent(segment.Next.Layer, 1, segment));
      segmentCursor.Next();
    }
    // Events are ordered by position, then starts before ends, then by segment layer, which fixes
    // the order for events at the same position.
    events.Sort(new CrossingMinimizer.SweepEventComparer(this));
    return events;
  }

  protected static bool HasConnectingEdge(OrthogonalShapeGraph shapeGraph, ShapeSegment first, ShapeSegment second)
  {
    // If first.Next is second.Previous, the test looks for an edge from first's last node to
    // second's first node. If second.Next is first.Previous, it looks the other way. Any other
    // pair gives false.
    return (object) first.Next != (object) second.Previous ? (object) second.Next == (object) first.Previous && second.LastNode.GetEdgeTo(first.FirstNode) != null : first.LastNode.GetEdgeTo(second.FirstNode) != null;
  }

  /// <summary>
  /// Kind 0 opens a segment and kind 1 closes it. ToString labels them S and E and returns null for
  /// any other kind.
  /// </summary>
  internal class SweepEvent
  {
    private double position;
    private int kind;
    private ShapeSegment segment;

    public SweepEvent(double position, int kind, ShapeSegment segment)
    {
      this.segment = segment;
      this.position = position;
      this.kind = kind;
    }

    public virtual double Position
    {
      get
      {
        return this.position;
      }
    }

    public virtual int Kind
    {
      get
      {
        return this.kind;
      }
    }

    public virtual ShapeSegment Segment
    {
      get
      {
        return this.segment;
      }
    }

    public override string ToString()
    {
      switch (this.kind)
      {
        case 0:
          return "S: " + (object) this.position + " " + (object) this.segment;
        case 1:
          return "E: " + (object) this.position + " " + (object) this.segment;
        default:
          return null;
      }
    }
  }

  public class SweepEventComparer : IComparer<object>
  {
    private readonly CrossingMinimizer owner;

    public virtual int Compare(object edge1, object edge2)
    {
      CrossingMinimizer.SweepEvent first = (CrossingMinimizer.SweepEvent) edge1;
      CrossingMinimizer.SweepEvent second = (CrossingMinimizer.SweepEvent) edge2;
      if (first.Position < second.Position)
        return -1;
      if (first.Position > second.Position)
        return 1;
      // Starts come before ends at the same position, so segments meeting there are both active
      // when the start is handled.
      if (first.Kind == 1 && second.Kind == 0)
        return 1;
      if (first.Kind == 0 && second.Kind == 1)
        return -1;
      if (first.Segment.Layer < second.Segment.Layer)
        return -1;
      return first.Segment.Layer > second.Segment.Layer ? 1 : 0;
    }

    internal SweepEventComparer(CrossingMinimizer owner)
    {
      this.owner = owner;
    }
  }

  internal class SweepList
  {
    /// <summary>
    /// Active segments, kept in ascending Layer order by Insert.
    /// </summary>
    internal YList activeEdges;
    internal LabelBox layout;

    internal SweepList(LabelBox layout)
    {
      this.activeEdges = new YList();
      this.layout = layout;
    }

    /// <summary>
    /// A linear scan finds the first active segment whose layer is at least the new one's, so a new
    /// segment goes ahead of existing ones on the same layer. SweepSide starts both neighbour walks
    /// from the returned cell.
    /// </summary>
    public virtual ListCell Insert(ShapeSegment segment)
    {
      ListCell cell = this.activeEdges.FirstCell;
      while (cell != null)
      {
        if (((ShapeSegment) this.activeEdges.GetInfo(cell)).Layer >= segment.Layer)
          break;
        cell = this.activeEdges.SuccCell(cell);
      }
      return this.activeEdges.InsertBefore(segment, cell);
    }

    public virtual void Remove(ShapeSegment segment)
    {
      this.activeEdges.Remove(segment);
    }
  }

  internal static class SweepDirections
  {
    public const int Upward = 0;
    public const int Downward = 1;
  }
}
