/*
 * Compares edges by passing two non-positive scores to TLE.I. Each score comes from whether
 * constraints.YSE accepts an end node, plus the candidate sets MKC.S returns for both ends.
 */
using System;
using System.Collections;

namespace A
{

	internal class PortConstraintComparer : IComparer
	{
		private const int SourcePenalty = -128;

		private const int TargetPenalty = -64;

		private const int StrongPenalty = -16;

		private const int WeakPenalty = -4;

		private const int Step = -1;

		private const int None = 0;

		private FZE graph;

		private MYE constraints;

		public PortConstraintComparer(FZE graph, MYE constraints)
		{
			this.graph = graph;
			this.constraints = constraints;
		}

		public virtual int Compare(object o1, object o2)
		{
			return TLE.I(GetScore((ABE)o1), GetScore((ABE)o2));
		}

		/// <summary>
		/// The source check takes precedence: an edge whose O and G both pass YSE gets -128 only.
		/// E.g. a constrained source plus one H candidate passing no D test scores -128 - 16 =
		/// -144.
		/// </summary>
		private int GetScore(ABE edge)
		{
			int score = 0;
			if (constraints.YSE(edge.O))
			{
				score += SourcePenalty;
			}
			else if (constraints.YSE(edge.G))
			{
				score += TargetPenalty;
			}
			score += GetCandidateScore(MKC.S((zaldaNia.jalsaTro.Algorithms.Graph)graph, edge, true));
			return score + GetCandidateScore(MKC.S((zaldaNia.jalsaTro.Algorithms.Graph)graph, edge, false));
		}

		/// <summary>
		/// Each candidate starts at -16 if H is set, else -4, and gains 1 per passing D test, since
		/// subtracting Step adds one. The lowest value is kept, never above 0, so a null set or a
		/// set with G set adds nothing. E.g. an H candidate passing two tests gives -14.
		/// </summary>
		private int GetCandidateScore(DES candidates)
		{
			int score = 0;
			if (candidates != null && !candidates.G)
			{
				HG iterator = candidates.HE();
				while (iterator.I)
				{
					EHE candidate = (EHE)iterator.Z();
					int value = (candidate.H ? StrongPenalty : WeakPenalty);
					if (candidate.D(MME.S))
					{
						value -= Step;
					}
					if (candidate.D(MME.T))
					{
						value -= Step;
					}
					if (candidate.D(MME.L))
					{
						value -= Step;
					}
					if (candidate.D(MME.P))
					{
						value -= Step;
					}
					score = System.Math.Min(value, score);
				}
			}
			return score;
		}
	}
}
