/*
 * Holds one of eight fixed 2×2 rotation or flip matrices and uses it to move placement data
 * between a rotated frame and an unrotated one. Direction codes 0 to 3 become the shared unit
 * vectors north, east, south and west. They are multiplied by the matrix or its transpose and
 * turned back into codes. Edge flags, points and comparers go through the same matrix. bs and U
 * set the lookup fields that helpers such as R, D and G read, then hand the work to the abstract
 * sb and AI. The nested Lcb strategies shift one ckx against the bounds of a set of ckx objects.
 */
using System;
using System.Collections;
using System.Text;

namespace k
{
	public abstract class ckH : cSj
	{
		/// <summary>
		/// bs sets this from its argument and resets it to null in finally; U also sets it. R reads
		/// it, so R only works while one of those calls has it set.
		/// </summary>
		protected Ty nodeFacets;
		/// <summary>
		/// Fixed at construction. Every transform below reads it, and its l() gives the inverse
		/// matrix.
		/// </summary>
		protected readonly Lej matrix;
		/// <summary>
		/// Set by U; D looks up the facet for a node here.
		/// </summary>
		protected MO sizeToNodeFacet;
		/// <summary>
		/// Set by U; G looks up the facet for a node here.
		/// </summary>
		protected MO nodeToNodeFacet;
		/// <summary>
		/// A fresh list is made by each U call. D appends every ckx it creates, while G does not.
		/// </summary>
		protected TD nodeFacets2LevelFacets;

        /// <summary>
        /// Backing value of F, starting at 20.
        /// </summary>
        internal double f = 20;

        protected ckH(Lej a) 
        {
            matrix = a;
            
        }

        public virtual wE nE(ww a, Ty c, Mi d) 
        {
            return null;
        }

        /// <summary>
        /// Maps the point that nodeFacets reports for a through the matrix with q. nodeFacets must
        /// be set, as it is during bs.
        /// </summary>
        protected virtual NE R(MU a) 
        {
            return q(matrix, nodeFacets.NH(a));
        }

        internal virtual ckj.Lew X(MU a, ckx b) 
        {
            return new ckj.Lew(matrix, nodeFacets, a, b);
        }

        /// <summary>
        /// Wraps the ckx from G, so it reads nodeToNodeFacet as set by U.
        /// </summary>
        internal virtual ckj.Lev u(Mi a, ckx b) 
        {
            return new ckj.Lev(G(a), b);
        }

        protected virtual ckx G(Mi a) 
        {
            return new ckx(matrix, (ww.Ltb) nodeToNodeFacet.k(a));
        }

        /// <summary>
        /// Unlike G, this registers the new ckx in nodeFacets2LevelFacets, which must already
        /// exist; U creates it before calling AI.
        /// </summary>
        protected virtual ckx D(Mi a) 
        {
            ckx b = new ckx(matrix, (ww.Ltb) sizeToNodeFacet.k(a));
            nodeFacets2LevelFacets.Add(b);
            return b;
        }

        public virtual void bs(Mi a, TE b) 
        {
            // The MU chain is walked through N, then y, until null. For each entry, sb's code for
            // its c is rotated with Ck and stored in b with T.
            nodeFacets = (Ty) a.H;
            try
            {
                for (MU c = a.N; c != null; c = c.y) 
                {
                    Mi d = c.c;
                    wy e = (wy)sb(d);
                    sbyte g = Ck(e);
                    ((Tz) b).T(d, g);
                }
            }
            finally
            {
                // Runs even when sb or Ck throws, for example the ArgumentException for an unknown
                // code.
                nodeFacets = null;
            }
        }

        protected virtual Hq i(Mi a)
        {
            MU b = a.T;
            Hq c;
            // Falls back to Hq.R((HN)0) when a has no T or Hq.P finds nothing for it. The fallback
            // still passes through V.
            if(b == null || (c = Hq.P(nodeFacets, b)) == null)
            {
                c = Hq.R((HN)0);
            }
            return V(c);
        }

