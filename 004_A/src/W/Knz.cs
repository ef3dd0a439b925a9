/*
 * Supplies the orientation machinery for a router. OwJ is a 2×2 matrix type whose static instances
 * are the eight signed permutation matrices, each paired with its inverse. Owf is a 2D vector type
 * with shared instances for the four axis directions and zero. Helpers use the two types to map
 * points, Hv constraints and compass directions through the orientation or its inverse. E stores
 * the two bound sets and the layout in fields, has the subclass build a path through jf, and
 * returns that path's cI() result; the other helpers read those fields, so E must run first. Owb
 * holds strategies that shift a path relative to the bounding box of a list of paths.
 */
using System;
using System.Collections;
using System.Text;
using KlK;
using KwU;
using KwZ;
using KxA;
using KxE;
using KxG;
using KxH;
using KYu;
using KyS;
using Qf;
using Qs;
using qW;
using t;
using yH;
using yp;
namespace W
{
	public abstract partial class Knz : Klg
	{
		/// <summary>
		/// Fields clx, cly, clz and cma are set only by E; methods that read them need E to have
		/// been called.
		/// </summary>
		protected sv clx;

		protected readonly Knz.OwJ g;

		protected Kg cly;

		protected Kg clz;

		/// <summary>
		/// Collects every path made by J during the current E call; E replaces it with a new list
		/// each time.
		/// </summary>
		protected sl cma;

		protected abstract Klp jf(sH data, JT direction);

		protected abstract JT RQ(sH data);

		/// <summary>
		/// Defaults to 20; the d property reads and writes it.
		/// </summary>
		internal double D = 20.0;

		protected Knz(Knz.OwJ orientation)
		{
			this.g = orientation;
		}

		public virtual Jd HR(Ju router, sv layout, sH data)
		{
			return null;
		}

		/// <summary>
		/// Maps the layout's tD point for the edge through L, which applies the inverse
		/// orientation.
		/// </summary>
		protected virtual Ki r(Kz edge)
		{
			return Knz.L(this.g, this.clx.tD(edge));
		}

		internal virtual Kng.OwO CreateTargetRouting(Kz edge, Klp path)
		{
			return new Kng.OwO(this.g, this.clx, edge, path);
		}

		internal virtual Kng.Owq u(sH data, Klp path)
		{
			return new Kng.Owq(this.v(data), path);
		}

		/// <summary>
		/// Builds a path from the primary bounds (clz) without recording it; J uses the secondary
		/// bounds (cly) and adds its path to cma.
		/// </summary>
		protected virtual Klp v(sH data)
		{
			return new Klp(this.g, (Ju.UO)this.clz.D(data));
		}

		protected virtual Klp J(sH data)
		{
			Klp path = new Klp(this.g, (Ju.UO)this.cly.D(data));
			this.cma.Add(path);
			return path;
		}

		/// <summary>
		/// A missing edge, or an edge for which Hv.x returns null, falls back to Hv.K(Hg.G) before
		/// the orientation transform.
		/// </summary>
		protected virtual Hv K(sH data)
		{
			Kz edge = data.L;
			Hv constraint;
			if (edge == null)
			{
				constraint = Hv.K(Hg.G);
			}
			else
			{
				constraint = Hv.x(this.clx, edge);
				if (constraint == null)
				{
					constraint = Hv.K(Hg.G);
				}
			}
			return this.Transform(constraint);
		}

