using System;
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Algorithms.Util;


namespace A {

	/// <summary>
	/// Horizontal placement in two phases: chains of pass-through nodes are placed as rigid
	/// vertical columns, then the remaining nodes are pulled toward the median of their neighbours.
	/// </summary>
	public class ZLE : XCE {
		public ZLE() : base() { }

		protected override void LI(VSE[] layers, OBE layerIds) {
			AI(JE, layers);

			Graph chainGraph = new Graph();
			IEE chainMap = chainGraph.XS();
			YD(JE, layers, chainGraph, chainMap);

			// Chains are processed in topological order of the chain graph, so every chain to the
			// left of a node in any layer is placed first.
			VSE order = ISE.S(chainGraph);
			double[] nextX = new double[layers.Length];
			REE chainIt = order.OS();
			while (chainIt.O) {
				KSE chainNode = (KSE)chainIt.RE;
				VSE chain = (VSE)chainMap.Q(chainNode);
				double x = 0;
				REE nodeIt = chain.OS();
				while (nodeIt.O) {
					KSE node = (KSE)nodeIt.RE;
					// A chain gets the largest x its layers allow, so all its nodes share one
					// center x and the run stays straight.
					x = Math.Max(x, nextX[layerIds.J(node)]
						+ JE.SN(node) / 2.0);
					nodeIt.G();
				}
				nodeIt = chain.OS();
				while (nodeIt.O) {
					KSE node = (KSE)nodeIt.RE;
					JE.LN(node, x, JE.OC(node));
					// nextX holds, per layer, the left edge still free for the next node, here the
					// right edge plus ES spacing. Example: x=50, width 20, ES 10 gives 70.
					nextX[layerIds.J(node)] = x + JE.SN(node) / 2.0 + ES;
					nodeIt.G();
				}
				chainIt.G();
			}

			OD(layers);
		}

		/// <summary>
		/// Builds a graph with one node for each maximal chain of nodes
		/// that have exactly one incoming and one outgoing edge and one node
		/// for each other node.
		/// <para>
		/// Consecutive nodes of a layer are connected by an edge between their
		/// counterparts. A chain whose nodes appear out of order in a layer
		/// is split there.
		/// </para>
		/// <param name="graph"> the layered graph </param>
		/// <param name="layers"> the layers of the graph </param>
		/// <param name="chainGraph"> receives the chain nodes and their order edges </param>
		/// <param name="chainMap"> maps each node in chainGraph to the list of nodes it stands for </param>
		/// </summary>
		virtual internal void YD(Graph graph, VSE[] layers, Graph chainGraph, IEE chainMap) {
			IEE nodeToChain = graph.XS(); // maps nodes in graph to nodes in chainGraph
			REE nodeIt = graph.IS();
			while (nodeIt.O) {
				KSE node = nodeIt.RE;
				if (!sourceOrTargetOfInterSeq(node)) {
					KSE single = chainGraph.IE();
					VSE members = new VSE();
					members.M(node);
					chainMap.H(single, members);
					nodeToChain.H(node, single);
				} else if (nodeToChain.Q(node) == null) {
					// collect the whole chain the node belongs to
					VSE members = new VSE();
					members.M(node);
					KSE chainNode = chainGraph.IE();
					nodeToChain.H(node, chainNode);

					// Walks upward and downward while nodes pass through, so each node joins
					// exactly one chain and is never visited again by the outer loop.
					KSE pred = node.IE.O;
					while (sourceOrTargetOfInterSeq(pred)) {
						nodeToChain.H(pred, chainNode);
						members.V(pred);
						pred = pred.IE.O;
					}

					KSE succ = node.AE.G;
					while (sourceOrTargetOfInterSeq(succ)) {
						nodeToChain.H(succ, chainNode);
						members.I(succ);
						succ = succ.AE.G;
					}
					chainMap.H(chainNode, members);
				}
				nodeIt.G();
			}

			// connect the chains along the order of each layer
			int[] chainNum = new int[graph.BS];

			for (int i = 0; i < layers.Length; i++) {
				VSE layer = layers[i];
				int maxNum = 0;
				REE layerIt = layer.OS();
				layerIt.BE();
				while (layerIt.O) {
					KSE node = layerIt.RE;
					KSE chainNode = (KSE)nodeToChain.Q(node);
					// chainNum holds the order number the chain got in the previous layer, zero if
					// it has not been numbered. A smaller number than one already seen in this
					// layer means the chain would cross another one.
					int num = chainNum[chainNode.U];
					if (num != 0) {
						if (num >= maxNum) {
							maxNum = num;
						} else {
							// the chain is out of order, split it here
							KSE split = chainGraph.IE();
							VSE oldMembers = (VSE)chainMap.Q(chainNode);
							VSE newMembers = new VSE();
							chainMap.H(split, newMembers);
							KSE member = node;
							// Moves the rest of the chain from this node downward to the new chain
							// node, dropping the same count of members from the tail of the old
							// list.
							while (sourceOrTargetOfInterSeq(member)) {
								nodeToChain.H(member, split);
								newMembers.I(member);
								oldMembers.NE();
								member = member.AE.G;
							}
						}
					}
					layerIt.G();
				}

				layerIt.BE();
				KSE prev = (KSE)nodeToChain.Q(layerIt.RE);
				maxNum = 1;
				chainNum[prev.U] = maxNum++;
				layerIt.G();
				while (layerIt.O) {
					KSE current = (KSE)nodeToChain.Q(layerIt.RE);
					// Only one order edge per pair of chains, even when they are neighbours in
					// several layers.
					if (prev.OE(current) == null) {
						chainGraph.ZE(prev, current);
					}
					chainNum[current.U] = maxNum++;
					prev = current;
					layerIt.G();
				}
			}
			// The temporary map is released on the layered graph once the chain graph has been
			// built.
			graph.EC(nodeToChain);
		}

