/*
 * Runs a layout in a rotated or mirrored frame. q stores the two shape providers and the graph
 * data, converts the requested direction through the inverse of the matrix V, and has the
 * subclass's PC produce the root YGn. It then calls RV on that root and returns the root's wrapped
 * shape. Fbk is a 2×2 matrix class with eight static instances, each linked to its inverse, and
 * FbV is the vector they act on, with one shared instance for each unit direction and for zero so
 * that reference comparisons work. FDl holds strategies that shift a shape along x against a
 * group's bounding box.
 */
using System;
using System.Collections;
using System.Text;

namespace b {
	public abstract partial class YGC : YkO {
		protected RW graphStore;
		/// <summary>
		/// Frame matrix: YGn copies are built through its inverse A() and written back through it,
		/// and Y, UU, Uj and Ug convert points and directions with it or its inverse.
		/// </summary>
		protected readonly YGC.Fbk V;
		protected Yx predecessorProvider;
		protected Yx successorProvider;
		/// <summary>
		/// Recreated by each q call; only j adds to it, so shapes wrapped by H are not recorded.
		/// </summary>
		protected RG allShapesIncludingGroupsNnonRecursive;

		/// <summary>
		/// q calls this with the direction already converted through the inverse of V by Ug.
		/// </summary>
		protected abstract YGn PC(RL root, ML direction);

		protected abstract ML EZ(RL node);

		/// <summary>
		/// Exposed through the property l; stays 20 until set.
		/// </summary>
		internal double D = 20d;

		protected YGC(YGC.Fbk a) {
			V = a;
		}

		public virtual Mi yE(bp g, RW data, RL pseudoRootGroup) {
			return null;
		}

		/// <summary>
		/// Reads the point stored for a in graphStore and maps it through the inverse of V; a null
		/// point gives null.
		/// </summary>
		protected virtual Yb Y(Yh a) {
			return YGC.H(V, graphStore.lY(a));
		}

		internal virtual YGO.FbD F(Yh edge, YGn target) {
			return new YGO.FbD(V, graphStore, edge, target);
		}


		internal virtual YGO.Fbq S(RL group, YGn shape) {
			return new YGO.Fbq(H(group), shape);
		}

		protected virtual YGn H(RL shape) {
			return new YGn(V, (bp.zl)predecessorProvider.j(shape));
		}

		protected virtual YGn j(RL shape) {
			YGn result = new YGn(V, (bp.zl)successorProvider.j(shape));
			allShapesIncludingGroupsNnonRecursive.Add(result);
			return result;
		}


		/// <summary>
		/// Takes the first set flag in the order B, f, O, U as the t, M, E or x vector, maps it
		/// through the inverse of V and turns the result back into a UU; with no flag set, a is
		/// returned as is. Example: with V = Fbk.t, f gives M (1,0), the inverse s turns it into
		/// (0,1) = E, so South is returned.
		/// </summary>
		private UU UU(UU a) {
			YGC.FbV c;
			if (a.B) {
				c = YGC.FbV.t;
			} else if (a.f) {
				c = YGC.FbV.M;
			} else if (a.O) {
				c = YGC.FbV.E;
			} else if (a.U) {
				c = YGC.FbV.x;
			} else {
				return a;
			}

			YGC.FbV d = c.Oy(V.A());
			if (d.Equals(YGC.FbV.t)) {
				return b.UU.Q(Ui.North);
			}
			if (d.Equals(YGC.FbV.M)) {
				return b.UU.Q(Ui.East);
			}
			if (d.Equals(YGC.FbV.E)) {
				return b.UU.Q(Ui.South);
			}
			if (d.Equals(YGC.FbV.x)) {
				return b.UU.Q(Ui.West);
			}
			// The eight matrices map the four unit vectors onto one another, so one of the checks
			// above matches.
			throw new Exception("Should not reach... " + a);
		}

