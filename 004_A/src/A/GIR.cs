/*
 * Reorders the nodes inside each layer of a layered graph to reduce edge crossings, combining
 * layer-by-layer weight sweeps, swaps of neighbouring nodes and repeated restarts. ZA is the entry
 * point: it copies the layering into FXR lists, adds a dummy node for each same-layer edge, works
 * out edge port sides, and then alternates restart orders (NA, random weights, a jittered widest
 * layer) with MinimizeCrossings, keeping the positions with the lowest count. Each Sweep keeps one
 * layer and reorders the others outward through XL and RL, optionally runs Transpose, and scores
 * the result with CountCrossings. Most working state lives in fields that ZA fills and its finally
 * block clears, so the private helpers only work during a ZA call.
 */
using System;
using IComparer = System.Collections.IComparer;
namespace A
{
	/// <summary>
	/// Orders the nodes within the layers of a layered drawing so that edge crossings are reduced.
	/// </summary>
	public class GIR:FMR
	{
		/// <summary>
		/// The number of improvement rounds used if the time limit is shorter than the default.
		/// </summary>
		private const int ShortRunIterations = 14;
		/// <summary>
		/// The default maximum duration in milliseconds.
		/// </summary>
		private const int DefaultMaximumDuration = 10000;
		/// <summary>
		/// Edge side codes stored in the sbyte side arrays; W and gy are handed to CMA.R, and the
		/// value of M (-2) is the one the comparisons in this class treat as having no side to
		/// compare.
		/// </summary>
		internal const sbyte gx = - 1;
		internal const sbyte gy = 0;
		internal const sbyte W = 1;
		internal const sbyte M = - 2;
		/// <summary>
		/// Start strategies read by MinimizeCrossings and Sweep: 0 and 1 derive a start layer from
		/// random.S(layers.Length) in the lower or upper half of the indices, 2 starts at
		/// widestLayer, and any other value, such as 3 or 4, leaves Sweep at layer 0; 4 also makes
		/// MinimizeCrossings draw its first strategy with random.S(4).
		/// </summary>
		private const int StartLowerHalf = 0;
		private const int StartUpperHalf = 1;
		/// <summary>
		/// The maximum number of transposition sweeps.
		/// </summary>
		private const int SweepLimit = 20;
		private const int StartWidestLayer = 2;
		private const int StartFirstLayer = 3;
		private const int StartRandom = 4;
		private const int SideNone = 0;
		private const int SideUpper = 1;
		private const int SideLower = 2;
		/// <summary>
		/// Flag bits returned by the transposition methods: ResultOutDegree and ResultInDegree mark
		/// that a swapped pair had outgoing or incoming edges, ResultSwapped that a strictly
		/// improving swap happened; ResultMask covers the first two.
		/// </summary>
		private const sbyte ResultMask = 3;
		private const sbyte ResultOutDegree = 1;
		private const sbyte ResultInDegree = 2;
		private const sbyte ResultSwapped = 4;
		/// <summary>
		/// Set by the EA setter; once true, ZA uses maximumIterations even when the time limit is
		/// below DefaultMaximumDuration.
		/// </summary>
		private bool iterationsExplicit;
		private bool constrainedTranspositionEnabled;
		/// <summary>
		/// An OIR over nodeWeights; it holds the same array, so every weight written into
		/// nodeWeights is seen by the next SortLayer call that uses it.
		/// </summary>
		private IComparer barycenterComparer;
		/// <summary>
		/// In XL and RL, 0 selects barycenter weights and 1 selects median weights.
		/// </summary>
		private sbyte weightHeuristic;
		/// <summary>
		/// Sort keys per node index, written by XL, RL, RandomizeEdgeOrder and the restart phases
		/// of ZA and read through the weight comparers.
		/// </summary>
		private float[] nodeWeights;
		/// <summary>
		/// Scratch for MedianWeight, sized in ZA to the largest node degree plus two so every edge
		/// of one node fits.
		/// </summary>
		private float[] medianBuffer;
		/// <summary>
		/// Scratch for SortLayer and ApplyPositions; a layer's nodes are copied in, reordered and
		/// written back into the same list cells.
		/// </summary>
		private VAR[] sortBuffer;
		/// <summary>
		/// Filled by groupingHandler.K; a node's weight is mapped into the window from lowerBounds
		/// to lowerBounds plus ranges at the same node index.
		/// </summary>
		private int[] ranges;
		private int[] lowerBounds;
		/// <summary>
		/// One reusable list cell per edge index for CountCrossings; a non-null M marks an edge
		/// that has been met at one end and waits in an open or pending list for its other end.
		/// </summary>
		private GRR[] edgeCells;
		/// <summary>
		/// upperOpenEdges holds edges opened from the lower layer that an upper node will close,
		/// lowerOpenEdges the reverse; the pending lists hold same-layer edges whose far end has
		/// not been reached yet.
		/// </summary>
		private FXR upperOpenEdges;
		private FXR lowerOpenEdges;
		private FXR upperPendingEdges;
		private FXR lowerPendingEdges;
		/// <summary>
		/// Side codes and offsets per edge index at the source end and the target end; allocated in
		/// CreateEdgeSides and used to order edges that meet the same node.
		/// </summary>
		private sbyte[] sourceSides;
		private sbyte[] targetSides;
		private int[] sourceOffsets;
		private int[] targetOffsets;
		/// <summary>
		/// Edge comparers built by the CMA from PrepareEdgeSides; the port comparers also take the
		/// ETR data and the side comparers do not. graphOutComparer and graphInComparer alias the
		/// upper and lower port comparers for CountCrossings.
		/// </summary>
		private IComparer upperPortComparer;
		private IComparer lowerPortComparer;
		private IComparer lowerSideComparer;
		private IComparer upperSideComparer;
		private IComparer graphOutComparer;
		private IComparer graphInComparer;
		/// <summary>
		/// Set only inside the try block of ZA; the swap and edge-reordering code reads it.
		/// </summary>
		private JCR graph;
		/// <summary>
		/// Working copy of the layering. layerIndices holds each node's layer index, or -(layer +
		/// 1) for a same-layer dummy, so a negative value marks a dummy; positions holds each
		/// node's index within its layer.
		/// </summary>
		private FXR[] layers;
		private int[] layerIndices;
		private int[] positions;
		/// <summary>
		/// Group number per node index, -1 for none, set by HA and null when no groups are used. MA
		/// holds one value per layer that scales the weights of ungrouped nodes, and IA is the
		/// comparer that keeps groups together.
		/// </summary>
		internal int[] WA;
		internal int[] MA;
		internal IComparer IA;
		/// <summary>
		/// When present it decides which neighbouring pairs may not swap and supplies group
		/// comparers and weight windows, taking the place of the WA groups.
		/// </summary>
		private AIA groupingHandler;
		/// <summary>
		/// Dereferenced without a null check; its RL flag switches on the constrained paths in the
		/// sweeps and swaps.
		/// </summary>
		private TVR constraintHandler;
		/// <summary>
		/// QTR per node index, filled only when the constraint handler's RL is set; the swap code
		/// checks its Q and AR before exchanging two nodes.
		/// </summary>
		private QTR[] nodeInfos;
		private GN abortHandler;
		/// <summary>
		/// Index of the layer with the most nodes, ignoring layer 0; used as the start layer of
		/// strategy 2 and for the jitter restart.
		/// </summary>
		private int widestLayer;
		private int reservedIndex;
		/// <summary>
		/// Scratch counters indexed by side code plus 2, mapping -2..1 to 0..3, reset at the start
		/// of each CountSourceCrossings or CountTargetCrossings call.
		/// </summary>
		internal readonly int[] DA;
		private int maximumIterations = 50;
		private bool transpositionEnabled = true;
		private long maximumDuration = 10000L;
		/// <summary>
		/// A negative strategy lets MinimizeCrossings choose between 0 and 1 at random; ZA resets
		/// startStrategy to defaultStartStrategy before every restart except the jitter one.
		/// </summary>
		private int startStrategy = - 1;
		private int defaultStartStrategy = - 1;
		/// <summary>
		/// Standard constructor.
		/// </summary>
		public GIR()
		{
			// Four slots, one for each side code from -2 to 1.
			DA = new int[4];
		}
		/// <summary>
		/// Indicates whether neighbouring nodes are swapped after the sweeps if this reduces crossings.
		/// </summary>
		public virtual bool QA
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
		/// Indicates whether the swapping of neighbouring nodes is also done for constrained layers.
		/// </summary>
		public virtual bool YA
		{
			get
			{
				return constrainedTranspositionEnabled;
			}
			set
			{
				constrainedTranspositionEnabled = value;
			}
		}
		/// <summary>
		/// The heuristic used to weight the nodes during a sweep.
		/// </summary>
		public virtual XUR PA
		{
			get
			{
				return (XUR) weightHeuristic;
			}
			set
			{
				// Only 0 and XUR.L are accepted; XL and RL switch on the stored value, with case 0
				// computing barycenter and case 1 median weights.
				if ((sbyte) value != 0 && value != XUR.L)
				{
					throw new ArgumentException();
				}
				weightHeuristic = (sbyte) value;
			}
		}
		/// <summary>
		/// The maximum amount of time in milliseconds spent for the improvement rounds.
		/// </summary>
		public virtual long BA
		{
			get
			{
				return maximumDuration;
			}
			set
			{
				// ZA sets this to 0 when its abort handler fires, and the value stays 0 after the
				// call.
				maximumDuration = value;
			}
		}
		/// <summary>
		/// The maximum number of improvement rounds.
		/// </summary>
		public virtual int EA
		{
			get
			{
				return maximumIterations;
			}
			set
			{
				maximumIterations = value;
				// Marks the limit as explicit so ZA does not replace it by ShortRunIterations for
				// short time limits.
				iterationsExplicit = true;
			}
		}
		/// <summary>
		/// Allocates the four per-edge arrays with layoutGraph.LA entries, so every edge index Z
		/// must be below LA, and passes them with W and gy to CMA.R, whose result later supplies
		/// the edge comparers.
		/// </summary>
		private CMA CreateEdgeSides(JCR layoutGraph, HTR layering, ETR data, int[] order, int[] nodeLayerIndices)
		{
			sourceSides = new sbyte[layoutGraph.LA];
			sourceOffsets = new int[layoutGraph.LA];
			targetSides = new sbyte[layoutGraph.LA];
			targetOffsets = new int[layoutGraph.LA];
			return CMA.R(layoutGraph, layering, data, nodeLayerIndices, order, sourceSides, sourceOffsets, targetSides, targetOffsets, W, gy);
		}
		private CMA PrepareEdgeSides(JCR layoutGraph, HTR layering, ETR data, int[] order, int[] nodeLayerIndices)
		{
			CMA sides = CreateEdgeSides(layoutGraph, layering, data, order, nodeLayerIndices);
			// Runs PropagateSide from both ends of each edge, so a side fixed at one end of an
			// edge into a dummy also reaches the dummy's other edge.
			for (PXR edges = layoutGraph.GA(); edges.Q; edges.P())
			{
				OXR edge = edges.UR;
				PropagateSide(edge, sourceSides, targetSides, nodeLayerIndices);
				PropagateSide(edge, targetSides, sourceSides, nodeLayerIndices);
			}
			return sides;
		}
		/// <summary>
		/// Carries a known side of +1 or -1 across a same-layer dummy, but only when the edge's
		/// target is a dummy and the partner edge's opposite-end slot is still -2. Example:
		/// sides[e] = 1 sets otherSides[e] = -1, otherSides[p] = 1 and sides[p] = -1. Edges into
		/// layered nodes, and edges with side 0 or -2, are left as they are.
		/// </summary>
		private static void PropagateSide(OXR edge, sbyte[] sides, sbyte[] otherSides, int[] nodeLayerIndices)
		{
			int index = edge.Z;
			if (Math.Abs(sides[index]) != 1)
			{
				return;
			}
			if (nodeLayerIndices[edge.P.Z] >= 0)
			{
				return;
			}
			// The dummy's other edge: the next entry in the target's incoming list, or UR when
			// there is no next entry.
			OXR partner = edge.LR == null ? edge.UR : edge.LR;
			int partnerIndex = partner.Z;
			if (otherSides[partnerIndex] != - 2)
			{
				return;
			}
			otherSides[index] = (sbyte) (- sides[index]);
			otherSides[partnerIndex] = sides[index];
			sides[partnerIndex] = (sbyte) (- sides[index]);
		}
		/// <summary>
		/// Gives every node a weight drawn from random.S() and re-sorts the graph's edge lists by
		/// the weights of each edge's source and of its target.
		/// </summary>
		private void RandomizeEdgeOrder(zaldaNia.jalsaTro.Algorithms.Graph layoutGraph, FZL random)
		{
			for (IRR nodes = layoutGraph.CA(); nodes.Q; nodes.P())
			{
				nodeWeights[nodes.IR.Z] = random.S();
			}
			layoutGraph.ZA(new SourceWeightComparer(this), new TargetWeightComparer(this));
		}
		/// <summary>
		/// Sorts all edge lists with the port comparers first, because the pairwise count walks
		/// each node's edges in list order, then sums the counts for every pair of neighbouring
		/// layers.
		/// </summary>
		private int CountCrossings()
		{
			SortGraphEdges(graph, graphOutComparer, graphInComparer);
			int crossings = 0;
			for (int i = layers.Length - 1; i > 0; i--)
			{
				crossings += CountCrossings(layers[i - 1], layers[i]);
			}
			return crossings;
		}
		/// <summary>
		/// Counts crossings between two neighbouring layers in one left-to-right pass. An edge is
		/// opened when first met at one end and closed at the other; when it closes, the edges
		/// still open around it are the ones it crosses. Same-layer edges through dummies use the
		/// pending lists.
		/// </summary>
		private int CountCrossings(FXR upper, FXR lower)
		{
			GRR upperCell = upper.WR;
			GRR lowerCell = lower.WR;
			// The lists are shared fields, so they are emptied before each layer pair.
			upperOpenEdges.Clear();
			lowerOpenEdges.Clear();
			upperPendingEdges.Clear();
			lowerPendingEdges.Clear();
			int crossings = 0;
			// While both layers still have nodes, the upper node at a step is handled before the
			// lower one; afterwards the longer layer is finished alone.
			while (upperCell != null && lowerCell != null)
			{
				crossings += CountSourceCrossings((VAR) upperCell.M, upperOpenEdges, upperPendingEdges, lowerOpenEdges);
				crossings += CountTargetCrossings((VAR) lowerCell.M, lowerOpenEdges, lowerPendingEdges, upperOpenEdges);
				upperCell = upperCell.U();
				lowerCell = lowerCell.U();
			}
			while (upperCell != null)
			{
				crossings += CountSourceCrossings((VAR) upperCell.M, upperOpenEdges, upperPendingEdges, lowerOpenEdges);
				upperCell = upperCell.U();
			}
			while (lowerCell != null)
			{
				crossings += CountTargetCrossings((VAR) lowerCell.M, lowerOpenEdges, lowerPendingEdges, upperOpenEdges);
				lowerCell = lowerCell.U();
			}
			return crossings;
		}
		/// <summary>
		/// Handles the outgoing edges of an upper node. An edge with an empty cell is opened: a
		/// real edge goes into otherOpen for its lower endpoint to close, while an edge into a
		/// dummy queues the dummy's other edge in pending. An edge with a filled cell was opened
		/// earlier and is closed here, adding the crossings with entries still open.
		/// </summary>
		private int CountSourceCrossings(VAR node, FXR ownOpen, FXR pending, FXR otherOpen)
		{
			int position = positions[node.Z];
			// DA counts, by side code, the edges this node opened earlier in this call; the
			// closing code takes them back out.
			int crossings = DA[0] = DA[1] = DA[2] = DA[3] = 0;
			for (OXR edge = node.OR; edge != null; edge = edge.AR)
			{
				int index = edge.Z;
				GRR cell = edgeCells[index];
				if (cell.M != null)
				{
					// Real target: the edge was opened by its lower endpoint and closes now.
					if (layerIndices[edge.P.Z] >= 0)
					{
						ownOpen.DR(cell);
						cell.M = null;
						// With a positive source offset every earlier open edge counts as a
						// crossing; otherwise an earlier edge counts only if its source lies to
						// the right of this node or, failing that, if this edge's side is not -2
						// and the earlier edge's source side is greater.
						if (sourceOffsets[index] > 0)
						{
							for (GRR previous = cell.W(); previous != null; previous = previous.W())
							{
								crossings++;
							}
							// Edges still open toward the lower layer and all pending same-layer
							// edges span the closing edge.
							crossings += otherOpen.Count + pending.Count;
						}
						else
						{
							int side = sourceSides[index];
							for (GRR previous = cell.W(); previous != null; previous = previous.W())
							{
								OXR other = (OXR) previous.M;
								if (positions[other.Q.Z] > position)
								{
									crossings++;
								}
								else if (side != - 2 && sourceSides[other.Z] > side)
								{
									crossings++;
								}
							}
							crossings += otherOpen.Count + pending.Count;
							// Takes back this node's own edges of the same side that were counted
							// through otherOpen.Count or pending.Count. Example: if the node
							// opened two side-0 edges earlier in its list, DA[2] is 2 and the sum
							// drops by 2.
							switch (side)
							{
								case - 1:
									crossings -= DA[1];
									break;
								case 0:
									crossings -= DA[2];
									break;
								case 1:
									crossings -= DA[3];
									break;
							}
						}
					}
					else
					{
						// Edge into a dummy whose partner was queued by the node at the far end:
						// it closes here, and each pending cell after it crosses it.
						pending.DR(cell);
						cell.M = null;
						for (GRR next = cell.U(); next != null; next = next.U())
						{
							crossings++;
						}
					}
				}
				else
				{
					if (layerIndices[edge.P.Z] >= 0)
					{
						// A newly opened edge crosses every same-layer edge that is still pending.
						crossings += pending.Count;
						otherOpen.T(cell);
						cell.M = edge;
					}
					else
					{
						// Edge into a dummy: queue the dummy's other edge, so the node at its far
						// end finds that cell filled and closes it.
						OXR partner = edge.LR == null ? edge.UR : edge.LR;
						GRR partnerCell = edgeCells[partner.Z];
						pending.T(partnerCell);
						partnerCell.M = partner;
					}
					// Side codes -2 to 1 map to DA slots 0 to 3.
					DA[sourceSides[index] + 2]++;
				}
			}
			return crossings;
		}
		/// <summary>
		/// Mirror of CountSourceCrossings for the incoming edges of a lower node: it compares
		/// source positions, uses target sides and offsets, and reaches a dummy's other edge
		/// through its outgoing list.
		/// </summary>
		private int CountTargetCrossings(VAR node, FXR ownOpen, FXR pending, FXR otherOpen)
		{
			int position = positions[node.Z];
			int crossings = DA[0] = DA[1] = DA[2] = DA[3] = 0;
			for (OXR edge = node.KR; edge != null; edge = edge.LR)
			{
				int index = edge.Z;
				GRR cell = edgeCells[index];
				if (cell.M != null)
				{
					if (layerIndices[edge.Q.Z] >= 0)
					{
						ownOpen.DR(cell);
						cell.M = null;
						if (targetOffsets[index] > 0)
						{
							for (GRR previous = cell.W(); previous != null; previous = previous.W())
							{
								crossings++;
							}
							crossings += otherOpen.Count + pending.Count;
						}
						else
						{
							int side = targetSides[index];
							for (GRR previous = cell.W(); previous != null; previous = previous.W())
							{
								OXR other = (OXR) previous.M;
								if (positions[other.P.Z] > position)
								{
									crossings++;
								}
								else if (side != - 2 && targetSides[other.Z] > side)
								{
									crossings++;
								}
							}
							crossings += otherOpen.Count + pending.Count;
							switch (side)
							{
								case - 1:
									crossings -= DA[1];
									break;
								case 0:
									crossings -= DA[2];
									break;
								case 1:
									crossings -= DA[3];
									break;
							}
						}
					}
					else
					{
						pending.DR(cell);
						cell.M = null;
						for (GRR next = cell.U(); next != null; next = next.U())
						{
							crossings++;
						}
					}
				}
				else
				{
					if (layerIndices[edge.Q.Z] >= 0)
					{
						crossings += pending.Count;
						otherOpen.T(cell);
						cell.M = edge;
					}
					else
					{
						// The dummy's other edge: the next entry in the source's outgoing list, or
						// SR when there is none.
						OXR partner = edge.AR == null ? edge.SR : edge.AR;
						GRR partnerCell = edgeCells[partner.Z];
						pending.T(partnerCell);
						partnerCell.M = partner;
					}
					DA[targetSides[index] + 2]++;
				}
			}
			return crossings;
		}
		/// <summary>
		/// Swap passes over every layer from index 0 to the last.
		/// </summary>
		private sbyte Transpose(int[] order)
		{
			return Transpose(0, layers.Length - 1, order);
		}
		/// <summary>
		/// Repeats passes over the layers from first to last, downward when first is greater, until
		/// a pass makes no strictly improving swap; with SweepLimit 20 and the pre-decrement, at
		/// most 19 passes run. Each layer's edge lists are sorted by the side comparers first
		/// because the swap counts walk them in order. Returns the OR of all flags.
		/// </summary>
		private sbyte Transpose(int first, int last, int[] order)
		{
			sbyte result = 0;
			if (first > last)
			{
				bool changed = true;
				int remaining = SweepLimit;
				while (changed && --remaining > 0)
				{
					changed = false;
					for (int i = first; i >= last; i--)
					{
						FXR layer = layers[i];
						SortLayerEdges(layer, upperSideComparer, lowerSideComparer);
						sbyte flags = TransposeLayer(layer, true, true, order);
						changed |= (flags & ResultSwapped) != 0;
						result |= flags;
					}
				}
			}
			else
			{
				bool changed = true;
				int remaining = SweepLimit;
				while (changed && --remaining > 0)
				{
					changed = false;
					for (int i = first; i <= last; i++)
					{
						FXR layer = layers[i];
						SortLayerEdges(layer, upperSideComparer, lowerSideComparer);
						sbyte flags = TransposeLayer(layer, true, true, order);
						changed |= (flags & ResultSwapped) != 0;
						result |= flags;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// A left-to-right pass followed by a right-to-left pass; upper and lower choose whether
		/// incoming edges, outgoing edges or both are counted.
		/// </summary>
		private sbyte TransposeLayer(FXR layer, bool upper, bool lower, int[] order)
		{
			sbyte forward = TransposeForward(layer, upper, lower, order);
			sbyte backward = TransposeBackward(layer, upper, lower, order);
			return (sbyte) (forward | backward);
		}
		/// <summary>
		/// Tries each neighbouring pair from the left and swaps it when that lowers the crossings
		/// of incoming (upper) and/or outgoing (lower) edges. A pair is skipped when the grouping
		/// handler refuses it, when its nodes are in different WA groups, or under constraints when
		/// a QTR entry is missing, the Q values differ, or either type code is 12 or 13.
		/// </summary>
		private sbyte TransposeForward(FXR layer, bool upper, bool lower, int[] order)
		{
			bool swapped = false;
			bool outTouched = false;
			bool inTouched = false;
			GRR nextCell = layer.WR;
			// After a swap nextCell holds the former left node, which is then compared with the
			// node after it, so one node can move several places in a single pass.
			for (int i = 0; i < layer.Count - 1; i++)
			{
				GRR cell = nextCell;
				nextCell = cell.U();
				VAR left = (VAR) cell.M;
				VAR right = (VAR) nextCell.M;
				if (groupingHandler != null)
				{
					if (groupingHandler.O(graph, left, right))
					{
						continue;
					}
				}
				else if (WA != null)
				{
					int leftGroup = WA[left.Z];
					int rightGroup = WA[right.Z];
					if (leftGroup >= 0 && rightGroup >= 0 && leftGroup != rightGroup)
					{
						continue;
					}
				}
				if (constraintHandler.RL)
				{
					if (nodeInfos[right.Z] == null || nodeInfos[left.Z] == null || nodeInfos[left.Z].Q != nodeInfos[right.Z].Q)
					{
						continue;
					}
					sbyte leftType = (sbyte) nodeInfos[left.Z].AR;
					sbyte rightType = (sbyte) nodeInfos[right.Z].AR;
					if (leftType == 12 || leftType == 13 || rightType == 12 || rightType == 13)
					{
						continue;
					}
				}
				// before counts crossings with left placed before right, after those with right
				// before left. When only one direction is counted and before is 0, after is not
				// computed and stays 0, since no swap can lower a zero count.
				int before = 0;
				int after = 0;
				if (upper)
				{
					before = CountUpperSwapChange(left, right, order);
					if (lower || before > 0)
					{
						after = CountUpperSwapChange(right, left, order);
					}
				}
				if (lower)
				{
					before += CountLowerSwapChange(left, right, order);
					if (upper || before > 0)
					{
						after += CountLowerSwapChange(right, left, order);
					}
				}
				// A strict reduction sets swapped, which makes Transpose run another pass.
				if (before > after)
				{
					swapped = true;
					int temp = order[left.Z];
					order[left.Z] = order[right.Z];
					order[right.Z] = temp;
					nextCell.M = left;
					cell.M = right;
					outTouched |= left.TR > 0 || right.TR > 0;
					inTouched |= left.JR > 0 || right.JR > 0;
					// left now stands to the right of right, so it is passed with true;
					// ReorderEdges restores comparer order at the ends of both nodes' edge lists.
					ReorderEdges(left, upper?upperSideComparer:null, lower?lowerSideComparer:null, true);
					ReorderEdges(right, upper?upperSideComparer:null, lower?lowerSideComparer:null, false);
				}
				else if (before == after)
				{
					// On a tie the same-layer edges decide; this swap does not set swapped, so it
					// never extends Transpose's pass loop. When both edge sets are counted, an
					// equal same-layer score still leads to a swap.
					int current = CountSameLayerDelta(left, right, true, true, order);
					int exchanged = CountSameLayerDelta(right, left, true, true, order);
					if (exchanged < current || (exchanged == current && upper && lower))
					{
						int temp = order[left.Z];
						order[left.Z] = order[right.Z];
						order[right.Z] = temp;
						nextCell.M = left;
						cell.M = right;
						outTouched |= left.TR > 0 || right.TR > 0;
						inTouched |= left.JR > 0 || right.JR > 0;
						ReorderEdges(left, upper?upperSideComparer:null, lower?lowerSideComparer:null, true);
						ReorderEdges(right, upper?upperSideComparer:null, lower?lowerSideComparer:null, false);
					}
				}
			}
			return (sbyte) ((swapped?ResultSwapped:0) | (inTouched?ResultInDegree:0) | (outTouched?ResultOutDegree:0));
		}
		/// <summary>
		/// Same test as TransposeForward, taken from the right end; after a swap previousCell holds
		/// the node that moved left, so it can keep moving left in the same pass.
		/// </summary>
		private sbyte TransposeBackward(FXR layer, bool upper, bool lower, int[] order)
		{
			bool swapped = false;
			bool outTouched = false;
			bool inTouched = false;
			GRR previousCell = layer.MR;
			for (int i = layer.Count - 2; i >= 0; i--)
			{
				GRR cell = previousCell;
				previousCell = previousCell.W();
				VAR left = (VAR) previousCell.M;
				VAR right = (VAR) cell.M;
				if (groupingHandler != null)
				{
					if (groupingHandler.O(graph, left, right))
					{
						continue;
					}
				}
				else if (WA != null)
				{
					int leftGroup = WA[left.Z];
					int rightGroup = WA[right.Z];
					if (leftGroup >= 0 && rightGroup >= 0 && leftGroup != rightGroup)
					{
						continue;
					}
				}
				if (constraintHandler.RL)
				{
					if (nodeInfos[right.Z] == null || nodeInfos[left.Z] == null || nodeInfos[right.Z].Q != nodeInfos[left.Z].Q)
					{
						continue;
					}
					sbyte leftType = (sbyte) nodeInfos[left.Z].AR;
					sbyte rightType = (sbyte) nodeInfos[right.Z].AR;
					if (leftType == 12 || leftType == 13 || rightType == 12 || rightType == 13)
					{
						continue;
					}
				}
				int before = 0;
				int after = 0;
				if (upper)
				{
					before = CountUpperSwapChange(left, right, order);
					if (lower || before > 0)
					{
						after = CountUpperSwapChange(right, left, order);
					}
				}
				if (lower)
				{
					before += CountLowerSwapChange(left, right, order);
					if (upper || before > 0)
					{
						after += CountLowerSwapChange(right, left, order);
					}
				}
				if (before > after)
				{
					swapped = true;
					int temp = order[left.Z];
					order[left.Z] = order[right.Z];
					order[right.Z] = temp;
					cell.M = left;
					previousCell.M = right;
					outTouched |= left.TR > 0 || right.TR > 0;
					inTouched |= left.JR > 0 || right.JR > 0;
					ReorderEdges(left, upper?upperSideComparer:null, lower?lowerSideComparer:null, true);
					ReorderEdges(right, upper?upperSideComparer:null, lower?lowerSideComparer:null, false);
				}
				else if (before == after)
				{
					// Tie handling as in the forward pass, again without setting swapped.
					int current = CountSameLayerDelta(left, right, true, true, order);
					int exchanged = CountSameLayerDelta(right, left, true, true, order);
					if (exchanged < current || (exchanged == current && upper && lower))
					{
						int temp = order[left.Z];
						order[left.Z] = order[right.Z];
						order[right.Z] = temp;
						cell.M = left;
						previousCell.M = right;
						outTouched |= left.TR > 0 || right.TR > 0;
						inTouched |= left.JR > 0 || right.JR > 0;
						ReorderEdges(left, upper?upperSideComparer:null, lower?lowerSideComparer:null, true);
						ReorderEdges(right, upper?upperSideComparer:null, lower?lowerSideComparer:null, false);
					}
				}
			}
			return (sbyte) ((swapped?ResultSwapped:0) | (inTouched?ResultInDegree:0) | (outTouched?ResultOutDegree:0));
		}
		/// <summary>
		/// After a swap, works on the ends of a node's incoming list (upper comparer) and outgoing
		/// list (lower comparer). With movedLeft true it calls graph.YR with the last edge and the
		/// first edge and re-reads the last edge while the comparer ranks first after last; with
		/// false it does the same from the first edge. The RRR arguments depend on whether the edge
		/// has a next entry (AR or LR). Lists with fewer than two edges are skipped.
		/// </summary>
		private void ReorderEdges(VAR node, IComparer upperComparer, IComparer lowerComparer, bool movedLeft)
		{
			if (movedLeft)
			{
				if (upperComparer != null && node.JR > 1)
				{
					OXR first = node.KR;
					OXR last = node.FR;
					while (upperComparer.Compare(first, last) > 0)
					{
						if (last.AR == null)
						{
							graph.YR(last, last.SR, first, RRR.L, RRR.R);
						}
						else
						{
							graph.YR(last, last.AR, first, RRR.R, RRR.R);
						}
						last = node.FR;
					}
				}
				if (lowerComparer != null && node.TR > 1)
				{
					OXR first = node.OR;
					OXR last = node.GR;
					while (lowerComparer.Compare(first, last) > 0)
					{
						if (last.LR == null)
						{
							graph.YR(last, first, last.UR, RRR.R, RRR.L);
						}
						else
						{
							graph.YR(last, first, last.LR, RRR.R, RRR.R);
						}
						last = node.GR;
					}
				}
			}
			else
			{
				if (upperComparer != null && node.JR > 1)
				{
					OXR last = node.FR;
					OXR first = node.KR;
					while (upperComparer.Compare(first, last) > 0)
					{
						if (first.AR == null)
						{
							graph.YR(first, first.SR, last, RRR.L, RRR.L);
						}
						else
						{
							graph.YR(first, first.AR, last, RRR.R, RRR.L);
						}
						first = node.KR;
					}
				}
				if (lowerComparer != null && node.TR > 1)
				{
					OXR last = node.GR;
					OXR first = node.OR;
					while (lowerComparer.Compare(first, last) > 0)
					{
						if (first.LR == null)
						{
							graph.YR(first, last, first.UR, RRR.L, RRR.L);
						}
						else
						{
							graph.YR(first, last, first.LR, RRR.L, RRR.R);
						}
						first = node.OR;
					}
				}
			}
		}
		/// <summary>
		/// Adds SameLayerInDelta and SameLayerOutDelta for the directions asked for.
		/// </summary>
		private int CountSameLayerDelta(VAR node, VAR partner, bool incoming, bool outgoing, int[] order)
		{
			int result = 0;
			if (incoming)
			{
				result = SameLayerInDelta(node, partner, order);
			}
			if (outgoing)
			{
				result += SameLayerOutDelta(node, partner, order);
			}
			return result;
		}
		/// <summary>
		/// For each incoming edge from a same-layer dummy, finds the node at the other end and adds
		/// +1 if it lies right of node, -1 if left, ignoring partner. Example: node at 3 with
		/// same-layer neighbours at 5 and 1 gives 0; with neighbours at 5 and 6 it gives 2.
		/// </summary>
		private int SameLayerInDelta(VAR node, VAR partner, int[] order)
		{
			int result = 0;
			int position = order[node.Z];
			for (OXR edge = node.KR; edge != null; edge = edge.LR)
			{
				if (layerIndices[edge.Q.Z] < 0)
				{
					// The dummy's other outgoing edge leads to the neighbour; its next entry AR is
					// used, or SR when there is none.
					VAR other = edge.AR == null?edge.SR.P:edge.AR.P;
					if (other != partner)
					{
						int difference = order[other.Z] - position;
						result += difference > 0?1:difference < 0?- 1:0;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Same as SameLayerInDelta over outgoing edges into same-layer dummies.
		/// </summary>
		private int SameLayerOutDelta(VAR node, VAR partner, int[] order)
		{
			int result = 0;
			int position = order[node.Z];
			for (OXR edge = node.OR; edge != null; edge = edge.AR)
			{
				if (layerIndices[edge.P.Z] < 0)
				{
					VAR other = edge.LR == null?edge.UR.Q:edge.LR.Q;
					if (other != partner)
					{
						int difference = order[other.Z] - position;
						result += difference > 0?1:difference < 0?- 1:0;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Counts the crossings between the outgoing edges of node and partner if node is placed before partner.
		/// </summary>
		private int CountLowerSwapChange(VAR node, VAR partner, int[] order)
		{
			OXR edge = node.OR;
			OXR partnerEdge = partner.OR;
			int passed = 0;
			int crossings = 0;
			// Merges the two outgoing lists by where their edges end; each time an edge of node
			// comes first it is crossed by every partner edge already passed. Example: node edges
			// ending at 1 and 4, partner edges at 2 and 3: the edge to 1 goes first (+0), the
			// partner edges to 2 and 3 pass (passed = 2), and the tail adds 2 for the edge to 4.
			while (edge != null && partnerEdge != null)
			{
				bool edgeFirst = true;
				if (layerIndices[edge.P.Z] >= 0)
				{
					if (layerIndices[partnerEdge.P.Z] >= 0)
					{
						int edgePosition = order[edge.P.Z];
						int partnerPosition = order[partnerEdge.P.Z];
						// Same target: a higher target side ends later, and on equal sides a
						// larger offset ends later when both offsets are non-zero; -2 on either
						// edge leaves node's edge first.
						if (edgePosition != partnerPosition)
						{
							edgeFirst = edgePosition < partnerPosition;
						}
						else
						{
							sbyte edgeSide = targetSides[edge.Z];
							sbyte partnerSide = targetSides[partnerEdge.Z];
							if (edgeSide != - 2 && partnerSide != - 2)
							{
								if (edgeSide > partnerSide)
								{
									edgeFirst = false;
								}
								else if (edgeSide == partnerSide)
								{
									int edgeOffset = targetOffsets[edge.Z];
									int partnerOffset = targetOffsets[partnerEdge.Z];
									if (edgeOffset != 0 && partnerOffset != 0 && edgeOffset > partnerOffset)
									{
										edgeFirst = false;
									}
								}
							}
						}
					}
					else
					{
						// The partner edge runs to a same-layer neighbour; an edge linking partner
						// to node is skipped, otherwise node's edge goes first unless that
						// neighbour is left of node.
						VAR other = partnerEdge.LR == null?partnerEdge.UR.Q:partnerEdge.LR.Q;
						if (other == node)
						{
							partnerEdge = partnerEdge.AR;
							continue;
						}
						edgeFirst = order[other.Z] >= order[node.Z];
					}
				}
				else
				{
					// node's edge runs to a same-layer neighbour; an edge linking node to partner
					// is skipped.
					OXR sameLayerEdge = edge.LR == null?edge.UR:edge.LR;
					VAR other = sameLayerEdge.Q;
					if (other == partner)
					{
						edge = edge.AR;
						continue;
					}
					bool otherBefore = order[other.Z] < order[node.Z];
					if (layerIndices[partnerEdge.P.Z] >= 0)
					{
						edgeFirst = otherBefore;
					}
					else
					{
						OXR partnerSameLayerEdge = partnerEdge.LR == null?partnerEdge.UR:partnerEdge.LR;
						VAR partnerOther = partnerSameLayerEdge.Q;
						if (partnerOther == node)
						{
							partnerEdge = partnerEdge.AR;
							continue;
						}
						bool partnerOtherBefore = order[partnerOther.Z] < order[partner.Z];
						// Neighbours on different sides of their own nodes are ordered by
						// otherBefore; otherwise the neighbour further right goes first, and equal
						// neighbours are ordered by source side and then offset, where the smaller
						// value ends later.
						if (partnerOtherBefore != otherBefore)
						{
							edgeFirst = otherBefore;
						}
						else
						{
							int difference = order[other.Z] - order[partnerOther.Z];
							if (difference != 0)
							{
								edgeFirst = difference > 0;
							}
							else
							{
								sbyte edgeSide = sourceSides[sameLayerEdge.Z];
								sbyte partnerSide = sourceSides[partnerSameLayerEdge.Z];
								if (edgeSide != - 2 && partnerSide != - 2)
								{
									if (edgeSide < partnerSide)
									{
										edgeFirst = false;
									}
									else if (edgeSide == partnerSide)
									{
										int edgeOffset = sourceOffsets[sameLayerEdge.Z];
										int partnerOffset = sourceOffsets[partnerSameLayerEdge.Z];
										if (edgeOffset != 0 && partnerOffset != 0 && edgeOffset < partnerOffset)
										{
											edgeFirst = false;
										}
									}
								}
							}
						}
					}
				}
				if (edgeFirst)
				{
					crossings += passed;
					edge = edge.AR;
				}
				else
				{
					passed++;
					partnerEdge = partnerEdge.AR;
				}
			}
			// Edges of node left after the merge are each crossed by all passed partner edges,
			// except same-layer edges leading to partner; leftover partner edges add nothing.
			if (passed > 0)
			{
				for (; edge != null; edge = edge.AR)
				{
					if (layerIndices[edge.P.Z] >= 0)
					{
						crossings += passed;
					}
					else
					{
						VAR other = edge.LR == null?edge.UR.Q:edge.LR.Q;
						if (other != partner)
						{
							crossings += passed;
						}
					}
				}
			}
			return crossings;
		}
		/// <summary>
		/// Counts the crossings between the incoming edges of node and partner if node is placed before partner.
		/// </summary>
		private int CountUpperSwapChange(VAR node, VAR partner, int[] order)
		{
			OXR edge = node.KR;
			OXR partnerEdge = partner.KR;
			int passed = 0;
			int crossings = 0;
			// Mirror of the outgoing merge for incoming lists, ordered by source positions, source
			// sides and offsets; same-layer neighbours are reached through the dummy's outgoing
			// edges.
			while (edge != null && partnerEdge != null)
			{
				bool edgeFirst = true;
				if (layerIndices[edge.Q.Z] >= 0)
				{
					if (layerIndices[partnerEdge.Q.Z] >= 0)
					{
						int edgePosition = order[edge.Q.Z];
						int partnerPosition = order[partnerEdge.Q.Z];
						if (edgePosition != partnerPosition)
						{
							edgeFirst = edgePosition < partnerPosition;
						}
						else
						{
							sbyte edgeSide = sourceSides[edge.Z];
							sbyte partnerSide = sourceSides[partnerEdge.Z];
							if (edgeSide != - 2 && partnerSide != - 2)
							{
								if (edgeSide > partnerSide)
								{
									edgeFirst = false;
								}
								else if (edgeSide == partnerSide)
								{
									int edgeOffset = sourceOffsets[edge.Z];
									int partnerOffset = sourceOffsets[partnerEdge.Z];
									if (edgeOffset != 0 && partnerOffset != 0 && edgeOffset > partnerOffset)
									{
										edgeFirst = false;
									}
								}
							}
						}
					}
					else
					{
						VAR other = partnerEdge.AR == null?partnerEdge.SR.P:partnerEdge.AR.P;
						if (other == node)
						{
							partnerEdge = partnerEdge.LR;
							continue;
						}
						edgeFirst = order[other.Z] >= order[node.Z];
					}
				}
				else
				{
					OXR sameLayerEdge = edge.AR == null?edge.SR:edge.AR;
					VAR other = sameLayerEdge.P;
					if (other == partner)
					{
						edge = edge.LR;
						continue;
					}
					bool otherBefore = order[other.Z] < order[node.Z];
					if (layerIndices[partnerEdge.Q.Z] >= 0)
					{
						edgeFirst = otherBefore;
					}
					else
					{
						OXR partnerSameLayerEdge = partnerEdge.AR == null?partnerEdge.SR:partnerEdge.AR;
						VAR partnerOther = partnerSameLayerEdge.P;
						if (partnerOther == node)
						{
							partnerEdge = partnerEdge.LR;
							continue;
						}
						bool partnerOtherBefore = order[partnerOther.Z] < order[partner.Z];
						if (partnerOtherBefore != otherBefore)
						{
							edgeFirst = otherBefore;
						}
						else
						{
							int difference = order[other.Z] - order[partnerOther.Z];
							if (difference != 0)
							{
								edgeFirst = difference > 0;
							}
							else
							{
								sbyte edgeSide = targetSides[sameLayerEdge.Z];
								sbyte partnerSide = targetSides[partnerSameLayerEdge.Z];
								if (edgeSide != - 2 && partnerSide != - 2)
								{
									if (edgeSide < partnerSide)
									{
										edgeFirst = false;
									}
									else if (edgeSide == partnerSide)
									{
										int edgeOffset = targetOffsets[sameLayerEdge.Z];
										int partnerOffset = targetOffsets[partnerSameLayerEdge.Z];
										if (edgeOffset != 0 && partnerOffset != 0 && edgeOffset < partnerOffset)
										{
											edgeFirst = false;
										}
									}
								}
							}
						}
					}
				}
				if (edgeFirst)
				{
					crossings += passed;
					edge = edge.LR;
				}
				else
				{
					passed++;
					partnerEdge = partnerEdge.LR;
				}
			}
			if (passed > 0)
			{
				for (; edge != null; edge = edge.LR)
				{
					if (layerIndices[edge.Q.Z] >= 0)
					{
						crossings += passed;
					}
					else
					{
						VAR other = edge.AR == null?edge.SR.P:edge.AR.P;
						if (other != partner)
						{
							crossings += passed;
						}
					}
				}
			}
			return crossings;
		}
		/// <summary>
		/// Orders the nodes of all layers of the given layering.
		/// </summary>
		public virtual void ZA(JCR layoutGraph, HTR layering, ETR data, PTR itemFactory)
		{
			// Both handlers come from layoutGraph.IR(...).O(layoutGraph); the constraint handler's
			// RL flag is read throughout the class, whereas the grouping handler is checked for
			// null before each use.
			constraintHandler = (TVR) layoutGraph.IR(DTR.K).O(layoutGraph);
			groupingHandler = (AIA) layoutGraph.IR(DTR.O).O(layoutGraph);
			layers = new FXR[layering.V()];
			int maximumDegree = 0;
			DXR dummyNodes = new KRA();
			abortHandler = GN.RR(layoutGraph);
			// Sums each node's H() count; the arrays below reserve half of that sum on top of XA
			// as index room for the dummies made in the layer loop.
			int sameLayerEdgeCount = 0;
			for (IRR nodes = layoutGraph.CA(); nodes.Q; nodes.P())
			{
				QTR info = data.U(nodes.IR);
				sameLayerEdgeCount += info.H();
			}
			layerIndices = new int[layoutGraph.XA + sameLayerEdgeCount / 2];
			positions = new int[layoutGraph.XA + sameLayerEdgeCount / 2];
			if (constraintHandler.RL)
			{
				nodeInfos = new QTR[layoutGraph.XA + sameLayerEdgeCount / 2];
				for (IRR nodes = layoutGraph.CA(); nodes.Q; nodes.P())
				{
					QTR info = data.U(nodes.IR);
					nodeInfos[nodes.IR.Z] = info;
				}
			}
			int widestCount = 0;
			widestLayer = 0;
			for (int layerIndex = 0; layerIndex < layering.V(); layerIndex++)
			{
				layers[layerIndex] = new FXR();
				int position = 0;
				// Copies each layer in layering order; positions and layerIndices are set for
				// every node, and every same-layer edge listed at its source node gets a dummy.
				for (GRR cell = layering.W(layerIndex).O.WR; cell != null; cell = cell.U())
				{
					VAR node = (VAR) cell.M;
					QTR info = data.U(node);
					if (info.H() > 0)
					{
						for (GRR edgeCell = info.P; edgeCell != null; edgeCell = edgeCell.U())
						{
							OXR edge = (OXR) edgeCell.M;
							YTR edgeData = data.S(edge);
							// Only the source end of a same-layer edge makes the dummy, so each
							// such edge gets one.
							if (edge.Q != node)
							{
								continue;
							}
							VAR dummy = layoutGraph.KR();
							dummyNodes.K(dummy);
							// The edge data flag AR selects which itemFactory call links node and
							// edge.P to the dummy; maximumDegree follows the degrees these calls
							// produce and is at least 2, and later sizes medianBuffer.
							if (!edgeData.AR)
							{
								itemFactory.IA(node, dummy, edge, true, false);
								itemFactory.VA(edge.P, dummy, edge, true, false);
								maximumDegree = Math.Max(maximumDegree, edge.P.TR);
							}
							else
							{
								itemFactory.VA(dummy, node, edge, false, true);
								itemFactory.IA(dummy, edge.P, edge, false, true);
								maximumDegree = Math.Max(maximumDegree, edge.P.JR);
							}
							maximumDegree = Math.Max(2, maximumDegree);
							// Position -1 and layer index -(layerIndex + 1), negative even for
							// layer 0, which is how the rest of the class tells a dummy from a
							// layered node.
							positions[dummy.Z] = - 1;
							layerIndices[dummy.Z] = - (layerIndex + 1);
						}
					}
					maximumDegree = Math.Max(maximumDegree, Math.Max(node.JR, node.TR));
					layers[layerIndex].J(node);
					positions[node.Z] = position;
					layerIndices[node.Z] = layerIndex;
					position++;
				}
				int count = layers[layerIndex].Count;
				// Strict > keeps the first of equally wide layers, and layer 0 is never chosen, so
				// widestLayer stays 0 only when no later layer has a node.
				if (count > widestCount && layerIndex != 0)
				{
					widestCount = count;
					widestLayer = layerIndex;
				}
			}
			upperOpenEdges = new FXR();
			lowerOpenEdges = new FXR();
			upperPendingEdges = new FXR();
			lowerPendingEdges = new FXR();
			sortBuffer = new VAR[layoutGraph.RA];
			nodeWeights = new float[layoutGraph.RA];
			edgeCells = new GRR[layoutGraph.AA];
			FXR cellFactory = new FXR();
			// Each edge index gets its own cell, made by cellFactory.V(null) before cellFactory.XR
			// is called; CountCrossings later inserts and removes these cells in its lists.
			for (int i = layoutGraph.AA - 1; i >= 0; i--)
			{
				edgeCells[i] = cellFactory.V(null);
				cellFactory.XR();
			}
			// Plus two so every edge of the highest-degree node fits in MedianWeight.
			medianBuffer = new float[maximumDegree + 2];
			barycenterComparer = new OIR(nodeWeights);
			// The side arrays must be filled before SortByEdgeSides and NA read them.
			CMA sides = PrepareEdgeSides(layoutGraph, layering, data, positions, layerIndices);
			SortByEdgeSides(layoutGraph, layers, positions);
			// Without a grouping handler, HA reads group numbers from the node data and, if any
			// apply, IA sorts each layer by group. With a handler, TIA.agi is registered on the
			// graph only around groupingHandler.F, and K fills lowerBounds and ranges.
			if (groupingHandler == null)
			{
				if (HA(layoutGraph, layers, data))
				{
					IA = new CMA.XMA(WA);
					for (int i = 0; i < layers.Length; i++)
					{
						SortLayer(layers[i], positions, IA);
					}
				}
			}
			else
			{
				ranges = new int[layoutGraph.RA];
				lowerBounds = new int[layoutGraph.RA];
				layoutGraph.WL(TIA.agi, MDL.S(layering));
				groupingHandler.F(layoutGraph, data, false);
				layoutGraph.ML(TIA.agi);
				groupingHandler.K(layoutGraph, lowerBounds, ranges);
				IComparer groupComparer = groupingHandler.G(layoutGraph, layers, positions);
				for (int i = 0; i < layers.Length; i++)
				{
					SortLayer(layers[i], positions, groupComparer);
				}
			}
			graph = layoutGraph;
			try
			{
				upperPortComparer = sides.R(false, data);
				lowerPortComparer = sides.R(true, data);
				lowerSideComparer = sides.R(true);
				upperSideComparer = sides.R(false);
				graphOutComparer = upperPortComparer;
				graphInComparer = lowerPortComparer;
				// startTime bounds all restarts by maximumDuration; the random generator is built
				// from a constant seed.
				long startTime = DOL.U();
				startStrategy = defaultStartStrategy;
				FZL random = new FZL(666L);
				// First round: NA builds a search-based order without randomness, the constraint
				// handler adjusts it, and MinimizeCrossings gives the baseline kept in
				// bestPositions.
				NA(layoutGraph, layers, positions, null);
				constraintHandler.IR(layers, positions, true);
				int[] bestPositions = new int[positions.Length];
				int bestCrossings = MinimizeCrossings(random);
				CopyPositions(positions, bestPositions);
				if (DOL.U() - startTime < maximumDuration && bestCrossings > 0)
				{
					int phase = 0;
					int phaseCount = 4;
					// Without an explicit EA, a time limit under DefaultMaximumDuration caps the
					// rounds at ShortRunIterations.
					int iterations = !iterationsExplicit && maximumDuration < DefaultMaximumDuration?ShortRunIterations:maximumIterations;
					for (int iteration = 0; iteration < iterations && bestCrossings > 0 && DOL.U() - startTime < maximumDuration; iteration++)
					{
						// An abort zeroes maximumDuration, so the loop ends after this round; the
						// field, and so BA, stays 0.
						if (abortHandler.Q())
						{
							maximumDuration = 0L;
						}
						// mode is phase / 2 and phaseCount grows by one in each mode-0 round.
						// First cycle: phases 0 and 1 are mode 0 (phaseCount goes from 4 to 6), 2
						// and 3 mode 1, 4 and 5 mode 2; the next cycle runs to phase 7 and adds
						// mode 3, so later cycles spend more rounds in the jitter branch.
						int mode = phase / 2;
						if (mode == 0)
						{
							// Mode 0: a new search order from a random start node after the edges
							// are reweighted at random.
							NA(layoutGraph, layers, positions, random);
							startStrategy = defaultStartStrategy;
							phaseCount++;
						}
						else if (mode == 1)
						{
							// Mode 1: random weights. With WA, grouped nodes are lifted by (group
							// + 1) * 2 and ungrouped ones scaled by (MA[layer] + 1) * 2; with a
							// grouping handler each draw is scaled by ranges and shifted by
							// lowerBounds.
							if (WA != null)
							{
								for (int layerIndex = 0; layerIndex < layers.Length; layerIndex++)
								{
									for (GRR cell = layers[layerIndex].WR; cell != null; cell = cell.U())
									{
										int index = ((VAR) cell.M).Z;
										int group = WA[index];
										if (group >= 0)
										{
											nodeWeights[index] = random.W() + (group + 1) * 2;
										}
										else
										{
											nodeWeights[index] = random.W() * (MA[layerIndex] + 1) * 2f;
										}
									}
								}
							}
							else if (groupingHandler != null)
							{
								for (int i = 0; i < nodeWeights.Length; i++)
								{
									nodeWeights[i] = random.W() * ranges[i] + lowerBounds[i];
								}
							}
							else
							{
								for (int i = 0; i < nodeWeights.Length; i++)
								{
									nodeWeights[i] = random.W();
								}
							}
							for (int i = 0; i < layers.Length; i++)
							{
								SortLayer(layers[i], positions, barycenterComparer);
							}
							startStrategy = defaultStartStrategy;
						}
						else
						{
							// Jitter branch: from the best order so far, each widestLayer node
							// gets its position minus 4 plus 9 times random.W(), floored, while
							// other layers keep their positions as weights. Example: position 3
							// with a draw of 0.5 gives floor(3.5) = 3. The next sweeps start at
							// widestLayer.
							RestorePositions(bestPositions);
							for (int layerIndex = 0; layerIndex < layers.Length; layerIndex++)
							{
								FXR layer = layers[layerIndex];
								for (GRR cell = layer.WR; cell != null; cell = cell.U())
								{
									int index = ((VAR) cell.M).Z;
									if (layerIndex == widestLayer)
									{
										float jittered = positions[index] - 4 + 9f * random.W();
										if (WA == null)
										{
											if (groupingHandler == null)
											{
												nodeWeights[index] = DOL.R(Math.Floor(jittered));
											}
											else
											{
												// With a grouping handler the jittered weight is
												// clamped to the window from lowerBounds to
												// lowerBounds plus ranges.
												nodeWeights[index] = Math.Max(lowerBounds[index], Math.Min(lowerBounds[index] + ranges[index], DOL.R(Math.Floor(jittered))));
											}
										}
										else
										{
											int group = WA[index];
											// With WA groups the jittered value is divided by the
											// layer size before the group offset or scale is
											// applied.
											float scaled = jittered / layer.Count;
											if (group >= 0)
											{
												nodeWeights[index] = scaled + (group + 1) * 2;
											}
											else
											{
												nodeWeights[index] = scaled * (MA[layerIndex] + 1) * 2f;
											}
										}
									}
									else
									{
										nodeWeights[index] = positions[index];
									}
								}
								SortLayer(layer, positions, barycenterComparer);
							}
							startStrategy = StartWidestLayer;
						}
						// The constraint handler adjusts each restart order before it is
						// optimized, as in the first round.
						constraintHandler.IR(layers, positions, true);
						int crossings = MinimizeCrossings(random);
						if (crossings < bestCrossings)
						{
							CopyPositions(positions, bestPositions);
							bestCrossings = crossings;
						}
						phase = (phase + 1) % phaseCount;
					}
					// Puts the best order found back into positions and the layer lists.
					RestorePositions(bestPositions);
				}
				// One more swap phase over the best order, skipped when it already has no
				// crossings.
				if (transpositionEnabled && bestCrossings > 0)
				{
					Transpose(positions);
				}
			}
			finally
			{
				// Runs even when an exception is thrown: re-sorts each layer so groups stay
				// together, lets the grouping handler undo its setup through D, and drops all
				// working state so no scratch array outlives the call.
				if (groupingHandler != null)
				{
					IComparer groupComparer = groupingHandler.G(layoutGraph, layers, positions);
					for (int i = 0; i < layers.Length; i++)
					{
						SortLayer(layers[i], positions, groupComparer);
					}
					groupingHandler.D(layoutGraph, data, false);
				}
				else if (IA != null)
				{
					for (int i = 0; i < layers.Length; i++)
					{
						SortLayer(layers[i], positions, IA);
					}
				}
				graph = null;
				positions = null;
				layerIndices = null;
				upperPendingEdges = null;
				lowerPendingEdges = null;
				upperOpenEdges = null;
				lowerOpenEdges = null;
				nodeWeights = null;
				edgeCells = null;
				medianBuffer = null;
				sortBuffer = null;
				sourceSides = null;
				targetSides = null;
				barycenterComparer = null;
				sourceOffsets = null;
				targetOffsets = null;
				upperPortComparer = null;
				lowerPortComparer = null;
				lowerSideComparer = null;
				upperSideComparer = null;
				graphOutComparer = null;
				graphInComparer = null;
				IA = null;
				WA = null;
			}
			// The dummies are removed only after the finally block; then each layer is written
			// back into the layering and the constraint handler updates it.
			for (int i = 0; i < dummyNodes.Count; i++)
			{
				layoutGraph.FR((VAR) dummyNodes.UA(i));
			}
			if (layers != null)
			{
				for (int i = 0; i < layering.V(); i++)
				{
					layering.W(i).G(layers[i]);
				}
				constraintHandler.IR(layering);
			}
			layers = null;
			constraintHandler = null;
		}
		/// <summary>
		/// Gives each node a side value from its edges: -1 or 1 if the sided edges at it all agree,
		/// 0 if none has a side or if both -1 and 1 appear, where the marker -3 ends the scan
		/// early. SideComparer then sorts each layer by these values.
		/// </summary>
		private void SortByEdgeSides(JCR layoutGraph, FXR[] nodeLayers, int[] order)
		{
			int[] sides = new int[order.Length];
			for (IRR nodes = layoutGraph.CA(); nodes.Q; nodes.P())
			{
				VAR node = nodes.IR;
				sbyte side = 0;
				for (PXR edges = node.DR(); edges.Q && side > - 3; edges.P())
				{
					OXR edge = edges.UR;
					// The side at this node's end: targetSides when node is the edge's target,
					// sourceSides otherwise.
					sbyte edgeSide = edge.Q != node?targetSides[edge.Z]:sourceSides[edge.Z];
					if (edgeSide == - 1)
					{
						if (side == 1)
						{
							side = - 3;
						}
						else
						{
							side = - 1;
						}
					}
					else if (edgeSide == 1)
					{
						if (side == - 1)
						{
							side = - 3;
						}
						else
						{
							side = 1;
						}
					}
				}
				// -3 is folded to 0, so nodes with mixed sides sort together with those without
				// sides.
				sides[node.Z] = side < - 1?0:side;
			}
			IComparer sideComparer = new SideComparer(sides);
			for (int i = 0; i < nodeLayers.Length; i++)
			{
				SortLayer(nodeLayers[i], order, sideComparer);
			}
		}
		/// <summary>
		/// Reads the group numbers of the nodes. Returns <code>false</code> if no groups are present.
		/// </summary>
		internal virtual bool HA(zaldaNia.jalsaTro.Algorithms.Graph layoutGraph, FXR[] nodeLayers, ETR data)
		{
			int[] groups = new int[layoutGraph.XA];
			for (int i = 0; i < groups.Length; i++)
			{
				groups[i] = - 1;
			}
			int groupedCount = 0;
			int maximumGroup = - 1;
			for (int layerIndex = 0; layerIndex < nodeLayers.Length; layerIndex++)
			{
				FXR layer = nodeLayers[layerIndex];
				for (GRR cell = layer.WR; cell != null; cell = cell.U())
				{
					VAR node = (VAR) cell.M;
					VKR group = data.U(node).V;
					if (group == null)
					{
						continue;
					}
					groupedCount++;
					int groupNumber = group.IR;
					groups[node.Z] = groupNumber;
					maximumGroup = Math.Max(maximumGroup, groupNumber);
				}
			}
			// Groups are used only if some node has one and the largest number is above 0; if
			// every grouped node is in group 0, WA and MA are cleared and false is returned.
			if (groupedCount <= 0 || maximumGroup <= 0)
			{
				WA = null;
				MA = null;
				return false;
			}
			WA = groups;
			// Every layer starts with the same largest group number; the constraint handler may
			// change the per-layer values when RL is set.
			MA = new int[nodeLayers.Length];
			for (int i = 0; i < MA.Length; i++)
			{
				MA[i] = maximumGroup;
			}
			if (constraintHandler != null && constraintHandler.RL)
			{
				constraintHandler.NA(nodeLayers, groups, MA);
			}
			return true;
		}
		/// <summary>
		/// Calculates an initial order of the nodes by a search through the graph,
		/// started at a random node if a random generator is given.
		/// </summary>
		internal virtual void NA(zaldaNia.jalsaTro.Algorithms.Graph layoutGraph, FXR[] nodeLayers, int[] order, FZL random)
		{
			VAR start = null;
			// Maps each layered node to its list cell and to its layer index plus one, so 0 marks
			// nodes in no layer, such as dummies.
			GRR[] cells = new GRR[layoutGraph.XA];
			int[] layerNumbers = new int[layoutGraph.XA];
			for (int layerIndex = 0; layerIndex < nodeLayers.Length; layerIndex++)
			{
				FXR layer = nodeLayers[layerIndex];
				if (start == null)
				{
					// Default start: layer.H of the first layer for which it is not null.
					start = (VAR) layer.H;
				}
				for (GRR cell = layer.WR; cell != null; cell = cell.U())
				{
					VAR node = (VAR) cell.M;
					cells[node.Z] = cell;
					layerNumbers[node.Z] = layerIndex + 1;
				}
			}
			if (random != null)
			{
				// With a generator, the start is the node reached after skipping random.S(XA)
				// nodes in graph order, and the edge lists are reweighted at random.
				int skip = random.S(layoutGraph.XA);
				for (IRR nodes = layoutGraph.CA(); nodes.Q; nodes.P())
				{
					if (skip == 0)
					{
						start = nodes.IR;
						break;
					}
					skip--;
				}
				RandomizeEdgeOrder(layoutGraph, random);
				QTL.L(order, 0);
			}
			// Sorts the edge lists with CMA.SMA comparers over the side arrays before the search
			// runs.
			layoutGraph.ZA(new CMA.SMA(targetSides), new CMA.SMA(sourceSides));
			// The collector moves each reported node's cell to the end of its layer, so each layer
			// ends up in the order the search reported its nodes.
			YN search = new LayerOrderCollector(cells, layerNumbers, nodeLayers);
			search.AR = false;
			search.LR = true;
			search.SR(layoutGraph, start);
			// Positions then come from the grouping comparer, from IA, or straight from list
			// order.
			if (groupingHandler != null)
			{
				IComparer groupComparer = groupingHandler.G(layoutGraph, nodeLayers, order);
				for (int i = 0; i < nodeLayers.Length; i++)
				{
					SortLayer(nodeLayers[i], order, groupComparer);
				}
			}
			else if (IA != null)
			{
				for (int i = 0; i < nodeLayers.Length; i++)
				{
					SortLayer(nodeLayers[i], order, IA);
				}
			}
			else
			{
				for (int i = 0; i < nodeLayers.Length; i++)
				{
					StorePositions(nodeLayers[i], order);
				}
			}
		}
		/// <summary>
		/// Runs sweeps until two results are worse than the best, six equal it, or one reaches
		/// zero, keeping the best positions. Example: counts 10, 8, 8, 9, 12 stop at the second
		/// worse result, and since 12 is above 8 the order saved after the second sweep is
		/// restored.
		/// </summary>
		private int MinimizeCrossings(FZL random)
		{
			bool improved = false;
			int bestCrossings = int.MaxValue;
			int crossings = int.MaxValue;
			int[] bestPositions = new int[positions.Length];
			int strategy;
			// StartRandom draws with random.S(4), a negative value with random.S(2), and any other
			// value is used as given.
			if (startStrategy == StartRandom)
			{
				strategy = random.S(4);
			}
			else if (startStrategy < 0)
			{
				strategy = random.S(2);
			}
			else
			{
				strategy = startStrategy;
			}
			// An abort returns int.MaxValue before any sweep runs.
			if (abortHandler.Q())
			{
				return bestCrossings;
			}
			int equalCount = 0;
			int worseCount = 0;
			while (worseCount < 2 && equalCount < 6 && bestCrossings > 0)
			{
				crossings = Sweep(strategy, random);
				if (crossings < bestCrossings)
				{
					bestCrossings = crossings;
					improved = true;
					CopyPositions(positions, bestPositions);
				}
				else if (crossings == bestCrossings)
				{
					equalCount++;
				}
				else
				{
					worseCount++;
				}
				// Strategies 0 and 1 alternate; a strategy above 1 is used once and then replaced
				// by a random 0 or 1.
				strategy = strategy > 1?random.S(2):(strategy + 1) % 2;
			}
			// When the last sweep equalled the best, its order is kept rather than the saved one;
			// both have the best count.
			if (improved && crossings > bestCrossings)
			{
				RestorePositions(bestPositions);
			}
			return bestCrossings;
		}
		/// <summary>
		/// Sorts each node's edge lists in the layer through XA with the upper comparer and RA with
		/// the lower one; a null comparer skips that list.
		/// </summary>
		private void SortLayerEdges(FXR layer, IComparer upperComparer, IComparer lowerComparer)
		{
			if (upperComparer == null && lowerComparer == null)
			{
				return;
			}
			for (GRR cell = layer.WR; cell != null; cell = cell.U())
			{
				VAR node = (VAR) cell.M;
				if (upperComparer != null)
				{
					node.XA(upperComparer);
				}
				if (lowerComparer != null)
				{
					node.RA(lowerComparer);
				}
			}
		}
		private void SortGraphEdges(zaldaNia.jalsaTro.Algorithms.Graph layoutGraph, IComparer outComparer, IComparer inComparer)
		{
			if (outComparer != null || inComparer != null)
			{
				layoutGraph.ZA(outComparer, inComparer);
			}
		}
		/// <summary>
		/// Keeps startLayer as it is and reorders outward: smaller indices through RL against the
		/// layer below, larger ones through XL against the layer above. Example with 6 layers and a
		/// draw of 4: strategy 0 starts at layer 2, strategy 1 at (6 + 4) / 2 = 5. Then swaps, if
		/// enabled and allowed under constraints, and a full crossing count.
		/// </summary>
		private int Sweep(int strategy, JKL random)
		{
			int startLayer = 0;
			if (strategy == StartLowerHalf)
			{
				startLayer = random.S(layers.Length) / 2;
			}
			else if (strategy == StartUpperHalf)
			{
				startLayer = (layers.Length + random.S(layers.Length)) / 2;
			}
			else if (strategy == SweepLimit)
			{
				startLayer = random.S(layers.Length);
			}
			else if (strategy == StartWidestLayer)
			{
				startLayer = widestLayer;
			}
			// The constraint handler is given the start layer before the outward passes.
			constraintHandler.TR(startLayer);
			for (int i = startLayer - 1; i >= 0; i--)
			{
				RL(layers, i, positions);
			}
			for (int i = startLayer + 1; i < layers.Length; i++)
			{
				XL(layers, i, positions);
			}
			if (transpositionEnabled)
			{
				if (!constraintHandler.RL || constrainedTranspositionEnabled)
				{
					Transpose(positions);
				}
			}
			return CountCrossings();
		}
		/// <summary>
		/// Orders the given layer according to the layer above it.
		/// </summary>
		internal virtual void XL(FXR[] nodeLayers, int layerIndex, int[] order)
		{
			FXR fixedLayer = nodeLayers[layerIndex - 1];
			FXR layer = nodeLayers[layerIndex];
			int fixedCount = fixedLayer.Count;
			int count = layer.Count;
			float maximumWeight = 1f;
			for (GRR cell = layer.WR; cell != null; cell = cell.U())
			{
				VAR node = (VAR) cell.M;
				int index = node.Z;
				switch (weightHeuristic)
				{
					case 0:
						nodeWeights[index] = BarycenterWeight(node, count, false, fixedCount, order);
						break;
					case 1:
						nodeWeights[index] = MedianWeight(node, count, false, fixedCount, order);
						break;
				}
				// A small term from the current position breaks weight ties in favour of the
				// present order. Example: fixedCount 5 and position 3 add 3 / 1000 = 0.003.
				nodeWeights[index] += (float) order[index] / (fixedCount * 200);
				// Grouped nodes get an offset of (group + 1) * (fixedCount + 1) * 2, for example
				// 10 for group 0 over a 4-node fixed layer, so a higher group gets a larger
				// offset; ungrouped weights are scaled by 2 * (MA[layerIndex] + 1).
				if (WA != null)
				{
					int group = WA[index];
					if (group >= 0)
					{
						nodeWeights[index] += (group + 1) * ((fixedCount + 1) * 2);
					}
					else
					{
						nodeWeights[index] = 2f * nodeWeights[index] * (MA[layerIndex] + 1);
					}
				}
				if (maximumWeight < nodeWeights[index])
				{
					maximumWeight = nodeWeights[index];
				}
			}
			// With a grouping handler each weight is divided by the layer's largest weight, which
			// is at least 1, and mapped as weight / max * ranges + lowerBounds.
			if (groupingHandler != null)
			{
				for (GRR cell = layer.WR; cell != null; cell = cell.U())
				{
					int index = ((VAR) cell.M).Z;
					nodeWeights[index] = nodeWeights[index] / maximumWeight * ranges[index] + lowerBounds[index];
				}
			}
			// Without constraints the layer is sorted by weight; otherwise the constraint handler
			// orders it from the weights.
			if (!constraintHandler.RL)
			{
				SortLayer(layer, order, barycenterComparer);
			}
			else
			{
				constraintHandler.KR(layer, layerIndex, nodeWeights, order, true);
			}
			// Swaps here count incoming edges only (upper true, lower false), so the layer is
			// sorted through the upper comparer alone; afterwards the fixed layer is re-sorted
			// with lowerPortComparer.
			if (transpositionEnabled)
			{
				if (!constraintHandler.RL || constrainedTranspositionEnabled)
				{
					SortLayerEdges(layer, upperSideComparer, null);
					TransposeLayer(layer, true, false, order);
					SortLayerEdges(fixedLayer, null, lowerPortComparer);
				}
			}
		}
		/// <summary>
		/// Orders the given layer according to the layer below it.
		/// </summary>
		internal virtual void RL(FXR[] nodeLayers, int layerIndex, int[] order)
		{
			FXR fixedLayer = nodeLayers[layerIndex + 1];
			FXR layer = nodeLayers[layerIndex];
			int fixedCount = fixedLayer.Count;
			int count = layer.Count;
			float maximumWeight = 1f;
			for (GRR cell = layer.WR; cell != null; cell = cell.U())
			{
				VAR node = (VAR) cell.M;
				int index = node.Z;
				switch (weightHeuristic)
				{
					case 0:
						nodeWeights[index] = BarycenterWeight(node, count, true, fixedCount, order);
						break;
					case 1:
						nodeWeights[index] = MedianWeight(node, count, true, fixedCount, order);
						break;
				}
				// Same tie-breaking term as in XL.
				nodeWeights[index] += (float) order[index] / (fixedCount * 200);
				if (WA != null)
				{
					int group = WA[index];
					if (group >= 0)
					{
						nodeWeights[index] += (group + 1) * ((fixedCount + 1) * 2);
					}
					else
					{
						nodeWeights[index] = 2f * nodeWeights[index] * (MA[layerIndex] + 1);
					}
				}
				if (maximumWeight < nodeWeights[index])
				{
					maximumWeight = nodeWeights[index];
				}
			}
			if (groupingHandler != null)
			{
				for (GRR cell = layer.WR; cell != null; cell = cell.U())
				{
					int index = ((VAR) cell.M).Z;
					nodeWeights[index] = nodeWeights[index] / maximumWeight * ranges[index] + lowerBounds[index];
				}
			}
			if (!constraintHandler.RL)
			{
				SortLayer(layer, order, barycenterComparer);
			}
			else
			{
				constraintHandler.KR(layer, layerIndex, nodeWeights, order, false);
			}
			// Mirror of XL's swap step: outgoing edges only, then the fixed layer below is
			// re-sorted with upperPortComparer.
			if (transpositionEnabled)
			{
				if (!constraintHandler.RL || constrainedTranspositionEnabled)
				{
					SortLayerEdges(layer, null, lowerSideComparer);
					TransposeLayer(layer, false, true, order);
					SortLayerEdges(fixedLayer, upperPortComparer, null);
				}
			}
		}
		/// <summary>
		/// Collects one value per edge toward the fixed layer, shifted 0.3 toward the edge's side
		/// and 0.01 per offset. Odd counts return the middle value, two values their mean; larger
		/// even counts weight the middle pair by the spread on the opposite side: 0, 1, 4, 10 gives
		/// spans 1 and 6 and (1 * 6 + 4 * 1) / 7, about 1.43, pulling toward the tighter cluster.
		/// </summary>
		private float MedianWeight(VAR node, int layerCount, bool useSuccessors, int fixedCount, int[] order)
		{
			int count = 0;
			if (useSuccessors)
			{
				for (OXR edge = node.OR; edge != null; edge = edge.AR)
				{
					// For a same-layer dummy target the value is the position of the source of the
					// dummy's other edge, the same-layer neighbour.
					float value = layerIndices[edge.P.Z] >= 0 ? order[edge.P.Z] : order[(edge.LR == null ? edge.UR.Q : edge.LR.Q).Z];
					if (targetSides != null)
					{
						int index = edge.Z;
						switch (targetSides[index])
						{
							case - 1:
								value -= 0.3f;
								break;
							case 1:
								value += 0.3f;
								break;
						}
						value += targetOffsets[index] * 0.01f;
					}
					medianBuffer[count] = value;
					count++;
				}
			}
			else
			{
				for (OXR edge = node.KR; edge != null; edge = edge.LR)
				{
					int sourceIndex = edge.Q.Z;
					if (layerIndices[sourceIndex] >= 0)
					{
						float value = order[sourceIndex];
						if (sourceSides != null)
						{
							int index = edge.Z;
							switch (sourceSides[index])
							{
								case - 1:
									value -= 0.3f;
									break;
								case 1:
									value += 0.3f;
									break;
							}
							value += sourceOffsets[index] * 0.01f;
						}
						medianBuffer[count] = value;
					}
					else
					{
						VAR other = edge.AR == null?edge.SR.P:edge.AR.P;
						float value = order[other.Z];
						if (sourceSides != null)
						{
							int index = edge.Z;
							switch (sourceSides[index])
							{
								case - 1:
									value -= 0.3f;
									break;
								case 1:
									value += 0.3f;
									break;
							}
							value += sourceOffsets[index] * 0.01f;
						}
						medianBuffer[count] = value;
					}
					count++;
				}
			}
			// Without edges the node's position is stretched to the fixed layer: (fixedCount - 1)
			// * position / (layerCount - 1), e.g. 4 * 2 / 2 = 4 for the last of 3 nodes against 5.
			if (count == 0)
			{
				return (float) ((fixedCount - 1) * order[node.Z]) / (layerCount - 1);
			}
			QTL.R(medianBuffer, 0, count);
			int middle = count >> 1;
			if (count % 2 == 1)
			{
				return medianBuffer[middle];
			}
			if (count == 2)
			{
				return (medianBuffer[0] + medianBuffer[1]) * 0.5f;
			}
			float leftSpan = medianBuffer[middle - 1] - medianBuffer[0];
			float rightSpan = medianBuffer[count - 1] - medianBuffer[middle];
			// With both spans 0 the weights would sum to 0, so the plain mean of the middle pair
			// is used.
			if (leftSpan == 0f && rightSpan == 0f)
			{
				return (medianBuffer[middle - 1] + medianBuffer[middle]) * 0.5f;
			}
			return (medianBuffer[middle - 1] * rightSpan + medianBuffer[middle] * leftSpan) / (leftSpan + rightSpan);
		}
		/// <summary>
		/// Averages over the node's edges toward the fixed layer, dividing by TR or JR: neighbour
		/// positions nudged 0.3 toward the edge's side plus 0.01 per offset, and for same-layer
		/// dummies the other node's stretched position with the nudges reversed. Example: sources
		/// at 1 and 4 with sides -1 and 0 and no offsets give (0.7 + 4) / 2 = 2.35.
		/// </summary>
		private float BarycenterWeight(VAR node, int layerCount, bool useSuccessors, int fixedCount, int[] order)
		{
			float weight = 0f;
			int degree = useSuccessors?node.TR:node.JR;
			// An edgeless node keeps its relative place: its position scaled from this layer's
			// width to the fixed layer's.
			if (degree == 0)
			{
				weight = (float) ((fixedCount - 1) * order[node.Z]) / (layerCount - 1);
				return weight;
			}
			if (useSuccessors)
			{
				for (OXR edge = node.OR; edge != null; edge = edge.AR)
				{
					int targetIndex = edge.P.Z;
					if (layerIndices[targetIndex] >= 0)
					{
						weight += order[targetIndex];
						if (targetSides != null)
						{
							int index = edge.Z;
							switch (targetSides[index])
							{
								case - 1:
									weight -= 0.3f;
									break;
								case 1:
									weight += 0.3f;
									break;
							}
							weight += targetOffsets[index] * 0.01f;
						}
					}
					else
					{
						OXR sameLayerEdge = edge.LR == null?edge.UR:edge.LR;
						VAR other = sameLayerEdge.Q;
						weight += (float) ((fixedCount - 1) * order[other.Z]) / (layerCount - 1);
						if (sourceSides != null)
						{
							int index = sameLayerEdge.Z;
							switch (sourceSides[index])
							{
								case - 1:
									weight += 0.3f;
									break;
								case 1:
									weight -= 0.3f;
									break;
							}
							weight -= sourceOffsets[index] * 0.01f;
						}
					}
				}
			}
			else
			{
				for (OXR edge = node.KR; edge != null; edge = edge.LR)
				{
					int sourceIndex = edge.Q.Z;
					if (layerIndices[sourceIndex] >= 0)
					{
						weight += order[sourceIndex];
						if (sourceSides != null)
						{
							int index = edge.Z;
							switch (sourceSides[index])
							{
								case 1:
									weight += 0.3f;
									break;
								case - 1:
									weight -= 0.3f;
									break;
							}
							weight += sourceOffsets[index] * 0.01f;
						}
					}
					else
					{
						OXR sameLayerEdge = edge.AR == null?edge.SR:edge.AR;
						VAR other = sameLayerEdge.P;
						weight += (float) ((fixedCount - 1) * order[other.Z]) / (layerCount - 1);
						if (targetSides != null)
						{
							int index = sameLayerEdge.Z;
							switch (targetSides[index])
							{
								case 1:
									weight -= 0.3f;
									break;
								case - 1:
									weight += 0.3f;
									break;
							}
							weight -= targetOffsets[index] * 0.01f;
						}
					}
				}
			}
			weight /= degree;
			return weight;
		}
		/// <summary>
		/// Numbers the layer's nodes 0, 1, 2 and so on in list order.
		/// </summary>
		private void StorePositions(FXR layer, int[] order)
		{
			int position = 0;
			for (GRR cell = layer.WR; cell != null; cell = cell.U())
			{
				order[((VAR) cell.M).Z] = position++;
			}
		}
		/// <summary>
		/// Copies the whole source, so target must be at least as long.
		/// </summary>
		private void CopyPositions(int[] source, int[] target)
		{
			Array.Copy(source, 0, target, 0, source.Length);
		}
		/// <summary>
		/// Copies the saved positions in and rebuilds every layer list from them.
		/// </summary>
		private void RestorePositions(int[] saved)
		{
			CopyPositions(saved, positions);
			for (int i = 0; i < layers.Length; i++)
			{
				ApplyPositions(layers[i], positions);
			}
		}
		/// <summary>
		/// Puts each node into the cell of its stored position; the positions within a layer must
		/// be exactly 0 to Count - 1, or sortBuffer slots are overwritten or left stale.
		/// </summary>
		private void ApplyPositions(FXR layer, int[] order)
		{
			for (GRR cell = layer.WR; cell != null; cell = cell.U())
			{
				VAR node = (VAR) cell.M;
				sortBuffer[order[node.Z]] = node;
			}
			int position = 0;
			for (GRR cell = layer.WR; cell != null; cell = cell.U())
			{
				cell.M = sortBuffer[position];
				position++;
			}
		}
		/// <summary>
		/// Sorts the first Count entries of sortBuffer with the comparer through MWR.T, writes them
		/// back into the same cells and renumbers order from 0.
		/// </summary>
		private void SortLayer(FXR layer, int[] order, IComparer comparer)
		{
			int position = 0;
			for (GRR cell = layer.WR; cell != null; cell = cell.U())
			{
				sortBuffer[position] = (VAR) cell.M;
				position++;
			}
			MWR.T(sortBuffer, 0, layer.Count, comparer);
			position = 0;
			for (GRR cell = layer.WR; cell != null; cell = cell.U())
			{
				VAR node = sortBuffer[position];
				cell.M = node;
				order[node.Z] = position;
				position++;
			}
		}
		
		#region Nested type: SourceWeightComparer
		/// <summary>
		/// Compares edges by the nodeWeights of their sources, converted through DOL.R; it reads
		/// the owner's current array on every call.
		/// </summary>
		private sealed class SourceWeightComparer : IComparer
		{
			private readonly GIR owner;

			public SourceWeightComparer(GIR owner)
			{
				this.owner = owner;
			}

			public int Compare(object o1, object o2)
			{
				return MWR.J(DOL.R(owner.nodeWeights[((OXR) o1).Q.Z]), DOL.R(owner.nodeWeights[((OXR) o2).Q.Z]));
			}
		}
		#endregion
		
		#region Nested type: TargetWeightComparer
		/// <summary>
		/// Like SourceWeightComparer, but by the weights of the edges' targets.
		/// </summary>
		private sealed class TargetWeightComparer : IComparer
		{
			private readonly GIR owner;

			public TargetWeightComparer(GIR owner)
			{
				this.owner = owner;
			}

			public int Compare(object o1, object o2)
			{
				return MWR.J(DOL.R(owner.nodeWeights[((OXR) o1).P.Z]), DOL.R(owner.nodeWeights[((OXR) o2).P.Z]));
			}
		}
		#endregion

		#region Nested type: SideComparer
		/// <summary>
		/// Orders nodes by the side values from SortByEdgeSides, passing the two values to MWR.J in
		/// reverse order so the result is the reverse of MWR.J's order.
		/// </summary>
		private sealed class SideComparer : IComparer
		{
			private readonly int[] sides;

			public SideComparer(int[] sides)
			{
				this.sides = sides;
			}

			public int Compare(object o1, object o2)
			{
				VAR first = (VAR) o1;
				VAR second = (VAR) o2;
				return MWR.J(sides[second.Z], sides[first.Z]);
			}
		}
		#endregion

		#region Nested type: LayerOrderCollector
		/// <summary>
		/// Search visitor used by NA that rebuilds each layer in the order nodes are reported.
		/// </summary>
		private sealed class LayerOrderCollector : YN
		{
			private readonly GRR[] cells;
			private readonly int[] layerNumbers;
			private readonly FXR[] nodeLayers;

			public LayerOrderCollector(GRR[] cells, int[] layerNumbers, FXR[] nodeLayers)
			{
				this.cells = cells;
				this.layerNumbers = layerNumbers;
				this.nodeLayers = nodeLayers;
			}

			/// <summary>
			/// Removes the node's cell and appends it to the end of its layer; a layer number of 0
			/// means no layer and leaves the node alone.
			/// </summary>
			protected override void XR(VAR node, int number)
			{
				GRR cell = cells[node.Z];
				int layerIndex = layerNumbers[node.Z] - 1;
				if (layerIndex >= 0)
				{
					FXR layer = nodeLayers[layerIndex];
					layer.DR(cell);
					layer.T(cell);
				}
			}
		}
		#endregion

		#region Nested type: OIR
		/// <summary>
		/// Compares nodes by weights[node.Z]; it shares the array it was given, so later writes to
		/// that array change the order it produces.
		/// </summary>
		internal sealed class OIR : IComparer
		{
			internal readonly float[] weights;

			internal OIR(float[] weights)
			{
				this.weights = weights;
			}

			public int Compare(object o1, object o2)
			{
				return MWR.J(weights[((VAR) o1).Z], weights[((VAR) o2).Z]);
			}
		}
		#endregion

		#region Nested type: KIR
		/// <summary>
		/// Compares edges by primary side, then primary offset with positive offsets first and
		/// compared through MWR.J, then target position, then secondary side and offset the same
		/// way. Example: equal primary sides with offsets 3 and 0 put the edge with offset 3 first.
		/// </summary>
		internal sealed class KIR : IComparer
		{
			internal readonly sbyte[] primarySides;
			internal readonly sbyte[] secondarySides;
			internal readonly int[] primaryOffsets;
			internal readonly int[] secondaryOffsets;
			internal readonly int[] order;

			internal KIR(int[] order, sbyte[] primarySides, int[] primaryOffsets, sbyte[] secondarySides, int[] secondaryOffsets)
			{
				this.order = order;
				this.primarySides = primarySides;
				this.secondarySides = secondarySides;
				this.primaryOffsets = primaryOffsets;
				this.secondaryOffsets = secondaryOffsets;
			}

			public int Compare(object o1, object o2)
			{
				OXR first = (OXR) o1;
				OXR second = (OXR) o2;
				int firstIndex = first.Z;
				int secondIndex = second.Z;
				int result = MWR.J(primarySides[firstIndex], primarySides[secondIndex]);
				if (result != 0)
				{
					return result;
				}
				int firstOffset = primaryOffsets[firstIndex];
				int secondOffset = primaryOffsets[secondIndex];
				if (firstOffset > 0)
				{
					if (secondOffset <= 0)
					{
						return - 1;
					}
					return MWR.J(firstOffset, secondOffset);
				}
				if (secondOffset > 0)
				{
					return 1;
				}
				result = MWR.J(order[first.P.Z], order[second.P.Z]);
				if (result != 0)
				{
					return result;
				}
				result = MWR.J(secondarySides[firstIndex], secondarySides[secondIndex]);
				if (result != 0)
				{
					return result;
				}
				firstOffset = secondaryOffsets[firstIndex];
				secondOffset = secondaryOffsets[secondIndex];
				if (firstOffset > 0)
				{
					if (secondOffset <= 0)
					{
						return - 1;
					}
					return MWR.J(firstOffset, secondOffset);
				}
				if (secondOffset > 0)
				{
					return 1;
				}
				return 0;
			}
		}
		#endregion

		#region Nested type: CIR
		/// <summary>
		/// Same scheme as KIR with the roles swapped: secondary side and offset first, then the
		/// source's position, then primary side and offset; Compare is virtual, so a subclass can
		/// replace it.
		/// </summary>
		internal class CIR : IComparer
		{
			internal readonly sbyte[] primarySides;
			internal readonly sbyte[] secondarySides;
			internal readonly int[] primaryOffsets;
			internal readonly int[] secondaryOffsets;
			internal readonly int[] order;

			internal CIR(int[] order, sbyte[] primarySides, int[] primaryOffsets, sbyte[] secondarySides, int[] secondaryOffsets)
			{
				this.order = order;
				this.primarySides = primarySides;
				this.secondarySides = secondarySides;
				this.primaryOffsets = primaryOffsets;
				this.secondaryOffsets = secondaryOffsets;
			}

			public virtual int Compare(object o1, object o2)
			{
				OXR first = (OXR) o1;
				OXR second = (OXR) o2;
				int firstIndex = first.Z;
				int secondIndex = second.Z;
				int result = MWR.J(secondarySides[firstIndex], secondarySides[secondIndex]);
				if (result != 0)
				{
					return result;
				}
				int firstOffset = secondaryOffsets[firstIndex];
				int secondOffset = secondaryOffsets[secondIndex];
				if (firstOffset > 0)
				{
					if (secondOffset <= 0)
					{
						return - 1;
					}
					return MWR.J(firstOffset, secondOffset);
				}
				if (secondOffset > 0)
				{
					return 1;
				}
				result = MWR.J(order[first.Q.Z], order[second.Q.Z]);
				if (result != 0)
				{
					return result;
				}
				result = MWR.J(primarySides[firstIndex], primarySides[secondIndex]);
				if (result != 0)
				{
					return result;
				}
				firstOffset = primaryOffsets[firstIndex];
				secondOffset = primaryOffsets[secondIndex];
				if (firstOffset > 0)
				{
					if (secondOffset <= 0)
					{
						return - 1;
					}
					return MWR.J(firstOffset, secondOffset);
				}
				if (secondOffset > 0)
				{
					return 1;
				}
				return 0;
			}
		}
		#endregion
	}
}
