/*
 * Lays out tree shapes in a rotated or mirrored frame. Each AWG holds one of eight fixed 2x2
 * matrices (mfx) and converts direction codes and points between the outside frame and the one its
 * subclasses compute in. V stores the two shape maps and the graph in fields, asks the subclass
 * hook IN to build the root shape for the inverted direction, calls Fn on it and returns its
 * original shape; aG stores the graph while it records a converted direction for each child of a
 * root. AWl wraps one shape and works on a form of it read through the inverse matrix, and mfq and
 * mfo supply direction vectors and horizontal alignment strategies.
 */
namespace O
{
    public abstract partial class AWG : VF
    {
        /// <summary>
        /// Fixed at construction; t and InverseDirection map direction codes through it and its
        /// inverse R.t(), and f and o hand it to every AWl they create.
        /// </summary>
        protected readonly AWG.mfx R;
        /// <summary>
        /// Set by aG for its loop over children and by V before IN runs; x, B and n read it, so
        /// they need one of those calls to have set it first.
        /// </summary>
        protected yW bnt;
        /// <summary>
        /// Map that o looks new shapes up in; set by V.
        /// </summary>
        protected Dx bnu;
        /// <summary>
        /// Map that f looks shapes up in; set by V.
        /// </summary>
        protected Dx bnv;
        /// <summary>
        /// Collects every AWl that o creates; V replaces it with a fresh list on each call, so o
        /// needs V to have run.
        /// </summary>
        protected DZ bnw;
        /// <summary>
        /// Default of 20 for the value exposed through property w.
        /// </summary>
        internal double u = 20;

        protected AWG(AWG.mfx matrix) { this.R = matrix; }

        public virtual VG DJ(VQ layout, yW graph, ag node) { return null; }

        /// <summary>
        /// Takes the point bnt.KM gives for the edge and maps it through the inverse of R using the
        /// static f.
        /// </summary>
        protected virtual AQ x(DA edge) { return f(R, bnt.KM(edge)); }

        internal virtual AWF.mfm B(DA edge, AWl shape) { return new AWF.mfm(R, bnt, edge, shape); }
        /// <summary>
        /// Builds the node's shape with f, so it comes from bnv.
        /// </summary>
        internal virtual AWF.mfu k(ag node, AWl shape) { return new AWF.mfu(f(node), shape); }

        /// <summary>
        /// Wraps the shape stored for the node in bnv; the cast fails if the stored value is not a
        /// VQ.PT.
        /// </summary>
        protected virtual AWl f(ag node) { return new AWl(R, (VQ.PT)bnv.p(node)); }
        /// <summary>
        /// Like f but reads bnu and also registers the new AWl in bnw.
        /// </summary>
        protected virtual AWl o(ag node) { AWl shape = new AWl(R, (VQ.PT)bnu.p(node)); bnw.Add(shape); return shape; }

        /// <summary>
        /// Subclass hook that builds the shape for a node laid out toward the given direction code;
        /// V calls it for the root.
        /// </summary>
        protected abstract AWl IN(ag node, sbyte direction);
        /// <summary>
        /// Subclass hook giving a node's direction code in the internal frame; aG converts it with
        /// t before storing it.
        /// </summary>
        protected abstract sbyte uO(ag node);

        /// <summary>
        /// Walks the root's outgoing edges (h first, then each w link), asks uO for each child's
        /// direction and stores the t-converted code in directions. bnt comes from root.u for the
        /// loop and is cleared in finally even when uO or t throws; codes outside -2..3 make t
        /// throw.
        /// </summary>
        public virtual void aG(ag root, yj directions) {
            bnt = (yW)root.u;
            try {
                for (DA edge = root.h; edge != null; edge = edge.w) {
                    ag child = edge.d;
                    sbyte direction = uO(child);
                    sbyte transformed = t(direction);
                    directions.N(child, transformed);
                }
            } finally {
                bnt = null;
            }
        }

