/*
 * Orders the nodes inside each layer of a layered graph so that edges between neighboring layers
 * cross as little as possible. ZA is the entry point. It builds per-layer node lists, position and
 * layer-index arrays, and temporary dummy nodes for edges whose endpoints share a layer. It then
 * builds a first order by a depth-first walk and improves it by alternating downward and upward
 * sweeps, which sort each layer by barycenter or median weights, optionally followed by swapping
 * adjacent nodes (transposition). Restart rounds begin again from randomized walks or random
 * weights and keep the positions with the fewest counted crossings. They stop at the round limit,
 * the time limit or zero crossings. When a marker flags nodes, the sweeps place only those nodes
 * among the unmarked ones, whose relative order is kept; most fields are scratch state valid only
 * while ZA runs and cleared in its finally block.
 */
namespace A {
	internal class GJA : FMR {
		/// <summary>
		/// Side codes compared against the per-edge side arrays: ajd, aje and ajf are -1, 0 and 1,
		/// and ajg (-2) marks an edge without a side and disables side comparisons. aje and ajf are
		/// also the weightHeuristic values that select barycenter and median in the layer passes R
		/// and L.
		/// </summary>
		internal const sbyte ajd = -1;
		internal const sbyte aje = 0;
		internal const sbyte ajf = 1;
		internal const sbyte ajg = - 2;
		private const sbyte RandomizationPasses = 3;
		/// <summary>
		/// Bit flags OR-ed into the sbyte returned by the transposition methods: 1 when a swapped
		/// node has a nonzero TR count, 2 for a nonzero JR count, 4 when a pair was swapped;
		/// Transpose repeats its passes while bit 4 is set.
		/// </summary>
		private const sbyte OutEdgesChanged = 1;
		private const sbyte InEdgesChanged = 2;
		private const sbyte OrderChanged = 4;
		/// <summary>
		/// Smallest step MakeStrictlyIncreasing adds to separate equal or decreasing weights.
		/// </summary>
		private const float MinimalGap = 0.0001f;
		/// <summary>
		/// An OJA over weights, created in ZA; sorts a layer by ascending node weight.
		/// </summary>
		private System.Collections.IComparer weightComparer;
		/// <summary>
		/// Holds the value set through R(XUR); matched against aje and ajf to pick barycenter or
		/// median.
		/// </summary>
		private sbyte weightHeuristic;
		/// <summary>
		/// Per-node sort keys indexed by node Z, filled by the layer passes, PlaceSubgraphNodes and
		/// the random restarts and read by weightComparer and the edge weight comparers.
		/// </summary>
		private float[] weights;
		/// <summary>
		/// Scratch buffer for GetMedian, sized maxDegree + 2 in ZA.
		/// </summary>
		private float[] medianValues;
		/// <summary>
		/// Scratch array shared by SortLayer and ApplyPositions, indexed by position within a
		/// layer.
		/// </summary>
		private VAR[] nodeBuffer;
		private int[] weightFactors;
		private int[] weightOffsets;
		/// <summary>
		/// One list cell per edge index. While a layer pair is swept, a cell's M holds its edge
		/// while the edge is open and is reset to null when the edge is closed, so M doubles as the
		/// open flag.
		/// </summary>
		private GRR[] edgeCells;
		/// <summary>
		/// Sweep lists for CountCrossings: edges opened from a lower-layer node wait in
		/// openFromLower until their upper endpoint is reached, edges opened from an upper node
		/// wait in openFromUpper, and the two same-layer lists hold edges through dummy nodes for
		/// each side.
		/// </summary>
		private FXR openFromLower;
		private FXR openFromUpper;
		private FXR upperSameLayerEdges;
		private FXR lowerSameLayerEdges;
		/// <summary>
		/// Per-edge side codes and ranks, indexed by edge Z and created in CreateEdgeComparers;
		/// ranks are compared only when nonzero, and a side of ajg switches side comparisons off.
		/// </summary>
		private sbyte[] targetSides;
		private sbyte[] sourceSides;
		private int[] targetOrders;
		private int[] sourceOrders;
		/// <summary>
		/// Edge comparers produced by the CMA object in ZA; the graph pair is what CountCrossings
		/// sorts every edge chain with, the side comparers are used around transposition.
		/// </summary>
		private System.Collections.IComparer inEdgeComparer;
		private System.Collections.IComparer outEdgeComparer;
		private System.Collections.IComparer outEdgeSideComparer;
		private System.Collections.IComparer inEdgeSideComparer;
		private System.Collections.IComparer graphInEdgeComparer;
		private System.Collections.IComparer graphOutEdgeComparer;
		/// <summary>
		/// Number of restart rounds ZA runs after the first minimization; capped at 50 when
		/// grouping support is present.
		/// </summary>
		private int randomizationRounds = 250;
		private bool transpositionEnabled = true;
		private JCR graph;
		/// <summary>
		/// Limit on the DOL.U() difference measured from the start of optimization; the abort
		/// handler sets it to 0 to stop the restart rounds.
		/// </summary>
		private long maximalDuration = 10000L;
		/// <summary>
		/// layers holds the working node order of each layer. layerIndices holds a node's layer
		/// number, or -(layer + 1) for a dummy node, so a negative value marks a dummy; positions
		/// holds a node's index inside its layer, -1 for dummies.
		/// </summary>
		private FXR[] layers;
		private int[] layerIndices;
		private int[] positions;
		/// <summary>
		/// With a marker: per layer, the marked (movable) nodes and the rest (fixed), null for
		/// layers without marked nodes, plus the first and last layer holding marked nodes and
		/// their total. subgraphNodeCount 0 means the whole graph is optimized.
		/// </summary>
		private VAR[][] subgraphNodes;
		private VAR[][] otherNodes;
		private int firstSubgraphLayer;
		private int lastSubgraphLayer;
		private int subgraphNodeCount;
		/// <summary>
		/// NR is the group index per node (-1 for none) built by R(graph, layers, data); XA holds a
		/// per-layer bound, set to the largest group index; RA is a comparer made from NR that
		/// sorts a layer by group.
		/// </summary>
		internal int[] NR;
		internal int[] XA;
		internal System.Collections.IComparer RA;
		/// <summary>
		/// Optional grouping helper from GetGroupingSupport; when present it decides which adjacent
		/// pairs may not swap and supplies the comparer that restores group order.
		/// </summary>
		private AIA groupingSupport;
		private System.Collections.IComparer groupComparer;
		/// <summary>
		/// Helper taken from the graph in ZA; when its RL flag is set, layer ordering goes through
		/// its KR method and transposition is skipped.
		/// </summary>
		private TVR sequencingHelper;
		private GN abortHandler;
		/// <summary>
		/// Per-side counters for one node inside CountSourceCrossings and CountTargetCrossings,
		/// indexed by side code + 2, so ajg through ajf map to 0 through 3.
		/// </summary>
		internal readonly int[] WA = new int[4];
		public GJA() {
		}
		/// <summary>
		/// Applies the four SubgraphLayerSequencer options. Each is used only when present with a
		/// convertible value, and transposition only when boxed as bool. Each goes through its
		/// setter, so an unsupported heuristic value throws ArgumentException from R(XUR).
		/// </summary>
		internal virtual void R(CTL options) {
			object heuristic;
			heuristic = options.K("SubgraphLayerSequencer.weightHeuristic");
			if (heuristic is System.IConvertible) {
				this.R((XUR)DOL.J((System.IConvertible)heuristic));
			}
			object duration;
			duration = options.K("SubgraphLayerSequencer.maximalDuration");
			if (duration is System.IConvertible) {
				this.R(DOL.R((System.IConvertible)duration));
			}
			object transposition;
			transposition = options.K("SubgraphLayerSequencer.transpositionEnabled");
			if (transposition is System.Nullable<bool>) {
				this.L(DOL.W((System.IConvertible)(object)(System.Nullable<bool>)transposition));
			}
			object rounds;
			rounds = options.K("SubgraphLayerSequencer.randomizationRounds");
			if (rounds is System.IConvertible) {
				this.R(DOL.L((System.IConvertible)rounds));
			}
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool U() {
			return transpositionEnabled;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void L(bool value) {
			transpositionEnabled = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual XUR S() {
			return (XUR)weightHeuristic;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void R(XUR value) {
			// Only XUR.S and XUR.L are accepted; the stored sbyte is what the layer passes match
			// against aje and ajf.
			if (value != XUR.S && value != XUR.L) {
				throw new System.ArgumentException();
			}
			weightHeuristic = (sbyte) value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual long W() {
			return maximalDuration;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void R(long value) {
			maximalDuration = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual int L() {
			return randomizationRounds;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void R(int value) {
			randomizationRounds = value;
		}
		/// <summary>
		/// Allocates the per-edge side and rank arrays sized by layoutGraph.LA and presets both
		/// side arrays with -2 (ajg). It hands them, with the current positions and layer indices,
		/// to CMA.R, whose result yields the edge comparers. The same arrays are later read
		/// directly by the crossing counters and GetEdgePosition.
		/// </summary>
		private CMA CreateEdgeComparers(JCR layoutGraph, HTR layerList, ETR data, int[] order, int[] layerOfNode) {
			targetSides = new sbyte[layoutGraph.LA];
			QTL.R(targetSides, (sbyte)(-2));
			targetOrders = new int[layoutGraph.LA];
			sourceSides = new sbyte[layoutGraph.LA];
			QTL.R(sourceSides, (sbyte)(-2));
			sourceOrders = new int[layoutGraph.LA];
			return CMA.R(layoutGraph, layerList, data, layerOfNode, order, targetSides, targetOrders, sourceSides, sourceOrders, 1, 0);
		}
		/// <summary>
		/// Gives each node a random weight from random.S(). It then calls layoutGraph.ZA with
		/// comparers that rank edges by the weight of their Q and P endpoints, the same call
		/// SortEdges makes for the whole graph.
		/// </summary>
		private void AssignRandomWeights(zaldaNia.jalsaTro.Algorithms.Graph layoutGraph, FZL random) {
			IRR nodes;
			nodes = layoutGraph.CA();
			for (;nodes.Q;nodes.P()) {
				weights[nodes.IR.Z] = random.S();
			}
			layoutGraph.ZA((System.Collections.IComparer) new GJA.SourceWeightComparer(this), (System.Collections.IComparer) new GJA.TargetWeightComparer(this));
		}
		/// <summary>
		/// Total crossings over all adjacent layer pairs. Edge chains are first sorted with the
		/// graph comparers because the sweep counters depend on that edge order. With marked nodes,
		/// a pair is counted only if one of its two layers holds marked nodes.
		/// </summary>
		private int CountCrossings() {
			this.SortEdges((zaldaNia.jalsaTro.Algorithms.Graph) graph, graphInEdgeComparer, graphOutEdgeComparer);
			int crossings;
			crossings = 0;
			for (int layer = layers.Length - 1; layer > 0; layer--) {
				if (subgraphNodeCount == 0 || subgraphNodes[layer] != null || subgraphNodes[layer - 1] != null) {
					crossings += this.CountCrossings(layers[layer - 1], layers[layer]);
				}
			}
			return crossings;
		}
		/// <summary>
		/// Sweep-line count for one layer pair. It steps through both layers in parallel, one upper
		/// node then one lower node, so each edge is opened at whichever endpoint is reached first
		/// and closed at the other, where it counts the still-open edges it passes. When one layer
		/// runs out, the rest of the other is processed alone. The four lists are cleared first
		/// because every pair reuses them.
		/// </summary>
		private int CountCrossings(FXR upper, FXR lower) {
			GRR upperCell;
			GRR lowerCell;
			upperCell = upper.WR;
			lowerCell = lower.WR;
			openFromLower.Clear();
			openFromUpper.Clear();
			upperSameLayerEdges.Clear();
			lowerSameLayerEdges.Clear();
			int crossings;
			crossings = 0;
			while (upperCell != null && lowerCell != null) {
				crossings += this.CountSourceCrossings((VAR) upperCell.M, openFromLower, upperSameLayerEdges, openFromUpper);
				crossings += this.CountTargetCrossings((VAR) lowerCell.M, openFromUpper, lowerSameLayerEdges, openFromLower);
				upperCell = upperCell.U();
				lowerCell = lowerCell.U();
			}
			for (;upperCell != null; upperCell = upperCell.U()) {
				crossings += this.CountSourceCrossings((VAR) upperCell.M, openFromLower, upperSameLayerEdges, openFromUpper);
			}
			for (;lowerCell != null; lowerCell = lowerCell.U()) {
				crossings += this.CountTargetCrossings((VAR) lowerCell.M, openFromUpper, lowerSameLayerEdges, openFromLower);
			}
			return crossings;
		}
		/// <summary>
		/// Processes one upper-layer node over its chain from node.OR. An edge whose cell is
		/// already open was reached first from the lower layer, so it is closed and counted against
		/// the edges opened before it and everything this node opened so far. Otherwise the edge is
		/// opened in otherList, or, for a dummy endpoint, a related same-layer edge is opened
		/// instead.
		/// </summary>
		private int CountSourceCrossings(VAR node, FXR openList, FXR sameLayerList, FXR otherList) {
			int position;
			position = positions[node.Z];
			int crossings;
			// WA is reset per node because it only counts edges this node opened during this call.
			crossings = WA[0] = WA[1] = WA[2] = WA[3] = 0;
			for (OXR edge = node.OR; edge != null; edge = edge.AR) {
				int edgeIndex;
				edgeIndex = edge.Z;
				GRR cell;
				cell = edgeCells[edgeIndex];
				if (cell.M != null) {
					if (layerIndices[edge.P.Z] >= 0) {
						openList.DR(cell);
						// Clearing M marks the edge closed, so a later visit treats it as new.
						cell.M = null;
						// With a positive rank every earlier open edge is counted; cell.W() walks
						// toward the front of openList.
						if (targetOrders[edgeIndex] > 0) {
							for (GRR other = cell.W(); other != null; other = other.W()) {
								crossings++;
							}
							crossings += otherList.Count + sameLayerList.Count;
						} else {
							int side;
							side = targetSides[edgeIndex];
							// Without a rank, an earlier open edge counts only if its Q endpoint
							// lies right of this node, or, when this edge has a side, if the other
							// edge's side code is larger.
							for (GRR other = cell.W(); other != null; other = other.W()) {
								OXR otherEdge;
								otherEdge = (OXR) other.M;
								if (positions[otherEdge.Q.Z] > position || side != ajg && targetSides[otherEdge.Z] > side) {
									crossings++;
								}
							}
							crossings += otherList.Count + sameLayerList.Count;
							// Edges this node opened with the same side code were included in
							// otherList.Count; subtracting the matching WA entry removes those
							// pairs, and nothing is subtracted for ajg.
							switch (side) {
							case ajd:
								crossings -= WA[1];
								break;
							case aje:
								crossings -= WA[2];
								break;
							case ajf:
								crossings -= WA[3];
								break;
							}
						}
					} else {
						// An open cell whose endpoint is a dummy sits in sameLayerList; closing it
						// counts the cells after it, walking forward with U().
						sameLayerList.DR(cell);
						cell.M = null;
						for (GRR other = cell.U(); other != null; other = other.U()) {
							crossings++;
						}
					}
				} else {
					if (layerIndices[edge.P.Z] >= 0) {
						// A new edge to a real node is counted against every same-layer edge
						// currently open on this layer.
						crossings += sameLayerList.Count;
						otherList.T(cell);
						cell.M = edge;
					} else {
						OXR sameLayerEdge;
						// For a dummy endpoint the cell opened belongs to edge.LR, or to edge.UR
						// when LR is null, not to edge itself.
						sameLayerEdge = edge.LR == null ? edge.UR : edge.LR;
						GRR sameLayerCell;
						sameLayerCell = edgeCells[sameLayerEdge.Z];
						sameLayerList.T(sameLayerCell);
						sameLayerCell.M = sameLayerEdge;
					}
					// Example: side code -1 (ajd) increments WA[1].
					WA[targetSides[edgeIndex] + 2]++;
				}
			}
			return crossings;
		}
		/// <summary>
		/// Mirror of CountSourceCrossings for a lower-layer node: walks the chain from node.KR via
		/// LR, tests the Q endpoint instead of P, and reads sourceSides and sourceOrders.
		/// </summary>
		private int CountTargetCrossings(VAR node, FXR openList, FXR sameLayerList, FXR otherList) {
			int position;
			position = positions[node.Z];
			int crossings;
			crossings = WA[0] = WA[1] = WA[2] = WA[3] = 0;
			for (OXR edge = node.KR; edge != null; edge = edge.LR) {
				int edgeIndex;
				edgeIndex = edge.Z;
				GRR cell;
				cell = edgeCells[edgeIndex];
				if (cell.M != null) {
					if (layerIndices[edge.Q.Z] >= 0) {
						openList.DR(cell);
						cell.M = null;
						if (sourceOrders[edgeIndex] > 0) {
							for (GRR other = cell.W(); other != null; other = other.W()) {
								crossings++;
							}
							crossings += otherList.Count + sameLayerList.Count;
						} else {
							int side;
							side = sourceSides[edgeIndex];
							for (GRR other = cell.W(); other != null; other = other.W()) {
								OXR otherEdge;
								otherEdge = (OXR) other.M;
								if (positions[otherEdge.P.Z] > position || side != ajg && sourceSides[otherEdge.Z] > side) {
									crossings++;
								}
							}
							crossings += otherList.Count + sameLayerList.Count;
							switch (side) {
							case ajd:
								crossings -= WA[1];
								break;
							case aje:
								crossings -= WA[2];
								break;
							case ajf:
								crossings -= WA[3];
								break;
							}
						}
					} else {
						sameLayerList.DR(cell);
						cell.M = null;
						for (GRR other = cell.U(); other != null; other = other.U()) {
							crossings++;
						}
					}
				} else {
					if (layerIndices[edge.Q.Z] >= 0) {
						crossings += sameLayerList.Count;
						otherList.T(cell);
						cell.M = edge;
					} else {
						OXR sameLayerEdge;
						sameLayerEdge = edge.AR == null ? edge.SR : edge.AR;
						GRR sameLayerCell;
						sameLayerCell = edgeCells[sameLayerEdge.Z];
						sameLayerList.T(sameLayerCell);
						sameLayerCell.M = sameLayerEdge;
					}
					WA[sourceSides[edgeIndex] + 2]++;
				}
			}
			return crossings;
		}
		/// <summary>
		/// Transposition over every layer, first to last.
		/// </summary>
		private sbyte Transpose(int[] order) {
			return this.Transpose(0, layers.Length - 1, order);
		}
		/// <summary>
		/// Repeats sweeps over layers first to last while a pass swaps something, at most 19 passes
		/// because rounds is pre-decremented from 20. A first greater than last walks the layers
		/// downward. Each layer's edge chains are re-sorted with the side comparers first because
		/// the pairwise counters merge chains in that order. The returned flags OR together every
		/// layer's result.
		/// </summary>
		private sbyte Transpose(int first, int last, int[] order) {
			sbyte result;
			result = 0;
			bool changed;
			int rounds;
			changed = true;
			rounds = 20;
			if (first > last) {
				while (changed && --rounds > 0) {
					changed = false;
					for (int layer = first; layer >= last; layer--) {
						if (subgraphNodeCount == 0 || subgraphNodes[layer] != null) {
							FXR list;
							list = layers[layer];
							this.SortEdges(list, inEdgeSideComparer, outEdgeSideComparer);
							sbyte layerResult;
							layerResult = this.TransposeLayer(layer, list, true, true, order);
							// A change in any visited layer makes another pass run.
							changed |= ((layerResult & OrderChanged) != 0);
							result |= layerResult;
						}
					}
				}
			} else {
				while (changed && --rounds > 0) {
					changed = false;
					for (int layer = first; layer <= last; layer++) {
						if (subgraphNodeCount == 0 || subgraphNodes[layer] != null) {
							FXR list;
							list = layers[layer];
							this.SortEdges(list, inEdgeSideComparer, outEdgeSideComparer);
							sbyte layerResult;
							layerResult = this.TransposeLayer(layer, list, true, true, order);
							changed |= ((layerResult & OrderChanged) != 0);
							result |= layerResult;
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Skipped for layers without marked nodes when a marker is active; otherwise runs one
		/// forward and one backward adjacent-swap pass and returns both flag sets combined.
		/// </summary>
		private sbyte TransposeLayer(int layer, FXR list, bool considerIncoming, bool considerOutgoing, int[] order) {
			if (subgraphNodeCount > 0 && subgraphNodes[layer] == null) {
				return 0;
			}
			sbyte forward;
			forward = this.TransposeForward(list, considerIncoming, considerOutgoing, order);
			sbyte backward;
			backward = this.TransposeBackward(list, considerIncoming, considerOutgoing, order);
			return (sbyte) (forward | backward);
		}
		/// <summary>
		/// Bubbles nodes rightward. Each adjacent pair (first, second) is swapped when that
		/// strictly lowers the crossings of their edges to the neighboring layers, or, on a tie,
		/// lowers the same-layer measure from CountLocalCrossings. After a swap, next holds first,
		/// so the following pair compares first again and one node can move several places in one
		/// pass.
		/// </summary>
		private sbyte TransposeForward(FXR list, bool considerIncoming, bool considerOutgoing, int[] order) {
			bool swapped;
			swapped = false;
			bool outChanged;
			outChanged = false;
			bool inChanged;
			inChanged = false;
			GRR next;
			next = list.WR;
			for (int i = 0;i < list.Count - 1;i++) {
				GRR current;
				current = next;
				next = current.U();
				VAR first, second;
				first = (VAR) current.M;
				second = (VAR) next.M;
				// With a marker, a pair of two fixed nodes is never swapped.
				if (subgraphNodeCount <= 0 || this.IsSubgraphNode(first) || this.IsSubgraphNode(second)) {
					// Pairs the grouping support keeps in order, or whose NR groups are both set
					// and differ, are skipped.
					if (groupingSupport != null) {
						if (groupingSupport.O(graph, first, second)) {
							continue;
						}
					} else if (NR != null) {
						int firstGroup, secondGroup;
						firstGroup = NR[first.Z];
						secondGroup = NR[second.Z];
						if (firstGroup >= 0 && secondGroup >= 0 && firstGroup != secondGroup) {
							continue;
						}
					}
					int crossingsBefore;
					crossingsBefore = 0;
					int crossingsAfter;
					crossingsAfter = 0;
					// With one direction considered and no crossings before, the after count is
					// not computed and stays 0, which sends the pair to the tie rule.
					if (considerIncoming) {
						crossingsBefore = this.CountInCrossings(first, second, order);
						if (considerOutgoing || crossingsBefore > 0) {
							crossingsAfter = this.CountInCrossings(second, first, order);
						}
					}
					if (considerOutgoing) {
						crossingsBefore += this.CountOutCrossings(first, second, order);
						if (considerIncoming || crossingsBefore > 0) {
							crossingsAfter += this.CountOutCrossings(second, first, order);
						}
					}
					if (crossingsBefore >= crossingsAfter) {
						if (crossingsBefore > crossingsAfter) {
							swapped = true;
							// Order values and list cells are swapped together so positions and
							// list stay consistent; then first's chains are fixed as a node that
							// moved right and second's as one that moved left.
							int swap;
							swap = order[first.Z];
							order[first.Z] = order[second.Z];
							order[second.Z] = swap;
							next.M = first;
							current.M = second;
							outChanged |= (first.TR > 0 || second.TR > 0);
							inChanged |= (first.JR > 0 || second.JR > 0);
							this.ReorderEdges(first, considerIncoming? inEdgeSideComparer : (System.Collections.IComparer)null, considerOutgoing? outEdgeSideComparer : (System.Collections.IComparer)null, true);
							this.ReorderEdges(second, considerIncoming? inEdgeSideComparer : (System.Collections.IComparer)null, considerOutgoing? outEdgeSideComparer : (System.Collections.IComparer)null, false);
						} else {
							// Tie: the swap happens only if the same-layer sign measure drops.
							// This branch does not set swapped, so such a swap alone does not
							// request another Transpose pass.
							int localBefore;
							localBefore = this.CountLocalCrossings(first, second, true, true, order);
							int localAfter;
							localAfter = this.CountLocalCrossings(second, first, true, true, order);
							if (localAfter < localBefore) {
								int swap;
								swap = order[first.Z];
								order[first.Z] = order[second.Z];
								order[second.Z] = swap;
								next.M = first;
								current.M = second;
								outChanged |= (first.TR > 0 || second.TR > 0);
								inChanged |= (first.JR > 0 || second.JR > 0);
								this.ReorderEdges(first, considerIncoming? inEdgeSideComparer : (System.Collections.IComparer)null, considerOutgoing? outEdgeSideComparer : (System.Collections.IComparer)null, true);
								this.ReorderEdges(second, considerIncoming? inEdgeSideComparer : (System.Collections.IComparer)null, considerOutgoing? outEdgeSideComparer : (System.Collections.IComparer)null, false);
							}
						}
					}
				}
			}
			return (sbyte) ((swapped? OrderChanged : 0) | (inChanged? InEdgesChanged : 0) | (outChanged? OutEdgesChanged : 0));
		}
		/// <summary>
		/// Same pass walking from the last cell toward the front, so nodes bubble leftward;
		/// previous is the left node of the pair and holds second after a swap. Unlike the forward
		/// pass, an equal local measure also causes a swap when both directions are considered.
		/// </summary>
		private sbyte TransposeBackward(FXR list, bool considerIncoming, bool considerOutgoing, int[] order) {
			bool swapped;
			swapped = false;
			bool outChanged;
			outChanged = false;
			bool inChanged;
			inChanged = false;
			GRR previous;
			previous = list.MR;
			for (int i = list.Count - 2;i >= 0;i--) {
				GRR current;
				current = previous;
				previous = previous.W();
				VAR first, second;
				first = (VAR) previous.M;
				second = (VAR) current.M;
				if (subgraphNodeCount <= 0 || this.IsSubgraphNode(first) || this.IsSubgraphNode(second)) {
					if (groupingSupport != null) {
						if (groupingSupport.O(graph, first, second)) {
							continue;
						}
					} else if (NR != null) {
						int firstGroup, secondGroup;
						firstGroup = NR[first.Z];
						secondGroup = NR[second.Z];
						if (firstGroup >= 0 && secondGroup >= 0 && firstGroup != secondGroup) {
							continue;
						}
					}
					int crossingsBefore;
					crossingsBefore = 0;
					int crossingsAfter;
					crossingsAfter = 0;
					if (considerIncoming) {
						crossingsBefore = this.CountInCrossings(first, second, order);
						if (considerOutgoing || crossingsBefore > 0) {
							crossingsAfter = this.CountInCrossings(second, first, order);
						}
					}
					if (considerOutgoing) {
						crossingsBefore += this.CountOutCrossings(first, second, order);
						if (considerIncoming || crossingsBefore > 0) {
							crossingsAfter += this.CountOutCrossings(second, first, order);
						}
					}
					if (crossingsBefore >= crossingsAfter) {
						if (crossingsBefore > crossingsAfter) {
							swapped = true;
							int swap;
							swap = order[first.Z];
							order[first.Z] = order[second.Z];
							order[second.Z] = swap;
							current.M = first;
							previous.M = second;
							outChanged |= (first.TR > 0 || second.TR > 0);
							inChanged |= (first.JR > 0 || second.JR > 0);
							this.ReorderEdges(first, considerIncoming? inEdgeSideComparer : (System.Collections.IComparer)null, considerOutgoing? outEdgeSideComparer : (System.Collections.IComparer)null, true);
							this.ReorderEdges(second, considerIncoming? inEdgeSideComparer : (System.Collections.IComparer)null, considerOutgoing? outEdgeSideComparer : (System.Collections.IComparer)null, false);
						} else {
							int localBefore;
							localBefore = this.CountLocalCrossings(first, second, true, true, order);
							int localAfter;
							localAfter = this.CountLocalCrossings(second, first, true, true, order);
							if (localAfter < localBefore || localAfter == localBefore && considerIncoming != false && considerOutgoing != false) {
								int swap;
								swap = order[first.Z];
								order[first.Z] = order[second.Z];
								order[second.Z] = swap;
								current.M = first;
								previous.M = second;
								outChanged |= (first.TR > 0 || second.TR > 0);
								inChanged |= (first.JR > 0 || second.JR > 0);
								this.ReorderEdges(first, considerIncoming? inEdgeSideComparer : (System.Collections.IComparer)null, considerOutgoing? outEdgeSideComparer : (System.Collections.IComparer)null, true);
								this.ReorderEdges(second, considerIncoming? inEdgeSideComparer : (System.Collections.IComparer)null, considerOutgoing? outEdgeSideComparer : (System.Collections.IComparer)null, false);
							}
						}
					}
				}
			}
			return (sbyte) ((swapped? OrderChanged : 0) | (inChanged? InEdgesChanged : 0) | (outChanged? OutEdgesChanged : 0));
		}
		/// <summary>
		/// Restores comparer order of a node's edge chains after it moved. With lastToFront, the
		/// first edge is read once and the last edge is relocated by graph.YR and reread, while the
		/// comparer ranks the first above the last. Otherwise the roles swap and the first edge is
		/// reread. A chain is skipped when its comparer is null or its JR or TR count is at most 1.
		/// </summary>
		private void ReorderEdges(VAR node, System.Collections.IComparer inComparer, System.Collections.IComparer outComparer, bool lastToFront) {
			if (lastToFront) {
				if (inComparer != null && node.JR > 1) {
					OXR firstIn;
					firstIn = node.KR;
					for (OXR lastIn = node.FR; inComparer.Compare((object) firstIn, (object) lastIn) > 0; lastIn = node.FR) {
						if (lastIn.AR == null) {
							graph.YR(lastIn, lastIn.SR, firstIn, RRR.L, RRR.R);
						} else {
							graph.YR(lastIn, lastIn.AR, firstIn, RRR.R, RRR.R);
						}
					}
				}
				if (outComparer != null && node.TR > 1) {
					OXR firstOut;
					firstOut = node.OR;
					for (OXR lastOut = node.GR; outComparer.Compare((object) firstOut, (object) lastOut) > 0; lastOut = node.GR) {
						if (lastOut.LR == null) {
							graph.YR(lastOut, firstOut, lastOut.UR, RRR.R, RRR.L);
						} else {
							graph.YR(lastOut, firstOut, lastOut.LR, RRR.R, RRR.R);
						}
					}
				}
			} else {
				if (inComparer != null && node.JR > 1) {
					OXR lastIn;
					lastIn = node.FR;
					for (OXR firstIn = node.KR; inComparer.Compare((object) firstIn, (object) lastIn) > 0; firstIn = node.KR) {
						if (firstIn.AR == null) {
							graph.YR(firstIn, firstIn.SR, lastIn, RRR.L, RRR.L);
						} else {
							graph.YR(firstIn, firstIn.AR, lastIn, RRR.R, RRR.L);
						}
					}
				}
				if (outComparer != null && node.TR > 1) {
					OXR lastOut;
					lastOut = node.GR;
					for (OXR firstOut = node.OR; outComparer.Compare((object) firstOut, (object) lastOut) > 0; firstOut = node.OR) {
						if (firstOut.LR == null) {
							graph.YR(firstOut, lastOut, firstOut.UR, RRR.L, RRR.L);
						} else {
							graph.YR(firstOut, lastOut, firstOut.LR, RRR.L, RRR.R);
						}
					}
				}
			}
		}
		/// <summary>
		/// Tie-break measure: sign sum of the same-layer neighbors of first's chains, with second
		/// excluded.
		/// </summary>
		private int CountLocalCrossings(VAR first, VAR second, bool incoming, bool outgoing, int[] order) {
			int crossings;
			crossings = 0;
			if (incoming) {
				crossings = this.CountSameLayerInCrossings(first, second, order);
			}
			if (outgoing) {
				crossings += this.CountSameLayerOutCrossings(first, second, order);
			}
			return crossings;
		}
		/// <summary>
		/// For each edge whose Q endpoint is a dummy, finds the node at the far end of the
		/// same-layer edge and adds +1 if it lies right of node, -1 if left. Example: node at 3
		/// with such neighbors at 5 and 1 gives 0. Edges leading to other are skipped.
		/// </summary>
		private int CountSameLayerInCrossings(VAR node, VAR other, int[] order) {
			int crossings;
			crossings = 0;
			int position;
			position = order[node.Z];
			for (OXR edge = node.KR;edge != null;edge = edge.LR) {
				if (layerIndices[edge.Q.Z] < 0) {
					VAR neighbor;
					neighbor = edge.AR == null? edge.SR.P : edge.AR.P;
					if ((object) neighbor != (object) other) {
						int difference;
						difference = order[neighbor.Z] - position;
						crossings += difference > 0? 1 : difference < 0? - 1 : 0;
					}
				}
			}
			return crossings;
		}
		/// <summary>
		/// Mirror for the chain from node.OR, testing the P endpoint and reading the neighbor
		/// through edge.LR or edge.UR.
		/// </summary>
		private int CountSameLayerOutCrossings(VAR node, VAR other, int[] order) {
			int crossings;
			crossings = 0;
			int position;
			position = order[node.Z];
			for (OXR edge = node.OR;edge != null;edge = edge.AR) {
				if (layerIndices[edge.P.Z] < 0) {
					VAR neighbor;
					neighbor = edge.LR == null? edge.UR.Q : edge.LR.Q;
					if ((object) neighbor != (object) other) {
						int difference;
						difference = order[neighbor.Z] - position;
						crossings += difference > 0? 1 : difference < 0? - 1 : 0;
					}
				}
			}
			return crossings;
		}
		/// <summary>
		/// Counts crossings between the OR chains of first and second with first left of second by
		/// merging the chains and counting inversions. open is the number of second's edges already
		/// passed, and each advanced edge of first adds open. Example: P endpoints at 2 and 5 for
		/// first and 1 and 4 for second: 1 opens, 2 adds 1, 4 opens, then 5 adds 2, giving 3.
		/// </summary>
		private int CountOutCrossings(VAR first, VAR second, int[] order) {
			OXR firstEdge;
			firstEdge = first.OR;
			OXR secondEdge;
			secondEdge = second.OR;
			int open;
			open = 0;
			int crossings;
			crossings = 0;
			while (firstEdge != null && secondEdge != null) {
				bool advanceFirst;
				advanceFirst = true;
				// Real endpoints compare by order; equal orders fall back to sourceSides and then
				// to nonzero sourceOrders.
				if (layerIndices[firstEdge.P.Z] >= 0) {
					if (layerIndices[secondEdge.P.Z] >= 0) {
						int firstPosition, secondPosition;
						firstPosition = order[firstEdge.P.Z];
						secondPosition = order[secondEdge.P.Z];
						if (firstPosition != secondPosition) {
							advanceFirst = firstPosition < secondPosition;
						} else {
							sbyte firstSide, secondSide;
							firstSide = sourceSides[firstEdge.Z];
							secondSide = sourceSides[secondEdge.Z];
							if (firstSide != ajg && secondSide != ajg) {
								if (firstSide > secondSide) {
									advanceFirst = false;
								} else if (firstSide == secondSide) {
									int firstOrder, secondOrder;
									firstOrder = sourceOrders[firstEdge.Z];
									secondOrder = sourceOrders[secondEdge.Z];
									if (firstOrder != 0 && secondOrder != 0 && firstOrder > secondOrder) {
										advanceFirst = false;
									}
								}
							}
						}
					} else {
						// first's real edge against second's same-layer edge: an edge from second
						// back to first is skipped, otherwise first advances when that neighbor is
						// not left of first.
						VAR neighbor;
						neighbor = secondEdge.LR == null? secondEdge.UR.Q : secondEdge.LR.Q;
						if ((object) neighbor == (object) first) {
							secondEdge = secondEdge.AR;
							continue;
						}
						advanceFirst = order[neighbor.Z] >= order[first.Z];
					}
				} else {
					// first's same-layer edge: one leading to second is skipped; firstBefore tells
					// whether its neighbor lies left of first, and only then does it precede a
					// real edge of second.
					OXR firstSameLayer;
					firstSameLayer = firstEdge.LR == null? firstEdge.UR : firstEdge.LR;
					VAR firstNeighbor;
					firstNeighbor = firstSameLayer.Q;
					if ((object) firstNeighbor == (object) second) {
						firstEdge = firstEdge.AR;
						continue;
					}
					bool firstBefore;
					firstBefore = order[firstNeighbor.Z] < order[first.Z];
					if (layerIndices[secondEdge.P.Z] >= 0) {
						advanceFirst = firstBefore;
					} else {
						OXR secondSameLayer;
						secondSameLayer = secondEdge.LR == null? secondEdge.UR : secondEdge.LR;
						VAR secondNeighbor;
						secondNeighbor = secondSameLayer.Q;
						if ((object) secondNeighbor == (object) first) {
							secondEdge = secondEdge.AR;
							continue;
						}
						bool secondBefore;
						secondBefore = order[secondNeighbor.Z] < order[second.Z];
						// Both same-layer: a left-going edge precedes a right-going one; on the
						// same side the farther-right neighbor comes first, then sides and nonzero
						// ranks decide with the comparisons reversed.
						if (secondBefore != firstBefore) {
							advanceFirst = firstBefore;
						} else {
							int difference;
							difference = order[firstNeighbor.Z] - order[secondNeighbor.Z];
							if (difference != 0) {
								advanceFirst = difference > 0;
							} else {
								sbyte firstSide, secondSide;
								firstSide = targetSides[firstSameLayer.Z];
								secondSide = targetSides[secondSameLayer.Z];
								if (firstSide != ajg && secondSide != ajg) {
									if (firstSide < secondSide) {
										advanceFirst = false;
									} else if (firstSide == secondSide) {
										int firstOrder, secondOrder;
										firstOrder = targetOrders[firstSameLayer.Z];
										secondOrder = targetOrders[secondSameLayer.Z];
										if (firstOrder != 0 && secondOrder != 0 && firstOrder < secondOrder) {
											advanceFirst = false;
										}
									}
								}
							}
						}
					}
				}
				if (advanceFirst) {
					crossings += open;
					firstEdge = firstEdge.AR;
				} else {
					open++;
					secondEdge = secondEdge.AR;
				}
			}
			// Leftover edges of first cross every passed edge of second, except same-layer edges
			// leading to second; leftover edges of second add nothing.
			if (open > 0) {
				for (;firstEdge != null;firstEdge = firstEdge.AR) {
					if (layerIndices[firstEdge.P.Z] >= 0) {
						crossings += open;
					} else {
						VAR neighbor;
						neighbor = firstEdge.LR == null? firstEdge.UR.Q : firstEdge.LR.Q;
						if ((object) neighbor != (object) second) {
							crossings += open;
						}
					}
				}
			}
			return crossings;
		}
		/// <summary>
		/// Mirror of CountOutCrossings over the KR chains, using Q endpoints and the source and
		/// target arrays swapped.
		/// </summary>
		private int CountInCrossings(VAR first, VAR second, int[] order) {
			OXR firstEdge;
			firstEdge = first.KR;
			OXR secondEdge;
			secondEdge = second.KR;
			int open;
			open = 0;
			int crossings;
			crossings = 0;
			while (firstEdge != null && secondEdge != null) {
				bool advanceFirst;
				advanceFirst = true;
				if (layerIndices[firstEdge.Q.Z] >= 0) {
					if (layerIndices[secondEdge.Q.Z] >= 0) {
						int firstPosition, secondPosition;
						firstPosition = order[firstEdge.Q.Z];
						secondPosition = order[secondEdge.Q.Z];
						if (firstPosition != secondPosition) {
							advanceFirst = firstPosition < secondPosition;
						} else {
							sbyte firstSide, secondSide;
							firstSide = targetSides[firstEdge.Z];
							secondSide = targetSides[secondEdge.Z];
							if (firstSide != ajg && secondSide != ajg) {
								if (firstSide > secondSide) {
									advanceFirst = false;
								} else if (firstSide == secondSide) {
									int firstOrder, secondOrder;
									firstOrder = targetOrders[firstEdge.Z];
									secondOrder = targetOrders[secondEdge.Z];
									if (firstOrder != 0 && secondOrder != 0 && firstOrder > secondOrder) {
										advanceFirst = false;
									}
								}
							}
						}
					} else {
						VAR neighbor;
						neighbor = secondEdge.AR == null? secondEdge.SR.P : secondEdge.AR.P;
						if ((object) neighbor == (object) first) {
							secondEdge = secondEdge.LR;
							continue;
						}
						advanceFirst = order[neighbor.Z] >= order[first.Z];
					}
				} else {
					OXR firstSameLayer;
					firstSameLayer = firstEdge.AR == null? firstEdge.SR : firstEdge.AR;
					VAR firstNeighbor;
					firstNeighbor = firstSameLayer.P;
					if ((object) firstNeighbor == (object) second) {
						firstEdge = firstEdge.LR;
						continue;
					}
					bool firstBefore;
					firstBefore = order[firstNeighbor.Z] < order[first.Z];
					if (layerIndices[secondEdge.Q.Z] >= 0) {
						advanceFirst = firstBefore;
					} else {
						OXR secondSameLayer;
						secondSameLayer = secondEdge.AR == null? secondEdge.SR : secondEdge.AR;
						VAR secondNeighbor;
						secondNeighbor = secondSameLayer.P;
						if ((object) secondNeighbor == (object) first) {
							secondEdge = secondEdge.LR;
							continue;
						}
						bool secondBefore;
						secondBefore = order[secondNeighbor.Z] < order[second.Z];
						if (secondBefore != firstBefore) {
							advanceFirst = firstBefore;
						} else {
							int difference;
							difference = order[firstNeighbor.Z] - order[secondNeighbor.Z];
							if (difference != 0) {
								advanceFirst = difference > 0;
							} else {
								sbyte firstSide, secondSide;
								firstSide = sourceSides[firstSameLayer.Z];
								secondSide = sourceSides[secondSameLayer.Z];
								if (firstSide != ajg && secondSide != ajg) {
									if (firstSide < secondSide) {
										advanceFirst = false;
									} else if (firstSide == secondSide) {
										int firstOrder, secondOrder;
										firstOrder = sourceOrders[firstSameLayer.Z];
										secondOrder = sourceOrders[secondSameLayer.Z];
										if (firstOrder != 0 && secondOrder != 0 && firstOrder < secondOrder) {
											advanceFirst = false;
										}
									}
								}
							}
						}
					}
				}
				if (advanceFirst) {
					crossings += open;
					firstEdge = firstEdge.LR;
				} else {
					open++;
					secondEdge = secondEdge.LR;
				}
			}
			if (open > 0) {
				for (;firstEdge != null;firstEdge = firstEdge.LR) {
					if (layerIndices[firstEdge.Q.Z] >= 0) {
						crossings += open;
					} else {
						VAR neighbor;
						neighbor = firstEdge.AR == null? firstEdge.SR.P : firstEdge.AR.P;
						if ((object) neighbor != (object) second) {
							crossings += open;
						}
					}
				}
			}
			return crossings;
		}
		/// <summary>
		/// Splits each layer into marked nodes (marker.K true) and the rest, keeping arrays only
		/// for layers with a marked node, and records the first and last such layer. layoutGraph.NR
		/// is called on each marked node, and IsSubgraphNode later tests node Z against the marked
		/// count. Both paths return true, so ZA stops early when a marker exists but marks nothing.
		/// </summary>
		private bool CollectSubgraphNodes(JCR layoutGraph, HTR layerList, BXR marker) {
			VAR[][] marked;
			marked = new VAR[layerList.V()][];
			VAR[][] unmarked;
			unmarked = new VAR[layerList.V()][];
			int firstLayer;
			firstLayer = int.MaxValue;
			int lastLayer;
			lastLayer = 0;
			int markedCount;
			markedCount = 0;
			DXR markedList;
			markedList = new KRA(120);
			DXR unmarkedList;
			unmarkedList = new KRA(120);
			for (int layer = 0;layer < layerList.V();layer++) {
				markedList.Clear();
				unmarkedList.Clear();
				GRR cell;
				cell = layerList.W(layer).O.WR;
				while (cell != null) {
					VAR node;
					node = (VAR) cell.M;
					if (marker.K(node)) {
						markedList.K(node);
						layoutGraph.NR(node);
					} else {
						unmarkedList.K(node);
					}
					cell = cell.U();
				}
				if (markedList.Count > 0) {
					VAR[] unmarkedNodes;
					VAR[] markedNodes;
					markedNodes = (VAR[]) ((DRA) markedList).HR(new VAR[markedList.Count]);
					marked[layer] = markedNodes;
					markedCount += markedNodes.Length;
					if (unmarkedList.Count > 0) {
						unmarkedNodes = (VAR[]) ((DRA) unmarkedList).HR(new VAR[unmarkedList.Count]);
						unmarked[layer] = unmarkedNodes;
					}
					if (layer < firstLayer) {
						firstLayer = layer;
					}
					lastLayer = layer;
				}
			}
			if (markedCount > 0) {
				subgraphNodes = marked;
				subgraphNodeCount = markedCount;
				firstSubgraphLayer = firstLayer;
				lastSubgraphLayer = lastLayer;
				otherNodes = unmarked;
				return true;
			}
			subgraphNodeCount = 0;
			subgraphNodes = null;
			otherNodes = null;
			return true;
		}
		/// <summary>
		/// True only when node.Z is below subgraphNodeCount, so with no marked nodes it is false
		/// for every node.
		/// </summary>
		private bool IsSubgraphNode(VAR node) {
			return node.Z < subgraphNodeCount;
		}
		private bool IsSubgraphEdge(OXR edge) {
			return edge.Q.Z < subgraphNodeCount || edge.P.Z < subgraphNodeCount;
		}
		/// <summary>
		/// Grouping support is used only when the graph has a BIA.R provider whose value for the
		/// graph is non-null with SA false; the helper itself comes from the DTR.O provider.
		/// </summary>
		private static AIA GetGroupingSupport(zaldaNia.jalsaTro.Algorithms.Graph layoutGraph) {
			BXR provider;
			provider = layoutGraph.IR(BIA.R);
			if (provider == null) {
				return null;
			}
			zaldaNia.jalsaTro.Algorithms.Graph groupedGraph;
			groupedGraph = (zaldaNia.jalsaTro.Algorithms.Graph) provider.O(layoutGraph);
			if (groupedGraph == null || groupedGraph.SA) {
				return null;
			}
			return (AIA) layoutGraph.IR(DTR.O).O(layoutGraph);
		}
		/// <summary>
		/// Entry point. It fetches helpers and marker, builds layers, positions and dummy nodes,
		/// sets up grouping and edge comparers, minimizes from an initial order and runs restart
		/// rounds that keep the best positions. A final transposition follows. The finally block
		/// restores group order and clears scratch state; after it, dummies are removed and the
		/// layer order is written back to layerList.
		/// </summary>
		public virtual void ZA(JCR layoutGraph, HTR layerList, ETR data, PTR edgeFactory) {
			sequencingHelper = (TVR) layoutGraph.IR(DTR.K).O(layoutGraph);
			groupingSupport = GJA.GetGroupingSupport((zaldaNia.jalsaTro.Algorithms.Graph) layoutGraph);
			int rounds;
			rounds = randomizationRounds;
			// Grouping caps restarts at 50 rounds.
			if (groupingSupport != null) {
				rounds = System.Math.Min(randomizationRounds, 50);
			}
			BXR marker;
			marker = layoutGraph.IR(DTR.GL);
			bool hasMarker;
			if (marker != null) {
				hasMarker = this.CollectSubgraphNodes(layoutGraph, layerList, marker);
			} else {
				hasMarker = false;
			}
			// A marker that marks nothing leaves the layering unchanged.
			if (hasMarker && subgraphNodeCount == 0) {
				return;
			}
			abortHandler = GN.RR(layoutGraph);
			layers = new FXR[layerList.V()];
			// maxDegree sizes medianValues, so it has to cover every chain GetMedian walks,
			// including edges added for dummies.
			int maxDegree;
			maxDegree = 0;
			DXR dummyNodes;
			dummyNodes = new KRA();
			int sameLayerEdgeCount;
			sameLayerEdgeCount = 0;
			IRR nodes;
			nodes = layoutGraph.CA();
			// Sums nodeData.H() over nodes; the arrays below get room for half that many nodes
			// beyond layoutGraph.XA.
			while (nodes.Q) {
				QTR nodeData;
				nodeData = data.U(nodes.IR);
				sameLayerEdgeCount += nodeData.H();
				nodes.P();
			}
			layerIndices = new int[layoutGraph.XA + sameLayerEdgeCount / 2];
			positions = new int[layoutGraph.XA + sameLayerEdgeCount / 2];
			for (int layer = 0;layer < layerList.V();layer++) {
				layers[layer] = new FXR();
				int index;
				index = 0;
				GRR cell;
				for (cell = layerList.W(layer).O.WR;cell != null;cell = cell.U()) {
					VAR node;
					node = (VAR) cell.M;
					QTR nodeData;
					nodeData = data.U(node);
					// For each listed edge a dummy is created only when the node is edge.Q, so an
					// edge listed at both endpoints yields one dummy; edgeData.AR selects which
					// pair of factory calls links node, dummy and edge.P.
					if (nodeData.H() > 0) {
						for (GRR edgeCell = nodeData.P;edgeCell != null;edgeCell = edgeCell.U()) {
							OXR edge;
							edge = (OXR) edgeCell.M;
							YTR edgeData;
							edgeData = data.S(edge);
							if ((object) edge.Q != (object) node) {
								continue;
							}
							VAR dummy;
							dummy = layoutGraph.KR();
							dummyNodes.K(dummy);
							if (!edgeData.AR) {
								edgeFactory.IA(node, dummy, edge, true, false);
								edgeFactory.VA(edge.P, dummy, edge, true, false);
								maxDegree = System.Math.Max(maxDegree, edge.P.TR);
							} else {
								edgeFactory.VA(dummy, node, edge, false, true);
								edgeFactory.IA(dummy, edge.P, edge, false, true);
								maxDegree = System.Math.Max(maxDegree, edge.P.JR);
							}
							// The degree bound is never below 2.
							maxDegree = System.Math.Max(2, maxDegree);
							// Dummies get position -1 and layer index -(layer + 1), e.g. -1 for
							// layer 0 and -4 for layer 3, so a negative value marks them on every
							// layer; they are never added to the layer lists.
							positions[dummy.Z] = -1;
							layerIndices[dummy.Z] = -(layer + 1);
						}
					}
					maxDegree = System.Math.Max(maxDegree, System.Math.Max(node.JR, node.TR));
					layers[layer].J(node);
					positions[node.Z] = index;
					layerIndices[node.Z] = layer;
					index++;
				}
			}
			openFromLower = new FXR();
			openFromUpper = new FXR();
			upperSameLayerEdges = new FXR();
			lowerSameLayerEdges = new FXR();
			// These scratch arrays are created only after the dummy nodes and edges were added.
			nodeBuffer = new VAR[layoutGraph.RA];
			weights = new float[layoutGraph.RA];
			edgeCells = new GRR[layoutGraph.AA];
			FXR cellList;
			cellList = new FXR();
			// edgeCells[i] becomes the cell the sweep counters use for edge i.
			for (int edgeIndex = layoutGraph.AA - 1;edgeIndex >= 0;edgeIndex--) {
				edgeCells[edgeIndex] = cellList.V(null);
				cellList.XR();
			}
			medianValues = new float[maxDegree + 2];
			weightComparer = new GJA.OJA(weights);
			// With grouping support, per-node factors and offsets are computed, later applied as
			// weight / max * factor + offset, and every layer is sorted into group order.
			// Otherwise NR groups are derived and, if any exist, each layer is sorted by group.
			if (groupingSupport != null) {
				weightFactors = new int[layoutGraph.RA];
				weightOffsets = new int[layoutGraph.RA];
				layoutGraph.WL(TIA.agi, MDL.S(layerList));
				groupingSupport.F(layoutGraph, data, true);
				layoutGraph.ML(TIA.agi);
				groupingSupport.K(layoutGraph, weightOffsets, weightFactors);
				groupComparer = groupingSupport.G(layoutGraph, layers, positions);
				for (int layer = 0;layer < layers.Length;layer++) {
					this.SortLayer(layers[layer], positions, groupComparer);
				}
			} else if (this.R((zaldaNia.jalsaTro.Algorithms.Graph) layoutGraph, layers, data)) {
				RA = new CMA.XMA(NR);
				for (int layer = 0;layer < layers.Length;layer++) {
					this.SortLayer(layers[layer], positions, RA);
				}
			}
			// graph must be set before any transposition, since ReorderEdges and the grouping
			// checks call into it.
			graph = layoutGraph;
			try {
				CMA edgeOrder;
				edgeOrder = this.CreateEdgeComparers(layoutGraph, layerList, data, positions, layerIndices);
				inEdgeComparer = edgeOrder.R(false, data);
				outEdgeComparer = edgeOrder.R(true, data);
				outEdgeSideComparer = edgeOrder.R(true);
				inEdgeSideComparer = edgeOrder.R(false);
				graphInEdgeComparer = inEdgeComparer;
				graphOutEdgeComparer = outEdgeComparer;
				long startTime;
				// The generator seed is fixed, so repeated runs on the same input make the same
				// random choices.
				startTime = DOL.U();
				FZL random;
				random = new FZL(666L);
				// Initial order from a depth-first walk without randomness.
				this.R((zaldaNia.jalsaTro.Algorithms.Graph) layoutGraph, layers, positions, (FZL) null);
				sequencingHelper.IR(layers, positions, true);
				int[] bestPositions;
				bestPositions = new int[positions.Length];
				int crossings;
				crossings = this.MinimizeCrossings(random);
				// This first result is the baseline that restarts must beat.
				this.CopyPositions(positions, bestPositions);
				// Restart rounds run only while time remains and crossings are left; the abort
				// check zeroes maximalDuration so the loop ends at its next time test.
				if (DOL.U() - startTime < maximalDuration && crossings > 0) {
					for (int round = 0;round < rounds && crossings > 0 && DOL.U() - startTime < maximalDuration;round++) {
						if (abortHandler.Q()) {
							maximalDuration = 0L;
						}
						// Rounds whose index modulo 4 is 0 or 1 restart from a randomized walk;
						// rounds with 2 or 3 restart from random layer weights.
						if ((round & 3) < 2) {
							this.R((zaldaNia.jalsaTro.Algorithms.Graph) layoutGraph, layers, positions, random);
						} else {
							for (int layer = 0;layer < layers.Length;layer++) {
								if (subgraphNodeCount != 0) {
									// With a marker, fixed nodes of a layer get evenly spaced
									// weights in their current order and marked nodes random ones,
									// so fixed nodes keep their order. Example: 5 nodes, 2 marked:
									// step = 1/4, fixed nodes get 0.25, 0.5 and 0.75.
									int fixedCount;
									fixedCount = 0;
									if (subgraphNodes[layer] != null && subgraphNodes[layer].Length > 0) {
										float step;
										step = 1f / (1 + layers[layer].Count - subgraphNodes[layer].Length);
										for (GRR cell = layers[layer].WR;cell != null;cell = cell.U()) {
											int nodeIndex;
											nodeIndex = ((VAR) cell.M).Z;
											if (nodeIndex >= subgraphNodeCount) {
												weights[nodeIndex] = step * (++fixedCount);
											} else {
												weights[nodeIndex] = random.W();
											}
										}
										this.SortLayer(layers[layer], positions, weightComparer);
										if (NR != null) {
											this.SortLayer(layers[layer], positions, RA);
										}
									}
								} else {
									// Without a marker, grouped nodes of group g get random + 2(g
									// + 1) and ungrouped ones random * 2(XA[layer] + 1); with
									// grouping support the random value is mapped through the
									// node's factor and offset.
									if (NR != null) {
										for (int i = 0;i < weights.Length;i++) {
											int group;
											group = NR[i];
											if (group >= 0) {
												weights[i] = random.W() + (group + 1) * 2;
											} else {
												weights[i] = random.W() * (XA[layer] + 1) * 2f;
											}
										}
									} else if (groupingSupport != null) {
										for (int i = 0;i < weights.Length;i++) {
											weights[i] = random.W() * weightFactors[i] + weightOffsets[i];
										}
									} else {
										for (int i = 0;i < weights.Length;i++) {
											weights[i] = random.W();
										}
									}
									this.SortLayer(layers[layer], positions, weightComparer);
								}
							}
							// With grouping support, marked layers are re-sorted into group order
							// after the random weights.
							if (subgraphNodeCount != 0 && groupingSupport != null) {
								groupComparer = groupingSupport.G(layoutGraph, layers, positions);
								for (int layer = 0;layer < layers.Length;layer++) {
									if (subgraphNodes[layer] != null && subgraphNodes[layer].Length > 0) {
										this.SortLayer(layers[layer], positions, groupComparer);
									}
								}
							}
						}
						sequencingHelper.IR(layers, positions, true);
						int newCrossings;
						newCrossings = this.MinimizeCrossings(random);
						// Only strictly better results replace the saved positions.
						if (newCrossings < crossings) {
							this.CopyPositions(positions, bestPositions);
							crossings = newCrossings;
						}
					}
					// The layers end the rounds on the best saved order.
					this.RestorePositions(bestPositions);
				}
				// A final transposition over all layers, unless the helper orders layers itself.
				if (transpositionEnabled && !sequencingHelper.RL) {
					this.Transpose(positions);
				}
			} finally {
				// Runs even after an exception: group order is restored, grouping data released
				// with groupingSupport.D, and the scratch fields cleared.
				if (groupingSupport != null) {
					groupComparer = groupingSupport.G(layoutGraph, layers, positions);
					for (int layer = 0;layer < layers.Length;layer++) {
						this.SortLayer(layers[layer], positions, groupComparer);
					}
					groupingSupport.D(layoutGraph, data, false);
				} else if (RA != null) {
					for (int layer = 0;layer < layers.Length;layer++) {
						this.SortLayer(layers[layer], positions, RA);
					}
				}
				graph = null;
				positions = null;
				upperSameLayerEdges = null;
				lowerSameLayerEdges = null;
				openFromLower = null;
				openFromUpper = null;
				weights = null;
				edgeCells = null;
				medianValues = null;
				nodeBuffer = null;
				targetSides = null;
				sourceSides = null;
				weightComparer = null;
				targetOrders = null;
				sourceOrders = null;
				inEdgeComparer = null;
				outEdgeComparer = null;
				outEdgeSideComparer = null;
				inEdgeSideComparer = null;
				graphInEdgeComparer = null;
				graphOutEdgeComparer = null;
				RA = null;
				NR = null;
			}
			// Dummy nodes are removed after the try block; the layer lists written back never
			// contained them.
			for (int i = 0;i < dummyNodes.Count;i++) {
				layoutGraph.FR((VAR) dummyNodes.UA(i));
			}
			if (layers != null) {
				for (int layer = 0;layer < layerList.V();layer++) {
					layerList.W(layer).G(layers[layer]);
				}
				sequencingHelper.IR(layerList);
			}
			layers = null;
		}
		/// <summary>
		/// Builds NR from each node's data V.IR. A fixed node without a group inherits the group of
		/// the nearest preceding fixed grouped node in its layer, or -1; a marked node without a
		/// group keeps -1. Grouping is enabled only when some node is grouped and the largest index
		/// exceeds 0, so a lone group 0 is ignored.
		/// </summary>
		internal virtual bool R(zaldaNia.jalsaTro.Algorithms.Graph layoutGraph, FXR[] layerArray, ETR data) {
			int[] groups;
			groups = new int[layoutGraph.XA];
			for (int i = 0; i < groups.Length; i++) {
				groups[i] = -1;
			}
			int groupedCount, maxGroup;
			groupedCount = 0;
			maxGroup = -1;
			for (int layer = 0;layer < layerArray.Length;layer++) {
				FXR list;
				list = layerArray[layer];
				int lastGroup;
				lastGroup = -1;
				GRR cell;
				for (cell = list.WR;cell != null;cell = cell.U()) {
					VAR node;
					node = (VAR) cell.M;
					bool fixedNode;
					fixedNode = !this.IsSubgraphNode(node);
					VKR group;
					group = data.U(node).V;
					if (group == null) {
						if (fixedNode) {
							groups[node.Z] = lastGroup;
						}
						continue;
					}
					groupedCount++;
					int groupIndex;
					groupIndex = group.IR;
					groups[node.Z] = groupIndex;
					maxGroup = System.Math.Max(maxGroup, groupIndex);
					if (fixedNode) {
						lastGroup = groupIndex;
					}
				}
			}
			if (groupedCount > 0 && maxGroup > 0) {
				NR = groups;
				// Every layer gets the same bound, the largest group index.
				XA = new int[layerArray.Length];
				for (int i = 0;i < XA.Length;i++) {
					XA[i] = maxGroup;
				}
				if (sequencingHelper != null && sequencingHelper.RL) {
					sequencingHelper.NA(layerArray, groups, XA);
				}
				return true;
			}
			NR = null;
			XA = null;
			return false;
		}
		/// <summary>
		/// Builds a layer order by a depth-first walk in which each visited node is appended to its
		/// layer list, so layers end in visit order. cells and layerNumbers map node index to list
		/// cell and to layer + 1, where 0 means no layer. With random, the start node is drawn at
		/// random and AssignRandomWeights runs first. Positions are then reassigned from list
		/// order, by group when grouping applies.
		/// </summary>
		internal virtual void R(zaldaNia.jalsaTro.Algorithms.Graph layoutGraph, FXR[] layerArray, int[] order, FZL random) {
			VAR start;
			start = null;
			GRR[] cells;
			cells = new GRR[layoutGraph.XA];
			int[] layerNumbers;
			layerNumbers = new int[layoutGraph.XA];
			for (int layer = 0;layer < layerArray.Length;layer++) {
				FXR list;
				list = layerArray[layer];
				if (start == null) {
					// Without random, the walk starts at H of the first layer whose H is non-null.
					start = (VAR) list.H;
				}
				for (GRR cell = list.WR;cell != null;cell = cell.U()) {
					VAR node;
					node = (VAR) cell.M;
					cells[node.Z] = cell;
					layerNumbers[node.Z] = layer + 1;
				}
			}
			if (random != null) {
				int skip;
				// Example: skip 3 starts the walk at the fourth node yielded by layoutGraph.CA().
				skip = random.S(layoutGraph.XA);
				for (IRR nodes = layoutGraph.CA();nodes.Q;nodes.P()) {
					VAR node;
					node = nodes.IR;
					if (skip == 0) {
						start = node;
						break;
					}
					skip--;
				}
				this.AssignRandomWeights(layoutGraph, random);
				QTL.L(order, 0);
			}
			// Edge chains are sorted with the side comparers before the walk starts.
			layoutGraph.ZA((System.Collections.IComparer) new CMA.SMA(sourceSides), (System.Collections.IComparer) new CMA.SMA(targetSides));
			YN walker;
			walker = new GJA.LayerAppender(this, cells, layerNumbers, layerArray);
			walker.AR = false;
			walker.LR = true;
			walker.SR(layoutGraph, start);
			if (groupingSupport != null) {
				groupComparer = groupingSupport.G(layoutGraph, layerArray, order);
				for (int layer = 0;layer < layerArray.Length;layer++) {
					this.SortLayer(layerArray[layer], order, groupComparer);
				}
			} else if (RA != null) {
				for (int layer = 0;layer < layerArray.Length;layer++) {
					this.SortLayer(layerArray[layer], order, RA);
				}
			} else {
				for (int layer = 0;layer < layerArray.Length;layer++) {
					this.AssignPositions(layerArray[layer], order);
				}
			}
		}
		/// <summary>
		/// Alternates sweep directions, starting from a random one, tracking the best count and its
		/// positions. It stops at 0 crossings or after 2 worse or 6 equal sweeps in total, not in a
		/// row. If the last sweep was worse than the best, the best positions are restored; an
		/// abort returns int.MaxValue at once.
		/// </summary>
		private int MinimizeCrossings(FZL random) {
			bool improved;
			improved = false;
			int best;
			best = int.MaxValue;
			int current;
			current = int.MaxValue;
			if (abortHandler.Q()) {
				return best;
			}
			int[] bestPositions;
			bestPositions = new int[positions.Length];
			bool downward;
			downward = random.M();
			int equalRounds;
			equalRounds = 0;
			int worseRounds;
			worseRounds = 0;
			while (worseRounds < 2 && equalRounds < 6 && best > 0) {
				current = this.Sweep(downward);
				if (current < best) {
					best = current;
					improved = true;
					this.CopyPositions(positions, bestPositions);
				} else if (current == best) {
					equalRounds++;
				} else {
					worseRounds++;
				}
				downward = !downward;
			}
			if (improved && current > best) {
				this.RestorePositions(bestPositions);
			}
			return best;
		}
		/// <summary>
		/// Sorts the edge chains of every node in the list; a null comparer leaves that chain as it
		/// is.
		/// </summary>
		private void SortEdges(FXR list, System.Collections.IComparer inComparer, System.Collections.IComparer outComparer) {
			if (inComparer != null || outComparer != null) {
				GRR cell;
				for (cell = list.WR;cell != null;cell = cell.U()) {
					VAR node;
					node = (VAR) cell.M;
					if (inComparer != null) {
						node.XA(inComparer);
					}
					if (outComparer != null) {
						node.RA(outComparer);
					}
				}
			}
		}
		private void SortEdges(zaldaNia.jalsaTro.Algorithms.Graph layoutGraph, System.Collections.IComparer inComparer, System.Collections.IComparer outComparer) {
			if (inComparer != null || outComparer != null) {
				layoutGraph.ZA(inComparer, outComparer);
			}
		}
		/// <summary>
		/// One sweep, then optional transposition and a full crossing count. With a marker only
		/// layers from the first to the last marked layer are placed, against the layer above going
		/// down or the layer below going up. Example: 6 layers with marks in 0 to 4 go down over
		/// layers 1 to 4, or up from 4 to 0. sequencingHelper.TR receives the layer the sweep
		/// starts from.
		/// </summary>
		private int Sweep(bool downward) {
			if (subgraphNodeCount > 0) {
				if (downward) {
					sequencingHelper.TR(System.Math.Max(1, firstSubgraphLayer) - 1);
					for (int layer = System.Math.Max(1, firstSubgraphLayer); layer <= lastSubgraphLayer; layer++) {
						if (subgraphNodes[layer] != null) {
							this.PlaceSubgraphNodes(true, false, layer, layers[layer], layers[layer - 1], (FXR) null, weights, positions);
						}
					}
				} else {
					int start;
					start = System.Math.Min(layers.Length - 2, lastSubgraphLayer) + 1;
					sequencingHelper.TR(start);
					for (int layer = start - 1; layer >= firstSubgraphLayer; layer--) {
						if (subgraphNodes[layer] != null) {
							this.PlaceSubgraphNodes(false, true, layer, layers[layer], (FXR) null, layers[layer + 1], weights, positions);
						}
					}
				}
			} else {
				if (downward) {
					sequencingHelper.TR(0);
					for (int layer = 1; layer < layers.Length; layer++) {
						this.R(layers, layer, positions);
					}
				} else {
					sequencingHelper.TR(layers.Length - 1);
					for (int layer = layers.Length - 2; layer >= 0; layer--) {
						this.L(layers, layer, positions);
					}
				}
			}
			if (transpositionEnabled && !sequencingHelper.RL) {
				this.Transpose(positions);
			}
			return this.CountCrossings();
		}
		/// <summary>
		/// Places the marked nodes of one layer among its fixed nodes. Every node first gets an odd
		/// position (1, 3, 5, ...) and an even weight (0, 2, 4, ...), leaving even gaps where a
		/// marked node can be tried just left or right of a fixed node. Each marked node gets a
		/// preferred weight from its neighbors, then the fixed-node boundary with the fewest
		/// crossings sets its new weight.
		/// </summary>
		private void PlaceSubgraphNodes(bool fromAbove, bool fromBelow, int layerIndex, FXR layer, FXR upperLayer, FXR lowerLayer, float[] nodeWeights, int[] nodePositions) {
			int count;
			count = layer.Count;
			int scale;
			scale = count * 2;
			float maxWeight;
			maxWeight = 1f;
			int slot;
			slot = 0;
			for (GRR cell = layer.WR;cell != null;cell = cell.U(), slot += 2) {
				VAR node;
				node = (VAR) cell.M;
				nodePositions[node.Z] = slot + 1;
				nodeWeights[node.Z] = slot;
				if (maxWeight < nodeWeights[node.Z]) {
					maxWeight = nodeWeights[node.Z];
				}
			}
			// Chains facing the compared layer are sorted so the pairwise counters can merge them.
			if (fromBelow) {
				this.SortEdges(layer, (System.Collections.IComparer) null, outEdgeSideComparer);
			}
			if (fromAbove) {
				this.SortEdges(layer, inEdgeSideComparer, (System.Collections.IComparer) null);
			}
			VAR[] movableNodes;
			VAR[] fixedNodes;
			movableNodes = subgraphNodes[layerIndex];
			fixedNodes = otherNodes[layerIndex];
			int upperCount;
			upperCount = fromAbove ? upperLayer.Count : 0;
			int lowerCount;
			lowerCount = fromBelow ? lowerLayer.Count : 0;
			for (int i = 0; i < movableNodes.Length; i++) {
				VAR node;
				node = movableNodes[i];
				int nodeIndex;
				nodeIndex = node.Z;
				int edgeCount;
				edgeCount = 0;
				float sum;
				sum = 0f;
				// Edge positions are averaged per side over the neighbor layer's size and rescaled
				// by scale / edgeCount; positions[nodeIndex] / 200 adds a small tie-break from the
				// current slot.
				if (fromAbove) {
					for (OXR edge = node.KR; edge != null; edge = edge.LR) {
						sum += this.GetEdgePosition(true, edge, count, scale, positions);
						edgeCount++;
					}
					sum /= upperCount;
				}
				if (fromBelow) {
					float lowerSum;
					lowerSum = 0f;
					for (OXR edge = node.OR; edge != null; edge = edge.AR) {
						lowerSum += this.GetEdgePosition(false, edge, count, scale, positions);
						edgeCount++;
					}
					sum += lowerSum / lowerCount;
				}
				float weight;
				if (edgeCount != 0) {
					sum = sum * scale / edgeCount;
					weight = sum + positions[nodeIndex] / 200f;
				} else {
					weight = positions[nodeIndex];
				}
				// crossingSum is the change in crossings, relative to placing the node before
				// every fixed node, as it is moved past each fixed node in turn; bestSlot -1
				// stands for that leftmost placement.
				int crossingSum;
				crossingSum = 0;
				int bestCrossings;
				bestCrossings = crossingSum;
				int bestSlot;
				bestSlot = -1;
				if (fixedNodes == null || fixedNodes.Length <= 0) {
					nodeWeights[nodeIndex] = weight;
				} else {
					for (int j = 0; j < fixedNodes.Length; j++) {
						VAR other;
						other = fixedNodes[j];
						// Group rules: a fixed node that must come first moves bestSlot past it
						// and resets the best to the current sum; one that must come later ends
						// the search.
						if (groupingSupport != null) {
							if (groupingSupport.O(node.D, other, node)) {
								bestCrossings = crossingSum;
								bestSlot = positions[other.Z] + 1;
								continue;
							}
							if (groupingSupport.O(node.D, node, other)) {
								break;
							}
						} else if (NR != null && NR[nodeIndex] >= 0 && NR[other.Z] >= 0) {
							if (NR[nodeIndex] > NR[other.Z]) {
								bestCrossings = crossingSum;
								bestSlot = positions[other.Z] + 1;
								continue;
							}
							if (NR[nodeIndex] < NR[other.Z]) {
								break;
							}
						}
						int candidate;
						candidate = positions[other.Z] - 1;
						int delta;
						delta = 0;
						// The node is set to the even slot left of other, then to the one right of
						// it, resorting its chain each time; delta is crossings with node right of
						// other minus crossings with node left.
						if (fromAbove) {
							nodePositions[nodeIndex] = candidate;
							this.ReorderEdges(node, inEdgeSideComparer, (System.Collections.IComparer) null, true);
							delta -= this.CountInCrossings(node, other, positions);
							nodePositions[nodeIndex] += 2;
							this.ReorderEdges(node, inEdgeSideComparer, (System.Collections.IComparer) null, true);
							delta += this.CountInCrossings(other, node, positions);
						}
						if (fromBelow) {
							nodePositions[nodeIndex] = candidate;
							this.ReorderEdges(node, (System.Collections.IComparer) null, outEdgeSideComparer, true);
							delta -= this.CountOutCrossings(node, other, positions);
							nodePositions[nodeIndex] += 2;
							this.ReorderEdges(node, (System.Collections.IComparer) null, outEdgeSideComparer, true);
							delta += this.CountOutCrossings(other, node, positions);
						}
						crossingSum += delta;
						// Ties prefer the candidate nearer the preferred weight.
						if (crossingSum < bestCrossings) {
							bestSlot = candidate;
							bestCrossings = crossingSum;
						} else if (crossingSum == bestCrossings && System.Math.Abs(candidate - weight) < System.Math.Abs(bestSlot - weight)) {
							bestSlot = candidate;
						}
					}
					// Fixed nodes keep a weight equal to their slot, so bestSlot plus the fraction
					// weight / scale sorts the node next to the fixed node whose slot equals
					// bestSlot.
					nodeWeights[nodeIndex] = bestSlot + weight / scale;
				}
				if (maxWeight < nodeWeights[nodeIndex]) {
					maxWeight = nodeWeights[nodeIndex];
				}
			}
			// Weights are rescaled as weight / maxWeight * factor + offset with grouping support,
			// or shifted by (group + 1) * 3 * count for NR groups, with ungrouped weights scaled
			// by (XA + 1) times that spacing over scale + 1.
			if (groupingSupport != null) {
				for (GRR cell = layer.WR; cell != null; cell = cell.U()) {
					int nodeIndex;
					nodeIndex = ((VAR) cell.M).Z;
					nodeWeights[nodeIndex] = nodeWeights[nodeIndex] / maxWeight * weightFactors[nodeIndex] + weightOffsets[nodeIndex];
				}
			} else if (NR != null) {
				float groupSpacing;
				groupSpacing = layer.Count * 3;
				for (GRR cell = layer.WR; cell != null; cell = cell.U()) {
					int nodeIndex;
					nodeIndex = ((VAR) cell.M).Z;
					int group;
					group = NR[nodeIndex];
					if (group < 0) {
						nodeWeights[nodeIndex] = nodeWeights[nodeIndex] / (scale + 1) * (XA[layerIndex] + 1) * groupSpacing;
					} else {
						nodeWeights[nodeIndex] = nodeWeights[nodeIndex] + (group + 1) * groupSpacing;
					}
				}
			}
			// When the helper orders layers, fixed-node weights are made strictly increasing in
			// their stored order before KR receives them, and the method returns without sorting.
			if (sequencingHelper.RL) {
				GJA.MakeStrictlyIncreasing(fixedNodes, nodeWeights);
				sequencingHelper.KR(layer, layerIndex, nodeWeights, positions, true);
				return;
			}
			// Otherwise the layer is sorted by weight, which also makes positions dense again, and
			// transposed in the swept direction only.
			this.SortLayer(layer, positions, weightComparer);
			if (!transpositionEnabled) {
				return;
			}
			if (fromAbove) {
				this.TransposeLayer(layerIndex, layer, true, false, positions);
			}
			if (fromBelow) {
				this.TransposeLayer(layerIndex, layer, false, true, positions);
			}
		}
		/// <summary>
		/// Walks nodes in array order and raises any weight not above the previous one to previous
		/// + MinimalGap. Example: 0, 0, 1.5 becomes 0, 0.0001, 1.5; the start value -1 lifts a
		/// first weight of -1 or less to -0.9999.
		/// </summary>
		private static void MakeStrictlyIncreasing(VAR[] nodes, float[] values) {
			if (nodes != null) {
				float last;
				last = -1.0f;
				for (int i = 0;i < nodes.Length;i++) {
					int index;
					index = nodes[i].Z;
					if (values[index] <= last) {
						values[index] = last + MinimalGap;
					}
					last = values[index];
				}
			}
		}
		/// <summary>
		/// Downward layer pass: weights each node of layerIndex from the layer above by barycenter
		/// or median and adds order / (upperCount * 200), e.g. 0.003 for position 3 with 5 nodes
		/// above, so equal weights keep the previous order. It sorts, then transposes with incoming
		/// edges only and re-sorts the upper layer's chains with outEdgeComparer.
		/// </summary>
		internal virtual void R(FXR[] layerArray, int layerIndex, int[] order) {
			FXR upper, current;
			upper = layerArray[layerIndex - 1];
			current = layerArray[layerIndex];
			int upperCount;
			upperCount = upper.Count;
			int currentCount;
			currentCount = current.Count;
			float maxWeight;
			maxWeight = 1;
			GRR cell;
			for (cell = current.WR;cell != null;cell = cell.U()) {
				VAR node;
				node = (VAR) cell.M;
				int nodeIndex;
				nodeIndex = node.Z;
				switch (weightHeuristic) {
				case aje:
					weights[nodeIndex] = this.GetBarycenter(node, currentCount, false, upperCount, order);
					break;
				case ajf:
					weights[nodeIndex] = this.GetMedian(node, currentCount, false, upperCount, order);
					break;
				}
				weights[nodeIndex] += (float) order[nodeIndex] / (float) (upperCount * 200);
				// Group shift: group g adds (g + 1) * 2 * (upperCount + 1); ungrouped weights are
				// multiplied by 2 * (XA[layer] + 1).
				if (NR != null) {
					int group;
					group = NR[nodeIndex];
					if (group >= 0) {
						weights[nodeIndex] += (group + 1) * ((upperCount + 1) * 2);
					} else {
						weights[nodeIndex] = 2f * weights[nodeIndex] * (XA[layerIndex] + 1);
					}
				}
				if (maxWeight < weights[nodeIndex]) {
					maxWeight = weights[nodeIndex];
				}
			}
			// With grouping support, weights are divided by the layer maximum, which is at least
			// 1, then mapped through the node's factor and offset.
			if (groupingSupport != null) {
				for (GRR groupCell = current.WR;groupCell != null;groupCell = groupCell.U()) {
					int nodeIndex;
					nodeIndex = ((VAR) groupCell.M).Z;
					weights[nodeIndex] = weights[nodeIndex] / maxWeight * weightFactors[nodeIndex] + weightOffsets[nodeIndex];
				}
			}
			if (sequencingHelper.RL) {
				sequencingHelper.KR(current, layerIndex, weights, order, true);
			} else {
				this.SortLayer(current, order, weightComparer);
			}
			if (transpositionEnabled && !sequencingHelper.RL) {
				this.SortEdges(current, inEdgeSideComparer, (System.Collections.IComparer)null);
				this.TransposeLayer(layerIndex, current, true, false, order);
				this.SortEdges(upper, (System.Collections.IComparer)null, outEdgeComparer);
			}
		}
		/// <summary>
		/// Upward mirror of R: weights come from the layer below through the OR chains, and
		/// afterwards the lower layer's chains are re-sorted with inEdgeComparer.
		/// </summary>
		internal virtual void L(FXR[] layerArray, int layerIndex, int[] order) {
			FXR lower, current;
			lower = layerArray[layerIndex + 1];
			current = layerArray[layerIndex];
			int lowerCount;
			lowerCount = lower.Count;
			int currentCount;
			currentCount = current.Count;
			float maxWeight;
			maxWeight = 1;
			GRR cell;
			for (cell = current.WR;cell != null;cell = cell.U()) {
				VAR node;
				node = (VAR) cell.M;
				int nodeIndex;
				nodeIndex = node.Z;
				switch (weightHeuristic) {
				case aje:
					weights[nodeIndex] = this.GetBarycenter(node, currentCount, true, lowerCount, order);
					break;
				case ajf:
					weights[nodeIndex] = this.GetMedian(node, currentCount, true, lowerCount, order);
					break;
				}
				weights[nodeIndex] += (float) order[nodeIndex] / (float) (lowerCount * 200);
				if (NR != null) {
					int group;
					group = NR[nodeIndex];
					if (group >= 0) {
						weights[nodeIndex] += (group + 1) * ((lowerCount + 1) * 2);
					} else {
						weights[nodeIndex] = 2f * weights[nodeIndex] * (XA[layerIndex] + 1);
					}
				}
				if (maxWeight < weights[nodeIndex]) {
					maxWeight = weights[nodeIndex];
				}
			}
			if (groupingSupport != null) {
				for (GRR groupCell = current.WR;groupCell != null;groupCell = groupCell.U()) {
					int nodeIndex;
					nodeIndex = ((VAR) groupCell.M).Z;
					weights[nodeIndex] = weights[nodeIndex] / maxWeight * weightFactors[nodeIndex] + weightOffsets[nodeIndex];
				}
			}
			if (sequencingHelper.RL) {
				sequencingHelper.KR(current, layerIndex, weights, order, false);
			} else {
				this.SortLayer(current, order, weightComparer);
			}
			if (transpositionEnabled && !sequencingHelper.RL) {
				this.SortEdges(current, (System.Collections.IComparer)null, outEdgeComparer);
				this.TransposeLayer(layerIndex, current, false, true, order);
				this.SortEdges(lower, inEdgeComparer, (System.Collections.IComparer)null);
			}
		}
		/// <summary>
		/// Position of an edge's far end as seen from the layer being ordered. A real endpoint
		/// gives its order, shifted by -0.3 or +0.3 for side ajd or ajf and by 0.01 per rank; order
		/// 4, side ajf, rank 2 gives 4.32. A dummy endpoint maps the same-layer neighbor's order as
		/// (scale - 1) * order / (layerSize - 1), e.g. 2 of 5 with scale 9 gives 4, with side
		/// shifts reversed and ranks subtracted.
		/// </summary>
		private float GetEdgePosition(bool incoming, OXR edge, int layerSize, int scale, int[] order) {
			float position;
			if (incoming) {
				int source;
				source = edge.Q.Z;
				if (layerIndices[source] >= 0) {
					position = order[source];
					if (targetSides != null) {
						int edgeIndex;
						edgeIndex = edge.Z;
						switch (targetSides[edgeIndex]) {
						case ajd:
							position -= 0.3f;
							break;
						case ajf:
							position += 0.3f;
							break;
						}
						position += targetOrders[edgeIndex] * 0.01f;
					}
				} else {
					OXR sameLayerEdge;
					sameLayerEdge = edge.AR == null ? edge.SR : edge.AR;
					position = (float) ((scale - 1) * order[sameLayerEdge.P.Z]) / (float) (layerSize - 1);
					if (sourceSides != null) {
						int edgeIndex;
						edgeIndex = sameLayerEdge.Z;
						switch (sourceSides[edgeIndex]) {
						case ajf:
							position -= 0.3f;
							break;
						case ajd:
							position += 0.3f;
							break;
						}
						position -= sourceOrders[edgeIndex] * 0.01f;
					}
				}
			} else {
				int target;
				target = edge.P.Z;
				if (layerIndices[target] >= 0) {
					position = order[target];
					if (sourceSides != null) {
						int edgeIndex;
						edgeIndex = edge.Z;
						switch (sourceSides[edgeIndex]) {
						case ajf:
							position += 0.3f;
							break;
						case ajd:
							position -= 0.3f;
							break;
						}
						position += sourceOrders[edgeIndex] * 0.01f;
					}
				} else {
					OXR sameLayerEdge;
					sameLayerEdge = edge.LR == null ? edge.UR : edge.LR;
					position = (float) ((scale - 1) * order[sameLayerEdge.Q.Z]) / (float) (layerSize - 1);
					if (targetSides != null) {
						int edgeIndex;
						edgeIndex = sameLayerEdge.Z;
						switch (targetSides[edgeIndex]) {
						case ajd:
							position += 0.3f;
							break;
						case ajf:
							position -= 0.3f;
							break;
						}
						position -= targetOrders[edgeIndex] * 0.01f;
					}
				}
			}
			return position;
		}
		/// <summary>
		/// Median of the edge positions along one chain. No edges: position 0 gives -1, the last
		/// position gives scale, others are scaled like dummy endpoints, and a one-node layer
		/// returns -1 before any division. Two values give their mean; a larger even count weights
		/// the two middle values by the spread of the opposite half, e.g. entries 1, 2, 6, 10 give
		/// (2*4 + 6*1) / 5 = 2.8.
		/// </summary>
		private float GetMedian(VAR node, int layerSize, bool outgoing, int scale, int[] order) {
			int count;
			count = 0;
			if (outgoing) {
				for (OXR edge = node.OR;edge != null;edge = edge.AR) {
					medianValues[count] = this.GetEdgePosition(false, edge, layerSize, scale, order);
					count++;
				}
			} else {
				for (OXR edge = node.KR;edge != null;edge = edge.LR) {
					medianValues[count] = this.GetEdgePosition(true, edge, layerSize, scale, order);
					count++;
				}
			}
			if (count == 0) {
				int position;
				position = order[node.Z];
				if (position == 0) {
					return - 1;
				}
				if (position >= layerSize - 1) {
					return scale;
				}
				return (float) ((scale - 1) * position) / (float) (layerSize - 1);
			}
			QTL.R(medianValues, 0, count);
			int middle;
			middle = count >> 1;
			if (count % 2 == 0) {
				if (count == 2) {
					return (medianValues[0] + medianValues[1]) * 0.5f;
				}
				{
					float left, right;
					left = medianValues[middle - 1] - medianValues[0];
					right = medianValues[count - 1] - medianValues[middle];
					if (left == 0 && right == 0) {
						return (medianValues[middle - 1] + medianValues[middle]) * 0.5f;
					}
					return (medianValues[middle - 1] * right + medianValues[middle] * left) / (left + right);
				}
			} else {
				return medianValues[middle];
			}
		}
		/// <summary>
		/// Mean of the edge positions along one chain, divided by the TR or JR count; a count of 0
		/// is placed as in GetMedian.
		/// </summary>
		private float GetBarycenter(VAR node, int layerSize, bool outgoing, int scale, int[] order) {
			float sum;
			sum = 0;
			int degree;
			if (outgoing) {
				degree = node.TR;
			} else {
				degree = node.JR;
			}
			if (degree == 0) {
				int position;
				position = order[node.Z];
				if (position == 0) {
					return - 1;
				}
				if (position >= layerSize - 1) {
					return scale;
				}
				return (float) ((scale - 1) * position) / (float) (layerSize - 1);
			}
			if (outgoing) {
				for (OXR edge = node.OR;edge != null;edge = edge.AR) {
					sum += this.GetEdgePosition(false, edge, layerSize, scale, order);
				}
			} else {
				for (OXR edge = node.KR;edge != null;edge = edge.LR) {
					sum += this.GetEdgePosition(true, edge, layerSize, scale, order);
				}
			}
			sum = sum / degree;
			return sum;
		}
		/// <summary>
		/// Numbers the list 0, 1, 2, ... in list order.
		/// </summary>
		private void AssignPositions(FXR list, int[] order) {
			int index;
			index = 0;
			for (GRR cell = list.WR;cell != null;cell = cell.U()) {
				order[((VAR) cell.M).Z] = index++;
			}
		}
		private void CopyPositions(int[] source, int[] target) {
			System.Array.Copy((System.Array) source, 0, (System.Array) target, 0, source.Length);
		}
		/// <summary>
		/// Copies saved positions back and rebuilds each layer list from them; ApplyPositions needs
		/// each layer's positions to be 0 to count-1 without gaps or duplicates, or nodeBuffer
		/// slots would be stale or overwritten.
		/// </summary>
		private void RestorePositions(int[] saved) {
			this.CopyPositions(saved, positions);
			for (int layer = 0;layer < layers.Length;layer++) {
				this.ApplyPositions(layers[layer], positions);
			}
		}
		private void ApplyPositions(FXR list, int[] order) {
			int index;
			GRR cell;
			cell = list.WR;
			for (;cell != null;cell = cell.U()) {
				VAR node;
				node = (VAR) cell.M;
				nodeBuffer[order[node.Z]] = node;
			}
			index = 0;
			for (GRR target = list.WR;target != null;target = target.U(), index++) {
				target.M = nodeBuffer[index];
			}
		}
		/// <summary>
		/// Sorts a layer through nodeBuffer with the comparer, writes nodes back into the same
		/// cells and renumbers positions 0 to count-1, so positions are dense after every call.
		/// </summary>
		private void SortLayer(FXR list, int[] order, System.Collections.IComparer comparer) {
			int index;
			index = 0;
			for (GRR cell = list.WR;cell != null;cell = cell.U(), index++) {
				nodeBuffer[index] = (VAR) cell.M;
			}
			MWR.T(nodeBuffer, 0, list.Count, comparer);
			index = 0;
			for (GRR cell = list.WR;cell != null;cell = cell.U(), index++) {
				VAR node;
				node = nodeBuffer[index];
				cell.M = node;
				order[node.Z] = index;
			}
		}
		/// <summary>
		/// Ranks edges by the current weight of their Q endpoint; paired with TargetWeightComparer
		/// in AssignRandomWeights.
		/// </summary>
		private sealed class SourceWeightComparer : System.Collections.IComparer {
			private readonly GJA sequencer;
			public SourceWeightComparer(GJA sequencer) {
				this.sequencer = sequencer;
			}
			public int Compare(object a, object b) {
				return MWR.J(DOL.R(sequencer.weights[((OXR) a).Q.Z]), DOL.R(sequencer.weights[((OXR) b).Q.Z]));
			}
		}
		/// <summary>
		/// Same ranking by the weight of the P endpoint.
		/// </summary>
		private sealed class TargetWeightComparer : System.Collections.IComparer {
			private readonly GJA sequencer;
			public TargetWeightComparer(GJA sequencer) {
				this.sequencer = sequencer;
			}
			public int Compare(object a, object b) {
				return MWR.J(DOL.R(sequencer.weights[((OXR) a).P.Z]), DOL.R(sequencer.weights[((OXR) b).P.Z]));
			}
		}
		/// <summary>
		/// Walker for the initial ordering; shares the cells and layerNumbers arrays built by the
		/// caller.
		/// </summary>
		private sealed class LayerAppender : YN {
			private readonly GRR[] cells;
			private readonly int[] layerNumbers;
			private readonly FXR[] layers;
			private readonly GJA sequencer;
			public LayerAppender(GJA sequencer, GRR[] cells, int[] layerNumbers, FXR[] layers) {
				this.sequencer = sequencer;
				this.cells = cells;
				this.layerNumbers = layerNumbers;
				this.layers = layers;
			}
			/// <summary>
			/// On each visit the node's cell is removed and appended to its layer, so the final
			/// order is visit order. Nodes with layer number 0 are ignored, and with a marker fixed
			/// nodes are not moved.
			/// </summary>
			protected override void XR(VAR node, int depth) {
				GRR cell;
				cell = cells[node.Z];
				int layer;
				layer = layerNumbers[node.Z] - 1;
				if (layer >= 0) {
					FXR list;
					list = layers[layer];
					if (sequencer.subgraphNodeCount <= 0 || sequencer.IsSubgraphNode(node)) {
						list.DR(cell);
						list.T(cell);
					}
				}
			}
		}
		/// <summary>
		/// Compares nodes by the float R[node.Z]; the array is held by reference, so comparisons
		/// see its current values.
		/// </summary>
		internal sealed class OJA : System.Collections.IComparer {
			internal readonly float[] R;
			internal OJA(float[] R) {
				this.R = R;
			}
			public int Compare(object o1, object o2) {
				return MWR.J(R[((VAR) o1).Z], R[((VAR) o2).Z]);
			}
		}
		/// <summary>
		/// Edge comparer. The constructor stores arguments under other names: field W gets
		/// parameter R, R gets L, L gets U, U gets W, S keeps S. Compare uses in turn: field L
		/// sides, field U ranks (positive before non-positive, then ascending), field W at the Q
		/// endpoint, field R sides, then field S ranks the same way.
		/// </summary>
		internal class CJA : System.Collections.IComparer {
			internal readonly sbyte[] R;
			internal readonly sbyte[] L;
			internal readonly int[] S;
			internal readonly int[] U;
			internal readonly int[] W;
			internal CJA(int[] R, sbyte[] L, int[] S, sbyte[] U, int[] W) {
				this.W = R;
				this.R = L;
				this.L = U;
				this.S = S;
				this.U = W;
			}
			public virtual int Compare(object o1, object o2) {
				OXR first, second;
				first = (OXR) o1;
				second = (OXR) o2;
				int firstIndex, secondIndex;
				firstIndex = first.Z;
				secondIndex = second.Z;
				int result;
				result = MWR.J(L[firstIndex], L[secondIndex]);
				if (result != 0) {
					return result;
				}
				int firstOrder, secondOrder;
				firstOrder = U[firstIndex];
				secondOrder = U[secondIndex];
				if (firstOrder > 0) {
					if (secondOrder <= 0) {
						return - 1;
					}
					return MWR.J(firstOrder, secondOrder);
				}
				if (secondOrder > 0) {
					return 1;
				}
				result = MWR.J(W[first.Q.Z], W[second.Q.Z]);
				if (result != 0) {
					return result;
				}
				result = MWR.J((int) R[firstIndex], (int) R[secondIndex]);
				if (result != 0) {
					return result;
				}
				int firstRank, secondRank;
				firstRank = S[firstIndex];
				secondRank = S[secondIndex];
				if (firstRank > 0) {
					if (secondRank <= 0) {
						return - 1;
					}
					return MWR.J(firstRank, secondRank);
				}
				if (secondRank > 0) {
					return 1;
				}
				return 0;
			}
		}
		/// <summary>
		/// Same key chain with fields in another order: R sides, S ranks, W at the P endpoint, L
		/// sides, then U ranks.
		/// </summary>
		internal sealed class KJA : System.Collections.IComparer {
			internal readonly sbyte[] R;
			internal readonly sbyte[] L;
			internal readonly int[] S;
			internal readonly int[] U;
			internal readonly int[] W;
			internal KJA(int[] R, sbyte[] L, int[] S, sbyte[] U, int[] W) {
				this.W = R;
				this.R = L;
				this.L = U;
				this.S = S;
				this.U = W;
			}
			public int Compare(object o1, object o2) {
				OXR first, second;
				first = (OXR) o1;
				second = (OXR) o2;
				int firstIndex, secondIndex;
				firstIndex = first.Z;
				secondIndex = second.Z;
				int result;
				result = MWR.J(R[firstIndex], R[secondIndex]);
				if (result != 0) {
					return result;
				}
				int firstOrder, secondOrder;
				firstOrder = S[firstIndex];
				secondOrder = S[secondIndex];
				if (firstOrder > 0) {
					if (secondOrder <= 0) {
						return - 1;
					}
					return MWR.J(firstOrder, secondOrder);
				}
				if (secondOrder > 0) {
					return 1;
				}
				result = MWR.J(W[first.P.Z], W[second.P.Z]);
				if (result != 0) {
					return result;
				}
				result = MWR.J((int) L[firstIndex], (int) L[secondIndex]);
				if (result != 0) {
					return result;
				}
				int firstRank, secondRank;
				firstRank = U[firstIndex];
				secondRank = U[secondIndex];
				if (firstRank > 0) {
					if (secondRank <= 0) {
						return - 1;
					}
					return MWR.J(firstRank, secondRank);
				}
				if (secondRank > 0) {
					return 1;
				}
				return 0;
			}
		}
	}
}
