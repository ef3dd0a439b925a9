/*
 * Maps bus-style edge routing between a rotated or mirrored working frame and the graph's own
 * frame, then turns routing boxes into bend points. Matrix is limited to eight axis-keeping 2x2
 * transforms, and Vector reuses shared instances for the four compass directions, so results can
 * be compared by reference. BusSeparator uses its TransformMatrix to convert child directions,
 * port sides and edge target points in both directions. Route stores the group providers and the
 * graph in fields before asking a subclass to build the root bus, then commits that bus.
 * BusAlignment variants shift a bus horizontally against sibling buses or children. Sls subclasses
 * keep RoutingBound boxes and append axis-parallel points to an OrientedBus.
 */
using System;
using System.Collections;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;

namespace ZaldaNia.Algorithms.Routing.FlexiBell
{
    /// <summary>
    /// A special BusSeparator that is used in conjunction with different routing directions.
    /// </summary>
    public abstract class BusSeparator : AbstractBusLayout
    {
        /// <summary>
        /// Mathematical Matrix class.
        /// </summary>
        public class Matrix
        {
            /// <summary>
            /// These are the eight 2x2 signed permutation matrices, so the product of any two is
            /// again one of them; that is why Mult can return a shared instance from All instead of
            /// building a new matrix.
            /// </summary>
            public static readonly Matrix Identity;
            public static readonly Matrix Rotate90;
            public static readonly Matrix Rotate180;
            public static readonly Matrix Rotate270;
            public static readonly Matrix MirrorY;
            public static readonly Matrix MirrorX;
            public static readonly Matrix MirrorDiagonal;
            public static readonly Matrix Transpose;
            /// <summary>
            /// Built in the static constructor and wrapped with ListUtil.Unmodifiable, so the
            /// lookup set in GetMatirx stays fixed at these eight entries.
            /// </summary>
            public static readonly IIndexedList All;

            private readonly double[][] _entries;
            /// <summary>
            /// Set only in the static constructor, for the eight shared matrices; a Matrix made any
            /// other way through the internal constructor keeps null here, and GetInverse returns
            /// that null.
            /// </summary>
            internal Matrix InverseMatrix;
            private readonly Vector[] _cols;
            private readonly Vector[] _rows;

            /// <summary>
            /// Entries are given row by row as (a b / c d), and vectors multiply from the left as
            /// rows. For example, EAST (1,0) times Rotate90 gives (0,-1), which is NORTH.
            /// </summary>
            static Matrix()
            {
                Identity = new Matrix(1, 0, 0, 1);
                Rotate90 = new Matrix(0, -1, 1, 0);
                Rotate180 = new Matrix(-1, 0, 0, -1);
                Rotate270 = new Matrix(0, 1, -1, 0);
                MirrorY = new Matrix(1, 0, 0, -1);
                MirrorX = new Matrix(-1, 0, 0, 1);
                MirrorDiagonal = new Matrix(0, -1, -1, 0);
                Transpose = new Matrix(0, 1, 1, 0);
                IIndexedList all = new YList(10);
                all.Add(Identity);
                all.Add(Rotate90);
                all.Add(Rotate180);
                all.Add(Rotate270);
                all.Add(MirrorY);
                all.Add(MirrorX);
                all.Add(MirrorDiagonal);
                all.Add(Transpose);
                All = ListUtil.Unmodifiable(all);
                // Rotate90 and Rotate270 undo each other, while each of the other six squares to
                // Identity. For example, Rotate90 times Rotate270 has rows (0,-1)·(0,-1)=1,
                // (0,-1)·(1,0)=0 and so on, which yields Identity.
                Identity.InverseMatrix = Identity;
                Rotate90.InverseMatrix = Rotate270;
                Rotate270.InverseMatrix = Rotate90;
                Rotate180.InverseMatrix = Rotate180;
                MirrorY.InverseMatrix = MirrorY;
                MirrorX.InverseMatrix = MirrorX;
                MirrorDiagonal.InverseMatrix = MirrorDiagonal;
                Transpose.InverseMatrix = Transpose;
            }

            /// <summary>
            /// Constructor.
            /// </summary>
            internal Matrix(double a, double b, double c, double d)
            {
                // Row and column vectors are cached once here, because Mult, GetReverse and
                // Vector.Mult(Matrix) read them on every call. Length-2 arrays pass through
                // GetVector, so a row such as Rotate90's (0,-1) becomes the shared NORTH instance.
                _entries = new[] { new double[2], new double[2] };
                _entries[0][0] = a;
                _entries[0][1] = b;
                _entries[1][0] = c;
                _entries[1][1] = d;
                // Column j collects entry j of both rows into a fresh array.
                _cols = new[]
                {
                    Vector.GetVector(new[] { _entries[0][0], _entries[1][0] }),
                    Vector.GetVector(new[] { _entries[0][1], _entries[1][1] })
                };
                _rows = new[] { Vector.GetVector(_entries[0]), Vector.GetVector(_entries[1]) };
            }

            /// <summary>
            /// Returns the entry located at the given row-column pair.
            /// </summary>
            /// <param name="i">row to get from.</param>
            /// <param name="j">column to get from.</param>
            /// <returns>entry at (i,j)</returns>
            internal virtual double GetEntry(int i, int j)
            {
                return _entries[i][j];
            }

            /// <summary>
            /// Returns the column-vector located at the (left/right)side.
            /// </summary>
            /// <param name="side">0 for left-column, 1 for right-column.</param>
            /// <returns>column as vector.</returns>
            internal virtual Vector GetVCol(int side) { return _cols[side]; }

            /// <summary>
            /// Returns the row-vector located at the (up/down)side.
            /// </summary>
            /// <param name="side">0 for up-row, 1 for down-row.</param>
            /// <returns>row as vector.</returns>
            internal virtual Vector GetVRow(int side) { return _rows[side]; }