        /// <summary>
        /// Fetches an RD through RD.s for the edge node.W; when there is no such edge or RD.s gives
        /// null it falls back to RD.U(Ry.u), and either way the result goes through Y.
        /// </summary>
        protected virtual RD n(ag node) {
            DA edge = node.W;
            RD result = edge != null ? RD.s(bnt, edge) : null;
            if (result == null) result = RD.U(Ry.u);
            return Y(result);
        }
        /// <summary>
        /// Turns a direction code into the code of the direction R maps it to: 0 north (0,-1), 1
        /// east (1,0), 2 south (0,1), 3 west (-1,0). The vector is multiplied as a row vector by R
        /// and compared by reference, which works because mfq.U returns shared instances. Example
        /// with R = Q (0,-1,1,0): north becomes (-1,0), west, so 0 gives 3. -1 and -2 pass through;
        /// other codes throw.
        /// </summary>
        protected virtual sbyte t(sbyte direction) {
            switch (direction) {
                case 2:
                    AWG.mfq south = AWG.mfq.Q.uF(R);
                    // For any of the eight static matrices the product of an axis vector is again
                    // an axis vector, so this throw is reached only for other matrices.
                    return (south == AWG.mfq.k) ? (sbyte)0 : (south == AWG.mfq.V) ? (sbyte)1 : (south == AWG.mfq.y) ? (sbyte)3 : (south == AWG.mfq.Q) ? (sbyte)2 : throw new global::System.Exception("Should not reach... " + direction);
                case 0:
                    AWG.mfq north = AWG.mfq.k.uF(R);
                    return (north == AWG.mfq.k) ? (sbyte)0 : (north == AWG.mfq.V) ? (sbyte)1 : (north == AWG.mfq.y) ? (sbyte)3 : (north == AWG.mfq.Q) ? (sbyte)2 : throw new global::System.Exception("Should not reach... " + direction);
                case 1:
                    AWG.mfq east = AWG.mfq.V.uF(R);
                    return (east == AWG.mfq.k) ? (sbyte)0 : (east == AWG.mfq.V) ? (sbyte)1 : (east == AWG.mfq.y) ? (sbyte)3 : (east == AWG.mfq.Q) ? (sbyte)2 : throw new global::System.Exception("Should not reach... " + direction);
                case -1:
                    return -1;
                case 3:
                    AWG.mfq west = AWG.mfq.y.uF(R);
                    return (west == AWG.mfq.k) ? (sbyte)0 : (west == AWG.mfq.V) ? (sbyte)1 : (west == AWG.mfq.y) ? (sbyte)3 : (west == AWG.mfq.Q) ? (sbyte)2 : throw new global::System.Exception("Should not reach... " + direction);
                case -2:
                    return -2;
                default:
                    throw new global::System.ArgumentException("Not implemented for " + direction);
            }
        }

        /// <summary>
        /// Same mapping as t but through the inverse R.t(), so it undoes t for codes 0..3. Example
        /// with R = Q, inverse p (0,1,-1,0): north (0,-1) becomes (1,0), east, so 0 gives 1, and
        /// t(1) under Q gives 0 back.
        /// </summary>
        protected virtual sbyte InverseDirection(sbyte direction) {
            switch (direction) {
                case 2:
                    AWG.mfq south = AWG.mfq.Q.uF(R.t());
                    return (south == AWG.mfq.k) ? (sbyte)0 : (south == AWG.mfq.V) ? (sbyte)1 : (south == AWG.mfq.y) ? (sbyte)3 : (south == AWG.mfq.Q) ? (sbyte)2 : throw new global::System.Exception("Should not reach... " + direction);
                case 0:
                    AWG.mfq north = AWG.mfq.k.uF(R.t());
                    return (north == AWG.mfq.k) ? (sbyte)0 : (north == AWG.mfq.V) ? (sbyte)1 : (north == AWG.mfq.y) ? (sbyte)3 : (north == AWG.mfq.Q) ? (sbyte)2 : throw new global::System.Exception("Should not reach... " + direction);
                case 1:
                    AWG.mfq east = AWG.mfq.V.uF(R.t());
                    return (east == AWG.mfq.k) ? (sbyte)0 : (east == AWG.mfq.V) ? (sbyte)1 : (east == AWG.mfq.y) ? (sbyte)3 : (east == AWG.mfq.Q) ? (sbyte)2 : throw new global::System.Exception("Should not reach... " + direction);
                case -1:
                    return -1;
                case 3:
                    AWG.mfq west = AWG.mfq.y.uF(R.t());
                    return (west == AWG.mfq.k) ? (sbyte)0 : (west == AWG.mfq.V) ? (sbyte)1 : (west == AWG.mfq.y) ? (sbyte)3 : (west == AWG.mfq.Q) ? (sbyte)2 : throw new global::System.Exception("Should not reach... " + direction);
                case -2:
                    return -2;
                default:
                    throw new global::System.ArgumentException("Not implemented for " + direction);
            }
        }

        /// <summary>
        /// Stores both maps and the graph, starts a fresh bnw, builds the root shape through IN
        /// with the inverted direction code, calls Fn on it and returns the original shape from Fd.
        /// The cast to sbyte means the numeric value of direction must be one of the codes
        /// InverseDirection accepts.
        /// </summary>
        public virtual VQ.PT V(Dx shapeMap, Dx newShapeMap, yW graph, ag root, VW direction) {
            bnu = newShapeMap;
            bnv = shapeMap;
            bnt = graph;
            try {
                bnw = new yx();
                AWl rootShape = IN(root, InverseDirection((sbyte)direction));
                rootShape.Fn();
                return rootShape.Fd();
            } finally {
                newShapeMap = null;
                shapeMap = null;
                graph = null;
            }
        }

