/*
 * Converts between a global frame and a local frame fixed by one of eight predefined 2x2 matrices,
 * and builds per-node objects in that local frame. Directions pass through Cm (forward, with C)
 * and Cx (back, with C.k(), the stored inverse), sides through Cp, and points through t. bVs
 * supplies the vector arithmetic and shared direction constants that let those methods compare
 * results by reference. The graph field coq is set by bf only for the length of its loop, and by W
 * for later use. W also stores the two maps and a fresh collection that ID and IA read, so W must
 * run before those two, while the nested bVk strategies each compute one offset for a Yts and pass
 * it to that Yts's B method.
 */
namespace T
{
    public abstract class Yth : YAO
    {
        /// <summary>
        /// Backing field of the X property, starting at 20.
        /// </summary>
        internal double e = 20;

        /// <summary>
        /// the actual graph
        /// </summary>
        protected vt coq;

        /// <summary>
        /// the local direction
        /// </summary>
        protected readonly bVY C;

        /// <summary>
        /// Map passed to W as nodeToLayual; IA looks nodes up in it.
        /// </summary>
        protected Yl cor;

        /// <summary>
        /// Map passed to W as nodeToOrder; ID looks nodes up in it.
        /// </summary>
        protected Yl cos;

        /// <summary>
        /// Collects each Yts made by IA; W puts a new vv here on every call, so it holds only what
        /// IA has made since the latest W.
        /// </summary>
        protected vk cot;

        /// <summary>
        /// C is readonly, so the matrix chosen here is used for the object's whole life by every
        /// direction, side and point conversion below.
        /// </summary>
        protected Yth(bVY matrix)
        {
            C = matrix;
        }

        public virtual sx mI(sf rootNode, vt graph, fU dp)
        {
            return null;
        }
        /// <summary>
        /// Builds the local Yts for rootNode; W calls it with a direction that Cx has already
        /// turned into local terms.
        /// </summary>
        protected abstract Yts gD(fU rootNode, sv bfs);

        /// <summary>
        /// Supplies a node's local direction; bf passes the result to Cm, which accepts the four
        /// sides or the raw values -1 and -2 and throws on anything else.
        /// </summary>
        protected abstract sv IR(fU node);

        /// <summary>
        /// Reads the position of port from coq and turns it into the local frame with t, which
        /// applies the inverse of C; coq must have been set by bf or W, or the call on it throws.
        /// </summary>
        protected virtual Yp IT(YZ port)
        {
            return t(C, coq.WK(port));
        }

        /// <summary>
        /// Wraps port and n with this object's matrix and its current graph, so coq must already be
        /// set.
        /// </summary>
        internal virtual YtO.bVC X(YZ port, Yts n)
        {
            return new YtO.bVC(C, coq, port, n);
        }

        /// <summary>
        /// Builds the Yts for v through ID, so it depends on cos having been set by W.
        /// </summary>
        internal virtual YtO.bVL M(fU v, Yts n)
        {
            return new YtO.bVL(ID(v), n);
        }

        /// <summary>
        /// Looks n up in cos, the nodeToOrder map given to W, and wraps the entry with C; unlike IA
        /// it does not record the result in cot.
        /// </summary>
        protected virtual Yts ID(fU n)
        {
            return new Yts(C, (sf.wk)cos.S(n));
        }

        /// <summary>
        /// Looks n up in cor, the nodeToLayual map given to W, wraps the entry with C and records
        /// it in cot, so W's collection gathers it.
        /// </summary>
        protected virtual Yts IA(fU n)
        {
            Yts result = new Yts(C, (sf.wk)cor.S(n));
            cot.Add(result);
            return result;
        }

