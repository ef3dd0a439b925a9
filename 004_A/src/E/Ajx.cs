/*
 * Repositions node labels against their nodes' positions in the layout graph. Both nested classes
 * pick sources alike: when K is an st, labels come from its i and geometries from its C; otherwise
 * K supplies both. SVp centers each label on its node, while SVi moves labels along the
 * node-to-label direction.
 */
namespace E
{
	using zaldaNia.jalsaTro.Algorithms;
	
	/// <summary> This helper class calculates the actual NodeLabel bounds in respect to the
	/// 	preferred places.
	/// 
	/// </summary>
	internal abstract class Ajx
	{
		/// <summary>Layout graph with the labels to be placed.</summary>
		protected AYz cdn;

		/// <summary> <code>Layouter</code> instance used to retrieve the label geometries.
		/// 
		/// </summary>
		protected hY K;

		protected Ajx(AYz a, hY b)
		{
			if (b == null)
			{
				throw new System.ArgumentException("Layouter must not be null");
			}
			if (a == null)
			{
				throw new System.ArgumentException("LayoutGraph must not be null");
			}
			cdn = a;
			K = b;
		}

		public sealed class SVp : Ajx
		{
			public SVp(AYz a, hY b):base(a, b)
			{
			}
			public void G()
			{
				jM c;
				no d;
				if (K is st)
				{
					nn e = ((st)K).i;
					d = ((st)K).C;
					c = e.MR();
				}
				else
				{
					c = K.MR();
					d = K;
				}
				while (c.P)
				{
					object f = c.g();
					AAI g = cdn.a(f);
					// Labels whose owner has no entry in cdn are left untouched.
					if (g == null)
					{
						continue;
					}
					FE h = d.Mv(f);
					double i = h.c;
					double j = h.R;
					// Half of R and c is subtracted, so the label's center lands on the node: node
					// (100,50), label 20×10 gives corner (90,45).
					h.L(g.h1() - j / 2, g.h2() - i / 2);
				}
			}
		}

		public sealed class SVi : Ajx
		{
			public SVi(AYz a, hY b):base(a, b)
			{
			}
			public double U(double a, double b)
			{
				jM c;
				no d;
				if (K is st)
				{
					nn e = ((st)K).i;
					d = ((st)K).C;
					c = e.MR();
				}
				else
				{
					c = K.MR();
					d = K;
				}
				double f = 0;
				while (c.P)
				{
					object g = c.g();
					AAI h = cdn.a(g);
					if (h == null)
					{
						continue;
					}
					FE i = d.Mv(g);
					double j = i.H + i.R / 2;
					double k = i.b + i.c / 2;
					double l = h.h1();
					double m = h.h2();
					double n = l - j;
					double o = m - k;
					double p = Bz.V(n * n + o * o, 0, 79);
					// Skipping p not above 1.5 keeps the later divisions by p away from zero.
					if (!(p > 1.5))
					{
						continue;
					}
					double q = Ajd.U(a, p * b, 'ň', 'Ď');
					f = AYj.o(f, q, 274, 348);
					// The center moves q along the unit direction (n/p, o/p), then converts back
					// to a corner.
					double r = j + q * n / p - i.R / 2;
					double s = k + q * o / p - i.c / 2;
					i.L(r, s);
				}
				return f;
			}
		}
	}
}
