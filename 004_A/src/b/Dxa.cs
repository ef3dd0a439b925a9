/*
 * Provides the base for orientation-aware placement of a node and its child edges; a subclass
 * supplies sR and FL, and the base applies the 2x2 matrix cek to shapes, side indices, constraints
 * and comparers. m stores the node-shape and subtree-shape tables and the graph in fields, asks sR
 * for the root's DxS, writes it back with HA and returns its original. yD instead records a side
 * code for each child in a map. VTl holds the eight signed permutation matrices linked to their
 * inverses, VTj the vectors they act on, and VOC strategies that shift a DxS against the bounds of
 * a shape list.
 */
using System;
using System.Globalization;
using System.Text;

namespace B {
	public abstract class Dxa : DFN {
		/// <summary>
		/// Graph read by f, E(edge) and U; yD sets it only for its loop, and m sets it on entry.
		/// </summary>
		protected wa cej;

		protected readonly Dxa.VTl cek;

		protected DS cel;

		protected DS cem;

		/// <summary>
		/// Holds the DxS objects made by E(node); m starts a fresh list on each call.
		/// </summary>
		protected wR cen;

		protected abstract DxS sR(wG node, Pw modification);

		protected abstract Pw FL(wG node);

		internal double G = 20.0;

		protected Dxa(Dxa.VTl matrix) : base() {
			cek = matrix;
		}

		public virtual PV Bq(PD layout, wa graph, wG root) {
			return null;
		}

		/// <summary>
		/// Rotates the graph's on value for edge by the inverse of cek through t.
		/// </summary>
		protected virtual DV f(Dz edge) {
			return Dxa.t(cek, cej.on(edge));
		}

		internal virtual DxN.VTh E(Dz edge, DxS shape) {
			return new DxN.VTh(cek, cej, edge, shape);
		}

		internal virtual DxN.VTy l(wG node, DxS shape) {
			return new DxN.VTy(this.P(node), shape);
		}

		/// <summary>
		/// Built from the node-shape table and, unlike E(node), not added to cen.
		/// </summary>
		protected virtual DxS P(wG node) {
			return new DxS(cek, (PD.VVC) cem.m(node));
		}

		protected virtual DxS E(wG node) {
			DxS shape = new DxS(cek, (PD.VVC) cel.m(node));
			cen.Add(shape);
			return shape;
		}

		/// <summary>
		/// Walks the out-edges of node (n, then w) and stores, for each child, xr's side index or
		/// negative code for the child's Pw. cej is cleared even if FL or xr throws.
		/// </summary>
		public virtual void yD(wG node, wz map) {
			cej = (wa) node.x;
			try {
				for (Dz edge = node.n; edge != null; edge = edge.w) {
					wG child = edge.H;
					Pw modification = this.FL(child);
					sbyte value = this.xr(modification);
					((UD) map).q(child, value);
				}
			}
			finally {
				cej = null;
			}
		}

		/// <summary>
		/// Falls back to Vy.X(Vt.y) when node has no in-edge or Vy.U gives null, then rotates the
		/// result.
		/// </summary>
		protected virtual Vy U(wG node) {
			Dz inEdge = node.S;
			Vy constraint = inEdge != null ? Vy.U(cej, inEdge) : null;
			if (constraint == null) {
				constraint = Vy.X(Vt.y);
			}
			return this.RotateConstraint(constraint);
		}