        private Hq V(Hq a) 
        {
            ckH.LeU b;
            // The first set flag wins, checked in the order N, a, q, g, and maps to north, east,
            // south or west. When none is set, a is returned unchanged.
            if (a.N)
                b = ckH.LeU.cce;
            else if (a.a)
                b = ckH.LeU.G;
            else if (a.q)
                b = ckH.LeU.ccg;
            else if (a.g)
                b = ckH.LeU.X;
            else
                return a;
            // sC with the inverse yields the inverse's transpose. For these orthogonal matrices
            // that equals the matrix itself, so the matrix is applied to the vector. With I, north
            // (0,-1) becomes east (1,0), so an N flag comes back as HN 4. The results map as north
            // 1, east 4, south 2, west 8.
            ckH.LeU c = b.sC(matrix.l());
            if (c == ckH.LeU.cce) 
            {
                return Hq.R((HN) 1);
            } 
            else if (c == ckH.LeU.G) 
            {
                return Hq.R((HN) 4);
            } 
            else if (c == ckH.LeU.ccg) 
            {
                return Hq.R((HN) 2);
            } 
            else if (c == ckH.LeU.X) 
            {
                return Hq.R((HN) 8);
            }
            throw new System.Exception("Should not reach... " + a);
        }

        protected virtual sbyte Ck(wy a) 
        {
            ckH.LeU b;
            // Codes 0 to 3 are north, east, south and west, matching LeU.f(). -1 and -2 are
            // returned untouched, and any other value throws.
            switch ((sbyte)a) 
            {
                case 2:
                    b = ckH.LeU.ccg;
                    break;
                case 0:
                    b = ckH.LeU.cce;
                    break;
                case 1:
                    b = ckH.LeU.G;
                    break;
                case 3:
                    b = ckH.LeU.X;
                    break;
                case -1:
                    return -1;
                case -2:
                    return -2;
                default:
                    throw new System.ArgumentException("Not implemented for " + (sbyte) a);
            }
            // sC with matrix multiplies by its transpose, that is, its inverse. With I, code 0
            // (north) becomes west and returns 3, while CR sends the same code to 1.
            ckH.LeU c = b.sC(matrix);
            if (c == ckH.LeU.cce) 
            {
                return 0;
            } 
            else if (c == ckH.LeU.G) 
            {
                return 1;
            } 
            else if (c == ckH.LeU.ccg) 
            {
                return 2;
            } 
            else if (c == ckH.LeU.X) 
            {
                return 3;
            }
            throw new System.Exception("Should not reach... " + (sbyte) a);
        }

        protected virtual sbyte CR(wy a) 
        {
            ckH.LeU b;
            switch ((sbyte)a) 
            {
                case 2:
                    b = ckH.LeU.ccg;
                    break;
                case 0:
                    b = ckH.LeU.cce;
                    break;
                case 1:
                    b = ckH.LeU.G;
                    break;
                case 3:
                    b = ckH.LeU.X;
                    break;
                case -1:
                    return -1;
                case -2:
                    return -2;
                default:
                    throw new System.ArgumentException("Not implemented for " + (sbyte) a);
            }
            // Uses the inverse, so this applies the matrix itself and undoes Ck. With I, code 0
            // gives east and returns 1, and Ck maps 1 back to 0.
            ckH.LeU c = b.sC(matrix.l());
            if (c == ckH.LeU.cce) 
            {
                return 0;
            } 
            else if (c == ckH.LeU.G) 
            {
                return 1;
            } 
            else if (c == ckH.LeU.ccg) 
            {
                return 2;
            } 
            else if (c == ckH.LeU.X) 
            {
                return 3;
            }
            throw new System.Exception("Should not reach... " + (sbyte) a);
        }

        public virtual ww.Ltb U(MO a, MO b, Ty c, Mi d, wy e) 
        {
            // The three lookups are stored in fields before AI runs, because D, G and R read them
            // from there rather than from parameters.
            sizeToNodeFacet = b;
            nodeToNodeFacet = a;
            nodeFacets = c;
            try 
            {
                nodeFacets2LevelFacets = new Tf();
                // The requested direction goes through CR, the reverse of Ck's mapping, before AI
                // sees it.
                ckx f = AI(d, (wy) CR(e));
                // CV is run on the ckx from AI before CS produces the returned value.
                f.CV();
                return f.CS();
            } 
            finally 
            {
                b = null;
                a = null;
                c = null;
            }
        }

