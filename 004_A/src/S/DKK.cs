/*
 * For each edge at the node, adds the offset (dx, dy, dz) toward the node at the other end into
 * the caller's buffer, scaled by a factor built from the edge's am() length and power. ei() is
 * called on the buffer before any term is added.
 */
namespace S
{
	internal sealed class DKK : DDH
	{
		[System.Runtime.CompilerServices.SpecialName]
		public int a()
		{
			return power;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(int value)
		{
			power = value;
		}

		public DDu SS(DDj nodeState, DDe context, DDn force)
		{
			eP node = nodeState.h8();
			DDu position = nodeState.h0();
			force.ei();
			eD edges = node.a();
			while (edges.L)
			{
				Dz edge = edges.h;
				eP opposite = edge.L(node);
				// A self-loop, whose other end is the node itself, adds nothing.
				if ((object)opposite != (object)node)
				{
					Def layout = context.d();
					DDj oppositeState = layout.Al(opposite);
					double length = layout.Au(edge).am();
					DDu oppositePosition = oppositeState.h0();
					double dx = oppositePosition.ex() - position.ex();
					double dy = oppositePosition.ez() - position.ez();
					double dz = oppositePosition.e1() - position.e1();
					double distance = aL.S(dx * dx + dy * dy + dz * dz, 513, 613);
					// Pairs less than 0.001 apart are skipped, and a zero length becomes 0.001, so
					// the divisions below stay finite.
					if (!(distance < 0.001))
					{
						if (length == 0d)
						{
							length = 0.001;
						}
						double factor;
						// For example, with distance 4 and length 2: power 1 gives 0.5, power 2
						// gives 4/4 = 1, and power 3 gives Dea.g(2, 3) / 4.
						switch (power)
						{
							case 1:
								factor = 1d / length;
								break;
							case 2:
								factor = distance / (length * length);
								break;
							default:
								factor = Dea.g(distance / length, power) / distance;
								break;
						}
						force.ST(dx * factor, dy * factor, dz * factor);
					}
				}
				((Df)edges).h();
			}
			return force;
		}

		private int power = 1;

		public DKK()
		{
		}
	}
}