		/// <summary>
		/// A constraint with none of e, A, H, k comes back unchanged; otherwise the first set flag,
		/// in that order, picks a unit direction. It is multiplied by cek's inverse and mapped back
		/// to a Vy. For the eight registered matrices the product is again a unit direction
		/// returned as a shared instance, so one comparison matches.
		/// </summary>
		private Vy RotateConstraint(Vy constraint) {
			Dxa.VTj side;
			if (constraint.e) {
				side = Dxa.VTj.q;
			}
			else if (constraint.A) {
				side = Dxa.VTj.ces;
			}
			else if (constraint.H) {
				side = Dxa.VTj.o;
			}
			else if (constraint.k) {
				side = Dxa.VTj.s;
			}
			else {
				return constraint;
			}
			Dxa.VTj rotated = side.FH(this.cek.E());
			if (rotated == Dxa.VTj.q) {
				return Vy.X(Vt.O);
			}
			if (rotated == Dxa.VTj.ces) {
				return Vy.X(Vt.N);
			}
			if (rotated == Dxa.VTj.o) {
				return Vy.X(Vt.w);
			}
			if (rotated == Dxa.VTj.s) {
				return Vy.X(Vt.R);
			}
			throw new Exception("Should not reach... " + constraint);
		}

		/// <summary>
		/// Vd and OZ give -1 and -2 directly; other values become a direction multiplied by cek,
		/// whose side index (q 0, ces 1, o 2, s 3) is returned. With cek r, VU is q (0,-1); r's
		/// columns (0,1) and (-1,0) give (-1,0), which is s, so 3.
		/// </summary>
		protected virtual sbyte xr(Pw modification) {
			Dxa.VTj direction;
			switch (modification) {
				case Pw.Vd:
					return -1;
				case Pw.VS:
					direction = Dxa.VTj.s;
					break;
				case Pw.OZ:
					return -2;
				case Pw.Vg:
					direction = Dxa.VTj.o;
					break;
				case Pw.Vm:
					direction = Dxa.VTj.ces;
					break;
				case Pw.VU:
					direction = Dxa.VTj.q;
					break;
				default:
					throw new ArgumentException("Not implemented for " + (sbyte) modification);
			}
			Dxa.VTj rotated = direction.FH(this.cek);
			if (rotated == Dxa.VTj.o) {
				return 2;
			}
			if (rotated == Dxa.VTj.s) {
				return 3;
			}
			if (rotated == Dxa.VTj.ces) {
				return 1;
			}
			if (rotated == Dxa.VTj.q) {
				return 0;
			}
			throw new Exception("Should not reach... " + (sbyte) modification);
		}

		/// <summary>
		/// Same as xr but multiplies by cek.E(), the inverse; with cek r, VU becomes ces and
		/// returns 1.
		/// </summary>
		protected virtual sbyte xV(Pw modification) {
			Dxa.VTj direction;
			switch (modification) {
				case Pw.Vd:
					return -1;
				case Pw.VS:
					direction = Dxa.VTj.s;
					break;
				case Pw.OZ:
					return -2;
				case Pw.Vg:
					direction = Dxa.VTj.o;
					break;
				case Pw.Vm:
					direction = Dxa.VTj.ces;
					break;
				case Pw.VU:
					direction = Dxa.VTj.q;
					break;
				default:
					throw new ArgumentException("Not implemented for " + (sbyte) modification);
			}
			Dxa.VTj rotated = direction.FH(this.cek.E());
			if (rotated == Dxa.VTj.o) {
				return 2;
			}
			if (rotated == Dxa.VTj.s) {
				return 3;
			}
			if (rotated == Dxa.VTj.ces) {
				return 1;
			}
			if (rotated == Dxa.VTj.q) {
				return 0;
			}
			throw new Exception("Should not reach... " + (sbyte) modification);
		}

		/// <summary>
		/// The fields make the tables and graph reachable from sR and the helpers it calls. xV's
		/// sbyte is cast back to Pw, so the subclass receives a side index or -1/-2 in that type,
		/// not the caller's value.
		/// </summary>
		public virtual PD.VVC m(DS nodeShapes, DS subtreeShapes, wa graph, wG root, Pw modification) {
			cel = subtreeShapes;
			cem = nodeShapes;
			cej = graph;
			PD.VVC result;
			try {
				cen = new wK();
				DxS shape = sR(root, (Pw) this.xV(modification));
				shape.HA();
				result = shape.HT();
			}
			finally {
				subtreeShapes = null;
				nodeShapes = null;
				graph = null;
			}
			return result;
		}

