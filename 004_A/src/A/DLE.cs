/*
 * Wraps a core layout stage so that nodes with an even number of edges get a centre point to line
 * up with. LI first inserts zero-valued dummy nodes between the two middle neighbours of such
 * nodes (WD), then runs the wrapped stage on the enlarged layers, then removes every dummy again
 * (XD). The positions map (node to its cell in a layer) and the dummies list exist only during one
 * LI call and are shared by WD and XD. The property setters forward their values to the wrapped
 * stage.
 */
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Algorithms.Util;



namespace A {
	public class DLE : WCE {

		/// <summary>
		/// Wrapped stage that does the real work; replaceable through BJ.
		/// </summary>
		protected internal WCE RC;

		/// <summary>
		/// Value last passed to TI; cleared at the end of each LI call.
		/// </summary>
		protected IEE KC;

		public DLE(WCE coreStage) : base() {
			RC = coreStage;
		}

		public virtual void LI(FZE graph, VSE[] layers, OBE layerIds) {
			if (!(layerIds is IEE)) {
				throw new System.InvalidOperationException(
					"Expected NodeMap layerID!");
			}
			// Only an IEE can be used, because WD and XD write layer ids for the dummies they add.
			this.layerIdMap = (IEE)layerIds;

			this.positions = graph.XS();
			this.dummies = new VSE();

			// Dummies must be added before the core stage runs and removed after it; XD relies on
			// positions and dummies, which are cleared below.
			WD(graph, layers, this.layerIdMap);
			RC.LI(graph, layers, this.layerIdMap);
			XD(graph, layers, this.layerIdMap);

			if (this.layerIdMap != layerIds) {
				throw new System.InvalidOperationException(
					"Expected NodeMap layerID!");
			}
			graph.EC(this.positions);
			this.positions = null;
			this.dummies = null;
			KC = null;
		}

		public virtual IEE TI {
			set {
				KC = value;
				RC.TI = value;
			}
		}

		public virtual double KI {
			set {
				RC.KI = value;
			}
		}

		public virtual double GR {
			set {
				RC.GR = value;
			}
		}

		public virtual double FI {
			set {
				RC.FI = value;
			}
		}

		public virtual double RI {
			set {
				RC.RI = value;
			}
		}

		/// <summary>
		/// Pairs of (dummy node, layer list holding it), used by XD to undo WD.
		/// </summary>
		private VSE dummies;
		private IEE positions;

		private IEE layerIdMap;