        public virtual AWG.mfx d { get { return R; } }

        /// <summary>
        /// Chooses the comparer from R: a nonzero m00 marks the diagonal matrices (O, M, n, i),
        /// giving mfj(false) with column 0 tested; the others give mfj(true) with column 1 tested.
        /// A negative column sum triggers a(-1). Example: M (-1,0,0,-1) has column 0 (-1,0) summing
        /// to -1, so a(-1) is called.
        /// </summary>
        public virtual global::System.Collections.IComparer hF() {
            if (R.e(0, 0) != 0) {
                AWp.mfj comparer = new AWp.mfj(false);
                if (R.k(0).L() < 0) comparer.a(-1);
                return comparer;
            } else {
                AWp.mfj comparer = new AWp.mfj(true);
                if (R.k(1).L() < 0) comparer.a(-1);
                return comparer;
            }
        }

        /// <summary>
        /// Maps a point, read as row vector (F, n), through the inverse of matrix; null in gives
        /// null out. Example: Q has inverse p, so (1,0) becomes (0,1).
        /// </summary>
        public static AQ f(AWG.mfx matrix, AQ point) {
            if (point == null) return null;
            AWG.mfq vector = AWG.mfq.U(point.F, point.n);
            AWG.mfq transformed = vector.uF(matrix.t());
            return new AQ(transformed.q(0), transformed.q(1));
        }

        public virtual double w { get { return u; } set { u = value; } }

        /// <summary>
        /// Returns the invariant culture when marker XOR seed equals 92 and null for every other
        /// pair.
        /// </summary>
        internal static global::System.Globalization.CultureInfo K(int seed, char marker) {
            return ((marker ^ seed) - 92) == 0 ? global::System.Globalization.CultureInfo.InvariantCulture : null;
        }

