namespace M {
	using zaldaNia.jalsaTro.Algorithms;

	/// <summary>
	/// This class encapsulates a face of an already embedded multigraph.
	/// </summary>
	internal sealed partial class BGx {
		/// <summary>
		/// A face is an ordered list of edges.
		/// </summary>
		internal BGx() {
			l = new rK();
		}

		/// <summary>
		/// This method checks if this face contains the specified node.
		/// </summary>
		/// <param name="node">a node</param>
		/// <returns>
		/// true if this face contains the given node, false otherwise
		/// </returns>
		public bool kr(rF node) {
			// A node lies on the face when it is the source of one of the face's edges.
			rB cursor = x();
			while (cursor.I) {
				if (cursor.x.R == node) {
					return true;
				}
				cursor.X();
			}
			return false;
		}

		/// <returns>a cursor over the edges of this face</returns>
		public rB x() {
			return l.m();
		}

		/// <returns>an edge cursor of this face</returns>
		public BFO h() {
			return new BMS(l.m());
		}

		/// <summary>
		/// Adds the specified edge to this face's edge list.
		/// </summary>
		/// <param name="edge">
		/// the edge to be added
		/// </param>
		internal void kr(Bz edge) {
			l.x(edge);
		}

		/// <summary>
		/// Inserts both edges at the position of the first edge of this face
		/// that starts at the source of the first given edge.
		/// </summary>
		/// <param name="first">
		/// the first edge to be inserted
		/// </param>
		/// <param name="second">
		/// the second edge to be inserted
		/// </param>
		public void Jg(Bz first, Bz second) {
			rF source = first.R;
			Bn cell = null;
			// If no edge starts at the given source, cell stays null and Y receives null as the
			// position.
			for (cell = ((BM) l).I; cell != null; cell = l.O(cell)) {
				Bz edge = (Bz) cell.a;
				if (edge.R == source) {
					break;
				}
			}
			// Both edges are inserted before the same cell, so first ends up ahead of second.
			l.Y(first, cell);
			l.Y(second, cell);
		}

		/// <summary>
		/// Replaces the edge of this face's edge list with the two given edges.
		/// </summary>
		/// <param name="edge">
		/// the edge to be replaced
		/// </param>
		/// <param name="first">
		/// the first edge that should replace edge
		/// </param>
		/// <param name="second">
		/// the second edge that should replace edge
		/// </param>
		public void m(Bz edge, Bz first, Bz second) {
			Bn cell = null;
			for (cell = ((BM) l).I; cell != null && cell.a != edge; cell = l.O(cell))
				;
			// A missing edge is reported and the face is left unchanged.
			if (cell == null) {
				GM.gT.H<System.IO.TextWriter, string>(zB.A(14, 'Z'), "Face: replace Edge: Edge not found !", 97, 69);
				return;
			}
			l.Y(first, cell);
			l.Y(second, cell);
			l.j(cell);
		}

		/// <summary>
		/// Replaces the edge edge of this face's edge list with the edges of replacements.
		/// </summary>
		/// <param name="edge">
		/// the edge to be replaced
		/// </param>
		/// <param name="replacements">
		/// the list of edges which should replace edge
		/// </param>
		internal void Jg(Bz edge, rK replacements) {
			Bn cell = null;
			for (cell = ((BM) l).I; cell != null && cell.a != edge; cell = l.O(cell))
				;
			if (cell == null) {
				GM.gT.H<System.IO.TextWriter, string>(zB.A(154, 'Î'), "Face: replace Edge: Edge not found !", 129, 165);
				return;
			}
			// The replacements are inserted before the old cell in list order, and then the old
			// cell is removed.
			rB cursor = replacements.m();
			while (cursor.I) {
				l.Y(cursor.x, cell);
				cursor.X();
			}
			l.j(cell);
		}

		/// <summary>
		/// Undoes the replacement of the edges.
		/// </summary>
		/// <param name="first">
		/// the first edge of the replacement
		/// </param>
		/// <param name="second">
		/// the second edge of the replacement, expected right after the first one
		/// </param>
		/// <param name="merged">
		/// the new edge which is the result of the replacement
		/// </param>
		internal void S(Bz first, Bz second, Bz merged) {
			Bn cell;
			for (cell = ((BM) l).I; cell != null && cell.a != first; cell = l.O(cell))
				;
			if (cell == null) {
				GM.gT.H<System.IO.TextWriter, string>(zB.A(177, 'å'), "Face: unreplace Edge: first edge not found !", 479, 507);
				return;
			}
			Bn next = l.O(cell);
			// The edge after the last one is the first, since the face is cyclic.
			if (next == null) {
				next = ((BM) l).I;
			}
			if (l.S(next) != (object) second) {
				GM.gT.H<System.IO.TextWriter, string>(zB.A(795, '\u034F'), "Face: unreplace Edge: second edge not found !", 337, 373);
				return;
			}
			// Removes second and writes merged into first's cell, so merged takes its place in the
			// order.
			l.j(next);
			l.U(cell, (object) merged);
		}

		/// <summary>
		/// This method returns all edges of the list of edges of this face.
		/// </summary>
		/// <returns>
		/// the string of all edges of this face
		/// </returns>
		public override string ToString() {
			System.Text.StringBuilder a = new System.Text.StringBuilder();
			a.Append("Edges: ");
			rB cursor = x();
			while (cursor.I) {
				a.Append(Bay.f<object>(cursor.x, 221, 159)).Append(" ");
				cursor.X();
			}
			return a.ToString();
		}
	}
}
