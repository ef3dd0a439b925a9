/*
 * Prices a route by its Manhattan length during cell-by-cell path search, both as the cost of
 * entering a cell and as the heuristic estimate of the remaining way. Initialize takes the
 * router's grid. Each new request reads the edge length penalty and rebuilds the target intervals
 * on the combined target cell, which the heuristic measures against. For each entrance the code
 * keeps a closest enter interval, built by projecting the entrance onto the one derived for its
 * predecessor and cached on the entrance. Every cost is a distance divided by the context's
 * maximum distance and scaled by the edge length penalty.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Router.Polyline;

internal class DistancePenaltyExtension : PathSearchExtension {
	/// <summary>
	/// Target-side intervals refilled by InitializeCurrentPathRequest for each request; the
	/// heuristic returns zero while this list is empty.
	/// </summary>
	private ObjectArrayList targetIntervals;

	/// <summary>
	/// Router grid; it may be null, and each snapping step checks for that before using it.
	/// </summary>
	private Grid grid;

	/// <summary>
	/// Extra distance for a U-turn, set in CalculateAllCosts and added by CalculateCosts until the
	/// next CalculateAllCosts call resets it.
	/// </summary>
	private double uTurnDistance;

	private double edgeLengthPenalty;

	protected internal override void CleanUp() {
		base.CleanUp();
		targetIntervals = null;
		grid = null;
	}

	protected internal override void Initialize(PathSearchConfiguration configuration) {
		base.Initialize(configuration);
		grid = configuration.EdgeRouter.Grid;
		targetIntervals = new ObjectArrayList();
	}

	protected internal override void InitializeCurrentPathRequest(PathSearchContext context) {
		base.InitializeCurrentPathRequest(context);
		edgeLengthPenalty = context.CurrentEdgeLayoutDescriptor.PenaltySettings.EdgeLengthPenalty;
		// The same list object is reused for every request, so it is cleared inside before new
		// intervals are added.
		InitializeCandidateIntervals(context, targetIntervals);
	}

	internal static void InitializeCandidateIntervals(PathSearchContext context, ObjectArrayList intervals) {
		EdgeLayoutDescriptor descriptor = context.CurrentEdgeLayoutDescriptor;
		double cornerDistance = descriptor.MinimumNodeCornerDistance;
		// Corner distance is kept only when both the penalty and the distance are positive;
		// otherwise borders are used at full length.
		bool keepCornerDistance = descriptor.PenaltySettings.MinimumNodeCornerDistancePenalty > 0.0 && cornerDistance > 0.0;
		PartitionCell targetCell = context.CombinedTargetCell;
		PathRequest request = context.CurrentRequest;
		intervals.Clear();
		PortAssignment portAssignment = request.GetPortCandidateInfo();
		IList<object> candidates = portAssignment?.GetCandidates(false);
		if (candidates != null && !CollectionExtensions.IsEmptyCollection(candidates)) {
			IToggleable cursor = CollectionExtensions.AsIterator(candidates);
			while (cursor.IsEnabled()) {
				PortCandidate candidate = (PortCandidate)cursor.GetValue();
				// A candidate that allows any direction cannot narrow the target, so the list is
				// cleared and the four-border fallback below applies.
				if (candidate.Direction == PortDirections.Any) {
					intervals.Clear();
					break;
				}
				OrthogonalInterval borderInterval = targetCell.CreateBorderInterval(GetBorder(candidate));
				// A fixed port collapses its border to a single point at the port's coordinate
				// along that border, e.g. a port at (30, 0) on a horizontal border gives the
				// zero-length interval [30, 30] from its X.
				if (candidate.Fixed) {
					YPoint portPoint = portAssignment.GetPortPoint(candidate, false);
					double coordinate = (borderInterval.Vertical ? portPoint.Y : portPoint.X);
					intervals.Add(new OrthogonalInterval(coordinate, coordinate, borderInterval.Location, borderInterval.Vertical));
				}
				else {
					intervals.Add(ShrinkByCornerDistance(borderInterval, keepCornerDistance, cornerDistance));
				}
			}
		}
		// Reached when there are no candidates or an Any-direction candidate was seen: every side
		// of the target cell becomes a possible target.
		if (intervals.IsEmpty()) {
			OrthogonalInterval north = targetCell.CreateBorderInterval(PartitionCell.PartitionCellBorder.North);
			OrthogonalInterval south = targetCell.CreateBorderInterval(PartitionCell.PartitionCellBorder.South);
			OrthogonalInterval west = targetCell.CreateBorderInterval(PartitionCell.PartitionCellBorder.West);
			OrthogonalInterval east = targetCell.CreateBorderInterval(PartitionCell.PartitionCellBorder.East);
			intervals.Add(ShrinkByCornerDistance(north, keepCornerDistance, cornerDistance));
			intervals.Add(ShrinkByCornerDistance(south, keepCornerDistance, cornerDistance));
			intervals.Add(ShrinkByCornerDistance(east, keepCornerDistance, cornerDistance));
			intervals.Add(ShrinkByCornerDistance(west, keepCornerDistance, cornerDistance));
		}
	}

	/// <summary>
	/// Tests absolute directions first, then flow-relative ones: with the flow maps to south,
	/// against the flow to north, left in flow to east and right in flow to west; returns null when
	/// nothing matches.
	/// </summary>
	private static PartitionCell.PartitionCellBorder GetBorder(PortCandidate candidate) {
		if (candidate.IsInDirection(PortDirections.North)) {
			return PartitionCell.PartitionCellBorder.North;
		}
		if (candidate.IsInDirection(PortDirections.East)) {
			return PartitionCell.PartitionCellBorder.East;
		}
		if (candidate.IsInDirection(PortDirections.West)) {
			return PartitionCell.PartitionCellBorder.West;
		}
		if (candidate.IsInDirection(PortDirections.South)) {
			return PartitionCell.PartitionCellBorder.South;
		}
		if (candidate.IsInDirection(PortDirections.WithTheFlow)) {
			return PartitionCell.PartitionCellBorder.South;
		}
		if (candidate.IsInDirection(PortDirections.AgainstTheFlow)) {
			return PartitionCell.PartitionCellBorder.North;
		}
		if (candidate.IsInDirection(PortDirections.LeftInFlow)) {
			return PartitionCell.PartitionCellBorder.East;
		}
		if (candidate.IsInDirection(PortDirections.RightInFlow)) {
			return PartitionCell.PartitionCellBorder.West;
		}
		return null;
	}

	/// <summary>
	/// Pulls both ends inward by the corner distance only when the interval is longer than twice
	/// that distance, e.g. [0, 100] with distance 10 becomes [10, 90], while [0, 15] stays
	/// unchanged because shrinking would invert it.
	/// </summary>
	private static OrthogonalInterval ShrinkByCornerDistance(OrthogonalInterval interval, bool keepCornerDistance, double cornerDistance) {
		if (keepCornerDistance && interval.Size > 2.0 * cornerDistance) {
			return new OrthogonalInterval(interval.Min + cornerDistance, interval.Max - cornerDistance, interval.Location, interval.Vertical);
		}
		return interval;
	}

	internal override void CalculateAllCosts(CellEntrance currentEntrance, PartitionCell enteredCell, OrthogonalInterval[] enterIntervals, EdgeCellInfo[] edgeCellInfos, double[] costs, double[] maxAllowedCosts) {
		// Without an enter direction the entrance starts the path; zero cost is recorded for
		// visualization and the costs array is left as it is.
		if (currentEntrance.EnterDirection == null) {
			AddCostToAllVisualizationData("distance penalty", 0.0, false);
			return;
		}
		uTurnDistance = 0.0;
		// For a U-turn in the first edge cell info, the route goes from the enter location to the
		// nearest grid line and back, so twice that distance is charged, but only when the grid
		// can fit the cell's border interval.
		if (grid != null && edgeCellInfos[0].Type == RoutingType.UTurn) {
			PartitionCell cell = currentEntrance.Cell;
			OrthogonalInterval borderInterval = GetBorderInterval(cell, enterIntervals[0].Vertical);
			if (grid.CanFitOrthogonalInterval(borderInterval)) {
				uTurnDistance += 2.0 * grid.DistanceToGrid(enterIntervals[0].Location, borderInterval);
			}
		}
		// The U-turn distance is stored in the field before delegating, so cost calculations made
		// during this call include it.
		base.CalculateAllCosts(currentEntrance, enteredCell, enterIntervals, edgeCellInfos, costs, maxAllowedCosts);
	}

	/// <summary>
	/// Adds the U-turn distance to the Manhattan distance from the entrance's closest enter
	/// interval to the nearest part of enterInterval, then normalizes and scales it; e.g. distance
	/// 50, maximum distance 1000 and penalty 2 give 0.1.
	/// </summary>
	protected override double CalculateCosts(CellEntrance currentEntrance, PartitionCell enteredCell, OrthogonalInterval enterInterval, EdgeCellInfo edgeCellInfo, double maxAllowedCosts) {
		double distance = uTurnDistance;
		OrthogonalInterval closestInterval = GetClosestEnterInterval(currentEntrance);
		if (closestInterval != null) {
			OrthogonalInterval closestOnEnter = GetClosestInterval(enterInterval, closestInterval);
			distance += closestInterval.ManhattanDistanceTo(closestOnEnter);
		}
		double cost = distance / Context.GetMaximumDistance() * edgeLengthPenalty;
		AddCostToVisualizationData("distance penalty", cost, false);
		return cost;
	}

	/// <summary>
	/// Projects interval toward reference, using the parallel rules when both have the same
	/// orientation and the perpendicular rule otherwise.
	/// </summary>
	private OrthogonalInterval GetClosestInterval(OrthogonalInterval interval, OrthogonalInterval reference) {
		if (interval.Vertical == reference.Vertical) {
			return ClosestOnParallel(reference, interval);
		}
		return ClosestOnPerpendicular(reference, interval);
	}

	/// <summary>
	/// The result is cached on the entrance; when absent it is derived from the predecessor chain,
	/// and an entrance without a usable predecessor falls back to its own enter interval, which is
	/// not cached.
	/// </summary>
	private OrthogonalInterval GetClosestEnterInterval(CellEntrance entrance) {
		OrthogonalInterval closest = entrance.GetClosestEnterInterval();
		if (closest == null) {
			closest = ComputeClosestEnterInterval(entrance);
			if (closest != null) {
				entrance.SetClosestEnterInterval(closest);
			}
			else {
				closest = entrance.EnterInterval;
			}
		}
		return closest;
	}

	/// <summary>
	/// Recurses through GetClosestEnterInterval on the previous entrance, so a first call on a long
	/// chain walks back until it meets a cached value or the first entrance.
	/// </summary>
	private OrthogonalInterval ComputeClosestEnterInterval(CellEntrance entrance) {
		CellEntrance previous = entrance.PreviousEntrance;
		OrthogonalInterval previousClosest = ((previous != null) ? GetClosestEnterInterval(previous) : null);
		OrthogonalInterval result;
		if (previousClosest != null) {
			result = GetClosestInterval(entrance.EnterInterval, previousClosest);
			return result;
		}
		result = null;
		return result;
	}

	/// <summary>
	/// Estimates the remaining cost from the smallest Manhattan distance between the entrance's
	/// closest enter interval and any target interval.
	/// </summary>
	protected internal override double CalculateHeuristicCosts(CellEntrance entrance) {
		double minDistance = 0.0;
		if (!targetIntervals.IsEmpty()) {
			minDistance = double.MaxValue;
			OrthogonalInterval closest = GetClosestEnterInterval(entrance);
			IToggleable cursor = targetIntervals.GetIterator();
			while (cursor.IsEnabled()) {
				OrthogonalInterval targetInterval = (OrthogonalInterval)cursor.GetValue();
				double distance = closest.ManhattanDistanceTo(targetInterval);
				if (distance < minDistance) {
					minDistance = distance;
				}
			}
		}
		double cost = minDistance / Context.GetMaximumDistance() * edgeLengthPenalty;
		// The visualization value is the normalized distance without the edge length penalty.
		AddCostToVisualizationData("HEUR distance penalty", minDistance / Context.GetMaximumDistance(), true);
		return cost;
	}

	/// <summary>
	/// Finds the part of interval nearest to a parallel reference, snapping to the grid wherever
	/// the grid can fit interval.
	/// </summary>
	private OrthogonalInterval ClosestOnParallel(OrthogonalInterval reference, OrthogonalInterval interval) {
		double location = interval.Location;
		bool vertical = interval.Vertical;
		// A point reference is clamped into interval's range, e.g. a reference at 70 against range
		// [0, 50] gives the point 50.
		if (reference.Size == 0.0) {
			double closest = interval.Range.GetClosest(reference.Min);
			if (grid != null && grid.CanFitOrthogonalInterval(interval)) {
				closest = grid.SnapOrthogonalToGrid(closest, interval);
			}
			return new OrthogonalInterval(closest, closest, location, vertical);
		}
		Interval alignedRange = null;
		Interval intersection = Interval.CalculateIntersection(reference.Range, interval.Range);
		// For disjoint ranges the reference end facing interval is clamped, e.g. reference [70,
		// 90] against interval [0, 50] uses 70 and yields the point 50.
		if (intersection == null) {
			double nearestEnd = ((reference.Min > interval.Max) ? reference.Min : reference.Max);
			double closestPoint = interval.Range.GetClosest(nearestEnd);
			if (grid != null && grid.CanFitOrthogonalInterval(interval)) {
				closestPoint = grid.SnapOrthogonalToGrid(closestPoint, interval);
			}
			return new OrthogonalInterval(closestPoint, closestPoint, location, vertical);
		}
		// With overlapping ranges the whole overlap is equally close; a grid narrows it to the
		// grid-aligned part of the overlap, otherwise to a snapped point from reference.Min, and
		// if neither applies the full overlap is kept.
		if (grid == null) {
			return new OrthogonalInterval(intersection, location, vertical);
		}
		alignedRange = grid.GetAlignedRange(intersection, !vertical);
		if (alignedRange != null) {
			return new OrthogonalInterval(alignedRange, location, vertical);
		}
		if (grid.CanFitOrthogonalInterval(interval)) {
			double snapped = grid.SnapOrthogonalToGrid(reference.Min, interval);
			return new OrthogonalInterval(snapped, snapped, location, vertical);
		}
		return new OrthogonalInterval(intersection, location, vertical);
	}

	/// <summary>
	/// Clamps the reference's fixed coordinate into interval's range, e.g. a reference at location
	/// 40 against range [0, 30] gives the point 30, then snaps it to the grid when the grid can fit
	/// interval.
	/// </summary>
	private OrthogonalInterval ClosestOnPerpendicular(OrthogonalInterval reference, OrthogonalInterval interval) {
		double closest = interval.Range.GetClosest(reference.Location);
		if (grid != null && grid.CanFitOrthogonalInterval(interval)) {
			closest = grid.SnapOrthogonalToGrid(closest, interval);
		}
		return new OrthogonalInterval(closest, closest, interval.Location, interval.Vertical);
	}

	/// <summary>
	/// Vertical enter intervals check the north border and horizontal ones the west border when
	/// testing whether the grid fits.
	/// </summary>
	private OrthogonalInterval GetBorderInterval(PartitionCell cell, bool vertical) {
		PartitionCell.PartitionCellBorder border = (vertical ? PartitionCell.PartitionCellBorder.North : PartitionCell.PartitionCellBorder.West);
		return cell.CreateBorderInterval(border);
	}
}
