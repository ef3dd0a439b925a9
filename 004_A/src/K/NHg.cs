/*
 * Small value types for an orthogonal layout step. NHg is a read-only record of two AW ends, a
 * segment, an index and an NUt direction. NHA.g tries C and, only when C throws the nested
 * exception a, repeats the same call on a new NIf. NHW keeps items in an AI list with a linear
 * search and a text dump. NHI keeps Nz entries in an AI plus an array copy F that each add
 * rebuilds.
 */
using System;

namespace K {
	sealed class NHg {
		private AW source, target;
		private int segment, index;
		private NUt direction;
		public NHg(AW sourcePort, AW targetPort, int seg, int index, NUt d) {
			source = sourcePort;
			target = targetPort;
			segment = seg;
			this.index = index;
			direction = d;
		}
		public AW e() {
			return source;
		}
		public AW b() {
			return target;
		}
		public int d() {
			return segment;
		}
		public int a() {
			return index;
		}
		public NUt c() {
			return direction;
		}
		internal static int Y<T0>(T0 text, char value, int startIndex, char key1, short key2) where T0 : class {
			return ((string) (object) text).IndexOf(value, startIndex);
		}
	}
	sealed partial class NHA : NHN {
		public int g(zaldaNia.jalsaTro.Algorithms.Graph g, AW u, AW v, Ag posx, Ag posy, int gridSize, Av edgeLayoutDescriptors, Av nodeLayoutDescriptors, Ag pred, Ag succ) {
			NIf fallback;
			try {
				return C(g, u, v, posx, posy, gridSize, edgeLayoutDescriptors, nodeLayoutDescriptors, pred, succ);
			} catch (a) {
				fallback = new NIf();
				return fallback.g(g, u, v, posx, posy, gridSize, edgeLayoutDescriptors, nodeLayoutDescriptors, pred, succ);
			}
		}
		protected NHI[] cau;
		private zaldaNia.jalsaTro.Algorithms.Graph K;
		private int[] N, H, R, E, L;
		private int O, cav;
		private NIY caw;
		private Av cax;
		private Nz[] U, cay;
		private int[] caz;
		internal object[] cba;
		internal int cbb;
		internal AW cbc, cbd;
		internal Ag cbe;
		internal NIb[] T;
		[Serializable]
		internal sealed class a : System.Exception {
			internal a() : base("Unknown predecessor type !") {
			}
		}
	}
	sealed partial class NHW {
		internal NHW() {
			e = new AI();
		}
		public bool og(AW edge) {
			var c4 = t();
			while (c4.U) {
				if (c4.H.I == edge) {
					return true;
				}
				c4.u();
			}
			return false;
		}
		public AN t() {
			return e.U();
		}
		public NWz D() {
			return new NLR(e.U());
		}
		internal void og(Nz node) {
			e.P(node);
		}
		public override string ToString() {
			var sb = new System.Text.StringBuilder();
			NWx.D<string, System.Text.StringBuilder>(sb, "Edges: ", 672, 728);
			var cursor = t();
			while (cursor.U) {
				NWx.D<string, System.Text.StringBuilder>(sb, NUs.V<object>(cursor.H, 212, 138), 247, 143).Append(" ");
				cursor.u();
			}
			return sb.ToString();
		}
	}
	sealed partial class NHI {
		public Nz[] F;
		public int cbf, H, S;
		public NHI(int dir) {
			i = new AI();
			cbf = dir;
		}
		public NHI(Nz v, int dir) {
			i = new AI();
			cbf = dir;
			i.Add(v);
			F = (Nz[]) i.y(new Nz[1]);
		}
		public int b() {
			return cbf;
		}
		public void a(int d) {
			cbf = d;
		}
		public void b(Nz v) {
			i.Add(v);
			// Rebuilt at the list's current count after every add, so F stays in step with the
			// list.
			F = (Nz[]) i.y(new Nz[i.A]);
		}
		public AN d() {
			return i.U();
		}
		public Nz[] a() {
			return F;
		}
		public int c() {
			return H;
		}
		public void b(int x) {
			H = x;
		}
		/// <summary>
		/// Returns the other of the first two entries: F[1] when v is F[0], otherwise F[0], even if
		/// v is in neither slot; F needs two entries when v is F[0].
		/// </summary>
		public Nz a(Nz v) {
			if (F[0] != v) {
				return F[0];
			}
			return F[1];
		}
		internal static string R<T0>(T0 text, int startIndex, int length, char key1, char key2) where T0 : class {
			return ((string) (object) text).Substring(startIndex, length);
		}
	}
}