        public virtual void bf(fU rootNode, vq dp)
        {
            // The graph is read from rootNode.X and is kept only while the loop below runs.
            coq = (vt)rootNode.X;
            try
            {
                // Walks the chain that starts at rootNode.T and follows each entry's X until null;
                // cur.m is the node handled at each step.
                for (YZ cur = rootNode.T; cur != null; cur = cur.X)
                {
                    fU node = cur.m;
                    sv dir = IR(node);
                    // Cm gives 0 to 3 in the frame of C, or passes -1 and -2 through; any other
                    // value throws and ends the loop, though the finally block still runs.
                    sbyte type = Cm(dir);
                    dp.I(node, type);
                }
            }
            finally
            {
                // Clears coq even when IR, Cm or dp.I throws, so methods that read coq afterwards
                // see null until W or bf sets it again.
                coq = null;
            }
        }
        protected virtual xG IZ(fU node)
        {
            // Falls back to xG.i(xN.Any) when the node has no port c, or when xG.E finds nothing
            // for that port in coq; every result passes through Cp.
            YZ port = node.c;
            if (port == null)
            {
                return Cp(xG.i(xN.Any));
            }
            xG c = xG.E(coq, port);
            if (c == null)
            {
                return Cp(xG.i(xN.Any));
            }
            return Cp(c);
        }

        private xG Cp(xG i)
        {
            // The first flag that is set among p, m, Q and L picks the side A, cou, B or x; if
            // none of the four is set, the argument is returned unchanged.
            bVs side;
            if (i.p)
            {
                side = bVs.A;
            }
            else if (i.m)
            {
                side = bVs.cou;
            }
            else if (i.Q)
            {
                side = bVs.B;
            }
            else if (i.L)
            {
                side = bVs.x;
            }
            else
            {
                return i;
            }
            // The side is turned with the inverse of C and read back as a compass value. Example:
            // with C = R the inverse is y, so A (0,-1) becomes (0*0 + -1*-1, 0*1 + -1*0) = (1,0),
            // which is cou, giving East.
            bVs transformed = side.IT(C.k());
            // These == checks are reference comparisons; they work because bVs.r hands back the
            // shared constants for matching coordinates.
            if (transformed == bVs.A)
            {
                return xG.i(xN.North);
            }
            if (transformed == bVs.cou)
            {
                return xG.i(xN.East);
            }
            if (transformed == bVs.B)
            {
                return xG.i(xN.South);
            }
            if (transformed == bVs.x)
            {
                return xG.i(xN.West);
            }
            // Each of the eight predefined matrices maps the four unit sides onto unit sides, so
            // with a predefined C this throw is not reached.
            throw new System.Exception("Should not reach... " + i);
        }

        /// <summary>transforms the direction with the local matrix</summary>
        protected virtual sbyte Cm(sv a)
        {
            bVs vector;
            // Only the four sides are transformed; other values are cast to sbyte, -1 and -2 are
            // returned as they are, and anything else throws ArgumentException.
            switch (a)
            {
                case sv.B:
                    vector = bVs.B;
                    break;
                case sv.A:
                    vector = bVs.A;
                    break;
                case sv.cou:
                    vector = bVs.cou;
                    break;
                case sv.x:
                    vector = bVs.x;
                    break;
                default:
                    sbyte value = (sbyte)a;
                    if (value == -1 || value == -2)
                    {
                        return value;
                    }
                    throw new System.ArgumentException("Not implemented for " + value);
            }
            // Transforms with C itself and returns the same index that bVs.s gives for that side:
            // A 0, cou 1, B 2, x 3. Example: C = R has columns (0,1) and (-1,0), so A (0,-1)
            // becomes (-1,0), which is x, and 3 is returned.
            bVs transformed = vector.IT(C);
            if (transformed == bVs.A)
            {
                return 0;
            }
            if (transformed == bVs.cou)
            {
                return 1;
            }
            if (transformed == bVs.B)
            {
                return 2;
            }
            if (transformed == bVs.x)
            {
                return 3;
            }
            throw new System.Exception("Should not reach... " + (sbyte)a);
        }

