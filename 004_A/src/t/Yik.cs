/*
 * YNZ implementation that sizes nodes from their side counts. a8 must run first, because it
 * creates the per-node size map that yK, yW and gL read. a9 reports false, and yH matches yg.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace T
{
	internal sealed class Yik : YNZ
	{
		private Yps layout;

		private fA dim;

		private int numOfGridPoints;

		public Yik(int numOfGridPoints)
		{
			this.numOfGridPoints = numOfGridPoints;
		}

		public void a8(Yps sortedLayout)
		{
			fO.Y((object)this, (object)"Big Node Model !");
			this.layout = sortedLayout;
			vt graph = (vt)(object)sortedLayout.p();
			dim = sortedLayout.p().xV();
			fN nodes = sortedLayout.p().xG();
			while (nodes.X)
			{
				fU node = nodes.T;
				if (sortedLayout.Nv(node))
				{
					YiY dimension;
					int[] sideCounts = sortedLayout.NI(node);
					// Any side with a count above one enlarges the node. The width is the larger
					// of sides 0 and 2 and the height the larger of sides 1 and 3, each reduced by
					// one. For example, counts 3,1,2,0 give width 2 and height 0, and with 10 grid
					// points the graph size becomes 25 by 5.
					if (sideCounts[0] > 1 || sideCounts[1] > 1 || sideCounts[2] > 1 || sideCounts[3] > 1)
					{
						int height = (sideCounts[1] > sideCounts[3]) ? sideCounts[1] : sideCounts[3];
						int width = (sideCounts[0] > sideCounts[2]) ? sideCounts[0] : sideCounts[2];
						if (height > 0)
						{
							height--;
						}
						if (width > 0)
						{
							width--;
						}
						dimension = new YiY(width, height);
					}
					else
					{
						dimension = new YiY(0, 0);
					}
					dim.U(node, dimension);
					// numOfGridPoints / 2 uses integer division, so an odd count rounds down.
					graph.c(node, (double)(dimension.J * numOfGridPoints + numOfGridPoints / 2), (double)(dimension.r * numOfGridPoints + numOfGridPoints / 2));
				}
				nodes.v();
			}
		}

		public bool a9()
		{
			return false;
		}

		public bool yg(fU node)
		{
			return layout.Nv(node);
		}

		public int yK(fU node)
		{
			YiY i = (YiY)dim.S(node);
			return i.J;
		}

		public int yW(fU node)
		{
			YiY i = (YiY)dim.S(node);
			return i.r;
		}

		public bool yH(fU node)
		{
			return yg(node);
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

		/// <summary>
		/// Passes the size map to the graph's WX.
		/// </summary>
		public void gL()
		{
			layout.p().WX(dim);
		}
	}
}
