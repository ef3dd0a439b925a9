/*
 * Enlarges graph nodes by grid-aligned margins and later restores them. O() builds a FeG for a
 * node, keeps it in enlargements keyed by that node, and passes the enlarged size from FeG.g() to
 * graph.S; YCh finds the same FeG objects through the key W. t() first records the side and end
 * point at both ends of every edge. It then has each FeG restore its node's size and location and
 * shift the recorded edge ends by its margins, and finally releases every map. Once t() has run,
 * enlargements is null, so later calls to O() and t() do nothing.
 */
using System.Runtime.CompilerServices;

namespace b
{
    internal sealed class YCW
    {
        private RW graph;
        /// <summary>
        /// Every margin a FeG keeps is a multiple of this value, and FeG divides by it, so it must
        /// be nonzero.
        /// </summary>
        private int gridSpacing;
        /// <summary>
        /// Node-keyed FeG objects; ReleaseMaps sets this to null, which turns O() and t() into
        /// no-ops.
        /// </summary>
        private Rb enlargements;
        
        /// <summary>
        /// Per-edge result of GetPortSide at the source end, written in t() before any node is
        /// restored and read back by FeG.H() for out-edges.
        /// </summary>
        private Yz sourceSides;
        
        private Yz targetSides;
        
        /// <summary>
        /// Source points captured in t() before restoration; FeG.H() shifts these saved points, not
        /// the edge's current ones.
        /// </summary>
        private Yz sourcePoints;
        
        private Yz targetPoints;

        /// <summary>
        /// Key under which enlargements is attached to the graph; YCh looks the FeG objects up with
        /// it and ReleaseMaps removes it.
        /// </summary>
        public static readonly string W = "MIN_DIST_DP_KEY";
        /// <summary>
        /// All five maps are taken from the graph here, and enlargements is attached under W at
        /// once, so YCh can see it as soon as this object exists.
        /// </summary>
        public YCW(RW graph, int gridSpacing)
        {
            this.graph = graph;
            this.gridSpacing = gridSpacing;
            this.sourceSides = graph.fx();
            this.targetSides = graph.fx();
            this.sourcePoints = graph.fx();
            this.targetPoints = graph.fx();
            this.enlargements = graph.fY();
            ((zaldaNia.jalsaTro.Algorithms.Graph) graph).l((object) YCW.W, (Yx) this.enlargements);
        }
        
        /// <summary>
        /// Returns null once t() has run. Otherwise the FeG is built before graph.S is called, so
        /// the originalSize it captures is the node's size from before this enlargement.
        /// </summary>
        public YCW.FeG O(RL node, double top, double bottom, double left, double right)
        {
            if (this.enlargements == null)
            {
                return null;
            }
            YCW.FeG enlargement = new YCW.FeG(this, node, top, bottom, left, right);
            this.enlargements.j((object) node, (object) enlargement);
            this.graph.S(node, enlargement.g());
            return enlargement;
        }

        /// <summary>
        /// Hands each map back to the graph and removes the W key; nulling enlargements last marks
        /// this object as finished.
        /// </summary>
        private void ReleaseMaps()
        {
            this.graph.kX(this.sourceSides);
            this.graph.kX(this.targetSides);
            this.graph.kX(this.sourcePoints);
            this.graph.kX(this.targetPoints);
            this.graph.kR(YCW.W);
            this.graph.kv(this.enlargements);
            this.enlargements = null;
        }
        
        /// <summary>
        /// Compares the first two points of the list lG returns; for the target end the list first
        /// goes through O(). If the D values differ, the result is X when the second point has the
        /// larger D and bxv otherwise. If D is equal, the result is G when the second point has the
        /// larger i and w otherwise.
        /// </summary>
        private Yia GetPortSide(Yh edge, bool atSource)
        {
            Yf points = this.graph.lG(edge);
            if (!atSource)
            {
                points.O();
            }
            // The edge needs at least two points here; only the first two are compared.
            Yb first = (Yb) points.n();
            Yb second = (Yb) points.n();
            // For example, first (10, 5) and second (30, 5): D differs and 10 < 30, so the side is
            // X.
            if (first.D != second.D)
            {
                if (first.D < second.D)
                {
                    return Yia.X;
                }
                return Yia.bxv;
            }
            // Points with equal D and equal i also end up as w.
            if (first.i < second.i)
            {
                return Yia.G;
            }
            return Yia.w;
        }
        
