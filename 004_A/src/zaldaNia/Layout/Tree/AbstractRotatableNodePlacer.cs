/*
 * Lays out a tree subtree in an unrotated model frame and maps the result into the real frame
 * through one of eight fixed 2x2 matrices. PlaceSubtree stores the graph and both shape providers
 * in fields, turns the parent connector direction into model terms, and hands control to the
 * abstract PlaceSubtreeOfNode. The subclass then works on RotatedSubtreeShape wrappers obtained
 * through GetNodeShape and GetSubtreeShape. The finished shape is converted back with
 * GetRealShape. Vector and Matrix keep shared instances, so direction checks can use reference
 * comparison. RootAlignment strategies shift a parent shape along x relative to the bounds of its
 * child shapes.
 */
using System;
using System.Collections;
using System.Text;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Tree {

    ///<summary>
    /// Base class for node placers that compute the placement of a subtree in a model
    /// coordinate system and transform the result with a modification matrix.
    ///</summary>
    public abstract partial class AbstractRotatableNodePlacer : INodePlacer {

        /// <summary>
        /// Graph of the current PlaceSubtree call; it is null until the first call and is replaced
        /// by each later call.
        /// </summary>
        protected LayoutGraph graph;

        /// <summary>
        /// Fixed at construction; it maps model coordinates to real ones, and its inverse maps real
        /// coordinates back to model ones.
        /// </summary>
        protected readonly Matrix modificationMatrix;

        /// <summary>
        /// Provider of the per-node subtree shapes, cast to GenericTreeLayouter.SubtreeShape by
        /// GetSubtreeShape; it is overwritten on every PlaceSubtree call.
        /// </summary>
        protected IDataProvider subtreeShapeProvider;

        protected IDataProvider nodeShapeProvider;

        /// <summary>
        /// Every wrapper handed out by GetSubtreeShape during one PlaceSubtree call, in request
        /// order; it is recreated empty at the start of each call.
        /// </summary>
        protected ISequence subtreeShapes;

        /// <summary>
        /// Implemented by subclasses to do the actual placement in model coordinates; the direction
        /// it receives is already translated to the model frame.
        /// </summary>
        protected abstract RotatedSubtreeShape PlaceSubtreeOfNode(Node localRoot, ConnectorDirection parentConnectorDirection);

        /// <summary>
        /// Lets subclasses choose, per child, the side at which that child's connector should sit.
        /// </summary>
        protected abstract ConnectorDirection DetermineChildConnector(Node child);

        /// <summary>
        /// Gap in layout units used by placements and by the offset root alignments; the default is
        /// 20.
        /// </summary>
        internal double spacing = 20d;

        protected AbstractRotatableNodePlacer(Matrix modificationMatrix) {
            this.modificationMatrix = modificationMatrix;
        }

        /// <summary>
        /// The base placer supplies no processor and returns null; subclasses may override to
        /// provide one.
        /// </summary>
        public virtual IProcessor CreateProcessor(GenericTreeLayouter layouter, LayoutGraph graph, Node root) {
            return null;
        }

        /// <summary>
        /// Reads the absolute source point of the edge from the current graph and converts it into
        /// model coordinates with the inverse matrix.
        /// </summary>
        protected virtual YPoint GetTranslatedSourcePoint(Edge edge) {
            return TranslatePoint(modificationMatrix, graph.GetSourcePointAbs(edge));
        }

        internal virtual RotatedShapes.EdgeShape CreateEdgeShape(Edge edge, RotatedSubtreeShape shape) {
            return new RotatedShapes.EdgeShape(modificationMatrix, graph, edge, shape);
        }

        internal virtual RotatedShapes.ChildShape CreateChildShape(Node node, RotatedSubtreeShape shape) {
            return new RotatedShapes.ChildShape(GetNodeShape(node), shape);
        }

        /// <summary>
        /// Wraps the provider's shape for the node itself, not its whole subtree; unlike
        /// GetSubtreeShape it does not record the wrapper in subtreeShapes.
        /// </summary>
        protected virtual RotatedSubtreeShape GetNodeShape(Node node) {
            return new RotatedSubtreeShape(modificationMatrix, (GenericTreeLayouter.SubtreeShape)nodeShapeProvider.Get(node));
        }

        /// <summary>
        /// Each call creates a new wrapper and appends it to subtreeShapes, so asking twice for the
        /// same node records two entries.
        /// </summary>
        protected virtual RotatedSubtreeShape GetSubtreeShape(Node node) {
            RotatedSubtreeShape shape = new RotatedSubtreeShape(modificationMatrix, (GenericTreeLayouter.SubtreeShape)subtreeShapeProvider.Get(node));
            subtreeShapes.Add(shape);
            return shape;
        }

        ///<summary>
        /// Translates a port constraint from the real coordinate system into the model coordinate system.
        ///</summary>
        private PortConstraint TranslatePortConstraint(PortConstraint constraint) {
            // Only the four sided constraints are rotated; a constraint at none of the four sides
            // is returned unchanged.
            Vector direction;
            if (constraint.AtNorth) {
                direction = Vector.North;
            } else if (constraint.AtEast) {
                direction = Vector.East;
            } else if (constraint.AtSouth) {
                direction = Vector.South;
            } else if (constraint.AtWest) {
                direction = Vector.West;
            } else {
                return constraint;
            }

            // The vector is multiplied by the inverse to go from real to model; under Rot90 the
            // inverse is Rot270, so real North (0,-1) becomes (1,0), which is model East.
            Vector modelDirection = direction.Multiply(modificationMatrix.GetInverse());
            if (modelDirection == Vector.North) {
                return PortConstraint.Create(PortSide.North);
            }
            if (modelDirection == Vector.East) {
                return PortConstraint.Create(PortSide.East);
            }
            if (modelDirection == Vector.South) {
                return PortConstraint.Create(PortSide.South);
            }
            if (modelDirection == Vector.West) {
                return PortConstraint.Create(PortSide.West);
            }
            throw new Exception("Should not reach... " + constraint);
        }

        ///<summary>
        /// Translates a direction from the model coordinate system into the real coordinate system.
        ///</summary>
        protected virtual sbyte TranslateDirectionToReal(ConnectorDirection direction) {
            // Codes returned are 0 North, 1 East, 2 South, 3 West, -1 for None and -2 for Any;
            // None and Any are not rotated.
            Vector vector;
            switch (direction) {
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
                    return -1;
                case ConnectorDirection.Any:
                    return -2;
                default:
                    throw new ArgumentException("Not implemented for " + (sbyte)direction);
            }

            // The vector is multiplied by the matrix itself to go from model to real; under Rot90,
            // model North (0,-1) gives x = (0,-1)·(0,1) = -1 and y = (0,-1)·(-1,0) = 0, so (-1,0)
            // is West and the result is 3.
            Vector realVector = vector.Multiply(modificationMatrix);
            // This is a reference comparison; it works because Vector.Create returns the shared
            // direction instance whenever the coordinates match exactly, which they do since every
            // matrix entry is 0, 1 or -1.
            if (realVector == Vector.North) {
                return 0;
            }
            if (realVector == Vector.East) {
                return 1;
            }
            if (realVector == Vector.South) {
                return 2;
            }
            if (realVector == Vector.West) {
                return 3;
            }
            throw new Exception("Should not reach... " + (sbyte)direction);
        }

        ///<summary>
        /// Translates a direction from the real coordinate system into the model coordinate system.
        ///</summary>
        protected virtual sbyte TranslateDirectionToModel(ConnectorDirection direction) {
            Vector vector;
            switch (direction) {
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
                    return -1;
                case ConnectorDirection.Any:
                    return -2;
                default:
                    throw new ArgumentException("Not implemented for " + (sbyte)direction);
            }

            // Same mapping as TranslateDirectionToReal, but with the inverse; under Rot90, real
            // West (-1,0) times Rot270 gives (0,-1), so the result is 0 (North).
            Vector modelVector = vector.Multiply(modificationMatrix.GetInverse());
            if (modelVector == Vector.North) {
                return 0;
            }
            if (modelVector == Vector.East) {
                return 1;
            }
            if (modelVector == Vector.South) {
                return 2;
            }
            if (modelVector == Vector.West) {
                return 3;
            }
            throw new Exception("Should not reach... " + (sbyte)direction);
        }

        /// <summary>
        /// Entry point of a placement. The fields must be assigned before PlaceSubtreeOfNode runs,
        /// because the shape helpers read graph and both providers.
        /// </summary>
        public virtual GenericTreeLayouter.SubtreeShape PlaceSubtree(IDataProvider nodeShapeProvider, IDataProvider subtreeShapeProvider, LayoutGraph graph, Node localRoot, ConnectorDirection parentConnectorDirection) {
            this.subtreeShapeProvider = subtreeShapeProvider;
            this.nodeShapeProvider = nodeShapeProvider;
            this.graph = graph;
            // A fresh sequence per call keeps wrappers from an earlier subtree out of this
            // placement.
            subtreeShapes = new ArraySequence();
            // The sbyte code is cast back to ConnectorDirection, so the abstract method receives
            // the numeric code produced by TranslateDirectionToModel.
            RotatedSubtreeShape shape = PlaceSubtreeOfNode(localRoot, (ConnectorDirection)TranslateDirectionToModel(parentConnectorDirection));
            // The connector is refreshed on the model shape before it is converted back, so the
            // real shape includes the final connector.
            shape.UpdateConnector();
            return shape.GetRealShape();
        }

        public virtual Matrix ModificationMatrix {
            get {
                return modificationMatrix;
            }
        }

        /// <summary>
        /// A zero in the top-left entry marks the four matrices that swap axes (Rot90, Rot270,
        /// AntiTransposed, Transposed); they get a comparer built with true, and the others get one
        /// built with false.
        /// </summary>
        public virtual IComparer CreateComparator() {
            Comparers.CoordinateComparer comparer;
            if (modificationMatrix.Get(0, 0) == 0d) {
                comparer = new Comparers.CoordinateComparer(true);
                // A negative column sum means that axis is flipped. Rot90's column 1 is (-1,0),
                // sum -1, so its sign is -1, while Rot270's is (1,0) and keeps the default.
                if (modificationMatrix.GetColumn(1).Sum() < 0d) {
                    comparer.SetSign(-1);
                }
            } else {
                comparer = new Comparers.CoordinateComparer(false);
                // For the non-swapping matrices column 0 decides: Rot180 and MirrorVertical have
                // (-1,0) and get sign -1, while Default and MirrorHorizontal have (1,0).
                if (modificationMatrix.GetColumn(0).Sum() < 0d) {
                    comparer.SetSign(-1);
                }
            }
            return comparer;
        }

        ///<summary>
        /// Translates a point from the real coordinate system into the model coordinate system of the given matrix.
        ///</summary>
        public static YPoint TranslatePoint(Matrix matrix, YPoint point) {
            // A null point passes through as null instead of failing.
            if (point == null) {
                return null;
            }
            Vector vector = Vector.Create(point.X, point.Y);
            // The point is treated as a row vector times the inverse; with Default it comes back
            // with the same coordinates, and with Rot180 (5,3) becomes (-5,-3).
            Vector translated = vector.Multiply(matrix.GetInverse());
            return new YPoint(translated.Get(0), translated.Get(1));
        }

        public virtual double Spacing {
            get {
                return spacing;
            }
            set {
                spacing = value;
            }
        }

        /// <summary>
        /// Uses the same ordering as CreateComparator.
        /// </summary>
        public virtual IComparer CreateFromSketchComparator() {
            return CreateComparator();
        }

        ///<summary>
        /// A 2x2 matrix that describes one of the supported rotations and mirrorings.
        ///</summary>
        public class Matrix {

            /// <summary>
            /// The eight static matrices are the eight 2x2 matrices with one ±1 in each row and
            /// column, so they form a closed set under multiplication.
            /// </summary>
            public static readonly Matrix Default;

            public static readonly Matrix Rot90;

            public static readonly Matrix Rot180;

            public static readonly Matrix Rot270;

            public static readonly Matrix MirrorHorizontal;

            public static readonly Matrix MirrorVertical;

            public static readonly Matrix AntiTransposed;

            public static readonly Matrix Transposed;

            /// <summary>
            /// Read-only list of the eight matrices that FindMatrix searches; it must be filled
            /// before any Multiply call.
            /// </summary>
            public static readonly ISequence All;

            private readonly double[][] values;

            /// <summary>
            /// Inverse of this matrix, assigned only in the static constructor; a matrix built in
            /// any other way keeps null here.
            /// </summary>
            internal Matrix inverse;

            /// <summary>
            /// Columns and rows are cached as Vector objects at construction, so Dot products need
            /// no new allocation.
            /// </summary>
            private Vector[] columns;

            private Vector[] rows;

            /// <summary>
            /// Matches by exact value, so it returns a shared instance; any combination outside the
            /// eight throws ArgumentException.
            /// </summary>
            private static Matrix FindMatrix(double m00, double m01, double m10, double m11) {
                for (int i = 0; i < All.Count; i++) {
                    Matrix matrix = (Matrix)All.ElementAt(i);
                    if (matrix.Get(0, 0) == m00 && matrix.Get(1, 0) == m10 && matrix.Get(0, 1) == m01 && matrix.Get(1, 1) == m11) {
                        return matrix;
                    }
                }
                throw new ArgumentException("No matrix found for the values " + m00 + " " + m01 + " " + m10 + " " + m11);
            }

            /// <summary>
            /// The matrices are created first, then collected into All, then linked to their
            /// inverses; each rotation by 90 is paired with the one by 270, and the other six are
            /// their own inverse.
            /// </summary>
            static Matrix() {
                Default = new Matrix(1d, 0d, 0d, 1d);
                Rot90 = new Matrix(0d, -1d, 1d, 0d);
                Rot180 = new Matrix(-1d, 0d, 0d, -1d);
                Rot270 = new Matrix(0d, 1d, -1d, 0d);
                MirrorHorizontal = new Matrix(1d, 0d, 0d, -1d);
                MirrorVertical = new Matrix(-1d, 0d, 0d, 1d);
                AntiTransposed = new Matrix(0d, -1d, -1d, 0d);
                Transposed = new Matrix(0d, 1d, 1d, 0d);

                ISequence matrices = new ArraySequence(10);
                matrices.Add(Default);
                matrices.Add(Rot90);
                matrices.Add(Rot180);
                matrices.Add(Rot270);
                matrices.Add(MirrorHorizontal);
                matrices.Add(MirrorVertical);
                matrices.Add(AntiTransposed);
                matrices.Add(Transposed);
                All = Sequences.ReadOnly(matrices);

                Default.inverse = Default;
                Rot90.inverse = Rot270;
                Rot270.inverse = Rot90;
                Rot180.inverse = Rot180;
                MirrorHorizontal.inverse = MirrorHorizontal;
                MirrorVertical.inverse = MirrorVertical;
                AntiTransposed.inverse = AntiTransposed;
                Transposed.inverse = Transposed;
            }

            /// <summary>
            /// Stored row-major: m01 is row 0, column 1. Default is (1,0,0,1).
            /// </summary>
            internal Matrix(double m00, double m01, double m10, double m11) {
                values = new double[2][];
                values[0] = new double[2];
                values[1] = new double[2];
                values[0][0] = m00;
                values[0][1] = m01;
                values[1][0] = m10;
                values[1][1] = m11;

                // Column j is the pair values[0][j], values[1][j]; Vector.Create turns (0,1) into
                // the shared South instance, for example.
                columns = new Vector[2];
                columns[0] = Vector.Create(new double[] { values[0][0], values[1][0] });
                columns[1] = Vector.Create(new double[] { values[0][1], values[1][1] });

                rows = new Vector[2];
                rows[0] = Vector.Create(values[0]);
                rows[1] = Vector.Create(values[1]);
            }

            internal virtual double Get(int row, int column) {
                return values[row][column];
            }

            internal virtual Vector GetRow(int row) {
                return rows[row];
            }

            internal virtual Vector GetColumn(int column) {
                return columns[column];
            }

            /// <summary>
            /// Standard row-by-column product. Rot90 times Rot90 gives (-1,0,0,-1), which
            /// FindMatrix maps to the shared Rot180 instance.
            /// </summary>
            public virtual Matrix Multiply(Matrix other) {
                double m00 = GetRow(0).Dot(other.GetColumn(0));
                double m01 = GetRow(0).Dot(other.GetColumn(1));
                double m10 = GetRow(1).Dot(other.GetColumn(0));
                double m11 = GetRow(1).Dot(other.GetColumn(1));
                return FindMatrix(m00, m01, m10, m11);
            }

            public override string ToString() {
                StringBuilder sb = new StringBuilder("Matrix:\n");
                for (int i = 0; i < values.Length; i++) {
                    double[] row = values[i];
                    sb.Append(i).Append(": ");
                    for (int j = 0; j < row.Length; j++) {
                        sb.Append(row[j]);
                        sb.Append(' ');
                    }
                    sb.Append('\n');
                }
                return sb.ToString();
            }

            internal virtual Matrix GetInverse() {
                return inverse;
            }

            /// <summary>
            /// Compares entries by value rather than by reference, so it also holds for equal
            /// matrices that are not the shared instances.
            /// </summary>
            public virtual bool IsEqualTo(Matrix other) {
                return rows[0].IsEqual(other.rows[0]) && rows[1].IsEqual(other.rows[1]);
            }
        }

        ///<summary>
        /// A vector; the four main directions and the zero vector are shared instances.
        ///</summary>
        internal sealed class Vector {

            /// <summary>
            /// Coordinates; instances are never changed after construction, which is what makes
            /// sharing the direction instances and caching the sum valid.
            /// </summary>
            private readonly double[] values;

            /// <summary>
            /// NaN marks the sum as not yet computed; if the values themselves contain NaN, the sum
            /// is recomputed on every call.
            /// </summary>
            private double sum = double.NaN;

            private Vector(double[] values) {
                this.values = values;
            }

            private Vector(double x, double y) : this(new double[] { x, y }) {
            }

            /// <summary>
            /// Loops over this vector's length, so the other vector must have at least as many
            /// entries.
            /// </summary>
            internal double Dot(Vector other) {
                double result = 0d;
                for (int i = 0; i < values.Length; i++) {
                    double value = values[i];
                    double otherValue = other.Get(i);
                    result += value * otherValue;
                }
                return result;
            }

            internal double Get(int index) {
                return values[index];
            }

            /// <summary>
            /// Treats this vector as a row vector times the matrix: x is the dot product with
            /// column 0 and y with column 1. The result goes through Create, so known directions
            /// come back as shared instances.
            /// </summary>
            internal Vector Multiply(Matrix matrix) {
                double x = Dot(matrix.GetColumn(0));
                double y = Dot(matrix.GetColumn(1));
                return Create(x, y);
            }

            /// <summary>
            /// Value comparison, in contrast to the == checks elsewhere, which compare references.
            /// </summary>
            public bool IsEqual(object obj) {
                if (this == obj) {
                    return true;
                }
                if (obj == null) {
                    return false;
                }
                if (GetType() == obj.GetType()) {
                    Vector other = (Vector)obj;
                    return ArrayUtil.AreEqual(values, other.values);
                }
                return false;
            }

            public override string ToString() {
                StringBuilder sb = new StringBuilder("Vector:\n");
                for (int i = 0; i < values.Length; i++) {
                    double value = values[i];
                    sb.Append(value).Append(' ');
                }
                if (this == North) {
                    sb.Append("\n NORTH");
                }
                if (this == East) {
                    sb.Append("\n EAST");
                }
                if (this == South) {
                    sb.Append("\n SOUTH");
                }
                if (this == West) {
                    sb.Append("\n WEST");
                }
                return sb.ToString();
            }

            /// <summary>
            /// Scales each entry; East times -1 gives (-1,0) and Create returns the shared West
            /// instance.
            /// </summary>
            internal Vector Multiply(double factor) {
                double[] result = new double[values.Length];
                for (int i = 0; i < values.Length; i++) {
                    double value = values[i];
                    result[i] = value * factor;
                }
                return Create(result);
            }

            /// <summary>
            /// The sum is computed lazily and cached; CreateComparator reads it for the sign of
            /// matrix columns.
            /// </summary>
            internal double Sum() {
                if (double.IsNaN(sum)) {
                    sum = 0d;
                    for (int i = 0; i < values.Length; i++) {
                        sum += values[i];
                    }
                }
                return sum;
            }

            /// <summary>
            /// Uses the same 0 to 3 numbering as TranslateDirectionToReal; since it compares
            /// references, an equal vector that is not a shared instance throws.
            /// </summary>
            internal int ToDirectionIndex() {
                if (this == North) {
                    return 0;
                }
                if (this == East) {
                    return 1;
                }
                if (this == South) {
                    return 2;
                }
                if (this == West) {
                    return 3;
                }
                throw new ArgumentException("not a direction " + this);
            }

            /// <summary>
            /// Inverse of ToDirectionIndex: 0 North, 1 East, 2 South, 3 West; any other index
            /// throws ArgumentException.
            /// </summary>
            internal static Vector FromDirectionIndex(int index) {
                if (index == 0) {
                    return North;
                }
                if (index == 1) {
                    return East;
                }
                if (index == 2) {
                    return South;
                }
                if (index == 3) {
                    return West;
                }
                throw new ArgumentException("Invalid direction " + index);
            }

            /// <summary>
            /// Two-element arrays go through Create(x, y) so they can map to shared instances; any
            /// other length keeps the given array without copying it.
            /// </summary>
            internal static Vector Create(double[] values) {
                if (values.Length == 2) {
                    return Create(values[0], values[1]);
                }
                return new Vector(values);
            }

            /// <summary>
            /// Checks Zero and the four directions in turn; any other pair gets a new instance.
            /// </summary>
            internal static Vector Create(double x, double y) {
                if (Zero.values[0] == x && Zero.values[1] == y) {
                    return Zero;
                }
                if (North.values[0] == x && North.values[1] == y) {
                    return North;
                }
                if (East.values[0] == x && East.values[1] == y) {
                    return East;
                }
                if (South.values[0] == x && South.values[1] == y) {
                    return South;
                }
                if (West.values[0] == x && West.values[1] == y) {
                    return West;
                }
                return new Vector(x, y);
            }

            internal static Vector Create(YPoint point) {
                return Create(point.X, point.Y);
            }

            /// <summary>
            /// North has y = -1, so y grows toward South. The shared instances use the private
            /// constructor because Create reads these very fields.
            /// </summary>
            internal static readonly Vector North = new Vector(0d, -1d);

            internal static readonly Vector East = new Vector(1d, 0d);

            internal static readonly Vector South = new Vector(0d, 1d);

            internal static readonly Vector West = new Vector(-1d, 0d);

            internal static readonly Vector Zero = new Vector(0d, 0d);
        }

        ///<summary>
        /// Strategies that place the parent node relative to the shapes of its children.
        ///</summary>
        public abstract partial class RootAlignment {

            /// <summary>
            /// Implemented by each strategy; it receives the child bounds already computed by
            /// PlaceParent.
            /// </summary>
            protected abstract void Place(RotatedSubtreeShape parentShape, ISequence childShapes, YRectangle childrenBounds, double spacing);

            /// <summary>
            /// Computes the bounding rectangle of the child shapes once and passes it to the chosen
            /// strategy together with the spacing.
            /// </summary>
            internal void PlaceParent(RotatedSubtreeShape parentShape, ISequence childShapes, double spacing) {
                Place(parentShape, childShapes, GetBounds(childShapes), spacing);
            }

            /// <summary>
            /// The shapes are iterated through SequenceBase, so the sequence must be of that type.
            /// An empty sequence returns MinX and MinY of double.MaxValue with zero size.
            /// </summary>
            protected static YRectangle GetBounds(ISequence shapes) {
                // MaxValue marks "no shape seen yet"; width and height start at zero.
                YRectangle.Mutable bounds = new YRectangle.Mutable(double.MaxValue, double.MaxValue, 0d, 0d);
                ISequenceIterator iterator = ((SequenceBase)shapes).Iterator();
                while (iterator.HasNext) {
                    RotatedSubtreeShape shape = (RotatedSubtreeShape)iterator.Next();
                    double minX = shape.GetMinX();
                    if (minX < bounds.MinX) {
                        // When the left edge moves, the width grows by the shift so the old right
                        // edge stays. For example, with bounds 10 to 30 and a new minX of 5, the
                        // width becomes 20 + 5 = 25.
                        if (bounds.MinX != double.MaxValue) {
                            bounds.Width += bounds.MinX - minX;
                        }
                        bounds.MinX = minX;
                    }
                    double minY = shape.GetMinY();
                    if (minY < bounds.MinY) {
                        if (bounds.MinY != double.MaxValue) {
                            bounds.Height += bounds.MinY - minY;
                        }
                        bounds.MinY = minY;
                    }
                    double maxX = shape.GetMaxX();
                    // The right edge is extended only if this shape reaches past it; a later shape
                    // from 5 to 15 leaves 30 as the right edge.
                    if (maxX > bounds.MinX + bounds.Width) {
                        bounds.Width = maxX - bounds.MinX;
                    }
                    double maxY = shape.GetMaxY();
                    if (maxY > bounds.MinY + bounds.Height) {
                        bounds.Height = maxY - bounds.MinY;
                    }
                }
                return bounds;
            }

            public static readonly RootAlignment Center = new CenterAlignment();

            public static readonly RootAlignment Median = new MedianAlignment();

            public static readonly RootAlignment LeadingOffset = new LeadingOffsetAlignment();

            public static readonly RootAlignment TrailingOffset = new TrailingOffsetAlignment();

            public static readonly RootAlignment Leading = new LeadingAlignment();

            public static readonly RootAlignment Trailing = new TrailingAlignment();

            public static readonly RootAlignment CenterOverChildren = new CenterOverChildrenAlignment();

            /// <summary>
            /// Holds six strategies; Median is the only static instance not in this array.
            /// </summary>
            public static readonly RootAlignment[] All = new RootAlignment[] { Center, CenterOverChildren, LeadingOffset, Leading, Trailing, TrailingOffset };

            private sealed class CenterAlignment : RootAlignment {
                protected override void Place(RotatedSubtreeShape parentShape, ISequence childShapes, YRectangle childrenBounds, double spacing) {
                    // Shifts by the difference between the centers; with a root center of 15 and a
                    // child center of 50, the shift is 35.
                    parentShape.Move(-parentShape.GetRootBounds().CenterX + childrenBounds.CenterX);
                }
            }

            private sealed class MedianAlignment : RootAlignment {
                protected override void Place(RotatedSubtreeShape parentShape, ISequence childShapes, YRectangle childrenBounds, double spacing) {
                    // Reads the layout from the root's graph, which must implement IGraphLayout
                    // for the cast to work.
                    Node root = parentShape.GetRealShape().GetRoot();
                    IGraphLayout layout = (IGraphLayout)root.Graph;
                    double median;
                    // With an even count the two middle children are averaged: centers 10, 30, 50,
                    // 70 take indices 1 and 2, giving (30 + 50) / 2 = 40. With an odd count the
                    // single middle child is used.
                    if (childShapes.Count % 2 == 0) {
                        RotatedSubtreeShape right = (RotatedSubtreeShape)childShapes.ElementAt(childShapes.Count / 2);
                        RotatedSubtreeShape left = (RotatedSubtreeShape)childShapes.ElementAt(childShapes.Count / 2 - 1);
                        median = (right.GetCenterX() + left.GetCenterX()) / 2d;
                    } else {
                        RotatedSubtreeShape middle = (RotatedSubtreeShape)childShapes.ElementAt(childShapes.Count / 2);
                        median = middle.GetCenterX();
                    }
                    // The root's own layout is wrapped with the inverse of the parent shape's
                    // matrix, and its center is moved onto the median.
                    RotatedNodeShape rootShape = new RotatedNodeShape(parentShape.GetModificationMatrix().GetInverse(), layout.GetNodeLayout(root));
                    parentShape.Move(-rootShape.GetCenterX() + median);
                }
            }

            private sealed class LeadingOffsetAlignment : RootAlignment {
                protected override void Place(RotatedSubtreeShape parentShape, ISequence childShapes, YRectangle childrenBounds, double spacing) {
                    // Places the root to the left of the children with a spacing gap. With minX 0,
                    // a root width of 30, a child X of 100 and a spacing of 20, the shift is 50,
                    // so the root spans 50 to 80.
                    parentShape.Move(-parentShape.GetMinX() + childrenBounds.X - parentShape.GetRootBounds().Width - spacing);
                }
            }

            private sealed class TrailingOffsetAlignment : RootAlignment {
                protected override void Place(RotatedSubtreeShape parentShape, ISequence childShapes, YRectangle childrenBounds, double spacing) {
                    // Moves the shape's minX to the children's right edge plus the spacing, which
                    // puts the shape past the children.
                    parentShape.Move(-parentShape.GetMinX() + (childrenBounds.MaxX + spacing));
                }
            }

            private sealed class LeadingAlignment : RootAlignment {
                protected override void Place(RotatedSubtreeShape parentShape, ISequence childShapes, YRectangle childrenBounds, double spacing) {
                    // Aligns the shape's minX with the children's left edge.
                    parentShape.Move(-parentShape.GetMinX() + childrenBounds.X);
                }
            }

            private sealed class TrailingAlignment : RootAlignment {
                protected override void Place(RotatedSubtreeShape parentShape, ISequence childShapes, YRectangle childrenBounds, double spacing) {
                    // Shifts so the minX lies one root width before the children's right edge.
                    // With a right edge of 200 and a root width of 30, the new minX is 170.
                    parentShape.Move(-parentShape.GetMinX() + childrenBounds.MaxX - parentShape.GetRootBounds().Width);
                }
            }

            private sealed partial class CenterOverChildrenAlignment : RootAlignment {
            }
        }
    }
}
