/*
 * Runs a shortest-path search through t and, when t throws HaW.a, repeats it with HWk on the same
 * arguments. L, B and Q follow edge chains through the H and X arrays, indexed by each edge's D.
 * At each step they set K to 0 for the partner edge that P stores alongside it.
 */
using zaldaNia.Algorithms;
using System;
using Algorithms.Utils;

namespace zaldaNia.Layout.Orthogonal  {
	/**
	* Shortest path search that falls back to an alternative search
	* if the predecessor structure turns out to be inconsistent.
	*/
	internal sealed partial class HaW : HaN 
	{
		protected HaP[] P=null;
		private int[] K;
		private int[] bwj;
		private int[] J;
		private int[] x;
		private int[] u;
		private int bwk;
		private int bwl;
		private HWM bwm;
		private zaldaNia.jalsaTro.Algorithms.Graph G;
		private Sy O;
		private HZ[] X;
		private HZ[] H;
		private int[] bwn;

		internal System.Object[] bwo;
		internal int w;
		internal SN bwp;
		internal SN bwq;
		internal SB bwr;

		internal HWT[] bws;

		public int g(zaldaNia.jalsaTro.Algorithms.Graph graph, SN source, SN target, SB firstMap, SB secondMap, int value, Sy firstList, Sy secondList, SB thirdMap, SB fourthMap) {
			try {
				return t(graph, source, target, firstMap, secondMap, value, firstList, secondList, thirdMap, fourthMap);
			} catch (a) {
				return (new HWk()).g(graph, source, target, firstMap, secondMap, value, firstList, secondList, thirdMap, fourthMap);
			}
		}

		/// <summary>
		/// Each walk stops at the first edge whose u entry is not 1; the second walk begins at the
		/// H successor of O[1], not at O[1].
		/// </summary>
		protected void L(HaP node) {
			HZ edge = node.O[0];
			while (u[edge.D] == 1) {
				K[(P[edge.D].a(edge)).D] = 0;
				edge = H[edge.D];
			}
			edge = H[node.O[1].D];
			while (u[edge.D] == 1) {
				K[(P[edge.D].a(edge)).D] = 0;
				edge = H[edge.D];
			}
		}

		protected void B(HaP node) {
			HZ q = node.O[0];
			while (u[q.D] == 1) {
				K[(P[q.D].a(q)).D] = 0;
				q = H[q.D];
			}
			// This walk tests u of the partner edge rather than of q, and follows X instead of H.
			q = X[node.O[0].D];
			while (u[(P[q.D].a(q)).D] == 1) {
				K[(P[q.D].a(q)).D] = 0;
				q = X[q.D];
			}
		}

		protected void Q(HaP node) {
			HZ S = node.O[1];
			while (u[S.D] == 1) {
				K[(P[S.D].a(S)).D] = 0;
				S = H[S.D];
			}
			S = X[node.O[1].D];
			while (u[(P[S.D].a(S)).D] == 1) {
				K[(P[S.D].a(S)).D] = 0;
				S = X[S.D];
			}
		}

		[Serializable]
		internal sealed class a : Exception {	
			internal a() : base ("Unknown predecessor type !") {}
		}
	}
}
