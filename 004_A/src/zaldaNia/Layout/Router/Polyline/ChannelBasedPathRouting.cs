/*
 * Assigns coordinates to the axis-parallel segments of routed edges by sorting them into channels
 * and ordering them within each channel. Route collects the segments of every edge from a
 * PathSearchResult and splits them into horizontal and vertical sets. It sweeps each set by
 * location into channels of segments that share extent and lie within minimum edge distance of
 * each other. Each channel is sorted, its grouped segments are collapsed into one common segment,
 * and it is optimized and compacted, or handed to a grid router when aborting or short of time. A
 * first pass may split partly overlapping collinear segments and trigger one more pass; afterwards
 * locations are written back and edge paths set. Initialize must precede Route, and the
 * segmentChannels map is rebuilt on every pass.
 */
namespace zaldaNia.Layout.Router.Polyline
{
	using System;
	using System.Collections.Generic;
	using zaldaNia.Algorithms;
	using zaldaNia.Algorithms.Util;
	using zaldaNia.Layout;

	public class ChannelBasedPathRouting
	{
		/// <summary>
		/// Shared comparer that orders segments by the lower bound of their LocationRange before
		/// the channel sweep in CreateChannels.
		/// </summary>
		private static readonly LocationComparer FIX_LOCATION_COMPARER = new LocationComparer();

		/// <summary>
		/// Orders segments by MinExtension.Min when a minimum extension exists, otherwise by
		/// MaxExtension.Max; used by GroupFixedSegments. Example: MinExtension [10,20] sorts at 10,
		/// while a segment with no MinExtension and MaxExtension [0,15] sorts at 15.
		/// </summary>
		private sealed class ExtentComparer : IComparer<object>
		{
			public int Compare(object object1, object object2)
			{
				SegmentInfo segmentInfo1 = (SegmentInfo)object1;
				SegmentInfo segmentInfo2 = (SegmentInfo)object2;
				double value1 = segmentInfo1.MinExtension != null ? segmentInfo1.MinExtension.Min : segmentInfo1.MaxExtension.Max;
				double value2 = segmentInfo2.MinExtension != null ? segmentInfo2.MinExtension.Min : segmentInfo2.MaxExtension.Max;
				return Comparers.Compare(value1, value2);
			}
		}

		/// <summary>
		/// Orders segments by LocationRange.Min, giving 0 only on exact equality with no tolerance.
		/// </summary>
		private class LocationComparer : IComparer<object>
		{
			public virtual int Compare(object object1, object object2)
			{
				SegmentInfo segmentInfo = (SegmentInfo)object1;
				SegmentInfo segmentInfo2 = (SegmentInfo)object2;
				double difference = segmentInfo.LocationRange.Min - segmentInfo2.LocationRange.Min;
				if (difference == 0.0)
				{
					return 0;
				}
				return difference < 0.0 ? -1 : 1;
			}
		}

		internal const int DefaultPassCount = 1;

		/// <summary>
		/// Set by Initialize and cleared by CleanUp; GetGraph dereferences it, so Route needs a
		/// preceding Initialize.
		/// </summary>
		private PathSearchConfiguration pathSearchConfiguration;

		/// <summary>
		/// Maps each SegmentInfo, including group common segments, to its Channel; filled by
		/// CreateChannels and PrepareSegmentGroups and read by CalculateSpan to find where adjacent
		/// segments currently lie.
		/// </summary>
		private HashMap segmentChannels;

		/// <summary>
		/// Taken from the graph at the start of each Route call and polled between routing steps.
		/// </summary>
		private AbortHandler abortHandler;

		public ChannelBasedPathRouting()
		{
			segmentChannels = new HashMap();
		}

		public virtual void Initialize(PathSearchConfiguration configuration)
		{
			pathSearchConfiguration = configuration;
		}

		/// <summary>
		/// Only the map and the configuration are released; the abort handler reference stays until
		/// the next Route.
		/// </summary>
		public virtual void CleanUp()
		{
			segmentChannels.Clear();
			pathSearchConfiguration = null;
		}

		protected virtual PathSearchConfiguration Configuration => pathSearchConfiguration;

		private LayoutGraph GetGraph()
		{
			return pathSearchConfiguration.Graph;
		}

		/// <summary>
		/// Returns at once for an empty graph, leaving all paths untouched. Otherwise it routes
		/// channels, optionally splits overlaps and reroutes, then stores locations and sets a path
		/// for each edge in the given list.
		/// </summary>
		public virtual void Route(EdgeList edges, PathSearchResult pathSearchResult)
		{
			LayoutGraph layoutGraph = GetGraph();
			if (layoutGraph.EdgeCount == 0)
			{
				return;
			}
			YList channels = null;
			bool overlappingSegments = false;
			abortHandler = AbortHandler.GetFromGraph(layoutGraph);
			int pass = 0;
			// At most two passes. Pass 0 routes and tries ResolveOverlaps; if nothing was split
			// the loop breaks. If a split happened, pass 1 rebuilds channels from the changed edge
			// infos and routes again, skipping ResolveOverlaps, and then the loop ends at pass 2.
			while (pass < 2)
			{
				segmentChannels.Clear();
				InitializeMinimalDistances(pathSearchResult);
				channels = CollectChannels(pathSearchResult);
				RouteChannels(channels, pathSearchResult);
				// On abort, overlaps are not resolved, but the locations already computed are
				// still applied below.
				if (abortHandler.Check())
				{
					ResetFixedLocationGroups(channels);
					break;
				}
				// Overlaps are resolved only after the first pass; the flag also records that a
				// split took place.
				if (!overlappingSegments)
				{
					if (!ResolveOverlaps(channels, pathSearchResult))
					{
						ResetFixedLocationGroups(channels);
						break;
					}
					overlappingSegments = true;
				}
				// Fixed-location groups are built per pass in PrepareSegmentGroups; clearing them
				// keeps IsMovable and CalculateSpan from seeing stale groups on the next pass.
				ResetFixedLocationGroups(channels);
				pass++;
			}
			// Channels cover all edges of the graph, but paths are recomputed only for the edges
			// passed in.
			ApplyLocations(channels);
			for (IEdgeCursor edgeCursor = edges.Edges(); edgeCursor.Ok; edgeCursor.Next())
			{
				Edge edge = edgeCursor.Edge;
				EdgeInfo edgeInfo = pathSearchResult.GetEdgeInfo(edge);
				layoutGraph.SetPath(edge, edgeInfo.CalculatePathPoints());
			}
			pathSearchResult.SetOverlappingSegments(overlappingSegments);
		}

