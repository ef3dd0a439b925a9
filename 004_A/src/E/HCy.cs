/*
 * Provides orientation support for HCy subclasses. pKm is one of eight fixed 2×2 matrices that
 * stores its inverse in E. pKz is a small vector whose five common values are shared instances, so
 * they can be compared by reference. Each pcF variant computes an argument for an HCj's RB from
 * the box around a group of paths. N is the entry point: it stores its HF and graph arguments in
 * fields, converts the direction with tt, asks Id for an HCj, calls td on it and returns ti(). The
 * helpers i, x, Y, w and B read those fields, so they depend on N having set them.
 */
using System.Runtime.CompilerServices;
using System.Text;
namespace E
{
	public abstract class HCy : HPv
	{
		/// <summary>
		/// The eight instances are every 2×2 matrix with one ±1 entry in each row and column: the
		/// four quarter turns and the four mirrorings of the axes. E of each is its inverse: l and
		/// p invert each other and the rest invert themselves. Because the set is closed under
		/// products, G always finds the product of two members in cch.
		/// </summary>
		public class pKm
		{
			public static readonly pKm O;
			public static readonly pKm l;
			public static readonly pKm ccg;
			public static readonly pKm p;
			public static readonly pKm H;
			public static readonly pKm U;
			public static readonly pKm A;
			public static readonly pKm X;
			public static readonly Sr cch;
			private readonly double[][] values;
			internal pKm E;
			private pKz[] columns;
			private pKz[] rows;
			
			/// <summary>
			/// Matching with exact == works because products and sums of 0 and ±1 are exact in
			/// floating point. Values that match none of the eight end in ArgumentException.
			/// </summary>
			private static pKm FindMatrix(double m00, double m01, double m10, double m11)
			{
				for (int index = 0; index < cch.i; index++)
				{
					pKm candidate = (pKm) cch.J(index);
					if (candidate.K(0, 0) == m00 && candidate.K(1, 0) == m10 && candidate.K(0, 1) == m01 && candidate.K(1, 1) == m11)
					{
						return candidate;
					}
				}
				object[] message = new object[8];
				message[0] = "No matrix found for the values ";
				message[1] = m00;
				message[2] = " ";
				message[3] = m01;
				message[4] = " ";
				message[5] = m10;
				message[6] = " ";
				message[7] = m11;
				throw new System.ArgumentException(Iv.i(message, 747, 711));
			}
			
			static pKm()
			{
				O = new pKm(1.0, 0.0, 0.0, 1.0);
				l = new pKm(0.0, -1.0, 1.0, 0.0);
				ccg = new pKm(-1.0, 0.0, 0.0, -1.0);
				p = new pKm(0.0, 1.0, -1.0, 0.0);
				H = new pKm(1.0, 0.0, 0.0, -1.0);
				U = new pKm(-1.0, 0.0, 0.0, 1.0);
				A = new pKm(0.0, -1.0, -1.0, 0.0);
				X = new pKm(0.0, 1.0, 1.0, 0.0);
				Sr all;
				all = new Sy(10);
				all.Add(O);
				all.Add(l);
				all.Add(ccg);
				all.Add(p);
				all.Add(H);
				all.Add(U);
				all.Add(A);
				all.Add(X);
				cch = oC.D(all);
				O.E = O;
				l.E = p;
				p.E = l;
				ccg.E = ccg;
				H.E = H;
				U.E = U;
				A.E = A;
				X.E = X;
			}

			internal pKm(double m00, double m01, double m10, double m11)
			{
				double[][] matrix;
				matrix = new double[2][];
				matrix[0] = new double[2];
				matrix[1] = new double[2];
				values = matrix;
				values[0][0] = m00;
				values[0][1] = m01;
				values[1][0] = m10;
				values[1][1] = m11;
				// columns and rows are built through pKz.D, so a row or column equal to a named
				// vector is that shared instance. The rows reuse the arrays held in values.
				columns = new pKz[] {pKz.D(new double[] {values[0][0], values[1][0]}), pKz.D(new double[] {values[0][1], values[1][1]})};
				rows = new pKz[] {pKz.D(values[0]), pKz.D(values[1])};
			}
			
