using System;

using Dv;

namespace S
{
	/// <summary>
	/// A polygon defined by the walk along its vertices. It determines whether
	/// a vertex lies on the polygon, inside it or outside of it.
	/// </summary>
	internal sealed class DLn
	{
		private DLK lineFactory;
		private DLR[] corners;
		private DLu[] edges;
		private DLR minX;
		private DLR maxX;
		private DLR minY;
		private DLR maxY;
		internal int cbf;

		/// <summary>
		/// Constructs a polygon from its vertices.
		/// The given vertices must describe a simple closed polygon.
		/// </summary>
		/// <param name="vertices">The vertices of the polygon in walk order.</param>
		/// <param name="ccw">Whether to keep the determined orientation.</param>
		/// <param name="factory">The factory used for the geometric operations.</param>
		public DLn(DLR[] vertices, bool ccw, DLK factory)
		{
			lineFactory = factory;
			bool r = false;
			// The orientation is worked out before any reordering, from the caller's vertex order.
			int oldState = bz(vertices);

			// With ccw set, the found orientation is stored as it is; otherwise a polygon found in
			// orientation 1 is stored reversed, and cbf stays 0.
			if (ccw)
				cbf = oldState;
			else if (oldState == 1)
				r = true;

			int nrVertices = vertices.Length;
			corners = new DLR[nrVertices];
			edges = new DLu[nrVertices];
			System.Collections.IComparer xComparator = lineFactory.au();
			System.Collections.IComparer yComparator = lineFactory.av();

			minX = vertices[0];
			maxX = vertices[0];
			minY = vertices[0];
			maxY = vertices[0];
			for (int i = 0; i < nrVertices; i++)
			{
				DLR vertex = vertices[i];
				if (xComparator.Compare(vertex, maxX) > 0)
				{
					maxX = vertex;
				}
				else if (xComparator.Compare(vertex, minX) < 0)
				{
					minX = vertex;
				}
				if (yComparator.Compare(vertex, minY) < 0)
				{
					minY = vertex;
				}
				else if (yComparator.Compare(vertex, maxY) > 0)
				{
					maxY = vertex;
				}
				if (r)
				{
					// When reversing, vertices fill the arrays from the end and each edge points
					// back to the previous input vertex, so the walk turns the other way.
					corners[nrVertices - i - 1] = vertex;
					edges[nrVertices - i - 1] = lineFactory.wN(vertex, vertices[(i - 1 + nrVertices)
							% nrVertices]);
				}
				else
				{
					corners[i] = vertex;
					edges[i] = lineFactory.wN(vertex, vertices[(i + 1) % nrVertices]);
				}
			}
		}

		/// <summary>
		/// Figures out whether the vertex is on the polygon, inside it or outside of it.
		/// </summary>
		/// <param name="vertex">The vertex the position of which is to be checked for.</param>
		/// <returns>
		///          0 if the vertex is on the polygon, 1 if it is inside and 2 if it is outside.
		/// </returns>
		public int bz(DLR vertex)
		{
			System.Collections.IComparer primaryComparator = lineFactory.au();
			System.Collections.IComparer yComparator = lineFactory.av();

			// Cheap rejection against the extreme vertices before any edge tests.
			int leftb = primaryComparator.Compare(vertex, minX);
			int rightb = primaryComparator.Compare(vertex, maxX);
			int topb = yComparator.Compare(vertex, minY);
			int bottomb = yComparator.Compare(vertex, maxY);

			if (leftb < 0 || rightb > 0 || topb < 0 || bottomb > 0) {
				return 2;
			}

			// Boundary points are reported before the crossing count, which does not count them
			// reliably.
			for (int i = 0; i < edges.Length; i++) {
				DLu line = edges[i];
				if (line.bq(vertex)) {
					return 0;
				}
			}

			primaryComparator = lineFactory.au();
			int counter = 0;
			for (int i = 0, l = edges.Length; i < l; i++) {
				DLu line = edges[i];

				DLR a = line.d();
				DLR b = line.b();

				// make sure that a.x < b.x
				int ax = primaryComparator.Compare(a, b);
				// Vertical edges are skipped; the half-open range below keeps a vertex shared by
				// two edges from being counted twice.
				if (ax == 0) {
					continue;
				} else if (ax > 0) {
					DLR x = a;
					a = b;
					b = x;
				}

				if (primaryComparator.Compare(a, vertex) > 0)
					continue;
				else if (primaryComparator.Compare(vertex, b) >= 0)
					continue;
				// here: a <= vertex < b
				if (lineFactory.Sh(a, b, vertex) < 0)
				{
					counter++;
				}
			}
			// Odd-even rule: an odd number of edges strictly below or above the point means
			// inside.
			if (counter % 2 == 0)
				return 2;
			else
				return 1;
		}

		/// <summary>
		/// Returns the side of the polygon the vertex lies on, respecting the orientation.
		/// </summary>
		/// <param name="vertex">The vertex to check.</param>
		/// <returns>
		///          0 if the vertex is on the polygon, otherwise 1 or -1.
		/// </returns>
		public int P(DLR vertex)
		{
			int pos = bz(vertex);
			switch (pos)
			{
				case 2 :
					int lo = cbf;
					// With orientation 0 the outside gives -1 and the inside 1; the other
					// orientation swaps these signs.
					if (lo == 0)
						return -1;
					else
						return 1;
				case 0 :
					return 0;
				case 1 :
					int f = cbf;
					if (f == 0)
						return 1;
					else
						return -1;
				default :
					throw new Exception(
						"Illegal return value of regionOf: " + pos);
			}
		}

		/// <summary>
		/// Returns the intersection points of the given line with the polygon's edges.
		/// </summary>
		public DLR[] bz(DLu other)
		{
			KD eh = new KD();

			for (int i = 0; i < edges.Length; i++)
			{
				DLR p = other.B(edges[i]);
				if (p == null)
					continue;
				eh.Add(p);
			}
			return (DLR[])eh.w(new DLR[eh.get_Count()]);
		}

		/// <summary>
		/// Returns the orientation with which this polygon is represented.
		/// </summary>
		public int Y()
		{
			return cbf;
		}

		/// <summary>
		/// Determines the orientation of the polygon from the turn at its
		/// smallest vertex.
		/// </summary>
		/// <param name="vertices">The vertices of the polygon.</param>
		/// <returns>1 or 0, depending on the orientation.</returns>
		protected int bz(DLR[] vertices)
		{
			int nr = vertices.Length;
			// The smallest vertex in x-then-y order is always convex, so the turn there gives the
			// winding.
			DLR startBita = vertices[0];
			int k = 0;

			System.Collections.IComparer c = lineFactory.at();
			for (int i = 1; i < nr; i++)
			{
				DLR vertex = vertices[i];
				if (c.Compare(vertex, startBita) < 0)
				{
					k = i;
					startBita = vertex;
				}
			}

			int p1k = k > 0 ? k - 1 : vertices.Length - 1;
			DLR p1 = vertices[p1k];
			DLR p2;
			int compartorResult;
			// Collinear neighbours give 0, so later vertices are tried until a turn appears or the
			// walk comes back to p1.
			do
			{
				p2 = vertices[k++ % nr];
				compartorResult = lineFactory.Sh(p1, startBita, p2);
			}
			while (compartorResult == 0 && !object.ReferenceEquals(p2, p1));

			if (compartorResult < 0)
				return 1;
			return 0;
		}
	}
}
