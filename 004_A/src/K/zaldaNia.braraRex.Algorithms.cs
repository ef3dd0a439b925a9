/*
 * Supplies vector terms for a 3D segment layout and a wrapper that drives a layouter over a graph.
 * Each cNi class's vv reads a segment's endpoint from h0() and compares it with other segments'
 * endpoints. It then adds each difference vector, times a width- or threshold-based factor, to the
 * cNA it was given, and returns that same object. cPc hands out the LKO and LKi terms and exposes
 * their interactivity settings, and LKP shares one neighbour map, m, among its helper classes. cPq
 * wraps cTP: BeginLayout and EndLayout bracket each run, attach and detach a change listener when
 * incremental is set, and the stepping and commit methods act only while a graph is held.
 */
namespace k
{
    internal static class cPb
    {
        /// <summary>
        /// Immutable holder pairing a layout context and a segment with a direction and a segment
        /// offset, each split into X, Y and Z; it only stores and returns what the constructor
        /// received.
        /// </summary>
        internal sealed class LsZ
        {
            private readonly cME context;
            private readonly cNl segment;
            private readonly double dirX;
            private readonly double dirY;
            private readonly double dirZ;
            private readonly double offsetX;
            private readonly double offsetY;
            private readonly double offsetZ;
            /// <summary>
            /// The cNk argument is kept in a cME field, so e() hands it back typed as cME.
            /// </summary>
            public LsZ(cNk parameter, cNl seg, double dirX, double dirY, double dirZ
                       , double segOffX, double segOffY, double segOffZ)
            {
                context = parameter;
                segment = seg;
                this.dirX = dirX;
                this.dirY = dirY;
                this.dirZ = dirZ;
                offsetX = segOffX;
                offsetY = segOffY;
                offsetZ = segOffZ;
            }

            public cME e() { return context; }

            public cNl a() { return segment; }

            /// <summary>
            /// The one-letter accessors do not follow field order: g, f and d return the offsets X,
            /// Y and Z, while h, c and b return the direction X, Y and Z.
            /// </summary>
            public double g() { return offsetX; }

            public double f() { return offsetY; }

            public double d() { return offsetZ; }

            public double h() { return dirX; }

            public double c() { return dirY; }

            public double b() { return dirZ; }
        }
    }

    internal sealed partial class cPc : cNw
    {
        /// <summary>
        /// Cp and CY build a fresh term object on every call; nothing is cached here.
        /// </summary>
        internal override cNi Cp()
        {
            return new LKO();
        }

        internal override cNi CY()
        {
            return new LKi();
        }

        /// <summary>
        /// ct and cu read and set the interactivity of the LKi behind G.d(), and cv and cw do the
        /// same for the LKO behind u.d(). Each cast throws InvalidCastException if that slot holds
        /// another type, so G.d() must hold an LKi and u.d() an LKO.
        /// </summary>
        public override int ct()
        {
            return ((LKi)G.d()).a();
        }

        public override void cu(int iter)
        {
            ((LKi)G.d()).a(iter);
        }

        public override int cv()
        {
            return ((LKO)u.d()).a();
        }

        public override void cw(int iter)
        {
            ((LKO)u.d()).a(iter);
        }

        public cPc()
        {
        }

        internal sealed partial class LKP
        {
            /// <summary>
            /// Map shared by the helpers below. LKL and LKb use a node only when m.V(node) is true,
            /// and then walk the cell list that starts at m.H(node).k. A null m makes both do
            /// nothing, and LKt sets m back to null.
            /// </summary>
            internal xP m;

            internal cNV U;
            internal cNV D;
            internal cNi K;

            /// <summary>
            /// Each helper keeps a back reference to this LKP, so it reads whatever m holds at the
            /// moment it runs, not a value captured at construction.
            /// </summary>
            public LKP()
            {
                U = new LKb(this);
                D = new LKA(this);
                K = new LKL(this);
            }

            public cNV d() { return U; }

            public cNV a() { return D; }

            public cNi c() { return K; }

