/*
 * Converts sides, points and child order between a placer's oriented space and layout space, and
 * provides strategies that place a parent frame against the area its children's frames cover. EBP
 * keeps its orientation Q for its whole lifetime. The entry point HJ(UF, UF, IXJ, RT, RYP) stores
 * the graph and two maps in fields, converts the incoming side with EJ and hands off to the
 * abstract HJ(RT, RYP), whose subclasses build frames through QJ and AJ. ZJ separately records,
 * for each child, OJ's side after rotating it with GJ. KBP holds the eight signed 2x2 permutation
 * matrices with their inverses, and GBP is the vector type they rotate.
 */
using System;
using System.Text;

namespace A
{
    /// <summary>
    /// Base class for node placers that work in a coordinate system which may be
    /// rotated or mirrored. The orientation is described by a <see cref="KBP"/>
    /// matrix that is used to translate sides and points between the placer's
    /// own space and the layout space.
    /// </summary>
    public abstract class EBP : CBP
    {
        /// <summary>
        /// Graph read by SJ, KJ, BJ and subclasses; ZJ sets it for its loop and clears it in
        /// finally, while HJ(UF, ...) sets it and leaves it set after returning.
        /// </summary>
        protected IXJ V;
        /// <summary>
        /// Orientation handed to every frame built by QJ, AJ and BJ; GJ rotates sides by it, while
        /// EJ, KJ and SJ rotate by its inverse from D().
        /// </summary>
        protected readonly EBP.KBP Q;
        /// <summary>
        /// Map read by AJ; HJ(UF, ...) fills it from its second argument.
        /// </summary>
        protected UF K;
        /// <summary>
        /// Map read by QJ; HJ(UF, ...) fills it from its first argument, so the two maps are stored
        /// in the reverse order of that parameter list.
        /// </summary>
        protected UF G;
        /// <summary>
        /// Frames registered by AJ; HJ(UF, ...) replaces it with a new PTJ on each call, so
        /// registrations do not carry over between placements.
        /// </summary>
        protected OF M;

        /// <summary>
        /// Creates and places the frame of the specified node.
        /// </summary>
        protected abstract DQP HJ(RT node, RYP side);

        /// <summary>
        /// Returns the side at which the specified child node is connected.
        /// </summary>
        protected abstract RYP OJ(RT node);

        /// <summary>
        /// Default of 20 for the value exposed through TJ.
        /// </summary>
        internal double chl = 20d;

        protected EBP(EBP.KBP orientation)
        {
            Q = orientation;
        }

        public virtual DBP LJ(HQP layout, IXJ graph, RT node)
        {
            return null;
        }

        /// <summary>
        /// Reads the edge's point from V, so V must be set (inside ZJ or after HJ(UF, ...)); VP
        /// then rotates it by the inverse of Q and passes null through.
        /// </summary>
        protected virtual FQ SJ(WM edge)
        {
            return VP(Q, V.MO(edge));
        }

        internal virtual ZOP.COP BJ(WM edge, DQP frame)
        {
            // Passes the current V, so the result depends on the graph that the last HJ(UF, ...)
            // or a running ZJ stored.
            return new ZOP.COP(Q, V, edge, frame);
        }

        internal virtual ZOP.XOP YJ(RT node, DQP frame)
        {
            // The frame comes from QJ, which reads G, so HJ(UF, ...) must have stored the maps
            // first.
            return new ZOP.XOP(QJ(node), frame);
        }

        /// <summary>
        /// Creates a frame for the specified node from the already computed data.
        /// </summary>
        protected virtual DQP QJ(RT node)
        {
            // Unlike AJ, the frame built here is not added to M.
            return new DQP(Q, (HQP.OQP)G.Q(node));
        }

        /// <summary>
        /// Creates a frame for the specified node and registers it.
        /// </summary>
        protected virtual DQP AJ(RT node)
        {
            // Reads from K rather than G, and the new frame is added to M so it belongs to the
            // current placement's registered frames.
            DQP rv = new DQP(Q, (HQP.OQP)K.Q(node));
            M.K(rv);
            return rv;
        }

