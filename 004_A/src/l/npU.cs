/*
 * Attraction that pulls a node toward each neighbor along its edges, scaled by the edge's wanted
 * length from graph.el(edge).am(). The force is reset through iH before summing, so earlier
 * content is discarded. Self-loops and neighbors closer than 0.001 are skipped. The magnitude is
 * (distance / length) raised to exponent, except exponent 1, whose magnitude is distance / length.
 */
using System;

namespace @l
{
	internal sealed class npU : nnj
	{
		private int exponent = 1;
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
			force.iH();
			Di edges = center.WW();
			while (edges.r)
			{
				Dp edge = edges.T;
				DH neighbor = edge.L(center);
				// The iterator moves on before any continue, so skipped edges cannot stall the
				// loop.
				edges.e();
				if (neighbor == center)
					continue;
				nDR graph = context.d();
				nna neighborNode = graph.eB(neighbor);
				double length = graph.el(edge).am();
				nnT neighborPosition = neighborNode.h0();
				double dx = neighborPosition.ex() - position.ex();
				double dy = neighborPosition.ez() - position.ez();
				double dz = neighborPosition.e1() - position.e1();
				double distance = Math.Sqrt(dx * dx + dy * dy + dz * dz);
				if (distance < 0.001)
					continue;
				// A zero wanted length becomes 0.001 so the factors below never divide by zero.
				if (length == 0.0)
					length = 0.001;
				double factor;
				switch (exponent)
				{
					case 1:
						factor = 1.0 / length;
						break;
					case 2:
						// Example: distance 20 and length 10 give factor 0.2, a magnitude of 4 =
						// (20 / 10)².
						factor = distance / (length * length);
						break;
					default:
						// Dividing by distance normalizes the offset; the exponent must be
						// non-negative or nDz.o throws.
						factor = nDz.o(distance / length, exponent) / distance;
						break;
				}
				force.Dw(dx * factor, dy * factor, dz * factor);
			}
			return force;
		}
	}
}
