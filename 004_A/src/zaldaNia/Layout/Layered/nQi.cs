/*
 * Places the nodes of a tree in horizontal layers. ng gives each local root a processor: AbA, or
 * Abc when LeavesInLastLayer is set. It returns null instead when the map stored under
 * DistanceToParentKey already holds an entry for that root. Abc gives each node a layer: the root
 * goes to index 0, nodes with H of zero to the last index, and every other node to one above the
 * smallest index among its children; it records the layer in that map. AbN creates Abd layers
 * strictly in index order. Each layer widens its above and below extents to fit the shapes added
 * to it, and LayerDistance adds these extents and the spacing to get the gap between two layers.
 */
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

namespace zaldaNia.Layout.Layered
{
    public partial class nQi : neM
    {
        private neM.Amg rootAlignment;
        private bool polylineLabeling;
        private bool leavesInLastLayer;
        private object key;
        private int routingStyle;
        /// <summary>
        /// Fraction copied into each new layer's alignment. Abd.A adds g() times it to f() of the
        /// node's neQ, so with 0.5, f() = 10 and g() = 20 the reference value is 20.
        /// </summary>
        private double verticalAlignment = 0.5;
        private double busAlignment = 0.3;
        /// <summary>
        /// Gap between adjacent layers. LayerDistance adds it once per index step, and AbN copies
        /// it into each layer's own spacing when it creates the layer.
        /// </summary>
        private double layerSpacing = 40d;

        /// <summary>
        /// rootAlignment starts as neM.Amg.V; key is only stored and later returned by Key.
        /// </summary>
        public nQi(neM.AEX matrix, object key) : base(matrix)
        {
            rootAlignment = neM.Amg.V;
            this.key = key;
        }

        public nQi() : this(neM.AEX.I, "TheDefaultKey")
        {
        }

        public virtual bool LeavesInLastLayer
        {
            get
            {
                return leavesInLastLayer;
            }
            set
            {
                leavesInLastLayer = value;
            }
        }

        protected override VC gR(DH node)
        {
            return VC.v;
        }

        /// <summary>
        /// Returns the distance between two layers, including the extents of all layers between them.
        /// </summary>
        private double LayerDistance(Abd upper, Abd lower)
        {
            // Upper layer's below extent plus lower layer's above extent plus one spacing per
            // index step. For upper index 1 (below 5) and lower index 3 (above 7) with spacing 40,
            // this is 5 + 7 + 80 = 92 before the loop.
            double distance =
                    upper.g() +
                    lower.h() +
                    (lower.k() - upper.k()) * layerSpacing;
            AbN layers = upper.G();
            int index = upper.k() + 1;
            // Each layer strictly between the two adds its whole height, below plus above; in the
            // example that is layer 2. With equal or reversed indices the loop does not run and
            // the spacing term is zero or negative.
            while (index < lower.k())
            {
                Abd layer = layers.u(index);
                distance += layer.g() + layer.h();
                index++;
            }
            return distance;
        }

        private bool IsRoutingStyleOne()
        {
            return routingStyle == 1;
        }

        /// <summary>Adds the connector towards the parent of the given node to its shape.</summary>
        private void AddConnector(DH node, sbyte direction, neC shape)
        {
            // Routing style 0 adds no connector at all.
            if (routingStyle == 0)
            {
                return;
            }
            if (node.a == null)
            {
                return;
            }
            sj constraint = m(node);
            neO.AEf connector = q(node, shape);
            // Directions 0 to 3 each pick option calls by constraint.P, and unlisted direction or
            // P values leave the connector as q made it. Direction 2 is the exception: its default
            // still calls o(1, true). shape.W() runs in every case that passed both early returns.
            switch (direction)
            {
                case 0:
                    switch ((sbyte)constraint.P)
                    {
                        case 2:
                            connector.G(0, true);
                            connector.o(0, true);
                            break;
                        case 4:
                            connector.k(0, true);
                            break;
                        case 8:
                            connector.o(0, true);
                            break;
                    }
                    break;
                case 1:
                    switch ((sbyte)constraint.P)
                    {
                        case 1:
                            connector.N(1, true);
                            break;
                        case 2:
                            connector.G(0, true);
                            break;
                        case 8:
                            connector.o(0, true);
                            connector.N(1, true);
                            break;
                    }
                    break;
                case 2:
                    switch ((sbyte)constraint.P)
                    {
                        case 1:
                            connector.N(0, true);
                            connector.o(1, true);
                            break;
                        case 2:
                            connector.G(0, true);
                            connector.o(1, true);
                            break;
                        case 4:
                            connector.k(1, true);
                            break;
                        default:
                            connector.o(1, true);
                            break;
                    }
                    break;
                case 3:
                    switch ((sbyte)constraint.P)
                    {
                        case 1:
                            connector.N(0, true);
                            break;
                        case 2:
                            connector.G(0, true);
                            break;
                        case 4:
                            connector.k(0, true);
                            connector.N(1, true);
                            break;
                    }
                    break;
            }
            shape.W();
        }