        /// <summary>
        /// Writes one entry per child into sides, in the order of the node's outgoing edge list,
        /// each holding OJ's side after GJ has rotated it by Q.
        /// </summary>
        public virtual void ZJ(RT node, BF sides)
        {
            // V is set from node.F so OJ overrides can use the graph during the loop.
            V = (IXJ)node.F;
            try
            {
                for (WM npit = node.BJ; npit != null; npit = npit.VJ)
                {
                    RT child = npit.D;
                    // The side is narrowed to sbyte so GJ's switch can accept codes 0 to 3, -1 and
                    // -2; any other code makes GJ throw ArgumentException.
                    sbyte pc = (sbyte)OJ(child);
                    sbyte rc = GJ((RYP)pc);
                    sides.D(child, rc);
                }
            }
            finally
            {
                // Clearing V in finally keeps the graph from outliving the call, even when OJ or
                // sides.D throws.
                V = null;
            }
        }

        /// <summary>
        /// Falls back to DBJ.HJ((CUJ)0) when the node has no YJ edge or DBJ.OJ returns null, then
        /// passes the result through ToWorldSide, which returns unchanged any side with none of F,
        /// R, T and D set.
        /// </summary>
        protected virtual DBJ KJ(RT node)
        {
            WM edge = node.YJ;
            return ToWorldSide(
              edge == null
              ? DBJ.HJ((CUJ)0)
              : (DBJ.OJ(V, edge) ?? DBJ.HJ((CUJ)0)
            ));
        }

        /// <summary>
        /// Converts a side given in the placer's own space to the side in layout space.
        /// </summary>
        private DBJ ToWorldSide(DBJ side)
        {
            // The flags are tested in the order F, R, T, D, so when several are set the first one
            // found decides the direction.
            EBP.GBP direction;
            if (side.F)
            {
                direction = EBP.GBP.chn;
            }
            else if (side.R)
            {
                direction = EBP.GBP.cho;
            }
            else if (side.T)
            {
                direction = EBP.GBP.V;
            }
            else if (side.D)
            {
                direction = EBP.GBP.P;
            }
            else
            {
                return side;
            }

            // D() is the inverse orientation, so this is the opposite rotation to GJ; the four
            // results map to CUJ values 1, 4, 2 and 8. Example with Q = J: the inverse is P, and
            // the F vector (0, -1) becomes (1, 0), giving 4.
            EBP.GBP rotated = direction.I(Q.D());
            if (rotated.Equals(EBP.GBP.chn))
            {
                return DBJ.HJ((CUJ)1);
            }
            else if (rotated.Equals(EBP.GBP.cho))
            {
                return DBJ.HJ((CUJ)4);
            }
            else if (rotated.Equals(EBP.GBP.V))
            {
                return DBJ.HJ((CUJ)2);
            }
            else if (rotated.Equals(EBP.GBP.P))
            {
                return DBJ.HJ((CUJ)8);
            }
            else
            {
                // Not reachable for the four unit directions, since each KBP is a signed
                // permutation matrix and maps them onto one another.
                throw new Exception("Should not reach... " + side);
            }
        }

        /// <summary>
        /// Maps codes 0 to 3 onto the vectors chn, cho, V and P, rotates by Q and maps the result
        /// back to a code. Example with Q = J: code 0 gives (0, -1), whose dot products with J's
        /// columns (0, 1) and (-1, 0) are -1 and 0, so the result is P and the method returns 3.
        /// </summary>
        protected virtual sbyte GJ(RYP side)
        {
            EBP.GBP direction;
            switch ((sbyte)side)
            {
                case 0:
                    direction = EBP.GBP.chn;
                    break;
                case 1:
                    direction = EBP.GBP.cho;
                    break;
                case 2:
                    direction = EBP.GBP.V;
                    break;
                case 3:
                    direction = EBP.GBP.P;
                    break;
                case -1:
                    return -1;
                case -2:
                    return -2;
                default:
                    throw new System.ArgumentException("Not implemented for " + (sbyte)side);
            }

            // Row vector times matrix: each new component is the dot product with one column of Q.
            EBP.GBP rotated = direction.I(Q);
            if (rotated.Equals(EBP.GBP.chn))
            {
                return 0;
            }
            else if (rotated.Equals(EBP.GBP.cho))
            {
                return 1;
            }
            else if (rotated.Equals(EBP.GBP.V))
            {
                return 2;
            }
            else if (rotated.Equals(EBP.GBP.P))
            {
                return 3;
            }
            else
            {
                throw new System.Exception("Should not reach... " + (sbyte)side);
            }
        }

