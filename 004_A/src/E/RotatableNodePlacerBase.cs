/*
 * Lays out subtrees in a fixed model orientation and maps the result onto the real orientation
 * given by a Matrix such as the eight static instances. p stores the shape providers and graph in
 * fields, converts the parent connector direction into model terms and hands off to the subclass's
 * PlaceSubtreeCore, which builds RotatedSubtreeShape wrappers through GetNodeShape and
 * GetSubtreeShape. Afterwards p calls ApplyModification on the result and returns the original
 * shape. Matrix holds the rotations and mirrorings with precomputed inverses, Direction is the
 * vector type they act on, and RootAlignment positions a root shape against the bounds of its
 * children.
 */
using System;
using System.Collections;
using System.Text;

namespace E
{
	/// <summary>
	/// Base class for node placers whose arrangement can be rotated and
	/// mirrored by a modification matrix.
	/// </summary>
	public abstract partial class RotatableNodePlacerBase : AEc
	{
		/// <summary>
		/// Set by p before each placement; TransformEdgePoint and CreateEdgeInfo read it, so they
		/// need p to have run first.
		/// </summary>
		protected hY graph;
		/// <summary>
		/// Maps directions between frames: Direction.Multiply with this matrix gives the real
		/// direction, and with its Inverse gives the model direction.
		/// </summary>
		protected readonly RotatableNodePlacerBase.Matrix modificationMatrix;
		protected Ax subtreeShapeProvider;
		protected Ax nodeShapeProvider;
		/// <summary>
		/// Each shape from GetSubtreeShape is added here; p replaces it with a new list on every
		/// call, so it stays null until p first runs and GetSubtreeShape would fail before that.
		/// </summary>
		protected jI createdShapes;

		/// <summary>
		/// Called by p with the connector direction already translated to model terms; the shape it
		/// returns has only been worked on in model coordinates until p calls ApplyModification.
		/// </summary>
		protected abstract RotatedSubtreeShape PlaceSubtreeCore(YG localRoot, pz parentConnectorDirection);

		protected abstract pz DetermineChildConnector(YG child);

		/// <summary>
		/// Default 20; read and written through Spacing.
		/// </summary>
		internal double spacing = 20d;

		protected RotatableNodePlacerBase(Matrix modificationMatrix)
		{
			this.modificationMatrix = modificationMatrix;
		}

		/// <summary>
		/// Always returns null here; subclasses may override.
		/// </summary>
		public virtual tA Mi(px layouter, hY graph, YG currentRoot)
		{
			return null;
		}

		/// <summary>
		/// The point from graph.cE goes through TranslatePoint, which applies the inverse matrix; a
		/// null point comes back null.
		/// </summary>
		protected virtual Ah TransformEdgePoint(Az edge)
		{
			return TranslatePoint(modificationMatrix, graph.cE(edge));
		}

		internal virtual Auc.SpV CreateEdgeInfo(Az edge, RotatedSubtreeShape shape)
		{
			return new Auc.SpV(modificationMatrix, graph, edge, shape);
		}

		internal virtual Auc.Spn CreateNodeInfo(YG node, RotatedSubtreeShape shape)
		{
			return new Auc.Spn(GetNodeShape(node), shape);
		}

		/// <summary>
		/// Unlike GetSubtreeShape, this does not record the new shape in createdShapes.
		/// </summary>
		protected virtual RotatedSubtreeShape GetNodeShape(YG node)
		{
			return new RotatedSubtreeShape(modificationMatrix, (px.Cz)nodeShapeProvider.E(node));
		}

		protected virtual RotatedSubtreeShape GetSubtreeShape(YG node)
		{
			RotatedSubtreeShape shape = new RotatedSubtreeShape(modificationMatrix, (px.Cz)subtreeShapeProvider.E(node));
			createdShapes.Add(shape);
			return shape;
		}

		protected virtual nE GetPortConstraint(YG node)
		{
			Az inEdge = node.s;
			nE constraint = null;
			// Without an edge in s no lookup is made; a null lookup result also falls through to
			// the nd.Any fallback below.
			if (inEdge != null)
			{
				constraint = nE.s(graph, inEdge);
			}
			if (constraint == null)
			{
				constraint = nE.j(nd.Any);
			}
			// Whichever way the constraint was obtained, it always passes through
			// TransformPortConstraint before being returned.
			return TransformPortConstraint(constraint);
		}