            /// <summary>
            /// Multiplies this matrix with the other matrix.
            /// </summary>
            /// <param name="matrix">the matrix to multiply this matrix with.</param>
            /// <returns>the matrix that is the result of the multiplication.</returns>
            public virtual Matrix Mult(Matrix matrix)
            {
                // Each product entry (i,j) is the dot product of this matrix's row i with the
                // argument's column j. For Rotate90 times Rotate90, r00 = 0*0 + (-1)*1 = -1, r01 =
                // 0, r10 = 0 and r11 = -1, which gives Rotate180.
                double r00 = GetVRow(0).Mult(matrix.GetVCol(0));
                double r01 = GetVRow(0).Mult(matrix.GetVCol(1));
                double r10 = GetVRow(1).Mult(matrix.GetVCol(0));
                double r11 = GetVRow(1).Mult(matrix.GetVCol(1));
                // Returns the shared instance, so callers get a matrix whose InverseMatrix is set
                // and which can be compared by reference.
                return GetMatirx(r00, r01, r10, r11);
            }

            /// <summary>
            /// Scans All with exact double equality and returns the first match. If the four values
            /// match none of the eight matrices, it throws ArgumentException.
            /// </summary>
            private static Matrix GetMatirx(double a, double b, double c,
                                            double d)
            {
                int i = 0;
                while (i < All.Count)
                {
                    Matrix current = (Matrix)All.Get(i);
                    if ((current.GetEntry(0, 0) == a && current.GetEntry(0, 1) == b
                        && current.GetEntry(1, 0) == c && current.GetEntry(1, 1) == d))
                    {
                        return current;
                    }
                    ++i;
                }

                throw new ArgumentException("No matrix found for the values " + a + " " + b + " "
            + +c + " " + d);
            }

            /// <summary>
            /// Prints each row on its own line, prefixed by its index starting at 0.
            /// </summary>
            public override string ToString()
            {
                var sb = new System.Text.StringBuilder("Matrix:\n");
                for (int i = 0; i < _entries.Length; i++)
                {
                    double[] row = _entries[i];
                    sb.Append(i).Append(": ");
                    for (int j = 0; j < row.Length; j++)
                    {
                        sb.Append(row[j]).Append(' ');
                    }
                    sb.Append('\n');
                }
                return sb.ToString();
            }

            /// <summary>
            /// Returns the inverse of this matrix.
            /// </summary>
            internal virtual Matrix GetInverse()
            {
                // Nothing is computed here; the result is the value cached by the static
                // constructor.
                return this.InverseMatrix;
            }

            /// <summary>
            /// Is this matrix element-wise equal to the other.
            /// </summary>
            /// <param name="m">the matrix to compare to.</param>
            /// <returns><code>true</code> if they are equal.</returns>
            public virtual bool IsEqual(Matrix m)
            {
                // Compares the cached row vectors with Vector.Equals, which checks entries element
                // by element, so two distinct instances with the same entries count as equal.
                return this._rows[0].Equals(m._rows[0]) && this._rows[1].Equals(m._rows[1]);
            }

        }

        /// <summary>
        /// Mathematical Vector class.
        /// </summary>
        internal sealed class Vector
        {
            /// <summary>
            /// Directions use screen orientation, with y growing downward, so NORTH is (0,-1).
            /// GetVector(x,y) hands back these instances, and ZERO, whenever the coordinates match
            /// exactly. That is what lets GetDirectionIndex, ToDirection and TransformConstraint
            /// compare by reference.
            /// </summary>
            internal static readonly Vector NORTH = new Vector(0, -1);
            internal static readonly Vector EAST = new Vector(1, 0);
            internal static readonly Vector SOUTH = new Vector(0, 1);
            internal static readonly Vector WEST = new Vector(-1, 0);
            internal static readonly Vector ZERO = new Vector(0, 0);

            private readonly double[] _entries;
            /// <summary>
            /// NaN means the value has not been computed yet; GetLength fills it on the first call
            /// and reuses it afterwards.
            /// </summary>
            private double _length = double.NaN;

            /// <summary>
            /// Stores the passed array itself rather than a copy.
            /// </summary>
            private Vector(double[] entries)
            {
                _entries = entries;
            }

            private Vector(double a, double b)
                : this(new[] { a, b })
            {
            }

            /// <summary>
            /// Dot product. The loop runs over this vector's entries, so b must have at least as
            /// many entries.
            /// </summary>
            internal double Mult(Vector b)
            {
                double result = 0;
                for (int i = 0; i < _entries.Length; i++)
                {
                    double a = _entries[i];
                    double c = b.Get(i);
                    result += a * c;
                }
                return result;
            }

            internal double Get(int i)
            {
                return _entries[i];
            }

            /// <summary>
            /// Treats this vector as a row: x is the dot product with column 0 and y with column 1.
            /// Because the result goes through GetVector, mapping a direction by a built-in matrix
            /// yields a shared direction instance.
            /// </summary>
            internal Vector Mult(Matrix matrix)
            {
                double x = Mult(matrix.GetVCol(0));
                double y = Mult(matrix.GetVCol(1));
                return GetVector(x, y);
            }

            /// <summary>
            /// Matches any Vector whose entries are element-wise equal, not only the same instance.
            /// </summary>
            public bool Equals(object obj)
            {
                if (ReferenceEquals(this, obj))
                {
                    return true;
                }
                if (!(obj is Vector))
                {
                    return false;
                }
                var cmp = (Vector)obj;
                return Collections.ArrayEquals(_entries, cmp._entries);
            }