		public virtual Dxa.VTl C {
			get { return cek; }
		}

		/// <summary>
		/// m00 is 0 for r, j, l and t, which get VOW(true); the rest get VOW(false). a(-1) is
		/// called when the checked column sums below zero; for example, B's column 0 is (-1,0),
		/// giving VOW(false) with a(-1).
		/// </summary>
		public virtual System.Collections.IComparer sz() {
			if (cek.i(0, 0) == 0.0) {
				DFa.VOW verticalComparer = new DFa.VOW(true);
				if (cek.f(1).h() < 0.0) {
					verticalComparer.a(-1);
				}
				return verticalComparer;
			}
			DFa.VOW horizontalComparer = new DFa.VOW(false);
			if (cek.f(0).h() < 0.0) {
				horizontalComparer.a(-1);
			}
			return horizontalComparer;
		}

		/// <summary>
		/// Returns null for a null vector; otherwise it multiplies (V, b) by matrix's inverse, so
		/// under r the vector (0,-1) becomes (1,0).
		/// </summary>
		public static DV t(Dxa.VTl matrix, DV vector) {
			if (vector == null) {
				return null;
			}
			Dxa.VTj direction = Dxa.VTj.w(vector.V, vector.b);
			Dxa.VTj rotated = direction.FH(matrix.E());
			return new DV(rotated.X(0), rotated.X(1));
		}

		public virtual double i {
			get { return G; }
			set { G = value; }
		}

		public virtual System.Collections.IComparer CG() {
			return sz();
		}

		public class VTl {
			/// <summary>
			/// Exact-equality linear search over q; it never creates a matrix, and it throws
			/// ArgumentException listing the four values when none match.
			/// </summary>
			private static Dxa.VTl Find(double m00, double m01, double m10, double m11) {
				int index = 0;
				while (index < Dxa.VTl.q.C) {
					Dxa.VTl candidate = (Dxa.VTl) Dxa.VTl.q.k(index);
					if (candidate.i(0, 0) == m00) {
						if (candidate.i(1, 0) == m10) {
							if (candidate.i(0, 1) == m01) {
								if (candidate.i(1, 1) == m11) {
									return candidate;
								}
							}
						}
					}
					index++;
				}
				object[] parts = new object[8];
				parts[0] = "No matrix found for the values ";
				parts[1] = m00;
				parts[2] = " ";
				parts[3] = m01;
				parts[4] = " ";
				parts[5] = m10;
				parts[6] = " ";
				parts[7] = m11;
				throw new ArgumentException(string.Concat(parts));
			}

			public static readonly Dxa.VTl ceo = new Dxa.VTl(1.0, 0.0, 0.0, 1.0);

			public static readonly Dxa.VTl r = new Dxa.VTl(0.0, -1.0, 1.0, 0.0);

			public static readonly Dxa.VTl B = new Dxa.VTl(-1.0, 0.0, 0.0, -1.0);

			public static readonly Dxa.VTl j = new Dxa.VTl(0.0, 1.0, -1.0, 0.0);

			public static readonly Dxa.VTl O = new Dxa.VTl(1.0, 0.0, 0.0, -1.0);

			public static readonly Dxa.VTl cep = new Dxa.VTl(-1.0, 0.0, 0.0, 1.0);

			public static readonly Dxa.VTl l = new Dxa.VTl(0.0, -1.0, -1.0, 0.0);

			public static readonly Dxa.VTl t = new Dxa.VTl(0.0, 1.0, 1.0, 0.0);

			public static readonly wR q;

			private readonly double[][] values = new double[][] { new double[2], new double[2] };

			internal Dxa.VTl G;

			private Dxa.VTj[] columns;

			private Dxa.VTj[] rows;