        protected abstract ckx AI(Mi a, wy b);

        protected abstract wy sb(Mi a);

        public virtual ckH.Lej t
        {
            get
            {
            	return matrix;
            }
        }

        public virtual IComparer Ax() 
        {
            cSH.Lce a;
            // A zero top-left entry means the matrix swaps the axes (I, q, cca and y). That case
            // gets Lce(true) and checks the sign of column 1 instead of column 0.
            if (matrix.H(0, 0) == 0) 
            {
                a = new cSH.Lce(true);
                if (matrix.D(1).R() < 0) a.a(-1);
                return a;
            } 
            a = new cSH.Lce(false);
            if (matrix.D(0).R() < 0) a.a(-1);
            return a;
        }

        /// <summary>
        /// Convers the given <code>NE</code> object into a <code>NE</code> one
        /// based on the given <code>Matrix</code>
        /// </summary>
        public static NE q(ckH.Lej a, NE b) 
        {
            if (b == null) 
            {
                return null;
            }
            ckH.LeU c = ckH.LeU.w(b.m, b.N);
            ckH.LeU d = c.sC(a.l());
            return new NE(d.P(0), d.P(1));
        }

        public virtual double F
        {
        	get 
        	{
        		return f;
        	}
        	set
        	{
        		f = value;
        	}
        }

        /// <summary>
        /// Returns the same comparer as Ax unless overridden.
        /// </summary>
        public virtual IComparer AZ() {
            return Ax();
        }

        /// <summary>
        /// Simple matrix that rotates the coordinate system
        /// </summary>
        public class Lej 
        {
            /// <summary>
            /// Matrix representing no rotation
            /// </summary>
            public static readonly ckH.Lej V = new ckH.Lej(1, 0, 0, 1);

            /// <summary>
            /// Matrix representing a rotation by 90 degrees
            /// </summary>
            public static readonly ckH.Lej I = new ckH.Lej(0, -1, 1, 0);

            /// <summary>
            /// Matrix representing a rotation by 180 degrees
            /// </summary>
            public static readonly ckH.Lej T = new ckH.Lej(-1, 0, 0, -1);

            /// <summary>
            /// Matrix representing a rotation by 270 degrees
            /// </summary>
            public static readonly ckH.Lej q = new ckH.Lej(0, 1, -1, 0);

            /// <summary>
            /// Matrix representing a horizontal flip
            /// </summary>
            public static readonly ckH.Lej M = new ckH.Lej(1, 0, 0, -1);

            /// <summary>
            /// Matrix representing a vertical flip
            /// </summary>
            public static readonly ckH.Lej J = new ckH.Lej(-1, 0, 0, 1);

            /// <summary>
            /// Matrix representing a flip from NE to SW
            /// </summary>
            public static readonly ckH.Lej cca = new ckH.Lej(0, -1, -1, 0);

            /// <summary>
            /// Matrix representing a flip from NW to SE
            /// </summary>
            public static readonly ckH.Lej y = new ckH.Lej(0, 1, 1, 0);

            /// <summary>
            /// Collection of all the supported matrices
            /// </summary>
            public static readonly TD O;

            /// <summary>
            /// The actual matrix
            /// </summary>
            private readonly double[][] A;

            internal ckH.Lej K;
            /// <summary>
            /// The two columns as vectors; LeU.sC(Lej) and H(Lej) read them through D.
            /// </summary>
            private ckH.LeU[] ccd;
            /// <summary>
            /// The two rows as vectors; H(Lej) and the equality test f read them.
            /// </summary>
            private ckH.LeU[] R;