        /// <summary>
        /// Same mapping as GJ but rotating by Q.D(), the inverse of Q, so EJ undoes GJ: with Q = J,
        /// code 3 turns back into 0.
        /// </summary>
        protected virtual sbyte EJ(RYP side)
        {
            EBP.GBP direction;
            switch ((sbyte)side)
            {
                case 0:
                    direction = EBP.GBP.chn;
                    break;
                case 1:
                    direction = EBP.GBP.cho;
                    break;
                case 2:
                    direction = EBP.GBP.V;
                    break;
                case 3:
                    direction = EBP.GBP.P;
                    break;
                case -1:
                    return -1;
                case -2:
                    return -2;
                default:
                    throw new System.ArgumentException("Not implemented for " + (sbyte)side);
            }

            EBP.GBP rotated = direction.I(Q.D());
            if (rotated.Equals(EBP.GBP.chn))
            {
                return 0;
            }
            else if (rotated.Equals(EBP.GBP.cho))
            {
                return 1;
            }
            else if (rotated.Equals(EBP.GBP.V))
            {
                return 2;
            }
            else if (rotated.Equals(EBP.GBP.P))
            {
                return 3;
            }
            else
            {
                throw new System.Exception("Should not reach... " + (sbyte)side);
            }
        }

        /// <summary>
        /// The fields must be set before the abstract HJ runs, because QJ, AJ and SJ read them. The
        /// subclass sees the side only after EJ has converted it, and rv.ZJ() runs on the finished
        /// frame before its XJ() result is returned.
        /// </summary>
        public virtual HQP.OQP HJ(UF first, UF second, IXJ graph, RT node, RYP side)
        {
            K = second;
            G = first;
            V = graph;
            M = new PTJ();
            DQP rv = HJ(node, (RYP)EJ(side));
            rv.ZJ();
            return rv.XJ();
        }

        /// <summary>
        /// Gets the orientation of this placer.
        /// </summary>
        public virtual EBP.KBP MJ
        {
            get
            {
                return Q;
            }
        }

        /// <summary>
        /// Returns a comparator that orders the children along the axis that
        /// corresponds to the orientation of this placer.
        /// </summary>
        public virtual System.Collections.IComparer FJ()
        {
            // M(0,0) is exactly zero for J, P, L and Z, the four matrices that swap the axes. The
            // flag passed to IYP selects between the two cases, and a negative component sum in
            // the relevant column reverses the comparator through I(-1).
            if (Q.M(0, 0) == 0d)
            {
                JYP.IYP comparator = new JYP.IYP(true);
                // Example: J's column 1 is (-1, 0), with sum -1, so the order is reversed; P's is
                // (1, 0), so the order is kept.
                if (Q.T(1).I() < 0d)
                    comparator.I(-1);
                return comparator;
            }
            else
            {
                JYP.IYP comparator = new JYP.IYP(false);
                // Example: V's column 0 is (-1, 0), so the order is reversed; I's is (1, 0), so
                // the order is kept.
                if (Q.T(0).I() < 0d)
                    comparator.I(-1);
                return comparator;
            }
        }

        /// <summary>
        /// Returns null for a null point. Otherwise P and O are used as a vector and rotated by the
        /// inverse orientation; values that are not a shared direction get a new GBP, so any point
        /// can be transformed, not only unit ones.
        /// </summary>
        public static FQ VP(EBP.KBP orientation, FQ point)
        {
            if (point == null)
            {
                return null;
            }
            EBP.GBP dir = EBP.GBP.I(point.P, point.O);
            EBP.GBP gdir = dir.I(orientation.D());
            return new FQ(gdir.J(0), gdir.J(1));
        }

