/*
 * Supplies geometric predicates and conversions for points held in homogeneous form (x, y, w)
 * through a shared instance returned by S(). Each sign test first works in doubles with a rounding
 * bound scaled by Epsilon. It falls back to exact products of the points' OBS values only when the
 * result lies within that bound and the bound is at least 1. Z turns doubles into exact points
 * over a common denominator, F and V turn them back, and the nested comparators order points and
 * segment directions with the same filtered-then-exact scheme.
 */
using System;

namespace A
{
	
	internal class CES : WBS
	{
		private static readonly CES instance = new CES();
		[System.Runtime.CompilerServices.SpecialName]
		public static CES S()
		{
			return instance;
		}

		public virtual bool SE(NES[] polygon, NES point)
		{
			PES test = new PES(polygon, true, this);
			// A positive result from PES.P counts as inside, so zero and negative results both
			// give false.
			return test.P(point) > 0;
		}

		public virtual double F(NES point)
		{
			return point.P() / point.T();
		}

		public virtual double V(NES point)
		{
			return point.L() / point.T();
		}

		/// <summary>
		/// 2^-52 is the gap between 1 and the next double; it scales the rounding bounds in H and
		/// in the comparators.
		/// </summary>
		private static readonly double Epsilon = System.Math.Pow(0.5, 52);

		/// <summary>
		/// Comparator for points by x-coordinate, then by y-coordinate. </summary>
		private static readonly System.Collections.IComparer XThenYOrder = new EES();

		/// <summary>
		/// Comparator for points by x-coordinate. </summary>
		private static readonly System.Collections.IComparer XOrder = new XBS();

		/// <summary>
		/// Comparator for points by y-coordinate. </summary>
		private static readonly System.Collections.IComparer YOrder = new BES();

		/// <summary>
		/// Comparator for the directions of segments. </summary>
		private static readonly System.Collections.IComparer SegmentOrder = new SES();


