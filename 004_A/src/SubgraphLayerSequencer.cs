/*
 * Orders the nodes inside each layer of a layered graph so that edges between neighbouring layers
 * cross as little as possible, then writes that order back into the layer structure.
 * SequenceNodeLayers drives the work: it replaces each same-layer edge by a dummy node with two
 * edges, builds a start order by depth-first search, and alternates top-down and bottom-up sweeps
 * that sort layers by neighbour medians or barycenters, with optional adjacent-node transposition
 * and a weighted crossing count. Randomized restarts keep the best position snapshot. The shared
 * fields are allocated at the start of that call and released in its finally block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Hierarchic;
using SystemMath = System.Math;

/// <summary>
/// All working state lives in instance fields, so one instance must not run two SequenceNodeLayers
/// calls at the same time. Settings persist across calls, and an abort sets the time budget to zero
/// for every later call on the same instance.
/// </summary>
internal class SubgraphLayerSequencer : ISequencer
{
	/// <summary>
	/// Copies settings from the option map under the fixed keys below. A value of the wrong type
	/// leaves the property unchanged. The heuristic goes through the WeightHeuristic setter, so an
	/// sbyte that is neither Barycenter nor Median throws ArgumentException.
	/// </summary>
	internal virtual void Configure(IDictionary<object, object> options)
	{
		object weightValue = options["SubgraphLayerSequencer.weightHeuristic"];
		if (weightValue is IConvertible)
		{
			WeightHeuristic = (WeightHeuristic)LangSupport.ConvertToSByte((IConvertible)weightValue);
		}
		object durationValue = options["SubgraphLayerSequencer.maximalDuration"];
		if (durationValue is IConvertible)
		{
			MaximalDuration = LangSupport.ConvertToInt64((IConvertible)durationValue);
		}
		object transpositionValue = options["SubgraphLayerSequencer.transpositionEnabled"];
		// A boxed bool matches the bool? pattern, so any bool is accepted here and any other type
		// is ignored.
		if (transpositionValue is bool?)
		{
			TranspositionEnabled = LangSupport.ConvertToBoolean((IConvertible)(bool?)transpositionValue);
		}
		object groupTranspositionValue = options["SubgraphLayerSequencer.groupTranspositionEnabled"];
		if (groupTranspositionValue is bool?)
		{
			GroupTranspositionEnabled = LangSupport.ConvertToBoolean((IConvertible)(bool?)groupTranspositionValue);
		}
		object roundsValue = options["SubgraphLayerSequencer.randomizationRounds"];
		if (roundsValue is IConvertible)
		{
			RandomizationRounds = LangSupport.ConvertToInt32((IConvertible)roundsValue);
		}
	}

	public virtual bool GroupTranspositionEnabled
	{
		get
		{
			return groupTranspositionEnabled;
		}
		set
		{
			groupTranspositionEnabled = value;
		}
	}

	public virtual bool TranspositionEnabled
	{
		get
		{
			return transpositionEnabled;
		}
		set
		{
			transpositionEnabled = value;
		}
	}

	/// <summary>
	/// Stored as an sbyte because SortLayerFromAbove and SortLayerFromBelow switch on that sbyte.
	/// The setter admits only Barycenter and Median, since any other value would match neither case
	/// of that switch.
	/// </summary>
	public virtual WeightHeuristic WeightHeuristic
	{
		get
		{
			return (WeightHeuristic)weightHeuristic;
		}
		set
		{
			if (value != WeightHeuristic.Barycenter && value != WeightHeuristic.Median)
			{
				throw new ArgumentException();
			}
			weightHeuristic = (sbyte)value;
		}
	}

	/// <summary>
	/// Time budget, compared with differences of LangSupport.GetFixedTimeMillis, after which
	/// randomized rounds stop. It does not interrupt the first SweepUntilStable call or the final
	/// transposition.
	/// </summary>
	public virtual long MaximalDuration
	{
		get
		{
			return maximalDuration;
		}
		set
		{
			maximalDuration = value;
		}
	}

	/// <summary>
	/// Upper bound on randomized restarts after the first sweep. SequenceNodeLayers caps it at 50
	/// when node ordering constraints are present, and zero or a negative value runs no restart.
	/// </summary>
	public virtual int RandomizationRounds
	{
		get
		{
			return randomizationRounds;
		}
		set
		{
			randomizationRounds = value;
		}
	}

	/// <summary>
	/// Allocates the per-edge side and rank arrays, with every side set to -2 (UnsetState) and
	/// every rank to 0, and hands them to EdgeOrderComparers.CreateFromLayers together with the
	/// layer indices and positions. The crossing counters and GetEdgeEndValue read these arrays
	/// afterwards, so this must run before any sweep. Edges created after this call have no slot.
	/// </summary>
	private EdgeOrderComparers CreateEdgeComparers(LayoutGraph layoutGraph, ILayers layerStructure, ILayoutDataProvider dataProvider, int[] nodePositions, int[] layerIndices)
	{
		sourceSides = new sbyte[layoutGraph.EdgeCount];
		ArrayUtilities.FillSBytes(sourceSides, -2);
		sourceRanks = new int[layoutGraph.EdgeCount];
		targetSides = new sbyte[layoutGraph.EdgeCount];
		ArrayUtilities.FillSBytes(targetSides, -2);
		targetRanks = new int[layoutGraph.EdgeCount];
		return EdgeOrderComparers.CreateFromLayers(layoutGraph, layerStructure, dataProvider, layerIndices, nodePositions, sourceSides, sourceRanks, targetSides, targetRanks, 1, 0);
	}

	/// <summary>
	/// Gives each node a random integer as its value, then sorts every node's edge lists by the
	/// truncated value of the source and target node. The depth-first search that follows therefore
	/// meets edges in a random order. nodeValues is overwritten here, and later sorts fill it
	/// again.
	/// </summary>
	private void RandomizeEdgeOrder(Graph sortGraph, RandomSampler random)
	{
		INodeCursor cursor = sortGraph.GetNodeCursor();
		while (cursor.Ok)
		{
			nodeValues[cursor.Node.Index] = random.NextInt();
			cursor.Next();
		}
		sortGraph.SortEdges(new SourceValueComparer(this), new TargetValueComparer(this));
	}

	/// <summary>
	/// Sorts all edge lists with the port comparers first, so each node's edges are in port order
	/// when CountCrossings walks them. It then sums the weighted crossings of every pair of
	/// neighbouring layers, from the bottom pair upward. With incremental nodes, a pair counts only
	/// when one of its layers holds incremental nodes. Such a result compares runs with the same
	/// incremental set but is not the full crossing count.
	/// </summary>
	private double CountAllCrossings()
	{
		SortGraphEdges(currentGraph, inEdgeComparer, outEdgeComparer);
		double crossings = 0.0;
		for (int layer = layers.Length - 1; layer > 0; layer--)
		{
			if (incrementalNodeCount == 0 || incrementalNodes[layer] != null || incrementalNodes[layer - 1] != null)
			{
				crossings += CountCrossings(layers[layer - 1], layers[layer]);
			}
		}
		return crossings;
	}

	/// <summary>
	/// Sweeps both layers from left to right, taking one upper node and then one lower node in
	/// turn, and charges each pair of crossing edges the product of their crossing costs. Each edge
	/// owns one list cell. A null Info means the edge is not open; otherwise the cell sits in the
	/// open list of the side that reached it first. The four lists are cleared so that no state
	/// leaks in from the previous layer pair.
	/// </summary>
	private double CountCrossings(YList upperLayer, YList lowerLayer)
	{
		ListCell upperCell = upperLayer.FirstCell;
		ListCell lowerCell = lowerLayer.FirstCell;
		openedByLower.Clear();
		openedByUpper.Clear();
		upperSameLayerCells.Clear();
		lowerSameLayerCells.Clear();
		double crossings = 0.0;
		while (upperCell != null && lowerCell != null)
		{
			// The alternation matters: an edge opened by one side is closed by the other.
			// Crossings are found from the edges the other side has opened and not yet closed.
			crossings += SweepUpperNode((Node)upperCell.Info, openedByLower, upperSameLayerCells, openedByUpper);
			crossings += SweepLowerNode((Node)lowerCell.Info, openedByUpper, lowerSameLayerCells, openedByLower);
			upperCell = upperCell.Succ();
			lowerCell = lowerCell.Succ();
		}
		// Once the shorter layer is used up, the rest of the longer layer still has to close the
		// edges whose other end was already reached.
		while (upperCell != null)
		{
			crossings += SweepUpperNode((Node)upperCell.Info, openedByLower, upperSameLayerCells, openedByUpper);
			upperCell = upperCell.Succ();
		}
		while (lowerCell != null)
		{
			crossings += SweepLowerNode((Node)lowerCell.Info, openedByUpper, lowerSameLayerCells, openedByLower);
			lowerCell = lowerCell.Succ();
		}
		return crossings;
	}

	/// <summary>
	/// Processes the out-edges of one upper-layer node and returns the crossing cost they add. An
	/// edge reached for the first time is opened. If its target is a same-layer dummy, the dummy's
	/// other edge is queued in sameLayerCells instead; otherwise the edge joins openedByThis. An
	/// edge already opened by the lower sweep is closed and charged against the edges that are
	/// still open. stateCosts sums, by side, the cost of edges this node opens, at index side + 2:
	/// the unset value -2 goes to slot 0, and -1, 0 and 1 go to slots 1 to 3.
	/// </summary>
	private double SweepUpperNode(Node node, YList openedByOther, YList sameLayerCells, YList openedByThis)
	{
		int position = positions[node.Index];
		// Reset for each node, because the side compensation below only concerns edges of this one
		// node.
		stateCosts[0] = stateCosts[1] = stateCosts[2] = stateCosts[3] = 0.0;
		double crossings = 0.0;
		for (Edge edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
		{
			int edgeIndex;
			ListCell cell = edgeCells[edgeIndex = edge.Index];
			if (cell.Info == null)
			{
				if (nodeLayers[edge.Target.Index] < 0)
				{
					// A dummy has exactly two edges of the same direction, so its neighbouring
					// in-edge is its other edge. Opening that partner lets the sweep notice when
					// the second end of the same-layer edge is reached.
					Edge partner = edge.NextInEdge ?? edge.PrevInEdge;
					ListCell partnerCell = edgeCells[partner.Index];
					sameLayerCells.AddLastCell(partnerCell);
					partnerCell.Info = partner;
				}
				else
				{
					// A newly opened edge is charged against every same-layer partner this side
					// currently has open.
					crossings += SumPairCosts(edge, sameLayerCells);
					openedByThis.AddLastCell(cell);
					cell.Info = edge;
				}
				// Example: an edge with side 1 and cost 2 adds 2 to stateCosts[3].
				stateCosts[sourceSides[edgeIndex] + 2] += GetCrossingCost(edgeIndex);
			}
			else if (nodeLayers[edge.Target.Index] < 0)
			{
				// The cell was open as a same-layer partner. Closing it charges every same-layer
				// cell that was opened after it and is still open.
				sameLayerCells.RemoveCell(cell);
				cell.Info = null;
				for (ListCell other = cell.Succ(); other != null; other = other.Succ())
				{
					crossings += GetPairCost((Edge)other.Info, edge);
				}
			}
			else
			{
				// The lower sweep opened this edge, so its lower end lies further left. Every cell
				// before it in openedByOther is still open, so that edge ends further right on
				// this layer, and the two cross.
				openedByOther.RemoveCell(cell);
				cell.Info = null;
				// With a positive source rank, every earlier open edge counts. With rank 0, an
				// earlier edge counts only when its source lies further right, or, if this edge
				// has a set side, when the other edge's side is greater.
				if (sourceRanks[edgeIndex] > 0)
				{
					for (ListCell other = cell.Pred(); other != null; other = other.Pred())
					{
						crossings += GetPairCost((Edge)other.Info, edge);
					}
					crossings += SumPairCosts(edge, openedByThis) + SumPairCosts(edge, sameLayerCells);
				}
				else
				{
					int side = sourceSides[edgeIndex];
					for (ListCell other = cell.Pred(); other != null; other = other.Pred())
					{
						Edge otherEdge = (Edge)other.Info;
						if (positions[otherEdge.Source.Index] > position || (side != -2 && sourceSides[otherEdge.Index] > side))
						{
							crossings += GetPairCost(otherEdge, edge);
						}
					}
					crossings += SumPairCosts(edge, openedByThis) + SumPairCosts(edge, sameLayerCells);
					// Subtracts the stateCosts slot of this edge's own side, and nothing for side
					// -2. Edges this node opened on the same side in this call are therefore not
					// charged against it.
					switch (side)
					{
					case -1:
						crossings -= stateCosts[1];
						break;
					case 0:
						crossings -= stateCosts[2];
						break;
					default:
						if (side == 1)
						{
							crossings -= stateCosts[3];
						}
						break;
					}
				}
			}
		}
		return crossings;
	}

	/// <summary>
	/// Mirror of SweepUpperNode for the in-edges of a lower-layer node. It uses target sides and
	/// ranks, and looks at the source end to detect same-layer dummies. The two methods must stay
	/// in step, because each closes edges the other opened.
	/// </summary>
	private double SweepLowerNode(Node node, YList openedByOther, YList sameLayerCells, YList openedByThis)
	{
		int position = positions[node.Index];
		stateCosts[0] = stateCosts[1] = stateCosts[2] = stateCosts[3] = 0.0;
		double crossings = 0.0;
		for (Edge edge = node.FirstInEdge; edge != null; edge = edge.NextInEdge)
		{
			int edgeIndex;
			ListCell cell = edgeCells[edgeIndex = edge.Index];
			if (cell.Info == null)
			{
				if (nodeLayers[edge.Source.Index] < 0)
				{
					// A source dummy has exactly two out-edges, so the adjacent out-edge is its
					// partner.
					Edge partner = edge.NextOutEdge ?? edge.PrevOutEdge;
					ListCell partnerCell = edgeCells[partner.Index];
					sameLayerCells.AddLastCell(partnerCell);
					partnerCell.Info = partner;
				}
				else
				{
					crossings += SumPairCosts(edge, sameLayerCells);
					openedByThis.AddLastCell(cell);
					cell.Info = edge;
				}
				stateCosts[targetSides[edgeIndex] + 2] += GetCrossingCost(edgeIndex);
			}
			else if (nodeLayers[edge.Source.Index] < 0)
			{
				sameLayerCells.RemoveCell(cell);
				cell.Info = null;
				for (ListCell other = cell.Succ(); other != null; other = other.Succ())
				{
					crossings += GetPairCost((Edge)other.Info, edge);
				}
			}
			else
			{
				openedByOther.RemoveCell(cell);
				cell.Info = null;
				// Same rank and side rule as the upper sweep, applied to the target ends.
				if (targetRanks[edgeIndex] > 0)
				{
					for (ListCell other = cell.Pred(); other != null; other = other.Pred())
					{
						crossings += GetPairCost((Edge)other.Info, edge);
					}
					crossings += SumPairCosts(edge, openedByThis) + SumPairCosts(edge, sameLayerCells);
				}
				else
				{
					int side = targetSides[edgeIndex];
					for (ListCell other = cell.Pred(); other != null; other = other.Pred())
					{
						Edge otherEdge = (Edge)other.Info;
						if (positions[otherEdge.Target.Index] > position || (side != -2 && targetSides[otherEdge.Index] > side))
						{
							crossings += GetPairCost(otherEdge, edge);
						}
					}
					crossings += SumPairCosts(edge, openedByThis) + SumPairCosts(edge, sameLayerCells);
					switch (side)
					{
					case -1:
						crossings -= stateCosts[1];
						break;
					case 0:
						crossings -= stateCosts[2];
						break;
					default:
						if (side == 1)
						{
							crossings -= stateCosts[3];
						}
						break;
					}
				}
			}
		}
		return crossings;
	}

	/// <summary>
	/// Cost read from the layout edge data in SequenceNodeLayers, including dummy edges.
	/// </summary>
	private double GetCrossingCost(int edgeIndex)
	{
		return crossingCosts[edgeIndex];
	}

	/// <summary>
	/// Crossing weight of one pair. With costs 2 and 0.5 a crossing adds 1, and an edge with cost 0
	/// never adds anything.
	/// </summary>
	private double GetPairCost(Edge first, Edge second)
	{
		return GetCrossingCost(first.Index) * GetCrossingCost(second.Index);
	}

	/// <summary>
	/// Charges edge against every edge whose cell is in openCells. Cells in these lists always
	/// carry their edge in Info.
	/// </summary>
	private double SumPairCosts(Edge edge, YList openCells)
	{
		double sum = 0.0;
		for (ListCell cell = openCells.FirstCell; cell != null; cell = cell.Succ())
		{
			sum += GetPairCost((Edge)cell.Info, edge);
		}
		return sum;
	}

	/// <summary>
	/// Runs TransposeRange over all layers, from the top layer down.
	/// </summary>
	private sbyte TransposeAll(int[] nodePositions)
	{
		return TransposeRange(0, layers.Length - 1, nodePositions);
	}

	/// <summary>
	/// Repeats passes over the layers from from to to, in either direction, swapping adjacent nodes
	/// in each layer that holds incremental nodes. Passes stop when one swaps nothing or after 19
	/// passes, since the pre-decrement of 20 stops at zero. The result ORs all layer results: 4 for
	/// a swap, 2 and 1 when nodes with in-edges or out-edges were swapped. When incrementalNodes is
	/// null, that is, when no incremental nodes were collected, it returns 0 and touches no layer.
	/// </summary>
	private sbyte TransposeRange(int from, int to, int[] nodePositions)
	{
		sbyte result = 0;
		if (incrementalNodes == null)
		{
			return result;
		}
		if (from <= to)
		{
			bool changed = true;
			int remainingRounds = 20;
			while (changed && --remainingRounds > 0)
			{
				changed = false;
				for (int layer = from; layer <= to; layer++)
				{
					if (incrementalNodes[layer] != null)
					{
						YList layerList = layers[layer];
						// Transpose counts crossings with edges in side order, so each layer's
						// edges are re-sorted by side before that layer is processed.
						SortLayerEdges(layerList, inEdgeSideComparer, outEdgeSideComparer);
						sbyte layerResult = Transpose(layer, layerList, true, true, nodePositions);
						// A swap in any layer of the pass causes another pass.
						changed |= ((layerResult & 4) != 0);
						result |= layerResult;
					}
				}
			}
		}
		else
		{
			// Same loop, walking from the higher layer index down to the lower one.
			bool changed = true;
			int remainingRounds = 20;
			while (changed && --remainingRounds > 0)
			{
				changed = false;
				for (int layer = from; layer >= to; layer--)
				{
					if (incrementalNodes[layer] != null)
					{
						YList layerList = layers[layer];
						SortLayerEdges(layerList, inEdgeSideComparer, outEdgeSideComparer);
						sbyte layerResult = Transpose(layer, layerList, true, true, nodePositions);
						changed |= ((layerResult & 4) != 0);
						result |= layerResult;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Runs a left-to-right pass and then a right-to-left pass of adjacent swaps over one layer,
	/// and merges their result bits. In incremental mode, layers without incremental nodes are left
	/// alone. inEdges and outEdges choose which neighbouring layer the crossing counts look at.
	/// </summary>
	private sbyte Transpose(int layer, YList layerList, bool inEdges, bool outEdges, int[] nodePositions)
	{
		if (incrementalNodeCount > 0 && incrementalNodes[layer] == null)
		{
			return 0;
		}
		sbyte forwardResult = TransposeForward(layerList, inEdges, outEdges, nodePositions);
		sbyte backwardResult = TransposeBackward(layerList, inEdges, outEdges, nodePositions);
		return (sbyte)(forwardResult | backwardResult);
	}

	/// <summary>
	/// Walks adjacent pairs from the left and swaps a pair when that lowers the crossings toward
	/// the selected neighbour layers. A swapped node stays in nextCell and is compared again with
	/// its new right neighbour, so one pass can carry a node several places to the right. A pair is
	/// skipped when both nodes are fixed in incremental mode, when it lies inside a bus group, when
	/// the node ordering covers it, when the nodes are in different assigned swimlanes or different
	/// groups, or when either node is a group begin or end marker.
	/// </summary>
	private sbyte TransposeForward(YList layerList, bool inEdges, bool outEdges, int[] nodePositions)
	{
		bool swapped = false;
		bool outEdgesChanged = false;
		bool inEdgesChanged = false;
		ListCell nextCell = layerList.FirstCell;
		bool skipping = false;
		for (int i = 0; i < layerList.Count - 1; i++)
		{
			ListCell cell = nextCell;
			nextCell = cell.Succ();
			Node first = (Node)cell.Info;
			Node second = (Node)nextCell.Info;
			int firstIndex = first.Index;
			int secondIndex = second.Index;
			// Two fixed nodes keep their relative order, so a swap needs at least one incremental
			// node.
			if (incrementalNodeCount > 0 && !IsIncremental(first) && !IsIncremental(second))
			{
				continue;
			}
			// skipping carries the bus state from one pair to the next. It starts at a group begin
			// that has a bus and ends at the following group end.
			bool skip = busSupport != null && IsWithinBusForward(firstIndex, skipping);
			skipping = skip;
			if (skip)
			{
				continue;
			}
			if (nodeOrdering != null)
			{
				if (nodeOrdering.IsSameLayer(currentGraph, first, second))
				{
					continue;
				}
			}
			else if (swimlaneIndices != null)
			{
				int firstLane = swimlaneIndices[firstIndex];
				int secondLane = swimlaneIndices[secondIndex];
				if (firstLane >= 0 && secondLane >= 0 && firstLane != secondLane)
				{
					continue;
				}
			}
			if (groupHierarchy.IsGroupingEnabled())
			{
				if (nodeDataCache[firstIndex].GroupNode != nodeDataCache[secondIndex].GroupNode)
				{
					continue;
				}
				sbyte firstType = (sbyte)nodeDataCache[firstIndex].Type;
				sbyte secondType = (sbyte)nodeDataCache[secondIndex].Type;
				if (firstType == (sbyte) NodeDataType.GroupBegin || firstType == (sbyte) NodeDataType.GroupEnd || secondType == (sbyte) NodeDataType.GroupBegin || secondType == (sbyte) NodeDataType.GroupEnd)
				{
					continue;
				}
			}
			int currentCrossings = 0;
			int swappedCrossings = 0;
			// CountInCrossings(first, second) counts crossings with first standing left of second,
			// so the second call prices the swap without moving anything. When only one direction
			// is counted and the current order has no crossing, the swapped count stays 0 and no
			// swap can win.
			if (inEdges)
			{
				currentCrossings = CountInCrossings(first, second, nodePositions);
				if (outEdges || currentCrossings > 0)
				{
					swappedCrossings = CountInCrossings(second, first, nodePositions);
				}
			}
			if (outEdges)
			{
				currentCrossings += CountOutCrossings(first, second, nodePositions);
				if (inEdges || currentCrossings > 0)
				{
					swappedCrossings += CountOutCrossings(second, first, nodePositions);
				}
			}
			// Strictly fewer crossings always causes a swap. On a tie, the same-layer measure
			// decides. Tie swaps do not set swapped, so on their own they never trigger another
			// TransposeRange pass.
			if (currentCrossings >= swappedCrossings)
			{
				if (currentCrossings > swappedCrossings)
				{
					swapped = true;
					// Exchanging both the position entries and the cell contents keeps positions
					// and list order consistent.
					int position = nodePositions[firstIndex];
					nodePositions[firstIndex] = nodePositions[secondIndex];
					nodePositions[secondIndex] = position;
					nextCell.Info = first;
					cell.Info = second;
					// Records which edge lists may now be out of order, for the caller's result
					// bits.
					outEdgesChanged |= (first.OutDegree > 0 || second.OutDegree > 0);
					inEdgesChanged |= (first.InDegree > 0 || second.InDegree > 0);
					// After the exchange, both nodes' edges may be out of comparer order.
					// RestoreEdgeOrder rotates them back: from the back for first, and from the
					// front for second.
					RestoreEdgeOrder(first, inEdges ? inEdgeSideComparer : null, outEdges ? outEdgeSideComparer : null, moveLastToFront: true);
					RestoreEdgeOrder(second, inEdges ? inEdgeSideComparer : null, outEdges ? outEdgeSideComparer : null, moveLastToFront: false);
				}
				else
				{
					// Same-layer measure from CountSameLayerCrossings; the lower value is
					// preferred.
					int currentSameLayerCrossings = CountSameLayerCrossings(first, second, true, true, nodePositions);
					if (CountSameLayerCrossings(second, first, true, true, nodePositions) < currentSameLayerCrossings)
					{
						int position = nodePositions[firstIndex];
						nodePositions[firstIndex] = nodePositions[secondIndex];
						nodePositions[secondIndex] = position;
						nextCell.Info = first;
						cell.Info = second;
						outEdgesChanged |= (first.OutDegree > 0 || second.OutDegree > 0);
						inEdgesChanged |= (first.InDegree > 0 || second.InDegree > 0);
						RestoreEdgeOrder(first, inEdges ? inEdgeSideComparer : null, outEdges ? outEdgeSideComparer : null, moveLastToFront: true);
						RestoreEdgeOrder(second, inEdges ? inEdgeSideComparer : null, outEdges ? outEdgeSideComparer : null, moveLastToFront: false);
					}
				}
			}
		}
		return (sbyte)((swapped ? 4 : 0) | (inEdgesChanged ? 2 : 0) | (outEdgesChanged ? 1 : 0));
	}

	/// <summary>
	/// Same as TransposeForward, but walking from the right end, with leftCell and rightCell in
	/// place of cell and nextCell, so a swapped node can move several places left in one pass. Bus
	/// skipping starts at a group end and stops at a group begin. Unlike the forward pass, a tie in
	/// the same-layer measure also swaps when both in-edges and out-edges are counted.
	/// </summary>
	private sbyte TransposeBackward(YList layerList, bool inEdges, bool outEdges, int[] nodePositions)
	{
		bool swapped = false;
		bool outEdgesChanged = false;
		bool inEdgesChanged = false;
		ListCell leftCell = layerList.LastCell;
		bool skipping = false;
		for (int i = layerList.Count - 2; i >= 0; i--)
		{
			ListCell rightCell = leftCell;
			leftCell = leftCell.Pred();
			Node first = (Node)leftCell.Info;
			Node second = (Node)rightCell.Info;
			int firstIndex = first.Index;
			int secondIndex = second.Index;
			if (incrementalNodeCount > 0 && !IsIncremental(first) && !IsIncremental(second))
			{
				continue;
			}
			// The bus check uses the right node, because this pass enters a bus group at its end
			// marker.
			bool skip = busSupport != null && IsWithinBusBackward(secondIndex, skipping);
			skipping = skip;
			if (skip)
			{
				continue;
			}
			if (nodeOrdering != null)
			{
				if (nodeOrdering.IsSameLayer(currentGraph, first, second))
				{
					continue;
				}
			}
			else if (swimlaneIndices != null)
			{
				int firstLane = swimlaneIndices[firstIndex];
				int secondLane = swimlaneIndices[secondIndex];
				if (firstLane >= 0 && secondLane >= 0 && firstLane != secondLane)
				{
					continue;
				}
			}
			if (groupHierarchy.IsGroupingEnabled())
			{
				if (nodeDataCache[secondIndex].GroupNode != nodeDataCache[firstIndex].GroupNode)
				{
					continue;
				}
				sbyte firstType = (sbyte)nodeDataCache[firstIndex].Type;
				sbyte secondType = (sbyte)nodeDataCache[secondIndex].Type;
				if (firstType == (sbyte) NodeDataType.GroupBegin || firstType == (sbyte) NodeDataType.GroupEnd || secondType == (sbyte) NodeDataType.GroupBegin || secondType == (sbyte) NodeDataType.GroupEnd)
				{
					continue;
				}
			}
			int currentCrossings = 0;
			int swappedCrossings = 0;
			if (inEdges)
			{
				currentCrossings = CountInCrossings(first, second, nodePositions);
				if (outEdges || currentCrossings > 0)
				{
					swappedCrossings = CountInCrossings(second, first, nodePositions);
				}
			}
			if (outEdges)
			{
				currentCrossings += CountOutCrossings(first, second, nodePositions);
				if (inEdges || currentCrossings > 0)
				{
					swappedCrossings += CountOutCrossings(second, first, nodePositions);
				}
			}
			if (currentCrossings >= swappedCrossings)
			{
				if (currentCrossings > swappedCrossings)
				{
					swapped = true;
					int position = nodePositions[firstIndex];
					nodePositions[firstIndex] = nodePositions[secondIndex];
					nodePositions[secondIndex] = position;
					rightCell.Info = first;
					leftCell.Info = second;
					outEdgesChanged |= (first.OutDegree > 0 || second.OutDegree > 0);
					inEdgesChanged |= (first.InDegree > 0 || second.InDegree > 0);
					RestoreEdgeOrder(first, inEdges ? inEdgeSideComparer : null, outEdges ? outEdgeSideComparer : null, moveLastToFront: true);
					RestoreEdgeOrder(second, inEdges ? inEdgeSideComparer : null, outEdges ? outEdgeSideComparer : null, moveLastToFront: false);
				}
				else
				{
					int currentSameLayerCrossings = CountSameLayerCrossings(first, second, true, true, nodePositions);
					int swappedSameLayerCrossings = CountSameLayerCrossings(second, first, true, true, nodePositions);
					// A tie swaps only when both edge directions are counted. That happens in
					// TransposeRange, not in the single-direction calls made by the layer sorts.
					if (swappedSameLayerCrossings < currentSameLayerCrossings || (swappedSameLayerCrossings == currentSameLayerCrossings && inEdges && outEdges))
					{
						int position = nodePositions[firstIndex];
						nodePositions[firstIndex] = nodePositions[secondIndex];
						nodePositions[secondIndex] = position;
						rightCell.Info = first;
						leftCell.Info = second;
						outEdgesChanged |= (first.OutDegree > 0 || second.OutDegree > 0);
						inEdgesChanged |= (first.InDegree > 0 || second.InDegree > 0);
						RestoreEdgeOrder(first, inEdges ? inEdgeSideComparer : null, outEdges ? outEdgeSideComparer : null, moveLastToFront: true);
						RestoreEdgeOrder(second, inEdges ? inEdgeSideComparer : null, outEdges ? outEdgeSideComparer : null, moveLastToFront: false);
					}
				}
			}
		}
		return (sbyte)((swapped ? 4 : 0) | (inEdgesChanged ? 2 : 0) | (outEdgesChanged ? 1 : 0));
	}

	/// <summary>
	/// Returns whether the pair starting at this node lies inside a bus group when walking left to
	/// right. When not yet skipping, a group begin whose group node has a bus starts skipping.
	/// While skipping, a group end stops it; otherwise the state carries on. Without grouping the
	/// result is false.
	/// </summary>
	private bool IsWithinBusForward(int nodeIndex, bool skipping)
	{
		if (groupHierarchy.IsGroupingEnabled())
		{
			if (!skipping)
			{
				if (nodeDataCache[nodeIndex].Type == NodeDataType.GroupBegin && busSupport.HasBusFor(nodeDataCache[nodeIndex].GroupNode))
				{
					return true;
				}
			}
			else if (nodeDataCache[nodeIndex].Type == NodeDataType.GroupEnd)
			{
				return false;
			}
			return skipping;
		}
		return false;
	}

	/// <summary>
	/// Mirror of IsWithinBusForward for right-to-left walks: a group end with a bus starts
	/// skipping, and a group begin ends it.
	/// </summary>
	private bool IsWithinBusBackward(int nodeIndex, bool skipping)
	{
		if (groupHierarchy.IsGroupingEnabled())
		{
			if (!skipping)
			{
				if (nodeDataCache[nodeIndex].Type == NodeDataType.GroupEnd && busSupport.HasBusFor(nodeDataCache[nodeIndex].GroupNode))
				{
					return true;
				}
			}
			else if (nodeDataCache[nodeIndex].Type == NodeDataType.GroupBegin)
			{
				return false;
			}
			return skipping;
		}
		return false;
	}

	/// <summary>
	/// Brings a node's in-edge and out-edge lists back into comparer order by rotating them. With
	/// moveLastToFront, the last edge moves to the front while the first edge compares greater than
	/// the last. Otherwise the first edge moves behind the last under the same test. Each
	/// ChangeEdge uses the edge's own neighbour in its other endpoint's list as reference, so only
	/// this node's list changes. A null comparer or a degree below 2 leaves that list alone.
	/// </summary>
	private void RestoreEdgeOrder(Node node, IComparer<object> inComparer, IComparer<object> outComparer, bool moveLastToFront)
	{
		if (moveLastToFront)
		{
			if (inComparer != null && node.InDegree > 1)
			{
				Edge firstEdge = node.FirstInEdge;
				// Example: keys 2, 3, 1. First 2 is greater than last 1, so 1 moves to the front,
				// giving 1, 2, 3. Then 1 is below 3 and the loop stops.
				for (Edge lastEdge = node.LastInEdge; inComparer.Compare(firstEdge, lastEdge) > 0; lastEdge = node.LastInEdge)
				{
					// The reference is the edge's own next or previous out-edge, so its place in
					// the source's out-list is kept.
					if (lastEdge.NextOutEdge != null)
					{
						currentGraph.ChangeEdge(lastEdge, lastEdge.NextOutEdge, firstEdge, GraphElementInsertion.Before, GraphElementInsertion.Before);
					}
					else
					{
						currentGraph.ChangeEdge(lastEdge, lastEdge.PrevOutEdge, firstEdge, GraphElementInsertion.After, GraphElementInsertion.Before);
					}
				}
			}
			if (outComparer != null && node.OutDegree > 1)
			{
				Edge firstEdge = node.FirstOutEdge;
				for (Edge lastEdge = node.LastOutEdge; outComparer.Compare(firstEdge, lastEdge) > 0; lastEdge = node.LastOutEdge)
				{
					if (lastEdge.NextInEdge != null)
					{
						currentGraph.ChangeEdge(lastEdge, firstEdge, lastEdge.NextInEdge, GraphElementInsertion.Before, GraphElementInsertion.Before);
					}
					else
					{
						currentGraph.ChangeEdge(lastEdge, firstEdge, lastEdge.PrevInEdge, GraphElementInsertion.Before, GraphElementInsertion.After);
					}
				}
			}
		}
		else
		{
			if (inComparer != null && node.InDegree > 1)
			{
				Edge lastEdge = node.LastInEdge;
				for (Edge firstEdge = node.FirstInEdge; inComparer.Compare(firstEdge, lastEdge) > 0; firstEdge = node.FirstInEdge)
				{
					if (firstEdge.NextOutEdge != null)
					{
						currentGraph.ChangeEdge(firstEdge, firstEdge.NextOutEdge, lastEdge, GraphElementInsertion.Before, GraphElementInsertion.After);
					}
					else
					{
						currentGraph.ChangeEdge(firstEdge, firstEdge.PrevOutEdge, lastEdge, GraphElementInsertion.After, GraphElementInsertion.After);
					}
				}
			}
			if (outComparer != null && node.OutDegree > 1)
			{
				Edge lastEdge = node.LastOutEdge;
				for (Edge firstEdge = node.FirstOutEdge; outComparer.Compare(firstEdge, lastEdge) > 0; firstEdge = node.FirstOutEdge)
				{
					if (firstEdge.NextInEdge != null)
					{
						currentGraph.ChangeEdge(firstEdge, lastEdge, firstEdge.NextInEdge, GraphElementInsertion.After, GraphElementInsertion.Before);
					}
					else
					{
						currentGraph.ChangeEdge(firstEdge, lastEdge, firstEdge.PrevInEdge, GraphElementInsertion.After, GraphElementInsertion.After);
					}
				}
			}
		}
	}

	/// <summary>
	/// Adds up the same-layer measure over the selected edge directions.
	/// </summary>
	private int CountSameLayerCrossings(Node node, Node other, bool inEdges, bool outEdges, int[] nodePositions)
	{
		int crossings = 0;
		if (inEdges)
		{
			crossings = CountSameLayerInCrossings(node, other, nodePositions);
		}
		if (outEdges)
		{
			crossings += CountSameLayerOutCrossings(node, other, nodePositions);
		}
		return crossings;
	}

	/// <summary>
	/// Adds +1 for each same-layer peer of node that lies to its right and -1 for each peer to its
	/// left, ignoring other. A peer is found through the dummy source's other out-edge. Example:
	/// node at 3 with peers at 5 and 1 gives 0; with peers at 5 and 6 it gives 2. The value is
	/// signed, so it only means something when compared with the neighbour's value.
	/// </summary>
	private int CountSameLayerInCrossings(Node node, Node other, int[] nodePositions)
	{
		int crossings = 0;
		int position = nodePositions[node.Index];
		for (Edge edge = node.FirstInEdge; edge != null; edge = edge.NextInEdge)
		{
			if (nodeLayers[edge.Source.Index] < 0)
			{
				Node peer = edge.NextOutEdge?.Target ?? edge.PrevOutEdge.Target;
				if (peer != other)
				{
					int difference = nodePositions[peer.Index] - position;
					crossings += ((difference > 0) ? 1 : ((difference < 0) ? -1 : 0));
				}
			}
		}
		return crossings;
	}

	/// <summary>
	/// Same measure, taken through dummies that are targets of node's out-edges.
	/// </summary>
	private int CountSameLayerOutCrossings(Node node, Node other, int[] nodePositions)
	{
		int crossings = 0;
		int position = nodePositions[node.Index];
		for (Edge edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
		{
			if (nodeLayers[edge.Target.Index] < 0)
			{
				Node peer = edge.NextInEdge?.Source ?? edge.PrevInEdge.Source;
				if (peer != other)
				{
					int difference = nodePositions[peer.Index] - position;
					crossings += ((difference > 0) ? 1 : ((difference < 0) ? -1 : 0));
				}
			}
		}
		return crossings;
	}

	/// <summary>
	/// Counts crossings between the out-edges of node and other when node stands left of other. It
	/// merges both edge lists, which must already be sorted left to right. Each edge of other that
	/// comes first raises passed; each edge of node that comes first crosses all passed edges.
	/// Example: node targets 2 and 5, other targets 1 and 3. 1 passes, 2 adds 1, 3 passes, 5 adds
	/// 2, for a total of 3. Same-layer edges between node and other are skipped.
	/// </summary>
	private int CountOutCrossings(Node node, Node other, int[] nodePositions)
	{
		Edge edge = node.FirstOutEdge;
		Edge otherEdge = other.FirstOutEdge;
		int passed = 0;
		int crossings = 0;
		while (edge != null && otherEdge != null)
		{
			bool edgeFirst = true;
			// A same-layer edge is placed by where its peer lies. A peer left of node puts the
			// edge before ordinary edges.
			if (nodeLayers[edge.Target.Index] < 0)
			{
				Edge partner = edge.NextInEdge ?? edge.PrevInEdge;
				Node peer = partner.Source;
				if (peer == other)
				{
					edge = edge.NextOutEdge;
					continue;
				}
				bool peerBefore = nodePositions[peer.Index] < nodePositions[node.Index];
				if (nodeLayers[otherEdge.Target.Index] < 0)
				{
					Edge otherPartner = otherEdge.NextInEdge ?? otherEdge.PrevInEdge;
					Node otherPeer = otherPartner.Source;
					if (otherPeer == node)
					{
						otherEdge = otherEdge.NextOutEdge;
						continue;
					}
					// Both same-layer edges head the same way, so the one whose peer lies further
					// right comes first. Equal peers fall back to the partners' source side, then
					// to their rank.
					if ((nodePositions[otherPeer.Index] < nodePositions[other.Index]) == peerBefore)
					{
						int difference = nodePositions[peer.Index] - nodePositions[otherPeer.Index];
						if (difference == 0)
						{
							int partnerIndex = partner.Index;
							int otherPartnerIndex = otherPartner.Index;
							sbyte side = sourceSides[partnerIndex];
							sbyte otherSide = sourceSides[otherPartnerIndex];
							if (side != -2 && otherSide != -2)
							{
								if (side < otherSide)
								{
									edgeFirst = false;
								}
								else if (side == otherSide)
								{
									int rank = sourceRanks[partnerIndex];
									int otherRank = sourceRanks[otherPartnerIndex];
									if (rank != 0 && otherRank != 0 && rank < otherRank)
									{
										edgeFirst = false;
									}
								}
							}
						}
						else
						{
							edgeFirst = (difference > 0);
						}
					}
					else
					{
						edgeFirst = peerBefore;
					}
				}
				else
				{
					edgeFirst = peerBefore;
				}
			}
			else if (nodeLayers[otherEdge.Target.Index] < 0)
			{
				// When only other's edge is same-layer, node's edge comes first unless other's
				// peer lies left of node.
				Node otherPeer = otherEdge.NextInEdge?.Source ?? otherEdge.PrevInEdge.Source;
				if (otherPeer == node)
				{
					otherEdge = otherEdge.NextOutEdge;
					continue;
				}
				edgeFirst = (nodePositions[otherPeer.Index] >= nodePositions[node.Index]);
			}
			else
			{
				int position = nodePositions[edge.Target.Index];
				int otherPosition = nodePositions[otherEdge.Target.Index];
				// Equal targets are broken by target side, then by rank when both ranks are
				// non-zero. An unset side on either edge keeps node's edge first, which counts no
				// crossing.
				if (position == otherPosition)
				{
					int edgeIndex = edge.Index;
					int otherEdgeIndex = otherEdge.Index;
					sbyte side = targetSides[edgeIndex];
					sbyte otherSide = targetSides[otherEdgeIndex];
					if (side != -2 && otherSide != -2)
					{
						if (side > otherSide)
						{
							edgeFirst = false;
						}
						else if (side == otherSide)
						{
							int rank = targetRanks[edgeIndex];
							int otherRank = targetRanks[otherEdgeIndex];
							if (rank != 0 && otherRank != 0 && rank > otherRank)
							{
								edgeFirst = false;
							}
						}
					}
				}
				else
				{
					edgeFirst = (position < otherPosition);
				}
			}
			if (edgeFirst)
			{
				crossings += passed;
				edge = edge.NextOutEdge;
			}
			else
			{
				passed++;
				otherEdge = otherEdge.NextOutEdge;
			}
		}
		// Edges of node that are left after other's list ends lie right of every passed edge. The
		// exception is same-layer edges leading to other.
		if (passed > 0)
		{
			for (; edge != null; edge = edge.NextOutEdge)
			{
				if (nodeLayers[edge.Target.Index] < 0)
				{
					if ((edge.NextInEdge?.Source ?? edge.PrevInEdge.Source) != other)
					{
						crossings += passed;
					}
				}
				else
				{
					crossings += passed;
				}
			}
		}
		return crossings;
	}

	/// <summary>
	/// Same merge as CountOutCrossings, run over in-edges. It compares source positions and source
	/// sides and ranks, and finds dummy partners through out-edges.
	/// </summary>
	private int CountInCrossings(Node node, Node other, int[] nodePositions)
	{
		Edge edge = node.FirstInEdge;
		Edge otherEdge = other.FirstInEdge;
		int passed = 0;
		int crossings = 0;
		while (edge != null && otherEdge != null)
		{
			bool edgeFirst = true;
			if (nodeLayers[edge.Source.Index] < 0)
			{
				Edge partner = edge.NextOutEdge ?? edge.PrevOutEdge;
				Node peer = partner.Target;
				if (peer == other)
				{
					edge = edge.NextInEdge;
					continue;
				}
				bool peerBefore = nodePositions[peer.Index] < nodePositions[node.Index];
				if (nodeLayers[otherEdge.Source.Index] < 0)
				{
					Edge otherPartner = otherEdge.NextOutEdge ?? otherEdge.PrevOutEdge;
					Node otherPeer = otherPartner.Target;
					if (otherPeer == node)
					{
						otherEdge = otherEdge.NextInEdge;
						continue;
					}
					if ((nodePositions[otherPeer.Index] < nodePositions[other.Index]) == peerBefore)
					{
						int difference = nodePositions[peer.Index] - nodePositions[otherPeer.Index];
						if (difference == 0)
						{
							int partnerIndex = partner.Index;
							int otherPartnerIndex = otherPartner.Index;
							sbyte side = targetSides[partnerIndex];
							sbyte otherSide = targetSides[otherPartnerIndex];
							if (side != -2 && otherSide != -2)
							{
								if (side < otherSide)
								{
									edgeFirst = false;
								}
								else if (side == otherSide)
								{
									int rank = targetRanks[partnerIndex];
									int otherRank = targetRanks[otherPartnerIndex];
									if (rank != 0 && otherRank != 0 && rank < otherRank)
									{
										edgeFirst = false;
									}
								}
							}
						}
						else
						{
							edgeFirst = (difference > 0);
						}
					}
					else
					{
						edgeFirst = peerBefore;
					}
				}
				else
				{
					edgeFirst = peerBefore;
				}
			}
			else if (nodeLayers[otherEdge.Source.Index] < 0)
			{
				Node otherPeer = otherEdge.NextOutEdge?.Target ?? otherEdge.PrevOutEdge.Target;
				if (otherPeer == node)
				{
					otherEdge = otherEdge.NextInEdge;
					continue;
				}
				edgeFirst = (nodePositions[otherPeer.Index] >= nodePositions[node.Index]);
			}
			else
			{
				int position = nodePositions[edge.Source.Index];
				int otherPosition = nodePositions[otherEdge.Source.Index];
				if (position == otherPosition)
				{
					int edgeIndex = edge.Index;
					int otherEdgeIndex = otherEdge.Index;
					sbyte side = sourceSides[edgeIndex];
					sbyte otherSide = sourceSides[otherEdgeIndex];
					if (side != -2 && otherSide != -2)
					{
						if (side > otherSide)
						{
							edgeFirst = false;
						}
						else if (side == otherSide)
						{
							int rank = sourceRanks[edgeIndex];
							int otherRank = sourceRanks[otherEdgeIndex];
							if (rank != 0 && otherRank != 0 && rank > otherRank)
							{
								edgeFirst = false;
							}
						}
					}
				}
				else
				{
					edgeFirst = (position < otherPosition);
				}
			}
			if (edgeFirst)
			{
				crossings += passed;
				edge = edge.NextInEdge;
			}
			else
			{
				passed++;
				otherEdge = otherEdge.NextInEdge;
			}
		}
		if (passed > 0)
		{
			for (; edge != null; edge = edge.NextInEdge)
			{
				if (nodeLayers[edge.Source.Index] < 0)
				{
					if ((edge.NextOutEdge?.Target ?? edge.PrevOutEdge.Target) != other)
					{
						crossings += passed;
					}
				}
				else
				{
					crossings += passed;
				}
			}
		}
		return crossings;
	}

	/// <summary>
	/// Splits each layer into incremental and fixed nodes by the provider's boolean, keeping both
	/// in layer order. Each incremental node is moved to the front of the graph's node sequence,
	/// which is what IsIncremental's index test depends on. Layers without incremental nodes get
	/// null in both arrays. With no incremental node at all, the arrays stay null and the count is
	/// 0. It returns true in both cases.
	/// </summary>
	private bool CollectIncrementalNodes(LayoutGraph layoutGraph, ILayers layerStructure, IDataProvider incrementalProvider)
	{
		Node[][] incrementalPerLayer = new Node[layerStructure.Size()][];
		Node[][] fixedPerLayer = new Node[layerStructure.Size()][];
		int firstLayer = int.MaxValue;
		int lastLayer = 0;
		int count = 0;
		// Reused for every layer and cleared at the start of each one.
		IList<object> incrementalList = new ObjectArrayList(120);
		IList<object> fixedList = new ObjectArrayList(120);
		for (int layer = 0; layer < layerStructure.Size(); layer++)
		{
			incrementalList.Clear();
			fixedList.Clear();
			for (ListCell cell = layerStructure.GetLayer(layer).List.FirstCell; cell != null; cell = cell.Succ())
			{
				Node node = (Node)cell.Info;
				if (incrementalProvider.GetBool(node))
				{
					incrementalList.Add(node);
					layoutGraph.MoveToFirst(node);
				}
				else
				{
					fixedList.Add(node);
				}
			}
			if (incrementalList.Count <= 0)
			{
				continue;
			}
			if (fixedList.Count > 0)
			{
				Node[] fixedArray = (Node[])CollectionExtensions.CopyToArray(fixedList, new Node[fixedList.Count]);
				fixedPerLayer[layer] = fixedArray;
			}
			// Tracks the first and last layers that hold incremental nodes. Sweep limits its
			// incremental passes to this range.
			if (layer < firstLayer)
			{
				firstLayer = layer;
			}
			lastLayer = layer;
			Node[] incrementalArray = (Node[])CollectionExtensions.CopyToArray(incrementalList, new Node[incrementalList.Count]);
			incrementalPerLayer[layer] = incrementalArray;
			count += incrementalArray.Length;
		}
		if (count > 0)
		{
			incrementalNodes = incrementalPerLayer;
			incrementalNodeCount = count;
			firstIncrementalLayer = firstLayer;
			lastIncrementalLayer = lastLayer;
			fixedNodes = fixedPerLayer;
			return true;
		}
		incrementalNodeCount = 0;
		incrementalNodes = (fixedNodes = null);
		return true;
	}

	/// <summary>
	/// Valid only after CollectIncrementalNodes has moved the incremental nodes to the front. With
	/// a count of 0, no node counts as incremental.
	/// </summary>
	private bool IsIncremental(Node node)
	{
		return node.Index < incrementalNodeCount;
	}

	/// <summary>
	/// Returns the constraint support object only when the sequence constraint provider yields a
	/// non-empty constraint graph. Otherwise it returns null, which turns all constraint handling
	/// off.
	/// </summary>
	private static INodeOrdering GetNodeOrdering(Graph sourceGraph)
	{
		IDataProvider dataProvider = sourceGraph.GetDataProvider(SequenceConstraintsKeys.SequenceConstraintsKey);
		if (dataProvider == null)
		{
			return null;
		}
		Graph constraintGraph = (Graph)dataProvider.Get(sourceGraph);
		if (constraintGraph != null && !constraintGraph.Empty)
		{
			return (INodeOrdering)sourceGraph.GetDataProvider(HierarchicLayoutCore.ConstraintSupportDpKey).Get(sourceGraph);
		}
		return null;
	}

	/// <summary>
	/// Sets up the working state, searches for a low-crossing order and writes it into glayers. It
	/// collects incremental nodes and returns early, changing nothing, when the provider marks
	/// none. It then adds a dummy per same-layer edge, caches node data and crossing costs, applies
	/// constraint or lane order, and builds the edge comparers. A DFS start order and
	/// SweepUntilStable follow, then randomized rounds that keep the best positions. Finally it
	/// re-sorts by constraints or lanes, releases fields, removes dummies and copies the order
	/// back. itemFactory only creates the dummy edges.
	/// </summary>
	public virtual void SequenceNodeLayers(LayoutGraph graph, ILayers glayers, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory)
	{
		groupHierarchy = (GroupHierarchy)graph.GetDataProvider(HierarchicLayoutCore.GroupingSupportDpKey).Get(graph);
		nodeOrdering = GetNodeOrdering(graph);
		recursiveEdgeStage = RecursiveEdgeStage.GetRecursiveEdgeStage(graph);
		busSupport = BusStructureSupport.GetInstance(graph);
		// The cap of 50 under constraints applies to this run only; the configured value stays as
		// it is.
		int rounds = randomizationRounds;
		if (nodeOrdering != null)
		{
			rounds = SystemMath.Min(randomizationRounds, 50);
		}
		IDataProvider incrementalProvider = graph.GetDataProvider(HierarchicLayoutCore.IncrementalNodesDpKey);
		// CollectIncrementalNodes returns true, so this returns whenever the provider exists but
		// marks no node. The layers then keep their existing order.
		if (incrementalProvider != null && CollectIncrementalNodes(graph, glayers, incrementalProvider) && incrementalNodeCount == 0)
		{
			return;
		}
		abortHandler = AbortHandler.GetFromGraph(graph);
		layers = new YList[glayers.Size()];
		int maxDegree = 0;
		ArrayList dummyNodes = new ArrayList();
		int sameLayerEdgeCount = 0;
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			INodeData nodeData = layoutDataProvider.GetNodeData(nodeCursor.Node);
			sameLayerEdgeCount += nodeData.SameLayerEdgeCount();
			nodeCursor.Next();
		}
		// Each same-layer edge is reported by both of its end nodes, so half the sum is the number
		// of dummies created below, and each dummy needs a slot. Example: two same-layer edges
		// give a sum of 4 and two extra slots.
		nodeLayers = new int[graph.N + sameLayerEdgeCount / 2];
		positions = new int[graph.N + sameLayerEdgeCount / 2];
		// With grouping, node data is cached by index for the transposition checks. Dummies
		// created below are never placed in a layer list, so they do not need an entry.
		if (groupHierarchy.IsGroupingEnabled())
		{
			nodeDataCache = new INodeData[graph.N];
			INodeCursor groupCursor = graph.GetNodeCursor();
			while (groupCursor.Ok)
			{
				INodeData cachedData = layoutDataProvider.GetNodeData(groupCursor.Node);
				nodeDataCache[groupCursor.Node.Index] = cachedData;
				groupCursor.Next();
			}
		}
		for (int layer = 0; layer < glayers.Size(); layer++)
		{
			layers[layer] = new YList();
			int position = 0;
			for (ListCell cell = glayers.GetLayer(layer).List.FirstCell; cell != null; cell = cell.Succ())
			{
				Node node = (Node)cell.Info;
				INodeData layerNodeData = layoutDataProvider.GetNodeData(node);
				if (layerNodeData.SameLayerEdgeCount() > 0)
				{
					for (ListCell sameLayerCell = layerNodeData.FirstSameLayerEdgeCell; sameLayerCell != null; sameLayerCell = sameLayerCell.Succ())
					{
						Edge edge = (Edge)sameLayerCell.Info;
						IEdgeData edgeData = layoutDataProvider.GetEdgeData(edge);
						// Only the source end creates the dummy, so each same-layer edge gets
						// exactly one.
						if (edge.Source == node)
						{
							Node dummy = graph.CreateNode();
							dummyNodes.Add(dummy);
							// An upper same-layer edge becomes a dummy with out-edges to both
							// ends. Otherwise both ends get an edge into the dummy. Either way the
							// dummy joins no layer list.
							if (edgeData.UpperSameLayerEdge)
							{
								itemFactory.CreateReverseDummyEdge(dummy, node, edge, false, true);
								itemFactory.CreateDummyEdge(dummy, edge.Target, edge, false, true);
								// maxDegree sizes edgeValueBuffer, where ComputeMedian stores one
								// value per edge of a node. It therefore has to cover degrees
								// raised by the new dummy edges.
								maxDegree = SystemMath.Max(maxDegree, edge.Target.InDegree);
							}
							else
							{
								itemFactory.CreateDummyEdge(node, dummy, edge, true, false);
								itemFactory.CreateReverseDummyEdge(edge.Target, dummy, edge, true, false);
								maxDegree = SystemMath.Max(maxDegree, edge.Target.OutDegree);
							}
							maxDegree = SystemMath.Max(2, maxDegree);
							// A dummy gets position -1 and layer -(layer + 1), so even a dummy of
							// layer 0 gets a negative marker, -1. Every dummy check tests
							// nodeLayers < 0.
							positions[dummy.Index] = -1;
							nodeLayers[dummy.Index] = -(layer + 1);
						}
					}
				}
				maxDegree = SystemMath.Max(maxDegree, SystemMath.Max(node.InDegree, node.OutDegree));
				layers[layer].AddLast(node);
				positions[node.Index] = position;
				nodeLayers[node.Index] = layer;
				position++;
			}
		}
		openedByLower = new YList();
		openedByUpper = new YList();
		upperSameLayerCells = new YList();
		lowerSameLayerCells = new YList();
		nodeBuffer = new Node[graph.NodeCount];
		nodeValues = new float[graph.NodeCount];
		// Each edge slot gets one detached list cell, created in the pool list and popped off at
		// once. The crossing sweeps link these cells into their open lists instead of allocating
		// new ones.
		edgeCells = new ListCell[graph.E];
		crossingCosts = new double[graph.E];
		YList cellPool = new YList();
		int cellIndex = graph.E - 1;
		IEdgeCursor edgeCursor = graph.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			crossingCosts[edgeCursor.Edge.Index] = layoutDataProvider.GetEdgeData(edgeCursor.Edge).CrossingCost;
			edgeCells[cellIndex] = cellPool.AddFirst(null);
			cellPool.Pop();
			edgeCursor.Next();
			cellIndex--;
		}
		// Two spare slots beyond the largest degree seen.
		edgeValueBuffer = new float[maxDegree + 2];
		nodeValueComparer = new NodeValueComparer(nodeValues);
		// With node ordering, the layers are exposed through a temporary data provider while
		// AssignLayers runs. SortOrders then fills orderOffsets and orderRanges, which later map
		// each node's sort value into its allowed range.
		if (nodeOrdering != null)
		{
			orderRanges = new int[graph.NodeCount];
			orderOffsets = new int[graph.NodeCount];
			graph.AddDataProvider(SequenceConstraintFilter.LayersDpKey, zaldaNia.Algorithms.Util.DataProviders.CreateConstantDataProvider(glayers));
			nodeOrdering.AssignLayers(graph, layoutDataProvider, true);
			graph.RemoveDataProvider(SequenceConstraintFilter.LayersDpKey);
			nodeOrdering.SortOrders(graph, orderOffsets, orderRanges);
			constraintComparer = nodeOrdering.CreateComparer(graph, layers, positions);
			for (int layerIndex = 0; layerIndex < layers.Length; layerIndex++)
			{
				SortLayer(layers[layerIndex], positions, constraintComparer);
			}
		}
		else if (AssignSwimlanes(graph, layers, layoutDataProvider))
		{
			// Swimlanes are used only when there is no node ordering. Each layer is sorted by lane
			// first.
			swimlaneOrderComparer = new EdgeOrderComparers.LayerNodeComparer(swimlaneIndices);
			for (int layerIndex = 0; layerIndex < layers.Length; layerIndex++)
			{
				SortLayer(layers[layerIndex], positions, swimlaneOrderComparer);
			}
		}
		currentGraph = graph;
		currentDataProvider = layoutDataProvider;
		try
		{
			// The port comparers serve crossing counts and the layer sorts; the side comparers
			// serve transposition.
			EdgeOrderComparers comparers = CreateEdgeComparers(graph, glayers, layoutDataProvider, positions, nodeLayers);
			inEdgePortComparer = comparers.CreatePortComparer(false, layoutDataProvider);
			outEdgePortComparer = comparers.CreatePortComparer(true, layoutDataProvider);
			outEdgeSideComparer = comparers.CreateSideComparer(true);
			inEdgeSideComparer = comparers.CreateSideComparer(false);
			inEdgeComparer = inEdgePortComparer;
			outEdgeComparer = outEdgePortComparer;
			long startTime = LangSupport.GetFixedTimeMillis();
			// Fixed seed, so the same input gives the same order on every run.
			RandomSampler random = new RandomSampler(666L);
			// The first start order comes from a DFS without randomness. Group and bus order are
			// enforced before the first sweep.
			OrderLayerNodes(graph, layers, positions, null);
			groupHierarchy.SortLayerNodes(layers, positions, true);
			if (busSupport != null)
			{
				busSupport.OrderLayers(layers, positions);
			}
			// Snapshot of the best positions. Only positions are copied; RestorePositions rebuilds
			// the layer lists from them.
			int[] bestPositions = new int[positions.Length];
			double bestCrossings = SweepUntilStable(random, layoutDataProvider);
			CopyPositions(positions, bestPositions);
			// Randomized rounds run only when the first result still has crossings and the time
			// budget is not used up.
			if (LangSupport.GetFixedTimeMillis() - startTime < maximalDuration && bestCrossings > 0.0)
			{
				for (int round = 0; round < rounds; round++)
				{
					if (!(bestCrossings > 0.0) || LangSupport.GetFixedTimeMillis() - startTime >= maximalDuration)
					{
						break;
					}
					// An abort zeroes the time budget, so the loop stops at the next check.
					// SweepUntilStable also returns MaxValue on abort, so this round cannot
					// replace the best. The zero budget stays on the instance.
					if (abortHandler.Check())
					{
						maximalDuration = 0L;
					}
					// Rounds 0 and 1 of every four restart from a random DFS. Rounds 2 and 3
					// assign random sort values per layer.
					if ((round & 3) < 2)
					{
						OrderLayerNodes(graph, layers, positions, random);
					}
					else
					{
						for (int layerIndex = 0; layerIndex < layers.Length; layerIndex++)
						{
							if (incrementalNodeCount == 0)
							{
								// Plain random values shuffle each layer uniformly.
								if (swimlaneIndices == null && nodeOrdering == null)
								{
									for (int valueIndex = 0; valueIndex < nodeValues.Length; valueIndex++)
									{
										nodeValues[valueIndex] = random.NextFloat();
									}
								}
								else if (swimlaneIndices != null)
								{
									// A laned node gets a value in [2(lane+1), 2(lane+1)+1), which
									// keeps lanes apart and in order. An unlaned node is spread
									// over the whole range. Example: with a maximum lane of 2,
									// unlaned nodes fall in [0, 6) and lane 1 falls in [4, 5).
									for (int valueIndex = 0; valueIndex < nodeValues.Length; valueIndex++)
									{
										int lane = swimlaneIndices[valueIndex];
										if (lane < 0)
										{
											nodeValues[valueIndex] = random.NextFloat() * (swimlaneMaxIndex[layerIndex] + 1) * 2;
										}
										else
										{
											nodeValues[valueIndex] = random.NextFloat() + (lane + 1) * 2;
										}
									}
								}
								else
								{
									for (int valueIndex = 0; valueIndex < nodeValues.Length; valueIndex++)
									{
										// Random value inside each node's constraint range: its
										// offset plus a random fraction of its range.
										nodeValues[valueIndex] = random.NextFloat() * orderRanges[valueIndex] + orderOffsets[valueIndex];
									}
								}
								SortLayer(layers[layerIndex], positions, nodeValueComparer);
							}
							else
							{
								// In incremental mode, fixed nodes get evenly spaced values in (0,
								// 1) in their current order, and incremental nodes get random
								// ones. Only incremental nodes move relative to fixed ones.
								// Example: 5 nodes with 2 incremental give step 0.25 and fixed
								// values 0.25, 0.5 and 0.75.
								int fixedCount = 0;
								if (incrementalNodes[layerIndex] != null && incrementalNodes[layerIndex].Length != 0)
								{
									float step = 1f / (1 + layers[layerIndex].Count - incrementalNodes[layerIndex].Length);
									for (ListCell layerCell = layers[layerIndex].FirstCell; layerCell != null; layerCell = layerCell.Succ())
									{
										int index = ((Node)layerCell.Info).Index;
										if (index < incrementalNodeCount)
										{
											nodeValues[index] = random.NextFloat();
										}
										else
										{
											nodeValues[index] = step * (++fixedCount);
										}
									}
									SortLayer(layers[layerIndex], positions, nodeValueComparer);
									// Sorting by lane afterwards puts the lanes back in order
									// after the random sort.
									if (swimlaneIndices != null)
									{
										SortLayer(layers[layerIndex], positions, swimlaneOrderComparer);
									}
								}
							}
						}
						// The constraint comparer is built from the current positions, so it is
						// rebuilt before layers with incremental nodes are re-sorted.
						if (incrementalNodeCount != 0 && nodeOrdering != null)
						{
							constraintComparer = nodeOrdering.CreateComparer(graph, layers, positions);
							for (int layerIndex = 0; layerIndex < layers.Length; layerIndex++)
							{
								if (incrementalNodes[layerIndex] != null && incrementalNodes[layerIndex].Length != 0)
								{
									SortLayer(layers[layerIndex], positions, constraintComparer);
								}
							}
						}
					}
					groupHierarchy.SortLayerNodes(layers, positions, true);
					if (busSupport != null)
					{
						busSupport.OrderLayers(layers, positions);
					}
					// A result is kept only if it beats the best so far; a tie keeps the earlier
					// order.
					double crossings = SweepUntilStable(random, layoutDataProvider);
					if (crossings < bestCrossings)
					{
						CopyPositions(positions, bestPositions);
						bestCrossings = crossings;
					}
				}
				// Rebuilds positions and layer lists from the best snapshot, even when the last
				// round was the best one.
				RestorePositions(bestPositions);
			}
			// Recursive edge ports and a final transposition act on the restored best order.
			if (recursiveEdgeStage != null)
			{
				recursiveEdgeStage.AssignRecursivePorts(layoutDataProvider, positions, layers, incrementalProvider);
			}
			if (transpositionEnabled && (!groupHierarchy.IsGroupingEnabled() || groupTranspositionEnabled))
			{
				TransposeAll(positions);
			}
		}
		finally
		{
			// Runs even when an exception escapes. Layers are sorted again by the constraint or
			// lane comparer so the final order respects them, and constraint priorities are
			// applied.
			if (nodeOrdering != null)
			{
				constraintComparer = nodeOrdering.CreateComparer(graph, layers, positions);
				for (int layerIndex = 0; layerIndex < layers.Length; layerIndex++)
				{
					SortLayer(layers[layerIndex], positions, constraintComparer);
				}
				nodeOrdering.ApplyPriorities(graph, layoutDataProvider, false);
			}
			else if (swimlaneOrderComparer != null)
			{
				for (int layerIndex = 0; layerIndex < layers.Length; layerIndex++)
				{
					SortLayer(layers[layerIndex], positions, swimlaneOrderComparer);
				}
			}
			// Helpers that use these fields work only between the setup above and this point.
			currentGraph = null;
			upperSameLayerCells = null;
			lowerSameLayerCells = null;
			openedByLower = null;
			openedByUpper = null;
			nodeValues = null;
			edgeCells = null;
			edgeValueBuffer = null;
			nodeBuffer = null;
			sourceSides = (targetSides = null);
			nodeValueComparer = null;
			sourceRanks = (targetRanks = null);
			inEdgePortComparer = null;
			outEdgePortComparer = null;
			outEdgeSideComparer = null;
			inEdgeSideComparer = null;
			inEdgeComparer = null;
			outEdgeComparer = null;
			swimlaneOrderComparer = null;
			swimlaneIndices = null;
		}
		// Dummies are removed once the layer lists are final; they were never part of any layer
		// list.
		for (int dummyIndex = 0; dummyIndex < dummyNodes.Count; dummyIndex++)
		{
			graph.RemoveNode((Node)dummyNodes[dummyIndex]);
		}
		// Writes each ordered list into its layer, then lets the group hierarchy apply its own
		// layer order.
		if (layers != null)
		{
			// With both bus support and node ordering, bus order is applied again after the
			// constraint sort in finally.
			if (busSupport != null && nodeOrdering != null)
			{
				busSupport.OrderLayers(layers, positions);
			}
			for (int layerIndex = 0; layerIndex < glayers.Size(); layerIndex++)
			{
				glayers.GetLayer(layerIndex).SetNodeOrder(layers[layerIndex]);
			}
			groupHierarchy.ApplyGroupLayerOrder(glayers);
		}
		positions = null;
		layers = null;
	}

	/// <summary>
	/// Holds a WeightHeuristic value; the setter admits only Barycenter and Median.
	/// </summary>
	private sbyte weightHeuristic;

	/// <summary>
	/// Sort key per node index, shared by NodeValueComparer and the two edge value comparers, and
	/// refilled by every sort step.
	/// </summary>
	private float[] nodeValues;

	/// <summary>
	/// Scratch space for ComputeMedian, sized to the largest degree plus two.
	/// </summary>
	private float[] edgeValueBuffer;

	/// <summary>
	/// Scratch array for SortLayer and ApplyPositions, sized to the node count including dummies.
	/// </summary>
	private Node[] nodeBuffer;

	/// <summary>
	/// Per node, the width of the value range the node ordering allows; always used together with
	/// orderOffsets.
	/// </summary>
	private int[] orderRanges;

	private int[] orderOffsets;

	/// <summary>
	/// One reusable list cell per edge index. Info holds the edge while it is open in a crossing
	/// sweep and is null otherwise.
	/// </summary>
	private ListCell[] edgeCells;

	/// <summary>
	/// Crossing cost per edge index.
	/// </summary>
	private double[] crossingCosts;

	/// <summary>
	/// Edges opened by the lower sweep and the upper sweep of CountCrossings.
	/// </summary>
	private YList openedByLower;

	private YList openedByUpper;

	/// <summary>
	/// Same-layer partner edges waiting for their second end, one list per side.
	/// </summary>
	private YList upperSameLayerCells;

	private YList lowerSameLayerCells;

	/// <summary>
	/// Side values stored in sourceSides and targetSides; the methods compare against the matching
	/// literal numbers.
	/// </summary>
	internal const sbyte LeftState = -1;

	internal const sbyte NeutralState = 0;

	internal const sbyte RightState = 1;

	internal const sbyte UnsetState = -2;

	/// <summary>
	/// Side of each edge at its source, -2 until set. It breaks ties and is shifted by 2 to index
	/// stateCosts.
	/// </summary>
	private sbyte[] sourceSides;

	private sbyte[] targetSides;

	/// <summary>
	/// Rank at the source, per edge; tie breaks treat 0 as no rank.
	/// </summary>
	private int[] sourceRanks;

	private int[] targetRanks;

	/// <summary>
	/// Default number of randomized restarts.
	/// </summary>
	private int randomizationRounds = 250;

	private IComparer<object> nodeValueComparer;

	/// <summary>
	/// The port comparers order edges for counting and for re-sorting a neighbouring layer after a
	/// transposition. The side comparers order edges inside a transposition.
	/// </summary>
	private IComparer<object> inEdgePortComparer;

	private IComparer<object> outEdgePortComparer;

	private IComparer<object> outEdgeSideComparer;

	private IComparer<object> inEdgeSideComparer;

	/// <summary>
	/// Comparers used by CountAllCrossings; SequenceNodeLayers sets them to the port comparers.
	/// </summary>
	private IComparer<object> inEdgeComparer;

	private IComparer<object> outEdgeComparer;

	private LayoutGraph currentGraph;

	private ILayoutDataProvider currentDataProvider;

	/// <summary>
	/// Working copy of the layer order as node lists; positions matches it after every sort.
	/// </summary>
	private YList[] layers;

	/// <summary>
	/// Layer index per node index, or -(layer + 1) for same-layer dummies.
	/// </summary>
	private int[] nodeLayers;

	/// <summary>
	/// Index within its layer per node, -1 for dummies. It serves as the sort tie breaker and feeds
	/// every crossing count.
	/// </summary>
	private int[] positions;

	/// <summary>
	/// Per layer, the incremental nodes and the fixed nodes in layer order. An entry is null for
	/// layers without incremental nodes, and both arrays are null when there are none.
	/// </summary>
	private Node[][] incrementalNodes;

	private Node[][] fixedNodes;

	private int firstIncrementalLayer;

	private int lastIncrementalLayer;

	/// <summary>
	/// Number of incremental nodes. Because they were moved to the front, this is also the index
	/// bound IsIncremental tests against.
	/// </summary>
	private int incrementalNodeCount = 0;

	/// <summary>
	/// Lane per node index, or -1; non-null only while swimlanes are active.
	/// </summary>
	internal int[] swimlaneIndices;

	/// <summary>
	/// Result bits of the transposition methods.
	/// </summary>
	private const sbyte AllEdgesChanged = 3;

	private const sbyte OutEdgesChanged = 1;

	private const sbyte InEdgesChanged = 2;

	private const sbyte NodesSwapped = 4;

	/// <summary>
	/// Per layer, the highest lane index, used to scale the values of nodes without a lane.
	/// </summary>
	internal int[] swimlaneMaxIndex;

	private bool transpositionEnabled = true;

	internal IComparer<object> swimlaneOrderComparer;

	private INodeOrdering nodeOrdering;

	private IComparer<object> constraintComparer;

	private RecursiveEdgeStage recursiveEdgeStage;

	private BusStructureSupport busSupport;

	private GroupHierarchy groupHierarchy;

	private INodeData[] nodeDataCache;

	/// <summary>
	/// Default time budget; it stays zero after an abort.
	/// </summary>
	private long maximalDuration = 10000L;

	private bool groupTranspositionEnabled;

	private AbortHandler abortHandler;

	/// <summary>
	/// Per-node cost sums by side, indexed by side + 2 and reset at the start of each sweep step.
	/// </summary>
	internal readonly double[] stateCosts;

	/// <summary>
	/// Smallest step SpreadFixedNodes puts between consecutive fixed nodes.
	/// </summary>
	private const float MinimumGap = 0.0001f;

	public SubgraphLayerSequencer()
	{
		stateCosts = new double[4];
	}

	/// <summary>
	/// Works out the lane of every node. A node with a swimlane descriptor takes its computed
	/// index. A fixed node without one inherits the lane of the last fixed node with a descriptor
	/// to its left in the same layer; other nodes stay -1. Lanes turn on only when some descriptor
	/// exists and the largest index is above 0, so a single lane 0 leaves them off. The group
	/// hierarchy may then adjust the per-layer maximum.
	/// </summary>
	internal virtual bool AssignSwimlanes(Graph laneGraph, YList[] layerLists, ILayoutDataProvider dataProvider)
	{
		int[] lanes = new int[laneGraph.N];
		for (int i = 0; i < lanes.Length; i++)
		{
			lanes[i] = -1;
		}
		int laneCount = 0;
		int maxLane = -1;
		for (int layer = 0; layer < layerLists.Length; layer++)
		{
			YList layerList = layerLists[layer];
			// Reset for each layer, so a fixed node at the left end, before any laned fixed node,
			// stays -1.
			int currentLane = -1;
			for (ListCell cell = layerList.FirstCell; cell != null; cell = cell.Succ())
			{
				Node node = (Node)cell.Info;
				bool isFixed = !IsIncremental(node);
				SwimlaneDescriptor descriptor = dataProvider.GetNodeData(node).SwimLaneDescriptor;
				if (descriptor != null)
				{
					laneCount++;
					int laneIndex = descriptor.ComputedLaneIndex;
					lanes[node.Index] = laneIndex;
					maxLane = SystemMath.Max(maxLane, laneIndex);
					if (isFixed)
					{
						currentLane = laneIndex;
					}
				}
				else if (isFixed)
				{
					lanes[node.Index] = currentLane;
				}
			}
		}
		if (laneCount > 0 && maxLane > 0)
		{
			swimlaneIndices = lanes;
			swimlaneMaxIndex = new int[layerLists.Length];
			for (int layer = 0; layer < swimlaneMaxIndex.Length; layer++)
			{
				swimlaneMaxIndex[layer] = maxLane;
			}
			if (groupHierarchy != null && groupHierarchy.IsGroupingEnabled())
			{
				groupHierarchy.ComputeOrderIndices(layerLists, lanes, swimlaneMaxIndex);
			}
			return true;
		}
		swimlaneIndices = null;
		swimlaneMaxIndex = null;
		return false;
	}

	/// <summary>
	/// Builds a start order with an undirected DFS whose PreVisit moves each node it reaches to the
	/// end of its layer, so each layer ends in discovery order. With a random sampler, the start
	/// node and edge order are random and positions are zeroed first. Without one, the DFS starts
	/// at the first node of the first non-empty layer. Edges are then re-sorted with the centered
	/// side comparers. Afterwards each layer is sorted by constraint or lane, or simply numbered.
	/// </summary>
	internal virtual void OrderLayerNodes(Graph orderGraph, YList[] layerLists, int[] nodePositions, RandomSampler random)
	{
		Node startNode = null;
		ListCell[] cells = new ListCell[orderGraph.N];
		int[] layerNumbers = new int[orderGraph.N];
		for (int layer = 0; layer < layerLists.Length; layer++)
		{
			YList layerList = layerLists[layer];
			if (startNode == null)
			{
				startNode = (Node)layerList.First;
			}
			for (ListCell cell = layerList.FirstCell; cell != null; cell = cell.Succ())
			{
				Node node = (Node)cell.Info;
				cells[node.Index] = cell;
				// Layer numbers are stored plus one, so 0 marks nodes in no layer, such as
				// dummies, and PreVisit ignores them.
				layerNumbers[node.Index] = layer + 1;
			}
		}
		if (random != null)
		{
			// Picks the start node uniformly by skipping a random number of nodes in cursor order.
			int skip = random.Next(orderGraph.N);
			INodeCursor nodeCursor = orderGraph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				Node candidate = nodeCursor.Node;
				if (skip == 0)
				{
					startNode = candidate;
					break;
				}
				nodeCursor.Next();
				skip--;
			}
			RandomizeEdgeOrder(orderGraph, random);
			ArrayUtilities.FillInts(nodePositions, 0);
		}
		orderGraph.SortEdges(new EdgeOrderComparers.CenteredSideComparer(targetSides), new EdgeOrderComparers.CenteredSideComparer(sourceSides));
		new LayerDfs(this, cells, layerNumbers, layerLists)
		{
			DirectedMode = false,
			LookFurtherMode = true
		}.Start(orderGraph, startNode);
		if (nodeOrdering != null)
		{
			constraintComparer = nodeOrdering.CreateComparer(orderGraph, layerLists, nodePositions);
			for (int layer = 0; layer < layerLists.Length; layer++)
			{
				SortLayer(layerLists[layer], nodePositions, constraintComparer);
			}
		}
		else if (swimlaneOrderComparer != null)
		{
			for (int layer = 0; layer < layerLists.Length; layer++)
			{
				SortLayer(layerLists[layer], nodePositions, swimlaneOrderComparer);
			}
		}
		else
		{
			for (int layer = 0; layer < layerLists.Length; layer++)
			{
				AssignPositions(layerLists[layer], nodePositions);
			}
		}
	}

	/// <summary>
	/// Alternates sweep directions, starting with a random one, and keeps a snapshot of the best
	/// positions. It stops after two results worse than the best, after six equal to it, or at zero
	/// crossings; these counters never reset. Example: 10, 8, 9, 8, 12 stops at 12 with best 8. If
	/// the last sweep left a worse order, the snapshot is restored. On abort it returns MaxValue
	/// without sweeping.
	/// </summary>
	private double SweepUntilStable(RandomSampler random, ILayoutDataProvider dataProvider)
	{
		bool improved = false;
		double best = double.MaxValue;
		double current = double.MaxValue;
		if (abortHandler.Check())
		{
			return best;
		}
		int[] bestPositions = new int[positions.Length];
		bool topDown = random.NextBoolean();
		int unchanged = 0;
		int worse = 0;
		while (worse < 2 && unchanged < 6 && best > 0.0)
		{
			current = Sweep(topDown, dataProvider);
			if (current < best)
			{
				best = current;
				improved = true;
				CopyPositions(positions, bestPositions);
			}
			else if (current > best)
			{
				worse++;
			}
			else
			{
				unchanged++;
			}
			topDown = !topDown;
		}
		if (improved && current > best)
		{
			RestorePositions(bestPositions);
		}
		return best;
	}

	/// <summary>
	/// Sorts the in-edge and/or out-edge lists of every node in one layer; a null comparer leaves
	/// that direction as it is.
	/// </summary>
	private void SortLayerEdges(YList layerList, IComparer<object> inComparer, IComparer<object> outComparer)
	{
		if (inComparer != null || outComparer != null)
		{
			for (ListCell cell = layerList.FirstCell; cell != null; cell = cell.Succ())
			{
				Node node = (Node)cell.Info;
				if (inComparer != null)
				{
					node.SortInEdges(inComparer);
				}
				if (outComparer != null)
				{
					node.SortOutEdges(outComparer);
				}
			}
		}
	}

	/// <summary>
	/// Sorts the edge lists of the whole graph, skipping the call when both comparers are null.
	/// </summary>
	private void SortGraphEdges(Graph sortGraph, IComparer<object> inComparer, IComparer<object> outComparer)
	{
		if (inComparer != null || outComparer != null)
		{
			sortGraph.SortEdges(inComparer, outComparer);
		}
	}

	/// <summary>
	/// One pass in the given direction. In incremental mode, only layers between the first and last
	/// incremental layers are placed, each against its neighbour. Otherwise every layer except the
	/// first (top-down) or the last (bottom-up) is sorted by its neighbour. SetGroupDepth gets the
	/// index of the neighbour layer of the first layer processed. Transposition and a crossing
	/// count follow. The cache serves the group sorts of this pass only.
	/// </summary>
	private double Sweep(bool topDown, ILayoutDataProvider dataProvider)
	{
		HashMap cache = new HashMap();
		if (incrementalNodeCount > 0)
		{
			if (topDown)
			{
				groupHierarchy.SetGroupDepth(SystemMath.Max(1, firstIncrementalLayer) - 1);
				for (int layer = SystemMath.Max(1, firstIncrementalLayer); layer <= lastIncrementalLayer; layer++)
				{
					if (incrementalNodes[layer] != null)
					{
						PlaceIncrementalNodes(true, false, layer, layers[layer], layers[layer - 1], null, nodeValues, positions, dataProvider, cache);
					}
				}
			}
			else
			{
				groupHierarchy.SetGroupDepth(SystemMath.Min(layers.Length - 2, lastIncrementalLayer) + 1);
				for (int layer = SystemMath.Min(layers.Length - 2, lastIncrementalLayer); layer >= firstIncrementalLayer; layer--)
				{
					if (incrementalNodes[layer] != null)
					{
						PlaceIncrementalNodes(false, true, layer, layers[layer], null, layers[layer + 1], nodeValues, positions, dataProvider, cache);
					}
				}
			}
		}
		else if (topDown)
		{
			groupHierarchy.SetGroupDepth(0);
			for (int layer = 1; layer < layers.Length; layer++)
			{
				SortLayerFromAbove(layers, layer, positions, dataProvider, cache);
			}
		}
		else
		{
			groupHierarchy.SetGroupDepth(layers.Length - 1);
			for (int layer = layers.Length - 2; layer >= 0; layer--)
			{
				SortLayerFromBelow(layers, layer, positions, dataProvider, cache);
			}
		}
		if (transpositionEnabled && (!groupHierarchy.IsGroupingEnabled() || groupTranspositionEnabled))
		{
			TransposeAll(positions);
		}
		return CountAllCrossings();
	}

	/// <summary>
	/// Inserts the incremental nodes of one layer between its fixed nodes. All nodes first get odd
	/// positions 1, 3, 5 and values 0, 2, 4 in current order, leaving an even position free in
	/// every gap. Each incremental node gets a preferred value from its neighbour edge ends. It is
	/// then tried in the gaps on both sides of each fixed node; the gap with the lowest running
	/// crossing balance wins, with ties going to the gap nearest the preferred value. Values are
	/// then mapped into constraint or lane ranges and the layer is sorted.
	/// </summary>
	private void PlaceIncrementalNodes(bool fromAbove, bool fromBelow, int layer, YList layerList, YList upperLayer, YList lowerLayer, float[] values, int[] nodePositions, ILayoutDataProvider dataProvider, IDictionary<object, object> cache)
	{
		int count = layerList.Count;
		int scale = count * 2;
		float maxValue = 1f;
		int slot = 0;
		for (ListCell cell = layerList.FirstCell; cell != null; cell = cell.Succ())
		{
			int index = ((Node)cell.Info).Index;
			nodePositions[index] = slot + 1;
			values[index] = slot;
			if (maxValue < values[index])
			{
				maxValue = values[index];
			}
			slot += 2;
		}
		if (fromBelow)
		{
			SortLayerEdges(layerList, null, outEdgeSideComparer);
		}
		if (fromAbove)
		{
			SortLayerEdges(layerList, inEdgeSideComparer, null);
		}
		Node[] layerIncrementalNodes = incrementalNodes[layer];
		Node[] layerFixedNodes = fixedNodes[layer];
		int upperCount = fromAbove ? upperLayer.Count : 0;
		int lowerCount = fromBelow ? lowerLayer.Count : 0;
		for (int i = 0; i < layerIncrementalNodes.Length; i++)
		{
			Node node = layerIncrementalNodes[i];
			int nodeIndex = node.Index;
			int edgeCount = 0;
			float sum = 0f;
			float preferred;
			if (fromAbove)
			{
				Edge inEdge = node.FirstInEdge;
				while (inEdge != null)
				{
					// Edge ends divided by the neighbour layer size, scaled by scale and averaged
					// give a preference on the slot scale. Example: count 3 makes scale 6; ends 1
					// and 3 above a layer of 4 sum to 1, and 1 · 6 / 2 = 3.
					sum += GetEdgeEndValue(true, inEdge, count, scale, positions);
					inEdge = inEdge.NextInEdge;
					edgeCount++;
				}
				sum /= upperCount;
			}
			if (fromBelow)
			{
				float outSum = 0f;
				Edge outEdge = node.FirstOutEdge;
				while (outEdge != null)
				{
					outSum += GetEdgeEndValue(false, outEdge, count, scale, positions);
					outEdge = outEdge.NextOutEdge;
					edgeCount++;
				}
				sum += outSum / lowerCount;
			}
			// A node without edges keeps its current position as its preference.
			if (edgeCount == 0)
			{
				preferred = positions[nodeIndex];
			}
			else
			{
				sum = sum * scale / edgeCount;
				preferred = sum + positions[nodeIndex] / 200f;
			}
			// balance is the crossing change of putting the node right after the fixed nodes
			// scanned so far, compared with putting it before all of them. bestSlot -1 means in
			// front of all fixed nodes.
			int balance = 0;
			int bestBalance = 0;
			int bestSlot = -1;
			if (layerFixedNodes != null && layerFixedNodes.Length != 0)
			{
				for (int j = 0; j < layerFixedNodes.Length; j++)
				{
					Node fixedNode = layerFixedNodes[j];
					if (nodeOrdering != null)
					{
						// When IsSameLayer(fixedNode, node) holds, node is placed after fixedNode
						// without counting. When IsSameLayer(node, fixedNode) holds, scanning
						// stops, so node stays in front of it.
						if (nodeOrdering.IsSameLayer(node.Graph, fixedNode, node))
						{
							bestBalance = balance;
							bestSlot = positions[fixedNode.Index] + 1;
							continue;
						}
						if (nodeOrdering.IsSameLayer(node.Graph, node, fixedNode))
						{
							break;
						}
					}
					else if (swimlaneIndices != null && swimlaneIndices[nodeIndex] >= 0 && swimlaneIndices[fixedNode.Index] >= 0)
					{
						// A node in a higher lane goes after each fixed node in a lower lane, and
						// scanning stops at the first fixed node in a higher lane.
						if (swimlaneIndices[nodeIndex] > swimlaneIndices[fixedNode.Index])
						{
							bestBalance = balance;
							bestSlot = positions[fixedNode.Index] + 1;
							continue;
						}
						if (swimlaneIndices[nodeIndex] < swimlaneIndices[fixedNode.Index])
						{
							break;
						}
					}
					// candidate is the free even position just left of fixedNode, and +2 moves
					// node to the free position just right of it. delta is crossings with node on
					// the right minus crossings with node on the left. Example: 3 crossings on the
					// left and 1 on the right give -2.
					int candidate = positions[fixedNode.Index] - 1;
					int delta = 0;
					if (fromAbove)
					{
						nodePositions[nodeIndex] = candidate;
						// The counts assume comparer order, so node's edges are re-sorted after
						// each move before counting.
						RestoreEdgeOrder(node, inEdgeSideComparer, null, moveLastToFront: true);
						delta -= CountInCrossings(node, fixedNode, positions);
						nodePositions[nodeIndex] += 2;
						RestoreEdgeOrder(node, inEdgeSideComparer, null, moveLastToFront: true);
						delta += CountInCrossings(fixedNode, node, positions);
					}
					if (fromBelow)
					{
						nodePositions[nodeIndex] = candidate;
						RestoreEdgeOrder(node, null, outEdgeSideComparer, moveLastToFront: true);
						delta -= CountOutCrossings(node, fixedNode, positions);
						nodePositions[nodeIndex] += 2;
						RestoreEdgeOrder(node, null, outEdgeSideComparer, moveLastToFront: true);
						delta += CountOutCrossings(fixedNode, node, positions);
					}
					balance += delta;
					if (balance < bestBalance)
					{
						bestSlot = candidate;
						bestBalance = balance;
					}
					else if (balance == bestBalance && SystemMath.Abs(candidate - preferred) < SystemMath.Abs(bestSlot - preferred))
					{
						bestSlot = candidate;
					}
				}
				// A fixed node at position p has value p - 1, so bestSlot + preferred / scale
				// sorts node just after the chosen fixed node, and the fraction orders incremental
				// nodes that share a gap. Example: fixed values 0 and 2, bestSlot 0, preferred 3
				// and scale 6 give 0.5, between them.
				values[nodeIndex] = bestSlot + preferred / scale;
			}
			else
			{
				values[nodeIndex] = preferred;
			}
			if (maxValue < values[nodeIndex])
			{
				maxValue = values[nodeIndex];
			}
		}
		// For constraints, values are normalised by the largest value (at least 1) and then placed
		// into each node's offset and range.
		if (nodeOrdering != null)
		{
			for (ListCell cell = layerList.FirstCell; cell != null; cell = cell.Succ())
			{
				int index = ((Node)cell.Info).Index;
				values[index] = values[index] / maxValue * (float)orderRanges[index] + (float)orderOffsets[index];
			}
		}
		else if (swimlaneIndices != null)
		{
			// Lane bands are three times the layer size wide. A laned node shifts by lane + 1
			// bands, and an unlaned node is rescaled across all bands.
			float laneWidth = layerList.Count * 3;
			for (ListCell cell = layerList.FirstCell; cell != null; cell = cell.Succ())
			{
				int index = ((Node)cell.Info).Index;
				int lane = swimlaneIndices[index];
				if (lane >= 0)
				{
					values[index] = values[index] + (float)(lane + 1) * laneWidth;
				}
				else
				{
					values[index] = values[index] / (float)(scale + 1) * (float)(swimlaneMaxIndex[layer] + 1) * laneWidth;
				}
			}
		}
		if (groupHierarchy.IsGroupingEnabled())
		{
			// For grouped sorting, fixed nodes are first forced into strictly increasing values so
			// the group sort keeps their order.
			SpreadFixedNodes(layerFixedNodes, values);
			groupHierarchy.SortLayerNodesInto(layerList, layer, values, positions, true, cache);
		}
		else
		{
			SortLayer(layerList, positions, nodeValueComparer);
		}
		if (recursiveEdgeStage != null)
		{
			recursiveEdgeStage.SortLayerNodes(layerList, positions, dataProvider);
		}
		if (busSupport != null)
		{
			busSupport.OrderLayerNodes(layerList, positions, layer);
		}
		// Transposition looks only toward the neighbour layer used for this placement.
		if (transpositionEnabled && (!groupHierarchy.IsGroupingEnabled() || groupTranspositionEnabled))
		{
			if (fromAbove)
			{
				Transpose(layer, layerList, true, false, positions);
			}
			if (fromBelow)
			{
				Transpose(layer, layerList, false, true, positions);
			}
		}
	}

	/// <summary>
	/// Walks the fixed nodes in layer order and lifts any value that is not above its predecessor
	/// to the predecessor plus MinimumGap. Example: 2, 1.5, 3 becomes 2, 2.0001, 3. A null array is
	/// left alone.
	/// </summary>
	private static void SpreadFixedNodes(Node[] fixedNodeArray, float[] values)
	{
		if (fixedNodeArray != null)
		{
			float previous = -1f;
			for (int i = 0; i < fixedNodeArray.Length; i++)
			{
				int index = fixedNodeArray[i].Index;
				if (values[index] <= previous)
				{
					values[index] = previous + MinimumGap;
				}
				previous = values[index];
			}
		}
	}

	/// <summary>
	/// Sorts one layer by the median or barycenter of its in-edge ends in the layer above, plus
	/// position / (upperCount · 200) as a small tie breaker that favours the current order. Lanes
	/// add (lane + 1) · 2(upperCount + 1), which keeps lane ranges apart. Constraints map each
	/// value into the node's range. After group, recursive-edge and bus adjustments, an in-edge
	/// transposition runs.
	/// </summary>
	internal virtual void SortLayerFromAbove(YList[] layerLists, int layer, int[] nodePositions, ILayoutDataProvider dataProvider, IDictionary<object, object> cache)
	{
		YList upperLayer = layerLists[layer - 1];
		YList currentLayer = layerLists[layer];
		int upperCount = upperLayer.Count;
		int count = currentLayer.Count;
		float maxValue = 1f;
		for (ListCell cell = currentLayer.FirstCell; cell != null; cell = cell.Succ())
		{
			Node node = (Node)cell.Info;
			int index = node.Index;
			switch (weightHeuristic)
			{
			case (sbyte) WeightHeuristic.Median:
				nodeValues[index] = ComputeMedian(node, count, false, upperCount, nodePositions);
				break;
			case (sbyte) WeightHeuristic.Barycenter:
				nodeValues[index] = ComputeBarycenter(node, count, false, upperCount, nodePositions);
				break;
			}
			nodeValues[index] += (float)nodePositions[index] / (float)(upperCount * 200);
			if (swimlaneIndices != null)
			{
				int lane = swimlaneIndices[index];
				if (lane < 0)
				{
					// An unlaned value is stretched across the range of all lanes.
					nodeValues[index] = 2f * nodeValues[index] * (swimlaneMaxIndex[layer] + 1);
				}
				else
				{
					nodeValues[index] += (lane + 1) * ((upperCount + 1) * 2);
				}
			}
			if (maxValue < nodeValues[index])
			{
				maxValue = nodeValues[index];
			}
		}
		if (nodeOrdering != null)
		{
			for (ListCell cell = currentLayer.FirstCell; cell != null; cell = cell.Succ())
			{
				int index = ((Node)cell.Info).Index;
				nodeValues[index] = nodeValues[index] / maxValue * (float)orderRanges[index] + (float)orderOffsets[index];
			}
		}
		if (groupHierarchy.IsGroupingEnabled())
		{
			groupHierarchy.SortLayerNodesInto(currentLayer, layer, nodeValues, nodePositions, true, cache);
		}
		else
		{
			SortLayer(currentLayer, nodePositions, nodeValueComparer);
		}
		if (recursiveEdgeStage != null)
		{
			recursiveEdgeStage.SortLayerNodes(currentLayer, nodePositions, dataProvider);
		}
		if (busSupport != null)
		{
			busSupport.OrderLayerNodes(currentLayer, nodePositions, layer);
		}
		if (transpositionEnabled && (!groupHierarchy.IsGroupingEnabled() || groupTranspositionEnabled))
		{
			SortLayerEdges(currentLayer, inEdgeSideComparer, null);
			Transpose(layer, currentLayer, true, false, nodePositions);
			// Positions in this layer have changed, so the out-edge lists of the layer above are
			// sorted again with the port comparer.
			SortLayerEdges(upperLayer, null, outEdgePortComparer);
		}
	}

	/// <summary>
	/// Mirror of SortLayerFromAbove that uses out-edges and the layer below. The group sort gets
	/// false for the upward direction, and the lower layer's in-edges are re-sorted by port
	/// afterwards.
	/// </summary>
	internal virtual void SortLayerFromBelow(YList[] layerLists, int layer, int[] nodePositions, ILayoutDataProvider dataProvider, IDictionary<object, object> cache)
	{
		YList lowerLayer = layerLists[layer + 1];
		YList currentLayer = layerLists[layer];
		int lowerCount = lowerLayer.Count;
		int count = currentLayer.Count;
		float maxValue = 1f;
		for (ListCell cell = currentLayer.FirstCell; cell != null; cell = cell.Succ())
		{
			Node node = (Node)cell.Info;
			int index = node.Index;
			switch (weightHeuristic)
			{
			case (sbyte) WeightHeuristic.Median:
				nodeValues[index] = ComputeMedian(node, count, true, lowerCount, nodePositions);
				break;
			case (sbyte) WeightHeuristic.Barycenter:
				nodeValues[index] = ComputeBarycenter(node, count, true, lowerCount, nodePositions);
				break;
			}
			nodeValues[index] += (float)nodePositions[index] / (float)(lowerCount * 200);
			if (swimlaneIndices != null)
			{
				int lane = swimlaneIndices[index];
				if (lane < 0)
				{
					nodeValues[index] = 2f * nodeValues[index] * (swimlaneMaxIndex[layer] + 1);
				}
				else
				{
					nodeValues[index] += (lane + 1) * ((lowerCount + 1) * 2);
				}
			}
			if (maxValue < nodeValues[index])
			{
				maxValue = nodeValues[index];
			}
		}
		if (nodeOrdering != null)
		{
			for (ListCell cell = currentLayer.FirstCell; cell != null; cell = cell.Succ())
			{
				int index = ((Node)cell.Info).Index;
				nodeValues[index] = nodeValues[index] / maxValue * (float)orderRanges[index] + (float)orderOffsets[index];
			}
		}
		if (groupHierarchy.IsGroupingEnabled())
		{
			groupHierarchy.SortLayerNodesInto(currentLayer, layer, nodeValues, nodePositions, false, cache);
		}
		else
		{
			SortLayer(currentLayer, nodePositions, nodeValueComparer);
		}
		if (recursiveEdgeStage != null)
		{
			recursiveEdgeStage.SortLayerNodes(currentLayer, nodePositions, dataProvider);
		}
		if (busSupport != null)
		{
			busSupport.OrderLayerNodes(currentLayer, nodePositions, layer);
		}
		if (transpositionEnabled && (!groupHierarchy.IsGroupingEnabled() || groupTranspositionEnabled))
		{
			SortLayerEdges(currentLayer, null, outEdgeSideComparer);
			Transpose(layer, currentLayer, false, true, nodePositions);
			SortLayerEdges(lowerLayer, inEdgePortComparer, null);
		}
	}

	/// <summary>
	/// Returns the position of an edge's far end, nudged by 0.3 according to its side and by 0.01
	/// per rank. For a same-layer dummy, the peer sits in the node's own layer, so its position is
	/// rescaled from layerSize to neighborSize and the nudges are reversed. Example: a peer at
	/// position 2 in a layer of 5, with neighborSize 9, gives 8 · 2 / 4 = 4.
	/// </summary>
	private float GetEdgeEndValue(bool fromSource, Edge edge, int layerSize, int neighborSize, int[] nodePositions)
	{
		float value;
		if (fromSource)
		{
			int sourceIndex = edge.Source.Index;
			if (nodeLayers[sourceIndex] < 0)
			{
				Edge partner = edge.NextOutEdge ?? edge.PrevOutEdge;
				int peerIndex = partner.Target.Index;
				value = (float)((neighborSize - 1) * nodePositions[peerIndex]) / (float)(layerSize - 1);
				if (targetSides != null)
				{
					int partnerIndex = partner.Index;
					sbyte side = targetSides[partnerIndex];
					if (side == -1)
					{
						value += 0.3f;
					}
					else if (side == 1)
					{
						value -= 0.3f;
					}
					value -= (float)targetRanks[partnerIndex] * 0.01f;
				}
			}
			else
			{
				value = nodePositions[sourceIndex];
				if (sourceSides != null)
				{
					int edgeIndex = edge.Index;
					sbyte side = sourceSides[edgeIndex];
					if (side == -1)
					{
						value -= 0.3f;
					}
					else if (side == 1)
					{
						value += 0.3f;
					}
					value += (float)sourceRanks[edgeIndex] * 0.01f;
				}
			}
		}
		else
		{
			int targetIndex = edge.Target.Index;
			if (nodeLayers[targetIndex] < 0)
			{
				Edge partner = edge.NextInEdge ?? edge.PrevInEdge;
				int peerIndex = partner.Source.Index;
				value = (float)((neighborSize - 1) * nodePositions[peerIndex]) / (float)(layerSize - 1);
				if (sourceSides != null)
				{
					int partnerIndex = partner.Index;
					sbyte side = sourceSides[partnerIndex];
					if (side == -1)
					{
						value += 0.3f;
					}
					else if (side == 1)
					{
						value -= 0.3f;
					}
					value -= (float)sourceRanks[partnerIndex] * 0.01f;
				}
			}
			else
			{
				value = nodePositions[targetIndex];
				if (targetSides != null)
				{
					int edgeIndex = edge.Index;
					sbyte side = targetSides[edgeIndex];
					if (side == -1)
					{
						value -= 0.3f;
					}
					else if (side == 1)
					{
						value += 0.3f;
					}
					value += (float)targetRanks[edgeIndex] * 0.01f;
				}
			}
		}
		return value;
	}

	/// <summary>
	/// Median of the node's edge end values in the chosen direction. Without edges, a node at the
	/// left end returns -1, one at the right end returns neighborSize, and any other gets its
	/// position rescaled, so it keeps roughly its place. For an even count above 2, the two middle
	/// values are weighted by the spread of the opposite halves. Example: 0, 1, 4, 10 give left 1,
	/// right 6 and (1 · 6 + 4 · 1) / 7 ≈ 1.43, pulled toward the tighter half.
	/// </summary>
	private float ComputeMedian(Node node, int layerSize, bool useOutEdges, int neighborSize, int[] nodePositions)
	{
		int valueCount = 0;
		if (useOutEdges)
		{
			for (Edge edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
			{
				edgeValueBuffer[valueCount] = GetEdgeEndValue(false, edge, layerSize, neighborSize, nodePositions);
				valueCount++;
			}
		}
		else
		{
			for (Edge edge = node.FirstInEdge; edge != null; edge = edge.NextInEdge)
			{
				edgeValueBuffer[valueCount] = GetEdgeEndValue(true, edge, layerSize, neighborSize, nodePositions);
				valueCount++;
			}
		}
		if (valueCount == 0)
		{
			int position = nodePositions[node.Index];
			if (position == 0)
			{
				return -1f;
			}
			if (position >= layerSize - 1)
			{
				return neighborSize;
			}
			return (float)((neighborSize - 1) * nodePositions[node.Index]) / (float)(layerSize - 1);
		}
		ArrayUtilities.SortFloatRange(edgeValueBuffer, 0, valueCount);
		int middle = valueCount >> 1;
		if (valueCount % 2 == 1)
		{
			return edgeValueBuffer[middle];
		}
		if (valueCount == 2)
		{
			return (edgeValueBuffer[0] + edgeValueBuffer[1]) * 0.5f;
		}
		float left = edgeValueBuffer[middle - 1] - edgeValueBuffer[0];
		float right = edgeValueBuffer[valueCount - 1] - edgeValueBuffer[middle];
		// When both halves collapse to single points, the plain average avoids 0 / 0.
		if (left == 0f && right == 0f)
		{
			return (edgeValueBuffer[middle - 1] + edgeValueBuffer[middle]) * 0.5f;
		}
		return (edgeValueBuffer[middle - 1] * right + edgeValueBuffer[middle] * left) / (left + right);
	}

	/// <summary>
	/// Mean of the edge end values; a node without edges gets the same end-based fallback as in
	/// ComputeMedian. Example: ends 1, 2 and 6 give 3.
	/// </summary>
	private float ComputeBarycenter(Node node, int layerSize, bool useOutEdges, int neighborSize, int[] nodePositions)
	{
		float sum = 0f;
		int degree = (!useOutEdges) ? node.InDegree : node.OutDegree;
		if (degree == 0)
		{
			int position = nodePositions[node.Index];
			if (position == 0)
			{
				return -1f;
			}
			if (position >= layerSize - 1)
			{
				return neighborSize;
			}
			return (float)((neighborSize - 1) * nodePositions[node.Index]) / (float)(layerSize - 1);
		}
		if (useOutEdges)
		{
			for (Edge edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
			{
				sum += GetEdgeEndValue(false, edge, layerSize, neighborSize, nodePositions);
			}
		}
		else
		{
			for (Edge edge = node.FirstInEdge; edge != null; edge = edge.NextInEdge)
			{
				sum += GetEdgeEndValue(true, edge, layerSize, neighborSize, nodePositions);
			}
		}
		sum /= (float)degree;
		return sum;
	}

	/// <summary>
	/// Numbers the nodes 0, 1, 2 and so on in list order.
	/// </summary>
	private void AssignPositions(YList layerList, int[] nodePositions)
	{
		int position = 0;
		for (ListCell cell = layerList.FirstCell; cell != null; cell = cell.Succ())
		{
			Node node = (Node)cell.Info;
			nodePositions[node.Index] = position++;
		}
	}

	private void CopyPositions(int[] source, int[] target)
	{
		Array.Copy(source, 0, target, 0, source.Length);
	}

	/// <summary>
	/// Copies the saved positions back and reorders every layer list to match them.
	/// </summary>
	private void RestorePositions(int[] savedPositions)
	{
		CopyPositions(savedPositions, positions);
		for (int layer = 0; layer < layers.Length; layer++)
		{
			ApplyPositions(layers[layer], positions);
		}
	}

	/// <summary>
	/// Puts each node into nodeBuffer at its position, then refills the cells in that order. The
	/// positions in a layer must be exactly 0 to count - 1, or stale buffer entries end up in the
	/// list.
	/// </summary>
	private void ApplyPositions(YList layerList, int[] nodePositions)
	{
		for (ListCell cell = layerList.FirstCell; cell != null; cell = cell.Succ())
		{
			Node node = (Node)cell.Info;
			nodeBuffer[nodePositions[node.Index]] = node;
		}
		int position = 0;
		ListCell targetCell = layerList.FirstCell;
		while (targetCell != null)
		{
			targetCell.Info = nodeBuffer[position];
			targetCell = targetCell.Succ();
			position++;
		}
	}

	/// <summary>
	/// Sorts one layer with comparer through nodeBuffer and renumbers positions 0 to count - 1 in
	/// the new order.
	/// </summary>
	private void SortLayer(YList layerList, int[] nodePositions, IComparer<object> comparer)
	{
		int position = 0;
		ListCell cell = layerList.FirstCell;
		while (cell != null)
		{
			nodeBuffer[position] = (Node)cell.Info;
			cell = cell.Succ();
			position++;
		}
		ArrayUtilities.SortArrayRange(nodeBuffer, 0, layerList.Count, comparer);
		position = 0;
		ListCell targetCell = layerList.FirstCell;
		while (targetCell != null)
		{
			Node node = nodeBuffer[position];
			targetCell.Info = node;
			nodePositions[node.Index] = position;
			targetCell = targetCell.Succ();
			position++;
		}
	}

	/// <summary>
	/// Orders edges by the integer part of their source node's value, which RandomizeEdgeOrder
	/// filled with integers just before.
	/// </summary>
	private sealed class SourceValueComparer : IComparer<object>
	{
		private readonly SubgraphLayerSequencer sequencer;

		public SourceValueComparer(SubgraphLayerSequencer sequencer)
		{
			this.sequencer = sequencer;
		}

		public int Compare(object edge1, object edge2)
		{
			return Comparers.CompareInts(LangSupport.TruncateToInt(sequencer.nodeValues[((Edge)edge1).Source.Index]), LangSupport.TruncateToInt(sequencer.nodeValues[((Edge)edge2).Source.Index]));
		}
	}

	/// <summary>
	/// Same ordering as SourceValueComparer, but by the edge's target node.
	/// </summary>
	private sealed class TargetValueComparer : IComparer<object>
	{
		private readonly SubgraphLayerSequencer sequencer;

		public TargetValueComparer(SubgraphLayerSequencer sequencer)
		{
			this.sequencer = sequencer;
		}

		public int Compare(object edge1, object edge2)
		{
			return Comparers.CompareInts(LangSupport.TruncateToInt(sequencer.nodeValues[((Edge)edge1).Target.Index]), LangSupport.TruncateToInt(sequencer.nodeValues[((Edge)edge2).Target.Index]));
		}
	}

	/// <summary>
	/// Holds the cell map and layer-plus-one map from OrderLayerNodes, so each visit can move its
	/// node's cell directly.
	/// </summary>
	private sealed class LayerDfs : Dfs
	{
		private readonly ListCell[] cells;

		private readonly int[] layerNumbers;

		private readonly YList[] layerLists;

		private readonly SubgraphLayerSequencer sequencer;

		public LayerDfs(SubgraphLayerSequencer sequencer, ListCell[] cells, int[] layerNumbers, YList[] layerLists)
		{
			this.sequencer = sequencer;
			this.cells = cells;
			this.layerNumbers = layerNumbers;
			this.layerLists = layerLists;
		}

		protected override void PreVisit(Node node, int dfsNum)
		{
			ListCell cell = cells[node.Index];
			// Layer numbers are stored plus one, so dummies have 0 and are skipped.
			int layer = layerNumbers[node.Index] - 1;
			if (layer >= 0)
			{
				YList layerList = layerLists[layer];
				if (sequencer.incrementalNodeCount <= 0 || sequencer.IsIncremental(node))
				{
					// Each incremental node (every node when none is incremental) the DFS reaches
					// moves to the end of its layer, in visit order. Fixed nodes keep their
					// relative order.
					layerList.RemoveCell(cell);
					layerList.AddLastCell(cell);
				}
			}
		}
	}

	/// <summary>
	/// Compares nodes by their value at their index. It keeps the array given, so values written
	/// before a sort take effect.
	/// </summary>
	internal sealed class NodeValueComparer : IComparer<object>
	{
		internal readonly float[] values;

		internal NodeValueComparer(float[] values)
		{
			this.values = values;
		}

		public int Compare(object node1, object node2)
		{
			return Comparers.Compare(values[((Node)node1).Index], values[((Node)node2).Index]);
		}
	}
}
