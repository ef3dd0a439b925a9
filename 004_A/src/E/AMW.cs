/*
 * Sorts Az items by a weight built from marked end nodes and from candidates that Fo.c finds on
 * both sides. Lower weights come first when AB.m compares them.
 */
using System.Collections;
using zaldaNia.Algorithms;

namespace E
{
	internal sealed class AMW : IComparer
	{
		private hY layoutData;

		private Fd markedNodes;

		public AMW(hY layoutData, Fd markedNodes)
		{
			this.layoutData = layoutData;
			this.markedNodes = markedNodes;
		}

		public int Compare(object obj, object obj2)
		{
			return AB.m(this.GetWeight((Az)obj), this.GetWeight((Az)obj2));
		}

		/// <summary>
		/// A marked m adds -128; otherwise a marked N adds -64. Then the candidate weights for the
		/// true and false sides are added.
		/// </summary>
		private int GetWeight(Az az)
		{
			int num = 0;
			if (this.markedNodes.ud(az.m))
			{
				num += -128;
			}
			else if (this.markedNodes.ud(az.N))
			{
				num += -64;
			}
			num += this.GetCandidateWeight(Fo.c(this.layoutData, az, true));
			return num + this.GetCandidateWeight(Fo.c(this.layoutData, az, false));
		}

		/// <summary>
		/// Each candidate starts at -16 if J holds, or -4 otherwise, and gains 1 for each of four
		/// Fu flags it has. For example, a J candidate with two flags scores -14. Auj.A merges each
		/// score into the total. A null or O-flagged set gives 0.
		/// </summary>
		private int GetCandidateWeight(jE candidates)
		{
			int num = 0;
			if (candidates != null && !candidates.O)
			{
				jM cursor = candidates.M();
				while (cursor.P)
				{
					FM candidate = (FM)cursor.g();
					int weight = 0;
					if (candidate.J)
					{
						weight = -16;
					}
					else
					{
						weight = -4;
					}
					if (candidate.s(Fu.S))
					{
						weight++;
					}
					if (candidate.s(Fu.n))
					{
						weight++;
					}
					if (candidate.s(Fu.t))
					{
						weight++;
					}
					if (candidate.s(Fu.A))
					{
						weight++;
					}
					num = Auj.A(weight, num, 'ü', 201);
				}
			}
			return num;
		}
	}
}