			/// <summary>
			/// Links each matrix to its inverse: r times j gives the identity, and each of the
			/// other six squares to the identity.
			/// </summary>
			static VTl() {
				wR all = new wK(10);
				all.Add(Dxa.VTl.ceo);
				all.Add(Dxa.VTl.r);
				all.Add(Dxa.VTl.B);
				all.Add(Dxa.VTl.j);
				all.Add(Dxa.VTl.O);
				all.Add(Dxa.VTl.cep);
				all.Add(Dxa.VTl.l);
				all.Add(Dxa.VTl.t);
				Dxa.VTl.q = UF.d(all);
				Dxa.VTl.ceo.G = Dxa.VTl.ceo;
				Dxa.VTl.r.G = Dxa.VTl.j;
				Dxa.VTl.j.G = Dxa.VTl.r;
				Dxa.VTl.B.G = Dxa.VTl.B;
				Dxa.VTl.O.G = Dxa.VTl.O;
				Dxa.VTl.cep.G = Dxa.VTl.cep;
				Dxa.VTl.l.G = Dxa.VTl.l;
				Dxa.VTl.t.G = Dxa.VTl.t;
			}

			/// <summary>
			/// columns are (m00, m10) and (m01, m11), and rows are (m00, m01) and (m10, m11); both
			/// go through VTj.U, so unit vectors among them are the shared instances.
			/// </summary>
			internal VTl(double m00, double m01, double m10, double m11) : base() {
				values[0][0] = m00;
				values[0][1] = m01;
				values[1][0] = m10;
				values[1][1] = m11;
				columns = new Dxa.VTj[]
				{
					Dxa.VTj.U(new double[]
					{
						values[0][0],
						values[1][0]
					}),
					Dxa.VTj.U(new double[]
					{
						values[0][1],
						values[1][1]
					})
				};
				rows = new Dxa.VTj[]
				{
					Dxa.VTj.U(values[0]),
					Dxa.VTj.U(values[1])
				};
			}

			internal virtual double i(int row, int column) {
				return values[row][column];
			}

			internal virtual Dxa.VTj U(int row) {
				return rows[row];
			}

			internal virtual Dxa.VTj f(int column) {
				return columns[column];
			}

			/// <summary>
			/// Entry (i, j) is row i of this dotted with column j of other. The eight registered
			/// matrices are closed under this product, so Find succeeds for any two of them; for
			/// example, r.Y(j) gives ceo.
			/// </summary>
			public virtual Dxa.VTl Y(Dxa.VTl other) {
				double m00 = U(0).FH(other.f(0));
				double m01 = U(0).FH(other.f(1));
				double m10 = U(1).FH(other.f(0));
				double m11 = U(1).FH(other.f(1));
				return Dxa.VTl.Find(m00, m01, m10, m11);
			}

			public override string ToString() {
				StringBuilder stringBuilder = new StringBuilder("Matrix:\n");
				for (int row = 0; row < values.Length; row++) {
					stringBuilder.Append(row.ToString(CultureInfo.CurrentCulture) + ": ");
					double[] rowValues = values[row];
					for (int column = 0; column < rowValues.Length; column++) {
						double value = rowValues[column];
						stringBuilder.Append(value + " ");
					}
					stringBuilder.Append('\n');
				}
				return stringBuilder.ToString();
			}

			internal virtual Dxa.VTl E() {
				return G;
			}

			/// <summary>
			/// Compares rows with VTj's FH(object), which accepts the same instance or, for the
			/// same type, defers to Ub.g on the components.
			/// </summary>
			public virtual bool P(Dxa.VTl other) {
				return rows[0].FH((object) other.rows[0]) && rows[1].FH((object) other.rows[1]);
			}
		}

		/// <summary>
		/// Elsewhere, directions are compared with ==, so new vectors must come from w or U, which
		/// return the shared instances for zero and the four unit directions.
		/// </summary>
		internal sealed class VTj {
			private VTj(double[] components) : base() {
				values = components;
			}

			private VTj(double x, double y) : this(new double[]
			{
				x,
				y
			}) {
			}