		/// <summary>
		/// For each node with an even number (at least two) of outgoing edges
		/// whose two middle targets are not the same, adds a dummy target in the
		/// next layer between them. Does the same for incoming edges and the
		/// previous layer.
		/// </summary>
		protected virtual void WD(FZE graph, VSE[] layers, IEE layerIds) {

			// Scratch buffer for one node's edges; graph.ES is the edge count, so it can hold any
			// node's edges.
			ABE[] srcChains = new ABE[graph.ES];
			// Position of each node within its own layer, indexed by node.U, counted before any
			// dummy is added.
			int[] rowNrSrc = new int[graph.XE];
			for (int i = 0; i < layers.Length; i++) {
				int pos = 0;
				for (QEE nodeIt = layers[i].LE; nodeIt != null; nodeIt = nodeIt.T()) {
					this.positions.H(nodeIt.K, nodeIt);
					rowNrSrc[((KSE)nodeIt.K).U] = pos;
					pos++;
				}
			}

			System.Collections.IComparer bySource = new SourcePositionComparer(rowNrSrc);
			System.Collections.IComparer byTarget = new TargetPositionComparer(rowNrSrc);

			// dummy targets in the next layer
			for (int i = 0; i < layers.Length - 1; i++) {
				VSE next = layers[i + 1];
				for (QEE nodeIt = layers[i].LE; nodeIt != null; nodeIt = nodeIt.T()) {
					KSE n = (KSE)nodeIt.K;
					// Only even degrees of two or more are handled; odd degrees already have a
					// single middle edge.
					if (n.VE <= 1 || n.VE % 2 != 0) {
						continue;
					}

					int count = 0;
					ABE elCh = n.AE;
					while (elCh != null) {
						srcChains[count++] = elCh;
						elCh = elCh.SE;
					}
					TLE.Z(srcChains, 0, count, byTarget);

					// Middle pair after sorting by target position; for VE = 4, n1 = 1, so the
					// edges at indices 1 and 2 are used.
					int n1 = n.VE / 2 - 1;
					ABE e1 = srcChains[n1];
					QEE p1 = (QEE)this.positions.Q(srcChains[n1].G);
					QEE p2 = (QEE)this.positions.Q(srcChains[n1 + 1].G);
					if (p1 == p2) {
						continue;
					}

					// find the middle between the two positions
					bool moveLeft = true;
					// Steps p1 right and p2 left in turn until they meet; with targets at
					// positions 2 and 5: p1 goes to 3, p2 to 4, p1 to 4, so the dummy is placed at
					// position 4.
					while (p1 != p2) {
						if (moveLeft) {
							moveLeft = false;
							p1 = p1.T();
						} else {
							moveLeft = true;
							p2 = p2.R();
						}
					}

					KSE dn = graph.IE();

					this.dummies.M(Tuple.S(dn, next));

					// Mapping from dummy nodes to position
					this.positions.H(dn, next.J(dn, p1));
					layerIds.G(dn, i + 1);
					graph.ZE(n, e1, dn, null, EEE.P, EEE.P);
					graph.TN(dn, 0, 0);
				}
			}

			// dummy sources in the previous layer
			for (int i = layers.Length - 1; i >= 1; i--) {
				VSE prev = layers[i - 1];
				for (QEE nodeIt = layers[i].LE; nodeIt != null; nodeIt = nodeIt.T()) {
					KSE n = (KSE)nodeIt.K;
					if (n.FE <= 1 || n.FE % 2 != 0) {
						continue;
					}

					int count = 0;
					ABE elCh = n.IE;
					while (elCh != null) {
						srcChains[count++] = elCh;
						elCh = elCh.CE;
					}
					TLE.Z(srcChains, 0, count, bySource);

					int n1 = n.FE / 2 - 1;
					ABE e1 = srcChains[n1];
					QEE p1 = (QEE)this.positions.Q(srcChains[n1].O);
					QEE p2 = (QEE)this.positions.Q(srcChains[n1 + 1].O);
					if (p1 == p2) {
						continue;
					}

					// find the middle between the two positions
					bool moveLeft = true;
					while (p1 != p2) {
						if (moveLeft) {
							moveLeft = false;
							p1 = p1.T();
						} else {
							moveLeft = true;
							p2 = p2.R();
						}
					}

					KSE dn = graph.IE();

					this.dummies.M(Tuple.S(dn, prev));

					// Mapping from dummy nodes to position
					this.positions.H(dn, prev.J(dn, p1));
					layerIds.G(dn, i - 1);
					graph.ZE(dn, null, n, e1, EEE.P, EEE.P);
					graph.TN(dn, 0, 0);
				}
			}
		}

		/// <summary>
		/// Removes all dummy nodes and their entries in the layers.
		/// </summary>
		protected virtual void XD(FZE graph, VSE[] layers, IEE layerIds) {

			// iterate over the stored dummy nodes and delete them
			QEE edgeIt = this.dummies.LE;
			while (true) {
				if (edgeIt == null) {
					break;
				}
				Tuple t = (Tuple)edgeIt.K;
				KSE dummy = (KSE)t.o1;
				VSE seq = (VSE)t.o2;
				// The cell must be taken from positions, so this has to run before LI clears that
				// map.
				seq.ME((QEE)this.positions.Q(dummy));
				graph.QE(dummy);
				edgeIt = edgeIt.T();
			}
		}

		public virtual WCE BJ {
			get {
				return this.RC;
			}
			set {
				this.RC = value;
			}
		}

		/// <summary>
		/// Orders edges by the layer position of their source, read from rowNrSrc.
		/// </summary>
		private sealed class SourcePositionComparer : System.Collections.IComparer {
			private readonly int[] positions;
			public SourcePositionComparer(int[] positions) {
				this.positions = positions;
			}
			public int Compare(object o1, object o2) {
				return TLE.I(positions[((ABE)o1).O.U],
					positions[((ABE)o2).O.U]);
			}
		}

		/// <summary>
		/// Orders edges by the layer position of their target.
		/// </summary>
		private sealed class TargetPositionComparer : System.Collections.IComparer {
			private readonly int[] positions;
			public TargetPositionComparer(int[] positions) {
				this.positions = positions;
			}
			public int Compare(object o1, object o2) {
				return TLE.I(positions[((ABE)o1).G.U],
					positions[((ABE)o2).G.U]);
			}
		}
	}
}