        /// <summary>
        /// 2x2 matrix kept as rows in E, with rows J and columns bnx precomputed as vectors. The
        /// eight static instances are the rotations and mirrorings of the plane that map axes onto
        /// axes, and each is linked to its inverse through T.
        /// </summary>
        public class mfx
        {
            public static readonly AWG.mfx O;
            public static readonly AWG.mfx Q;
            public static readonly AWG.mfx M;
            public static readonly AWG.mfx p;
            public static readonly AWG.mfx n;
            public static readonly AWG.mfx i;
            public static readonly AWG.mfx D;
            public static readonly AWG.mfx W;
            /// <summary>
            /// All eight static matrices; c searches it so products come back as shared instances.
            /// </summary>
            public static readonly DZ X;
            private readonly double[][] E;
            /// <summary>
            /// Inverse matrix, filled only for the static instances in the static constructor; any
            /// other mfx keeps null here.
            /// </summary>
            internal AWG.mfx T;
            private AWG.mfq[] bnx;
            private AWG.mfq[] J;
            internal mfx(double m00, double m01, double m10, double m11) {
                E = new double[2][];
                E[0] = new double[2];
                E[1] = new double[2];
                E[0][0] = m00;
                E[0][1] = m01;
                E[1][0] = m10;
                E[1][1] = m11;
                // Columns go into bnx and rows into J; mfq.A turns axis-aligned or zero pairs into
                // the shared vector instances.
                bnx = new AWG.mfq[2] { AWG.mfq.A(new double[2] { E[0][0], E[1][0] }), AWG.mfq.A(new double[2] { E[0][1], E[1][1] }) };
                J = new AWG.mfq[2] { AWG.mfq.A(E[0]), AWG.mfq.A(E[1]) };
            }
            internal virtual double e(int row, int column) { return E[row][column]; }
            internal virtual AWG.mfq j(int row) { return J[row]; }
            internal virtual AWG.mfq k(int column) { return bnx[column]; }
            /// <summary>
            /// Product this times other, each entry a row of this dotted with a column of other,
            /// then resolved to the static instance with those entries. The eight are closed under
            /// multiplication, so any product of two of them is found; for example Q times Q gives
            /// (-1,0,0,-1), which is M.
            /// </summary>
            public virtual AWG.mfx m(AWG.mfx other)
            {
                double m00 = j(0).uF(other.k(0));
                double m01 = j(0).uF(other.k(1));
                double m10 = j(1).uF(other.k(0));
                double m11 = j(1).uF(other.k(1));
                return c(m00, m01, m10, m11);
            }
            /// <summary>
            /// Linear search of X by exact double equality; throws ArgumentException when no static
            /// matrix matches.
            /// </summary>
            private static AWG.mfx c(double m00, double m01, double m10, double m11)
            {
                for (int index = 0; index < X.S; index++)
                {
                    AWG.mfx candidate = (AWG.mfx)X.W(index);
                    if (candidate.e(0, 0) == m00 && candidate.e(1, 0) == m10 && candidate.e(0, 1) == m01 && candidate.e(1, 1) == m11) return candidate;
                }
                throw new global::System.ArgumentException("No matrix found for the values " + m00 + " " + m01 + " " + m10 + " " + m11);
            }
            public override string ToString()
            {
                global::System.Text.StringBuilder builder = new global::System.Text.StringBuilder("Matrix:\n");
                for (int rowIndex = 0; rowIndex < E.Length; rowIndex++)
                {
                    double[] row = E[rowIndex];
                    builder.Append(rowIndex + ": ");
                    for (int column = 0; column < row.Length; column++)
                    {
                        double value = row[column];
                        builder.Append(value);
                        builder.Append(' ');
                    }
                    builder.Append('\n');
                }
                return builder.ToString();
            }
            internal virtual AWG.mfx t() { return T; }
            /// <summary>
            /// Compares the two row vectors with mfq.uF(object) rather than by reference.
            /// </summary>
            public virtual bool s(AWG.mfx other) { return J[0].uF((object)other.J[0]) && J[1].uF((object)other.J[1]); }
            /// <summary>
            /// Builds the eight matrices, gathers them into X through cZ.j, then links each to its
            /// inverse: the two quarter turns Q and p invert each other and every other one is its
            /// own inverse.
            /// </summary>
            static mfx()
            {
                O = new AWG.mfx(1, 0, 0, 1);
                Q = new AWG.mfx(0, -1, 1, 0);
                M = new AWG.mfx(-1, 0, 0, -1);
                p = new AWG.mfx(0, 1, -1, 0);
                n = new AWG.mfx(1, 0, 0, -1);
                i = new AWG.mfx(-1, 0, 0, 1);
                D = new AWG.mfx(0, -1, -1, 0);
                W = new AWG.mfx(0, 1, 1, 0);
                DZ matrices = new yx(10);
                matrices.Add(O);
                matrices.Add(Q);
                matrices.Add(M);
                matrices.Add(p);
                matrices.Add(n);
                matrices.Add(i);
                matrices.Add(D);
                matrices.Add(W);
                X = cZ.j(matrices);
                O.T = O;
                Q.T = p;
                p.T = Q;
                M.T = M;
                n.T = n;
                i.T = i;
                D.T = D;
                W.T = W;
            }
        }

        /// <summary>
        /// Vector of doubles, mostly 2-D. The shared instances are the axis directions that
        /// ToString labels NORTH (k, negative y), EAST, SOUTH and WEST, plus the zero vector bny;
        /// the factories return them for matching values, so directions are compared with reference
        /// equality.
        /// </summary>
        internal sealed class mfq
        {
            internal static readonly AWG.mfq k = new AWG.mfq(0, -1);
            internal static readonly AWG.mfq V = new AWG.mfq(1, 0);
            internal static readonly AWG.mfq Q = new AWG.mfq(0, 1);
            internal static readonly AWG.mfq y = new AWG.mfq(-1, 0);
            internal static readonly AWG.mfq bny = new AWG.mfq(0, 0);
            private readonly double[] n;
            /// <summary>
            /// Cache for L; NaN until first computed.
            /// </summary>
            private double I = global::System.Double.NaN;

            private mfq(double[] coords) { n = coords; }
            private mfq(double x, double y) : this(new double[2] { x, y }) { }

            /// <summary>
            /// Dot product over this vector's length; the argument must have at least as many
            /// coordinates.
            /// </summary>
            internal double uF(AWG.mfq vector) {
                double sum = 0;
                for (int index = 0; index < n.Length; index++) {
                    double own = n[index];
                    double other = vector.q(index);
                    sum += own * other;
                }
                return sum;
            }