        public virtual double TJ
        {
            get
            {
                return chl;
            }

            set
            {
                chl = value;
            }
        }

        /// <summary>
        /// Delegates to FJ, so overriding FJ also changes this result.
        /// </summary>
        public virtual System.Collections.IComparer UJ()
        {
            return FJ();
        }

        /// <summary>
        /// Abstract base class for strategies that move a parent frame relative
        /// to the frames of its children.
        /// </summary>
        public abstract class ABP
        {
            /// <summary>
            /// Moves the specified frame.
            /// </summary>
            /// <param name="frame">the frame of the parent node</param>
            /// <param name="children">the frames of the children</param>
            /// <param name="area">the area covered by the children</param>
            /// <param name="distance">the distance between parent and children</param>
            protected abstract void U(DQP frame, OF children, OA area, double distance);

            protected ABP() { }

            public static readonly EBP.ABP I = new AreaStartStrategy();

            public static readonly EBP.ABP J = new MedianChildStrategy();

            public static readonly EBP.ABP V = new BeforeAreaStrategy();

            public static readonly EBP.ABP P = new AfterAreaStrategy();

            public static readonly EBP.ABP O = new AreaMaxStrategy();

            public static readonly EBP.ABP H = new AreaMinStrategy();

            public static readonly EBP.ABP L = new CenterStrategy();

            /// <summary>
            /// Holds six of the seven strategies; J, the median-child strategy, is not included.
            /// </summary>
            public static readonly EBP.ABP[] Z = new EBP.ABP[]{ I, L, V, O, H, P };

            /// <summary>
            /// The covering area is computed once and passed to U along with the same list, so a
            /// strategy may use either one.
            /// </summary>
            internal void S(DQP frame, OF children, double distance)
            {
                U(frame, children, Q(children), distance);
            }

            /// <summary>
            /// Wraps the array through XHP.I so both overloads follow the same path.
            /// </summary>
            internal void S(DQP frame, DQP[] children, double distance)
            {
                S(frame, XHP.I((System.Array)children), distance);
            }

            /// <summary>
            /// Computes the area covered by all specified frames.
            /// </summary>
            protected static OA Q(OF children)
            {
                // The origin starts at double.MaxValue as an unset marker with zero extent, so an
                // empty list returns that marker unchanged.
                OA.PA oa = new OA.PA(double.MaxValue, double.MaxValue, 0d, 0d);
                LG iterator = children.MJ();
                while (iterator.U)
                {
                    DQP np = (DQP)iterator.S();
                    double minX = np.F();
                    if (minX < oa.I)
                    {
                        // When the origin moves lower, the extent grows by the shift so the
                        // earlier far edge is kept; the marker check skips this on the first
                        // frame. Example: frames spanning 0..10 and then -5..3 give origin 0 with
                        // extent 10, then origin -5 with extent 15, which covers -5..10.
                        if (oa.I < double.MaxValue)
                        {
                            oa.V += oa.I - minX;
                        }
                        oa.I = minX;
                    }

                    double minY = np.T();
                    if (minY < oa.J)
                    {
                        if (oa.J < double.MaxValue)
                        {
                            oa.P += oa.J - minY;
                        }
                        oa.J = minY;
                    }

                    double maxX = np.M();
                    // F and T act as lower bounds and M and Q as upper bounds; the extent grows
                    // only when a frame reaches past the current far edge.
                    if (maxX > oa.I + oa.V)
                    {
                        oa.V = maxX - oa.I;
                    }

                    double maxY = np.Q();
                    if (maxY > oa.J + oa.P)
                    {
                        oa.P = maxY - oa.J;
                    }
                }

                return oa;
            }

