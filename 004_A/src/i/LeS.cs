/*
 * Maps node shapes and port directions between a layout's coordinates and a working space. The
 * working space is set by one of eight 2x2 axis matrices (YnX), so subclasses can reason in a
 * single orientation. S stores the graph, two shape maps and a fresh list in fields, asks the
 * subclass's Ic for a Leh, writes that Leh back through xL and returns its original shape. B, z, E
 * and A read those fields, so they depend on S having set them first. Ynn supplies vectors, with
 * four shared unit directions and a shared zero, and Yni holds strategies that shift a Leh along
 * the first axis relative to the bounds of a candidate set.
 */
namespace i {
    using System;
    using System.Collections;

    public abstract partial class LeS : LaQ {
        /// <summary>
        /// Graph given to the latest S call; E and A read it.
        /// </summary>
        protected BI cgc;
        /// <summary>
        /// Fixed orientation matrix. Its inverse N() is used by xg, E, xE and the Leh constructor,
        /// while xB turns by the matrix itself.
        /// </summary>
        protected readonly YnX cgd;
        /// <summary>
        /// Shape map passed to S as originalPoint; z looks nodes up here.
        /// </summary>
        protected Lh cge;
        /// <summary>
        /// Shape map passed to S as targetNode; B looks nodes up here.
        /// </summary>
        protected Lh cgf;
        /// <summary>
        /// Replaced by a new BM on every S call and filled by z, so it holds only the Leh objects
        /// built during the current call.
        /// </summary>
        protected BN cgg;

        /// <summary>
        /// S calls this with the index from xg cast back to kY, then calls xL and xB on the
        /// returned Leh.
        /// </summary>
        protected abstract Leh Ic(NF node, kY dir);

        protected abstract kY Fe(NF node);

        /// <summary>
        /// Defaults to 20 and is read and written through property j.
        /// </summary>
        internal double K = 20;

        protected LeS(YnX b) {
            cgd = b;
        }

        public virtual kP PG(kU layout, BI graph, NF node) {
            return null;
        }

        /// <summary>
        /// Reads the edge's LO from the graph and turns it into the working space with s; a null LO
        /// passes through as null.
        /// </summary>
        protected virtual LO E(Lz e) {
            return s(cgd, cgc.uO(e));
        }

        internal virtual LeQ.YnL A(Lz edge, Leh point) {
            return new LeQ.YnL(cgd, cgc, edge, point);
        }

        internal virtual LeQ.YnF o(NF n, Leh point) {
            // The Leh comes from the target map through B, not from the original map.
            return new LeQ.YnF(B(n), point);
        }

        protected virtual Leh B(NF n) {
            // The cast fails if cgf holds another type for n, and a null shape is rejected by
            // Leh's constructor.
            return new Leh(this.cgd, (kU.YEi) cgf.N(n));
        }

        protected virtual Leh z(NF n) {
            // Unlike B, this reads the original map and records the new Leh in cgg.
            Leh point = new Leh(this.cgd, (kU.YEi) this.cge.N(n));
            this.cgg.Add(point);
            return point;
        }

        protected virtual MF xE(NF n) {
            Lz edge = n.t;
            MF dirsNode;
            // With no edge t, or when MF.s gives null, MF.y(0) is used; TransformDirections
            // returns it unchanged unless one of its four flags is set.
            if (edge == null || (dirsNode = MF.s(cgc, edge)) == null) {
                dirsNode = MF.y(0);
            }
            return TransformDirections(dirsNode);
        }