		private nE TransformPortConstraint(nE constraint)
		{
			// The first of the flags A, j, Y and h that is true picks North, East, South or West;
			// if none is, the constraint is returned unchanged.
			Direction direction;
			if (constraint.A)
			{
				direction = Direction.North;
			}
			else if (constraint.j)
			{
				direction = Direction.East;
			}
			else if (constraint.Y)
			{
				direction = Direction.South;
			}
			else if (constraint.h)
			{
				direction = Direction.West;
			}
			else
			{
				return constraint;
			}

			// The inverse takes the direction into the model frame: with Rotate90 the inverse is
			// Rotate270, and North (0,-1) times Rotate270 dots with its columns (0,-1) and (1,0)
			// to give (1,0), East.
			Direction modelled = direction.Multiply(modificationMatrix.Inverse());
			if (AFp.SnC.B<object, object>(modelled, Direction.North, 924, 899))
				return nE.j(nd.North);
			if (AFp.SnC.B<object, object>(modelled, Direction.East, 395, 404))
				return nE.j(nd.East);
			if (AFp.SnC.B<object, object>(modelled, Direction.South, 936, 951))
				return nE.j(nd.South);
			if (AFp.SnC.B<object, object>(modelled, Direction.West, 1020, 995))
				return nE.j(nd.West);
			throw new Exception(string.Concat((object)"Should not reach... ", (object)constraint));
		}

		/// <summary>
		/// Any and None return -1 and -2 without rotation; the four main directions are rotated by
		/// the forward matrix and the checks made against North, East, South and West in that order
		/// return 0 to 3; any other value throws ArgumentException.
		/// </summary>
		protected virtual sbyte TranslateDirectionToReal(pz direction)
		{
			Direction vector;
			switch (direction)
			{
				case pz.North:
					vector = Direction.North;
					break;
				case pz.East:
					vector = Direction.East;
					break;
				case pz.South:
					vector = Direction.South;
					break;
				case pz.West:
					vector = Direction.West;
					break;
				case pz.Any:
					return -1;
				case pz.None:
					return -2;
				default:
					throw new ArgumentException(BE.i<object, object>("Not implemented for ", (object)(sbyte)direction, 838, 854));
			}

			// Example with Rotate90: East (1,0) dots with its columns (0,1) and (-1,0), giving
			// (0,-1), North.
			Direction real = vector.Multiply(modificationMatrix);
			if (AFp.SnC.B<object, object>(real, Direction.North, 823, 808))
				return 0;
			if (AFp.SnC.B<object, object>(real, Direction.East, 736, 767))
				return 1;
			if (AFp.SnC.B<object, object>(real, Direction.South, 135, 152))
				return 2;
			if (AFp.SnC.B<object, object>(real, Direction.West, 215, 200))
				return 3;
			throw new Exception(string.Concat((object)"Should not reach... ", (object)(sbyte)direction));
		}

		/// <summary>
		/// Same mapping as TranslateDirectionToReal but through the inverse matrix; with Rotate90,
		/// North becomes East, undoing the East-to-North step shown there.
		/// </summary>
		protected virtual sbyte TranslateDirectionToModel(pz direction)
		{
			Direction vector;
			switch (direction)
			{
				case pz.North:
					vector = Direction.North;
					break;
				case pz.East:
					vector = Direction.East;
					break;
				case pz.South:
					vector = Direction.South;
					break;
				case pz.West:
					vector = Direction.West;
					break;
				case pz.Any:
					return -1;
				case pz.None:
					return -2;
				default:
					throw new ArgumentException(BE.i<object, object>("Not implemented for ", (object)(sbyte)direction, 996, 1012));
			}

			Direction modelled = vector.Multiply(modificationMatrix.Inverse());
			if (AFp.SnC.B<object, object>(modelled, Direction.North, 337, 334))
				return 0;
			if (AFp.SnC.B<object, object>(modelled, Direction.East, 62, 33))
				return 1;
			if (AFp.SnC.B<object, object>(modelled, Direction.South, 878, 881))
				return 2;
			if (AFp.SnC.B<object, object>(modelled, Direction.West, 632, 615))
				return 3;
			throw new Exception(string.Concat((object)"Should not reach... ", (object)(sbyte)direction));
		}