        /// <summary>
        /// Order matters here. All edge data is captured in the first loop, before any H() moves
        /// nodes or edge ends, so an edge between two enlarged nodes is shifted at each end from
        /// the same recorded points.
        /// </summary>
        public void t()
        {
            if (this.enlargements == null)
            {
                return;
            }
            Rq edges = this.graph.fp();
            while (edges.h)
            {
                Yh edge = edges.S;
                this.sourceSides.j((object) edge, (object) this.GetPortSide(edge, true));
                this.targetSides.j((object) edge, (object) this.GetPortSide(edge, false));
                this.sourcePoints.j((object) edge, (object) this.graph.lY(edge));
                this.targetPoints.j((object) edge, (object) this.graph.lk(edge));
                edges.G();
            }
            RR nodes = this.graph.fu();
            while (nodes.h)
            {
                RL node = nodes.d;
                // Nodes without a FeG are left untouched.
                YCW.FeG enlargement = (YCW.FeG) this.enlargements.j((object) node);
                if (enlargement != null)
                {
                    enlargement.H();
                }
                nodes.G();
            }
            // Runs last, so a second call to t() returns at once.
            this.ReleaseMaps();
        }
        
        /// <summary>
        /// Holds one node's grid-rounded margins in the order top, bottom, left, right, plus the
        /// node size from before enlargement.
        /// </summary>
        public sealed class FeG
        {
            private RL node;
            
            private int[] margins;
            
            /// <summary>
            /// Read in the constructor, which O() runs before enlarging the node; H() puts this
            /// size back.
            /// </summary>
            private Yp originalSize;
            private readonly YCW owner;
            public FeG(YCW owner, RL node, double top, double bottom, double left, double right)
            {
                this.owner = owner;
                this.node = node;
                this.margins = new int[4];
                int topMargin = YCa.U(0, RO.HC(YbO.Fxl.s(top, 'Γ', 975)), 'ǣ', 450);
                int bottomMargin = YCa.U(0, RO.HC(YbO.Fxl.s(bottom, 'Ⱥ', 614)), 'ȷ', 534);
                int leftMargin = YCa.U(0, RO.HC(YbO.Fxl.s(left, 'ɹ', 549)), 'ʍ', 684);
                int rightMargin = YCa.U(0, RO.HC(YbO.Fxl.s(right, 'Ŵ', 296)), 'ˈ', 745);
                int topExtra;
                // Rounds topMargin up to the next multiple of gridSpacing: with spacing 10, a
                // margin of 13 gets 7 extra and a margin of 20 gets 0.
                if (topMargin % this.owner.gridSpacing == 0)
                {
                    topExtra = 0;
                }
                else
                {
                    topExtra = this.owner.gridSpacing - topMargin % this.owner.gridSpacing;
                }
                int bottomExtra;
                if (bottomMargin % this.owner.gridSpacing == 0)
                {
                    bottomExtra = 0;
                }
                else
                {
                    bottomExtra = this.owner.gridSpacing - bottomMargin % this.owner.gridSpacing;
                }
                // Makes top plus bottom an even number of grid steps by adding one more step to
                // the side with the smaller extra, with top winning ties. With spacing 10, top 13
                // and bottom 8 get extras 7 and 2, giving 20 + 10 = 3 steps, which is odd. Since 7
                // > 2, bottom gets 10 more, and the margins become 20 and 20.
                if ((topMargin + topExtra + bottomMargin + bottomExtra) / this.owner.gridSpacing % 2 == 1)
                {
                    if (topExtra <= bottomExtra)
                    {
                        topExtra += this.owner.gridSpacing;
                    }
                    else
                    {
                        bottomExtra += this.owner.gridSpacing;
                    }
                }
                int leftExtra;
                if (leftMargin % this.owner.gridSpacing == 0)
                {
                    leftExtra = 0;
                }
                else
                {
                    leftExtra = this.owner.gridSpacing - leftMargin % this.owner.gridSpacing;
                }
                int rightExtra;
                if (rightMargin % this.owner.gridSpacing == 0)
                {
                    rightExtra = 0;
                }
                else
                {
                    rightExtra = this.owner.gridSpacing - rightMargin % this.owner.gridSpacing;
                }
                // Applies the same evening rule to left plus right, with left winning ties.
                if ((leftMargin + leftExtra + rightMargin + rightExtra) / this.owner.gridSpacing % 2 == 1)
                {
                    if (leftExtra <= rightExtra)
                    {
                        leftExtra += this.owner.gridSpacing;
                    }
                    else
                    {
                        rightExtra += this.owner.gridSpacing;
                    }
                }
                this.margins[0] = topMargin + topExtra;
                this.margins[1] = bottomMargin + bottomExtra;
                this.margins[2] = leftMargin + leftExtra;
                this.margins[3] = rightMargin + rightExtra;
                this.originalSize = this.owner.graph.lh(node);
            }
            
