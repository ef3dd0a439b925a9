/*
 * Lets a node placer compute a subtree layout in one fixed model orientation and map it to the
 * real one through a 2×2 matrix. The public placeSubtree stores the shape providers and graph in
 * fields, starts a fresh createdChildren list, converts the parent connector direction to model
 * space with the inverse matrix, runs the abstract placeSubtree on PartialPlacement wrappers, and
 * writes the model result back into the original shape. Directions, port sides and points move
 * between real and model space as Direction vectors multiplied by a matrix. The matrix type is
 * limited to eight rotations and mirrors, and Translator strategies shift a parent placement
 * horizontally relative to its children.
 */
using System;
using System.Collections;
using System.Text;
using y.@base;

namespace y.layout
{
	/// <summary>
	/// Base class for node placers that compute their placement in a model orientation and map it to the
	/// real orientation with a transformation matrix.
	/// </summary>
	public abstract class RecursiveLayouter : NodePlacer
	{
		/// <summary>
		/// Set by placeSubtree and, temporarily, by determineChildConnectors; getSourcePointRel,
		/// createEdgeConnector and getTargetPortConstraint read it.
		/// </summary>
		protected LayoutGraph graph;
		/// <summary>
		/// Maps model coordinates to real ones; its inverse maps real to model.
		/// </summary>
		protected readonly GeneralTransformationMatrix gtm;
		protected IDataProvider subtreeShapeProvider;
		protected IDataProvider nodeShapeProvider;
		/// <summary>
		/// Recreated on each placeSubtree call; getSubtreeShape appends every placement it builds,
		/// while node shapes from getNodeShape are not added.
		/// </summary>
		protected IList createdChildren;
		/// <summary>
		/// Defaults to 20 and is exposed through Gap.
		/// </summary>
		internal double gap = 20d;

		protected abstract PartialPlacement placeSubtree(Node localRoot, ConnectorDirection parentConnectorDirection);

		protected abstract ConnectorDirection determineChildConnector(Node child);

		/// <summary>
		/// Creates a new instance of the RecursiveLayouter </summary>
		/// <param name="mat"> the matrix defining the transformations to perform </param>
		protected RecursiveLayouter(RecursiveLayouter.GeneralTransformationMatrix mat)
		{
			this.gtm = mat;
		}

		/// <summary>
		/// Creates the processor for the given root node. </summary>
		/// <param name="layouter"> the tree layouter </param>
		/// <param name="graph"> a graph </param>
		/// <param name="currentRoot"> the current root node </param>
		/// <returns> null </returns>
		public virtual Processor createProcessor(GenericTreeLayouter layouter, LayoutGraph graph, Node currentRoot)
		{
			return null;
		}

		/// <summary>
		/// Returns the relative source point of the given edge in model coordinates. </summary>
		/// <param name="edge"> an edge </param>
		/// <returns> the relative source point in model coordinates </returns>
		protected virtual YPoint getSourcePointRel(Edge edge)
		{
			// The graph's relative source point is taken into model space with the inverse matrix;
			// a null point stays null.
			return translatePoint(gtm, graph.getSourcePointRel(edge));
		}

		internal virtual PlacementConnectors.EdgeConnector createEdgeConnector(Edge edge, PartialPlacement placement)
		{
			return new PlacementConnectors.EdgeConnector(gtm, graph, edge, placement);
		}

		internal virtual PlacementConnectors.NodeConnector createNodeConnector(Node node, PartialPlacement placement)
		{
			return new PlacementConnectors.NodeConnector(getNodeShape(node), placement);
		}

		protected virtual PartialPlacement getNodeShape(Node node)
		{
			// A new wrapper, and so a new model copy of the node shape, is built on every call.
			return new PartialPlacement(gtm, (GenericTreeLayouter.SubtreeShape) nodeShapeProvider.get(node));
		}

		protected virtual PartialPlacement getSubtreeShape(Node node)
		{
			PartialPlacement placement = new PartialPlacement(gtm, (GenericTreeLayouter.SubtreeShape) subtreeShapeProvider.get(node));
			createdChildren.Add(placement);
			return placement;
		}

