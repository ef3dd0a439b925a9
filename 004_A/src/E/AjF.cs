/*
 * Computes the pull of edges on one node. For each incident edge it finds the node at the other
 * end and adds a vector along the offset to it, scaled by a law chosen by mode (default 1).
 */
namespace E
{
	using System.Runtime.CompilerServices;
	sealed class AjF : AAk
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
			force.gk();
			Yo edges = node.z();
			while (edges.r)
			{
				Az edge = edges.l;
				YG other = edge.y(node);
				// Self-loops are skipped, because both ends are the same node.
				if ((object)other != (object)node)
				{
					AYW data = context.d();
					AAI otherInfo = data.pH(other);
					double length = data.pE(edge).am();
					AAo otherPosition = otherInfo.h0();
					double dx = otherPosition.ex() - position.ex();
					double dy = otherPosition.ez() - position.ez();
					double dz = otherPosition.e1() - position.e1();
					double distance = Bz.V(dx * dx + dy * dy + dz * dz, 833, 782);
					// Ends closer than 0.001 add nothing, which also avoids dividing by a zero
					// distance.
					if (distance >= 0.001)
					{
						if (length == 0.0)
						{
							length = 0.001;
						}
						double factor;
						// Example with length 50, distance 100 and dx 100: mode 1 gives 1/50, so
						// an x part of 2, and mode 2 gives 100/2500, so 4. Other modes use
						// AYt.o(distance/length, mode)/distance.
						switch (mode)
						{
							case 1:
								factor = 1.0 / length;
								break;
							case 2:
								factor = distance / (length * length);
								break;
							default:
								factor = AYt.o(distance / length, mode) / distance;
								break;
						}
						force.bT(dx * factor, dy * factor, dz * factor);
					}
				}
				edges.v();
			}
			return force;
		}
		private int mode = 1;
		public AjF()
		{
		}
	}
}
