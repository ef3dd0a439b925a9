/*
 * Holds a face's edges in order in h and edits that sequence in place. ReplaceEdge puts two or
 * more entries where one was, and UnreplaceEdge merges an entry and the one after it back into a
 * single edge, treating the sequence as a ring.
 */
namespace T
{
	/// <summary>
	/// A face given by the ordered list of its edges.
	/// </summary>
	internal sealed partial class Face
	{
		internal Face()
		{
			h = new fB();
		}

		public fp Edges()
		{
			return h.X();
		}

		public YNp EdgeList()
		{
			return new YcO(h.X());
		}

		internal void AddEdge(YZ edge)
		{
			h.N(edge);
		}

		/// <summary>
		/// Searches from h.k for the first cell matching edge. If none matches, it writes a message
		/// and returns without changing the face. Otherwise, first and then second are passed to
		/// h.h with the found cell, and only after that does the cell go to h.l.
		/// </summary>
		public void ReplaceEdge(YZ edge, YZ first, YZ second)
		{
			YN cell = h.k;
			while (cell != null && !OJ.Q<object, object>(cell.a, edge, 787, 811))
			{
				cell = h.O(cell);
			}
			if (cell == null)
			{
				ss.Hu.ap.k<string, System.IO.TextWriter>(Yts.a(359, 'ň'), "Face: replace Edge: Edge not found !", 'ź', 307);
				return;
			}
			h.h((object)first, cell);
			h.h((object)second, cell);
			h.l(cell);
		}

		/// <summary>
		/// Uses the same search and failure handling, and passes the entries of replacement to h.h
		/// in their own order.
		/// </summary>
		internal void ReplaceEdge(YZ edge, fB replacement)
		{
			YN cell = h.k;
			while (cell != null && !OJ.Q<object, object>(cell.a, edge, 340, 364))
			{
				cell = h.O(cell);
			}
			if (cell == null)
			{
				ss.Hu.ap.k<string, System.IO.TextWriter>(Yts.a(782, '̡'), "Face: replace Edge: Edge not found !", '®', 231);
				return;
			}
			for (fp cursor = replacement.X(); cursor.X; cursor.v())
			{
				h.h((object)cursor.k, cell);
			}
			h.l(cell);
		}

		internal void UnreplaceEdge(YZ edge, YZ first, YZ replacement)
		{
			YN cell = h.k;
			while (cell != null && !OJ.Q<object, object>(cell.a, edge, 44, 20))
			{
				cell = h.O(cell);
			}
			if (cell == null)
			{
				ss.Hu.ap.k<string, System.IO.TextWriter>(Yts.a(187, '\u0094'), "Face: unreplace Edge: first edge not found !", 'ƞ', 471);
				return;
			}
			// The cell after the last one is taken to be the head, so the face is read as cyclic.
			YN next = h.O(cell);
			if (next == null)
			{
				next = h.k;
			}
			// Both checks write a message and return without change on failure. On success, the
			// following cell goes to h.l, and the found cell goes to h.y with replacement.
			if (h.F(next) != (object)first)
			{
				ss.Hu.ap.k<string, System.IO.TextWriter>(Yts.a(334, 'š'), "Face: unreplace Edge: second edge not found !", '͆', 783);
				return;
			}
			h.l(next);
			h.y(cell, (object)replacement);
		}

		public override string ToString()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			Ypt.boI.boM.m<System.Text.StringBuilder, string>(builder, "Edges: ", 'ƕ', 486);
			for (fp cursor = Edges(); cursor.X; cursor.v())
			{
				Ypt.boI.boM.m<System.Text.StringBuilder, string>(builder, Bm.D<object>(cursor.k, 542, 611), '\u0081', 242).Append(" ");
			}
			return builder.ToString();
		}
	}
}
