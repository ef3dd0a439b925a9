/*
 * Groups edges under an index and an integer value. Edges are kept in M, and the edges array is
 * rebuilt from M after every addition. An EdgeGroup built with only an index has a null edges
 * array until AddEdge is first called.
 */
using r;

namespace zaldaNia.Layout.Orthogonal {

	internal sealed partial class EdgeGroup {

		public Yz[] edges;
		public int index;
		public int value;
		public int mark;

		public EdgeGroup(int index) {
			M = new td();
			this.index = index;
		}

		public EdgeGroup(Yz edge, int index) {
			M = new td();
			this.index = index;
			M.Add(edge);
			// The array is sized for exactly the single edge just added.
			edges = (Yz[])M.n(new Yz[1]);
		}

		public int Index {
			get { return index; }
			set { index = value; }
		}

		public void AddEdge(Yz edge) {
			M.Add(edge);
			edges = (Yz[])M.n(new Yz[M.y]);
		}

		public tY EdgeCursor {
			get { return M.t(); }
		}

		public Yz[] EdgeArray {
			get { return edges; }
		}

		public int Value {
			get { return value; }
			set { this.value = value; }
		}

		/// <summary>
		/// Returns edges[0] unless it is the given edge, in which case it returns edges[1]. An edge
		/// found in neither slot still gets edges[0].
		/// </summary>
		public Yz GetOpposite(Yz edge) {
			if (edges[0] != edge) return edges[0];
			return edges[1];
		}
	}
}
