/*
 * Repulsion from every other node for which hx is false, pushing along the offset from the other
 * node. The gap between the two nodes' radii, passed through nfM.l with 0.001, sets the strength,
 * which is context.b() divided by that gap and raised to exponent. Contributions are added through
 * Dw onto the incoming force, which is not reset first.
 */
using System;

namespace @l
{
	internal sealed class npQ : nnj
	{
		private int exponent = 2;
		[System.Runtime.CompilerServices.SpecialName]
		public int a()
		{
			return exponent;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(int value)
		{
			exponent = value;
		}
		public nnT DD(nna node, nne context, nng force)
		{
			DH center = node.h8();
			nnT position = node.h0();
			nDR graph = context.d();
			double radius = node.ia();
			DM nodes = graph.@do().Eu();
			while (nodes.r)
			{
				DH other = nodes.c;
				// The cursor advances before the skip checks, so continue cannot loop on the same
				// node.
				nodes.e();
				if (other == center)
					continue;
				nna otherNode = graph.eB(other);
				if (!otherNode.hx())
				{
					nnT otherPosition = otherNode.h0();
					double dx = position.ex() - otherPosition.ex();
					double dy = position.ez() - otherPosition.ez();
					double dz = position.e1() - otherPosition.e1();
					double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
					// Coincident nodes are skipped, since they give no direction and would divide
					// by zero.
					if (distance == 0.0)
						continue;
					double otherRadius = otherNode.ia();
					double gap = nfM.l(distance - (radius + otherRadius), 0.001, 'ȃ', 565);
					double scale = context.b();
					double factor;
					switch (exponent)
					{
						case 1:
							// Dividing by distance turns dx, dy and dz into a unit direction, so
							// the magnitude is scale / gap.
							factor = scale / (gap * distance);
							break;
						case 2:
							// Example: scale 10 and gap 5 give a magnitude of (10 / 5)² = 4.
							factor = scale * scale / (gap * gap * distance);
							break;
						default:
							// Generalizes the two cases above through nDz.o, which throws for a
							// negative exponent.
							factor = nDz.o(scale / gap, exponent) / distance;
							break;
					}
					force.Dw(dx * factor, dy * factor, dz * factor);
				}
			}
			return force;
		}
	}
}