		/// <summary>
		/// Maps a direction through V itself; None and Unchanged pass through and any other value
		/// outside the four compass directions throws. Example: with V = Fbk.t, East becomes M
		/// (1,0), which t sends to (0,-1) = FbV.t, so North is returned.
		/// </summary>
		protected virtual sbyte Uj(ML a) {
			YGC.FbV c;
			switch (a) {
			case ML.South:
				c = YGC.FbV.E;
				break;
			case ML.North:
				c = YGC.FbV.t;
				break;
			case ML.East:
				c = YGC.FbV.M;
				break;
			case ML.None:
				return (sbyte)ML.None;
			case ML.West:
				c = YGC.FbV.x;
				break;
			case ML.Unchanged:
				return (sbyte)ML.Unchanged;
			default:
				throw new ArgumentException("Not implemented for " + (sbyte)a);
			}

			YGC.FbV d = c.Oy(V);
			if (d.Equals(YGC.FbV.t)) {
				return (sbyte)ML.North;
			}
			if (d.Equals(YGC.FbV.M)) {
				return (sbyte)ML.East;
			}
			if (d.Equals(YGC.FbV.E)) {
				return (sbyte)ML.South;
			}
			if (d.Equals(YGC.FbV.x)) {
				return (sbyte)ML.West;
			}
			throw new Exception("Should not reach... " + (sbyte)a);
		}

		/// <summary>
		/// Same mapping as Uj but through the inverse V.A(). With V = Fbk.t, East comes back as
		/// South.
		/// </summary>
		protected virtual sbyte Ug(ML a) {
			YGC.FbV c;
			switch (a) {
			case ML.South:
				c = YGC.FbV.E;
				break;
			case ML.North:
				c = YGC.FbV.t;
				break;
			case ML.East:
				c = YGC.FbV.M;
				break;
			case ML.None:
				return (sbyte)ML.None;
			case ML.West:
				c = YGC.FbV.x;
				break;
			case ML.Unchanged:
				return (sbyte)ML.Unchanged;
			default:
				throw new ArgumentException("Not implemented for " + (sbyte)a);
			}

			YGC.FbV d = c.Oy(V.A());
			if (d.Equals(YGC.FbV.t)) {
				return (sbyte)ML.North;
			}
			if (d.Equals(YGC.FbV.M)) {
				return (sbyte)ML.East;
			}
			if (d.Equals(YGC.FbV.E)) {
				return (sbyte)ML.South;
			}
			if (d.Equals(YGC.FbV.x)) {
				return (sbyte)ML.West;
			}
			throw new Exception("Should not reach... " + (sbyte)a);
		}

		/// <summary>
		/// The providers, data and a fresh list must be in place before PC runs, because H and j
		/// read the providers and j adds to the list.
		/// </summary>
		public virtual bp.zl q(Yx predecessorProvider, Yx successorProvider, RW data, RL pseudoRoot, ML actualDir) {
			this.successorProvider = successorProvider;
			this.predecessorProvider = predecessorProvider;
			this.graphStore = data;

			allShapesIncludingGroupsNnonRecursive = new Rt();
			YGn start = PC(pseudoRoot, (ML)Ug(actualDir));
			start.RV();

			return start.RQ();
		}


		public virtual YGC.Fbk R {
			get {
				return V;
			}
		}

		/// <summary>
		/// When V(0,0) is nonzero the axes keep their places, so FDc(false) is used and the sum of
		/// column 0 is checked; otherwise the axes swap, so FDc(true) is used and column 1 is
		/// checked. A negative sum calls a(-1). Example: for ced column 0 is (-1,0), sum -1, so
		/// a(-1) is called; for s column 1 is (1,0), so it is not.
		/// </summary>
		public virtual IComparer PI() {
			if (V.Y(0, 0) != 0) {
				YkC.FDc comparator = new YkC.FDc(false);
				if (V.u(0).Y() < 0) {
					comparator.a(-1);
				}
				return comparator;
			}

			YkC.FDc a = new YkC.FDc(true);
			if (V.u(1).Y() < 0) {
				a.a(-1);
			}
			return a;
		}

		/// <summary>
		/// Maps point c through the inverse of a; a null point stays null.
		/// </summary>
		public static Yb H(YGC.Fbk a, Yb c) {
			if (c == null) {
				return null;
			}

			YGC.FbV d = YGC.FbV.X(c.D, c.i);
			YGC.FbV e = d.Oy(a.A());
			return new Yb(e.l(0), e.l(1));
		}

		public virtual double l {
			get {
				return D;
			}
			set {
				this.D = value;
			}
		}