		/// <summary>
		/// The fields must be set before PlaceSubtreeCore because the shape and edge helpers read
		/// them, and createdShapes is renewed per call. The sbyte from TranslateDirectionToModel is
		/// cast straight back to pz.
		/// </summary>
		public virtual px.Cz p(Ax nodeShapeProvider, Ax subtreeShapeProvider, hY graph, YG localRoot, pz parentConnectorDirection)
		{
			this.subtreeShapeProvider = subtreeShapeProvider;
			this.nodeShapeProvider = nodeShapeProvider;
			this.graph = graph;
			createdShapes = new jQ();
			RotatedSubtreeShape shape = PlaceSubtreeCore(localRoot, (pz)TranslateDirectionToModel(parentConnectorDirection));
			// Must run before GetOriginalShape: the move and merge helpers of RotatedSubtreeShape
			// act only on the modified shape, and only ApplyModification passes the original shape
			// and forward matrix to its o.
			shape.ApplyModification();
			return shape.GetOriginalShape();
		}

		public virtual Matrix ModificationMatrix
		{
			get
			{
				return modificationMatrix;
			}
		}

		/// <summary>
		/// When entry (0,0) is zero (Rotate90, Rotate270 and the two mirror-rotations among the
		/// eight) the true variant is used and column 1 is tested, otherwise the false variant and
		/// column 0. A negative column sum leads to a(-1): Rotate90 and MirrorHorizontalRotate90
		/// have column 1 (-1,0), Rotate180 and MirrorVertical have column 0 (-1,0).
		/// </summary>
		public virtual IComparer fi()
		{
			AEA.Sim comparer;
			if (modificationMatrix.Get(0, 0) == 0d)
			{
				comparer = new AEA.Sim(true);
				if (modificationMatrix.GetColumn(1).Sum() < 0d)
				{
					comparer.a(-1);
				}
			}
			else
			{
				comparer = new AEA.Sim(false);
				if (modificationMatrix.GetColumn(0).Sum() < 0d)
				{
					comparer.a(-1);
				}
			}
			return comparer;
		}

		/// <summary>
		/// Applies the inverse of the given matrix, so passing the modification matrix maps real
		/// coordinates into the model frame; with Rotate90, (1,0) becomes (0,1). A null point
		/// returns null.
		/// </summary>
		public static Ah TranslatePoint(Matrix matrix, Ah point)
		{
			if (point == null)
			{
				return null;
			}
			Direction vector = Direction.Create(point.W, point.O);
			Direction translated = vector.Multiply(matrix.Inverse());
			return new Ah(translated.Get(0), translated.Get(1));
		}

		public virtual double Spacing
		{
			get
			{
				return spacing;
			}
			set
			{
				spacing = value;
			}
		}

		public virtual IComparer fT()
		{
			return fi();
		}

		/// <summary>
		/// Joins both arguments as strings only when key and salt pass the check, otherwise returns
		/// null; arguments that are not strings make the casts throw InvalidCastException.
		/// </summary>
		internal static string ConcatChecked<T0, T1>(T1 first, T0 second, int key, short salt) where T0 : class where T1 : class
		{
			if (((key ^ salt) - 116) == 0)
			{
				return string.Concat((string)(object)first, (string)(object)second);
			}
			return null;
		}

		/// <summary>
		/// A 2x2 matrix describing one of the rotations or mirrorings.
		/// </summary>
		public class Matrix
		{
			/// <summary>
			/// Multiply can only return one of these eight, because Find searches All and throws
			/// ArgumentException otherwise; the set is closed under multiplication, for example
			/// Rotate90 times Rotate90 gives (-1,0,0,-1), the Rotate180 instance.
			/// </summary>
			public static readonly Matrix Default;
			public static readonly Matrix Rotate90;
			public static readonly Matrix Rotate180;
			public static readonly Matrix Rotate270;
			public static readonly Matrix MirrorHorizontal;
			public static readonly Matrix MirrorVertical;
			public static readonly Matrix MirrorHorizontalRotate90;
			public static readonly Matrix MirrorVerticalRotate90;
			public static readonly jI All;