            /// <summary>
            /// Unlike d, a and c, b builds a new LKt on every call instead of returning a stored
            /// instance.
            /// </summary>
            public cNV b() { return new LKt(this); }

            private sealed class LKt : cNV
            {
                private readonly LKP owner;

                public LKt(LKP owner)
                {
                    this.owner = owner;
                }

                /// <summary>
                /// Calls m.e() and then drops the map, so later LKL and LKb calls skip their work
                /// until m is assigned again; a second call finds m null and does nothing.
                /// </summary>
                public void gn(cND layoutHandler, cNk context)
                {
                    if (owner.m != null)
                    {
                        owner.m.e();
                        owner.m = null;
                    }
                }
            }

            internal sealed class LKL : cNi
            {
                private readonly LKP owner;

                /// <summary>
                /// For a node present in m, adds one vector per listed neighbour, pointing from
                /// this segment's endpoint to the neighbour's. Because interactivity is fixed at 1,
                /// the switch always takes case 1, and each vector is the raw difference divided by
                /// the segment's width. For example, width 2 and a difference of (6, 0, 0) add (3,
                /// 0, 0).
                /// </summary>
                public cNf vv(cNl seg, cND layout, cNA morphData)
                {
                    xP fields = owner.m;
                    Mi node = seg.h8();
                    if (fields != null && fields.V(node))
                    {
                        cNf endPoint = seg.h0();
                        cME context = layout.d();
                        double width = seg.ia();
                        for (Mb cell = fields.H(node).k; cell != null; cell = cell.D())
                        {
                            Mi neighbor = (Mi)cell.Y;
                            cNl neighborSeg = context.Wg(neighbor);
                            cNf neighborEnd = neighborSeg.h0();
                            double dx = neighborEnd.ex() - endPoint.ex();
                            double dy = neighborEnd.ez() - endPoint.ez();
                            double dz = neighborEnd.e1() - endPoint.e1();
                            double dist = cHV.g(dx * dx + dy * dy + dz * dz, 'Ϭ', 953);
                            // Neighbours with dist below 0.001 are skipped before any factor is
                            // formed.
                            if (dist < 0.001)
                            {
                                continue;
                            }
                            int interactivity = 1;
                            // A zero width is replaced by 0.001 and keeps that value for the
                            // remaining neighbours, which gives a case 1 factor of 1000.
                            if (width == 0.0)
                            {
                                width = 0.001;
                            }
                            double factor;
                            switch (interactivity)
                            {
                                case 2:
                                    factor = dist / (width * width);
                                    break;
                                case 1:
                                    factor = 1.0 / width;
                                    break;
                                default:
                                    factor = cTb.X(dist / width, interactivity) / dist;
                                    break;
                            }
                            // The returned cNf is the morphData passed in, whether or not any
                            // vector was added.
                            morphData.vs(dx * factor, dy * factor, dz * factor);
                        }
                    }
                    return morphData;
                }

                internal LKL(LKP owner)
                {
                    this.owner = owner;
                }
            }

            internal sealed class LKb : cNV
            {
                private readonly LKP owner;

