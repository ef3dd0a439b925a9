/*
 * Kni variant that carries one edge number g, returns it from jk, lets RY replace it, and answers
 * true to jV and false to ji.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace W
{
	sealed class KnX : Kni
	{
		internal int g;
		public KnX(Kns edgeList, Kns edgeAttr, int edge) : base(edgeList, edgeAttr) {
			g = edge;
		}

		internal override int jk()
		{
			return g;
		}

		internal void RY(int edge)
		{
			g = edge;
		}

		internal override bool jV()
		{
			return true;
		}

		internal override bool ji()
		{
			return false;
		}
	}
}