		private void ResetFixedLocationGroups(YList channels)
		{
			for (ListCell listCell = channels.FirstCell; listCell != null; listCell = listCell.Succ())
			{
				Channel channel = (Channel)listCell.Info;
				IToggleable iterator = channel.GetSegments().AsObjectCollection();
				while (iterator.IsEnabled())
				{
					((SegmentInfo)iterator.GetValue()).SetFixedLocationSegmentGroup(null);
				}
			}
		}

		/// <summary>
		/// Uses |= rather than a short-circuit so every channel is processed even after an earlier
		/// one reports a split.
		/// </summary>
		private bool ResolveOverlaps(YList channels, PathSearchResult pathSearchResult)
		{
			bool result = false;
			for (ListCell listCell = channels.FirstCell; listCell != null; listCell = listCell.Succ())
			{
				Channel channel = (Channel)listCell.Info;
				result |= ResolveOverlaps(channel, pathSearchResult);
			}
			return result;
		}

		/// <summary>
		/// True when the segment is the first or last of its edge, when no edge info is available,
		/// or when the next segment's direction differs from the mirror of the previous segment's
		/// direction.
		/// </summary>
		private static bool HasNoReversal(SegmentInfo segmentInfo, EdgeInfo edgeInfo)
		{
			SegmentInfo nextSegment = (edgeInfo == null) ? null : edgeInfo.GetNextSegment(segmentInfo);
			SegmentInfo previousSegment = (edgeInfo == null) ? null : edgeInfo.GetPreviousSegment(segmentInfo);
			return nextSegment == null || previousSegment == null || !nextSegment.Direction.Equals(previousSegment.Direction.Mirror);
		}

		/// <summary>
		/// A segment can be moved only if its edge is not fixed, it carries no strong port
		/// constraint and no fixed-location group holds it.
		/// </summary>
		private static bool IsMovable(SegmentInfo segmentInfo)
		{
			return !segmentInfo.IsAssociatedWithFixedEdge() && !segmentInfo.ContainsStrongPortConstraint && segmentInfo.GetFixedLocationSegmentGroup() == null;
		}

		/// <summary>
		/// Walks the channel in its current order, comparing each segment with the one before it.
		/// When two movable edge segments from different groups sit at the same location and their
		/// spans partly overlap, one of them is split so part of it moves off the shared line.
		/// Returns true if any split occurred.
		/// </summary>
		private bool ResolveOverlaps(Channel channel, PathSearchResult pathSearchResult)
		{
			bool result = false;
			ObjectArrayList segments = channel.GetSegments();
			SegmentInfo previous = null;
			for (int i = 0; i < segments.Count; i++)
			{
				SegmentInfo current = (SegmentInfo)segments[i];
				// Both must belong to real edges, at least one must be movable, they must not
				// share a segment group, and their channel locations must differ by less than 1.0.
				if (previous != null && previous.Edge != null && current.Edge != null && (IsMovable(previous) || IsMovable(current)) && AreInDifferentGroups(previous, current) && HaveSameLocation(previous, current, channel))
				{
					EdgeInfo previousEdgeInfo = GetEdgeInfo(previous, pathSearchResult);
					EdgeInfo currentEdgeInfo = GetEdgeInfo(current, pathSearchResult);
					if (HasNoReversal(previous, previousEdgeInfo) && HasNoReversal(current, currentEdgeInfo))
					{
						Interval previousSpan = CalculateSpan(previous, previousEdgeInfo);
						Interval currentSpan = CalculateSpan(current, currentEdgeInfo);
						// Spans can be null when an adjacent segment has no recorded channel; such
						// pairs are skipped.
						if (previousSpan != null && currentSpan != null && previousSpan.Intersects(currentSpan, 1E-06))
						{
							Interval overlap = Interval.CalculateIntersection(previousSpan, currentSpan);
							// Only partial overlaps are split. Example: spans [0,10] and [5,20]
							// overlap in [5,10], whose size 5 is below both 10 and 15, so a split
							// is considered. Spans [0,20] and [5,10] overlap in [5,10], whose size
							// equals the smaller span, so nothing happens.
							if (overlap.Size < previousSpan.Size && overlap.Size < currentSpan.Size)
							{
								SegmentInfo lower;
								SegmentInfo upper;
								bool previousIsLower;
								// The assignment inside the condition records which of the pair
								// starts lower, for choosing the edge info later.
								if (previousIsLower = previousSpan.Min < currentSpan.Min)
								{
									lower = previous;
									upper = current;
								}
								else
								{
									lower = current;
									upper = previous;
								}
								// Leading is the part of the lower segment before the overlap, and
								// trailing is the part of the upper one after it; each is null
								// when the segment's MinExtension reaches into the overlap.
								Interval leadingInterval = CalculateLeadingInterval(overlap, lower);
								Interval trailingInterval = CalculateTrailingInterval(overlap, upper);
								// CanBeSplit checks the next segment for a lower segment running
								// in increasing direction and the previous one otherwise; for the
								// upper segment the choice is reversed.
								bool lowerBackward = !IsIncreasingDirection(lower);
								bool lowerSplittable = CanBeSplit(lower, leadingInterval, lowerBackward, pathSearchResult);
								bool upperForward = IsIncreasingDirection(upper);
								bool upperSplittable = CanBeSplit(upper, trailingInterval, upperForward, pathSearchResult);
								if (lowerSplittable || upperSplittable)
								{
									bool splitLower = lowerSplittable;
									if (lowerSplittable && upperSplittable)
									{
										// When both can be split, the one with the longer free
										// part is chosen, and ties go to the lower. Example:
										// leading size 8 and trailing size 5 split the lower
										// segment.
										splitLower = leadingInterval.Size >= trailingInterval.Size;
									}
									SegmentInfo splitSegment = splitLower ? lower : upper;
									bool splitIncreasing = IsIncreasingDirection(splitSegment);
									// The XOR is false exactly when the split segment is the
									// previous one. Example: splitLower true and previousIsLower
									// true select previousEdgeInfo.
									EdgeInfo splitEdgeInfo = (splitLower ^ previousIsLower) ? currentEdgeInfo : previousEdgeInfo;
									// Uses the same neighbor index that CanBeSplit validated for
									// the chosen segment.
									int neighborIndex = ((splitLower ? lowerBackward : upperForward) ? (splitSegment.SegmentIndex - 1) : (splitSegment.SegmentIndex + 1));
									Interval splitInterval = splitLower ? leadingInterval : trailingInterval;
									SegmentInfo neighbor = splitEdgeInfo.GetSegmentInfo(neighborIndex);
									bool neighborIncreasing = IsIncreasingDirection(neighbor);
									// keepIndex tells whether the shifted copy keeps the split
									// segment's index or moves two places past the connecting
									// segment. atNeighborMin picks which end of the neighbor's
									// extent the connector sits at. Example: splitting the lower
									// segment while it runs increasing gives keepIndex false.
									bool keepIndex = splitLower ^ splitIncreasing;
									bool atNeighborMin = keepIndex ^ neighborIncreasing;
									SplitSegment(splitSegment, neighbor, atNeighborMin, keepIndex, splitInterval, overlap, pathSearchResult);
									result = true;
								}
							}
						}
					}
				}
				previous = current;
			}
			return result;
		}

