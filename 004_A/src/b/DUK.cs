/*
 * Keeps a face's edges as an ordered list in U and edits that list in place: appending, inserting
 * two edges at a matching position, swapping one edge for two or for a list, and undoing such a
 * swap. Every search walks from U.G forward through U.ar until a match or null. The replace and
 * unreplace methods print a message and leave the list as it was when their edge is absent.
 */
using System.IO;
using System.Text;
namespace B
{
	internal sealed partial class DUK
	{
		internal DUK()
		{
			this.U = new wL();
		}

		/// <summary>
		/// True as soon as some edge in the list has M equal to node by reference; false for an
		/// empty list.
		/// </summary>
		public bool xI(wG node)
		{
			wD edges = this.h();
			while (edges.C)
			{
				if (edges.b.M == node)
				{
					return true;
				}
				edges.T();
			}
			return false;
		}

		public wD h()
		{
			return this.U.h();
		}

		public DGH f()
		{
			return new DjN(this.U.h());
		}

		internal void xI(Dz edge)
		{
			this.U.X(edge);
		}

		/// <summary>
		/// Scans for the first entry whose M yq.N accepts against first.M. When none matches,
		/// position ends as null and both edges still go to U.C with null, first before second.
		/// </summary>
		public void sJ(Dz first, Dz second)
		{
			wG source = first.M;
			Dj position = this.U.G;
			while (position != null)
			{
				Dz edge = (Dz)position.l;
				if (yq.N<object, object>(edge.M, source, 1002, 1007))
				{
					break;
				}
				position = this.U.ar(position);
			}
			this.U.C(first, position);
			this.U.C(second, position);
		}

		public void g(Dz edge, Dz first, Dz second)
		{
			Dj position = this.U.G;
			while (position != null && !yq.N<object, object>(position.l, edge, 148, 145))
			{
				position = this.U.ar(position);
			}
			if (position == null)
			{
				UH.i<TextWriter, string>(jC.pk.N('Ϙ', 1007), "Face: replace Edge: Edge not found !", 765, 767);
				return;
			}
			// Both new edges go to U.C before U.@as is applied, so position still names the old
			// entry while they are placed.
			this.U.C(first, position);
			this.U.C(second, position);
			this.U.@as(position);
		}

		internal void sJ(Dz edge, wL replacements)
		{
			Dj position = this.U.G;
			while (position != null && !yq.N<object, object>(position.l, edge, 724, 721))
			{
				position = this.U.ar(position);
			}
			if (position == null)
			{
				UH.i<TextWriter, string>(jC.pk.N('ʦ', 657), "Face: replace Edge: Edge not found !", 270, 268);
				return;
			}
			wD items = replacements.h();
			while (items.C)
			{
				this.U.C(items.b, position);
				items.T();
			}
			this.U.@as(position);
		}

		internal void P(Dz edge, Dz second, Dz replacement)
		{
			Dj position = this.U.G;
			while (position != null && !yq.N<object, object>(position.l, edge, 637, 632))
			{
				position = this.U.ar(position);
			}
			if (position == null)
			{
				UH.i<TextWriter, string>(jC.pk.N('Ǝ', 441), "Face: unreplace Edge: first edge not found !", 919, 917);
				return;
			}
			// The list is treated as a ring: past the last entry the next one is U.G, so an edge
			// at the end is checked against the head.
			Dj next = this.U.ar(position);
			if (next == null)
			{
				next = this.U.G;
			}
			if (this.U.aw(next) == (object)second)
			{
				this.U.@as(next);
				this.U.Q(position, replacement);
				return;
			}
			UH.i<TextWriter, string>(jC.pk.N('Ɗ', 445), "Face: unreplace Edge: second edge not found !", 340, 342);
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			// Each edge's text is followed by a space, so two edges give "Edges: " plus both
			// texts, each with a trailing space.
			DxD.C<string, StringBuilder>(stringBuilder, "Edges: ", 523, 520);
			wD edges = this.h();
			while (edges.C)
			{
				DxD.C<string, StringBuilder>(stringBuilder, Ui.L<object>(edges.b, 478, 'Ɩ'), 808, 811).Append(" ");
				edges.T();
			}
			return stringBuilder.ToString();
		}
	}
}