			internal virtual double K(int row, int column)
			{
				return values[row][column];
			}
			
			internal virtual pKz i(int index)
			{
				return rows[index];
			}
			
			internal virtual pKz w(int index)
			{
				return columns[index];
			}
			
			/// <summary>
			/// Computes the product this × a: entry (r, c) is row r of this dotted with column c of
			/// a. Example: l × p = (0·0 + -1·-1, 0·1 + -1·0; 1·0 + 0·-1, 1·1 + 0·0) = (1, 0; 0, 1),
			/// which is returned as O.
			/// </summary>
			public virtual pKm G(pKm a)
			{
				double m00 = i(0).Wo(a.w(0));
				double m01 = i(0).Wo(a.w(1));
				double m10 = i(1).Wo(a.w(0));
				double m11 = i(1).Wo(a.w(1));
				return FindMatrix(m00, m01, m10, m11);
			}
			
			public override string ToString()
			{
				StringBuilder text = new StringBuilder("Matrix:\n");
				for (int row = 0; row < values.Length; row++)
				{
					CN.R<StringBuilder>(text, '\n', '˼', 657);
					double[] rowValues;
					rowValues = values[row];
					HHM.T<string, StringBuilder>(HuC.U<StringBuilder>(text, row, 308, 'ŝ'), ": ", 911, 1022);
					for (int column = 0; column < rowValues.Length; column++)
					{
						double value = rowValues[column];
						Ny.AD.G<StringBuilder>(text, value, 'Τ', 'Ϩ');
						text.Append(' ');
					}
				}
				return text.ToString();
			}

			internal virtual pKm i()
			{
				return E;
			}
			
			public virtual bool L(pKm a)
			{
				return rows[0].Wo((object) a.rows[0]) && rows[1].Wo((object) a.rows[1]);
			}
		}
		
		/// <summary>
		/// P lists six of the seven instances and leaves out j.
		/// </summary>
		public abstract class pcF
		{
			public static readonly pcF i = new pcQ();
			public static readonly pcF j = new pcp();
			public static readonly pcF X = new pcX();
			public static readonly pcF H = new pcG();
			public static readonly pcF k = new pcV();
			public static readonly pcF U = new pcY();
			public static readonly pcF F = new pcn();
			public static readonly pcF[] P = new pcF[] {i, F, X, k, U, H};
			private sealed class pcQ : pcF
			{
				public pcQ()
				{
				}
				
				protected override void gR(HCj path, Sr group, Hl bounds, double distance)
				{
					path.RB(-(path.i().B) + bounds.B);
				}
			}
			
			private sealed class pcp : pcF
			{
				public pcp()
				{
				}
			}
			
			private sealed class pcX : pcF
			{
				public pcX()
				{
				}
				
				protected override void gR(HCj path, Sr group, Hl bounds, double distance)
				{
					path.RB(-path.tJ() + bounds.d - path.i().R - distance);
				}
			}
			
			private sealed class pcG : pcF
			{
				public pcG()
				{
				}
				
				protected override void gR(HCj path, Sr group, Hl bounds, double distance)
				{
					path.RB(-path.tJ() + (bounds.j + distance));
				}
			}
			
			private sealed class pcV : pcF
			{
				public pcV()
				{
				}
				
				protected override void gR(HCj path, Sr group, Hl bounds, double distance)
				{
					path.RB(-path.tJ() + bounds.d);
				}
			}
			
			private sealed class pcY : pcF
			{
				public pcY()
				{
				}
				
				protected override void gR(HCj path, Sr group, Hl bounds, double distance)
				{
					path.RB(-path.tJ() + bounds.j - path.i().R);
				}
			}
			
