/*
 * An immutable record aeF holding one okf value, one okB and six doubles, each read back through
 * an accessor.
 */
namespace K
{
	internal static class owC
	{
		internal sealed class aeF
		{
			public oEx e()
			{
				return F;
			}

			public okB a()
			{
				return m;
			}

			public double g()
			{
				return Q;
			}

			public double f()
			{
				return s;
			}

			public double d()
			{
				return y;
			}

			public double h()
			{
				return n;
			}

			public double c()
			{
				return U;
			}

			public double b()
			{
				return i;
			}

			private readonly oEx F;

			private readonly okB m;

			private readonly double n;

			private readonly double U;

			private readonly double i;

			private readonly double Q;

			private readonly double s;

			private readonly double y;

			/// <summary>
			/// The constructor arguments l, o, p, q, r and t come back from h, c, b, g, f and d
			/// respectively, not in declaration order.
			/// </summary>
			public aeF(okf j, okB k, double l, double o, double p, double q, double r, double t)
			{
				F = j;
				m = k;
				n = l;
				U = o;
				i = p;
				Q = q;
				s = r;
				y = t;
			}
		}
	}
}