        /// <summary>
        /// Turns the single direction carried by dirsNode into the working space and rebuilds it as
        /// a one-bit MF: mask 1 for P, 4 for cgi, 2 for Q and 8 for x.
        /// </summary>
        private MF TransformDirections(MF dirsNode) {
            Ynn n;
            // Only the first set flag counts, checked in the order Y, D, N, l, so a node with
            // several flags keeps just one direction.
            if (dirsNode.Y) {
                n = Ynn.P;
            } else {
                if (dirsNode.D) {
                    n = Ynn.cgi;
                } else {
                    if (dirsNode.N) {
                        n = Ynn.Q;
                    } else {
                        if (dirsNode.l) {
                            n = Ynn.x;
                        } else {
                            return dirsNode;
                        }
                    }
                }
            }
            // Example with matrix f, whose inverse is O: Y gives P (0,-1), and O's columns (0,-1)
            // and (1,0) turn it into (1,0) = cgi, so the result is mask 4.
            Ynn direction = n.Oh(this.cgd.N());
            if (object.Equals(direction, Ynn.P)) {
                return MF.y((Mx) 1);
            }
            if (object.Equals(direction, Ynn.cgi)) {
                return MF.y((Mx) 4);
            }
            if (object.Equals(direction, Ynn.Q)) {
                return MF.y((Mx) 2);
            }
            if (object.Equals(direction, Ynn.x)) {
                return MF.y((Mx) 8);
            }
            // The eight matrices only permute and negate axes, so a unit direction always maps to
            // a unit direction and this throw is not reached for them.
            throw new Exception("Should not reach... "+dirsNode);
        }

        /// <summary>
        /// Maps four kY values to unit directions, turns the direction by the matrix itself and
        /// returns its index in Ynn.d numbering. YFn and YFc give -1 and -2 without turning, and
        /// any other value throws.
        /// </summary>
        protected virtual sbyte xB(kY dir) {
            Ynn myDir;
            switch ((sbyte)dir) {
                case (sbyte)kY.YJg:
                    myDir = Ynn.Q;
                    break;
                case (sbyte)kY.YKo:
                    myDir = Ynn.P;
                    break;
                case (sbyte)kY.YIF:
                    myDir = Ynn.cgi;
                    break;
                case (sbyte)kY.YJp:
                    myDir = Ynn.x;
                    break;
                case (sbyte)kY.YFn:
                    return (sbyte)-1;
                case (sbyte)kY.YFc:
                    return (sbyte)-2;
                default:
                    throw new System.ArgumentException("Not implemented for "+(sbyte)dir);
            }
            // Example with matrix f, whose columns are Q (0,1) and x (-1,0): YIF gives cgi (1,0),
            // which becomes (0,-1) = P, so the result is 0.
            Ynn direction = myDir.Oh(this.cgd);
            if (object.Equals(direction, Ynn.P)) {
                return (sbyte)0;
            }
            if (object.Equals(direction, Ynn.cgi)) {
                return (sbyte)1;
            }
            if (object.Equals(direction, Ynn.Q)) {
                return (sbyte)2;
            }
            if (object.Equals(direction, Ynn.x)) {
                return (sbyte)3;
            }
            throw new Exception("Should not reach... "+(sbyte)dir);
        }

        /// <summary>
        /// Same mapping as xB, but the direction is turned by the inverse matrix; S feeds its
        /// result to Ic.
        /// </summary>
        protected virtual sbyte xg(kY dir) {
            Ynn myDir;
            switch ((sbyte)dir) {
            case (sbyte)kY.YJg:
                myDir = Ynn.Q;
                break;
            case (sbyte)kY.YKo:
                myDir = Ynn.P;
                break;
            case (sbyte)kY.YIF:
                myDir = Ynn.cgi;
                break;
            case (sbyte)kY.YJp:
                myDir = Ynn.x;
                break;
            case (sbyte)kY.YFn:
                return (sbyte)-1;
            case (sbyte)kY.YFc:
                return (sbyte)-2;
            default:
                throw new System.ArgumentException("Not implemented for " + (sbyte)dir);
            }
            // Example with matrix f, inverse O: YIF gives cgi (1,0); O's columns (0,-1) and (1,0)
            // give (0,1) = Q, so the result is 2, where xB gives 0.
            Ynn direction = myDir.Oh(this.cgd.N());
            if (object.Equals(direction, Ynn.P)) {
                return (sbyte)0;
            }
            if (object.Equals(direction, Ynn.cgi)) {
                return (sbyte)1;
            }
            if (object.Equals(direction, Ynn.Q)) {
                return (sbyte)2;
            }
            if (object.Equals(direction, Ynn.x)) {
                return (sbyte)3;
            }
            throw new Exception("Should not reach... " + (sbyte)dir);
        }