        /// <summary>transforms the direction with the reverse of the local matrix</summary>
        protected virtual sbyte Cx(sv a)
        {
            bVs vector;
            switch (a)
            {
                case sv.B:
                    vector = bVs.B;
                    break;
                case sv.A:
                    vector = bVs.A;
                    break;
                case sv.cou:
                    vector = bVs.cou;
                    break;
                case sv.x:
                    vector = bVs.x;
                    break;
                default:
                    sbyte value = (sbyte)a;
                    if (value == -1 || value == -2)
                    {
                        return value;
                    }
                    throw new System.ArgumentException("Not implemented for " + value);
            }
            // Uses C.k(), the inverse stored in Q, so it reverses the turn that Cm makes. Example:
            // with C = R the inverse y has columns (0,-1) and (1,0); x (-1,0) gives 0 and -1,
            // which is A, so 0 is returned.
            bVs transformed = vector.IT(C.k());
            if (transformed == bVs.A)
            {
                return 0;
            }
            if (transformed == bVs.cou)
            {
                return 1;
            }
            if (transformed == bVs.B)
            {
                return 2;
            }
            if (transformed == bVs.x)
            {
                return 3;
            }
            throw new System.Exception("Should not reach... " + (sbyte)a);
        }

        public virtual sf.wk W(Yl nodeToOrder, Yl nodeToLayual, vt g, fU node, sv dir)
        {
            // cor, cos and coq are not cleared on return, so later ID, IA, IT and X calls keep
            // using this call's inputs until they are replaced.
            cor = nodeToLayual;
            cos = nodeToOrder;
            coq = g;
            cot = new vv();
            // dir arrives in the global frame; Cx turns it into the local frame before gD builds
            // the node.
            Yts lnode = gD(node, (sv)Cx(dir));
            lnode.X();
            return lnode.h();
        }

        /// <summary>
        /// Gets the local direction
        /// </summary>
        public virtual bVY V
        {
            get
            {
                return C;
            }
        }

        public virtual System.Collections.IComparer gq()
        {
            // Diagonal matrices (S, m, J, l) have a nonzero top-left entry and build bkT with
            // false, while the other four build it with true. The sign of the matching column's
            // sum decides whether a(-1) is applied. Example: m has column 0 = (-1,0), sum -1, so
            // a(-1) is called; R has column 1 = (-1,0), which also sums to -1.
            if (C.k(0, 0) != 0)
            {
                YAh.bkT result = new YAh.bkT(false);
                if (C.G(0).G() < (double)0)
                {
                    result.a(-1);
                }
                return result;
            }
            else
            {
                YAh.bkT result = new YAh.bkT(true);
                if (C.G(1).G() < (double)0)
                {
                    result.a(-1);
                }
                return result;
            }
        }

        public static Yp t(bVY matrix, Yp c)
        {
            // A null point gives null.
            if (c == null)
            {
                return null;
            }
            // The point becomes a vector through bVs.r, which may return a shared constant when
            // the coordinates match one.
            bVs vector = bVs.r(c.h, c.A);
            // Applies the inverse of matrix. Example: for matrix = R the inverse y has columns
            // (0,-1) and (1,0), so the point (2,3) gives (2*0 + 3*-1, 2*1 + 3*0) = (-3,2).
            bVs transformed = vector.IT(matrix.k());
            return new Yp(transformed.k(0), transformed.k(1));
        }

        public virtual double X
        {
            get
            {
                return e;
            }
            set
            {
                e = value;
            }
        }

        public virtual System.Collections.IComparer gf()
        {
            // Returns the same comparer that gq builds from C.
            return gq();
        }

        /// <summary>the core of the matrix class</summary>
        public class bVY
        {
            /// <summary>
            /// the default direction
            /// </summary>
            public static readonly bVY S;

            /// <summary>
            /// R and y undo each other; the static constructor sets each one as the other's Q.
            /// </summary>
            public static readonly bVY R;

