using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
// The key store, its key view and the lists below stand in this build under these names.
using ISegmentKeyStore = IObjectSet;
using SegmentKeyStore = HashSet;
using IKeyView = IToggleable;
using KeySetAdapter = CollectionExtensions;
using ObjectList = ObjectArrayList;
using NumericHelper = LangSupport;
namespace zaldaNia.Layout.Router
{
	/// <summary>
	/// This class provides routines for finding placements of path segments on a given channel.
	/// </summary>
	public class ChannelRoutingTool
	{
		/// <summary>
		/// Coordinates are kept in horizontal form. For a vertical channel X and Y are swapped when
		/// segments are added, so X always runs along the channel and Y crosses it.
		/// </summary>
		ChannelOrientation channelOrientation;
		IDictionary<object,object> eKeymap = new ObjectDictionary(11);
		IList<object> eSortlist = new ObjectList(62);
		double channelStart;
		double channelMiddle;
		double channelEnd;
		int maxRank = -1;

		//  IDictionary[Object groupId, YList groupSegments]
		IDictionary<object,object> groupKeyMap = new ObjectDictionary();
		
		//  IList[YList groupSegments]
		IList<object> groupSortList = new ObjectList();
		
		// Maps[Object->Object] edge key to the segment list of its group
		IDictionary<object,object> groupReverseKeyMap = new ObjectDictionary();
		ISegmentKeyStore eDirtyKeys = new SegmentKeyStore();
		
		bool doIgnoreEpsilonChannel = true;
		/// <summary>
		/// Segments shorter than this along the channel get subchannel 0 when IgnoreEpsilonChannel
		/// is set.
		/// </summary>
		double epsilon = 0.5;

		/// <summary>
		/// Create a routing tool for the given channel.
		/// </summary>
		/// <param name="channelStart">The starting coordinate of the channel</param>
		/// <param name="channelEnd">The ending coordinate of the channel</param>
		/// <param name="orientation">The orientation of the channel.</param>
		public ChannelRoutingTool(double channelStart, double channelEnd, ChannelOrientation orientation = ChannelOrientation.Horizontal) {
			SetChannel(channelStart, channelEnd, orientation);
		}
		/// <summary>
		/// Set the channel geometry. All segments registered so far are discarded.
		/// </summary>
		/// <param name="channelStart">The starting coordinate of the channel</param>
		/// <param name="channelEnd">The ending coordinate of the channel</param>
		/// <param name="orientation">The orientation of the channel.</param>
		public virtual void SetChannel(double channelStart, double channelEnd, ChannelOrientation orientation = ChannelOrientation.Horizontal) 
		{
			// clean up data structures
			groupSortList.Clear();
			groupReverseKeyMap.Clear();
			groupKeyMap.Clear();
			eDirtyKeys.Clear();

			// register end and start coordinates of the channel
			this.channelStart = Math.Min(channelStart,channelEnd);
			this.channelEnd = Math.Max(channelStart,channelEnd);
			this.channelMiddle = (channelStart + channelEnd) / 2.0d;
			
			channelOrientation = orientation;

			// clean up data structures
			eKeymap.Clear();
			eSortlist.Clear();
			
			// up to now the cannel's rank is not known...
			maxRank = -1;
		}
		/// <summary>
		/// Adds a child segment to the channel. This message is employed by a parent segment to add its
		/// child segment to the channel and to register the segments coordinates.
		/// This method is only allowed prior to calling <see cref="Route()"/>.
		/// </summary>
		/// <param name="edgeKey">key of the segment used to identified it on the channel</param>
		/// <param name="start">the start coordinates of the segment</param>
		/// <param name="end">the end coordinates of the segment</param>
		public virtual void AddSegment(object edgeKey, YPoint start, YPoint end)
		{
			// distinguish between vertical and horizontal channel orientation
			if (channelOrientation == ChannelOrientation.Vertical)
			{
				// in case of vertival channel orientation transpose the segment's
				// coordinates
				start = YPoint.Swap(start);
				end = YPoint.Swap(end);
			}

			// now store the segment's coordinates according to their value
			// sort of start and end points such that start <= end
			var s1 = start.X > end.X ? new ChannelSegment(edgeKey, end, start) : new ChannelSegment(edgeKey, start, end);

			// put this segment in the local maps structure for bookkeeping
			eKeymap[edgeKey] = s1;
			// Adding the same key again replaces its map entry but leaves the earlier segment in
			// the sort list, so that segment is still routed.
			eSortlist.Add(s1);

			// mark this key as being dirty, that is their routing must be
			// computed when a message to Route() is sent
			eDirtyKeys.TryAdd(edgeKey);
		}

