/*
 * Orders nodes by repeatedly choosing, from a candidate list, a node with no pending type-1 edges
 * and the lowest azz value. It then updates the counters of that node's neighbours that are not
 * yet placed. M fills bkn, D collects the tied candidates, and J places one of them and refills
 * the neighbour list.
 */
namespace A
{
	using System;

	internal class LBC : RYS
	{
		protected OBE bkm;
		protected int[] bkn;

		public LBC()
		{
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override void Z(zaldaNia.jalsaTro.Algorithms.Graph S)
		{
			base.Z(S);
			bkn = new int[S.BS];
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void P(OBE S)
		{
			bkm = S;
		}

		protected override void M()
		{
			base.M();
			int i = 0;
			while (i < azx.XE)
			{
				bkn[i] = 0;
				i++;
			}
			YBE cursor = azx.ZS();
			while (cursor.O)
			{
				ABE edge = cursor.PE;
				if (bkm.J(edge) == 1)
				{
					bkn[edge.G.U]++;
				}
				cursor.G();
			}
		}

		/// <summary>
		/// Only nodes whose bkn count is zero or below qualify. Among them, P ends up holding every
		/// node tied at the minimum azz value; for example, azz values 3, 1, 1 leave the two nodes
		/// with 1.
		/// </summary>
		protected override void D(DBE S, DBE P)
		{
			P.Clear();
			int num = System.Int32.MaxValue;
			int i = 0;
			while (i < S.Count)
			{
				KSE node = (KSE) S.NS(i);
				int num2 = azz[node.U];
				if (bkn[node.U] <= 0)
				{
					if (num2 < num)
					{
						num = num2;
						P.Clear();
					}
					if (num2 == num)
					{
						P.M(node);
					}
				}
				i++;
			}
		}

		public override void J(DBE S, DBE P, DBE L, VSE T)
		{
			KSE node;
			if (azy)
			{
				node = this.S(P);
			}
			else
			{
				node = (KSE) P.NS(0);
			}
			int num = S.IndexOf(node);
			if (num >= 0)
			{
				S.CS(num);
			}
			T.M(node);
			L.Clear();
			// baa marks placed nodes, so this loop and later calls skip them.
			baa[node.U] = true;
			YBE edges = node.ME();
			while (edges.O)
			{
				ABE edge = edges.PE;
				KSE opposite = edge.W(node);
				int index = opposite.U;
				if (!baa[index])
				{
					if (bkm.J(edge) == 1 && edge.G.U == index)
					{
						bkn[index]--;
					}
					azz[index]--;
					L.M(opposite);
				}
				edges.G();
			}
		}
	}
}
