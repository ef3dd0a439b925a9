using System;
using System.Collections.Generic;
using System.Text;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Tree
{
	/// <summary>
	/// Base class for node placers that place a subtree in a model coordinate system, where the
	/// children lie below their parent, and turn the result into the real coordinate system with a
	/// modification matrix (one of the rotations and mirrorings in <see cref="Matrix"/>).
	/// </summary>
	/// <remarks>
	/// Subclasses implement <see cref="PlaceSubtree(Node, ParentConnectorDirection)"/> and
	/// <see cref="DetermineChildConnector(Node)"/> in model terms; this class translates the
	/// directions, port constraints and shapes in both directions.
	/// </remarks>
	public abstract class RotatableNodePlacerBase : INodePlacer, IFromSketchNodePlacer
	{
		/// <summary>
		/// The graph of the current PlaceSubtree or DetermineChildConnectors call.
		/// </summary>
		protected LayoutGraph graph;

		protected readonly Matrix modificationMatrix;

		protected IDataProvider nodeShapeProvider;

		protected IDataProvider subtreeShapeProvider;

		/// <summary>
		/// Every shape made by GetSubtreeShape during one PlaceSubtree call, that is the shapes of
		/// the children that the root is aligned with and merged with. A fresh list is made at the
		/// start of each call.
		/// </summary>
		protected IList<object> createdChildren;

		/// <summary>
		/// The default spacing is 20.
		/// </summary>
		internal double spacing = 20d;

		/// <summary>The modification matrix under the name some placers use.</summary>
		internal Matrix matrix
		{
			get { return modificationMatrix; }
		}

		protected RotatableNodePlacerBase(Matrix modificationMatrix)
		{
			this.modificationMatrix = modificationMatrix;
		}

		/// <summary>
		/// Places the subtree of the local root in the model coordinate system. The parent
		/// connector direction has already been translated into model terms.
		/// </summary>
		protected abstract RotatedSubtreeShape PlaceSubtree(Node localRoot, ParentConnectorDirection parentConnectorDirection);

		/// <summary>
		/// Returns the connector direction of the given child in model terms.
		/// </summary>
		protected abstract ParentConnectorDirection DetermineChildConnector(Node child);

		/// <summary>
		/// By default no processor is needed.
		/// </summary>
		public virtual IProcessor CreateProcessor(TreeLayout layouter, LayoutGraph graph, Node currentRoot)
		{
			return null;
		}

		/// <summary>
		/// Stores the connector direction of each child of the local root, translated into the
		/// real coordinate system, as an int in the connector map.
		/// </summary>
		public virtual void DetermineChildConnectors(Node localRoot, IDataMap connectorMap)
		{
			// The graph is taken from the root, because this runs before PlaceSubtree has set it.
			graph = (LayoutGraph)localRoot.Graph;
			try
			{
				for (Edge edge = localRoot.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
				{
					Node child = edge.Target;
					connectorMap.SetInt(child, TranslateDirectionToReal(DetermineChildConnector(child)));
				}
			}
			finally
			{
				graph = null;
			}
		}

		/// <summary>
		/// Sets the providers and the graph for the subclass, lets it place the subtree in model
		/// terms and writes the result back into the original (real) shape.
		/// </summary>
		public virtual TreeLayout.SubtreeShape PlaceSubtree(IDataProvider nodeShapeProvider, IDataProvider subtreeShapeProvider, LayoutGraph graph, Node localRoot, ParentConnectorDirection parentConnectorDirection)
		{
			this.nodeShapeProvider = nodeShapeProvider;
			this.subtreeShapeProvider = subtreeShapeProvider;
			this.graph = graph;
			createdChildren = new ObjectArrayList();
			// The direction arrives in real terms and is turned into model terms first, so the
			// subclass always works in the reference orientation.
			RotatedSubtreeShape shape = PlaceSubtree(localRoot, (ParentConnectorDirection)TranslateDirectionToModel(parentConnectorDirection));
			shape.UpdateOriginalShape();
			return shape.GetOriginalShape();
		}

		/// <summary>
		/// The source point of the edge in model coordinates.
		/// </summary>
		protected virtual YPoint GetSourcePointAbs(Edge edge)
		{
			return TranslatePoint(modificationMatrix, graph.GetSourcePointAbs(edge));
		}

		/// <summary>
		/// The shape of the node alone, in model coordinates.
		/// </summary>
		protected virtual RotatedSubtreeShape GetNodeShape(Node node)
		{
			return new RotatedSubtreeShape(modificationMatrix, (TreeLayout.SubtreeShape)nodeShapeProvider.Get(node));
		}

		/// <summary>
		/// The shape of the whole subtree of the node, in model coordinates. Unlike GetNodeShape,
		/// every shape made here is recorded in createdChildren.
		/// </summary>
		protected virtual RotatedSubtreeShape GetSubtreeShape(Node node)
		{
			RotatedSubtreeShape shape = new RotatedSubtreeShape(modificationMatrix, (TreeLayout.SubtreeShape)subtreeShapeProvider.Get(node));
			createdChildren.Add(shape);
			return shape;
		}

		/// <summary>
		/// Creates the router for the edge from the local root to the child whose subtree has the
		/// given shape.
		/// </summary>
		internal virtual RoutingBoundCollection.EdgeRoutingBounds CreateChildEdgeRouter(Edge edge, RotatedSubtreeShape childShape)
		{
			return new RoutingBoundCollection.EdgeRoutingBounds(modificationMatrix, graph, edge, childShape);
		}

		/// <summary>
		/// Creates the router for the parent edge of the node, bounded by the node's own shape and
		/// the shape of its whole subtree.
		/// </summary>
		internal virtual RoutingBoundCollection.SubtreeRoutingBounds CreateTargetRouter(Node node, RotatedSubtreeShape subtreeShape)
		{
			return new RoutingBoundCollection.SubtreeRoutingBounds(GetNodeShape(node), subtreeShape);
		}

		/// <summary>
		/// The target port constraint of the node's parent edge in model terms. Without a parent
		/// edge or constraint an Any constraint is returned.
		/// </summary>
		protected virtual PortConstraint GetPortConstraint(Node node)
		{
			Edge inEdge = node.FirstInEdge;
			PortConstraint constraint = null;
			if (inEdge != null)
			{
				constraint = PortConstraint.GetTPC(graph, inEdge);
			}
			if (constraint == null)
			{
				constraint = PortConstraint.Create(PortSide.Any);
			}
			return TranslatePortConstraint(constraint);
		}

		/// <summary>
		/// Only the four sides are turned, with the inverse matrix (real to model); other
		/// constraints come back unchanged.
		/// </summary>
		private PortConstraint TranslatePortConstraint(PortConstraint constraint)
		{
			ApproachResult side;
			if (constraint.AtNorth)
			{
				side = ApproachResult.North;
			}
			else if (constraint.AtEast)
			{
				side = ApproachResult.East;
			}
			else if (constraint.AtSouth)
			{
				side = ApproachResult.South;
			}
			else if (constraint.AtWest)
			{
				side = ApproachResult.West;
			}
			else
			{
				return constraint;
			}
			switch (side.MultiplyBy(modificationMatrix.Inverse()).GetDirectionIndex())
			{
				case 0:
					return PortConstraint.Create(PortSide.North, constraint.Strong);
				case 1:
					return PortConstraint.Create(PortSide.East, constraint.Strong);
				case 2:
					return PortConstraint.Create(PortSide.South, constraint.Strong);
				default:
					return PortConstraint.Create(PortSide.West, constraint.Strong);
			}
		}

		/// <summary>
		/// None (-2) and Any (-1) have no geometric meaning and pass through; the four sides are
		/// multiplied with the matrix. For example, North (0,-1) times Rot90 gives (-1,0), West.
		/// </summary>
		private static sbyte TranslateDirection(ParentConnectorDirection direction, Matrix matrix)
		{
			switch (direction)
			{
				case ParentConnectorDirection.None:
				case ParentConnectorDirection.Any:
					return (sbyte)direction;
				case ParentConnectorDirection.North:
				case ParentConnectorDirection.East:
				case ParentConnectorDirection.South:
				case ParentConnectorDirection.West:
					return (sbyte)ApproachResult.FromDirection((int)direction).MultiplyBy(matrix).GetDirectionIndex();
				default:
					throw new ArgumentException("Not implemented for " + (sbyte)direction);
			}
		}

		/// <summary>
		/// Translates a direction from the model into the real coordinate system.
		/// </summary>
		protected virtual sbyte TranslateDirectionToReal(ParentConnectorDirection direction)
		{
			return TranslateDirection(direction, modificationMatrix);
		}

		/// <summary>
		/// Translates a direction from the real into the model coordinate system.
		/// </summary>
		protected virtual sbyte TranslateDirectionToModel(ParentConnectorDirection direction)
		{
			return TranslateDirection(direction, modificationMatrix.Inverse());
		}

		public virtual Matrix ModificationMatrix
		{
			get
			{
				return modificationMatrix;
			}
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

		/// <summary>
		/// Orders the out-edges by the position of their targets along the axis on which the
		/// children are lined up in real coordinates: x for the unturned matrices, y for those
		/// that swap the axes; a flipped axis reverses the order.
		/// </summary>
		public virtual IComparer<object> CreateComparer()
		{
			if (modificationMatrix.Get(0, 0) == 0d)
			{
				return new TargetCoordinateComparer(true, modificationMatrix.GetCol(1).GetSum() < 0d ? -1 : 1);
			}
			return new TargetCoordinateComparer(false, modificationMatrix.GetCol(0).GetSum() < 0d ? -1 : 1);
		}

		public virtual IComparer<object> CreateFromSketchComparer()
		{
			return CreateComparer();
		}

		/// <summary>
		/// Translates a point from the real into the model coordinate system of the given matrix,
		/// that is multiplies it with the inverse. A null point gives null.
		/// </summary>
		public static YPoint TranslatePoint(Matrix matrix, YPoint point)
		{
			if (point == null)
			{
				return null;
			}
			ApproachResult translated = ApproachResult.FromPoint(point).MultiplyBy(matrix.Inverse());
			return new YPoint(translated.GetComponent(0), translated.GetComponent(1));
		}

		/// <summary>
		/// Compares edges by the center of their targets on one axis.
		/// </summary>
		private sealed class TargetCoordinateComparer : IComparer<object>
		{
			private readonly bool useY;
			private readonly int sign;

			internal TargetCoordinateComparer(bool useY, int sign)
			{
				this.useY = useY;
				this.sign = sign;
			}

			public int Compare(object o1, object o2)
			{
				Node target1 = ((Edge)o1).Target;
				Node target2 = ((Edge)o2).Target;
				LayoutGraph layoutGraph = (LayoutGraph)target1.Graph;
				double c1 = useY ? layoutGraph.GetCenterY(target1) : layoutGraph.GetCenterX(target1);
				double c2 = useY ? layoutGraph.GetCenterY(target2) : layoutGraph.GetCenterX(target2);
				return sign * c1.CompareTo(c2);
			}
		}

		/// <summary>
		/// A 2x2 matrix for one of the eight rotations and mirrorings. Points are row vectors
		/// multiplied from the left, so x' = x·m00 + y·m10 and y' = x·m01 + y·m11.
		/// </summary>
		public class Matrix
		{
			public static readonly Matrix Default;

			public static readonly Matrix Rot90;

			public static readonly Matrix Rot180;

			public static readonly Matrix Rot270;

			/// <summary>
			/// Mirrors at the horizontal axis (y flipped): children above the parent.
			/// </summary>
			public static readonly Matrix MirHor;

			/// <summary>
			/// Mirrors at the vertical axis (x flipped).
			/// </summary>
			public static readonly Matrix MirVert;

			/// <summary>
			/// MirHor followed by Rot90: children to the left of the parent.
			/// </summary>
			public static readonly Matrix MirHorRot90;

			/// <summary>
			/// MirVert followed by Rot90: children to the right of the parent.
			/// </summary>
			public static readonly Matrix MirVertRot90;

			private static readonly Matrix[] all;

			private readonly double[][] values;

			private Matrix inverse;

			private readonly ApproachResult[] columns;

			private readonly ApproachResult[] rows;

			/// <summary>
			/// Inverses are set by hand: Rot90 and Rot270 undo each other, every other matrix
			/// undoes itself.
			/// </summary>
			static Matrix()
			{
				Default = new Matrix(1d, 0d, 0d, 1d);
				Rot90 = new Matrix(0d, -1d, 1d, 0d);
				Rot180 = new Matrix(-1d, 0d, 0d, -1d);
				Rot270 = new Matrix(0d, 1d, -1d, 0d);
				MirHor = new Matrix(1d, 0d, 0d, -1d);
				MirVert = new Matrix(-1d, 0d, 0d, 1d);
				MirHorRot90 = new Matrix(0d, -1d, -1d, 0d);
				MirVertRot90 = new Matrix(0d, 1d, 1d, 0d);
				all = new Matrix[] { Default, Rot90, Rot180, Rot270, MirHor, MirVert, MirHorRot90, MirVertRot90 };
				Default.inverse = Default;
				Rot90.inverse = Rot270;
				Rot270.inverse = Rot90;
				Rot180.inverse = Rot180;
				MirHor.inverse = MirHor;
				MirVert.inverse = MirVert;
				MirHorRot90.inverse = MirHorRot90;
				MirVertRot90.inverse = MirVertRot90;
			}

			internal Matrix(double m00, double m01, double m10, double m11)
			{
				values = new double[][] { new double[] { m00, m01 }, new double[] { m10, m11 } };
				columns = new ApproachResult[] { ApproachResult.Create(m00, m10), ApproachResult.Create(m01, m11) };
				rows = new ApproachResult[] { ApproachResult.Create(m00, m01), ApproachResult.Create(m10, m11) };
			}

			/// <summary>
			/// Only the eight known matrices can be found; the entries are 0, 1 or -1, so exact
			/// comparison is sound.
			/// </summary>
			private static Matrix Find(double m00, double m01, double m10, double m11)
			{
				foreach (Matrix matrix in all)
				{
					if (matrix.Get(0, 0) == m00 && matrix.Get(0, 1) == m01 && matrix.Get(1, 0) == m10 && matrix.Get(1, 1) == m11)
					{
						return matrix;
					}
				}
				throw new ArgumentException("No matrix found for the values " + m00 + " " + m01 + " " + m10 + " " + m11);
			}

			internal virtual double Get(int row, int column)
			{
				return values[row][column];
			}

			internal virtual ApproachResult GetRow(int row)
			{
				return rows[row];
			}

			internal virtual ApproachResult GetCol(int column)
			{
				return columns[column];
			}

			/// <summary>
			/// The product, looked up among the known matrices, so products are shared instances.
			/// </summary>
			public virtual Matrix Multiply(Matrix other)
			{
				return Find(GetRow(0).Dot(other.GetCol(0)), GetRow(0).Dot(other.GetCol(1)), GetRow(1).Dot(other.GetCol(0)), GetRow(1).Dot(other.GetCol(1)));
			}

			public virtual Matrix Inverse()
			{
				return inverse;
			}

			/// <summary>
			/// Compares the values, not the instances.
			/// </summary>
			public virtual bool EqualValues(Matrix other)
			{
				return other != null && rows[0].Equals(other.rows[0]) && rows[1].Equals(other.rows[1]);
			}

			public override string ToString()
			{
				StringBuilder sb = new StringBuilder("Matrix:\n");
				for (int row = 0; row < values.Length; row++)
				{
					sb.Append(row).Append(": ");
					for (int column = 0; column < values[row].Length; column++)
					{
						sb.Append(values[row][column]).Append(' ');
					}
					sb.Append('\n');
				}
				return sb.ToString();
			}
		}

		/// <summary>
		/// A two-dimensional vector: a move, a point or one of the four directions North (0,-1),
		/// East (1,0), South (0,1) and West (-1,0); None is the zero vector. The directions are
		/// indexed 0 to 3 in that order, like the border lines of a subtree shape.
		/// </summary>
		public sealed class ApproachResult
		{
			private readonly double x;

			private readonly double y;

			private ApproachResult(double x, double y)
			{
				this.x = x;
				this.y = y;
			}

			public static readonly ApproachResult North = new ApproachResult(0d, -1d);

			public static readonly ApproachResult East = new ApproachResult(1d, 0d);

			public static readonly ApproachResult South = new ApproachResult(0d, 1d);

			public static readonly ApproachResult West = new ApproachResult(-1d, 0d);

			public static readonly ApproachResult None = new ApproachResult(0d, 0d);

			/// <summary>
			/// Returns the shared instance for the zero vector and the four directions.
			/// </summary>
			public static ApproachResult Create(double x, double y)
			{
				if (x == 0d && y == 0d)
				{
					return None;
				}
				if (x == 0d && y == -1d)
				{
					return North;
				}
				if (x == 1d && y == 0d)
				{
					return East;
				}
				if (x == 0d && y == 1d)
				{
					return South;
				}
				if (x == -1d && y == 0d)
				{
					return West;
				}
				return new ApproachResult(x, y);
			}

			public static ApproachResult FromPoint(YPoint point)
			{
				return Create(point.X, point.Y);
			}

			/// <summary>
			/// 0 North, 1 East, 2 South, 3 West.
			/// </summary>
			public static ApproachResult FromDirection(int direction)
			{
				switch (direction)
				{
					case 0:
						return North;
					case 1:
						return East;
					case 2:
						return South;
					case 3:
						return West;
					default:
						throw new ArgumentException("Invalid direction " + direction);
				}
			}

			/// <summary>
			/// The direction with the given index, relative to the model frame (same indices as
			/// FromDirection).
			/// </summary>
			public static ApproachResult RelativeDirectionFromInt(int direction)
			{
				return FromDirection(direction);
			}

			public int GetDirectionIndex()
			{
				if (Equals(North))
				{
					return 0;
				}
				if (Equals(East))
				{
					return 1;
				}
				if (Equals(South))
				{
					return 2;
				}
				if (Equals(West))
				{
					return 3;
				}
				throw new ArgumentException("not a direction " + this);
			}

			public double GetComponent(int index)
			{
				return index == 0 ? x : y;
			}

			public double Dot(ApproachResult other)
			{
				return x * other.x + y * other.y;
			}

			/// <summary>
			/// The row vector times the matrix.
			/// </summary>
			public ApproachResult MultiplyBy(Matrix matrix)
			{
				return Create(Dot(matrix.GetCol(0)), Dot(matrix.GetCol(1)));
			}

			public ApproachResult Times(double factor)
			{
				return Create(x * factor, y * factor);
			}

			public double GetSum()
			{
				return x + y;
			}

			/// <summary>
			/// For the directions: -1 for North and West (the min sides), 1 for East and South.
			/// </summary>
			public int GetSign()
			{
				return Math.Sign(GetSum());
			}

			public override bool Equals(object obj)
			{
				ApproachResult other = obj as ApproachResult;
				return other != null && other.x == x && other.y == y;
			}

			public override int GetHashCode()
			{
				return x.GetHashCode() * 31 + y.GetHashCode();
			}

			public override string ToString()
			{
				return "Vector: " + x + " " + y;
			}
		}

		/// <summary>
		/// Strategies that place the root of a subtree relative to the shapes of its children, in
		/// model coordinates (children below the root).
		/// </summary>
		public abstract class RootAlignment
		{
			/// <summary>
			/// Moves the root shape horizontally; the bounds of the children are computed once and
			/// passed in.
			/// </summary>
			protected abstract void PlaceParentHorizontal(RotatedSubtreeShape rootShape, IList<object> shapes, Rectangle2D shapeBounds, double spacing);

			internal void PerformAlignment(RotatedSubtreeShape rootShape, IList<object> shapes, double spacing)
			{
				PlaceParentHorizontal(rootShape, shapes, GetBounds(shapes), spacing);
			}

			internal void Call(RotatedSubtreeShape rootShape, IList<object> shapes, double spacing)
			{
				PerformAlignment(rootShape, shapes, spacing);
			}

			internal void DoAlign(RotatedSubtreeShape rootShape, IList<object> shapes, double spacing)
			{
				PerformAlignment(rootShape, shapes, spacing);
			}

			/// <summary>
			/// The union of the shapes' bounds; without shapes the rectangle starts at MaxValue
			/// with size zero.
			/// </summary>
			protected static Rectangle2D GetBounds(IList<object> shapes)
			{
				double minX = double.MaxValue;
				double minY = double.MaxValue;
				double maxX = double.MinValue;
				double maxY = double.MinValue;
				foreach (object item in shapes)
				{
					RotatedSubtreeShape shape = (RotatedSubtreeShape)item;
					minX = Math.Min(minX, shape.GetMinX());
					minY = Math.Min(minY, shape.GetMinY());
					maxX = Math.Max(maxX, shape.GetMaxX());
					maxY = Math.Max(maxY, shape.GetMaxY());
				}
				if (minX == double.MaxValue)
				{
					return new Rectangle2D(double.MaxValue, double.MaxValue, 0d, 0d);
				}
				return new Rectangle2D(minX, minY, maxX - minX, maxY - minY);
			}

			protected RootAlignment()
			{
			}

			/// <summary>
			/// The root's center over the center of the children's bounds.
			/// </summary>
			public static readonly RootAlignment Center = new CenterAlignment();

			/// <summary>
			/// The root's center over the median of the children's connectors.
			/// </summary>
			public static readonly RootAlignment Median = new MedianAlignment();

			/// <summary>
			/// The root left of the children, one spacing away.
			/// </summary>
			public static readonly RootAlignment LeadingOffset = new LeadingOffsetAlignment();

			/// <summary>
			/// The root right of the children, one spacing away.
			/// </summary>
			public static readonly RootAlignment TrailingOffset = new TrailingOffsetAlignment();

			/// <summary>
			/// The root's left side on the children's left side.
			/// </summary>
			public static readonly RootAlignment Leading = new LeadingAlignment();

			/// <summary>
			/// The root's right side on the children's right side.
			/// </summary>
			public static readonly RootAlignment Trailing = new TrailingAlignment();

			/// <summary>
			/// The root's center over the center of the children's nodes (not their subtrees).
			/// </summary>
			public static readonly RootAlignment CenterOverChildren = new CenterOverChildrenAlignment();

			/// <summary>
			/// The root's center over the connector of the child that its most critical out-edge
			/// (TreeLayout.CriticalEdgeDpKey) leads to, so that a critical path runs straight.
			/// </summary>
			public static readonly RootAlignment CriticalAlignment = new CriticalEdgeAlignment();

			public static readonly RootAlignment[] All = new RootAlignment[] { Center, CenterOverChildren, LeadingOffset, Leading, Trailing, TrailingOffset, Median };

			private sealed class CenterAlignment : RootAlignment
			{
				protected override void PlaceParentHorizontal(RotatedSubtreeShape rootShape, IList<object> shapes, Rectangle2D shapeBounds, double spacing)
				{
					rootShape.MoveX(-rootShape.GetCoreBounds().CenterX + shapeBounds.CenterX);
				}
			}

			private sealed class MedianAlignment : RootAlignment
			{
				protected override void PlaceParentHorizontal(RotatedSubtreeShape rootShape, IList<object> shapes, Rectangle2D shapeBounds, double spacing)
				{
					if (shapes.Count == 0)
					{
						return;
					}
					double median;
					// With an even number of children the two middle connectors are averaged.
					if (shapes.Count % 2 == 0)
					{
						RotatedSubtreeShape upper = (RotatedSubtreeShape)shapes[shapes.Count / 2];
						RotatedSubtreeShape lower = (RotatedSubtreeShape)shapes[shapes.Count / 2 - 1];
						median = (upper.GetConnectorX() + lower.GetConnectorX()) / 2d;
					}
					else
					{
						median = ((RotatedSubtreeShape)shapes[shapes.Count / 2]).GetConnectorX();
					}
					rootShape.MoveX(-rootShape.GetCoreBounds().CenterX + median);
				}
			}

			private sealed class LeadingOffsetAlignment : RootAlignment
			{
				protected override void PlaceParentHorizontal(RotatedSubtreeShape rootShape, IList<object> shapes, Rectangle2D shapeBounds, double spacing)
				{
					rootShape.MoveX(-rootShape.GetMinX() + shapeBounds.X - rootShape.GetCoreBounds().Width - spacing);
				}
			}

			private sealed class TrailingOffsetAlignment : RootAlignment
			{
				protected override void PlaceParentHorizontal(RotatedSubtreeShape rootShape, IList<object> shapes, Rectangle2D shapeBounds, double spacing)
				{
					rootShape.MoveX(-rootShape.GetMinX() + shapeBounds.MaxX + spacing);
				}
			}

			private sealed class LeadingAlignment : RootAlignment
			{
				protected override void PlaceParentHorizontal(RotatedSubtreeShape rootShape, IList<object> shapes, Rectangle2D shapeBounds, double spacing)
				{
					rootShape.MoveX(-rootShape.GetMinX() + shapeBounds.X);
				}
			}

			private sealed class TrailingAlignment : RootAlignment
			{
				protected override void PlaceParentHorizontal(RotatedSubtreeShape rootShape, IList<object> shapes, Rectangle2D shapeBounds, double spacing)
				{
					rootShape.MoveX(-rootShape.GetMinX() + shapeBounds.MaxX - rootShape.GetCoreBounds().Width);
				}
			}

			private sealed class CenterOverChildrenAlignment : RootAlignment
			{
				protected override void PlaceParentHorizontal(RotatedSubtreeShape rootShape, IList<object> shapes, Rectangle2D shapeBounds, double spacing)
				{
					Node root = rootShape.GetOriginalShape().GetShapeNode();
					LayoutGraph layoutGraph = (LayoutGraph)root.Graph;
					Matrix toModel = rootShape.GetModificationMatrix().Inverse();
					double minX = double.MaxValue;
					double maxX = double.MinValue;
					for (Edge edge = root.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
					{
						NodeLayoutBox box = new NodeLayoutBox(toModel, layoutGraph.GetNodeLayout(edge.Target));
						minX = Math.Min(minX, box.GetX());
						maxX = Math.Max(maxX, box.GetX() + box.GetWidth());
					}
					if (minX > maxX)
					{
						return;
					}
					rootShape.MoveX(-rootShape.GetCoreBounds().CenterX + (minX + maxX) / 2d);
				}
			}

			private sealed class CriticalEdgeAlignment : RootAlignment
			{
				protected override void PlaceParentHorizontal(RotatedSubtreeShape rootShape, IList<object> shapes, Rectangle2D shapeBounds, double spacing)
				{
					Node root = rootShape.GetOriginalShape().GetShapeNode();
					Edge critical = TreeLayout.GetMostCriticalOutEdge(root, (LayoutGraph)root.Graph);
					if (critical == null)
					{
						Center.PerformAlignment(rootShape, shapes, spacing);
						return;
					}
					foreach (object item in shapes)
					{
						RotatedSubtreeShape shape = (RotatedSubtreeShape)item;
						if (shape.GetOriginalShape().GetShapeNode() == critical.Target)
						{
							rootShape.MoveX(-rootShape.GetCoreBounds().CenterX + shape.GetConnectorX());
							return;
						}
					}
					Center.PerformAlignment(rootShape, shapes, spacing);
				}
			}
		}
	}
}