            /// <summary>
            /// Adds a direction label only for the four shared direction instances; an equal but
            /// separate vector gets no label.
            /// </summary>
            public override string ToString()
            {
                var sb = new System.Text.StringBuilder("Vector:\n");
                for (int i = 0; i < _entries.Length; i++)
                {
                    double entry = _entries[i];
                    sb.Append(entry).Append(' ');
                }
                if (ReferenceEquals(this, NORTH))
                {
                    sb.Append("\n NORTH");
                }
                if (ReferenceEquals(this, EAST))
                {
                    sb.Append("\n EAST");
                }
                if (ReferenceEquals(this, SOUTH))
                {
                    sb.Append("\n SOUTH");
                }
                if (ReferenceEquals(this, WEST))
                {
                    sb.Append("\n WEST");
                }
                return sb.ToString();
            }

            /// <summary>
            /// Scales every entry into a new array, then re-uses a shared instance where one
            /// matches. For example, EAST times -1 gives (-1,-0), and since -0.0 == 0 this returns
            /// WEST.
            /// </summary>
            internal Vector Mult(double factor)
            {
                var newEntries = new double[_entries.Length];
                for (int i = 0; i < _entries.Length; i++)
                {
                    double a = _entries[i];
                    newEntries[i] = a * factor;
                }
                return GetVector(newEntries);
            }

            /// <summary>
            /// Returns the sum of the entries, computed once and cached. For a column of a built-in
            /// matrix there is exactly one nonzero entry, so the result is +1 or -1, and GetReverse
            /// reads it as a sign.
            /// </summary>
            internal double GetLength()
            {
                if (double.IsNaN(_length))
                {
                    _length = 0;
                    for (int i = 0; i < _entries.Length; i++)
                    {
                        double entry = _entries[i];
                        _length += entry;
                    }
                }
                return _length;
            }

            /// <summary>
            /// Indices run 0 north, 1 east, 2 south and 3 west. Only the shared instances match,
            /// because the checks are by reference; any other vector throws ArgumentException.
            /// </summary>
            internal int GetDirectionIndex()
            {
                if (ReferenceEquals(this, SOUTH))
                {
                    return 2;
                }
                if (ReferenceEquals(this, EAST))
                {
                    return 1;
                }
                if (ReferenceEquals(this, NORTH))
                {
                    return 0;
                }
                if (ReferenceEquals(this, WEST))
                {
                    return 3;
                }
                throw new ArgumentException("not a direction " + this);
            }

            /// <summary>
            /// The inverse of GetDirectionIndex: it returns the shared instance for an index from 0
            /// to 3 and throws for any other value.
            /// </summary>
            internal static Vector GetVector(int direction)
            {
                if (direction == 2)
                {
                    return SOUTH;
                }
                if (direction == 1)
                {
                    return EAST;
                }
                if (direction == 0)
                {
                    return NORTH;
                }
                if (direction == 3)
                {
                    return WEST;
                }
                throw new ArgumentException("Invalid direction " + direction);
            }

            /// <summary>
            /// Length-2 arrays go through GetVector(x,y) so that a shared instance can be found;
            /// arrays of any other length are wrapped as they are.
            /// </summary>
            internal static Vector GetVector(double[] newEntries)
            {
                if (newEntries.Length == 2)
                {
                    return GetVector(newEntries[0], newEntries[1]);
                }
                return new Vector(newEntries);
            }

            /// <summary>
            /// Checks ZERO first, then the four directions, using exact equality; any other pair
            /// gets a new instance.
            /// </summary>
            internal static Vector GetVector(double x, double y)
            {
                if (ZERO._entries[0] == x && ZERO._entries[1] == y)
                {
                    return ZERO;
                }
                if (NORTH._entries[0] == x && NORTH._entries[1] == y)
                {
                    return NORTH;
                }
                if (EAST._entries[0] == x && EAST._entries[1] == y)
                {
                    return EAST;
                }
                if (SOUTH._entries[0] == x && SOUTH._entries[1] == y)
                {
                    return SOUTH;
                }
                if (WEST._entries[0] == x && WEST._entries[1] == y)
                {
                    return WEST;
                }
                return new Vector(x, y);
            }

            internal static Vector GetVector(Point2D p)
            {
                return GetVector(p.X, p.Y);
            }
        }

        /// <summary>
        /// Set by Route and by AssignDirections, and read by GetTargetPoint, GetPortConstraint and
        /// the bus factories. AssignDirections clears it in its finally block, whereas Route leaves
        /// it set.
        /// </summary>
        protected LayoutGraph Graph;

        /// <summary>
        /// Maps directions from the working frame to the graph frame, as in TransformDirection; its
        /// inverse maps graph points and port sides into the working frame.
        /// </summary>
        protected readonly Matrix TransformMatrix;

        /// <summary>
        /// Both providers map a node to a BusLayout.Group; CreateChildBus and CreateRootBus cast
        /// their values to that type.
        /// </summary>
        protected IDataProvider ChildGroups;
        protected IDataProvider RootGroups;

        /// <summary>
        /// Replaced with a new list on each Route call. Only CreateChildBus adds to it;
        /// CreateRootBus does not.
        /// </summary>
        protected IIndexedList Buses;

        /// <summary>
        /// Route calls this with the root node and a direction that has already been mapped into
        /// the working frame by TransformDirectionBack.
        /// </summary>
        protected abstract OrientedBus CreateBus(Node node, BusDirection direction);

        /// <summary>
        /// Returns a direction in the working frame; AssignDirections maps it to the graph frame
        /// before storing it.
        /// </summary>
        protected abstract BusDirection GetDirection(Node node);

        /// <summary>
        /// Exposed through BusPadding. The padding added in Sls.GetRoutingBound uses its own
        /// constant 20 and does not read this field.
        /// </summary>
        internal double FlexiBellBusFactor = 20.0;

