/*
 * Chooses locations for the parallel segments of one routing channel, so that segments whose
 * extensions come close keep a minimum spacing and, when a grid is set, lie on grid lines. The
 * instance path first builds a conflict graph over the channel's ordered segments. It then runs up
 * to four increasingly strict placement passes that sweep the positions in order, and
 * SearchImprovements reorders the segment list while a rerun scores better. ApplyPositions turns
 * the chosen pass into lower and upper bounds and fixes segments one at a time from a
 * slack-ordered queue. Each ComputeBestLayout call rebuilds graph, nodes, indexMap and
 * minimumDistances, which the other helpers read, so it must run before them.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Layout.Router.Polyline;

	/// <summary>This class handles all aspects of channel compaction.</summary>
	/// <seealso cref="SegmentInfo"/>
	/// <seealso cref="Channel"/>
internal class SegmentLocationOptimizer
{
		/// <summary>
		/// Only read by ComputeOptimalPosition, where it switches on the half-edge corrections at
		/// unbounded borders.
		/// </summary>
		private bool enabled = true;
		private readonly bool vertical;
		private readonly Grid grid;
		private Graph graph;
		/// <summary>
		/// Indexed by channel position and filled by InitializeMinimumDistances; read by
		/// ComputePlacement in edge-distance passes and by both limit helpers.
		/// </summary>
		private double[] minimumDistances;
		/// <summary>
		/// Maps every position to itself, so placements and neighbor lookups see the channel order
		/// as it currently is.
		/// </summary>
		private readonly NeighborResolver identityResolver;
		/// <summary>
		/// Tolerance for rounding: a fixed segment pushed past its range by less than this is not
		/// treated as overlapping, and slack at or below it counts as none.
		/// </summary>
		private const double Epsilon = 1e-06;
		/// <summary>
		/// Serves three roles: the spacing in bend-offset passes without edge distances, the extra
		/// gap kept above lower conflict neighbors, and the threshold for adding conflict-graph
		/// edges.
		/// </summary>
		private const double DefaultMinimumDistance = 2.5;
		/// <summary>
		/// Maps each conflict-graph node back to its channel position; edges are created and read
		/// through it.
		/// </summary>
		private INodeMap indexMap;
		private readonly Channel channel;
		/// <summary>
		/// nodes[i] is the conflict-graph node for the segment at position i.
		/// </summary>
		private Node[] nodes;
		private PathSearchConfiguration configuration;
		private readonly AbortHandler abortHandler;

		/// <summary>Comparator that compares segment indices by their associated values.</summary>
		private sealed class LocationComparer : IComparer<object>
		{
			private readonly double[] values;

			public LocationComparer(double[] values)
			{
				// The array is held by reference, so later changes to it alter the ordering;
				// ApplyPositions relies on this and calls Update after changing a slack value.
				this.values = values;
			}

			/// <summary>
			/// Keys are boxed segment positions, ordered ascending by values[position], so the heap
			/// minimum is the position with the smallest value, which in CreateQueue is the least
			/// slack.
			/// </summary>
			public int Compare(object edge1, object edge2)
			{
				int i1 = LangSupport.ConvertToInt32((IConvertible) edge1);
				int i2 = LangSupport.ConvertToInt32((IConvertible) edge2);
				double i11 = values[i1];
				double i21 = values[i2];
				if (i11 < i21)
				{
					return -1;
				}
				if (i11 > i21)
				{
					return 1;
				}
				return 0;
			}
		}

		/// <summary>
		/// Result of one placement pass: the placement per position, the pass rank, the summed
		/// placement cost, the Feasible flag set by ComputeLayout, and the SegmentMove list
		/// recorded for conflicts.
		/// </summary>
		internal class CandidateLayout
		{
			internal bool Feasible;
			internal int Cost;
			internal int Rank;
			internal readonly SegmentPlacement[] Placements;
			internal readonly ObjectArrayList Moves;

			internal CandidateLayout(SegmentPlacement[] placements, int rank, int cost, bool feasible, ObjectArrayList moves)
			{
				Placements = placements;
				Cost = cost;
				Feasible = feasible;
				Moves = moves;
				Rank = rank;
			}

			/// <summary>
			/// Costs are rewards here, so after rank a higher cost wins and fewer moves break the
			/// remaining tie. Example: two rank-2 layouts with costs 40 and 30 give the one with
			/// 40; with equal costs, 1 move beats 3.
			/// </summary>
			public virtual bool IsBetterThan(CandidateLayout other)
			{
				if (Rank > other.Rank)
				{
					return true;
				}
				if (Rank < other.Rank)
				{
					return false;
				}
				if (Cost > other.Cost)
				{
					return true;
				}
				if (Cost < other.Cost)
				{
					return false;
				}
				return Moves.Count < other.Moves.Count;
			}

			/// <summary>
			/// True as soon as any recorded move has a left or right swap position;
			/// SearchImprovements keeps looping only while this holds.
			/// </summary>
			public virtual bool HasSwapMoves()
			{
				for (int i = 0; i < Moves.Count; i++)
				{
					if (((SegmentMove) Moves[i]).HasSwap())
					{
						return true;
					}
				}
				return false;
			}

			public virtual bool IsFeasible
			{
				get { return Feasible; }
			}
		}

		/// <summary>
		/// A proposed location plus bit flags telling which constraints it honors; the flags alone
		/// fix the cost, and IsLowerPreferred tells whether the segment rests at its own range
		/// minimum.
		/// </summary>
		internal class SegmentPlacement
		{
			internal const sbyte OverlapFlag = 32;
			internal const sbyte FixedFlag = 1;
			internal const sbyte LowerBoundFlag = 2;
			internal const sbyte NeighborFlag = 4;
			internal const sbyte GridBoundFlag = 8;
			internal const sbyte SnapFlag = 16;
			private readonly double location;
			private readonly int cost;
			private readonly bool lowerPreferred;
			private readonly sbyte flags;

			internal SegmentPlacement(double location, sbyte flags, bool lowerPreferred)
			{
				this.location = location;
				this.flags = flags;
				// Overlap dominates with -1000; otherwise only the strongest honored flag counts:
				// snap 16, grid bound 15, neighbor 10, else 0. Example: flags 2|4|8 = 14 give 15,
				// and flags 1|32 give -1000.
				cost = IsOverlapping()
					? -1000
					: IsGridSnapped()
						? 16
						: IsGridBound() ? 15 : HasNeighborConstraint() ? 10 : 0;
				this.lowerPreferred = lowerPreferred;
			}

			public virtual bool IsOverlapping()
			{
				return (flags & OverlapFlag) != 0;
			}

			public virtual bool IsFixed()
			{
				return (flags & FixedFlag) != 0;
			}

			public virtual bool IsLowerBounded()
			{
				return (flags & LowerBoundFlag) != 0;
			}

			public virtual bool HasNeighborConstraint()
			{
				return (flags & NeighborFlag) != 0;
			}

			public virtual bool IsGridBound()
			{
				return (flags & GridBoundFlag) != 0;
			}

			public virtual bool IsGridSnapped()
			{
				return (flags & SnapFlag) != 0;
			}

			public virtual int Cost
			{
				get { return cost; }
			}

			public virtual bool IsLowerPreferred
			{
				get { return lowerPreferred; }
			}

			public virtual double Location
			{
				get { return location; }
			}
		}

		/// <summary>
		/// Base resolver: positions map to themselves, and neighbors come from the conflict graph.
		/// Subclasses remap positions to score a reordered channel without changing it.
		/// </summary>
		internal class NeighborResolver
		{
			public virtual int MapSegment(int index)
			{
				return index;
			}

			public virtual int MapNeighbor(int index)
			{
				return index;
			}

			public virtual IList<object> GetLowerNeighbors(int index)
			{
				return CollectNeighbors(index, true);
			}

			public virtual IList<object> GetUpperNeighbors(int index)
			{
				return CollectNeighbors(index, false);
			}

			/// <summary>
			/// Finds the segment placed at the queried position, walks all its conflict-graph
			/// edges, and maps each neighbor's graph index through MapNeighbor. It keeps those
			/// whose mapped position falls below (lower) or above the queried position. The list
			/// holds the unmapped graph indices, so callers map them again with MapNeighbor; with
			/// no match the shared empty list is returned.
			/// </summary>
			private IList<object> CollectNeighbors(int index, bool lower)
			{
				IList<object> neighbors = null;
				int i = MapSegment(index);
				Node node = optimizer.nodes[i];
				IEdgeCursor edgeEnumerator = node.GetEdgeCursor();
				while (edgeEnumerator.Ok)
				{
					Edge edge = (Edge) edgeEnumerator.Current;
					Node neighbor = edge.Source != node ? edge.Source : edge.Target;
					int neighborChannel = optimizer.indexMap.GetInt(neighbor);
					int neighborChannelPos = MapNeighbor(neighborChannel);
					// The test uses the queried position, not the mapped segment index, so under a
					// swap resolver neighbors are judged by the positions they would take.
					if (lower && neighborChannelPos < index || !lower && neighborChannelPos > index)
					{
						if (neighbors == null)
						{
							neighbors = new ObjectArrayList(5);
						}
						neighbors.Add(neighborChannel);
					}
					edgeEnumerator.Next();
				}
				if (neighbors == null)
				{
					return ListUtilities.EmptyList;
				}
				return ListUtilities.AsUnmodifiableList(neighbors);
			}

			private readonly SegmentLocationOptimizer optimizer;

			internal NeighborResolver(SegmentLocationOptimizer optimizer)
			{
				this.optimizer = optimizer;
			}
		}

		/// <summary>
		/// Describes the order that results from moving the segment at position segment to position
		/// target, with the segments in between shifting one step. segmentMap turns a position into
		/// the segment placed there, and neighborMap turns a segment into its new position.
		/// Example: segment 5, target 2 gives positions 2,3,4,5 holding segments 5,2,3,4, and
		/// neighborMap sends 5 to 2, 2 to 3, 3 to 4 and 4 to 5.
		/// </summary>
		internal class SwapNeighborResolver : NeighborResolver
		{
			internal SwapNeighborResolver(SegmentLocationOptimizer optimizer, int segment, int target) : base(optimizer)
			{
				this.optimizer = optimizer;
				// True when the segment moves toward lower positions, which decides the shift
				// direction of the segments in between.
				bool i = segment > target;
				segmentMap = new int[this.optimizer.channel.SegmentCount()];
				neighborMap = new int[this.optimizer.channel.SegmentCount()];
				for (int i2 = 0; i2 < this.optimizer.channel.SegmentCount(); i2++)
				{
					// Positions outside the span between segment and target keep their place in
					// both maps.
					if (i2 < segment && i2 < target || i2 > segment && i2 > target)
					{
						segmentMap[i2] = i2;
						neighborMap[i2] = i2;
					}
					else if (i2 != segment && i2 != target)
					{
						segmentMap[i2] = i ? i2 - 1 : i2 + 1;
						neighborMap[i2] = i ? i2 + 1 : i2 - 1;
					}
				}
				// Both endpoints are set after the loop, since the loop leaves them out.
				segmentMap[segment] = i ? segment - 1 : segment + 1;
				neighborMap[segment] = target;
				segmentMap[target] = segment;
				neighborMap[target] = i ? target + 1 : target - 1;
			}

			public override int MapSegment(int index)
			{
				return segmentMap[index];
			}

			public override int MapNeighbor(int index)
			{
				return neighborMap[index];
			}

			private readonly int[] segmentMap;
			private readonly int[] neighborMap;
			private readonly SegmentLocationOptimizer optimizer;
		}

		/// <summary>
		/// Suggested reordering for a conflicting segment. LeftSwap is a position to move Segment
		/// to, Pivot is the lowest position of the conflict range, and RightSwap is a position to
		/// move the pivot segment to; -1 marks a swap that was not found.
		/// </summary>
		internal class SegmentMove
		{
			internal int Segment;
			internal int LeftSwap;
			internal int Pivot;
			internal int RightSwap;

			internal SegmentMove(int segment, int leftSwap, int pivot, int rightSwap)
			{
				Segment = segment;
				LeftSwap = leftSwap;
				Pivot = pivot;
				RightSwap = rightSwap;
			}

			internal virtual bool HasSwap()
			{
				return LeftSwap != -1 || RightSwap != -1;
			}
		}

		/// <summary>
		/// Caches the channel orientation, the router's grid (null means no grid pass) and the
		/// abort handler taken from the configuration's graph.
		/// </summary>
		internal SegmentLocationOptimizer(Channel channel, PathSearchConfiguration configuration)
		{
			this.channel = channel;
			this.configuration = configuration;
			vertical = channel.Vertical;
			grid = configuration.EdgeRouter.Grid;
			identityResolver = new NeighborResolver(this);
			abortHandler = AbortHandler.GetFromGraph(configuration.Graph);
		}

		public virtual bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		/// <summary>
		/// Hill climbing over segment order. Starting from a non-conservative best layout, each
		/// round tries the recorded swap moves in list order. A move is applied to the list
		/// returned by GetSegments, the layout is recomputed, and the move is undone unless the
		/// result is strictly better. The first improvement is kept and a new round starts from its
		/// moves, until no move improves or none is left.
		/// </summary>
		public virtual CandidateLayout SearchImprovements()
		{
			IList<object> segmentInfoList = channel.GetSegments();
			CandidateLayout calculationResult = ComputeBestLayout(false);
			bool betterFound = true;
			while (calculationResult.HasSwapMoves() && betterFound)
			{
				// An abort request ends the search with the best layout found so far.
				if (abortHandler.Check())
				{
					break;
				}
				betterFound = false;
				ObjectArrayList conflicts = calculationResult.Moves;
				// Moves is not empty here, because HasSwapMoves returned true.
				SegmentMove conflict = (SegmentMove) conflicts[0];
				int i = 1;
				while (conflict != null && !conflict.HasSwap())
				{
					conflict = i < conflicts.Count ? (SegmentMove) conflicts[i++] : null;
				}
				while (conflict != null)
				{
					int fromChannel = 0;
					int toChannel = 0;
					// RightSwap < 0 implies LeftSwap >= 0 (HasSwap holds), so the conflicting
					// segment moves down to LeftSwap; example Segment 5, LeftSwap 2 takes the
					// entry at 5 and inserts it at 2. Otherwise the pivot moves up to RightSwap.
					// If neither branch applies, both positions stay 0 and the take-and-insert
					// leaves the order as it was.
					if (conflict.RightSwap < 0)
					{
						fromChannel = conflict.Segment;
						toChannel = conflict.LeftSwap;
					}
					else if (conflict.Pivot < conflict.RightSwap)
					{
						fromChannel = conflict.Pivot;
						toChannel = conflict.RightSwap;
					}
					var temp = (SegmentInfo) CollectionExtensions.TakeAt<object>(segmentInfoList, fromChannel);
					segmentInfoList.Insert(toChannel, temp);
					CandidateLayout newCalculationResult = ComputeBestLayout(false);
					// Not strictly better: the reverse take-and-insert restores the order, and the
					// scan goes on to the next move that has a swap.
					if (!newCalculationResult.IsBetterThan(calculationResult))
					{
						var temp2 = (SegmentInfo) CollectionExtensions.TakeAt<object>(segmentInfoList, toChannel);
						segmentInfoList.Insert(fromChannel, temp2);
						conflict = i < conflicts.Count ? (SegmentMove) conflicts[i++] : null;
						while (conflict != null && !conflict.HasSwap())
						{
							conflict = i < conflicts.Count ? (SegmentMove) conflicts[i++] : null;
						}
						continue;
					}
					// Accepting ends the inner scan; the outer loop restarts from the moves of the
					// new layout.
					calculationResult = newCalculationResult;
					betterFound = true;
					break;
				}
			}
			return calculationResult;
		}

		/// <summary>
		/// Rebuilds the conflict graph and spacings, then runs passes of rising strictness. Pass 1
		/// uses no bend offsets, and if it records any conflict move it is returned at once. Pass 2
		/// adds default offsets, pass 3 adds edge distances, and pass 4 adds the grid, which runs
		/// only when a grid exists and pass 3 is not Feasible. The pass tried last is returned,
		/// except that conservative mode returns the previous pass when the last one tried is
		/// Feasible.
		/// </summary>
		private CandidateLayout ComputeBestLayout(bool conservative)
		{
			BuildConflictGraph();
			InitializeMinimumDistances();
			CandidateLayout phase1Result = ComputeLayout(null, false, false);
			if (phase1Result.Moves.Count != 0)
			{
				return phase1Result;
			}
			CandidateLayout phase2Result = ComputeLayout(null, false, true);
			if (phase2Result.IsFeasible)
			{
				if (conservative)
				{
					return phase1Result;
				}
				return phase2Result;
			}
			CandidateLayout phase3Result = ComputeLayout(null, true, true);
			if (grid != null && !phase3Result.IsFeasible)
			{
				CandidateLayout phase4Result = ComputeLayout(grid, true, true);
				if (conservative && phase4Result.IsFeasible)
				{
					return phase3Result;
				}
				return phase4Result;
			}
			if (conservative && phase3Result.IsFeasible)
			{
				return phase2Result;
			}
			return phase3Result;
		}

		/// <summary>
		/// Sweeps positions bottom-up, so each placement sees the locations already chosen below it
		/// in minLocations. It sums the costs and records a SegmentMove for every placement that
		/// IsConflict rejects, passing that placement's cost to FindMove as the threshold to beat.
		/// </summary>
		private CandidateLayout ComputeLayout(Grid activeGrid, bool useEdgeDistances, bool useBendOffsets)
		{
			SegmentPlacement[] calculationInfos = new SegmentPlacement[channel.SegmentCount()];
			int penalty = 0;
			bool fixedSegmentMoved = false;
			ObjectArrayList conflicts = new ObjectArrayList();
			double[] minLocations = new double[channel.SegmentCount()];
			bool[] hasNeighbor = new bool[channel.SegmentCount()];
			for (int segmentIndex = 0; segmentIndex < channel.SegmentCount(); segmentIndex++)
			{
				abortHandler.Check();
				SegmentPlacement calculation = ComputePlacement(
				                                                segmentIndex,
				                                                minLocations,
				                                                activeGrid,
				                                                useEdgeDistances,
				                                                useBendOffsets,
				                                                identityResolver);
				minLocations[segmentIndex] = calculation.Location;
				// Remembered per position so that FindMove can stop extending a conflict range at
				// a segment that rested at its own minimum.
				hasNeighbor[segmentIndex] = calculation.IsLowerPreferred;
				calculationInfos[segmentIndex] = calculation;
				penalty += calculation.Cost;
				if (calculation.IsOverlapping())
				{
					// The flag recorded here becomes the layout's Feasible value.
					fixedSegmentMoved = true;
				}
				if (IsConflict(
				               calculation,
				               activeGrid,
				               useEdgeDistances,
				               useBendOffsets))
				{
					SegmentMove conflict = FindMove(
					                                segmentIndex,
					                                minLocations,
					                                hasNeighbor,
					                                activeGrid,
					                                useEdgeDistances,
					                                useBendOffsets,
					                                calculation.Cost);
					conflicts.Add(conflict);
				}
			}
			// Rank grows with the strictness of the phase: 0 without bend offsets, 1 with default
			// offsets, 2 with edge distances but no grid, 3 with the grid.
			int phaseResult = !useBendOffsets ? 0 : !useEdgeDistances ? 1 : activeGrid != null ? 3 : 2;
			return new CandidateLayout(calculationInfos, phaseResult, penalty, fixedSegmentMoved, conflicts);
		}

		/// <summary>
		/// A placement conflicts if it overlaps, or if it is not snapped and each stronger
		/// constraint it missed is one this pass does not enforce, so that the weakest failed
		/// constraint is blamed. Example: in pass 1 a placement with flag 2 only is no conflict,
		/// since bend offsets are off; in pass 2 it conflicts. Flags 2|4 in pass 2 pass, because
		/// edge distances are still off.
		/// </summary>
		private bool IsConflict(SegmentPlacement placement, Grid activeGrid, bool useEdgeDistances, bool useBendOffsets)
		{
			// fixed or "uncompactable"
			if (placement.IsOverlapping())
				return true;

			if (!placement.IsGridSnapped())
			{
				// conflict due to grid constraint
				if (!placement.IsGridBound() || activeGrid != null && !placement.IsFixed())
				{
					// conflict due to port constraint || conflict due to max bend offset
					if (!placement.HasNeighborConstraint() || useEdgeDistances)
					{
						// conflict due to min bend offset
						if (!placement.IsLowerBounded() || useBendOffsets)
							return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Derives a SegmentMove for the conflicting segment at segmentIndex. The scan starts at
		/// the first lower position whose location already reaches the segment's range max. From
		/// there it tries the segment at each lower position and takes the first spot whose cost
		/// beats maxCost as the pivot. It then looks for a LeftSwap between pivot and that spot,
		/// and a RightSwap moving the pivot segment up to at most segmentIndex.
		/// </summary>
		private SegmentMove FindMove(
			int segmentIndex,
			double[] locations,
			bool[] lowerPreferred,
			Grid activeGrid,
			bool useEdgeDistances,
			bool useBendOffsets,
			int maxCost)
		{
			Interval ownLocationRange = channel.GetSegment(segmentIndex).LocationRange;

			int topmostChannelInConflict = segmentIndex;
			for (int i = 0; i < segmentIndex; i++)
			{
				if (!(locations[i] < ownLocationRange.Max))
				{
					topmostChannelInConflict = i;
					break;
				}
			}

			int bottommostChannelInConflict = 0;
			int movedChannel;
			// Position 0 is never tried; if no position beats maxCost, the loop leaves
			// movedChannel at 0 and the pivot stays 0.
			for (movedChannel = topmostChannelInConflict; movedChannel >= 1; movedChannel--)
			{
				// Under this resolver, position movedChannel holds segmentIndex, so the call
				// places the conflicting segment as if moved there.
				var channelChange = new SwapNeighborResolver(this, segmentIndex, movedChannel);
				var tempResult = ComputePlacement(
				                                  movedChannel,
				                                  locations,
				                                  activeGrid,
				                                  useEdgeDistances,
				                                  useBendOffsets,
				                                  channelChange);
				if (tempResult.Cost > maxCost)
				{
					bottommostChannelInConflict = movedChannel;
					// If the moved segment does not rest at its minimum, the range grows down to
					// the nearest position whose original placement did, or to position 0.
					if (!tempResult.IsLowerPreferred)
					{
						// extend conflict range below movedChannel
						for (int extendedChannel = movedChannel - 1; extendedChannel >= 0; extendedChannel--)
						{
							bottommostChannelInConflict = extendedChannel;
							if (lowerPreferred[extendedChannel])
							{
								break;
							}
						}
					}
					break;
				}
			}
			// price of moving right before a new conflict arises
			int leftSwap;
			// Each candidate re-places positions leftSwap through segmentIndex with and without
			// the move; the first position where the moved order earns more is kept, and running
			// past movedChannel means none did.
			for (leftSwap = bottommostChannelInConflict; leftSwap <= movedChannel; leftSwap++)
			{
				abortHandler.Check();
				var changes = new SwapNeighborResolver(this, segmentIndex, leftSwap);
				int tempPrice = ComputeCost(locations, leftSwap, segmentIndex, activeGrid, useEdgeDistances, useBendOffsets, changes);
				if (tempPrice > ComputeCost(locations, leftSwap, segmentIndex, activeGrid, useEdgeDistances, useBendOffsets, identityResolver))
				{
					break;
				}
			}
			if (leftSwap > movedChannel)
			{
				leftSwap = -1;
			}

			// price of moving left before a new conflict arises
			var oldPrice = ComputeCost(
			                           locations,
			                           bottommostChannelInConflict,
			                           segmentIndex,
			                           activeGrid,
			                           useEdgeDistances,
			                           useBendOffsets,
			                           identityResolver);
			int movedChannel2;
			// Tries moving the pivot segment up to each position through segmentIndex, comparing
			// the re-placed range against oldPrice.
			for (movedChannel2 = bottommostChannelInConflict + 1; movedChannel2 <= segmentIndex; movedChannel2++)
			{
				var neighborChannelChange = new SwapNeighborResolver(this, bottommostChannelInConflict, movedChannel2);
				int neighborTempPrice = ComputeCost(
				                                    locations,
				                                    bottommostChannelInConflict,
				                                    segmentIndex,
				                                    activeGrid,
				                                    useEdgeDistances,
				                                    useBendOffsets,
				                                    neighborChannelChange);
				if (neighborTempPrice > oldPrice)
				{
					break;
				}
			}
			if (movedChannel2 > segmentIndex)
			{
				movedChannel2 = -1;
			}

			return new SegmentMove(segmentIndex, leftSwap, bottommostChannelInConflict, movedChannel2);
		}

		/// <summary>
		/// Copies the locations below slidingChannel and re-places positions slidingChannel through
		/// lastChannel in order through the resolver. Each placement sees the new locations of
		/// those before it, and the costs are summed; the caller's array is left untouched.
		/// Example: slidingChannel 3 and lastChannel 5 copy positions 0 to 2 and recompute 3, 4 and
		/// 5.
		/// </summary>
		private int ComputeCost(
			double[] doubleArray, int slidingChannel, int lastChannel, Grid activeGrid, bool useEdgeDistances, bool useBendOffsets,
			NeighborResolver resolver)
		{
			// prepare temporary stuff
			double[] tempArray = new double[doubleArray.Length];

			// calculate index from which we have to start having in mind the new channel situation
			for (int i = 0; i < slidingChannel; ++i)
			{
				tempArray[i] = doubleArray[i];
			}
			int price = 0;
			// calculate once again for all upper channels of the conflict range
			for (int i = slidingChannel; i <= lastChannel; i++)
			{
				SegmentPlacement temp = ComputePlacement(i, tempArray, activeGrid, useEdgeDistances, useBendOffsets, resolver);
				tempArray[i] = temp.Location;
				price += temp.Cost;
			}
			return price;
		}

		/// <summary>
		/// Finds the lowest location for the segment at position index, given the locations of
		/// lower positions, and sets a flag for each constraint it can still honor, stopping at the
		/// first that fails. Example in a pass with bend offsets but no edge distances: topBoundary
		/// 10, range [5, 20] and one lower neighbor at 12 give max(10, 14.5) = 14.5. The flags are
		/// 2|4, the cost 10, and the segment does not rest at its minimum.
		/// </summary>
		private SegmentPlacement ComputePlacement(
			int index,
			double[] locations,
			Grid activeGrid,
			bool useEdgeDistances,
			bool useBendOffsets,
			NeighborResolver resolver)
		{
			int actualIndex = resolver.MapSegment(index);
			SegmentInfo segmentInfo = channel.GetSegment(actualIndex);

			bool fixedLocation = IsFixedLocation(segmentInfo);
			// Flag value 1 is FixedFlag; it only affects later grid handling and the fixed test in
			// IsConflict.
			sbyte actFlags = (sbyte) (fixedLocation ? 1 : 0);

			// Spacing this segment demands: its own edge distance, the default offset, or none,
			// depending on the pass.
			double mindlBendRange = useEdgeDistances ? minimumDistances[actualIndex] : useBendOffsets ? DefaultMinimumDistance : 0;

			double initialMin = segmentInfo.LocationRange.Min;
			double initialMax = segmentInfo.LocationRange.Max;

			// topmost position where this channel may start in order to keep min distance
			double topBoundary = index > 0 ? locations[index - 1] : double.MinValue;

			// The segment below already sits above this range's max, so no location in range fits.
			if (topBoundary > initialMax)
			{
				// there's a conflict, so we try to
				// move with the conflicting neighbors.
				if (fixedLocation && topBoundary < initialMax + Epsilon)
				{
					// fixed node with a conflict inferior than rounding error
					return new SegmentPlacement(initialMax, (sbyte) (actFlags | 2), false);
				}
				return new SegmentPlacement(topBoundary, (sbyte) (actFlags | 32), false);
			}

			actFlags |= 2; // can be moved

			if (!useBendOffsets)
			{
				if (initialMin > topBoundary)
				{
					// Without bend offsets, only the range min and the segment below constrain the
					// location.
					return new SegmentPlacement(initialMin, actFlags, true);
				}
				return new SegmentPlacement(topBoundary, actFlags, false);
			}
			else
			{
				// set constraint "don't move above the channel intervals above"
				double posInEdge = Math.Max(topBoundary, initialMin);
				// lower boundary constraint 2: incoming edges
				double minlFromParents = double.MinValue;
				// lower boundary constraint 3: outgoing edges
				double minlFromChildren = double.MinValue;

				// Lower conflict neighbors come through the resolver, so a swapped order is
				// honored.
				IList<object> neighborChannelIndices = resolver.GetLowerNeighbors(index);
				if (!CollectionExtensions.IsEmptyCollection<object>(neighborChannelIndices))
				{
					IToggleable enumerator = CollectionExtensions.AsIterator<object>(neighborChannelIndices);
					while (enumerator.IsEnabled())
					{
						int actualChannelOfNeighbor = LangSupport.ConvertToInt32((IConvertible) enumerator.GetValue());
						int indexOfNeighbor = resolver.MapNeighbor(actualChannelOfNeighbor);
						double tempPosChannel = locations[indexOfNeighbor];
						if (tempPosChannel > minlFromParents)
						{
							minlFromParents = tempPosChannel;
						}

						// The neighbor's spacing, looked up by its segment index, not its
						// position; the larger of the two spacings is kept above it.
						double tempPosOldChannel = useEdgeDistances ? minimumDistances[actualChannelOfNeighbor] :
						                               useBendOffsets ? DefaultMinimumDistance : 0;
						double tempPosEdge = tempPosChannel + Math.Max(tempPosOldChannel, mindlBendRange);
						if (tempPosEdge > minlFromChildren)
						{
							minlFromChildren = tempPosEdge;
						}
					}
				}

				// set constraint "don't move above parents"
				double posChannel = Math.Max(topBoundary, minlFromParents + DefaultMinimumDistance);
				// Cannot clear the lower neighbors by the default gap within range; it falls back
				// to posInEdge with only the lower-bound flag.
				if (posChannel > initialMax)
				{
					// missed min bend offset
					return new SegmentPlacement(posInEdge, actFlags, false);
				}

				actFlags |= 4; // bend offset possible


				if (!useEdgeDistances)
				{
					if (initialMin > posChannel)
					{
						return new SegmentPlacement(initialMin, actFlags, true);
					}
					return new SegmentPlacement(posChannel, actFlags, false);
				}
				else
				{
					// posInEdge is now the highest of topBoundary, range min and posChannel; it is
					// the fallback if edge distances cannot be met.
					posInEdge = Math.Max(posChannel, posInEdge);

					double minlFromBothGroups = Math.Max(topBoundary, minlFromChildren);

					// True when the range min lies above every constraint, so the segment rests at
					// its own minimum.
					bool posCrossed = initialMin > minlFromBothGroups;
					if (minlFromBothGroups > initialMax)
					{
						return new SegmentPlacement(posInEdge, actFlags, false); // stopped by max offset
					}

					actFlags |= 8;

					// Fixed segments skip grid snapping even in the grid pass, which also keeps
					// them from earning the snap flag.
					if (activeGrid == null | fixedLocation)
					{
						// stop by min offset for non-grid aligned edges
						if (posCrossed)
						{
							return new SegmentPlacement(initialMin, actFlags, true);
						}
						return new SegmentPlacement(minlFromBothGroups, actFlags, false);
					}
					else
					{
						// set constraint "don't move above  right grid constraint from parents"
						posInEdge = Math.Max(minlFromBothGroups, posInEdge);
						// The interval passed starts at posInEdge; the snapped value is then
						// checked against the range max.
						var optimalLocation = activeGrid.SnapToGrid(
						                                            posInEdge,
						                                            new Interval(posInEdge, double.MaxValue),
						                                            vertical);
						if (optimalLocation > initialMax)
						{
							// stopped by min bend offset
							return new SegmentPlacement(posInEdge, actFlags, posCrossed);
						}
						else
						{
							// conflict from grid alignment
							actFlags |= 16;
							return new SegmentPlacement(optimalLocation, actFlags, posCrossed);
						}
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the conflict graph from scratch, with one node per position storing that
		/// position in indexMap. It adds an edge from each lower position j to a higher position i
		/// whose maximum extensions are closer than DefaultMinimumDistance, unless both segments
		/// are fixed. Edges always point upward, which ComputeOptimalPosition relies on when it
		/// walks in-edges. Every pair is compared, so the work grows with the square of the segment
		/// count.
		/// </summary>
		private void BuildConflictGraph()
		{
			graph = new Graph();
			indexMap = graph.CreateNodeMap();
			graph.AddDataProvider("index", indexMap);

			// Add nodes to graph - one node per channel
			nodes = new Node[channel.SegmentCount()];
			for (int i = 0; i < channel.SegmentCount(); i++)
			{
				var node = graph.CreateNode();
				nodes[i] = node;
				indexMap.SetInt(node, i);
			}

			// Add edges -- sweeping line algorithm
			var maxExtendedIntervals = new Interval[channel.SegmentCount()];
			for (int i = 0; i < channel.SegmentCount(); i++)
			{
				SegmentInfo segmentInfo = channel.GetSegment(i);
				Interval tmp = segmentInfo.MaxExtension;
				maxExtendedIntervals[i] = tmp;
				// sweep bottom -> up
				// locations are intervals, so we check for overlap
				Node curNode = nodes[i];
				for (int j = 0; j < i; j++)
				{
					if (tmp.DistanceTo(maxExtendedIntervals[j]) < DefaultMinimumDistance)
					{
						// no edge between two fixed segments
						if (!(segmentInfo.Fixed && channel.GetSegment(j).Fixed))
						{
							Node prCurNode = nodes[j];
							graph.CreateEdge(prCurNode, curNode);
						}
					}
				}
			}
		}

		/// <summary>
		/// Finalizes locations from a conservative layout. The placement locations are lower
		/// bounds, upper bounds are propagated down from the top, and their difference is each
		/// segment's slack. Segments are taken from a queue in order of least slack and set at a
		/// proportional spot between bounds, then written to the channel. After each one, the
		/// neighbors' bounds are tightened and their queue order is updated.
		/// </summary>
		public virtual void ApplyPositions()
		{
			var phase4Result = ComputeBestLayout(true);
			abortHandler.Check();
			double[] finalVals = GetLowerBounds(phase4Result);
			double[] maxVals = GetUpperBounds(phase4Result);
			double[] neighborDist = new double[channel.SegmentCount()];

			for (int i = 0; i < channel.SegmentCount(); i++)
			{
				double dist = maxVals[i] - finalVals[i];
				// overestimating errors
				if (dist < 0)
				{
					if (-dist < Epsilon)
					{
						maxVals[i] = finalVals[i];
						dist = 0;
					}
					else
					{
						Interval range = channel.GetSegment(i).LocationRange;
						finalVals[i] = range.Min;
						maxVals[i] = range.Max;
						dist = maxVals[i] - finalVals[i];
					}
				}
				neighborDist[i] = Math.Max(0, dist);
			}
			abortHandler.Check();

			// queueEntries[i] holds the heap handle while position i is queued; it is set to null
			// on removal so later updates skip it.
			KeyedBinaryHeap.HeapNode[] queueEntries = new KeyedBinaryHeap.HeapNode[channel.SegmentCount()];
			KeyedBinaryHeap priorityQueue = CreateQueue(neighborDist, queueEntries);
			while (!priorityQueue.IsEmpty)
			{
				KeyedBinaryHeap.HeapNode entry = priorityQueue.GetMin();
				priorityQueue.Remove(entry);
				int curIdx = LangSupport.ConvertToInt32((IConvertible) entry.Key);
				queueEntries[curIdx] = null;
				// no more entry in queue

				double optimalPos = ComputeOptimalPosition(curIdx, finalVals, maxVals, neighborDist);
				SegmentInfo segmentInfo = channel.GetSegment(curIdx);
				double finalPos = ComputeFinalPosition(curIdx, optimalPos, finalVals, maxVals, phase4Result);
				// the final pos may have be different from the optimal position, because
				// of rounding errors and ports with smaller range
				Interval range2 = segmentInfo.LocationRange;
				if (range2.Min > finalPos + Epsilon || range2.Max + Epsilon < finalPos)
				{
					finalPos = range2.Center; //fix this location, since it suffered an error due to graph sparseness
				}
				// Set the new coordinates in the channel line.
				channel.SetCurrentLocation(segmentInfo, finalPos);
				// The placed segment is pinned: both bounds equal finalPos and its slack becomes
				// 0.
				finalVals[curIdx] = maxVals[curIdx] = finalPos;
				neighborDist[curIdx] = 0;
				var templateMaxVals = new double[channel.SegmentCount()];
				for (int i = 0; i < channel.SegmentCount(); i++)
				{
					templateMaxVals[i] = maxVals[i];
				}
				if (curIdx > 0)
				{
					// The copy already holds finalPos at curIdx, so propagation below is capped by
					// the new location; only decreases are copied back, so a bound never widens.
					PropagateUpperBounds(templateMaxVals, curIdx - 1, phase4Result);
					// Move left neighbors down to avoid overlaps with the moved line
					// and then readjust them. Use templateMaxVals to avoid affecting maxVal values in the original
					// setting
					for (int i = 0; i < curIdx; i++)
					{
						if (templateMaxVals[i] < maxVals[i])
						{
							maxVals[i] = templateMaxVals[i];
							neighborDist[i] = maxVals[i] - finalVals[i];
							// update the queue
							if (queueEntries[i] != null)
							{
								// The comparer reads neighborDist live, so Update reorders the
								// entry for its new slack.
								priorityQueue.Update(queueEntries[i], i);
							}
						}
					}
				}
				var templateFinalVals = new double[channel.SegmentCount()];
				for (int i = 0; i < channel.SegmentCount(); i++)
				{
					templateFinalVals[i] = finalVals[i];
				}
				if (curIdx < (channel.SegmentCount() - 1))
				{
					// Mirror of the step below: propagation from curIdx + 1 starts at the new
					// location, and only increases of lower bounds are kept.
					PropagateLowerBounds(templateFinalVals, curIdx + 1, phase4Result);
					// Move right neighbors up to avoid overlaps with the moved line
					// and then readjust them.
					for (int i = curIdx + 1; i < channel.SegmentCount(); i++)
					{
						if (templateFinalVals[i] > finalVals[i])
						{
							finalVals[i] = templateFinalVals[i];
							neighborDist[i] = maxVals[i] - finalVals[i];
							if (queueEntries[i] != null)
							{
								priorityQueue.Update(queueEntries[i], i);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Must run before any edge-distance pass or limit helper, which index this array by
		/// position.
		/// </summary>
		private void InitializeMinimumDistances()
		{
			minimumDistances = new double[channel.SegmentCount()];
			for (int i = 0; i < channel.SegmentCount(); i++)
			{
				minimumDistances[i] = channel.GetSegment(i).GetMinimalEdgeToEdgeDistance();
			}
		}

		/// <summary>
		/// Fixed segments and those at a strong port constraint are both treated as immovable when
		/// placing and snapping.
		/// </summary>
		private static bool IsFixedLocation(SegmentInfo segmentInfo)
		{
			return (segmentInfo.Fixed || segmentInfo.AtStrongPortConstraint);
		}


		/// <summary>
		/// Copies the per-position locations of the layout, which ApplyPositions uses as lower
		/// bounds.
		/// </summary>
		private double[] GetLowerBounds(CandidateLayout layout)
		{
			double[] results = new double[channel.SegmentCount()];
			for (int i = 0; i < channel.SegmentCount(); i++)
			{
				results[i] = layout.Placements[i].Location;
			}
			return results;
		}

		/// <summary>
		/// Starts from a zeroed array and propagates from the top position down, so every entry is
		/// written before it is read.
		/// </summary>
		private double[] GetUpperBounds(CandidateLayout layout)
		{
			double[] results = new double[channel.SegmentCount()];
			PropagateUpperBounds(results, results.Length - 1, layout);
			return results;
		}

		/// <summary>
		/// Walks from start down to 0. A fixed position takes its range max. Otherwise it takes the
		/// bound of the position above, lowered by grid-bound upper neighbors and capped by its
		/// range max, and is snapped onto the grid when the placement was snapped. Example: bound
		/// above 30 and range max 25 give 25. The snap flag is set only in the grid pass, so grid
		/// is not null there.
		/// </summary>
		private void PropagateUpperBounds(double[] bounds, int start, CandidateLayout layout)
		{
			// Position segments at their maximum extent position.
			for (int i = start; i >= 0; i--)
			{
				SegmentPlacement channelCalc = layout.Placements[i];
				if (channelCalc.IsFixed()) // fixed
				{
					bounds[i] = channel.GetSegment(i).LocationRange.Max;
				}
				else
				{
					double max_allowed = double.MaxValue;
					// The topmost position has nothing above it, so only its range caps it.
					if (i < channel.SegmentCount() - 1)
					{
						max_allowed = bounds[i + 1];
						max_allowed = GetUpperLimit(i, max_allowed, bounds, layout);
					}
					// Keep within bounds
					max_allowed = Math.Min(max_allowed, channel.GetSegment(i).LocationRange.Max);
					if (channelCalc.IsGridSnapped()) // grid locked
					{
						max_allowed = grid.SnapToGrid(
						                              max_allowed,
						                              new Interval(double.MinValue, max_allowed),
						                              vertical);
					}
					bounds[i] = max_allowed;
				}
			}
		}

		/// <summary>
		/// Mirror of PropagateUpperBounds walking upward: a fixed position takes its range min, and
		/// others take the bound below, raised by grid-bound neighbors, at least their range min,
		/// then snapped.
		/// </summary>
		private void PropagateLowerBounds(double[] bounds, int start, CandidateLayout layout)
		{
			// Position segments at their minimum extent position.
			for (int i = start; i < channel.SegmentCount(); i++)
			{
				SegmentPlacement channelCalc = layout.Placements[i];
				if (channelCalc.IsFixed()) // fixed
				{
					bounds[i] = channel.GetSegment(i).LocationRange.Min;
				}
				else
				{
					// Max previous value
					double prevValue = double.MinValue;
					if (i > 0)
					{
						prevValue = bounds[i - 1];
						prevValue = GetLowerLimit(i, prevValue, bounds, layout);
					}
					prevValue = Math.Max(prevValue, channel.GetSegment(i).LocationRange.Min);
					// apply grid constraints
					if (channelCalc.IsGridSnapped()) // grid locked
					{
						prevValue = grid.SnapToGrid(
						                            prevValue,
						                            new Interval(prevValue, double.MaxValue),
						                            vertical);
					}
					bounds[i] = prevValue;
				}
			}
		}

		/// <summary>
		/// Applies only when this placement is grid bound, i.e. it met edge distances. It raises
		/// value to each lower neighbor's bound plus the larger of the two spacings. Example:
		/// neighbor bound 10 with spacings 3 and 5 gives at least 15.
		/// </summary>
		private double GetLowerLimit(int index, double value, double[] bounds, CandidateLayout layout)
		{
			if (!layout.Placements[index].IsGridBound())
			{
				return value;
			}
			double midechannel = minimumDistances[index];
			IToggleable ownEdgeIndices = CollectionExtensions.AsIterator<object>(identityResolver.GetLowerNeighbors(index));
			while (ownEdgeIndices.IsEnabled())
			{
				int i = LangSupport.ConvertToInt32((IConvertible) ownEdgeIndices.GetValue());
				double tPrev = bounds[i] + Math.Max(midechannel, minimumDistances[i]);
				value = Math.Max(value, tPrev);
			}
			return value;
		}

		/// <summary>
		/// Unlike GetLowerLimit, it tests each upper neighbor's grid-bound flag, not its own, and
		/// lowers value to that neighbor's bound minus the larger spacing.
		/// </summary>
		private double GetUpperLimit(int index, double value, double[] bounds, CandidateLayout layout)
		{
			double midechannel = minimumDistances[index];
			IToggleable ownEdgeIndices = CollectionExtensions.AsIterator<object>(identityResolver.GetUpperNeighbors(index));
			while (ownEdgeIndices.IsEnabled())
			{
				int i = LangSupport.ConvertToInt32((IConvertible) ownEdgeIndices.GetValue());
				if (layout.Placements[i].IsGridBound())
				{
					double tPrev = bounds[i] - Math.Max(midechannel, minimumDistances[i]);
					value = Math.Min(value, tPrev);
				}
			}
			return value;
		}

		/// <summary>
		/// Adds every position as a key with its SegmentInfo; the comparer orders by the live
		/// distances array, so the least slack comes out first.
		/// </summary>
		private KeyedBinaryHeap CreateQueue(double[] distances, KeyedBinaryHeap.HeapNode[] entries)
		{
			KeyedBinaryHeap queue = new KeyedBinaryHeap(channel.SegmentCount(), new LocationComparer(distances)); // index
			for (int i = 0; i < channel.SegmentCount(); i++)
			{
				entries[i] = queue.Add(i, channel.GetSegment(i));
			}
			return queue;
		}

		/// <summary>
		/// Walks down from index to the nearest position with no slack, whose lower bound becomes
		/// limInferior, and likewise up for limSuperior. Reaching the channel end marks that side
		/// unbound. Within this window it counts conflict chains and places the segment
		/// proportionally. Example with enabled, lower side unbound and upper bound: chain counts 2
		/// at the top and 1 here give crossings 2.5 and posCrossing 1.5. With limits 0 and 30 the
		/// step is 12 and the result 18.
		/// </summary>
		private double ComputeOptimalPosition(int index, double[] lowerBounds, double[] upperBounds, double[] distances)
		{
			// Initialize limit values
			double limInferior = lowerBounds[index];
			int left_neighbor = index;
			int i;
			for (i = index - 1; i >= 0; i--)
			{
				limInferior = lowerBounds[i];
				left_neighbor = i;
				if (distances[i] <= Epsilon)
				{
					// at this point there's no stretch in the channel, and we can proceed
					break;
				}
			}
			bool lowerUnbound = i == -1;
			double limSuperior = upperBounds[index];
			int right_neighbor = index;
			for (i = index + 1; i < channel.SegmentCount(); i++)
			{
				limSuperior = upperBounds[i];
				right_neighbor = i;
				if (distances[i] <= Epsilon)
				{
					// if there's no stretch, we can stop
					break;
				}
			}
			bool upperUnbound = i == channel.SegmentCount();
			int[] nodeSet = new int[channel.SegmentCount()];
			// nodeSet[i] is the longest chain of conflict edges ending at i inside the window,
			// carried forward so it never decreases. Sources always lie below i, so their values
			// are already final.
			for (i = left_neighbor; i <= right_neighbor; i++)
			{
				IEdgeCursor edgeEnumerator = nodes[i].GetInEdgeCursor(null);
				while (edgeEnumerator.Ok)
				{
					int neighborIndex = indexMap.GetInt(((Edge) edgeEnumerator.Current).Source);
					if (neighborIndex >= left_neighbor)
					{
						nodeSet[i] = Math.Max(nodeSet[i], nodeSet[neighborIndex] + 1);
					}
					edgeEnumerator.Next();
				}
				if (i > 0)
				{
					nodeSet[i] = Math.Max(nodeSet[i], nodeSet[i - 1]);
				}
			}

			int maxStPar = nodeSet[right_neighbor];
			int posLine = nodeSet[index];
			double crossings = maxStPar;
			double posCrossing = posLine;
			if (enabled)
			{
				// hack: correct edge counts at borders to affect as if an
				// imaginary line was at the border.
				crossings += lowerUnbound ? 0.5 : 0;
				crossings += upperUnbound ? 0.5 : 0;
				posCrossing += lowerUnbound ? 0.5 : 0;
			}
			double optimalPos;
			// With no conflict chains in the window, the midpoint of the limits is used.
			if (crossings == 0)
			{
				optimalPos = limInferior + (limSuperior - limInferior) / 2;
			}
			else
			{
				double increase = (limSuperior - limInferior) / crossings;
				optimalPos = limInferior + increase * posCrossing;
			}
			return optimalPos;
		}

		/// <summary>
		/// A snapped segment is snapped within its bounds. Otherwise the position is clamped to the
		/// bounds, then to the neighbor-spacing limits if they still form a non-empty range. A
		/// non-fixed segment is then aligned to a fitting grid position in that range when one
		/// exists.
		/// </summary>
		private double ComputeFinalPosition(int index, double position, double[] lowerBounds, double[] upperBounds, CandidateLayout layout)
		{
			SegmentPlacement lineInfo = layout.Placements[index];
			Interval range = new Interval(lowerBounds[index], upperBounds[index]);
			if (lineInfo.IsGridSnapped())
			{
				return grid.SnapToGrid(position, range, vertical);
			}
			// limit the initial position to the range of the segment
			double finalPos = range.GetClosest(position);

			// if there's some minimal space to grow we need to compute some corrections
			double lowerLimit = GetLowerLimit(index, lowerBounds[index], lowerBounds, layout);
			double upperLimit = GetUpperLimit(index, upperBounds[index], upperBounds, layout);
			// If the limits cross, the bounds range is kept.
			if (upperLimit >= lowerLimit)
			{
				range = new Interval(lowerLimit, upperLimit);
				finalPos = range.GetClosest(finalPos);
			}
			// try to align the value to a nice grid position if possible
			if (grid != null && !lineInfo.IsFixed())
			{
				int gridPos = grid.FindFittingIndex(range, vertical, 2);
				// check that this grid position does not violate constraints
				if (gridPos >= 0)
				{
					// It's faster to recalculate than to check that it's valid
					return grid.SnapToGridWithin(finalPos, range, vertical, gridPos);
				}
			}
			return finalPos;
		}

		/// <summary>
		/// A segment with an edge uses that edge's minimum edge-to-edge distance; otherwise its
		/// group decides.
		/// </summary>
		private static double GetMinimumDistance(SegmentInfo segmentInfo, PathSearchConfiguration configuration)
		{
			var edgeRouter = configuration.EdgeRouter;
			if (segmentInfo.Edge == null)
			{
				return GetGroupMinimumDistance(segmentInfo.SegmentGroup, configuration);
			}
			return edgeRouter.GetEdgeLayoutDescriptor(segmentInfo.Edge).MinimumEdgeToEdgeDistance;
		}

		/// <summary>
		/// Depth-first over nested groups with an explicit stack, returning the largest minimum
		/// distance of any edge-bearing segment found. It gives 0 for a null group or when no
		/// segment has an edge; a segment pointing back to the group being scanned is skipped.
		/// </summary>
		private static double GetGroupMinimumDistance(SegmentGroup segmentGroup, PathSearchConfiguration configuration)
		{
			if (segmentGroup == null)
			{
				return 0.0;
			}

			double num = 0.0;
			var edgeRouter = configuration.EdgeRouter;
			var list = new ObjectArrayList();
			list.Add(segmentGroup);
			while (!list.IsEmpty())
			{
				var segmentGroup2 = (SegmentGroup) list.RemoveAt(list.Count - 1);
				IToggleable enumerator = CollectionExtensions.AsIterator<object>(segmentGroup2.SegmentInfos);
				while (enumerator.IsEnabled())
				{
					var segmentInfo = (SegmentInfo) enumerator.GetValue();
					// nested segment group?
					if (segmentInfo.Edge != null)
					{
						num = Math.Max(num, edgeRouter.GetEdgeLayoutDescriptor(segmentInfo.Edge).MinimumEdgeToEdgeDistance);
					}
					else if (segmentInfo.SegmentGroup != null && segmentInfo.SegmentGroup != segmentGroup2)
					{
						list.Add(segmentInfo.SegmentGroup);
					}
				}
			}
			return num;
		}

		/// <summary>
		/// Two sweeps over current locations. First, from the top down, each Max-aligned segment is
		/// raised toward its range max, capped below every higher segment whose extension touches
		/// its own. Then, from the bottom up, each Min-aligned segment is lowered toward its range
		/// min, kept above lower segments within spacing. The top-down and bottom-up orders mean
		/// the neighbors read have already been moved.
		/// </summary>
		public static void CompactChannel(Channel channel, PathSearchConfiguration configuration)
		{
			bool vertical = channel.Vertical;
			Grid grid = configuration.EdgeRouter.Grid;
			int segmentCount = channel.SegmentCount();
			for (int i = segmentCount - 1; i >= 0; i--)
			{
				SegmentInfo segmentInfo = channel.GetSegment(i);
				if (segmentInfo.PreferredAlignment == Alignment.Max)
				{
					double max = segmentInfo.LocationRange.Max;
					double num = GetMinimumDistance(segmentInfo, configuration);
					for (int j = i + 1; j < segmentCount; j++)
					{
						SegmentInfo segmentInfo2 = channel.GetSegment(j);
						double num2 = GetMinimumDistance(segmentInfo2, configuration);
						double num3 = Math.Max(num, num2);
						if (segmentInfo.MaxExtension.DistanceTo(segmentInfo2.MaxExtension) == 0.0)
						{
							// Example: a touching segment at 40 with spacings 3 and 5 caps the
							// target at 35.
							max = Math.Min(max, channel.GetCurrentLocation(segmentInfo2) - num3);
						}
					}
					double currentLocation = channel.GetCurrentLocation(segmentInfo);
					// A non-fixed segment under a grid snaps within the span from its current
					// location to the target when that span fits the grid spacing, and otherwise
					// stays put.
					double num4 = (grid == null || IsFixedLocation(segmentInfo))
					                  ? max
					                  : (grid.CanFitSpacing(new Interval(currentLocation, max), vertical)
					                         ? grid.SnapToGrid(max, new Interval(currentLocation, max), vertical)
					                         : currentLocation);
					// Only upward moves are applied, so a cap below the current location leaves
					// the segment unchanged.
					if (num4 > currentLocation)
					{
						channel.SetCurrentLocation(segmentInfo, num4);
					}
				}
			}
			for (int k = 0; k < segmentCount; k++)
			{
				SegmentInfo segmentInfo3 = channel.GetSegment(k);
				if (segmentInfo3.PreferredAlignment == Alignment.Min)
				{
					double min2 = segmentInfo3.LocationRange.Min;
					double num5 = GetMinimumDistance(segmentInfo3, configuration);
					for (int l = k - 1; l >= 0; l--)
					{
						SegmentInfo segmentInfo4 = channel.GetSegment(l);
						double num6 = GetMinimumDistance(segmentInfo4, configuration);
						double num7 = Math.Max(num5, num6);
						// Unlike the first sweep, which needs touching extensions, lower segments
						// count here when their extensions are closer than the larger spacing.
						if (segmentInfo3.MaxExtension.DistanceTo(segmentInfo4.MaxExtension) < num7)
						{
							min2 = Math.Max(min2, channel.GetCurrentLocation(segmentInfo4) + num7);
						}
					}
					double currentLocation2 = channel.GetCurrentLocation(segmentInfo3);
					double num8 = (grid == null || IsFixedLocation(segmentInfo3))
					                  ? min2
					                  : (grid.CanFitSpacing(new Interval(currentLocation2, min2), vertical)
					                         ? grid.SnapToGrid(min2, new Interval(currentLocation2, min2), vertical)
					                         : currentLocation2);
					// Only downward moves are applied.
					if (num8 < currentLocation2)
					{
						channel.SetCurrentLocation(segmentInfo3, num8);
					}
				}
			}
		}
}