        /// <summary>
        /// Sets all four working fields before Ic runs, because Ic's helpers B, z, E and A read
        /// them; cgg starts empty on each call.
        /// </summary>
        public virtual kU.YEi S(Lh targetNode, Lh originalPoint, BI g, NF node, kY portDir) {
            try {
                cge = originalPoint;
            cgf = targetNode;
            cgc = g;
            cgg = new BM();

            // The sbyte index 0 to 3, or -1 and -2, is cast back to kY before reaching Ic.
            Leh nodePort = Ic(node, (kY) xg(portDir));

            // Writes the Leh's transformed shape back into its original before that original is
            // returned.
            nodePort.xL();
            return nodePort.xB();
            } finally {
                targetNode = null;
                originalPoint = null;
                g = null;
            }
        }

        public virtual YnX a {
            get { return cgd; }
        }

        /// <summary>
        /// Builds a YpS comparer from the matrix. If entry (0,0) is 0, the matrix swaps axes (f, O,
        /// V, R), so YpS(true) is used and column 1 is checked; otherwise YpS(false) and column 0.
        /// A negative column sum adds a(-1). Example: S has column 0 (-1,0) with sum -1, so a(-1)
        /// is applied; h has sum 1, so it is not.
        /// </summary>
        public virtual IComparer xV() {
            if (cgd.B(0, 0) == 0) {
                LaS.YpS myRet = new LaS.YpS(true);
                if (cgd.B(1).l() < 0) {
                    myRet.a(-1);
                }
                return myRet;
            } else {
                LaS.YpS myRet = new LaS.YpS(false);
                if (cgd.B(0).l() < 0) {
                    myRet.a(-1);
                }
                return myRet;
            }
        }

        /// <summary>
        /// Turns a two-component LO by the inverse of myMatrix. Example with f, inverse O: (0,-1)
        /// becomes (1,0). Null input gives null.
        /// </summary>
        public static LO s(YnX myMatrix, LO doubleDir) {
            if (doubleDir == null)
                return null;
            Ynn dir = Ynn.l(doubleDir.m, doubleDir.R);
            Ynn dir2 = dir.Oh(myMatrix.N());
            return new LO(dir2.E(0), dir2.E(1));
        }

        public virtual double j {
            get { return K; }
            set { K = value; }
        }

        public virtual IComparer xM() {
            return xV();
        }

        /// <summary>
        /// 2x2 matrix with entries stored row by row. Only the eight shared instances below are
        /// meant to exist, since Find, used by E, accepts no other entries.
        /// </summary>
        public class YnX {
            /// <summary>
            /// The eight signed permutation matrices: identity h, quarter turns f and O, half turn
            /// S, and the reflections C, x, V and R. A product of any two is again one of them,
            /// which E relies on.
            /// </summary>
            public static readonly YnX h = new YnX(1, 0, 0, 1);
            public static readonly YnX f = new YnX(0, -1, 1, 0);
            public static readonly YnX S = new YnX(-1, 0, 0, -1);
            public static readonly YnX O = new YnX(0, 1, -1, 0);
            public static readonly YnX C = new YnX(1, 0, 0, -1);
            public static readonly YnX x = new YnX(-1, 0, 0, 1);
            public static readonly YnX V = new YnX(0, -1, -1, 0);
            public static readonly YnX R = new YnX(0, 1, 1, 0);