        protected BusSeparator(Matrix matrix)
        {
            TransformMatrix = matrix;
        }

        /// <summary>
        /// This base implementation returns null.
        /// </summary>
        public virtual LayoutResult CreateLayout(BusLayout layout, LayoutGraph graph, Node root)
        {
            return null;
        }

        /// <summary>
        /// Reads the edge's target point from Graph, so Graph must be set. A null point stays null;
        /// any other point is mapped into the working frame.
        /// </summary>
        protected virtual Point2D GetTargetPoint(Edge edge)
        {
            return CreatePointObj(TransformMatrix, Graph.GetTargetPoint(edge));
        }

        /// <summary>
        /// The LTgt constructor clears the edge's existing bend points and maps its target point
        /// into the working frame.
        /// </summary>
        internal virtual Sls.LTgt CreateTarget(Edge edge, OrientedBus bus)
        {
            return new Sls.LTgt(TransformMatrix, Graph, edge, bus);
        }

        /// <summary>
        /// Builds a fresh root bus from RootGroups on each call. Its box becomes routing bound 0
        /// and the given bus becomes bound 1.
        /// </summary>
        internal virtual Sls.LSrc CreateSource(Node node, OrientedBus bus)
        {
            return new Sls.LSrc(CreateRootBus(node), bus);
        }

        protected virtual OrientedBus CreateRootBus(Node node)
        {
            return new OrientedBus(TransformMatrix, (BusLayout.Group)RootGroups.Get(node));
        }

        /// <summary>
        /// Records the new bus in Buses, which is the list that BusAlignment variants receive as
        /// siblings.
        /// </summary>
        protected virtual OrientedBus CreateChildBus(Node node)
        {
            var bus = new OrientedBus(TransformMatrix, (BusLayout.Group)ChildGroups.Get(node));
            Buses.Add(bus);
            return bus;
        }