			/// <summary>
			/// Dot product over this vector's length; other needs at least as many components.
			/// </summary>
			internal double FH(Dxa.VTj other) {
				double result = 0.0;
				for (int index = 0; index < values.Length; index++) {
					double own = values[index];
					double foreign = other.X(index);
					result += own * foreign;
				}
				return result;
			}

			internal double X(int index) {
				return values[index];
			}

			internal Dxa.VTj FH(Dxa.VTl matrix) {
				double x = this.FH(matrix.f(0));
				double y = this.FH(matrix.f(1));
				return Dxa.VTj.w(x, y);
			}

			public bool FH(object other) {
				if (this == other) {
					return true;
				}
				if (other == null || GetType() != other.GetType()) {
					return false;
				}
				Dxa.VTj vector = (Dxa.VTj) other;
				return Ub.g(values, vector.values);
			}

			public override string ToString() {
				StringBuilder stringBuilder = new StringBuilder("Vector:\n");
				for (int index = 0; index != values.Length; index++) {
					double value = values[index];
					stringBuilder.Append(value).Append(' ');
				}
				if (this == Dxa.VTj.ces) {
					stringBuilder.Append("\n EAST");
				}
				else if (this == Dxa.VTj.q) {
					stringBuilder.Append("\n NORTH");
				}
				else if (this == Dxa.VTj.s) {
					stringBuilder.Append("\n WEST");
				}
				else if (this == Dxa.VTj.o) {
					stringBuilder.Append("\n SOUTH");
				}
				return stringBuilder.ToString();
			}

			/// <summary>
			/// Goes through U, so q scaled by -1, which is (-0.0, 1.0), still returns the shared o
			/// because -0.0 == 0.0.
			/// </summary>
			internal Dxa.VTj FH(double factor) {
				double[] scaled = new double[values.Length];
				for (int index = 0; index != values.Length; index++) {
					double value = values[index];
					scaled[index] = value * factor;
				}
				return Dxa.VTj.U(scaled);
			}

			/// <summary>
			/// Computed on first call and cached, with NaN meaning not yet computed; callers use
			/// only its sign, which splits q and s (negative) from ces and o.
			/// </summary>
			internal double h() {
				if (double.IsNaN(sum)) {
					sum = 0.0;
					int index = 0;
					while (index < values.Length) {
						sum += values[index];
						index++;
					}
				}
				return sum;
			}

			internal int Y() {
				if (this == Dxa.VTj.q) {
					return 0;
				}
				if (this == Dxa.VTj.ces) {
					return 1;
				}
				if (this == Dxa.VTj.o) {
					return 2;
				}
				if (this == Dxa.VTj.s) {
					return 3;
				}
				throw new ArgumentException("not a direction " + this);
			}

			internal static Dxa.VTj S(int direction) {
				if (direction == 0) {
					return Dxa.VTj.q;
				}
				if (direction == 1) {
					return Dxa.VTj.ces;
				}
				if (direction == 2) {
					return Dxa.VTj.o;
				}
				if (direction == 3) {
					return Dxa.VTj.s;
				}
				throw new ArgumentException("Invalid direction " + direction);
			}

			/// <summary>
			/// Two-component arrays go through w and are not kept; other lengths are wrapped as
			/// given.
			/// </summary>
			internal static Dxa.VTj U(double[] components) {
				if (components.Length == 2) {
					return Dxa.VTj.w(components[0], components[1]);
				}
				return new Dxa.VTj(components);
			}

			internal static Dxa.VTj w(double x, double y) {
				if (Dxa.VTj.i.values[0] == x) {
					if (Dxa.VTj.i.values[1] == y) {
						return Dxa.VTj.i;
					}
				}
				if (Dxa.VTj.q.values[0] == x) {
					if (Dxa.VTj.q.values[1] == y) {
						return Dxa.VTj.q;
					}
				}
				if (Dxa.VTj.s.values[0] == x) {
					if (Dxa.VTj.s.values[1] == y) {
						return Dxa.VTj.s;
					}
				}
				if (Dxa.VTj.ces.values[0] == x) {
					if (Dxa.VTj.ces.values[1] == y) {
						return Dxa.VTj.ces;
					}
				}
				if (Dxa.VTj.o.values[0] == x) {
					if (Dxa.VTj.o.values[1] == y) {
						return Dxa.VTj.o;
					}
				}
				return new Dxa.VTj(x, y);
			}

