/// <summary>
/// Classifies the sides of a grid cell that one edge path crosses as lying to that path's left or
/// right. It then scores a second EdgeCellInfo's passage against that classification. The
/// constructor reads the cell's enter and exit directions and intervals, fills the per-side labels
/// and the left and right intervals on the sides the path touches, or marks the cell unconstrained.
/// GetRouteCost reads those tables and calls DetermineSide for sides left unlabelled. Its RouteCost
/// may carry a SideLabel for an undecided side, and MergeLabel cancels opposite labels and adds the
/// cancelled count to the cost.
/// </summary>
internal class EdgeCellRouter
{
  /// <summary>
  /// A pending side decision: the side a route was placed on, how many times it was recorded, and
  /// the two items it spans.
  /// </summary>
  internal class SideLabel
  {
    private int count;

    internal readonly object StartSide;

    internal readonly object EndSide;

    internal object Side;

    internal SideLabel(object startSide, object endSide, object side, int count)
    {
      StartSide = startSide;
      EndSide = endSide;
      Side = side;
      this.count = count;
    }

    public virtual object End() => EndSide;

    public virtual object Start() => StartSide;

    public virtual int Count() => count;

    public virtual void SetCount(int value)
    {
      count = value;
    }

    /// <summary>
    /// Uses Equals, so labels built from the same side constant, or from equal strings, count as
    /// the same side.
    /// </summary>
    public virtual bool IsDifferentSide(SideLabel other) => !Side.Equals(other.Side);
  }

  /// <summary>
  /// A score plus an optional unresolved SideLabel whose count can later turn into cost when
  /// MergeLabel meets an opposite label.
  /// </summary>
  internal class RouteCost
  {
    private int cost;

    private SideLabel label;

    public RouteCost(int cost)
      : this(cost, null)
    {
    }

    public RouteCost(int cost, SideLabel label)
    {
      this.cost = cost;
      this.label = label;
    }

    public virtual int Cost() => cost;

    public virtual SideLabel Label() => label;

    public virtual bool HasLabel() => label != null;

    public virtual void MergeLabel(SideLabel other)
    {
      if (label == null) {
        label = other;
      } else {
        // An absent or same-side label leaves this one unchanged, and the counts are not added
        // together.
        if (other == null || !label.IsDifferentSide(other)) {
          return;
        }
        int ownCount = label.Count();
        int otherCount = other.Count();
        // Opposite counts cancel pairwise, e.g. own left 3 against other right 5 adds 3 to cost
        // and leaves a right label of 2 with the other's start and end; own 4 against 2 shrinks
        // own to 2; equal counts clear the label.
        int common = System.Math.Min(ownCount, otherCount);
        cost += common;
        if (otherCount > common) {
          label = new SideLabel(other.StartSide, other.EndSide, other.Side, otherCount - common);
        } else {
          if (ownCount > common) {
            label.SetCount(ownCount - common);
            return;
          }
          label = null;
        }
      }
    }
  }

  private const double Epsilon = 1E-06;

  private zaldaNia.Layout.Router.Polyline.EdgeCellInfo cellInfo;

  private bool isUnconstrained;

  /// <summary>
  /// GetRouteCost compares sides with == by reference, so side values must be these exact objects.
  /// </summary>
  private static readonly object LeftSide = "LEFT_SIDE";

  private static readonly object RightSide = "RIGHT_SIDE";

  private static readonly object BothSides = "BOTH_SIDES";

  /// <summary>
  /// Indexed by direction number 0 to 3: which side of the path each cell side lies on, or null
  /// where DetermineSide must decide per query.
  /// </summary>
  private object[] sides = new object[4];

  /// <summary>
  /// Per direction index, the part of that cell side counted as left of the path; filled only at
  /// the sides DetermineSide is asked about.
  /// </summary>
  private zaldaNia.Layout.Router.Polyline.Interval[] leftIntervals = new zaldaNia.Layout.Router.Polyline.Interval[4];

  /// <summary>
  /// Set only when entry and exit share one side, telling DetermineSide that the left interval
  /// there holds the gap between the two ranges.
  /// </summary>
  internal bool LeftPreferred;

  private zaldaNia.Layout.Router.Polyline.Interval[] rightIntervals = new zaldaNia.Layout.Router.Polyline.Interval[4];

  internal bool RightPreferred;