            private readonly double[][] values;
            /// <summary>
            /// Inverse of this matrix, set in the static constructor and returned by N().
            /// </summary>
            internal YnX G;

            /// <summary>
            /// Linear search of w for the matrix with exactly these entries; throws if none of the
            /// eight matches.
            /// </summary>
            private static YnX Find(double a, double b, double c, double d) {
                for (int counter = 0; counter < w.B; counter++) {
                    YnX res = ((YnX) w.O(counter));
                    if (res.B(0, 0) != a) {
                        continue;
                    }
                    if (res.B(1, 0) != c) {
                        continue;
                    }
                    if (res.B(0, 1) != b) {
                        continue;
                    }
                    if (res.B(1, 1) != d) {
                        continue;
                    }
                    return res;
                }
                throw new System.ArgumentException("No matrix found for the values "+a+" "+b+" "+c+" "+d);
            }

            public static readonly BN w;

            /// <summary>
            /// Static field initializers run before this body, so all eight matrices exist when
            /// added. Each G is the inverse: f and O undo each other, and the other six are their
            /// own inverse.
            /// </summary>
            static YnX() {
                BN all = new BM(10);
                all.Add(h);
                all.Add(f);
                all.Add(S);
                all.Add(O);
                all.Add(C);
                all.Add(x);
                all.Add(V);
                all.Add(R);
                w = Bh.K(all);
                h.G = h;
                f.G = O;
                O.G = f;
                S.G = S;
                C.G = C;
                x.G = x;
                V.G = V;
                R.G = R;
            }

            internal YnX(double a, double b, double c, double d) {
                this.values = new double[2][];
                this.values[0] = new double[2];
                this.values[1] = new double[2];
                this.values[0][0] = a;
                this.values[0][1] = b;
                this.values[1][0] = c;
                this.values[1][1] = d;
                // Columns and rows are built through Ynn.U, so any equal to a unit direction is
                // the shared instance; for f the columns are (0,1) = Q and (-1,0) = x.
                this.columns = new Ynn[2] {Ynn.U(new [] {this.values[0][0], this.values[1][0]}), Ynn.U(new[] { this.values[0][1], this.values[1][1] })};
                this.rows = new Ynn [2] { Ynn.U(this.values[0]), Ynn.U(this.values[1]) };
            }

            private Ynn[] columns;
            private Ynn[] rows;

            internal virtual double B(int row, int column) {
                return this.values[row][column];
            }

            internal virtual Ynn r(int i) {
                return rows[i];
            }

            /// <summary>
            /// With one argument B returns a column; with two it returns one entry.
            /// </summary>
            internal virtual Ynn B(int i) {
                return columns[i];
            }

            /// <summary>
            /// Returns this times other: entry (i,j) is row i of this dotted with column j of
            /// other. Example: f.E(O) gives 1, 0, 0, 1, which Find resolves to h.
            /// </summary>
            public virtual YnX E(YnX other) {
                double aa = r(0).Oh(other.B(0));
                double ab = r(0).Oh(other.B(1));
                double ba = r(1).Oh(other.B(0));
                double bb = r(1).Oh(other.B(1));
                return Find(aa, ab, ba, bb);
            }

            public override string ToString() {
                System.Text.StringBuilder retString = new System.Text.StringBuilder("Matrix:\n");
                for (int i = 0; i < values.Length; i++) {
                    double[] arr = values[i];
                    retString.Append(i).Append(": ");
                    for (int j = 0; j < arr.Length; j++) {
                        double x = arr[j];
                        retString.Append(x).Append(' ');
                    }
                    retString.Append('\n');
                }
                return retString.ToString();
            }

            internal virtual YnX N() {
                return G;
            }

