/*
 * Lays out a grouped graph one nesting level at a time. B gives every node a component index, with
 * the top level last. Ok hides the whole graph, then shows one component at a time, runs the base
 * layout on it and sizes the group node holding it to fit. Finally all components are shown again
 * and each is moved into its group node in descending index, so a group node is placed before its
 * contents.
 */
namespace S
{
	public class DuR:Oy
	{
		private jH grouping;
		private Cu boundsCalculator;
		
		public DuR(Rq b):base(b)
		{
			boundsCalculator = new Cu();
		}
		
		public DuR()
		{
			boundsCalculator = new Cu();
		}
		
		public override bool Om(KX b)
		{
			return base.Om(b);
		}
		
		/// <summary>
		/// Marks every node -1, then for each qualifying group node collects its not yet indexed
		/// descendants under the next index, and lastly collects what is left under the top level;
		/// a group that collects nothing uses no index.
		/// </summary>
		protected virtual int B(KX b, eX c)
		{
			eK e = grouping.X(grouping.o);
			e.L();
			eR g = b.pL();
			while (g.L)
			{
				c.G(g.A, -1);
				g.h();
			}
			int h = 0;
			eR i = e.H();
			while (i.L)
			{
				eP j = i.A;
				if (grouping.P(j) && grouping.H(j).E && grouping.v(j).E && H(b, j, c, h) > 0)
				{
					h++;
				}
				i.h();
			}
			if (H(b, null, c, h) > 0)
			{
				h++;
			}
			return h;
		}
		
		/// <summary>
		/// Recursively gives index g to each unindexed child of c, descends into child groups, and
		/// returns how many nodes it indexed; B calls it with null for the remaining top level.
		/// </summary>
		internal virtual int H(zaldaNia.jalsaTro.Algorithms.Graph b, eP c, eX e, int g)
		{
			int h = 0;
			eR i = grouping.n(c).H();
			while (i.L)
			{
				eP j = i.A;
				if (e.m(j) < 0)
				{
					e.G(j, g);
					h++;
					if (grouping.P(j))
					{
						h += H(b, j, e, g);
					}
				}
				i.h();
			}
			return h;
		}
		
		public override void Ok(KX b)
		{
			if (((zaldaNia.jalsaTro.Algorithms.Graph) b).h)
			{
				return;
			}
			
			double c = A;
			grouping = new jH(b);
			((DqM) boundsCalculator).N = d;
			eX e = b.pN();
			int g = B(b, e);
			eK[] h = new eK[g];
			eM[] i = new eM[g];
			Da[] j = new Da[g];
			eP[] k = new eP[g];
			for (int l = 0; l < g; l++)
			{
				h[l] = new eK();
				i[l] = new eM();
			}
			
			eD m = b.pj();
			while (m.L)
			{
				Dz o = m.h;
				// Each edge joins the component of its c end; every edge and node is then hidden.
				i[e.m(o.c)].Add(o);
				b.z(o);
				((Df) m).h();
			}
			
			eR p = b.pL();
			while (p.L)
			{
				eP r = p.A;
				h[e.m(r)].Add(r);
				b.z(p.A);
				p.h();
			}
			
			for (int s = 0; s < g; s++)
			{
				eR t = h[s].H();
				while (t.L)
				{
					b.Op(t.A);
					t.h();
				}
				eD hiddenEdges = i[s].c();
				while (hiddenEdges.L)
				{
					b.Op(hiddenEdges.h);
					((Df) hiddenEdges).h();
				}
				
				base.Ok(b);
				
				eR w = b.pL();
				while (w.L)
				{
					// k[s] becomes the first group node with a higher index that owns a node of
					// this component, which is the node that will hold it.
					eP z = grouping.K(w.A);
					if (z != null && e.m(z) > s)
					{
						k[s] = z;
						break;
					}
					w.h();
				}
				
				if (k[s] != null)
				{
					Ku aa = b.Oy();
					Ds ab = boundsCalculator.u(b, k[s], grouping.n(k[s]));
					// ac and ad are the gaps between ab.N or ab.E and the grid multiple from eC.I.
					// A negative gap moves the origin back by twice the gap and grows the size by
					// the same amount, while a positive one only grows the size.
					double ac = c > 0d ? eC.I(ab.N / c) * c - ab.N : 0d;
					double ad = c > 0d ? eC.I(ab.E / c) * c - ab.E : 0d;
					if (ac < 0d)
					{
						ab.p(ab.K + 2d * ac, ab.R, ab.u - 2d * ac, ab.G);
					}
					else
					{
						ab.p(ab.K, ab.R, ab.u + 2d * ac, ab.G);
					}
					if (ad < 0d)
					{
						ab.p(ab.K, ab.R + 2d * ad, ab.u, ab.G - 2d * ad);
					}
					else
					{
						ab.p(ab.K, ab.R, ab.u, ab.G + 2d * ad);
					}
					j[s] = new Da(ab.K, ab.R, (double) aa.gv, (double) aa.gu);
					b.H(k[s], ab.u, ab.G);
				}
				
				eD ae = i[s].c();
				while (ae.L)
				{
					b.z(ae.h);
					((Df) ae).h();
				}
				eR af = h[s].H();
				while (af.L)
				{
					b.z(af.A);
					af.h();
				}
			}
			
			for (int ag = 0; ag < g; ag++)
			{
				eR ah = h[ag].H();
				while (ah.L)
				{
					b.Op(ah.A);
					ah.h();
				}
			}
			for (int aj = 0; aj < g; aj++)
			{
				eD ak = i[aj].c();
				while (ak.L)
				{
					b.Op(ak.h);
					((Df) ak).h();
				}
			}
			
			if (!(c <= 0d))
			{
				// The last index is the top level and stays put; each other component moves by an
				// offset from its stored origin snapped to multiples of c.
				for (int an = g - 2; an >= 0; an--)
				{
					eP ao = k[an];
					double dx = eC.I((b.g(ao) - j[an].c_) / c) * c;
					double dy = eC.I((b.M(ao) - j[an].D) / c) * c;
					double px = j[an].c_ + dx;
					double py = j[an].D + dy;
					y(b, h[an], i[an], new DR(px, py), j[an]);
				}
			}
			else
			{
				for (int al = g - 2; al >= 0; al--)
				{
					eP am = k[al];
					y(b, h[al], i[al], b.F(am), j[al]);
				}
			}
			grouping.X();
			b.DX(e);
		}
	}
}