  public EdgeCellRouter(zaldaNia.Layout.Router.Polyline.EdgeCellInfo info)
  {
    cellInfo = info;
    zaldaNia.Layout.Direction enterDirection = info.EnterDirection;
    zaldaNia.Layout.Direction exitDirection = info.ExitDirection;
    // Without both directions nothing can be classified, so the cell is unconstrained and every
    // query costs zero.
    if (enterDirection != null && exitDirection != null) {
      int enterIndex = enterDirection.GetDirection();
      // The exit direction is mirrored so both indices use the side convention of GetSideIndex;
      // equal indices put entry and exit on the same cell side.
      int exitIndex = exitDirection.Mirror.GetDirection();
      if (enterIndex == exitIndex) {
        zaldaNia.Layout.Router.Polyline.Interval enterRange = cellInfo.EnterInterval.Range;
        zaldaNia.Layout.Router.Polyline.Interval exitRange = cellInfo.ExitInterval.Range;
        // Ranges overlapping within a tolerance no larger than the smaller range leave no gap to
        // separate left from right.
        if (enterRange.Intersects(exitRange, System.Math.Min(1E-06, System.Math.Min(enterRange.Size, exitRange.Size)))) {
          isUnconstrained = true;
          return;
        }
        bool ascending = (enterDirection == zaldaNia.Layout.Direction.Right || enterDirection == zaldaNia.Layout.Direction.Up);
        // Example: entering Right with enter range [0,2] and exit range [5,7], the enter range
        // starts lower, so leftFirst is true and the other three sides get LeftSide.
        bool leftFirst = (ascending && enterRange.Min < exitRange.Min) || (!ascending && enterRange.Max > exitRange.Max);
        object side = leftFirst ? LeftSide : RightSide;
        for (int i = 0; i < 4; i++) {
          if (enterIndex != i) {
            sides[i] = side;
            continue;
          }
          // The gap runs from the lower range's max to the higher range's min, [2,5] for the
          // ranges above.
          zaldaNia.Layout.Router.Polyline.Interval gap = new zaldaNia.Layout.Router.Polyline.Interval(System.Math.Min(enterRange.Max, exitRange.Max), System.Math.Max(enterRange.Min, exitRange.Min));
          zaldaNia.Layout.Router.Polyline.Interval union = zaldaNia.Layout.Router.Polyline.Interval.CalculateUnion(enterRange, exitRange);
          if (leftFirst) {
            LeftPreferred = true;

            leftIntervals[i] = gap;
            rightIntervals[i] = union;
          } else {
            RightPreferred = true;

            rightIntervals[i] = gap;
            leftIntervals[i] = union;
          }
        }
      } else {
        // Sides strictly between entry and exit in rising index order, wrapping past 3, are left;
        // e.g. enter 0 and exit 2 mark side 1 left, and the next loop marks side 3 right.
        for (int end = (exitIndex < enterIndex) ? (exitIndex + 4) : exitIndex, index = enterIndex + 1; index < end; index++) {
          sides[index % 4] = LeftSide;
        }
        int limit = (enterIndex < exitIndex) ? (enterIndex + 4) : enterIndex;
        for (int index = exitIndex + 1; index < limit; index++) {
          sides[index % 4] = RightSide;
        }
        // Entry and exit sides stay null in sides; each is instead split at the crossing interval
        // into a left and a right part reaching the cell bounds, with roles swapped between
        // indices 0/1 and 2/3 and between entry and exit.
        zaldaNia.Algorithms.Geometry.YRectangle bounds = cellInfo.Cell.Bounds;
        zaldaNia.Layout.Router.Polyline.Interval leftInterval;
        zaldaNia.Layout.Router.Polyline.Interval rightInterval;
        switch (enterIndex) {
          case 0:
            leftInterval = new zaldaNia.Layout.Router.Polyline.Interval(bounds.X, cellInfo.EnterInterval.Max);
            rightInterval = new zaldaNia.Layout.Router.Polyline.Interval(cellInfo.EnterInterval.Min, bounds.X + bounds.Width);
            break;
          case 1:
            leftInterval = new zaldaNia.Layout.Router.Polyline.Interval(bounds.Y, cellInfo.EnterInterval.Max);
            rightInterval = new zaldaNia.Layout.Router.Polyline.Interval(cellInfo.EnterInterval.Min, bounds.Y + bounds.Height);
            break;
          case 2:
            leftInterval = new zaldaNia.Layout.Router.Polyline.Interval(cellInfo.EnterInterval.Min, bounds.X + bounds.Width);
            rightInterval = new zaldaNia.Layout.Router.Polyline.Interval(bounds.X, cellInfo.EnterInterval.Max);
            break;
          case 3:
            leftInterval = new zaldaNia.Layout.Router.Polyline.Interval(cellInfo.EnterInterval.Min, bounds.Y + bounds.Height);
            rightInterval = new zaldaNia.Layout.Router.Polyline.Interval(bounds.Y, cellInfo.EnterInterval.Max);
            break;
          default:
            leftInterval = null;
            rightInterval = null;
            break;
        }
        leftIntervals[enterIndex] = leftInterval;
        rightIntervals[enterIndex] = rightInterval;
        switch (exitIndex) {
          case 0:
            rightInterval = new zaldaNia.Layout.Router.Polyline.Interval(bounds.X, cellInfo.ExitInterval.Max);
            leftInterval = new zaldaNia.Layout.Router.Polyline.Interval(cellInfo.ExitInterval.Min, bounds.X + bounds.Width);
            break;
          case 1:
            rightInterval = new zaldaNia.Layout.Router.Polyline.Interval(bounds.Y, cellInfo.ExitInterval.Max);
            leftInterval = new zaldaNia.Layout.Router.Polyline.Interval(cellInfo.ExitInterval.Min, bounds.Y + bounds.Height);
            break;
          case 2:
            rightInterval = new zaldaNia.Layout.Router.Polyline.Interval(cellInfo.ExitInterval.Min, bounds.X + bounds.Width);
            leftInterval = new zaldaNia.Layout.Router.Polyline.Interval(bounds.X, cellInfo.ExitInterval.Max);
            break;
          case 3:
            rightInterval = new zaldaNia.Layout.Router.Polyline.Interval(cellInfo.ExitInterval.Min, bounds.Y + bounds.Height);
            leftInterval = new zaldaNia.Layout.Router.Polyline.Interval(bounds.Y, cellInfo.ExitInterval.Max);
            break;
          default:
            leftInterval = null;
            rightInterval = null;
            break;
        }
        leftIntervals[exitIndex] = leftInterval;
        rightIntervals[exitIndex] = rightInterval;
      }
    } else {
      isUnconstrained = true;
    }
  }