        public override Ve ng(VM b, pn c, DH dT)
        {
            // A root that already has an entry in the map under DistanceToParentKey gets no
            // processor; null is returned.
            DD distances = c.nO(DistanceToParentKey);
            if (distances != null && distances.l(dT) != null)
            {
                return null;
            }
            // LeavesInLastLayer alone picks the processor: false gives AbA, true gives Abc.
            if (!leavesInLastLayer)
            {
                AbA processor = new AbA(this, b, c, dT);
                // The inherited cix value goes through a(double), which stores it in the
                // processor's own distance field.
                processor.a(cix);
                return processor;
            }
            Abc layeredProcessor = new Abc(this, b, c, dT);
            layeredProcessor.a(cix);
            return layeredProcessor;
        }

        public virtual neM.Amg RootAlignment
        {
            get
            {
                return rootAlignment;
            }
            set
            {
                rootAlignment = value;
            }
        }

        public virtual double VerticalAlignment
        {
            get
            {
                return verticalAlignment;
            }
            set
            {
                verticalAlignment = value;
            }
        }

        public virtual object Key
        {
            get
            {
                return key;
            }
        }

        /// <summary>
        /// Determines the distance between the layers.
        /// </summary>
        public virtual double LayerSpacing
        {
            get
            {
                return layerSpacing;
            }
            set
            {
                layerSpacing = value;
            }
        }

        public virtual nQf RoutingStyle
        {
            get
            {
                return (nQf)routingStyle;
            }
            set
            {
                routingStyle = (int)value;
            }
        }

        public virtual double BusAlignment
        {
            get
            {
                return busAlignment;
            }
            set
            {
                busAlignment = value;
            }
        }

        public virtual bool PolylineLabeling
        {
            get
            {
                return polylineLabeling;
            }
            set
            {
                polylineLabeling = value;
            }
        }

        /// <summary>
        /// Key under which processors register the shared per-node map on the graph; ng reads it
        /// too, to skip roots already present.
        /// </summary>
        public static readonly object DistanceToParentKey = "LayeredNodePlacer.DP_KEY_DISTANCE_TO_PARENT_MAP";

        internal sealed partial class Abd
        {
            /// <summary>
            /// above and below start at zero and only grow, so a layer with no shapes has zero
            /// height.
            /// </summary>
            private int index;
            private AbN owner;
            private double spacing;
            private double above;
            private double below;
            private double alignment;

            /// <summary>
            /// l starts empty. c must equal the layer's slot in f, which AbN.wi checks.
            /// </summary>
            internal Abd(int c, AbN f)
            {
                l = new DO();
                owner = f;
                index = c;
            }

            /// <summary>
            /// Adds the node to l and computes p = n − f.J() and r = f.I() − n as candidate extents
            /// on the two sides of the reference value n.
            /// </summary>
            internal void A(DH c, neC f, neM.AEX i) {
                l.Add(c);
                neQ j = new neQ(i.x(), owner.Y().nU(c));
                double n = j.f() + j.g() * alignment;

                double p = n - f.J();
                double r = f.I() - n;

                // The nested ifs amount to above = max(above, p) and below = max(below, r). For
                // above 10, below 4, p 12 and r 3, the result is above 12 and below 4.
                if (p > above) {
                    if (r > below) {
                        above = p;
                        below = r;
                        return;
                    }
                    above = p;
                    return;
                }
                if (!(r > below))
                    return;
                below = r;
            }