		/// <summary>
		/// Gives the same comparator choice as PI.
		/// </summary>
		public virtual IComparer PZ() {
			return PI();
		}

		/// <summary>
		/// A 2×2 matrix stored row-major in cef, with its rows kept as FbV in P and its columns in
		/// T.
		/// </summary>
		public class Fbk {
			/// <summary>
			/// identity
			/// </summary>
			public static readonly YGC.Fbk cec;

			/// <summary>
			/// 90 degree rotation counterclockwise
			/// </summary>
			public static readonly YGC.Fbk t;

			/// <summary>
			/// 180 degree rotation
			/// </summary>
			public static readonly YGC.Fbk ced;

			/// <summary>
			/// -90 degree = 270 degree rotation counterclockwise
			/// </summary>
			public static readonly YGC.Fbk s;

			public static readonly YGC.Fbk F;

			public static readonly YGC.Fbk j;

			public static readonly YGC.Fbk cee;

			public static readonly YGC.Fbk I;

			/// <summary>
			/// All eight static matrices; Y searches it to return the shared instance for a
			/// product.
			/// </summary>
			public static readonly RG x;

			private readonly double[][] cef;

			/// <summary>
			/// Inverse links are assigned only after all eight matrices exist, because t and s
			/// point at each other; the mirrors and the 180-degree rotation are their own inverses.
			/// </summary>
			static Fbk() {
				cec = new YGC.Fbk(1, 0, 0, 1);
				t = new YGC.Fbk(0, -1, 1, 0);
				ced = new YGC.Fbk(-1, 0, 0, -1);
				s = new YGC.Fbk(0, 1, -1, 0);

				F = new YGC.Fbk(1, 0, 0, -1);
				j = new YGC.Fbk(-1, 0, 0, 1);
				cee = new YGC.Fbk(0, -1, -1, 0);
				I = new YGC.Fbk(0, 1, 1, 0);

				RG temp = new Rt(10);
				temp.Add(cec);

				temp.Add(t);
				temp.Add(ced);
				temp.Add(s);

				temp.Add(F);
				temp.Add(j);
				temp.Add(cee);
				temp.Add(I);

				x = bs.Q(temp);

				cec.k = cec;
				t.k = s;
				s.k = t;
				ced.k = ced;

				F.k = F;
				j.k = j;
				cee.k = cee;
				I.k = I;

			}

			internal YGC.Fbk k;
			private YGC.FbV[] T;
			private YGC.FbV[] P;

			/// <summary>
			/// aa and ab form row 0, ba and bb row 1; the row and column vectors go through Fl, so
			/// unit and zero ones are the shared instances.
			/// </summary>
			internal Fbk(double aa, double ab, double ba, double bb) {

				double[][] cef = new double[2][];
				cef[0] = new double[2];
				cef[1] = new double[2];
				this.cef = cef;
				this.cef[0][0] = aa;
				this.cef[0][1] = ab;
				this.cef[1][0] = ba;
				this.cef[1][1] = bb;

				this.T = new YGC.FbV[] { YGC.FbV.Fl(new double[] { this.cef[0][0], this.cef[1][0] }),
          YGC.FbV.Fl(new double[] { this.cef[0][1], this.cef[1][1] }) };
				this.P = new YGC.FbV[] { YGC.FbV.Fl(this.cef[0]), YGC.FbV.Fl(this.cef[1]) };
			}

			internal virtual double Y(int a, int b) {
				return cef[a][b];
			}

			internal virtual YGC.FbV H(int a) {
				return P[a];
			}

			internal virtual YGC.FbV u(int a) {
				return T[a];
			}



			/// <summary>
			/// Matrix product this × a: entry (i, j) is row i of this dotted with column j of a.
			/// The eight static matrices are closed under multiplication, so a product of two of
			/// them is always found. Example: t × s gives the identity cec.
			/// </summary>
			public virtual YGC.Fbk p(YGC.Fbk a) {
				double r11 = ((YGC.FbV) H(0)).Oy(a.u(0));
				double r12 = ((YGC.FbV) H(0)).Oy(a.u(1));
				double r21 = ((YGC.FbV) H(1)).Oy(a.u(0));
				double r22 = ((YGC.FbV) H(1)).Oy(a.u(1));

				return YGC.Fbk.Y(r11, r12, r21, r22);
			}

