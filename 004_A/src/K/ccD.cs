/*
 * Builds nodes and edges on a ccV and carries labels from one node over to another. Each
 * Mi-returning method creates a node with a.O and sizes it from f using a one-byte code. Two of
 * them then pass the node from a.i to X, which can enlarge the new node to fit that node's labels
 * and attaches a rebuilt copy of each label. The MU-returning methods create an edge whose
 * endpoint order comes from a flag or a reference edge, then pass that reference and the new edge
 * to cck.D.
 */
using System;

namespace k
{
	public class ccD : ccx
	{
		/// <summary>
		/// All three sizes are 40 by 30; f falls back to a new 30 by 30 size for any other code.
		/// </summary>
		private static readonly MS NodeSize4 = new MS(40.0, 30.0);
		private static readonly MS NodeSize3 = new MS(40.0, 30.0);
		private static readonly MS NodeSize2 = new MS(40.0, 30.0);
		private static readonly TH LabelInsets = new TH(5.0, 5.0, 5.0, 5.0);

		public virtual MU h(ccV a, Mi b, Mi c, object d, bool e)
		{
			MU val;
			if (e)
			{
				val = a.V(b, c, d);
			}
			else
			{
				val = a.V(c, b, d);
			}
			MU result = val;
			MU val2 = a.m(d);
			cck.D(val2, result, a);
			return result;
		}

		public virtual Mi vU(ccV a, Mc b, object c)
		{
			Mi val = a.O(null);
			a.V.p(val, f(a, c, 4));
			Mi val2 = a.i(c);
			X(val2, val, a, true);
			return val;
		}

		public virtual Mi gj(ccV a, object b)
		{
			Mi val = a.O(null);
			a.V.p(val, f(a, b, 3));
			return val;
		}

		public virtual Mi gM(ccV a, object b)
		{
			Mi val = a.O(b);
			a.V.p(val, f(a, b, 2));
			Mi val2 = a.i(b);
			X(val2, val, a, true);
			return val;
		}

		public virtual MU K(ccV a, Mi b, Mi c, object d, object e)
		{
			// The reference edge comes from a.f, or from a.m when a.f gives null.
			MU val = a.f(d);
			if (val == null)
			{
				val = a.m(d);
			}
			MU obj;
			// Orientation follows the reference edge: when its c is the given c, b goes first,
			// otherwise c goes first.
			if (val.c == c)
			{
				obj = a.V(b, c, d);
			}
			else
			{
				obj = a.V(c, b, d);
			}
			MU i = obj;
			cck.D(val, i, a);
			return i;
		}

		protected virtual MS f(ccV a, object b, sbyte c)
		{
			if (c == 4)
			{
				return NodeSize4;
			}
			if (c == 3)
			{
				return NodeSize3;
			}
			if (c == 2)
			{
				return NodeSize2;
			}
			return new MS(30.0, 30.0);
		}

		internal static void X(Mi a, Mi b, ccV c, bool d)
		{
			Hb[] array = ((Ty)(object)a.H).nY(a);
			if (array == null)
			{
				return;
			}
			if (array.Length == 0)
			{
				return;
			}
			// Grows b to at least the largest label extent plus insets, e.g. a label k of 50
			// against an S of 40 gives max(40, 50 + 5 + 5) = 60.
			if (d)
			{
				double num = 0.0;
				double num2 = 0.0;
				for (int i = 0; i < array.Length; i++)
				{
					MV m = array[i].M;
					num2 = Math.Max(num2, m.L);
					num = Math.Max(num, m.k);
				}
				Ty val4 = (Ty)(object)b.H;
				MS val5 = val4.w(b);
				val4.N(b, Math.Max(val5.S, num + LabelInsets.n + LabelInsets.f), Math.Max(val5.i, num2 + LabelInsets.e + LabelInsets.x));
			}
			PO val = ((Ty)(object)b.H).nI(b);
			for (int j = 0; j < array.Length; j++)
			{
				Hb val2 = P(array[j], b, c);
				Tj val3 = array[j].I;
				val3.x(val.Q + val.n * 0.5, val.A + val.v * 0.5);
				object p = val2.Q.nL(val3, val);
				val2.p = p;
			}
		}

		internal static Hb P(Hb a, Mi b, ccV c)
		{
			iV val = new iV();
			val.I = a.I;
			val.p = a.p;
			val.Q = a.Q;
			// The new iV is registered through gW only when UL finds a ccS for the source label.
			ccS val2 = c.UL(a);
			if (val2 != null)
			{
				c.gW(val, new cck.Liw(val, val2));
			}
			c.w(val, b);
			return val;
		}
	}
}
