using System;
using System.Collections;

namespace E
{
	/// <summary>
	/// Contains a pair of points and the direction from the one to the other.
	/// </summary>
	internal sealed class Aco
	{
		/// <summary>
		/// Used for the lexicographic order of the ends and for the orientation tests against other
		/// segments.
		/// </summary>
		private readonly AcF kernel;

		private readonly Acn p;
		private readonly Acn q;
		/// <summary>
		/// min and max hold the ends in lexicographic order, so kd(Acn) can check that a collinear
		/// point lies between them without knowing which end is which.
		/// </summary>
		private readonly Acn min;
		private readonly Acn max;
		private readonly AcY directionX;
		private readonly AcY directionY;

		public Aco(Acn p, Acn q, AcF kern)
		{
			this.p = p;
			this.q = q;
			// Cross-multiplying by the weights gives a direction scaled by both weights, with no
			// division. Zero in both components means the ends coincide, as a() tests.
			directionX = q.f().kT(p.a()).ki(p.f().kT(q.a()));
			directionY = q.e().kT(p.a()).ki(p.e().kT(q.a()));

			kernel = kern;
			if (kernel.at().Compare(p, q) < 0)
			{
				min = p;
				max = q;
			}
			else
			{
				min = q;
				max = p;
			}
		}

		/// <summary> Returns the one end of this segment. </summary>
		public Acn d()
		{
			return p;
		}

		/// <summary> Returns the other end of this segment. </summary>
		public Acn b()
		{
			return q;
		}

		/// <summary>
		/// Returns the x component of the direction from the one end to the other.
		/// </summary>
		public AcY c()
		{
			return directionX;
		}

		/// <summary>
		/// Returns the y component of the direction from the one end to the other.
		/// </summary>
		public AcY e()
		{
			return directionY;
		}

		/// <summary> Checks if this segment is a point. </summary>
		public bool a()
		{
			return (directionX.RE() == 0) && (directionY.RE() == 0);
		}

		/// <summary>
		/// Checks if there is a point in this segment that equals p.
		/// </summary>
		public bool kd(Acn p)
		{
			if (a())
			{
				// A degenerate segment contains p only if its single point equals p.
				return AFp.SnC.B<object, object>(this.p, p, 434, 429);
			}

			Acn p0 = d();
			Acn p1 = b();

			// p must first be collinear with the ends; the bounding test below alone would accept
			// points off the line.
			if (kernel.bv(p0, p1, p) == 0)
			{
				return ((kernel.at()).Compare(min, p) <= 0) &&
					((kernel.at()).Compare(p, max) <= 0);
			}
			return false;
		}

		/// <summary>
		/// Checks if this segment intersects r.
		/// </summary>
		/// <returns>true If this segment intersects r (including endpoints).</returns>
		public bool kd(Aco r)
		{
			if (a())
			{
				return r.kd(p);
			}
			else if (r.a())
			{
				return kd(r.p);
			}
			else
			{
				int s1 = kernel.RY(this, r.d());
				int s2 = kernel.RY(this, r.b());
				int s3 = kernel.RY(r, d());
				int s4 = kernel.RY(r, b());

				// Both ends of r are on this segment's line, so the sign tests cannot decide. An
				// overlap exists iff some end of one segment lies on the other.
				if (s1 == 0 && s2 == 0)
				{
					// Both segments lie on one line.
					if (r.kd(d()))
						return true;

					if (r.kd(b()))
						return true;

					if (kd(r.d()))
						return true;

					return kd(r.b());
				}

				// Both ends of r are strictly on one side, because the case where both are 0 was
				// handled above. A 0 in only one of s1 and s2 means r touches the line and falls
				// through to the second test.
				if (s1 == s2)
				{
					return false;
				}
				// A 0 here means an end of this segment touches r's line, which counts as an
				// intersection.
				return s3 != s4;
			}
		}