		/// <summary>
		/// Stores the real connector direction of each child of the given root. </summary>
		/// <param name="localRoot"> the local root node </param>
		/// <param name="connectorMap"> the map that receives the connector directions </param>
		public virtual void determineChildConnectors(Node localRoot, IDataMap connectorMap)
		{
			// The field is filled so overrides of determineChildConnector can reach the graph, and
			// the finally block clears it again even if an override throws.
			graph = (LayoutGraph) localRoot.Graph;
			try
			{
				for (Edge edge = localRoot.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
				{
					Node child = edge.Target;
					// The child connector comes back in model terms and is turned into the real
					// direction before storing, e.g. model East under ROTATE_90 becomes North.
					sbyte realDirection = translateDirectionToReal(determineChildConnector(child));
					connectorMap.set(child, realDirection);
				}
			}
			finally
			{
				graph = null;
			}
		}

		protected virtual PortConstraint getTargetPortConstraint(Node node)
		{
			// Only the first incoming edge is consulted; without one, or without a target port
			// constraint on it, the side is Any.
			Edge inEdge = node.FirstInEdge;
			PortConstraint pc;
			if (inEdge != null)
			{
				pc = PortConstraint.getTPC(graph, inEdge);
				if (pc == null)
				{
					pc = PortConstraint.create(PortSide.Any);
				}
			}
			else
			{
				pc = PortConstraint.create(PortSide.Any);
			}
			return translatePortConstraint(pc);
		}

		private PortConstraint translatePortConstraint(PortConstraint pc)
		{
			Direction direction;
			// The first set side flag wins; a constraint with none of the four sides is returned
			// unchanged.
			if (pc.AtNorth)
			{
				direction = Direction.NORTH;
			}
			else if (pc.AtEast)
			{
				direction = Direction.EAST;
			}
			else if (pc.AtSouth)
			{
				direction = Direction.SOUTH;
			}
			else if (pc.AtWest)
			{
				direction = Direction.WEST;
			}
			else
			{
				return pc;
			}

			// Real side to model side through the inverse, e.g. a real north port under ROTATE_90
			// becomes a model east port.
			Direction modelDirection = direction.transform(gtm.getInverse());
			if (Equals(modelDirection, Direction.NORTH))
			{
				return PortConstraint.create(PortSide.North);
			}
			if (Equals(modelDirection, Direction.EAST))
			{
				return PortConstraint.create(PortSide.East);
			}
			if (Equals(modelDirection, Direction.SOUTH))
			{
				return PortConstraint.create(PortSide.South);
			}
			if (Equals(modelDirection, Direction.WEST))
			{
				return PortConstraint.create(PortSide.West);
			}
			throw new Exception("Should not reach... " + pc);
		}

		protected virtual sbyte translateDirectionToReal(ConnectorDirection direction)
		{
			return translateDirection(direction, gtm);
		}

		protected virtual sbyte translateDirectionToModel(ConnectorDirection direction)
		{
			return translateDirection(direction, gtm.getInverse());
		}

		/// <summary>
		/// None and Any pass through as their own values; the four sides become unit vectors, are
		/// multiplied by the matrix and mapped back to a side; any other value throws
		/// ArgumentException.
		/// </summary>
		private static sbyte translateDirection(ConnectorDirection direction, GeneralTransformationMatrix matrix)
		{
			Direction modelDirection;
			switch (direction)
			{
				case ConnectorDirection.North:
					modelDirection = Direction.NORTH;
					break;
				case ConnectorDirection.East:
					modelDirection = Direction.EAST;
					break;
				case ConnectorDirection.South:
					modelDirection = Direction.SOUTH;
					break;
				case ConnectorDirection.West:
					modelDirection = Direction.WEST;
					break;
				case ConnectorDirection.None:
				case ConnectorDirection.Any:
					return (sbyte) direction;
				default:
					throw new ArgumentException("Not implemented for " + (sbyte) direction);
			}

			// transform multiplies the row vector by the matrix, e.g. EAST (1, 0) with ROTATE_90
			// gives (0, -1), which is NORTH.
			Direction translated = modelDirection.transform(matrix);
			if (Equals(translated, Direction.NORTH))
			{
				return (sbyte) ConnectorDirection.North;
			}
			if (Equals(translated, Direction.EAST))
			{
				return (sbyte) ConnectorDirection.East;
			}
			if (Equals(translated, Direction.SOUTH))
			{
				return (sbyte) ConnectorDirection.South;
			}
			if (Equals(translated, Direction.WEST))
			{
				return (sbyte) ConnectorDirection.West;
			}
			throw new Exception("Should not reach... " + (sbyte) direction);
		}

		/// <summary>
		/// Places the subtree of the given root in model coordinates and writes the result back to its shape. </summary>
		public virtual GenericTreeLayouter.SubtreeShape placeSubtree(IDataProvider nodeShapeProvider, IDataProvider subtreeShapeProvider, LayoutGraph graph, Node localRoot, ConnectorDirection parentConnectorDirection)
		{
			this.subtreeShapeProvider = subtreeShapeProvider;
			this.nodeShapeProvider = nodeShapeProvider;
			this.graph = graph;
			createdChildren = new ArrayList();
			// The abstract placement runs entirely in model space, so the incoming real direction
			// is first converted with the inverse matrix.
			PartialPlacement placement = placeSubtree(localRoot, (ConnectorDirection) translateDirectionToModel(parentConnectorDirection));
			// Writes the model result back through the forward matrix; without it the last edits
			// to the model copy would not reach the returned shape.
			placement.updateOriginalShape();
			return placement.getOriginalShape();
		}

		/// <summary>
		/// Returns the matrix that describes the transformation performed by this instance. </summary>
		public virtual GeneralTransformationMatrix TransformationMatrix
		{
			get
			{
				return gtm;
			}
		}

		/// <summary>
		/// Returns a comparator that sorts the children according to the transformation matrix. </summary>
		/// <returns> a comparator for the children </returns>
		public virtual IComparer createComparator()
		{
			// m00 == 0 holds for ROTATE_90, ROTATE_270 and both mirrored 90-degree variants, the
			// matrices that swap the x and y axes; they get a comparator built with true, the
			// other four one built with false.
			if (gtm.get(0, 0) == 0d)
			{
				YComparator yc = new YComparator(true);
				// Column 1 is (m01, m11); its sum is -1 for ROTATE_90 and
				// MIRROR_VERTICAL_ROTATE_90, which reverse the order, and +1 for the other two.
				if (gtm.getColumn(1).sum() < 0d)
				{
					yc.setDirection(-1);
				}
				return yc;
			}

			YComparator xc = new YComparator(false);

			// Column 0 is (m00, m10); ROTATE_180 and MIRROR_VERTICAL have sum -1 and reverse the
			// order, DEFAULT and MIRROR_HORIZONTAL keep it.
			if (gtm.getColumn(0).sum() < 0d)
			{
				xc.setDirection(-1);
			}
			return xc;
		}

		/// <summary>
		/// Translates a point with the inverse of the given matrix. </summary>
		/// <param name="matrix"> the transformation matrix </param>
		/// <param name="point"> the point to translate </param>
		/// <returns> the translated point or null </returns>
		public static YPoint translatePoint(GeneralTransformationMatrix matrix, YPoint point)
		{
			if (point == null)
			{
				return null;
			}
			// Example: with ROTATE_90 the inverse is ROTATE_270 and (10, 0) becomes (0, 10).
			Direction vector = Direction.create(point.X, point.Y);
			Direction translated = vector.transform(matrix.getInverse());
			return new YPoint(translated.get(0), translated.get(1));
		}

		/// <summary>
		/// Returns the gap used by this instance. </summary>
		/// <returns> the gap used by this instance </returns>
		public virtual double Gap
		{
			get
			{
				return gap;
			}
			set
			{
				gap = value;
			}
		}

		/// <summary>
		/// Uses the same ordering as createComparator.
		/// </summary>
		public virtual IComparer createFromSketchComparator()
		{
			return createComparator();
		}

		/// <summary>
		/// The general transformation matrix. </summary>
		public class GeneralTransformationMatrix
		{
			public static readonly GeneralTransformationMatrix DEFAULT;
			public static readonly GeneralTransformationMatrix ROTATE_90;
			public static readonly GeneralTransformationMatrix ROTATE_180;
			public static readonly GeneralTransformationMatrix ROTATE_270;
			public static readonly GeneralTransformationMatrix MIRROR_HORIZONTAL;
			public static readonly GeneralTransformationMatrix MIRROR_VERTICAL;
			public static readonly GeneralTransformationMatrix MIRROR_VERTICAL_ROTATE_90;
			public static readonly GeneralTransformationMatrix MIRROR_HORIZONTAL_ROTATE_90;
			/// <summary>
			/// Read-only list of the eight matrices above; findMatrix searches it.
			/// </summary>
			public static readonly IList ALL;

			/// <summary>
			/// Indexed as values[row][column].
			/// </summary>
			private readonly double[][] values;
			/// <summary>
			/// Assigned in the static constructor, not in the instance constructor.
			/// </summary>
			internal GeneralTransformationMatrix inverse;
			/// <summary>
			/// Cached as Direction vectors so multiply and Direction.transform can use dot
			/// products.
			/// </summary>
			private Direction[] columns;
			private Direction[] rows;

			/// <summary>
			/// Compares all four entries exactly against each entry of ALL and throws
			/// ArgumentException for any other combination. Products of two of the eight always
			/// match one, because the eight are all 2×2 signed permutation matrices, which are
			/// closed under multiplication.
			/// </summary>
			private static GeneralTransformationMatrix findMatrix(double m00, double m01, double m10, double m11)
			{
				for (int i = 0; i < ALL.Count; i++)
				{
					GeneralTransformationMatrix matrix = (GeneralTransformationMatrix) ALL[i];
					// Dot products can produce -0.0, which still equals 0.0 under ==.
					if (matrix.get(0, 0) == m00 && matrix.get(0, 1) == m01 && matrix.get(1, 0) == m10 && matrix.get(1, 1) == m11)
					{
						return matrix;
					}
				}
				throw new ArgumentException("No matrix found for the values " + m00 + " " + m01 + " " + m10 + " " + m11);
			}

			static GeneralTransformationMatrix()
			{
				DEFAULT = new GeneralTransformationMatrix(1d, 0d, 0d, 1d);
				ROTATE_90 = new GeneralTransformationMatrix(0d, -1d, 1d, 0d);
				ROTATE_180 = new GeneralTransformationMatrix(-1d, 0d, 0d, -1d);
				ROTATE_270 = new GeneralTransformationMatrix(0d, 1d, -1d, 0d);
				MIRROR_HORIZONTAL = new GeneralTransformationMatrix(1d, 0d, 0d, -1d);
				MIRROR_VERTICAL = new GeneralTransformationMatrix(-1d, 0d, 0d, 1d);
				MIRROR_VERTICAL_ROTATE_90 = new GeneralTransformationMatrix(0d, -1d, -1d, 0d);
				MIRROR_HORIZONTAL_ROTATE_90 = new GeneralTransformationMatrix(0d, 1d, 1d, 0d);

				IList all = new ArrayList(10);
				all.Add(DEFAULT);
				all.Add(ROTATE_90);
				all.Add(ROTATE_180);
				all.Add(ROTATE_270);
				all.Add(MIRROR_HORIZONTAL);
				all.Add(MIRROR_VERTICAL);
				all.Add(MIRROR_VERTICAL_ROTATE_90);
				all.Add(MIRROR_HORIZONTAL_ROTATE_90);
				ALL = ArrayList.ReadOnly(all);

				// Inverses are linked only after all eight exist because each refers to another
				// instance: the two quarter turns invert each other and the remaining six are
				// their own inverses.
				DEFAULT.inverse = DEFAULT;
				ROTATE_90.inverse = ROTATE_270;
				ROTATE_270.inverse = ROTATE_90;
				ROTATE_180.inverse = ROTATE_180;
				MIRROR_HORIZONTAL.inverse = MIRROR_HORIZONTAL;
				MIRROR_VERTICAL.inverse = MIRROR_VERTICAL;
				MIRROR_VERTICAL_ROTATE_90.inverse = MIRROR_VERTICAL_ROTATE_90;
				MIRROR_HORIZONTAL_ROTATE_90.inverse = MIRROR_HORIZONTAL_ROTATE_90;
			}

			/// <summary>
			/// Creates a new instance of GeneralTransformationMatrix. </summary>
			internal GeneralTransformationMatrix(double m00, double m01, double m10, double m11)
			{
				values = new double[2][];
				values[0] = new double[2];
				values[1] = new double[2];
				values[0][0] = m00;
				values[0][1] = m01;
				values[1][0] = m10;
				values[1][1] = m11;

				// Columns are (m00, m10) and (m01, m11); rows are (m00, m01) and (m10, m11).
				columns = new Direction[]
				{
					Direction.create(new double[]{values[0][0], values[1][0]}),
					Direction.create(new double[]{values[0][1], values[1][1]})
				};
				rows = new Direction[]
				{
					Direction.create(values[0]),
					Direction.create(values[1])
				};
			}

			internal virtual double get(int row, int column)
			{
				return values[row][column];
			}

			internal virtual Direction getRow(int index)
			{
				return rows[index];
			}

			internal virtual Direction getColumn(int index)
			{
				return columns[index];
			}

			/// <summary>
			/// Multiplies this matrix with the given one. </summary>
			/// <param name="other"> the right factor </param>
			/// <returns> the product </returns>
			public virtual GeneralTransformationMatrix multiply(GeneralTransformationMatrix other)
			{
				// Entry (i, j) of the product is row i of this matrix dotted with column j of
				// other, e.g. ROTATE_90 times ROTATE_90 gives (-1, 0, 0, -1), which findMatrix
				// returns as ROTATE_180.
				double m00 = getRow(0).dot(other.getColumn(0));
				double m01 = getRow(0).dot(other.getColumn(1));
				double m10 = getRow(1).dot(other.getColumn(0));
				double m11 = getRow(1).dot(other.getColumn(1));
				return findMatrix(m00, m01, m10, m11);
			}

			public override string ToString()
			{
				StringBuilder sb = new StringBuilder("Matrix:\n");
				for (int i = 0; i < values.Length; i++)
				{
					double[] row = values[i];
					sb.Append(i).Append(": ");
					for (int j = 0; j < row.Length; j++)
					{
						sb.Append(row[j]);
						sb.Append(' ');
					}
					sb.Append('\n');
				}
				return sb.ToString();
			}

			internal virtual GeneralTransformationMatrix getInverse()
			{
				return inverse;
			}

			public virtual bool sameAs(GeneralTransformationMatrix other)
			{
				// Two matrices match when both row vectors are equal by value.
				return rows[0].Equals(other.rows[0]) && rows[1].Equals(other.rows[1]);
			}
		}

		/// <summary>
		/// A two-dimensional vector that also represents the four directions. </summary>
		internal sealed class Direction
		{
			/// <summary>
			/// Y grows southward, so NORTH has y -1.
			/// </summary>
			internal static readonly Direction NORTH = new Direction(0d, -1d);
			internal static readonly Direction EAST = new Direction(1d, 0d);
			internal static readonly Direction SOUTH = new Direction(0d, 1d);
			internal static readonly Direction WEST = new Direction(-1d, 0d);
			internal static readonly Direction ZERO = new Direction(0d, 0d);

			private readonly double[] values;
			/// <summary>
			/// NaN means the sum has not been computed yet; the first call to sum fills it.
			/// </summary>
			private double cachedSum = double.NaN;

			private Direction(double[] values)
			{
				this.values = values;
			}

			private Direction(double x, double y) : this(new double[]{x, y})
			{
			}

			internal double dot(Direction other)
			{
				double result = 0d;
				for (int i = 0; i < values.Length; i++)
				{
					result += values[i] * other.get(i);
				}
				return result;
			}

			internal double get(int index)
			{
				return values[index];
			}

			/// <summary>
			/// The result's x is this vector dotted with column 0 and its y with column 1.
			/// </summary>
			internal Direction transform(GeneralTransformationMatrix matrix)
			{
				double x = dot(matrix.getColumn(0));
				double y = dot(matrix.getColumn(1));
				return create(x, y);
			}

			public override bool Equals(object obj)
			{
				if ((object) this == obj)
				{
					return true;
				}
				if (obj == null || GetType() != obj.GetType())
				{
					return false;
				}
				Direction other = (Direction) obj;
				return Arrays.equals(values, other.values);
			}

			public override string ToString()
			{
				StringBuilder sb = new StringBuilder("Vector:\n");
				for (int i = 0; i < values.Length; i++)
				{
					sb.Append(values[i]).Append(' ');
				}
				if (this == NORTH)
				{
					sb.Append("\n NORTH");
				}
				if (this == EAST)
				{
					sb.Append("\n EAST");
				}
				if (this == SOUTH)
				{
					sb.Append("\n SOUTH");
				}
				if (this == WEST)
				{
					sb.Append("\n WEST");
				}
				return sb.ToString();
			}

			internal Direction scale(double factor)
			{
				double[] scaled = new double[values.Length];
				for (int i = 0; i < values.Length; i++)
				{
					scaled[i] = values[i] * factor;
				}
				return create(scaled);
			}

			/// <summary>
			/// For unit directions the sum gives the sign: -1 for NORTH and WEST, +1 for EAST and
			/// SOUTH, which PartialPlacement uses to choose between min and max merges.
			/// </summary>
			internal double sum()
			{
				if (double.IsNaN(cachedSum))
				{
					cachedSum = 0d;
					for (int i = 0; i < values.Length; i++)
					{
						cachedSum += values[i];
					}
				}
				return cachedSum;
			}

			/// <summary>
			/// Uses reference equality, so only the four shared constants succeed and any other
			/// instance throws; create returns those constants for matching values, e.g. scaling
			/// EAST by 1 returns EAST itself.
			/// </summary>
			internal int toIndex()
			{
				if (this == NORTH)
				{
					return 0;
				}
				if (this == EAST)
				{
					return 1;
				}
				if (this == SOUTH)
				{
					return 2;
				}
				if (this == WEST)
				{
					return 3;
				}
				throw new ArgumentException("not a direction " + this);
			}

			/// <summary>
			/// Inverse of toIndex: 0 NORTH, 1 EAST, 2 SOUTH, 3 WEST; other indices throw.
			/// </summary>
			internal static Direction fromIndex(int index)
			{
				if (index == 0)
				{
					return NORTH;
				}
				if (index == 1)
				{
					return EAST;
				}
				if (index == 2)
				{
					return SOUTH;
				}
				if (index == 3)
				{
					return WEST;
				}
				throw new ArgumentException("Invalid direction " + index);
			}

			internal static Direction create(double[] values)
			{
				// Two-element arrays go through create(x, y) so the shared constants are reused;
				// other lengths wrap the array itself.
				if (values.Length == 2)
				{
					return create(values[0], values[1]);
				}
				return new Direction(values);
			}

			internal static Direction create(double x, double y)
			{
				// Returns a shared constant when the values match one, so reference comparisons
				// elsewhere hold; -0.0 matches 0.0 here.
				if (ZERO.values[0] == x && ZERO.values[1] == y)
				{
					return ZERO;
				}
				if (NORTH.values[0] == x && NORTH.values[1] == y)
				{
					return NORTH;
				}
				if (EAST.values[0] == x && EAST.values[1] == y)
				{
					return EAST;
				}
				if (SOUTH.values[0] == x && SOUTH.values[1] == y)
				{
					return SOUTH;
				}
				if (WEST.values[0] == x && WEST.values[1] == y)
				{
					return WEST;
				}
				return new Direction(x, y);
			}

			internal static Direction create(YPoint point)
			{
				return create(point.X, point.Y);
			}
		}

		/// <summary>
		/// Aligns a placement relative to the placements of its children. </summary>
		public abstract class Translator
		{
			public static readonly Translator CENTER = new CenterTranslator();
			public static readonly Translator MEDIAN = new MedianTranslator();
			public static readonly Translator LEADING = new LeadingTranslator();
			public static readonly Translator TRAILING = new TrailingTranslator();
			public static readonly Translator LEFT = new LeftTranslator();
			public static readonly Translator RIGHT = new RightTranslator();
			public static readonly Translator CENTER_OVER_CHILDREN = new CenterOverChildrenTranslator();
			/// <summary>
			/// Holds six of the seven instances; MEDIAN is not among them.
			/// </summary>
			public static readonly Translator[] ALL = new Translator[]{CENTER, CENTER_OVER_CHILDREN, LEADING, LEFT, RIGHT, TRAILING};

			protected Translator()
			{
			}

			protected abstract void translate(PartialPlacement placement, IList children, Rectangle2D childrenBounds, double spacing);

			/// <summary>
			/// The children's bounds are computed first and passed to the subclass's translate.
			/// </summary>
			internal void translate(PartialPlacement placement, IList children, double spacing)
			{
				translate(placement, children, calculateBounds(children), spacing);
			}

			protected static Rectangle2D calculateBounds(IList placements)
			{
				// x and y start at double.MaxValue to mark that no placement has been seen; an
				// empty list returns that marker with zero size.
				Rectangle2D.Mutable bounds = new Rectangle2D.Mutable(double.MaxValue, double.MaxValue, 0d, 0d);
				foreach (PartialPlacement placement in placements)
				{
					double minX = placement.getMinX();
					if (minX < bounds.x)
					{
						// On the first placement nothing is measured yet, so only x moves; later a
						// smaller minX widens the box to keep its right edge, e.g. [10, 30] then
						// [0, 15] give x 10, width 20, then x 0, width 30.
						if (bounds.x < double.MaxValue)
						{
							bounds.width += bounds.x - minX;
						}
						bounds.x = minX;
					}
					double minY = placement.getMinY();
					if (minY < bounds.y)
					{
						if (bounds.y < double.MaxValue)
						{
							bounds.height += bounds.y - minY;
						}
						bounds.y = minY;
					}
					double maxX = placement.getMaxX();
					if (maxX > bounds.x + bounds.width)
					{
						bounds.width = maxX - bounds.x;
					}
					double maxY = placement.getMaxY();
					if (maxY > bounds.y + bounds.height)
					{
						bounds.height = maxY - bounds.y;
					}
				}
				return bounds;
			}

			private sealed class CenterTranslator : Translator
			{
				public CenterTranslator()
				{
				}

				protected override void translate(PartialPlacement placement, IList children, Rectangle2D childrenBounds, double spacing)
				{
					// Moves so the node bounds' center x matches the children bounds' center x,
					// e.g. centers 5 and 40 give moveX(35).
					placement.moveX(-placement.getNodeBounds().CenterX + childrenBounds.CenterX);
				}
			}

			private sealed class MedianTranslator : Translator
			{
				public MedianTranslator()
				{
				}

				protected override void translate(PartialPlacement placement, IList children, Rectangle2D childrenBounds, double spacing)
				{
					Node root = placement.getOriginalShape().getRoot();
					GraphLayout layout = (GraphLayout) root.Graph;
					double p;
					// An odd count uses the middle child's connector x; an even count averages the
					// two middle ones, e.g. with four children the indices 2 and 1.
					if (children.Count % 2 == 1)
					{
						PartialPlacement child = (PartialPlacement) children[children.Count / 2];
						p = child.getConnectorX();
					}
					else
					{
						PartialPlacement child1 = (PartialPlacement) children[children.Count / 2];
						PartialPlacement child2 = (PartialPlacement) children[children.Count / 2 - 1];
						p = (child1.getConnectorX() + child2.getConnectorX()) / 2d;
					}
					// The root node's layout is viewed through the inverse matrix so its center x
					// is in model coordinates, then the placement moves so that center lands on p.
					RotatedNodeLayout rootLayout = new RotatedNodeLayout(placement.getModificationMatrix().getInverse(), layout.getLayout(root));
					placement.moveX(-rootLayout.getCenterX() + p);
				}
			}

			private sealed class LeadingTranslator : Translator
			{
				public LeadingTranslator()
				{
				}

				protected override void translate(PartialPlacement placement, IList children, Rectangle2D childrenBounds, double spacing)
				{
					// Puts the placement's minX at the children's X minus node width minus
					// spacing, e.g. minX 100, X 50, width 30 and spacing 10 give moveX(-90) and
					// minX 10.
					placement.moveX(-placement.getMinX() + childrenBounds.X - placement.getNodeBounds().Width - spacing);
				}
			}

			private sealed class TrailingTranslator : Translator
			{
				public TrailingTranslator()
				{
				}

				protected override void translate(PartialPlacement placement, IList children, Rectangle2D childrenBounds, double spacing)
				{
					// Puts the placement's minX one spacing beyond the children's right edge.
					placement.moveX(-placement.getMinX() + (childrenBounds.MaxX + spacing));
				}
			}

			private sealed class LeftTranslator : Translator
			{
				public LeftTranslator()
				{
				}

				protected override void translate(PartialPlacement placement, IList children, Rectangle2D childrenBounds, double spacing)
				{
					// Aligns the placement's minX with the children's left edge.
					placement.moveX(-placement.getMinX() + childrenBounds.X);
				}
			}

			private sealed class RightTranslator : Translator
			{
				public RightTranslator()
				{
				}

				protected override void translate(PartialPlacement placement, IList children, Rectangle2D childrenBounds, double spacing)
				{
					// Puts the placement's minX at the children's right edge minus the node width.
					placement.moveX(-placement.getMinX() + childrenBounds.MaxX - placement.getNodeBounds().Width);
				}
			}

			private sealed class CenterOverChildrenTranslator : Translator
			{
				public CenterOverChildrenTranslator()
				{
				}

				protected override void translate(PartialPlacement placement, IList children, Rectangle2D childrenBounds, double spacing)
				{
					// Ignores children and childrenBounds; the extent comes from the targets of
					// the root's out-edges in the graph, each node's own layout viewed in model
					// coordinates.
					GeneralTransformationMatrix matrix = placement.getModificationMatrix();
					Node root = placement.getOriginalShape().getRoot();
					GraphLayout layout = (GraphLayout) root.Graph;
					double minX = double.MaxValue;
					double maxX = double.MinValue;

					//determine the horizontal extent of the children of the root
					for (Edge edge = root.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
					{
						Node child = edge.Target;
						RotatedNodeLayout childLayout = new RotatedNodeLayout(matrix.inverse, layout.getLayout(child));
						double x = childLayout.getX();
						double width = childLayout.getWidth();
						if (x < minX)
						{
							minX = x;
						}
						if (x + width > maxX)
						{
							maxX = x + width;
						}
					}

					double placementWidth = placement.getWidth();
					// Centers the placement's whole width on the midpoint, e.g. children spanning
					// 0 to 100 and width 40 give a new minX of 30.
					double newXPos = (minX + maxX) / 2d - placementWidth / 2d;
					placement.moveX(-placement.getMinX() + newXPos);
				}
			}
		}
	}
}