                /// <summary>
                /// Handles each node in owner.Q's list that is in m and whose segment does not
                /// report hx(). It builds an axis box around the neighbours' h1/h2/h3 positions,
                /// each widened by that neighbour's ia(), and then moves the node's attachment
                /// value 60% of the way towards a size taken from that box.
                /// </summary>
                public void gn(cND layoutHandler, cNk context)
                {
                    xP fields = owner.m;
                    if (fields != null)
                    {
                        for (Mb cell = owner.Q.C; cell != null; cell = cell.F())
                        {
                            Mi node = (Mi)cell.Y;
                            if (!fields.V(node))
                            {
                                continue;
                            }
                            if (context.Wg(node).hx())
                            {
                                continue;
                            }
                            My ns = fields.H(node);
                            // The bounds start at the extreme doubles so that the first neighbour
                            // replaces them. With no neighbours they stay at those values, and
                            // each max minus min overflows to negative infinity.
                            double minX = double.MaxValue;
                            double minY = double.MaxValue;
                            double minZ = double.MaxValue;
                            double maxX = double.MinValue;
                            double maxY = double.MinValue;
                            double maxZ = double.MinValue;
                            for (Mb neighCell = ns.k; neighCell != null; neighCell = neighCell.D())
                            {
                                Mi neigh = (Mi)neighCell.Y;
                                cNl seg = context.Wg(neigh);
                                double x = seg.h1();
                                double y = seg.h2();
                                double z = seg.h3();
                                double width = seg.ia();
                                // cjA.V folds x - width into the lower bound and cHV.F folds x +
                                // width into the upper bound, one pair per axis.
                                minX = cjA.V(minX, x - width, 710, 744);
                                maxX = cHV.F(maxX, x + width, 'Ĭ', 377);
                                minY = cjA.V(minY, y - width, 234, 196);
                                maxY = cHV.F(maxY, y + width, 'M', 24);
                                minZ = cjA.V(minZ, z - width, 355, 333);
                                maxZ = cHV.F(maxZ, z + width, '̗', 834);
                            }

                            cNk.LQi segAttach = context.Wv(node);
                            // size starts as half the X extent, is combined through cHV.F with
                            // half the Y and Z extents, and is then combined with 50.0.
                            double size = (maxX - minX) / 2.0;
                            size = cHV.F(size, (maxY - minY) / 2.0, '͔', 769);
                            size = cHV.F(size, (maxZ - minZ) / 2.0, 'Τ', 1009);
                            size = cHV.F(50.0, size, 'ɪ', 575);
                            // The new value is 0.4 of the current ia() plus 0.6 of size; current
                            // 10 and size 60 give 4 + 36 = 40. With size fixed, each pass leaves
                            // 40% of the remaining gap.
                            segAttach.a(segAttach.ia()*0.4 + size*0.6);
                        }
                    }
                }

                internal LKb(LKP owner)
                {
                    this.owner = owner;
                }
            }

            internal sealed class LKA : cNV
            {
                private readonly LKP owner;

                internal LKA(LKP owner)
                {
                    this.owner = owner;
                }
            }
        }

        internal sealed class LKr : cNi
        {
            /// <summary>
            /// Acts only when seg.hy() exists and does not report hx(). It then adds, through vT,
            /// the difference from this endpoint to the successor's, scaled by how far dist exceeds
            /// half the successor's ib(). For example, dist 10, dx 10 and ib 4 give gap 8 and
            /// halfWidth 2, so the case 1 factor is 8 / (2 * 10) = 0.4 and the term adds (4, 0, 0).
            /// </summary>
            public cNf vv(cNl seg, cND layout, cNA morphdata)
            {
                cNl succ = seg.hy();
                if (succ != null && !succ.hx())
                {
                    cNf start = seg.h0();
                    cNf end = succ.h0();
                    double dx = end.ex() - start.ex();
                    double dy = end.ez() - start.ez();
                    double dz = end.e1() - start.e1();
                    double dist = cHV.g(dx * dx + dy * dy + dz * dz, 'Ȼ', 622);
                    // A gap below 0.001 returns morphdata untouched; this includes any negative
                    // gap, where dist is under half of ib().
                    double gap = dist - succ.ib() * 0.5;
                    if (gap < 0.001)
                    {
                        return morphdata;
                    }
                    double halfWidth = succ.ib() * 0.5;
                    int interactivity = 1;
                    if (halfWidth == 0.0)
                    {
                        halfWidth = 0.001;
                    }
                    double factor;
                    switch (interactivity)
                    {
                        case 2:
                            factor = gap * gap / (halfWidth * halfWidth * dist);
                            break;
                        case 1:
                            factor = gap / (halfWidth * dist);
                            break;
                        default:
                            factor = cTb.X(gap / halfWidth, interactivity) / dist;
                            break;
                    }
                    // When the successor's ia() exceeds its ib(), the factor is multiplied by
                    // cHV.g of the ratio ia() / ib().
                    if (succ.ia() > succ.ib())
                    {
                        factor *= cHV.g(succ.ia() / succ.ib(), 'z', 47);
                    }
                    // This term adds through vT, whereas every other term in this file adds
                    // through vs.
                    morphdata.vT(dx * factor, dy * factor, dz * factor);
                }
                return morphdata;
            }