            private sealed class AreaStartStrategy : EBP.ABP
            {
                public AreaStartStrategy() { }
                /// <summary>
                /// Uses the LJ of frame.Z() as the reference point, where the other area strategies
                /// use frame.F().
                /// </summary>
                protected override void U(DQP frame, OF children, OA area, double distance)
                {
                    frame.LJ(-frame.Z().LJ + area.LJ);
                }
            }

            private sealed class MedianChildStrategy : EBP.ABP
            {
                public MedianChildStrategy() { }
                protected override void U(DQP frame, OF children, OA area, double distance)
                {
                    // The frame's node and its owner, cast to WCJ, are needed to measure the
                    // parent itself.
                    RT na = frame.XJ().J();
                    WCJ gr = (WCJ)na.F;
                    double xOffest;
                    // Takes the median by list position: with 4 children the values at indices 2
                    // and 1 are averaged, and with 3 the value at index 1 is used. The list is not
                    // sorted here, so the caller's order decides the result.
                    if (children.Count % 2 == 0)
                    {
                        DQP npmFirst = (DQP)children.OV(children.Count / 2);
                        DQP npmSecond = (DQP)children.OV(children.Count / 2 - 1);
                        xOffest = (npmFirst.U() + npmSecond.U()) / 2;
                    }
                    else
                    {
                        DQP npm = (DQP)children.OV(children.Count / 2);
                        xOffest = npm.U();
                    }

                    // The parent is measured in the inverse of the frame's orientation, and the
                    // value passed lines its O() up with the median.
                    EOP dim = new EOP(frame.VV().D(), gr.BP(na));
                    frame.LJ(-dim.O() + xOffest);
                }
            }

            private sealed class BeforeAreaStrategy : EBP.ABP
            {
                public BeforeAreaStrategy() { }
                protected override void U(DQP frame, OF children, OA area, double distance)
                {
                    // Passes area.VJ minus Z().W and distance, relative to F().
                    frame.LJ(-frame.F() + area.VJ - frame.Z().W - distance);
                }
            }

            private sealed class AfterAreaStrategy : EBP.ABP
            {
                public AfterAreaStrategy() { }
                protected override void U(DQP frame, OF children, OA area, double distance)
                {
                    // Passes area.OJ plus distance, relative to F().
                    frame.LJ(-frame.F() + (area.OJ + distance));
                }
            }

            private sealed class AreaMaxStrategy : EBP.ABP
            {
                public AreaMaxStrategy() { }
                protected override void U(DQP frame, OF children, OA area, double distance)
                {
                    // Same as BeforeAreaStrategy without the Z().W and distance terms.
                    frame.LJ(-frame.F() + area.VJ);
                }
            }

            private sealed class AreaMinStrategy : EBP.ABP
            {
                public AreaMinStrategy() { }
                protected override void U(DQP frame, OF children, OA area, double distance)
                {
                    // Same as AfterAreaStrategy, but subtracts Z().W instead of adding the
                    // distance.
                    frame.LJ(-frame.F() + area.OJ - frame.Z().W);
                }
            }

            private sealed class CenterStrategy : EBP.ABP
            {
                public CenterStrategy() { }
                protected override void U(DQP frame, OF children, OA area, double distance)
                {
                    KBP dir = frame.VV();
                    RT na = frame.XJ().J();
                    WCJ gr = (WCJ)na.F;
                    // maxdim ends up as the smallest child start and mindim as the largest child
                    // end; both begin at opposite extremes so the first child sets both.
                    double maxdim = double.MaxValue;
                    double mindim = double.MinValue;
                    WM npit = na.BJ;
                    while (npit != null)
                    {
                        RT child = npit.D;
                        // Children come from the node's edge list, not from the children argument,
                        // and each is measured in dir.Q, the inverse of the frame's orientation.
                        EOP dim = new EOP(dir.Q, gr.BP(child));
                        double cmin = dim.S();
                        double csize = dim.U();
                        if(cmin < maxdim)
                        {
                            maxdim = cmin;
                        }

                        if(cmin + csize > mindim)
                        {
                            mindim = cmin + csize;
                        }

                        npit = npit.VJ;
                    }

                    double psize = frame.PV();
                    // Centres the parent on the children's span. Example: spans 0..30 and 50..80
                    // give 0 and 80 with midpoint 40, so psize 20 yields 30. With no children the
                    // two sentinels sum to zero, because double.MinValue is -double.MaxValue, and
                    // the result is -psize / 2.
                    double off = (maxdim + mindim) / 2 - psize / 2;
                    frame.LJ(-frame.F() + off);
                }
            }
        }

