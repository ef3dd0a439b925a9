/*
 * Keeps a face's boundary as the edge list W, in order. It can replace one boundary edge by two or
 * more edges at the same position, and it can undo a two-edge replacement. Every search walks from
 * W.v along W.z until Vf.I matches. If nothing matches, a message goes to Ki.PV and the face stays
 * unchanged; no exception is thrown, so callers cannot detect the miss.
 */
using System.IO;
using System.Text;
using r;

namespace zaldaNia.Layout.Orthogonal {

	internal sealed partial class Face {

		internal Face() {
			W = new td();
		}

		public tY Edges() {
			return W.t();
		}

		public Ysh EdgeSequence() {
			return new YiN(W.t());
		}

		internal void AddEdge(Yz edge) {
			W.q(edge);
		}

		public void ReplaceEdge(Yz edge, Yz first, Yz second) {
			Ys cell = W.v;
			while (cell != null && !Vf.I<object, object>(cell.Y, edge, 300, 346)) {
				cell = W.z(cell);
			}
			if (cell == null) {
				Ki.PV.a<TextWriter, string>(tK.Oz.J(48, 55), "Face: replace Edge: Edge not found !", 194, 183);
				return;
			}
			// The replacements are added at the found cell through W.h before that cell is
			// removed, so they take the old edge's position.
			W.h(first, cell);
			W.h(second, cell);
			W.GB(cell);
		}

		internal void ReplaceEdge(Yz edge, td replacements) {
			Ys cell = W.v;
			while (cell != null && !Vf.I<object, object>(cell.Y, edge, 524, 634)) {
				cell = W.z(cell);
			}
			if (cell == null) {
				Ki.PV.a<TextWriter, string>(tK.Oz.J(489, 494), "Face: replace Edge: Edge not found !", 835, 822);
				return;
			}
			// Every replacement is inserted at the same cell, in the list's order, and only then
			// is the cell removed.
			for (tY cursor = replacements.t(); cursor.I; cursor.X()) {
				W.h(cursor.C, cell);
			}
			W.GB(cell);
		}

		internal void UnreplaceEdge(Yz first, Yz second, Yz original) {
			Ys cell = W.v;
			while (cell != null && !Vf.I<object, object>(cell.Y, first, 904, 1022)) {
				cell = W.z(cell);
			}
			if (cell == null) {
				Ki.PV.a<TextWriter, string>(tK.Oz.J(792, 799), "Face: unreplace Edge: first edge not found !", 206, 187);
				return;
			}
			Ys next = W.z(cell);
			// When first is the last cell, its neighbour wraps around to W.v, so a pair split
			// across the list's end is still found.
			if (next == null) next = W.v;
			// Checked by reference, unlike the Vf.I search used for first.
			if (W.Gp(next) != (object)second) {
				Ki.PV.a<TextWriter, string>(tK.Oz.J(381, 378), "Face: unreplace Edge: second edge not found !", 491, 414);
				return;
			}
			// Removes second's cell, then stores original in first's cell, which reverses a split
			// into the pair (first, second).
			W.GB(next);
			W.I(cell, original);
		}

		public override string ToString() {
			StringBuilder text = new StringBuilder();
			wN.B<StringBuilder, string>(text, "Edges: ", '\u0099', 161);
			for (tY cursor = Edges(); cursor.I; cursor.X()) {
				wN.B<StringBuilder, string>(text, ti.r<object>(cursor.C, 700, 659), 'ɭ', 597).Append(" ");
			}
			return text.ToString();
		}
	}
}
