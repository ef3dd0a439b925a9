/*
 * Solves through N and, when N throws Ahk.a, reruns the same request with AoI. m, X and U walk
 * chains of edges through the F and cen arrays, indexed by edge K, and clear the V entry of each
 * mapped edge while the G entry is 1.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace E
{
	internal sealed partial class Ahk:AhW
	{
		protected AhB[] E;

		private Graph cej;
		private int[] V;
		private int[] Q;

		private int[] cek;

		private int[] O;

		private int[] G;

		private int D;
		private int Y;

		private Aon cel;
		private jQ cem;

		private Az[] cen;

		private Az[] F;

		private int[] ceo;

		internal object[] S;

		internal int cep;

		internal YG ceq;

		internal YG A;

		internal Yj cer;

		internal Aoo[] ces;

		/// <summary>
		/// Exceptions of any other type propagate unchanged.
		/// </summary>
		public int w(Graph graph, YG source, YG target, Yj lengths, Yj costs, int limit, jQ sources, jQ targets, Yj lowerBounds, Yj upperBounds)
		{
			try
			{
				return N(graph, source, target, lengths, costs, limit, sources, targets, lowerBounds, upperBounds);
			}
			catch (Ahk.a)
			{
				AoI fallback = new AoI();
				return fallback.w(graph, source, target, lengths, costs, limit, sources, targets, lowerBounds, upperBounds);
			}
		}

		/// <summary>
		/// The first walk starts at n[0] itself, while the second begins one step past n[1], at F
		/// of n[1].
		/// </summary>
		protected void m(AhB path)
		{
			Az edge = path.n[0];
			while (G[edge.K] == 1)
			{
				V[(this.E[edge.K]).a(edge).K] = 0;
				edge = F[edge.K];
			}
			edge = F[path.n[1].K];
			while (G[edge.K] == 1)
			{
				V[(this.E[edge.K]).a(edge).K] = 0;
				edge = F[edge.K];
			}
		}

		protected void X(AhB path)
		{
			Az edge = path.n[0];
			while (G[edge.K] == 1)
			{
				V[(this.E[edge.K]).a(edge).K] = 0;
				edge = F[edge.K];
			}
			edge = cen[path.n[0].K];
			// This loop tests G of the mapped edge, not of the edge itself as the F walk does.
			while (G[(this.E[edge.K]).a(edge).K] == 1)
			{
				V[(this.E[edge.K]).a(edge).K] = 0;
				edge = cen[edge.K];
			}
		}

		protected void U(AhB path)
		{
			Az edge = path.n[1];
			while (G[edge.K] == 1)
			{
				V[(this.E[edge.K]).a(edge).K] = 0;
				edge = F[edge.K];
			}
			edge = cen[path.n[1].K];
			while (G[(this.E[edge.K]).a(edge).K] == 1)
			{
				V[(this.E[edge.K]).a(edge).K] = 0;
				edge = cen[edge.K];
			}
		}

		[Serializable]
		internal sealed class a:System.Exception
		{
			internal a() : base("Unknown predecessor type !")
			{
			}
		}
	}
}