			/// <summary>
			/// Exact comparison works here because products and sums of 0 and ±1 are exact; throws
			/// when no static matrix matches.
			/// </summary>
			private static YGC.Fbk Y(double ri0, double re1, double re0, double ri1) {

				for (int i = 0; i < YGC.Fbk.x.C; i++) {
					YGC.Fbk m = (YGC.Fbk) YGC.Fbk.x.f(i);
					if (m.Y(0, 0) != ri0) {
						continue;
					}
					if (m.Y(1, 0) != re0) {
						continue;
					}

					if (m.Y(0, 1) != re1) {
						continue;
					}

					if (m.Y(1, 1) != ri1) {
						continue;
					}

					return (YGC.Fbk) m;
				}

				throw new ArgumentException(
				  "No matrix found for the values " + ri0 + " " + re1 + " " + re0 + " " + ri1
				  );
			}

			public override string ToString() {
				StringBuilder buffy = new StringBuilder("Matrix:\n");
				for (int a = 0; a < this.cef.Length; a++) {
					buffy.Append('\n');
					buffy.Append(": ");
					double[] ka = this.cef[a];
					for (int b = 0; b < ka.Length; b++) {
						double w = ka[b];
						buffy.Append(w);
						buffy.Append(' ');
					}
				}
				return buffy.ToString();
			}

			/// <summary>
			/// Returns k, the inverse linked in the static constructor.
			/// </summary>
			internal virtual YGC.Fbk A() {
				return k;
			}

			/// <summary>
			/// Equal when both rows are equal by FbV's Oy(object).
			/// </summary>
			public virtual bool Y(YGC.Fbk a) {
				return P[0].Oy((object)a.P[0]) && P[1].Oy((object)a.P[1]);
			}
		}

		/// <summary>
		/// Represents a vector. The length is implicity given by the length of <code>data</code>.
		/// </summary>
		internal sealed class FbV {
			private readonly double[] U;

			private FbV(double[] a) {
				U = a;
			}

			private FbV(double ri, double re) {
				this.U = new double[] { ri, re };
			}

			/// <summary>
			/// Dot product over this vector's length; a must have at least as many components.
			/// </summary>
			internal double Oy(YGC.FbV a) {

				double c = 0;
				for (int i = 0; i < this.U.Length; i++) {
					double e = this.U[i];
					double f = a.l(i);
					c += e * f;
				}
				return c;
			}

			internal double l(int a) {
				return this.U[a];
			}

			/// <summary>
			/// Returns (this·column 0, this·column 1) of a, that is, this vector taken as a row
			/// times a, through X so unit and zero results are the shared instances.
			/// </summary>
			internal YGC.FbV Oy(YGC.Fbk a) {
				double d = Oy(a.u(0));
				double e = Oy(a.u(1));
				return YGC.FbV.X(d, e);
			}

			/// <summary>
			/// Cached component sum for Y; NaN means not computed yet.
			/// </summary>
			private double Q = double.NaN;

			/// <summary>
			/// Value equality: same reference, else same runtime type and bM.p on the component
			/// arrays.
			/// </summary>
			public bool Oy(object a) {
				if (this == a)
					return true;
				if (a == null)
					return false;
				if (GetType() != a.GetType()) {
					return false;
				}

				YGC.FbV b = (YGC.FbV) a;

				return bM.p(U, b.U);
			}

			public override string ToString() {
				StringBuilder a = new StringBuilder("Vector:\n");
				for (int b = 0; b < this.U.Length; b++) {
					double c = this.U[b];
					a.Append(c).Append(' ');
				}

				if (this == t) {
					a.Append("\n EAST");
				} else if (this == E) {
					a.Append("\n NORTH");
				} else if (this == M) {
					a.Append("\n WEST");
				} else if (this == x) {
					a.Append("\n SOUTH");
				} else if (this == j) {
					a.Append("\n NULL");
				}

				return a.ToString();
			}


			internal YGC.FbV Oy(double ri) {
				double[] data = new double[this.U.Length];
				for (int i = 0; i < this.U.Length; i++) {
					double d = this.U[i];
					data[i] = d * ri;
				}
				return YGC.FbV.Fl(data);
			}


