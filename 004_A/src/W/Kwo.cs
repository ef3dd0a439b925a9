/*
 * Keeps a face as an ordered list of edges and edits it in place. Edges can be added, inserted
 * next to the first edge that starts where a given edge starts, replaced by two or more edges, or
 * restored from a two-edge replacement. Lookups compare by reference, and the replace and restore
 * operations write a message and return unchanged when their edge is missing.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace W
{
	/// <summary>
	/// Represents the faces in an embedding.
	/// A face is a closed edge path and an combinatorial equivalent for the polygon.
	/// </summary>
	internal sealed partial class Kwo
	{
		internal Kwo()
		{
			c = new se();
		}

		/// <summary>
		/// True if any edge of the face has node as its F end.
		/// </summary>
		public bool @if(sH node)
		{
			sK cursor = A();
			while (cursor.W)
			{
				if ((object)cursor.D.F == (object)node)
				{
					return true;
				}
				cursor.V();
			}
			return false;
		}

		public sK A()
		{
			return c.d();
		}

		public Kfn P()
		{
			return new KMg(c.d());
		}

		internal void @if(Kz edge)
		{
			c.h(edge);
		}

		public void jH(Kz first, Kz second)
		{
			sH source = first.F;
			Kw cell = null;

			cell = c.y;
			while (cell != null)
			{
				Kz current = (Kz)cell.w;
				if ((object)current.F == (object)source)
				{
					break;
				}
				cell = c.D(cell);
			}

			c.s(first, cell);
			c.s(second, cell);
		}

		public void y(Kz edge, Kz first, Kz second)
		{
			Kw cell = null;

			cell = c.y;
			while (cell != null && (object)cell.w != (object)edge)
			{
				cell = c.D(cell);
			}
			if (cell == null)
			{
				Kfr.k<string, System.IO.TextWriter>(KHc.I(622, 592), "Face: replace Edge: Edge not found !", 814, 'Ͳ');
				return;
			}
			c.s(first, cell);
			c.s(second, cell);
			// The old cell is removed only after both new edges are placed beside it, so it can
			// still serve as the insertion point.
			c.U(cell);
		}

		internal void jH(Kz edge, se replacement)
		{
			Kw cell = null;

			cell = c.y;
			while (cell != null)
			{
				if ((object)cell.w == (object)edge)
				{
					break;
				}
				cell = c.D(cell);
			}
			if (cell == null)
			{
				Kfr.k<string, System.IO.TextWriter>(KHc.I(249, 199), "Face: replace Edge: Edge not found !", 806, 'ͺ');
				return;
			}
			sK cursor = replacement.d();
			while (cursor.W)
			{
				c.s(cursor.D, cell);
				cursor.V();
			}
			c.U(cell);
		}

		internal void S(Kz first, Kz second, Kz original)
		{
			Kw cell = null;

			cell = c.y;
			while (cell != null)
			{
				if ((object)cell.w == (object)first)
				{
					break;
				}
				cell = c.D(cell);
			}
			if (cell == null)
			{
				Kfr.k<string, System.IO.TextWriter>(KHc.I(376, 326), "Face: unreplace Edge: first edge not found !", 739, 'ʿ');
				return;
			}

			// The face is cyclic: after the last cell the next one is the head, so second may sit
			// at the start of the list.
			Kw next = c.D(cell);
			if (next == null)
			{
				next = c.y;
			}
			if (c.K(next) != (object)second)
			{
				Kfr.k<string, System.IO.TextWriter>(KHc.I(575, 513), "Face: unreplace Edge: second edge not found !", 442, 'Ǧ');
				return;
			}
			c.U(next);
			// Removes second and puts original back into first's cell, which reverses a
			// replacement of original by first and second when they are still adjacent.
			c.D(cell, original);
		}

		public override string ToString()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			builder.Append("Edges: ");
			sK cursor = A();
			while (cursor.W)
			{
				builder.Append(cursor.D.ToString()).Append(" ");
				cursor.V();
			}
			return builder.ToString();
		}
	}
}
