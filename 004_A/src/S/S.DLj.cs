/*
 * Supplies orientation tests, vertex and line comparators, and vertex construction for a single
 * shared instance. Each test first works in doubles from a vertex's b, c and d values, compares
 * the result against an error bound scaled by Precision, and returns the sign when the result lies
 * outside that bound. If the result falls inside the bound, a bound below 1 yields 0, and a larger
 * bound falls back to a test on the DLL values f, e and a. DLn relies on Sh and on the x and y
 * comparators for its bounding box, ray count and orientation.
 */
using System.Collections;

using Dv;

namespace S
{
	/// <summary>
	/// Provides methods for handling straight lines and vertices given in
	/// homogeneous coordinates, with exact fallbacks for robust geometric calculations.
	/// </summary>
	internal sealed class DLj : DLK
	{
		/// <summary>
		/// The singleton.
		/// </summary>
		public static DLj a()
		{
			// The public constructor can still create other instances, so comparisons do not
			// depend on reference identity with this one.
			return Instance;
		}

		public bool wl(DLR[] line, DLR vertex)
		{
			// With ccw true, the DLn keeps the vertex order it is given and stores its computed
			// orientation in cbf, so P returns 1 for an inside vertex when cbf is 0 and for an
			// outside vertex when cbf is 1.
			DLn eoi = new DLn(line, true, this);
			return eoi.P(vertex) > 0;
		}

		public double bl(DLR vertex)
		{
			return vertex.b() / vertex.d();
		}

		public double bu(DLR vertex)
		{
			return vertex.c() / vertex.d();
		}

		public System.Collections.IComparer @as()
		{
			return LineOrder;
		}

		public System.Collections.IComparer at()
		{
			return VertexOrder;
		}

		public System.Collections.IComparer au()
		{
			return XOrder;
		}

		public System.Collections.IComparer av()
		{
			return YOrder;
		}

		/// <summary>
		/// Returns 1, -1 or 0 for the turn from l through m to f, and DLn counts an edge crossing
		/// only when this is negative.
		/// </summary>
		public int Sh(DLR l, DLR m, DLR f)
		{
			double l0 = l.b();
			double l1 = l.c();
			double l2 = l.d();
			double m0 = m.b();
			double m1 = m.c();
			double m2 = m.d();
			double f0 = f.b();
			double f1 = f.c();
			double f2 = f.d();
			double l1m2 = l1 * m2;
			double m1l2 = m1 * l2;
			double l0f2 = l0 * f2;
			double f0l2 = f0 * l2;
			double l0m2 = l0 * m2;
			double m0l2 = m0 * l2;
			double l1f2 = l1 * f2;
			double f1l2 = f1 * l2;
			// Equals ((xm-xl)(yf-yl) - (ym-yl)(xf-xl)) times l2*l2*m2*f2, where x is b/d and y is
			// c/d, so the sign also depends on the signs of m2 and f2.
			double da = (l0m2 - m0l2) * (l1f2 - f1l2) - (l1m2 - m1l2) * (l0f2 - f0l2);
			l1m2 = DLP.NXB.b(l1m2, 0x5C, 0x53);
			m1l2 = DLP.NXB.b(m1l2, 0x287, 0x288);
			l0f2 = DLP.NXB.b(l0f2, 0x10E, 0x101);
			f0l2 = DLP.NXB.b(f0l2, 0x1F8, 0x1F7);
			l0m2 = DLP.NXB.b(l0m2, 0xA9, 0xA6);
			m0l2 = DLP.NXB.b(m0l2, 0x289, 0x286);
			l1f2 = DLP.NXB.b(l1f2, 0x5, 0xA);
			f1l2 = DLP.NXB.b(f1l2, 0x195, 0x19A);
			// The factor 40 and Precision widen the tolerance with the size of the products, so a
			// small da is not trusted.
			double bound = 40 * ((l1m2 + m1l2) * (l0f2 + f0l2) + (l0m2 + m0l2) * (l1f2 + f1l2)) * DLj.Precision;
			if (da > bound)
				return 1;
			if (da < -bound)
				return -1;
			// A near-zero determinant whose bound is below 1 counts as collinear; only larger
			// bounds pay for the DLL test in W.
			if (bound < 1)
				return 0;
			else
				return W(l, m, f);
		}