  /// <summary>
  /// Entering uses the direction's own index, exiting its opposite via +2 mod 4; e.g. exit
  /// direction 1 maps to side 3.
  /// </summary>
  private int GetSideIndex(zaldaNia.Layout.Direction direction, bool entering) => entering ? direction.GetDirection() : ((direction.GetDirection() + 2) % 4);

  public virtual RouteCost GetRouteCost(zaldaNia.Layout.Router.Polyline.EdgeCellInfo nextInfo, SideLabel label, zaldaNia.Layout.Router.Polyline.Interval enterRange, zaldaNia.Layout.Router.Polyline.Interval exitRange)
  {
    if (isUnconstrained || nextInfo.EnterDirection == null || nextInfo.ExitDirection == null) {
      return new RouteCost(0);
    }
    zaldaNia.Layout.Router.Polyline.Interval intersection = null;
    int enterIndex = GetSideIndex(nextInfo.EnterDirection, true);
    // For Straight routing both sides are judged by the overlap of the two ranges, computed once
    // and reused for the exit side; otherwise each side uses its own range.
    object enterSide = (sides[enterIndex] == null) ? DetermineSide(enterIndex, (nextInfo.Type == zaldaNia.Layout.Router.Polyline.RoutingType.Straight) ? (intersection = zaldaNia.Layout.Router.Polyline.Interval.CalculateIntersection(enterRange, exitRange)) : enterRange) : sides[enterIndex];
    int exitIndex = GetSideIndex(nextInfo.ExitDirection, false);
    object exitSide = (sides[exitIndex] == null) ? DetermineSide(exitIndex, (nextInfo.Type == zaldaNia.Layout.Router.Polyline.RoutingType.Straight) ? ((intersection != null) ? intersection : zaldaNia.Layout.Router.Polyline.Interval.CalculateIntersection(enterRange, exitRange)) : exitRange) : sides[exitIndex];
    if (enterSide == null || exitSide == null) {
      return new RouteCost(0);
    }
    // Undecided on both sides: the incoming label passes through unchanged.
    if (enterSide == BothSides && exitSide == BothSides) {
      return new RouteCost(0, label);
    }
    if (enterSide != BothSides) {
      if (exitSide != BothSides) {
        if (enterSide == exitSide) {
          // Same side costs the pending label's count only when that label points the other way,
          // e.g. a right label of 2 against a left classification costs 2.
          int cost = (label == null || label.Side.Equals(enterSide)) ? 0 : label.Count();
          // Applies only when both cells bend and both sides were fixed in the constructor; adds 2
          // when neither closest point lies in this path's interval on the chosen side.
          if (cellInfo.Type == zaldaNia.Layout.Router.Polyline.RoutingType.Bending && nextInfo.Type == zaldaNia.Layout.Router.Polyline.RoutingType.Bending && sides[enterIndex] != null && sides[exitIndex] != null) {
            double firstPoint;
            double secondPoint;
            int secondIndex;
            int firstIndex;
            if (nextInfo.EnterDirection.Horizontal) {
              firstPoint = exitRange.GetClosest(nextInfo.EnterInterval.Location);
              secondPoint = enterRange.GetClosest(nextInfo.ExitInterval.Location);
              secondIndex = nextInfo.EnterDirection.Mirror.GetDirection();
              firstIndex = nextInfo.ExitDirection.GetDirection();
            } else {
              firstPoint = enterRange.GetClosest(nextInfo.ExitInterval.Location);
              secondPoint = exitRange.GetClosest(nextInfo.EnterInterval.Location);
              firstIndex = nextInfo.EnterDirection.Mirror.GetDirection();
              secondIndex = nextInfo.ExitDirection.GetDirection();
            }
            if ((enterSide == LeftSide && !leftIntervals[secondIndex].Contains(secondPoint) && !leftIntervals[firstIndex].Contains(firstPoint)) || (enterSide == RightSide && !rightIntervals[secondIndex].Contains(secondPoint) && !rightIntervals[firstIndex].Contains(firstPoint))) {
              cost += 2;
            }
          }
          return new RouteCost(cost);
        }
        // Opposite sides cost one, plus the pending label's count if its side differs from the
        // entry side.
        int penalty = (label == null || label.Side.Equals(enterSide)) ? 0 : label.Count();
        return new RouteCost(1 + penalty);
      }
    }
    // Exactly one side is BothSides here, so this picks the definite one.
    object side = (enterSide != BothSides) ? enterSide : exitSide;
    // The new count-1 label runs from the next cell's item to this cell's; merging with the
    // incoming label can turn opposite counts into cost.
    SideLabel newLabel = new SideLabel(nextInfo.Item, cellInfo.Item, side, 1);
    RouteCost result = new RouteCost(0, newLabel);
    result.MergeLabel(label);
    return result;
  }