			/// <summary>
			/// For the unit vectors the sum is negative for t and x and positive for M and E; YGn
			/// uses this sign to choose the side order.
			/// </summary>
			internal double Y() {
				if (double.IsNaN(Q)) {
					Q = 0;
					for (int i = 0; i < this.U.Length; i++) {
						double a = this.U[i];
						this.Q += a;
					}
				}
				return Q;
			}

			/// <summary>
			/// Identity checks, so only the shared instances given by X and Fl match; the indices 0
			/// to 3 for t, M, E and x are the ones Y(int) maps back.
			/// </summary>
			internal int H() {
				if (this == t) {
					return 0;
				} else if (this == M) {
					return 1;
				} else if (this == E) {
					return 2;
				} else if (this == x) {
					return 3;
				}

				throw new ArgumentException("not a direction " + this);
			}

			internal static YGC.FbV Y(int a) {
				if (0 == a) {
					return t;
				} else if (2 == a) {
					return E;
				} else if (1 == a) {
					return M;
				} else if (3 == a) {
					return x;
				}

				throw new ArgumentException("Invalid direction " + a);
			}

			/// <summary>
			/// FbV.t (0,-1) is the vector UU turns into North, so y grows downward; j is the zero
			/// vector.
			/// </summary>
			internal static readonly YGC.FbV t = new YGC.FbV(0, -1);
			internal static readonly YGC.FbV M = new YGC.FbV(1, 0);
			internal static readonly YGC.FbV E = new YGC.FbV(0, 1);
			internal static readonly YGC.FbV x = new YGC.FbV(-1, 0);
			internal static readonly YGC.FbV j = new YGC.FbV(0, 0);

			/// <summary>
			/// Two-element arrays go through X so known vectors are shared; any other length keeps
			/// the given array.
			/// </summary>
			internal static YGC.FbV Fl(double[] a) {
				if (a.Length == 2) {
					return YGC.FbV.X(a[0], a[1]);
				} else {
					return new YGC.FbV(a);
				}
			}

			/// <summary>
			/// Returns the shared instance for zero and the four unit vectors, else a new vector;
			/// identity checks elsewhere rely on this.
			/// </summary>
			internal static YGC.FbV X(double ri, double re) {
				if (YGC.FbV.j.U[0] == ri && YGC.FbV.j.U[1] == re) {
					return YGC.FbV.j;
				}

				if (YGC.FbV.t.U[0] == ri && YGC.FbV.t.U[1] == re) {
					return YGC.FbV.t;
				}

				if (YGC.FbV.M.U[0] == ri && YGC.FbV.M.U[1] == re) {
					return YGC.FbV.M;
				}

				if (YGC.FbV.E.U[0] == ri && YGC.FbV.E.U[1] == re) {
					return YGC.FbV.E;
				}

				if (YGC.FbV.x.U[0] == ri && YGC.FbV.x.U[1] == re) {
					return YGC.FbV.x;
				}

				return new YGC.FbV(ri, re);
			}

			internal static YGC.FbV FF(Yb a) {
				return YGC.FbV.X(a.D, a.i);
			}
		}

		public abstract partial class FDl {

			protected abstract void yj(YGn yGShape, RG grp, Yn boundingBox, double offset);

			/// <summary>
			/// Computes the bounding box of group m and hands it with offset u to the strategy's
			/// yj.
			/// </summary>
			internal void H(YGn k, RG m, double u) {
				yj(k, m, l(m), u);
			}

			/// <param name="mem">group to calculate</param>
			protected static Yn l(RG mem) {
				// Minimums start at double.MaxValue as a not-yet-set marker and the two extents at
				// zero; an empty group returns this box.
				Yn.RG bb = new Yn.RG(double.MaxValue, double.MaxValue, 0, 0);

				// collect bounding box for group
				for (Rk it = ((RE) mem).y(); it.H;) {
					YGn el = (YGn) it.M();
					double curMinX = el.Rg(), curMinY = el.Rw(), curMaxX = el.t(), curMaxY = el.Ri();
					// A smaller minimum widens the extent by the difference so the far edge stays
					// put; the first shape only sets the minimum. Example: x ranges [10,30] then
					// [5,20] give min 10 and width 20, then min 5 and width 25.
					if (curMinX < bb.F) {
						if (bb.F != double.MaxValue) {
							bb.U += bb.F - curMinX;
						}
						bb.F = curMinX;
					}
					if (curMinY < bb.g) {
						if (bb.g != double.MaxValue) {
							bb.cn += bb.g - curMinY;
						}
						bb.g = curMinY;
					}

					// The x extent is measured from the minimum x, and the y extent from the
					// minimum y.
					if (curMaxX > bb.F + bb.U) {
						bb.U = curMaxX - bb.F;
					}

					if (curMaxY > bb.g + bb.cn) {
						bb.cn = curMaxY - bb.g;

					}
				}
				return bb;
			}