            public LKr()
            {
                
            }
        }

        /// <summary>
        /// Term against every node from food.@do(), not only graph neighbours; interactivity starts
        /// at 2 and is read and written through a().
        /// </summary>
        internal sealed class LKi : cNi
        {
            public int a()
            {
                return interactivity;
            }

            public void a(int value)
            {
                interactivity = value;
            }

            /// <summary>
            /// Skips the node itself, any node whose segment reports hx(), and any segment linked
            /// to this one through a hy() chain. For every other node it adds a vector scaled by
            /// layout.b() and by sectRes, which is the endpoint dist minus both widths passed
            /// through cHV.F with 1.0e-3.
            /// </summary>
            public cNf vv(cNl seg, cND layout, cNA morphData)
            {
                Mi node = seg.h8();
                cNf endPoint = seg.h0();
                cME food = layout.d();
                double width = seg.ia();

                for (Mr itero = food.@do().Rs(); itero.o; itero.s())
                {
                    Mi opposite = itero.A;
                    if (opposite == node)
                        continue;

                    cNl oSeg = food.Wg(opposite);
                    if (oSeg.hx())
                        continue;

                    bool related = false;
                    // The chain searches run only for hz() segments. If seg.hz() is true, oSeg's
                    // successors are searched for seg. Then, if no link was found and oSeg.hz() is
                    // true, seg's successors are searched for oSeg.
                    if (seg.hz())
                    {
                        for (cNl other = oSeg.hy(); other != null; other = other.hy())
                        {
                            if (other == seg)
                            {
                                related = true;
                                break;
                            }
                        }
                    }
                    if (!related && oSeg.hz())
                    {
                        for (cNl other = seg.hy(); other != null; other = other.hy())
                        {
                            if (other == oSeg)
                            {
                                related = true;
                                break;
                            }
                        }
                    }
                    if (related)
                        continue;

                    cNf boundEnd = oSeg.h0();
                    double deltaSectPointx = endPoint.ex() - boundEnd.ex();
                    double deltaSectPointy = endPoint.ez() - boundEnd.ez();
                    double deltaSectPointz = endPoint.e1() - boundEnd.e1();
                    double sectDist = cHV.g(deltaSectPointx * deltaSectPointx + deltaSectPointy * deltaSectPointy + deltaSectPointz * deltaSectPointz, 'Δ', 961);
                    // An exact zero dist is skipped, which keeps sectDist from being zero in the
                    // denominators below.
                    if (sectDist == 0.0)
                        continue;
                    double sectRes = cHV.F(sectDist - (width + oSeg.ia()), 1.0e-3, 'ÿ', 170);
                    double attraction = layout.b();
                    double factor;
                    // For example, in case 2 with attraction 2, sectRes 1 and sectDist 4, the
                    // factor is 4 / (1 * 4) = 1 and the difference is added unscaled; a sectRes of
                    // 2 cuts the factor to 0.25.
                    switch (interactivity)
                    {
                        case 2:
                            factor = attraction * attraction / (sectRes * sectRes * sectDist);
                            break;
                        case 1:
                            factor = attraction / (sectRes * sectDist);
                            break;
                        default:
                            factor = cTb.X(attraction / sectRes, interactivity) / sectDist;
                            break;
                    }
                    // The difference is this endpoint minus the other endpoint, the opposite sign
                    // to LKL and LKO, so the vector points away from the other node.
                    morphData.vs(deltaSectPointx * factor, deltaSectPointy * factor, deltaSectPointz * factor);
                }
                return morphData;
            }

            /// <summary>
            /// Selects the switch case; 1 and 2 have fixed formulas, and any other value is passed
            /// to cTb.X.
            /// </summary>
            private int interactivity = 2;

            public LKi()
            {
                
            }
        }