		/// <summary>
		/// Without a MinExtension, the interval runs from the overlap's end to MaxExtension.Max.
		/// With a MinExtension that lies wholly above the overlap, it is the bridge between the
		/// two. Otherwise it is null, which blocks splitting.
		/// </summary>
		private static Interval CalculateTrailingInterval(Interval overlap, SegmentInfo segmentInfo)
		{
			Interval result = null;
			if (segmentInfo.MinExtension == null)
			{
				result = new Interval(overlap.Max, segmentInfo.MaxExtension.Max);
			}
			else if (overlap.Max < segmentInfo.MinExtension.Min)
			{
				result = Interval.CalculateBridge(segmentInfo.MinExtension, overlap);
			}
			return result;
		}

		/// <summary>
		/// Mirror of CalculateTrailingInterval for the lower side: from MaxExtension.Min to the
		/// overlap's start, or the bridge when the MinExtension lies wholly below the overlap.
		/// </summary>
		private static Interval CalculateLeadingInterval(Interval overlap, SegmentInfo segmentInfo)
		{
			Interval result = null;
			if (segmentInfo.MinExtension == null)
			{
				result = new Interval(segmentInfo.MaxExtension.Min, overlap.Min);
			}
			else if (segmentInfo.MinExtension.Max < overlap.Min)
			{
				result = Interval.CalculateBridge(segmentInfo.MinExtension, overlap);
			}
			return result;
		}

		/// <summary>
		/// Locations closer than 1.0 count as equal; for example 10.0 and 10.6 match.
		/// </summary>
		private static bool HaveSameLocation(SegmentInfo segmentInfo1, SegmentInfo segmentInfo2, Channel channel)
		{
			return System.Math.Abs(channel.GetCurrentLocation(segmentInfo1) - channel.GetCurrentLocation(segmentInfo2)) < 1.0;
		}

		/// <summary>
		/// A null group on the first segment always counts as different, even if the second is also
		/// ungrouped.
		/// </summary>
		private static bool AreInDifferentGroups(SegmentInfo segmentInfo1, SegmentInfo segmentInfo2)
		{
			return segmentInfo1.SegmentGroup == null || segmentInfo1.SegmentGroup != segmentInfo2.SegmentGroup;
		}

		/// <summary>
		/// Ungrouped case: builds a connecting segment at index+1 along the neighbor's line and a
		/// shifted copy, shrinks both MinExtensions to a single point, and injects the new segments
		/// into the edge info. Grouped case: repeats this for every edge of the group at the same
		/// indices and collects the new segments into two new groups.
		/// </summary>
		private void SplitSegment(SegmentInfo segmentInfo, SegmentInfo neighbor, bool atNeighborMin, bool keepIndex, Interval interval, Interval overlap, PathSearchResult pathSearchResult)
		{
			int segmentIndex = segmentInfo.SegmentIndex;
			int neighborIndex = neighbor.SegmentIndex;
			// The relevant group is that of whichever of segment and neighbor comes first on the
			// edge.
			SegmentGroup segmentGroup = ((segmentIndex < neighborIndex) ? segmentInfo.SegmentGroup : neighbor.SegmentGroup);
			if (segmentGroup == null)
			{
				EdgeInfo edgeInfo = pathSearchResult.GetEdgeInfo(segmentInfo.Edge);
				SegmentInfo connectingSegment = CreateConnectingSegment(segmentInfo, neighbor, atNeighborMin, interval);
				SegmentInfo shiftedSegment = CreateShiftedSegment(segmentInfo, neighbor, keepIndex, interval, overlap);
				Interval minExtension = segmentInfo.MinExtension;
				if (minExtension != null)
				{
					// The collapsed point is MinExtension.Min when keepIndex differs from the
					// segment's increasing direction, and Max otherwise.
					double location = ((keepIndex ^ IsIncreasingDirection(segmentInfo)) ? minExtension.Min : minExtension.Max);
					segmentInfo.SetMinExtension(new Interval(location, location));
				}
				minExtension = neighbor.MinExtension;
				if (minExtension != null)
				{
					double location2 = (atNeighborMin ? minExtension.Max : minExtension.Min);
					neighbor.SetMinExtension(new Interval(location2, location2));
				}
				edgeInfo.InjectSegments(connectingSegment, shiftedSegment);
				return;
			}
			IList<object> connectingSegments = new ObjectArrayList(segmentGroup.SegmentInfos.Count);
			SegmentGroup connectingGroup = new SegmentGroup(interval, connectingSegments);
			ObjectArrayList shiftedSegments = new ObjectArrayList(segmentGroup.SegmentInfos.Count);
			SegmentGroup shiftedGroup = new SegmentGroup(null, shiftedSegments);
			// Accumulate the union of the shifted segments' location ranges; the extreme start
			// values let the first member set both bounds.
			double matchTop = double.MaxValue;
			double matchBottom = double.MinValue;
			IToggleable iterator = CollectionExtensions.AsIterator<object>(segmentGroup.SegmentInfos);
			while (iterator.IsEnabled())
			{
				Edge edge = ((SegmentInfo)iterator.GetValue()).Edge;
				EdgeInfo edgeInfo2 = pathSearchResult.GetEdgeInfo(edge);
				SegmentInfo groupSegment = edgeInfo2.GetSegmentInfo(segmentIndex);
				SegmentInfo groupNeighbor = edgeInfo2.GetSegmentInfo(neighborIndex);
				// Group edges lacking a segment at either index are left unchanged and join
				// neither new group.
				if (groupSegment != null && groupNeighbor != null)
				{
					SegmentInfo connectingSegment2 = CreateConnectingSegment(groupSegment, groupNeighbor, atNeighborMin, interval);
					connectingSegment2.SegmentGroup = connectingGroup;
					connectingSegments.Add(connectingSegment2);
					SegmentInfo matchLower = CreateShiftedSegment(groupSegment, groupNeighbor, keepIndex, interval, overlap);
					shiftedSegments.Add(matchLower);
					matchTop = System.Math.Min(matchTop, matchLower.LocationRange.Min);
					matchBottom = System.Math.Max(matchBottom, matchLower.LocationRange.Max);
					Interval minExtension2 = groupSegment.MinExtension;
					if (minExtension2 != null)
					{
						double location3 = (keepIndex ^ IsIncreasingDirection(groupSegment)) ? minExtension2.Min : minExtension2.Max;
						groupSegment.SetMinExtension(new Interval(location3, location3));
					}
					minExtension2 = groupNeighbor.MinExtension;
					if (minExtension2 != null)
					{
						double location4 = (atNeighborMin ? minExtension2.Max : minExtension2.Min);
						groupNeighbor.SetMinExtension(new Interval(location4, location4));
					}
					edgeInfo2.InjectSegments(connectingSegment2, matchLower);
				}
			}
			// The connecting group takes the split interval as its range; the shifted group's
			// range is the accumulated union, and its members are assigned before its common
			// segment is initialized.
			connectingGroup.InitializeCommonSegmentInfo();
			shiftedGroup.SetCommonLocationRange(new Interval(matchTop, matchBottom));
			for (int i = 0; i < shiftedSegments.Count; i++)
			{
				((SegmentInfo)shiftedSegments[i]).SegmentGroup = shiftedGroup;
			}
			shiftedGroup.InitializeCommonSegmentInfo();
		}