		/// <summary>
		/// Returns the intersection point of this segment and r or
		/// null if they do not intersect.
		/// </summary>
		public Acn o(Aco r)
		{
			Acn p0 = p;
			Acn p1 = q;
			Acn p2 = r.d();
			Acn p3 = r.b();

			if (a())
			{
				if (r.kd(p0))
				{
					return p0;
				}
				return null;
			}
			else if (r.a())
			{
				if (kd(p2))
				{
					return p2;
				}
				return null;
			}
			else
			{
				int s1 = kernel.RY(this, r.d());
				int s2 = kernel.RY(this, r.b());
				int s3 = kernel.RY(r, d());
				int s4 = kernel.RY(r, b());
				// For collinear overlap there is no single crossing point. The first shared end
				// found is returned, in the order p, q, then r's ends.
				if (s1 == 0 && s2 == 0)
				{
					if (r.kd(p0))
					{
						return p0;
					}

					if (r.kd(p1))
					{
						return p1;
					}

					if (kd(p2))
					{
						return p2;
					}

					if (kd(p3))
					{
						return p3;
					}
					return null;
				}

				if (s1 == s2)
				{
					return null;
				}

				if (s3 == s4)
				{
					return null;
				}

				// Reached only after the sign tests prove a crossing, so l never meets the
				// parallel case from here.
				return l(r);
			}
		}

		/// <summary>
		/// Delivers the lazy rep of the segment intersection point
		/// with r, not checking if the two segments actually intersect.
		/// </summary>
		public Acn l(Aco r)
		{
			Acn p0 = p;
			Acn p1 = q;
			Acn p2 = r.d();
			Acn p3 = r.b();

			// This is zero exactly when the two directions are parallel, including when either
			// segment is a point.
			AcY denominator = directionY.kT(r.c()).
				ki(r.e().kT(directionX));


			if (denominator.RE() == 0)
			{
				// Parallel, not intersecting
				return null;
			}

			AcY d1 = p1.f().kT(p0.e()).
				ki(p0.f().kT(p1.e()));
			AcY d2 = p3.f().kT(p2.e()).
				ki(p2.f().kT(p3.e()));


			AcY rnumerator = d2.kT(directionX).ki(d1.kT(r.c()));
			AcY snumerator = d2.kT(directionY).ki(d1.kT(r.e()));
			// The result is a homogeneous point whose weight is the denominator. Nothing is
			// divided, so the result stays exact.
			return new Acn(rnumerator, snumerator, denominator);
		}

		public override bool Equals(object o)
		{
			if (o == this)
			{
				return true;
			}
			else if (o is Aco)
			{
				Aco se = (Aco)o;
				// Equality depends on direction, so p-q and q-p are different segments. The hash
				// below is order-dependent to match.
				return AFp.SnC.B<object, object>(se.d(), p, 122, 101) &&
					AFp.SnC.B<object, object>(se.b(), q, 135, 152);
			}
			return false;
		}

		public override int GetHashCode()
		{
			return 31 * p.GetHashCode() + q.GetHashCode();
		}

		public override String ToString()
		{
			return new System.Text.StringBuilder().
				Append("[S: ").Append(p).
				Append(" - T:").Append(q).
				Append(']').ToString();
		}
	}

	/// <summary>
	/// This is an exact kernel.
	/// Implements the predicates and constructions needed in various algorithms.
	/// 
	/// All clients use the same instance.
	/// 
	/// Uses floating point filters with an exact fallback.
	/// </summary>
	internal sealed class AcI : AcF
	{
		private static readonly AcI INSTANCE = new AcI();

		/// <summary>
		/// The bound below is a multiple of this value. A floating-point result is trusted only
		/// when it lies farther than that bound from zero.
		/// </summary>
		private static readonly double EPSILON = AF.c(0.5, 52d, 'Ð', 195);

		private static readonly IComparer LEXICOGRAPHIC_COMPARATOR = new AcI.LexicographicComparer();
		private static readonly IComparer X_COMPARATOR = new AcI.XComparer();
		private static readonly IComparer Y_COMPARATOR = new AcI.YComparer();
		private static readonly IComparer DIRECTION_COMPARATOR = new AcI.DirectionComparer();