		/// <summary>
		/// The first set flag among y, c, T and q picks a side; a constraint with none of them is
		/// returned unchanged. The side is multiplied by the inverse orientation: with orientation
		/// u the inverse is n, so side w (0,-1) becomes (1,0), which is u, and the result is
		/// Hv.K(Hg.F).
		/// </summary>
		private Hv Transform(Hv constraint)
		{
			Knz.Owf side;
			if (constraint.y)
			{
				side = Knz.Owf.w;
			}
			else if (constraint.c)
			{
				side = Knz.Owf.u;
			}
			else if (constraint.T)
			{
				side = Knz.Owf.H;
			}
			else if (constraint.q)
			{
				side = Knz.Owf.n;
			}
			else
			{
				return constraint;
			}
			Knz.Owf transformed = side.RD(this.g.F());
			if (Ke.v<object, object>(transformed, Knz.Owf.w, 95, 112))
			{
				return Hv.K(Hg.h);
			}
			if (Ke.v<object, object>(transformed, Knz.Owf.u, 312, 279))
			{
				return Hv.K(Hg.F);
			}
			if (Ke.v<object, object>(transformed, Knz.Owf.H, 683, 644))
			{
				return Hv.K(Hg.U);
			}
			if (Ke.v<object, object>(transformed, Knz.Owf.n, 416, 399))
			{
				return Hv.K(Hg.b);
			}
			throw new System.Exception("Should not reach... " + constraint);
		}

		/// <summary>
		/// Maps a compass direction to a side index 0 to 3 after multiplying it by the orientation
		/// itself, with Any as -1 and None as -2. With orientation u, North (0,-1) becomes (-1,0),
		/// side n, so the result is 3; L below uses the inverse and returns 1 for the same input.
		/// </summary>
		protected virtual sbyte S(JT direction)
		{
			Knz.Owf side;
			switch (direction)
			{
			case JT.North:
				side = Knz.Owf.w;
				break;
			case JT.East:
				side = Knz.Owf.u;
				break;
			case JT.South:
				side = Knz.Owf.H;
				break;
			case JT.West:
				side = Knz.Owf.n;
				break;
			case JT.Any:
				return -1;
			case JT.None:
				return -2;
			default:
				throw new System.ArgumentException(KlJ.r<object, object>("Not implemented for ", (sbyte)direction, 61, '`'));
			}
			Knz.Owf transformed = side.RD(this.g);
			if (Ke.v<object, object>(transformed, Knz.Owf.w, 776, 807))
			{
				return 0;
			}
			if (Ke.v<object, object>(transformed, Knz.Owf.u, 269, 290))
			{
				return 1;
			}
			if (Ke.v<object, object>(transformed, Knz.Owf.H, 817, 798))
			{
				return 2;
			}
			if (Ke.v<object, object>(transformed, Knz.Owf.n, 927, 944))
			{
				return 3;
			}
			throw new System.Exception("Should not reach... " + (sbyte)direction);
		}

		/// <summary>
		/// Uses the same mapping as S but through the inverse orientation; E uses it to turn the
		/// requested direction into the one passed to jf.
		/// </summary>
		protected virtual sbyte L(JT direction)
		{
			Knz.Owf side;
			switch (direction)
			{
			case JT.North:
				side = Knz.Owf.w;
				break;
			case JT.East:
				side = Knz.Owf.u;
				break;
			case JT.South:
				side = Knz.Owf.H;
				break;
			case JT.West:
				side = Knz.Owf.n;
				break;
			case JT.Any:
				return -1;
			case JT.None:
				return -2;
			default:
				throw new System.ArgumentException(KlJ.r<object, object>("Not implemented for ", (sbyte)direction, 791, '\u034a'));
			}
			Knz.Owf transformed = side.RD(this.g.F());
			if (Ke.v<object, object>(transformed, Knz.Owf.w, 317, 274))
			{
				return 0;
			}
			if (Ke.v<object, object>(transformed, Knz.Owf.u, 202, 229))
			{
				return 1;
			}
			if (Ke.v<object, object>(transformed, Knz.Owf.H, 83, 124))
			{
				return 2;
			}
			if (Ke.v<object, object>(transformed, Knz.Owf.n, 96, 79))
			{
				return 3;
			}
			throw new System.Exception("Should not reach... " + (sbyte)direction);
		}