			internal static Dxa.VTj l(DV vector) {
				return Dxa.VTj.w(vector.V, vector.b);
			}

			/// <summary>
			/// Built with the private constructor rather than w, because w reads these very fields.
			/// </summary>
			internal static readonly Dxa.VTj q = new Dxa.VTj(0.0, -1.0);

			internal static readonly Dxa.VTj ces = new Dxa.VTj(1.0, 0.0);

			internal static readonly Dxa.VTj o = new Dxa.VTj(0.0, 1.0);

			internal static readonly Dxa.VTj s = new Dxa.VTj(-1.0, 0.0);

			internal static readonly Dxa.VTj i = new Dxa.VTj(0.0, 0.0);

			private readonly double[] values;

			private double sum = double.NaN;
		}

		/// <summary>
		/// Strategies that shift a DxS along its first coordinate; V computes the list's bounds
		/// with j and passes them to Ba.
		/// </summary>
		public abstract class VOC {
			public static readonly Dxa.VOC C = new Dxa.VOC.CenterAlignment();

			public static readonly Dxa.VOC f = new Dxa.VOC.MedianAlignment();

			public static readonly Dxa.VOC y = new Dxa.VOC.TrailingSpacedAlignment();

			public static readonly Dxa.VOC U = new Dxa.VOC.LeadingSpacedAlignment();

			public static readonly Dxa.VOC d = new Dxa.VOC.TrailingAlignment();

			public static readonly Dxa.VOC Q = new Dxa.VOC.LeadingAlignment();

			public static readonly Dxa.VOC b = new Dxa.VOC.CenterOverChildrenAlignment();

			/// <summary>
			/// Holds six of the seven strategies; f, the median one, is left out.
			/// </summary>
			public static readonly Dxa.VOC[] e = new Dxa.VOC[] { C, b, y, d, Q, U };

			protected VOC() : base() {
			}

			protected abstract void Ba(DxS shape, wR shapes, Db bounds, double spacing);

			internal void V(DxS shape, wR shapes, double spacing) {
				Db bounds = this.j(shapes);
				this.Ba(shape, shapes, bounds, spacing);
			}

			/// <summary>
			/// MaxValue in M or ca means nothing has been seen yet, so the first shape resets the
			/// extent to 0. A lower start grows the extent by the shift so the far edge stays
			/// fixed: after T 10, Y 30 (M 10, w 20), a shape with T 5 gives M 5, w 25. An empty
			/// list returns the bounds as constructed.
			/// </summary>
			protected static Db j(wR shapes) {
				Db.dR bounds = new Db.dR(double.MaxValue, double.MaxValue, 0.0, 0.0);
				wq iterator = ((wi) shapes).B();
				while (iterator.M) {
					DxS shape = (DxS) iterator.m();
					double minY = shape.HH();
					if (minY < bounds.M) {
						bounds.w = bounds.M == double.MaxValue ? 0 : bounds.w + bounds.M - minY;
						bounds.M = minY;
					}
					double minX = shape.Hf();
					if (minX < bounds.ca) {
						bounds.cb = bounds.ca == double.MaxValue ? 0 : bounds.cb + bounds.ca - minX;
						bounds.ca = minX;
					}
					double maxY = shape.Hc();
					if (maxY > bounds.M + bounds.w) {
						bounds.w = maxY - bounds.M;
					}
					double maxX = shape.E();
					if (maxX > bounds.ca + bounds.cb) {
						bounds.cb = maxX - bounds.ca;
					}
				}
				return bounds;
			}

