/*
 * Defines eight 2×2 matrices (Direction) and the vectors (CoordinateVector) they act on, and uses
 * them to rotate candidates, points and edge codes by the calculator's Direction dqn or by its
 * inverse. The vector factories return the shared zero and unit vectors whenever the values match,
 * so code such as oY can compare by reference. P stores its inputs, builds a candidate through the
 * subclass's XG with a code converted by I, applies ZD and returns the original shape.
 * LabelCalculation computes a bounding box over candidates, and each variant shifts a candidate
 * against that box.
 */
using System;
using System.Collections;
using System.Text;
namespace A {
	public abstract partial class LabelDistanceCalculator : PV {
		/// <summary>
		/// S is the identity, l and h are the two quarter turns, T is the half turn, and q, D, N
		/// and C are the four reflections.
		/// </summary>
		public class Direction {
			public static readonly Direction S = new Direction( 1,  0,  0,  1);
			public static readonly Direction l = new Direction( 0, -1,  1,  0);
			public static readonly Direction T = new Direction(-1,  0,  0, -1);
			public static readonly Direction h = new Direction( 0,  1, -1,  0);
			public static readonly Direction q = new Direction( 1,  0,  0, -1);
			public static readonly Direction D = new Direction(-1,  0,  0,  1);
			public static readonly Direction N = new Direction( 0, -1, -1,  0);
			public static readonly Direction C = new Direction( 0,  1,  1,  0);
			public static readonly lP dqr;

			private readonly double[][] dqs;

			internal Direction X;

			private CoordinateVector[] dqt;
			private CoordinateVector[] dqu;

			/// <summary>
			/// Searches dqr for the instance with exactly these entries and throws for any other
			/// combination, so R always yields one of the shared eight.
			/// </summary>
			static private Direction y (double S, double l, double a, double b) {
				for (int i = 0; i < dqr.C; i++) {
					Direction m = (Direction) dqr.Zw(i);
					if (m.y(0,0) != S) continue;
					if (m.y(0,1) != l) continue;
					if (m.y(1,0) != a) continue;
					if (m.y(1,1) != b) continue;
					return m;
				}
				throw new ArgumentException(
					"No matrix found for the values "
					+ S + " " + l + " " + a + " " + b);
			}

			static Direction() {
				lP list = new lw(10);
				list.Add(S);
				list.Add(l);
				list.Add(T);
				list.Add(h);
				list.Add(q);
				list.Add(D);
				list.Add(N);
				list.Add(C);
				dqr = Tb.s(list);

				// X holds each matrix's inverse: l and h undo each other, and the other six undo
				// themselves.
				S.X = S;
				l.X = h;
				h.X = l;
				T.X = T;
				q.X = q;
				D.X = D;
				N.X = N;
				C.X = C;
			}

			internal Direction (double S, double l, double a, double b) {
				dqs = new double[2][];
				dqs[0] = new double[2];
				dqs[1] = new double[2];
				dqs[0][0] = S;
				dqs[0][1] = l;
				dqs[1][0] = a;
				dqs[1][1] = b;
				// dqt holds the columns and dqu the rows; both go through lwD, so unit rows and
				// columns are the shared vector instances.
				dqt = new [] {
					CoordinateVector.lwD(new [] {dqs[0][0], dqs[1][0]}),
					CoordinateVector.lwD(new [] {dqs[0][1], dqs[1][1]})
				};
				dqu = new [] {
					CoordinateVector.lwD(dqs[0]),
					CoordinateVector.lwD(dqs[1])
				};
			}


			internal virtual double y (int S, int l) {
				return dqs[S][l];
			}


			internal virtual CoordinateVector y (int S) {
				return dqu[S];
			}


			internal virtual CoordinateVector Q (int S) {
				return dqt[S];
			}

			/// <summary>
			/// Effect two directions have on each other when combined.
			/// </summary>
			public virtual Direction R(Direction other) {
				// Entry (i, j) is row i of this times column j of other, which is the product this
				// × other. For example, l.R(l) gives −1, 0, 0, −1, and y resolves that to T.
				double vectorWeight0 = this.y(0).lwT(other.Q(0));
				double vectorWeight1 = this.y(0).lwT(other.Q(1));
				double vectorWeight2 = this.y(1).lwT(other.Q(0));
				double vectorWeight3 = this.y(1).lwT(other.Q(1));
				return y(vectorWeight0,vectorWeight1,vectorWeight2,vectorWeight3);
			}