            /// <summary>
            /// Static field initializers run before this body, so all eight instances exist when
            /// they are collected into O and linked to their inverses.
            /// </summary>
            static Lej()
            {
                TD a = new Tf(10);
                a.Add(V);
                a.Add(I);
                a.Add(T);
                a.Add(q);
                a.Add(M);
                a.Add(J);
                a.Add(cca);
                a.Add(y);
                O = Pj.i(a);
                V.K = V;
                I.K = q;
                q.K = I;
                T.K = T;
                M.K = M;
                J.K = J;
                cca.K = cca;
                y.K = y;
            }

            /// <summary>
            /// a and b form the top row, c and d the bottom row. For example, I = (0,-1,1,0) has
            /// rows (0,-1) and (1,0) and columns (0,1) and (-1,0).
            /// </summary>
            internal Lej(double a, double b, double c, double d) 
            {
                A = new double[][] { 
                    new double[] {a, b},
                    new double[] {c, d}
                };
                ccd = new ckH.LeU[] {
                    ckH.LeU.O(new double[] {A[0][0], A[1][0]}),
                    ckH.LeU.O(new double[] {A[0][1], A[1][1]})
                };
                R = new ckH.LeU[] {
                    ckH.LeU.O(A[0]),
                    ckH.LeU.O(A[1])
                };
            }

            internal virtual double H(int a, int b) 
            {
                return A[a][b];
            }

            internal virtual ckH.LeU i(int a) 
            {
                return R[a];
            }

            internal virtual ckH.LeU D(int a) 
            {
                return ccd[a];
            }

            public virtual ckH.Lej H(ckH.Lej a) 
            {
                double b = i(0).sC(a.D(0));
                double c = i(0).sC(a.D(1));
                double d = i(1).sC(a.D(0));
                double e = i(1).sC(a.D(1));
                return B(b, c, d, e);
            }

            /// <summary>
            /// Helper method for finding a matrix from a set of entries
            /// </summary>
            private static ckH.Lej B(double a, double b, double c, double d) 
            {
                for (int e = 0; e < O.X; e++) 
                {
                    ckH.Lej g = (ckH.Lej) O.s(e);
                    // Products of the eight have entries built from -1, 0 and 1, so exact double
                    // comparison matches them.
                    if (g.H(0, 0) == a && g.H(0, 1) == b && g.H(1, 0) == c && g.H(1, 1) == d) 
                    {
                        return g;
                    }
                }
                // Reached only for entries outside the eight, such as a product with a Lej built
                // from other values.
                throw new ArgumentException("No matrix found for the values " + a + " " + b + " " + c + " " + d);
            }

            public override string ToString() 
            {
                StringBuilder a = new StringBuilder("Matrix:\n");
                for (int b = 0; b < A.Length; b++) 
                {
                    double[] c = A[b];
                    a.Append(b).Append(": ");
                    for (int d = 0; d < c.Length; d++) 
                    {
                        double e = c[d];
                        a.Append(e);
                        a.Append(' ');
                    }
                    a.Append('\n');
                }
                return a.ToString();
            }

            internal virtual ckH.Lej l() 
            {
                return K;
            }

            /// <summary>
            /// Test for equality
            /// </summary>
            public virtual bool f(ckH.Lej a) 
            {
                // The cast to object selects the bool equality overload of sC. Without it, sC(LeU)
                // would be chosen, and it returns a dot product.
                return R[0].sC((object) a.R[0]) && R[1].sC((object) a.R[1]);
            }
        }

        /// <summary>
        /// A vector. Immutable.
        /// </summary>
        internal sealed class LeU 
        {
            /// <summary>
            /// Used for north and related directions
            /// </summary>
            internal static readonly ckH.LeU cce = new ckH.LeU(0, -1);

            /// <summary>
            /// Used for east and related directions
            /// </summary>
            internal static readonly ckH.LeU G = new ckH.LeU(1, 0);

            /// <summary>
            /// Used for south and related directions
            /// </summary>
            internal static readonly ckH.LeU ccg = new ckH.LeU(0, 1);

            /// <summary>
            /// Used for west and related directions
            /// </summary>
            internal static readonly ckH.LeU X = new ckH.LeU(-1, 0);