            internal double q(int pos) { return n[pos]; }
            /// <summary>
            /// Row vector times matrix: coordinate i is the dot product with column i. Example:
            /// north (0,-1) times Q, whose columns are (0,1) and (-1,0), gives (-1,0), the shared
            /// west vector.
            /// </summary>
            internal AWG.mfq uF(AWG.mfx matrix) {
                double first = uF(matrix.k(0));
                double second = uF(matrix.k(1));
                return U(first, second);
            }
            /// <summary>
            /// Equality by same runtime type and Ap.p on the coordinate arrays; it is an overload,
            /// not an override of Equals, so == and collections still go by reference.
            /// </summary>
            public bool uF(object other) {
                if (this == other) return true;
                if (other == null || ((object)this.GetType() != (object)other.GetType())) return false;
                AWG.mfq vector = (AWG.mfq)other;
                return Ap.p(n, vector.n);
            }
            public override string ToString() {
                global::System.Text.StringBuilder builder = new global::System.Text.StringBuilder("Vector:\n");
                for (int index = 0; index < n.Length; index++) {
                    double value = n[index];
                    builder.Append(value);
                    builder.Append(' ');
                }
                if (this == k)
                    builder.Append("\n NORTH");
                else if (this == Q)
                    builder.Append("\n SOUTH");
                else if (this == y)
                    builder.Append("\n WEST");
                else if (this == V)
                    builder.Append("\n EAST");
                return builder.ToString();
            }

            /// <summary>
            /// Scales each coordinate; through A a 2-D result that lands on an axis or zero vector
            /// comes back as the shared instance, e.g. north times -1 gives the shared south
            /// vector.
            /// </summary>
            internal AWG.mfq uF(double factor) {
                double[] scaled = new double[this.n.Length];
                for (int index = 0; index < this.n.Length; index++) {
                    double value = this.n[index];
                    scaled[index] = value * factor;
                }
                return A(scaled);
            }
            internal double L() {
                if (AAs.N(I, 68, 'q')) {
                    I = 0;
                    for (int index = 0; index < n.Length; index++) I += n[index];
                }
                return I;
            }
            /// <summary>
            /// Direction code 0..3 by reference identity; any other vector, the zero vector
            /// included, throws.
            /// </summary>
            internal int i() {
                if (this == k) return 0;
                else if (this == V) return 1;
                else if (this == Q) return 2;
                else if (this == y) return 3;
                else throw new global::System.ArgumentException("not a direction " + this);
            }

            /// <summary>
            /// Reverse of i: code 0..3 to the shared axis vector; other codes throw.
            /// </summary>
            internal static AWG.mfq P(int direction) {
                if (direction == 0) return k;
                else if (direction == 1) return V;
                else if (direction == 2) return Q;
                else if (direction == 3) return y;
                else throw new global::System.ArgumentException("Invalid direction " + direction);
            }
            /// <summary>
            /// Two-coordinate arrays go through U so shared instances are reused; other lengths get
            /// a new vector wrapping the given array.
            /// </summary>
            internal static AWG.mfq A(double[] coords) {
                if (coords.Length == 2) return AWG.mfq.U(coords[0], coords[1]);
                else return new AWG.mfq(coords);
            }

            /// <summary>
            /// Checks the five shared vectors in turn and returns the match, else a new vector.
            /// This is what lets t, i and the AWl side lookups compare with ==.
            /// </summary>
            internal static AWG.mfq U(double x, double y) {
                if (bny.n[0] == x && bny.n[1] == y) return bny;
                else if (k.n[0] == x && k.n[1] == y) return k;
                else if (V.n[0] == x && V.n[1] == y) return V;
                else if (AWG.mfq.y.n[0] == x && AWG.mfq.y.n[1] == y) return AWG.mfq.y;
                else if (Q.n[0] == x && Q.n[1] == y) return Q;
                else return new AWG.mfq(x, y);
            }

            internal static AWG.mfq B(AQ point) { return AWG.mfq.U(point.F, point.n); }
        }

        /// <summary>
        /// Strategies that move a shape only horizontally to line it up against the combined bounds
        /// of its siblings; e computes those bounds with n and hands them to Dy with the spacing.
        /// The array i holds six of the seven instances, leaving out f.
        /// </summary>
        public abstract class mfo
        {
            public static readonly AWG.mfo V = new mfI();
            public static readonly AWG.mfo f = new mff();
            public static readonly AWG.mfo N = new mfK();
            public static readonly AWG.mfo t = new mfe();
            public static readonly AWG.mfo l = new mfb();
            public static readonly AWG.mfo p = new mfN();
            public static readonly AWG.mfo E = new mfG();
            public static readonly AWG.mfo[] i = new AWG.mfo[6] { V, E, N, l, p, t };
            protected abstract void Dy(AWl shape, DZ siblings, AM bounds, double spacing);
            /// <summary>
            /// Bounding box of all shapes, starting from a MaxValue origin and zero size; when a
            /// shape reaches further left or up, the size grows by the shift so the far edge stays
            /// put. Example: left/right 10/30 then 5/20 gives bp 10, width 20, then bp 5, width 25,
            /// covering 5..30. With no shapes the start values come back unchanged.
            /// </summary>
            protected static AM n(DZ shapes)
            {
                AM.mb bounds = new AM.mb(global::System.Double.MaxValue, global::System.Double.MaxValue, 0, 0);
                Ay cursor = shapes.E();
                while (cursor.V)
                {
                    AWl shape = (AWl)cursor.M();
                    double left = shape.A();
                    // The MaxValue test skips the growth on the first shape, whose width is still
                    // 0.
                    if (left < bounds.bp) { if (bounds.bp != global::System.Double.MaxValue) bounds.e += bounds.bp - left; bounds.bp = left; }
                    double top = shape.FW();
                    if (top < bounds.P) { if (bounds.P != global::System.Double.MaxValue) bounds.bq += bounds.P - top; bounds.P = top; }
                    double bottom = shape.B();
                    if (bottom > bounds.P + bounds.bq) bounds.bq = bottom - bounds.P;
                    double right = shape.P();
                    if (right > bounds.bp + bounds.e) bounds.e = right - bounds.bp;
                }
                return bounds;
            }
            internal void e(AWl shape, DZ siblings, double spacing) { Dy(shape, siblings, n(siblings), spacing); }