		/// <summary>
		/// Calculates the exact orientation.
		/// </summary>
		protected int W(DLR l, DLR m, DLR f)
		{
			DLL lx = l.f();
			DLL ly = l.e();
			DLL lw = l.a();
			DLL mx = m.f();
			DLL my = m.e();
			DLL mw = m.a();
			DLL fx = f.f();
			DLL fy = f.e();
			DLL fw = f.a();

			// Repeats the test of Sh on f, e and a, combining the same six cross terms, and
			// returns the result of bx.
			DLL w1 = mx.bT(lw).bV(lx.bT(mw));
			DLL w2 = my.bT(lw).bV(ly.bT(mw));
			return w2.bT(lx.bT(fw).bV(fx.bT(lw))).bx(w1.bT(ly.bT(fw).bV(fy.bT(lw))));
		}

		public DLu wN(DLR b, DLR e)
		{
			return new DLu(b, e, this);
		}

		public DLR bk(DR u)
		{
			return wx(u.S, u.J);
		}

		/// <summary>
		/// Returns a vertex.
		/// </summary>
		/// <param name="w">x coordinate.</param>
		/// <param name="z">y coordinate.</param>
		public DLR wx(double w, double z)
		{
			// For example, if ToFraction and Y give 5/2 and 3/4, pz is 2, and the vertex is built
			// from the pairs 5 and 2, 3 and 1, and 1 and 4.
			long[] y = Y(ToFraction(w, 100));
			long[] x = Y(ToFraction(z, 100));
			long pz = c(y[1], x[1]);
			DLL Px = ToNumber(y[0]);
			DLL Py = ToNumber(y[1] / pz);
			DLL Pw = ToNumber(x[0]);
			DLL Pz = ToNumber(x[1] / pz);
			return new DLR(Px.bT(Pz), Pw.bT(Py), Py.bT(ToNumber(x[1])));
		}

		private static DLL ToNumber(long qnp) { return new DLD(qnp); }

		public int wj(DLu l, DLR m)
		{
			return Sh(l.d(), l.b(), m);
		}

		public bool SC(DLR l, DLR m, DLR f)
		{
			return Sh(l, m, f) < 0;
		}

		public bool Sy(DLR l, DLR m, DLR f)
		{
			return Sh(l, m, f) > 0;
		}

		public bool SG(DLR l, DLR m, DLR f)
		{
			return (Sh(l, m, f) == 0);
		}

		public DR bm(DLR l)
		{
			return new DR(bl(l), bu(l));
		}

		/// <summary>
		/// Reduces the fraction to lowest terms.
		/// </summary>
		internal static long[] Y(long[] arr)
		{
			// Changes arr in place and returns that same array. From wx the denominator is 100, so
			// iu is at least 1.
			long iu = c(arr[0], arr[1]);
			arr[0] /= iu;
			arr[1] /= iu;
			return arr;
		}

		/// <summary>
		/// Euclidean greatest common divisor; c(12, 18) is 6, and a zero second argument returns
		/// the first as a non-negative value.
		/// </summary>
		internal static long c(long o, long r)
		{
			// o9 holds the running remainder, and the loop stops once it reaches zero.
			long p, m = o, o9 = r;
			for (; ; )
			{
				if (o9 != 0)
				{
					p = m;
					m = o9;
					o9 = p % o9;
					continue;
				}
				return System.Math.Abs(m);
			}
		}

		private static long[] ToFraction(double value, int g)
		{
			long[] ii = new long[2];
			// The denominator is always 100, and Y may then reduce the fraction.
			ii[0] = eC.DD(value * g);
			ii[1] = g;
			return ii;
		}

		public DLj()
		{
		}
		static readonly DLj Instance = new DLj();
		static readonly double Precision = Dez.P(0.5, 52d, 302, 277);

		/// <summary>
		/// Comparator that compares vertices by their x coordinate,
		/// then by their y coordinate.
		/// </summary>
		static readonly IComparer VertexOrder = new VertexComparator();

		/// <summary>
		/// Comparator that compares vertices by their x coordinate.
		/// </summary>
		static readonly IComparer XOrder = new XComparator();

		/// <summary>
		/// Comparator that compares vertices by their y coordinate.
		/// </summary>
		static readonly IComparer YOrder = new YComparator();

		static readonly IComparer LineOrder = new LineComparator();