            /// <summary>
            /// Compares two matrices row by row using Ynn's value comparison rather than reference
            /// identity.
            /// </summary>
            public virtual bool fW(YnX other) {
                return rows[0].Oh((object) other.rows[0]) && rows[1].Oh((object) other.rows[1]);
            }
        }
        /// <summary>
        /// Vector of doubles, normally with two components. P, cgi, Q, x and the zero O are shared,
        /// and l and U return them whenever coordinates match. So d, r, ToString and the
        /// object.Equals checks elsewhere can compare by reference, since Oh(object) does not
        /// override Equals.
        /// </summary>
        internal sealed class Ynn {
            private readonly double[] coords;

            internal static readonly Ynn P = new Ynn(0, -1);
            internal static readonly Ynn cgi = new Ynn(1, 0);
            internal static readonly Ynn Q = new Ynn(0, 1);
            internal static readonly Ynn x = new Ynn(-1, 0);
            internal static readonly Ynn O = new Ynn(0, 0);

            /// <summary>
            /// NaN marks the sum as not yet computed; l() fills it once and then caches it.
            /// </summary>
            private double sum = Double.NaN;

            private Ynn(double[] a) {
                this.coords = a;
            }

            private Ynn(double a, double b) : this(new[] { a, b }) {
            }


            /// <summary>
            /// Dot product over this vector's length; myData must have at least as many components.
            /// </summary>
            internal double Oh(Ynn myData) {
                double myRet = 0;
                for (int i = 0; i < this.coords.Length; i++) {
                    double myTmp1 = this.coords[i];
                    double myTmp2 = myData.E(i);
                    myRet += myTmp1*myTmp2;
                }
                return myRet;
            }

            internal double E(int i) {
                return this.coords[i];
            }

            /// <summary>
            /// Multiplies this row vector by the matrix. Example: cgi (1,0) with f, whose columns
            /// are (0,1) and (-1,0), gives (0,-1), returned as the shared P.
            /// </summary>
            internal Ynn Oh(YnX matrix) {
                double x = Oh(matrix.B(0));
                double y = Oh(matrix.B(1));
                return l(x, y);
            }

            /// <summary>
            /// Compares coordinate arrays through Og.A after a reference and type check; unlike
            /// object.Equals, this also matches vectors that are not shared instances.
            /// </summary>
            public bool Oh(object a) {
                if (this == a)
                    return true;
                if (a == null || GetType() != a.GetType())
                    return false;
                Ynn myDir = (Ynn) a;
                return Og.A(this.coords, myDir.coords);
            }

            public override string ToString() {
                System.Text.StringBuilder myRet = new System.Text.StringBuilder("Vector:\n");
                for (int i = 0; i < this.coords.Length; i++) {
                    double o = this.coords[i];
                    myRet.Append(o).Append(' ');
                }
                if (this == P) {
                    myRet.Append("\n NORTH");
                } else {
                    if (this == Q) {
                        myRet.Append("\n SOUTH");
                    } else {
                        if (this == cgi) {
                            myRet.Append("\n EAST");
                        } else {
                            if (this == x) {
                                myRet.Append("\n WEST");
                            }
                        }
                    }
                }
                return myRet.ToString();
            }

            /// <summary>
            /// Scales each component and returns the result through U, so P scaled by -1, which is
            /// (-0.0, 1), compares equal to Q and yields the shared Q.
            /// </summary>
            internal Ynn Oh(double a) {
                double[] tmpArr = new double[this.coords.Length];
                for (int i = 0; i < this.coords.Length; i++) {
                    double x = this.coords[i];
                    tmpArr[i] = x*a;
                }
                return U(tmpArr);
            }

            /// <summary>
            /// Sum of components: negative for P and x, positive for cgi and Q. Leh uses this sign
            /// to choose operand order.
            /// </summary>
            internal double l() {
                if (Double.IsNaN(sum)) {
                    sum = 0;
                    for (int i = 0; i < coords.Length; i++) {
                        sum += coords[i];
                    }
                }
                return sum;
            }