		/// <summary>
		/// Sets all routing fields and a fresh cma before jf runs, because jf's helpers read them;
		/// then calls ce on the path and returns its cI().
		/// </summary>
		public virtual Ju.UO E(Kg primaryBounds, Kg secondaryBounds, sv layout, sH data, JT direction)
		{
			this.cly = secondaryBounds;
			this.clz = primaryBounds;
			this.clx = layout;
			this.cma = new su();
			Klp path = this.jf(data, (JT)this.L(direction));
			path.ce();
			return path.cI();
		}

		public virtual Knz.OwJ W
		{
			get
			{
				return this.g;
			}
		}

		/// <summary>
		/// Chooses the comparer by whether the orientation swaps axes (m00 of 0, as in u, n, X and
		/// C). The relevant column's component sum decides whether a(-1) is called: for H, column 0
		/// is (-1,0) with sum -1, so it is called; for w, column 0 is (1,0) and it is not.
		/// </summary>
		public virtual IComparer jT()
		{
			Klz.Owz comparer;
			if (this.g.J(0, 0) == 0.0)
			{
				comparer = new Klz.Owz(true);
				if (this.g.B(1).c() < 0.0)
				{
					comparer.a(-1);
				}
			}
			else
			{
				comparer = new Klz.Owz(false);
				if (this.g.B(0).c() < 0.0)
				{
					comparer.a(-1);
				}
			}
			return comparer;
		}

		/// <summary>
		/// Treats the point as a row vector and multiplies it by the inverse orientation; a null
		/// point gives null. With orientation u, whose inverse is n, the point (2,3) becomes
		/// (-3,2).
		/// </summary>
		public static Ki L(Knz.OwJ orientation, Ki point)
		{
			if (point == null)
			{
				return null;
			}
			Knz.Owf vector = Knz.Owf.y(point.w, point.u);
			Knz.Owf transformed = vector.RD(orientation.F());
			return new Ki(transformed.J(0), transformed.J(1));
		}

		public virtual double d
		{
			get
			{
				return this.D;
			}
			set
			{
				this.D = value;
			}
		}

		public virtual IComparer jR()
		{
			return this.jT();
		}

		/// <summary>
		/// Immutable 2×2 matrix; rows and columns are cached as Owf vectors at construction, and r
		/// holds the inverse for the eight static instances.
		/// </summary>
		public class OwJ
		{
			public static readonly Knz.OwJ w;

			public static readonly Knz.OwJ u;

			public static readonly Knz.OwJ H;

			public static readonly Knz.OwJ n;

			public static readonly Knz.OwJ I;

			public static readonly Knz.OwJ s;

			public static readonly Knz.OwJ X;

			public static readonly Knz.OwJ C;

			/// <summary>
			/// Built by cQ.K from a list of the eight matrices in the order w, u, H, n, I, s, X, C;
			/// Find searches it in that order.
			/// </summary>
			public static readonly sl k;

			private readonly double[][] values;

			internal Knz.OwJ r;

			private Knz.Owf[] columns;

			private Knz.Owf[] rows;

			/// <summary>
			/// Matches by exact double equality on all four entries and throws ArgumentException if
			/// no listed matrix matches.
			/// </summary>
			private static Knz.OwJ Find(double m00, double m01, double m10, double m11)
			{
				for (int i = 0; i < Knz.OwJ.k.W; i++)
				{
					Knz.OwJ matrix = (Knz.OwJ)Knz.OwJ.k.s(i);
					if (matrix.J(0, 0) == m00 && matrix.J(0, 1) == m01 && matrix.J(1, 0) == m10 && matrix.J(1, 1) == m11)
					{
						return matrix;
					}
				}
				throw new System.ArgumentException(nu.Q(new object[]
				{
					"No matrix found for the values ",
					m00,
					" ",
					m01,
					" ",
					m10,
					" ",
					m11
				}, 'Ë', 143));
			}