		/// <summary>
		/// Adds the child segment with given groupId to the channel. This message is employed by a parent
		/// segment to add its child segment to the channel and to register the segments coordinates as well as
		/// an logical group it belongs to.
		/// This method is only allowed prior to calling <see cref="Route()"/>.
		/// </summary>
		/// <param name="edgeKey">key of the segment used to identified it on the channel</param>
		/// <param name="groupId">the ID of the logical group this segment belongs to</param>
		/// <param name="start">the start coordinates of the segment</param>
		/// <param name="end">the end coordinates of the segment</param>
		public virtual void AddGroupSegment(object edgeKey, object groupId, YPoint start, YPoint end)
		{
			// distinguish between vertical and horizontal channel orientation
			if (channelOrientation == ChannelOrientation.Vertical)
			{
				// in case of vertival channel orientation transpose the segment's
				// coordinates
				start = YPoint.Swap(start);
				end = YPoint.Swap(end);
			}

			// get the group-associated set of segments to be sorted
			// if not yet existent create the set and put it to the
			// groupSortList
			YList theGroupSegments = (YList) groupKeyMap[groupId];
			// The first segment seen for a group creates the group's list. The list object itself
			// later serves as the key of the merged group segment.
			if (theGroupSegments == null)
			{
				theGroupSegments = new YList();
				groupKeyMap[groupId] = theGroupSegments;
				groupSortList.Add(theGroupSegments);
			}

			// now store the segment's coordinates according to their value
			// sort of start and end points such that start <= end
			ChannelSegment s2;
			if (start.X > end.X)
			{
				s2 = new ChannelSegment(edgeKey, end, start);
			}
			else
			{
				s2 = new ChannelSegment(edgeKey, start, end);
			}

			// put this segment key to the group's list of segments to be sorted
			theGroupSegments.Add(s2);

			// put the mapping between edge key and group in a reverse key
			// map for later convenience
			groupReverseKeyMap[edgeKey] = theGroupSegments;
		}

		/*
		* @return an iterator providing access to keys of all segments registered
		 * 	this tool
		 */
		internal virtual IKeyView SegmentKeysI()
		{
			return KeySetAdapter.AsIterator<object>(eDirtyKeys);
		}

		/// <summary>
		/// Returns true, iff the key param is registered to this channel.
		/// </summary>
		public virtual bool ContainsKey(object edgeKey)
		{
			return eDirtyKeys.Contains(edgeKey);
		}

		/// <summary>
		/// Returns true, iff a segment with given group id is registered to this channel.
		/// </summary>
		public virtual bool ContainsGroupKey(object groupId)
		{
			// groupKeyMap holds the group's list, and eKeymap holds that list only after
			// ProcessGroups has run. So this returns true only once Route has been called.
			object edgeKey = groupKeyMap[groupId];
			return edgeKey != null && eKeymap.ContainsKey(edgeKey);
		}

