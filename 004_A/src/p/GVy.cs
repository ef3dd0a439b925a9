/*
 * Lays out a tree in two recursive passes over a per-node jPm record kept in map N. qV checks that
 * the graph is a tree and finds the root through GGn. P then computes each subtree's width R and
 * height V bottom-up, and E positions children top-down, calling t to route each edge. Placement
 * values from Z decide whether a node's children block goes centered below, offset below, or
 * beside it, and routing values from n decide the bend shape. Edges listed by PM.o are reversed
 * with R after layout.
 */
namespace p
{
    using System;
    public partial class GVy : Xh
    {
        private WQ N;
        private GGn buf;
        protected WO F;
        private double bug;
        private double buh;
        private double bui;
        private double U;
        private System.Object buj;
        private System.Object buk;
        private double bul;
        internal System.Collections.IComparer bum;
        public virtual double b
        {
            get
            {
                return this.bug;
            }
            set
            {
                this.bug = value;
            }
        }
        public virtual double VerticalSpacing
        {
            get
            {
                return this.buh;
            }
            set
            {
                this.buh = value;
            }
        }
        /// <summary>
        /// Throws InvalidGraphStructureException when PM.P rejects the graph. P must run before E,
        /// because E reads the records and child offsets that P stored in N; the map goes to c.Uj
        /// afterwards.
        /// </summary>
        public override void qV(WO c)
        {
            if (!PM.P(c))
            {
                throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Graph is not a tree");
            }
            Qk.G(c);
            this.F = c;
            Wf reversedEdges = PM.o((zaldaNia.jalsaTro.Algorithms.Graph)c);
            this.buf = new GGn(c);
            Wc root = this.buf.b();
            this.N = c.Uk();
            this.P(root);
            this.E(root);
            c.Uj(this.N);
            // Each edge in the list from PM.o has its path passed through Qk.j and is then
            // reversed with R.
            while (!reversedEdges.M)
            {
                GZ edge = reversedEdges.o();
                Qk.j(c.lH(edge));
                c.R(edge);
            }
            Qk.h(c);
        }
        public override bool qW(WO c)
        {
            return PM.P(c);
        }
        /// <summary>
        /// Stores the node's record in N before recursing. A leaf takes its own width and height.
        /// Otherwise, every child is measured first and counted in t, and the block box from h(c,
        /// M(c)) supplies width B and height l.
        /// </summary>
        private GVy.jPm P(Wc c)
        {
            GVy.jPm d = new GVy.jPm();
            this.N.V(c, d);
            if (this.buf.G(c))
            {
                d.R = this.F.h(c);
                d.V = this.F.u(c);
                return d;
            }
            System.Object placement = this.Z(c);
            System.Object routing = this.n(c);
            Wu children = c.wq();
            while (children.e)
            {
                d.t++;
                this.P(children.h);
                children.V();
            }
            Gj box = this.h(c, this.M(c));
            // Top placement: height is node height plus 2·Y plus block height; for example, a node
            // 20 high with Y 5 and a block 60 high gives 90.
            if (Gsy.jTf.G<System.Object, System.Object>(X, placement, 1019, 904))
            {
                d.V = this.F.u(c) + 2d * bul + box.l;
                d.R = Gfs.jWK.w(this.F.h(c), box.B, 760, 760);
            }
            else
            {
                double width = this.F.h(c);
                double height = this.F.u(c);
                // The first product multiplies a width by the stacked height of node, block and
                // two gaps, and the second multiplies the side-by-side width by a height. Corner
                // placement puts the block below when the first is smaller, and beside otherwise.
                double besideArea = Gfs.jWK.w(width, box.B + 2d * bul, 35, 35) * (height + box.l + 2d * bul);
                double belowArea = (width + 2d * bul + box.B) * Gfs.jWK.w(height, box.l + 2d * bul, 185, 185);
                double totalWidth;
                double totalHeight;
                // The gap above the block is 2·Y when there are several children or the routing is
                // W, and VerticalSpacing otherwise.
                if (d.t > 1 || Gsy.jTf.G<System.Object, System.Object>(W, routing, 730, 681))
                {
                    totalHeight = 2d * bul + box.l;
                }
                else
                {
                    totalHeight = buh + box.l;
                }
                if (q.Equals(placement))
                {
                    if (besideArea < belowArea)
                    {
                        totalHeight += height;
                        // When the node is wider than Y, the block is indented by 2·Y; otherwise
                        // it starts Y past the node's right side, matching the left offsets in E.
                        // For example, width 5 and Y 10 give 15.
                        if (bul < width)
                        {
                            totalWidth = Gfs.jWK.w(width, box.B + 2d * bul, 318, 318);
                        }
                        else
                        {
                            totalWidth = System.Math.Max(width, box.B + bul + width);
                        }
                    }
                    else
                    {
                        // bun marks the side arrangement, so E and t place and route this node's
                        // children to its right.
                        d.bun = true;
                        totalHeight = Gfs.jWK.w(totalHeight, height, 1003, 1003);
                        totalWidth = width + box.B + 2d * bul;
                    }
                }
                else if (Gsy.jTf.G<System.Object, System.Object>(m, placement, 595, 544))
                {
                    d.bun = true;
                    totalHeight = Gfs.jWK.w(totalHeight, height, 893, 893);
                    totalWidth = width + box.B + 2d * bul;
                }
                else
                {
                    totalHeight += height;
                    if (bul < width)
                    {
                        totalWidth = Gfs.jWK.w(width, box.B + 2d * bul, 31, 31);
                    }
                    else
                    {
                        totalWidth = Gfs.jWK.w(width, box.B + bul + width, 348, 348);
                    }
                }
                d.R = totalWidth;
                d.V = totalHeight;
            }
            d.s = box;
            return d;
        }
        /// <summary>
        /// Sorts the node's edges with ChildComparer, when one is set, before returning its
        /// children; without a comparer the existing order is kept.
        /// </summary>
        protected virtual Wu GetChildren(Wc c)
        {
            if (this.bum != null)
            {
                c.v(this.bum);
            }
            return c.wq();
        }
        public virtual System.Collections.IComparer ChildComparer
        {
            get
            {
                return this.bum;
            }
            set
            {
                this.bum = value;
            }
        }
        /// <summary>
        /// Derives where the children block starts from the node's own position, which must already
        /// be final: each child is moved by its parent's call before its own recursion.
        /// </summary>
        private void E(Wc c)
        {
            GVy.jPm d = (GVy.jPm)(this.N.g(c));
            System.Object placement = this.Z(c);
            System.Object routing = this.n(c);
            double left;
            double top;
            if (Gsy.jTf.G<System.Object, System.Object>(X, placement, 250, 137))
            {
                top = this.F.t(c) + this.F.u(c) + 2d * bul;
                // The block is centered: E(c) minus half its width.
                left = this.F.E(c) - d.s.B / 2d;
            }
            else
            {
                double width = this.F.h(c);
                if (d.bun)
                {
                    if (d.t > 1 || Gsy.jTf.G<System.Object, System.Object>(W, routing, 549, 598))
                    {
                        top = this.F.t(c) + 2d * bul;
                    }
                    else
                    {
                        top = this.F.t(c) + buh;
                    }
                    // Side arrangement: the block starts 2·Y right of the node, and its top is 2·Y
                    // or VerticalSpacing below the node's top.
                    left = this.F.B(c) + width + 2d * bul;
                }
                else
                {
                    if (d.t > 1 || W.Equals(routing))
                    {
                        top = this.F.t(c) + this.F.u(c) + 2d * bul;
                    }
                    else
                    {
                        top = this.F.t(c) + this.F.u(c) + buh;
                    }
                    if (bul < width)
                    {
                        left = this.F.B(c) + 2d * bul;
                    }
                    else
                    {
                        left = this.F.B(c) + bul + width;
                    }
                }
            }
            WG edges = c.wk();
            while (((GA)edges).e)
            {
                GZ edge = edges.e;
                Wc child = edge.s;
                GVy.jPm childInfo = (GVy.jPm)(this.N.g(child));
                // Each child is moved to the block origin plus its offsets Q and x before its own
                // subtree is laid out, so the recursion reads the child's final position; leaves
                // are not recursed into.
                this.F.U(child, left + childInfo.Q, top + childInfo.x);
                if (!this.buf.G(child))
                {
                    this.E(child);
                }
                Qf path = this.F.lH(edge);
                // Existing bends are cleared with Xa before t adds fresh points.
                path.Xa();
                this.t(path, c, child, placement, routing);
                edges.V();
            }
        }
        /// <summary>
        /// Adds bends to path c for the edge from d to child e, using placement f and routing g.
        /// </summary>
        protected virtual void t(Qf c, Wc d, Wc e, object f, object g)
        {
            GVy.jPm i = (GVy.jPm)N.g(d);
            double j = F.h(d);
            double v = F.u(d);
            double x;
            double y;
            // Top placement starts Y below the parent's bottom at E(d). Routing W then runs to Y
            // above the child and across to E(e). Otherwise the path runs across to a column Y
            // beside the child and then to F.v(e). The column is right of the child when E(e) is
            // below the start x, and left of it otherwise.
            if (Gsy.jTf.G<System.Object, System.Object>(X, f, 662, 741))
            {
                x = F.E(d);
                y = F.t(d) + v + bul;
                c.ll(x, y);
                if (Gsy.jTf.G<System.Object, System.Object>(W, g, 265, 378))
                {
                    double bendY = F.t(e) - bul;
                    c.ll(x, bendY);
                    c.ll(F.E(e), bendY);
                }
                else
                {
                    double bendX;
                    if (F.E(e) < x)
                    {
                        bendX = F.B(e) + F.h(e) + bul;
                    }
                    else
                    {
                        bendX = F.B(e) - bul;
                    }
                    c.ll(bendX, y);
                    c.ll(bendX, F.v(e));
                }
                return;
            }
            // Other placements also set source port c.O, offset bui from the parent's top or left.
            // The side arrangement starts Y past its right side; otherwise the start is Y below
            // its bottom.
            if (i.bun)
            {
                c.O = new GQ(0d, -v / 2d + bui);
                x = F.B(d) + j + bul;
                y = F.t(d) + bui;
            }
            else
            {
                c.O = new GQ(-j / 2d + bui, 0d);
                x = F.B(d) + bui;
                y = F.t(d) + v + bul;
            }
            c.ll(x, y);
            if (Gsy.jTf.G<System.Object, System.Object>(W, g, 351, 300))
            {
                double bendY = F.t(e) - bul;
                c.ll(x, bendY);
                c.ll(F.E(e), bendY);
            }
            else
            {
                // Without W routing, the edge comes down a column Y left of the child.
                double bendX = F.B(e) - bul;
                c.ll(bendX, y);
                c.ll(bendX, F.v(e));
            }
        }
        /// <summary>
        /// Returns the routing value for a node from the provider under H, falling back to w when
        /// there is no provider or it gives null.
        /// </summary>
        protected virtual object n(object c)
        {
            Gt d = F.lm(H);
            if (d != null)
            {
                object e = d.g(c);
                if (e != null)
                {
                    return e;
                }
                return w;
            }
            return w;
        }
        public virtual double a
        {
            get
            {
                return this.U;
            }
            set
            {
                this.U = value;
            }
        }
        public virtual object k
        {
            get
            {
                return this.buj;
            }
            set
            {
                this.buj = value;
            }
        }
        public virtual object w
        {
            get
            {
                return this.buk;
            }
            set
            {
                this.buk = value;
            }
        }
        /// <summary>
        /// The gap used throughout P, E and t.
        /// </summary>
        public virtual double Y
        {
            get
            {
                return this.bul;
            }
            set
            {
                this.bul = value;
            }
        }
        /// <summary>
        /// String keys: H names the routing provider read by n. X, q, m and r are placement values
        /// compared against Z, and W and V are routing values.
        /// </summary>
        public static readonly System.Object C = "y.layout.tree.ARTreeLayouter.RATIO";
        public static readonly System.Object l = "y.layout.tree.ARTreeLayouter.ROOT_PLACEMENT";
        public static readonly System.Object X = "y.layout.tree.ARTreeLayouter.PLACEMENT_TOP";
        public static readonly System.Object q = "y.layout.tree.ARTreeLayouter.PLACEMENT_CORNER";
        public static readonly System.Object m = "y.layout.tree.ARTreeLayouter.PLACEMENT_CORNER_SIDE";
        public static readonly System.Object r = "y.layout.tree.ARTreeLayouter.PLACEMENT_CORNER_TOP";
        public static readonly System.Object H = "y.layout.tree.ARTreeLayouter.ROUTING_POLICY";
        public static readonly System.Object W = "y.layout.tree.ARTreeLayouter.ROUTING_HORIZONTAL";
        public static readonly System.Object V = "y.layout.tree.ARTreeLayouter.ROUTING_VERTICAL";
        /// <summary>
        /// Per-node record: R and V are the subtree width and height, Q and x the node's offset
        /// within its parent's block, s the children block, t the child count and bun the side
        /// flag.
        /// </summary>
        internal sealed class jPm
        {
            internal double R;
            internal double V;
            internal double Q;
            internal double x;
            internal Gj s;
            internal System.Int32 t;
            internal System.Boolean bun;
        }
    }
}