		/// <summary>
		/// Returns the shared instance of this class.
		/// </summary>
		public static AcI a()
		{
			return INSTANCE;
		}

		/// <summary>
		/// Checks p against the polygon testPolygon, which is given in clockwise order.
		/// </summary>
		/// <returns>true iff AcM.pw classifies p with a positive value.</returns>
		public bool RH(Acn[] testPolygon, Acn p)
		{
			AcM pr = new AcM(testPolygon, true, this);
			return pr.pw(p) > 0;
		}

		/// <summary>
		/// Get the x coordinate of p as a double.
		/// </summary>
		public double kH(Acn p)
		{
			return p.b() / p.d();
		}

		/// <summary>
		/// Get the y coordinate of p as a double.
		/// </summary>
		public double kE(Acn p)
		{
			return p.c() / p.d();
		}

		/// <summary>
		/// Compares two segments by their directions.
		/// </summary>
		public IComparer @as()
		{
			return DIRECTION_COMPARATOR;
		}

		/// <summary>
		/// Compares two points lexicographically, first by x and then by y.
		/// </summary>
		public IComparer at()
		{
			return LEXICOGRAPHIC_COMPARATOR;
		}

		/// <summary>
		/// Compares two points by comparing x coordinates.
		/// </summary>
		public IComparer au()
		{
			return X_COMPARATOR;
		}

		/// <summary>
		/// Compares two points by comparing y coordinates.
		/// </summary>
		public IComparer av()
		{
			return Y_COMPARATOR;
		}

		/// <summary>
	/// Compares p3 with the line through p1 and p2.
	/// </summary>
	/// <returns>The sign of the orientation determinant of p1, p2 and p3;
	/// 0 iff p1,p2,p3 are collinear.</returns>
	public int bv(Acn p1, Acn p2, Acn p3)
		{
			double px1 = p1.b();
			double py1 = p1.c();
			double pw1 = p1.d();

			double px2 = p2.b();
			double py2 = p2.c();
			double pw2 = p2.d();

			double px3 = p3.b();
			double py3 = p3.c();
			double pw3 = p3.d();

			double term0 = py1 * pw2;
			double term1 = py2 * pw1;
			double term2 = px1 * pw3;
			double term3 = px3 * pw1;
			double term4 = px1 * pw2;
			double term5 = px2 * pw1;
			double term6 = py1 * pw3;
			double term7 = py3 * pw1;
			// This is the orientation determinant in homogeneous form, evaluated in doubles. The
			// sign is decided in floating point only if det is outside [-pi, pi].
			double det = (term4 - term5) * (term6 - term7) - (term0 - term1) * (term2 - term3);

			term0 = Bz.V(term0, 65, 17);
			term1 = Bz.V(term1, 857, 777);
			term2 = Bz.V(term2, 399, 479);
			term3 = Bz.V(term3, 365, 317);
			term4 = Bz.V(term4, 730, 650);
			term5 = Bz.V(term5, 789, 837);
			term6 = Bz.V(term6, 264, 344);
			term7 = Bz.V(term7, 673, 753);

			double pi =
				40 * ((term0 + term1) * (term2 + term3) + (term4 + term5)
				* (term6 + term7)) * EPSILON;

			if (det > pi)
			{
				return 1;
			}
			else if (det < -pi)
			{
				return -1;
			}
			else if (pi < 1.0)
			{
				return 0;
			}
			else
			{
				// Fall back to exact calculation
				return F(p1, p2, p3);
			}
		}