			public override string ToString() {
				StringBuilder sb = new StringBuilder("Matrix:\n");
				for (int i = 0; i < dqs.Length; i++) {
					double[] ds = dqs[i];
					sb.Append(i).Append(": ");
					for (int j = 0; j < ds.Length; j++) {
						double d = ds[j];
						sb.Append(d).Append(' ');
					}
					sb.Append('\n');
				}
				return sb.ToString();
			}


			internal virtual Direction om () {
				return X;
			}


			/// <summary>
			/// True when both rows pass the vector equality test.
			/// </summary>
			public virtual bool L (Direction S) {
				return dqu[0].lwT((object) S.dqu[0]) && dqu[1].lwT((object) S.dqu[1]);
			}
		}

		internal sealed class CoordinateVector {
			private readonly double[] dqv;
			/// <summary>
			/// Holds the cached component sum and starts as NaN; om fills it in.
			/// </summary>
			private double dqw = double.NaN;

			private CoordinateVector (double[] S) {
				dqv = S;
			}

			private CoordinateVector (double S, double l) : this(new double[] {S, l}) {
			}

			/// <summary>
			/// Dot product over this vector's length.
			/// </summary>
			internal double lwT (CoordinateVector S) {
				double sum = 0.0d;
				for (int i = 0; i < dqv.Length; i++) {
					sum += dqv[i] * S.lwh(i);
				}
				return sum;
			}

			internal double lwh (int S) {
				return dqv[S];
			}

			/// <summary>
			/// Treats this vector as a row vector multiplied by matrix S. Example: S (0, −1) with
			/// Direction l gives (−1, 0), which XP returns as the shared h.
			/// </summary>
			internal CoordinateVector lwT (Direction S) {
				double x = lwT(S.Q(0));
				double y = lwT(S.Q(1));
				return XP(x, y);
			}

			/// <summary>
			/// Checks reference first, then null, then a type test through Gr.l and CY.luD.y, and
			/// finally compares the component arrays with E.TP.
			/// </summary>
			public bool lwT (object S) {
				if ((object) this == S) {
					return true;
				}
				if (S == null) {
					return false;
				}
				if (Gr.l(this, 193, 147) != CY.luD.y(S, 194, 221)) {
					return false;
				}
				CoordinateVector other = (CoordinateVector) S;
				return E.TP(dqv, other.dqv);
			}

			public override string ToString() {
				StringBuilder sb = new StringBuilder("Vector:\n");
				for (int i = 0; i < dqv.Length; i++) {
					double d = dqv[i];
					sb.Append(d).Append(' ');
				}
				if (this == S) {
					sb.Append("\n NORTH");
				}
				if (this == l) {
					sb.Append("\n EAST");
				}
				if (this == T) {
					sb.Append("\n SOUTH");
				}
				if (this == h) {
					sb.Append("\n WEST");
				}
				return sb.ToString();
			}

			internal CoordinateVector lwT (double S) {
				double[] values = new double[dqv.Length];
				for (int i = 0; i < dqv.Length; i++) {
					values[i] = dqv[i] * S;
				}
				return lwD(values);
			}

			/// <summary>
			/// The sum is 1 for l and T, −1 for S and h, and 0 for q; callers use its sign to
			/// choose an operand order or a comparer setting.
			/// </summary>
			internal double om () {
				if (TS.a(dqw, 527, 532)) {
					dqw = 0.0d;
					for (int i = 0; i < dqv.Length; i++) {
						dqw += dqv[i];
					}
				}
				return dqw;
			}

			/// <summary>
			/// The reference tests rely on XP returning the shared instances for matching values;
			/// any other vector throws. lwq maps the indices back to vectors.
			/// </summary>
			internal int oY () {
				if (this == S) {
					return 0;
				}
				if (this == l) {
					return 1;
				}
				if (this == T) {
					return 2;
				}
				if (this == h) {
					return 3;
				}
				throw new ArgumentException("not a direction " + this);
			}

