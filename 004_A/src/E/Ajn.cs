/*
 * Pushes a node away from every other node in the graph. It skips the node itself, nodes whose
 * hx() is true and nodes at exactly the same position. The size depends on the gap left after both
 * radii ia() and on the context strength b(), and mode chooses the law (default 2).
 */
namespace E
{
	using System.Runtime.CompilerServices;
	sealed class Ajn : AAk
	{
		[SpecialName]
		public int a()
		{
			return mode;
		}
		[SpecialName]
		public void a(int value)
		{
			mode = value;
		}
		public AAo bb(AAI info, AAh context, AAM force)
		{
			YG node = info.h8();
			AAo position = info.h0();
			AYW data = context.d();
			double radius = info.ia();
			Yu nodes = data.@do().SK();
			while (nodes.r)
			{
				YG other = nodes.y;
				if ((object)other != (object)node)
				{
					AAI otherInfo = data.pH(other);
					if (!otherInfo.hx())
					{
						AAo otherPosition = otherInfo.h0();
						// The offset points from the other node to this one, so a positive factor
						// pushes them apart.
						double dx = position.ex() - otherPosition.ex();
						double dy = position.ez() - otherPosition.ez();
						double dz = position.e1() - otherPosition.e1();
						double distance = Bz.V(dx * dx + dy * dy + dz * dz, 163, 236);
						if (distance != 0.0)
						{
							double otherRadius = otherInfo.ia();
							// The gap is passed through AYj.o together with 0.001.
							double gap = AYj.o(distance - (radius + otherRadius), 0.001, 434, 508);
							double strength = context.b();
							double factor;
							// Example with strength 10, gap 5, distance 20 and dx 20: mode 1 gives
							// 10 / 100 = 0.1, an x part of 2. Mode 2 gives 100 / 500 = 0.2, an x
							// part of 4. Other modes use AYt.o(strength/gap, mode)/distance.
							switch (mode)
							{
								case 1:
									factor = strength / (gap * distance);
									break;
								case 2:
									factor = strength * strength / (gap * gap * distance);
									break;
								default:
									factor = AYt.o(strength / gap, mode) / distance;
									break;
							}
							// Unlike AjF there is no gk call, so each bT call works on the force
							// as passed in.
							force.bT(dx * factor, dy * factor, dz * factor);
						}
					}
				}
				nodes.v();
			}
			return force;
		}
		private int mode = 2;
		public Ajn()
		{
		}
	}
}