			private readonly double[][] values;
			/// <summary>
			/// Not assigned by the constructor; the static constructor wires it for the eight
			/// instances, and for any other Matrix Inverse returns null.
			/// </summary>
			internal Matrix inverse;
			/// <summary>
			/// Cached at construction so Multiply and Direction.Multiply reuse them; values is
			/// row-major, so with entries a, b, c, d row 0 is (a,b) and column 0 is (a,c).
			/// </summary>
			private Direction[] columns;
			private Direction[] rows;

			/// <summary>
			/// Exact double comparison is enough here because every entry is 0, 1 or -1 and sums of
			/// their products stay exact.
			/// </summary>
			private static Matrix Find(double a, double b, double c, double d)
			{
				for (int i = 0; i < All.m; i++)
				{
					Matrix candidate = (Matrix)All.S(i);
					if (candidate.Get(0, 0) == a && candidate.Get(1, 0) == c
						&& candidate.Get(0, 1) == b && candidate.Get(1, 1) == d)
					{
						return candidate;
					}
				}
				object[] message = new object[] { "No matrix found for the values ", a, " ", b, " ", c, " ", d };
				throw new ArgumentException(AnA.g(message, 322, 308));
			}

			/// <summary>
			/// Every instance exists before All is built so Find can see it; inverses are wired
			/// afterwards: the two quarter turns invert each other and the other six are their own
			/// inverses, e.g. Rotate90 times Rotate270 gives the identity.
			/// </summary>
			static Matrix()
			{
				Default = new Matrix(1d, 0d, 0d, 1d);
				Rotate90 = new Matrix(0d, -1d, 1d, 0d);
				Rotate180 = new Matrix(-1d, 0d, 0d, -1d);
				Rotate270 = new Matrix(0d, 1d, -1d, 0d);
				MirrorHorizontal = new Matrix(1d, 0d, 0d, -1d);
				MirrorVertical = new Matrix(-1d, 0d, 0d, 1d);
				MirrorHorizontalRotate90 = new Matrix(0d, -1d, -1d, 0d);
				MirrorVerticalRotate90 = new Matrix(0d, 1d, 1d, 0d);

				jI list = new jQ(10);
				list.Add(Default);
				list.Add(Rotate90);
				list.Add(Rotate180);
				list.Add(Rotate270);
				list.Add(MirrorHorizontal);
				list.Add(MirrorVertical);
				list.Add(MirrorHorizontalRotate90);
				list.Add(MirrorVerticalRotate90);
				All = FA.n(list);

				Default.inverse = Default;
				Rotate90.inverse = Rotate270;
				Rotate270.inverse = Rotate90;
				Rotate180.inverse = Rotate180;
				MirrorHorizontal.inverse = MirrorHorizontal;
				MirrorVertical.inverse = MirrorVertical;
				MirrorHorizontalRotate90.inverse = MirrorHorizontalRotate90;
				MirrorVerticalRotate90.inverse = MirrorVerticalRotate90;
			}

			/// <summary>
			/// Rows and columns go through Direction.Create, which for two values builds a fresh or
			/// shared vector, so they never share the values arrays.
			/// </summary>
			internal Matrix(double a, double b, double c, double d)
			{
				double[][] matrixValues = new double[2][];
				matrixValues[0] = new double[2];
				matrixValues[1] = new double[2];
				values = matrixValues;
				values[0][0] = a;
				values[0][1] = b;
				values[1][0] = c;
				values[1][1] = d;

				Direction[] matrixColumns = new Direction[2];
				matrixColumns[0] = Direction.Create(new double[] { values[0][0], values[1][0] });
				matrixColumns[1] = Direction.Create(new double[] { values[0][1], values[1][1] });
				columns = matrixColumns;

				Direction[] matrixRows = new Direction[2];
				matrixRows[0] = Direction.Create(values[0]);
				matrixRows[1] = Direction.Create(values[1]);
				rows = matrixRows;
			}

