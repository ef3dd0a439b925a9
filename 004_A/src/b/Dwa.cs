/*
 * Lays out a graph one node group at a time, then places and orients each group. f computes node
 * groups M with EG.P and components bxj with EG.t, and treats them as parallel arrays. For each
 * component it calls S on the component's edges, runs a yy layouter on C, and stores a wt box for
 * the group's representative in the wV map I. It then calls Bm until C.D holds. h reads each
 * representative's final center and turns the group toward neighbours in other groups. It then
 * translates the group by the representative's offset and clears the shared state, so f must run
 * before h.
 */
using System;

namespace B
{
	internal sealed partial class Dwa
	{
		internal wa C;

		internal wV I;

		internal UR E;

		internal Dwa(wa graph)
		{
			this.C = graph;
		}

		internal void f()
		{
			this.I = this.C.OQ();
			this.E = new UR(this.C);
			this.M = EG.P(this.C);
			this.bxj = EG.t(this.C, this.M);
			yy layouter = new yy();
			layouter.H = 360;
			this.E.l();
			for (int i = 0; i < this.bxj.Length; i++)
			{
				wL component = this.bxj[i];
				this.S(component.h());
				layouter.ve(this.C);
				wG representative = this.M[i].X();
				Dt size = this.C.oL(representative);
				wt box = this.C.BR();
				this.C.Y(representative, box.t, box.m);
				box.E(wF.Lu(size.L), wF.Lu(size.O));
				this.I.m(representative, box);
				while (!((zaldaNia.jalsaTro.Algorithms.Graph)this.C).D)
				{
					this.C.Bm(this.C.G);
				}
			}
			this.E.OO();
			// After OO, every node except the first one in each group's cursor is passed to E.JI.
			for (int j = 0; j < this.M.Length; j++)
			{
				ww nodes = this.M[j];
				wU cursor = nodes.l();
				if (cursor.C)
				{
					cursor.T();
					for (; cursor.C; cursor.T())
					{
						this.E.JI(cursor.f);
					}
				}
			}
		}

		internal void h()
		{
			this.E.OO();
			// componentOf is indexed by node.e and sized by C.y. It stores the group index plus
			// one, so 0 marks a node that belongs to no group and never equals a real group's
			// value.
			int[] componentOf = new int[this.C.y];
			for (int i = 0; i < this.M.Length; i++)
			{
				ww nodes = this.M[i];
				for (wU cursor = nodes.l(); cursor.C; cursor.T())
				{
					wG node = cursor.f;
					componentOf[node.e] = i + 1;
				}
			}
			for (int i = 0; i < this.M.Length; i++)
			{
				ww nodes = this.M[i];
				wG representative = nodes.X();
				DV center = this.C.d(representative);
				wt box = (wt)this.I.m(representative);
				Dt size = this.C.oL(representative);
				// Offset from the box origin stored in f to the representative's top-left corner.
				// A center of 100 and width 40 give left 80, and an origin G of 30 gives offsetX
				// 50; every node of the group is moved by this amount.
				double left = center.V - size.L / 2.0;
				double top = center.b - size.O / 2.0;
				double originX = box.G;
				double originY = box.ef;
				double offsetX = left - originX;
				double offsetY = top - originY;
				this.C.Y(representative, box.t, box.m);
				this.C.D(representative, 0.0, 0.0);
				int component = componentOf[representative.e];
				double directionX = 0.0;
				double directionY = 0.0;
				// Sums unit vectors pointing from each neighbour in another group toward the
				// representative, skipping neighbours at the same spot to avoid dividing by zero.
				// For example, (1,0) and (0,1) sum to (1,1), which normalises to about (0.707,
				// 0.707), a 45 degree turn.
				for (wD edges = representative.rj(); edges.C; edges.T())
				{
					Dz edge = edges.b;
					wG other = edge.U(representative);
					if (componentOf[other.e] != component)
					{
						double dx = center.V - this.C.P(other);
						double dy = center.b - this.C.U(other);
						double length = Math.Sqrt(dx * dx + dy * dy);
						if (length > 0.0)
						{
							dx /= length;
							dy /= length;
							directionX += dx;
							directionY += dy;
						}
					}
				}
				// Only a zero direction, such as no link to another component, leaves the
				// component unrotated.
				if (directionX != 0.0 || directionY != 0.0)
				{
					double length = Math.Sqrt(directionX * directionX + directionY * directionY);
					directionX /= length;
					directionY /= length;
					this.Y(nodes.l(), directionX, directionY);
				}
				for (wU cursor = nodes.l(); cursor.C; cursor.T())
				{
					this.C.v(cursor.f, offsetX, offsetY);
				}
			}
			this.C.TG(this.I);
			// Once these are cleared, h cannot run again until f rebuilds them.
			this.bxj = null;
			this.M = null;
			this.E = null;
		}

		/// <summary>
		/// Rotates each node's position about the origin with the standard matrix, taking the two
		/// arguments as the cosine and sine of the angle. h passes a unit vector, so distances from
		/// the origin are kept.
		/// </summary>
		internal void Y(wU nodes, double cos, double sin)
		{
			nodes.R();
			while (nodes.C)
			{
				wG node = nodes.f;
				double x = this.C.P(node);
				double y = this.C.U(node);
				this.C.D(nodes.f, x * cos - sin * y, x * sin + cos * y);
				nodes.T();
			}
		}

		/// <summary>
		/// For each edge, checks M, then H, then the edge itself with Bx, and calls BH only on
		/// those for which Bx is false.
		/// </summary>
		internal void S(wD edges)
		{
			for (edges.R(); edges.C; edges.T())
			{
				Dz edge = edges.b;
				if (!this.C.Bx(edge.M))
				{
					this.C.BH(edge.M);
				}
				if (!this.C.Bx(edge.H))
				{
					this.C.BH(edge.H);
				}
				if (!this.C.Bx(edge))
				{
					this.C.BH(edge);
				}
			}
		}
	}
}