		/// <returns> true, iff q has exactly one incoming and one outgoing edge </returns>
		private bool sourceOrTargetOfInterSeq(KSE q) {
			return ((q.FE == 1 && q.VE == 1));
		}

		/// <summary>
		/// Moves the nodes of the given layers towards the median of their neighbours. </summary>
		virtual internal void OD(VSE[] layers) {
			HDC.T(this, "balanceLayout");
			System.Collections.IComparer r = new TargetXComparer(this);
			System.Collections.IComparer l = new SourceXComparer(this);

			REE nodeIt = JE.IS();
			while (nodeIt.O) {
				KSE node = nodeIt.RE;
				node.BS(r);
				node.XE(l);
				nodeIt.G();
			}

			// Three rounds of downward and upward sweeps; each sweep uses the other direction's
			// neighbours as the median reference.
			for (int round = 0; round < 3; round++) {
				for (int i = 0; i < layers.Length - 1; i++) {
					double upperLimit = double.MaxValue;
					REE refit = layers[i].OS();
					HDC.T(this, "ROW : " + i);
					// Nodes are walked from right to left, so upperLimit is the left edge of the
					// right neighbour minus RI spacing.
					refit.EE();
					while (refit.O) {
						KSE q = refit.RE;
						HDC.T(this, "balancing node " + q + " old centerX = "
							+ JE.WC(q).T);

						if (!sourceOrTargetOfInterSeq(q)) {
							double medianX = GD(q, q.YE());
							// subtract half of q's width since we want to
							// operate on the left-corner
							medianX -= JE.SN(q) / 2.0;

							HDC.T(this, "medianX = " + medianX + "  upperLimitX = "
								+ upperLimit);

							// A node only moves right: it never drops below its current x and
							// never overlaps its right neighbour.
							double freshX = Math.Max(JE.XC(q),
								Math.Min(medianX,
									upperLimit - JE.SN(q)));

							HDC.T(this, "node " + q + " previous posX = "
								+ JE.XC(q) + " freshX = " + freshX);
							JE.RN(q, new RY(freshX, JE.BN(q)));
						}

						upperLimit = JE.XC(q) - RI;
						refit.W();
					}
				}
				for (int i = layers.Length - 1; i > 0; i--) {
					double upperLimit = double.MaxValue;
					REE refit = layers[i].OS();
					refit.EE();
					while (refit.O) {
						KSE q = refit.RE;
						if (!sourceOrTargetOfInterSeq(q)) {
							double medianX = GD(q, q.UE());
							// correct so that we refer to q's left corner
							medianX -= (JE.SN(q) / 2.0);

							double freshX = Math.Max(JE.XC(q),
								Math.Min(medianX,
									upperLimit - JE.SN(q)));

							JE.RN(q, new RY(freshX, JE.BN(q)));
						}
						upperLimit = JE.XC(q) - RI;
						refit.W();
					}
				}
			}
		}

		private int compareX(KSE node1, KSE node2) {
			return compare(JE.XC(node1), JE.XC(node2));
		}

		private static int compare(double x1, double x2) {
			if (x1 > x2) {
				return 1;
			} else {
				if (x1 < x2) {
					return -1;
				}
			}
			return 0;
		}

		virtual internal double GD(KSE node, REE neighbors) {
			int n;
			if (neighbors.O) {
				// Takes the lower median. Example: 4 neighbours gives index 1, 5 gives index 2.
				// Relies on edges being sorted by neighbour x, as OD does beforehand.
				n = (neighbors.CE - 1) / 2;
			} else {
				// Without neighbours the node keeps its own center.
				return JE.WC(node).T;
			}
			while (n > 0) {
				neighbors.G();
				n--;
			}
			return JE.WC(neighbors.RE).T;
		}

		private sealed class TargetXComparer : System.Collections.IComparer {
			private readonly ZLE outer;
			public TargetXComparer(ZLE outer) {
				this.outer = outer;
			}
			public int Compare(object a, object b) {
				KSE o1 = ((ABE)a).G;
				KSE o2 = ((ABE)b).G;
				return outer.compareX(o1, o2);
			}
		}

		private sealed class SourceXComparer : System.Collections.IComparer {
			private readonly ZLE outer;
			public SourceXComparer(ZLE outer) {
				this.outer = outer;
			}
			public int Compare(object a, object b) {
				KSE o1 = ((ABE)a).O;
				KSE o2 = ((ABE)b).O;
				return outer.compareX(o1, o2);
			}
		}

	}
}