            /// <summary>
            /// The zero-vector
            /// </summary>
            internal static readonly ckH.LeU u = new ckH.LeU(0, 0);

            private readonly double[] t;

            /// <summary>
            /// Cached result of R(); NaN means not yet computed. A vector whose components sum to
            /// NaN therefore recomputes on every call.
            /// </summary>
            private double H = double.NaN;

            private LeU(double[] a) 
            {
                t = a;
            }

            /// <summary>
            /// Both constructors are private, so vectors come only from w, O and the statics. This
            /// keeps the five shared two-component vectors unique, which the reference checks below
            /// depend on.
            /// </summary>
            private LeU(double a, double b) : this(new double[]{
					a,
					b
        	}) {}

            /// <summary>
            /// Dot product over this vector's length. If a is shorter, a.P throws.
            /// </summary>
            internal double sC(ckH.LeU a) 
            {
                double b = 0;
                for (int c = 0; c < t.Length; c++) 
                {
                    double d = t[c];
                    double e = a.P(c);
                    b += d * e;
                }
                return b;
            }

            internal double P(int a) 
            {
                return t[a];
            }

            /// <summary>
            /// Row vector times matrix: each component is a dot product with a column of a, which
            /// equals a's transpose applied to this vector. With I, north (0,-1) gives (-1,0),
            /// which is west.
            /// </summary>
            internal ckH.LeU sC(ckH.Lej a) 
            {
                double b = sC(a.D(0));
                double c = sC(a.D(1));
                return w(b, c);
            }

            public bool sC(object a) 
            {
                if ((object) this == a) 
                {
                    return true;
                } 
                else if (a == null) 
                {
                    return false;
                } 
                else if (GetType() == a.GetType()) 
                {
                    ckH.LeU b = (ckH.LeU) a;
                    // Same type and a different instance: the component comparison is left to
                    // Px.z.
                    return Px.z(t, b.t);
                }
                return false;
            }

            public override string ToString() 
            {
                StringBuilder a = new StringBuilder("Vector:\n");
                for (int b = 0; b < t.Length; b++) 
                {
                    double c = t[b];
                    a.Append(c).Append(' ');
                }
                // Reference checks are enough, because w returns the shared instance for these
                // values.
                if (this == cce) 
                {
                    a.Append("\n NORTH");
                } 
                else if (this == ccg) 
                {
                    a.Append("\n SOUTH");
                } 
                else if (this == G) 
                {
                    a.Append("\n EAST");
                } 
                else if (this == X) 
                {
                    a.Append("\n WEST");
                }
                return a.ToString();
            }

            /// <summary>
            /// Method that multiplies a vector with a scalar value
            /// </summary>
            internal ckH.LeU sC(double a) 
            {
                // Built through O, so scaling a direction returns a shared instance. East times -1
                // gives (-1,-0), and since -0.0 == 0.0 that is X.
                double[] b = new double[t.Length];
                for (int c = 0; c < t.Length; c++) 
                {
                    double d = t[c];
                    b[c] = d * a;
                }
                return O(b);
            }

            /// <summary>
            /// Returns the sum of the components of this vector
            /// </summary>
            internal double R() 
            {
                // Computed once and cached. For example, column 1 of I, (-1,0), sums to -1, which
                // Ax reads as negative.
                if (double.IsNaN(H)) 
                {
                    H = 0;
                    for (int a = 0; a < t.Length; a++) 
                    {
                        H += t[a];
                    }
                }
                return H;
            }

            /// <summary>
            /// Converts a vector into it's <code>int</code> equivalent
            /// 
            /// Only working for those values found in the static fields of this
            /// object
            /// </summary>
            internal int f() 
            {
                // Uses the same codes that Ck and CR switch on.
                if (this == cce) 
                {
                    return 0;
                } 
                else if (this == ccg) 
                {
                    return 2;
                } 
                else if (this == G) 
                {
                    return 1;
                } 
                else if (this == X) 
                {
                    return 3;
                }
                throw new System.ArgumentException("not a direction " + this);
            }