		/// <summary>
		/// Computes the orientation of p1, p2 and p3 exactly.
		/// </summary>
		protected int F(Acn p1, Acn p2, Acn p3)
		{
			AcY x1 = p1.f();
			AcY y1 = p1.e();
			AcY w1 = p1.a();
			AcY x2 = p2.f();
			AcY y2 = p2.e();
			AcY w2 = p2.a();
			AcY x3 = p3.f();
			AcY y3 = p3.e();
			AcY w3 = p3.a();
			AcY dd = x2.kT(w1).ki(x1.kT(w2));
			AcY ei = y2.kT(w1).ki(y1.kT(w2));
			// The sign comes from the exact comparison kN, so this result does not depend on
			// rounding.
			return ei.kT(x1.kT(w3).ki(x3.kT(w1))).
				kN(dd.kT(y1.kT(w3).ki(y3.kT(w1))));
		}

		/// <summary>
		/// Delivers a toplevel representation for a directed segment.
		/// </summary>
		public Aco Ru(Acn p1, Acn p2)
		{
			return new Aco(p1, p2, this);
		}

		/// <summary>
		/// Delivers a toplevel representation for the point p.
		/// </summary>
		public Acn kL(Ah p)
		{
			return RN(p.n, p.U);
		}


		/// <summary>
		/// Delivers the rational point corresponding to the coordinates x and y.
		/// </summary>
		public Acn RN(double x, double y)
		{
			// Coordinates are kept to a grid of 1/100. For example, x = 0.25 becomes {25, 100} and
			// is normalized to {1, 4}.
			int maxVal = 100;
			long[] bx = P(A(x, maxVal));
			long[] by = P(A(y, maxVal));

			// With y = 0.5 giving {1, 2}, div = gcd(4, 2) = 2. The point becomes (1*1, 1*2,
			// 4*2/2... see next line) over a shared weight.
			long div = F(bx[1], by[1]);


			AcY cx = r(bx[0]);
			AcY cy = r(bx[1] / div);
			AcY cx2 = r(by[0]);
			AcY cy2 = r(by[1] / div);
			// For the example this gives (1, 2, 4), which is x = 1/4 and y = 2/4. Using one weight
			// for both coordinates keeps them exact.
			return new Acn(cx.kT(cy2), cx2.kT(cy), cy.kT(r(by[1])));
		}

		/// <summary>
		/// Delivers an implementation of the toplevel class AcY corresponding
		/// to val.
		/// </summary>
		private static AcY r(long val)
		{
			return new Acj(val);
		}

		/// <summary>
		/// Passes p3 to the region checking function of s.
		/// </summary>
		public int RY(Aco s, Acn p3)
		{
			return bv(s.d(), s.b(), p3);
		}

		/// <summary>
		/// Checks if p3 lies to the left of the vector p1->p2.
		/// </summary>
		/// <returns>true iff p3 is to the strictly left of the line through p1 and p2.</returns>
		public bool bq(Acn p1, Acn p2, Acn p3)
		{
			return bv(p1, p2, p3) < 0;
		}

		/// <summary>
		/// Checks if p3 lies to the right of the vector p1->p2.
		/// </summary>
		/// <returns>iff p3 is to the strictly right of the line through p1 and p2.</returns>
		public bool bx(Acn p1, Acn p2, Acn p3)
		{
			return bv(p1, p2, p3) > 0;
		}

		/// <summary>
		/// Checks if p3 lies on the straight line through p1 and p2.
		/// </summary>
		public bool bO(Acn p1, Acn p2, Acn p3)
		{
			return bv(p1, p2, p3) == 0;
		}

		public Ah kC(Acn c)
		{
			return new Ah(kH(c), kE(c));
		}

		/// <summary>
		/// Normalizes the content of b and returns it.
		/// </summary>
		internal static long[] P(long[] b)
		{
			// b[1] is always rel (100) here, so the gcd is never zero and the divisions cannot
			// fail. A zero numerator normalizes to {0, 1}.
			long gcd = F(b[0], b[1]);
			b[0] /= gcd;
			b[1] /= gcd;
			return b;
		}