		/// <summary>
		/// The copy keeps the direction, and its extent comes from the neighbor's MaxExtension
		/// narrowed by 1.0 at each end. Example: [0,50] becomes [1,49]. It also carries the overlap
		/// and the union of the split interval and overlap.
		/// </summary>
		private SegmentInfo CreateShiftedSegment(SegmentInfo segmentInfo, SegmentInfo neighbor, bool keepIndex, Interval interval, Interval overlap)
		{
			Interval maxExtension = new Interval(neighbor.MaxExtension.Min + 1.0, neighbor.MaxExtension.Max - 1.0);
			int segmentIndex = (keepIndex ? segmentInfo.SegmentIndex : (segmentInfo.SegmentIndex + 2));
			return new SegmentInfo(segmentInfo.Edge, segmentIndex, segmentInfo.Direction, maxExtension, overlap, Interval.CalculateUnion(interval, overlap), null);
		}

		/// <summary>
		/// Created at index+1 in the neighbor's direction, as a single point at the neighbor
		/// extent's minimum or maximum chosen by atNeighborMin.
		/// </summary>
		private SegmentInfo CreateConnectingSegment(SegmentInfo segmentInfo, SegmentInfo neighbor, bool atNeighborMin, Interval interval)
		{
			Interval locationRange = (atNeighborMin ? new Interval(neighbor.MaxExtension.Min, neighbor.MaxExtension.Min) : new Interval(neighbor.MaxExtension.Max, neighbor.MaxExtension.Max));
			return new SegmentInfo(segmentInfo.Edge, segmentInfo.SegmentIndex + 1, neighbor.Direction, interval, locationRange, neighbor.MaxExtension, null);
		}

