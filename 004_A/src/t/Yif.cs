/*
 * YNZ implementation with fixed answers. Only yg depends on state, querying the Yps stored by a8,
 * which must run first. Sizes are 0, yH and gb return false, bg, bh return 1, and a9 returns true.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace T
{
	internal sealed class Yif : YNZ
	{
		private Yps sortedNodes;

		public bool a9()
		{
			return true;
		}

		public void a8(Yps l)
		{
			sortedNodes = l;
		}

		public bool yg(fU node)
		{
			return sortedNodes.Nv(node);
		}

		public int yK(fU node)
		{
			return 0;
		}

		public int yW(fU node)
		{
			return 0;
		}

		public bool yH(fU node)
		{
			return false;
		}

		public double bg()
		{
			return 1;
		}

		public int bh()
		{
			return 1;
		}

		public bool gb()
		{
			return false;
		}

		public int yv(fU node)
		{
			return 0;
		}

		public int yU(fU node)
		{
			return 0;
		}

		public void gL()
		{
		}
	}
}