        /// <summary>
        /// Edge term: walks the edges at this node through node.oJ() and adds one vector per edge,
        /// pointing towards the opposite endpoint.
        /// </summary>
        internal sealed class LKO : cNi
        {
            public int a()
            {
                return interactivity;
            }

            public void a(int value)
            {
                interactivity = value;
            }

            public cNf vv(cNl seg, cND layout, cNA morphData)
            {
                Mi node = seg.h8();
                cNf endPoint = seg.h0();
                cNl boundary = seg.hy();
                // CF() is invoked on morphData before any vector is added, which no other term in
                // this file does.
                morphData.CF();
                for (Mw opposites = node.oJ(); opposites.o; opposites.s())
                {
                    MU edge = opposites.j;
                    // edge.O(node) gives the node at the other end; a self-loop yields node itself
                    // and is skipped.
                    Mi opposite = edge.O(node);
                    if (opposite == node)
                        continue;

                    cME food = layout.d();
                    cNl oppositeSeg = food.Wg(opposite);
                    // The threshold comes from the edge's own data through food.WC(edge).am().
                    double thresholdres = food.WC(edge).am();
                    int currentInteractivity = interactivity;
                    cNl oppositeNext = oppositeSeg.hy();
                    // An edge counts as remote when the two segments' hy() successors differ. A
                    // remote edge scales the threshold by remoteFactor and uses
                    // remoteInteractivity. If either segment has hz() set, pairs linked through a
                    // hy() chain are skipped. With the initial values, remote thresholds are
                    // unchanged and remote edges always take case 1, whatever interactivity is set
                    // to.
                    if (boundary != oppositeNext)
                    {
                        thresholdres *= remoteFactor;
                        currentInteractivity = remoteInteractivity;
                        if (seg.hz() || oppositeSeg.hz())
                        {
                            bool related = false;
                            for (cNl other = oppositeSeg.hy(); other != null; other = other.hy())
                            {
                                if (other == seg)
                                {
                                    related = true;
                                    break;
                                }
                            }
                            if (!related)
                            {
                                for (cNl other = boundary; other != null; other = other.hy())
                                {
                                    if (other == oppositeSeg)
                                    {
                                        related = true;
                                        break;
                                    }
                                }
                            }
                            if (related)
                                continue;
                        }
                    }

                    cNf boundEnd = oppositeSeg.h0();
                    double deltaSectPointx = boundEnd.ex() - endPoint.ex();
                    double deltaSectPointy = boundEnd.ez() - endPoint.ez();
                    double deltaSectPointz = boundEnd.e1() - endPoint.e1();
                    double sectDist = cHV.g(deltaSectPointx * deltaSectPointx + deltaSectPointy * deltaSectPointy + deltaSectPointz * deltaSectPointz, 'A', 20);
                    // Endpoints with dist under 1.0e-3 are skipped, and a zero threshold becomes
                    // 0.001 before any division.
                    if (sectDist < 1.0e-3)
                        continue;
                    if (thresholdres == 0.0)
                        thresholdres = 0.001;
                    double factor;
                    // In case 1, a threshold of 4 and a difference of (8, 0, 0) add (2, 0, 0). In
                    // case 2 with dist 8, the factor is 8 / 16 = 0.5, which adds (4, 0, 0).
                    switch (currentInteractivity)
                    {
                        case 2:
                            factor = sectDist / (thresholdres * thresholdres);
                            break;
                        case 1:
                            factor = 1.0 / thresholdres;
                            break;
                        default:
                            factor = cTb.X(sectDist / thresholdres, interactivity) / sectDist;
                            break;
                    }
                    morphData.vs(deltaSectPointx * factor, deltaSectPointy * factor, deltaSectPointz * factor);
                }
                return morphData;
            }

            /// <summary>
            /// interactivity applies to edges whose segments share a hy() successor, and the remote
            /// pair applies to every other edge.
            /// </summary>
            private int interactivity = 1;
            private int remoteInteractivity = 1;
            private double remoteFactor = 1.0;

            public LKO()
            {
                
            }
        }
    }