		// ==============================================================================
		// MODIFICATION / CONFIGURATION 
		// ==============================================================================
		/// <summary>
		/// Executes orthogonal routing on all segments that have been registered to this tool. This
		/// method places all segments in the channel at those places that yield to less edge overlaps
		/// in the channel.<br/>
		/// This method performs the core routine and should be called only once and after all routed
		/// paths are defined via <see cref="AddSegment(object,YPoint,YPoint)"/> and
		/// <see cref="AddGroupSegment(object,object,YPoint,YPoint)"/>.
		/// </summary>
		public virtual void Route()
		{
			// first, sort the group lists in order to facilitate merge of
			// all segments participating in a common group
			if (groupKeyMap.Count > 0)
				ProcessGroups();

			// we must transform all segments such that
			// they are sorted and arranged in a list according to
			// the line-sweep algorithm
			ChannelSegment[] eReroutedSegments = new ChannelSegment[eSortlist.Count];
			// If no segments are registered, the sentinels keep MaxValue and MinValue and the loop
			// below does nothing.
			double minStartValue = double.MaxValue;
			double maxEndValue = double.MinValue;
			for (var i = eSortlist.Count - 1; i >= 0; i--)
			{
				eReroutedSegments[i] = (ChannelSegment) eSortlist[i];
				maxEndValue = Math.Max(maxEndValue, eReroutedSegments[i].end.X);
				minStartValue = Math.Min(minStartValue, eReroutedSegments[i].start.X);
			}

			ArraySorter.SortArrayWithComparer(eReroutedSegments, new SegmentOrderComparer(this));

			// now we have sorted the segments such that
			// the segments are ordered from left to right
			// according to the line-sweep routine
			// Start the routing algorithm...
			YList xOrdinateConflicts = new YList();
			// The two sentinel end points have height -1, so a segment with no overlap gets rank
			// -1 + 1 = 0.
			xOrdinateConflicts.AddFirst(new SegmentEndPoint(minStartValue, -1));
			xOrdinateConflicts.AddLast(new SegmentEndPoint(maxEndValue, -1));

			for (var i = 0; i < eReroutedSegments.Length; i++)
			{
				RouteSegment(xOrdinateConflicts, eReroutedSegments[i]);
			}
		}

		// process group segments rerouting them
		void ProcessGroups()
		{
			for (var i = groupSortList.Count - 1; i >= 0; i--)
			{
				// here we must iterate of one group such that all segments
				// are aggregated to one new segment assigned to the group's
				// id in the key map
				double minValue = double.MaxValue;
				double maxValue = double.MinValue;
				double minRoutingEnd = minValue;
				double maxRoutingEnd = maxValue;
				bool startVertical = true;
				bool endVertical = true;
				YList g = (YList) groupSortList[i];
				for (ListCell cell = g.FirstCell; cell != null; cell = cell.Succ())
				{
					ChannelSegment s = (ChannelSegment) cell.Info;
					if (s.start.Y < minRoutingEnd)
						minRoutingEnd = s.start.Y;
					if (s.end.Y < minRoutingEnd)
						minRoutingEnd = s.end.Y;
					if (s.start.Y > maxRoutingEnd)
						maxRoutingEnd = s.start.Y;
					if (s.end.Y > maxRoutingEnd)
						maxRoutingEnd = s.end.Y;
					if (s.start.X < minValue)
					{
						minValue = s.start.X;
						// the region of the segment determines whether the start
						// of the new segment lies on the lower routing end
						sbyte startSide = s.GetRegion(channelMiddle);
						// The ends of the merged segment take the side of the outermost members.
						// This keeps the group from adding extra jogs.
						startVertical = (startSide == ChannelSegment.RegionStartBelow || startSide == ChannelSegment.RegionBothBelow);
					}
					if (s.end.X > maxValue)
					{
						maxValue = s.end.X;
						sbyte endSide = s.GetRegion(channelMiddle);
						endVertical = (endSide == ChannelSegment.RegionEndBelow || endSide == ChannelSegment.RegionBothBelow);
					}
					
					// mark the segment here and insert the new segment after this loop
					// iteration
					eDirtyKeys.TryAdd(s.key);
				}

				// create the start and end points for a new segment
				// conditionally set the y-coordinate of the end points such that eventual
				// rigs can be avoided
				YPoint start = new YPoint(minValue, startVertical ? minRoutingEnd : maxRoutingEnd);
				YPoint end = new YPoint(maxValue, endVertical ? minRoutingEnd : maxRoutingEnd);
				var newSegment = new ChannelSegment(g, start, end);
				
				// store this segment as the new segment according to its group's key
				eKeymap[g] = newSegment;
				eSortlist.Add(newSegment);
			}
		}

		// Method to get the channel coordinate, that is the coordinate where the
		// segment (or group of segments) will get its rank.
		public virtual double GetChannelCoordinate(object edgeKey)
		{
			// The rank is scaled over the channel width. For example, with a channel from 0 to 100
			// and maxRank 2, rank 1 lies at 50. When maxRank is 0, the segment is placed in the
			// channel middle.
			return ((maxRank == 0) ? (channelStart + channelEnd) * 0.5f : channelStart + GetSubchannelRank(edgeKey) / (double) maxRank * (channelEnd - channelStart));
		}