			internal virtual double Get(int row, int column)
			{
				return values[row][column];
			}

			internal virtual Direction GetRow(int index)
			{
				return rows[index];
			}

			internal virtual Direction GetColumn(int index)
			{
				return columns[index];
			}

			/// <summary>
			/// Row-times-column product whose result is looked up in All, so it is always a shared
			/// instance and can be compared by reference.
			/// </summary>
			public virtual Matrix Multiply(Matrix other)
			{
				double b = GetRow(0).Dot(other.GetColumn(0));
				double c = GetRow(0).Dot(other.GetColumn(1));
				double d = GetRow(1).Dot(other.GetColumn(0));
				double e = GetRow(1).Dot(other.GetColumn(1));
				return Find(b, c, d, e);
			}

			public override string ToString()
			{
				StringBuilder sb = new StringBuilder("Matrix:\n");
				for (int i = 0; i < values.Length; i++)
				{
					double[] row = values[i];
					uh.w<StringBuilder, string>(Qx.L<StringBuilder>(sb, i, '×', 189), ": ", 'ζ', 1018);
					for (int j = 0; j < row.Length; j++)
					{
						double value = row[j];
						Aop.t<StringBuilder>(sb, value, 'ƽ', 'Ʒ');
						sb.Append(' ');
					}
					Ajv.SBo.N<StringBuilder>(sb, '\n', 684, 723);
				}
				return sb.ToString();
			}

			internal virtual Matrix Inverse()
			{
				return inverse;
			}

			/// <summary>
			/// Compares the two rows through Direction.IsEqual.
			/// </summary>
			public virtual bool IsEqual(Matrix other)
			{
				return rows[0].IsEqual((object)other.rows[0]) && rows[1].IsEqual((object)other.rows[1]);
			}
		}

		/// <summary>
		/// A two-dimensional vector, mostly used for the four main directions.
		/// </summary>
		internal sealed class Direction
		{
			/// <summary>
			/// Kept as passed in, not copied; Create(double[]) passes an array through only when
			/// its length is not two.
			/// </summary>
			private readonly double[] values;
			/// <summary>
			/// Cache for Sum; starts as NaN.
			/// </summary>
			private double sum = double.NaN;

			private Direction(double[] values)
			{
				this.values = values;
			}

			private Direction(double x, double y) : this(new double[] { x, y })
			{
			}

			/// <summary>
			/// Loops over this vector's length, so other needs at least as many entries.
			/// </summary>
			internal double Dot(Direction other)
			{
				double result = 0d;
				for (int i = 0; i < values.Length; i++)
				{
					double value = values[i];
					double otherValue = other.Get(i);
					result += value * otherValue;
				}
				return result;
			}

			internal double Get(int index)
			{
				return values[index];
			}

			/// <summary>
			/// Treats this vector as a row: each result entry is its dot product with one matrix
			/// column. North (0,-1) times Rotate90 gives (-1,0), West; Create returns the shared
			/// instance.
			/// </summary>
			internal Direction Multiply(Matrix matrix)
			{
				double x = Dot(matrix.GetColumn(0));
				double y = Dot(matrix.GetColumn(1));
				return Create(x, y);
			}

			public bool IsEqual(object other)
			{
				if ((object)this == other)
				{
					return true;
				}
				if (other == null)
				{
					return false;
				}
				if ((object)zA.n<object>(this, 'ƶ', 465) != (object)Ajv.U<object>(other, 159, '¨'))
				{
					return false;
				}
				Direction direction = (Direction)other;
				return Fj.I(values, direction.values);
			}

			public override string ToString()
			{
				StringBuilder sb = new StringBuilder("Vector:\n");
				for (int i = 0; i < values.Length; i++)
				{
					double value = values[i];
					Ajv.SBo.N<StringBuilder>(Aop.t<StringBuilder>(sb, value, 'ͻ', 'ͱ'), ' ', 945, 974);
				}
				if ((object)this == (object)North)
				{
					sb.Append("\n NORTH");
				}
				if ((object)this == (object)East)
				{
					uh.w<StringBuilder, string>(sb, "\n EAST", '˅', 649);
				}
				if ((object)this == (object)South)
				{
					uh.w<StringBuilder, string>(sb, "\n SOUTH", 'ɳ', 575);
				}
				if ((object)this == (object)West)
				{
					uh.w<StringBuilder, string>(sb, "\n WEST", 'ȍ', 577);
				}
				return sb.ToString();
			}

