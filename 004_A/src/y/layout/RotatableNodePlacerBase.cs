/*
 * Lets a tree node placer do its geometry in one fixed model orientation and map the result into
 * the real drawing through one of eight rotation or mirror matrices. PlaceSubtree stores the shape
 * providers and graph in fields and converts the parent connector direction into the model frame
 * with the inverse matrix. It then lets the subclass build a RotatedSubtreeShape through
 * PlaceSubtreeOfNode and writes that rotated result back into the original shape. The fields are
 * cleared in finally, so helpers that read them work only during PlaceSubtree or
 * DetermineChildConnectors. Matrix and Vector supply the frame math using shared instances, and
 * RootAlignment shifts a root shape relative to its children in model coordinates.
 */
using System;
using System.Collections;
using System.Text;

namespace Y.Layout
{
	/// <summary>
	/// Base class for node placers that calculate the placement of a subtree in a
	/// coordinate system that is rotated or mirrored by a modification matrix.
	/// </summary>
	public abstract class RotatableNodePlacerBase : INodePlacer
	{
		/// <summary>
		/// Per-call state read by the helpers below: PlaceSubtree sets graph, both providers and
		/// createdShapes, and DetermineChildConnectors sets graph; graph and the providers are
		/// reset to null when those calls end.
		/// </summary>
		protected LayoutGraph graph;
		protected readonly Matrix modificationMatrix;
		protected IDataProvider nodeShapeProvider;
		protected IDataProvider subtreeShapeProvider;
		protected IObjectList createdShapes;

		/// <summary>
		/// Subclasses lay out the subtree here in model coordinates; the direction passed in has
		/// already been translated from real to model coordinates by PlaceSubtree.
		/// </summary>
		protected abstract RotatedSubtreeShape PlaceSubtreeOfNode(Node localRoot, ConnectorDirection parentConnectorDirection);

		/// <summary>
		/// Answers in model coordinates; DetermineChildConnectors converts the answer to real
		/// coordinates before storing it.
		/// </summary>
		protected abstract ConnectorDirection DetermineChildConnector(Node child);

		/// <summary>
		/// Default of 20, read and written through the Spacing property.
		/// </summary>
		internal double spacing = 20d;

		protected RotatableNodePlacerBase(Matrix modificationMatrix)
		{
			this.modificationMatrix = modificationMatrix;
		}

		/// <summary>
		/// Returns null, so this base adds no processor around the placement.
		/// </summary>
		public virtual IProcessor CreateProcessor(TreeLayouter layouter, LayoutGraph graph, Node currentRoot)
		{
			return null;
		}

		/// <summary>
		/// Reads the edge's source point relative to its node and maps it into model coordinates
		/// with the inverse matrix; it needs graph, so it works only while a placement is running.
		/// </summary>
		protected virtual YPoint GetRotatedSourcePoint(Edge edge)
		{
			return TranslatePoint(modificationMatrix, graph.GetSourcePointRel(edge));
		}

		internal virtual RotatedConnectors.EdgeConnector CreateEdgeConnector(Edge edge, RotatedSubtreeShape shape)
		{
			return new RotatedConnectors.EdgeConnector(modificationMatrix, graph, edge, shape);
		}

		/// <summary>
		/// The connector wraps the child's finished subtree shape from subtreeShapeProvider, so it
		/// is only usable during PlaceSubtree.
		/// </summary>
		internal virtual RotatedConnectors.ChildConnector CreateChildConnector(Node child, RotatedSubtreeShape shape)
		{
			return new RotatedConnectors.ChildConnector(GetSubtreeShape(child), shape);
		}

		/// <summary>
		/// Each call wraps the provider's shape in a new RotatedSubtreeShape; edits reach the
		/// provider's shape only after UpdateOriginalShape is called on that wrapper.
		/// </summary>
		protected virtual RotatedSubtreeShape GetSubtreeShape(Node node)
		{
			return new RotatedSubtreeShape(modificationMatrix, (TreeLayouter.SubtreeShape)subtreeShapeProvider.Get(node));
		}