		/// @return the number of subchannels, that is the rank +1 of the segment
		/// that gets the &quot;biggest&quot; rank.
		public virtual int SubchannelCount
		{
			get { return (maxRank + 1); }
		}

		// Method access method to sub channel ranks of a segment.
		public virtual int GetSubchannelRank(object edgeKey)
		{
			return GetRoutingElementByKey(edgeKey).subchannel;
		}

		// Convenience method to access the sub channel rank of a segment's group.
		public virtual int GetGroupSubchannelRank(object groupId)
		{
			return GetSubchannelRank(groupKeyMap[groupId]);
		}

		// computes a routing by using a line sweep algorithm
		void RouteSegment(YList xOrdinateConflicts, ChannelSegment routingElement)
		{
			// A near-zero-length segment gets rank 0 and adds no entry to the conflict list, so it
			// never pushes other segments to a higher lane.
			if (doIgnoreEpsilonChannel && System.Math.Abs(routingElement.start.X - routingElement.end.X) < epsilon)
			{
				routingElement.subchannel = 0;
			}
			else
			{
				sbyte region = routingElement.GetRegion(channelMiddle);
				// since here we always traverse the channel from left to right (like, this is important for a correct
				// routing result) the sweepLine currently covers the range from start.X to end.X						                                           
				var sweepLineStart = new SegmentEndPoint(routingElement.start.X, routingElement.start.Y, region == ChannelSegment.RegionBothBelow || region == ChannelSegment.RegionStartBelow);
				var sweepLineEnd = new SegmentEndPoint(routingElement.end.X, routingElement.end.Y, region == ChannelSegment.RegionEndBelow || region == ChannelSegment.RegionBothBelow);
				// The conflict list is a sorted profile of points (x, height). Each height holds
				// from its x until the next point.
				ListCell cell = xOrdinateConflicts.FirstCell;
				var conflictStart = (SegmentEndPoint) cell.Info;
				// skip all coordinates less than the sweepline approach
				double y = conflictStart.Y;
				// Walks forward to the first conflict at or after the segment's start. y keeps the
				// height that holds at that start.
				while (sweepLineStart.X > conflictStart.X)
				{
					y = conflictStart.Y;
					cell = cell.Succ();
					conflictStart = (SegmentEndPoint) cell.Info;
				}

				// the iteration is now placed at a position where the sweep
				// line hits the next conflict

				
				ListCell startSweepLineCell = xOrdinateConflicts.InsertBefore(sweepLineStart, cell);

				// declare the maximum along the sweepline
				double maxRank = y;
				// the height of the last conflict covered by the sweep line
				double channelTransitionMax = y;
				// Every conflict point covered by the segment is removed, and the highest height
				// is recorded. The segment must lie above all of them.
				while (sweepLineEnd.X >= conflictStart.X)
				{
					// step1: update maxRank
					// it could be tat the conflict segment
					// covers a less y than the sweepline
					// segment. in this case we need no update of the
					// maxRank
					channelTransitionMax = conflictStart.Y;
					
					maxRank = Math.Max(channelTransitionMax, maxRank);
					xOrdinateConflicts.RemoveCell(cell);
					cell = cell.Succ();
					if (cell == null)
					{
						break;
					}
					conflictStart = (SegmentEndPoint) cell.Info;
				}

				// the conflict cell that lies before the sweep line start
				ListCell endSweepLineCell = startSweepLineCell.Pred();
				if (endSweepLineCell != null)
				{
					var endSweepLineConflict = (SegmentEndPoint) endSweepLineCell.Info;
					// A neighbor ending within 5 units before this start, on the opposite side of
					// the channel, would cross the segment's jog. So the height before that
					// neighbor is also taken into account.
					if ((endSweepLineConflict.X + 5 > sweepLineStart.X) && (endSweepLineConflict.isLeading != sweepLineStart.isLeading))
					{
						if (endSweepLineCell.Pred() != null)
						{
							endSweepLineConflict = (SegmentEndPoint) endSweepLineCell.Pred().Info;
							maxRank = Math.Max(maxRank, endSweepLineConflict.Y);
						}
					}
				}
				ListCell followingConflictCell = startSweepLineCell.Succ();
				if (followingConflictCell != null)
				{
					var followingConflict = (SegmentEndPoint) followingConflictCell.Info;
					// The same 5-unit rule applies to the next conflict after the segment's end.
					if ((followingConflict.X - 5 < sweepLineEnd.X) && (followingConflict.isLeading != sweepLineEnd.isLeading))
					{
						maxRank = Math.Max(maxRank, followingConflict.Y);
					}
				}

				// The segment's start point now carries its own rank. The inserted end point
				// restores the last covered height to the right of the segment.
				startSweepLineCell.Info = new SegmentEndPoint(routingElement.start.X, maxRank + 1);
				xOrdinateConflicts.InsertAfter(new SegmentEndPoint(routingElement.end.X, channelTransitionMax), startSweepLineCell);

				// new segment's rank are the routing
				// conflicts' y-value + 1
				routingElement.subchannel = (int) NumericHelper.RoundToLong(maxRank + 1);
				// This is the largest rank handed out so far. It sets SubchannelCount and the
				// scaling in GetChannelCoordinate.
				this.maxRank = Math.Max(this.maxRank, routingElement.subchannel);
			}
		}

