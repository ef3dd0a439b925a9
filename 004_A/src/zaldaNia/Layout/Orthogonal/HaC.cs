using System;
using Algorithms.Utils;
using System.IO;

namespace zaldaNia.Layout.Orthogonal {
	/**
	* This class represents a face:
	* an ordered list of outgoing halfedges of this face.
	*/
	internal sealed partial class HaC {
		/// <summary>
		/// The face's halfedges are stored in cyclic order.
		/// </summary>
		internal HaC() {
			x = new SW();
		}

		public bool JI (SN node) {
			for (SH it = this.IF(); it.m; it.J()) {
				if (it.s.j == node) {
					return true;
				}
			}
			return false;
		}

		public SH IF() {
			return x.u();
		}

		public HWo II() {
			return new Hqv (x.u());
		}

		internal void JI(HZ edge) {
			x.X(edge);
		}

		// insert both edges at the position of the edge leaving the same node
		public void Ig(HZ first, HZ second) {
			SN c = first.j;
			Hu d = null;

			for (d = x.q; d != null; d = x.HH(d)) {
				HZ e = (HZ) d.i;
				if (HHM.X<object, object>(e.j, c, 778, 891)) {
					break;
				}
			}
			x.M(first, d);
			x.M(second, d);
		}

		// replace an edge by two edges
		public void L (HZ oldEdge, HZ first, HZ second) {
			Hu d = null;

			for (d = x.q; d != null;) {
				if (HHM.X<object, object>(d.i, oldEdge, 507, 394)) {
					break;
				} else {
					d = x.HH(d);
				}
			}

			if (d == null) {
				HBo.j((TextWriter) HNu.t(470, 'ǅ'), "Face: replace Edge: Edge not found !", 153, 148);
				return;
			}
			// Both new edges go at the old edge's position, keeping the face order, and then the
			// old edge is removed.
			x.M(first, d);
			x.M(second, d);

			x.HW(d);
		}

		// replace an edge by a list of edges
		internal void Ig(HZ oldEdge, SW edges) {
			Hu c = null;
			for (c = x.q; c != null; c = x.HH(c)) {
				if (!HHM.X<object, object>(c.i, oldEdge, 186, 203)) {
					continue;
				}
				SH d = edges.u();
				while (d.m) {
					x.M(d.s, c);
					d.J();
				}
				break;
			}
			if (c == null) {
				// The edge was not found: this is reported and the face is left unchanged.
				HBo.j((TextWriter) HNu.t(324, 'ŗ'), "Face: replace Edge: Edge not found !", 948, 953);
				return;
			}

			//Delete old Edge
			x.HW(c);
		}

		/**
		* Replaces the edge following <code>first</code> by <code>edge</code>
		* if that following edge is <code>second</code>.
		*/
		internal void r(HZ first, HZ second, HZ edge) {
			Hu s = null;
			// find replaced edge
			for (s = x.q; s != null; s = x.HH(s)) {
				if (HHM.X<object, object>(s.i, first, 990, 943)) {
					break;
				}
			}
			if (s == null) {
				HBo.j((TextWriter) HNu.t(1006, 'Ͻ'), "Face: unreplace Edge: first edge not found !", 922, 919);
				return;
			}
			Hu dq = x.HH(s);
			// Wraps around to the head, because the face is a cycle.
			if (dq == null) {
				dq = x.q;
			}
			if (x.HN(dq) != second) {
				HBo.j((TextWriter) HNu.t(559, 'ȼ'), "Face: unreplace Edge: second edge not found !", 274, 287);
				return;
			}
			x.HW(dq);
			x.l(s, edge);
		}

		public override System.String ToString () {
			System.Text.StringBuilder az = new System.Text.StringBuilder();

			az.Append ("Edges: ");


			for (SH it = this.IF(); it.m; it.J())
				HHM.T<string, System.Text.StringBuilder>(az, HNu.C<object>(it.s, 142, '\u009D'), 275, 354).Append(" ");

			return az.ToString();
		}
	}

} // namespace zaldaNia.Layout.Orthogonal