		/// <summary>
		/// Requires a non-null interval and a movable segment. A grouped segment additionally needs
		/// a valid neighbor index, and every edge in the group must have a segment there running
		/// the same direction, because SplitSegment splits all of them alike.
		/// </summary>
		private bool CanBeSplit(SegmentInfo segmentInfo, Interval interval, bool backward, PathSearchResult pathSearchResult)
		{
			if (interval != null && IsMovable(segmentInfo))
			{
				if (segmentInfo.SegmentGroup == null)
				{
					return true;
				}
				Direction direction = null;
				int neighborIndex = (backward ? (segmentInfo.SegmentIndex - 1) : (segmentInfo.SegmentIndex + 1));
				if (neighborIndex < 0)
				{
					return false;
				}
				IToggleable iterator = CollectionExtensions.AsIterator<object>(segmentInfo.SegmentGroup.SegmentInfos);
				while (iterator.IsEnabled())
				{
					SegmentInfo groupSegment = (SegmentInfo)iterator.GetValue();
					EdgeInfo edgeInfo = pathSearchResult.GetEdgeInfo(groupSegment.Edge);
					if (edgeInfo.SegmentCount() <= neighborIndex)
					{
						return false;
					}
					Direction neighborDirection = edgeInfo.GetSegmentInfo(neighborIndex).Direction;
					if (direction == null)
					{
						direction = neighborDirection;
					}
					else if (!direction.Equals(neighborDirection))
					{
						return false;
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// A segment without an edge is resolved through the first member of its group.
		/// </summary>
		private EdgeInfo GetEdgeInfo(SegmentInfo segmentInfo, PathSearchResult pathSearchResult)
		{
			if (segmentInfo.Edge == null)
			{
				SegmentInfo firstSegment = (SegmentInfo)segmentInfo.SegmentGroup.SegmentInfos[0];
				return GetEdgeInfo(firstSegment, pathSearchResult);
			}
			return pathSearchResult.GetEdgeInfo(segmentInfo.Edge);
		}

		/// <summary>
		/// Right and Down count as increasing coordinates; Left and Up count as decreasing.
		/// </summary>
		private bool IsIncreasingDirection(SegmentInfo segmentInfo)
		{
			return segmentInfo.Direction == Direction.Right || segmentInfo.Direction == Direction.Down;
		}

		/// <summary>
		/// Builds the interval from where the segment starts to where it ends along its axis. At an
		/// edge end, the MaxExtension bound matching the direction is used. For example, index 0
		/// running Left with MaxExtension [10,40] starts at 40. Inner ends use the adjacent
		/// segment's location, or its group's common segment's. That location is the stored value
		/// in channels of fixed edges and the channel's current location otherwise. Returns null
		/// when the adjacent segment has no channel.
		/// </summary>
		private Interval CalculateSpan(SegmentInfo segmentInfo, EdgeInfo edgeInfo)
		{
			int segmentIndex = segmentInfo.SegmentIndex;
			double start;
			if (segmentIndex == 0)
			{
				start = (IsIncreasingDirection(segmentInfo) ? segmentInfo.MaxExtension.Min : segmentInfo.MaxExtension.Max);
			}
			else
			{
				SegmentInfo previousSegment = edgeInfo.GetSegmentInfo(segmentIndex - 1);
				if (previousSegment.GetFixedLocationSegmentGroup() != null)
				{
					previousSegment = previousSegment.GetFixedLocationSegmentGroup().CommonSegmentInfo;
				}
				else if (previousSegment.SegmentGroup != null)
				{
					previousSegment = previousSegment.SegmentGroup.CommonSegmentInfo;
				}
				Channel channel = (Channel)segmentChannels[previousSegment];
				if (channel == null)
				{
					return null;
				}
				start = (channel.IsOnlyContainingSegmentsOfFixedEdges() ? previousSegment.Location : channel.GetCurrentLocation(previousSegment));
			}
			double end;
			if (segmentIndex == edgeInfo.SegmentCount() - 1)
			{
				end = (IsIncreasingDirection(segmentInfo) ? segmentInfo.MaxExtension.Max : segmentInfo.MaxExtension.Min);
			}
			else
			{
				SegmentInfo nextSegment = edgeInfo.GetSegmentInfo(segmentIndex + 1);
				if (nextSegment.GetFixedLocationSegmentGroup() != null)
				{
					nextSegment = nextSegment.GetFixedLocationSegmentGroup().CommonSegmentInfo;
				}
				else if (nextSegment.SegmentGroup != null)
				{
					nextSegment = nextSegment.SegmentGroup.CommonSegmentInfo;
				}
				Channel channel2 = (Channel)segmentChannels[nextSegment];
				if (channel2 == null)
				{
					return null;
				}
				end = (channel2.IsOnlyContainingSegmentsOfFixedEdges() ? nextSegment.Location : channel2.GetCurrentLocation(nextSegment));
			}
			return new Interval(start, end);
		}

		/// <summary>
		/// Copies each edge's minimum edge-to-edge distance onto all its segments, so channel
		/// building and grouping can compare per-segment distances.
		/// </summary>
		private void InitializeMinimalDistances(PathSearchResult pathSearchResult)
		{
			for (IEdgeCursor edgeCursor = GetGraph().GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next())
			{
				Edge edge = edgeCursor.Edge;
				EdgeInfo edgeInfo = pathSearchResult.GetEdgeInfo(edge);
				if (edgeInfo == null)
				{
					continue;
				}
				for (int i = 0; i < edgeInfo.SegmentCount(); i++)
				{
					SegmentInfo segmentInfo = edgeInfo.GetSegmentInfo(i);
					EdgeLayoutDescriptor edgeLayoutDescriptor = pathSearchConfiguration.EdgeRouter.GetEdgeLayoutDescriptor(segmentInfo.Edge);
					segmentInfo.SetMinimalEdgeToEdgeDistance(edgeLayoutDescriptor.MinimumEdgeToEdgeDistance);
				}
			}
		}

		/// <summary>
		/// Overridable hook; the comparer receives all channels, so it can consider context beyond
		/// a single channel.
		/// </summary>
		protected virtual IComparer<object> CreateSegmentInfoComparer(YList channels, PathSearchResult pathSearchResult, PathSearchConfiguration configuration)
		{
			return new SegmentOrderComparer(channels, pathSearchResult, configuration);
		}

		/// <summary>
		/// Extents must share at least a point, and the location ranges must be closer than the
		/// larger of the two minimal distances. Example: distances 5 and 8 with ranges 6 apart are
		/// too close.
		/// </summary>
		private static bool AreTooClose(SegmentInfo segmentInfo1, SegmentInfo segmentInfo2)
		{
			return segmentInfo1.MaxExtension.Intersects(segmentInfo2.MaxExtension, 0.0) && segmentInfo1.LocationRange.DistanceTo(segmentInfo2.LocationRange) < System.Math.Max(segmentInfo1.GetMinimalEdgeToEdgeDistance(), segmentInfo2.GetMinimalEdgeToEdgeDistance());
		}

		private static bool HasCloseSegment(Channel channel, SegmentInfo segmentInfo)
		{
			IToggleable iterator = channel.GetSegments().AsObjectCollection();
			while (iterator.IsEnabled())
			{
				SegmentInfo other = (SegmentInfo)iterator.GetValue();
				if (AreTooClose(segmentInfo, other))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Sweeps segments in ascending location order over a list of active channels. Each segment
		/// joins a channel with shared extent and a nearby segment. If it matches several channels,
		/// a new channel seeded with the segment takes the first match's place and absorbs all of
		/// them. Channels whose width plus distance falls below the segment's location are retired
		/// to the completed list.
		/// </summary>
		private YList CreateChannels(IList<object> segmentInfos)
		{
			ListUtilities.SortWithComparer(segmentInfos, FIX_LOCATION_COMPARER);
			YList completedChannels = new YList();
			YList activeChannels = new YList();
			IToggleable iterator = CollectionExtensions.AsIterator<object>(segmentInfos);
			while (iterator.IsEnabled())
			{
				SegmentInfo segmentInfo = (SegmentInfo)iterator.GetValue();
				Interval locationRange = segmentInfo.LocationRange;
				Interval maxExtension = segmentInfo.MaxExtension;
				Channel mergedChannel = null;
				ListCell firstMatch = null;
				ListCell listCell = activeChannels.FirstCell;
				while (listCell != null)
				{
					Channel channel = (Channel)listCell.Info;
					double distance = System.Math.Max(channel.minimalDistance, segmentInfo.GetMinimalEdgeToEdgeDistance());
					// The scan stops at the first channel whose length starts past this segment's
					// extent.
					if (channel.LengthInterval.Min > maxExtension.Max)
					{
						break;
					}
					if (channel.WidthInterval.Max + distance < locationRange.Min)
					{
						ListCell finishedCell = listCell;
						listCell = listCell.Succ();
						completedChannels.Add(activeChannels.RemoveCell(finishedCell));
					}
					else if (channel.LengthInterval.Intersects(maxExtension, 0.0) && HasCloseSegment(channel, segmentInfo))
					{
						if (firstMatch == null)
						{
							firstMatch = listCell;
							listCell = listCell.Succ();
						}
						else
						{
							ListCell nextCell = listCell.Succ();
							if (mergedChannel == null)
							{
								mergedChannel = new Channel(segmentInfo);
								Channel firstChannel = (Channel)firstMatch.Info;
								firstMatch.Info = mergedChannel;
								mergedChannel.Splice(firstChannel);
							}
							Channel removedChannel = (Channel)activeChannels.RemoveCell(listCell);
							mergedChannel.Splice(removedChannel);
							listCell = nextCell;
						}
					}
					else
					{
						listCell = listCell.Succ();
					}
				}
				// A segment matching no channel opens one at the point where the scan stopped, or
				// at the end of the list.
				if (firstMatch == null)
				{
					Channel newChannel = new Channel(segmentInfo);
					if (listCell == null)
					{
						activeChannels.Add(newChannel);
					}
					else
					{
						activeChannels.InsertBefore(newChannel, listCell);
					}
				}
				else if (mergedChannel == null)
				{
					((Channel)firstMatch.Info).AddSegment(segmentInfo);
				}
			}
			// The remaining active channels join the completed ones. Each segment is then mapped
			// to its channel, and channels holding only fixed-edge segments are flagged so routing
			// skips them.
			completedChannels.Splice(activeChannels);
			IToggleable channelIterator = completedChannels.GetForwardIterator();
			while (channelIterator.IsEnabled())
			{
				Channel current = (Channel)channelIterator.GetValue();
				bool onlyContainingSegmentsOfFixedEdges = true;
				IToggleable segmentIterator = current.GetSegments().AsObjectCollection();
				while (segmentIterator.IsEnabled())
				{
					SegmentInfo current2 = (SegmentInfo)segmentIterator.GetValue();
					segmentChannels[current2] = current;
					if (!current2.IsAssociatedWithFixedEdge())
					{
						onlyContainingSegmentsOfFixedEdges = false;
					}
				}
				current.SetOnlyContainingSegmentsOfFixedEdges(onlyContainingSegmentsOfFixedEdges);
			}
			return completedChannels;
		}

		/// <summary>
		/// Horizontal channels come first in the returned list, followed by vertical ones.
		/// </summary>
		private YList CollectChannels(PathSearchResult pathSearchResult)
		{
			ObjectArrayList horizontalSegments = new ObjectArrayList();
			ObjectArrayList verticalSegments = new ObjectArrayList();
			for (IEdgeCursor edgeCursor = GetGraph().GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next())
			{
				Edge edge = edgeCursor.Edge;
				EdgeInfo edgeInfo = pathSearchResult.GetEdgeInfo(edge);
				if (edgeInfo == null)
				{
					continue;
				}
				for (int i = 0; i < edgeInfo.SegmentCount(); i++)
				{
					SegmentInfo segmentInfo = edgeInfo.GetSegmentInfo(i);
					if (segmentInfo.Vertical)
					{
						verticalSegments.Add(segmentInfo);
					}
					else
					{
						horizontalSegments.Add(segmentInfo);
					}
				}
			}
			YList result = CreateChannels(horizontalSegments);
			YList yList = CreateChannels(verticalSegments);
			result.Splice(yList);
			return result;
		}

		/// <summary>
		/// A comparer is created only when not aborted and time remains. Channels of fixed edges
		/// are skipped. A channel goes to the grid router when aborted, when no time is left, or
		/// when under 1000 time units remain and it has more than 30 segments; the grid router is
		/// created once and reused.
		/// </summary>
		private void RouteChannels(YList channels, PathSearchResult pathSearchResult)
		{
			IComparer<object> comparer = null;
			if (!abortHandler.Check() && Configuration.RemainingTime > 0)
			{
				comparer = CreateSegmentInfoComparer(channels, pathSearchResult, pathSearchConfiguration);
			}
			GridChannelRouter gridRouter = null;
			for (ListCell listCell = channels.FirstCell; listCell != null; listCell = listCell.Succ())
			{
				Channel channel = (Channel)listCell.Info;
				if (channel.IsOnlyContainingSegmentsOfFixedEdges())
				{
					continue;
				}
				if (abortHandler.Check() || Configuration.RemainingTime == 0)
				{
					if (gridRouter == null)
					{
						gridRouter = new GridChannelRouter(pathSearchResult, pathSearchConfiguration.EdgeRouter.Grid);
					}
					gridRouter.Route(channel);
				}
				else if (Configuration.RemainingTime < 1000 && channel.SegmentCount() > 30)
				{
					if (gridRouter == null)
					{
						gridRouter = new GridChannelRouter(pathSearchResult, pathSearchConfiguration.EdgeRouter.Grid);
					}
					gridRouter.Route(channel);
				}
				else
				{
					RouteChannel(channel, comparer);
				}
			}
		}

		/// <summary>
		/// Order matters: sorting precedes group collapsing, and locations are always calculated.
		/// Optimization and compaction are skipped on abort, so ApplyLocations still finds
		/// locations.
		/// </summary>
		private void RouteChannel(Channel channel, IComparer<object> comparer)
		{
			IList<object> segments = channel.GetSegments();
			SortSegmentInfos(segments, comparer);
			PrepareSegmentGroups(channel);
			if (!abortHandler.Check())
			{
				OptimizeSegmentOrder(channel);
			}
			CalculateSegmentLocations(channel);
			if (!abortHandler.Check())
			{
				AdjustSegmentLocations(channel);
			}
		}

		/// <summary>
		/// Insertion sort over a linked list, scanning backward from the tail until an element
		/// compares lower. The new segment goes before the earliest scanned element it is strictly
		/// less than, or at the end. Example: with [a,b,c], x &gt; a, x == b and x &lt; c, it
		/// yields [a,b,x,c].
		/// </summary>
		protected virtual void SortSegmentInfos(IList<object> segmentInfos, IComparer<object> segmentInfoComparator)
		{
			YList yList = new YList();
			IToggleable iterator = CollectionExtensions.AsIterator<object>(segmentInfos);
			while (iterator.IsEnabled())
			{
				SegmentInfo segmentInfo = (SegmentInfo)iterator.GetValue();
				ListCell insertionCell = null;
				for (ListCell listCell = yList.LastCell; listCell != null; listCell = listCell.Pred())
				{
					int comparison = segmentInfoComparator.Compare(segmentInfo, listCell.Info);
					if (comparison > 0)
					{
						break;
					}
					if (comparison < 0)
					{
						insertionCell = listCell;
					}
				}
				if (insertionCell != null)
				{
					yList.InsertBefore(segmentInfo, insertionCell);
				}
				else
				{
					yList.AddLast(segmentInfo);
				}
			}
			segmentInfos.Clear();
			CollectionExtensions.TryAddRange<object>(segmentInfos, yList);
		}

		/// <summary>
		/// Locations must be stored before groups are expanded, since expansion copies the common
		/// segment's stored location.
		/// </summary>
		private void ApplyLocations(YList channels)
		{
			IToggleable iterator = channels.GetForwardIterator();
			while (iterator.IsEnabled())
			{
				Channel channel = (Channel)iterator.GetValue();
				StoreSegmentLocations(channel);
				ExpandSegmentGroups(channel);
			}
		}

		/// <summary>
		/// Collects existing groups in first-seen order and forms fixed-location groups from runs
		/// of fixed segments at the same location. Each common segment then gets its members'
		/// largest minimal distance. Finally every group's members are replaced by its common
		/// segment, which is registered with the channel.
		/// </summary>
		private void PrepareSegmentGroups(Channel channel)
		{
			IList<object> segments = channel.GetSegments();
			ObjectArrayList list = new ObjectArrayList();
			HashMap groupMap = new HashMap();
			SegmentInfo lastFixedSegment = null;
			ObjectArrayList fixedSegments = new ObjectArrayList();
			IToggleable iterator = CollectionExtensions.AsIterator<object>(segments);
			while (iterator.IsEnabled())
			{
				SegmentInfo segmentInfo = (SegmentInfo)iterator.GetValue();
				SegmentGroup segmentGroup = segmentInfo.SegmentGroup;
				if (segmentGroup != null && !groupMap.ContainsKey(segmentGroup))
				{
					groupMap[segmentGroup] = segmentGroup;
					list.Add(segmentGroup);
				}
				if (segmentInfo.Fixed)
				{
					// A change of location by at least 1E-06 ends the current run of fixed
					// segments.
					if (lastFixedSegment != null && System.Math.Abs(segmentInfo.Location - lastFixedSegment.Location) >= 1E-06)
					{
						GroupFixedSegments(fixedSegments, list, groupMap);
						fixedSegments.Clear();
					}
					fixedSegments.Add(segmentInfo);
					lastFixedSegment = segmentInfo;
				}
			}
			GroupFixedSegments(fixedSegments, list, groupMap);
			fixedSegments.Clear();
			IToggleable groupIterator = list.AsObjectCollection();
			while (groupIterator.IsEnabled())
			{
				SegmentGroup current = (SegmentGroup)groupIterator.GetValue();
				double distance = current.CommonSegmentInfo.GetMinimalEdgeToEdgeDistance();
				IToggleable segmentIterator = CollectionExtensions.AsIterator<object>(current.SegmentInfos);
				while (segmentIterator.IsEnabled())
				{
					SegmentInfo current2 = (SegmentInfo)segmentIterator.GetValue();
					distance = System.Math.Max(distance, current2.GetMinimalEdgeToEdgeDistance());
				}
				current.CommonSegmentInfo.SetMinimalEdgeToEdgeDistance(distance);
			}
			for (int i = 0; i < list.Count; i++)
			{
				SegmentGroup segmentGroup2 = (SegmentGroup)list[i];
				int index = 0;
				IToggleable segmentIterator2 = CollectionExtensions.AsIterator<object>(segmentGroup2.SegmentInfos);
				while (segmentIterator2.IsEnabled())
				{
					SegmentInfo segmentInfo2 = (SegmentInfo)segmentIterator2.GetValue();
					// Members missing from the list count as index 0. Example: members at 2, 4 and
					// 9 place the common segment at index 5.
					index += System.Math.Max(0, segments.IndexOf(segmentInfo2));
				}
				index /= segmentGroup2.SegmentInfos.Count;
				SegmentInfo commonSegmentInfo = segmentGroup2.CommonSegmentInfo;
				segmentChannels[commonSegmentInfo] = channel;
				segments.Insert(index, commonSegmentInfo);
				CollectionExtensions.RemoveRange<object>(segments, segmentGroup2.SegmentInfos);
				channel.AddSegmentGroup(segmentGroup2);
			}
		}

		/// <summary>
		/// Runs of two or more are sorted by extent, and segments with a MinExtension are chained
		/// while each starts within 1E-06 of the running maximum. Example: [0,5], [4,8], [10,12]
		/// give one cluster of the first two. A segment without a MinExtension ends the cluster if
		/// it starts past the maximum, and joins it if strictly inside the bounds.
		/// </summary>
		private static void GroupFixedSegments(ObjectArrayList fixedSegments, ObjectArrayList groups, HashMap groupMap)
		{
			if (fixedSegments.Count > 1)
			{
				// Every group created from this run uses the first segment's LocationRange, taken
				// before sorting.
				Interval locationRange = ((SegmentInfo)fixedSegments[0]).LocationRange;
				ListUtilities.SortWithComparer(fixedSegments, new ExtentComparer());
				ObjectArrayList overlapping = new ObjectArrayList();
				double min = double.MaxValue;
				double max = double.MinValue;
				IToggleable iterator = fixedSegments.AsObjectCollection();
				while (iterator.IsEnabled())
				{
					SegmentInfo segmentInfo = (SegmentInfo)iterator.GetValue();
					Interval minExtension = segmentInfo.MinExtension;
					if (minExtension != null)
					{
						if (minExtension.Min - max > 1E-06)
						{
							if (overlapping.Count > 1)
							{
								CreateFixedLocationGroup(overlapping, groups, groupMap, locationRange);
							}
							overlapping.Clear();
							overlapping.Add(segmentInfo);
							min = minExtension.Min;
							max = minExtension.Max;
						}
						else
						{
							overlapping.Add(segmentInfo);
							min = System.Math.Min(min, minExtension.Min);
							max = System.Math.Max(max, minExtension.Max);
						}
					}
					else
					{
						if (segmentInfo.MaxExtension.Min - max > 1E-06)
						{
							if (overlapping.Count > 1)
							{
								CreateFixedLocationGroup(overlapping, groups, groupMap, locationRange);
							}
							overlapping.Clear();
							min = double.MaxValue;
							max = double.MinValue;
						}
						else if (segmentInfo.MaxExtension.Min - min > 1E-06 && max - segmentInfo.MaxExtension.Max > 1E-06)
						{
							overlapping.Add(segmentInfo);
						}
					}
				}
				if (overlapping.Count > 1)
				{
					CreateFixedLocationGroup(overlapping, groups, groupMap, locationRange);
				}
			}
		}

		/// <summary>
		/// Builds a group from the given segments. A member already in a group brings its whole
		/// group once; the map entry is then redirected so later members of that group are skipped
		/// and the old group is dropped from the list. An empty result is discarded. Otherwise the
		/// common segment is placed at the center of its range.
		/// </summary>
		private static void CreateFixedLocationGroup(IList<object> segmentInfos, IList<object> groups, HashMap groupMap, Interval locationRange)
		{
			SegmentGroup segmentGroup = new SegmentGroup(locationRange, new YList());
			groupMap[segmentGroup] = segmentGroup;
			groups.Add(segmentGroup);
			IToggleable iterator = CollectionExtensions.AsIterator<object>(segmentInfos);
			while (iterator.IsEnabled())
			{
				SegmentInfo segmentInfo = (SegmentInfo)iterator.GetValue();
				SegmentGroup existingGroup = segmentInfo.SegmentGroup;
				if (existingGroup != null)
				{
					if (groupMap[existingGroup] == existingGroup)
					{
						groupMap[existingGroup] = segmentGroup;
						groups.Remove(existingGroup);
						IToggleable groupIterator = CollectionExtensions.AsIterator<object>(existingGroup.SegmentInfos);
						while (groupIterator.IsEnabled())
						{
							SegmentInfo current = (SegmentInfo)groupIterator.GetValue();
							current.SetFixedLocationSegmentGroup(segmentGroup);
							segmentGroup.SegmentInfos.Add(current);
						}
					}
				}
				else
				{
					segmentGroup.SegmentInfos.Add(segmentInfo);
					segmentInfo.SetFixedLocationSegmentGroup(segmentGroup);
				}
			}
			if (CollectionExtensions.IsEmptyCollection<object>(segmentGroup.SegmentInfos))
			{
				groups.Remove(segmentGroup);
				groupMap[segmentGroup] = null;
				return;
			}
			segmentGroup.InitializeCommonSegmentInfo();
			SegmentInfo commonSegmentInfo = segmentGroup.CommonSegmentInfo;
			commonSegmentInfo.Location = commonSegmentInfo.LocationRange.Center;
		}

		/// <summary>
		/// Each hook builds its own SegmentLocationOptimizer, so search and placement share state
		/// only through the channel and configuration.
		/// </summary>
		protected virtual void OptimizeSegmentOrder(Channel channel)
		{
			new SegmentLocationOptimizer(channel, pathSearchConfiguration).SearchImprovements();
		}

		protected virtual void CalculateSegmentLocations(Channel channel)
		{
			new SegmentLocationOptimizer(channel, pathSearchConfiguration).ApplyPositions();
		}

		protected virtual void AdjustSegmentLocations(Channel channel)
		{
			SegmentLocationOptimizer.CompactChannel(channel, pathSearchConfiguration);
		}

		/// <summary>
		/// Fixed segments keep their stored location; all others, including group common segments,
		/// take the channel's current location.
		/// </summary>
		private void StoreSegmentLocations(Channel channel)
		{
			ObjectArrayList segments = channel.GetSegments();
			for (int i = 0; i < segments.Count; i++)
			{
				SegmentInfo segmentInfo = (SegmentInfo)segments[i];
				if (!segmentInfo.Fixed)
				{
					double currentLocation = channel.GetCurrentLocation(segmentInfo);
					segmentInfo.Location = currentLocation;
				}
			}
		}

		/// <summary>
		/// Each group's common segment is replaced in place by its members, and non-fixed members
		/// inherit its location; groups whose common segment is not in the list are skipped.
		/// </summary>
		private void ExpandSegmentGroups(Channel channel)
		{
			IList<object> segments = channel.GetSegments();
			int i = 0;
			int groupCount = channel.SegmentGroupCount();
			while (i < groupCount)
			{
				SegmentGroup segmentGroup = channel.GetSegmentGroup(i);
				SegmentInfo commonSegmentInfo = segmentGroup.CommonSegmentInfo;
				int index = segments.IndexOf(commonSegmentInfo);
				if (index > -1)
				{
					segments.Remove(commonSegmentInfo);
					IToggleable iterator = CollectionExtensions.AsIterator<object>(segmentGroup.SegmentInfos);
					while (iterator.IsEnabled())
					{
						SegmentInfo current = (SegmentInfo)iterator.GetValue();
						if (!current.Fixed)
						{
							current.Location = commonSegmentInfo.Location;
						}
					}
					CollectionExtensions.InsertRange<object>(segments, index, segmentGroup.SegmentInfos);
				}
				i++;
			}
		}
	}
}