		/// <summary>
		/// Like GetSubtreeShape but for the node's own shape, and the wrapper is recorded in
		/// createdShapes, which PlaceSubtree replaces with a fresh list on every call.
		/// </summary>
		protected virtual RotatedSubtreeShape CreateNodeShape(Node node)
		{
			RotatedSubtreeShape shape = new RotatedSubtreeShape(modificationMatrix, (TreeLayouter.SubtreeShape)nodeShapeProvider.Get(node));
			createdShapes.Add(shape);
			return shape;
		}

		/// <summary>
		/// Stores the connector direction of each child of the local root, translated to the real coordinate system.
		/// </summary>
		public virtual void DetermineChildConnectors(Node localRoot, IDataMap connectorMap)
		{
			// graph is set only for this loop and reset in finally, so the field is left null
			// after the method returns, even if a subclass throws.
			graph = (LayoutGraph)localRoot.Graph;
			try
			{
				for (Edge edge = localRoot.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
				{
					Node child = edge.Target;
					ConnectorDirection modelDirection = DetermineChildConnector(child);
					// The subclass answers in model coordinates; for example, with Rot90 a model
					// North (0,-1) becomes real West (-1,0).
					ConnectorDirection realDirection = TranslateDirectionToReal(modelDirection);
					((IDataAcceptor)connectorMap).Set(child, realDirection);
				}
			}
			finally
			{
				graph = null;
			}
		}

		/// <summary>
		/// Takes the target port constraint of the first incoming edge, falls back to PortSide.Any
		/// when that edge has none or the node has no incoming edge, then maps the result into
		/// model coordinates.
		/// </summary>
		protected virtual PortConstraint GetParentPortConstraint(Node node)
		{
			Edge inEdge = node.FirstInEdge;
			PortConstraint portConstraint;
			if (inEdge != null)
			{
				portConstraint = PortConstraint.GetTargetPortConstraint(graph, inEdge);
				if (portConstraint == null)
				{
					portConstraint = PortConstraint.Create(PortSide.Any);
				}
			}
			else
			{
				portConstraint = PortConstraint.Create(PortSide.Any);
			}
			return TranslatePortConstraint(portConstraint);
		}

		/// <summary>
		/// Only the four fixed sides are rotated; any other constraint is returned unchanged. The
		/// side vector is multiplied by the inverse matrix, which maps a real side to its model
		/// side: with Rot90, real North (0,-1) times Rot270 gives (1,0), so model East.
		/// </summary>
		private PortConstraint TranslatePortConstraint(PortConstraint portConstraint)
		{
			Vector side;
			if (portConstraint.IsAtNorth)
			{
				side = Vector.North;
			}
			else if (portConstraint.IsAtEast)
			{
				side = Vector.East;
			}
			else if (portConstraint.IsAtSouth)
			{
				side = Vector.South;
			}
			else if (portConstraint.IsAtWest)
			{
				side = Vector.West;
			}
			else
			{
				return portConstraint;
			}
			Vector translated = side.Multiply(modificationMatrix.GetInverse());
			if (translated.Equals(Vector.North))
			{
				return PortConstraint.Create(PortSide.North);
			}
			if (translated.Equals(Vector.East))
			{
				return PortConstraint.Create(PortSide.East);
			}
			if (translated.Equals(Vector.South))
			{
				return PortConstraint.Create(PortSide.South);
			}
			if (translated.Equals(Vector.West))
			{
				return PortConstraint.Create(PortSide.West);
			}
			throw new Exception("Should not reach... " + portConstraint);
		}

		/// <summary>
		/// Maps a compass direction through a matrix by row-vector multiplication. None and Any
		/// pass through unchanged, and any other value not listed throws. Each of the eight
		/// predefined matrices sends a compass vector onto a compass vector, so for them one of the
		/// four checks below matches.
		/// </summary>
		private static ConnectorDirection TranslateDirection(ConnectorDirection direction, Matrix matrix)
		{
			Vector vector;
			switch (direction)
			{
				case ConnectorDirection.North:
					vector = Vector.North;
					break;
				case ConnectorDirection.East:
					vector = Vector.East;
					break;
				case ConnectorDirection.South:
					vector = Vector.South;
					break;
				case ConnectorDirection.West:
					vector = Vector.West;
					break;
				case ConnectorDirection.None:
					return ConnectorDirection.None;
				case ConnectorDirection.Any:
					return ConnectorDirection.Any;
				default:
					throw new ArgumentException("Not implemented for " + (sbyte)direction);
			}
			Vector translated = vector.Multiply(matrix);
			if (translated.Equals(Vector.North))
			{
				return ConnectorDirection.North;
			}
			if (translated.Equals(Vector.East))
			{
				return ConnectorDirection.East;
			}
			if (translated.Equals(Vector.South))
			{
				return ConnectorDirection.South;
			}
			if (translated.Equals(Vector.West))
			{
				return ConnectorDirection.West;
			}
			throw new Exception("Should not reach... " + (sbyte)direction);
		}

		protected virtual ConnectorDirection TranslateDirectionToReal(ConnectorDirection direction)
		{
			// Model to real uses the matrix itself; TranslateDirectionToModel uses its inverse, so
			// the two calls undo each other.
			return TranslateDirection(direction, modificationMatrix);
		}

		protected virtual ConnectorDirection TranslateDirectionToModel(ConnectorDirection direction)
		{
			return TranslateDirection(direction, modificationMatrix.GetInverse());
		}

		public virtual TreeLayouter.SubtreeShape PlaceSubtree(IDataProvider subtreeShapeProvider, IDataProvider nodeShapeProvider, LayoutGraph graph, Node localRoot, ConnectorDirection parentConnectorDirection)
		{
			this.nodeShapeProvider = nodeShapeProvider;
			this.subtreeShapeProvider = subtreeShapeProvider;
			this.graph = graph;
			try
			{
				// A new list per call, so the shapes recorded by CreateNodeShape belong to this
				// placement only.
				createdShapes = new ObjectList();
				// The parent direction arrives in real coordinates and is converted to the model
				// frame before the subclass sees it.
				RotatedSubtreeShape shape = PlaceSubtreeOfNode(localRoot, TranslateDirectionToModel(parentConnectorDirection));
				// Writes the rotated working geometry back into the wrapped original shape, so the
				// returned shape carries the final placement in real coordinates.
				shape.UpdateOriginalShape();
				return shape.GetOriginalShape();
			}
			finally
			{
				this.nodeShapeProvider = null;
				this.subtreeShapeProvider = null;
				this.graph = null;
			}
		}

		public virtual Matrix ModificationMatrix
		{
			get
			{
				return modificationMatrix;
			}
		}

		public virtual IComparer CreateComparer()
		{
			ChildOrderComparers.CoordinateComparer comparer;
			// An m00 of 0 marks the axis-swapping matrices (Rot90, Rot270 and both diagonal
			// mirrors), which get a comparer built with true; the others get false. The order is
			// reversed when the relevant column sums below zero: Rot90 column 1 is (-1,0), so it
			// is reversed; Rot270 column 1 is (1,0), so it is not; Rot180 and MirrorVertical
			// column 0 is (-1,0), so they are reversed.
			if (modificationMatrix.Get(0, 0) == 0d)
			{
				comparer = new ChildOrderComparers.CoordinateComparer(true);
				if (modificationMatrix.GetColumn(1).Sum() < 0d)
				{
					comparer.SetDirection(-1);
				}
			}
			else
			{
				comparer = new ChildOrderComparers.CoordinateComparer(false);
				if (modificationMatrix.GetColumn(0).Sum() < 0d)
				{
					comparer.SetDirection(-1);
				}
			}
			return comparer;
		}

		/// <summary>
		/// Translates a point with the inverse of the given matrix.
		/// </summary>
		public static YPoint TranslatePoint(Matrix matrix, YPoint point)
		{
			// Null stays null. The point is multiplied by the inverse, taking real into model
			// coordinates; with Rot90, the point (10,0) times Rot270 gives (0,10).
			if (point == null)
			{
				return null;
			}
			Vector vector = Vector.Create(point.X, point.Y);
			Vector translated = vector.Multiply(matrix.GetInverse());
			return new YPoint(translated.Get(0), translated.Get(1));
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

		public virtual IComparer CreateFromSketchComparer()
		{
			return CreateComparer();
		}

		/// <summary>
		/// A 2x2 matrix describing a rotation or mirroring of the coordinate system.
		/// </summary>
		public class Matrix
		{
			/// <summary>
			/// Eight shared instances; Multiply and GetInverse return one of these, so they can be
			/// compared by reference.
			/// </summary>
			public static readonly Matrix Default;
			public static readonly Matrix Rot90;
			public static readonly Matrix Rot180;
			public static readonly Matrix Rot270;
			public static readonly Matrix MirrorHorizontal;
			public static readonly Matrix MirrorVertical;
			public static readonly Matrix MirrorAntiDiagonal;
			public static readonly Matrix MirrorDiagonal;
			public static readonly IObjectList All;

			/// <summary>
			/// values[row][column], so m01 is row 0, column 1; the row and column vectors are built
			/// once in the constructor.
			/// </summary>
			private readonly double[][] values;
			internal Matrix inverse;
			private Vector[] columns;
			private Vector[] rows;

			/// <summary>
			/// Exact-value linear search over All; values that match none of the eight throw.
			/// </summary>
			private static Matrix Find(double m00, double m01, double m10, double m11)
			{
				for (int index = 0; index < All.Count; index++)
				{
					Matrix matrix = (Matrix)All.Get(index);
					if (matrix.Get(0, 0) == m00 && matrix.Get(1, 0) == m10 && matrix.Get(0, 1) == m01 && matrix.Get(1, 1) == m11)
					{
						return matrix;
					}
				}
				throw new ArgumentException("No matrix found for the values " + m00 + " " + m01 + " " + m10 + " " + m11);
			}

			/// <summary>
			/// All must be filled before Multiply is used, since Multiply relies on Find. Rot90 and
			/// Rot270 invert each other, and the other six are their own inverses; for example,
			/// Rot180 applied twice gives Default.
			/// </summary>
			static Matrix()
			{
				Default = new Matrix(1d, 0d, 0d, 1d);
				Rot90 = new Matrix(0d, -1d, 1d, 0d);
				Rot180 = new Matrix(-1d, 0d, 0d, -1d);
				Rot270 = new Matrix(0d, 1d, -1d, 0d);
				MirrorHorizontal = new Matrix(1d, 0d, 0d, -1d);
				MirrorVertical = new Matrix(-1d, 0d, 0d, 1d);
				MirrorAntiDiagonal = new Matrix(0d, -1d, -1d, 0d);
				MirrorDiagonal = new Matrix(0d, 1d, 1d, 0d);
				IObjectList matrices = new ObjectList(10);
				matrices.Add(Default);
				matrices.Add(Rot90);
				matrices.Add(Rot180);
				matrices.Add(Rot270);
				matrices.Add(MirrorHorizontal);
				matrices.Add(MirrorVertical);
				matrices.Add(MirrorAntiDiagonal);
				matrices.Add(MirrorDiagonal);
				All = Lists.Unmodifiable(matrices);
				Default.inverse = Default;
				Rot90.inverse = Rot270;
				Rot270.inverse = Rot90;
				Rot180.inverse = Rot180;
				MirrorHorizontal.inverse = MirrorHorizontal;
				MirrorVertical.inverse = MirrorVertical;
				MirrorAntiDiagonal.inverse = MirrorAntiDiagonal;
				MirrorDiagonal.inverse = MirrorDiagonal;
			}

			/// <summary>
			/// columns[0] is (m00, m10) and columns[1] is (m01, m11); inverse is not set here, only
			/// in the static constructor.
			/// </summary>
			internal Matrix(double m00, double m01, double m10, double m11)
			{
				values = new double[2][];
				values[0] = new double[2];
				values[1] = new double[2];
				values[0][0] = m00;
				values[0][1] = m01;
				values[1][0] = m10;
				values[1][1] = m11;
				columns = new Vector[]
				{
					Vector.Create(new double[] { values[0][0], values[1][0] }),
					Vector.Create(new double[] { values[0][1], values[1][1] })
				};
				rows = new Vector[]
				{
					Vector.Create(values[0]),
					Vector.Create(values[1])
				};
			}

			internal virtual double Get(int row, int column)
			{
				return values[row][column];
			}

			internal virtual Vector GetRow(int row)
			{
				return rows[row];
			}

			internal virtual Vector GetColumn(int column)
			{
				return columns[column];
			}

			/// <summary>
			/// Ordinary 2x2 product, mapped back onto the shared instance with the same values:
			/// Rot90 times Rot90 gives (-1,0;0,-1), returned as Rot180. Entries that come out as
			/// -0.0 still match, because -0.0 == 0.0.
			/// </summary>
			public virtual Matrix Multiply(Matrix other)
			{
				double m00 = GetRow(0).Dot(other.GetColumn(0));
				double m01 = GetRow(0).Dot(other.GetColumn(1));
				double m10 = GetRow(1).Dot(other.GetColumn(0));
				double m11 = GetRow(1).Dot(other.GetColumn(1));
				return Find(m00, m01, m10, m11);
			}

			public override string ToString()
			{
				StringBuilder sb = new StringBuilder("Matrix:\n");
				for (int row = 0; row < values.Length; row++)
				{
					double[] rowValues = values[row];
					sb.Append(row).Append(": ");
					for (int column = 0; column < rowValues.Length; column++)
					{
						sb.Append(rowValues[column]);
						sb.Append(' ');
					}
					sb.Append('\n');
				}
				return sb.ToString();
			}

			internal virtual Matrix GetInverse()
			{
				return inverse;
			}

			/// <summary>
			/// Compares the row vectors by value, unlike reference equality on the shared
			/// instances.
			/// </summary>
			public virtual bool HasSameValues(Matrix other)
			{
				return rows[0].Equals(other.rows[0]) && rows[1].Equals(other.rows[1]);
			}
		}

		/// <summary>
		/// A vector, also used to describe the four compass directions.
		/// </summary>
		internal sealed class Vector
		{
			private readonly double[] values;
			/// <summary>
			/// NaN means "not yet computed"; Sum fills it on first use and then returns the cached
			/// value.
			/// </summary>
			private double sum = double.NaN;

			private Vector(double[] values)
			{
				this.values = values;
			}

			private Vector(double x, double y) : this(new double[] { x, y })
			{
			}

			internal double Dot(Vector other)
			{
				double result = 0d;
				for (int index = 0; index < values.Length; index++)
				{
					result += values[index] * other.Get(index);
				}
				return result;
			}

			internal double Get(int index)
			{
				return values[index];
			}

			/// <summary>
			/// Row vector times matrix: x is the dot product with column 0 and y with column 1;
			/// North (0,-1) times Rot90 gives (-1,0), which Create returns as West.
			/// </summary>
			internal Vector Multiply(Matrix matrix)
			{
				double x = Dot(matrix.GetColumn(0));
				double y = Dot(matrix.GetColumn(1));
				return Create(x, y);
			}

			/// <summary>
			/// Value equality over the array, so a vector equals the shared compass instance with
			/// the same values even if it is a different object.
			/// </summary>
			public override bool Equals(object obj)
			{
				if ((object)this == obj)
				{
					return true;
				}
				if (obj == null)
				{
					return false;
				}
				if (GetType() != obj.GetType())
				{
					return false;
				}
				Vector other = (Vector)obj;
				return ArrayUtil.AreEqual(values, other.values);
			}

			public override string ToString()
			{
				StringBuilder sb = new StringBuilder("Vector:\n");
				for (int index = 0; index < values.Length; index++)
				{
					sb.Append(values[index]).Append(' ');
				}
				// Reference comparisons; these labels appear only for the shared instances that
				// Create hands out.
				if (this == North)
				{
					sb.Append("\n NORTH");
				}
				if (this == East)
				{
					sb.Append("\n EAST");
				}
				if (this == South)
				{
					sb.Append("\n SOUTH");
				}
				if (this == West)
				{
					sb.Append("\n WEST");
				}
				return sb.ToString();
			}

			internal Vector Multiply(double factor)
			{
				double[] result = new double[values.Length];
				for (int index = 0; index < values.Length; index++)
				{
					result[index] = values[index] * factor;
				}
				return Create(result);
			}

			/// <summary>
			/// Negative for North and West and positive for East and South; callers use the sign to
			/// pick the operand order or the min/max merge.
			/// </summary>
			internal double Sum()
			{
				if (double.IsNaN(sum))
				{
					sum = 0d;
					for (int index = 0; index < values.Length; index++)
					{
						sum += values[index];
					}
				}
				return sum;
			}

			/// <summary>
			/// Index order 0 North, 1 East, 2 South, 3 West matches
			/// RotatedSubtreeShape.GetBorderLine. Because this uses reference equality, only the
			/// shared instances are recognised.
			/// </summary>
			internal int ToDirection()
			{
				if (this == North)
				{
					return 0;
				}
				if (this == East)
				{
					return 1;
				}
				if (this == South)
				{
					return 2;
				}
				if (this == West)
				{
					return 3;
				}
				throw new ArgumentException("not a direction " + this);
			}

			internal static Vector FromDirection(int direction)
			{
				if (direction == 0)
				{
					return North;
				}
				if (direction == 1)
				{
					return East;
				}
				if (direction == 2)
				{
					return South;
				}
				if (direction == 3)
				{
					return West;
				}
				throw new ArgumentException("Invalid direction " + direction);
			}

			/// <summary>
			/// Two-element arrays go through the overload that returns shared instances; other
			/// lengths wrap the given array as is.
			/// </summary>
			internal static Vector Create(double[] values)
			{
				if (values.Length == 2)
				{
					return Create(values[0], values[1]);
				}
				return new Vector(values);
			}

			/// <summary>
			/// Returns the shared Zero or compass instance when the values match exactly, otherwise
			/// a new vector; since 0.0 == -0.0, a result like (-0,-1) still comes back as North.
			/// </summary>
			internal static Vector Create(double x, double y)
			{
				if (Zero.values[0] == x && Zero.values[1] == y)
				{
					return Zero;
				}
				if (North.values[0] == x && North.values[1] == y)
				{
					return North;
				}
				if (East.values[0] == x && East.values[1] == y)
				{
					return East;
				}
				if (South.values[0] == x && South.values[1] == y)
				{
					return South;
				}
				if (West.values[0] == x && West.values[1] == y)
				{
					return West;
				}
				return new Vector(x, y);
			}

			internal static Vector Create(YPoint point)
			{
				return Create(point.X, point.Y);
			}

			/// <summary>
			/// y grows downward here: North is (0,-1) and South is (0,1).
			/// </summary>
			internal static readonly Vector North = new Vector(0d, -1d);
			internal static readonly Vector East = new Vector(1d, 0d);
			internal static readonly Vector South = new Vector(0d, 1d);
			internal static readonly Vector West = new Vector(-1d, 0d);
			internal static readonly Vector Zero = new Vector(0d, 0d);
		}

		/// <summary>
		/// Places the root of a subtree relative to the shapes of its children.
		/// </summary>
		public abstract class RootAlignment
		{
			/// <summary>
			/// Implementations shift the root shape only horizontally in the model frame;
			/// childrenBounds is the union built by GetBounds.
			/// </summary>
			protected abstract void AlignRoot(RotatedSubtreeShape rootShape, IObjectList children, Rectangle2D childrenBounds, double spacing);

			internal void Align(RotatedSubtreeShape rootShape, IObjectList children, double spacing)
			{
				AlignRoot(rootShape, children, GetBounds(children), spacing);
			}

			/// <summary>
			/// Starts from an x and y of double.MaxValue as an "unset" marker with zero size and
			/// grows to the union. For example, x ranges [0,10] then [-5,3] give first x 0, width
			/// 10, then width 10+5=15 at x -5, so the right edge stays 10. An empty list returns
			/// the marker rectangle.
			/// </summary>
			protected static Rectangle2D GetBounds(IObjectList shapes)
			{
				Rectangle2D.Double bounds = new Rectangle2D.Double(double.MaxValue, double.MaxValue, 0d, 0d);
				IObjectIterator it = ((IObjectCollection)shapes).Iterator();
				while (it.HasNext)
				{
					RotatedSubtreeShape shape = (RotatedSubtreeShape)it.Next();
					double minX = shape.GetMinX();
					if (minX < bounds.x)
					{
						if (bounds.x != double.MaxValue)
						{
							bounds.width += bounds.x - minX;
						}
						bounds.x = minX;
					}
					double minY = shape.GetMinY();
					if (minY < bounds.y)
					{
						if (bounds.y != double.MaxValue)
						{
							bounds.height += bounds.y - minY;
						}
						bounds.y = minY;
					}
					double maxX = shape.GetMaxX();
					if (maxX > bounds.x + bounds.width)
					{
						bounds.width = maxX - bounds.x;
					}
					double maxY = shape.GetMaxY();
					if (maxY > bounds.y + bounds.height)
					{
						bounds.height = maxY - bounds.y;
					}
				}
				return bounds;
			}

			protected RootAlignment()
			{
			}

			public static readonly RootAlignment Center = new CenterAlignment();
			public static readonly RootAlignment Median = new MedianAlignment();
			public static readonly RootAlignment Left = new LeftAlignment();
			public static readonly RootAlignment Right = new RightAlignment();
			public static readonly RootAlignment Leading = new LeadingAlignment();
			public static readonly RootAlignment Trailing = new TrailingAlignment();
			public static readonly RootAlignment CenterOverChildren = new CenterOverChildrenAlignment();
			public static readonly RootAlignment[] All = new RootAlignment[] { Center, CenterOverChildren, Left, Leading, Trailing, Right };

			private sealed class CenterAlignment : RootAlignment
			{
				public CenterAlignment()
				{
				}

				protected override void AlignRoot(RotatedSubtreeShape rootShape, IObjectList children, Rectangle2D childrenBounds, double spacing)
				{
					// Puts the centre of the root's core bounds on the centre of the children's
					// bounds; a core centre of 10 and a children centre of 40 shift the root by
					// 30.
					rootShape.ShiftHorizontally(-rootShape.GetCoreBounds().CenterX + childrenBounds.CenterX);
				}
			}

			private sealed class MedianAlignment : RootAlignment
			{
				public MedianAlignment()
				{
				}

				protected override void AlignRoot(RotatedSubtreeShape rootShape, IObjectList children, Rectangle2D childrenBounds, double spacing)
				{
					Node root = rootShape.GetOriginalShape().GetRoot();
					IGraphLayout layout = (IGraphLayout)root.Graph;
					double median;
					// Children are taken in list order: an odd count uses the middle child's
					// connector x, and an even count uses the mean of the two middle ones (indices
					// 1 and 2 for four children).
					if (children.Count % 2 == 0)
					{
						RotatedSubtreeShape upper = (RotatedSubtreeShape)children.Get(children.Count / 2);
						RotatedSubtreeShape lower = (RotatedSubtreeShape)children.Get(children.Count / 2 - 1);
						median = (upper.GetConnectorX() + lower.GetConnectorX()) / 2d;
					}
					else
					{
						RotatedSubtreeShape middle = (RotatedSubtreeShape)children.Get(children.Count / 2);
						median = middle.GetConnectorX();
					}
					// The root's centre comes from its node layout viewed through the inverse
					// matrix, not from the shape's bounds.
					RotatedNodeLayout rootLayout = new RotatedNodeLayout(rootShape.GetModificationMatrix().GetInverse(), layout.GetNodeLayout(root));
					rootShape.ShiftHorizontally(-rootLayout.GetCenterX() + median);
				}
			}

			private sealed class LeftAlignment : RootAlignment
			{
				public LeftAlignment()
				{
				}

				protected override void AlignRoot(RotatedSubtreeShape rootShape, IObjectList children, Rectangle2D childrenBounds, double spacing)
				{
					// The shape's min x becomes the children's min x minus the core width minus
					// spacing; children starting at 0 with a core width of 30 and spacing 20 give
					// -50.
					rootShape.ShiftHorizontally(-rootShape.GetMinX() + childrenBounds.MinX - rootShape.GetCoreBounds().Width - spacing);
				}
			}

			private sealed class RightAlignment : RootAlignment
			{
				public RightAlignment()
				{
				}

				protected override void AlignRoot(RotatedSubtreeShape rootShape, IObjectList children, Rectangle2D childrenBounds, double spacing)
				{
					// The shape's min x lands spacing units to the right of the children's max x.
					rootShape.ShiftHorizontally(-rootShape.GetMinX() + (childrenBounds.MaxX + spacing));
				}
			}

			private sealed class LeadingAlignment : RootAlignment
			{
				public LeadingAlignment()
				{
				}

				protected override void AlignRoot(RotatedSubtreeShape rootShape, IObjectList children, Rectangle2D childrenBounds, double spacing)
				{
					rootShape.ShiftHorizontally(-rootShape.GetMinX() + childrenBounds.MinX);
				}
			}

			private sealed class TrailingAlignment : RootAlignment
			{
				public TrailingAlignment()
				{
				}

				protected override void AlignRoot(RotatedSubtreeShape rootShape, IObjectList children, Rectangle2D childrenBounds, double spacing)
				{
					// The shape's min x is placed one core width left of the children's max x; a
					// max x of 100 with a core width of 30 gives 70.
					rootShape.ShiftHorizontally(-rootShape.GetMinX() + childrenBounds.MaxX - rootShape.GetCoreBounds().Width);
				}
			}

			private sealed class CenterOverChildrenAlignment : RootAlignment
			{
				public CenterOverChildrenAlignment()
				{
				}

				/// <summary>
				/// Uses only the direct children's node boxes, read from the graph's layout, not
				/// whole subtrees and not the children list. Child nodes spanning 0..30 and 50..80
				/// with a root shape 20 wide give min x (0+80)/2-10 = 30.
				/// </summary>
				protected override void AlignRoot(RotatedSubtreeShape rootShape, IObjectList children, Rectangle2D childrenBounds, double spacing)
				{
					Matrix matrix = rootShape.GetModificationMatrix();
					Node root = rootShape.GetOriginalShape().GetRoot();
					IGraphLayout layout = (IGraphLayout)root.Graph;
					double minX = double.MaxValue;
					double maxX = double.MinValue;
					for (Edge edge = root.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
					{
						Node child = edge.Target;
						RotatedNodeLayout childLayout = new RotatedNodeLayout(matrix.inverse, layout.GetNodeLayout(child));
						double x = childLayout.GetX();
						double width = childLayout.GetWidth();
						if (x < minX)
						{
							minX = x;
						}
						if (x + width > maxX)
						{
							maxX = x + width;
						}
					}
					double rootWidth = rootShape.GetWidth();
					double targetX = (minX + maxX) / 2d - rootWidth / 2d;
					rootShape.ShiftHorizontally(-rootShape.GetMinX() + targetX);
				}
			}
		}
	}
}
