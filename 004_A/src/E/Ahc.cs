namespace E
{
	using zaldaNia.jalsaTro.Algorithms;
	using yF = zaldaNia.jalsaTro;

	internal sealed partial class Ahc : AAj
	{
		private AE.SV S;

		public Ahc(AE.SV a)
		{
			S = a;
		}

		public void RJ(AAh a, AAF b)
		{
			hY c = b.@do();
			FF d = new FF(c);
			YM e = new YM();
			Yu f = c.SK();
			while (f.r)
			{
				YG g = f.y;
				// Nodes where h9() returns 1 are collected and hidden by d while F runs, then
				// d.h() shows them again.
				if (b.pY(g).h9() == 1)
				{
					e.Add(g);
				}
				f.v();
			}
			d.bM(e);
			F(a, b);
			d.h();
		}

		/// <summary> Calculates the box around the positions of all nodes of the graph.
		/// </summary>
		internal AE D(AAh a, AAF b)
		{
			// Extremes start at the opposite limits; on an empty graph this gives MaxValue and
			// MinValue, and the width is negative.
			double c = double.MaxValue;
			double d = double.MaxValue;
			double e = double.MinValue;
			double f = double.MinValue;
			Yu g = b.@do().SK();
			while (g.r)
			{
				AAF.SAl h = b.pY(g.y);
				c = Ajd.U(c, h.h1(), '\u0380', 'φ');
				d = Ajd.U(d, h.h2(), '{', '=');
				e = AYj.o(e, h.h1(), 47, 97);
				f = AYj.o(f, h.h2(), 186, 244);
				g.v();
			}
			return new AE.SV(c, d, e - c, f - d);
		}

		/// <summary> Transforms the positions of all nodes of the graph around the point <code>(c,d)</code>.</summary>
		internal void m(AAh a, AAF b, double c, double d, double e, double f)
		{
			hY g = b.@do();
			Ad h = new Ad();
			jB i = new jB.FB();
			// The transform shifts (c, d) to the origin, applies (e, f), and shifts back, so the
			// point (c, d) stays fixed.
			h.S(c, d);
			h.A(e, f);
			h.S(-c, -d);
			Yu j = g.SK();
			while (j.r)
			{
				YG k = j.y;
				AAF.SAl l = b.pY(k);
				i.T(l.h1(), l.h2());
				h.t(i, i);
				l.g(i.y);
				l.f(i.E);
				j.v();
			}
		}
	}
}