			private sealed class pcn : pcF
			{
				public pcn()
				{
				}
			}
			
			/// <summary>
			/// Each override passes RB a target read from bounds, adjusted by i().R or distance in
			/// some variants, minus the path's current tJ() (pcQ uses i().B instead). The argument
			/// is therefore zero when that value already equals the target.
			/// </summary>
			protected abstract void gR(HCj path, Sr group, Hl bounds, double distance);
			
			internal void C(HCj path, Sr group, double distance)
			{
				gR(path, group, Q(group), distance);
			}
			
			/// <summary>
			/// group must be an Sv, because Q casts it to reach g().
			/// </summary>
			protected static Hl Q(Sr group)
			{
				// The box starts at MaxValue with zero size. When a path reaches lower, the size
				// grows by the drop so the far edge stays where it was. Example: paths with (tJ,
				// tt) of (10, 30) and then (5, 12) give start 10 with size 20, then start 5 with
				// size 20 + 10 - 5 = 25, which covers 5 to 30. An empty group keeps the MaxValue
				// starts and zero size.
				Hl.Xl bounds = new Hl.Xl(double.MaxValue, double.MaxValue, 0.0, 0.0);
				SI cursor = ((Sv) group).g();
				while (cursor.HasNext)
				{
					HCj path = (HCj) cursor.F();
					double minX = path.tJ();
					if (minX < bounds.m)
					{
						bounds.J = bounds.m == double.MaxValue ? 0 : bounds.J + bounds.m - minX;
						bounds.m = minX;
					}
					double minY = path.tP();
					if (minY < bounds.t)
					{
						bounds.cf = bounds.t == double.MaxValue ? 0 : bounds.cf + bounds.t - minY;
						bounds.t = minY;
					}
					double maxX = path.tt();
					if (maxX > bounds.m + bounds.J)
					{
						bounds.J = maxX - bounds.m;
					}
					double maxY = path.G();
					if (maxY > bounds.t + bounds.cf)
					{
						bounds.cf = maxY - bounds.t;
					}
				}
				return bounds;
			}
			
			protected pcF()
			{
			}
		}
		
		/// <summary>
		/// Direction codes are 0 for i (0, -1), 1 for j (1, 0), 2 for X (0, 1) and 3 for H (-1, 0).
		/// k is the zero vector and has no code.
		/// </summary>
		internal sealed class pKz
		{
			internal static readonly pKz i = new pKz(0.0, -1.0);
			internal static readonly pKz j = new pKz(1.0, 0.0);
			internal static readonly pKz X = new pKz(0.0, 1.0);
			internal static readonly pKz H = new pKz(-1.0, 0.0);
			internal static readonly pKz k = new pKz(0.0, 0.0);
			private readonly double[] components;
			private double sum = double.NaN;
			
			private pKz(double[] values)
			{
				components = values;
			}
			
			private pKz(double x, double y) : this(new double[] {x, y})
			{
			}
			
			internal double Wo(pKz other)
			{
				double result = 0.0;
				for (int index = 0; index < components.Length; index++)
				{
					double own = components[index];
					double theirs = other.Q(index);
					result += own * theirs;
				}
				return result;
			}
			
			internal double Q(int index)
			{
				return components[index];
			}
			
			/// <summary>
			/// Multiplies this row vector by the matrix: x is this dotted with column 0 and y with
			/// column 1. Example: i (0, -1) times l gives (0·0 + -1·1, 0·-1 + -1·0) = (-1, 0),
			/// which is returned as H.
			/// </summary>
			internal pKz Wo(pKm matrix)
			{
				double x = Wo(matrix.w(0));
				double y = Wo(matrix.w(1));
				return G(x, y);
			}
			
