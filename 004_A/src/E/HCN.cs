/*
 * Orders HZ edges by a score, and HM.E compares the scores of the two edges. An edge gets -128
 * when marks holds its j end, or else -64 when marks holds its L end. The candidates that ov.j
 * finds for the edge in both directions then add to that score.
 */
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;
namespace E
{
	internal sealed class HCN : IComparer
	{
		private Sk graph;
		private oe marks;
		public HCN(Sk graph, oe marks)
		{
			this.graph = graph;
			this.marks = marks;
		}
		public int Compare(object x, object y)
		{
			return HM.E(this.Q((HZ)x), this.Q((HZ)y));
		}
		private int Q(HZ edge)
		{
			int score = 0;
			if (this.marks.Bg(edge.j))
			{
				score += -128;
			}
			else if (this.marks.Bg(edge.L))
			{
				score += -64;
			}
			score += this.K(ov.j(this.graph, edge, true));
			return score + this.K(ov.j(this.graph, edge, false));
		}
		private int K(Sv candidates)
		{
			int score = 0;
			if (candidates != null)
			{
				SI iterator = candidates.g();
				while (iterator.HasNext)
				{
					oj candidate = (oj)iterator.F();
					int weight = 0;
					// Each candidate starts at -4, or -16 when C is set, and gains 1 for each
					// matching od flag. A candidate with C set and two flags gives -14, which
					// NI.AG.q folds into the running score.
					if (!candidate.C)
					{
						weight = -4;
					}
					else
					{
						weight = -16;
					}
					if (candidate.w(od.R))
					{
						weight++;
					}
					if (candidate.w(od.Q))
					{
						weight++;
					}
					if (candidate.w(od.d))
					{
						weight++;
					}
					if (candidate.w(od.g))
					{
						weight++;
					}
					score = NI.AG.q(weight, score, 509, 'Ɠ');
				}
			}
			return score;
		}
	}
}
