/*
 * Keeps an ordered UBE of edges and edits it in place. S(node) scans for an edge whose O is the
 * node. The replace methods find an entry, insert the new edges with J at that entry, then remove
 * it with ME. P reverses a two-edge replacement. When an entry is not found, a message goes to
 * standard error and the list is left unchanged.
 */
using System;
using System.Text;

using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	internal class ZSC
	{
		private UBE edges;

		internal ZSC()
		{
			edges = new UBE();
		}

		public virtual bool S(KSE node)
		{
			YBE yBE = S();
			while (yBE.O)
			{
				if (yBE.PE.O == node)
				{
					return true;
				}
				yBE.G();
			}
			return false;
		}

		public virtual YBE S()
		{
			return edges.DS();
		}

		public virtual VSC P()
		{
			return new ASC(edges.DS());
		}

		internal virtual void S(ABE edge)
		{
			edges.I(edge);
		}

		/// <summary>
		/// If no edge shares first's O, qEE stays null and both edges are passed to J with null.
		/// </summary>
		public virtual void S(ABE first, ABE second)
		{
			KSE s = first.O;
			QEE qEE = null;
			qEE = edges.LE;
			while (qEE != null)
			{
				ABE aBE = (ABE)qEE.K;
				if (aBE.O.Equals(s))
				{
					break;
				}
				qEE = edges.RE(qEE);
			}
			edges.J(first, qEE);
			edges.J(second, qEE);
		}

		public virtual void S(ABE edge, ABE first, ABE second)
		{
			QEE qEE = null;
			qEE = edges.LE;
			while (qEE != null && !qEE.K.Equals(edge))
			{
				qEE = edges.RE(qEE);
			}
			if (qEE == null)
			{
				Console.Error.WriteLine("Face: replace Edge: Edge not found !");
				return;
			}
			edges.J(first, qEE);
			edges.J(second, qEE);
			edges.ME(qEE);
		}

		internal virtual void S(ABE edge, UBE replacements)
		{
			QEE qEE = null;
			qEE = edges.LE;
			while (qEE != null && !qEE.K.Equals(edge))
			{
				qEE = edges.RE(qEE);
			}
			if (qEE == null)
			{
				Console.Error.WriteLine("Face: replace Edge: Edge not found !");
				return;
			}
			// Replacements are inserted in their own order, and the found entry is removed only
			// afterwards, so it stays a valid anchor for every J call.
			YBE yBE = replacements.DS();
			while (yBE.O)
			{
				edges.J(yBE.PE, qEE);
				yBE.G();
			}
			edges.ME(qEE);
		}

		internal virtual void P(ABE first, ABE second, ABE original)
		{
			QEE qEE = null;
			qEE = edges.LE;
			while (qEE != null && !qEE.K.Equals(first))
			{
				qEE = edges.RE(qEE);
			}
			if (qEE == null)
			{
				Console.Error.WriteLine("Face: unreplace Edge: first edge not found !");
				return;
			}
			// When RE returns null because first is the last entry, LE is used instead, so the
			// check for second wraps around the list.
			QEE qEE2 = edges.RE(qEE);
			if (qEE2 == null)
			{
				qEE2 = edges.LE;
			}
			if (edges.AE(qEE2) != second)
			{
				Console.Error.WriteLine("Face: unreplace Edge: second edge not found !");
				return;
			}
			// second's entry is removed before original is placed with IE at first's entry.
			edges.ME(qEE2);
			edges.IE(qEE, original);
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("Edges: ");
			YBE yBE = S();
			while (yBE.O)
			{
				stringBuilder.Append(yBE.PE.ToString()).Append(" ");
				yBE.G();
			}
			return stringBuilder.ToString();
		}
	}
}