            /// <summary>
            /// Converts a direction back into a vector
            /// 
            /// Only working for the values created by <code>f()</code>
            /// </summary>
            internal static ckH.LeU i(int a) 
            {
                switch (a) 
                {
                    case 0:
                        return ckH.LeU.cce;
                    case 2:
                        return ckH.LeU.ccg;
                    case 1:
                        return ckH.LeU.G;
                    case 3:
                        return ckH.LeU.X;
                }
                throw new System.ArgumentException("Invalid direction " + a);
            }

            internal static ckH.LeU O(double[] a) 
            {
                // Two-component arrays go through w so they are interned. Any other length gets a
                // new vector that keeps the given array.
                if (a.Length == 2) 
                {
                    return ckH.LeU.w(a[0], a[1]);
                }
                return new ckH.LeU(a);
            }

            internal static ckH.LeU w(double a, double b) 
            {
                // Checked in the order zero, north, east, south, west. Any other pair, such as
                // (2,3), gets a new instance.
                if (ckH.LeU.u.t[0] == a && ckH.LeU.u.t[1] == b) 
                {
                    return ckH.LeU.u;
                } 
                else if (ckH.LeU.cce.t[0] == a && ckH.LeU.cce.t[1] == b) 
                {
                    return ckH.LeU.cce;
                } 
                else if (ckH.LeU.G.t[0] == a && ckH.LeU.G.t[1] == b) 
                {
                    return ckH.LeU.G;
                } 
                else if (ckH.LeU.ccg.t[0] == a && ckH.LeU.ccg.t[1] == b) 
                {
                    return ckH.LeU.ccg;
                } 
                else if (ckH.LeU.X.t[0] == a && ckH.LeU.X.t[1] == b) 
                {
                    return ckH.LeU.X;
                }
                return new ckH.LeU(a, b);
            }

            internal static ckH.LeU f(NE a) 
            {
                // Turns a point into a vector, giving the shared instance when it matches one of
                // the five.
                return ckH.LeU.w(a.m, a.N);
            }
        }

        public abstract class Lcb
        {

            public static readonly Lcb y = new LeN();

            public static readonly Lcb D = new LeD();

            public static readonly Lcb I = new Leg();

            public static readonly Lcb L = new LeY();

            public static readonly Lcb q = new LeZ();

            public static readonly Lcb S = new Lct();

            public static readonly Lcb F = new LcL();

            /// <summary>
            /// Six of the seven strategies, leaving out D.
            /// </summary>
            public static readonly Lcb[] X = new Lcb[]{
                y,
                F,
                I,
                q,
                S,
                L
            };

            protected abstract void no(ckx a, TD b, MM c, double d);

            /// <summary>
            /// Measures the bounds of b first, then lets the strategy move a using those bounds and
            /// the spacing c.
            /// </summary>
            internal void O(ckx a, TD b, double c) 
            {
                no(a, b, u(b), c);
            }

            protected static MM u(TD a)
            {
                // Both minimums start at MaxValue, which u reads as nothing seen yet.
                MM.Ai b = new MM.Ai(double.MaxValue, double.MaxValue, 0, 0);
                Tk iterator = ((TS)a).n();
                while (iterator.HasNext)
                {
                    ckx c = (ckx) iterator.A();
                    // bt and R track the smallest CR() and CG(). Y and k track the extents from
                    // there to the largest Ck() and i().
                    double n = c.CR();
                    if (n < b.bt) 
                    {
                        // When a new minimum arrives, the extent grows by the shift, so the far
                        // edge stays where it was. The first item starts the extent at 0. For
                        // example, CR 5 and Ck 15 give bt 5 and Y 10; then CR 2 and Ck 8 give Y =
                        // 10+5-2 = 13 and bt 2, with the far edge still at 15.
                        b.Y = b.bt == double.MaxValue ? 0 : b.Y + b.bt - n;
                        b.bt = n;
                    }
                    double m = c.CG();
                    if (m < b.R) 
                    {
                        b.k = b.R == double.MaxValue ? 0 : b.k + b.R - m;
                        b.R = m;
                    }
                    double O = c.Ck();
                    if (O > b.bt + b.Y) 
                    {
                        b.Y = O - b.bt;
                    }
                    double M = c.i();
                    if (M > b.R + b.k) 
                    {
                        b.k = M - b.R;
                    }
                }
                // An empty a leaves the MaxValue minimums and zero extents.
                return b;
            }

