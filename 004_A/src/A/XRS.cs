/*
 * Holds a layer range from first to last, which S computes for S from P's layering. No layering
 * gives 0..0, and no entry or a set L.G gives all layers. Otherwise the range runs from the lowest
 * to the highest M among the entry's items.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	internal class XRS
	{
		private readonly int first;
		private readonly int last;
		internal XRS(int first, int last)
		{
			this.first = first;
			this.last = last;
		}
		public virtual int P()
		{
			return last;
		}
		public virtual int S()
		{
			return first;
		}
		public static XRS S(KSE S, FZE P)
		{
			VCE layers = VCE.CE(P);
			if (layers == null)
			{
				return new XRS(0, 0);
			}
			OBE map = P.RE(VCE.P);
			RCE entry = (RCE)map.Q(S);
			if (entry == null || entry.L.G)
			{
				return new XRS(0, layers.U.Count - 1);
			}
			int min = int.MaxValue;
			int max = int.MinValue;
			HG cursor;
			// For example, items on layers 3, 1 and 4 yield XRS(1, 4).
			for (cursor = entry.L.HE(); cursor.I;)
			{
				RCE.TCE item = (RCE.TCE)cursor.Z();
				int layer = item.L.M;
				min = Math.Min(min, layer);
				max = Math.Max(max, layer);
			}
			return new XRS(min, max);
		}
	}
}