        /// <summary>
        /// For each out-edge of root, the child's working-frame direction is mapped to the graph
        /// frame and stored as an int. Graph is set for the duration, so GetDirection can use
        /// GetPortConstraint, and it is cleared even when an exception is thrown.
        /// </summary>
        public virtual void AssignDirections(Node root, IDataAcceptor directionMap)
        {
            Graph = (LayoutGraph)root.Graph;
            try
            {
                for (Edge edge = root.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
                {
                    Node child = edge.Target;
                    // With Rotate90 as the transform, a child that the subclass places EAST is
                    // stored as North, because EAST times Rotate90 gives NORTH.
                    sbyte direction = TransformDirection(GetDirection(child));
                    directionMap.SetInt(child, direction);
                }
            }
            finally
            {
                Graph = null;
            }
        }

        /// <summary>
        /// Only the first in-edge's constraint is read. With no in-edge, or no constraint on it,
        /// the result is a PortSide.Any constraint, which passes through TransformConstraint
        /// unchanged.
        /// </summary>
        protected virtual PortConstraint GetPortConstraint(Node node)
        {
            Edge inEdge = node.FirstInEdge;
            PortConstraint constraint = inEdge != null ? PortConstraint.Get(Graph, inEdge) : null;
            if (constraint == null)
            {
                constraint = PortConstraint.Create(PortSide.Any);
            }
            return TransformConstraint(constraint);
        }

        /// <summary>
        /// A constraint with no fixed side is returned as the same object. Otherwise the side is
        /// mapped through the inverse matrix. With Rotate90, whose inverse is Rotate270, NORTH
        /// (0,-1) becomes (1,0), so a north port in the graph is treated as East in the working
        /// frame.
        /// </summary>
        private PortConstraint TransformConstraint(PortConstraint constraint)
        {
            Vector side;
            if (constraint.AtNorth)
            {
                side = Vector.NORTH;
            }
            else if (constraint.AtEast)
            {
                side = Vector.EAST;
            }
            else if (constraint.AtSouth)
            {
                side = Vector.SOUTH;
            }
            else if (constraint.AtWest)
            {
                side = Vector.WEST;
            }
            else
            {
                return constraint;
            }

            // The inverse of a built-in matrix maps each of the four directions onto a shared
            // direction instance, so one of the reference checks below matches.
            Vector transformed = side.Mult(TransformMatrix.GetInverse());
            if (ReferenceEquals(transformed, Vector.NORTH))
            {
                return PortConstraint.Create(PortSide.North);
            }
            if (ReferenceEquals(transformed, Vector.EAST))
            {
                return PortConstraint.Create(PortSide.East);
            }
            if (ReferenceEquals(transformed, Vector.SOUTH))
            {
                return PortConstraint.Create(PortSide.South);
            }
            if (ReferenceEquals(transformed, Vector.WEST))
            {
                return PortConstraint.Create(PortSide.West);
            }
            throw new Exception("Should not reach... " + constraint);
        }

        /// <summary>
        /// Undefined and Any have no side vector, so their numeric value is returned unchanged.
        /// </summary>
        protected virtual sbyte TransformDirection(BusDirection direction)
        {
            Vector side = GetSide(direction);
            if (side == null)
            {
                return (sbyte)direction;
            }
            return ToDirection(side.Mult(TransformMatrix), direction);
        }

        /// <summary>
        /// Applies the inverse matrix, so it reverses TransformDirection; for example, with
        /// Rotate90, North maps back to East.
        /// </summary>
        protected virtual sbyte TransformDirectionBack(BusDirection direction)
        {
            Vector side = GetSide(direction);
            if (side == null)
            {
                return (sbyte)direction;
            }
            return ToDirection(side.Mult(TransformMatrix.GetInverse()), direction);
        }

        /// <summary>
        /// Returns null for Undefined and Any and throws ArgumentException for any value not listed
        /// here.
        /// </summary>
        private static Vector GetSide(BusDirection direction)
        {
            switch (direction)
            {
                case BusDirection.South:
                    return Vector.SOUTH;
                case BusDirection.North:
                    return Vector.NORTH;
                case BusDirection.East:
                    return Vector.EAST;
                case BusDirection.Undefined:
                case BusDirection.Any:
                    return null;
                case BusDirection.West:
                    return Vector.WEST;
                default:
                    throw new ArgumentException("Not implemented for " + (sbyte)direction);
            }
        }

        /// <summary>
        /// The direction parameter is used only in the exception message; the result depends on
        /// transformed alone.
        /// </summary>
        private static sbyte ToDirection(Vector transformed, BusDirection direction)
        {
            if (ReferenceEquals(transformed, Vector.NORTH))
            {
                return (sbyte)BusDirection.North;
            }
            if (ReferenceEquals(transformed, Vector.EAST))
            {
                return (sbyte)BusDirection.East;
            }
            if (ReferenceEquals(transformed, Vector.SOUTH))
            {
                return (sbyte)BusDirection.South;
            }
            if (ReferenceEquals(transformed, Vector.WEST))
            {
                return (sbyte)BusDirection.West;
            }
            throw new Exception("Should not reach... " + (sbyte)direction);
        }

        /// <summary>
        /// The fields must be assigned before CreateBus, because the bus factories and
        /// GetTargetPoint read them. The direction comes in graph frame and is mapped into the
        /// working frame before the subclass sees it. The root bus is committed before its group is
        /// returned.
        /// </summary>
        public virtual BusLayout.Group Route(IDataProvider rootGroups, IDataProvider childGroups, LayoutGraph graph, Node root, BusDirection direction)
        {
            ChildGroups = childGroups;
            RootGroups = rootGroups;
            Graph = graph;
            Buses = new YList();
            OrientedBus bus = CreateBus(root, (BusDirection)TransformDirectionBack(direction));
            bus.Commit();
            return bus.GetGroup();
        }

        public virtual Matrix Transformation
        {
            get
            {
                return TransformMatrix;
            }
        }

        /// <summary>
        /// Returns the comparer that matches the orientation of the transformation.
        /// </summary>
        public virtual IComparer GetReverse()
        {
            // A nonzero entry (0,0) means the transform keeps x on x (Identity, Rotate180, MirrorX
            // or MirrorY), and the sign of column 0 tells whether x is flipped. Otherwise the axes
            // are swapped and column 1 gives the sign; for Rotate90, column 1 is (-1,0), so the
            // factor becomes -1.
            if (TransformMatrix.GetEntry(0, 0) != 0)
            {
                var comp = new Comparers.CoordinateComparer(false);
                if (TransformMatrix.GetVCol(0).GetLength() < 0)
                {
                    comp.SetFactor(-1);
                }
                return comp;
            }
            var cmp = new Comparers.CoordinateComparer(true);
            if ((TransformMatrix.GetVCol(1).GetLength()) < 0)
            {
                cmp.SetFactor(-1);
            }
            return cmp;
        }

        /// <summary>
        /// Transforms the given point with the inverse of the given matrix.
        /// </summary>
        public static Point2D CreatePointObj(Matrix p, Point2D point)
        {
            // Multiplies the point by the inverse of p. With p = Rotate90, whose inverse is
            // Rotate270 with columns (0,-1) and (1,0), the point (3,5) becomes (-5,3).
            if (point == null)
            {
                return null;
            }

            Vector pV = Vector.GetVector(point.X, point.Y);
            Vector pT = pV.Mult(p.GetInverse());
            return new Point2D(pT.Get(0), pT.Get(1));
        }

        public virtual double BusPadding
        {
            get
            {
                return FlexiBellBusFactor;
            }
            set
            {
                FlexiBellBusFactor = value;
            }
        }

        /// <summary>
        /// Returns the comparer used for sorting.
        /// </summary>
        /// <returns>the comparer used.</returns>
        public virtual IComparer GetcomparerEx()
        {
            // Returns the same comparer as GetReverse.
            return GetReverse();
        }

        /// <summary>
        /// Each variant computes one horizontal shift and passes it to bus.MoveBy. Apply first
        /// merges the sibling buses into a single bounding rectangle.
        /// </summary>
        public abstract class BusAlignment
        {
            protected abstract void Align(OrientedBus bus, IIndexedList buses, Rectangle bounds, double distance);

            internal void Apply(OrientedBus bus, IIndexedList buses, double distance)
            {
                Align(bus, buses, GetBounds(buses), distance);
            }

            /// <summary>
            /// The MaxValue origin marks that no bus has been read yet, so the first bus resets
            /// width and height to 0 before the maxima extend them. For buses spanning x 10..30 and
            /// then 0..15, the result is X 0 and W 30. An empty list returns the MaxValue origin
            /// with zero size.
            /// </summary>
            protected static Rectangle GetBounds(IIndexedList buses)
            {
                var bounds = new Rectangle.Mutable(double.MaxValue, double.MaxValue, 0, 0);
                IIterator iterator = ((IIterable)buses).GetIterator();
                while (iterator.HasNext)
                {
                    var bus = (OrientedBus)iterator.Next();
                    double minX = bus.GetMinX();
                    if (minX < bounds.X)
                    {
                        bounds.W = bounds.X == double.MaxValue ? 0 : bounds.W + bounds.X - minX;
                        bounds.X = minX;
                    }
                    double minY = bus.GetMinY();
                    if (minY < bounds.Y)
                    {
                        bounds.H = bounds.Y == double.MaxValue ? 0 : bounds.H + bounds.Y - minY;
                        bounds.Y = minY;
                    }
                    double maxX = bus.GetMaxX();
                    if (maxX > bounds.X + bounds.W)
                    {
                        bounds.W = maxX - bounds.X;
                    }
                    double maxY = bus.GetMaxY();
                    if (maxY > bounds.Y + bounds.H)
                    {
                        bounds.H = maxY - bounds.Y;
                    }
                }
                return bounds;
            }

            protected BusAlignment()
            {
            }

            /// <summary>
            /// All holds six instances in this order; Median is reachable only through its own
            /// field.
            /// </summary>
            public static readonly BusAlignment Center = new CenterAlignment();
            public static readonly BusAlignment Median = new MedianAlignment();
            public static readonly BusAlignment LeftOf = new LeftOfAlignment();
            public static readonly BusAlignment RightOf = new RightOfAlignment();
            public static readonly BusAlignment Left = new LeftAlignment();
            public static readonly BusAlignment Right = new RightAlignment();
            public static readonly BusAlignment CenterOverChildren = new ChildrenCenterAlignment();
            public static readonly BusAlignment[] All = { Center, CenterOverChildren, LeftOf, Left, Right, RightOf };

            private sealed class CenterAlignment : BusAlignment
            {
                protected override void Align(OrientedBus bus, IIndexedList buses, Rectangle bounds, double distance)
                {
                    // Moves the bus so that its centre x matches the centre of the sibling bounds.
                    bus.MoveBy(-bus.GetBounds().CenterX + bounds.CenterX);
                }
            }

            private sealed class MedianAlignment : BusAlignment
            {
                protected override void Align(OrientedBus bus, IIndexedList buses, Rectangle bounds, double distance)
                {
                    // Uses the buses in list order and reads their GetX values. With four buses it
                    // averages indices 1 and 2; with five it takes index 2. The root's layout is
                    // mapped into the bus frame by the inverse matrix before its centre is aligned
                    // to that median.
                    Node root = bus.GetGroup().GetRoot();
                    var layout = (IGraphLayout)root.Graph;
                    double median;
                    if (buses.Count % 2 == 0)
                    {
                        var upper = (OrientedBus)buses.Get(buses.Count / 2);
                        var lower = (OrientedBus)buses.Get(buses.Count / 2 - 1);
                        median = (upper.GetX() + lower.GetX()) / 2;
                    }
                    else
                    {
                        var middle = (OrientedBus)buses.Get(buses.Count / 2);
                        median = middle.GetX();
                    }
                    var rootLayout = new TransformedNodeLayout(bus.GetMatrix().GetInverse(), layout.GetLayout(root));
                    bus.MoveBy(-rootLayout.GetCenterX() + median);
                }
            }

            private sealed class LeftOfAlignment : BusAlignment
            {
                protected override void Align(OrientedBus bus, IIndexedList buses, Rectangle bounds, double distance)
                {
                    // Puts the bus fully left of the bounds with a gap of distance. With MinX 100,
                    // width 40 and distance 20, the bus then spans 40..80.
                    bus.MoveBy(-bus.GetMinX() + bounds.MinX - bus.GetBounds().Width - distance);
                }
            }

            private sealed class RightOfAlignment : BusAlignment
            {
                protected override void Align(OrientedBus bus, IIndexedList buses, Rectangle bounds, double distance)
                {
                    // Puts the bus's left edge at distance past the right edge of the bounds.
                    bus.MoveBy(-bus.GetMinX() + (bounds.MaxX + distance));
                }
            }

            private sealed class LeftAlignment : BusAlignment
            {
                protected override void Align(OrientedBus bus, IIndexedList buses, Rectangle bounds, double distance)
                {
                    // Aligns the bus's left edge with the left edge of the bounds.
                    bus.MoveBy(-bus.GetMinX() + bounds.MinX);
                }
            }

            private sealed class RightAlignment : BusAlignment
            {
                protected override void Align(OrientedBus bus, IIndexedList buses, Rectangle bounds, double distance)
                {
                    // Aligns the bus's right edge with the right edge of the bounds.
                    bus.MoveBy(-bus.GetMinX() + bounds.MaxX - bus.GetBounds().Width);
                }
            }

            private sealed class ChildrenCenterAlignment : BusAlignment
            {
                protected override void Align(OrientedBus bus, IIndexedList buses, Rectangle bounds, double distance)
                {
                    // Spans the root's children, mapped into the bus frame, from the leftmost left
                    // edge to the rightmost right edge, and centres the bus over that span. For
                    // children covering 0..100 and a bus width of 30, the bus's left edge moves to
                    // 35.
                    Matrix matrix = bus.GetMatrix();
                    Node root = bus.GetGroup().GetRoot();
                    var layout = (IGraphLayout)root.Graph;
                    double minX = double.MaxValue;
                    double maxX = double.MinValue;
                    for (Edge edge = root.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
                    {
                        Node child = edge.Target;
                        var childLayout = new TransformedNodeLayout(matrix.InverseMatrix, layout.GetLayout(child));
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
                    double busWidth = bus.GetWidth();
                    double target = (minX + maxX) / 2 - busWidth / 2;
                    bus.MoveBy(-bus.GetMinX() + target);
                }
            }
        }
    }

    /// <summary>
    /// Holds a list of RoutingBound boxes and the bus that receives points. Each Set method adds
    /// one point that moves along a single axis to a side of the chosen box, keeping the bus's
    /// other coordinate.
    /// </summary>
    internal abstract class Sls
    {
        /// <summary>
        /// A box defined by one or two corner points, widened on every side by the same padding;
        /// the Min and Max properties need _point0 to be set.
        /// </summary>
        internal sealed class RoutingBound
        {
            private Point2D _point0;
            private Point2D _point1;
            private readonly double _padding;

            internal RoutingBound()
            {
            }

            /// <summary>
            /// The new bound shares the two Point2D references. Its padding replaces the source's
            /// padding rather than adding to it.
            /// </summary>
            internal RoutingBound(RoutingBound rb, double paddign)
            {
                this._padding = paddign;
                _point0 = rb._point0;
                _point1 = rb._point1;
            }

            internal RoutingBound(Point2D point)
            {
                _point0 = point;
            }

            /// <summary>
            /// The first point fills _point0. A point equal to _point0 is ignored, a second
            /// distinct point fills _point1, and a third distinct point throws.
            /// </summary>
            internal void AddPoint(Point2D point)
            {
                if (_point0 == null)
                {
                    _point0 = point;
                }
                else if (_point0.Equals(point))
                {
                    return;
                }
                else if (_point1 == null)
                {
                    _point1 = point;
                }
                else
                {
                    throw new InvalidOperationException("RoutingBound still has two points assigned");
                }
            }


            internal RoutingBound AddPadding(double padding)
            {
                return new RoutingBound(this, padding);
            }

            /// <summary>
            /// One point is enough: it describes a zero-size box that padding can widen.
            /// </summary>
            internal bool IsComplete()
            {
                return _point0 != null;
            }

            internal double Padding { get { return _padding; } }

            internal double Width
            {
                get
                {
                    return Maxx - Minx;
                }
            }

            /// <summary>
            /// With points x 10 and 40 and padding 20, Maxx is 60, Minx is -10 and Width is 70.
            /// </summary>
            internal double Maxx
            {
                get
                {
                    if (_point1 == null)
                    {
                        return _point0.X + _padding;
                    }
                    return Math.Max(_point0.X + _padding, _point1.X + _padding);
                }

            }

            internal double Minx
            {
                get
                {
                    if (_point1 == null)
                    {
                        return _point0.X - _padding;
                    }
                    return Math.Min(_point0.X - _padding, _point1.X - _padding);
                }

            }

            internal double Height
            {
                get
                {
                    return Maxy - Miny;
                }

            }

            internal double Maxy
            {
                get
                {
                    if (_point1 == null)
                    {
                        return _point0.Y + _padding;
                    }
                    return Math.Max(_point0.Y + _padding, _point1.Y + _padding);
                }

            }

            internal double Miny
            {
                get
                {
                    if (_point1 == null)
                    {
                        return _point0.Y - _padding;
                    }
                    return Math.Min(_point0.Y - _padding, _point1.Y - _padding);
                }

            }

            internal Point2D Point1
            {
                get { return _point1; }
            }

            internal Point2D Point0
            {
                get { return _point0; }
            }

            /// <summary>
            /// Compares the two points only, so a padded copy equals its source; GetHashCode
            /// likewise ignores padding.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (this == obj)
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
                var other = (RoutingBound)obj;
                if (_point0 == null)
                {
                    if (other._point0 != null)
                    {
                        return false;
                    }
                }
                else if (!_point0.Equals(other._point0))
                {
                    return false;
                }
                if (_point1 == null)
                {
                    if (other._point1 != null)
                    {
                        return false;
                    }
                }
                else if (!_point1.Equals(other._point1))
                {
                    return false;
                }
                return true;
            }

            public override int GetHashCode()
            {
                int result = _point0 != null ? _point0.GetHashCode() : 0;
                result = 29 * result + (_point1 != null ? _point1.GetHashCode() : 0);
                return result;
            }

            /// <summary>
            /// Reads Width and Height, which fail on a bound that has no point.
            /// </summary>
            public override string ToString()
            {
                return "RoutingBound{" +
                    "point0=" + _point0 +
                    ", point1=" + _point1 +
                    " | width=" + Width + ", " +
                    "height=" + Height +
                    '}';
            }

        }

        /// <summary>
        /// Special finishing wource that appends where each edge ends on the target node.
        /// </summary>
        internal sealed class LTgt : Sls
        {
            private readonly Point2D _targetPoint;
            private readonly EdgeLayout _edgeLayout;
            private bool _targetPointsAppended;

            /// <summary>
            /// Clears the edge's existing bend points first, so the bus supplies all of its points
            /// later. The target point, mapped into the working frame, becomes the single routing
            /// bound at index 0.
            /// </summary>
            internal LTgt(BusSeparator.Matrix matrix, LayoutGraph graph, Edge edge, OrientedBus direction)
                : base(direction)
            {
                this._edgeLayout = graph.GetEdgeLayout(edge);
                _edgeLayout.ClearPoints();
                _targetPoint = BusSeparator.CreatePointObj(matrix, graph.GetTargetPoint(edge));
                var rb = new RoutingBound();
                rb.AddPoint(new Point2D(_targetPoint.X, _targetPoint.Y));
                AddRoutinBound(rb);
            }

            internal Point2D TargetPoint
            {
                get
                {
                    return _targetPoint;
                }

            }

            /// <summary>
            /// Can run only once per instance; a second call throws. The bus is committed before
            /// the edge layout is handed to its group.
            /// </summary>
            internal void AppendTargetPoints()
            {
                if (_targetPointsAppended)
                {
                    throw new InvalidOperationException("TargetPoints already have beend appended");
                }
                Direction.Commit();
                Direction.GetGroup().AddEdgeLayout(_edgeLayout);
                _targetPointsAppended = true;
            }

            /// <summary>
            /// Adds the working-frame target point to the bus.
            /// </summary>
            public void BuildIncomingPoint()
            {
                Direction.AddPoint(_targetPoint.X, _targetPoint.Y);
            }

            /// <summary>
            /// The target point is added before AppendTargetPoints commits, so it becomes part of
            /// the committed route; the bus is then closed and committed again.
            /// </summary>
            public void BuildBend()
            {
                BuildIncomingPoint();
                AppendTargetPoints();
                Direction.Close();
                Direction.Commit();
            }
        }

        /// <summary>
        /// Special starting wource that defines the bounds where each edge starts from the src node.
        /// </summary>
        internal sealed class LSrc : Sls
        {
            /// <summary>
            /// Creates an instance with no bus and no routing bounds.
            /// </summary>
            internal LSrc()
                : base(null)
            {
            }

            /// <summary>
            /// Primary constructor.
            /// </summary>
            internal LSrc(OrientedBus source, OrientedBus direction)
                : base(direction)
            {
                // Index 0 is the box spanned by the source bus and index 1 the box spanned by the
                // direction bus; these indices are the levels that the Set methods take.
                var rb = new RoutingBound();
                rb.AddPoint(new Point2D(source.GetMinX(), source.GetMinY()));
                rb.AddPoint(new Point2D(source.GetMaxX(), source.GetMaxY()));
                AddRoutinBound(rb);
                rb = new RoutingBound();
                rb.AddPoint(new Point2D(direction.GetMinX(), direction.GetMinY()));
                rb.AddPoint(new Point2D(direction.GetMaxX(), direction.GetMaxY()));
                AddRoutinBound(rb);
            }
        }

        protected readonly IIndexedList RoutingBounds;
        protected readonly OrientedBus Direction;

        protected Sls(OrientedBus direction)
        {
            RoutingBounds = new YList();
            this.Direction = direction;
        }

        /// <summary>
        /// Rejects a bound that has no point, because the Min and Max properties would fail on it
        /// later.
        /// </summary>
        internal virtual void AddRoutinBound(RoutingBound rb)
        {
            if (!rb.IsComplete())
            {
                throw new ArgumentException("RoutingBound is not complete " + rb);
            }
            RoutingBounds.Add(rb);
        }

        internal virtual RoutingBound GetRoutingBound(int index)
        {
            return (RoutingBound)RoutingBounds.Get(index);
        }

        /// <summary>
        /// Padding adds a fixed 20 on every side in a new copy, leaving the stored bound unchanged.
        /// </summary>
        private RoutingBound GetRoutingBound(int index, bool includePadding)
        {
            RoutingBound routin = GetRoutingBound(index);
            if (includePadding)
            {
                routin = routin.AddPadding(20d);
            }
            return routin;
        }

        internal virtual int GetSize()
        {
            return RoutingBounds.Count;
        }

        /// <summary>
        /// Builds a Segment from the bound's Miny and the bus's current y and x.
        /// </summary>
        public virtual Segment GetRightMost(int i)
        {
            return CreatePoint(GetRoutingBound(i));
        }

        private Segment CreatePoint(RoutingBound routinb)
        {
            return new Segment(routinb.Miny, CurrentY, CurrentX);
        }

        /// <summary>
        /// Like GetRightMost, but it takes the current y and the bound's Maxy, in that order.
        /// </summary>
        public virtual Segment GetLeftMost(int i)
        {
            return CreatePointReverse(GetRoutingBound(i));
        }

        private Segment CreatePointReverse(RoutingBound routin)
        {
            return new Segment(CurrentY, routin.Maxy, CurrentX);
        }

        /// <summary>
        /// Adds a point at the current x and the bound's Miny. For a bound with y 50..80 and
        /// padding on, Miny is 30, so a bus at (10,100) gets the point (10,30).
        /// </summary>
        internal virtual void SetDown(int level)
        {
            SetDown(GetRoutingBound(level, false));
        }

        internal virtual void SetDown(int level, bool padding)
        {
            SetDown(GetRoutingBound(level, padding));
        }

        internal virtual void SetDown(RoutingBound routin)
        {
            SetHeight(routin.Miny);
        }

        internal virtual void SetUp(int level)
        {
            SetUp(GetRoutingBound(level, false));
        }

        internal virtual void SetUp(int level, bool padding)
        {
            SetUp(GetRoutingBound(level, padding));
        }

        /// <summary>
        /// Adds a point at the current x and the bound's Maxy.
        /// </summary>
        internal virtual void SetUp(RoutingBound routin)
        {
            SetHeight(routin.Maxy);
        }

        internal virtual void SetRight(int level)
        {
            SetRight(GetRoutingBound(level, false));
        }

        internal virtual void SetRight(int level, bool padding)
        {
            SetRight(GetRoutingBound(level, padding));
        }


        /// <summary>
        /// SetRight uses the bound's Minx, whereas SetLeft uses Maxx.
        /// </summary>
        internal virtual void SetRight(RoutingBound routin)
        {
            SetWidth(routin.Minx);
        }

        internal virtual void SetLeft(int level)
        {
            SetLeft(GetRoutingBound(level, false));
        }

        internal virtual void SetLeft(int level, bool padding)
        {
            SetLeft(GetRoutingBound(level, padding));
        }

        internal virtual void SetLeft(RoutingBound routin)
        {
            SetWidth(routin.Maxx);
        }

        /// <summary>
        /// Keeps the bus's current y, so the new point differs only in x; SetHeight below does the
        /// same with x.
        /// </summary>
        private void SetWidth(double value)
        {
            Direction.AddPoint(value, CurrentY);
        }

        private void SetHeight(double value)
        {
            Direction.AddPoint(CurrentX, value);
        }

        /// <summary>
        /// Reads the bus again on each access, so it reflects the points already added.
        /// </summary>
        protected virtual double CurrentX
        {
            get
            {
                return Direction.GetX();
            }
        }

        protected virtual double CurrentY
        {
            get
            {
                return Direction.GetY();
            }
        }

    }
}