            /// <summary>
            /// m negates both axes.
            /// </summary>
            public static readonly bVY m;

            public static readonly bVY y;

            /// <summary>
            /// J flips only the second coordinate and l only the first; W and f swap the two axes,
            /// and W also negates them.
            /// </summary>
            public static readonly bVY J;

            public static readonly bVY l;

            public static readonly bVY W;

            public static readonly bVY f;

            /// <summary>
            /// collection of all possible directions
            /// </summary>
            public static readonly vk o;

            /// <summary>finds the predefined matrix with the given values</summary>
            /// <returns>the matching matrix</returns>
            private static bVY r(double a, double b, double c, double d)
            {
                // Walks indices 0 to o.X - 1 through o.H, comparing entries with exact ==; it
                // returns only predefined instances, so its results can be compared by reference.
                for (int cur = 0; cur < o.X; cur++)
                {
                    bVY curMatrix = (bVY)o.H(cur);
                    if (curMatrix.k(0, 0) != a)
                    {
                        continue;
                    }
                    if (curMatrix.k(0, 1) != b)
                    {
                        continue;
                    }
                    if (curMatrix.k(1, 0) != c)
                    {
                        continue;
                    }
                    if (curMatrix.k(1, 1) != d)
                    {
                        continue;
                    }
                    return curMatrix;
                }
                // Values that match no predefined matrix throw ArgumentException rather than
                // creating a new matrix.
                System.Exception ex = new System.ArgumentException("No matrix found for the values " + a + " " + b + " " + c + " " + d);
                throw ex;
            }

            static bVY()
            {
                /////
                /// default direction
                /// ///
                S = new bVY(1, 0, 0, 1);
                // All eight matrices are built before o is filled, since r searches o and Y
                // depends on r.
                R = new bVY((double)0, (double)-1, (double)1, (double)0);
                m = new bVY((double)-1, (double)0, (double)0, (double)-1);
                y = new bVY((double)0, (double)1, (double)-1, (double)0);
                J = new bVY((double)1, (double)0, (double)0, (double)-1);
                l = new bVY((double)-1, (double)0, (double)0, (double)1);
                W = new bVY((double)0, (double)-1, (double)-1, (double)0);
                f = new bVY((double)0, (double)1, (double)1, (double)0);
                /////
                /// fill in directions
                /// ///
                vk directions = new vv(10);
                directions.Add(S);
                directions.Add(R);
                directions.Add(m);
                directions.Add(y);
                directions.Add(J);
                directions.Add(l);
                directions.Add(W);
                directions.Add(f);
                // o is filled from vm.G over the eight in this order, which is also the order r
                // searches them.
                o = vm.G(directions);
                /////
                /// set the reverese direction
                /// ///
                S.Q = S;
                // Q holds the inverse: R times y is the identity, and each of the other predefined
                // matrices squared is the identity, so each one is its own Q.
                R.Q = y;
                y.Q = R;
                m.Q = m;
                J.Q = J;
                l.Q = l;
                W.Q = W;
                f.Q = f;
            }

            /// <summary>
            /// basic constructor
            /// in matrix:
            /// x' y'  == a b [x
            /// z' w'     c d  y]
            /// </summary>
            internal bVY(double a, double b, double c, double d)
            {
                // h stores rows, so h[i][j] is row i, column j.
                h = new double[2][];
                h[0] = new double[2];
                h[1] = new double[2];
                h[0][0] = a;
                h[0][1] = b;
                h[1][0] = c;
                h[1][1] = d;
                // D keeps the columns (a,c) and (b,d), and q keeps the rows (a,b) and (c,d); both
                // go through bVs.Y, so unit vectors become the shared constants.
                D = new bVs[] { bVs.Y(new double[] { h[0][0], h[1][0] }), bVs.Y(new double[] { h[0][1], h[1][1] }) };
                q = new bVs[] { bVs.Y(h[0]), bVs.Y(h[1]) };
            }
            private readonly double[][] h;