		/// <summary>
		/// Returns the greatest common divisor of res0 and res1.
		/// </summary>
		internal static long F(long res0, long res1)
		{
			long rest;
			// This is Euclid's algorithm, for example F(25, 100) gives 25.
			while (res1 != 0)
			{
				rest = res0;
				res0 = res1;
				res1 = rest % res1;
			}
			return Math.Abs(res0);
		}

		/// <summary>
		/// Returns {x*rel, rel}.
		/// </summary>
		private static long[] A(double x, int rel)
		{
			long[] bi = new long[2];
			bi[0] = jA.z(x*rel);
			bi[1] = rel;
			return bi;
		}

		public AcI(){}

		/// <summary>
		/// Compares two points by their x coordinates.
		/// </summary>
		internal sealed class XComparer : IComparer, AB.Sq
		{
			public int Compare(object o1, object o2)
			{
				Acn p1 = (Acn)o1;
				Acn p2 = (Acn)o2;
				// The x values are compared as x1*w2 against x2*w1, which avoids division. The
				// same error-bound filter as in bv decides first.
				double a1 = p1.b() * p2.d();
				double a2 = p2.b() * p1.d();
				double diff = a1 - a2;
				a1 = Bz.V(a1, 540, 588);
				a2 = Bz.V(a2, 964, 916);
				double bound = 4 * (a1 + a2) * EPSILON;
				if (diff > bound)
				{
					return 1;
				}
				else if (diff < -bound)
				{
					return -1;
				}
				else if (bound < 1.0)
				{
					return 0;
				}
				AcY e1 = p1.f().kT(p2.a());
				AcY e2 = p2.f().kT(p1.a());
				return e1.kN(e2);
			}
		}

		/// <summary>
		/// Compares two points by their y coordinates.
		/// </summary>
		internal sealed class YComparer : IComparer, AB.Sq
		{
			public int Compare(object o1, object o2)
			{
				Acn p1 = (Acn)o1;
				Acn p2 = (Acn)o2;
				double a1 = p1.c() * p2.d();
				double a2 = p2.c() * p1.d();
				double diff = a1 - a2;
				a1 = Bz.V(a1, 814, 894);
				a2 = Bz.V(a2, 310, 358);
				double bound = 4 * (a1 + a2) * EPSILON;
				if (diff > bound)
				{
					return 1;
				}
				else if (diff < -bound)
				{
					return -1;
				}
				else if (bound < 1.0)
				{
					return 0;
				}
				AcY e1 = p1.e().kT(p2.a());
				AcY e2 = p2.e().kT(p1.a());
				return e1.kN(e2);
			}
		}

		/// <summary>
		/// Compares two points first by their x and then by their y coordinates.
		/// </summary>
		internal sealed class LexicographicComparer : IComparer, AB.Sq
		{
			public int Compare(object o1, object o2)
			{
				Acn p1 = (Acn)o1;
				Acn p2 = (Acn)o2;
				double a1 = p1.b() * p2.d();
				double a2 = p2.b() * p1.d();
				double diff = a1 - a2;
				a1 = Bz.V(a1, 839, 791);
				a2 = Bz.V(a2, 638, 558);
				double bound = 4 * (a1 + a2) * EPSILON;
				if (diff > bound)
				{
					return 1;
				}
				else if (diff < -bound)
				{
					return -1;
				}
				else if (bound < 1.0)
				{
					double b1 = p1.c() * p2.d();
					double b2 = p2.c() * p1.d();
					diff = b1 - b2;
					b1 = Bz.V(b1, 300, 380);
					b2 = Bz.V(b2, 650, 730);
					bound = 4 * (b1 + b2) * EPSILON;
					if (diff > bound)
					{
						return 1;
					}
					else if (diff < -bound)
					{
						return -1;
					}
					else if (bound < 1.0)
					{
						return 0;
					}
				}

				// Fall back to exact calculation
				AcY x1 = p1.f().kT(p2.a());
				AcY x2 = p2.f().kT(p1.a());
				int result = x1.kN(x2);
				if (result != 0)
				{
					return result;
				}
				AcY y1 = p1.e().kT(p2.a());
				AcY y2 = p2.e().kT(p1.a());
				return y1.kN(y2);
			}
		}

