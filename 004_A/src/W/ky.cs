/*
 * Places a label along an edge path at one of nine single-bit positions from 1 to 256, filtered by
 * a candidate bit mask. i turns each allowed position into an Mz candidate by calling the
 * protected Y, and k picks a parameter for given bounds from that list. The protected Y picks a
 * path segment by position, sets the rotation, and places the label beside a point on that segment
 * or beside the end node's box. Kpr measures how far a label lies from a rectangle, and
 * PlaceNearNode uses that to keep a side or try the alternative one.
 */
using System;
namespace W {
	public class KpB : nw {
		private double angle;
		/// <summary>
		/// Bit mask of allowed positions, one bit each from 1 to 256; both constructors overwrite
		/// the initial 63 with the given Kps value.
		/// </summary>
		private int candidateMask = 63;
		/// <summary>
		/// Gap used by PlaceAtPoint and ComputeSideLocation; the h setter passes new values through
		/// KlY.W before storing them.
		/// </summary>
		private double distance = 2;
		private bool autoFlipping;
		private bool autoRotation = true;
		/// <summary>
		/// When set, the side of the segment depends only on the position group and on which end is
		/// used, not on the segment's angle.
		/// </summary>
		private bool relativeToSegment;
		public KpB() : this(Kps.N) {}
		public KpB(Kps a) {
			candidateMask = (int) a;
		}
		public virtual Kps l {
			get {
				return (Kps) candidateMask;
			}
		}
		public virtual bool F {
			get {
				return relativeToSegment;
			}
			set {
				relativeToSegment = value;
			}
		}
		public virtual bool j {
			get {
				return autoRotation;
			}
			set {
				autoRotation = value;
			}
		}
		public virtual bool AutoFlipping {
			get {
				return autoFlipping;
			}
			set {
				autoFlipping = value;
			}
		}
		public virtual double G {
			get {
				return angle;
			}
			set {
				angle = value;
			}
		}
		public virtual double h {
			get {
				return distance;
			}
			set {
				distance = KlY.W(value, 439, 473);
			}
		}
		public virtual object DefaultParameter {
			get {
				// Checks bits 128, 64, 16 and 8 in that order and returns the first one set; with
				// none set, 128 is returned whether or not the mask holds it, so mask 3 yields
				// 128.
				if ((candidateMask & 128) != 0) {
					return new KpB.PositionParameter(128);
				} else if ((candidateMask & 64) != 0) {
					return new KpB.PositionParameter(64);
				} else if ((candidateMask & 16) != 0) {
					return new KpB.PositionParameter(16);
				} else if ((candidateMask & 8) != 0) {
					return new KpB.PositionParameter(8);
				}
				return new KpB.PositionParameter(128);
			}
		}
		private object[] AllParameters() {
			// Lists the nine positions in ascending bit order, which is the order in which i adds
			// candidates.
			su a = new su();
			a.Add(new KpB.PositionParameter(1));
			a.Add(new KpB.PositionParameter(2));
			a.Add(new KpB.PositionParameter(4));
			a.Add(new KpB.PositionParameter(8));
			a.Add(new KpB.PositionParameter(16));
			a.Add(new KpB.PositionParameter(32));
			a.Add(new KpB.PositionParameter(64));
			a.Add(new KpB.PositionParameter(128));
			a.Add(new KpB.PositionParameter(256));
			return a.n();
		}
		public virtual object k(sX a, HX b, iJ c, iJ g) {
			// Bounds flagged by HM.EM are rejected; DefaultParameter is the fallback when the
			// candidate list reports h.
			if (HM.EM(a)) {
				throw new System.ArgumentException(KlJ.r<object, object>("Invalid label bounds: ", a, 943, 'ϲ'));
			}
			zH m = new zH();
			((ze) m).y = a;
			KY n = i(m, b, c, g);
			if (n.h) {
				return DefaultParameter;
			}
			return zl.J(n, a.a).r;
		}
		public static object q(int a) {
			// Only single-bit values from 1 to 256 are accepted; combined or empty values such as
			// 3 or 0 throw.
			switch (a) {
			case 1:
			case 2:
			case 4:
			case 8:
			case 16:
			case 32:
			case 64:
			case 128:
			case 256:
				return new KpB.PositionParameter(a);
			default:
				throw new System.ArgumentException(KlJ.r<object, object>("Invalid position: ", (object) a, 809, 'ʹ'));
			}
		}
		public static int S(object a) {
			try {
				return ((KpB.PositionParameter) a).GetPosition();
			} catch (System.InvalidCastException) {
				throw new System.ArgumentException("Invalid model parameter type.");
			}
		}
		public virtual bool o(object a) {
			// True only when the parameter's bit is in the mask; any other object type gives
			// false.
			if (a is KpB.PositionParameter) {
				int b = ((KpB.PositionParameter) a).GetPosition();
				return ((int) l & b) != 0;
			}
			return false;
		}
		public virtual sX Y(KQ a, HX b, iJ c, iJ g, object m) {
			// Any object that is not a PositionParameter, null included, falls back to
			// DefaultParameter.
			KpB.PositionParameter n = (KpB.PositionParameter) (m is KpB.PositionParameter ? m : DefaultParameter);
			return Y(a, b, c, g, (zM) n.Position);
		}
		public virtual KY i(np a, HX b, iJ c, iJ g) {
			KY m = new KY();
			object[] n = AllParameters();
			// Positions missing from the mask are skipped, so a mask of 0 yields an empty KY.
			for (int p = 0; p < n.Length; p++) {
				int r = ((KpB.PositionParameter) n[p]).Position;
				if ((candidateMask & r) == 0) {
					continue;
				}
				bool s;
				// Positions 64, 128 and 256 get the true flag, the same three that PlaceAtPoint
				// puts directly on its point.
				if (r == 256) {
					s = true;
				} else if (r == 128) {
					s = true;
				} else if (r == 64) {
					s = true;
				} else {
					s = false;
				}
				KQ x = a.y.F;
				sX y = Y(x, b, c, g, (zM) r);
				m.Add(new Mz(y, n[p], a, s));
			}
			return m;
		}
		protected virtual sX Y(KQ a, HX b, iJ c, iJ g, zM m) {
			// e starts as 2π minus angle and keeps that value on every path where autoRotation
			// does not overwrite it.
			sX n = new sX(new Ki(0, 0), a);
			n.e = 2 * System.Math.PI - angle;
			KT r;
			Ki[] p = HM.r(b, c, g, 0).u();
			// With fewer than two path points there is no segment, so the label goes at c's d and
			// V shifted by half its E size, skipping all position logic.
			if (p.Length < 2) {
				r = n.E;
				n.g(c.d + r.d * 0.5, c.V - r.f * 0.5);
				if (AutoFlipping) {
					HM.EF(n);
				}
				return n;
			} else if (p.Length == 2) {
				if (Ki.f(p[0], p[1]) < 0.0001) {
					n.g(p[0].L, p[0].t);
					if (AutoFlipping) {
						HM.EF(n);
					}
					return n;
				}
			}
			// The first loop sums all segment lengths; the second finds s, the first segment whose
			// running length passes half of it. Lengths 3, 4 and 5 give half 6 and running sums 3
			// then 7, so s is 1; if every length is zero, s stays 0.
			int s = 0;
			double x = 0;
			for (int y = 0; y < p.Length - 1; y++) {
				x += Ki.f(p[y], p[y + 1]);
			}
			double z = x / 2;
			x = 0;
			int aa = 0;
			for (; aa < p.Length - 1; aa++) {
				x += Ki.f(p[aa], p[aa + 1]);
				if (x > z) {
					s = aa;
					break;
				}
			}
			int ab;
			// The R, c and g group uses the middle segment s, the U, B and Y group the last
			// segment, and every other position the first.
			if (m == zM.R || m == zM.c || m == zM.g) {
				ab = s;
			} else if (m == zM.U || m == zM.B || m == zM.Y) {
				ab = p.Length - 2;
			} else {
				ab = 0;
			}
			Ki ac = p[ab];
			Ki ad = p[ab + 1];
			// When Ke.v holds for the two endpoints, ad is rebuilt 0.0001 from ac along the
			// difference of the offset midpoints of c and g, or along x when that difference is
			// zero.
			if (Ke.v<object, object>(ac, ad, 7, 40)) {
				double ae = c.d + c.I * 0.5 + b.V.L - (g.d + g.I * 0.5 + b.W.L);
				double af = c.V + c.c * 0.5 + b.V.t - (g.V + g.c * 0.5 + b.W.t);
				if (ae != 0 || af != 0) {
					double ag = KlY.W(ae * ae + af * af, 612, 521);
					ad = new Ki(ac.L + 0.0001 * ae / ag, ac.t + 0.0001 * af / ag);
				} else {
					ad = new Ki(ac.L + 0.0001, ac.t);
				}
			}
			// Rotation is the segment's angle to the x axis minus the configured angle, brought
			// into range by NormalizeAngle.
			if (autoRotation) {
				double ah = KH.a(new KH(ad, ac), new KH(1, 0)) - angle;
				n.e = NormalizeAngle(ah);
			}
			Kr ai = new Kr(ac, ad);
			// End positions go beside the node box when the segment endpoint lies within 5 of it,
			// otherwise beside the endpoint; all others go beside the segment midpoint.
			if (m == zM.J || m == zM.s || m == zM.Q) {
				if (ContainsWithMargin(c, ac, 5)) {
					PlaceNearSource(n, ai, c, (int) m, ab == s);
				} else {
					PlaceAtPoint(n, ai, ac, (int) m);
				}
			} else if (m == zM.U || m == zM.B || m == zM.Y) {
				if (ContainsWithMargin(g, ad, 5)) {
					PlaceNearTarget(n, ai, g, (int) m, ab == s);
				} else {
					PlaceAtPoint(n, ai, ad, (int) m);
				}
			} else {
				Ki aj = new Ki((ac.L + ad.L) / 2, (ac.t + ad.t) / 2);
				PlaceAtPoint(n, ai, aj, (int) m);
			}
			if (AutoFlipping) {
				HM.EF(n);
			}
			return n;
		}
		private static bool ContainsWithMargin(iJ a, Ki b, double c) {
			// Comparisons are strict, so a point lying exactly on the box grown by c counts as
			// outside.
			if (a.d - c < b.L && (a.d + a.I + c > b.L) && (a.V - c < b.t && (a.V + a.c + c > b.t))) {
				return true;
			}
			return false;
		}
		private static double NormalizeAngle(double a) {
			// Only one 2π is added, so inputs below -2π stay negative; exactly 2π is kept rather
			// than turned into 0.
			if (a < 0) {
				a += 2 * System.Math.PI;
			}
			while (a > 2 * System.Math.PI) {
				a -= 2 * System.Math.PI;
			}
			return a;
		}
		private static sbyte SideOf(Kr a) {
			// Maps the angle to a side: [π/4, 3π/4) gives 0, [3π/4, 5π/4) gives 2, [5π/4, 7π/4)
			// gives 1, anything else 3.
			double b = KH.a(a.q(), XAxis);
			if (b >= System.Math.PI / 4 && b < 3 * System.Math.PI / 4) {
				return 0;
			} else if (b >= 3 * System.Math.PI / 4 && b < 5 * System.Math.PI / 4) {
				return 2;
			} else if (b >= 5 * System.Math.PI / 4 && b < 7 * System.Math.PI / 4) {
				return 1;
			}
			return 3;
		}
		private static sbyte AlternativeSide(Kr a) {
			double b = KH.a(a.q(), XAxis);
			// Splits each SideOf band at its middle and returns a neighbouring side; π/3 lies in
			// side 0's band below π/2, so 3 is returned.
			if (b >= System.Math.PI / 4 && b < 3 * System.Math.PI / 4) {
				if (b <= System.Math.PI / 2) {
					return 3;
				}
				return 2;
			} else if (b >= 3 * System.Math.PI / 4 && b < 5 * System.Math.PI / 4) {
				if (b <= System.Math.PI) {
					return 0;
				}
				return 1;
			} else if (b >= 5 * System.Math.PI / 4 && b < 7 * System.Math.PI / 4) {
				if (b <= 3 * System.Math.PI / 2) {
					return 2;
				}
				return 3;
			} else if (b <= System.Math.PI) {
				return 0;
			}
			return 1;
		}
		private void PlaceAtPoint(sX a, Kr b, Ki c, int g) {
			if (g == 128 || g == 256 || g == 64) {
				a.g(c.L, c.t);
				return;
			}
			KH m = KH.I(b.q());
			// Relative mode flips the offset vector for 8, 16 and 32; absolute mode flips those
			// when the vector's angle from the x axis is at least π, and flips 1, 2 and 4
			// otherwise.
			if (relativeToSegment) {
				if (g == 16 || g == 8 || g == 32) {
					m = new KH(-m.w, -m.u);
				}
			} else {
				double n = KH.a(XAxis, m);
				if (n >= System.Math.PI) {
					if (g == 16 || g == 32 || g == 8) {
						m = new KH(-m.w, -m.u);
					}
				} else {
					if (g == 2 || g == 1 || g == 4) {
						m = new KH(-m.w, -m.u);
					}
				}
			}
			// The label first moves out by distance plus a.C and a.M, then moves back along the
			// opposite vector by s minus distance, where s combines every corner's DistanceToLine.
			m.n(distance + a.C + a.M);
			Ki p = KH.C(c, m);
			a.g(p.L, p.t);
			Ki[] r = sX.x(a);
			double s = System.Double.MaxValue;
			for (int x = 0; x < r.Length; x++) {
				s = ni.YK.C(s, DistanceToLine(b, r[x]), 709, 722);
			}
			KH y = new KH(-m.w, -m.u);
			y.U();
			y.n(s - distance);
			p = KH.C(p, y);
			a.g(p.L, p.t);
		}
		private void PlaceNearTarget(sX a, Kr b, iJ c, int g, bool m) {
			PlaceNearNode(a, b.a, b.y, c, g, false, m);
		}
		private void PlaceNearSource(sX a, Kr b, iJ c, int g, bool m) {
			PlaceNearNode(a, b.y, b.a, c, g, true, m);
		}
		private void PlaceNearNode(sX a, Ki b, Ki c, iJ g, int m, bool n, bool p) {
			// Keeps the first side unless both coordinate checks pass, the box distance falls
			// outside [2.5, 6] and c lies well beyond the box; only then is AlternativeSide tried.
			KT r = new KT(g.d, g.V, g.I, g.c);
			Kr s = new Kr(b, c);
			sbyte x = SideOf(s);
			Ki y = ComputeSideLocation(x, s, a, g, m, n, p);
			a.y = y;
			double z = Kpr.h(r, a);
			KT aa = a.E;
			if (KlY.W(b.L - c.L, 291, 333) <= 0.0001 || KlY.W(b.t - c.t, 594, 572) <= 0.0001) {
				return;
			}
			if (z >= 2.5 && z <= 6) {
				return;
			}
			bool af;
			if (x == 0 || x == 1) {
				// Sides 0 and 1 test c.L against the box's J extent widened by 5 plus half the
				// label's d; sides 2 and 3 test c.t against the R extent.
				af = c.L < r.J - 5 - aa.d * 0.5 || c.L > r.J + ((KQ) r).J + 5 + aa.d * 0.5;
			} else if (x == 2 || x == 3) {
				af = c.t < r.R - 5 - aa.f * 0.5 || c.t > r.R + ((KQ) r).R + 5 + aa.f * 0.5;
			} else {
				af = false;
			}
			bool ab = af;
			if (ab) {
				sbyte ac = AlternativeSide(s);
				Ki ad = ComputeSideLocation(ac, s, a, g, m, n, p);
				a.y = ad;
				double ae = Kpr.h(r, a);
				// The alternative is dropped when it comes within 2.5 of the box, or when it lies
				// farther away than a first spot that was already beyond 2.5.
				if (ae < 2.5 || (ae > z && z > 2.5)) {
					a.y = y;
				}
			}
		}
		private Ki ComputeSideLocation(sbyte a, Kr b, sX c, iJ g, int m, bool n, bool p) {
			// Works on a copy, so c is only read; the caller applies the returned r.y.
			sX r = new sX(c);
			Ki s = b.y;
			Ki x = b.a;
			double y = KH.a(b.q(), XAxis);
			KT z = r.E;
			if (a == 0) {
				bool aa;
				if (relativeToSegment) {
					aa = ((n && m == 1) || (!n && m == 4));
				} else {
					aa = (m == 1 || m == 4) && y <= System.Math.PI / 2 || (m == 8 || m == 32) && y > System.Math.PI / 2;
				}
				// Side 0 sets V 5 plus half the label's R size beyond g.V, but not below x.t, then
				// picks L from the endpoints with z.d added or subtracted.
				double ab = g.V - 5 - ((KQ) z).R * 0.5;
				if (ab < x.t) {
					ab = x.t;
				}
				double ac = aa ? ni.YK.C(s.L, x.L, 912, 903) - z.d : Qf.aI.m(s.L, x.L, 'ŧ', 265) + z.d;
				r.g(ac, ab);
				Ki ad = m == 64 || m == 256 ? r.a : ClosestToLine(sX.x(r), b);
				// The label slides along L until its reference point, a for 64 and 256 or else the
				// corner nearest the line, reaches the segment's line; other positions then move a
				// further distance.
				Ki ae = ProjectOntoSegment(b, ad, 1, 0);
				r.D(ae.L - ad.L, 0);
				if (m != 64 && m != 256) {
					double af = aa ? -distance : distance;
					r.D(af, 0);
				}
			} else if (a == 1) {
				bool ag;
				if (relativeToSegment) {
					ag = ((n && m == 8) || (!n && m == 32));
				} else {
					ag = (m == 8 || m == 32) && y > 3 * System.Math.PI / 2 || (m == 1 || m == 4) && y <= 3 * System.Math.PI / 2;
				}
				double ah = g.V + g.c + 5 + ((KQ) z).R * 0.5;
				if (ah > x.t) {
					ah = x.t;
				}
				double ai = ag ? ni.YK.C(s.L, x.L, 290, 309) - z.d : Qf.aI.m(s.L, x.L, '˸', 662) + z.d;
				r.g(ai, ah);
				Ki ce = m == 64 || m == 256 ? r.a : ClosestToLine(sX.x(r), b);
				Ki aj = ProjectOntoSegment(b, ce, 1, 0);
				r.D(aj.L - ce.L, 0);
				if (m != 64 && m != 256) {
					double ak = ag ? -distance : distance;
					r.D(ak, 0);
				}
			} else if (a == 2) {
				bool al;
				if (relativeToSegment) {
					al = ((n && m == 1) || (!n && m == 4));
				} else {
					al = (m == 8 || m == 32);
				}
				// Sides 2 and 3 swap roles: L sits beside the box's d extent, clamped by x.L, and
				// the label slides along t instead.
				double am = g.d - 5 - ((KQ) z).J * 0.5;
				if (am < x.L) {
					am = x.L;
				}
				double an = al ? Qf.aI.m(s.t, x.t, 'ŉ', 295) + z.f : ni.YK.C(s.t, x.t, 97, 118) - z.f;
				r.g(am, an);
				Ki cw = m == 64 || m == 256 ? r.a : ClosestToLine(sX.x(r), b);
				Ki ao = ProjectOntoSegment(b, cw, 0, 1);
				r.D(0, ao.t - cw.t);
				if (m != 64 && m != 256) {
					double ap = al ? distance : -distance;
					r.D(0, ap);
				}
			} else if (a == 3) {
				bool aq;
				if (relativeToSegment) {
					aq = ((n && m == 8) || (!n && m == 32));
				} else {
					aq = m == 8 || m == 32;
				}
				double ar = g.d + g.I + 5 + ((KQ) z).J * 0.5;
				if (ar > x.L) {
					ar = x.L;
				}
				double av = aq ? Qf.aI.m(s.t, x.t, 'ɼ', 530) + z.f : ni.YK.C(s.t, x.t, 437, 418) - z.f;
				r.g(ar, av);
				Ki dg = m == 64 || m == 256 ? r.a : ClosestToLine(sX.x(r), b);
				Ki @as = ProjectOntoSegment(b, dg, 0, 1);
				r.D(0, @as.t - dg.t);
				if (m != 64 && m != 256) {
					double at = aq ? distance : -distance;
					r.D(0, at);
				}
			}
			// On the middle segment, a label whose a point is nearer x than s is moved to the
			// midpoint, mapping positions up to 4 to 2, up to 32 to 16 and the rest to 128.
			if (p && Ki.f(r.a, s) > Ki.f(r.a, x)) {
				int au = 128;
				if (m <= 4) {
					au = 2;
				} else if (m <= 32) {
					au = 16;
				}
				Ki ay = new Ki((s.L + x.L) / 2, (s.t + x.t) / 2);
				PlaceAtPoint(r, b, ay, au);
			}
			return r.y;
		}
		private static Ki ClosestToLine(Ki[] a, Kr b) {
			// Returns the first point with the smallest distance; an empty array gives null.
			double c = System.Double.MaxValue;
			Ki g = null;
			for (int m = 0; m < a.Length; m++) {
				double n = DistanceToLine(b, a[m]);
				if (n < c) {
					g = a[m];
					c = n;
				}
			}
			return g;
		}
		private static double DistanceToLine(Kr a, Ki b) {
			Ki c = a.y;
			Ki g = a.a;
			// |p|² minus the squared projection (p·d)²/|d|² is the squared distance to the
			// infinite line; rounding below 0 is clamped before KlY.W.
			double m = g.L - c.L;
			double n = g.t - c.t;
			double p = b.L - c.L;
			double r = b.t - c.t;
			double s = p * m + r * n;
			double x = s * s / (m * m + n * n);
			double y = p * p + r * r - x;
			if (y < 0) {
				y = 0;
			}
			return KlY.W(y, 182, 219);
		}
		private static Ki ProjectOntoSegment(Kr a, Ki b, double c, double g) {
			// Passes the segment's a and y points and a second line through b along (c, g);
			// callers use (1, 0) or (0, 1).
			Ki m = a.a;
			Ki n = a.y;
			double p = b.w;
			double r = b.u;
			return Kf.k(m.w, m.u, n.w, n.u, p, r, p + c, r + g);
		}
		private static readonly KH XAxis = new KH(1, 0);
		internal sealed class PositionParameter {
			/// <summary>
			/// Equality is by reference, so o and S compare Position only.
			/// </summary>
			public PositionParameter(int b) {
				Position = b;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public int GetPosition() {
				return Position;
			}
			internal readonly int Position;
		}
	}
	internal sealed partial class Kpr {
		private Kpr() {}
		private static bool IsAxisAligned(sX a) {
			// True only for (0, -1), (0, 1), (1, 0) and (-1, 0) in t and o; h then measures with M
			// on q(b).
			if (a.t == 0 && a.o == -1) {
				return true;
			} else if (a.t == 0 && a.o == 1) {
				return true;
			} else if (a.t == 1 && a.o == 0) {
				return true;
			} else if (a.t == -1 && a.o == 0) {
				return true;
			}
			return false;
		}
		internal static double h(KT a, sX b) {
			if (IsAxisAligned(b)) {
				return M(a, q(b));
			}
			if (sX.J(b, a, 0.001)) {
				return 0;
			}
			return MinOutlineDistance(a, sX.x(b));
		}
		internal static double M(KT a, KT b) {
			// The per-axis gaps are squared before KlY.W, so their signs do not matter.
			if (KT.C(a, b)) {
				return 0;
			}
			double c = AxisGap(a, b, false);
			double e = AxisGap(a, b, true);
			return KlY.W(c * c + e * e, 199, 170);
		}
		private static double AxisGap(KT a, KT b, bool c) {
			double e;
			double f;
			if (c) {
				e = a.J;
				f = a.J + ((KQ) a).J;
			} else {
				e = a.R;
				f = a.R + ((KQ) a).R;
			}
			double g;
			double j;
			if (c) {
				g = b.J;
				j = b.J + ((KQ) b).J;
			} else {
				g = b.R;
				j = b.R + ((KQ) b).R;
			}
			return IntervalGap(e, f, g, j);
		}
		private static double IntervalGap(double a, double b, double c, double e) {
			// Intervals [a, b] and [c, e]: [5, 6] and [0, 2] give 2 - 5 = -3, [0, 2] and [5, 6]
			// give 3, overlapping or touching ones give 0.
			if (e < a) {
				return e - a;
			} else if (b < c) {
				return c - b;
			}
			return 0;
		}
		internal static double S(Kr a, Kr b) {
			// Segments that Kr.O reports as crossing are 0 apart; otherwise all four
			// endpoint-to-segment distances are combined.
			if (Kr.O(a, b) != null) {
				return 0;
			}
			double c = A(a, b.y);
			c = ni.YK.C(c, A(a, b.a), 551, 560);
			c = ni.YK.C(c, A(b, a.y), 386, 405);
			c = System.Math.Min(c, A(b, a.a));
			return c;
		}
		private static double MinOutlineDistance(KT a, Ki[] b) {
			// Builds the box's four edges from corner y and its J and R extents, then tests every
			// edge of the closed outline b, wrapping the last point to the first; an empty b
			// leaves Double.MaxValue.
			Ki c = a.y;
			Ki e = new Ki(c.L, c.t + ((KQ) a).R);
			Ki f = new Ki(e.L + ((KQ) a).J, e.t);
			Ki g = new Ki(f.L, c.t);
			Kr[] i = new Kr[] {new Kr(c, e), new Kr(g, f), new Kr(c, g), new Kr(e, f)};
			double j = System.Double.MaxValue;
			for (int k = 0; k < b.Length; k++) {
				Kr l = new Kr(b[k], b[(k + 1) % b.Length]);
				for (int m = 0; m < i.Length; m++) {
					j = ni.YK.C(j, S(l, i[m]), 440, 431);
				}
			}
			return j;
		}
		internal static double A(Kr a, Ki b) {
			double c = a.y.L;
			double e = a.a.L;
			double f = a.y.t;
			double g = a.a.t;
			double i = b.w;
			double j = b.u;
			e -= c;
			g -= f;
			i -= c;
			j -= f;
			double k = 0;
			// A non-positive projection from the y end uses the squared distance to y, one from
			// the a end uses a, and between them the perpendicular part is kept. Segment (0,0) to
			// (4,0) with point (2,3) gives k = 64/16 = 4 and m = 13 - 4 = 9.
			double l = i * e + j * g;
			if (l <= 0) {
				k = 0;
			} else {
				i = e - i;
				j = g - j;
				l = i * e + j * g;
				if (l <= 0) {
					k = 0;
				} else {
					k = l * l / (e * e + g * g);
				}
			}
			double m = i * i + j * j - k;
			if (m < 0) {
				return 0;
			}
			return KlY.W(m, 790, 891);
		}
	}
}