			/// <summary>
			/// Each r is the inverse: u and n are inverses of each other (u times n gives w), and
			/// every other listed matrix is its own inverse.
			/// </summary>
			static OwJ()
			{
				Knz.OwJ.w = new Knz.OwJ(1.0, 0.0, 0.0, 1.0);
				Knz.OwJ.u = new Knz.OwJ(0.0, -1.0, 1.0, 0.0);
				Knz.OwJ.H = new Knz.OwJ(-1.0, 0.0, 0.0, -1.0);
				Knz.OwJ.n = new Knz.OwJ(0.0, 1.0, -1.0, 0.0);
				Knz.OwJ.I = new Knz.OwJ(1.0, 0.0, 0.0, -1.0);
				Knz.OwJ.s = new Knz.OwJ(-1.0, 0.0, 0.0, 1.0);
				Knz.OwJ.X = new Knz.OwJ(0.0, -1.0, -1.0, 0.0);
				Knz.OwJ.C = new Knz.OwJ(0.0, 1.0, 1.0, 0.0);
				sl sl = new su(10);
				sl.Add(Knz.OwJ.w);
				sl.Add(Knz.OwJ.u);
				sl.Add(Knz.OwJ.H);
				sl.Add(Knz.OwJ.n);
				sl.Add(Knz.OwJ.I);
				sl.Add(Knz.OwJ.s);
				sl.Add(Knz.OwJ.X);
				sl.Add(Knz.OwJ.C);
				Knz.OwJ.k = cQ.K(sl);
				Knz.OwJ.w.r = Knz.OwJ.w;
				Knz.OwJ.u.r = Knz.OwJ.n;
				Knz.OwJ.n.r = Knz.OwJ.u;
				Knz.OwJ.H.r = Knz.OwJ.H;
				Knz.OwJ.I.r = Knz.OwJ.I;
				Knz.OwJ.s.r = Knz.OwJ.s;
				Knz.OwJ.X.r = Knz.OwJ.X;
				Knz.OwJ.C.r = Knz.OwJ.C;
			}

			/// <summary>
			/// Columns go through Owf.L, so axis-aligned columns become the shared direction
			/// instances; rows are built from the row arrays the same way.
			/// </summary>
			internal OwJ(double m00, double m01, double m10, double m11)
			{
				this.values = new double[][]
				{
					new double[2],
					new double[2]
				};
				this.values[0][0] = m00;
				this.values[0][1] = m01;
				this.values[1][0] = m10;
				this.values[1][1] = m11;
				this.columns = new Knz.Owf[]
				{
					Knz.Owf.L(new double[]
					{
						this.values[0][0],
						this.values[1][0]
					}),
					Knz.Owf.L(new double[]
					{
						this.values[0][1],
						this.values[1][1]
					})
				};
				this.rows = new Knz.Owf[]
				{
					Knz.Owf.L(this.values[0]),
					Knz.Owf.L(this.values[1])
				};
			}

			internal virtual double J(int row, int column)
			{
				return this.values[row][column];
			}

			internal virtual Knz.Owf J(int row)
			{
				return this.rows[row];
			}

			internal virtual Knz.Owf B(int column)
			{
				return this.columns[column];
			}

			/// <summary>
			/// Entry (i, j) is row i of this dotted with column j of other, so the result is this
			/// times other. The eight listed matrices are closed under multiplication, so two of
			/// them always give a listed result; other inputs can make Find throw.
			/// </summary>
			public virtual Knz.OwJ L(Knz.OwJ other)
			{
				double m00 = this.J(0).RD(other.B(0));
				double m01 = this.J(0).RD(other.B(1));
				double m10 = this.J(1).RD(other.B(0));
				double m11 = this.J(1).RD(other.B(1));
				return Knz.OwJ.Find(m00, m01, m10, m11);
			}

