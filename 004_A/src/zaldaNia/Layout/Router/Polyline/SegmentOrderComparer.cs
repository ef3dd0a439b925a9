/*
 * Orders the segments that share routing channels, so that sorting with this comparer decides
 * which segment lies before which inside a channel. The constructor walks each channel for which
 * IsOnlyContainingSegmentsOfFixedEdges is false and scores every pair of its segments from their
 * extensions, end turns, centers and preferred alignments. Depending on how the two edges pass
 * through the channel, a pair's score is fixed in a map keyed by segment pairs, with the channel
 * list reordered to match, or added as a weighted constraint to one shared order graph holding a
 * forward and a backward node per edge, or both. After all channels, that graph is made acyclic
 * and numbered topologically once, and the numbers become per-edge positions. Compare first looks
 * for a fixed order for the pair and otherwise subtracts the stored positions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Router.Polyline;
namespace zaldaNia.Layout.Router.Polyline
{
	/// <summary>
	/// All work happens in the constructor, so Compare only reads fixedOrders and the two position
	/// arrays.
	/// </summary>
	internal class SegmentOrderComparer : IComparer<object>
	{
		private readonly YList channels;

		private readonly PathSearchResult pathSearchResult;

		/// <summary>
		/// Maps an ordered SegmentPairKey of common segment infos to the order FixOrder chose; a
		/// negative value means the key's First sorts before its Second.
		/// </summary>
		private readonly IDictionary<object, object> fixedOrders;

		private readonly PathSearchConfiguration configuration;

		/// <summary>
		/// Indexed by edge index and filled by StorePositions from the first half of the order
		/// graph's numbering; read for segments moving Right or Up.
		/// </summary>
		private int[] forwardPositions;

		/// <summary>
		/// Same as forwardPositions, but taken from the second half and read for segments moving
		/// the other way.
		/// </summary>
		private int[] backwardPositions;

		public SegmentOrderComparer(YList channels, PathSearchResult pathSearchResult, PathSearchConfiguration configuration)
		{
			this.channels = channels;
			this.pathSearchResult = pathSearchResult;
			this.configuration = configuration;
			fixedOrders = new HashMap();
			// Must come last because it reads channels, pathSearchResult and configuration and
			// fills fixedOrders.
			ComputeOrder();
		}

		public virtual int Compare(object edge1, object edge2)
		{
			SegmentInfo first = (SegmentInfo)edge1;
			SegmentInfo second = (SegmentInfo)edge2;
			// Grouped segments are compared through their group's common info, matching the keys
			// FixOrder stores.
			SegmentInfo firstCommon = ((first.SegmentGroup != null) ? first.SegmentGroup.CommonSegmentInfo : first);
			SegmentInfo secondCommon = ((second.SegmentGroup != null) ? second.SegmentGroup.CommonSegmentInfo : second);
			SegmentPairKey key = new SegmentPairKey(this, firstCommon, secondCommon);
			if (fixedOrders.ContainsKey(key))
			{
				return LangSupport.ConvertToInt32((IConvertible)fixedOrders[key]);
			}
			// Each pair is stored only in the orientation FixOrder saw, so a hit on the reversed
			// key is negated.
			SegmentPairKey reversedKey = new SegmentPairKey(this, secondCommon, firstCommon);
			if (fixedOrders.ContainsKey(reversedKey))
			{
				return -LangSupport.ConvertToInt32((IConvertible)fixedOrders[reversedKey]);
			}
			// Horizontal segments count as forward when moving Right, vertical ones when moving
			// Up; this selects the position array.
			bool firstForward = ((!first.Vertical) ? (Direction.Right == first.Direction) : (Direction.Up == first.Direction));
			bool secondForward = ((!second.Vertical) ? (Direction.Right == second.Direction) : (Direction.Up == second.Direction));
			int firstPosition = (firstForward ? forwardPositions[first.Edge.Index] : backwardPositions[first.Edge.Index]);
			int secondPosition = (secondForward ? forwardPositions[second.Edge.Index] : backwardPositions[second.Edge.Index]);
			// Positions are negated topological numbers, so an edge numbered earlier in the order
			// graph has the larger value and sorts after.
			return firstPosition - secondPosition;
		}

		private void ComputeOrder()
		{
			// One graph spans all channels, so constraints from different channels are numbered
			// together.
			EdgeOrderGraph orderGraph = new EdgeOrderGraph(this, configuration.Graph);
			for (ListCell cell = channels.FirstCell; cell != null; cell = cell.Succ())
			{
				Channel channel = (Channel)cell.Info;
				if (!channel.IsOnlyContainingSegmentsOfFixedEdges())
				{
					ProcessChannel(channel, orderGraph);
				}
			}
			// Numbering runs once, after every channel has added its constraints.
			StorePositions(orderGraph);
		}

		/// <summary>
		/// Scores every pair of segments in the channel, skipping pairs from the same group. A
		/// positive order means segment should sort after other; each nonzero order is fixed, added
		/// to the order graph, or both, according to the two edges' ChannelEdgeState.
		/// </summary>
		private void ProcessChannel(Channel channel, EdgeOrderGraph orderGraph)
		{
			ObjectArrayList segments = channel.GetSegments();
			SegmentWeights[] weights = new SegmentWeights[segments.Count];
			// States are shared per edge, so segments of one edge hold the same object, which the
			// Equals test below detects by reference.
			ChannelEdgeState[] states = GetEdgeStates(channel);
			for (int i = 0; i < segments.Count; i++)
			{
				weights[i] = CreateSegmentWeights((SegmentInfo)segments[i]);
			}
			ObjectArrayList fixedPairs = new ObjectArrayList();
			for (int j = 0; j < segments.Count; j++)
			{
				SegmentInfo segment = (SegmentInfo)segments[j];
				SegmentWeights segmentWeights = weights[j];
				Edge edge = segment.Edge;
				Interval range = segment.LocationRange;
				ChannelEdgeState state = states[j];
				for (int k = j + 1; k < segments.Count; k++)
				{
					int order = 0;
					SegmentInfo other = (SegmentInfo)segments[k];
					if (segment.SegmentGroup != null && segment.SegmentGroup == other.SegmentGroup)
					{
						continue;
					}
					SegmentWeights otherWeights = weights[k];
					Edge otherEdge = other.Edge;
					Interval otherRange = other.LocationRange;
					ChannelEdgeState otherState = states[k];
					bool isStrict = false;
					// True when the location ranges overlap by more than a point; [0,4] and [3,6]
					// overlap, [0,3] and [3,6] do not.
					if (!(range.Max <= otherRange.Min) && range.Min < otherRange.Max)
					{
						// An end's turn weight counts only if that end's extension lies within 1
						// of the other segment's max extension; it is strict when it also fits
						// inside the other's widened min extension.
						Interval minExtension = GetLowerExtension(segment);
						Interval maxExtension = GetUpperExtension(segment);
						Interval otherMinExtension = GetLowerExtension(other);
						Interval otherMaxExtension = GetUpperExtension(other);
						int strictOrder = 0;
						int looseOrder = 0;
						if (IsNearMaxExtension(minExtension, other))
						{
							if (IsWithinMinExtension(minExtension, other))
							{
								// Weights of segment add and weights of other subtract, so
								// swapping the pair flips the sign.
								strictOrder += segmentWeights.GetBackwardWeight();
							}
							else
							{
								looseOrder += segmentWeights.GetBackwardWeight();
							}
						}
						if (IsNearMaxExtension(maxExtension, other))
						{
							if (IsWithinMinExtension(maxExtension, other))
							{
								strictOrder += segmentWeights.GetForwardWeight();
							}
							else
							{
								looseOrder += segmentWeights.GetForwardWeight();
							}
						}
						if (IsNearMaxExtension(otherMinExtension, segment))
						{
							if (IsWithinMinExtension(otherMinExtension, segment))
							{
								strictOrder -= otherWeights.GetBackwardWeight();
							}
							else
							{
								looseOrder -= otherWeights.GetBackwardWeight();
							}
						}
						if (IsNearMaxExtension(otherMaxExtension, segment))
						{
							if (IsWithinMinExtension(otherMaxExtension, segment))
							{
								strictOrder -= otherWeights.GetForwardWeight();
							}
							else
							{
								looseOrder -= otherWeights.GetForwardWeight();
							}
						}
						// Strict evidence beats loose; only when both sum to 0 do centers, then
						// preferred alignments, decide.
						if (strictOrder != 0)
						{
							order += strictOrder;
							isStrict = true;
						}
						else if (looseOrder != 0)
						{
							order += looseOrder;
						}
						else
						{
							int centerOrder = CompareCenters(range, otherRange);
							if (centerOrder != 0)
							{
								order += centerOrder;
							}
							else
							{
								// Equal alignments leave 0 here, and the pair is then skipped.
								order += (sbyte)segment.PreferredAlignment - (sbyte)other.PreferredAlignment;
							}
						}
					}
					else
					{
						// Disjoint ranges: the lower range gets -5 and the higher +5, both strict;
						// [0,2] against [3,5] gives -5.
						bool startsBefore = range.Min < otherRange.Max;
						bool startsAfter = otherRange.Min < range.Max;
						if (startsBefore)
						{
							order = -5;
							isStrict = true;
						}
						else if (startsAfter)
						{
							order = 5;
							isStrict = true;
						}
						else
						{
							order = 0;
						}
					}
					if (order == 0)
					{
						continue;
					}
					// Unset on both sides means each edge has a single segment in this channel:
					// the order goes to the graph, and strict orders are also fixed.
					if (state.state == ChannelEdgeState.Unset && otherState.state == ChannelEdgeState.Unset)
					{
						if (isStrict)
						{
							FixOrder(segment, other, order, fixedPairs);
						}
						orderGraph.AddOrderConstraint(segment, other, order);
						continue;
					}
					// The same state object means both segments belong to one edge; their order is
					// always fixed, and it is inverted when the edge runs both ways here and the
					// order is not strict.
					if (state.Equals(otherState))
					{
						if (state.state == ChannelEdgeState.SameDirection)
						{
							FixOrder(segment, other, order, fixedPairs);
							continue;
						}
						if (isStrict)
						{
							FixOrder(segment, other, order, fixedPairs);
							continue;
						}
						order = -order;
						FixOrder(segment, other, order, fixedPairs);
						continue;
					}
					// Two different edges that each run both ways here: constrain when their
					// representatives point the same way, otherwise fix.
					if (state.state == ChannelEdgeState.OppositeDirection && otherState.state == ChannelEdgeState.OppositeDirection)
					{
						if (state.Representative.Direction == otherState.Representative.Direction)
						{
							orderGraph.AddOrderConstraint(segment, other, order);
						}
						else
						{
							FixOrder(segment, other, order, fixedPairs);
						}
						continue;
					}
					// Exactly one of the two edges runs both ways in this channel.
					if (state.state == ChannelEdgeState.OppositeDirection || otherState.state == ChannelEdgeState.OppositeDirection)
					{
						if (state.state == ChannelEdgeState.SameDirection || otherState.state == ChannelEdgeState.SameDirection)
						{
							FixOrder(segment, other, order, fixedPairs);
							// Besides the fixed pair, the segments after each edge's
							// representative are constrained, with the sign taken from the two-way
							// edge's representative: -|order| for Right or Down, +|order|
							// otherwise.
							SegmentInfo nextSegment = pathSearchResult.GetEdgeInfo(edge).GetNextSegment(state.Representative);
							SegmentInfo otherNextSegment = pathSearchResult.GetEdgeInfo(otherEdge).GetNextSegment(otherState.Representative);
							if (state.state == ChannelEdgeState.OppositeDirection)
							{
								Direction direction = state.Representative.Direction;
								int nextOrder = ((Direction.Right == direction || Direction.Down == direction) ? (-Math.Abs(order)) : Math.Abs(order));
								orderGraph.AddOrderConstraint(nextSegment, otherNextSegment, nextOrder);
							}
							else
							{
								Direction otherDirection = otherState.Representative.Direction;
								int otherNextOrder = ((Direction.Right == otherDirection || Direction.Down == otherDirection) ? (-Math.Abs(order)) : Math.Abs(order));
								orderGraph.AddOrderConstraint(otherNextSegment, nextSegment, otherNextOrder);
							}
						}
						else
						{
							// The other edge is Unset, so only the fixed order is kept.
							FixOrder(segment, other, order, fixedPairs);
						}
					}
					else
					{
						// Remaining mixes of Unset and SameDirection on different edges behave
						// like the both-Unset case.
						if (isStrict)
						{
							FixOrder(segment, other, order, fixedPairs);
						}
						orderGraph.AddOrderConstraint(segment, other, order);
					}
				}
			}
			// The list is rewritten only when some order was fixed.
			if (fixedPairs.Count > 0)
			{
				ReorderSegments(segments, fixedPairs);
			}
		}

		/// <summary>
		/// True when interval lies strictly inside segment's min extension widened by 1 plus a
		/// tolerance on each side; for [10,20] the bounds are 8.999999 and 21.000001, so [9.5,20.5]
		/// passes and [8,12] fails. A missing min extension never matches.
		/// </summary>
		private bool IsWithinMinExtension(Interval interval, SegmentInfo segment)
		{
			if (segment.MinExtension == null)
			{
				return false;
			}
			double lower = segment.MinExtension.Min - 1.0 - 1E-06;
			double upper = segment.MinExtension.Max + 1.0 + 1E-06;
			if (lower < interval.Min)
			{
				return interval.Max < upper;
			}
			return false;
		}

		/// <summary>
		/// A distance of up to 1 counts as near.
		/// </summary>
		private bool IsNearMaxExtension(Interval interval, SegmentInfo segment)
		{
			return interval.DistanceTo(segment.MaxExtension) <= 1.0;
		}

		/// <summary>
		/// Stores order under the common infos' key, replacing any earlier value, and appends the
		/// pair oriented so its First sorts before its Second: a negative order keeps (first,
		/// second), otherwise the two swap. Pairs sharing one common info are ignored.
		/// </summary>
		private void FixOrder(SegmentInfo first, SegmentInfo second, int order, ObjectArrayList fixedPairs)
		{
			SegmentInfo commonSegmentInfo = ((first.SegmentGroup != null) ? first.SegmentGroup.CommonSegmentInfo : first);
			SegmentInfo commonSegmentInfo2 = ((second.SegmentGroup != null) ? second.SegmentGroup.CommonSegmentInfo : second);
			if (commonSegmentInfo != commonSegmentInfo2)
			{
				fixedOrders[new SegmentPairKey(this, commonSegmentInfo, commonSegmentInfo2)] = order;
				fixedPairs.Add((order >= 0) ? new SegmentPairKey(this, commonSegmentInfo2, commonSegmentInfo) : new SegmentPairKey(this, commonSegmentInfo, commonSegmentInfo2));
			}
		}

		/// <summary>
		/// Builds a graph with one node per segment named in fixedPairs and an edge from each
		/// pair's First to its Second, numbers it and sorts those segments by number. Grouped
		/// segments are then expanded into all of their group's segments, and every other segment
		/// goes back to its old index.
		/// </summary>
		private void ReorderSegments(ObjectArrayList segments, ObjectArrayList fixedPairs)
		{
			Graph graph = new Graph();
			IEdgeMap edgeWeights = graph.CreateEdgeMap();
			ObjectArrayList nodes = new ObjectArrayList();
			ObjectArrayList orderedSegments = new ObjectArrayList();
			IObjectSet handledSegments = new HashSet(segments.Count);
			INodeMap segmentOfNode = graph.CreateNodeMap();
			IDictionary<object, object> nodeOfSegment = new HashMap();
			for (int i = 0; i < fixedPairs.Count; i++)
			{
				SegmentPairKey pair = (SegmentPairKey)fixedPairs[i];
				SegmentInfo first = pair.First;
				if (CollectionExtensions.TryAdd<object>(handledSegments, first))
				{
					Node firstNode = graph.CreateNode();
					nodes.Add(firstNode);
					nodeOfSegment[first] = firstNode;
					segmentOfNode.Set(firstNode, first);
					orderedSegments.Add(first);
				}
				SegmentInfo second = pair.Second;
				if (CollectionExtensions.TryAdd<object>(handledSegments, second))
				{
					Node secondNode = graph.CreateNode();
					nodes.Add(secondNode);
					nodeOfSegment[second] = secondNode;
					segmentOfNode.Set(secondNode, second);
					orderedSegments.Add(second);
				}
				Node sourceNode = (Node)nodeOfSegment[first];
				Node targetNode = (Node)nodeOfSegment[second];
				Edge edge = graph.CreateEdge(sourceNode, targetNode);
				edgeWeights.SetInt(edge, 1);
			}
			// Nodes were created in list order, so positions[j] belongs to nodes[j].
			int[] positions = ComputeTopologicalNumbers(graph, nodes, edgeWeights);
			IDictionary<object, object> ranks = new HashMap();
			for (int j = 0; j < nodes.Count; j++)
			{
				Node node = (Node)nodes[j];
				ranks[segmentOfNode.Get(node)] = positions[j];
			}
			// RankComparer sorts by descending rank, and since ranks are negated numbers this
			// follows the topological order.
			ListUtilities.SortWithComparer(orderedSegments, new RankComparer(ranks));
			ObjectArrayList result = new ObjectArrayList(orderedSegments.Count);
			for (int k = 0; k < orderedSegments.Count; k++)
			{
				SegmentInfo segment = (SegmentInfo)orderedSegments[k];
				if (segment.SegmentGroup != null)
				{
					IList<object> groupSegments = segment.SegmentGroup.SegmentInfos;
					CollectionExtensions.TryAddRange<object>(handledSegments, groupSegments);
					result.AddAll(groupSegments);
				}
				else
				{
					result.Add(segment);
				}
			}
			// If segments are [A,B,C,D] and the sorted fixed part is [C,A], B is inserted at index
			// 1 giving [C,B,A], then D at index 3 giving [C,B,A,D].
			for (int l = 0; l < segments.Count; l++)
			{
				SegmentInfo remaining = (SegmentInfo)segments[l];
				if (CollectionExtensions.TryAdd<object>(handledSegments, remaining))
				{
					result.Insert(l, remaining);
				}
			}
			// The list obtained from the channel is refilled in place with the new order.
			segments.Clear();
			segments.AddAll(result);
		}

		/// <summary>
		/// The first segment of an edge creates its state and later ones are absorbed into it, so
		/// the array holds one shared object per edge.
		/// </summary>
		private ChannelEdgeState[] GetEdgeStates(Channel channel)
		{
			ObjectArrayList segments = channel.GetSegments();
			ChannelEdgeState[] states = new ChannelEdgeState[segments.Count];
			IDictionary<object, object> stateOfEdge = new HashMap();
			int index = 0;
			IToggleable iterator = CollectionExtensions.AsIterator<object>(segments);
			while (iterator.IsEnabled())
			{
				SegmentInfo segment = (SegmentInfo)iterator.GetValue();
				Edge edge = segment.Edge;
				ChannelEdgeState state;
				if (stateOfEdge.ContainsKey(edge))
				{
					state = (ChannelEdgeState)stateOfEdge[edge];
					state.Absorb(segment);
				}
				else
				{
					state = new ChannelEdgeState(segment);
					stateOfEdge[edge] = state;
				}
				states[index] = state;
				index++;
			}
			return states;
		}

		/// <summary>
		/// End weights depend on the segments before and after this one on the same edge's path.
		/// </summary>
		private SegmentWeights CreateSegmentWeights(SegmentInfo segment)
		{
			EdgeInfo edgeInfo = pathSearchResult.GetEdgeInfo(segment.Edge);
			SegmentInfo previousSegment = edgeInfo.GetPreviousSegment(segment);
			SegmentInfo nextSegment = edgeInfo.GetNextSegment(segment);
			return new SegmentWeights(previousSegment, segment, nextSegment);
		}

		/// <summary>
		/// For horizontal segments this is the stretch of the max extension below the min
		/// extension; for vertical ones the bounds are taken the other way round. Without a min
		/// extension both this and GetUpperExtension return the whole max extension.
		/// </summary>
		private Interval GetLowerExtension(SegmentInfo segment)
		{
			if (segment.MinExtension != null)
			{
				if (!segment.Vertical)
				{
					return new Interval(segment.MaxExtension.Min, segment.MinExtension.Min);
				}
				return new Interval(segment.MinExtension.Max, segment.MaxExtension.Max);
			}
			return segment.MaxExtension;
		}

		private Interval GetUpperExtension(SegmentInfo segment)
		{
			if (segment.MinExtension != null)
			{
				if (!segment.Vertical)
				{
					return new Interval(segment.MinExtension.Max, segment.MaxExtension.Max);
				}
				return new Interval(segment.MaxExtension.Min, segment.MinExtension.Min);
			}
			return segment.MaxExtension;
		}

		/// <summary>
		/// Yields -1, 0 or 1 from the sign of the center difference.
		/// </summary>
		private int CompareCenters(Interval first, Interval second)
		{
			return LangSupport.TruncateToInt(Signum(first.Center - second.Center));
		}

		/// <summary>
		/// Zero input is returned unchanged, so -0.0 stays -0.0.
		/// </summary>
		private static double Signum(double value)
		{
			if (double.IsNaN(value))
			{
				return double.NaN;
			}
			if (value > 0.0)
			{
				return 1.0;
			}
			if (value < 0.0)
			{
				return -1.0;
			}
			return value;
		}

		/// <summary>
		/// positions has one entry per order graph node; the first configuration.Graph.E entries go
		/// to forwardPositions and the following ones to backwardPositions.
		/// </summary>
		private void StorePositions(EdgeOrderGraph orderGraph)
		{
			int[] positions = orderGraph.GetPositions();
			forwardPositions = new int[configuration.Graph.E];
			backwardPositions = new int[configuration.Graph.E];
			Array.Copy(positions, 0, forwardPositions, 0, forwardPositions.Length);
			Array.Copy(positions, forwardPositions.Length, backwardPositions, 0, backwardPositions.Length);
		}

		/// <summary>
		/// Makes the graph acyclic, then numbers nodes from the sources onward in the order a
		/// NodeIndexedQueue pops them and returns the negated numbers, indexed by node index. The
		/// node list must be in index order and split into halves whose entries i and i plus or
		/// minus half are mirrors, as in EdgeOrderGraph.
		/// </summary>
		internal int[] ComputeTopologicalNumbers(Graph graph, ObjectArrayList nodes, IEdgeMap weights)
		{
			AbortHandler abortHandler = AbortHandler.GetFromGraph(configuration.Graph);
			long remainingTime = configuration.RemainingTime;
			bool useFastCycleRemoval;
			// The cheaper removal is used when the abort check is true, when a graph over 1000
			// edges has under 10000 remaining time, or when one over 5000 edges has under 50000;
			// 6000 edges with 30000 left use it, 6000 with 60000 use reinsertion.
			if (!abortHandler.Check() && (graph.EdgeCount <= 1000 || remainingTime >= 10000))
			{
				useFastCycleRemoval = remainingTime < 50000 && graph.EdgeCount > 5000;
			}
			else
			{
				useFastCycleRemoval = true;
			}
			if (useFastCycleRemoval)
			{
				RemoveCyclesFromGraph(graph, weights);
			}
			else
			{
				BreakCyclesWithReinsertion(graph, weights);
			}
			// In-degrees are read after cycle removal, so removed edges no longer count.
			INodeStack queue = new NodeIndexedQueue(graph);
			int nextKey = 1;
			int[] remainingInDegree = new int[graph.N];
			int[] numbers = new int[graph.N];
			int half = graph.N / 2;
			for (int i = 0; i < nodes.Count; i++)
			{
				Node node = (Node)nodes[i];
				if (node.InDegree == 0)
				{
					// A source whose mirror is already numbered is keyed by the negated number,
					// otherwise by the next fresh key.
					int mirrorIndex = ((i >= half) ? (i - half) : (i + half));
					if (numbers[mirrorIndex] != 0)
					{
						numbers[i] = -numbers[mirrorIndex];
						queue.Assign(node, numbers[i]);
					}
					else
					{
						numbers[i] = nextKey;
						queue.Assign(node, nextKey++);
					}
				}
				else
				{
					remainingInDegree[i] = node.InDegree;
				}
			}
			int number = 1;
			while (!queue.IsReady())
			{
				Node current = queue.Pop();
				// The final number is the pop order, replacing any key stored earlier.
				numbers[current.Index] = number++;
				for (Edge edge = current.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
				{
					Node target = edge.Target;
					int inDegree = remainingInDegree[target.Index];
					remainingInDegree[target.Index]--;
					// inDegree is the count before the decrement, so 1 means the last incoming
					// edge was just used and the target is ready.
					if (inDegree == 1)
					{
						Node mirror = (Node)((target.Index < half) ? nodes[target.Index + half] : nodes[target.Index - half]);
						if (numbers[mirror.Index] != 0)
						{
							queue.Assign(target, -numbers[mirror.Index]);
						}
						else
						{
							numbers[target.Index] = nextKey;
							queue.Assign(target, nextKey++);
						}
					}
				}
			}
			// Negation gives nodes popped earlier the larger values.
			for (int j = 0; j < numbers.Length; j++)
			{
				numbers[j] = -numbers[j];
			}
			return numbers;
		}

		/// <summary>
		/// Does nothing on an acyclic graph; otherwise removes every edge that FindCycleEdges
		/// marks, with the int weights as costs, together with the edge between the mirrored nodes.
		/// </summary>
		internal static void RemoveCyclesFromGraph(Graph graph, IDataProvider weights)
		{
			if (GraphChecker.IsAcyclic(graph))
			{
				return;
			}
			IEdgeMap cycleEdges = graph.CreateEdgeMap();
			Cycles.FindCycleEdges(graph, cycleEdges, new IntProviderAdapter(weights));
			Node[] nodeArray = graph.GetNodeArray();
			int half = graph.N / 2;
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				// Contains skips edges already removed as the mirror of another edge.
				if (graph.Contains(edge) && cycleEdges.GetBool(edge))
				{
					graph.RemoveEdge(edge);
					int sourceIndex = edge.Source.Index;
					int targetIndex = edge.Target.Index;
					int mirrorSource = ((sourceIndex >= half) ? (sourceIndex - half) : (sourceIndex + half));
					int mirrorTarget = ((targetIndex >= half) ? (targetIndex - half) : (targetIndex + half));
					Edge mirrorEdge = nodeArray[mirrorSource].GetEdgeFrom(nodeArray[mirrorTarget]);
					if (mirrorEdge != null && graph.Contains(mirrorEdge))
					{
						graph.RemoveEdge(mirrorEdge);
					}
				}
				edgeCursor.Next();
			}
			graph.DisposeEdgeMap(cycleEdges);
		}

		/// <summary>
		/// Breaks cycles one at a time: the smallest remaining weight on a found cycle is
		/// subtracted from each cycle edge and its mirror, and edges reaching 0 are removed with
		/// their mirror. Removed pairs are then restored from heaviest original weight down and
		/// removed again if they close a cycle. A cycle weighted 3, 1, 2 becomes 2, 0, 1 and loses
		/// its middle edge.
		/// </summary>
		internal static void BreakCyclesWithReinsertion(Graph graph, IDataProvider weights)
		{
			if (GraphChecker.IsAcyclic(graph))
			{
				return;
			}
			// Works on a copy, so weights keeps the original values used for the sort below.
			IEdgeMap remainingWeights = Maps.CreateHashedEdgeMap();
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				remainingWeights.SetInt(edge, weights.GetInt(edge));
				edgeCursor.Next();
			}
			Node[] nodeArray = graph.GetNodeArray();
			int half = graph.N / 2;
			ObjectArrayList removedPairs = new ObjectArrayList();
			EdgeList cycle;
			while (!(cycle = Cycles.FindCycle(graph, directed: true)).IsEmpty())
			{
				if (cycle.Count == 1)
				{
					// A one-edge cycle is a self-loop and stops the run with an exception.
					throw new InvalidOperationException("Selfloop in Order Graph!");
				}
				int minWeight = int.MaxValue;
				IEdgeCursor weightCursor = cycle.Edges();
				while (weightCursor.Ok)
				{
					int weight = remainingWeights.GetInt(weightCursor.Edge);
					if (weight < minWeight)
					{
						minWeight = weight;
					}
					weightCursor.Next();
				}
				IEdgeCursor cycleCursor = cycle.Edges();
				while (cycleCursor.Ok)
				{
					Edge cycleEdge = cycleCursor.Edge;
					int sourceIndex = cycleEdge.Source.Index;
					int targetIndex = cycleEdge.Target.Index;
					int mirrorSource = ((sourceIndex >= half) ? (sourceIndex - half) : (sourceIndex + half));
					int mirrorTarget = ((targetIndex >= half) ? (targetIndex - half) : (targetIndex + half));
					Edge mirrorEdge = nodeArray[mirrorSource].GetEdgeFrom(nodeArray[mirrorTarget]);
					int newWeight = remainingWeights.GetInt(cycleEdge) - minWeight;
					remainingWeights.SetInt(cycleEdge, newWeight);
					remainingWeights.SetInt(mirrorEdge, newWeight);
					if (newWeight == 0)
					{
						ReversibleEdgePair pair = new ReversibleEdgePair(graph, cycleEdge, mirrorEdge);
						pair.Remove();
						removedPairs.Add(pair);
					}
					cycleCursor.Next();
				}
			}
			ListUtilities.SortWithComparer(removedPairs, new EdgeIndexComparer(weights));
			for (int i = 0; i < removedPairs.Count; i++)
			{
				ReversibleEdgePair pair = (ReversibleEdgePair)removedPairs[i];
				pair.Restore();
				if (!GraphChecker.IsAcyclic(graph))
				{
					pair.Remove();
				}
			}
		}

		/// <summary>
		/// Sorts segments by descending rank read from the map.
		/// </summary>
		private sealed class RankComparer : IComparer<object>
		{
			private readonly IDictionary<object, object> ranks;

			public RankComparer(IDictionary<object, object> ranks)
			{
				this.ranks = ranks;
			}

			public int Compare(object edge1, object edge2)
			{
				SegmentInfo first = (SegmentInfo)edge1;
				SegmentInfo second = (SegmentInfo)edge2;
				int firstRank = LangSupport.ConvertToInt32((IConvertible)ranks[first]);
				int secondRank = LangSupport.ConvertToInt32((IConvertible)ranks[second]);
				return secondRank - firstRank;
			}
		}

		/// <summary>
		/// Exposes the integer weights as doubles for the cycle finder.
		/// </summary>
		private sealed class IntProviderAdapter : DataProviderAdapter
		{
			private readonly IDataProvider provider;

			public IntProviderAdapter(IDataProvider provider)
			{
				this.provider = provider;
			}

			public override double GetDouble(object dataHolder)
			{
				return provider.GetInt(dataHolder);
			}
		}

		/// <summary>
		/// Orders removed pairs by the original weight of their first edge, heaviest first.
		/// </summary>
		internal sealed class EdgeIndexComparer : IComparer<object>
		{
			private IDataProvider weights;

			internal EdgeIndexComparer(IDataProvider weights)
			{
				this.weights = weights;
			}

			public int Compare(object edge1, object edge2)
			{
				ReversibleEdgePair first = (ReversibleEdgePair)edge1;
				ReversibleEdgePair second = (ReversibleEdgePair)edge2;
				int firstWeight = weights.GetInt(first.FirstEdge);
				int secondWeight = weights.GetInt(second.FirstEdge);
				return secondWeight - firstWeight;
			}
		}

		/// <summary>
		/// An edge and its mirror removed and restored together; Restore requires FirstEdge to be
		/// removed at the time, while the mirror is touched only when its state needs changing.
		/// </summary>
		private class ReversibleEdgePair
		{
			internal readonly Edge FirstEdge;

			private readonly Edge secondEdge;

			private readonly Graph graph;

			internal ReversibleEdgePair(Graph graph, Edge firstEdge, Edge secondEdge)
			{
				FirstEdge = firstEdge;
				this.secondEdge = secondEdge;
				this.graph = graph;
			}

			internal virtual void Restore()
			{
				graph.ReInsertEdge(FirstEdge);
				if (secondEdge != null && !graph.Contains(secondEdge))
				{
					graph.ReInsertEdge(secondEdge);
				}
			}

			internal virtual void Remove()
			{
				graph.RemoveEdge(FirstEdge);
				if (secondEdge != null && graph.Contains(secondEdge))
				{
					graph.RemoveEdge(secondEdge);
				}
			}
		}

		/// <summary>
		/// Holds 2 * graph.EdgeCount nodes: node i is edge i moving Right or Up, node i plus half
		/// the same edge moving the other way. Each node pair has at most one graph edge, running
		/// from the higher index to the lower, whose weight sums all constraints until
		/// NormalizeEdges.
		/// </summary>
		private class EdgeOrderGraph
		{
			private readonly int nodeCount;

			internal readonly Graph orderGraph;

			internal readonly ObjectArrayList nodes;

			internal readonly IEdgeMap weights;

			private readonly SegmentOrderComparer owner;

			internal EdgeOrderGraph(SegmentOrderComparer owner, Graph graph)
			{
				this.owner = owner;
				nodeCount = 2 * graph.EdgeCount;
				orderGraph = new Graph();
				nodes = new ObjectArrayList(nodeCount);
				for (int i = 0; i < nodeCount; i++)
				{
					nodes.Add(orderGraph.CreateNode());
				}
				weights = orderGraph.CreateEdgeMap();
			}

			internal virtual int GetNodeCount()
			{
				return nodeCount;
			}

			/// <summary>
			/// Adds weight between the nodes for the segments' actual directions and -weight
			/// between the opposite-direction nodes. With 20 nodes, edge 3 forward and edge 5
			/// backward add +w between 3 and 15 and -w between 13 and 5.
			/// </summary>
			internal virtual void AddOrderConstraint(SegmentInfo first, SegmentInfo second, int weight)
			{
				bool firstForward = Direction.Up == first.Direction || Direction.Right == first.Direction;
				bool secondForward = Direction.Up == second.Direction || Direction.Right == second.Direction;
				int firstIndex = first.Edge.Index + ((!firstForward) ? (nodeCount / 2) : 0);
				int secondIndex = second.Edge.Index + ((!secondForward) ? (nodeCount / 2) : 0);
				AddWeightedEdge(firstIndex, secondIndex, weight);
				int firstMirrorIndex = first.Edge.Index + ((!firstForward) ? 0 : (nodeCount / 2));
				int secondMirrorIndex = second.Edge.Index + ((!secondForward) ? 0 : (nodeCount / 2));
				AddWeightedEdge(firstMirrorIndex, secondMirrorIndex, -weight);
			}

			/// <summary>
			/// Swapping the ends negates the weight, so the stored edge always runs from the higher
			/// index; (2, 7, +3) stores 7 to 2 with -3, and a later (7, 2, +1) makes it -2.
			/// </summary>
			internal virtual void AddWeightedEdge(int sourceIndex, int targetIndex, int weight)
			{
				if (sourceIndex < targetIndex)
				{
					int swap = targetIndex;
					targetIndex = sourceIndex;
					sourceIndex = swap;
					weight = -weight;
				}
				Node source = (Node)nodes[sourceIndex];
				Node target = (Node)nodes[targetIndex];
				Edge edge = null;
				int currentWeight = 0;
				if (source.OutDegree > 0)
				{
					IEdgeCursor outEdgeCursor = source.GetOutEdgeCursor(null);
					while (outEdgeCursor.Ok)
					{
						Edge candidate = outEdgeCursor.Edge;
						if (candidate.Target.Equals(target))
						{
							edge = candidate;
							currentWeight = weights.GetInt(edge);
							break;
						}
						outEdgeCursor.Next();
					}
				}
				if (edge == null)
				{
					edge = orderGraph.CreateEdge(source, target);
				}
				weights.SetInt(edge, currentWeight + weight);
			}

			internal virtual int[] GetPositions()
			{
				NormalizeEdges();
				return owner.ComputeTopologicalNumbers(orderGraph, nodes, weights);
			}

			/// <summary>
			/// Drops edges whose weights cancelled to 0 and reverses negative ones with their
			/// weight negated, leaving only positive edges; 7 to 2 with -2 becomes 2 to 7 with 2. A
			/// positive edge from A to B later makes A sort after B.
			/// </summary>
			private void NormalizeEdges()
			{
				IEdgeCursor edgeCursor = orderGraph.GetEdgeCursor();
				while (edgeCursor.Ok)
				{
					Edge edge = edgeCursor.Edge;
					int weight = weights.GetInt(edge);
					if (weight == 0)
					{
						orderGraph.RemoveEdge(edge);
					}
					else if (weight < 0)
					{
						orderGraph.ReverseEdge(edge);
						weights.SetInt(edge, -weight);
					}
					edgeCursor.Next();
				}
			}

			/// <summary>
			/// Lists the forward half, a blank line, then the backward half, each node followed by
			/// its out edges as sign, two-digit magnitude and target, such as +03 with the target
			/// in parentheses.
			/// </summary>
			public override string ToString()
			{
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.Append("Edge Order Graph:\n");
				for (int i = 0; i < nodeCount; i++)
				{
					Node node = (Node)nodes[i];
					if (i == nodeCount / 2)
					{
						stringBuilder.Append("\n");
					}
					stringBuilder.Append(node.ToString());
					IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor(null);
					while (outEdgeCursor.Ok)
					{
						Edge edge = outEdgeCursor.Edge;
						int weight = weights.GetInt(edge);
						if (weight >= 0)
						{
							stringBuilder.Append("+");
						}
						else
						{
							stringBuilder.Append("-");
						}
						if (Math.Abs(weight) < 10)
						{
							stringBuilder.Append(0);
						}
						stringBuilder.Append(Math.Abs(weight));
						stringBuilder.Append(" (");
						stringBuilder.Append(edge.Target.ToString());
						stringBuilder.Append(")  ");
						outEdgeCursor.Next();
					}
					stringBuilder.Append("\n");
				}
				return stringBuilder.ToString();
			}
		}

		/// <summary>
		/// Turn weights of a segment's two ends, each the product of a side sign and the turn sign
		/// of the neighbor at that end, or 0 without a neighbor.
		/// </summary>
		private class SegmentWeights
		{
			private const int Forward = 1;

			private const int Backward = -1;

			private int backwardWeight;

			private int forwardWeight;

			internal SegmentWeights(int backwardWeight, int forwardWeight)
			{
				this.backwardWeight = backwardWeight;
				this.forwardWeight = forwardWeight;
			}

			/// <summary>
			/// A segment moving Right has orientation 1, so its forward end uses next and its
			/// backward end previous; with next Up and previous Down both weights are -1.
			/// </summary>
			internal SegmentWeights(SegmentInfo previous, SegmentInfo segment, SegmentInfo next)
			{
				int orientation = GetOrientation(segment);
				int side = Multiply(orientation, Forward);
				int turn = GetTurnSign(SelectNeighbor(side, previous, next));
				forwardWeight = side * turn;
				side = Multiply(orientation, Backward);
				turn = GetTurnSign(SelectNeighbor(side, previous, next));
				backwardWeight = side * turn;
			}

			private int GetOrientation(SegmentInfo segment)
			{
				Direction direction = segment.Direction;
				if (Direction.Right != direction && Direction.Up != direction)
				{
					return -1;
				}
				return 1;
			}

			private SegmentInfo SelectNeighbor(int side, SegmentInfo previous, SegmentInfo next)
			{
				if (side <= 0)
				{
					return previous;
				}
				return next;
			}

			private int Multiply(int first, int second)
			{
				return first * second;
			}

			/// <summary>
			/// Left or Up gives -1, any other direction 1.
			/// </summary>
			private int GetTurnSign(SegmentInfo segment)
			{
				if (segment == null)
				{
					return 0;
				}
				Direction direction = segment.Direction;
				if (Direction.Left != direction && Direction.Up != direction)
				{
					return 1;
				}
				return -1;
			}

			public virtual int GetBackwardWeight()
			{
				return backwardWeight;
			}

			public virtual int GetForwardWeight()
			{
				return forwardWeight;
			}
		}

		/// <summary>
		/// Ordered pair: (a, b) and (b, a) are different keys, which is why Compare tries both.
		/// </summary>
		private sealed class SegmentPairKey
		{
			internal readonly SegmentInfo First;

			internal readonly SegmentInfo Second;

			private readonly SegmentOrderComparer owner;

			public SegmentPairKey(SegmentOrderComparer owner, SegmentInfo first, SegmentInfo second)
			{
				this.owner = owner;
				First = first;
				Second = second;
			}

			public override bool Equals(object other)
			{
				if (this == other)
				{
					return true;
				}
				if (other != null && !(GetType() != other.GetType()))
				{
					SegmentPairKey otherKey = (SegmentPairKey)other;
					return First.Equals(otherKey.First) && Second.Equals(otherKey.Second);
				}
				return false;
			}

			public override int GetHashCode()
			{
				int hash = First.GetHashCode();
				return hash * 31 + Second.GetHashCode();
			}
		}

		/// <summary>
		/// Tracks how one edge passes through a channel: Unset for a single segment, then
		/// SameDirection or OppositeDirection as judged by the latest absorbed segment against the
		/// representative, which is kept as the segment with the lowest SegmentIndex.
		/// </summary>
		public sealed class ChannelEdgeState
		{
			internal const sbyte Unset = 0;

			internal const sbyte SameDirection = 1;

			internal const sbyte OppositeDirection = 2;

			internal sbyte state;

			internal SegmentInfo Representative;

			public ChannelEdgeState(SegmentInfo segment)
			{
				state = Unset;
				Representative = segment;
			}

			public void Absorb(SegmentInfo segment)
			{
				if (Representative.Direction == segment.Direction)
				{
					state = SameDirection;
				}
				else
				{
					state = OppositeDirection;
				}
				if (segment.SegmentIndex < Representative.SegmentIndex)
				{
					Representative = segment;
				}
			}
		}
	}
}