            /// <summary>Reverse direction</summary>
            internal bVY Q;

            /// <summary>the two columns of the matrix as vectors</summary>
            private bVs[] D;

            /// <summary>the two rows of the matrix as vectors</summary>
            private bVs[] q;

            /// <summary>Gets the value at a spcific point </summary>
            internal virtual double k(int i, int j)
            {
                return h[i][j];
            }

            /// <summary>the row at the given point</summary>
            internal virtual bVs k(int i)
            {
                return q[i];
            }

            /// <summary>the column at the given point</summary>
            internal virtual bVs G(int i)
            {
                return D[i];
            }

            /// <summary>the transformation between two directions x*y</summary>
            /// <returns>calculated direction</returns>
            public virtual bVY Y(bVY other)
            {
                // Standard product this*other: entry (i,j) is row i of this dotted with column j
                // of other. Example: R.Y(y) gives row 0 (0,-1) with columns (0,-1) and (1,0),
                // which is 1 and 0, and row 1 (1,0), which is 0 and 1, so S is returned.
                double a = this.k(0).IT(other.G(0));
                double b = this.k(0).IT(other.G(1));
                double c = this.k(1).IT(other.G(0));
                double d = this.k(1).IT(other.G(1));
                // The result is looked up through r; the product of two predefined matrices is
                // again one of them, so for such operands a shared instance comes back.
                return bVY.r(a, b, c, d);
            }

            public override string ToString()
            {
                System.Text.StringBuilder buf = new System.Text.StringBuilder("Matrix:\n");
                for (int idx = 0; idx < h.Length; idx++)
                {
                    double[] row = h[idx];
                    buf.Append(idx).Append(": ");
                    for (int idx2 = 0; idx2 < row.Length; idx2++)
                    {
                        double d = row[idx2];
                        buf.Append(d);
                        buf.Append(' ');
                    }
                    buf.Append('\n');
                }
                return buf.ToString();
            }

            internal virtual bVY k()
            {
                return Q;
            }

            public virtual bool P(bVY other)
            {
                // The casts to object select the equality overload of bVs.IT rather than the dot
                // product, so rows are compared by value.
                return (q[0].IT((object)other.q[0]) && q[1].IT((object)other.q[1]));
            }
        }

        /// <summary>
        /// one dimensional matrix needed to hadle the layual
        /// </summary>
        internal sealed class bVs
        {
            /// <summary>to the left, north</summary>
            internal static readonly bVs A = new bVs(0, -1);

            /// <summary>in front, east</summary>
            internal static readonly bVs cou = new bVs(1, 0);

            /// <summary>to the right, south</summary>
            internal static readonly bVs B = new bVs(0, 1);

            /// <summary>back, west</summary>
            internal static readonly bVs x = new bVs(-1, 0);

            /// <summary>for special purposes</summary>
            internal static readonly bVs l = new bVs(0, 0);
            /// <summary>
            /// Coordinates; every instance made through r or as one of the constants has exactly
            /// two.
            /// </summary>
            private readonly double[] p;
            /// <summary>
            /// Cache for G; NaN marks that the sum has not been computed yet.
            /// </summary>
            private double cov = double.NaN;
            private bVs(double[] coord)
            {
                p = coord;
            }

            private bVs(double x0, double y) : this(new double[] { x0, y })
            {
            }

            /// <summary>standard scalar product</summary>
            internal double IT(bVs otherVector)
            {
                // Dot product over this vector's length, so otherVector must have at least as many
                // coordinates.
                double sum = (double)0;
                for (int idx = 0; idx < p.Length; idx++)
                {
                    double a = p[idx];
                    double b = otherVector.k(idx);
                    sum = sum + (a * b);
                }
                return sum;
            }

            /// <summary>the coordinate at some specific index</summary>
            internal double k(int idx)
            {
                return p[idx];
            }

