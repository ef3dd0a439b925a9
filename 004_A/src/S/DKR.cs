/*
 * Adds a push onto this node from every other node in the graph, skipping nodes whose state
 * reports hx(). Each offset points from the other node to this one and is scaled by a factor built
 * from context.b(), the gap left after both ia() values, and power, which defaults to 2.
 */
namespace S
{
	internal sealed class DKR : DDH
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
			Def layout = context.d();
			double radius = nodeState.ia();
			eR nodes = layout.@do().pL();
			while (nodes.L)
			{
				eP other = nodes.A;
				if ((object)other != (object)node)
				{
					DDj otherState = layout.Al(other);
					if (!otherState.hx())
					{
						DDu otherPosition = otherState.h0();
						double dx = position.ex() - otherPosition.ex();
						double dy = position.ez() - otherPosition.ez();
						double dz = position.e1() - otherPosition.e1();
						double distance = aL.S(dx * dx + dy * dy + dz * dz, 654, 746);
						// Coincident nodes are skipped so that the division by distance stays
						// defined.
						if (distance != 0d)
						{
							double otherRadius = otherState.ia();
							// The gap is the distance minus both ia() values, combined with 0.001
							// by PR.x.
							double gap = PR.x(distance - (radius + otherRadius), 0.001, 488, 398);
							double strength = context.b();
							double factor;
							// For example, with strength 10, gap 5 and distance 8: power 1 gives
							// 10/40 = 0.25, and power 2 gives 100/(25·8) = 0.5.
							switch (power)
							{
								case 1:
									factor = strength / (gap * distance);
									break;
								case 2:
									factor = strength * strength / (gap * gap * distance);
									break;
								default:
									factor = Dea.g(strength / gap, power) / distance;
									break;
							}
							force.ST(dx * factor, dy * factor, dz * factor);
						}
					}
				}
				nodes.h();
			}
			return force;
		}

		private int power = 2;

		public DKR()
		{
		}
	}
}