            /// <summary>
            /// Moves the shape so the x of its n() box equals the siblings' bounds x.
            /// </summary>
            private sealed class mfI : mfo
            {
                public mfI() { }
                protected override void Dy(AWl shape, DZ siblings, AM bounds, double spacing) {
                    shape.x(-shape.n().x + bounds.x);
                }
            }
            /// <summary>
            /// Moves the shape so the e() of its node's box, read in the shape's inverse frame,
            /// lands on the median of the siblings' s() values in list order. Example: four
            /// siblings with s() 10, 20, 40, 60 give (40 + 20) / 2 = 30; an odd count takes the
            /// middle one.
            /// </summary>
            private sealed class mff : mfo
            {
                public mff() { }
                protected override void Dy(AWl shape, DZ siblings, AM bounds, double spacing) {
                    ag node = shape.Fd().Z();
                    RM graph = (RM)node.u;
                    double median;
                    if (siblings.S % 2 == 0) {
                        AWl upper = (AWl)siblings.W(siblings.S / 2);
                        AWl lower = (AWl)siblings.W(siblings.S / 2 - 1);
                        median = (upper.s() + lower.s()) / 2;
                    } else {
                        AWl middle = (AWl)siblings.W(siblings.S / 2);
                        median = middle.s();
                    }
                    AWs nodeShape = new AWs(shape.FV().t(), graph.DO(node));
                    shape.x(-nodeShape.e() + median);
                }
            }
            /// <summary>
            /// Puts the left edge at bounds.u minus n().k minus spacing. Example: A() 50, bounds.u
            /// 10, n().k 20, spacing 5 shift by -65, leaving the left edge at -15.
            /// </summary>
            private sealed class mfK : mfo
            {
                public mfK() { }
                protected override void Dy(AWl shape, DZ siblings, AM bounds, double spacing) {
                    shape.x(-shape.A() + bounds.u - shape.n().k - spacing);
                }
            }
            /// <summary>
            /// Puts the left edge at bounds.r plus spacing.
            /// </summary>
            private sealed class mfe : mfo
            {
                public mfe() { }
                protected override void Dy(AWl shape, DZ siblings, AM bounds, double spacing) {
                    shape.x(-shape.A() + (bounds.r + spacing));
                }
            }
            /// <summary>
            /// Puts the left edge at bounds.u, with no spacing.
            /// </summary>
            private sealed class mfb : mfo
            {
                public mfb() { }
                protected override void Dy(AWl shape, DZ siblings, AM bounds, double spacing) {
                    shape.x(-shape.A() + bounds.u);
                }
            }
            /// <summary>
            /// Puts the left edge at bounds.r minus n().k.
            /// </summary>
            private sealed class mfN : mfo
            {
                public mfN() { }
                protected override void Dy(AWl shape, DZ siblings, AM bounds, double spacing) {
                    shape.x(-shape.A() + bounds.r - shape.n().k);
                }
            }
            /// <summary>
            /// Centres the shape over its node's children: each child's box, built in the inverse
            /// frame, gives a span from i() to i() + k(), and the left edge goes to the middle of
            /// the overall span minus half of FT(). Example: spans 0..40 and 60..100 give 50, so a
            /// width of 30 puts the left edge at 35. With no children the two sentinels sum to 0
            /// and the left edge lands at minus half the width; siblings and bounds are unused.
            /// </summary>
            private sealed class mfG : mfo
            {
                public mfG() { }
                protected override void Dy(AWl shape, DZ siblings, AM bounds, double spacing) {
                    AWG.mfx matrix = shape.FV();
                    ag node = shape.Fd().Z();
                    RM graph = (RM)node.u;
                    double minimum = global::System.Double.MaxValue;
                    double maximum = -global::System.Double.MaxValue;
                    for (DA edge = node.h; edge != null; edge = edge.w)
                    {
                        ag child = edge.d;
                        AWs childShape = new AWs(matrix.T, graph.DO(child));
                        double start = childShape.i();
                        double length = childShape.k();
                        if (start < minimum) minimum = start;
                        if (start + length > maximum) maximum = start + length;
                    }
                    double width = shape.FT();
                    double position = (minimum + maximum) / 2 - width / 2;
                    shape.x(-shape.A() + position);
                }
            }
        }
    }