            /// <summary>transforms this vector with linear transformation</summary>
            internal bVs IT(bVY transform)
            {
                // Dots this vector with each column of transform, giving x' = v0*a + v1*c and y' =
                // v0*b + v1*d for the matrix (a,b;c,d); the result goes through r, so it comes
                // back as a shared constant where one matches.
                double x = this.IT(transform.G(0));
                double y = this.IT(transform.G(1));
                return r(x, y);
            }

            public bool IT(object o)
            {
                // Checks the reference first, then the exact type, then compares the coordinate
                // arrays with vl.V.
                if ((object)this == (object)o)
                {
                    return true;
                }
                if (o == null || this.GetType() != o.GetType())
                {
                    return false;
                }
                bVs vector = (bVs)o;
                return vl.V(p, vector.p);
            }

            public override string ToString()
            {
                System.Text.StringBuilder result = new System.Text.StringBuilder("Vector:\n");
                for (int cur = 0; cur < p.Length; cur++)
                {
                    double offset = p[cur];
                    result.Append(offset).Append(' ');
                }
                // == here is reference equality, so a label appears only for the shared constants;
                // every two-coordinate vector is made through r, which returns those constants
                // when the coordinates match.
                if (this == A)
                {
                    result.Append("\n NORTH");
                }
                else if (this == cou)
                {
                    result.Append("\n EAST");
                }
                else if (this == B)
                {
                    result.Append("\n SOUTH");
                }
                else if (this == x)
                {
                    result.Append("\n WEST");
                }
                return result.ToString();
            }

            /// <summary>returns a copy of the vector multiplyed by the factor</summary>
            internal bVs IT(double s)
            {
                // The result goes through Y, so a scaled unit vector comes back as a constant: A
                // scaled by -1 gives (0,1), which r returns as B.
                double[] c = new double[p.Length];
                for (int idx = 0; idx < p.Length; idx++)
                {
                    double a = p[idx];
                    c[idx] = a * s;
                }
                return Y(c);
            }

            /// <summary>overall sum of all components</summary>
            internal double G()
            {
                // Summed on the first call and then cached in cov; no method of bVs writes to p,
                // so the cached sum stays correct.
                if (double.IsNaN(cov))
                {
                    cov = (double)0;
                    for (int idx = 0; idx < p.Length; idx++)
                    {
                        cov = cov + p[idx];
                    }
                }
                return cov;
            }

            /// <summary>the index of this direction</summary>
            internal int s()
            {
                // Uses reference checks, so only the four shared constants have an index; l or any
                // other vector throws.
                if (this == A)
                {
                    return 0;
                }
                if (this == B)
                {
                    return 2;
                }
                if (this == cou)
                {
                    return 1;
                }
                if (this == x)
                {
                    return 3;
                }
                throw new System.ArgumentException("not a direction " + this);
            }

            /// <summary>the direction for the given index</summary>
            internal static bVs G(int a)
            {
                // Reverses s: 0 gives A, 1 cou, 2 B and 3 x; any other value throws.
                if (a == 0)
                {
                    return A;
                }
                if (a == 2)
                {
                    return B;
                }
                if (a == 1)
                {
                    return cou;
                }
                if (a == 3)
                {
                    return x;
                }
                throw new System.ArgumentException("Invalid direction " + a);
            }

            internal static bVs Y(double[] bla)
            {
                // Two-element arrays go through r so that known directions stay shared; other
                // lengths get a new vector that stores the passed array itself, not a copy.
                if (bla.Length == 2)
                {
                    return r(bla[0], bla[1]);
                }
                return new bVs(bla);
            }

