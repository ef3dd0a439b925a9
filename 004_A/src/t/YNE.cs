/*
 * Wraps a list of segments that starts empty or with one segment, and a returns the first. X
 * passes every pairing of an element of other1 with an element of other2 to nodeSegments.F with
 * the same direction, so groups of 2 and 3 give six calls.
 */
using System.Text;

namespace T
{
	internal sealed partial class YNE
	{
		public YNE()
		{
			h = new Yi();
		}

		public YNE(YNt n)
			: this()
		{
			r(n);
		}

		public void r(YNt n)
		{
			h.Add(n);
		}

		public YB l()
		{
			return h.f();
		}

		public YNt a()
		{
			YB it = l();
			YNt first = (YNt)it.h;
			return first;
		}

		public static void X(YNi nodeSegments, YNE other1, YNE other2, int direction)
		{
			YB it1 = other1.l();
			while (it1.X)
			{
				YNt t1 = (YNt)it1.h;
				YB it2 = other2.l();
				while (it2.X)
				{
					YNt t2 = (YNt)it2.h;
					nodeSegments.F(t1, t2, direction);
					it2.v();
				}
				it1.v();
			}
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			YB it = l();
			while (it.X)
			{
				YNt n = (YNt)it.h;
				Ypt.boI.boM.m<StringBuilder, string>(sb, fU.CH.W<string, string>(Bm.D<object>(n, 694, 715), "  ", 295, 349), '\u0386', 1013);
				it.v();
			}
			return sb.ToString();
		}
	}
}