			public bool Wo(object a)
			{
				if (this == a)
				{
					return true;
				}
				if (a == null || oG.nI.P<object>(this, '7', 119) != HCZ.F<object>(a, 657, 665))
				{
					return false;
				}
				pKz other = (pKz) a;
				return ol.B(components, other.components);
			}
			
			public override string ToString()
			{
				System.Text.StringBuilder text = new System.Text.StringBuilder("Vector:\n");
				for (int index = 0; index < components.Length; index++)
				{
					double value = components[index];
					
					CN.R<System.Text.StringBuilder>(Ny.AD.G<System.Text.StringBuilder>(text, value, 'ɷ', 'Ȼ'), ' ', 'þ', 147);
				}
				if (this == i)
				{
					text.Append("\n NORTH");
				}
				if (this == j)
				{
					HHM.T<string, System.Text.StringBuilder>(text, "\n EAST", 193, 176);
				}
				if (this == X)
				{
					HHM.T<string, System.Text.StringBuilder>(text, "\n SOUTH", 395, 506);
				}
				if (this == H)
				{
					HHM.T<string, System.Text.StringBuilder>(text, "\n WEST", 697, 712);
				}
				return text.ToString();
			}
			
			internal pKz Wo(double factor)
			{
				double[] scaled = new double[components.Length];
				for (int index = 0; index < components.Length; index++)
				{
					double value = components[index];
					scaled[index] = value * factor;
				}
				return D(scaled);
			}
			
			/// <summary>
			/// sum starts as NaN. The loop adds every component, so each column of the eight
			/// matrices sums to +1 or -1, the sign of its single nonzero entry.
			/// </summary>
			internal double Q()
			{
				if (jW.mS.p(sum, 1008, 914))
				{
					sum = 0.0;
					for (int index = 0; index < components.Length; index++)
					{
						sum += components[index];
					}
				}
				return sum;
			}
			
			/// <summary>
			/// Compares by reference, so only the shared instances match. G(x, y) and D return
			/// those instances whenever the values agree.
			/// </summary>
			internal int K()
			{
				if (this == i)
				{
					return 0;
				}
				if (this == X)
				{
					return 2;
				}
				if (this == j)
				{
					return 1;
				}
				if (this == H)
				{
					return 3;
				}
				throw new System.ArgumentException(WZ.M<object, object>("not a direction ", this, 681, 641));
			}
			
			internal static pKz G(int direction)
			{
				if (direction == 0)
				{
					return i;
				}
				if (direction == 2)
				{
					return X;
				}
				if (direction == 1)
				{
					return j;
				}
				if (direction == 3)
				{
					return H;
				}
				throw new System.ArgumentException(WZ.M<object, object>("Invalid direction ", (object) direction, 641, 681));
			}
			
			internal static pKz D(double[] values)
			{
				if (values.Length == 2)
				{
					return G(values[0], values[1]);
				}
				return new pKz(values);
			}
			
			/// <summary>
			/// Returns the shared instance for any of the five named vectors, so the reference
			/// checks in K and ToString also succeed on computed vectors. Double == treats -0.0 as
			/// 0.0, so a product such as (-1, -0.0) still maps to H.
			/// </summary>
			internal static pKz G(double x, double y)
			{
				if (k.components[0] == x && k.components[1] == y)
				{
					return k;
				}
				if (i.components[0] == x && i.components[1] == y)
				{
					return i;
				}
				if (X.components[0] == x && X.components[1] == y)
				{
					return X;
				}
				if (H.components[0] == x && H.components[1] == y)
				{
					return H;
				}
				if (j.components[0] == x && j.components[1] == y)
				{
					return j;
				}
				return new pKz(x, y);
			}
			
			internal static pKz K(Ha point)
			{
				return G(point.m, point.t);
			}
		}
		
		/// <summary>
		/// cca, ccc, ccd and cce are set only in N.
		/// </summary>
		protected Sk cca;
		protected readonly pKm ccb;
		protected HF ccc;
		protected HF ccd;
		protected Sr cce;
		internal static int[] tQ;
		internal double cbz = 20.0;
		protected HCy(pKm orientation)
		{
			ccb = orientation;
		}
		