  /// <summary>
  /// Reached only for indices whose sides entry is null, which are the ones the constructor gave
  /// intervals; ranges of size at most 1e-6 get zero tolerance.
  /// </summary>
  private object DetermineSide(int index, zaldaNia.Layout.Router.Polyline.Interval range)
  {
    double tolerance = (range.Size > 1E-06) ? 1E-06 : 0.0;
    if (LeftPreferred) {
      bool rightHit = rightIntervals[index].Intersects(range, tolerance);
      zaldaNia.Layout.Router.Polyline.Interval left = leftIntervals[index];
      bool leftHit = left.Intersects(range, tolerance);
      // The left interval is the gap here: a range fully inside it is right, one partly in it or
      // reaching only the union is ambiguous, and one touching neither is left.
      if (leftHit) {
        if (range.CoveredBy(left, 1E-06)) {
          return RightSide;
        }
        return BothSides;
      }
      if (rightHit) {
        return BothSides;
      }
      return LeftSide;
    }
    // Mirror of the case above with the right interval as the gap.
    if (RightPreferred) {
      zaldaNia.Layout.Router.Polyline.Interval right = rightIntervals[index];
      bool rightHit = right.Intersects(range, tolerance);
      bool leftHit = leftIntervals[index].Intersects(range, tolerance);
      if (rightHit) {
        if (range.CoveredBy(right, 1E-06)) {
          return LeftSide;
        }
        return BothSides;
      }
      if (leftHit) {
        return BothSides;
      }
      return RightSide;
    }
    // Without a preference, hits on both halves are ambiguous and a miss on both returns null,
    // which GetRouteCost scores as zero.
    bool leftMatch = leftIntervals[index].Intersects(range, tolerance);
    bool rightMatch = rightIntervals[index].Intersects(range, tolerance);
    if (rightMatch && leftMatch) {
      return BothSides;
    }
    if (rightMatch) {
      return RightSide;
    }
    if (leftMatch) {
      return LeftSide;
    }
    return null;
  }
}