			private sealed class CenterAlignment : Dxa.VOC {
				public CenterAlignment() : base() {
				}

				protected override void Ba(DxS shape, wR shapes, Db bounds, double spacing) {
					shape.Vn(-shape.f().D + bounds.D);
				}
			}

			private sealed class MedianAlignment : Dxa.VOC {
				public MedianAlignment() : base() {
				}

				/// <summary>
				/// Takes the median of P() in list order: P values 0, 10, 20, 30 give 15. It then
				/// shifts by that median less e() of the root's DFw, built with the inverse matrix.
				/// </summary>
				protected override void Ba(DxS shape, wR shapes, Db bounds, double spacing) {
					wG root = shape.HT().fG();
					Vi graph = (Vi) root.x;
					double median;
					if (shapes.C % 2 == 0) {
						DxS upper = (DxS) shapes.k(shapes.C / 2);
						DxS lower = (DxS) shapes.k(shapes.C / 2 - 1);
						median = (upper.P() + lower.P()) / 2.0;
					}
					else {
						DxS middle = (DxS) shapes.k(shapes.C / 2);
						median = middle.P();
					}
					DFw rootBox = new DFw(shape.HK().E(), graph.Be(root));
					shape.Vn(-rootBox.e() + median);
				}
			}

			private sealed class TrailingSpacedAlignment : Dxa.VOC {
				public TrailingSpacedAlignment() : base() {
				}

				/// <summary>
				/// With HH 10, t 100, L 20 and spacing 5, the shift is -10 + 100 - 20 - 5 = 65.
				/// </summary>
				protected override void Ba(DxS shape, wR shapes, Db bounds, double spacing) {
					shape.Vn(-shape.HH() + bounds.t - shape.f().L - spacing);
				}
			}

			private sealed class LeadingSpacedAlignment : Dxa.VOC {
				public LeadingSpacedAlignment() : base() {
				}

				/// <summary>
				/// With k 0, spacing 5 and HH 10, the shift is -5.
				/// </summary>
				protected override void Ba(DxS shape, wR shapes, Db bounds, double spacing) {
					shape.Vn(-shape.HH() + (bounds.k + spacing));
				}
			}

			private sealed class TrailingAlignment : Dxa.VOC {
				public TrailingAlignment() : base() {
				}

				protected override void Ba(DxS shape, wR shapes, Db bounds, double spacing) {
					shape.Vn(-shape.HH() + bounds.t);
				}
			}

			private sealed class LeadingAlignment : Dxa.VOC {
				public LeadingAlignment() : base() {
				}

				protected override void Ba(DxS shape, wR shapes, Db bounds, double spacing) {
					shape.Vn(-shape.HH() + bounds.k - shape.f().L);
				}
			}

			private sealed class CenterOverChildrenAlignment : Dxa.VOC {
				public CenterOverChildrenAlignment() : base() {
				}

				/// <summary>
				/// Spans the child boxes from the smallest i() to the largest i() + k(), then
				/// centres an HI-sized extent on that span. Children at [0,40] and [60,100] with HI
				/// 20 give a target of 40, reached by shifting 40 - HH.
				/// </summary>
				protected override void Ba(DxS shape, wR shapes, Db bounds, double spacing) {
					Dxa.VTl matrix = shape.HK();
					wG root = shape.HT().fG();
					Vi graph = (Vi) root.x;
					double min = double.MaxValue;
					double max = double.MinValue;
					for (Dz edge = root.n; edge != null; edge = edge.w) {
						wG child = edge.H;
						DFw childBox = new DFw(matrix.G, graph.Be(child));
						double start = childBox.i();
						double size = childBox.k();
						if (start < min) {
							min = start;
						}
						if (start + size > max) {
							max = start + size;
						}
					}
					double height = shape.HI();
					double position = (min + max) / 2.0 - height / 2.0;
					shape.Vn(-shape.HH() + position);
				}
			}
		}
	}
}
