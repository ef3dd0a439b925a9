/*
 * Lays out each node group in bvc apart from the others, shrinks each group to its first node, and
 * later spreads the groups back out. O lays out one group at a time, stores the group's box in f
 * under its first node, and leaves only the first nodes in the graph. R needs O to have run first;
 * it turns and moves each group to where its first node was placed.
 */
using System.Runtime.CompilerServices;
using System.Resources;
using System.Xml.Serialization;
using y;

namespace k
{
	internal sealed partial class cPH
	{
		internal Ty A;

		internal ME f;

		internal PD P;

		internal cPH(Ty graph)
		{
			this.A = graph;
		}

		internal void O()
		{
			f = A.RP();
			P = new PD(A);
			bvc = AP.m(A);
			bvb = AP.X((zaldaNia.jalsaTro.Algorithms.Graph)A, bvc);
			Ek componentLayouter = new Ek();
			if (bvc.Length != 1)
			{
				componentLayouter.k = 360;
			}
			else if (bvc[0].X != A.y)
			{
				componentLayouter.k = 360;
			}
			else
			{
				componentLayouter.k = 360;
			}
			P.w();
			for (int index = 0; index < bvb.Length; index++)
			{
				Mz edges = bvb[index];
				// Edges go back first, because i also adds their end nodes; the member loop then
				// adds any group member that is still missing.
				i(edges.O());
				Mr members = bvc[index].D();
				while (members.o)
				{
					if (!A.nK(members.A))
					{
						A.nr(members.A);
					}
					members.s();
				}
				componentLayouter.CI(A);
				// The first node takes the size of the group's box, while the box keeps the node's
				// own size, rounded by TP.Hn, so that R can restore it.
				Mi first = bvc[index].R();
				MS size = A.w(first);
				TU box = A.nY();
				A.N(first, box.eh, box.ed);
				box.q(TP.Hn(size.k), TP.Hn(size.L));
				f.k(first, box);
				// Emptying the graph here lets the next group be laid out on its own.
				while (!A.C)
				{
					A.nU(A.Q);
				}
			}
			// Everything is restored, and then every member except each group's first node is
			// taken out again, leaving one node per group.
			P.G();
			for (int j = 0; j < bvc.Length; j++)
			{
				Mr nodes = bvc[j].D();
				if (!nodes.o)
				{
					continue;
				}
				nodes.s();
				while (nodes.o)
				{
					P.vW(nodes.A);
					nodes.s();
				}
			}
		}

		internal void R()
		{
			P.G();
			int[] componentIds = new int[A.y];
			for (int index = 0; index < bvc.Length; index++)
			{
				Mr nodes = bvc[index].D();
				while (nodes.o)
				{
					Mi node = nodes.A;
					// Ids start at 1, so 0 marks a node that belongs to no group.
					componentIds[node.w] = index + 1;
					nodes.s();
				}
			}
			for (int j = 0; j < bvc.Length; j++)
			{
				My component = bvc[j];
				Mi first = component.R();
				NE center = A.D(first);
				TU box = (TU)f.k(first);
				MS size = A.w(first);
				double left = center.m - size.k / 2.0;
				double top = center.N - size.L / 2.0;
				// dx and dy are the shift from the group's saved box to the placed box of its
				// first node.
				double dx = left - box.t;
				double dy = top - box.L;
				A.N(first, box.eh, box.ed);
				A.J(first, 0.0, 0.0);
				int componentId = componentIds[first.w];
				double directionX = 0.0;
				double directionY = 0.0;
				Mw edges = first.oJ();
				while (edges.o)
				{
					MU edge = edges.j;
					Mi other = edge.O(first);
					if (componentIds[other.w] != componentId)
					{
						// Unit vectors from neighbours in other groups toward the center are
						// summed. For example, a neighbour at (0,100) and a center at (0,0) give
						// (0,-1), so J turns the group by -90 degrees.
						double offsetX = center.m - A.m(other);
						double offsetY = center.N - A.G(other);
						double length = cHV.g(offsetX * offsetX + offsetY * offsetY, '˕', 640);
						if (length > 0.0)
						{
							offsetX /= length;
							offsetY /= length;
							directionX += offsetX;
							directionY += offsetY;
						}
					}
					edges.s();
				}
				// The rotation is skipped when both direction parts are zero.
				if (directionX != 0.0 || directionY != 0.0)
				{
					double length = cHV.g(directionX * directionX + directionY * directionY, '˱', 676);
					directionX /= length;
					directionY /= length;
					J(component.D(), directionX, directionY);
				}
				Mr componentNodes = component.D();
				while (componentNodes.o)
				{
					Mi node = componentNodes.A;
					A.u(node, dx, dy);
					componentNodes.s();
				}
			}
			A.vK(f);
			bvb = null;
			bvc = null;
			P = null;
		}

		internal void J(Mr nodes, double cos, double sin)
		{
			nodes.F();
			while (nodes.o)
			{
				Mi node = nodes.A;
				double x = A.m(node);
				double y = A.G(node);
				A.J(nodes.A, x * cos - sin * y, x * sin + y * cos);
				nodes.s();
			}
		}

		internal void i(Mw edges)
		{
			edges.F();
			while (edges.o)
			{
				MU edge = edges.j;
				// End nodes are added before their edge, and the nK checks stop anything already
				// present from being added twice.
				if (!A.nK(edge.b))
				{
					A.nr(edge.b);
				}
				if (!A.nK(edge.c))
				{
					A.nr(edge.c);
				}
				if (!A.nK(edge))
				{
					A.nr(edge);
				}
				edges.s();
			}
		}
	}
}
