/*
 * Lays out each connected part of Q on its own and then places the parts as single nodes. B splits
 * Q into node sets cjg and edge sets K. For each part it re-adds the part's elements, runs yO,
 * gives the part's representative the resulting size, saves its old geometry in P, and clears Q. Y
 * must follow B: it restores the nodes, moves and rotates each part to where its representative
 * ended up, and writes P back into Q.
 */
namespace S
{
	internal sealed partial class DKz
	{
		internal KX Q;
		internal eX P;
		internal Kb q;
		internal DKz(KX graph)
		{
			Q = graph;
		}
		internal void B()
		{
			P = Q.pN();
			q = new Kb(Q);
			cjg = MP.Y(Q);
			K = MP.H(Q, cjg);
			yO componentLayouter = new yO();
			componentLayouter.a = 360;
			q.L();
			// Each pass sees only one part, because the while loop at its end keeps calling Q.z
			// until h is set, and the next W call re-adds only that part.
			for (int index = 0;index < K.Length;index++)
			{
				eM componentEdges = K[index];
				this.W(componentEdges.c());
				componentLayouter.eh(Q);
				eP representative = cjg[index].M();
				Dy size = Q.r(representative);
				Ku placement = Q.Oy();
				Q.H(representative, (double) placement.gv, (double) placement.gu);
				placement.W(eC.De(size.L), eC.De(size.D));
				P.h(representative, placement);
				while (!((zaldaNia.jalsaTro.Algorithms.Graph) Q).h)
				{
					Q.z(Q.c);
				}
			}
			q.U();
			for (int index = 0;index < cjg.Length;index++)
			{
				eK component = cjg[index];
				eR nodes = component.H();
				if (!nodes.L)
				{
					continue;
				}
				// The first node each cursor yields is skipped, so only that node of each part
				// stays visible.
				nodes.h();
				for (;nodes.L;nodes.h())
				{
					q.SO(nodes.A);
				}
			}
		}

		internal void Y()
		{
			q.U();
			int[] componentOf = new int[((zaldaNia.jalsaTro.Algorithms.Graph) Q).H];
			for (int index = 0;index < cjg.Length;index++)
			{
				eR nodes = cjg[index].H();
				for (;nodes.L;nodes.h())
				{
					eP node = nodes.A;
					// Indices are stored plus one, so 0 marks nodes that belong to no part.
					componentOf[node.K] = index + 1;
				}
			}
			for (int index = 0;index < cjg.Length;index++)
			{
				eK component = cjg[index];
				eP representative = component.M();
				DR center = Q.H(representative);
				Ku placement = (Ku) P.u(representative);
				Dy size = Q.r(representative);
				double left = center.a_ - size.L / 2.0D;
				double top = center.b_ - size.D / 2.0D;
				// The shift is how far the representative's top-left moved from placement.M and
				// placement.X: with placement.M 100, center x 140 and width 20, left is 130 and
				// shiftX is 30.
				double shiftX = left - placement.M;
				double shiftY = top - placement.X;
				Q.H(representative, (double) placement.gv, (double) placement.gu);
				Q.A(representative, 0.0D, 0.0D);
				int ownComponent = componentOf[representative.K];
				double directionX = 0.0D;
				double directionY = 0.0D;
				eD edges = representative.a();
				while (edges.L)
				{
					Dz edge = edges.h;
					eP opposite = edge.L(representative);
					if (componentOf[opposite.K] != ownComponent)
					{
						// Each edge to another part adds a unit vector pointing from that neighbor
						// toward this center.
						double dx = center.a_ - Q.U(opposite);
						double dy = center.b_ - Q.Q(opposite);
						double length = aL.S(dx * dx + dy * dy, 995, 903);
						dx /= length;
						dy /= length;
						directionX += dx;
						directionY += dy;
					}
					((Df) edges).h();
				}
				// The rotation is skipped only when both direction components are zero.
				if (directionX != 0.0D || directionY != 0.0D)
				{
					double length = aL.S(directionX * directionX + directionY * directionY, 645, 737);
					directionX /= length;
					directionY /= length;
					this.o(component.H(), directionX, directionY);
				}
				eR members = component.H();
				for (;members.L;members.h())
				{
					Q.M(members.A, shiftX, shiftY);
				}
			}
			Q.DX(P);
			K = null;
			cjg = null;
			q = null;
		}

		internal void o(eR nodes, double cos, double sin)
		{
			nodes.y();
			for (;nodes.L;nodes.h())
			{
				eP node = nodes.A;
				double x = Q.U(node);
				double y = Q.Q(node);
				// Rotation by the angle with this cosine and sine: with cos 0 and sin 1, the point
				// (1, 0) becomes (0, 1).
				double rotatedX = x * cos - sin * y;
				double rotatedY = x * sin + cos * y;
				Q.A(nodes.A, rotatedX, rotatedY);
			}
		}
		internal void W(eD edges)
		{
			edges.y();
			while (edges.L)
			{
				Dz edge = edges.h;
				if (!Q.OR(edge.c))
				{
					Q.Op(edge.c);
				}
				if (!Q.OR(edge.J))
				{
					Q.Op(edge.J);
				}
				if (!Q.OR(edge))
				{
					Q.Op(edge);
				}
				((Df) edges).h();
			}
		}
	}

}