			protected FDl() {
			}

			public static readonly YGC.FDl Q = new YGC.FDl.FbW();

			public static readonly YGC.FDl G = new YGC.FDl.FbT();

			public static readonly YGC.FDl K = new YGC.FDl.FbG();

			public static readonly YGC.FDl a = new YGC.FDl.FbO();

			public static readonly YGC.FDl ceg = new YGC.FDl.FbU();

			public static readonly YGC.FDl M = new YGC.FDl.Fbm();

			public static readonly YGC.FDl u = new YGC.FDl.Fbz();

			/// <summary>
			/// Stowage or cache array for easy loop through available locations
			/// </summary>
			public static readonly YGC.FDl[] S = new YGC.FDl[] { Q, u, K, ceg, M, a };

			private sealed class FbW : YGC.FDl {
				public FbW() {
				}

				/// <summary>
				/// Moves along x by box.k minus the shape's p().k, so the two k values line up.
				/// </summary>
				protected override void yj(YGn yGShape, RG grp, Yn boundingBox, double offset) {
					yGShape.fH(-yGShape.p().k + boundingBox.k);
				}
			}

			private sealed class FbT : YGC.FDl {
				public FbT() {
				}

				/// <summary>
				/// Aims at the group's middle: with an odd count the H() of member C/2, with an
				/// even count the mean of members C/2−1 and C/2 (for four members, indices 1 and
				/// 2). It then shifts by that x minus i.e(), where i is built from the shape's
				/// inverse matrix and mg.yG(node).
				/// </summary>
				protected override void yj(YGn yGShape, RG grp, Yn boundingBox, double offset) {
					RL node = yGShape.RQ().cR();
					UY mg = (UY) node.w;

					double x;
					if (grp.C % 2 != 0) {
						YGn mid = (YGn) grp.f(grp.C / 2);
						x = mid.H();
					} else {
						YGn mid = (YGn) grp.f(grp.C / 2);
						YGn left = (YGn) grp.f((grp.C / 2) - 1);
						x = (mid.H() + left.H()) / 2;
					}
					YGE i = new YGE(yGShape.RY().A(), mg.yG(node));
					yGShape.fH(-i.e() + x);
				}
			}

			private sealed class FbG : YGC.FDl {
				public FbG() {
				}

				protected override void yj(YGn yGShape, RG grp, Yn boundingBox, double offset) {
					// Moves along x so Rg() lands at box.x minus p().H minus offset.
					yGShape.fH(-yGShape.Rg() + boundingBox.x - yGShape.p().H - offset);
				}
			}

			private sealed class FbO : YGC.FDl {
				public FbO() {
				}

				protected override void yj(YGn yGShape, RG grp, Yn boundingBox, double offset) {
					// Moves along x so Rg() lands at box.f plus offset.
					yGShape.fH(-yGShape.Rg() + (boundingBox.f + offset));
				}
			}

			private sealed class FbU : YGC.FDl {
				public FbU() {
				}

				protected override void yj(YGn yGShape, RG grp, Yn boundingBox, double offset) {
					// Moves along x so Rg() lands at box.x; offset is not used.
					yGShape.fH(-yGShape.Rg() + boundingBox.x);
				}
			}

			private sealed class Fbm : YGC.FDl {
				public Fbm() {
				}

				protected override void yj(YGn yGShape, RG grp, Yn boundingBox, double offset) {
					// Moves along x so Rg() lands at box.f minus p().H; offset is not used.
					yGShape.fH(-yGShape.Rg() + boundingBox.f - yGShape.p().H);
				}
			}

			private sealed partial class Fbz : YGC.FDl {
				public Fbz() {
				}
			}
		}
	}
}
