/*
 * Computes the distance penalty that a track search adds for each cell entrance. The actual cost
 * is the distance from the previous entrance's location to the closest point of the new enter
 * interval, plus a grid term, scaled by the cost unit and the distance penalty weight. The
 * heuristic cost is the shortest distance from an entrance's location to any interval collected on
 * the target cell's borders. Init must run before InitTrack, which gathers those intervals for
 * each edge. CalculateCosts sets gridCosts before calling the base, and CalculateCost adds that
 * value to every result.
 */
using System;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.TubularDrawer {
  /// <summary>
  /// A cost criterion that penalizes the distance between a track and the borders it has to
  /// reach at its target.
  /// </summary>
  internal class DistanceTrackCalculator : BasicTrackCalculator {
    /// <summary>
    /// Border intervals of the target cell that the track may end on. An empty list makes the
    /// heuristic distance 0.
    /// </summary>
    private ItemList targetIntervals;
    private Grid grid;
    /// <summary>
    /// Recomputed on each CalculateCosts call and added to each later CalculateCost result.
    /// </summary>
    private double gridCosts;
    private double weight;

    public DistanceTrackCalculator() {
    }

    protected internal override void Clean() {
      base.Clean();
      targetIntervals = null;
      grid = null;
    }

    protected internal override void Init(ILayoutContext context) {
      base.Init(context);
      grid = context.Router.Grid;
      targetIntervals = new ItemList();
    }

    protected internal override void InitTrack(TrackContext context) {
      base.InitTrack(context);
      CollectTargetIntervals(context);
      // The weight is read again for each track and multiplies both the actual and the heuristic
      // distances.
      weight = Configuration.Settings.Penalties.DistancePenalty;
    }

    private void CollectTargetIntervals(TrackContext context) {
      TrackSettings settings = Configuration.Settings;
      double minimumDistance = settings.MinimumDistance;
      double nodeDistancePenalty = settings.Penalties.NodeDistancePenalty;
      // Borders are shrunk only when both the node distance penalty and the minimum distance are
      // positive.
      bool shrink = nodeDistancePenalty > 0d && minimumDistance > 0d;
      TrackCell targetCell = context.TargetCell;
      targetIntervals.Clear();

      EdgePortCandidates portCandidates = PortCandidates.Get(context.CurrentEdge);
      IItemCollection candidates = portCandidates != null ? portCandidates.GetCandidates(false) : null;
      if (candidates != null && !candidates.IsEmpty) {
        for (IItemIterator it = candidates.Iterator(); it.HasNext; ) {
          PortCandidate candidate = (PortCandidate) it.Next();
          if (candidate.Direction == PortDirections.Any) {
            // any side may be used, so all borders of the target cell are targets
            targetIntervals.Clear();
            // Clearing the list and breaking leaves it empty, so the fallback below adds all four
            // borders and drops any candidates already added.
            break;
          }
          TrackInterval border = targetCell.GetBorder(TrackCell.Side.Of(candidate));
          // A fixed candidate collapses to one point on its border: the position along the border
          // is the port's Y on vertical borders and its X on horizontal ones.
          if (candidate.IsFixed) {
            YPoint location = portCandidates.GetLocation(candidate, false);
            double value = border.IsVertical ? location.Y : location.X;
            targetIntervals.Add(new TrackInterval(value, value, border.Coordinate, border.IsVertical));
          } else {
            targetIntervals.Add(Shrink(border, shrink, minimumDistance));
          }
        }
      }

      // The list is empty when there is no candidate collection, the collection is empty, or a
      // candidate allows any direction.
      if (targetIntervals.IsEmpty) {
        TrackInterval north = targetCell.GetBorder(TrackCell.Side.North);
        TrackInterval east = targetCell.GetBorder(TrackCell.Side.East);
        TrackInterval south = targetCell.GetBorder(TrackCell.Side.South);
        TrackInterval west = targetCell.GetBorder(TrackCell.Side.West);
        targetIntervals.Add(Shrink(north, shrink, minimumDistance));
        targetIntervals.Add(Shrink(east, shrink, minimumDistance));
        targetIntervals.Add(Shrink(west, shrink, minimumDistance));
        targetIntervals.Add(Shrink(south, shrink, minimumDistance));
      }
    }

    /// <summary>
    /// For example, an interval 0..50 with distance 10 becomes 10..40. An interval 0..20 stays
    /// unchanged because 20 is not greater than 2 × 10, so shrinking never produces an inverted
    /// interval.
    /// </summary>
    private TrackInterval Shrink(TrackInterval interval, bool shrink, double distance) {
      if (shrink && interval.Size > 2d * distance) {
        return new TrackInterval(interval.Min + distance, interval.Max - distance, interval.Coordinate, interval.IsVertical);
      }
      return interval;
    }

    internal override void CalculateCosts(TrackEntrance entrance, TrackCell cell, TrackInterval[] enterIntervals,
        TrackCellInfo[] lastCellInfos, double[] costs, double[] maxAllowedCosts) {
      // An entrance with no entered direction adds no distance cost.
      if (entrance.EnteredDirection == null) {
        TraceCosts("distance penalty", 0d, false);
        return;
      }

      gridCosts = 0d;
      // The grid term is used only when the last cell info is straight. It uses the first enter
      // interval's orientation and coordinate, and adds twice the grid distance, so a distance of
      // 3 adds 6.
      if (grid != null && lastCellInfos[0].Type == TrackCellType.Straight) {
        TrackInterval border = GetEntryBorder(entrance.Cell, enterIntervals[0].IsVertical);
        if (grid.Covers(border)) {
          gridCosts += 2d * grid.GetDistance(enterIntervals[0].Coordinate, border);
        }
      }
      base.CalculateCosts(entrance, cell, enterIntervals, lastCellInfos, costs, maxAllowedCosts);
    }

    protected override double CalculateCost(TrackEntrance entrance, TrackCell cell, TrackInterval enterInterval,
        TrackCellInfo cellInfo, double maxAllowedCost) {
      double distance = gridCosts;
      TrackInterval previousLocation = GetLocation(entrance);
      // GetLocation falls back to the enter interval, so this is null only if that interval is
      // null.
      if (previousLocation != null) {
        TrackInterval location = GetClosest(enterInterval, previousLocation);
        distance += previousLocation.DistanceTo(location);
      }
      // For example, a distance of 30, a cost unit of 10 and a weight of 2 give a cost of 6.
      double cost = distance / Configuration.GetCostUnit() * weight;
      TraceCost("distance penalty", cost, false);
      return cost;
    }

    private TrackInterval GetClosest(TrackInterval interval, TrackInterval location) {
      if (interval.IsVertical == location.IsVertical) {
        return GetClosestParallel(location, interval);
      }
      return GetClosestOrthogonal(location, interval);
    }

    /// <summary>
    /// This recurses through Previous until it reaches a cached entrance or the chain's head.
    /// Computed locations are cached on the entrance, but the enter-interval fallback is not.
    /// </summary>
    private TrackInterval GetLocation(TrackEntrance entrance) {
      TrackInterval location = entrance.GetCachedLocation();
      if (location == null) {
        location = ComputeLocation(entrance);
        if (location == null) {
          location = entrance.EnterInterval;
        } else {
          entrance.SetCachedLocation(location);
        }
      }
      return location;
    }

    private TrackInterval ComputeLocation(TrackEntrance entrance) {
      TrackEntrance previous = entrance.Previous;
      TrackInterval previousLocation = previous != null ? GetLocation(previous) : null;
      if (previousLocation == null) {
        return null;
      }
      return GetClosest(entrance.EnterInterval, previousLocation);
    }

    /// <summary>
    /// The search starts from double.MaxValue, so any target gives a smaller distance. With no
    /// targets the cost is 0. The traced value omits the weight.
    /// </summary>
    protected internal override double CalculateHeuristicCost(TrackEntrance entrance) {
      double distance = 0d;
      if (!targetIntervals.IsEmpty) {
        distance = double.MaxValue;
        TrackInterval location = GetLocation(entrance);
        for (IItemIterator it = targetIntervals.Iterator(); it.HasNext; ) {
          TrackInterval target = (TrackInterval) it.Next();
          double targetDistance = location.DistanceTo(target);
          if (targetDistance < distance) {
            distance = targetDistance;
          }
        }
      }
      double cost = distance / Configuration.GetCostUnit() * weight;
      TraceCost("HEUR distance penalty", distance / Configuration.GetCostUnit(), true);
      return cost;
    }

    /// <summary>
    /// A point source is clamped into the target range, so a target of 0..10 and a source at 14
    /// give 10. Without overlap, the source end facing the target is clamped: a source of 20..30
    /// gives 10, and a source of -8..-3 gives 0.
    /// </summary>
    private TrackInterval GetClosestParallel(TrackInterval from, TrackInterval target) {
      double coordinate = target.Coordinate;
      bool vertical = target.IsVertical;

      if (from.Size == 0d) {
        double value = target.Range.Clamp(from.Min);
        if (grid != null && grid.Covers(target)) {
          value = grid.Snap(value, target);
        }
        return new TrackInterval(value, value, coordinate, vertical);
      }

      ValueRange overlap = ValueRange.Intersection(from.Range, target.Range);
      if (overlap == null) {
        double nearest = target.Range.Clamp(from.Min > target.Max ? from.Min : from.Max);
        if (grid != null && grid.Covers(target)) {
          nearest = grid.Snap(nearest, target);
        }
        return new TrackInterval(nearest, nearest, coordinate, vertical);
      }

      if (grid == null) {
        return new TrackInterval(overlap, coordinate, vertical);
      }
      // If the grid covers the overlap across the target's orientation, the snapped range is kept.
      // Otherwise, if the grid covers the target, the result is one snapped point nearest
      // from.Min. Otherwise the raw overlap is kept.
      if (grid.Covers(overlap, !vertical)) {
        ValueRange snapped = grid.Snap(overlap, !vertical);
        return new TrackInterval(snapped, coordinate, vertical);
      }
      if (grid.Covers(target)) {
        double snappedValue = grid.Snap(overlap.Clamp(from.Min), target);
        return new TrackInterval(snappedValue, snappedValue, coordinate, vertical);
      }
      return new TrackInterval(overlap, coordinate, vertical);
    }

    /// <summary>
    /// The source's fixed coordinate is clamped into the target range. A vertical source at x=5
    /// meeting a horizontal target 0..3 gives the point 3.
    /// </summary>
    private TrackInterval GetClosestOrthogonal(TrackInterval from, TrackInterval target) {
      double value = target.Range.Clamp(from.Coordinate);
      if (grid != null && grid.Covers(target)) {
        value = grid.Snap(value, target);
      }
      return new TrackInterval(value, value, target.Coordinate, target.IsVertical);
    }

    /// <summary>
    /// The border is North for vertical intervals and West for horizontal ones.
    /// </summary>
    private TrackInterval GetEntryBorder(TrackCell cell, bool vertical) {
      TrackCell.Side side = vertical ? TrackCell.Side.North : TrackCell.Side.West;
      return cell.GetBorder(side);
    }
  }
}