		// accesses a segment by a given segment or group of segments
		ChannelSegment GetRoutingElementByKey(object edgeKey)
		{
			ChannelSegment routingElement = (ChannelSegment) eKeymap[edgeKey];
			if (routingElement == null)
			{
				// For a member of a group, groupReverseKeyMap returns the group list, and the list
				// keys the merged segment. Any unknown key throws ArgumentException.
				object groupId = groupReverseKeyMap[edgeKey];
				if (groupId != null)
					return (ChannelSegment) eKeymap[groupId];
				else
				{
					throw new System.ArgumentException("No such key registered!");
				}
			}
			return routingElement;
		}

		/*
		* Access method to the doIgnoreEpsilonChannel flag.
		 * If the doIgnoreEpsilonChannel flag is set this class ignores
		 * segments whose endpoints have <code>x</code>-ordinates that differ
		 * less than some given epsilon.
		 * @return true, this routing tool is set to ignore epsilon channels,
		 * false otherwise
		 * @see ChannelRoutingTool#getEpsilon()
		 */
		public virtual bool IgnoreEpsilonChannel
		{
			get { return doIgnoreEpsilonChannel; }
			set { doIgnoreEpsilonChannel = value; }
		}

		/*
		* Access method to the value used for epsilon channel comparison.
		 * The value is only used if the corresponding flag given by
		 * <code>ChannelRoutingTool.getIgnoreEpsilonChannel()</code>.
		 * @return the value used for epsilon channel comparison
		 * @see ChannelRoutingTool#getIgnoreEpsilonChannel()
		 */
		public virtual double Epsilon
		{
			get { return epsilon; }
			set { epsilon = value; }
		}
		/// <summary>
		/// isLeading records whether that end of the segment leaves the channel toward the lower
		/// side. The two-argument constructor sets it to true.
		/// </summary>
		class SegmentEndPoint : Point2D
		{
			internal bool isLeading;
			public SegmentEndPoint(double x, double y) : this(x,y,true)
			{
			}

			internal SegmentEndPoint(double x, double y, bool isLeading) : base(x,y)
			{
				this.isLeading = isLeading;
			}
		}

		/// <summary>
		/// Orders segments for the sweep. Segments are grouped first by region, then nested or
		/// disjoint spans are ordered within a region. Ties fall through to start and end
		/// coordinates.
		/// </summary>
		class SegmentOrderComparer : IComparer<object>, Comparers.IOrderedComparer
		{
		    readonly ChannelRoutingTool ctx;

			internal SegmentOrderComparer(ChannelRoutingTool ctx)
			{
			    this.ctx = ctx;
			}

