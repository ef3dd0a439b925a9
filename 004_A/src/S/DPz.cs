/*
 * Maps points and directions between layout space and a rotated or mirrored frame used for
 * routing. Nrr holds the eight 2x2 signed-permutation matrices, which are the rotations and
 * mirrors of the square. NrP holds 2-vectors that are multiplied as rows by those matrices, and
 * NrK holds strategies that offset a start layer against the box around the destination layers.
 * DPz keeps one matrix d, applying d itself in U and its inverse in Y, Q and P. The entry method b
 * stores the layout context and both Db sources and resets crw before dk builds the first DqL, so
 * helpers that read crt, cru or crv rely on b having run.
 */
namespace S
{
	public abstract class DPz : Dqb
	{
		public class Nrr
		{
			public static readonly DPz.Nrr T;
			public static readonly DPz.Nrr p;
			public static readonly DPz.Nrr h;
			public static readonly DPz.Nrr Q;
			public static readonly DPz.Nrr crx;
			public static readonly DPz.Nrr j;
			public static readonly DPz.Nrr v;
			public static readonly DPz.Nrr k;
			public static readonly eI cry;
			private readonly double[][] N;
			internal DPz.Nrr i;
			private DPz.NrP[] crz;
			private DPz.NrP[] csa;
			/// <summary>
			/// This finds the registered matrix with exactly these entries, so results come back as
			/// the shared instances and can be compared by reference; values with no match throw. A
			/// product of two of the eight always matches, because the eight form a closed group.
			/// </summary>
			private static DPz.Nrr L (double xA, double xB, double yA, double yB)
			{
				for (int i = 0; i < Nrr.cry.c; i++) {
					DPz.Nrr m = (DPz.Nrr)Nrr.cry.A (i);
					if (m.E (0, 0) == xA && m.E (0, 1) == xB && m.E (1, 0) == yA && m.E (1, 1) == yB) {
						return m;
					}
				}
				throw new System.ArgumentException ("No matrix found for the values " + xA + " " + xB + " " + yA + " " + yB);
			}

			/// <summary>
			/// The eight matrices are the identity T, the quarter turns p and Q, the half turn h,
			/// the axis mirrors crx and j, and the diagonal mirrors v and k. Each field i is set to
			/// the inverse: p and Q invert each other, and the other six are their own inverse.
			/// </summary>
			static Nrr ()
			{
				DPz.Nrr.T = new DPz.Nrr (1.0, 0.0, 0.0, 1.0);
				DPz.Nrr.p = new DPz.Nrr (0.0, -1.0, 1.0, 0.0);
				DPz.Nrr.h = new DPz.Nrr (-1.0, 0.0, 0.0, -1.0);
				DPz.Nrr.Q = new DPz.Nrr (0.0, 1.0, -1.0, 0.0);
				DPz.Nrr.crx = new DPz.Nrr (1.0, 0.0, 0.0, -1.0);
				DPz.Nrr.j = new DPz.Nrr (-1.0, 0.0, 0.0, 1.0);
				DPz.Nrr.v = new DPz.Nrr (0.0, -1.0, -1.0, 0.0);
				DPz.Nrr.k = new DPz.Nrr (0.0, 1.0, 1.0, 0.0);
				eI matrices = new KD (10);
				matrices.Add (DPz.Nrr.T);
				matrices.Add (DPz.Nrr.p);
				matrices.Add (DPz.Nrr.h);
				matrices.Add (DPz.Nrr.Q);
				matrices.Add (DPz.Nrr.crx);
				matrices.Add (DPz.Nrr.j);
				matrices.Add (DPz.Nrr.v);
				matrices.Add (DPz.Nrr.k);
				DPz.Nrr.cry = Ky.P (matrices);
				DPz.Nrr.T.i = DPz.Nrr.T;
				DPz.Nrr.p.i = DPz.Nrr.Q;
				DPz.Nrr.Q.i = DPz.Nrr.p;
				DPz.Nrr.h.i = DPz.Nrr.h;
				DPz.Nrr.crx.i = DPz.Nrr.crx;
				DPz.Nrr.j.i = DPz.Nrr.j;
				DPz.Nrr.v.i = DPz.Nrr.v;
				DPz.Nrr.k.i = DPz.Nrr.k;
			}