			internal static CoordinateVector lwq (int S) {
				switch (S) {
					case 0:
						return CoordinateVector.S;
					case 1:
						return l;
					case 2:
						return T;
					case 3:
						return h;
					default:
						throw new ArgumentException("Invalid direction " + S);
				}
			}

			internal static CoordinateVector lwD (double[] S) {
				if (S.Length == 2) {
					return XP(S[0], S[1]);
				}
				return new CoordinateVector(S);
			}

			/// <summary>
			/// Every two-element array from lwD comes here, and a new instance is made only when
			/// the values match none of the five shared vectors.
			/// </summary>
			internal static CoordinateVector XP (double S, double l) {
				if (q.dqv[0] == S && q.dqv[1] == l) {
					return q;
				}
				if (CoordinateVector.S.dqv[0] == S && CoordinateVector.S.dqv[1] == l) {
					return CoordinateVector.S;
				}
				if (CoordinateVector.l.dqv[0] == S && CoordinateVector.l.dqv[1] == l) {
					return CoordinateVector.l;
				}
				if (T.dqv[0] == S && T.dqv[1] == l) {
					return T;
				}
				if (h.dqv[0] == S && h.dqv[1] == l) {
					return h;
				}
				return new CoordinateVector(S, l);
			}

			internal static CoordinateVector lwN (q S) {
				return XP(S.S, S.l);
			}

			/// <summary>
			/// ToString names these four NORTH, EAST, SOUTH and WEST, so the second axis grows
			/// southward.
			/// </summary>
			internal static readonly CoordinateVector S = new CoordinateVector(0.0d, -1.0d);
			internal static readonly CoordinateVector l = new CoordinateVector(1.0d, 0.0d);
			internal static readonly CoordinateVector T = new CoordinateVector(0.0d, 1.0d);
			internal static readonly CoordinateVector h = new CoordinateVector(-1.0d, 0.0d);
			internal static readonly CoordinateVector q = new CoordinateVector(0.0d, 0.0d);
		}

		/// <summary>
		/// dqm, dqo, dqp and dqq are assigned only in P; y, Q and R dereference them.
		/// </summary>
		protected lm dqm;
		protected readonly Direction dqn;
		protected lS dqo;
		protected lS dqp;
		protected lP dqq;
		internal double dql = 20.0d;

		abstract protected LabelCandidate XG (lD S, sbyte l);

		abstract protected sbyte lwa (lD S);
		protected LabelDistanceCalculator(Direction S) {
			dqn = S;
		}

		public virtual PE am (Pm S, lm l, lD a) {
			return null;
		}

		protected virtual q y (ll S) {
			return Xf(dqn, dqm.lli(S));
		}

		internal virtual llm.aDE XP (ll S, LabelCandidate l) {
			return new llm.aDE(dqn, dqm, S, l);
		}

		internal virtual llm.aDo Xw (lD S, LabelCandidate l) {
			return new llm.aDo(Q(S), l);
		}

		/// <summary>
		/// Q builds a candidate from dqp without recording it; R builds one from dqo and appends it
		/// to dqq, which P resets on each call.
		/// </summary>
		protected virtual LabelCandidate Q (lD S) {
			return new LabelCandidate(dqn, (Pm.lVZ) dqp.qw(S));
		}
		protected virtual LabelCandidate R (lD S) {
			LabelCandidate candidate = new LabelCandidate(dqn, (Pm.lVZ) dqo.qw(S));
			dqq.Add(candidate);
			return candidate;
		}