			internal Direction Scale(double factor)
			{
				double[] scaled = new double[values.Length];
				for (int i = 0; i < values.Length; i++)
				{
					double value = values[i];
					scaled[i] = value * factor;
				}
				return Create(scaled);
			}

			/// <summary>
			/// Used as a sign test: North (0,-1) and West (-1,0) sum to -1, East and South to +1.
			/// </summary>
			internal double Sum()
			{
				if (GY.v(sum, 572, 582))
				{
					sum = 0d;
					for (int i = 0; i < values.Length; i++)
					{
						sum += values[i];
					}
				}
				return sum;
			}

			/// <summary>
			/// Relies on reference identity, which holds for vectors made by Create(x, y) with
			/// matching values because it returns the shared instances.
			/// </summary>
			internal int ToIndex()
			{
				if ((object)this == (object)North)
					return 0;
				if ((object)this == (object)East)
					return 1;
				if ((object)this == (object)South)
					return 2;
				if ((object)this == (object)West)
					return 3;
				throw new ArgumentException(BE.i<object, object>("not a direction ", this, 864, 880));
			}

			/// <summary>
			/// Inverse of ToIndex: 0 North, 1 East, 2 South, 3 West; any other index throws
			/// ArgumentException.
			/// </summary>
			internal static Direction FromIndex(int index)
			{
				if (index == 0)
					return North;
				if (index == 1)
					return East;
				if (index == 2)
					return South;
				if (index == 3)
					return West;
				throw new ArgumentException(BE.i<object, object>("Invalid direction ", (object)index, 512, 528));
			}

			internal static Direction Create(double[] values)
			{
				if (values.Length == 2)
				{
					return Create(values[0], values[1]);
				}
				return new Direction(values);
			}

			/// <summary>
			/// Matching values exactly returns the shared Zero, North, East, South or West, which
			/// ToIndex, ToString and the direction checks compare by reference.
			/// </summary>
			internal static Direction Create(double x, double y)
			{
				if (Zero.values[0] == x && Zero.values[1] == y)
					return Zero;
				if (North.values[0] == x && North.values[1] == y)
					return North;
				if (East.values[0] == x && East.values[1] == y)
					return East;
				if (South.values[0] == x && South.values[1] == y)
					return South;
				if (West.values[0] == x && West.values[1] == y)
					return West;
				return new Direction(x, y);
			}

			internal static Direction Create(Ah point)
			{
				return Create(point.W, point.O);
			}

			/// <summary>
			/// North is negative y and South positive y; MoveUp in RotatedSubtreeShape follows the
			/// same sign.
			/// </summary>
			internal static readonly Direction North = new Direction(0d, -1d);
			internal static readonly Direction East = new Direction(1d, 0d);
			internal static readonly Direction South = new Direction(0d, 1d);
			internal static readonly Direction West = new Direction(-1d, 0d);
			internal static readonly Direction Zero = new Direction(0d, 0d);
		}

		/// <summary>
		/// Places the root shape relative to the bounds of its children.
		/// </summary>
		public abstract partial class RootAlignment
		{
			protected abstract void Align(RotatedSubtreeShape rootShape, jI childShapes, AE childBounds, double spacing);

			/// <summary>
			/// Computes the combined bounds of the child shapes first and passes them with the
			/// spacing to the subclass's Align.
			/// </summary>
			internal void Apply(RotatedSubtreeShape rootShape, jI childShapes, double spacing)
			{
				Align(rootShape, childShapes, CalculateBounds(childShapes), spacing);
			}

