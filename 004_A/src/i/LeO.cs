namespace i
{
	internal sealed partial class LeO : Leg
	{
		private NF cfx;

		private int L = -1;

		private int N = int.MaxValue;

		private int cfy = int.MaxValue;

		private LeM l = new LeM();
		private LeN W;

		private LF m = new LF();

		private LF p = new LF();

		private LF k = null;

		internal LeO(NF tree, int index, LeN edge)
		{
			cfx = tree;
			L = index;
			cfy = index;
			N = index;
			W = edge;
		}

		public override string ToString()
		{
			if (cfu != null)
			{
				return Lag.b(this.IT(), 723, '˃') + ": " + Sr.i<object>(cfu, 391, 401);
			}
			return System.Convert.ToString(this.IT());
		}

		internal override string IL()
		{
			return Lag.b(this.IT(), 241, 'á');
		}

		internal override LeO IZ()
		{
			return this;
		}

		internal Lew Fu(LeD proxy)
		{
			return l.FD(proxy);
		}

		internal Lew Fk(LeD proxy)
		{
			return l.FG(proxy);
		}

		internal LeM B()
		{
			return l;
		}

		internal LF C()
		{
			return m;
		}

		/// <summary>
		/// Merges the proxy's end edge with this node's end edge into one edge to the far nodes,
		/// whose weight is the sum of the two weights. The shortcut found at the far node is put
		/// back at its end, and the proxy's list is then spliced into this list at the own side.
		/// </summary>
		internal LeN kZ(LeD proxy, int side, int ownSide)
		{
			LeN edge = proxy.B(side);
			if (edge == null)
			{
				PN.A<string, System.IO.TextWriter>(Bz.a('d', 116), "Error!", 791, 810);
			}
			Leg opposite = edge.Fn((Leg)proxy);
			int oppositeSide = opposite.IO(edge, side ^ 1);
			LeN ownEdge = B(ownSide);
			Leg other = ownEdge.Fn((Leg)this);
			LeN shortcut = other.m();
			int otherSide = other.IO(ownEdge, ownSide ^ 1);
			LeN merged = Lxr.H(opposite, other, oppositeSide, otherSide, edge.xk() + ownEdge.xk());
			if (shortcut != null)
			{
				if (otherSide == 0)
				{
					other.FM(shortcut);
				}
				else if (otherSide == 1)
				{
					other.FV(shortcut);
				}
			}
			proxy.U();
			// Matching sides would join the lists head to head, so the proxy list is reversed
			// first.
			if (side == ownSide)
			{
				proxy.o();
			}
			if (ownSide == 0)
			{
				cfu.Fx(((Leg)proxy).U());
			}
			else
			{
				cfu.FI(((Leg)proxy).U());
			}
			return merged;
		}

		internal void Fj(LeD proxy)
		{
			if (cfz == null)
			{
				cfz = new LF();
			}
			cfz.Add(proxy);
		}

		/// <summary>
		/// Hides each registered proxy once its list has been appended, so a proxy takes part in
		/// only one merge.
		/// </summary>
		internal void X()
		{
			if (cfz == null)
			{
				return;
			}
			BB cursor = cfz.V();
			while (cursor.l)
			{
				LeD proxy = (LeD)cursor.u();
				cfu.FI(((Leg)proxy).U());
				proxy.U();
			}
		}

		internal LF w()
		{
			return cfz;
		}

		internal override int IT()
		{
			return L;
		}

		internal void IO(int index, LeN edge)
		{
			L = index;
			N = index;
			cfy = index;
			W = edge;
		}

		internal NF E()
		{
			return cfx;
		}

		internal LeN y()
		{
			return W;
		}

		internal int GB()
		{
			if (W != null)
			{
				return W.Fn((Leg)this).IT();
			}
			return -1;
		}

		/// <summary>
		/// The level update is folded into both stored values; the second one never exceeds the
		/// first.
		/// </summary>
		internal void FQ(int level)
		{
			N = LeQ.YnF.y(N, level, 218, 252);
			cfy = System.Math.Min(N, cfy);
		}

		internal void FM(int level)
		{
			cfy = LeQ.YnF.y(cfy, level, 359, 321);
		}

		internal int GG()
		{
			return cfy;
		}

		internal void Fj(LeN edge)
		{
			m.E(edge);
		}

		internal LF Gs()
		{
			return p;
		}

		internal void Fu(LeN edge)
		{
			p.E(edge);
		}

		internal int Go()
		{
			if (p.H)
			{
				return int.MaxValue;
			}
			// An empty list gives int.MaxValue, so it ranks after every real index.
			return ((LeN)p.m).r().IT();
		}

		internal LeN Gn()
		{
			if (p.H)
			{
				return null;
			}
			return (LeN)p.w();
		}

		/// <summary>
		/// A low value below the level answers at once; otherwise the first proxy in the list
		/// decides.
		/// </summary>
		internal bool Fk(int level)
		{
			if (N >= level)
			{
				if (l.y() != null)
				{
					return l.y().FO(level);
				}
				return false;
			}
			return true;
		}

		internal bool FQ(LeD proxy)
		{
			return l.y() == proxy;
		}

		internal bool FV(int level)
		{
			return l.w() != null && l.w().w(level);
		}

		internal bool Fu(int level)
		{
			if (!FV(level))
			{
				return Gm() == level;
			}
			return true;
		}

		internal bool Fj(int level)
		{
			if (!Fu(level))
			{
				return !this.Fk(level);
			}
			return false;
		}

		internal void Fj(Lz origin)
		{
			if (k == null)
			{
				k = new LF();
			}
			k.Add(origin);
		}

		internal LF Gf()
		{
			return k;
		}

		internal void Fj(LF origins)
		{
			k = origins;
		}

	}
}
