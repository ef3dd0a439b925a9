using System;
using zaldaNia.jalsaTro.Algorithms;

namespace b
{
	internal sealed partial class Yiz : Yih
	{
		public int x(zaldaNia.jalsaTro.Algorithms.Graph c, RL d, RL e, Yz f, Yz g, int h, Rt i, Rt j, Yz k, Yz m)
		{
			try
			{
				return y(c, d, e, f, g, h, i, j, k, m);
			}
			catch (Yiz.a)
			{
				YCd fallback = new YCd();
				return fallback.x(c, d, e, f, g, h, i, j, k, m);
			}
		}
		
		
		protected void Y(Yfb c)
		{
			Yh edge = c.byh[0];

			while (byc[edge.p] == 1)
			{
				I[O[edge.p].a(edge).p] = 0;
				edge = N[edge.p];
			}

			edge = N[c.byh[1].p];
			while (byc[edge.p] == 1)
			{
				I[O[edge.p].a(edge).p] = 0;
				edge = N[edge.p];
			}
		}
		
		/// <summary>
		/// Walks from byh[0] along N, then from S of byh[0] along S. The second walk tests byc on
		/// the paired edge O[..].a(edge) rather than on the edge itself.
		/// </summary>
		protected void l(Yfb c)
		{
			Yh edge = c.byh[0];
			while (byc[edge.p] == 1)
			{
				I[O[edge.p].a(edge).p] = 0;
				edge = N[edge.p];
			}

			edge = S[c.byh[0].p];
			while (byc[O[edge.p].a(edge).p] == 1)
			{
				I[O[edge.p].a(edge).p] = 0;
				edge = S[edge.p];
			}
		}

		/// <summary>
		/// Works like l(Yfb) but starts both walks from byh[1].
		/// </summary>
		protected void H(Yfb c)
		{
			Yh edge = c.byh[1];
			while (byc[edge.p] == 1)
			{
				I[O[edge.p].a(edge).p] = 0;
				edge = N[edge.p];
			}

			edge = S[c.byh[1].p];
			while (byc[O[edge.p].a(edge).p] == 1)
			{
				I[O[edge.p].a(edge).p] = 0;
				edge = S[edge.p];
			}
		}
		
		protected int l()
		{
			int remaining = bye;
			Rq edgeCursor = F.fp();

			while (edgeCursor.h)
			{
				Yh edge = edgeCursor.S;
				int index = edge.p;
				byb[index] = W.T(edge);
				C[index] = I[index];
				byc[index] = 0;
				edgeCursor.G();
			}

			for (int i = 0; i < E; i++)
			{
				V[i] = 0;
			}

			// bottleneck starts at the remaining demand, so no push exceeds it. For example, with
			// remaining 5 and path capacities 3 and 7, 3 units are pushed and 2 remain.
			while (remaining >= 1)
			{
				P(byf, byg, byb, C, byc, byd);

				int bottleneck = remaining;
				RL node = byg;
				while (node != byf)
				{
					Object predecessor = byd[node.U];
					// A predecessor slot that is not an edge throws Yiz.a, which x catches in
					// order to switch to YCd.
					if (!(predecessor is Yh))
					{
						throw new Yiz.a();
					}

					Yh edge = (Yh)predecessor;
					int capacity;
					// An edge reached at its target e is used forward and is limited by C. An edge
					// reached at its source is used backward and is limited by its current flow
					// byc.
					if (node == edge.e)
					{
						capacity = C[edge.p];
						node = edge.R;
					}
					else
					{
						capacity = byc[edge.p];
						node = edge.e;
					}

					if (capacity < bottleneck)
					{
						bottleneck = capacity;
					}
				}

				node = byg;
				while (node != byf)
				{
					Yh edge = (Yh)byd[node.U];
					int index = edge.p;
					if (node == edge.e)
					{
						byc[index] += bottleneck;
						C[index] -= bottleneck;
						node = edge.R;
					}
					else
					{
						byc[index] -= bottleneck;
						C[index] += bottleneck;
						node = edge.e;
					}
				}

				remaining -= bottleneck;
			}

			int cost = 0;
			edgeCursor = F.fp();
			while (edgeCursor.h)
			{
				Yh edge = edgeCursor.S;
				int index = edge.p;
				cost += byc[index] * byb[index];
				edgeCursor.G();
			}

			return cost;
		}
		
		[Serializable]
		internal sealed class a : Exception
		{
			internal a()
				: base("Unknown predecessor type !")
			{
			}
		}

		protected Yfb[] O;

		private zaldaNia.jalsaTro.Algorithms.Graph F;
		private int[] I;
		private int[] byb;
		private int E;
		private int M;
		private int[] L;
		private int[] V;
		
		
		private YCE U;
		private Rt T;
		private int[] C;
		
		private Yh[] S;
		private Yh[] N;
		private int[] byc;
		internal RL byf;
		internal RL byg;
		
		internal int bye;
		
		internal Object[] byd;
		
		internal YCt[] u;
		internal Yz W;
	}
}