		/// <summary>
		/// Compares two segments by their directions.
		/// </summary>
		internal sealed class DirectionComparer : IComparer, AB.Sq
		{
			public int Compare(object o1, object o2)
			{
				Aco s1 = (Aco)o1;
				Aco s2 = (Aco)o2;
				AcY dx1 = s1.c();
				AcY dx2 = s2.c();
				AcY dy1 = s1.e();
				AcY dy2 = s2.e();
				bool vertical1 = dx1.RE() == 0;
				bool vertical2 = dx2.RE() == 0;
				// Vertical directions sort after all others, and any two vertical directions
				// compare equal.
				if (vertical1 || vertical2)
				{
					if (vertical1 && vertical2)
					{
						return 0;
					}
					return vertical1 ? 1 : -1;
				}
				// This compares slopes dy/dx by cross-multiplying. If the dx values have opposite
				// signs, the product is negative and flips the inequality, so the result is
				// negated.
				int result = dy1.kT(dx2).kN(dy2.kT(dx1));
				if (dx1.RE() * dx2.RE() < 0)
				{
					return -result;
				}
				return result;
			}
		}
	}

	/// <summary>
	/// A polygon of Acn objects that classifies points relative to its area.
	/// </summary>
	/// <remarks>Uses internally an array based point order.</remarks>
	internal sealed class AcM
	{
		private AcF kernel_;

		/** Ordered like the polygon. */
		private Acn[] order_;

		/** segments are ordered like the polygon. */
		private Aco[] segments_;

		/** smallest (=leftmost) point of the polygon. */
		private Acn min_;
		/**
		 * Largest (=rightmost) point of the polygon.
		 * min_ <= max_
		 * */
		private Acn max_;
		/** Point with the smallest y coordinate. */
		private Acn top_;
		/** Point with the largest y coordinate. */
		private Acn bottom_;

		/**
		 * Orientation flag; always 0 unless the polygon is given clockwise.
		 */
		internal int L;

		/// <summary>
		/// </summary>
		/// <param name="polygon">Points defining the polygon.</param>
		/// <param name="clockwise">Is polygon arranged clockwise?</param>
		/// <param name="kernel"></param>
		public AcM(Acn[] polygon, bool clockwise, AcF kernel)
		{
			kernel_ = kernel;
			bool reversed = false;
			// kZ(polygon) returns 1 when the turn at the smallest vertex is negative. This turn
			// sets L for clockwise input, and it reverses the stored order for other input.
			int size = kZ(polygon);
			if (clockwise)
			{
				L = size;
			}
			else
			{
				L = 0;
				if (size == 1)
				{
					reversed = true;
				}
			}


			int l = polygon.Length;
			order_ = new Acn[l];
			segments_ = new Aco[l];
			IComparer xComp = kernel_.au();
			IComparer yComp = kernel_.av();

			// Find min and max.
			min_ = polygon[0];
			max_ = polygon[0];
			top_ = polygon[0];
			bottom_ = polygon[0];
			for (int i = 0; i < l; i++)
			{
				Acn p = polygon[i];
				if (reversed)
				{
					// When reversed, each vertex is stored mirrored and its segment points to the
					// previous input vertex. The stored boundary is therefore traversed the other
					// way.
					order_[l - i - 1] = p;
					segments_[l - i - 1] = kernel_.Ru(p, polygon[(i + l - 1) % l]);
					if (xComp.Compare(p, min_) < 0)
					{
						min_ = p;
					}
					if (xComp.Compare(p, max_) > 0)
					{
						max_ = p;
					}
					if (yComp.Compare(p, top_) < 0)
					{
						top_ = p;
					}
					if (yComp.Compare(p, bottom_) > 0)
					{
						bottom_ = p;
					}
				}
				else
				{
					order_[i] = p;
					segments_[i] = kernel_.Ru(p, polygon[(i + 1) % l]);
					if (xComp.Compare(p, min_) < 0)
					{
						min_ = p;
					}
					if (xComp.Compare(p, max_) > 0)
					{
						max_ = p;
					}
					if (yComp.Compare(p, top_) < 0)
					{
						top_ = p;
					}
					if (yComp.Compare(p, bottom_) > 0)
					{
						bottom_ = p;
					}
				}
			}
		}