			internal Nrr (double a, double b, double c, double d)
			{
				this.N = new double[2][];
				this.N [0] = new double[2];
				this.N [1] = new double[2];
				this.N [0] [0] = a;
				this.N [0] [1] = b;
				this.N [1] [0] = c;
				this.N [1] [1] = d;
				this.crz = new DPz.NrP[]{
					DPz.NrP.v (new double[]{
						this.N[0][0],
						this.N[1][0]
					}),
					DPz.NrP.v (new double[]{
						this.N[0][1],
						this.N[1][1]
					})
				};
				this.csa = new DPz.NrP[]{
					DPz.NrP.v (this.N[0]),
					DPz.NrP.v (this.N[1])
				};
			}

			internal virtual double E (int mA, int mB)
			{
				return this.N [mA] [mB];
			}

			internal virtual DPz.NrP L (int index)
			{
				return this.csa [index];
			}

			internal virtual DPz.NrP D (int index)
			{
				return this.crz [index];
			}

			/// <summary>
			/// This computes this times other: entry (r, c) is row r of this dotted with column c
			/// of other, and L then maps the result to the registered instance. For example, p
			/// times Q gives m00 = (0,-1)·(0,-1) = 1 and m01 = (0,-1)·(1,0) = 0, which yields T.
			/// </summary>
			public virtual DPz.Nrr K (DPz.Nrr other)
			{
				double m00 = this.L (0).Vu (other.D (0));
				double m01 = this.L (0).Vu (other.D (1));
				double m10 = this.L (1).Vu (other.D (0));
				double m11 = this.L (1).Vu (other.D (1));
				return DPz.Nrr.L (m00, m01, m10, m11);
			}

			public override string ToString ()
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder ("Matrix:\n");
				for (int i = 0; i < this.N.Length; i++) {
					double[] row = this.N [i];
					DLP.NXB.q<string, System.Text.StringBuilder> (DMR.f<System.Text.StringBuilder> (sb, i, 125, 24), ": ", 686, 673);
					for (int j = 0; j < row.Length; j++) {
						double d = row [j];
						DKw.j<System.Text.StringBuilder> (sb, d, 196, 190);
						sb.Append (' ');
					}
					aL.V<System.Text.StringBuilder> (sb, '\n', 569, 605);
				}
				return sb.ToString ();
			}

			internal virtual DPz.Nrr P ()
			{
				return this.i;
			}

			public virtual bool n (DPz.Nrr m)
			{
				// The object cast selects NrP's equality overload of Vu rather than the dot
				// product, so this compares the two rows value by value.
				return this.csa [0].Vu ((object)m.csa [0]) && this.csa [1].Vu ((object)m.csa [1]);
			}
		}

		internal sealed class NrP
		{
			internal static readonly DPz.NrP I = new DPz.NrP (0.0, -1.0);

			internal static readonly DPz.NrP U = new DPz.NrP (1.0, 0.0);

			internal static readonly DPz.NrP csb = new DPz.NrP (0.0, 1.0);

			internal static readonly DPz.NrP csc = new DPz.NrP (-1.0, 0.0);

			internal static readonly DPz.NrP F = new DPz.NrP (0.0, 0.0);

			private readonly double[] S;

			private double N = double.NaN;

			private NrP (double[] values)
			{
				this.S = values;
			}

			private NrP (double x, double y) :
				this (new double[]{ x, y })
			{
			}

			/// <summary>
			/// This is a dot product over this vector's length, so the other vector must have at
			/// least as many components.
			/// </summary>
			internal double Vu (DPz.NrP o)
			{
				double result = 0.0;
				for (int i = 0; i < this.S.Length; i++) {
					double own = this.S [i];
					double other = o.J (i);
					result += own * other;
				}
				return result;
			}

			internal double J (int index)
			{
				return this.S [index];
			}

			/// <summary>
			/// This multiplies this as a row vector by m, each component being this dotted with one
			/// column. For example, I (0, -1) times p gives x = -1 and y = -0.0, and E still
			/// matches that to csc because -0.0 == 0.0.
			/// </summary>
			internal DPz.NrP Vu (DPz.Nrr m)
			{
				double x = this.Vu (m.D (0));
				double y = this.Vu (m.D (1));
				return DPz.NrP.E (x, y);
			}

			public bool Vu (object o)
			{
				if ((object)this == o) {
					return true;
				}
				if (o == null || DLP.NXB.M<object> (this, 692, 699) != DLP.NXB.M<object> (o, 598, 582)) {
					return false;
				}
				DPz.NrP other = (DPz.NrP)o;
				return KT.Nm (this.S, other.S);
			}