		[System.Runtime.CompilerServices.SpecialName]
		public virtual System.Collections.IComparer EE()
		{
			return SegmentOrder;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual System.Collections.IComparer M()
		{
			return XThenYOrder;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual System.Collections.IComparer D()
		{
			return XOrder;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual System.Collections.IComparer J()
		{
			return YOrder;
		}

		/// <summary>
		/// Returns a value whose sign is that of the orientation determinant: for (0,0,1), (1,0,1),
		/// (0,1,1) it computes d = (0-1)*(0-1) - 0*0 = 1, far above s = 40*2^-52, so the
		/// counter-clockwise triple gives 1.
		/// </summary>
		public virtual int H(NES p, NES q, NES r)
		{
			// note that coordinates x,y are stored as fractions:
			// x=x/w
			// y=y/w

			double px = p.P();
			double py = p.L();
			double pw = p.T();
			double qx = q.P();
			double qy = q.L();
			double qw = q.T();
			double rx = r.P();
			double ry = r.L();
			double rw = r.T();

			double pxqw = px * qw;
			double qxpw = qx * pw;
			double pxrw = px * rw;
			double rxpw = rx * pw;
			double pyqw = py * qw;
			double qypw = qy * pw;
			double pyrw = py * rw;
			double rypw = ry * pw;

			double d = (pxqw - qxpw) * (pyrw - rypw) - (pxrw - rxpw) * (pyqw - qypw);

			pxqw = System.Math.Abs(pxqw);
			qxpw = System.Math.Abs(qxpw);
			pxrw = System.Math.Abs(pxrw);
			rxpw = System.Math.Abs(rxpw);
			pyqw = System.Math.Abs(pyqw);
			qypw = System.Math.Abs(qypw);
			pyrw = System.Math.Abs(pyrw);
			rypw = System.Math.Abs(rypw);

			// The bound is built from the magnitudes of the same eight products; outside it the
			// double sign of d is taken as correct.
			double s = 40 * ((pxqw + qxpw) * (pyrw + rypw) + (pxrw + rxpw) * (pyqw + qypw)) * Epsilon;

			if (d > s)
			{
				return 1;
			}
			else if (d < -s)
			{
				return -1;
			}
			else if (s < 1)
			{
				// With |d| inside a bound below 1 the points are reported collinear; a bound of 1
				// or more goes on to the exact test.
				return 0;
			}
			// we cannot decide without method more exact

			return S(p, q, r);
		}

		/// <summary>
		/// du1 and du2 are q minus p over a common w, and comparing du2*(px*rw - rx*pw) with
		/// du1*(py*rw - ry*pw) has the same sign as d in H.
		/// </summary>
		protected virtual int S(NES p, NES q, NES r)
		{
			OBS u1 = p.K();
			OBS v1 = p.R();
			OBS w1 = p.S();
			OBS u2 = q.K();
			OBS v2 = q.R();
			OBS w2 = q.S();
			OBS u3 = r.K();
			OBS v3 = r.R();
			OBS w3 = r.S();
			OBS du1 = u2.Z(w1).I(u1.Z(w2));
			OBS du2 = v2.Z(w1).I(v1.Z(w2));
			return du2.Z(u1.Z(w3).I(u3.Z(w1))).D(du1.Z(v1.Z(w3).I(v3.Z(w1))));
		}

		public virtual LES BE(NES start, NES end)
		{
			return new LES(start, end, this);
		}

		public virtual NES Q(RY point)
		{
			return Z(point.S, point.P);
		}

		/// <summary>
		/// Works in hundredths: each coordinate becomes n/100 through MAC.L, is reduced, and both
		/// are put over the lcm of the denominators. E.g. 50/100 and 25/100 reduce to 1/2 and 1/4,
		/// their gcd is 2, so w1 = 1, w2 = 2 and the point is (2, 1, 4), i.e. (0.5, 0.25).
		/// </summary>
		public virtual NES Z(double x, double y)
		{
			long[] s = S(ToFraction(x, 100));
			long[] p = S(ToFraction(y, 100));

			long s100 = S(s[1], p[1]);

			OBS v1 = CreateNumber(s[0]);
			OBS w1 = CreateNumber(s[1] / s100);

			OBS v2 = CreateNumber(p[0]);
			OBS w2 = CreateNumber(p[1] / s100);

			OBS u1 = v1.Z(w2);
			OBS u2 = v2.Z(w1);
			OBS w3 = w1.Z(CreateNumber(p[1]));
			return new NES(u1, u2, w3);
		}

		private static OBS CreateNumber(long value)
		{
			return new GBS(value);
		}

		public virtual int U(LES segment, NES point)
		{

			return H(segment.T(), segment.P(), point);
		}

		public virtual bool O(NES p, NES q, NES r)
		{
			return H(p, q, r) < 0;
		}

		public virtual bool G(NES p, NES q, NES r)
		{
			return H(p, q, r) > 0;
		}

		public virtual bool W(NES p, NES q, NES r)
		{
			return H(p, q, r) == 0;
		}

		public virtual RY I(NES point)
		{
			return new RY(F(point), V(point));
		}

		/// <summary>
		/// Reduces the pair in place and returns the same array; the absolute gcd keeps the sign on
		/// each part, e.g. [0, 100] becomes [0, 1].
		/// </summary>
		internal static long[] S(long[] fraction)
		{
			long d = Math.Abs(S(fraction[0], fraction[1]));
			fraction[0] = fraction[0] / d;
			fraction[1] = fraction[1] / d;
			return fraction;
		}

		/// <summary>
		/// Euclid's algorithm; the result can be negative for negative inputs, and gcd(x, 0) is x.
		/// </summary>
		internal static long S(long first, long second)
		{
			long a;
			long b = first, r = second;
			while (r != 0)
			{
				a = b;
				b = r;
				r = a % r;
			}
			return b;
		}

		private static long[] ToFraction(double value, int denominator)
		{
			long[] l = new long[2];
			l[0] = MAC.L(value * denominator);
			l[1] = denominator;
			return l;
		}

		/// <summary>
		/// Compares points by their x-coordinate.
		/// </summary>
		internal class XBS : System.Collections.IComparer, TLE.GPE
		{
			/// <summary>
			/// Compares x/w as px*qw against qx*pw, which keeps the order because NES makes nonzero
			/// w positive. Within the bound it answers equal if the bound is below 1, else uses
			/// exact products.
			/// </summary>
			public virtual int Compare(object a, object b)
			{
				NES p = (NES)a;
				NES q = (NES)b;

				double pxqq = p.P() * q.T();
				double qxpq = q.P() * p.T();

				double d = pxqq - qxpq;
				pxqq = System.Math.Abs(pxqq);
				qxpq = System.Math.Abs(qxpq);

				double s = 4 * (pxqq + qxpq) * CES.Epsilon;
				if (d > s)
				{
					return 1;
				}
				else if (d < -s)
				{
					return -1;
				}
				else if (s < 1)
				{
					return 0;
				}

				OBS v1 = p.K().Z(q.S());
				OBS v2 = q.K().Z(p.S());
				return v1.D(v2);
			}
		}

		/// <summary>
		/// Compares points by their y-coordinate.
		/// </summary>
		internal class BES : System.Collections.IComparer, TLE.GPE
		{
			/// <summary>
			/// The XBS scheme applied to y/w.
			/// </summary>
			public virtual int Compare(object a, object b)
			{
				NES p = (NES)a;
				NES q = (NES)b;

				double pxqq = p.L() * q.T();
				double qxpq = q.L() * p.T();

				double d = pxqq - qxpq;
				pxqq = System.Math.Abs(pxqq);
				qxpq = System.Math.Abs(qxpq);

				double s = 4 * (pxqq + qxpq) * CES.Epsilon;
				if (d > s)
				{
					return 1;
				}
				else if (d < -s)
				{
					return -1;
				}
				else if (s < 1)
				{
					return 0;
				}

				OBS v1 = p.R().Z(q.S());
				OBS v2 = q.R().Z(p.S());
				return v1.D(v2);
			}
		}

		/// <summary>
		/// Compares points by their x-coordinate, then by their y-coordinate.
		/// </summary>
		internal class EES : System.Collections.IComparer, TLE.GPE
		{
			/// <summary>
			/// y is tried in doubles only after x ties under a bound below 1; any undecided case,
			/// including an x bound of 1 or more, is settled exactly on x, then y.
			/// </summary>
			public virtual int Compare(object a, object b)
			{
				NES p = (NES)a;
				NES q = (NES)b;

				double pxqq = p.P() * q.T();
				double qxpq = q.P() * p.T();

				double d = pxqq - qxpq;
				pxqq = System.Math.Abs(pxqq);
				qxpq = System.Math.Abs(qxpq);

				double s = 4 * (pxqq + qxpq) * CES.Epsilon;
				if (d > s)
				{
					return 1;
				}
				else if (d < -s)
				{
					return -1;
				}
				else if (s < 1)
				{
					double pyqq = p.L() * q.T();
					double qypq = q.L() * p.T();

					d = pyqq - qypq;
					pyqq = System.Math.Abs(pyqq);
					qypq = System.Math.Abs(qypq);

					s = 4 * (pyqq + qypq) * CES.Epsilon;

					if (d > s)
					{
						return 1;
					}
					else if (d < -s)
					{
						return -1;
					}
					else if (s < 1)
					{
						return 0;
					}
				}

				OBS v1 = p.K().Z(q.S());
				OBS v2 = q.K().Z(p.S());
				int cmp = v1.D(v2);
				if (cmp != 0)
				{
					return cmp;
				}

				OBS v3 = p.R().Z(q.S());
				OBS v4 = q.R().Z(p.S());
				return v3.D(v4);
			}
		}

		/// <summary>
		/// Compares the directions of segments.
		/// </summary>
		internal class SES : System.Collections.IComparer, TLE.GPE
		{
			/// <summary>
			/// Orders by V/U through pV*qU against qV*pU; opposite U signs flip that inequality,
			/// hence the negation. E.g. (1,1) against (-1,-2): -1 against -2 gives r3 &gt; 0,
			/// negated, so slope 1 comes first.
			/// </summary>
			public virtual int Compare(object a, object b)
			{
				LES p = (LES)a;
				LES q = (LES)b;
				OBS pqU = p.L();
				OBS pqV = p.R();
				OBS qpU = q.L();
				OBS qpV = q.R();

				// Segments with a zero first component go after all others. Two such segments
				// compare equal.
				bool ptZero = pqU.Q() == 0;
				bool qqZero = qpU.Q() == 0;

				if (qqZero)
				{
					if (ptZero)
					{
						return 0;
					}
					else
					{
						return -1;
					}
				}
				else if (ptZero)
				{
					return 1;
				}

				int r3 = pqV.Z(qpU).D(qpV.Z(pqU));
				if (pqU.Q() * qpU.Q() < 0)
				{
					return -r3;
				}
				return r3;
			}
		}
	}
}