        /// <summary>
        /// Encapsulates a coordinate orientation as a 2x2 matrix. There are 8
        /// orientations: the 4 rotations by multiples of 90 degrees and their
        /// mirrored counterparts.
        /// </summary>
        public class KBP
        {
            /// <summary>
            /// The eight orientations; after the static constructor runs, each one holds its
            /// inverse in Q.
            /// </summary>
            public static readonly EBP.KBP I;
            public static readonly EBP.KBP J;
            public static readonly EBP.KBP V;
            public static readonly EBP.KBP P;
            public static readonly EBP.KBP O;
            public static readonly EBP.KBP H;
            public static readonly EBP.KBP L;
            public static readonly EBP.KBP Z;
            public static readonly OF U;
            private readonly double[][] matrix;
            internal EBP.KBP Q;
            private EBP.GBP[] columns;
            private EBP.GBP[] rows;

            static KBP()
            {
                I = new EBP.KBP(1d, 0d, 0d, 1d);
                J = new EBP.KBP(0d, -1d, 1d, 0d);
                V = new EBP.KBP(-1d, 0d, 0d, -1d);
                P = new EBP.KBP(0d, 1d, -1d, 0d);
                O = new EBP.KBP(1d, 0d, 0d, -1d);
                H = new EBP.KBP(-1d, 0d, 0d, 1d);
                L = new EBP.KBP(0d, -1d, -1d, 0d);
                Z = new EBP.KBP(0d, 1d, 1d, 0d);

                // U must be filled before any call to R, because Find searches it; the inverse
                // links are assigned only after all eight instances exist.
                OF lalist = new PTJ(10);
                lalist.K(I);
                lalist.K(J);
                lalist.K(V);
                lalist.K(P);
                lalist.K(O);
                lalist.K(H);
                lalist.K(L);
                lalist.K(Z);
                U = THP.I(lalist);
                // Each inverse is the transpose: J and P are inverse to each other, while I, V and
                // the mirrors O, H, L and Z each square to the identity. Check: J times P gives
                // [[0·0 + (-1)(-1), 0·1 + (-1)·0], [1·0 + 0·(-1), 1·1 + 0·0]], which is the
                // identity.
                I.Q = I;
                J.Q = P;
                P.Q = J;
                V.Q = V;
                O.Q = O;
                H.Q = H;
                L.Q = L;
                Z.Q = Z;
            }

            /// <summary>
            /// Precomputes the column and row vectors. Length-2 arrays go through GBP.I(x, y), so
            /// the rows copy the values instead of sharing the matrix arrays and may be shared
            /// instances such as cho.
            /// </summary>
            internal KBP(double m00, double m01, double m10, double m11)
            {
                double[][] values = new double[2][];
                values[0] = new double[2];
                values[1] = new double[2];
                matrix = values;
                matrix[0][0] = m00;
                matrix[0][1] = m01;
                matrix[1][0] = m10;
                matrix[1][1] = m11;
                columns = new EBP.GBP[2];
                columns[0] = EBP.GBP.I(new double[] { matrix[0][0],
                matrix[1][0] });
                columns[1] = EBP.GBP.I(new double[] { matrix[0][1],
                matrix[1][1] });
                rows = new EBP.GBP[2];
                rows[0] = EBP.GBP.I(matrix[0]);
                rows[1] = EBP.GBP.I(matrix[1]);
            }

