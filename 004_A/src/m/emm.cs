using System;
using System.Collections.Generic;
using zaldaNia.jalsaTro.Algorithms;
using System.Diagnostics.CodeAnalysis;

namespace m {
public partial class eBv : emm {
    /// <summary>
    /// Key shared by PL and both context classes. PM stores a per-node map under it on the graph,
    /// du removes that map again, and PL returns no context for a node the map already holds.
    /// </summary>
    public static readonly object J = "LayeredNodePlacer.DP_KEY_DISTANCE_TO_PARENT_MAP";
    private emm.RAz rootAlignment = emm.RAz.ccy;
    private bool polylineLabeling;
    private bool dendrogramStyle;
    private object key;
    /// <summary>
    /// CreateLayer copies this into each new Layer, where Layer.Add multiplies l.g() by it.
    /// Changing it affects only layers created afterwards.
    /// </summary>
    private double verticalAlignment = 0.5;
    private double busAlignment = 0.3;
    /// <summary>
    /// DistanceBetween reads this field live, once per index step. CreateLayer copies it into each
    /// Layer as that layer's own spacing, so later changes do not reach existing layers.
    /// </summary>
    private double layerSpacing = 40.0;
    /// <summary>
    /// Stored as an int and exposed as eBT through Q. AssignConnectors does nothing while it is 0.
    /// </summary>
    private int routingStyle;
    /// <summary>
    /// The key is compared with each placer's E in AssignLayers. Layering continues below a node
    /// only when that node's placer is an eBv with an equal key.
    /// </summary>
    public eBv(emm.RAY axis, object key) : base(axis) {
        this.key = key;
    }
    /// <summary>
    /// Every instance built this way gets the same string key, so such placers continue each
    /// other's layers in AssignLayers.
    /// </summary>
    public eBv() : this(emm.RAY.y, "TheDefaultKey") {
    }
    /// <summary>
    /// PL reads this flag to pick DendrogramContext when true and LayerContext when false.
    /// </summary>
    public virtual bool H {
        get { return dendrogramStyle; }
        set { this.dendrogramStyle = value; }
    }
    protected override iL Md(WC n) {
        return iL.N;
    }
    /// <summary>
    /// The result is the start layer's below, plus the end layer's above, plus one layerSpacing per
    /// index step, plus the above and below of every layer strictly between them. Example: start
    /// index 0 with below 10, end index 2 with above 5, layer 1 with above 3 and below 4, spacing
    /// 40 gives 10 + 5 + 80 + 3 + 4 = 102. Equal indexes run the loop zero times and give
    /// start.below + end.above.
    /// </summary>
    private double DistanceBetween(eBv.Layer startLayer, eBv.Layer endLayer) {
        double sum = startLayer.GetBelow() + endLayer.GetAbove() + (endLayer.GetIndex() - startLayer.GetIndex()) * this.layerSpacing;
        eBv.LayerList layers = startLayer.GetLayerList();
        for (int i = startLayer.GetIndex() + 1; i < endLayer.GetIndex(); i++) {
            eBv.Layer l = layers.GetLayer(i);
            sum = sum + l.GetBelow() + l.GetAbove();
        }
        return sum;
    }
    private bool IsRoutingStyleOne() {
        return this.routingStyle == 1;
    }
    /// <summary>
    /// Nothing happens unless routingStyle is nonzero and n.m is non-null. The node placement
    /// policy (0 to 3) and the sbyte taken from placement.x then select which calls are made on
    /// cell. For a policy outside 0 to 3, cell is left alone but box.HB still runs.
    /// </summary>
    private void AssignConnectors(WC n, sbyte nodePlacementPolicy, emp box) {
        if (this.routingStyle != 0) {
            if (n.m != null) {
                xW placement = this.m(n);
                emO.RAU cell = r(n, box);
                // The value is narrowed to sbyte before both switch levels test it.
                sbyte position = (sbyte) placement.x;
                switch (nodePlacementPolicy) {
                case 0:
                    switch (position) {
                    case 1:
                        break;
                    case 2:
                        cell.C(0, true);
                        cell.Y(0, true);
                        break;
                    case 3:
                        break;
                    case 4:
                        cell.p(0, true);
                        break;
                    default:
                        // Under policy 0, only position 8 acts among the values not listed.
                        if (position == 8) {
                            cell.Y(0, true);
                        }
                        break;
                    }
                    break;
                case 1:
                    switch (position) {
                    case 1:
                        cell.A(1, true);
                        break;
                    case 2:
                        cell.C(0, true);
                        break;
                    case 3:
                        break;
                    case 4:
                        break;
                    default:
                        if (position == 8) {
                            cell.Y(0, true);
                            cell.A(1, true);
                        }
                        break;
                    }
                    break;
                case 2:
                    switch (position) {
                    case 1:
                        cell.A(0, true);
                        cell.Y(1, true);
                        break;
                    case 2:
                        cell.C(0, true);
                        cell.Y(1, true);
                        break;
                    case 4:
                        cell.p(1, true);
                        break;
                    // Under policy 2, every position other than 1, 2 and 4, including 3 and 8,
                    // ends up here and calls Y(1, true).
                    default:
                        cell.Y(1, true);
                        break;
                    }
                    break;
                // Policy 3 has no default branch, so position 8 and other unlisted values leave
                // cell unchanged.
                case 3:
                    switch (position) {
                    case 1:
                        cell.A(0, true);
                        break;
                    case 2:
                        cell.C(0, true);
                        break;
                    case 3:
                        break;
                    case 4:
                        cell.p(0, true);
                        cell.A(1, true);
                        break;
                    }
                    break;
                }
                // This runs once the guards pass, for every policy and position, including the
                // ones that made no call on cell.
                box.HB();
            }
        }
    }
    /// <summary>
    /// When the J map already has an entry for n, an earlier layered pass has placed n, and the
    /// method returns null instead of a context. Otherwise the new context is built for n and given
    /// ccp as its spacing.
    /// </summary>
    public override iT PL(Jz layout, TK g, WC n) {
        WH distanceMap = g.Pt(eBv.J);
        if (distanceMap != null && distanceMap.U(n) != null) {
            return null;
        } else {
            iT context;
            if (!this.dendrogramStyle) {
                eBv.LayerContext layerContext = new eBv.LayerContext(this, layout, g, n);
                layerContext.SetSpacing(this.ccp);
                context = layerContext;
            } else {
                eBv.DendrogramContext dendrogramContext = new eBv.DendrogramContext(this, layout, g, n);
                dendrogramContext.SetSpacing(this.ccp);
                context = dendrogramContext;
            } return context;
        }
    }
    public virtual emm.RAz u {
        get {
            return this.rootAlignment;
        }
        set { this.rootAlignment = value; }
    }
    public virtual double w {
        get {
            return this.verticalAlignment;
        }
        set { this.verticalAlignment = value; }
    }    
    public virtual object E {
        get {
            return this.key;
        }
    }
    public virtual double c {
        get {
            return this.layerSpacing;
        }
        set { this.layerSpacing = value; }
    }
    /// <summary>
    /// The getter casts the stored int back to eBT. The setter stores any cast value without a
    /// range check.
    /// </summary>
    public virtual eBT Q {
        get {
            return ((eBT) this.routingStyle);
        }
        set { this.routingStyle = (int) value; }
    }
    public virtual double N {
        get {
            return this.busAlignment;
        }
        set { this.busAlignment = value; }
    }
    public virtual bool R {
        get {
            return this.polylineLabeling;
        }
        set { this.polylineLabeling = value; }
    }
    /// <summary>
    /// Layers are kept in index order with no gaps. layers.u is used as the count, and CreateLayer
    /// accepts only an index equal to it. Example: with two layers, CreateLayer(2) succeeds and
    /// CreateLayer(3) throws.
    /// </summary>
    internal sealed class LayerList {
        private WU layers = new Wz();
        private TK graph;
        private double spacing;
        private readonly eBv owner;
        internal LayerList(eBv owner, TK tmpGraph) {
            this.owner = owner;
            this.graph = tmpGraph;
        }
        internal eBv.Layer CreateLayer(int layerIndex) {
            if (layers.u != layerIndex) {
                throw new System.InvalidOperationException("Cannot try to create layer with index " + layerIndex + ". First create layer " + layers.u);
            }
            eBv.Layer l = new eBv.Layer(layerIndex, this);
            l.SetSpacing(owner.layerSpacing);
            l.SetAlignment(owner.verticalAlignment);
            layers.Add(l);
            return l;
        }
        /// <summary>
        /// An index at or beyond the count yields null instead of throwing.
        /// </summary>
        internal eBv.Layer GetLayer(int index) {
            if (layers.u > index) {
                return (eBv.Layer) layers.I(index);
            }
            return null;
        }
        /// <summary>
        /// Creation goes through CreateLayer, so an index more than one past the end throws.
        /// GetNext asks only for index + 1 of an existing layer, which is at most the count, so
        /// GetNext always succeeds.
        /// </summary>
        internal eBv.Layer GetOrCreateLayer(int layerIndex) {
            if (layers.u <= layerIndex) {
                return CreateLayer(layerIndex);
            }
            return (eBv.Layer) layers.I(layerIndex);
        }
        internal TK GetGraph() {
            return this.graph;
        }
        internal double GetSpacing() {
            return spacing;
        }
        internal void SetSpacing(double x) {
            this.spacing = x;
        }
        internal WU GetLayers() {
            return layers;
        }
    }
    /// <summary>
    /// above and below start at 0 and only ever grow. Each holds the largest value any added node
    /// produced on its side, so negative values from small nodes never lower them.
    /// </summary>
    internal sealed class Layer {
        private int index;
        private eBv.LayerList layerList;
        private Wp nodes = new Wp();
        private double spacing;
        private double above;
        private double below;
        private double alignment;
        internal Layer(int layerIndex, eBv.LayerList layerList) {
            this.layerList = layerList;
            this.index = layerIndex;
        }
        internal void Add(WC n, emp box, emm.RAY axis) {
            nodes.Add(n);
            ems l = new ems(axis.U(), this.layerList.GetGraph().PW(n));
            // Example: with l.f() = 100, l.g() = 30 and alignment 0.5, this gives 115. With
            // box.Hq() = 90 and box.w() = 150, the node contributes 25 above and 35 below.
            double distanceFromLayerCenter = l.f() + l.g() * this.alignment;
            double spaceAboveNode = distanceFromLayerCenter - box.Hq();
            double spaceBelowNode = box.w() - distanceFromLayerCenter;
            if (spaceAboveNode > above) {
                above = spaceAboveNode;
            }
            if (spaceBelowNode > below) {
                below = spaceBelowNode;
            }
        }
        /// <summary>
        /// This overload builds the box from layout.yd(n) itself. It adds i to the space above and
        /// iNext to the space below before comparing. It does not add n to nodes.
        /// </summary>
        internal void Add(WC n, Jz layout, emm.RAY axis, double i, double iNext) {
            Jz.Sz cell = layout.yd(n);
            emp box = new emp(axis, cell);
            ems l = new ems(axis.U(), this.layerList.GetGraph().PW(n));
            double distanceFromLayerCenter = l.f() + l.g() * this.alignment;
            double spaceAboveNode = distanceFromLayerCenter - box.Hq() + i;
            double spaceBelowNode = box.w() - distanceFromLayerCenter + iNext;
            if (spaceAboveNode > above) {
                above = spaceAboveNode;
            }
            if (spaceBelowNode > below) {
                below = spaceBelowNode;
            }
        }
        internal double GetAbove() {
            return above;
        }
        internal double GetBelow() {
            return below;
        }
        internal Wp GetNodes() {
            return nodes;
        }
        internal int GetIndex() {
            return index;
        }
        internal eBv.LayerList GetLayerList() {
            return layerList;
        }
        public double GetAlignment() {
            return this.alignment;
        }
        public void SetAlignment(double v) {
            this.alignment = v;
        }
        /// <summary>
        /// If this is the deepest layer, the next one is created here. Calling this only to
        /// measure, as GetDistanceToNext does, still lengthens the list.
        /// </summary>
        internal eBv.Layer GetNext() {
            return GetLayerList().GetOrCreateLayer(this.index + 1);
        }
        /// <summary>
        /// Example: below 12, spacing 40 and the next layer's above 8 give 60. A next layer created
        /// just now has above 0, so the result is then below + spacing.
        /// </summary>
        public double GetDistanceToNext() {
            eBv.Layer nextLayer = GetNext();
            double nextSideDist = nextLayer.GetAbove();
            return GetBelow() + spacing + nextSideDist;
        }
        public double GetSpacing() {
            return spacing;
        }
        public void SetSpacing(double v) {
            this.spacing = v;
        }
    }
    internal sealed partial class DendrogramContext : iT {
        private Jz layout;
        private TK graph;
        private WC treeRoot;
        private WC root;
        private WR layerMap;
        private int treeRootDepth;
        private int rootDepth;
        private double spacing;
        private readonly eBv owner;
        /// <summary>
        /// Records the values the depths map holds for treeRoot and for mN, after BR.D has filled
        /// that map for the graph.
        /// </summary>
        internal DendrogramContext(eBv owner, Jz layout, TK gS, WC mN) {
            this.owner = owner;
            this.layout = layout;
            this.graph = gS;
            this.root = mN;
            WR depths = gS.VP();
            this.treeRoot = BR.Z(gS);
            BR.D(gS, depths);
            this.treeRootDepth = depths.L(this.treeRoot);
            this.rootDepth = depths.L(mN);
        }
        #region iT Members