            /// <summary>doing down costly checking to avoid unnecesary instances</summary>
            internal static bVs r(double x0, double y)
            {
                // Checks l, x, B, A and cou in turn with exact == on doubles; because -0.0 == 0.0,
                // a result such as (-0.0, 1) still matches B, and anything else gets a new
                // instance.
                if (l.p[0] == x0 && l.p[1] == y)
                {
                    return l;
                }
                if (x.p[0] == x0 && x.p[1] == y)
                {
                    return x;
                }
                if (B.p[0] == x0 && B.p[1] == y)
                {
                    return B;
                }
                if (A.p[0] == x0 && A.p[1] == y)
                {
                    return A;
                }
                if (cou.p[0] == x0 && cou.p[1] == y)
                {
                    return cou;
                }
                return new bVs(x0, y);
            }

            internal static bVs P(Yp a)
            {
                // Reads the point's h and A as the x and y coordinates.
                return bVs.r(a.h, a.A);
            }
        }

        public abstract class bVk
        {
            public static readonly bVk B = new bVG();

            public static readonly bVk D = new bVo();

            public static readonly bVk J = new bVx();

            public static readonly bVk U = new bVA();

            public static readonly bVk h = new bVQ();

            public static readonly bVk k = new bVf();

            public static readonly bVk L = new bVV();

            /// <summary>
            /// S lists six of the seven strategies in this order; D is not among them.
            /// </summary>
            public static readonly bVk[] S = new bVk[] { B, L, J, h, k, U };

            /// <summary>
            /// Each subclass computes one value and passes it to n.B; most of them take off n.Y(),
            /// the same value X reads for each node as it builds cj.
            /// </summary>
            protected abstract void my(Yts n, vk set, YA box, double distance);

            /// <summary>
            /// Aligns the specified vertices based on the specified extrema computed by the owner/caller of this method.
            /// </summary>
            internal void c(Yts n, vk set, double distance)
            {
                // The box is recomputed from set on every call before my runs.
                my(n, set, X(set), distance);
            }

            /// <summary>computes the extrema of all vertices</summary>
            protected static YA X(vk allVertices)
            {
                // Both minimums start at MaxValue so that the first node sets them, and both
                // extents start at 0; an empty set returns these starting values.
                YA.bD result = new YA.bD(double.MaxValue, double.MaxValue, (double)0, (double)0);
                vY it = ((vf)allVertices).m();
                while (it.T)
                {
                    Yts lnode = (Yts)it.J();
                    // Example: a node spanning 10 to 30 and then one spanning 5 to 12. First cj =
                    // 10 and cm = 20; then cj drops to 5 and cm grows by 5 to 25, and 12 does not
                    // pass 5 + 25, so the box covers 5 to 30.
                    double innermostDis = lnode.Y();
                    if (innermostDis < result.cj)
                    {
                        // The MaxValue check skips the stretch on the first node, when there is no
                        // earlier extent to keep.
                        if (result.cj != double.MaxValue)
                        {
                            result.cm = result.cm + (result.cj - innermostDis);
                        }
                        result.cj = innermostDis;
                    }
                    // The same pattern applies on the second axis, with d() and P() feeding ck and
                    // cn.
                    double yStart = lnode.d();
                    if (yStart < result.ck)
                    {
                        if (result.ck != double.MaxValue)
                        {
                            result.cn = result.cn + (result.ck - yStart);
                        }
                        result.ck = yStart;
                    }
                    double outmostDis = lnode.V();
                    // cm and cn are kept as extents measured from the current minimum, not as
                    // maxima. When the minimum drops later, an extent already stored is grown by
                    // the same amount, so the far edge is kept.
                    if (outmostDis > result.cj + result.cm)
                    {
                        result.cm = outmostDis - result.cj;
                    }
                    double yEnd = lnode.P();
                    if (yEnd > result.ck + result.cn)
                    {
                        result.cn = yEnd - result.ck;
                    }
                }
                return result;
            }

            private sealed class bVG : Yth.bVk
            {
                public bVG()
                {
                }

                protected override void my(Yts n, vk set, YA box, double distance)
                {
                    // Passes box.r minus n.Q().r; set and distance are not used.
                    n.B(-n.Q().r + box.r);
                }
            }

            private sealed class bVo : Yth.bVk
            {
                public bVo()
                {
                }