			public virtual int Compare(object edge1, object edge2)
			{
				var r1 = (ChannelSegment) edge1;
				var r2 = (ChannelSegment) edge2;
				
				// now we have to subsume region lookup:
				// this is now done by comparing to the channel middle
				// and returning values for the enum set
				sbyte p1 = r1.GetRegion(ctx.channelMiddle);
				sbyte p2 = r2.GetRegion(ctx.channelMiddle);
				if (p1 != p2)
				{
					// Region values 0 to 3 fix the order between groups: both ends below first,
					// both ends above last.
					return Comparers.CompareInts(p1, p2);
				}
				// if we are here, p1 and p2 must be equal
				switch (p1)
				{
                    case ChannelSegment.RegionBothBelow:
						if (r1.start.X > r2.start.X && r1.end.X < r2.end.X)
							return -1;
						else if (r2.start.X > r1.start.X && r2.end.X < r1.end.X)
							return +1;
						else if (r1.end.X < r2.start.X)
							return -1;
						else if (r2.end.X < r1.start.X)
							return +1;
						else
						{
							// this must be equal
							break;
						}

                    case ChannelSegment.RegionStartBelow:
						if (r1.start.X > r2.start.X && r1.end.X > r2.end.X)
							return -1;
						if (r2.start.X > r1.start.X && r2.end.X > r1.end.X)
							return +1;
						else if (r1.start.X == r2.start.X)
						{
							// order here to minimize rigs
							if (r1.end.X > r2.end.X)
								return -1;
							else
								return +1;
						}
						else if (r1.end.X == r2.end.X)
						{
							// order here to minimize rigs
							if (r1.start.X > r2.start.X)
								return -1;
							else
								return +1;
						}
						else if (r1.start.X <= r2.start.X)
							return -1;
						else
						{
							return +1;
						}

                    case ChannelSegment.RegionEndBelow:
						if (r1.start.X < r2.start.X && r1.end.X < r2.end.X)
							return -1;
						else if (r2.start.X < r1.start.X && r2.end.X < r1.end.X)
							return +1;
						else if (r1.start.X == r2.start.X)
						{
							// order here to minimize rigs
							if (r1.end.X < r2.end.X)
								return -1;
							else
								return +1;
						}
						else if (r1.end.X == r2.end.X)
						{
							// order here to minimize rigs
							if (r1.start.X < r2.start.X)
								return -1;
							else
								return +1;
						}
						// this catches the rest...
						else if (r1.start.X >= r2.start.X)
						{
							return -1;
						}
						else
						{
							return +1;
						}

                    case ChannelSegment.RegionBothAbove:
						if (r1.start.X < r2.start.X && r1.end.X > r2.end.X)
							return -1;
						else if (r2.start.X < r1.start.X && r2.end.X > r1.end.X)
							return +1;
						else if (r1.end.X < r2.start.X)
							return -1;
						else if (r2.end.X < r1.start.X)
							return +1;
						else
						{
							break;
						}
				}
				// this provides an implementation with provides a
				// consistent ordering according to compareTo()
				int o1 = Comparers.Compare(r1.start.X, r2.start.X);
				int o2 = Comparers.Compare(r1.end.X, r2.end.X);
				if (o1 == 0)
					return o2;
				else if (o2 == 0)
					return -o1;
				else
					return o1;
			}
		}

		internal class ChannelSegment
		{
			internal const sbyte RegionBothBelow = 0;
			internal const sbyte RegionStartBelow = 1;
			internal const sbyte RegionEndBelow = 2;
			internal const sbyte RegionBothAbove = 3;
			internal object key;
			internal YPoint start, end;
			internal int subchannel = 0;

			internal ChannelSegment(object key, YPoint start, YPoint end)
			{
				this.key = key;
				this.start = start;
				this.end = end;
			}
			
			/// <summary>
			/// Classifies the segment's two ends against the given coordinate, usually the channel
			/// middle. A value exactly equal to the coordinate counts as not below.
			/// </summary>
			internal virtual sbyte GetRegion(double channelCoordinate)
			{
				if (this.start.Y < channelCoordinate)
				{
					if (this.end.Y < channelCoordinate)
					{
						return RegionBothBelow;
					}
					else
					{
						// this.start.Y < channelCoordinate <= this.end.Y
						return RegionStartBelow;
					}
				}
				else
				{
					// this.end.Y < channelCoordinate <= this.start.Y
					if (this.end.Y < channelCoordinate)
					{
						return RegionEndBelow;
					}
					else
					{
						return RegionBothAbove;
					}
				}
			}
		}
	}
}
