/*
 * Sums, for one node, a push away from every other node whose hx() is false, scaled by the
 * preferred distance c.b() over the gap left between the nodes' ia() radii.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace T
{
	internal sealed class Yvm : YfN
	{
		private int exponent = 2;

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
			YvG graph = c.d();
			double radius = b.ia();
			fN nodes = graph.@do().xG();
			while (nodes.X)
			{
				fU other = nodes.T;
				if (other != node)
				{
					YYl otherNode = graph.vR(other);
					if (!otherNode.hx())
					{
						YYw otherPosition = otherNode.h0();
						double dx = position.ex() - otherPosition.ex();
						double dy = position.ez() - otherPosition.ez();
						double dz = position.e1() - otherPosition.e1();
						double distance = OJ.V(dx * dx + dy * dy + dz * dz, 56, 0);
						// Nodes at zero distance from this one add nothing.
						if (distance != 0.0)
						{
							double otherRadius = otherNode.ia();
							// gap comes from the radius-reduced distance through YYY.bYn.c with
							// 0.001, and every factor below divides by it.
							double gap = YYY.bYn.c(distance - (radius + otherRadius), 0.001, 408, 431);
							double preferred = c.b();
							double factor;
							switch (exponent)
							{
							case 1:
								factor = preferred / (gap * distance);
								break;
							case 2:
								// Worked: preferred 10, gap 5 and distance 8 give 100 / (25 * 8) =
								// 0.5, which adds half the offset.
								factor = preferred * preferred / (gap * gap * distance);
								break;
							default:
								factor = Yvc.s(preferred / gap, exponent) / distance;
								break;
							}
							d.xC(dx * factor, dy * factor, dz * factor);
						}
					}
				}
				nodes.v();
			}
			return d;
		}
	}
}