		public virtual yF gk(yM a, Sk b, SN c)
		{
			return null;
		}
		
		protected abstract HCj Id(SN item, yT direction);
		
		protected abstract yT WH(SN item);
		
		/// <summary>
		/// Maps the point from cca.wg through O with ccb, which means through ccb's inverse E. A
		/// null point stays null.
		/// </summary>
		protected virtual Ha i(HZ edge)
		{
			return O(ccb, cca.wg(edge));
		}
		
		internal virtual HCv.pKw x(HZ edge, HCj path)
		{
			return new HCv.pKw(ccb, cca, edge, path);
		}
		
		/// <summary>
		/// w(item) supplies the first HCj, so bound 0 of the result covers it and bound 1 covers
		/// path.
		/// </summary>
		internal virtual HCv.pKJ Y(SN item, HCj path)
		{
			return new HCv.pKJ(w(item), path);
		}
		
		protected virtual HCj w(SN item)
		{
			return new HCj(ccb, (yM.mQ) ccd.q(item));
		}
		
		/// <summary>
		/// Unlike w, this records each new HCj in cce, and N replaces that list on every call.
		/// </summary>
		protected virtual HCj B(SN item)
		{
			HCj path = new HCj(ccb, (yM.mQ) ccc.q(item));
			cce.Add(path);
			return path;
		}
		
		/// <summary>
		/// Flag order decides a side that has several flags: f wins over c, c over u, and u over x.
		/// The chosen direction is multiplied by ccb's inverse and turned back into an Na. A side
		/// with none of these flags is returned unchanged.
		/// </summary>
		private Na RotateSide(Na side)
		{
			pKz direction;
			if (side.f)
			{
				direction = pKz.i;
			}
			else if (side.c)
			{
				direction = pKz.j;
			}
			else if (side.u)
			{
				direction = pKz.X;
			}
			else if (side.x)
			{
				direction = pKz.H;
			}
			else
			{
				return side;
			}
			pKz rotated = direction.Wo(ccb.i());
			if (HHM.X<object, object>(rotated, pKz.i, 42, 91))
			{
				return Na.G((NN) 1);
			}
			if (HHM.X<object, object>(rotated, pKz.j, 997, 916))
			{
				return Na.G((NN) 4);
			}
			if (HHM.X<object, object>(rotated, pKz.H, 871, 790))
			{
				return Na.G((NN) 8);
			}
			if (HHM.X<object, object>(rotated, pKz.X, 444, 461))
			{
				return Na.G((NN) 2);
			}
			throw new System.Exception("Should not reach... " + side);
		}
		
		/// <summary>
		/// tm multiplies a direction by ccb, and tt multiplies by its inverse E, so tt undoes tm.
		/// Codes -1 and -2 pass through, and any other unknown code throws. Example with ccb = l:
		/// tm maps code 0 (i) to 3 (H), and tt maps 3 back to 0, because H times p is (0, -1).
		/// </summary>
		protected virtual sbyte tm(yT direction)
		{
			pKz vector;
			switch ((sbyte) direction)
			{
				case 0:
					vector = pKz.i;
					break;
				
				case 1:
					vector = pKz.j;
					break;
				
				case 3:
					vector = pKz.H;
					break;
				
				case 2:
					vector = pKz.X;
					break;
				
				case -1:
					return -1;
				
				case -2:
					return -2;
				
				default:
					throw new System.ArgumentException(WZ.M<object, object>("Not implemented for ", (object) ((sbyte) direction), 253, 213));
			}
			pKz rotated = vector.Wo(ccb);
			if (HHM.X<object, object>(rotated, pKz.i, 151, 230))
			{
				return 0;
			}
			if (HHM.X<object, object>(rotated, pKz.j, 568, 585))
			{
				return 1;
			}
			if (HHM.X<object, object>(rotated, pKz.H, 684, 733))
			{
				return 3;
			}
			if (HHM.X<object, object>(rotated, pKz.X, 28, 109))
			{
				return 2;
			}
			throw new System.Exception("Should not reach... " + (sbyte) direction);
		}
		