    /// <summary>
    /// Facade over one cTP layouter and its cTj stage, with most members forwarding to them.
    /// Per-run state (graph, graphListener and the two steppers) is set only between BeginLayout
    /// and EndLayout.
    /// </summary>
    public class cPq : PE
    {
        private readonly cTP layouter;
        private cTj stage;

        /// <summary>
        /// Registers the stage and a new cNw with the layouter through its cNO view, then calls the
        /// virtual J(). Any override of J runs before the subclass constructor body.
        /// </summary>
        public cPq()
        {
            renderer = cPN.M;
            layouter = new cTP(false);
            stage = new cTj();
            ((cNO)layouter).a((cNU)stage);
            ((cNO)layouter).a((cNy)new cNw());
            J();
        }

        public virtual void J()
        {
            layouter.op();
        }

        /// <summary>
        /// Read only in BeginLayout. When true there and the graph's A is a Graph, a cPM listener
        /// built from the layouter and the graph is attached through vM; changing the flag mid-run
        /// affects only the next run.
        /// </summary>
        private bool incremental;

        public virtual bool r
        {
            get
            {
                return incremental;
            }
            set
            {
                incremental = value;
            }
        }

        public virtual bool vA(Ty graph)
        {
            return layouter.vA(graph);
        }

        /// <summary>
        /// The finally block makes EndLayout detach the listener and clear the per-run state even
        /// if layouter.vj throws.
        /// </summary>
        public virtual void vj(Ty graph)
        {
            BeginLayout(graph);
            try
            {
                layouter.vj(graph);
            }
            finally
            {
                EndLayout(graph);
            }
        }

        /// <summary>
        /// First detaches any listener left on the previously held graph, then records the new one.
        /// An rl graph gets a cTM bound to the layouter, plus a listener only as described for
        /// incremental; any other Ty gets a cTl. The renderer is then given the layouter and the
        /// graph through hK and Cs.
        /// </summary>
        private void BeginLayout(Ty a)
        {
            if (graphListener != null)
            {
                ((zaldaNia.jalsaTro.Algorithms.Graph) ((rl) graph).A).vU(graphListener);
            }
            graph = a;
            graphListener = null;
            if (a is rl)
            {
                rl ghi = (rl) a;
                jG jh = ghi.A;
                if (incremental && jh is zaldaNia.jalsaTro.Algorithms.Graph)
                {
                    graphListener = new cPM(layouter, ghi);
                    ((zaldaNia.jalsaTro.Algorithms.Graph) jh).vM(graphListener);
                }
                layouter.a(new cTM(layouter));
            }
            else
            {
                layouter.a(new cTl());
            }
            renderer.hK(layouter);
            renderer.Cs(layouter, a);
        }

        private void EndLayout(Ty a)
        {
            // The listener is removed from a, not from the graph field, so whenever a listener
            // exists a must be an rl or the cast throws.
            renderer.CT(layouter, a);
            if (graphListener != null)
            {
                ((zaldaNia.jalsaTro.Algorithms.Graph) ((rl) a).A).vU(graphListener);
                graphListener = null;
            }
            // Dropping the steppers makes G and B build new ones, bound to the next graph.
            singleStep = null;
            timedStep = null;
            graph = null;
        }

        /// <summary>
        /// Runs vj for a on a new, already started thread and returns that thread; layouter.b(true)
        /// is set on the calling thread before the thread exists.
        /// </summary>
        public virtual System.Threading.Thread m(Ty a)
        {
            LayoutRunner runner = new LayoutRunner();
            runner.Graph = a;
            runner.Layout = this;
            layouter.b(true);
            System.Threading.Thread b = new System.Threading.Thread(new System.Threading.ThreadStart(runner.e));

            DM.P<System.Threading.Thread>(b, true, 'ǚ', 429);
            b.Start();
            return b;
        }

        /// <summary>
        /// Ends the current run, begins one for a, and returns the layouter's LKh for it. On a
        /// first call graph is null, so EndLayout receives null and skips the listener branch.
        /// </summary>
        public virtual cPq.LKh P(Ty a)
        {
            EndLayout(graph);
            BeginLayout(a);
            return layouter.a(a);
        }