			public override string ToString()
			{
				StringBuilder stringBuilder = new StringBuilder("Matrix:\n");
				for (int i = 0; i < this.values.Length; i++)
				{
					double[] row = this.values[i];
					Ku.J<StringBuilder, string>(KwX.y<StringBuilder>(stringBuilder, i, 'ȩ', 516), ": ", 670, 686);
					for (int j = 0; j < row.Length; j++)
					{
						double num = row[j];
						KYu.Ohw.s<StringBuilder>(stringBuilder, num, 531, 'ɯ');
						stringBuilder.Append(' ');
					}
					KlK.Oww.V<StringBuilder>(stringBuilder, '\n', 783, 887);
				}
				return stringBuilder.ToString();
			}

			internal virtual Knz.OwJ F()
			{
				return this.r;
			}

			/// <summary>
			/// Compares rows with Owf's object-taking RD, which checks the type and then compares
			/// components with iK.v.
			/// </summary>
			public virtual bool N(Knz.OwJ other)
			{
				return this.rows[0].RD((object)other.rows[0]) && this.rows[1].RD((object)other.rows[1]);
			}
		}

		internal sealed class Owf
		{
			private readonly double[] components;

			/// <summary>
			/// Starts as NaN; c() fills it with the component sum when ez.Xb.L returns true for the
			/// cached value, and otherwise returns the cached value unchanged.
			/// </summary>
			private double sum = double.NaN;

			private Owf(double[] components)
			{
				this.components = components;
			}

			private Owf(double x, double y) : this(new double[]
			{
				x,
				y
			})
			{
			}

			/// <summary>
			/// Dot product over this vector's length; other must have at least as many components.
			/// </summary>
			internal double RD(Knz.Owf other)
			{
				double num = 0.0;
				for (int i = 0; i < this.components.Length; i++)
				{
					double num2 = this.components[i];
					double num3 = other.J(i);
					num += num2 * num3;
				}
				return num;
			}

			internal double J(int index)
			{
				return this.components[index];
			}

			/// <summary>
			/// Treats this as a row vector, so the result is (this·column 0, this·column 1), and
			/// builds it through y so axis-aligned results are shared instances.
			/// </summary>
			internal Knz.Owf RD(Knz.OwJ matrix)
			{
				double x = this.RD(matrix.B(0));
				double y = this.RD(matrix.B(1));
				return Knz.Owf.y(x, y);
			}

			public bool RD(object obj)
			{
				if (this == obj)
				{
					return true;
				}
				if (obj == null || JH.K<object>(this, 268, 'Ŀ') != lM.Kp.w<object>(obj, 'Ş', 285))
				{
					return false;
				}
				Knz.Owf other = (Knz.Owf)obj;
				return iK.v(this.components, other.components);
			}

			public override string ToString()
			{
				StringBuilder stringBuilder = new StringBuilder("Vector:\n");
				for (int i = 0; i < this.components.Length; i++)
				{
					double num = this.components[i];
					KlK.Oww.V<StringBuilder>(KYu.Ohw.s<StringBuilder>(stringBuilder, num, 846, '\u0332'), ' ', 487, 415);
				}
				if (this == Knz.Owf.w)
				{
					stringBuilder.Append("\n NORTH");
				}
				if (this == Knz.Owf.u)
				{
					Ku.J<StringBuilder, string>(stringBuilder, "\n EAST", 304, 256);
				}
				if (this == Knz.Owf.H)
				{
					Ku.J<StringBuilder, string>(stringBuilder, "\n SOUTH", 188, 140);
				}
				if (this == Knz.Owf.n)
				{
					Ku.J<StringBuilder, string>(stringBuilder, "\n WEST", 430, 414);
				}
				return stringBuilder.ToString();
			}

			internal Knz.Owf RD(double factor)
			{
				double[] scaled = new double[this.components.Length];
				for (int i = 0; i < this.components.Length; i++)
				{
					double num = this.components[i];
					scaled[i] = num * factor;
				}
				return Knz.Owf.L(scaled);
			}