    public partial class AWl
    {
        /// <summary>
        /// Original shape; Fd returns it and Fn writes into it.
        /// </summary>
        private VQ.PT bnz;
        private AWG.mfx w;
        /// <summary>
        /// Form of the shape from shape.i with the inverse matrix; every query, move and side
        /// lookup below acts on it, and the original changes only when Fn runs.
        /// </summary>
        private VQ.PT boa;
        protected AWl() { }
        /// <summary>
        /// Both arguments must be non-null, and the inverse comes from matrix.t(), which only the
        /// static matrices have set.
        /// </summary>
        internal AWl(AWG.mfx matrix, VQ.PT shape)
        {
            if (shape == null) throw new global::System.ArgumentNullException("originalShape was null");
            if (matrix == null) throw new global::System.ArgumentNullException("modificationMatrix was null");
            bnz = shape;
            w = matrix;
            boa = shape.i(matrix.t());
        }
        internal virtual void Y(double x, double y) { boa.d(x, y); }
        internal virtual AF up(int side) { return boa.Y(side); }
        internal virtual AM n() { return boa.J; }
        internal virtual double s() { return boa.d_; }
        internal virtual double i() { return boa.e; }
        internal virtual double B() { return boa.f_; }
        /// <summary>
        /// Midpoint of B() and FW(), the vertical centre between bottom and top.
        /// </summary>
        internal virtual double x() { return (boa.f_ + boa.e_) * 0.5; }
        internal virtual double A() { return boa.G; }
        internal virtual double FW() { return boa.e_; }
        internal virtual double FF() { return boa.l; }
        internal virtual double FR() { return boa.g_; }
        internal virtual void Fy() { boa.c(); }
        /// <summary>
        /// Edge coordinates pushed outward by distance: right, bottom, left and top in turn.
        /// </summary>
        internal virtual double n(double distance) { return P() + distance; }
        internal virtual double o(double distance) { return B() + distance; }
        internal virtual double r(double distance) { return A() - distance; }
        internal virtual double t(double distance) { return this.FW() - distance; }
        /// <summary>
        /// Passes other's working form to boa.s, then calls Fn on both, so both originals reflect
        /// the result at once.
        /// </summary>
        internal virtual void uG(AWl other) {
            boa.s(other.boa);
            Fn();
            other.Fn();
        }
        /// <summary>
        /// Shortcuts over H: k and x move right, m left, B and U down and f up by distance, with y
        /// growing downward as the north vector (0,-1) shows.
        /// </summary>
        internal virtual void k(double distance) { x(distance); }
        internal virtual void f(double distance) { B(-distance); }
        internal virtual void B(double distance) { H(0, distance); }
        internal virtual void U(double distance) { B(distance); }
        internal virtual void m(double distance) { x(-distance); }
        internal virtual void x(double distance) { H(distance, 0); }
        internal virtual void H(double dx, double dy) { boa.x(dx, dy); }
        internal virtual VQ.PT Fd() { return bnz; }
        internal virtual void Fn() { boa.q(bnz, w); }
        /// <summary>
        /// Each side move pushes the shape along one axis (t south, m east, U west, x north) by IQ
        /// minus distance; the overloads without distance use 0, and only Y can limit the move to
        /// forward.
        /// </summary>
        internal virtual AWG.mfq t(AF other, double distance) { return c(AWG.mfq.Q, other, distance, false); }
        internal virtual AWG.mfq m(AF other, double distance) { return c(AWG.mfq.V, other, distance, false); }
        internal virtual AWG.mfq U(AF other, double distance) { return c(AWG.mfq.y, other, distance, false); }
        internal virtual AWG.mfq x(AF other, double distance) { return Y(other, distance, false); }
        internal virtual AWG.mfq L(AF other) { return c(AWG.mfq.Q, other, 0, false); }
        internal virtual AWG.mfq s(AF other) { return c(AWG.mfq.V, other, 0, false); }
        internal virtual AWG.mfq j(AF other) { return c(AWG.mfq.y, other, 0, false); }
        internal virtual AWG.mfq H(AF other) { return Y(other, 0, false); }
        internal virtual AWG.mfq Y(AF other, double distance, bool onlyForward) { return c(AWG.mfq.k, other, distance, onlyForward); }
        /// <summary>
        /// Computes the move with r, applies it through H and returns it so callers can see how far
        /// the shape went.
        /// </summary>
        private AWG.mfq c(AWG.mfq direction, AF other, double distance, bool onlyForward) {
            AWG.mfq movement = r(direction, other, distance, onlyForward);
            H(movement.q(0), movement.q(1));
            return movement;
        }
        /// <summary>
        /// Example: east with IQ 40 and distance 10 gives gap 30 and a move of (30,0); with
        /// onlyForward a negative gap returns the zero vector bny and nothing moves.
        /// </summary>
        private AWG.mfq r(AWG.mfq direction, AF other, double distance, bool onlyForward) {
            double gap = this.IQ(direction, other) - distance;
            return (onlyForward && gap < 0) ? AWG.mfq.bny : direction.uF(gap);
        }
        /// <summary>
        /// Measures with AF.m between the side facing direction and other; for north and west
        /// (negative L) other is the receiver, for east and south the side is.
        /// </summary>
        internal virtual double IQ(AWG.mfq direction, AF other) {
            return (direction.L() < 0) ? other.m(up(direction)) : up(direction).m(other);
        }
        internal virtual double IQ(int direction, AF other) { return this.IQ(AWG.mfq.P(direction), other); }
        /// <summary>
        /// Side for a direction by reference identity; any vector other than north, east or south,
        /// zero included, gets side 3.
        /// </summary>
        internal virtual AF up(AWG.mfq direction) {
            if (direction == AWG.mfq.k) return up(0);
            else if (direction == AWG.mfq.V) return up(1);
            else if (direction == AWG.mfq.Q) return up(2);
            else return up(3);
        }
        internal virtual AF on(AF border) { return n(AWG.mfq.V, border); }
        internal virtual AF oo(AF border) { return n(AWG.mfq.Q, border); }
        internal virtual AF oV(AF border) { return n(AWG.mfq.y, border); }
        internal virtual AF oQ(AF border) { return n(AWG.mfq.k, border); }
        /// <summary>
        /// For north and west border.k(side) is called, for east and south border.S(side); the same
        /// border object is returned.
        /// </summary>
        private AF n(AWG.mfq direction, AF border) {
            AF side = up(direction);
            if (direction.L() < 0) {
                border.k(side);
            } else {
                border.S(side);
            }
            return border;
        }
        internal virtual void oy(AF border) { v(AWG.mfq.V, border); }
        internal virtual void oa(AF border) { v(AWG.mfq.Q, border); }
        internal virtual void or(AF border) { v(AWG.mfq.y, border); }
        internal virtual void oG(AF border) { v(AWG.mfq.k, border); }
        /// <summary>
        /// Same sign rule as n with the receiver swapped: the shape's side calls k or S with
        /// border.
        /// </summary>
        private void v(AWG.mfq direction, AF border) {
            AF side = up(direction);
            if (direction.L() < 0)
                side.k(border);
            else
                side.S(border);
        }
        /// <summary>
        /// Runs uG(AWl) for every shape in the list, so this shape and each one are written back
        /// after every step.
        /// </summary>
        internal virtual void uG(DZ shapes) {
            Ay cursor = shapes.E();
            while (cursor.V) {
                AWl shape = (AWl)cursor.M();
                this.uG(shape);
            }
        }
        internal virtual AM FJ() { return boa.h; }
        /// <summary>
        /// Moves by the difference between (x, y) and the current FF(), FR(); e.g. FF 5, FR 7 and
        /// target (20,10) move by (15,3).
        /// </summary>
        internal virtual void r(double x, double y) {
            H(x - this.FF(), y - this.FR());
        }
        /// <summary>
        /// Applies border to the east and then the west side.
        /// </summary>
        internal virtual void ot(AF border) {
            this.oy(border);
            this.or(border);
        }
        /// <summary>
        /// Applies border to the south and then the north side.
        /// </summary>
        internal virtual void oe(AF border) {
            this.oa(border);
            this.oG(border);
        }
        /// <summary>
        /// Height as bottom minus top.
        /// </summary>
        internal virtual double Fs() { return B() - this.FW(); }
        internal virtual AWG.mfx FV() { return w; }
        /// <summary>
        /// Width as P() minus the left edge A(); mfG centres with it.
        /// </summary>
        internal virtual double FT() { return P() - A(); }
    }
}