			public override string ToString ()
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder ("Vector:\n");
				for (int i = 0; i < this.S.Length; i++) {
					double d = this.S [i];
					aL.V<System.Text.StringBuilder> (DKw.j<System.Text.StringBuilder> (sb, d, 653, 759), ' ', 276, 368);
				}
				if (this == DPz.NrP.I) {
					sb.Append ("\n NORTH");
				} else if (this == DPz.NrP.U) {
					DLP.NXB.q<string, System.Text.StringBuilder> (sb, "\n EAST", 346, 341);
				} else if (this == DPz.NrP.csb) {
					DLP.NXB.q<string, System.Text.StringBuilder> (sb, "\n SOUTH", 232, 231);
				} else if (this == DPz.NrP.csc) {
					DLP.NXB.q<string, System.Text.StringBuilder> (sb, "\n WEST", 395, 388);
				}
				return sb.ToString ();
			}

			internal DPz.NrP Vu (double m)
			{
				double[] newVal = new double[this.S.Length];
				for (int i = 0; i < this.S.Length; i++) {
					double own = this.S [i];
					newVal [i] = own * m;
				}
				return DPz.NrP.v (newVal);
			}

			/// <summary>
			/// The component sum is cached in N, which starts as NaN, and DuP.F on N decides
			/// whether to compute it. fp reads the sign of this sum on a matrix column.
			/// </summary>
			internal double L ()
			{
				if (DuP.F (this.N, 535, '\u0222')) {
					this.N = 0.0;
					for (int i = 0; i < this.S.Length; i++) {
						this.N += this.S [i];
					}
				}
				return this.N;
			}

			/// <summary>
			/// Returns the direction index by reference: north 0, east 1, south 2, west 3, which is
			/// the inverse of H. Any other instance throws, including F.
			/// </summary>
			internal int D ()
			{
				if (this == DPz.NrP.I) {
					return 0;
				}
				if (this == DPz.NrP.U) {
					return 1;
				}
				if (this == DPz.NrP.csb) {
					return 2;
				}
				if (this == DPz.NrP.csc) {
					return 3;
				}
				throw new System.ArgumentException ("not a direction " + this);
			}

			internal static DPz.NrP H (int direction)
			{
				switch (direction) {
				case 0:
					return DPz.NrP.I;
				case 1:
					return DPz.NrP.U;
				case 2:
					return DPz.NrP.csb;
				case 3:
					return DPz.NrP.csc;
				default:
					throw new System.ArgumentException ("Invalid direction " + direction);
				}
			}

			/// <summary>
			/// Only two-element arrays are interned; any other length gives a new instance.
			/// </summary>
			internal static DPz.NrP v (double[] values)
			{
				if (values.Length == 2) {
					return DPz.NrP.E (values [0], values [1]);
				}
				return new DPz.NrP (values);
			}

			/// <summary>
			/// This returns F or a direction instance when both components match, and a new vector
			/// otherwise. That interning is what lets D, ToString and DPz compare directions with
			/// ==.
			/// </summary>
			internal static DPz.NrP E (double x, double y)
			{
				if (DPz.NrP.F.S [0] == x && DPz.NrP.F.S [1] == y) {
					return DPz.NrP.F;
				}
				if (DPz.NrP.I.S [0] == x && DPz.NrP.I.S [1] == y) {
					return DPz.NrP.I;
				}
				if (DPz.NrP.U.S [0] == x && DPz.NrP.U.S [1] == y) {
					return DPz.NrP.U;
				}
				if (DPz.NrP.csb.S [0] == x && DPz.NrP.csb.S [1] == y) {
					return DPz.NrP.csb;
				}
				if (DPz.NrP.csc.S [0] == x && DPz.NrP.csc.S [1] == y) {
					return DPz.NrP.csc;
				}
				return new DPz.NrP (x, y);
			}

