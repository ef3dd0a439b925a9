/*
 * Sums, for one node, a pull toward each neighbour across its edges, scaled by distance against
 * the edge length from am().
 */
using zaldaNia.jalsaTro.Algorithms;

namespace T
{
	internal sealed class YvJ : YfN
	{
		private int exponent = 1;

		[System.Runtime.CompilerServices.SpecialName]
		public int a()
		{
			return exponent;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(int b)
		{
			exponent = b;
		}

		public YYw xx(YYl b, YYD c, YYZ d)
		{
			fU node = b.h8();
			YYw position = b.h0();
			d.JK();
			fp edges = node.t();
			while (edges.X)
			{
				YZ edge = edges.k;
				fU opposite = edge.M(node);
				if (opposite != node)
				{
					YvG graph = c.d();
					YYl other = graph.vR(opposite);
					double length = graph.vS(edge).am();
					YYw otherPosition = other.h0();
					double dx = otherPosition.ex() - position.ex();
					double dy = otherPosition.ez() - position.ez();
					double dz = otherPosition.e1() - position.e1();
					double distance = OJ.V(dx * dx + dy * dy + dz * dz, 146, 170);
					if (distance >= 0.001)
					{
						// A zero length becomes 0.001 so the division stays finite; pairs closer
						// than 0.001 were skipped above.
						if (length == 0.0)
						{
							length = 0.001;
						}
						double factor;
						switch (exponent)
						{
						case 2:
							// Worked: distance 4 and length 2 give factor 1, which adds the full
							// offset (dx, dy, dz) toward the neighbour.
							factor = distance / (length * length);
							break;
						default:
							factor = Yvc.s(distance / length, exponent) / distance;
							break;
						}
						d.xC(dx * factor, dy * factor, dz * factor);
					}
				}
				edges.v();
			}
			return d;
		}
	}
}