		protected virtual sbyte tt(yT direction)
		{
			pKz vector;
			switch ((sbyte) direction)
			{
				case 0:
					vector = pKz.i;
					break;
				
				case 1:
					vector = pKz.j;
					break;
				
				case 3:
					vector = pKz.H;
					break;
				
				case 2:
					vector = pKz.X;
					break;
				
				case -1:
					return -1;
				
				case -2:
					return -2;
				
				default:
					throw new System.ArgumentException(WZ.M<object, object>("Not implemented for ", (object) ((sbyte) direction), 965, 1005));
			}
			pKz rotated = vector.Wo(ccb.i());
			if (HHM.X<object, object>(rotated, pKz.i, 88, 41))
			{
				return 0;
			}
			if (HHM.X<object, object>(rotated, pKz.j, 474, 427))
			{
				return 1;
			}
			if (HHM.X<object, object>(rotated, pKz.H, 72, 57))
			{
				return 3;
			}
			if (HHM.X<object, object>(rotated, pKz.X, 152, 233))
			{
				return 2;
			}
			throw new System.Exception("Should not reach... " + (sbyte) direction);
		}
		
		/// <summary>
		/// a, b and c go into ccd, ccc and cca before Id runs, because w, B, i and x read those
		/// fields. cce is a new list on each call, so it holds only the HCj objects B creates
		/// during this call. The direction e is mapped through E by tt before Id sees it.
		/// </summary>
		public virtual yM.mQ N(HF a, HF b, Sk c, SN d, yT e)
		{
			ccc = b;
			ccd = a;
			cca = c;
			try {
				cce = new Sy();
				HCj path = Id(d, (yT) tt(e));
				path.td();
				return path.ti();
			} finally {
				b = null;
				a = null;
				c = null;
			}
		}
		
		public virtual HCy.pKm M
		{
			get
			{
				return ccb;
			}
		}
		
		/// <summary>
		/// An m00 of zero marks the axis-swapping matrices l, p, A and X, which are judged by the
		/// sum of column 1. The others are judged by the sum of column 0, and a(-1) is applied when
		/// that sum is -1. Example: l's column 1 is (-1, 0), so its comparer gets a(-1), while p's
		/// is (1, 0) and its comparer does not.
		/// </summary>
		public virtual System.Collections.IComparer Ic()
		{
			if (ccb.K(0, 0) == 0.0)
			{
				HPy.pcT comparer = new HPy.pcT(true);
				if (ccb.w(1).Q() < 0.0)
				{
					comparer.a(-1);
				}
				return comparer;
			}
			else
			{
				HPy.pcT comparer = new HPy.pcT(false);
				if (ccb.w(0).Q() < 0.0)
				{
					comparer.a(-1);
				}
				return comparer;
			}
		}
		
		/// <summary>
		/// Multiplies the point as a row vector by a's inverse E. Example with a = l: (2, 3) times
		/// p = (2·0 + 3·-1, 2·1 + 3·0) = (-3, 2).
		/// </summary>
		public static Ha O(pKm a, Ha b)
		{
			if (b == null)
			{
				return null;
			}
			pKz vector = pKz.G(b.m, b.t);
			pKz rotated = vector.Wo(a.i());
			return new Ha(rotated.Q(0), rotated.Q(1));
		}
		
		public virtual double E
		{
			get
			{
				return cbz;
			}
			
			set
			{
				cbz = value;
			}
		}
		
		public virtual System.Collections.IComparer Ib()
		{
			return Ic();
		}
	}
}
