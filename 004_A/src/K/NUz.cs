/*
 * Prepares and undoes node splitting on a gridding. The constructor registers graph maps under Y,
 * only when the graph has Hv.j data, and under v. Ik must come first: it builds an NWU splitter
 * over gridding.d(), marks nodes and edges for it, and attaches handlers that copy map values
 * between nodes; u returns that splitter. IR detaches the handlers, releases the maps and clears
 * the splitter.
 */
using System;

namespace K {
	sealed class NUz : of {
		public NUz(NHd gridding, AI nodes) {
			this.gridding = gridding;
			N = nodes;
			graph = gridding.d();

			if ((sourceInsets = graph.NQ(Hv.j)) != null) {
				insetsMap = graph.wp();
				graph.C(Y, insetsMap);
			}
			borderInfoMap = graph.wp();
			graph.C(v, borderInfoMap);
			partition = gridding.e();
		}
		private NHd gridding;
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		private NHP partition;
		public static readonly String Y = "y.layout.orthogonal.cluster.NodeSplitter.INSETS_KEY";
		private NWU splitter;
		private Nt sourceInsets;
		public static readonly String v = "y.layout.orthogonal.cluster.NodeSplitter.BORDER_INFO_KEY";
		public void s(NWU value) {}
		public void t(int value) {}
		private Ag insetsMap;
		private Ag borderInfoMap;
		private NWd insetsHandler;
		private NWd borderInfoHandler;
		public void Ik() {
			NHk.P(gridding, N);
			gridding.ff();
			NHC.r(new NUz.Ovp(this), partition);
			gridding.fO();
			splitter = new NWU(gridding.d());
			AN tmp = gridding.d().wT();
			while (tmp.U) {
				Nz node = tmp.H;
				Nz original = gridding.O(node);
				splitter.C(node, original);
				if (gridding.D(node)) {
					splitter.Sa(node);
				}
				tmp.u();
			}
			AU B = graph.wO();
			while (B.U) {
				AW item = B.I;
				if (gridding.oE(item) || gridding.oI(item)) {
					splitter.oT(item);
				}
				B.u();
			}
			splitter.b();
			if (insetsMap != null) {
				insetsHandler = new OvY(insetsMap);
				splitter.b(insetsHandler);
			}
			borderInfoHandler = new Ova(borderInfoMap);
			splitter.b(borderInfoHandler);
			// Needs a non-empty partition whose first entry maps to at least one node; the
			// splitter then gets the D value of that node.
			NHs first = (NHs) partition.gy().it().q;
			Nz node1 = gridding.os(first.a()).U().H;
			splitter.d(splitter.D(node1));
		}
		public NWU u() {
			return splitter;
		}
		/// <summary>
		/// Undoes Ik: the maps are released, the handlers are detached and the splitter is
		/// cleared before NIA.q runs.
		/// </summary>
		public void IR() {
			if (insetsMap != null) {
				graph.uv(insetsMap);
			}
			if (insetsHandler != null) {
				splitter.a(insetsHandler);
			}
			if (borderInfoHandler != null) {
				splitter.a(borderInfoHandler);
			}
			graph.uv(borderInfoMap);
			splitter.D();
			NIA.q(gridding, N);
		}
		private sealed class Ovp : NHx {
			private readonly NUz owner;
			internal Ovp(NUz owner) {
				this.owner = owner;
			}
		}
		internal sealed class OvY : NWd {
			/// <summary>
			/// RI copies nT's value to every node in nU; Rp copies only nT[0]'s value to nU and
			/// ignores later entries; the two NHW-array callbacks do nothing.
			/// </summary>
			public void RI(Nz nT, Nz[] nU) {
				for (int i = 0; i < nU.Length; i++) {
					n.Q(nU[i], n.Q(nT));
				}
			}
			public void Rp(Nz[] nT, Nz nU) {
				n.Q(nU, n.Q(nT[0]));
			}
			public void sI(Nz nT, NHW[] nU, NHW[] nV) {
			}
			public void sp(Nz nT, NHW[] nU, NHW[] nV) {
			}
			internal Ag n;
			internal OvY(Ag map) {
				n = map;
			}
		}
		internal sealed class Ova : NWd {
			/// <summary>
			/// Same copying rules as OvY, applied to the border info map.
			/// </summary>
			public void RI(Nz nT, Nz[] nU) {
				for (int i = 0; i < nU.Length; i++) {
					E.Q(nU[i], E.Q(nT));
				}
			}
			public void Rp(Nz[] nT, Nz nU) {
				E.Q(nU, E.Q(nT[0]));
			}
			public void sI(Nz nT, NHW[] nU, NHW[] nV) {
			}
			public void sp(Nz nT, NHW[] nU, NHW[] nV) {
			}
			internal Ag E;
			internal Ova(Ag map) {
				E = map;
			}
		}
	}
}