                protected override void my(Yts n, vk set, YA box, double distance)
                {
                    // Places n by the median of the set's E() values; box and distance are not
                    // used.
                    fU node = n.h().AW();
                    xf graph = (xf)node.X;
                    double nodePosition;
                    /////
                    /// even amount of vertices
                    /// ///
                    if (set.X % 2 == 0)
                    {
                        double secondCenter = ((Yts)set.H(set.X / 2)).E();
                        double firstCenter = ((Yts)set.H(set.X / 2 - 1)).E();
                        nodePosition = (secondCenter + firstCenter) / 2;
                    }
                    else
                    {
                        double middleCenter = ((Yts)set.H(set.X / 2)).E();
                        nodePosition = middleCenter;
                    }
                    // The size is built from n.Ub().k(), the inverse of n's matrix, and the node's
                    // graph entry; its e() is subtracted from the median.
                    Ytm nodeSize = new Ytm(n.Ub().k(), graph.mU(node));
                    n.B(-nodeSize.e() + nodePosition);
                }
            }

            private sealed class bVx : Yth.bVk
            {
                public bVx()
                {
                }

                protected override void my(Yts n, vk set, YA box, double distance)
                {
                    // Value = box.k - n.Q().X - distance - n.Y(); compared with bVQ, it also takes
                    // off n.Q().X and distance.
                    n.B(-n.Y() + box.k - n.Q().X - distance);
                }
            }

            private sealed class bVA : Yth.bVk
            {
                public bVA()
                {
                }

                protected override void my(Yts n, vk set, YA box, double distance)
                {
                    // Value = box.Y + distance - n.Y(); here distance is added, while bVx
                    // subtracts it.
                    n.B(-n.Y() + (box.Y + distance));
                }
            }

            private sealed class bVQ : Yth.bVk
            {
                public bVQ()
                {
                }

                protected override void my(Yts n, vk set, YA box, double distance)
                {
                    // Value = box.k - n.Y(), with no distance or n.Q() term.
                    n.B(-n.Y() + box.k);
                }
            }

            private sealed class bVf : Yth.bVk
            {
                public bVf()
                {
                }

                protected override void my(Yts n, vk set, YA box, double distance)
                {
                    // Value = box.Y - n.Q().X - n.Y(); distance is not used.
                    n.B(-n.Y() + box.Y - n.Q().X);
                }
            }

            private sealed class bVV : Yth.bVk
            {
                public bVV()
                {
                }

                protected override void my(Yts n, vk set, YA box, double distance)
                {
                    // direction.Q below is the inverse of n's matrix, the same one bVo reaches
                    // through k().
                    Yth.bVY direction = n.Ub();
                    fU node = n.h().AW();
                    xf graph = (xf)node.X;
                    double leftmost = double.MaxValue;
                    double rightmost = double.MinValue;
                    // Walks the chain from node.T through each entry's X, widening leftmost and
                    // rightmost to cover each child's span from dis to dis + width.
                    for (YZ cur = node.T; cur != null; cur = cur.X)
                    {
                        fU n2 = cur.m;
                        Ytm box2 = new Ytm(direction.Q, graph.mU(n2));
                        double dis = box2.i();
                        double width = box2.k();
                        if (dis < leftmost)
                        {
                            leftmost = dis;
                        }
                        if (dis + width > rightmost)
                        {
                            rightmost = dis + width;
                        }
                    }
                    // Example: spans 0..10 and 20..30 give leftmost 0 and rightmost 30, so the
                    // center is 15; with n.UU() = 6 the target is 15 - 3 = 12. With no children,
                    // MaxValue + MinValue is 0, so the target is -n.UU() / 2.
                    double history = n.UU();
                    double newPosition = (leftmost + rightmost) / 2;
                    newPosition = newPosition - history / 2;
                    n.B(-n.Y() + newPosition);
                }
            }
        }
    }
}