		/// <summary>
		/// Checks the region of a point p.
		/// </summary>
		/// <param name="p"></param>
		/// <returns>0 if p lies on the boundary of the polygon, 1 if p lies
		/// inside the polygon, 2 otherwise.
		/// </returns>
		public int kZ(Acn p)
		{
			IComparer comp = kernel_.au();
			IComparer yComp = kernel_.av();
			int mp = comp.Compare(p, min_);
			int mx = comp.Compare(p, max_);
			int mxy = yComp.Compare(p, top_);
			int mix = yComp.Compare(p, bottom_);

			// This is a quick reject against the extreme points before the segment scans.
			if (mp < 0 || mx > 0 || mxy < 0 || mix > 0)
			{
				return 2;
			}

			// Boundary points are settled first, because the crossing count below cannot classify
			// them.
			for (int i = 0; i < segments_.Length; i++)
			{
				if (segments_[i].kd(p))
				{
					return 0;
				}
			}

			IComparer xComp = kernel_.au();
			int rnum = 0;
			for (int knum = 0; knum < segments_.Length; knum++)
			{
				Aco seg = segments_[knum];
				Acn knot = seg.d();
				Acn other = seg.b();
				int order = xComp.Compare(knot, other);
				// Segments whose ends share an x coordinate are skipped and never counted.
				if (order == 0)
				{
					continue;
				}
				if (order > 0)
				{
					Acn t = knot;
					knot = other;
					other = t;
				}
				// The x interval is half-open, so a vertex shared by two counted segments is
				// counted only once.
				if (xComp.Compare(knot, p) <= 0 && xComp.Compare(p, other) < 0)
				{
					// Only segments with p on the negative side are counted. An odd count means
					// inside.
					if (kernel_.bv(knot, other, p) < 0)
					{
						rnum++;
					}
				}
			}

			if (rnum % 2 == 0)
			{
				return 2;
			}
			return 1;
		}

		/// <summary>
		/// Checks the region that p belongs to.
		/// </summary>
		/// <returns>0 iff p lies on the boundary of the polygon; otherwise
		/// 1 or -1, depending on whether p lies inside or outside and on the
		/// orientation flag.</returns>
		public int pw(Acn p)
		{
			int region = kZ(p);

			switch (region)
			{
				case 2:
					if (L == 0)
					{
						return -1;
					}
					else
					{
						return 1;
					}
				case 1:
					if (L == 0)
					{
						return 1;
					}
					return -1;
				case 0:
					// p lies on the boundary.
					return 0;
			}
			// Reached only if kZ returns something other than 0, 1 or 2.
			throw new Exception(new System.Text.StringBuilder().
				Append("Illegal return value of regionOf: ").Append(region).ToString());
		}

		/// <summary>
		/// Computes the intersection of this curve with seg.
		/// </summary>
		/// <param name="seg"></param>
		/// <returns></returns>
		public Acn[] kZ(Aco seg)
		{
			jQ output = new jQ();
			for (int i = 0; (i < segments_.Length); i++)
			{
				// A crossing at a polygon vertex is found by both segments at that vertex, so the
				// same point can appear twice in the output.
				Acn p = seg.o(segments_[i]);
				if (p != null)
				{
					output.Add(p);
				}
			}
			return (Acn[])output.R(new Acn[output.get_Count()]);
		}

		/// <summary>
		/// Returns the orientation flag computed in the constructor.
		/// </summary>
		public int U()
		{
			return L;
		}

