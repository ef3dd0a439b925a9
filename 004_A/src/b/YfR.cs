/*
 * Keeps an ordered list R of edges (Yh) and edits it in place. Searches walk from the head R.U
 * through R.Q and compare with UW.YS.l. Edits call R.O to add edges at a located entry and R.tt to
 * remove an entry. This lets callers insert edges beside a match, replace one edge with several,
 * or undo a two-edge replacement.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace b
{
	internal sealed partial class YfR
	{
		internal YfR()
		{
			R = new RU();
		}

		/// <summary>
		/// Returns true at the first edge whose R equals c. The cursor starts from Q(), so an empty
		/// list returns false.
		/// </summary>
		public bool WL(RL c)
		{
			Rq edgeSegmentCursor = this.Q();
			while (edgeSegmentCursor.h)
			{
				if (edgeSegmentCursor.S.R == c)
				{
					return true;
				}

				edgeSegmentCursor.G();
			}
			return false;
		}

		public Rq Q()
		{
			return R.A();
		}

		public YOW p()
		{
			return new YjO(R.A());
		}

		internal void WL(Yh c)
		{
			R.Y(c);
		}

		public void Px(Yh c, Yh d)
		{
			// Stops at the first entry whose edge has the same R as c, then adds c and then d at
			// that entry. When nothing matches, f is null and is still passed to R.O.
			RL nodeSegment = c.R;

			Yi f = null;
			for (f = R.U; f != null; f = R.Q(f))
			{
				Yh edgeSegment = (Yh)f.C;
				if (UW.YS.l<object, object>(edgeSegment.R, nodeSegment, 920, '\u03E2'))
				{
					break;
				}
			}

			R.O((Object)c, f);
			R.O((Object)d, f);
		}

		/// <summary>
		/// Finds the entry holding c, adds d and then e there, and removes c's entry. If c is
		/// absent, an error is written and the list is left unchanged.
		/// </summary>
		public void V(Yh c, Yh d, Yh e)
		{
			Yi f;
			for (f = R.U; f != null && !UW.YS.l<object, object>(f.C, c, 697, '\u02C3'); f = R.Q(f))
			{
			}

			if (f == null)
			{
				YRp.FSI.T<string, System.IO.TextWriter>(Ef.kU.l('\u02BE', 741), "Face: replace Edge: Edge not found !", '\u01B2', 418);
				return;
			}

			R.O((Object)d, f);
			R.O((Object)e, f);

			R.tt(f);
		}

		internal void Px(Yh c, RU d)
		{
			Yi f = null;
			for (f = R.U; f != null; f = R.Q(f))
			{
				if (UW.YS.l<object, object>(f.C, c, 119, '\r'))
				{
					break;
				}
			}
			if (f == null)
			{
				YRp.FSI.T<string, System.IO.TextWriter>(Ef.kU.l('\u03A4', 1023), "Face: replace Edge: Edge not found !", '\u0362', 882);
				return;
			}

			// Same as the three-edge form, except that every edge of d is added in d's own order
			// before c's entry is removed.
			Rq convEdges = d.A();
			while (convEdges.h)
			{
				R.O(convEdges.S, f);

				convEdges.G();
			}

			R.tt(f);
		}

		/// <summary>
		/// Needs d in the entry right after c, counting the head as following the last entry. It
		/// then removes d's entry and calls R.Y with c's entry and e. If either lookup fails, an
		/// error is written and nothing changes.
		/// </summary>
		internal void A(Yh c, Yh d, Yh e)
		{
			Yi f1 = null;
			for (f1 = R.U; f1 != null; f1 = R.Q(f1))
			{
				if (UW.YS.l<object, object>(f1.C, c, 765, '\u0287'))
				{
					break;
				}
			}
			
			if (f1 == null)
			{
				YRp.FSI.T<string, System.IO.TextWriter>(Ef.kU.l('\u01D5', 398), "Face: unreplace Edge: first edge not found !", '\u015E', 334);
				return;
			}
			
			Yi f2 = R.Q(f1);
			if (f2 == null)
			{
				f2 = R.U;
			}
			if (R.tH(f2) != d)
			{
				YRp.FSI.T<string, System.IO.TextWriter>(Ef.kU.l('\u0005', 94), "Face: unreplace Edge: second edge not found !", '\u0208', 536);
				return;
			}

			R.tt(f2);
			R.Y(f1, e);
		}

		public override string ToString()
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

			stringBuilder.Append("Edges: ");
			
			Rq c = Q();
			while (c.h)
			{
				stringBuilder.Append(c.S.ToString()).Append(" ");

				c.G();
			}
			return stringBuilder.ToString();
		}
	}
}