            /// <summary>
            /// Index numbering 0 P, 1 cgi, 2 Q, 3 x, shared with r, xB, xg and Leh.OP; any other
            /// instance throws.
            /// </summary>
            internal int d() {
                if (this == P) {
                    return 0;
                }
                if (this == Q) {
                    return 2;
                }
                if (this == cgi) {
                    return 1;
                }
                if (this == x) {
                    return 3;
                }
                throw new System.ArgumentException("not a direction "+this);
            }

            internal static Ynn r(int i) {
                if (i == 0) {
                    return P;
                }
                if (i == 2) {
                    return Q;
                }
                if (i == 1) {
                    return cgi;
                }
                if (i == 3) {
                    return x;
                }
                throw new System.ArgumentException("Invalid direction "+i);
            }

            /// <summary>
            /// Vectors of length 2 go through l so unit directions and zero are shared; other
            /// lengths always get a new instance.
            /// </summary>
            internal static Ynn U(double[] coords) {
                if (coords.Length != 2) {
                    return new Ynn(coords);
                }
                return l(coords[0], coords[1]);
            }

            /// <summary>
            /// Returns the shared instance when (x,y) equals one of the five fixed vectors,
            /// otherwise a new Ynn.
            /// </summary>
            internal static Ynn l(double x, double y) {
                if (P.coords[0] == x && P.coords[1] == y ) {
                    return P;
                }
                if (cgi.coords[0] == x && cgi.coords[1] == y ) {
                    return cgi;
                }
                if (Q.coords[0] == x && Q.coords[1] == y ) {
                    return Q;
                }
                if (Ynn.x.coords[0] == x && Ynn.x.coords[1] == y ) {
                    return Ynn.x;
                }
                if (O.coords[0] == x && O.coords[1] == y ) {
                    return O;
                }
                return new Ynn(x, y);
            }

            internal static Ynn w(LO point) {
                return Ynn.l(point.m, point.R);
            }
        }

        public abstract partial class Yni {
            /// <summary>
            /// Each strategy computes a target and passes target minus the owner's current value to
            /// gA, so only the first coordinate of the owner changes.
            /// </summary>
            public static readonly Yni y = new BoundsStartPlacement();

            private sealed class BoundsStartPlacement : Yni {
                public BoundsStartPlacement() { }
                protected override void PD(Leh owner, BN portCandidateSet, La bounds, double distance) {
                    // Brings owner.E().y onto bounds.y.
                    owner.gA(-owner.E().y + bounds.y);
                }
            }

            public static readonly Yni u = new MedianPlacement();

            private sealed class MedianPlacement : Yni {
                public MedianPlacement() { }
                /// <summary>
                /// Targets the B() value of the middle candidate by position. With 4 candidates,
                /// entries 1 and 2 are averaged; with 3, entry 1 is used. An empty set would index
                /// -1, so at least one candidate is expected.
                /// </summary>
                protected override void PD(Leh owner, BN portCandidateSet, La bounds, double distance) {
                    NF node = owner.xB().ew();
                    MO provider = (MO) (object) node.y;
                    double xMiddle;
                    int length = portCandidateSet.B;
                    if ((length%2 == 0)) {
                        Leh m = (Leh) portCandidateSet.O(length/2);
                        Leh l = (Leh) portCandidateSet.O((length/2 - 1));
                        xMiddle = (m.B() + l.B())/2;
                    } else {
                        Leh m = (Leh) portCandidateSet.O(length/2);
                        xMiddle = m.B();
                    }
                    // The offset comes from the node's provider Pe together with the inverse of
                    // the owner's matrix, and its e() value is aligned with xMiddle.
                    LaN xOffset = new LaN(owner.xn().N(), provider.Pe(node));
                    owner.gA(-xOffset.e() + xMiddle);
                }
            }

            public static readonly Yni a = new LeadingOutsidePlacement();