            private sealed class LeN : Lcb
            {

                public LeN() 
                {
                }

                protected override void no(ckx a, TD b, MM c, double d) 
                {
                    // Moves a by the gap between the bounds' a and a.R().a. The order of b and the
                    // spacing d are not used.
                    a.DP(c.a - a.R().a);
                }
            }

            private sealed class LeD : Lcb
            {

                public LeD() 
                {
                }

                protected override void no(ckx a, TD b, MM c, double d) 
                {
                    Mi e = a.CS().Sw();
                    jr g = (jr) e.H;
                    double h;
                    // The target is the median of the G() values by position in b. With 4 items it
                    // averages indices 2 and 1; with 5 it takes index 2.
                    if ((b.X % 2) == 0) 
                    {
                        ckx j = (ckx) b.s(b.X / 2);
                        ckx l = (ckx) b.s((b.X / 2) - 1);
                        h = (j.G() + l.G()) / 2;
                    } 
                    else
                    {
                        ckx m = (ckx) b.s(b.X / 2);
                        h = m.G();
                    }
                    // ckS is built from the inverse matrix and the position jr reports for the
                    // root of a.CS(). The shift places its e() on the median.
                    ckS n = new ckS(a.Rk().l(), g.nI(e));
                    a.DP(-n.e() + h);
                }
            }

            private sealed class Leg : Lcb
            {

                public Leg() 
                {
                }

                protected override void no(ckx a, TD b, MM c, double d) 
                {
                    // The argument is the target, c.M minus a.R().V minus d, less a.CR().
                    a.DP(-a.CR() + c.M - a.R().V - d);
                }
            }

            private sealed class LeY : Lcb
            {

                public LeY() 
                {
                }

                protected override void no(ckx a, TD b, MM c, double d) 
                {
                    // The target is c.J plus the spacing d, less a.CR().
                    a.DP(-a.CR() + (c.J + d));
                }
            }

            private sealed class LeZ : Lcb
            {

                public LeZ() 
                {
                }

                protected override void no(ckx a, TD b, MM c, double d) 
                {
                    // The target is c.M itself, less a.CR(); d and b are not used.
                    a.DP(-a.CR() + c.M);
                }
            }

            private sealed class Lct : Lcb
            {

                public Lct() 
                {
                }

                protected override void no(ckx a, TD b, MM c, double d) 
                {
                    // Like LeY without spacing, but a.R().V is taken off c.J.
                    a.DP(-a.CR() + c.J - a.R().V);
                }
            }

            private sealed class LcL : Lcb
            {

                public LcL() 
                {
                }

                protected override void no(ckx a, TD b, MM c, double d) 
                {
                    // Centres a on the span of the children of a.CS().Sw(). j is the smallest
                    // o.i() and l the largest o.i()+o.k(), each read through K, the inverse
                    // matrix.
                    ckH.Lej e = a.Rk();
                    Mi g = a.CS().Sw();
                    jr h = (jr) g.H;
                    double j = double.MaxValue;
                    double l = double.MinValue;
                    for (MU m = g.N; m != null; m = m.y) 
                    {
                        Mi n = m.c;
                        ckS o = new ckS(e.K, h.nI(n));
                        double p = o.i();
                        double r = o.k();
                        if (p < j) 
                        {
                            j = p;
                        }
                        if (p + r > l) 
                        {
                            l = p + r;
                        }
                    }
                    double s = a.RC();
                    // The midpoint of the span minus half of RC(). For example, children at 10
                    // with size 20 and at 40 with size 10 give j 10 and l 50, so a width of 8
                    // gives v = 30 - 4 = 26.
                    double v = ((j + l) / 2) - (s / 2);
                    a.DP(-a.CR() + v);
                }
            }

            protected Lcb() 
            {
            }
        }
    }
}