        /// <summary>
        /// layerMap is set only when this context created the J map. The map passed to E is
        /// whichever one is registered on the graph, possibly one created by another context.
        /// </summary>
        public void PM(Tv tUpdate, Tv bUpdate, Tv parentBUpdate) {
            if (this.graph.Pt(eBv.J) == null) {
                this.layerMap = this.graph.VP();
                this.graph.j(eBv.J, this.layerMap);
            }
            this.E((WR) this.graph.Pt(eBv.J), tUpdate);
        }

        /// <summary>
        /// Only the context that created the J map removes it. Contexts that reused an existing map
        /// leave it in place.
        /// </summary>
        public void du() {
            if (layerMap != null) {
                this.graph.ra(layerMap);
                this.graph.rI(eBv.J);
            }
        }
        #endregion
        #region setter/getter
        public double GetSpacing() {
            return this.spacing;
        }
        public void SetSpacing(double v) {
            this.spacing = v;
        }
        #endregion
        private sealed class RootCollector : pf {
            private readonly Wp roots;
            public RootCollector(Wp roots) {
                this.roots = roots;
            }
            /// <summary>
            /// Each callback hands firstRoot to roots. The two size arguments are ignored.
            /// </summary>
            protected override void Q(WC firstRoot, int subgraphSize, int subgraphNodeCount) {
                this.roots.x(firstRoot);
            }
        }
    }
    internal sealed class LayerContext : iT {
        private Jz layout;
        private readonly TK graph;
        private readonly WC root;
        private double spacing;
        private WR layerMap;
        private readonly eBv owner;
        internal LayerContext(eBv owner, Jz layout, TK gS, WC mN) {
            this.owner = owner;
            this.layout = layout;
            this.graph = gS;
            this.root = mN;
        }
        /// <summary>
        /// Mirrors DendrogramContext.PM, except that the registered map goes to AssignLayers along
        /// with tUpdate as the placer map.
        /// </summary>
        public void PM(Tv tUpdate, Tv bUpdate, Tv parentBUpdate) {
            if (this.graph.Pt(eBv.J) == null) {
                this.layerMap = this.graph.VP();
                this.graph.j(eBv.J, this.layerMap);
            }
            this.AssignLayers((WR) this.graph.Pt(eBv.J), tUpdate);
        }
        /// <summary>
        /// Works through a list seeded with root. Each node taken is put in the layer after its
        /// parent's layer and recorded in nodeLayerMap. Its children are queued only if its own
        /// placer is an eBv with an equal key. A parent is recorded before its children are queued,
        /// so the lookup at the parent step always finds a layer for them. placers must be a WH,
        /// because it is cast to one.
        /// </summary>
        internal eBv.LayerList AssignLayers(WR nodeLayerMap, Tv placers) {
            eBv.LayerList layers = new eBv.LayerList(this.owner, this.graph);
            layers.SetSpacing(spacing);
            Wp processedNodes = new Wp();
            processedNodes.Add(this.root);
            while (processedNodes.u > 0) {
                WC cNode = processedNodes.o();
                eBv.Layer layer;
                // Only the first node taken can reach the else branch successfully, because
                // CreateLayer(0) throws once layer 0 exists.
                if (cNode != root && cNode.m != null) {
                    WC parentOfCNode = cNode.m.c;
                    eBv.Layer parentLayer = (eBv.Layer) nodeLayerMap.U(parentOfCNode);
                    layer = parentLayer.GetNext();
                } else {
                    layer = layers.CreateLayer(0);
                }
                Jz.Sz cell = layout.yd(cNode);
                emp box = new emp(this.owner.ccr, cell);
                layer.Add(cNode, box, this.owner.ccr);
                // The layer is recorded before any child is queued, because each child later reads
                // its parent's layer from this map.
                nodeLayerMap.U(cNode, layer);
                object placer = ((WH) placers).U(cNode);
                // object.Equals also matches two null keys. A node whose placer differs is still
                // given a layer, but its children are not queued, so the pass stops at that node.
                if (placer is eBv && object.Equals(this.owner.E, ((eBv) placer).E)) {
                    for (Wv edge = cNode.E; edge != null; edge = edge.S) {
                        processedNodes.Add(edge.M);
                    }
                }
            }
            return layers;
        }
        public void du() {
            if (layerMap != null) {
                this.graph.ra(layerMap);
                this.graph.rI(eBv.J);
            }
        }
        #region setter/getter
        public double GetSpacing() {
            return this.spacing;
        }
        public void SetSpacing(double v) {
            this.spacing = v;
        }
        #endregion
    }
}
public class eBO : emm {
    /// <summary>
    /// GridOrderComparer looks up per-node order values on the graph under this key.
    /// </summary>
    public static readonly object w = "y.layout.tree.GridNodePlacer.GRID_DPKEY";
    private emm.RAz alignment;
    #region Constructors - explicit c'tors
    public eBO() : this(emm.RAY.y) {
    }
    public eBO(emm.RAY axis) : this(axis, emm.RAz.p) {
    }
    public eBO(emm.RAY axis, emm.RAz alignment) : base(axis) {
        this.alignment = alignment;
    }
    #endregion
    protected override iL Md(WC n) {
        return iL.N;
    }
    private eH CreateRange(double defaultVal) {
        return new eH(double.MinValue, double.MaxValue, defaultVal);
    }
    /// <summary>
    /// Each call returns a new comparer bound to this placer, so it uses the placer's current ccr.
    /// </summary>
    public override System.Collections.IComparer BP() {
        return new eBO.GridOrderComparer(this);
    }
    private sealed class GridOrderComparer : System.Collections.IComparer {
        private readonly eBO owner;
        public GridOrderComparer(eBO owner) {
            this.owner = owner;
        }
        /// <summary>
        /// Both arguments are edges, and their M nodes are compared. The int from the w map decides
        /// first: example, 2 against 5 gives -1. Missing entries and a missing map both fall
        /// through to the coordinate step, which compares only the y of the two points after emm.m
        /// maps them with owner.ccr.
        /// </summary>
        public int Compare(object puObj, object puObj2) {
            WC n1 = ((Wv) puObj).M;
            WC n2 = ((Wv) puObj2).M;
            Graph g = n1.p;
            WH orders = g.Pt(eBO.w);
            if (orders == null) {
                orders = new eBO.ZeroOrderMap();
            }
            int order1 = orders.L(n1);
            int order2 = orders.L(n2);
            if (order1 != order2) {
                if (order1 < order2) {
                    return -1;
                }
                return 1;
            }
            // check coordinates
            TK gE = (TK) g;
            // The results of these two PW calls are discarded. Only wy and ww supply the points.
            gE.PW(n1);
            gE.PW(n2);
            ex p1 = new ex(gE.wy(n1), gE.ww(n1));
            ex p2 = new ex(gE.wy(n2), gE.ww(n2));
            p1 = emm.m(owner.ccr, p1);
            p2 = emm.m(owner.ccr, p2);
            // Equal positions compare as 0, including when a node is compared with itself.
            if (p1.y < p2.y) {
                return -1;
            } else if (p1.y > p2.y) {
                return 1;
            }
            return 0;
        }
    }
    /// <summary>
    /// Returns 0 for every key, so the order step always ties and the coordinates decide.
    /// </summary>
    private sealed class ZeroOrderMap : Tp {
        public override int L(object key) {
            return 0;
        }
    }
    /// <summary>
    /// Unlike eBv's version, this has no routing-style guard and acts whenever n.m is non-null.
    /// Under policy 2, the default branch calls Y(1) for position 8 and p(1) for every other
    /// unlisted value, including 3 and 4. Under policy 3, position 4 calls A(0, true). Policies
    /// outside 0 to 3 still reach box.HB.
    /// </summary>
    private void AssignConnectors(WC n, sbyte nodePlacementPolicy, emp box) {
        if (n.m != null) {
            xW placement = this.m(n);
            emO.RAU cell = r(n, box);
            sbyte position = (sbyte) placement.x;
            switch (nodePlacementPolicy) {
            case 0:
                switch (position) {
                case 1:
                    cell.A(0, true);
                    break;
                case 2:
                    cell.C(0, true);
                    break;
                case 3:
                    break;
                case 4:
                    break;
                default:
                    if (position == 8) {
                        cell.Y(0, true);
                        cell.A(1, true);
                    }
                    break;
                }
                break;
            case 1:
                switch (position) {
                case 1:
                    break;
                case 2:
                    cell.C(0, true);
                    cell.p(0, true);
                    break;
                case 3:
                    break;
                case 4:
                    cell.p(0, true);
                    break;
                default:
                    if (position == 8) {
                        cell.Y(0, true);
                    }
                    break;
                }
                break;
            case 2:
                switch (position) {
                case 1:
                    cell.A(0, true);
                    cell.Y(1, true);
                    break;
                case 2:
                    cell.C(0, true);
                    cell.p(1, true);
                    break;
                default:
                    if (position == 8) {
                        cell.Y(1, true);
                    } else {
                        cell.p(1, true);
                    }
                    break;
                }
                break;
            case 3:
                switch (position) {
                case 1:
                    cell.A(0, true);
                    break;
                case 2:
                    cell.C(0, true);
                    break;
                case 3:
                    break;
                case 4:
                    cell.p(0, true);
                    cell.A(0, true);
                    break;
                }
                break;
            }
            box.HB();
        }
    }
    /// <summary>
    /// Compares the edges' M nodes only by their int order values. Ties return 0 with no coordinate
    /// fallback, unlike GridOrderComparer.
    /// </summary>
    private sealed class OrderComparer : System.Collections.IComparer  {
        private readonly WH orders;
        public OrderComparer(WH currentOrders) {
            this.orders = currentOrders;
        }
        public int Compare(object xObj, object yObj) {
            WC xNode = ((Wv) xObj).M;
            WC yNode = ((Wv) yObj).M;
            int xOrder = this.orders.L(xNode);
            int yOrder = this.orders.L(yNode);
            if (xOrder != yOrder) {
                if (xOrder < yOrder) {
                    return -1;
                }
                return 1;
            }
            return 0;
        }
    }
    public virtual emm.RAz S {
        get {
            return this.alignment;
        }
        set { this.alignment = value; }
    }
}
public class eBm : RJ {
    /// <summary>
    /// Under this key, nodes are mapped to cfq or B. wy and ww test values with == against B, which
    /// is a reference comparison, so only the very object eBm.B marks a node vertical.
    /// </summary>
    public static readonly object u = "y.layout.tree.HVTreeLayouter.SUBTREE_ORIENTATION";
    public static readonly object cfq = "y.layout.tree.HVTreeLayouter.HORIZONTAL_SUBTREE";
    public static readonly object B = "y.layout.tree.HVTreeLayouter.VERTICAL_SUBTREE";
    /// <summary>
    /// Holds one SubtreeInfo per node. MeasureSubtree fills it, the Place methods read it, and RW
    /// releases it with ra after placement.
    /// </summary>
    private WR subtreeInfos;
    private zH treeInfo;
    protected TK K;
    private double horizontalSpacing = 10.0;
    private System.Collections.IComparer comparator;
    private double verticalSpacing = 10.0;
    public eBm() {
        Dx translator = base.K;
        if (translator is Cx) {
            ((Cx) translator).e = false;
        }
    }
    #region setter/getter
    public virtual double S {
        get {
            return horizontalSpacing;
        }
        set { this.horizontalSpacing = value; }
    }
    public virtual double V {
        get {
            return verticalSpacing;
        }
        set { this.verticalSpacing = value; }
    }
    #endregion
    /// <summary>
    /// The order of steps matters. K must be set before measuring, because wy, ww and the measure
    /// methods read it. Every node must be measured before PlaceSubtree reads its SubtreeInfo. The
    /// edges collected by BR.IJ are handed to Da.q one at a time after placement, until
    /// changedEdges.k is true.
    /// </summary>
    public override void RW(TK graphd) {
        if (!BR.w(graphd)) {
            throw new InvalidGraphStructureException("Graph is not a tree");
        }
        Da.w(graphd);
        this.K = graphd;
        Ws changedEdges = BR.IJ(graphd);
        this.treeInfo = new zH(graphd);
        WC root = treeInfo.b();
        subtreeInfos = graphd.VP();
        MeasureSubtree(root);
        PlaceSubtree(root);
        graphd.ra(subtreeInfos);
        while (!changedEdges.k) {
            Da.q(graphd.PM(changedEdges.w()));
        }
    }
    public override bool RV(TK g) {
        return BR.w(g);
    }
    /// <summary>
    /// True only when the orientation map exists and holds B for v. ww is its exact complement, so
    /// PlaceSubtree and MeasureSubtree always take one of their two branches.
    /// </summary>
    protected virtual bool wy(WC v) {
        WH orientations = this.K.Pt(eBm.u);
        return orientations != null && orientations.U(v) == eBm.B;
    }
    /// <summary>
    /// Every node that the map does not mark B counts as horizontal, as with no map at all.
    /// </summary>
    protected virtual bool ww(WC v) {
        WH orientations = this.K.Pt(eBm.u);
        return orientations == null || orientations.U(v) != eBm.B;
    }
    internal virtual void PlaceSubtree(WC v) {
        if (wy(v)) {
            PlaceVerticalSubtree(v);
        } else if (ww(v)) {
            PlaceHorizontalSubtree(v);
        }
    }
    /// <summary>
    /// Recurses through the measure methods, so children are measured before their parent's totals
    /// are formed. The recursion depth equals the tree depth.
    /// </summary>
    internal virtual void MeasureSubtree(WC v) {
        if (wy(v)) {
            MeasureVerticalSubtree(v);
        } else if (ww(v)) {
            MeasureHorizontalSubtree(v);
        }
    }
    /// <summary>
    /// When treeInfo.vv(v) is false, the children's widths are summed along one axis and their
    /// heights are maxed on the other. Example: a 30x20 node with children of 40x20 and 50x60 and
    /// both spacings at 10 gives width 30 + 50 + 60 = 140 and height 20 + 10 + 60 = 90. Spacing is
    /// added after every child, including the last.
    /// </summary>
    internal virtual void MeasureHorizontalSubtree(WC v) {
        eBm.SubtreeInfo info = new eBm.SubtreeInfo();
        info.Width = K.wd(v);
        info.Height = K.wu(v);
        subtreeInfos.U(v, info);
        if (!treeInfo.vv(v)) {
            double subtreeHalfExtent = 0.0;
            double subtreeChildrenLength = 0.0;
            WB children = wj(v);
            while (children.Q) {
                WC child = children.f;
                MeasureSubtree(child);
                eBm.SubtreeInfo childInfo = (eBm.SubtreeInfo) subtreeInfos.U(child);
                subtreeHalfExtent = Math.Max(subtreeHalfExtent, childInfo.Height);
                subtreeChildrenLength = subtreeChildrenLength + childInfo.Width + horizontalSpacing;
                children.L();
            }
            info.Height = info.Height + verticalSpacing + subtreeHalfExtent;
            info.Width = info.Width + subtreeChildrenLength;
        }
    }
    /// <summary>
    /// The mirror of the horizontal case: child heights are summed and child widths are maxed.
    /// Example: a 30x20 node with children of 40x20 and 50x60 and both spacings at 10 gives width
    /// 30 + 10 + 50 = 90 and height 20 + 30 + 70 = 120.
    /// </summary>
    internal virtual void MeasureVerticalSubtree(WC v) {
        eBm.SubtreeInfo info = new eBm.SubtreeInfo();
        info.Width = K.wd(v);
        info.Height = K.wu(v);
        subtreeInfos.U(v, info);
        if (!treeInfo.vv(v)) {
            double subtreeHalfExtent = 0.0;
            double subtreeChildrenLength = 0.0;
            WB children = wj(v);
            while (children.Q) {
                WC child = children.f;
                MeasureSubtree(child);
                eBm.SubtreeInfo childInfo = (eBm.SubtreeInfo) subtreeInfos.U(child);
                subtreeHalfExtent = Math.Max(subtreeHalfExtent, childInfo.Width);
                subtreeChildrenLength = subtreeChildrenLength + childInfo.Height + verticalSpacing;
                children.L();
            }
            info.Width = info.Width + horizontalSpacing + subtreeHalfExtent;
            info.Height = info.Height + subtreeChildrenLength;
        }
    }
    /// <summary>
    /// When a comparator is set, it is handed to root.Vb before Yq is called, so the measure loops
    /// see the children in the resulting order.
    /// </summary>
    protected virtual WB wj(WC root) {
        if (comparator != null) {
            root.Vb(comparator);
        }
        return root.Yq();
    }
    public virtual System.Collections.IComparer Y {
        get {
            return comparator;
        }
        set { this.comparator = value; }
    }
    internal sealed class SubtreeInfo {
        internal double Width;
        internal double Height;
    }
    /// <summary>
    /// Children are positioned one after another. Their first coordinate argument is fixed at
    /// K.wy(v) + K.wd(v) + horizontalSpacing. The second starts at K.ww(v) + K.wu(v) +
    /// verticalSpacing and grows by each child's subtree Height plus verticalSpacing. Example:
    /// K.ww(v) = 0, K.wu(v) = 30 and spacing 10 give 40 for the first child; a first child Height
    /// of 50 moves the second to 100.
    /// </summary>
    internal virtual void PlaceVerticalSubtree(WC v) {
        eBm.SubtreeInfo info = (eBm.SubtreeInfo) subtreeInfos.U(v);
        double rootCenterY = K.ww(v) + K.wu(v) + verticalSpacing;
        double rootCenterX = K.wy(v) + K.wd(v) + horizontalSpacing;
        Wm m = v.Yg();
        while (m.Q) {
            Wv inEdge = m.M;
            WC child = inEdge.M;
            eBm.SubtreeInfo childInfo = (eBm.SubtreeInfo) subtreeInfos.U(child);
            // The child is positioned before PlaceSubtree recurses, so its own children are offset
            // from its new position.
            K.e(child, rootCenterX, rootCenterY);
            rootCenterY = rootCenterY + childInfo.Height + verticalSpacing;
            PlaceSubtree(child);
            Ds edgeLayout = K.PM(inEdge);
            edgeLayout.gL();
            // This passes K.w(v) and K.m(child), whereas PlaceHorizontalSubtree passes K.w(child)
            // and K.m(v).
            edgeLayout.PO(K.w(v), K.m(child));
            m.L();
        }
    }
    /// <summary>
    /// Same walk as PlaceVerticalSubtree, but the second coordinate argument stays fixed and the
    /// first grows by each child's Width plus horizontalSpacing.
    /// </summary>
    internal virtual void PlaceHorizontalSubtree(WC v) {
        eBm.SubtreeInfo info = (eBm.SubtreeInfo) subtreeInfos.U(v);
        double rootCenterY = K.ww(v) + K.wu(v) + verticalSpacing;
        double rootCenterX = K.wy(v) + K.wd(v) + horizontalSpacing;
        Wm m = v.Yg();
        while (m.Q) {
            Wv inEdge = m.M;
            WC child = inEdge.M;
            eBm.SubtreeInfo childInfo = (eBm.SubtreeInfo) subtreeInfos.U(child);
            K.e(child, rootCenterX, rootCenterY);
            rootCenterX = rootCenterX + childInfo.Width + horizontalSpacing;
            PlaceSubtree(child);
            Ds edgeLayout = K.PM(inEdge);
            edgeLayout.gL();
            edgeLayout.PO(K.w(child), K.m(v));
            m.L();
        }
    }
}
public class eBp : System.Collections.IComparer, WD.pv {
    public static readonly object u = "y.layout.tree.TreeLayouter.NODE_ORDER_DPKEY";
    /// <summary>
    /// Compares the M nodes of two edges by the objects the u map holds for them. With no map,
    /// everything ties. A comparable value sorts after a non-comparable one. Example: x comparable
    /// and y null gives 1; neither comparable gives 0.
    /// </summary>
    public virtual int Compare(object xObj, object yObj) {
        WC xNode = ((Wv) xObj).M;
        WC yNode = ((Wv) yObj).M;
        WH nodeOrders = xNode.p.Pt(eBp.u); if (nodeOrders == null) return 0;
        object cObject1 = nodeOrders.U(xNode);
        object cObject2 = nodeOrders.U(yNode);
        if (cObject1 is System.IComparable) {
            if (cObject2 is System.IComparable) return ((System.IComparable) cObject1).CompareTo(cObject2);
            return 1;
        }
        if (cObject2 is System.IComparable) return -1; else return 0;
    }
    #region Constructors - explicit c'tors
    public eBp() {
    }
    #endregion
}
public partial class eBB : RJ {
    public virtual bool L {
        get {
            return groupLeaves;
        }
        set { this.groupLeaves = value; }
    }
    public virtual eBK Y {
        get {
            return ((eBK) this.policy);
        }
        // Only the values 0 to 5 are stored. Any other value throws ArgumentException and leaves
        // the policy unchanged.
        set {
            sbyte newPolicy = (sbyte) value;
            switch (newPolicy) {
            case 0:
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
                this.policy = newPolicy;
                break;
            default:
                throw new System.ArgumentException("Invalid policy: " + newPolicy);
            }
        }
    }
    private sbyte GetDefaultPolicy() {
        // this.K is the property that returns traversal, so traversal 0 yields 3 and any other
        // traversal yields 1.
        if ((int) this.K == 0) {
            return 3;
        } else {
            return 1;
        }
    }
    public virtual bool A {
        get {
            return this.stateFlag;
        }
    }
    /// <summary>
    /// A non-tree throws. Graphs that need the generic layout go to KW and return. All others run
    /// Kh and then DC().gR.
    /// </summary>
    public override void RW(TK g) {
        if (!RV(g)) {
            throw new InvalidGraphStructureException("Graph is not a tree");
        }
        if (this.RequiresGenericLayout(g)) {
            this.KW(g);
            return;
        }
        this.Kh(g);
        new DC().gR(g);
    }
    private bool RequiresGenericLayout(TK g) {
        // The alignments are compared exactly against 0.5 and 0.3. Since the policy setter allows
        // only 0 to 5 and the field starts at 0, this is false only with policy 5 and groupLeaves
        // set. Orientation y, both labeling flags off, KQ false, verticalAlignment 0.5, and
        // busAlignment 0.3 whenever traversal is 1 must also all hold.
        return (!(orientation == emm.RAY.y)) || integratedNodeLabeling || integratedLabeling || this.KQ(g) || this.verticalAlignment != 0.5 || (this.traversal == 1 && this.busAlignment != 0.3) || (this.policy >= 0 && this.policy <= 4) || (this.policy == 5 && !this.groupLeaves);
    }
    /// <summary>
    /// this.u reads integratedLabeling, so edges never count as labeled while it is off. A missing
    /// map or a null array also gives false.
    /// </summary>
    private bool HasLabels(Wv e, Graph g) {
        WH labelMap = g.Pt(m.Kv.c);
        if (!this.u || labelMap == null) {
            return false;
        }
        KH[] labels = (KH[]) labelMap.U(e); if (labels != null) return labels.Length > 0;
        return false;
    }
    public virtual System.Collections.IComparer o {
        get {
            return this.comparator;
        }
        set { this.comparator = value; }
    }
    public virtual eBD k {
        get {
            return ((eBD) this.routing);
        }
        set { this.routing = (int) value; }
    }
    public virtual eBx K {
        get {
            return ((eBx) traversal);
        }
        set { this.traversal = (int) value; }
    }
    public virtual double F {
        get {
            return busSpacing;
        }
        set { this.busSpacing = value; }

    }
    public virtual double a {
        get {
            return layerSpacing;
        }
        set { this.layerSpacing = value; }
    }
    public virtual bool G {
        get {
            return integratedNodeLabeling;
        }
        set {
            this.integratedNodeLabeling = value;
            UpdateLabelTranslator();
        }
    }
    public virtual bool u {
        get {
            return this.integratedLabeling;
        }
        set { this.integratedLabeling = value; UpdateLabelTranslator(); }
    }
    /// <summary>
    /// Both G and u call this after storing their flag, and it reads both fields, so the result
    /// does not depend on which flag was set last. A new Je is assigned on every call with either
    /// flag on. S and J follow integratedLabeling, h follows integratedNodeLabeling, and x records
    /// whether either flag is on.
    /// </summary>
    private void UpdateLabelTranslator() {
        if (this.integratedLabeling || this.integratedNodeLabeling) {
            this.g = new Je();
            Dx c = this.g;
            if (!(c is Je)) throw new System.InvalidOperationException("No LabelLayoutTranslator registered"); 
            ((Je) c).S = integratedLabeling; 
            ((Je) c).J = integratedLabeling; 
            ((Je) c).h = integratedNodeLabeling;
            this.x = true;
        } else {
            this.x = false;
        }
    }
    public virtual double h {
        get {
            return this.busAlignment;
        }
        set { this.busAlignment = value; }
    }
    public virtual double b {
        get {
            return this.verticalAlignment;
        }
        set { this.verticalAlignment = value; }
    }
    public virtual emm.RAY w {
        get {
            return this.orientation;
        }
        set { this.orientation = value; }
    }
    private sealed class LabelAwareLayout : Jz {
        private double labelDistance = 2.0;
        private readonly eBB owner;
        internal LabelAwareLayout(eBB owner) {
            this.owner = owner;
        }
        /// <summary>
        /// When the owner's integratedLabeling is on, the cell is passed to ld.o with labelDistance
        /// before being returned. Otherwise the base cell is returned unchanged.
        /// </summary>
        protected internal override Jz.Sz yd(WC n) {
            Jz.Sz c = base.yd(n);
            if (this.owner.integratedLabeling) {
                ema ld = new ema(n, this.bad);
                ld.o(c, 0, this.labelDistance, this.r());
            }
            return c;
        }
    }
    /// <summary>
    /// Starts at 0, which RequiresGenericLayout counts among policies 0 to 4.
    /// </summary>
    private sbyte policy;
    private System.Collections.IComparer comparator;
    private int routing;
    private int traversal;
    private bool stateFlag;
    private bool groupLeaves;
    private double busSpacing;
    private double layerSpacing;
    private bool integratedNodeLabeling;
    private bool integratedLabeling;
    private double busAlignment;
    private double verticalAlignment;
    private emm.RAY orientation;
    private sealed class BusPortAssigner : Jq {
        private readonly sbyte alignment;
        private readonly sbyte secondaryAlignment;
        internal BusPortAssigner(sbyte alignment, sbyte secondaryAlignment) {
            this.alignment = alignment;
            this.secondaryAlignment = secondaryAlignment;
        }
        /// <summary>
        /// For alignment 3, the side is chosen by alternating through the parent's Yg edges until
        /// reaching n. The first child gets 1, the second 2, the third 1 again. Side 1 offsets by
        /// +k() * 0.5 and side 2 by -k() * 0.5 along the first coordinate. Any other value offsets
        /// by -g() * 0.5 along the second. With alignment 3, n.m must be non-null, because
        /// directParent.c is read.
        /// </summary>
        protected void AssignPortOffset(WC n, TK prop, ems minLevelNodeSize) {
            Wv directParent = n.m;
            sbyte localAlignment = this.alignment;
            if (localAlignment == 3) {
                WC onTopOfNode = directParent.c;
                bool onLeftSide = true;
                Wm siblings = onTopOfNode.Yg();
                while (siblings.Q) {
                    Wv siblingsParentEdge = siblings.M;
                    if (siblingsParentEdge.M == n) {
                        break;
                    }
                    onLeftSide = !onLeftSide;
                    siblings.L();
                }
                if (onLeftSide) {
                    localAlignment = 1;
                } else {
                    localAlignment = 2;
                }
            }
            if (localAlignment == 1) {
                prop.k(directParent, new ex(minLevelNodeSize.k() * 0.5, 0.0));
            } else if (localAlignment == 2) {
                prop.k(directParent, new ex(0 - minLevelNodeSize.k() * 0.5, 0.0));
            } else {
                prop.k(directParent, new ex(0.0, 0 - minLevelNodeSize.g() * 0.5));
            }
        }
    }
}
}
