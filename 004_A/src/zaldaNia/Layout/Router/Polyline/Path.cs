/*
 * Represents an edge route as an ordered list of cell entrances, each linked to the entrance
 * before it and to the cell info of the crossing that led to it, plus a total cost. The internal
 * constructor derives the entrances from an edge's per-cell segment infos and leaves the cost at
 * 0. JoinFoundPaths stitches the found paths of a segmented request into one route. It copies each
 * part's entrances and offsets their costs and segment indexes by what came before. Where two
 * parts do not meet, it adds one-step bridging entrances through neighbouring cells with
 * CreateInsertPath and prices each crossing with ComputeCellTransitionCost.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Router.Polyline
{
	/// <summary>
	/// A complete path from the beginning of an edge to the end. It may
	/// involve multiple paths that were produced for partitions.
	/// </summary>
	public class Path
	{
		/// <summary>
		/// Entrances in order from first to last cell. An ObjectArrayList passed to the public
		/// constructor is kept as the same object, so outside changes to it show here.
		/// </summary>
		private readonly ObjectArrayList entrances;
		/// <summary>
		/// Fixed at construction: JoinFoundPaths passes the accumulated Costs of the last entrance.
		/// </summary>
		private readonly double cost;

		/// <summary>
		/// Creates a new path with the given cost.
		/// </summary>
		public Path(IList<object> entrances, double cost)
		{
			this.entrances = (entrances is ObjectArrayList) ? (ObjectArrayList)entrances : new ObjectArrayList(entrances);
			this.cost = cost;
		}

		internal Path(Edge edge, IList<object> cellSegmentInfoList)
		{
			entrances = new ObjectArrayList();
			cost = 0;

			CellEntrance prevEntrance = null;
			PartitionCell currentCell = null;
			int startSegmentIndex = 0;

			bool first = true;
			foreach (CellSegmentInfo info in cellSegmentInfoList)
			{
				// A first info whose MaxExtension is empty (below 1e-6) marks the start cell. It
				// only becomes prevEntrance and is not added to entrances. Later infos for the
				// current cell match neither branch and are skipped.
				if (currentCell == null && info.MaxExtension.Size < 0.000001)
				{
					// this is the start cell
					currentCell = info.Cell;
					prevEntrance = new CellEntrance(currentCell);
				}
				else if (currentCell == null || info.Cell != currentCell)
				{
					currentCell = info.Cell;
					CellEntrance entrance = new CellEntrance(info.Cell);
					entrance.PreviousEntrance = prevEntrance;
					Direction enterDirection = info.Direction;
					entrance.EnterDirection = enterDirection;
					if (first)
					{
						// For the first added entrance the crossing position comes from the
						// extension: entering Right or Down takes MaxExtension.Min, entering Up or
						// Left takes MaxExtension.Max.
						double pos = (enterDirection == Direction.Right || enterDirection == Direction.Down) ? info.MaxExtension.Min : info.MaxExtension.Max;
						entrance.EnterInterval = new OrthogonalInterval(info.LocationRange, pos, enterDirection.Horizontal);
						first = false;
					}
					else
					{
						// Later entrances lie on the new cell's border for the enter direction and
						// span the info's LocationRange.
						PartitionCell.PartitionCellBorder entranceBorder = PartitionCell.PartitionCellBorder.ValueOfEnterDirection(enterDirection);
						OrthogonalInterval entranceInterval = info.Cell.CreateBorderInterval(entranceBorder);
						entrance.EnterInterval = new OrthogonalInterval(info.LocationRange, entranceInterval.Location, entranceInterval.Vertical);
						// The realized-bends flag stays set once an earlier entrance has it, and
						// it is also set when the direction changes between consecutive entrances.
						entrance.SetRealizedBends(prevEntrance.HasRealizedBends() || prevEntrance.EnterDirection != enterDirection);

						// Describes the passage through the previous cell up to this entrance.
						// Segment indexes run on: a start index of 0 with 2 bends gives the next
						// cell a start index of 2.
						EdgeCellInfo cellInfo = new EdgeCellInfo(edge, prevEntrance.Cell, prevEntrance.EnterInterval, entrance.EnterInterval, prevEntrance.EnterDirection, entrance.EnterDirection, startSegmentIndex);
						entrance.PreviousEdgeCellInfo = cellInfo;
						startSegmentIndex += cellInfo.BendCount;
					}

					prevEntrance = entrance;
					entrances.Add(entrance);
				}
			}
		}

		/// <summary>
		/// Creates a full path from many concatenated partition paths.
		/// </summary>
		internal static Path JoinFoundPaths(SegmentedPathRequest request, PathSearchContext pathSearchContext, GraphPartition graphPartition)
		{
			IList<object> pathRequests = request.GetSegmentRequests();
			// No segments gives no path. A single segment returns its found path object itself,
			// without copying.
			if (pathRequests.Count == 0)
			{
				return null;
			}
			if (pathRequests.Count == 1)
			{
				return ((PathRequest)pathRequests[0]).FoundPath;
			}

			// first run is to determine the needed size
			int entrancesCount = 0;
			// The join fails as a whole (null) when any segment has no found path, and this is
			// checked before anything is built.
			for (int i = 0; i < pathRequests.Count; i++)
			{
				Path p = ((PathRequest)pathRequests[i]).FoundPath;
				if (p == null)
				{
					return null;
				}
				entrancesCount += p.Length();
			}

			ObjectArrayList entrances = new ObjectArrayList(entrancesCount);
			CellEntrance prevEntrance = null;
			double cost = 0;
			int previousExitSegmentIndex = 0;
			bool prevRealizedBends = false;

			for (int i = 0; i < pathRequests.Count; i++)
			{
				PathRequest nextPathRequests = (PathRequest)pathRequests[i];
				Path nextFoundPath = nextPathRequests.FoundPath;
				int firstFoundPathEntrance = 0;
				EdgeCellInfo edgeCellInfo = null; // the connection edge between two partitions
				// Each segment after the first is joined to the one before it. A next path of
				// length 1 is not joined and is copied straight on.
				if (prevEntrance != null && nextFoundPath.Length() > 1)
				{
					prevEntrance.marked = true;
					CellEntrance firstEntrance = nextFoundPath.GetEntrance(0);
					firstEntrance.marked = true;
					// An entrance without a predecessor is that segment's start-node entrance, so
					// it is skipped and entrance 1 is used instead.
					if (firstEntrance.PreviousEntrance == null)
					{
						// special case: start node
						firstFoundPathEntrance++;
						firstEntrance = nextFoundPath.GetEntrance(1);
					}

					// When both sides describe the same border crossing at a content edge marker,
					// the last entrance added is removed so the crossing is not listed twice.
					if (IsOnSameNodeToEdgeDistanceBorder(nextPathRequests, (PathRequest)pathRequests[i - 1], prevEntrance, firstEntrance))
					{
						entrances.Remove(entrances[entrances.Count - 1]);
					}
					else
					{
						// exitCell is the cell the next segment leaves first. Bridging entrances
						// are added one cell at a time until the route reaches it, each carrying
						// the running cost, segment index and bend flag forward.
						PartitionCell exitCell = firstEntrance.PreviousEntrance.Cell;
						while (prevEntrance.Cell != exitCell)
						{
							prevEntrance = CreateInsertPath(pathSearchContext, graphPartition, request, prevEntrance, exitCell);
							entrances.Add(prevEntrance);
							previousExitSegmentIndex = prevEntrance.PreviousEdgeCellInfo.ExitSegmentIndex;
							cost = prevEntrance.Costs;
							prevRealizedBends = prevEntrance.HasRealizedBends();
						}

						// This info crosses exitCell from the last entrance to the next segment's
						// first one. Only the first copied entrance below receives it.
						edgeCellInfo = new EdgeCellInfo(request, exitCell, prevEntrance.EnterInterval, firstEntrance.EnterInterval, prevEntrance.EnterDirection, firstEntrance.EnterDirection, previousExitSegmentIndex);
						previousExitSegmentIndex = edgeCellInfo.ExitSegmentIndex;
						cost += ComputeCellTransitionCost(pathSearchContext, request, edgeCellInfo);
						prevRealizedBends |= edgeCellInfo.BendCount > 0;
					}
				}

				// The copies give the joined path its own predecessor links. Each copy's cost is
				// its own cost plus everything before it, and the bend flag stays set once any
				// entrance has it.
				for (int j = firstFoundPathEntrance; j < nextFoundPath.Length(); j++)
				{
					CellEntrance nextEntrance = nextFoundPath.GetEntrance(j);
					CellEntrance newEntrance = new CellEntrance(nextEntrance.Cell);
					newEntrance.EnterInterval = nextEntrance.EnterInterval;
					newEntrance.EnterDirection = nextEntrance.EnterDirection;
					newEntrance.Costs = nextEntrance.Costs + cost;
					prevRealizedBends |= nextEntrance.HasRealizedBends();
					newEntrance.SetRealizedBends(prevRealizedBends);
					newEntrance.PreviousEntrance = prevEntrance;

					if (edgeCellInfo != null)
					{
						newEntrance.PreviousEdgeCellInfo = edgeCellInfo;
						edgeCellInfo = null;
					}
					else
					{
						EdgeCellInfo previousCellInfo = nextEntrance.PreviousEdgeCellInfo;
						if (previousCellInfo != null)
						{
							// The copied cell info is re-indexed by the exit segment index reached
							// before this segment. For example, EnterSegmentIndex 2 after a
							// reached index of 3 becomes 5.
							EdgeCellInfo newCellInfo = new EdgeCellInfo(request, previousCellInfo.Cell, previousCellInfo.EnterInterval, previousCellInfo.ExitInterval, previousCellInfo.EnterDirection, previousCellInfo.ExitDirection, previousCellInfo.EnterSegmentIndex + previousExitSegmentIndex);
							newEntrance.PreviousEdgeCellInfo = newCellInfo;
						}
					}
					entrances.Add(newEntrance);
					prevEntrance = newEntrance;
				}
				// cost and previousExitSegmentIndex now carry the finished segment's totals into
				// the next one.
				cost += nextFoundPath.Cost;
				previousExitSegmentIndex = prevEntrance.PreviousEdgeCellInfo.ExitSegmentIndex;
			}

			// The joined cost is the last entrance's cost, which already includes all offsets.
			return new Path(entrances, prevEntrance.Costs);
		}

		/// <summary>
		/// Checks whether the two entrances that meet between two path requests describe the same
		/// cell border and one of the requests ends at a content edge marker.
		/// </summary>
		private static bool IsOnSameNodeToEdgeDistanceBorder(PathRequest pathRequest, PathRequest previousPathRequest, CellEntrance prevEntrance, CellEntrance firstEntrance)
		{
			// Only a join at a content edge marker, on the next segment's target or the previous
			// segment's source, can count. Then the cell, the interval range and the direction
			// must all match.
			if (!(pathRequest.Target.Data is DirectContentPathSearchExtension.ContentEdgeMarker) && !(previousPathRequest.Source.Data is DirectContentPathSearchExtension.ContentEdgeMarker))
			{
				return false;
			}
			return firstEntrance.Cell == prevEntrance.Cell && firstEntrance.EnterInterval.HasSameRange(prevEntrance.EnterInterval) && firstEntrance.EnterDirection.Equals(prevEntrance.EnterDirection);
		}

		/// <summary>
		/// Creates a one-step missing path through the neighbourhood of the given cell.
		/// </summary>
		private static CellEntrance CreateInsertPath(PathSearchContext pathSearchContext, GraphPartition graphPartition, SegmentedPathRequest request, CellEntrance prevEntrance, PartitionCell exitCell)
		{
			PartitionCell enterCell = prevEntrance.Cell;
			Direction enterDir = prevEntrance.EnterDirection;
			OrthogonalInterval enterInterval = prevEntrance.EnterInterval;

			bool isRightLocated = false;
			bool isBottomLocated = false;
			bool isDirCrossingLocated = false;

			// Locates exitCell relative to enterDir with a 1e-6 tolerance. isRightLocated holds
			// when exitCell lies wholly beyond enterCell in that direction, e.g. for Right when
			// enterCell.MaxX <= exitCell.MinX. The other two flags test the two sides across that
			// direction.
			if (enterDir == Direction.Up)
			{
				isRightLocated = enterCell.MinY >= exitCell.MaxY - 0.000001;
				isBottomLocated = enterCell.MaxX <= exitCell.MinX + 0.000001;
				isDirCrossingLocated = enterCell.MinX >= exitCell.MaxX - 0.000001;
			}
			else if (enterDir == Direction.Right)
			{
				isRightLocated = enterCell.MaxX <= exitCell.MinX + 0.000001;
				isBottomLocated = enterCell.MaxY <= exitCell.MinY + 0.000001;
				isDirCrossingLocated = enterCell.MinY >= exitCell.MaxY - 0.000001;
			}
			else if (enterDir == Direction.Down)
			{
				isRightLocated = enterCell.MaxY <= exitCell.MinY + 0.000001;
				isBottomLocated = enterCell.MinX >= exitCell.MaxX - 0.000001;
				isDirCrossingLocated = enterCell.MaxX <= exitCell.MinX + 0.000001;
			}
			else if (enterDir == Direction.Left)
			{
				isRightLocated = enterCell.MinX >= exitCell.MaxX - 0.000001;
				isBottomLocated = enterCell.MinY >= exitCell.MaxY - 0.000001;
				isDirCrossingLocated = enterCell.MaxY <= exitCell.MinY + 0.000001;
			}

			// The first true flag picks the exit direction: straight on, TurnCW, then TurnCCW, and
			// Mirror when none holds.
			Direction insertExitDir = isRightLocated ? enterDir : (isBottomLocated ? enterDir.TurnCW : (isDirCrossingLocated ? enterDir.TurnCCW : enterDir.Mirror));
			PartitionCell.PartitionCellBorder intermediateExitBorder = PartitionCell.PartitionCellBorder.ValueOfExitDirection(insertExitDir);
			PartitionCell.PartitionCellBorder intermediateEnterBorder = PartitionCell.PartitionCellBorder.ValueOfEnterDirection(insertExitDir);
			OrthogonalInterval intermediateExitInterval = enterCell.CreateBorderInterval(intermediateExitBorder);
			OrthogonalInterval intermediateEnterInterval = exitCell.CreateBorderInterval(intermediateEnterBorder);
			// When the exit keeps the axis of entry, the exit window is narrowed to its overlap
			// with the enter interval.
			if (enterDir.Horizontal == insertExitDir.Horizontal)
			{
				intermediateExitInterval = OrthogonalInterval.CalculateIntersection(enterInterval, intermediateExitInterval);
			}
			IList<object> neighbors = graphPartition.GetNeighbors(enterCell);
			OrthogonalInterval residualEnterIntermediateExit = null;
			double minNonIntersectingSize = double.PositiveInfinity;
			PartitionCell chosenNeighbor = null;

			for (IEnumerator<object> neighborsIt = neighbors.GetEnumerator(); neighborsIt.MoveNext();)
			{
				PartitionCell neighbor = (PartitionCell)neighborsIt.Current;
				// Only neighbours lying in insertExitDir whose enter border overlaps the exit
				// window are candidates.
				if (insertExitDir == PathSearch.GetDirectionToCell(prevEntrance, neighbor))
				{
					OrthogonalInterval neighborEnterInterval = neighbor.CreateBorderInterval(intermediateEnterBorder);
					if (intermediateExitInterval.Intersects(neighborEnterInterval, 0))
					{
						neighborEnterInterval = OrthogonalInterval.CalculateIntersection(intermediateExitInterval, neighborEnterInterval);
						// now we have an intersection
						if (neighborEnterInterval.Intersects(intermediateEnterInterval, 0))
						{
							// we are done. This intersection is sufficient
							neighborEnterInterval = OrthogonalInterval.CalculateIntersection(intermediateEnterInterval, neighborEnterInterval);
							// A candidate that also overlaps exitCell's enter border wins by the
							// largest overlap, so a 2-unit overlap replaces a 1-unit one.
							if (residualEnterIntermediateExit == null || residualEnterIntermediateExit.Size < neighborEnterInterval.Size)
							{
								chosenNeighbor = neighbor;
								residualEnterIntermediateExit = neighborEnterInterval;
								minNonIntersectingSize = 0;
							}
						}
						else
						{
							// Otherwise the window shrinks to its end nearer the target border. It
							// replaces the current choice only while that choice has size 0,
							// keeping the closest such point.
							double fixedPoint = neighborEnterInterval.Min < intermediateEnterInterval.Min ? neighborEnterInterval.Max : neighborEnterInterval.Min;
							neighborEnterInterval = new OrthogonalInterval(fixedPoint, fixedPoint, neighborEnterInterval.Location, neighborEnterInterval.Vertical);
							double distToTargetInterval = neighborEnterInterval.DistanceTo(intermediateEnterInterval);
							if (residualEnterIntermediateExit == null || (residualEnterIntermediateExit.Size == 0 && minNonIntersectingSize > distToTargetInterval))
							{
								chosenNeighbor = neighbor;
								residualEnterIntermediateExit = neighborEnterInterval;
								minNonIntersectingSize = distToTargetInterval;
							}
						}
					}
				}
			}

			// The passage through enterCell starts at the exit segment index of its entrance, and
			// its bends and length set the new entrance's cost.
			int exitIndex = prevEntrance.PreviousEdgeCellInfo.ExitSegmentIndex;
			EdgeCellInfo intermediateEdgeCellInfo = new EdgeCellInfo(request, enterCell, prevEntrance.EnterInterval, residualEnterIntermediateExit, prevEntrance.EnterDirection, insertExitDir, exitIndex);

			CellEntrance insertEntrance = new CellEntrance(chosenNeighbor)
			{
				EnterInterval = residualEnterIntermediateExit,
				EnterDirection = insertExitDir,
				Costs = prevEntrance.Costs + ComputeCellTransitionCost(pathSearchContext, request, intermediateEdgeCellInfo)
			};
			insertEntrance.SetRealizedBends(prevEntrance.HasRealizedBends() || intermediateEdgeCellInfo.BendCount > 0);
			insertEntrance.PreviousEntrance = prevEntrance;
			insertEntrance.PreviousEdgeCellInfo = intermediateEdgeCellInfo;

			return insertEntrance;
		}

		/// <summary>
		/// Computes the bend and edge length costs of the given edge cell info.
		/// </summary>
		private static double ComputeCellTransitionCost(PathSearchContext pathSearchContext, SegmentedPathRequest request, EdgeCellInfo edgeCellInfo)
		{
			PenaltySettings penaltySettings = request.Descriptor.PenaltySettings;

			// Bends cost linearly, and length is the Manhattan distance between the intervals
			// scaled by the maximum distance. For example, 2 bends at 1, plus distance 50 of 200
			// at penalty 4, gives 2 + 1 = 3.
			double bendPenalty = edgeCellInfo.BendCount * penaltySettings.BendPenalty;
			double edgeLengthChange = edgeCellInfo.EnterInterval.ManhattanDistanceTo(edgeCellInfo.ExitInterval);
			double edgeLengthPenalty = (edgeLengthChange / pathSearchContext.GetMaximumDistance()) * penaltySettings.EdgeLengthPenalty;
			return bendPenalty + edgeLengthPenalty;
		}




		/// <summary>
		/// Returns the backing list itself, so changes made through it alter this path.
		/// </summary>
		internal virtual ObjectArrayList GetEntrances()
		{
			return entrances;
		}

		public virtual double Cost
		{
			get
			{
				return cost;
			}
		}


		/// <summary>
		/// The entrance at the specified position.
		/// </summary>
		public virtual CellEntrance GetEntrance(int position)
		{
			return (CellEntrance)entrances[position];
		}

		/// <summary>
		/// Sets the entrance at the given position.
		/// </summary>
		public virtual void SetEntrance(int position, CellEntrance entrance)
		{
			// Replaces only the list slot; the predecessor links of other entrances are left as
			// they are.
			entrances[position] = entrance;
		}

		/// <summary>
		/// Returns the position of the given entrance in the path or -1. </summary>
		/// <param name="entrance"> the entrance to search, <code>null</code> not allowed</param>
		/// <returns>the index of the entrance or -1</returns>
		public virtual int PositionOf(CellEntrance entrance)
		{
			return entrances.IndexOf(entrance);
		}

		/// <summary>
		/// The number of entrances.
		/// </summary>
		public virtual int Length()
		{
			return entrances.Count;
		}
	}

}