		/// <summary>
		/// Rotates the flagged side by the inverse of dqn and returns the matching ai; when none of
		/// the four flags is set, S is returned unchanged.
		/// </summary>
		private ai s (ai S) {
			CoordinateVector direction;
			if (S.l) {
				direction = CoordinateVector.S;
			} else if (S.b) {
				direction = CoordinateVector.l;
			} else if (S.a) {
				direction = CoordinateVector.T;
			} else if (S.T) {
				direction = CoordinateVector.h;
			} else {
				return S;
			}
			CoordinateVector newFinalEdgeDirection = direction.lwT(dqn.om());
			if (laX.D(newFinalEdgeDirection, CoordinateVector.S, 193, 210)) {
				return ai.llq(ar.l);
			} else if (laX.D(newFinalEdgeDirection, CoordinateVector.l, 194, 209)) {
				return ai.llq(ar.b);
			} else if (laX.D(newFinalEdgeDirection, CoordinateVector.T, 506, 489)) {
				return ai.llq(ar.a);
			} else if (laX.D(newFinalEdgeDirection, CoordinateVector.h, 822, 805)) {
				return ai.llq(ar.T);
			}
			throw new Exception("Should not reach... " + S);
		}
		protected virtual sbyte H (sbyte S) {
			CoordinateVector direction;
			switch (S) {
				case 2:
					direction = CoordinateVector.T;
					break;
				case 0:
					direction = CoordinateVector.S;
					break;
				case 1:
					direction = CoordinateVector.l;
					break;
				case -1:
					return -1;
				case 3:
					direction = CoordinateVector.h;
					break;
				case -2:
					return -2;
				default:
					throw new ArgumentException("Not implemented for "+S);
			}
			CoordinateVector newFinalEdgeDirection = direction.lwT(dqn);
			if (laX.D(newFinalEdgeDirection, CoordinateVector.S, 978, 961))
				return 0;
			if (laX.D(newFinalEdgeDirection, CoordinateVector.l, 213, 198))
				return 1;
			if (laX.D(newFinalEdgeDirection, CoordinateVector.T, 651, 664))
				return 2;
			if (laX.D(newFinalEdgeDirection, CoordinateVector.h, 527, 540))
				return 3;
			throw new Exception("Should not reach... " + S);
		}

		protected virtual sbyte I (sbyte S) {
			CoordinateVector direction;
			switch (S) {
				case 2:
					direction = CoordinateVector.T;
					break;
				case 0:
					direction = CoordinateVector.S;
					break;
				case 1:
					direction = CoordinateVector.l;
					break;
				case -1:
					return -1;
				case 3:
					direction = CoordinateVector.h;
					break;
				case -2:
					return -2;
				default:
					throw new ArgumentException("Not implemented for " + S);
			}
			CoordinateVector newFinalEdgeDirection = direction.lwT(dqn.om());
			if (laX.D(newFinalEdgeDirection, CoordinateVector.S, 960, 979))
				return 0;
			if (laX.D(newFinalEdgeDirection, CoordinateVector.l, 599, 580))
				return 1;
			if (laX.D(newFinalEdgeDirection, CoordinateVector.T, 278, 261))
				return 2;
			if (laX.D(newFinalEdgeDirection, CoordinateVector.h, 851, 832))
				return 3;
			throw new Exception("Should not reach... " + S);
		}

		/// <summary>
		/// The fields are assigned before XG runs, since Q, R and y read them. ZD is then applied
		/// to the candidate before its original shape is returned.
		/// </summary>
		public virtual Pm.lVZ P (lS S, lS l, lm a, lD b, PY T) {
			dqo = l;
			dqp = S;
			dqm = a;
			dqq = new lw();
			LabelCandidate candidate = XG(b, I((sbyte) T));
			candidate.ZD();
			return candidate.Zq();
		}


		public virtual Direction S {
			get { return dqn; }

		}

		/// <summary>
		/// Matrices with a nonzero (0, 0) entry (S, T, q and D) use aNK(false) and test column 0;
		/// the rest use aNK(true) and test column 1. A negative column sum calls a(−1); for
		/// example, T has column 0 equal to (−1, 0), whose sum is −1.
		/// </summary>
		public virtual IComparer oj () {
			if (dqn.y(0, 0) != 0.0d) {
				laC.aNK comparer = new laC.aNK(false);
				if (dqn.Q(0).om() < 0.0d) {
					comparer.a(-1);
				}
				return comparer;
			}
			laC.aNK otherComparer = new laC.aNK(true);
			if (dqn.Q(1).om() < 0.0d) {
				otherComparer.a(-1);
			}
			return otherComparer;

		}

		/// <summary>
		/// Applies the inverse of S to l and returns a new q, and a null l returns null. With S = l
		/// the inverse is h, so (0, −1) becomes (1, 0).
		/// </summary>
		public static q Xf (Direction S, q l) {
			if (l == null) {
				return null;
			}
			CoordinateVector vector = CoordinateVector.XP(l.S, l.l);
			CoordinateVector vector2 = vector.lwT(S.om());
			return new q(vector2.lwh(0), vector2.lwh(1));
		}


