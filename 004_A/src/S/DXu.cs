/*
 * Adds to the inherited ordering a per-node count of incoming edges that cpi values as 1, and lets
 * only nodes whose count is zero be chosen. dw rebuilds the counts, db picks ready candidates, and
 * Oy places one and lowers the counts and o of its unplaced neighbours.
 */
using System;

using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

namespace S
{
	internal class DXu : Dju
	{
		protected Db cpi;
		protected int[] cpj;

		[System.Runtime.CompilerServices.SpecialName]
		public override void fu(Graph c)
		{
			base.fu(c);
			cpj = new int[c.H];
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void b(Db c)
		{
			cpi = c;
		}

		protected override void dw()
		{
			base.dw();
			for (int c = 0; c < cmh.A; c++)
			{
				cpj[c] = 0;
			}
			eD d = cmh.pj();
			while (d.L)
			{
				Dz e = d.h;
				if (cpi.m(e) == 1)
				{
					cpj[e.J.K]++;
				}
				((Df) d).h();
			}
		}

		/// <summary>
		/// Keeps every ready candidate tied for the smallest o, and a new minimum clears earlier
		/// picks. For example, o values 3, 1 and 1 return the two nodes at 1.
		/// </summary>
		protected override void db(eI c, eI d)
		{
			d.Clear();
			int e = int.MaxValue;
			for (int f = 0; f < c.c; f++)
			{
				eP node = (eP) c.A(f);
				int value = o[node.K];
				if (cpj[node.K] > 0)
				{
					continue;
				}
				if (value >= e)
				{
					if (value != e)
					{
						continue;
					}
				}
				else
				{
					e = value;
					d.Clear();
				}
				d.Add(node);
			}
		}

		public override void Oy(eI c, eI d, eI e, eK f)
		{
			eP node;

			if (this.S)
			{
				node = a(d);
			}
			else
			{
				node = (eP) d.A(0);
			}

			int position = c.IndexOf(node);

			if (position >= 0)
			{
				c.Remove(position);
			}

			f.Add(node);
			cmi[node.K] = true;
			e.Clear();
			eD edges = node.a();
			while (edges.L)
			{
				Dz edge = edges.h;
				eP neighbor = edge.L(node);
				int index = neighbor.K;
				if (!cmi[index])
				{
					if (cpi.m(edge) == 1 && edge.J.K == index)
					{
						cpj[index]--;
					}
					o[index]--;
					e.Add(neighbor);
				}
				((Df) edges).h();
			}
		}

		public DXu()
		{
		}
	}
}