        private cPT.LKN singleStep;

        /// <summary>
        /// Advances the layout through a cached cPT.LKN; it does nothing unless layouter.r() is
        /// true and a graph is held.
        /// </summary>
        public virtual void G()
        {
            if (!layouter.r())
            {
                return;
            }
            if (graph == null)
            {
                return;
            }
            // The stepper is created on first use and reused after that, until EndLayout drops it
            // with the graph.
            if (singleStep == null)
            {
                singleStep = new cPT.LKN(layouter, graph);
            }
            singleStep.R();
        }

        private cPT.LKD timedStep;

        /// <summary>
        /// Uses the same gating as G but through a cached cPT.LKD, returning 0.0 whenever it does
        /// nothing; a and b pass straight to D.
        /// </summary>
        public virtual double B(double a, double b)
        {
            if (!layouter.r())
            {
                return 0.0;
            }
            if (graph == null)
            {
                return 0.0;
            }
            if (timedStep == null)
            {
                timedStep = new cPT.LKD(layouter, graph);
            }
            return timedStep.D(a, b);
        }

        /// <summary>
        /// Runs one layouter.H(), the same call that RD's loop repeats.
        /// </summary>
        public virtual void f()
        {
            layouter.H();
        }

        public virtual long M
        {
            get
            {
                return layouter.k();
            }
        }

        /// <summary>
        /// Queues an EventCallback on layouter.h() through hv; the callback's AQ hands the handler
        /// and the args to Ar.d, with null between them.
        /// </summary>
        public virtual void y(System.EventHandler a, System.EventArgs b)
        {
            layouter.h().hv(new cPq.EventCallback(a, b));
        }

        public virtual void O()
        {
            layouter.LL();
        }

        public virtual bool K
        {
            get
            {
                return layouter.i();
            }
        }

        public virtual bool X
        {
            get
            {
                return layouter.f();
            }
        }

        /// <summary>
        /// o is the gate checked by G, B and RD.
        /// </summary>
        public virtual bool o
        {
            get
            {
                return layouter.r();
            }
        }

        public virtual double N
        {
            get
            {
                return layouter.m();
            }
            set
            {
                layouter.a(value);
            }
        }

        public virtual double I
        {
            set
            {
                layouter.c(value);
            }
        }

        public virtual double Q
        {
            set
            {
                ((cNO) layouter).b(value);
            }
        }

        /// <summary>
        /// These per-node and per-edge setters forward their values unchanged to layouter.h().
        /// </summary>
        public virtual void D(MU node, double sectionNodeNumber)
        {
            layouter.h().Cg(node, sectionNodeNumber);
        }

        public virtual void i(Mi node, double thickness)
        {
            layouter.h().CA(node, thickness);
        }

        public virtual void f(Mi node, double x, double y)
        {
            layouter.h().vF(node, x, y);
        }

        public virtual void V(Mi divPoint, double thickness)
        {
            layouter.h().Cr(divPoint, thickness);
        }

        public virtual void J(Mi divPoint, double thickness)
        {
            layouter.h().CC(divPoint, thickness);
        }

        /// <summary>
        /// Returns 0.0 for a node the layouter has no segment for, and otherwise that segment's
        /// h6().
        /// </summary>
        public virtual double RA(Mi node)
        {
            cNl seg = layouter.a((object)node);
            if (seg == null)
                return 0.0;
            return seg.h6();
        }

        public virtual void w(Mi node, double thickness)
        {
            layouter.h().Cj(node, thickness);
        }

        public virtual void q(Mi node, double width)
        {
            layouter.h().CM(node, width);
        }

        public virtual NE RR(Mi node)
        {
            return layouter.a(node);
        }

        public virtual double RY(Mi node)
        {
            return layouter.a(node).m;
        }

        public virtual double Rk(Mi node)
        {
            return layouter.a(node).N;
        }

        /// <summary>
        /// g and p read and write the stage: g through d() and a(long), p through a() and
        /// b(double).
        /// </summary>
        public virtual long g
        {
            get
            {
                return stage.d();
            }
            set
            {
                stage.a(value);
            }
        }