		public virtual double l {
			get { return dql; }
			set { dql = value; }
		}

		public abstract partial class LabelCalculation {
			protected abstract void lZ (LabelCandidate S, lP l, ag a, double b);

			internal void Tl (LabelCandidate S, lP l, double a) {
				lZ(S, l, lwh(l), a);
			}

			/// <summary>
			/// S and l track the running minima of a and b, and T and h the extents measured from
			/// those minima; an empty list returns MaxValue minima with zero extents. Example:
			/// boxes spanning 5–10 and then 2–4 give S 5 and T 5 first, then S 2 and T 8, so the
			/// right edge stays at 10.
			/// </summary>
			protected static ag lwh (lP S) {
				ag.lqq mutableRectangle = new ag.lqq(
							double.MaxValue,
							double.MaxValue,
							0.0,
							0.0);
				b it = S.uo();
				while (it.y) {
					LabelCandidate ldist = (LabelCandidate) it.jl();
					double xC = ldist.Zl();
					if (xC < mutableRectangle.S) {
						if (mutableRectangle.S != double.MaxValue) {
							mutableRectangle.T += mutableRectangle.S - xC;
						}
						mutableRectangle.S = xC;
					}
					double PJ = ldist.Za();
					if (PJ < mutableRectangle.l) {
						if (mutableRectangle.l != double.MaxValue) {
							mutableRectangle.h += mutableRectangle.l - PJ;
						}
						mutableRectangle.l = PJ;
					}
					double NX = ldist.ZS();
					// The width is measured from the current minimum, whose moves already keep the
					// right edge of earlier boxes.
					if (NX > mutableRectangle.S + mutableRectangle.T) {
						mutableRectangle.T = NX - mutableRectangle.S;
					}
					double oy = ldist.oE();
					if (oy > mutableRectangle.l + mutableRectangle.h) {
						mutableRectangle.h = oy - mutableRectangle.l;
					}
				}
				return mutableRectangle;
			}

			protected LabelCalculation() {
			}

			public static readonly LabelCalculation S = new LabelCalculation0();

			public static readonly LabelCalculation l = new LabelCalculation1();

			public static readonly LabelCalculation a = new LabelCalculation2();

			public static readonly LabelCalculation b = new LabelCalculation3();

			public static readonly LabelCalculation T = new LabelCalculation4();

			public static readonly LabelCalculation h = new LabelCalculation5();

			public static readonly LabelCalculation q = new LabelCalculation6();

			/// <summary>
			/// Holds six of the seven variants in this order, without l.
			/// </summary>
			public static readonly LabelCalculation[] dqx = new LabelCalculation[] { S, q, a, T, h, b };

			sealed private class LabelCalculation0 : LabelCalculation {
				public LabelCalculation0()
					 {
				}


				/// <summary>
				/// Shifts along the first axis by P.j minus y.om().j.
				/// </summary>
				protected override void lZ (LabelCandidate y, lP Q, ag P, double X) {
					y.lwr(- y.om().j + P.j);
				}
			}

			sealed private partial class LabelCalculation1 : LabelCalculation {
				public LabelCalculation1() {
				}
			}

			sealed private partial class LabelCalculation2 : LabelCalculation {
				public LabelCalculation2() {
				}
			}

			sealed private class LabelCalculation3 : LabelCalculation {
				public LabelCalculation3() {
				}

				/// <summary>
				/// Shifts by P.P + X − Zl(): with Zl() at 4, P.P at 10 and X at 2, the shift is 8.
				/// </summary>
				protected override void lZ (LabelCandidate y, lP Q, ag P, double X) {
					y.lwr( - y.Zl() + (P.P + X));
				}
			}

			sealed private partial class LabelCalculation4 : LabelCalculation {
				public LabelCalculation4() {
				}
			}

			sealed private class LabelCalculation5 : LabelCalculation {
				public LabelCalculation5() {
				}

				protected override void lZ (LabelCandidate y, lP Q, ag P, double X) {
					// Shifts along the first axis by P.P − Zl() − y.om().L.
					y.lwr(-y.Zl() + P.P - y.om().L);
				}
			}

			sealed private partial class LabelCalculation6 : LabelCalculation {
				public LabelCalculation6() {
				}
			}
		}
	}
}
