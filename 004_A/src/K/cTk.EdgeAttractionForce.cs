/*
 * Sums an attraction toward each neighbor across the node's edges, scaled by the edge record's
 * am() value. Self-loops and neighbors closer than 0.001 are skipped. A zero am() becomes 0.001 so
 * the divisions stay finite, and result is cleared first.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace k
{
	internal sealed class cTk : cNi
	{
		public int a()
		{
			return mode;
		}
		public void a(int value)
		{
			mode = value;
		}
		public cNf vv(cNl layout, cND context, cNA result)
		{
			Mi node = layout.h8();
			cNf position = layout.h0();
			result.CF();
			Mw edges = node.oJ();
			while (edges.o)
			{
				MU edge = edges.j;
				Mi neighbor = edge.O(node);
				if ((object) neighbor == (object) node)
				{
					edges.s();
					continue;
				}
				cME model = context.d();
				cNl neighborLayout = model.Wg(neighbor);
				double length = model.WC(edge).am();
				cNf neighborPosition = neighborLayout.h0();
				double dx = neighborPosition.ex() - position.ex();
				double dy = neighborPosition.ez() - position.ez();
				double dz = neighborPosition.e1() - position.e1();
				double distance = cHV.g(dx * dx + dy * dy + dz * dz, 'k', 62);
				if (distance < 0.001)
				{
					edges.s();
					continue;
				}
				if (length == 0d)
				{
					length = 0.001;
				}
				double factor;
				// Example for mode 2: distance 4 and length 2 give a factor of 4 / 4 = 1, so the
				// full offset is added.
				switch (mode)
				{
					case 1:
						factor = 1d / length;
						break;
					case 2:
						factor = distance / (length * length);
						break;
					default:
						factor = cTb.X(distance / length, mode) / distance;
						break;
				}
				result.vs(dx * factor, dy * factor, dz * factor);
				edges.s();
			}
			return result;
		}
		private int mode = 1;
		public cTk() : base()
		{
		}
	}
}