        public virtual double p
        {
            get
            {
                return stage.a();
            }
            set
            {
                stage.b(value);
            }
        }

        public virtual void JW()
        {
            RD(false);
        }

        /// <summary>
        /// Queues a CommitCallback, whose AQ calls R() on the held rl graph. With a false, the
        /// method returns right after queueing. With a true, it drives layouter.H() itself and
        /// calls VS.Q on the callback between steps, until Done is set or o turns false; PP.rD.rN.U
        /// and cTT.M on the callback bracket the whole loop.
        /// </summary>
        public virtual void RD(bool a)
        {
            // Returns silently when o is false or no graph is held; only a held graph that is not
            // an rl throws.
            if (!o)
                return;
            if (graph == null)
                return;
            if (!(graph is rl))
                throw new System.InvalidOperationException("The given graph is not an instance of CopiedGraphLayout");
            cPq.CommitCallback b = new cPq.CommitCallback(this);
            if (a)
            {
                PP.rD.rN.U<object>(b, 78, 98);
                try
                {
                    layouter.h().hv(b);
                    // Because o is rechecked on each pass, the loop also ends if the layouter
                    // stops before the callback runs, leaving Done false.
                    do
                    {
                        layouter.H();
                        VS.Q<object>(b, 100, 246, 151);
                    }
                    while (!b.Done && o);
                }
                finally
                {
                    cTT.M<object>(b, 329, 'Ħ');
                }
            }
            else
                layouter.h().hv(b);
        }

        /// <summary>
        /// Replacing the renderer mid-run means EndLayout calls CT on a renderer that never
        /// received that run's hK and Cs.
        /// </summary>
        public virtual cPN h
        {
            get
            {
                return renderer;
            }
            set
            {
                renderer = value;
            }
        }

        public virtual void Ju()
        {
            layouter.Lp();
        }

        private sealed class EventCallback : cMA
        {
            private readonly System.EventHandler handler;
            private readonly System.EventArgs args;
            public EventCallback(System.EventHandler a, System.EventArgs b)
            {
                handler = a;
                args = b;
            }

            public void AQ()
            {
                Ar.d<object, System.EventHandler, System.EventArgs>(handler, null, args, 672, 736);
            }
        }

        private cPN renderer;
        /// <summary>
        /// graph and graphListener are set by BeginLayout and cleared by EndLayout; graph also
        /// gates G, B and RD.
        /// </summary>
        private Ty graph;
        private cPM graphListener;

        private sealed class CommitCallback : cMA
        {
            /// <summary>
            /// Marked volatile so that RD's loop reads the value written by AQ even when AQ runs on
            /// another thread.
            /// </summary>
            internal volatile bool Done;
            private readonly cPq owner;

            public CommitCallback(cPq a)
            {
                owner = a;
            }

            /// <summary>
            /// Done is set in a finally block, so RD's loop can end even when R() throws. The write
            /// sits between PP.rD.rN.U and cTT.M on this object. Monitor.Exit(this) then releases
            /// this object's monitor, which the calling thread must hold, or Monitor.Exit throws
            /// SynchronizationLockException.
            /// </summary>
            public void AQ()
            {
                try
                {
                    ((rl) owner.graph).R();
                }
                finally
                {
                    PP.rD.rN.U<object>(this, 918, 954);
                    try
                    {
                        Done = true;
                        cTT.M<object>(this, 937, 'ϙ');
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(this);
                    }
                }
            }
        }

        /// <summary>
        /// Carrier for the thread started by m; e() runs Layout.vj(Graph) on that thread.
        /// </summary>
        private sealed class LayoutRunner
        {
            public cPq Layout;
            public Ty Graph;

            public void e()
            {
                Layout.vj(Graph);
            }
        }

        /// <summary>
        /// Handle type returned by P from layouter.a; hW takes a long and Av takes no arguments.
        /// </summary>
        public interface LKh
        {
            void hW(long p0);

            void Av();
        }
    }
}