		/// <summary>
		/// Checks the turn of the polygon at its lexicographically smallest vertex.
		/// </summary>
		/// <returns>1 if the turn there is negative, 0 otherwise.</returns>
		protected int kZ(Acn[] polygon)
		{
			int l = polygon.Length;

			Acn p = polygon[0];
			int size = 0;

			var comp = kernel_.at();

			for (int p2 = 1; p2 < l; p2++)
			{
				Acn n = polygon[p2];

				// Only strictly smaller points replace p, so among equal points the first one
				// wins.
				if (comp.Compare(n, p) >= 0)
					continue;

				p = n;
				size = p2;
			}

			int i;
			if (size > 0)
			{
				i = size - 1;
			}
			else
			{
				i = polygon.Length - 1;
			}
			// previous is the vertex before the smallest one, wrapping to the last vertex when the
			// smallest is at index 0.
			Acn previous = polygon[i];

			int dir;
			Acn next;
			do
			{
				// The first step takes p itself, which always gives 0. The loop then skips
				// collinear neighbours until a nonzero turn is found, or until it has come back
				// around to previous.
				next = polygon[size++ % l];
				dir = kernel_.bv(previous, p, next);
			}
			while (dir == 0 && !ReferenceEquals(next, previous));

			if (dir < 0)
				return 1;

			return 0;
		}
	}

	/// <summary>
	/// A sorted set of objects backed by a search tree.
	/// </summary>
	internal sealed class Acu : AuI, AIG, ICloneable
	{
		/// <summary>
		/// The value stored in the tree for every element.
		/// </summary>
		private static readonly Object PRESENT = new Object();

		/// <summary>
		/// Our search tree.
		/// </summary>
		private AcQ set;

		public Acu()
		{
			this.set = new AcQ();
		}

		public Acu(jE c)
			: this()
		{
			this.w(c);
		}

		/// <summary>
		/// </summary>
		/// <param name="comparer">the comparer.</param>
		public Acu(IComparer comparer)
		{
			this.set = new AcQ(comparer);
		}

		/// <summary>
		/// Adds obj to the set.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns>true iff obj was not already present.</returns>
		public override bool Add(Object obj)
		{
			Object o = set.u(obj, PRESENT);
			// The tree's return value is compared with PRESENT. Getting PRESENT back means the
			// element was already stored, so Add reports false.
			return o != PRESENT;
		}

		public override void Clear()
		{
			set.MT();
		}

		public Object Clone()
		{
			Acu clone = null;
			clone = (Acu)MemberwiseClone();
			// make it independent
			clone.set = (AcQ)set.Clone();
			return clone;
		}

		public override bool Contains(Object obj)
		{
			return set.Mi(obj);
		}

		/// <summary>
		/// Returns the comparer of this set.
		/// </summary>
		public IComparer Rd()
		{
			return set.gJ();
		}

		/// <summary>
		/// Returns the biggest element in this set.
		/// </summary>
		/// <returns>The biggest element.</returns>
		public Object RZ()
		{
			return set.gR();
		}

		/// <summary>
		/// Returns the smallest element in this set.
		/// </summary>
		/// <returns>The smallest element.</returns>
		public Object gw()
		{
			return set.gf();
		}

		public override bool Empty
		{
			get
			{
				return set.get_Empty();
			}
		}

		/// <summary>
		/// Returns an enumeration of the elements in ascending order.
		/// The set must not be modified while the enumeration is active.
		/// </summary>
		/// <returns>enum, an Enumeration object that will return
		/// ascending order of elements.</returns>
		public override jM M()
		{
			return ((jE)set.MN()).M();
		}

		public override bool Remove(Object obj)
		{
			// True only when the tree returns PRESENT, meaning obj was stored.
			return set.MY(obj) == PRESENT;
		}

		/// <summary>
		/// Returns the number of elements in this set.
		/// </summary>
		public override int Count
		{
			get
			{
				return set.MO();
			}
		}
	}
}
