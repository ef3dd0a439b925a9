/*
 * Writes a spacing value for each node that has a following neighbour in its layer; the last node
 * of each layer gets none. The simple overload picks layerSplit, layerSplitSpecial or zero by
 * comparing the two nodes' CN values with 1. The overload that takes dummies runs it first. It
 * then only lowers those values, for pairs of small nodes whose single edges meet the same node,
 * following dummy chains to their real ends.
 */
using System;

namespace A {
	/// <summary>
	/// Assigns spacing values to neighboring nodes within the layers.
	/// </summary>
	internal class NodeSpacingCalculator {
		internal double layerSplit;
		internal double layerSplitSpecial;

		public NodeSpacingCalculator() {
		}

		public virtual double LayerSplit {
			set {
				layerSplit = value;
			}
		}

		public virtual double LayerSplitSpecial {
			set {
				layerSplitSpecial = value;
			}
		}

		public virtual void AssignSpacing(FZE graph, VSE[] layers, IEE spacing) {
			for (int i = 0; i < layers.Length; i++) {
				REE it = layers[i].OS();
				if (!it.O) {
					continue;
				}
				KSE node = it.RE;
				double weight = graph.CN(node);
				it.G();
				while (it.O) {
					KSE next = it.RE;
					double nextWeight = graph.CN(next);
					// Example: CN values 2 and 3 give layerSplit, 0.5 and 0.5 give
					// layerSplitSpecial, and 0.5 then 2 gives 0 when the first node's KE is 0.
					if (nextWeight > 1d && weight > 1d) {
						spacing.O(node, layerSplit);
					} else if (nextWeight < 1d && weight < 1d) {
						spacing.O(node, layerSplitSpecial);
					} else if (weight < 1d && node.KE == 0) {
						spacing.O(node, 0d);
					} else if (nextWeight < 1d && next.KE == 0) {
						spacing.O(node, 0d);
					} else {
						spacing.O(node, layerSplitSpecial);
					}
					node = next;
					weight = nextWeight;
					it.G();
				}
			}
		}

		public virtual void AssignSpacing(FZE graph, VSE[] layers, OBE dummies, IEE spacing) {
			AssignSpacing(graph, layers, spacing);

			ABE[] outChain = new ABE[graph.ES];
			ABE[] inChain = new ABE[graph.ES];
			for (REE nodes = graph.IS(); nodes.O; nodes.G()) {
				KSE node = nodes.RE;
				if (dummies.Q(node) != null) {
					continue;
				}
				for (ABE edge = node.IE; edge != null; edge = edge.CE) {
					ABE chainEdge = edge;
					KSE source = chainEdge.O;
					while (dummies.Q(source) != null) {
						// Every edge on the dummy run behind a real node maps, by its U, to that
						// node's own edge, so a dummy can later jump to the real end of its chain.
						inChain[chainEdge.U] = edge;
						chainEdge = source.IE;
						source = chainEdge.O;
					}
				}
				for (ABE edge = node.AE; edge != null; edge = edge.SE) {
					ABE chainEdge = edge;
					KSE target = chainEdge.G;
					while (dummies.Q(target) != null) {
						outChain[chainEdge.U] = edge;
						chainEdge = target.AE;
						target = chainEdge.G;
					}
				}
			}

			for (int i = 0; i < layers.Length; i++) {
				REE it = layers[i].OS();
				if (!it.O) {
					continue;
				}
				KSE node = it.RE;
				double size = graph.SN(node);
				it.G();
				while (it.O) {
					KSE next = it.RE;
					double nextSize = graph.SN(next);
					if (nextSize <= 1d && size <= 1d) {
						bool adjusted = false;
						if (next.FE == 1 && node.FE == 1) {
							ABE edge = node.IE;
							ABE nextEdge = next.IE;
							if (dummies.Q(next) != null && dummies.Q(node) != null) {
								// Edges are swapped for their chain's first edge only when both
								// nodes are dummies, so the shared-source test then compares real
								// sources.
								edge = outChain[edge.U];
								nextEdge = outChain[nextEdge.U];
							}
							if (edge.O == nextEdge.O) {
								// Example: S values 10 and 4 with sizes 1 and 1 give 6 - 1 = 5,
								// which is stored only if the current spacing is larger.
								double distance = Math.Abs(graph.DN(edge).S - graph.DN(nextEdge).S) - 0.5 * (nextSize + size);
								if (spacing.D(node) > distance) {
									spacing.O(node, distance);
								}
								adjusted = true;
							}
						}
						if (next.VE == 1 && node.VE == 1) {
							ABE edge = node.AE;
							ABE nextEdge = next.AE;
							if (dummies.Q(next) != null && dummies.Q(node) != null) {
								edge = inChain[edge.U];
								nextEdge = inChain[nextEdge.U];
							}
							if (edge.G == nextEdge.G) {
								double distance = Math.Abs(graph.JN(edge).S - graph.JN(nextEdge).S) - 0.5 * (nextSize + size);
								double current = spacing.D(node);
								if (adjusted) {
									// Taking the maximum with the current value means that once
									// the source test has adjusted spacing, this target test
									// leaves it unchanged.
									distance = Math.Max(distance, current);
								}
								if (distance < current) {
									spacing.O(node, distance);
								}
							}
						}
					}
					node = next;
					size = nextSize;
					it.G();
				}
			}
		}
	}
}