			/// <summary>
			/// Starts at MaxValue with zero extents, so empty input returns those unchanged. When
			/// GetMinX falls below K, cn grows by the step so the far side stays, except while K is
			/// still MaxValue; then cn widens to reach h(). Example: minX 10, h() 30 give K 10, cn
			/// 20; a second shape with minX 0, h() 5 gives K 0, cn 30. The other axis repeats this
			/// with c(), GetMaxY, S and y.
			/// </summary>
			protected static AE CalculateBounds(jI shapes)
			{
				AE.SV bounds = new AE.SV(double.MaxValue, double.MaxValue, 0d, 0d);
				jM cursor = ((jE)shapes).M();
				while (cursor.P)
				{
					RotatedSubtreeShape shape = (RotatedSubtreeShape)cursor.g();
					double minX = shape.GetMinX();
					if (minX < bounds.K)
					{
						if (bounds.K != double.MaxValue)
						{
							bounds.cn += bounds.K - minX;
						}
						bounds.K = minX;
					}
					double minY = shape.c();
					if (minY < bounds.S)
					{
						if (bounds.S != double.MaxValue)
						{
							bounds.y += bounds.S - minY;
						}
						bounds.S = minY;
					}
					double maxX = shape.h();
					if (maxX > bounds.K + bounds.cn)
					{
						bounds.cn = maxX - bounds.K;
					}
					double maxY = shape.GetMaxY();
					if (maxY > bounds.S + bounds.y)
					{
						bounds.y = maxY - bounds.S;
					}
				}
				return bounds;
			}

			/// <summary>
			/// Shared stateless instances; All holds six of the seven and leaves out
			/// CenterOverChildren.
			/// </summary>
			public static readonly RootAlignment Center = new CenterAlignment();
			public static readonly RootAlignment CenterOverChildren = new CenterOverChildrenAlignment();
			public static readonly RootAlignment Trailing = new TrailingAlignment();
			public static readonly RootAlignment Leading = new LeadingAlignment();
			public static readonly RootAlignment TrailingOffset = new TrailingOffsetAlignment();
			public static readonly RootAlignment LeadingOffset = new LeadingOffsetAlignment();
			public static readonly RootAlignment Median = new MedianAlignment();
			public static readonly RootAlignment[] All = new RootAlignment[] { Center, Median, Trailing, TrailingOffset, LeadingOffset, Leading };

			private sealed class CenterAlignment : RootAlignment
			{
				protected override void Align(RotatedSubtreeShape rootShape, jI childShapes, AE childBounds, double spacing)
				{
					// Shifts the root by the difference between the C values of the child bounds
					// and of its own core bounds.
					rootShape.MoveX(-rootShape.GetCoreBounds().C + childBounds.C);
				}
			}

			private sealed partial class CenterOverChildrenAlignment : RootAlignment
			{
			}

			private sealed class TrailingAlignment : RootAlignment
			{
				protected override void Align(RotatedSubtreeShape rootShape, jI childShapes, AE childBounds, double spacing)
				{
					// Starts from the root's GetMinX, adds w of the child bounds and subtracts the
					// core bounds' v and the spacing; TrailingOffset below omits both
					// subtractions.
					rootShape.MoveX(-rootShape.GetMinX() + childBounds.w - rootShape.GetCoreBounds().v - spacing);
				}
			}

			private sealed class LeadingAlignment : RootAlignment
			{
				protected override void Align(RotatedSubtreeShape rootShape, jI childShapes, AE childBounds, double spacing)
				{
					// Adds the spacing to c of the child bounds; LeadingOffset below uses no
					// spacing and subtracts the core bounds' v instead.
					rootShape.MoveX(-rootShape.GetMinX() + (childBounds.c + spacing));
				}
			}

			private sealed class TrailingOffsetAlignment : RootAlignment
			{
				protected override void Align(RotatedSubtreeShape rootShape, jI childShapes, AE childBounds, double spacing)
				{
					rootShape.MoveX(-rootShape.GetMinX() + childBounds.w);
				}
			}

			private sealed class LeadingOffsetAlignment : RootAlignment
			{
				protected override void Align(RotatedSubtreeShape rootShape, jI childShapes, AE childBounds, double spacing)
				{
					rootShape.MoveX(-rootShape.GetMinX() + childBounds.c - rootShape.GetCoreBounds().v);
				}
			}

			private sealed partial class MedianAlignment : RootAlignment
			{
			}
		}
	}
}