		internal sealed class XComparator : IComparer, NG
		{
			public int Compare(object o1, object o2)
			{
				DLR v1 = (DLR)o1;
				DLR v2 = (DLR)o2;
				// Compares b1/d1 with b2/d2 by cross-multiplying, which avoids division.
				double s = v1.b() * v2.d();
				double t = v2.b() * v1.d();
				double d = s - t;
				s = DLP.NXB.b(s, 0xE5, 0xEA);
				t = DLP.NXB.b(t, 0x1BE, 0x1B1);
				double b = 4 * (s + t) * DLj.Precision;
				if (d > b)
					return 1;
				if (d < -b)
					return -1;
				// Ties within a small bound are equal; otherwise the f and a values settle the
				// order.
				if (b < 1)
					return 0;
				else
				{
					DLL q = v1.f().bT(v2.a());
					DLL r = v2.f().bT(v1.a());
					return q.bx(r);
				}
			}

			public XComparator() { }
		}
		internal sealed class YComparator : IComparer, NG
		{
			public int Compare(object o1, object o2)
			{
				DLR v1 = (DLR)o1;
				DLR v2 = (DLR)o2;
				// This matches XComparator but uses c and e in place of b and f.
				double s = v1.c() * v2.d();
				double t = v2.c() * v1.d();
				double d = s - t;
				s = DLP.NXB.b(s, 0x14D, 0x142);
				t = DLP.NXB.b(t, 0x246, 0x249);
				double b = 4 * (s + t) * DLj.Precision;
				if (d > b)
					return 1;
				if (d < -b)
					return -1;
				if (b < 1)
					return 0;
				else
				{
					DLL q = v1.e().bT(v2.a());
					DLL r = v2.e().bT(v1.a());
					return q.bx(r);
				}
			}

			public YComparator() { }
		}
		internal sealed class VertexComparator : IComparer, NG
		{
			public int Compare(object o1, object o2)
			{
				DLR v1 = (DLR)o1;
				DLR v2 = (DLR)o2;
				double s = v1.b() * v2.d();
				double t = v2.b() * v1.d();
				double d = s - t;
				s = DLP.NXB.b(s, 0x323, 0x32C);
				t = DLP.NXB.b(t, 0x2B1, 0x2BE);
				double b = 4 * (s + t) * DLj.Precision;
				if (d > b)
					return 1;
				if (d < -b)
					return -1;
				// The y values are checked only when the x values tie within a bound below 1, so y
				// can decide the order without any DLL work.
				if (b < 1)
				{
					s = v1.c() * v2.d();
					t = v2.c() * v1.d();
					d = s - t;
					s = DLP.NXB.b(s, 0x32, 0x3D);
					t = DLP.NXB.b(t, 0xC1, 0xCE);
					b = 4D * (s + t) * DLj.Precision;
					if (d > b)
						return 1;
					if (d < -b)
						return -1;
					if (b < 1)
						return 0;
				}
				// This is reached when either bound is 1 or more; the DLL x test goes first, and
				// the DLL y test breaks its ties.
				DLL n = v1.f().bT(v2.a());
				DLL p = v2.f().bT(v1.a());
				int c = n.bx(p);
				if (c != 0)
				{
					return c;
				}
				else
				{
					DLL q = v1.e().bT(v2.a());
					DLL r = v2.e().bT(v1.a());
					return q.bx(r);
				}
			}
			public VertexComparator() { }
		}

		/// <summary>
		/// A Comparator that orders straight lines, placing lines whose
		/// first coefficient is zero before all others.
		/// </summary>
		internal sealed class LineComparator : IComparer, NG
		{
			public int Compare(object o1, object o2)
			{
				DLu line1 = (DLu)o1;
				DLu line2 = (DLu)o2;
				DLL m1 = line1.c();
				DLL m2 = line2.c();
				DLL b1 = line1.e();
				DLL b2 = line2.e();

				// A line whose c().wu() is 0 compares greater than every other line, so such lines
				// sort last; two of them compare equal.
				bool i1 = m1.wu() == 0;
				bool i2 = m2.wu() == 0;

				if (i1 && i2)
					return 0;
				if (i1 && !i2)
					return 1;
				if (i2 && !i1)
					return -1;

				int c = b1.bT(m2).bx(b2.bT(m1));

				// As with cross-multiplied fractions, the order of the cross terms is reversed
				// when the two wu values have opposite signs.
				if (m1.wu() * m2.wu() < 0)
				{
					return -c;
				}
				else
				{
					return c;
				}
			}

			public LineComparator() { }
		}
	}
}
