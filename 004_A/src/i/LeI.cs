/*
 * Compares Lz edges by the score built in C, passing both scores to Lj.u.
 */
namespace i
{
	internal sealed class LeI : System.Collections.IComparer
	{
		private BI graph;

		private Ox marks;
		public LeI(BI graph, Ox marks)
		{
			this.graph = graph;
			this.marks = marks;
		}

		public int Compare(object first, object second)
		{
			return Lj.u(C((Lz)first), C((Lz)second));
		}

		/// <summary>
		/// Starts at -128 when marks.oQ holds for edge.e, else at -64 when it holds for edge.c,
		/// else at 0. It then adds K for both OO.i results, the true one and the false one.
		/// </summary>
		private int C(Lz edge)
		{
			int score = 0;
			if (marks.oQ(edge.e))
			{
				score += -128;
			}
			else if (marks.oQ(edge.c))
			{
				score += -64;
			}
			score += K(OO.i((zaldaNia.jalsaTro.Algorithms.Graph)graph, edge, true));
			score += K(OO.i((zaldaNia.jalsaTro.Algorithms.Graph)graph, edge, false));
			return score;
		}

		/// <summary>
		/// Each constraint weighs -16 when h is set, else -4, plus 1 for each OD flag that g
		/// reports, so one weight lies in -16..-12 or -4..0. A null collection, or one with H set,
		/// gives 0.
		/// </summary>
		private int K(BO constraints)
		{
			int score = 0;
			if (constraints != null && !constraints.H)
			{
				BB cursor = constraints.V();
				while (cursor.l)
				{
					Ow constraint = (Ow)cursor.u();
					int weight = 0;
					if (constraint.h)
					{
						weight = -16;
					}
					else
					{
						weight = -4;
					}
					if (constraint.g(OD.S))
					{
						weight++;
					}
					if (constraint.g(OD.W))
					{
						weight++;
					}
					if (constraint.g(OD.n))
					{
						weight++;
					}
					if (constraint.g(OD.g))
					{
						weight++;
					}
					score = LeQ.YnF.y(weight, score, 943, 905);
				}
			}
			return score;
		}
	}
}