            /// <summary>
            /// a, h, c and b return the top, bottom, left and right margins; H() and YCh both read
            /// them in that meaning.
            /// </summary>
            [SpecialName]
            public int a()
            {
                return this.margins[0];
            }
            
            [SpecialName]
            public int h()
            {
                return this.margins[1];
            }
            
            [SpecialName]
            public int c()
            {
                return this.margins[2];
            }
            
            [SpecialName]
            public int b()
            {
                return this.margins[3];
            }
            
            /// <summary>
            /// Adds top and bottom to the node's current height, and left and right to its current
            /// width: a 40 by 30 node with margins 20, 20, 10, 10 gives 60 by 70. Because it starts
            /// from the present size, it gives the enlarged size only before enlargement, which is
            /// when O() calls it.
            /// </summary>
            [SpecialName]
            public Yp g()
            {
                RW nodeGraph = (RW) this.node.w;
                double width = nodeGraph.ll(this.node);
                double height = nodeGraph.lT(this.node);
                for (int i = 0; i < this.margins.Length; i++)
                {
                    if (i == 0 || i == 1)
                    {
                        height += this.margins[i];
                    }
                    else
                    {
                        width += this.margins[i];
                    }
                }
                return new Yp(width, height);
            }
            
            /// <summary>
            /// Does nothing when every margin is zero. Otherwise the location moves by the left and
            /// top margins, so (100, 50) with left 10 and top 20 becomes (110, 70). The original
            /// size is then restored.
            /// </summary>
            public void H()
            {
                if (!this.t())
                {
                    return;
                }
                Yb location = this.owner.graph.lW(this.node);
                Yb restoredLocation = new Yb(location.D + this.c(), location.i + this.a());
                this.owner.graph.S(this.node, this.originalSize);
                this.owner.graph.U(this.node, restoredLocation);
                Rq outEdges = this.node.yI();
                while (outEdges.h)
                {
                    Yh edge = outEdges.S;
                    Yb sourcePoint = (Yb) this.owner.sourcePoints.j((object) edge);
                    Yia sourceSide = (Yia) this.owner.sourceSides.j((object) edge);
                    // A w end shifts by the top margin, G by the bottom, bxv by the left and X by
                    // the right; a side matching none of these leaves the end as recorded.
                    if (sourceSide.Wx(Yia.w))
                    {
                        this.owner.graph.l(edge, new Yb(sourcePoint.D, sourcePoint.i + this.a()));
                    }
                    else if (sourceSide.Wx(Yia.G))
                    {
                        this.owner.graph.l(edge, new Yb(sourcePoint.D, sourcePoint.i - this.h()));
                    }
                    else if (sourceSide.Wx(Yia.bxv))
                    {
                        this.owner.graph.l(edge, new Yb(sourcePoint.D + this.c(), sourcePoint.i));
                    }
                    else if (sourceSide.Wx(Yia.X))
                    {
                        this.owner.graph.l(edge, new Yb(sourcePoint.D - this.b(), sourcePoint.i));
                    }
                    outEdges.G();
                }
                Rq inEdges = this.node.yK();
                while (inEdges.h)
                {
                    Yh edge = inEdges.S;
                    Yb targetPoint = (Yb) this.owner.targetPoints.j((object) edge);
                    Yia targetSide = (Yia) this.owner.targetSides.j((object) edge);
                    // Target ends get the same shifts as source ends, but are passed to graph.w
                    // instead of graph.l.
                    if (targetSide.Wx(Yia.w))
                    {
                        this.owner.graph.w(edge, new Yb(targetPoint.D, targetPoint.i + this.a()));
                    }
                    else if (targetSide.Wx(Yia.G))
                    {
                        this.owner.graph.w(edge, new Yb(targetPoint.D, targetPoint.i - this.h()));
                    }
                    else if (targetSide.Wx(Yia.bxv))
                    {
                        this.owner.graph.w(edge, new Yb(targetPoint.D + this.c(), targetPoint.i));
                    }
                    else if (targetSide.Wx(Yia.X))
                    {
                        this.owner.graph.w(edge, new Yb(targetPoint.D - this.b(), targetPoint.i));
                    }
                    inEdges.G();
                }
            }
            
            /// <summary>
            /// The size captured at construction, before enlargement.
            /// </summary>
            [SpecialName]
            public Yp d()
            {
                return this.originalSize;
            }
            
            /// <summary>
            /// True if any margin is positive; H() uses it to skip nodes whose margins all rounded
            /// to zero.
            /// </summary>
            public bool t()
            {
                for (int i = 0; i < this.margins.Length; i++)
                {
                    if (this.margins[i] > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