			internal double c()
			{
				if (ez.Xb.L(this.sum, 955, 971))
				{
					this.sum = 0.0;
					for (int i = 0; i < this.components.Length; i++)
					{
						this.sum += this.components[i];
					}
				}
				return this.sum;
			}

			/// <summary>
			/// Side index 0 to 3 for the shared instances w, u, H and n, the same numbering B, S
			/// and L use; any other vector throws.
			/// </summary>
			internal int L()
			{
				if (this == Knz.Owf.w)
				{
					return 0;
				}
				if (this == Knz.Owf.u)
				{
					return 1;
				}
				if (this == Knz.Owf.H)
				{
					return 2;
				}
				if (this == Knz.Owf.n)
				{
					return 3;
				}
				throw new System.ArgumentException(KlJ.r<object, object>("not a direction ", this, 13, 'P'));
			}

			internal static Knz.Owf B(int direction)
			{
				if (direction == 0)
				{
					return Knz.Owf.w;
				}
				if (direction == 1)
				{
					return Knz.Owf.u;
				}
				if (direction == 2)
				{
					return Knz.Owf.H;
				}
				if (direction == 3)
				{
					return Knz.Owf.n;
				}
				throw new System.ArgumentException(KlJ.r<object, object>("Invalid direction ", direction, 694, '˫'));
			}

			internal static Knz.Owf L(double[] components)
			{
				if (components.Length == 2)
				{
					return Knz.Owf.y(components[0], components[1]);
				}
				return new Knz.Owf(components);
			}

			internal static Knz.Owf y(double x, double y)
			{
				if (Knz.Owf.I.components[0] == x && Knz.Owf.I.components[1] == y)
				{
					return Knz.Owf.I;
				}
				if (Knz.Owf.w.components[0] == x && Knz.Owf.w.components[1] == y)
				{
					return Knz.Owf.w;
				}
				if (Knz.Owf.u.components[0] == x && Knz.Owf.u.components[1] == y)
				{
					return Knz.Owf.u;
				}
				if (Knz.Owf.H.components[0] == x && Knz.Owf.H.components[1] == y)
				{
					return Knz.Owf.H;
				}
				if (Knz.Owf.n.components[0] == x && Knz.Owf.n.components[1] == y)
				{
					return Knz.Owf.n;
				}
				return new Knz.Owf(x, y);
			}

			internal static Knz.Owf N(Ki point)
			{
				return Knz.Owf.y(point.w, point.u);
			}

			/// <summary>
			/// These five use the private constructor instead of y, because y reads them while they
			/// may still be unset.
			/// </summary>
			internal static readonly Knz.Owf w = new Knz.Owf(0.0, -1.0);

			internal static readonly Knz.Owf u = new Knz.Owf(1.0, 0.0);

			internal static readonly Knz.Owf H = new Knz.Owf(0.0, 1.0);

			internal static readonly Knz.Owf n = new Knz.Owf(-1.0, 0.0);

			internal static readonly Knz.Owf I = new Knz.Owf(0.0, 0.0);
		}

		public abstract partial class Owb
		{
			/// <summary>
			/// Subclasses shift path by the value they pass to path.L, computed from bounds (the
			/// box around paths) and distance.
			/// </summary>
			protected abstract void HT(Klp path, sl paths, KM bounds, double distance);

			/// <summary>
			/// Builds the box before calling HT; with an empty list, A and cx stay at
			/// double.MaxValue and both sizes stay 0.
			/// </summary>
			internal void S(Klp path, sl paths, double distance)
			{
				this.HT(path, paths, Knz.Owb.F(paths), distance);
			}