            private sealed class LeadingOutsidePlacement : Yni {
                public LeadingOutsidePlacement() { }
                protected override void PD(Leh owner, BN portCandidateSet, La bounds, double distance) {
                    // Places owner so that xx() equals bounds.u minus E().r minus distance, before
                    // the leading edge of the bounds.
                    owner.gA(-owner.xx() + bounds.u - owner.E().r - distance);
                }
            }

            public static readonly Yni N = new TrailingOutsidePlacement();

            private sealed class TrailingOutsidePlacement : Yni {
                public TrailingOutsidePlacement() { }
                protected override void PD(Leh owner, BN portCandidateSet, La bounds, double distance) {
                    // Places owner so that xx() equals bounds.e plus distance.
                    owner.gA(-owner.xx() + (bounds.e + distance));
                }
            }

            public static readonly Yni t = new LeadingPlacement();

            private sealed class LeadingPlacement : Yni {
                public LeadingPlacement() { }
                protected override void PD(Leh owner, BN portCandidateSet, La bounds, double distance) {
                    // Places owner so that xx() equals bounds.u.
                    owner.gA(-owner.xx() + bounds.u);
                }
            }

            public static readonly Yni L = new TrailingInsidePlacement();

            private sealed class TrailingInsidePlacement : Yni {
                public TrailingInsidePlacement() { }
                protected override void PD(Leh owner, BN portCandidateSet, La bounds, double distance) {
                    // Places owner so that xx() equals bounds.e minus E().r.
                    owner.gA(-owner.xx() + bounds.e - owner.E().r);
                }
            }

            public static readonly Yni P = new Yng();

            private sealed partial class Yng : Yni {
                public Yng() { }
            }

            /// <summary>
            /// Six strategies, in the order y, P, a, t, L, N.
            /// </summary>
            public static readonly Yni[] cgk = new Yni[6] {y, P, a, t, L, N};

            /// <summary>
            /// Computes the candidates' bounds with w before delegating to the subclass's PD.
            /// </summary>
            internal void B(Leh owner, BN portCandidateSet, double distance) {
                PD(owner, portCandidateSet, w(portCandidateSet), distance);
            }

            protected abstract void PD(Leh owner, BN portCandidateSet, La bounds, double distance);

            /// <summary>
            /// Bounding box with origin (cb, f) and extents (cd, x), grown one candidate at a time.
            /// An empty set leaves the origin at double.MaxValue with zero extents.
            /// </summary>
            protected static La w(BN candidates) {
                La.jQ myActual = new La.jQ(double.MaxValue, double.MaxValue, 0, 0);
                BB ci = ((BO)candidates).V();
                while (ci.l) {
                    Leh cur = (Leh)ci.u();
                    double minx = cur.xx();
                    double miny = cur.xR();
                    double maxx = cur.d();
                    double maxy = cur.xS();
                    if (minx < myActual.cb) {
                        // When a lower minimum arrives, the extent grows by the difference so the
                        // far edge stays fixed. On the first candidate the origin is still
                        // MaxValue, and this guard keeps that huge difference out of the extent.
                        if (myActual.cb != double.MaxValue) {myActual.cd += myActual.cb - minx;}
                        myActual.cb = minx;
                    }
                    if (miny < myActual.f) {
                        if (myActual.f != double.MaxValue) {myActual.x += myActual.f - miny;}
                        myActual.f = miny;
                    }
                    if (maxx > myActual.cb + myActual.cd) {
                        // Example: a candidate from 5 to 9 gives cb 5 and cd 4. A candidate from 2
                        // to 6 then adds 3 to cd, giving 7, and moves cb to 2; 6 does not pass 9,
                        // so the box spans 2 to 9.
                        myActual.cd = maxx - myActual.cb;
                    }
                    if (maxy > myActual.f + myActual.x) {
                        myActual.x = maxy - myActual.f;
                    }
                }
                return myActual;
            }
        }
    }
}