            /// <summary>
            /// Linear search with exact equality, which works because every entry is 0 or ±1, so
            /// products come out exact; values not in U throw ArgumentException.
            /// </summary>
            private static EBP.KBP Find(double m00, double m01, double m10, double m11)
            {
                int index = 0;
                while (index < U.Count)
                {
                    KBP candidate = (KBP)U.OV(index);
                    if (candidate.M(0, 0) == m00 && candidate.M(0, 1) == m01 && candidate.M(1, 0) == m10 && candidate.M(1, 1) == m11)
                    {
                        return candidate;
                    }

                    index++;
                }

                throw new System.ArgumentException("No matrix found for the values " + m00 + " " + m01 + " " + m10 + " " + m11);
            }

            internal virtual double M(int row, int column)
            {
                return matrix[row][column];
            }

            internal virtual EBP.GBP F(int row)
            {
                return rows[row];
            }

            internal virtual EBP.GBP T(int column)
            {
                return columns[column];
            }

            /// <summary>
            /// Returns the orientation that results from multiplying this
            /// orientation with the specified one.
            /// </summary>
            public virtual EBP.KBP R(EBP.KBP other)
            {
                // Entry (i, j) is row i of this matrix dotted with column j of other, an ordinary
                // matrix product. A product of signed permutation matrices is again one, so Find
                // always finds it. Example: J.R(P) returns I.
                double m00 = F(0).I(other.T(0));
                double m01 = F(0).I(other.T(1));
                double m10 = F(1).I(other.T(0));
                double m11 = F(1).I(other.T(1));
                return Find(m00, m01, m10, m11);
            }

            public override string ToString()
            {
                StringBuilder voa = new StringBuilder("Matrix:\n");
                for (int row = 0; row < matrix.Length; row++)
                {
                    double[] values = matrix[row];
                    voa.Append(row).Append(": ");
                    for (int column = 0; column < values.Length; column++)
                    {
                        double value = values[column];
                        voa.Append(value);
                        voa.Append(' ');
                    }

                    voa.Append('\n');
                }

                return voa.ToString();
            }

            internal virtual EBP.KBP D()
            {
                return Q;
            }

            /// <summary>
            /// Compares both rows component-wise through GBP.I(object); the two rows fix the whole
            /// matrix.
            /// </summary>
            public virtual bool W(EBP.KBP other)
            {
                return rows[0].I((object)other.rows[0]) && rows[1].I((object)other.rows[1]);
            }
        }

        internal class GBP
        {
            private readonly double[] components;

            /// <summary>
            /// NaN means the component sum has not been computed yet; I() fills it on first use.
            /// </summary>
            private double sum = double.NaN;

            private GBP(double[] values)
            {
                components = values;
            }

            private GBP(double x, double y) : this(new double[]{ x, y }) { }

            /// <summary>
            /// Built with the private constructor rather than the I(x, y) factory, because that
            /// factory compares against these same fields.
            /// </summary>
            internal static readonly EBP.GBP chn = new EBP.GBP(0d, -1d);
            internal static readonly EBP.GBP cho = new EBP.GBP(1d, 0d);
            internal static readonly EBP.GBP V = new EBP.GBP(0d, 1d);
            internal static readonly EBP.GBP P = new EBP.GBP(-1d, 0d);
            internal static readonly EBP.GBP O = new EBP.GBP(0d, 0d);

            /// <summary>
            /// Dot product over this vector's length; if other is shorter, J throws
            /// IndexOutOfRangeException.
            /// </summary>
            internal virtual double I(EBP.GBP other)
            {
                double product = 0d;
                for (int index = 0; index < components.Length; index++)
                {
                    double own = components[index];
                    double foreign = other.J(index);
                    product += own * foreign;
                }

                return product;
            }

            internal virtual double J(int index)
            {
                return components[index];
            }

            /// <summary>
            /// Row vector times the orientation matrix. Example: chn (0, -1) with J, whose columns
            /// are (0, 1) and (-1, 0), becomes (-1, 0), which the factory returns as the shared P.
            /// </summary>
            internal virtual EBP.GBP I(EBP.KBP orientation)
            {
                double newx = I(orientation.T(0));
                double newy = I(orientation.T(1));
                return EBP.GBP.I(newx, newy);
            }