            /// <summary>
            /// Same extent update, but the shape comes from the placement's MR entry and j and n
            /// are added as margins; unlike the other overload, it does not add the node to l.
            /// </summary>
            internal void A(DH c, VM f, neM.AEX i, double j, double n)
            {
                VM.Adg p = f.MR(c);

                neC r = new neC(i, p);
                neQ s = new neQ(i.x(), owner.Y().nU(c));
                double u = s.f() + s.g() * alignment;

                double w = u - r.J() + j;
                double y = r.I() - u + n;

                if (w > above) {
                    if (y > below) {
                        above = w;
                        below = y;
                        return;
                    }
                    above = w;
                    return;
                }
                if (!(y > below))
                    return;
                below = y;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public double g()
            {
                return below;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public double h()
            {
                return above;
            }

            internal DO E()
            {
                return this.l;
            }

            internal int k()
            {
                return index;
            }

            internal AbN G()
            {
                return owner;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public double b()
            {
                return alignment;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public void b(double c)
            {
                alignment = c;
            }

            /// <summary>
            /// Goes through AbN.Y, so on the last layer this creates the next layer instead of
            /// returning an existing one.
            /// </summary>
            internal Abd t()
            {
                return G().Y(index + 1);
            }

            /// <summary>
            /// Gap to the next layer: this layer's below plus spacing plus the next layer's above,
            /// for example 5 + 40 + 7 = 52. On the last layer it adds an empty layer, whose above
            /// is 0.
            /// </summary>
            public double I()
            {
                Abd next = t();
                double nextAbove = next.h();
                return g() + spacing + nextAbove;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public double e()
            {
                return spacing;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public void a(double c)
            {
                spacing = c;
            }
        }

        internal sealed partial class AbA : Ve {
            /// <summary>
            /// cma is set only when this processor registered the map itself.
            /// </summary>
            private VM A;
            private readonly pn I;
            private readonly DH E;
            private double l;
            private DC cma;
            private readonly nQi Q;

            internal AbA(nQi b, VM c, pn e, DH f)
            {
                Q = b;
                this.A = c;
                this.I = e;
                this.E = f;
            }
            public void nw(pp b, pp c, pp e) {
                // The map is created only if none is registered yet, so all processors on one
                // graph share a single map.
                if (this.I.nO(DistanceToParentKey) == null) {
                    cma = I.EX();
                    I.X(DistanceToParentKey, (DD)cma);
                }
                d((DC)this.I.nO(DistanceToParentKey), b);
            }
            /// <summary>
            /// Only the processor that registered the map passes it to nk and removes the key with
            /// nb; a map made by another processor is left in place.
            /// </summary>
            public void si() {
                if (cma != null) {
                    ((Graph)this.I).nk(cma);
                    ((Graph)this.I).nb(DistanceToParentKey);
                }
            }
            [System.Runtime.CompilerServices.SpecialName]
            public double a()
            {
                return this.l;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public void a(double b)
            {
                this.l = b;
            }
        }

        /// <summary>
        /// Keeps the layers that are created on demand.
        /// </summary>
        internal sealed class AbN
        {
            /// <summary>
            /// Layers in index order; layers.i is the count used to validate new indices.
            /// </summary>
            private DX layers;
            private pn graph;
            private double distance;
            private readonly nQi placer;

            internal AbN(nQi b, pn c)
            {
                placer = b;
                layers = new DB();
                graph = c;
            }

            /// <summary>
            /// Creates layer b only when b equals the current count, so layers are made 0, 1, 2 in
            /// turn. Asking for index 3 while two layers exist throws InvalidOperationException.
            /// </summary>
            internal Abd wi(int b)
            {
                if (layers.i != b)
                    throw new System.InvalidOperationException("Cannot try to create layer with index " + b + ". First create layer " + layers.i);
                Abd layer = new Abd(b, this);
                // The layer copies spacing and alignment as they stand now; later changes on the
                // placer do not reach existing layers.
                layer.a(placer.layerSpacing);
                layer.b(placer.verticalAlignment);
                layers.Add(layer);
                return layer;
            }

            /// <summary>
            /// Lookup only: returns null for any index at or past the count.
            /// </summary>
            internal Abd u(int b)
            {
                if (layers.i > b)
                    return (Abd)layers.M(b);
                return null;
            }

            /// <summary>
            /// Returns the existing layer, or creates it, which succeeds only for the next index in
            /// order.
            /// </summary>
            internal Abd Y(int b)
            {
                return layers.i > b ? (Abd)layers.M(b) : wi(b);
            }

            internal pn Y()
            {
                return graph;
            }

            internal double W()
            {
                return distance;
            }

            internal void wi(double b)
            {
                distance = b;
            }

            internal DX S()
            {
                return layers;
            }
        }

        internal sealed partial class Abc : Ve
        {
            /// <summary>
            /// distanceMap is set only if this processor registers the map.
            /// </summary>
            private VM placement;
            private pn graph;
            private DH root;
            private DH localRoot;
            private DC distanceMap;
            private int layerCount;
            private int localRootLayer;
            private double distance;
            private readonly nQi placer;

            internal Abc(nQi b, VM c, pn e, DH f)
            {
                placer = b;
                this.placement = c;
                this.graph = e;
                this.localRoot = f;
                // QR.E fills g starting from the root that QR.x returns; g's value for that root
                // becomes layerCount, which sizes the layer array in d.
                DC g = e.EX();
                this.root = QR.x((Graph)e);
                QR.E(e, g);
                this.layerCount = g.R(this.root);
                localRootLayer = g.R(f);
            }

            public void nw(pp b, pp c, pp e) {
                if (graph.nO(DistanceToParentKey) == null)
                {
                    distanceMap = graph.EX();
                    graph.X(DistanceToParentKey, (DD)distanceMap);
                }
                d((DC)this.graph.nO(DistanceToParentKey), b);
            }

            /// <summary>
            /// Creates layers 0 to layerCount − 1 up front, in the order wi demands, then puts each
            /// node into a layer and records that layer in b.
            /// </summary>
            internal AbN d(DC b, pp c)
            {
                AbN layers = new AbN(placer, graph);
                layers.wi(this.distance);
                Abd[] layerArray = new Abd[this.layerCount];
                for (int index = 0; index < this.layerCount; index++)
                {
                    layerArray[index] = layers.wi(index);
                }

                DO order = new DO();
                // The search runs only when graph.m is false; otherwise order stays empty and no
                // node gets a layer.
                if (!((Graph)graph).m)
                {
                    DH start = ((Graph)graph).y;
                    DM nodes = graph.Eu();
                    while (nodes.r)
                    {
                        // The search starts at the first node whose w is zero, or at graph.y if no
                        // node has that.
                        if (nodes.c.w == 0)
                        {
                            start = nodes.c;
                            break;
                        }
                        nodes.e();
                    }
                    // AbL appends each node the search reports to order; order.h() then runs on
                    // the full list.
                    Qp search = new AbL(order);
                    search.r = true;
                    search.m(graph, start);
                }
                order.h();

                // The loop relies on order listing each child before its parent, because a parent
                // reads its children's layers back from b.
                DM cursor = order.P();
                while (cursor.r)
                {
                    DH node = cursor.c;
                    Abd layer;
                    // Nodes with H of zero go to the last layer. This test comes before the root
                    // test, so it also applies to a root with H of zero.
                    if (node.H == 0)
                    {
                        layer = layerArray[this.layerCount - 1];
                    }
                    else if (node == root)
                    {
                        layer = layerArray[0];
                    }
                    else
                    {
                        // Children in layers 3 and 5 give minLayer 3, so the node goes to layer 2.
                        int minLayer = int.MaxValue;
                        DM children = node.WQ();
                        while (children.r)
                        {
                            Abd childLayer = (Abd)b.l(children.c);
                            if (childLayer.k() < minLayer)
                            {
                                minLayer = childLayer.k();
                            }
                            children.e();
                        }
                        layer = layerArray[minLayer - 1];
                    }
                    VM.Adg nodeLayout = placement.MR(node);
                    neC nodeShape = new neC(placer.ciz, nodeLayout);
                    layer.A(node, nodeShape, placer.ciz);
                    // Recording the layer here lets this node's parent find it later in the loop.
                    b.U(node, layer);
                    cursor.e();
                }
                return layers;
            }

            /// <summary>
            /// Nothing to undo: a map registered in nw stays on the graph.
            /// </summary>
            public void si()
            {
            }

            [System.Runtime.CompilerServices.SpecialName]
            public double a()
            {
                return this.distance;
            }

            [System.Runtime.CompilerServices.SpecialName]
            public void a(double b)
            {
                this.distance = b;
            }

            private sealed partial class AbL : Qp
            {
                public AbL(DO b)
                {
                    d = b;
                }

                /// <summary>
                /// Appends each reported node to the shared list d, in the order the search reports
                /// it.
                /// </summary>
                protected override void e(DH b, int c, int f)
                {
                    d.R(b);
                }
            }
        }
    }
}