			/// <summary>
			/// Grows a box over each path's P/y minimum and L/t maximum. When the left edge moves
			/// left, the width grows by the shift so the right edge stays: paths spanning 10–30 and
			/// then 5–25 give A = 5 and w = 25, covering 5 to 30. The first path only sets A and
			/// cx, because they still hold double.MaxValue.
			/// </summary>
			protected static KM F(sl paths)
			{
				KM.OX bounds = new KM.OX(double.MaxValue, double.MaxValue, 0.0, 0.0);
				sB cursor = ((sr)paths).H();
				while (cursor.g)
				{
					Klp path = (Klp)cursor.Y();
					double minX = path.P();
					if (minX < bounds.A)
					{
						if (bounds.A != double.MaxValue)
						{
							bounds.w += bounds.A - minX;
						}
						bounds.A = minX;
					}
					double minY = path.y();
					if (minY < bounds.cx)
					{
						if (bounds.cx != double.MaxValue)
						{
							bounds.g += bounds.cx - minY;
						}
						bounds.cx = minY;
					}
					double maxX = path.L();
					if (maxX > bounds.A + bounds.w)
					{
						bounds.w = maxX - bounds.A;
					}
					double maxY = path.t();
					if (maxY > bounds.cx + bounds.g)
					{
						bounds.g = maxY - bounds.cx;
					}
				}
				return bounds;
			}

			protected Owb()
			{
			}

			public static readonly Knz.Owb t = new Knz.Owb.AlignToReference();

			public static readonly Knz.Owb D = new Knz.Owb.Own();

			public static readonly Knz.Owb l = new Knz.Owb.AlignBeforeEnd();

			public static readonly Knz.Owb q = new Knz.Owb.AlignAfterStart();

			public static readonly Knz.Owb W = new Knz.Owb.AlignToEnd();

			public static readonly Knz.Owb R = new Knz.Owb.AlignEndToStart();

			public static readonly Knz.Owb X = new Knz.Owb.OwS();

			/// <summary>
			/// Lists six of the seven strategies; D is left out.
			/// </summary>
			public static readonly Knz.Owb[] cmf = new Knz.Owb[]
			{
				Knz.Owb.t,
				Knz.Owb.X,
				Knz.Owb.l,
				Knz.Owb.W,
				Knz.Owb.R,
				Knz.Owb.q
			};

			private sealed class AlignToReference : Knz.Owb
			{
				public AlignToReference()
				{
				}

				/// <summary>
				/// Passes bounds.k minus the path's own c().k to path.L.
				/// </summary>
				protected override void HT(Klp path, sl paths, KM bounds, double distance)
				{
					path.L(-path.c().k + bounds.k);
				}
			}

			private sealed partial class Own : Knz.Owb
			{
				public Own()
				{
				}
			}

			private sealed class AlignBeforeEnd : Knz.Owb
			{
				public AlignBeforeEnd()
				{
				}

				/// <summary>
				/// Passes bounds.s minus c().Q minus distance minus path.P() to path.L.
				/// </summary>
				protected override void HT(Klp path, sl paths, KM bounds, double distance)
				{
					path.L(-path.P() + bounds.s - path.c().Q - distance);
				}
			}

			private sealed class AlignAfterStart : Knz.Owb
			{
				public AlignAfterStart()
				{
				}

				protected override void HT(Klp path, sl paths, KM bounds, double distance)
				{
					// Passes bounds.I plus distance minus path.P().
					path.L(-path.P() + (bounds.I + distance));
				}
			}

			private sealed class AlignToEnd : Knz.Owb
			{
				public AlignToEnd()
				{
				}

				protected override void HT(Klp path, sl paths, KM bounds, double distance)
				{
					// Passes bounds.s minus path.P().
					path.L(-path.P() + bounds.s);
				}
			}

			private sealed class AlignEndToStart : Knz.Owb
			{
				public AlignEndToStart()
				{
				}

				protected override void HT(Klp path, sl paths, KM bounds, double distance)
				{
					// Passes bounds.I minus c().Q minus path.P().
					path.L(-path.P() + bounds.I - path.c().Q);
				}
			}

			private sealed partial class OwS : Knz.Owb
			{
				public OwS()
				{
				}
			}
		}
	}
}