			internal static DPz.NrP P (DR v)
			{
				return DPz.NrP.E (v.a_, v.b_);
			}
		}

		/// <summary>
		/// Each strategy computes a value from the destination layers' bounding box and passes it
		/// to f.D on the start layer. M lists six of the seven instances and leaves out D.
		/// </summary>
		public abstract class NrK
		{
			public static readonly DPz.NrK a = new DPz.NrK.NrO ();

			public static readonly DPz.NrK D = new DPz.NrK.Nru ();

			public static readonly DPz.NrK e = new DPz.NrK.NrM ();

			public static readonly DPz.NrK X = new DPz.NrK.NrG ();

			public static readonly DPz.NrK Q = new DPz.NrK.Nry ();

			public static readonly DPz.NrK H = new DPz.NrK.NrE ();

			public static readonly DPz.NrK y = new DPz.NrK.NrS ();

			public static readonly DPz.NrK[] M = new DPz.NrK[]{
				DPz.NrK.a,
				DPz.NrK.y,
				DPz.NrK.e,
				DPz.NrK.Q,
				DPz.NrK.H,
				DPz.NrK.X
			};

			private sealed class NrO : DPz.NrK
			{
				public NrO ()
				{
				}

				protected override void OG (DqL f, eI destRouteLayers, Ds boundingBox, double maxWidth)
				{
					// The argument is the box's N minus the start layer's own F().N, so it is zero
					// when the two already agree.
					f.D (-f.F ().N + boundingBox.N);
				}
			}

			private sealed class Nru : DPz.NrK
			{
				public Nru ()
				{
				}

				protected override void OG (DqL f, eI destRouteLayers, Ds boundingBox, double maxWidth)
				{
					// The target is the median of the destination layers' E(). With an odd count c
					// it is the middle layer at c / 2, for example index 1 of 3. With an even
					// count it is the mean of the layers at c / 2 - 1 and c / 2, for example
					// indices 1 and 2 of 4. The list needs at least one layer.
					eP h = f.P ().CP ();
					uL other = (uL)(object)h.E;
					double value;
					if (destRouteLayers.c % 2 != 0) {
						DqL rightest = (DqL)destRouteLayers.A (destRouteLayers.c / 2);
						value = rightest.E ();
					} else {
						DqL temp = (DqL)destRouteLayers.A (destRouteLayers.c / 2);
						DqL otherLeft = (DqL)destRouteLayers.A (destRouteLayers.c / 2 - 1);
						value = ((temp.E () + otherLeft.E ()) / (double)2);
					}
					DqR targetStart = new DqR (f.CC ().P (), other.Oh (h));
					f.D (-targetStart.e () + value);
				}
			}

			private sealed class NrM : DPz.NrK
			{
				public NrM ()
				{
				}

				protected override void OG (DqL f, eI destRouteLayers, Ds boundingBox, double maxWidth)
				{
					// This works like Nry but also subtracts f.F().u and maxWidth from box.L. For
					// example, X() 10, L 100, u 5 and maxWidth 20 give an argument of 65.
					f.D (-f.X () + boundingBox.L - f.F ().u - maxWidth);
				}
			}

			private sealed class NrG : DPz.NrK
			{
				public NrG ()
				{
				}

				protected override void OG (DqL f, eI destRouteLayers, Ds boundingBox, double maxWidth)
				{
					// The argument is box.A plus maxWidth minus f.X(). NrE below subtracts f.F().u
					// from box.A instead of adding maxWidth.
					f.D (-f.X () + (boundingBox.A + maxWidth));
				}
			}

			private sealed class Nry : DPz.NrK
			{
				public Nry ()
				{
				}

				protected override void OG (DqL f, eI destRouteLayers, Ds boundingBox, double maxWidth)
				{
					f.D (-f.X () + boundingBox.L);
				}
			}

			private sealed class NrE : DPz.NrK
			{
				public NrE ()
				{
				}

				protected override void OG (DqL f, eI destRouteLayers, Ds boundingBox, double maxWidth)
				{
					f.D (-f.X () + boundingBox.A - f.F ().u);
				}
			}

			private sealed class NrS : DPz.NrK
			{
				public NrS ()
				{
				}
			}

			protected NrK ()
			{
			}

			protected abstract void OG (DqL mStartLayer, eI mDestRouteLayers, Ds mBoundingBox, double mMaxWidth);

			internal void c (DqL f, eI destRouteLayers, double maxWidth)
			{
				// The box is computed once with J and then passed to the subclass's OG.
				this.OG (f, destRouteLayers, DPz.NrK.J (destRouteLayers), maxWidth);
			}

			/// <summary>
			/// Builds the box as min x bt, min y bv, width cg and height ch from each layer's X, M,
			/// L and H. For example, a layer spanning x 10..30 gives bt 10 and cg 20. A following
			/// layer spanning 5..20 then gives bt 5 and cg 20 + 10 - 5 = 25, covering 5..30. With
			/// no layers, bt and bv stay at double.MaxValue and both sizes stay 0. The cast
			/// requires layers to be a KL.
			/// </summary>
			protected static Ds J (eI layers)
			{
				Ds.Nt result = new Ds.Nt (double.MaxValue, double.MaxValue, 0, 0);
				ez it = ((KL)layers).O ();
				while (it.L) {
					DqL dql = (DqL)it.e ();
					double minX = dql.X ();
					if (minX < result.bt) {
						// While bt is still MaxValue the width restarts at 0; after that, growing
						// the width by the old min minus the new min keeps the right edge in
						// place.
						result.cg = result.bt == double.MaxValue ? 0 : result.cg + result.bt - minX;
						result.bt = minX;
					}
					double minY = dql.M ();
					if (minY < result.bv) {
						result.ch = result.bv == double.MaxValue ? 0 : result.ch + result.bv - minY;
						result.bv = minY;
					}
					double maxX = dql.L ();
					// The width is measured from the current min x; a smaller min x above has
					// already grown it to keep the stored max.
					if (maxX > result.bt + result.cg) {
						result.cg = maxX - result.bt;
					}
					double maxY = dql.H ();
					if (maxY > result.bv + result.ch) {
						result.ch = maxY - result.bv;
					}
				}
				return result;
			}
		}

		/// <summary>
		/// crt, cru and crv are set only by b. crw collects each DqL that B creates and is replaced
		/// by an empty list on every call to b.
		/// </summary>
		protected KX crt;

		protected readonly DPz.Nrr d;

		protected Db cru;

		protected Db crv;

		protected eI crw;

		protected abstract DqL dk (eP p, aG orientation);

		protected abstract aG VN (eP p);

		/// <summary>
		/// This is the value behind the h property.
		/// </summary>
		internal double l = 20.0;

		protected DPz (DPz.Nrr isoTransform)
		{
			this.d = isoTransform;
		}

		public virtual aT OV (aC node, KX lc, eP position)
		{
			return null;
		}

		/// <summary>
		/// Maps a node's Ux point through the inverse of d using P; a null point stays null.
		/// </summary>
		protected virtual DR J (Dz n)
		{
			return DPz.P (this.d, crt.Ux (n));
		}

		internal virtual DPb.Nrt E (Dz n, DqL pLocals)
		{
			return new DPb.Nrt (this.d, this.crt, n, pLocals);
		}

		internal virtual DPb.NrV Q (eP p, DqL pLocals)
		{
			return new DPb.NrV (this.v (p), pLocals);
		}

		/// <summary>
		/// Layers built from crv are not added to crw, unlike the ones B builds from cru.
		/// </summary>
		protected virtual DqL v (eP p)
		{
			return new DqL (this.d, (aC.KM)this.crv.u (p));
		}

		protected virtual DqL B (eP p)
		{
			DqL result = new DqL (this.d, (aC.KM)this.cru.u (p));
			this.crw.Add (result);
			return result;
		}

		/// <summary>
		/// Falls back to uR.W(default(uu)) when the position has no node or uR.F returns null, then
		/// lets Q rotate the result.
		/// </summary>
		protected virtual uR H (eP p)
		{
			Dz node = p.H;
			uR positioning = node != null ? uR.F (crt, node) : null;
			if (positioning == null) {
				positioning = uR.W (default (uu));
			}
			return this.Q (positioning);
		}

		/// <summary>
		/// Only the four single-direction flags are rotated, and anything else is returned
		/// unchanged. The direction is multiplied by d's inverse. Each of the eight matrices sends
		/// an axis vector to an axis vector, and E interns it, so one of the four branches always
		/// matches.
		/// </summary>
		private uR Q (uR aRelativePositioning)
		{
			DPz.NrP direction;
			if (aRelativePositioning.H) {
				direction = DPz.NrP.I;
			} else if (aRelativePositioning.M) {
				direction = DPz.NrP.U;
			} else if (aRelativePositioning.T) {
				direction = DPz.NrP.csb;
			} else if (aRelativePositioning.S) {
				direction = DPz.NrP.csc;
			} else {
				return aRelativePositioning;
			}
			DPz.NrP treeDirection = direction.Vu (this.d.P ());
			if (treeDirection == DPz.NrP.I) {
				return uR.W (uu.North);
			}
			if (treeDirection == DPz.NrP.U) {
				return uR.W (uu.East);
			}
			if (treeDirection == DPz.NrP.csb) {
				return uR.W (uu.South);
			}
			if (treeDirection == DPz.NrP.csc) {
				return uR.W (uu.West);
			}
			throw new System.Exception ("Should not reach... " + aRelativePositioning);
		}

		/// <summary>
		/// Codes 0 to 3 are north, east, south and west as in NrP.D; -1 and -2 pass through and
		/// other codes throw. U multiplies by d itself, while Y below uses d's inverse. For
		/// example, with d = p, north (0, -1) becomes west, so U returns 3, while Y multiplies by Q
		/// and returns 1 (east).
		/// </summary>
		protected virtual sbyte U (aG orientation)
		{
			DPz.NrP direction;
			sbyte b = (sbyte)orientation;
			switch (b) {
			case 0:
				direction = DPz.NrP.I;
				break;
			case 1:
				direction = DPz.NrP.U;
				break;
			case 2:
				direction = DPz.NrP.csb;
				break;
			case 3:
				direction = DPz.NrP.csc;
				break;
			case -1:
				return -1;
			case -2:
				return -2;
			default:
				throw new System.ArgumentException ("Not implemented for " + b);
			}
			DPz.NrP treeDirection = direction.Vu (this.d);
			if (treeDirection == DPz.NrP.I) {
				return 0;
			}
			if (treeDirection == DPz.NrP.U) {
				return 1;
			}
			if (treeDirection == DPz.NrP.csb) {
				return 2;
			}
			if (treeDirection == DPz.NrP.csc) {
				return 3;
			}
			throw new System.Exception ("Should not reach... " + b);
		}

		protected virtual sbyte Y (aG orientation)
		{
			DPz.NrP direction;
			sbyte b = (sbyte)orientation;
			switch (b) {
			case 0:
				direction = DPz.NrP.I;
				break;
			case 1:
				direction = DPz.NrP.U;
				break;
			case 2:
				direction = DPz.NrP.csb;
				break;
			case 3:
				direction = DPz.NrP.csc;
				break;
			case -1:
				return -1;
			case -2:
				return -2;
			default:
				throw new System.ArgumentException ("Not implemented for " + b);
			}
			DPz.NrP treeDirectionInverted = direction.Vu (this.d.P ());
			if (treeDirectionInverted == DPz.NrP.I) {
				return 0;
			}
			if (treeDirectionInverted == DPz.NrP.U) {
				return 1;
			}
			if (treeDirectionInverted == DPz.NrP.csb) {
				return 2;
			}
			if (treeDirectionInverted == DPz.NrP.csc) {
				return 3;
			}
			throw new System.Exception ("Should not reach... " + b);
		}

		/// <summary>
		/// Stores the sources and context that J, E, v, B and H depend on, and starts a fresh crw.
		/// It then builds the first layer through dk with the orientation rotated by Y, calls D on
		/// it and returns its P().
		/// </summary>
		public virtual aC.KM b (Db t, Db mll, KX dlc, eP p, aG orientation)
		{
			this.cru = mll;
			this.crv = t;
			this.crt = dlc;
			this.crw = new KD ();
			DqL locals = this.dk (p, (aG)this.Y (orientation));
			locals.D ();
			return locals.P ();
		}

		public virtual DPz.Nrr x {
			get {
				return this.d;
			}
		}

		/// <summary>
		/// Diagonal matrices, whose entry (0,0) is nonzero (T, h, crx, j), get NPi(false), and the
		/// others get NPi(true). a(-1) is applied when the checked column sums below zero. Column 0
		/// sums to entry (0,0), which is negative for h and j. Column 1 sums to entry (0,1), which
		/// is negative for p and v.
		/// </summary>
		public virtual System.Collections.IComparer fp ()
		{
			System.Collections.IComparer result;
			if (this.d.E (0, 0) != 0.0) {
				Dqz.NPi d = new Dqz.NPi (false);
				if (this.d.D (0).L () < 0.0) {
					d.a (-1);
				}
				result = d;
			} else {
				Dqz.NPi d = new Dqz.NPi (true);
				if (this.d.D (1).L () < 0.0) {
					d.a (-1);
				}
				result = d;
			}
			return result;
		}

		/// <summary>
		/// Maps a point by the inverse of t, treating it as a row vector, and returns a new DR; a
		/// null point returns null. For example, with t = p the inverse Q turns (3, 4) into (-4,
		/// 3).
		/// </summary>
		public static DR P (DPz.Nrr t, DR point)
		{
			if (point == null) {
				return null;
			}
			DPz.NrP c = DPz.NrP.E (point.a_, point.b_);
			DPz.NrP result = c.Vu (t.P ());
			return new DR (result.J (0), result.J (1));
		}

		public virtual double h {
			get {
				return this.l;
			}
			set {
				this.l = value;
			}
		}

		public virtual System.Collections.IComparer fO ()
		{
			return this.fp ();
		}
	}
}