            /// <summary>
            /// Checks reference identity and exact type first, then compares the components with
            /// XHP.I.
            /// </summary>
            public virtual bool I(object obj)
            {
                if (this == obj)
                {
                    return true;
                }
                else if (obj == null || GetType() != obj.GetType())
                {
                    return false;
                }
                else
                {
                    EBP.GBP other = (EBP.GBP)obj;
                    return XHP.I(components, other.components);
                }
            }

            public override string ToString()
            {
                StringBuilder builder = new StringBuilder("Vector:\n");
                for (int index = 0; index < components.Length; index++)
                {
                    double value = components[index];
                    builder.Append(value).Append(' ');
                }

                if (this == chn)
                {
                    builder.Append("\n NORTH");
                }
                else if (this == cho)
                {
                    builder.Append("\n EAST");
                }
                else if (this == V)
                {
                    builder.Append("\n SOUTH");
                }
                else if (this == P)
                {
                    builder.Append("\n WEST");
                }

                return builder.ToString();
            }

            /// <summary>
            /// Goes through the factory, so a scaled direction can come back as a shared instance:
            /// chn times -1 gives (-0.0, 1), and because -0.0 == 0.0 the result is V.
            /// </summary>
            internal virtual EBP.GBP I(double factor)
            {
                double[] args = new double[components.Length];
                for (int index = 0; index < components.Length; index++)
                {
                    double value = components[index];
                    args[index] = value * factor;
                }

                return EBP.GBP.I(args);
            }

            /// <summary>
            /// Caches the sum; if a component is NaN the cache stays NaN and the sum is recomputed
            /// on every call.
            /// </summary>
            internal virtual double I()
            {
                if (double.IsNaN(sum))
                {
                    sum = 0d;
                    for (int index = 0; index < components.Length; index++)
                    {
                        sum += components[index];
                    }
                }

                return sum;
            }

            /// <summary>
            /// Compares by reference, which works because the factory returns the shared instances
            /// for these four values; any other vector throws ArgumentException.
            /// </summary>
            internal virtual int J()
            {
                if (this == chn)
                {
                    return 0;
                }
                else if (this == cho)
                {
                    return 1;
                }
                else if (this == V)
                {
                    return 2;
                }
                else if (this == P)
                {
                    return 3;
                }
                else
                {
                    throw new System.ArgumentException("not a direction " + this);
                }
            }

            internal static EBP.GBP I(int direction)
            {
                switch (direction) {
                    case 0: return chn;
                    case 1: return cho;
                    case 2: return V;
                    case 3: return P;
                    default: throw new System.ArgumentException("Invalid direction " + direction);
                }
            }

            /// <summary>
            /// Two-component arrays go through the shared-instance factory; arrays of other lengths
            /// are stored as given, without a copy.
            /// </summary>
            internal static EBP.GBP I(double[] values)
            {
                if (values.Length == 2)
                {
                    return EBP.GBP.I(values[0], values[1]);
                }
                else
                {
                    return new EBP.GBP(values);
                }
            }

            /// <summary>
            /// Checks O first, then the four directions, and returns the shared instance on an
            /// exact match so that reference comparisons elsewhere hold; any other pair gets a new
            /// vector.
            /// </summary>
            internal static EBP.GBP I(double x, double y)
            {
                if (O.components[0] == x && O.components[1] == y)
                {
                    return O;
                }
                else if (chn.components[0] == x && chn.components[1] == y)
                {
                    return chn;
                }
                else if (cho.components[0] == x && cho.components[1] == y)
                {
                    return cho;
                }
                else if (V.components[0] == x && V.components[1] == y)
                {
                    return V;
                }
                else if (P.components[0] == x && P.components[1] == y)
                {
                    return P;
                }
                else
                {
                    return new EBP.GBP(x, y);
                }
            }

            /// <summary>
            /// Uses P as the first component and O as the second, the same order VP uses.
            /// </summary>
            internal static EBP.GBP I(FQ point)
            {
                return EBP.GBP.I(point.P, point.O);
            }
        }
    }
}
