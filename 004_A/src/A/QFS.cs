/*
 * Orders the nodes inside each layer of a layered graph so that fewer edges cross between
 * neighbouring layers. DS is the entry point. For each edge listed in the layering data it adds a
 * KSE from graph.IE(), then builds a first order by a graph traversal. It then repeats alternating
 * top-down and bottom-up weight sweeps (barycenter or median, with optional swaps of neighbouring
 * nodes) and randomized restarts, keeping the positions with the fewest counted crossings. Group
 * ids, sequence constraints and a marker provider limit which nodes move and shift their weights.
 * Per-run state lives in fields that DS fills before use and clears in its finally block, so calls
 * on one instance cannot overlap.
 */
using System;
using System.Collections;

namespace A
{
	/// <summary>
	/// Layer sequencer that orders the nodes within each layer so that few edges cross.
	/// It uses barycenter or median weights, alternating layer sweeps, transpositions of
	/// neighbouring nodes and randomized restarts within a time limit.
	/// </summary>
	internal class QFS : MTE
	{
		/// <summary>
		/// Edge type value -1. The crossing counters use type + 2 as a PS slot, so this type maps
		/// to PS[1]. EdgeWeight shifts edges of this type by 0.3, with a sign that depends on the
		/// branch.
		/// </summary>
		internal const sbyte ajd = - 1;

		/// <summary>
		/// Edge type value 0, which maps to PS[2]. It is also the weightHeuristic value that makes
		/// the layer sweeps use BarycenterWeight, and it is the default because the field starts at
		/// 0.
		/// </summary>
		internal const sbyte aje = 0;

		/// <summary>
		/// Edge type value 1, which maps to PS[3]. As a weightHeuristic value it makes the layer
		/// sweeps use MedianWeight. CreateComparatorFactory passes ajf and aje to ZTS.S.
		/// </summary>
		internal const sbyte ajf = 1;

		/// <summary>Edge type of an undefined edge.</summary>
		internal const sbyte ajg = - 2;

		/// <summary>Constant for randomization frequency. </summary>
		private const sbyte RandomizationFrequency = 3;

		/// <summary>
		/// These bits make up the results of SwapForward and SwapBackward. HasOutEdgesFlag is set
		/// when a swapped pair had a node with positive VE, and HasInEdgesFlag when one had
		/// positive FE. ChangedFlag is set only for swaps that lowered the crossing count, not for
		/// swaps made by the inversion tie-break.
		/// </summary>
		private const sbyte HasOutEdgesFlag = 1;
		private const sbyte HasInEdgesFlag = 2;
		private const sbyte ChangedFlag = 4;

		/// <summary>
		/// SeparateWeights adds this gap to a weight that is not above the one before it. For
		/// example, weights 1, 1 become 1 and 1.0001.
		/// </summary>
		private const float Epsilon = 0.0001f;

		/// <summary>
		/// An AFS over nodeWeights, created in DS. It holds the same array, so a sort sees every
		/// weight written after its creation.
		/// </summary>
		private System.Collections.IComparer nodeWeightComparator;

		/// <summary>Weight heuristic flag.</summary>
		private sbyte weightHeuristic;
		/// <summary>
		/// Sort key per node index U, sized graph.BS in DS. The sweeps, PlaceMarkedLayer,
		/// AssignRandomWeights and the random restarts all write it.
		/// </summary>
		private float[] nodeWeights;
		/// <summary>
		/// Scratch array for MedianWeight, sized maxDegree + 2 in DS so that it can hold one
		/// EdgeWeight for each adjacent edge of any node seen.
		/// </summary>
		private float[] weightBuffer;
		/// <summary>
		/// Scratch array of graph.BS slots for SortLayer and ApplyPositions. It is indexed by
		/// position inside one layer.
		/// </summary>
		private KSE[] nodeBuffer;
		/// <summary>
		/// Filled by sequenceConstraints.M in DS. A weight w with maximum m becomes w / m * factor
		/// + offset, so a weight in 0..m lands between offset and offset + factor when factor is
		/// not negative.
		/// </summary>
		private int[] weightFactors;
		private int[] weightOffsets;

		/// <summary>List cell per edge. </summary>
		private QEE[] edgeCells;

		/// <summary>
		/// Scratch lists for CountCrossings(upper, lower). Upper nodes pass lowerActive as the list
		/// that takes their newly opened edge cells, and lower nodes pass upperActive. The pending
		/// lists hold cells for edges that run through a KSE with a negative nodeLayers entry.
		/// </summary>
		private MBE upperActive;
		private MBE lowerActive;
		private MBE upperPending;
		private MBE lowerPending;

		/// <summary>Edge types during top down traversal. </summary>
		private sbyte[] topDownEdgeTypes;

		/// <summary>Edge types during bottom up traversal. </summary>
		private sbyte[] bottomUpEdgeTypes;

		/// <summary>
		/// Per-edge counts handed to ZTS.S together with the type arrays. A positive upTreeCounts
		/// or downTreeCounts entry makes the closing step in the crossing count skip the type test.
		/// Both arrays break ties in the pairwise counts and add 0.01 per unit in EdgeWeight.
		/// </summary>
		private int[] upTreeCounts;
		private int[] downTreeCounts;

		/// <summary>
		/// Edge orders from the ZTS factory. The two data orders get the layering data and are used
		/// by CountCrossings through graphInEdgeOrder and graphOutEdgeOrder, and after the sweeps.
		/// The other two orders serve the transposition steps.
		/// </summary>
		private System.Collections.IComparer inEdgeDataOrder;
		private System.Collections.IComparer outEdgeDataOrder;
		private System.Collections.IComparer outEdgeOrder;
		private System.Collections.IComparer inEdgeOrder;
		private System.Collections.IComparer graphInEdgeOrder;
		private System.Collections.IComparer graphOutEdgeOrder;
		/// <summary>
		/// Set just before the try block in DS and reset to null in finally. ReorderAdjacentEdges
		/// and the constraint checks read it.
		/// </summary>
		private FZE currentGraph;

		/// <summary>Ordered node sequences per layer. </summary>
		private MBE[] layerSequences;

		/// <summary>Layer ids assigned to nodes. </summary>
		private int[] nodeLayers;

		/// <summary>Positions assigned to nodes. </summary>
		private int[] nodePositions;

		/// <summary>
		/// Filled by CollectMarkedNodes. A layer without marked nodes has a null markedNodes entry.
		/// Its unmarkedNodes entry is null as well unless the layer has both marked and unmarked
		/// nodes.
		/// </summary>
		private KSE[][] markedNodes;
		private KSE[][] unmarkedNodes;
		/// <summary>
		/// Lowest and highest layer index that holds marked nodes. SweepLayers limits its passes to
		/// this range.
		/// </summary>
		private int firstMarkedLayer;
		private int lastMarkedLayer;
		/// <summary>
		/// Number of marked nodes. A value of 0 means no marking. Otherwise IsMarked treats exactly
		/// the nodes whose U is below this value as marked.
		/// </summary>
		private int markedCount;

		/// <summary>
		/// Group id per node index, or -1, set by S(graph, layers, data) when grouping applies.
		/// Neighbouring nodes with different non-negative ids are never swapped.
		/// </summary>
		internal int[] WE;
		/// <summary>
		/// Per-layer factor for ungrouped nodes, filled with the largest group id. Ungrouped
		/// weights are multiplied by roughly (XE + 1) * 2 so they spread across the group bands.
		/// </summary>
		internal int[] XE;
		/// <summary>
		/// ZTS.BTS over WE. DS sorts layers by it at the start, after random sorts of marked
		/// layers, after the traversal, and in its finally block.
		/// </summary>
		internal System.Collections.IComparer BS;
		/// <summary>
		/// Null unless GetSequenceConstraints returns constraints. When set, it takes precedence
		/// over WE in swaps, placement and final sorting, and it caps the restarts at 50.
		/// </summary>
		private SRS sequenceConstraints;
		private System.Collections.IComparer constraintComparator;
		/// <summary>
		/// Comes from the DVE.M provider of the graph. When its BC flag is set, layers are handed
		/// to its IE method instead of being sorted here, and transposition is skipped.
		/// </summary>
		private VKE sequenceSupport;
		/// <summary>
		/// Created from the graph in DS. When its O() returns true, the randomized phase ends and
		/// MinimizeCrossings returns at once.
		/// </summary>
		private QX abortHandler;

		/// <summary>
		/// Four counters, reset at the start of each CountOutgoingCrossings or
		/// CountIncomingCrossings call. Slot type + 2 counts the edges of that type opened by the
		/// current node; slot 0 takes the ajg ones.
		/// </summary>
		internal readonly int[] PS;

		/// <summary>Number random restarts.</summary>
		private int randomizationRounds = 250;

		/// <summary>Flag for transposition postprocessing.</summary>
		private bool transpositionEnabled = true;

		/// <summary>Maximal duration of the randomized phase. </summary>
		private long maximalDuration = 10000L;

		/// <summary>Creates new instance. </summary>
		public QFS()
		{
			// PS is allocated once here, so the crossing counters need no allocation per node.
			PS = new int [4];
		}

		/// <summary>
		/// Applies the configuration.
		/// </summary>
		internal virtual void S(IVC configuration)
		{
			// Each setting is read by its key and applied through its setter only when the value
			// has the expected kind. A missing or differently typed value leaves the current
			// setting unchanged.
			object heuristic = configuration.M("SubgraphLayerSequencer.weightHeuristic");
			if (heuristic is System.IConvertible)
			{
				// The converted value goes through S(BPE), which throws ArgumentException for any
				// value other than aje or BPE.P.
				this.S((BPE) MAC.I((System.IConvertible) heuristic));
			}
			object duration = configuration.M("SubgraphLayerSequencer.maximalDuration");
			if (duration is System.IConvertible)
			{
				this.S(MAC.S((System.IConvertible) duration));
			}
			object transposition = configuration.M("SubgraphLayerSequencer.transpositionEnabled");
			// Unlike the other keys, this one accepts only a boxed bool.
			if (transposition is bool)
			{
				this.P(MAC.R((System.IConvertible) transposition));
			}
			object rounds = configuration.M("SubgraphLayerSequencer.randomizationRounds");
			if (rounds is System.IConvertible)
			{
				this.S(MAC.P((System.IConvertible) rounds));
			}
		}

