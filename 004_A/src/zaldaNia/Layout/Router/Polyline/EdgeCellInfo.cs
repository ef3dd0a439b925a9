/*
 * Describes one edge's passage through a partition cell, from where it enters to where it leaves,
 * and derives the orthogonal segments it needs inside the cell. The constructor computes the
 * shape, a list of segment directions, and sets the exit segment index from its bend count.
 * CalculateCellSegmentInfos builds the segment infos and the routing type together, on first use,
 * and overwrites the exit index; Type starts that computation when needed. The segment group
 * setters and UpdateEdgeCellInfo rewrite the enter and exit intervals, and then either clear the
 * cached group pair or rebuild the crossing router.
 */
using System;
using System.Text;
using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Router.Polyline
{
	public class EdgeCellInfo
	{
		/// <summary>
		/// Marks routingType as not yet computed; the code itself compares against the literal -1.
		/// </summary>
		private const sbyte TypeUnknown = -1;

		private readonly object item;

		private readonly PartitionCell cell;

		private OrthogonalInterval enterInterval;

		private OrthogonalInterval exitInterval;

		private readonly Direction enterDirection;

		private readonly Direction exitDirection;

		/// <summary>
		/// Index on the edge of the last segment inside this cell; starts as enterSegmentIndex plus
		/// BendCount.
		/// </summary>
		private int exitSegmentIndex;

		private int enterSegmentIndex;

		/// <summary>
		/// One direction per segment inside the cell, in travel order, so its length is one more
		/// than the number of bends.
		/// </summary>
		private readonly Direction[] shape;

		/// <summary>
		/// Holds -1 until CalculateCellSegmentInfos stores a value from 0 to 4, which Type casts to
		/// RoutingType.
		/// </summary>
		private sbyte routingType;

		private EdgeCellRouter crossingInformation;

		private YList cellSegmentInfos;

		private SegmentGroup enterSegmentGroup;

		private SegmentGroup exitSegmentGroup;

		private SegmentGroupPair segmentGroupPair;

		internal bool isUpdated;

		internal ObjectArrayList cellRoutingState;

		public virtual int BendCount
		{
			get
			{
				// A straight pass has one entry and zero bends; a U-turn or a sidestep has three
				// entries and two bends.
				return shape.Length - 1;
			}
		}

		public virtual RoutingType Type
		{
			get
			{
				if (routingType == -1)
				{
					// The list is read only for its side effect: computing it assigns routingType.
					YList infos = CellSegmentInfos;
				}
				return (RoutingType)routingType;
			}
		}

		public virtual int EnterSegmentIndex
		{
			get
			{
				return enterSegmentIndex;
			}
			set
			{
				if (value >= 0)
				{
					enterSegmentIndex = value;
				}
				else
				{
					throw new ArgumentException("Segment number should be non-negative: " + value);
				}
			}
		}

		public virtual int ExitSegmentIndex
		{
			get
			{
				return exitSegmentIndex;
			}
			set
			{
				if (value >= 0)
				{
					exitSegmentIndex = value;
				}
				else
				{
					throw new ArgumentException("Segment number should be non-negative: " + value);
				}
			}
		}

		public virtual SegmentGroup EnterSegmentGroup
		{
			get
			{
				return enterSegmentGroup;
			}
			set
			{
				enterSegmentGroup = value;
				// value must not be null, because its CommonLocationRange is read; the interval
				// keeps its location and orientation and takes only the group's range. Clearing
				// segmentGroupPair makes GetSegmentGroupPair build a fresh pair that includes the
				// new group.
				enterInterval = new OrthogonalInterval(value.CommonLocationRange, enterInterval.Location, enterInterval.Vertical);
				segmentGroupPair = null;
			}
		}

		public virtual SegmentGroup ExitSegmentGroup
		{
			get
			{
				return exitSegmentGroup;
			}
			set
			{
				exitSegmentGroup = value;
				// Same steps as the enter side, applied to the exit interval.
				exitInterval = new OrthogonalInterval(value.CommonLocationRange, exitInterval.Location, exitInterval.Vertical);
				segmentGroupPair = null;
			}
		}

		public virtual object Item
		{
			get
			{
				return item;
			}
		}

		public virtual PartitionCell Cell
		{
			get
			{
				return cell;
			}
		}

		public virtual OrthogonalInterval EnterInterval
		{
			get
			{
				return enterInterval;
			}
		}

		public virtual OrthogonalInterval ExitInterval
		{
			get
			{
				return exitInterval;
			}
		}

		public virtual Direction EnterDirection
		{
			get
			{
				return enterDirection;
			}
		}

		public virtual Direction ExitDirection
		{
			get
			{
				return exitDirection;
			}
		}

		public virtual YList CellSegmentInfos
		{
			get
			{
				if (cellSegmentInfos == null)
				{
					cellSegmentInfos = CalculateCellSegmentInfos();
				}
				return cellSegmentInfos;
			}
		}

		public EdgeCellInfo(object item, PartitionCell cell, OrthogonalInterval enterInterval, OrthogonalInterval exitInterval, Direction enterDirection, Direction exitDirection, int enterSegmentNo)
		{
			routingType = -1;
			this.item = item;
			this.cell = cell;
			this.enterInterval = enterInterval;
			this.exitInterval = exitInterval;
			this.enterDirection = enterDirection;
			this.exitDirection = exitDirection;
			// The field is set directly, so the non-negative check in the EnterSegmentIndex setter
			// does not run here.
			enterSegmentIndex = enterSegmentNo;
			// CalculateShape reads the intervals and directions, so it must run after they are
			// stored and before the exit index, which depends on BendCount.
			shape = CalculateShape();
			exitSegmentIndex = enterSegmentNo + BendCount;
		}

		internal virtual EdgeCellRouter GetCrossingInformation()
		{
			if (crossingInformation == null)
			{
				crossingInformation = new EdgeCellRouter(this);
			}
			return crossingInformation;
		}

		internal virtual void UpdateEdgeCellInfo(EdgeInfo edgeInfo)
		{
			// item may be either the edge itself or its path request, so the reference is compared
			// against both.
			if ((object)edgeInfo.Edge != item && (object)edgeInfo.GetEdgePathRequest() != item)
			{
				throw new Exception("edgeInfo does not match item!");
			}
			if (enterInterval != null)
			{
				// Collapses the enter range to the single coordinate that the edge's segment now
				// has, keeping the interval's location and orientation.
				double location = edgeInfo.GetSegmentInfo(enterSegmentIndex).Location;
				enterInterval = new OrthogonalInterval(location, location, enterInterval.Location, enterInterval.Vertical);
			}
			if (exitInterval != null)
			{
				double location2 = edgeInfo.GetSegmentInfo(exitSegmentIndex).Location;
				exitInterval = new OrthogonalInterval(location2, location2, exitInterval.Location, exitInterval.Vertical);
			}
			// The router is rebuilt every time, because the one already built used the old
			// intervals.
			crossingInformation = new EdgeCellRouter(this);
		}

		internal virtual SegmentGroupPair GetSegmentGroupPair()
		{
			// Returns null while neither group is set; the cached pair lasts until a group setter
			// clears it.
			if (segmentGroupPair == null && (enterSegmentGroup != null || exitSegmentGroup != null))
			{
				segmentGroupPair = new SegmentGroupPair(enterSegmentGroup, exitSegmentGroup);
			}
			return segmentGroupPair;
		}

		private Direction[] CalculateShape()
		{
			if (enterDirection == null)
			{
				return new Direction[1] { exitDirection };
			}
			if (exitDirection == null)
			{
				return new Direction[1] { enterDirection };
			}
			// Same direction: if the exit range lies inside the enter range, for example enter
			// [0,10] and exit [2,5], the edge passes straight through; otherwise it sidesteps with
			// two bends.
			if (enterDirection == exitDirection)
			{
				if (exitInterval.Range.CoveredBy(enterInterval.Range, 0.0))
				{
					return new Direction[1] { enterDirection };
				}
				Direction direction = ChooseTurnDirection(enterInterval, exitInterval, enterDirection);
				return new Direction[3] { enterDirection, direction, exitDirection };
			}
			// Opposite directions form a U-turn with one perpendicular middle segment.
			if (enterDirection.Mirror == exitDirection)
			{
				Direction direction2 = ChooseTurnDirection(enterInterval, exitInterval, enterDirection);
				return new Direction[3] { enterDirection, direction2, exitDirection };
			}
			// What remains are perpendicular directions, which need one bend.
			return new Direction[2] { enterDirection, exitDirection };
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < shape.Length; i++)
			{
				stringBuilder.Append(shape[i].ToString());
			}
			return stringBuilder.ToString();
		}

		internal virtual Direction[] GetShape()
		{
			return shape;
		}

		private YList CalculateCellSegmentInfos()
		{
			YList yList = new YList();
			// num walks the edge's segment indices, starting at the enter index and growing by one
			// for each segment added.
			int num = enterSegmentIndex;
			if (enterInterval != null && exitInterval != null)
			{
				if (enterInterval.Vertical == exitInterval.Vertical)
				{
					Interval interval = Interval.CalculateUnion(enterInterval.Range, exitInterval.Range);
					// The cell's extent along the direction of travel, used as the span of the
					// parallel segments.
					Interval interval2 = (enterDirection.Vertical ? new Interval(cell.MinY, cell.MaxY) : new Interval(cell.MinX, cell.MaxX));
					Interval interval3 = Interval.CalculateBridge(enterInterval.Range, exitInterval.Range);
					// Both intervals have the same orientation here, so differing directions mean
					// the edge reverses.
					bool flag = enterDirection != exitDirection;
					bool flag2 = !exitInterval.Range.CoveredBy(enterInterval.Range, 0.0);
					if (flag || flag2)
					{
						// 3 marks a U-turn and 1 a same-direction sidestep; both produce entering,
						// turning and exiting segments at indices num, num+1 and num+2.
						routingType = (flag ? (sbyte)3 : (sbyte)1);
						CellSegmentInfo value = new CellSegmentInfo(item, num, enterDirection, enterInterval.Range, new Interval(enterInterval.Location, enterInterval.Location), interval2, cell);
						yList.Add(value);
						num++;
						Direction direction = ChooseTurnDirection(enterInterval, exitInterval, enterDirection);
						// The middle segment is given the bridge between the enter and exit ranges
						// and the union of both ranges.
						CellSegmentInfo value2 = new CellSegmentInfo(item, num, direction, interval2, interval3, interval, cell);
						yList.Add(value2);
						num++;
						CellSegmentInfo value3 = new CellSegmentInfo(item, num, exitDirection, exitInterval.Range, new Interval(exitInterval.Location, exitInterval.Location), interval2, cell);
						yList.Add(value3);
					}
					else
					{
						// Straight pass: a single segment, limited to the exit range.
						routingType = 0;
						CellSegmentInfo value4 = new CellSegmentInfo(item, num, enterDirection, exitInterval.Range, interval2, interval2, cell);
						yList.Add(value4);
					}
				}
				else
				{
					// Intervals of different orientation: one bend, two segments, each reaching
					// from its own location toward the other interval's range.
					routingType = 2;
					Interval interval4 = Interval.CalculateUnion(exitInterval.Range, enterInterval.Location);
					Interval interval5 = new Interval(enterInterval.Location, exitInterval.Range.GetClosest(enterInterval.Location));
					CellSegmentInfo value5 = new CellSegmentInfo(item, num, enterDirection, enterInterval.Range, interval5, interval4, cell);
					yList.Add(value5);
					num++;
					interval4 = Interval.CalculateUnion(enterInterval.Range, exitInterval.Location);
					interval5 = new Interval(exitInterval.Location, enterInterval.Range.GetClosest(exitInterval.Location));
					CellSegmentInfo value6 = new CellSegmentInfo(item, num, exitDirection, exitInterval.Range, interval5, interval4, cell);
					yList.Add(value6);
				}
				// Keeps ExitSegmentIndex equal to the last segment index actually created.
				ExitSegmentIndex = num;
				return yList;
			}
			ExitSegmentIndex = num;
			// Without both intervals, no segments are produced, the exit index equals the enter
			// index, and type 4 is stored.
			routingType = 4;
			return yList;
		}

		internal static Direction ChooseTurnDirection(OrthogonalInterval first, OrthogonalInterval second, Direction direction)
		{
			// The turn side depends only on the centers of the two ranges and the travel
			// direction.
			if (!ShouldTurnCounterClockwise(first, direction, second))
			{
				return direction.TurnCW;
			}
			return direction.TurnCCW;
		}

		private static bool ShouldTurnCounterClockwise(OrthogonalInterval first, Direction direction, OrthogonalInterval second)
		{
			double center = first.Range.Center;
			double center2 = second.Range.Center;
			// Example: travelling Right with centers 10 and 4, 10 > 4 gives counterclockwise;
			// travelling Left, the same centers give clockwise. With equal centers, Down and Left
			// turn counterclockwise and every other direction turns clockwise.
			if (Direction.Down != direction && Direction.Left != direction)
			{
				return center > center2;
			}
			return center <= center2;
		}
	}
}