		/// <summary>Determines whether neighbouring nodes are transposed after sweeping.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool T()
		{
			return transpositionEnabled;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void P(bool value)
		{
			transpositionEnabled = value;
		}

		/// <summary>Determines which weight heuristic is used.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual BPE L()
		{
			return (BPE) weightHeuristic;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(BPE value)
		{
			// Only aje and BPE.P pass this check. Any other value throws before the field changes.
			if ((sbyte) value != aje && value != BPE.P)
			{
				throw new System.ArgumentException();
			}
			weightHeuristic = (sbyte) value;
		}

		/// <summary>The maximal duration of the randomized phase.</summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual long R()
		{
			return maximalDuration;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(long value)
		{
			// DS compares this limit with the time elapsed by MAC.T(). An abort sets it to 0.
			maximalDuration = value;
		}

		/// <summary>Determines how many randomized rounds are run.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual int P()
		{
			return randomizationRounds;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(int value)
		{
			// DS caps this value at 50 when sequence constraints apply.
			randomizationRounds = value;
		}

		private ZTS CreateComparatorFactory(FZE graph, WVE layers, GVE data, int[] positions, int[] layerIds)
		{
			// Both type arrays are passed to JVC.S with ajg. All four arrays go to ZTS.S, so the
			// comparators it returns and this class read the same instances. This method must run
			// before any code that reads them.
			topDownEdgeTypes = new sbyte[graph.SS];
			JVC.S(topDownEdgeTypes, ajg);
			upTreeCounts = new int[graph.SS];
			bottomUpEdgeTypes = new sbyte[graph.SS];
			JVC.S(bottomUpEdgeTypes, ajg);
			downTreeCounts = new int[graph.SS];
			return ZTS.S(graph, layers, data, layerIds, positions, topDownEdgeTypes, upTreeCounts, bottomUpEdgeTypes, downTreeCounts, ajf, aje);
		}

		private void AssignRandomWeights(zaldaNia.jalsaTro.Algorithms.Graph graph, JJC random)
		{
			// Draws one random.L() weight per node in graph.IS() order. It then hands comparators
			// over those weights to graph.DS, the same call SortGraphEdges makes for all nodes.
			REE cursor = graph.IS();
			while (cursor.O)
			{
				nodeWeights[cursor.RE.U] = random.L();
				cursor.G();
			}
			graph.DS(new SourceWeightComparator(this), new TargetWeightComparator(this));
		}

		private int CountCrossings()
		{
			// The adjacency is re-sorted with the data orders first, because the pair scan reads
			// each node's edges in list order.
			this.SortGraphEdges((zaldaNia.jalsaTro.Algorithms.Graph) currentGraph, graphInEdgeOrder, graphOutEdgeOrder);
			int crossings = 0;
			for (int i = layerSequences.Length - 1; i > 0; i--)
			{
				// With marked nodes, only layer pairs that touch a layer with marked nodes are
				// counted, since only those layers are reordered in that mode. For example, with
				// layers 0..3 and marks only in layer 2, the pairs 1-2 and 2-3 are counted.
				if (markedCount != 0 && markedNodes[i] == null && markedNodes[i - 1] == null)
				{
					continue;
				}
				crossings += this.CountCrossings(layerSequences[i - 1], layerSequences[i]);
			}
			return crossings;
		}

		/// <summary>Computes the current number of edge crossings between two layers. </summary>
		private int CountCrossings(MBE upper, MBE lower)
		{
			// Scans both layers in step, one upper node and then one lower node per index, and
			// then finishes whichever layer is longer. An edge counts as open while its edgeCells
			// entry has a non-null K. The first end scanned opens it; the second end closes it and
			// counts crossings against what the lists still hold.
			QEE upperCell = upper.LE;
			QEE lowerCell = lower.LE;
			// The four lists are shared fields, so they are emptied here before every layer pair.
			upperActive.Clear();
			lowerActive.Clear();
			upperPending.Clear();
			lowerPending.Clear();
			int crossings = 0;
			while (upperCell != null && lowerCell != null)
			{
				crossings += this.CountOutgoingCrossings((KSE) upperCell.K, upperActive, upperPending, lowerActive);
				crossings += this.CountIncomingCrossings((KSE) lowerCell.K, lowerActive, lowerPending, upperActive);
				upperCell = upperCell.T();
				lowerCell = lowerCell.T();
			}
			while (upperCell != null)
			{
				crossings += this.CountOutgoingCrossings((KSE) upperCell.K, upperActive, upperPending, lowerActive);
				upperCell = upperCell.T();
			}
			while (lowerCell != null)
			{
				crossings += this.CountIncomingCrossings((KSE) lowerCell.K, lowerActive, lowerPending, upperActive);
				lowerCell = lowerCell.T();
			}
			return crossings;
		}

		/// <summary>Computes the number of edge crossings induced by the outgoing edges of a node. </summary>
		private int CountOutgoingCrossings(KSE node, MBE active, MBE pending, MBE passed)
		{
			// Walks the node's edges from AE through SE. An open cell is closed by this node. A
			// closed cell is opened for the lower layer, or through pending when the G end has a
			// negative nodeLayers entry.
			int position = nodePositions[node.U];
			// PS must be zeroed for each node, because the subtraction below refers only to edges
			// this node opened in this call.
			int crossings = PS[0] = PS[1] = PS[2] = PS[3] = 0;
			for (ABE edge = node.AE; edge != null; edge = edge.SE)
			{
				int index = edge.U;
				QEE cell = edgeCells[index];
				if (cell.K != null)
				{
					// The G end is a layer node. A negative nodeLayers entry instead marks a KSE
					// added in DS, which is handled in the else branch.
					if (nodeLayers[edge.G.U] >= 0)
					{
						active.ME(cell);
						cell.K = null;
						if (upTreeCounts[index] > 0)
						{
							for (QEE other = cell.R(); other != null; other = other.R())
							{
								crossings++;
							}
							crossings += passed.Count;
							crossings += pending.Count;
						}
						else
						{
							int type = topDownEdgeTypes[index];
							for (QEE other = cell.R(); other != null; other = other.R())
							{
								ABE otherEdge = (ABE) other.K;
								// The other open edge counts as a crossing when its O end lies
								// right of this node, or when this edge's type is known and the
								// other edge's type is larger.
								if (nodePositions[otherEdge.O.U] > position
									|| (type != ajg && topDownEdgeTypes[otherEdge.U] > type))
								{
									crossings++;
								}
							}
							crossings += passed.Count + pending.Count;
							// Removes the crossings counted against edges of the same type that
							// this node opened earlier in this loop. For example, two ajf edges
							// opened before give PS[3] = 2, so a closing ajf edge subtracts 2. An
							// ajg type matches no case and subtracts nothing.
							switch (type)
							{
								case ajd:
									crossings -= PS[1];
									break;

								case aje:
									crossings -= PS[2];
									break;

								case ajf:
									crossings -= PS[3];
									break;
							}
						}
					}
					else
					{
						// Closing an edge whose G end has a negative nodeLayers entry: the cell
						// goes through pending.ME and is cleared, and every cell reached through
						// T() adds one crossing.
						pending.ME(cell);
						cell.K = null;
						for (QEE other = cell.T(); other != null; other = other.T())
						{
							crossings++;
						}
					}
				}
				else if (nodeLayers[edge.G.U] >= 0)
				{
					// Opening an edge: each cell on the pending list adds one crossing, then the
					// cell goes to passed so that the other layer's scan can close it.
					crossings += pending.Count;
					passed.Z(cell);
					cell.K = edge;
					PS[topDownEdgeTypes[index] + 2]++;
				}
				else
				{
					// For an edge into a KSE with a negative nodeLayers entry, the cell that is
					// opened on pending belongs to the edge reached through CE, or through PE when
					// CE is null, not to this edge.
					ABE next = edge.CE != null ? edge.CE : edge.PE;
					QEE nextCell = edgeCells[next.U];
					pending.Z(nextCell);
					nextCell.K = next;
					PS[topDownEdgeTypes[index] + 2]++;
				}
			}
			return crossings;
		}

		/// <summary>Computes the number of edge crossings induced by the incoming edges of a node. </summary>
		private int CountIncomingCrossings(KSE node, MBE active, MBE pending, MBE passed)
		{
			// Mirror of CountOutgoingCrossings for a lower node. It walks IE through CE, tests the
			// O end, uses bottomUpEdgeTypes and downTreeCounts, and follows SE, or NE when SE is
			// null, for edges from KSEs with a negative nodeLayers entry.
			int position = nodePositions[node.U];
			int crossings = PS[0] = PS[1] = PS[2] = PS[3] = 0;
			for (ABE edge = node.IE; edge != null; edge = edge.CE)
			{
				int index = edge.U;
				QEE cell = edgeCells[index];
				if (cell.K != null)
				{
					if (nodeLayers[edge.O.U] >= 0)
					{
						active.ME(cell);
						cell.K = null;
						if (downTreeCounts[index] > 0)
						{
							for (QEE other = cell.R(); other != null; other = other.R())
							{
								crossings++;
							}
							crossings += passed.Count + pending.Count;
						}
						else
						{
							int type = bottomUpEdgeTypes[index];
							for (QEE other = cell.R(); other != null; other = other.R())
							{
								ABE otherEdge = (ABE) other.K;
								if (nodePositions[otherEdge.G.U] > position
									|| (type != ajg && bottomUpEdgeTypes[otherEdge.U] > type))
								{
									crossings++;
								}
							}
							crossings += passed.Count + pending.Count;
							switch (type)
							{
								case ajd:
									crossings -= PS[1];
									break;

								case aje:
									crossings -= PS[2];
									break;

								case ajf:
									crossings -= PS[3];
									break;
							}
						}
					}
					else
					{
						pending.ME(cell);
						cell.K = null;
						for (QEE other = cell.T(); other != null; other = other.T())
						{
							crossings++;
						}
					}
				}
				else if (nodeLayers[edge.O.U] >= 0)
				{
					crossings += pending.Count;
					passed.Z(cell);
					cell.K = edge;
					PS[bottomUpEdgeTypes[index] + 2]++;
				}
				else
				{
					ABE next = edge.SE != null ? edge.SE : edge.NE;
					QEE nextCell = edgeCells[next.U];
					pending.Z(nextCell);
					nextCell.K = next;
					PS[bottomUpEdgeTypes[index] + 2]++;
				}
			}
			return crossings;
		}

		/// <summary>
		/// Transposes neighbouring nodes in all layers.
		/// </summary>
		private sbyte Transpose(int[] positions)
		{
			// Calls TransposeRange with first = 0 and last = layerSequences.Length - 1.
			return this.TransposeRange(0, layerSequences.Length - 1, positions);
		}

		/// <summary>
		/// Transposes neighbouring nodes in the layers of an interval until nothing changes.
		/// </summary>
		/// <param name="first">starting layer index of interval.</param>
		/// <param name="last">ending layer index of interval.</param>
		private sbyte TransposeRange(int first, int last, int[] positions)
		{
			// Repeats passes over the interval until a pass reports no ChangedFlag. There are at
			// most 19 passes, because the counter is decremented from 20 before each test. The
			// flags of all layers are ORed into the result.
			sbyte result = 0;
			if (first > last)
			{
				bool changed = true;
				for (int rounds = 20; changed && --rounds > 0;)
				{
					changed = false;
					for (int i = first; i >= last; i--)
					{
						// When marking is active, layers without marked nodes stay untouched.
						if (markedCount > 0 && markedNodes[i] == null)
						{
							continue;
						}
						MBE layer = layerSequences[i];
						// The pairwise counts in TransposeLayer merge two edge lists in step, so
						// the lists must be in the transposition orders first.
						this.SortAdjacency(layer, inEdgeOrder, outEdgeOrder);
						sbyte flags = this.TransposeLayer(i, layer, true, true, positions);
						changed = (flags & ChangedFlag) != 0;
						result |= flags;
					}
				}
			}
			else
			{
				bool changed = true;
				for (int rounds = 20; changed && --rounds > 0;)
				{
					changed = false;
					for (int i = first; i <= last; i++)
					{
						if (markedCount > 0 && markedNodes[i] == null)
						{
							continue;
						}
						MBE layer = layerSequences[i];
						this.SortAdjacency(layer, inEdgeOrder, outEdgeOrder);
						sbyte flags = this.TransposeLayer(i, layer, true, true, positions);
						changed = (flags & ChangedFlag) != 0;
						result |= flags;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Transposes neighbouring nodes of one layer in both directions.
		/// </summary>
		/// <param name="layerIndex">index of the layer.</param>
		/// <param name="layer">the layer.</param>
		/// <param name="topDown">whether the edges to the upper layer count.</param>
		/// <param name="bottomUp">whether the edges to the lower layer count.</param>
		private sbyte TransposeLayer(int layerIndex, MBE layer, bool topDown, bool bottomUp, int[] positions)
		{
			// Runs a left-to-right pass, then a right-to-left pass, and ORs their flags. The layer
			// is skipped when marking is active and the layer has no marked node.
			if (markedCount <= 0 || markedNodes[layerIndex] != null)
			{
				sbyte forward = this.SwapForward(layer, topDown, bottomUp, positions);
				sbyte backward = this.SwapBackward(layer, topDown, bottomUp, positions);
				return (sbyte) (forward | backward);
			}
			return 0;
		}

		/// <summary>
		/// Compares each neighbouring pair, first left of second, by the crossings of their edges
		/// as they stand and as if swapped, and swaps when that lowers the count. A pair is skipped
		/// when neither node is marked in marked mode, when sequenceConstraints.Q is true for it,
		/// or, without constraints, when the two have different non-negative WE groups.
		/// </summary>
		private sbyte SwapForward(MBE layer, bool topDown, bool bottomUp, int[] positions)
		{
			bool changed = false;
			bool hasOutEdges = false;
			bool hasInEdges = false;
			QEE next = layer.LE;
			for (int i = 0; i < layer.Count - 1; i++)
			{
				// After a swap, next holds first, so the next pair compares the moved node with
				// its new right neighbour. One node can therefore travel several places in one
				// pass.
				QEE current = next;
				next = current.T();
				KSE first = (KSE) current.K;
				KSE second = (KSE) next.K;
				if (markedCount <= 0 || this.IsMarked(first) || this.IsMarked(second))
				{
					if (sequenceConstraints != null)
					{
						if (sequenceConstraints.Q(currentGraph, first, second))
						{
							continue;
						}
					}
					else
					{
						int firstGroup;
						int secondGroup;
						if (WE != null)
						{
							firstGroup = WE[first.U];
							secondGroup = WE[second.U];
							if (firstGroup >= 0 && secondGroup >= 0 && firstGroup != secondGroup)
							{
								continue;
							}
						}
					}
					int keepCrossings = 0;
					int swapCrossings = 0;
					// When only one direction is counted and keepCrossings is 0, swapCrossings
					// stays 0 without being computed, and the pair goes to the inversion
					// comparison.
					if (topDown)
					{
						keepCrossings = this.CountInEdgeCrossings(first, second, positions);
						if (bottomUp || keepCrossings > 0)
						{
							swapCrossings = this.CountInEdgeCrossings(second, first, positions);
						}
					}
					if (bottomUp)
					{
						keepCrossings += this.CountOutEdgeCrossings(first, second, positions);
						if (topDown || keepCrossings > 0)
						{
							swapCrossings += this.CountOutEdgeCrossings(second, first, positions);
						}
					}
					if (keepCrossings >= swapCrossings)
					{
						if (keepCrossings > swapCrossings)
						{
							changed = true;
							// Positions, the two cells' K values and both nodes' edge lists are
							// updated together, so the lists stay in the comparator order that the
							// following counts merge over.
							int position = positions[first.U];
							positions[first.U] = positions[second.U];
							positions[second.U] = position;
							next.K = first;
							current.K = second;
							hasOutEdges |= first.VE > 0 || second.VE > 0;
							hasInEdges |= first.FE > 0 || second.FE > 0;
							this.ReorderAdjacentEdges(first, topDown ? inEdgeOrder : null, bottomUp ? outEdgeOrder : null, true);
							this.ReorderAdjacentEdges(second, topDown ? inEdgeOrder : null, bottomUp ? outEdgeOrder : null, false);
						}
						else
						{
							// On a tie in crossings, the pair is swapped only if second has a
							// smaller signed inversion sum than first, counting both edge sides.
							int keepInversions = this.CountInversions(first, second, true, true, positions);
							int swapInversions = this.CountInversions(second, first, true, true, positions);
							if (swapInversions < keepInversions)
							{
								int position = positions[first.U];
								positions[first.U] = positions[second.U];
								positions[second.U] = position;
								next.K = first;
								current.K = second;
								hasOutEdges |= first.VE > 0 || second.VE > 0;
								hasInEdges |= first.FE > 0 || second.FE > 0;
								this.ReorderAdjacentEdges(first, topDown ? inEdgeOrder : null, bottomUp ? outEdgeOrder : null, true);
								this.ReorderAdjacentEdges(second, topDown ? inEdgeOrder : null, bottomUp ? outEdgeOrder : null, false);
							}
						}
					}
				}
			}
			return (sbyte) ((changed ? ChangedFlag : 0) | (hasInEdges ? HasInEdgesFlag : 0) | (hasOutEdges ? HasOutEdgesFlag : 0));
		}

		/// <summary>
		/// Applies the same test as SwapForward, walking pairs from TE leftwards through R(). On a
		/// crossing tie with both directions counted, equal inversion sums also lead to a swap.
		/// </summary>
		private sbyte SwapBackward(MBE layer, bool topDown, bool bottomUp, int[] positions)
		{
			bool changed = false;
			bool hasOutEdges = false;
			bool hasInEdges = false;
			QEE previous = layer.TE;
			for (int i = layer.Count - 2; i >= 0; i--)
			{
				// After a swap, previous holds second, so the moved node is compared again with
				// its new left neighbour.
				QEE current = previous;
				previous = previous.R();
				KSE first = (KSE) previous.K;
				KSE second = (KSE) current.K;
				if (markedCount <= 0 || this.IsMarked(first) || this.IsMarked(second))
				{
					if (sequenceConstraints != null)
					{
						if (sequenceConstraints.Q(currentGraph, first, second))
						{
							continue;
						}
					}
					else
					{
						int firstGroup;
						int secondGroup;
						if (WE != null)
						{
							firstGroup = WE[first.U];
							secondGroup = WE[second.U];
							if (firstGroup >= 0 && secondGroup >= 0 && firstGroup != secondGroup)
							{
								continue;
							}
						}
					}
					int keepCrossings = 0;
					int swapCrossings = 0;
					if (topDown)
					{
						keepCrossings = this.CountInEdgeCrossings(first, second, positions);
						if (bottomUp || keepCrossings > 0)
						{
							swapCrossings = this.CountInEdgeCrossings(second, first, positions);
						}
					}
					if (bottomUp)
					{
						keepCrossings += this.CountOutEdgeCrossings(first, second, positions);
						if (topDown || keepCrossings > 0)
						{
							swapCrossings += this.CountOutEdgeCrossings(second, first, positions);
						}
					}
					if (keepCrossings >= swapCrossings)
					{
						if (keepCrossings > swapCrossings)
						{
							changed = true;
							int position = positions[first.U];
							positions[first.U] = positions[second.U];
							positions[second.U] = position;
							current.K = first;
							previous.K = second;
							hasOutEdges |= first.VE > 0 || second.VE > 0;
							hasInEdges |= first.FE > 0 || second.FE > 0;
							this.ReorderAdjacentEdges(first, topDown ? inEdgeOrder : null, bottomUp ? outEdgeOrder : null, true);
							this.ReorderAdjacentEdges(second, topDown ? inEdgeOrder : null, bottomUp ? outEdgeOrder : null, false);
						}
						else
						{
							int keepInversions = this.CountInversions(first, second, true, true, positions);
							int swapInversions = this.CountInversions(second, first, true, true, positions);
							if (swapInversions < keepInversions || (swapInversions == keepInversions && topDown && bottomUp))
							{
								int position = positions[first.U];
								positions[first.U] = positions[second.U];
								positions[second.U] = position;
								current.K = first;
								previous.K = second;
								hasOutEdges |= first.VE > 0 || second.VE > 0;
								hasInEdges |= first.FE > 0 || second.FE > 0;
								this.ReorderAdjacentEdges(first, topDown ? inEdgeOrder : null, bottomUp ? outEdgeOrder : null, true);
								this.ReorderAdjacentEdges(second, topDown ? inEdgeOrder : null, bottomUp ? outEdgeOrder : null, false);
							}
						}
					}
				}
			}
			return (sbyte) ((changed ? ChangedFlag : 0) | (hasInEdges ? HasInEdgesFlag : 0) | (hasOutEdges ? HasOutEdgesFlag : 0));
		}

		/// <summary>
		/// Moves adjacent edges of a node until the first and last edge are in comparator order.
		/// </summary>
		private void ReorderAdjacentEdges(KSE node, System.Collections.IComparer inComparator, System.Collections.IComparer outComparator, bool moveLast)
		{
			// With moveLast, the last edge (QE or ZE) is handed to currentGraph.HE together with
			// the first edge, with EEE values chosen by whether SE or CE is null. This repeats
			// while the comparator ranks the first edge above the last, and the last edge is read
			// again each time. Without moveLast, the first edge is handed over against the last
			// instead. A null comparator or fewer than two edges leaves that list alone.
			if (moveLast)
			{
				if (inComparator != null && node.FE > 1)
				{
					ABE first = node.IE;
					for (ABE last = node.QE;
						inComparator.Compare(first, last) > 0;
						last = node.QE)
					{
						if (last.SE == null)
						{
							currentGraph.HE(last, last.NE, first, EEE.P, EEE.S);
						}
						else
						{
							currentGraph.HE(last, last.SE, first, EEE.S, EEE.S);
						}
					}
				}
				if (outComparator != null && node.VE > 1)
				{
					ABE first = node.AE;
					for (ABE last = node.ZE;
						outComparator.Compare(first, last) > 0;
						last = node.ZE)
					{
						if (last.CE == null)
						{
							currentGraph.HE(last, first, last.PE, EEE.S, EEE.P);
						}
						else
						{
							currentGraph.HE(last, first, last.CE, EEE.S, EEE.S);
						}
					}
				}
			}
			else
			{
				if (inComparator != null && node.FE > 1)
				{
					ABE last = node.QE;
					for (ABE first = node.IE;
						inComparator.Compare(first, last) > 0;
						first = node.IE)
					{
						if (first.SE == null)
						{
							currentGraph.HE(first, first.NE, last, EEE.P, EEE.P);
						}
						else
						{
							currentGraph.HE(first, first.SE, last, EEE.S, EEE.P);
						}
					}
				}
				if (outComparator != null && node.VE > 1)
				{
					ABE last = node.ZE;
					for (ABE first = node.AE;
						outComparator.Compare(first, last) > 0;
						first = node.AE)
					{
						if (first.CE == null)
						{
							currentGraph.HE(first, last, first.PE, EEE.P, EEE.P);
						}
						else
						{
							currentGraph.HE(first, last, first.CE, EEE.P, EEE.S);
						}
					}
				}
			}
		}

		/// <summary>
		/// Counts position inversions between the neighbours of two nodes.
		/// </summary>
		private int CountInversions(KSE first, KSE second, bool incoming, bool outgoing, int[] positions)
		{
			// Sums the in-side and out-side results for first only. second is passed so that edges
			// leading back to it are ignored. For example, if first has one such neighbour on its
			// right it scores +1, and if second has one on its left it scores -1; since -1 < +1,
			// the tie-break swaps.
			int inversions = 0;
			if (incoming)
			{
				inversions = this.CountInNeighborInversions(first, second, positions);
			}
			if (outgoing)
			{
				inversions += this.CountOutNeighborInversions(first, second, positions);
			}
			return inversions;
		}

		/// <summary>
		/// Counts only in-edges whose O end has a negative nodeLayers entry. The node reached
		/// through SE, or NE when SE is null, adds +1 when it lies right of node, -1 when left and
		/// 0 when level.
		/// </summary>
		private int CountInNeighborInversions(KSE node, KSE other, int[] positions)
		{
			int inversions = 0;
			int position = positions[node.U];
			for (ABE edge = node.IE; edge != null; edge = edge.CE)
			{
				if (nodeLayers[edge.O.U] < 0)
				{
					KSE neighbor = edge.SE == null ? edge.NE.G : edge.SE.G;
					if (neighbor != other)
					{
						int difference = positions[neighbor.U] - position;
						inversions += difference > 0 ? 1 : difference < 0 ? -1 : 0;
					}
				}
			}
			return inversions;
		}

		private int CountOutNeighborInversions(KSE node, KSE other, int[] positions)
		{
			int inversions = 0;
			int position = positions[node.U];
			for (ABE edge = node.AE; edge != null; edge = edge.SE)
			{
				if (nodeLayers[edge.G.U] < 0)
				{
					KSE neighbor = edge.CE == null ? edge.PE.O : edge.CE.O;
					if (neighbor != other)
					{
						int difference = positions[neighbor.U] - position;
						inversions += difference > 0 ? 1 : difference < 0 ? -1 : 0;
					}
				}
			}
			return inversions;
		}

		/// <summary>
		/// Counts crossings between the outgoing edges of two neighbouring nodes.
		/// </summary>
		private int CountOutEdgeCrossings(KSE first, KSE second, int[] positions)
		{
			// Counts crossings among the out-edges of first and second as if first stood left of
			// second, by merging both lists, which must already be in outEdgeOrder. Each second
			// edge passed raises pending, and each first edge then adds pending. For example, with
			// first's targets at positions 2 and 5 and second's at 1 and 3: comparing 2 with 1
			// makes pending 1, 2 before 3 adds 1, 3 before 5 makes pending 2, and the leftover
			// edge to 5 adds 2, for a total of 3.
			ABE firstEdge = first.AE;
			ABE secondEdge = second.AE;
			int pending = 0;
			int crossings = 0;
			while (firstEdge != null && secondEdge != null)
			{
				bool before = true;
				if (nodeLayers[firstEdge.G.U] >= 0)
				{
					if (nodeLayers[secondEdge.G.U] >= 0)
					{
						int firstPosition = positions[firstEdge.G.U];
						int secondPosition = positions[secondEdge.G.U];
						// Equal target positions fall back to bottomUpEdgeTypes, then to
						// downTreeCounts when both counts are positive. If neither decides, before
						// stays true.
						if (firstPosition != secondPosition)
						{
							before = firstPosition < secondPosition;
						}
						else
						{
							sbyte firstType = bottomUpEdgeTypes[firstEdge.U];
							sbyte secondType = bottomUpEdgeTypes[secondEdge.U];
							if (firstType != ajg && secondType != ajg)
							{
								if (firstType > secondType)
								{
									before = false;
								}
								else if (firstType == secondType)
								{
									int firstCount = downTreeCounts[firstEdge.U];
									int secondCount = downTreeCounts[secondEdge.U];
									if (firstCount != 0 && secondCount != 0)
									{
										before = firstCount <= secondCount;
									}
								}
							}
						}
					}
					else
					{
						// second's edge leads to a KSE with a negative nodeLayers entry. If it
						// links back to first, the edge is skipped. Otherwise first's edge goes
						// first unless the node reached lies left of first.
						KSE neighbor = secondEdge.CE == null ? secondEdge.PE.O : secondEdge.CE.O;
						if (neighbor == first)
						{
							secondEdge = secondEdge.SE;
							continue;
						}
						before = positions[neighbor.U] >= positions[first.U];
					}
				}
				else
				{
					// first's edge leads to such a KSE. If it links back to second, the edge is
					// skipped. Otherwise, against a real target of second, first's edge goes first
					// exactly when the reached node lies left of first.
					ABE firstSibling = firstEdge.CE == null ? firstEdge.PE : firstEdge.CE;
					KSE firstNeighbor = firstSibling.O;
					if (firstNeighbor == second)
					{
						firstEdge = firstEdge.SE;
						continue;
					}
					bool firstLeft = positions[firstNeighbor.U] < positions[first.U];
					if (nodeLayers[secondEdge.G.U] >= 0)
					{
						before = firstLeft;
					}
					else
					{
						ABE secondSibling = secondEdge.CE == null ? secondEdge.PE : secondEdge.CE;
						KSE secondNeighbor = secondSibling.O;
						if (secondNeighbor == first)
						{
							secondEdge = secondEdge.SE;
							continue;
						}
						bool secondLeft = positions[secondNeighbor.U] < positions[second.U];
						// Both edges run through KSEs. If the reached nodes lie on opposite sides,
						// first's edge goes first when its node is on the left. If they lie on the
						// same side, the node further right goes first; a tie then prefers the
						// larger topDownEdgeTypes and then the larger upTreeCounts for first.
						if (secondLeft != firstLeft)
						{
							before = firstLeft;
						}
						else
						{
							int difference = positions[firstNeighbor.U] - positions[secondNeighbor.U];
							if (difference != 0)
							{
								before = difference > 0;
							}
							else
							{
								sbyte firstType = topDownEdgeTypes[firstSibling.U];
								sbyte secondType = topDownEdgeTypes[secondSibling.U];
								if (firstType != ajg && secondType != ajg)
								{
									if (firstType < secondType)
									{
										before = false;
									}
									else if (firstType == secondType)
									{
										int firstCount = upTreeCounts[firstSibling.U];
										int secondCount = upTreeCounts[secondSibling.U];
										if (firstCount != 0 && secondCount != 0)
										{
											before = firstCount >= secondCount;
										}
									}
								}
							}
						}
					}
				}
				if (before)
				{
					crossings += pending;
					firstEdge = firstEdge.SE;
				}
				else
				{
					pending++;
					secondEdge = secondEdge.SE;
				}
			}
			// Leftover first edges each add pending, except edges back to second. Leftover second
			// edges need no work, because no edge of first remains after them.
			if (pending > 0)
			{
				for (; firstEdge != null; firstEdge = firstEdge.SE)
				{
					if (nodeLayers[firstEdge.G.U] >= 0)
					{
						crossings += pending;
					}
					else
					{
						KSE neighbor = firstEdge.CE == null ? firstEdge.PE.O : firstEdge.CE.O;
						if (neighbor != second)
						{
							crossings += pending;
						}
					}
				}
			}
			return crossings;
		}

		/// <summary>
		/// Counts crossings between the incoming edges of two neighbouring nodes.
		/// </summary>
		private int CountInEdgeCrossings(KSE first, KSE second, int[] positions)
		{
			// Mirror of CountOutEdgeCrossings for in-edges taken from IE through CE. It compares
			// O-end positions with topDownEdgeTypes and upTreeCounts. For edges from KSEs with a
			// negative nodeLayers entry, it uses the node reached through SE or NE together with
			// the bottom-up arrays.
			ABE firstEdge = first.IE;
			ABE secondEdge = second.IE;
			int pending = 0;
			int crossings = 0;
			while (firstEdge != null && secondEdge != null)
			{
				bool before = true;
				if (nodeLayers[firstEdge.O.U] >= 0)
				{
					if (nodeLayers[secondEdge.O.U] >= 0)
					{
						int firstPosition = positions[firstEdge.O.U];
						int secondPosition = positions[secondEdge.O.U];
						if (firstPosition != secondPosition)
						{
							before = firstPosition < secondPosition;
						}
						else
						{
							sbyte firstType = topDownEdgeTypes[firstEdge.U];
							sbyte secondType = topDownEdgeTypes[secondEdge.U];
							if (firstType != ajg && secondType != ajg)
							{
								if (firstType > secondType)
								{
									before = false;
								}
								else if (firstType == secondType)
								{
									int firstCount = upTreeCounts[firstEdge.U];
									int secondCount = upTreeCounts[secondEdge.U];
									if (firstCount != 0 && secondCount != 0)
									{
										before = firstCount <= secondCount;
									}
								}
							}
						}
					}
					else
					{
						KSE neighbor = secondEdge.SE == null ? secondEdge.NE.G : secondEdge.SE.G;
						if (neighbor == first)
						{
							secondEdge = secondEdge.CE;
							continue;
						}
						before = positions[neighbor.U] >= positions[first.U];
					}
				}
				else
				{
					ABE firstSibling = firstEdge.SE == null ? firstEdge.NE : firstEdge.SE;
					KSE firstNeighbor = firstSibling.G;
					if (firstNeighbor == second)
					{
						firstEdge = firstEdge.CE;
						continue;
					}
					bool firstLeft = positions[firstNeighbor.U] < positions[first.U];
					if (nodeLayers[secondEdge.O.U] >= 0)
					{
						before = firstLeft;
					}
					else
					{
						ABE secondSibling = secondEdge.SE == null ? secondEdge.NE : secondEdge.SE;
						KSE secondNeighbor = secondSibling.G;
						if (secondNeighbor == first)
						{
							secondEdge = secondEdge.CE;
							continue;
						}
						bool secondLeft = positions[secondNeighbor.U] < positions[second.U];
						if (secondLeft != firstLeft)
						{
							before = firstLeft;
						}
						else
						{
							int difference = positions[firstNeighbor.U] - positions[secondNeighbor.U];
							if (difference != 0)
							{
								before = difference > 0;
							}
							else
							{
								sbyte firstType = bottomUpEdgeTypes[firstSibling.U];
								sbyte secondType = bottomUpEdgeTypes[secondSibling.U];
								if (firstType != ajg && secondType != ajg)
								{
									if (firstType < secondType)
									{
										before = false;
									}
									else if (firstType == secondType)
									{
										int firstCount = downTreeCounts[firstSibling.U];
										int secondCount = downTreeCounts[secondSibling.U];
										if (firstCount != 0 && secondCount != 0)
										{
											before = firstCount >= secondCount;
										}
									}
								}
							}
						}
					}
				}
				if (before)
				{
					crossings += pending;
					firstEdge = firstEdge.CE;
				}
				else
				{
					pending++;
					secondEdge = secondEdge.CE;
				}
			}
			if (pending > 0)
			{
				for (; firstEdge != null; firstEdge = firstEdge.CE)
				{
					if (nodeLayers[firstEdge.O.U] >= 0)
					{
						crossings += pending;
					}
					else
					{
						KSE neighbor = firstEdge.SE == null ? firstEdge.NE.G : firstEdge.SE.G;
						if (neighbor != second)
						{
							crossings += pending;
						}
					}
				}
			}
			return crossings;
		}

		/// <summary>
		/// Splits the nodes of each layer into marked and unmarked nodes.
		/// </summary>
		/// <param name="graph">the current graph instance.</param>
		/// <param name="layers">the current layers.</param>
		/// <param name="marker">the provider that marks nodes.</param>
		private bool CollectMarkedNodes(FZE graph, WVE layers, OBE marker)
		{
			// Splits each layer's nodes with marker.M and calls graph.WE for every marked node.
			// Per-layer arrays are kept only for layers with marked nodes. The method returns true
			// in both outcomes; with no marked node the marked state is cleared, which makes DS
			// return early.
			KSE[][] marked = new KSE[layers.V()][];
			KSE[][] unmarked = new KSE[layers.V()][];
			int first = int.MaxValue;
			// The sentinels int.MaxValue and 0 are only stored when count > 0, so they never reach
			// the fields.
			int last = 0;
			int count = 0;
			DBE markedList = new IES(120);
			DBE unmarkedList = new IES(120);
			for (int i = 0; i < layers.V(); i++)
			{
				markedList.Clear();
				unmarkedList.Clear();
				for (QEE cell = layers.R(i).Q.LE; cell != null; cell = cell.T())
				{
					KSE node = (KSE) cell.K;
					if (!marker.M(node))
					{
						unmarkedList.M(node);
					}
					else
					{
						markedList.M(node);
						graph.WE(node);
					}
				}
				if (markedList.Count > 0)
				{
					if (unmarkedList.Count > 0)
					{
						unmarked[i] = (KSE[]) ((DES) unmarkedList).GE(new KSE[unmarkedList.Count]);
					}
					if (i < first)
					{
						first = i;
					}
					last = i;
					KSE[] nodes = (KSE[]) ((DES) markedList).GE(new KSE[markedList.Count]);
					marked[i] = nodes;
					count += nodes.Length;
				}
			}
			if (count > 0)
			{
				markedNodes = marked;
				markedCount = count;
				firstMarkedLayer = first;
				lastMarkedLayer = last;
				unmarkedNodes = unmarked;
				return true;
			}
			else
			{
				markedCount = 0;
				markedNodes = null;
				unmarkedNodes = null;
				return true;
			}
		}

		private bool IsMarked(KSE node)
		{
			// A node counts as marked exactly when its U is below markedCount, so this test
			// depends on the marked nodes holding the lowest U values. With markedCount 0, nothing
			// is marked.
			return node.U < markedCount;
		}

		private bool IsMarked(ABE edge)
		{
			// An edge counts as marked when either of its ends does.
			return edge.O.U < markedCount || edge.G.U < markedCount;
		}

		/// <summary>
		/// Returns the sequence constraints of a nested graph, or <c>null</c> if none apply.
		/// </summary>
		private static SRS GetSequenceConstraints(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			// Constraints apply only when the ORS.S provider yields a parent graph whose CS is
			// false. Otherwise the method returns null. The result is the value of the DVE.Q
			// provider, cast to SRS.
			OBE parentProvider = graph.RE(ORS.S);
			if (parentProvider == null)
			{
				return null;
			}
			zaldaNia.jalsaTro.Algorithms.Graph parent = (zaldaNia.jalsaTro.Algorithms.Graph) parentProvider.Q(graph);
			if (parent == null || parent.CS)
			{
				return null;
			}
			return (SRS) graph.RE(DVE.Q).Q(graph);
		}

		/// <summary> Orders the nodes within each layer.</summary>
		public virtual void DS(FZE graph, WVE layers, GVE data, YVE edgeFactory)
		{
			// sequenceSupport is used without a null check below, so the graph needs a DVE.M
			// provider.
			sequenceSupport = (VKE) graph.RE(DVE.M).Q(graph);
			sequenceConstraints = QFS.GetSequenceConstraints((zaldaNia.jalsaTro.Algorithms.Graph) graph);
			int rounds = randomizationRounds;
			if (sequenceConstraints != null)
			{
				// Constrained runs cap the randomized restarts, so the default of 250 becomes 50.
				rounds = System.Math.Min(randomizationRounds, 50);
			}
			OBE marker = graph.RE(DVE.QC);
			bool hasMarker;
			if (marker != null)
			{
				hasMarker = this.CollectMarkedNodes(graph, layers, marker);
			}
			else
			{
				hasMarker = false;
			}
			// A marker that marks nothing ends the call here, and the layers stay as they are.
			if (hasMarker && markedCount == 0)
			{
				return;
			}
			abortHandler = QX.EE(graph);
			layerSequences = new MBE[layers.V()];
			int maxDegree = 0;
			DBE dummies = new IES();
			int dummyCount = 0;
			REE cursor = graph.IS();
			// Sums the W() counts of every node's layering data to size the index arrays below.
			while (cursor.O)
			{
				HVE nodeData = data.T(cursor.RE);
				dummyCount += nodeData.W();
				cursor.G();
			}
			// The index arrays get graph.XE slots plus half of the summed counts, which leaves
			// room for the KSEs that graph.IE() returns in the layer scan.
			nodeLayers = new int[graph.XE + dummyCount / 2];
			nodePositions = new int[graph.XE + dummyCount / 2];
			for (int i = 0; i < layers.V(); i++)
			{
				layerSequences[i] = new MBE();
				int position = 0;
				for (QEE cell = layers.R(i).Q.LE; cell != null; cell = cell.T())
				{
					KSE node = (KSE) cell.K;
					HVE nodeData = data.T(node);
					if (nodeData.W() > 0)
					{
						for (QEE edgeCell = nodeData.G; edgeCell != null; edgeCell = edgeCell.T())
						{
							ABE edge = (ABE) edgeCell.K;
							UVE edgeData = data.L(edge);
							// For each listed edge whose O is this node, a KSE from graph.IE() is
							// joined to both ends through edgeFactory; the order of RS and TS
							// follows the edge data's SE flag. It gets position -1 and layer -(i +
							// 1), so in layer 2 its entry is -3, and the crossing code tells such
							// KSEs apart by the negative sign.
							if (edge.O == node)
							{
								KSE dummy = graph.IE();
								dummies.M(dummy);
								if (edgeData.SE)
								{
									edgeFactory.RS(dummy, node, edge, false, true);
									edgeFactory.TS(dummy, edge.G, edge, false, true);
									maxDegree = System.Math.Max(maxDegree, edge.G.FE);
								}
								else
								{
									edgeFactory.TS(node, dummy, edge, true, false);
									edgeFactory.RS(edge.G, dummy, edge, true, false);
									maxDegree = System.Math.Max(maxDegree, edge.G.VE);
								}
								// maxDegree becomes at least 2 once such an edge exists. It later
								// sizes weightBuffer.
								maxDegree = System.Math.Max(2, maxDegree);
								nodePositions[dummy.U] = -1;
								nodeLayers[dummy.U] = -(i + 1);
							}
						}
					}
					maxDegree = System.Math.Max(maxDegree, System.Math.Max(node.FE, node.VE));
					layerSequences[i].I(node);
					nodePositions[node.U] = position;
					nodeLayers[node.U] = i;
					position++;
				}
			}
			upperActive = new MBE();
			lowerActive = new MBE();
			upperPending = new MBE();
			lowerPending = new MBE();
			nodeBuffer = new KSE[graph.BS];
			nodeWeights = new float[graph.BS];
			edgeCells = new QEE[graph.ES];
			MBE cellSource = new MBE();
			// Creates one cell per edge index, built in reverse index order. The crossing code
			// treats a cell as open while its K is set.
			for (int i = graph.ES - 1; i >= 0; i--)
			{
				edgeCells[i] = cellSource.V(null);
				cellSource.BE();
			}
			// Adds two slots beyond the largest degree seen.
			weightBuffer = new float[maxDegree + 2];
			nodeWeightComparator = new QFS.AFS(nodeWeights);
			// With constraints, graph.LC and graph.TC with VRS.agi bracket the
			// sequenceConstraints.J call. Then the factors and offsets are filled and each layer
			// is sorted by the constraint comparator.
			if (sequenceConstraints != null)
			{
				weightFactors = new int[graph.BS];
				weightOffsets = new int[graph.BS];
				graph.LC(VRS.agi, TDC.L(layers));
				sequenceConstraints.J(graph, data, true);
				graph.TC(VRS.agi);
				sequenceConstraints.M(graph, weightOffsets, weightFactors);
				constraintComparator = sequenceConstraints.D(graph, layerSequences, nodePositions);
				for (int i = 0; i < layerSequences.Length; i++)
				{
					this.SortLayer(layerSequences[i], nodePositions, constraintComparator);
				}
			}
			else if (this.S((zaldaNia.jalsaTro.Algorithms.Graph) graph, layerSequences, data))
			{
				// When S(graph, layers, data) finds groups, BS compares nodes by WE, and every
				// layer is sorted by it before sequencing starts.
				BS = new ZTS.BTS(WE);
				for (int i = 0; i < layerSequences.Length; i++)
				{
					this.SortLayer(layerSequences[i], nodePositions, BS);
				}
			}
			currentGraph = graph;
			try
			{
				// The comparator factory must run first, because it allocates the type and count
				// arrays that the traversal, the weights and the crossing counts read.
				ZTS comparators = this.CreateComparatorFactory(graph, layers, data, nodePositions, nodeLayers);
				inEdgeDataOrder = comparators.S(false, data);
				outEdgeDataOrder = comparators.S(true, data);
				outEdgeOrder = comparators.S(true);
				inEdgeOrder = comparators.S(false);
				graphInEdgeOrder = inEdgeDataOrder;
				graphOutEdgeOrder = outEdgeDataOrder;
				long start = MAC.T();
				// Every call seeds the generator with the same value, 666.
				JJC random = new JJC(666L);
				// The first order comes from the traversal without randomness, and its result is
				// the first candidate for bestPositions.
				this.S((zaldaNia.jalsaTro.Algorithms.Graph) graph, layerSequences, nodePositions, null);
				sequenceSupport.RE(layerSequences, nodePositions, true);
				int[] bestPositions = new int[nodePositions.Length];
				int crossings = this.MinimizeCrossings(random);
				this.CopyPositions(nodePositions, bestPositions);
				// The randomized phase runs only while MAC.T() shows time left and crossings
				// remain above 0. A round's positions are kept only when it yields strictly fewer
				// crossings.
				if (MAC.T() - start < maximalDuration && crossings > 0)
				{
					for (int round = 0;
						round < rounds && crossings > 0 && MAC.T() - start < maximalDuration;
						round++)
					{
						if (abortHandler.O())
						{
							// A limit of 0 fails the loop condition at the next check. If
							// abortHandler.O() is still true in MinimizeCrossings, that call
							// returns int.MaxValue, so this round is not kept.
							maximalDuration = 0L;
						}
						// round & 3 is below 2 for rounds 0, 1, 4, 5, 8 and so on, which get a new
						// random traversal order. Rounds 2, 3, 6, 7 and so on sort the layers by
						// random weights instead.
						if ((round & RandomizationFrequency) < 2)
						{
							this.S((zaldaNia.jalsaTro.Algorithms.Graph) graph, layerSequences, nodePositions, random);
						}
						else
						{
							for (int i = 0; i < layerSequences.Length; i++)
							{
								if (markedCount != 0)
								{
									int rank = 0;
									if (markedNodes[i] != null && markedNodes[i].Length > 0)
									{
										// Unmarked nodes keep their order through evenly spaced
										// weights, while marked nodes get random.R() weights. For
										// example, in a layer of 5 nodes with 2 marked, the step
										// is 1/4, so the unmarked nodes get 0.25, 0.5 and 0.75.
										float step = 1f / (1 + layerSequences[i].Count - markedNodes[i].Length);
										for (QEE cell = layerSequences[i].LE; cell != null; cell = cell.T())
										{
											int index = ((KSE) cell.K).U;
											if (index >= markedCount)
											{
												nodeWeights[index] = step * ++rank;
											}
											else
											{
												nodeWeights[index] = random.R();
											}
										}
										this.SortLayer(layerSequences[i], nodePositions, nodeWeightComparator);
										if (WE != null)
										{
											// The group order is restored after the random sort.
											this.SortLayer(layerSequences[i], nodePositions, BS);
										}
									}
								}
								else
								{
									if (WE != null || sequenceConstraints != null)
									{
										if (WE != null)
										{
											for (int j = 0; j < nodeWeights.Length; j++)
											{
												int group = WE[j];
												if (group >= 0)
												{
													// Weights are redrawn for every node index, but only
													// layer i is sorted with them. Grouped nodes get
													// random.R() plus (group + 1) * 2; ungrouped nodes
													// get random.R() scaled by (XE[i] + 1) * 2.
													nodeWeights[j] = random.R() + (group + 1) * 2;
												}
												else
												{
													nodeWeights[j] = random.R() * (XE[i] + 1) * 2f;
												}
											}
										}
										else
										{
											for (int j = 0; j < nodeWeights.Length; j++)
											{
												// With constraints, each weight is random.R() *
												// factor + offset.
												nodeWeights[j] = random.R() * weightFactors[j] + weightOffsets[j];
											}
										}
									}
									else
									{
										for (int j = 0; j < nodeWeights.Length; j++)
										{
											nodeWeights[j] = random.R();
										}
									}
									this.SortLayer(layerSequences[i], nodePositions, nodeWeightComparator);
								}
							}
							// With both marking and constraints, the marked layers are sorted
							// again by a constraint comparator built from the new positions.
							if (markedCount != 0 && sequenceConstraints != null)
							{
								constraintComparator = sequenceConstraints.D(graph, layerSequences, nodePositions);
								for (int i = 0; i < layerSequences.Length; i++)
								{
									if (markedNodes[i] != null && markedNodes[i].Length > 0)
									{
										this.SortLayer(layerSequences[i], nodePositions, constraintComparator);
									}
								}
							}
						}
						// The support receives the new order before the sweeps start.
						sequenceSupport.RE(layerSequences, nodePositions, true);
						int current = this.MinimizeCrossings(random);
						if (current < crossings)
						{
							this.CopyPositions(nodePositions, bestPositions);
							crossings = current;
						}
					}
					// The best arrangement found, which may be the first one, is put back into
					// both nodePositions and the layer sequences.
					this.RestorePositions(bestPositions);
				}
				// A final transposition pass, skipped when the support's BC flag is set.
				if (transpositionEnabled && !sequenceSupport.BC)
				{
					this.Transpose(nodePositions);
				}
			}
			finally
			{
				// Runs even when sequencing throws. A last sort restores the constraint or group
				// order, sequenceConstraints.H is called, and the per-run fields are released.
				if (sequenceConstraints != null)
				{
					constraintComparator = sequenceConstraints.D(graph, layerSequences, nodePositions);
					for (int i = 0; i < layerSequences.Length; i++)
					{
						this.SortLayer(layerSequences[i], nodePositions, constraintComparator);
					}
					sequenceConstraints.H(graph, data, false);
				}
				else if (BS != null)
				{
					for (int i = 0; i < layerSequences.Length; i++)
					{
						this.SortLayer(layerSequences[i], nodePositions, BS);
					}
				}
				currentGraph = null;
				nodePositions = null;
				upperPending = null;
				lowerPending = null;
				upperActive = null;
				lowerActive = null;
				nodeWeights = null;
				edgeCells = null;
				weightBuffer = null;
				nodeBuffer = null;
				topDownEdgeTypes = null;
				bottomUpEdgeTypes = null;
				nodeWeightComparator = null;
				upTreeCounts = null;
				downTreeCounts = null;
				inEdgeDataOrder = null;
				outEdgeDataOrder = null;
				outEdgeOrder = null;
				inEdgeOrder = null;
				graphInEdgeOrder = null;
				graphOutEdgeOrder = null;
				BS = null;
				WE = null;
			}
			// Each KSE obtained from graph.IE() is passed to graph.QE before the layers receive
			// their new order.
			for (int i = 0; i < dummies.Count; i++)
			{
				graph.QE((KSE) dummies.NS(i));
			}
			if (layerSequences != null)
			{
				for (int i = 0; i < layers.V(); i++)
				{
					// Each layer gets its final sequence through D, and then sequenceSupport.RE
					// receives the layers.
					layers.R(i).D(layerSequences[i]);
				}
				sequenceSupport.RE(layers);
			}
			layerSequences = null;
		}

		/// <summary>
		/// Assigns the group ids of the nodes, if any node belongs to a group.
		/// </summary>
		/// <param name="graph">the current graph instance.</param>
		/// <param name="layers">the node sequence of each layer.</param>
		/// <param name="data">the layering data.</param>
		/// <returns><c>true</c> iff group ids were assigned</returns>
		internal virtual bool S(zaldaNia.jalsaTro.Algorithms.Graph graph, MBE[] layers, GVE data)
		{
			// Collects a group id per node index. A node whose layering data has a KIE gets that
			// KIE's RE value. An unmarked node without one takes the last id seen among the
			// unmarked nodes before it in its layer, or -1. For example, a layer a(2), b(none),
			// c(1), d(none) gives 2, 2, 1, 1.
			int[] groups = new int[graph.XE];
			int i = 0;
			while (i < groups.Length)
			{
				groups[i++] = -1;
			}
			int groupedCount = 0;
			int maxGroup = -1;
			for (int l = 0; l < layers.Length; l++)
			{
				int lastGroup = -1;
				MBE layer = layers[l];
				for (QEE cell = layer.LE; cell != null; cell = cell.T())
				{
					KSE node = (KSE) cell.K;
					bool unmarked = !this.IsMarked(node);
					KIE group = data.T(node).V;
					if (group != null)
					{
						groupedCount++;
						int groupId = group.RE;
						groups[node.U] = groupId;
						maxGroup = System.Math.Max(maxGroup, groupId);
						if (unmarked)
						{
							lastGroup = groupId;
						}
					}
					else
					{
						if (unmarked)
						{
							groups[node.U] = lastGroup;
						}
					}
				}
			}
			// Grouping applies only when some node has a KIE and the largest id is above 0. If
			// every grouped node has id 0, WE and XE are cleared and the method returns false.
			if (groupedCount > 0 && maxGroup > 0)
			{
				WE = groups;
				XE = new int[layers.Length];
				for (int t = 0; t < XE.Length; t++)
				{
					// Every layer gets the same factor, the largest group id.
					XE[t] = maxGroup;
				}
				// When the support has BC set, it receives the groups through WS.
				if (sequenceSupport != null && sequenceSupport.BC)
				{
					sequenceSupport.WS(layers, groups, XE);
				}
				return true;
			}
			WE = null;
			XE = null;
			return false;
		}

		/// <summary>
		/// Creates an initial order of all layers by a traversal of the graph.
		/// </summary>
		/// <param name="graph">the current graph instance.</param>
		/// <param name="layers">the node sequence of each layer.</param>
		/// <param name="positions">the position of each node in its layer.</param>
		/// <param name="random">the random generator, may be <c>null</c>.</param>
		internal virtual void S(zaldaNia.jalsaTro.Algorithms.Graph graph, MBE[] layers, int[] positions, JJC random)
		{
			// Builds an order by traversal. Nodes are mapped to their cells and 1-based layer
			// numbers, the traversal from start relinks the cells through LayerCellMover.BE, and
			// then the layers are sorted by constraints or groups, or just renumbered. With a
			// generator, both the start node and the adjacency order are randomized.
			KSE start = null;
			QEE[] cells = new QEE[graph.XE];
			int[] layerNumbers = new int[graph.XE];
			for (int i = 0; i < layers.Length; i++)
			{
				MBE layer = layers[i];
				if (start == null)
				{
					// start becomes the W of the first layer whose W is not null.
					start = (KSE) layer.W;
				}
				for (QEE cell = layer.LE; cell != null; cell = cell.T())
				{
					KSE node = (KSE) cell.K;
					cells[node.U] = cell;
					// Layer numbers are stored 1-based, so a 0 marks a node index that lies in no
					// layer, and BE skips such nodes.
					layerNumbers[node.U] = i + 1;
				}
			}
			if (random != null)
			{
				// The start becomes the node at offset random.L(graph.XE) in graph.IS() order.
				int skip = random.L(graph.XE);
				for (REE cursor = graph.IS(); cursor.O; cursor.G())
				{
					if (skip == 0)
					{
						start = cursor.RE;
						break;
					}
					skip--;
				}
				this.AssignRandomWeights(graph, random);
				JVC.P(positions, 0);
			}
			// graph.DS gets NTS comparators over the bottom-up and top-down type arrays, so those
			// arrays must already exist from CreateComparatorFactory.
			graph.DS(new ZTS.NTS(bottomUpEdgeTypes), new ZTS.NTS(topDownEdgeTypes));
			UX traversal = new QFS.LayerCellMover(this, cells, layerNumbers, layers);
			// The flags SE = false and CE = true are set before NE runs the traversal from start.
			traversal.SE = false;
			traversal.CE = true;
			traversal.NE(graph, start);
			if (sequenceConstraints != null)
			{
				constraintComparator = sequenceConstraints.D(graph, layers, positions);
				for (int i = 0; i < layers.Length; i++)
				{
					this.SortLayer(layers[i], positions, constraintComparator);
				}
			}
			else if (BS != null)
			{
				for (int i = 0; i < layers.Length; i++)
				{
					this.SortLayer(layers[i], positions, BS);
				}
			}
			else
			{
				// Without constraints or groups, positions simply follow the order the traversal
				// produced.
				for (int i = 0; i < layers.Length; i++)
				{
					this.AssignPositions(layers[i], positions);
				}
			}
		}

		/// <summary>
		/// Sweeps alternately top down and bottom up while the number of crossings decreases.
		/// </summary>
		private int MinimizeCrossings(JJC random)
		{
			// Alternates sweep directions, starting with random.K(), and remembers the best
			// crossing count and its positions. It stops after two worse sweeps, six equal ones,
			// or zero crossings. For example, results 10, 8, 8, 9, 11 stop after the 11; since 11
			// exceeds 8, the positions saved at the first 8 are restored.
			bool improved = false;
			int best = int.MaxValue;
			int current = int.MaxValue;
			// An abort returns int.MaxValue, which DS never keeps as an improvement.
			if (abortHandler.O())
			{
				return best;
			}
			int[] bestPositions = new int[nodePositions.Length];
			bool topDown = random.K();
			int stalls = 0;
			int worsenings = 0;
			while (worsenings < 2 && stalls < 6 && best > 0)
			{
				current = this.SweepLayers(topDown);
				if (current < best)
				{
					best = current;
					improved = true;
					this.CopyPositions(nodePositions, bestPositions);
				}
				else if (current <= best)
				{
					stalls++;
				}
				else
				{
					worsenings++;
				}
				topDown = !topDown;
			}
			// The last sweep's arrangement stays when its count equals the best.
			if (improved && current > best)
			{
				this.RestorePositions(bestPositions);
			}
			return best;
		}

		/// <summary>
		/// Sorts the adjacent edges of every node of a layer.
		/// </summary>
		/// <param name="layer">the node sequence.</param>
		/// <param name="inComparator">the comparator for the incoming edges.</param>
		/// <param name="outComparator">the comparator for the outgoing edges.</param>
		private void SortAdjacency(MBE layer, System.Collections.IComparer inComparator, System.Collections.IComparer outComparator)
		{
			// Hands inComparator to each node's XE and outComparator to its BS, skipping whichever
			// is null.
			if (inComparator == null && outComparator == null)
			{
				return;
			}
			for (QEE cell = layer.LE; cell != null; cell = cell.T())
			{
				KSE node = (KSE) cell.K;
				if (inComparator != null)
				{
					node.XE(inComparator);
				}
				if (outComparator != null)
				{
					node.BS(outComparator);
				}
			}
		}

		/// <summary>
		/// Sorts the adjacent edges of all nodes of the graph.
		/// </summary>
		private void SortGraphEdges(zaldaNia.jalsaTro.Algorithms.Graph graph, System.Collections.IComparer inComparator, System.Collections.IComparer outComparator)
		{
			// Nothing happens when both comparators are null.
			if (inComparator != null || outComparator != null)
			{
				graph.DS(inComparator, outComparator);
			}
		}

		/// <summary>
		/// Sweeps over all layers top down or bottom up and returns the resulting number of crossings.
		/// </summary>
		/// <param name="topDown">if top down then <c>true</c>. <c>false</c> otherwise.</param>
		private int SweepLayers(bool topDown)
		{
			// In marked mode, PlaceMarkedLayer handles only the layers with marked nodes inside
			// the marked range, each against its neighbour layer. Otherwise every layer after the
			// first (top down) or before the last (bottom up) goes through S or P. Optional
			// transposition and a full crossing count follow.
			if (markedCount > 0)
			{
				if (topDown)
				{
					// sequenceSupport.VE gets the index of the layer above the first processed
					// one. For example, that index is 0 when firstMarkedLayer is 0 or 1.
					sequenceSupport.VE(System.Math.Max(1, firstMarkedLayer) - 1);
					for (int i = System.Math.Max(1, firstMarkedLayer); i <= lastMarkedLayer; i++)
					{
						if (markedNodes[i] != null)
						{
							this.PlaceMarkedLayer(true, false, i, layerSequences[i], layerSequences[i - 1], null, nodeWeights, nodePositions);
						}
					}
				}
				else
				{
					// The bottom-up start is clamped so that layer i + 1 exists. With 6 layers and
					// lastMarkedLayer 5, last is 5 and processing begins at layer 4.
					int last = System.Math.Min(layerSequences.Length - 2, lastMarkedLayer) + 1;
					sequenceSupport.VE(last);
					for (int i = last - 1; i >= firstMarkedLayer; i--)
					{
						if (markedNodes[i] != null)
						{
							this.PlaceMarkedLayer(false, true, i, layerSequences[i], null, layerSequences[i + 1], nodeWeights, nodePositions);
						}
					}
				}
			}
			else if (topDown)
			{
				sequenceSupport.VE(0);
				for (int i = 1; i < layerSequences.Length; i++)
				{
					this.S(layerSequences, i, nodePositions);
				}
			}
			else
			{
				sequenceSupport.VE(layerSequences.Length - 1);
				for (int i = layerSequences.Length - 2; i >= 0; i--)
				{
					this.P(layerSequences, i, nodePositions);
				}
			}
			if (transpositionEnabled && !sequenceSupport.BC)
			{
				this.Transpose(nodePositions);
			}
			return this.CountCrossings();
		}

		/// <summary>
		/// Places the marked nodes of a layer between its unmarked nodes.
		/// </summary>
		/// <param name="topDown">whether the edges to the upper layer count.</param>
		/// <param name="bottomUp">whether the edges to the lower layer count.</param>
		/// <param name="layerIndex">the index of the layer.</param>
		/// <param name="layer">the layer.</param>
		/// <param name="upper">the layer above, if any.</param>
		/// <param name="lower">the layer below, if any.</param>
		/// <param name="weights">the node weights.</param>
		/// <param name="positions">the node positions.</param>
		private void PlaceMarkedLayer(bool topDown, bool bottomUp, int layerIndex, MBE layer, MBE upper, MBE lower, float[] weights, int[] positions)
		{
			// Inserts each marked node at the gap between unmarked nodes with the lowest running
			// crossing cost. All nodes first get odd positions 1, 3, 5 and so on and even weights
			// 0, 2, 4 and so on, so the slot pos - 1 before a node or pos + 1 after it lies
			// strictly between neighbours. The chosen slot plus target / scale becomes the marked
			// node's weight.
			int count = layer.Count;
			int scale = count * 2;
			float maxWeight = 1f;
			int position = 0;
			for (QEE cell = layer.LE; cell != null; cell = cell.T())
			{
				KSE node = (KSE) cell.K;
				// Odd positions leave the even values free as candidate slots, and each weight is
				// one less than the node's position.
				positions[node.U] = position + 1;
				weights[node.U] = position;
				if (maxWeight < weights[node.U])
				{
					maxWeight = weights[node.U];
				}
				position += 2;
			}
			if (bottomUp)
			{
				this.SortAdjacency(layer, null, outEdgeOrder);
			}
			if (topDown)
			{
				this.SortAdjacency(layer, inEdgeOrder, null);
			}
			KSE[] marked = markedNodes[layerIndex];
			KSE[] unmarked = unmarkedNodes[layerIndex];
			int upperCount = topDown ? upper.Count : 0;
			int lowerCount = bottomUp ? lower.Count : 0;
			for (int i = 0; i < marked.Length; i++)
			{
				KSE node = marked[i];
				int index = node.U;
				int degree = 0;
				float weight = 0f;
				if (topDown)
				{
					for (ABE edge = node.IE; edge != null; edge = edge.CE)
					{
						// The target works like a barycenter: incoming weights are averaged over
						// upperCount, the outgoing sum over lowerCount is added, and the total is
						// scaled by scale / degree, with nodePositions / 200 added to break ties.
						weight += this.EdgeWeight(true, edge, count, scale, nodePositions);
						degree++;
					}
					weight /= upperCount;
				}
				if (bottomUp)
				{
					float sum = 0f;
					for (ABE edge = node.AE; edge != null; edge = edge.SE)
					{
						sum += this.EdgeWeight(false, edge, count, scale, nodePositions);
						degree++;
					}
					weight += sum / lowerCount;
				}
				float target;
				if (degree != 0)
				{
					weight = weight * scale / degree;
					target = weight + nodePositions[index] / 200f;
				}
				else
				{
					// A node with no counted edges aims at its current position.
					target = nodePositions[index];
				}
				int cost = 0;
				// bestPosition -1 with cost 0 is the slot before every unmarked node.
				int bestCost = cost;
				int bestPosition = -1;
				if (unmarked == null || unmarked.Length <= 0)
				{
					weights[index] = target;
				}
				else
				{
					for (int j = 0; j < unmarked.Length; j++)
					{
						KSE other = unmarked[j];
						// When sequenceConstraints.Q(node.H, other, node) is true, the slot after
						// other is taken at the current cost and the scan moves on. When Q(node.H,
						// node, other) is true, the scan stops. Non-negative WE ids act the same
						// way, by comparing their order.
						if (sequenceConstraints != null)
						{
							if (sequenceConstraints.Q(node.H, other, node))
							{
								bestCost = cost;
								bestPosition = nodePositions[other.U] + 1;
								continue;
							}
							if (sequenceConstraints.Q(node.H, node, other))
							{
								break;
							}
						}
						else if (WE != null && WE[index] >= 0 && WE[other.U] >= 0)
						{
							if (WE[index] > WE[other.U])
							{
								bestCost = cost;
								bestPosition = nodePositions[other.U] + 1;
								continue;
							}
							if (WE[index] < WE[other.U])
							{
								break;
							}
						}
						// delta is the crossing count with node in the slot after other minus the
						// count in the slot before it. positions holds candidate, then candidate +
						// 2, and the edges are re-sorted before each count.
						int candidate = nodePositions[other.U] - 1;
						int delta = 0;
						if (topDown)
						{
							positions[index] = candidate;
							this.ReorderAdjacentEdges(node, inEdgeOrder, null, true);
							delta -= this.CountInEdgeCrossings(node, other, nodePositions);
							positions[index] += 2;
							this.ReorderAdjacentEdges(node, inEdgeOrder, null, true);
							delta += this.CountInEdgeCrossings(other, node, nodePositions);
						}
						if (bottomUp)
						{
							positions[index] = candidate;
							this.ReorderAdjacentEdges(node, null, outEdgeOrder, true);
							delta -= this.CountOutEdgeCrossings(node, other, nodePositions);
							positions[index] += 2;
							this.ReorderAdjacentEdges(node, null, outEdgeOrder, true);
							delta += this.CountOutEdgeCrossings(other, node, nodePositions);
						}
						// cost accumulates the deltas. For example, deltas +1, -2, 0 for unmarked
						// nodes at 1, 3, 5 give costs 1, -1, -1. Candidate 2 becomes best at -1,
						// and candidate 4 replaces it only if it lies closer to target.
						cost += delta;
						if (cost < bestCost)
						{
							bestPosition = candidate;
							bestCost = cost;
						}
						else if (cost == bestCost
							&& System.Math.Abs(candidate - target) < System.Math.Abs(bestPosition - target))
						{
							bestPosition = candidate;
						}
					}
					// For example, bestPosition 2 with target / scale 0.3 gives 2.3, which sorts
					// between the unmarked weights 2 and 4.
					weights[index] = bestPosition + target / scale;
				}
				if (maxWeight < weights[index])
				{
					maxWeight = weights[index];
				}
			}
			if (sequenceConstraints != null)
			{
				for (QEE cell = layer.LE; cell != null; cell = cell.T())
				{
					int index = ((KSE) cell.K).U;
					// With constraints, every weight in the layer is divided by maxWeight and
					// mapped through its factor and offset.
					weights[index] = weights[index] / maxWeight * weightFactors[index] + weightOffsets[index];
				}
			}
			else if (WE != null)
			{
				// With groups, ungrouped weights are rescaled to span (XE + 1) * groupScale, and
				// grouped ones are shifted by (group + 1) * groupScale, where groupScale is three
				// times the layer size.
				float groupScale = layer.Count * 3;
				for (QEE cell = layer.LE; cell != null; cell = cell.T())
				{
					int index = ((KSE) cell.K).U;
					int group = WE[index];
					if (group < 0)
					{
						weights[index] = weights[index] / (scale + 1) * (XE[layerIndex] + 1) * groupScale;
					}
					else
					{
						weights[index] = weights[index] + (group + 1) * groupScale;
					}
				}
			}
			if (sequenceSupport.BC)
			{
				// Before the hand-off, equal or decreasing unmarked weights are raised by Epsilon,
				// so they are strictly increasing in array order.
				QFS.SeparateWeights(unmarked, weights);
				sequenceSupport.IE(layer, layerIndex, weights, nodePositions, true);
				return;
			}
			this.SortLayer(layer, nodePositions, nodeWeightComparator);
			// Transposition here counts only the direction being swept.
			if (transpositionEnabled)
			{
				if (topDown)
				{
					this.TransposeLayer(layerIndex, layer, true, false, nodePositions);
				}
				if (bottomUp)
				{
					this.TransposeLayer(layerIndex, layer, false, true, nodePositions);
				}
			}
		}

		/// <summary>
		/// Makes the weights of the given nodes strictly increasing in their order.
		/// </summary>
		private static void SeparateWeights(KSE[] nodes, float[] weights)
		{
			if (nodes != null)
			{
				// previous starts at -1, so the first weight is raised only if it is -1 or lower.
				// For example, 1, 1, 0.5 become 1, 1.0001, 1.0002.
				float previous = - 1f;
				int i = 0;
				while (i < nodes.Length)
				{
					int index = nodes[i].U;
					if (weights[index] <= previous)
					{
						weights[index] = previous + Epsilon;
					}
					previous = weights[index];
					i++;
				}
			}
		}

		/// <summary>
		/// Orders a layer with respect to the layer above it.
		/// </summary>
		/// <param name="layers">the node sequences.</param>
		/// <param name="index">the index of the layer to order.</param>
		/// <param name="positions">the position of each node in its layer.</param>
		internal virtual void S(MBE[] layers, int index, int[] positions)
		{
			// Weights each node of layer index from its edges to layer index - 1 and sorts the
			// layer, then transposes if enabled. BarycenterWeight serves aje and MedianWeight
			// serves ajf, and position / (upperCount * 200) keeps the current order on ties. For
			// example, in-edges from positions 1 and 4 of type aje with zero tree counts, at
			// position 3 with upperCount 5, give 2.5 + 0.003 = 2.503.
			MBE upper = layers[index - 1];
			MBE layer = layers[index];
			int upperCount = upper.Count;
			int count = layer.Count;
			float maxWeight = 1f;
			for (QEE cell = layer.LE; cell != null; cell = cell.T())
			{
				KSE node = (KSE) cell.K;
				int id = node.U;
				switch (weightHeuristic)
				{
					case aje:
						nodeWeights[id] = this.BarycenterWeight(node, count, false, upperCount, positions);
						break;

					case ajf:
						nodeWeights[id] = this.MedianWeight(node, count, false, upperCount, positions);
						break;
				}
				nodeWeights[id] += (float) positions[id] / (float) (upperCount * 200);
				if (WE != null)
				{
					int group = WE[id];
					if (group >= 0)
					{
						// Grouped nodes move into band (group + 1) * (upperCount + 1) * 2.
						// Ungrouped weights are doubled and multiplied by XE + 1.
						nodeWeights[id] += (group + 1) * ((upperCount + 1) * 2);
					}
					else
					{
						nodeWeights[id] = 2f * nodeWeights[id] * (XE[index] + 1);
					}
				}
				if (maxWeight < nodeWeights[id])
				{
					maxWeight = nodeWeights[id];
				}
			}
			if (sequenceConstraints != null)
			{
				for (QEE cell = layer.LE; cell != null; cell = cell.T())
				{
					int id = ((KSE) cell.K).U;
					nodeWeights[id] = nodeWeights[id] / maxWeight * weightFactors[id] + weightOffsets[id];
				}
			}
			// With BC set, the support orders the layer from the weights; otherwise the layer is
			// sorted here.
			if (sequenceSupport.BC)
			{
				sequenceSupport.IE(layer, index, nodeWeights, positions, true);
			}
			else
			{
				this.SortLayer(layer, positions, nodeWeightComparator);
			}
			if (transpositionEnabled && !sequenceSupport.BC)
			{
				// Transposition needs this layer's in-edges in inEdgeOrder. Afterwards the upper
				// layer's out-edges are re-sorted with outEdgeDataOrder.
				this.SortAdjacency(layer, inEdgeOrder, null);
				this.TransposeLayer(index, layer, true, false, positions);
				this.SortAdjacency(upper, null, outEdgeDataOrder);
			}
		}

		/// <summary>
		/// Orders a layer with respect to the layer below it.
		/// </summary>
		/// <param name="layers">the node sequences.</param>
		/// <param name="index">the index of the layer to order.</param>
		/// <param name="positions">the position of each node in its layer.</param>
		internal virtual void P(MBE[] layers, int index, int[] positions)
		{
			// Mirror of S(layers, index, positions) for the bottom-up sweep. It weighs the
			// out-edges to layer index + 1 against lowerCount and passes false to the support. Its
			// transposition counts only out-edges, and the lower layer's in-edges are then
			// re-sorted with inEdgeDataOrder.
			MBE lower = layers[index + 1];
			MBE layer = layers[index];
			int lowerCount = lower.Count;
			int count = layer.Count;
			float maxWeight = 1f;
			for (QEE cell = layer.LE; cell != null; cell = cell.T())
			{
				KSE node = (KSE) cell.K;
				int id = node.U;
				switch (weightHeuristic)
				{
					case aje:
						nodeWeights[id] = this.BarycenterWeight(node, count, true, lowerCount, positions);
						break;

					case ajf:
						nodeWeights[id] = this.MedianWeight(node, count, true, lowerCount, positions);
						break;
				}
				nodeWeights[id] += (float) positions[id] / (float) (lowerCount * 200);
				if (WE != null)
				{
					int group = WE[id];
					if (group >= 0)
					{
						nodeWeights[id] += (group + 1) * ((lowerCount + 1) * 2);
					}
					else
					{
						nodeWeights[id] = 2f * nodeWeights[id] * (XE[index] + 1);
					}
				}
				if (maxWeight < nodeWeights[id])
				{
					maxWeight = nodeWeights[id];
				}
			}
			if (sequenceConstraints != null)
			{
				for (QEE cell = layer.LE; cell != null; cell = cell.T())
				{
					int id = ((KSE) cell.K).U;
					nodeWeights[id] = nodeWeights[id] / maxWeight * weightFactors[id] + weightOffsets[id];
				}
			}
			if (sequenceSupport.BC)
			{
				sequenceSupport.IE(layer, index, nodeWeights, positions, false);
			}
			else
			{
				this.SortLayer(layer, positions, nodeWeightComparator);
			}
			if (transpositionEnabled && !sequenceSupport.BC)
			{
				this.SortAdjacency(layer, null, outEdgeOrder);
				this.TransposeLayer(index, layer, false, true, positions);
				this.SortAdjacency(lower, inEdgeDataOrder, null);
			}
		}

		/// <summary>
		/// Returns the weight contributed by an edge.
		/// </summary>
		/// <param name="incoming">whether the edge comes from the upper layer.</param>
		/// <param name="edge">the edge.</param>
		/// <param name="count">the number of nodes in the current layer.</param>
		/// <param name="scale">the scale of the positions.</param>
		/// <param name="positions">the node positions.</param>
		private float EdgeWeight(bool incoming, ABE edge, int count, int scale, int[] positions)
		{
			// An edge to a layer node weighs that node's position, shifted by 0.3 for ajd or ajf
			// and by 0.01 per tree count. For an edge through a KSE with a negative nodeLayers
			// entry, the position of the node reached beyond it is scaled by (scale - 1) / (count
			// - 1): scale 10, count 4 and position 2 give 9 * 2 / 3 = 6 before its adjustments.
			float weight;
			if (incoming)
			{
				int source = edge.O.U;
				if (nodeLayers[source] >= 0)
				{
					weight = positions[source];
					// The type and count arrays are null outside a DS run, and then no adjustment
					// is applied.
					if (topDownEdgeTypes != null)
					{
						int index = edge.U;
						switch (topDownEdgeTypes[index])
						{
							case ajd:
								weight -= 0.3f;
								break;

							case ajf:
								weight += 0.3f;
								break;
						}
						weight += upTreeCounts[index] * 0.01f;
					}
				}
				else
				{
					ABE sibling = edge.SE == null ? edge.NE : edge.SE;
					weight = (float) ((scale - 1) * positions[sibling.G.U]) /
						(float) (count - 1);
					if (bottomUpEdgeTypes != null)
					{
						int index = sibling.U;
						switch (bottomUpEdgeTypes[index])
						{
							case ajf:
								weight -= 0.3f;
								break;

							case ajd:
								weight += 0.3f;
								break;
						}
						weight -= downTreeCounts[index] * 0.01f;
					}
				}
			}
			else
			{
				int target = edge.G.U;
				if (nodeLayers[target] >= 0)
				{
					weight = positions[target];
					if (bottomUpEdgeTypes != null)
					{
						int index = edge.U;
						switch (bottomUpEdgeTypes[index])
						{
							case ajf:
								weight += 0.3f;
								break;

							case ajd:
								weight -= 0.3f;
								break;
						}
						weight += downTreeCounts[index] * 0.01f;
					}
				}
				else
				{
					ABE sibling = edge.CE == null ? edge.PE : edge.CE;
					weight = (float) ((scale - 1) * positions[sibling.O.U]) /
						(float) (count - 1);
					if (topDownEdgeTypes != null)
					{
						int index = sibling.U;
						switch (topDownEdgeTypes[index])
						{
							case ajd:
								weight += 0.3f;
								break;

							case ajf:
								weight -= 0.3f;
								break;
						}
						weight -= upTreeCounts[index] * 0.01f;
					}
				}
			}
			return weight;
		}

		/// <summary>
		/// Returns the median weight of a node.
		/// </summary>
		/// <param name="node">the node.</param>
		/// <param name="count">the number of nodes in the current layer.</param>
		/// <param name="lowerSide">whether the edges to the lower layer count.</param>
		/// <param name="adjacentCount">the number of nodes in the adjacent layer.</param>
		/// <param name="positions">the node positions.</param>
		private float MedianWeight(KSE node, int count, bool lowerSide, int adjacentCount, int[] positions)
		{
			// Puts one EdgeWeight per edge on the chosen side into weightBuffer, passes the first
			// size entries to JVC.S and reads the middle. For an even count above 2, the two
			// middle values are blended towards the tighter half. For example, 0, 1, 4, 10 give a
			// left spread of 1 and a right spread of 6, so the result is (1 * 6 + 4 * 1) / 7 ≈
			// 1.43.
			int size = 0;
			if (lowerSide)
			{
				for (ABE edge = node.AE; edge != null; edge = edge.SE)
				{
					weightBuffer[size] = this.EdgeWeight(false, edge, count, adjacentCount, positions);
					size++;
				}
			}
			else
			{
				for (ABE edge = node.IE; edge != null; edge = edge.CE)
				{
					weightBuffer[size] = this.EdgeWeight(true, edge, count, adjacentCount, positions);
					size++;
				}
			}
			// A node without edges on that side maps position 0 to -1, the last position to
			// adjacentCount, and a middle position to (adjacentCount - 1) * position / (count -
			// 1). For example, adjacentCount 9, count 5 and position 2 give 8 * 2 / 4 = 4. A
			// middle position needs count of at least 3, so the divisor is never 0.
			if (size == 0)
			{
				int position = positions[node.U];
				if (position == 0)
				{
					return -1f;
				}
				if (position < count - 1)
				{
					return (float) ((adjacentCount - 1) * positions[node.U]) /
						(float) (count - 1);
				}
				return adjacentCount;
			}
			JVC.S(weightBuffer, 0, size);
			int middle = size >> 1;
			if (size % 2 == 1)
			{
				return weightBuffer[middle];
			}
			if (size == 2)
			{
				return (weightBuffer[0] + weightBuffer[1]) * 0.5f;
			}
			float left = weightBuffer[middle - 1] - weightBuffer[0];
			float right = weightBuffer[size - 1] - weightBuffer[middle];
			if (left == 0f && right == 0f)
			{
				return (weightBuffer[middle - 1] + weightBuffer[middle]) * 0.5f;
			}
			return (weightBuffer[middle - 1] * right + weightBuffer[middle] * left) /
				(left + right);
		}

		/// <summary>
		/// Returns the barycenter weight of a node.
		/// </summary>
		/// <param name="node">the node.</param>
		/// <param name="count">the number of nodes in the current layer.</param>
		/// <param name="lowerSide">whether the edges to the lower layer count.</param>
		/// <param name="adjacentCount">the number of nodes in the adjacent layer.</param>
		/// <param name="positions">the node positions.</param>
		private float BarycenterWeight(KSE node, int count, bool lowerSide, int adjacentCount, int[] positions)
		{
			// Averages EdgeWeight over the in-edges, or the out-edges when lowerSide is set,
			// dividing by FE or VE. A node with degree 0 gets the same placeholder values as in
			// MedianWeight.
			float sum = 0f;
			int degree = lowerSide ? node.VE : node.FE;
			if (degree == 0)
			{
				int position = positions[node.U];
				if (position == 0)
				{
					return -1f;
				}
				if (position < count - 1)
				{
					return (float) ((adjacentCount - 1) * positions[node.U]) /
						(float) (count - 1);
				}
				return adjacentCount;
			}
			if (lowerSide)
			{
				for (ABE edge = node.AE; edge != null; edge = edge.SE)
				{
					sum += this.EdgeWeight(false, edge, count, adjacentCount, positions);
				}
			}
			else
			{
				for (ABE edge = node.IE; edge != null; edge = edge.CE)
				{
					sum += this.EdgeWeight(true, edge, count, adjacentCount, positions);
				}
			}
			sum /= degree;
			return sum;
		}

		/// <summary>
		/// Sets the position for each element in ordered node sequence.
		/// </summary>
		/// <param name="layer">the current node sequence.</param>
		/// <param name="positions">the position for each node in its layer.</param>
		private void AssignPositions(MBE layer, int[] positions)
		{
			// Numbers the layer's nodes 0, 1, 2 and so on in list order.
			int i = 0;
			for (QEE cell = layer.LE; cell != null; cell = cell.T())
			{
				positions[((KSE) cell.K).U] = i++;
			}
		}

		/// <summary>
		/// Copies a position assignment.
		/// </summary>
		private void CopyPositions(int[] source, int[] target)
		{
			// Copies source.Length entries, so target must be at least that long.
			System.Array.Copy(source, 0, target, 0, source.Length);
		}

		/// <summary>
		/// Places all nodes back to the given positions.
		/// </summary>
		/// <param name="positions">the positions to restore.</param>
		private void RestorePositions(int[] positions)
		{
			// The positions are copied first, then every layer's cells are reordered to match
			// them.
			this.CopyPositions(positions, nodePositions);
			for (int i = 0; i < layerSequences.Length; i++)
			{
				this.ApplyPositions(layerSequences[i], nodePositions);
			}
		}

		/// <summary>
		/// Reorders a node sequence according to the given positions.
		/// </summary>
		/// <param name="layer">the node sequence.</param>
		/// <param name="positions">the position of each node.</param>
		private void ApplyPositions(MBE layer, int[] positions)
		{
			// Stores each node at nodeBuffer[position], then writes the nodes back in cell order.
			// This needs the layer's positions to be exactly 0 through count - 1.
			for (QEE cell = layer.LE; cell != null; cell = cell.T())
			{
				KSE node = (KSE) cell.K;
				nodeBuffer[positions[node.U]] = node;
			}
			int i = 0;
			for (QEE cell = layer.LE; cell != null; cell = cell.T())
			{
				cell.K = nodeBuffer[i];
				i++;
			}
		}

		/// <summary>
		/// Sorts a node sequence with a comparator and updates the positions.
		/// </summary>
		/// <param name="layer">the node sequence.</param>
		/// <param name="positions">the position of each node.</param>
		/// <param name="comparator">the comparator to sort with.</param>
		private void SortLayer(MBE layer, int[] positions, System.Collections.IComparer comparator)
		{
			// Copies the layer into nodeBuffer, orders its first Count entries through TLE.Z with
			// comparator, then writes the nodes back into the same cells and renumbers their
			// positions from 0.
			int i = 0;
			for (QEE cell = layer.LE; cell != null; cell = cell.T())
			{
				nodeBuffer[i] = (KSE) cell.K;
				i++;
			}
			TLE.Z(nodeBuffer, 0, layer.Count, comparator);
			i = 0;
			for (QEE cell = layer.LE; cell != null; cell = cell.T())
			{
				KSE node = nodeBuffer[i];
				cell.K = node;
				positions[node.U] = i;
				i++;
			}
		}

		/// <summary>Orders <c>ABE</c> by the weight of their source node.
		/// </summary>
		private sealed class SourceWeightComparator : System.Collections.IComparer
		{
			public SourceWeightComparator(QFS sequencer)
			{
				this.sequencer = sequencer;
			}

			/// <summary>
			/// Compares the nodeWeights of the two edges' O ends, after MAC.S, through TLE.I. It
			/// reads the live array, so later weight writes change the result.
			/// </summary>
			public int Compare(object a, object b)
			{
				return TLE.I(MAC.S(sequencer.nodeWeights[((ABE) a).O.U]),
					MAC.S(sequencer.nodeWeights[((ABE) b).O.U]));
			}

			private readonly QFS sequencer;
		}

		/// <summary>Orders <c>ABE</c> by the weight of their target node.
		/// </summary>
		private sealed class TargetWeightComparator : System.Collections.IComparer
		{
			public TargetWeightComparator(QFS sequencer)
			{
				this.sequencer = sequencer;
			}

			/// <summary>
			/// Same comparison as SourceWeightComparator, but on the G ends.
			/// </summary>
			public int Compare(object a, object b)
			{
				return TLE.I(MAC.S(sequencer.nodeWeights[((ABE) a).G.U]),
					MAC.S(sequencer.nodeWeights[((ABE) b).G.U]));
			}

			private readonly QFS sequencer;
		}

		private sealed class LayerCellMover : UX
		{
			public LayerCellMover(QFS sequencer, QEE[] cells, int[] layerNumbers, MBE[] layers)
			{
				this.sequencer = sequencer;
				this.cells = cells;
				this.layerNumbers = layerNumbers;
				this.layers = layers;
			}

			protected override void BE(KSE node, int number)
			{
				// layerNumbers is 1-based, so a node index holding 0 there gives -1 and is
				// ignored.
				QEE cell = this.cells[node.U];
				int layer = this.layerNumbers[node.U] - 1;
				if (layer >= 0)
				{
					MBE sequence = layers[layer];
					// Marked nodes, or all nodes when none are marked, are relinked in the order
					// the traversal reaches them.
					if (sequencer.markedCount <= 0 || sequencer.IsMarked(node))
					{
						sequence.ME(cell);
						sequence.Z(cell);
					}
				}
			}

			private readonly QEE[] cells;
			private readonly int[] layerNumbers;
			private readonly MBE[] layers;
			private readonly QFS sequencer;
		}

		internal sealed class AFS : System.Collections.IComparer
		{
			/// <summary>
			/// Orders nodes by the weight array entry at their U. The array is shared with the
			/// owner, so sorting always sees the current weights.
			/// </summary>
			public int Compare(object o1, object o2)
			{
				return TLE.I(S[((KSE) o1).U], S[((KSE) o2).U]);
			}

			internal readonly float[] S;

			internal AFS(float[] weights)
			{
				this.S = weights;
			}
		}

		internal sealed class IFS : System.Collections.IComparer
		{
			/// <summary>
			/// Edge order: primary type S first; then primary counts L, with positive counts before
			/// zero ones and ascending among positives; then the G-end position from R; then
			/// secondary type P; then secondary counts T in the same positive-first way. It returns
			/// 0 when all of these agree.
			/// </summary>
			public int Compare(object o1, object o2)
			{
				ABE first = (ABE) o1;
				ABE second = (ABE) o2;
				int firstIndex = first.U;
				int secondIndex = second.U;
				int result = TLE.I(S[firstIndex], S[secondIndex]);
				if (result != 0)
				{
					return result;
				}
				int firstCount = L[firstIndex];
				int secondCount = L[secondIndex];
				if (firstCount > 0)
				{
					if (secondCount > 0)
					{
						return TLE.I(firstCount, secondCount);
					}
					return - 1;
				}
				if (secondCount > 0)
				{
					return 1;
				}
				result = TLE.I(R[first.G.U], R[second.G.U]);
				if (result != 0)
				{
					return result;
				}
				result = TLE.I((int) P[firstIndex], (int) P[secondIndex]);
				if (result != 0)
				{
					return result;
				}
				int firstOther = T[firstIndex];
				int secondOther = T[secondIndex];
				if (firstOther > 0)
				{
					if (secondOther > 0)
					{
						return TLE.I(firstOther, secondOther);
					}
					return - 1;
				}
				if (secondOther > 0)
				{
					return 1;
				}
				return 0;
			}

			internal readonly sbyte[] S;
			internal readonly sbyte[] P;
			internal readonly int[] L;
			internal readonly int[] T;
			internal readonly int[] R;

			/// <summary>
			/// R receives the positions, S and L the primary arrays, and P and T the secondary
			/// ones.
			/// </summary>
			internal IFS(int[] positions, sbyte[] primaryTypes, int[] primaryCounts, sbyte[] secondaryTypes, int[] secondaryCounts)
			{
				this.R = positions;
				this.S = primaryTypes;
				this.P = secondaryTypes;
				this.L = primaryCounts;
				this.T = secondaryCounts;
			}
		}

		internal class ZFS : System.Collections.IComparer
		{
			internal ZFS(int[] positions, sbyte[] primaryTypes, int[] primaryCounts, sbyte[] secondaryTypes, int[] secondaryCounts)
			{
				this.R = positions;
				this.S = primaryTypes;
				this.P = secondaryTypes;
				this.L = primaryCounts;
				this.T = secondaryCounts;
			}

			/// <summary>
			/// The same chain as IFS with the roles exchanged: P types and T counts come first,
			/// then the O-end position from R, then S types and L counts.
			/// </summary>
			public virtual int Compare(object o1, object o2)
			{
				ABE first = (ABE) o1;
				ABE second = (ABE) o2;
				int firstIndex = first.U;
				int secondIndex = second.U;
				int result = TLE.I(P[firstIndex], P[secondIndex]);
				if (result != 0)
				{
					return result;
				}
				int firstCount = T[firstIndex];
				int secondCount = T[secondIndex];
				if (firstCount > 0)
				{
					if (secondCount > 0)
					{
						return TLE.I(firstCount, secondCount);
					}
					return - 1;
				}
				if (secondCount > 0)
				{
					return 1;
				}
				result = TLE.I(R[first.O.U], R[second.O.U]);
				if (result != 0)
				{
					return result;
				}
				result = TLE.I((int) S[firstIndex], (int) S[secondIndex]);
				if (result != 0)
				{
					return result;
				}
				int firstOther = L[firstIndex];
				int secondOther = L[secondIndex];
				if (firstOther > 0)
				{
					if (secondOther > 0)
					{
						return TLE.I(firstOther, secondOther);
					}
					return - 1;
				}
				if (secondOther > 0)
				{
					return 1;
				}
				return 0;
			}

			internal readonly sbyte[] S;
			internal readonly sbyte[] P;
			internal readonly int[] L;
			internal readonly int[] T;
			internal readonly int[] R;
		}
	}
}
