/*
 * Runs the layering phase of a hierarchic layout, together with its grouping and option helpers.
 * The main S first hides edges inside groups and replaces edges at group nodes with temporary
 * edges to the members. It then collects removed nodes, runs the layerer, and lets P rebuild the
 * layers when CEE.S returns false for its order graph. After passing the result to the next stage,
 * it restores the grouping edges. Other members pick overridable stage and provider objects, push
 * a long value into known stage types, give layer-crossing edges side hints, and decide which
 * layered nodes are dropped.
 */
namespace A {
    public partial class DVE : NO {

        /// <summary>
        /// Builds an order graph with one chain of rank nodes and one chain of layer nodes. Each
        /// layer is tied after rank range.S() and before rank range.P() + 1 of every node it holds.
        /// If CEE.S returns true for that graph, the layering stays as it is. Otherwise every layer
        /// is cleared, all graph nodes are sorted with DKE, and they are regrouped into new layers.
        /// </summary>
        internal void P(FZE graph, WVE layers) {
            if (!VCE.NE(graph)) {
                return;
            }
            VCE constrainedGraph = VCE.CE(graph);
            zaldaNia.jalsaTro.Algorithms.Graph orderGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
            // The extra rank node gives index range.P() + 1 a slot after the last U entry.
            KSE[] rankNodes = new KSE[constrainedGraph.U.Count + 1];
            for (int i = 0; i < rankNodes.Length; ++i) {
                rankNodes[i] = orderGraph.IE();
                if (i > 0) {
                    // Chaining consecutive rank nodes fixes their order inside the order graph;
                    // the layer chain below does the same for the current layer order.
                    orderGraph.ZE(rankNodes[i - 1], rankNodes[i]);
                }
            }
            KSE[] layerNodes = new KSE[layers.V()];
            for (int i = 0; i < layerNodes.Length; ++i) {
                layerNodes[i] = orderGraph.IE();
                if (i > 0) {
                    orderGraph.ZE(layerNodes[i - 1], layerNodes[i]);
                }
            }
            OBE nodeMarks = graph.RE(VCE.P);
            IEE nodeLayers = TJC.L();
            int[] layerRanks = new int[layers.V()];
            // This is declared outside the layer loop, so a layer without marked nodes inherits
            // the previous layer's average, and leading layers of that kind get 0.
            int averageRank = 0;
            for (int layerIndex = 0; layerIndex < layers.V(); ++layerIndex) {
                XVE layer = layers.R(layerIndex);
                int count = 0;
                int sum = 0;
                for (REE cursor = layer.Q.OS(); cursor.O; cursor.G()) {
                    KSE node = cursor.RE;
                    XRS range = XRS.S(node, graph);
                    orderGraph.ZE(rankNodes[range.S()], layerNodes[layerIndex]);
                    orderGraph.ZE(layerNodes[layerIndex], rankNodes[range.P() + 1]);
                    nodeLayers.G(node, layerIndex);
                    if (nodeMarks.Q(node) != null) {
                        sum += range.S();
                        count++;
                    }
                }
                if (count > 0) {
                    // Integer division truncates: marked nodes at ranks 2 and 3 give 2, and ranks
                    // 2 and 4 give 3. A following layer with no marked node then also gets 3.
                    averageRank = sum / count;
                }
                layerRanks[layerIndex] = averageRank;
            }
            // When CEE.S returns true, the layers from the layerer are kept and nothing below
            // runs.
            if (CEE.S(orderGraph)) {
                return;
            }
            // Removing index 0 until none remain empties the layer list before it is rebuilt.
            while (layers.V() > 0) {
                layers.F(0);
            }
            // All graph nodes are sorted, not only those that were in layers, and DKE is built
            // from the marks, each node's old layer index and the layer averages.
            KSE[] nodes = graph.VS();
            DKE comparer = new DKE(nodeMarks, nodeLayers, layerRanks);
            TLE.Z((System.Array)nodes, (System.Collections.IComparer)comparer);
            int currentIndex = 0;
            XVE currentLayer = layers.K(ORE.S, currentIndex);
            for (int k = 0; k < nodes.Length; ++k) {
                KSE current = nodes[k];
                // A new layer starts whenever DKE finds two neighbours in the sorted order
                // unequal, so equal nodes share a layer: keys a, a, b put the first two in layer 0
                // and the third in layer 1.
                if (k > 0 && comparer.Compare(nodes[k - 1], current) != 0) {
                    currentIndex++;
                    currentLayer = layers.K(ORE.S, currentIndex);
                }
                currentLayer.I(current);
            }
        }

        /// <summary>
        /// Passes the value on only when the sequencer is an HLS; any other sequencer is left
        /// unchanged.
        /// </summary>
        private void S(MLS sequencer, long value) {
            if (sequencer is HLS) {
                HLS hls = (HLS)sequencer;
                hls.S(value);
            }
        }

        /// <summary>
        /// TAE is unwrapped before KAE, so a TAE around a KAE around a VTE reaches GA, but a KAE
        /// around a TAE does not; other layerers ignore the value.
        /// </summary>
        private void S(RNE layerer, long value) {
            object current = layerer;
            if (current is TAE) {
                current = ((TAE)current).BU;
            }
            if (current is KAE) {
                current = ((KAE)current).JY;
            }
            if (current is VTE) {
                ((VTE)current).GA = value;
            }
        }

        /// <summary>
        /// Only QRE and QFS stages receive the value: QRE stores it in YS, and QFS takes it through
        /// S.
        /// </summary>
        private void S(MTE stage, long value) {
            if (stage is QRE) {
                QRE qre = (QRE)stage;
                qre.YS = value;
            }
            else if (stage is QFS) {
                QFS qfs = (QFS)stage;
                qfs.S(value);
            }
        }

        /// <summary>
        /// Only a TIE stage gets the value, stored in DE; other stages are left unchanged.
        /// </summary>
        private void S(NAE stage, long value) {
            if (stage is TIE) {
                TIE tie = (TIE)stage;
                tie.DE = value;
            }
        }

        /// <summary>
        /// The grouping edge rewrite runs only when L() holds and grouping is non-null with BC set,
        /// and the same test guards the restore at the end. Between the two steps, removed nodes
        /// are collected, the layerer assigns layers, and P may rebuild them. The next stage then
        /// gets the removed items and hiddenMap.
        /// </summary>
        internal void S(FZE graph, OBE marks, RNE layerer, WVE layers, GVE layoutData, RNE nextStage, IEE nodeMap,
                        VKE grouping, YVE itemFactory) {
            UBE tempEdges = new UBE();
            UBE hiddenEdges = new UBE();
            XBE markers = TJC.R();

            if (L() && grouping != null && grouping.BC) {
                grouping.W();
                // Edges between a group and nodes inside it are hidden first, so the rewrite that
                // follows sees only edges that leave the group.
                S(graph, hiddenEdges, grouping, (KSE)null);
                // Every remaining edge at a group node is hidden and replaced by temporary edges
                // to the group's members; these are kept in tempEdges and flagged in markers.
                S(graph, tempEdges, hiddenEdges, grouping, (KSE)null, markers, itemFactory);
                grouping.G();
            }
            // markers is passed as the mark map and carries the flags set on the temporary edges.
            PVE removed = S(graph, marks, grouping, (OBE)markers);
            IEE hiddenMap = TJC.L();
            // For an NRE layerer, the nodes in removed.S are put back into the graph for the AZ
            // call and set to true in hiddenMap. They are then hidden again and flipped to false,
            // and the entries stay in the map that goes to the next stage.
            if (layerer is NRE) {
                HG restoreCursor = removed.S.HE();
                while (restoreCursor.I) {
                    KSE node = (KSE)restoreCursor.Z();
                    graph.OE(node);
                    hiddenMap.U(node, true);
                }
                ((NRE)layerer).NU(hiddenMap);
                layerer.AZ(graph, layers, layoutData);
                HG hideCursor = removed.S.HE();
                while (hideCursor.I) {
                    KSE node = (KSE)hideCursor.Z();
                    hiddenMap.U(node, false);
                    graph.YE(node);
                }
            }
            else {
                // Other layerers get the grouping through a provider registered under this key
                // only for the AZ call; it is removed right after.
                graph.LC("AspectRatioComponentLayerer.GROUPING_SUPPORT",
                     TDC.L(grouping));
                layerer.AZ(graph, layers, layoutData);
                graph.TC("AspectRatioComponentLayerer.GROUPING_SUPPORT");
            }
            // P runs after layering, so it sees the layers AZ produced on the graph without the
            // removed nodes.
            P(graph, layers);
            S(nextStage, graph, layers, layoutData, removed, (GBE)nodeMap, hiddenMap);
            if (L() && grouping != null && grouping.BC) {
                grouping.W();
                // Undoes the rewrite: temporary edges are taken out through ME, and hidden edges
                // are put back through OE.
                S(graph, tempEdges, hiddenEdges);
                grouping.G();
            }
        }

        private void S(FZE graph, UBE tempEdges, UBE hiddenEdges) {
            YBE tempCursor = tempEdges.DS();
            while (tempCursor.O) {
                ABE edge = tempCursor.PE;
                graph.ME(edge);
                tempCursor.G();
            }
            YBE hiddenCursor = hiddenEdges.DS();
            while (hiddenCursor.O) {
                ABE edge = hiddenCursor.PE;
                graph.OE(edge);
                hiddenCursor.G();
            }
        }

        /// <summary>
        /// Walks the group tree from group downward. At a non-null group, each incoming and
        /// outgoing edge that does not loop on the group is replaced by edges to every member from
        /// SC. For example, an edge A to G, where G has members m1 and m2, gives A to m1 and A to
        /// m2. If A is itself a group with members a1 and a2, four edges are made. The original
        /// edge is then hidden and kept in hiddenEdges.
        /// </summary>
        private void S(FZE graph, UBE tempEdges, UBE hiddenEdges, VKE grouping, KSE group, XBE markers, YVE itemFactory) {
            if (group != null) {
                VSE members = grouping.SC(group);
                // The in-edges are copied before the loop because graph.YE hides edges during it,
                // which could change the list being walked.
                UBE inEdges = new UBE(group.DE());
                YBE inCursor = inEdges.DS();
                while (inCursor.O) {
                    ABE edge = inCursor.PE;
                    KSE source = edge.O;
                    if (source != group) {
                        if (grouping.RS(source)) {
                            REE sourceCursor = grouping.SC(source).OS();
                            while (sourceCursor.O) {
                                S(members, sourceCursor.RE, tempEdges, markers, true, itemFactory, edge);
                                sourceCursor.G();
                            }
                        }
                        else {
                            S(members, source, tempEdges, markers, true, itemFactory, edge);
                        }
                        hiddenEdges.M(edge);
                        graph.YE(edge);
                    }
                    inCursor.G();
                }
                UBE outEdges = new UBE(group.JE());
                YBE outCursor = outEdges.DS();
                while (outCursor.O) {
                    ABE edge = outCursor.PE;
                    KSE target = edge.G;
                    if (target != group) {
                        if (grouping.RS(target)) {
                            REE targetCursor = grouping.SC(target).OS();
                            while (targetCursor.O) {
                                S(members, targetCursor.RE, tempEdges, markers, false, itemFactory, edge);
                                targetCursor.G();
                            }
                        }
                        else {
                            S(members, target, tempEdges, markers, false, itemFactory, edge);
                        }
                        hiddenEdges.M(edge);
                        graph.YE(edge);
                    }
                    outCursor.G();
                }
            }
            // Only children for which RS holds are recursed into, so plain member nodes end the
            // descent; a null group only recurses.
            REE children = grouping.NC(group).OS();
            while (children.O) {
                KSE child = children.RE;
                if (grouping.RS(child)) {
                    S(graph, tempEdges, hiddenEdges, grouping, child, markers, itemFactory);
                }
                children.G();
            }
        }

        /// <summary>
        /// Hides, for group and every group below it, the edges between the group node and its
        /// inner nodes. Self-loops are hidden too, because the group itself is added to the inner
        /// set. Matching edges are gathered first and hidden afterwards, so the IE/CE and AE/SE
        /// chains are not altered while they are walked.
        /// </summary>
        private void S(FZE graph, UBE hiddenEdges, VKE grouping, KSE group) {
            if (group != null) {
                QVC innerNodes = S(grouping, group);
                innerNodes.M(group);
                UBE edges = new UBE();
                for (ABE edge = group.IE; edge != null; edge = edge.CE) {
                    if (innerNodes.Contains(edge.O)) {
                        edges.M(edge);
                    }
                }
                YBE cursor = edges.DS();
                while (cursor.O) {
                    ABE edge = cursor.PE;
                    hiddenEdges.M(edge);
                    graph.YE(edge);
                    cursor.G();
                }
                edges = new UBE();
                for (ABE edge = group.AE; edge != null; edge = edge.SE) {
                    if (innerNodes.Contains(edge.G)) {
                        edges.M(edge);
                    }
                }
                cursor = edges.DS();
                while (cursor.O) {
                    ABE edge = cursor.PE;
                    hiddenEdges.M(edge);
                    graph.YE(edge);
                    cursor.G();
                }
            }
            REE children = grouping.NC(group).OS();
            while (children.O) {
                KSE child = children.RE;
                if (grouping.RS(child)) {
                    S(graph, hiddenEdges, grouping, child);
                }
                children.G();
            }
        }

        /// <summary>
        /// Returns null when grouping.BC is false, though the shown callers run only with BC set.
        /// Otherwise the set is filled through the JKE callback passed to EC.
        /// </summary>
        private QVC S(VKE grouping, KSE group) {
            if (!grouping.BC) {
                return null;
            }
            QVC nodes = new IAC();
            grouping.EC(group, new JKE(group, nodes));
            return nodes;
        }

        /// <summary>
        /// Creates one edge per member other than node, so a node that is itself a member gets no
        /// self-loop. With incoming set, node is the source and the member the target; otherwise
        /// the direction is reversed, matching the side the original edge had at the group.
        /// </summary>
        private void S(VSE members, KSE node, UBE tempEdges, XBE markers, bool incoming, YVE itemFactory, ABE original) {
            REE cursor = members.OS();
            while (cursor.O) {
                KSE member = cursor.RE;
                if (member != node) {
                    ABE edge;
                    if (incoming) {
                        edge = itemFactory.KS(node, member, original);
                    }
                    else {
                        edge = itemFactory.KS(member, node, original);
                    }
                    tempEdges.M(edge);
                    markers.U(edge, true);
                }
                cursor.G();
            }
        }

        /// <summary>
        /// Yields null when OIC.SE returns true for the graph, and a new OIC otherwise.
        /// </summary>
        protected virtual OIC JU(FZE graph) {
            if (OIC.SE(graph)) {
                return null;
            }
            return new OIC(graph);
        }

        /// <summary>
        /// Wraps the provider from HU in an MVE, or returns null when HU finds none, so overriding
        /// HU also changes this result.
        /// </summary>
        private MVE S(FZE graph) {
            OBE provider = HU(graph);
            if (provider != null) {
                return new MVE(provider);
            }
            return null;
        }

        /// <summary>
        /// HU, UU, YU and OU each look up one data provider key on the graph; overrides can supply
        /// a different provider.
        /// </summary>
        protected virtual OBE HU(FZE graph) {
            return graph.RE(SC);
        }

        protected virtual OBE UU(FZE graph) {
            return graph.RE(TE);
        }

        protected virtual OBE YU(FZE graph) {
            return graph.RE(ZC);
        }

        protected virtual OBE OU(FZE graph) {
            return graph.RE(LC);
        }

        /// <summary>
        /// While itemFactory visits every node through XE and each node's outgoing edges through
        /// WE, an HKE over an OIC copier is registered under GIC.L. The finally block restores the
        /// earlier GIC.L provider, or removes the key if there was none, and calls copier.W(), even
        /// when a factory call throws.
        /// </summary>
        protected virtual void GU(FZE graph, YVE itemFactory) {
            OIC copier = new OIC(graph);
            OBE previous = graph.RE(GIC.L);
            PO provider = new HKE(copier);
            graph.LC(GIC.L, provider);
            try {
                REE nodes = graph.IS();
                while (nodes.O) {
                    KSE node = nodes.RE;
                    itemFactory.XE(node);
                    ABE edge = node.AE;
                    while (edge != null) {
                        itemFactory.WE(edge);
                        edge = edge.SE;
                    }
                    nodes.G();
                }
            }
            finally {
                if (previous != null) {
                    graph.LC(GIC.L, previous);
                }
                else {
                    graph.TC(GIC.L);
                }
                copier.W();
            }
        }

        /// <summary>
        /// Returns null for a null provider, and returns the provider itself unless the graph has
        /// providers under all three of GIC.S, GIC.P and GIC.L. With all three present, a QVE is
        /// built and each item from its cursor has its value written back through S. The QVE's ia
        /// is then returned in place of the input.
        /// </summary>
        private OBE S(FZE graph, OBE provider) {
            if (provider != null) {
                OBE groupProvider, nodeIdProvider, parentProvider;
                groupProvider = graph.RE(GIC.S);
                nodeIdProvider = graph.RE(GIC.P);
                parentProvider = graph.RE(GIC.L);
                if (groupProvider != null && nodeIdProvider != null && parentProvider != null) {
                    QVE wrapper = new QVE(graph, provider, parentProvider);
                    wrapper.S(graph, groupProvider, nodeIdProvider);
                    REE cursor = wrapper.S();
                    while (cursor.O) {
                        wrapper.S(cursor.RE, wrapper.S(cursor.RE));
                        cursor.G();
                    }
                    wrapper.S(graph);
                    return wrapper.ia;
                }
                return provider;
            }
            return null;
        }

        protected virtual MTE WU() {
            QFS stage = new QFS();
            stage.S(I);
            return stage;
        }

        protected virtual WVE XU(GVE layoutData) {
            return new NVE(layoutData);
        }

        /// <summary>
        /// The orientation defaults to 0 when the option is unset or not IConvertible; otherwise
        /// MAC.I converts it.
        /// </summary>
        internal virtual LFS BY() {
            object obj = MU(
                "y.layout.hierarchic.incremental.HierarchicLayouter.layoutOrientation");
            sbyte orientation = 0;
            if (obj is System.IConvertible) {
                orientation = MAC.I((System.IConvertible)obj);
            }
            return new LFS(orientation);
        }

        internal virtual YKS EY(GVE layoutData, YVE itemFactory) {
            YKS stage = new YKS(layoutData, itemFactory);
            stage.S(I);
            return stage;
        }

        /// <summary>
        /// minimumGroupDistance is applied only when the option is IConvertible; otherwise SS keeps
        /// whatever value VKE set.
        /// </summary>
        internal virtual VKE SY(FZE graph, GVE layoutData, OBE provider) {
            VKE grouping = new VKE(graph, layoutData, provider);
            object distance = MU("GroupingSupport.minimumGroupDistance");
            if (distance is System.IConvertible) {
                grouping.SS = MAC.V((System.IConvertible)distance);
            }
            return grouping;
        }

        internal virtual JKS CY() {
            JKS stage = new JKS();
            // Only a boxed double passes this test, so an int option such as 5 is ignored and S is
            // never called on the stage.
            if (MU(
                "y.layout.hierarchic.incremental.HierarchicLayouter.minimumNodeToEdgeLabelDist")
                is double) {
                double distance = MAC.V((System.IConvertible)MU(
                    "y.layout.hierarchic.incremental.HierarchicLayouter.minimumNodeToEdgeLabelDist"));
                stage.S(distance);
            }
            return stage;
        }

        internal virtual WTS NY(GQE source) {
            return new WTS(source);
        }

        internal virtual XTS FY() {
            return new XTS();
        }

        internal virtual DFS PY() {
            return new DFS();
        }

        /// <summary>
        /// Returns null when the graph has no ORS.S provider. keepConstraints is true only if the
        /// option equals boolean true; a missing option or any other value gives false.
        /// </summary>
        internal virtual SRS LY(FZE graph) {
            if (graph.RE(ORS.S) == null) {
                return null;
            }
            bool keepConstraints = true.Equals(MU(
                "HierarchicLayouter.keepInterGroupConstraints"));
            return new VRS(keepConstraints);
        }

        internal virtual MLS TY(YKS stage, VKE grouping) {
            HLS sequencer = new HLS(stage, grouping);
            sequencer.S(I);
            return sequencer;
        }

        /// <summary>
        /// The default layerer is an NRE, which takes the hiddenMap path in the main S.
        /// </summary>
        protected virtual RNE RY() {
            return new NRE(new CTE());
        }

        internal virtual DTS KY() {
            return new DTS();
        }

        protected virtual OVE VY() {
            return new EVE();
        }

        /// <summary>
        /// After the optional stage call, each layer-crossing edge gets a side hint at each end
        /// through itemFactory.MS. An end qualifies only if all of these hold: its node has SE 0
        /// and no THE.S value; the edge data H (source) or G (target) is null, or no stage is
        /// given; the hint flag H or U is unset; and J or O is absent or has W set. D on that data
        /// picks the strong variant.
        /// </summary>
        private static void P(ATE stage, FZE graph, WVE layers, GVE layoutData, YVE itemFactory) {
            if (stage != null) {
                stage.NE(graph, layers, layoutData, itemFactory);
            }
            RHE strongSouth = RHE.PE((DME)2, true);
            RHE strongNorth = RHE.PE((DME)1, true);
            RHE weakSouth = RHE.PE((DME)2, false);
            RHE weakNorth = RHE.PE((DME)1, false);
            YBE edges = graph.ZS();
            while (edges.O) {
                ABE edge = edges.PE;
                UVE edgeData = layoutData.L(edge);
                HVE sourceData = layoutData.T(edge.O);
                HVE targetData = layoutData.T(edge.G);
                // With the source in layer 1 and the target in layer 3, the span is 2: the source
                // end gets south and the target end north. A span of -2 swaps them, and same-layer
                // edges get no hint.
                int layerSpan = targetData.M - sourceData.M;
                if (layerSpan != 0) {
                    JRE edgeHints = edgeData.Z;
                    if ((sbyte)sourceData.SE == 0 && !S(edge.O)) {
                        if (edgeData.H == null || stage == null) {
                            if (edgeHints == null || !edgeHints.H) {
                                if (edgeData.J == null || edgeData.J.W) {
                                    if (edgeData.J != null && edgeData.J.D) {
                                        itemFactory.MS(edge, true,
                                             layerSpan > 0 ? strongSouth : strongNorth);
                                    }
                                    else {
                                        itemFactory.MS(edge, true,
                                             layerSpan > 0 ? weakSouth : weakNorth);
                                    }
                                }
                            }
                        }
                    }
                    if ((sbyte)targetData.SE == 0) {
                        if (edgeData.G == null || stage == null) {
                            if (!S(edge.G)) {
                                if (edgeHints == null || !edgeHints.U) {
                                    if (edgeData.O == null || edgeData.O.W) {
                                        if (edgeData.O != null && edgeData.O.D) {
                                            itemFactory.MS(edge, false,
                                                 layerSpan > 0 ? strongNorth : strongSouth);
                                        }
                                        else {
                                            itemFactory.MS(edge, false,
                                                 layerSpan > 0 ? weakNorth : weakSouth);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                edges.G();
            }
        }

        /// <summary>
        /// True when the graph has a THE.S provider that holds a value for node.
        /// </summary>
        private static bool S(KSE node) {
            OBE provider = node.H.RE(THE.S);
            return provider != null && provider.Q(node) != null;
        }

        private void S(ATE stage, FZE graph, WVE layers, GVE layoutData, YVE itemFactory) {
            if (stage != null) {
                stage.PE(graph, layers, layoutData, itemFactory);
            }
        }

        /// <summary>
        /// Four passes fill removed in order: nodes with SE 0 whose F.V is 0 or YRE.L, then nodes
        /// for which P holds, then L, then S. Later passes read the entries made by earlier ones,
        /// so the order matters. Edges touching removed nodes and marked edges are hidden and
        /// listed in result.T; removed nodes are taken out of their layers and listed in result.P.
        /// </summary>
        private PVE S(FZE graph, WVE layers, GVE layoutData, OBE marks, VKE grouping) {
            PVE result = new PVE();
            IEE removed = graph.XS();
            for (int i = 0; i < layers.V(); ++i) {
                for (QEE cell = layers.R(i).Q.LE; cell != null; cell = cell.T()) {
                    KSE node = (KSE)cell.K;
                    HVE nodeData = layoutData.T(node);
                    if ((sbyte)nodeData.SE != 0) {
                        continue;
                    }
                    if ((sbyte)nodeData.F.V == 0 || nodeData.F.V == YRE.L) {
                        removed.U(node, true);
                    }
                }
            }
            for (int i = 0; i < layers.V(); ++i) {
                for (QEE cell = layers.R(i).Q.LE; cell != null; cell = cell.T()) {
                    KSE node = (KSE)cell.K;
                    if (P(node, layoutData.T(node), layoutData, marks, removed)) {
                        removed.U(node, true);
                    }
                }
            }
            for (int i = 0; i < layers.V(); ++i) {
                for (QEE cell = layers.R(i).Q.LE; cell != null; cell = cell.T()) {
                    KSE node = (KSE)cell.K;
                    if (L(node, layoutData.T(node), layoutData, marks, removed)) {
                        removed.U(node, true);
                    }
                }
            }
            for (int i = 0; i < layers.V(); ++i) {
                for (QEE cell = layers.R(i).Q.LE; cell != null; cell = cell.T()) {
                    KSE node = (KSE)cell.K;
                    if (S(node, layoutData.T(node), layoutData, marks, removed)) {
                        removed.U(node, true);
                    }
                }
            }
            // grouping.PS sees the full removed map while the layers are still intact, and
            // grouping.SE runs only after the layers have been pruned.
            grouping.PS(layers, removed);
            // Edges with a removed end are hidden before their nodes, so the per-node edge loops
            // below meet only edges still in the graph.
            YBE edges = graph.ZS();
            while (edges.O) {
                ABE edge = edges.PE;
                if (removed.M(edge.O) || removed.M(edge.G)) {
                    graph.YE(edge);
                    result.T.M(edge);
                }
                edges.G();
            }
            for (int i = 0; i < layers.V(); ++i) {
                MBE layerNodes = layers.R(i).Q;
                for (QEE cell = layerNodes.LE; cell != null; cell = cell.T()) {
                    KSE node = (KSE)cell.K;
                    if (!removed.M(node)) {
                        continue;
                    }
                    for (ABE edge = node.IE; edge != null; edge = edge.CE) {
                        graph.YE(edge);
                        result.T.M(edge);
                    }
                    for (ABE edge = node.AE; edge != null; edge = edge.SE) {
                        graph.YE(edge);
                        result.T.M(edge);
                    }
                    graph.YE(node);
                    // The cell is removed from its layer's list, so the layers handed back no
                    // longer contain dropped nodes.
                    layerNodes.ME(cell);
                    result.P.M(node);
                }
            }
            YBE remaining = graph.ZS();
            while (remaining.O) {
                ABE edge = remaining.PE;
                if (marks.Q(edge) != null) {
                    graph.YE(edge);
                    result.T.M(edge);
                }
                remaining.G();
            }
            grouping.SE(layers);
            // The node map was created by graph.XS and is handed back through EC once the layers
            // and result are final.
            graph.EC(removed);
            return result;
        }

        /// <summary>
        /// Decides recursively whether a node of kind F or V should go. A V node qualifies if it is
        /// already removed, or if it has at least one outgoing edge and every such edge is covered.
        /// An edge is covered when its target is removed, or when its original from layoutData has
        /// a removed source, is marked, or has a target that itself qualifies. An F node mirrors
        /// this over incoming edges; any other kind gives false.
        /// </summary>
        private static bool L(KSE node, HVE nodeData, GVE layoutData, OBE marks, IEE removed) {
            if (nodeData.SE != GRE.F) {
                if (nodeData.SE != GRE.V) {
                    return false;
                }
                if (removed.M(node)) {
                    return true;
                }
                bool allOut = false;
                for (ABE edge = node.AE; edge != null; edge = edge.SE) {
                    bool satisfied = removed.M(edge.G);
                    if (!satisfied) {
                        ABE original = layoutData.L(edge).Q;
                        satisfied = removed.M(original.O) ||
                            L(original.G, layoutData.T(original.G), layoutData, marks, removed) ||
                            marks.Q(original) != null;
                    }
                    if (!satisfied) {
                        return false;
                    }
                    allOut = true;
                }
                return allOut;
            }
            if (removed.M(node)) {
                return true;
            }
            // allIn stays false if the loop never runs, so an F node with no incoming edges is
            // kept.
            bool allIn = false;
            for (ABE edge = node.IE; edge != null; edge = edge.CE) {
                bool satisfied = removed.M(edge.O);
                if (!satisfied) {
                    ABE original = layoutData.L(edge).Q;
                    satisfied = removed.M(original.G) ||
                        L(original.O, layoutData.T(original.O), layoutData, marks, removed) ||
                        marks.Q(original) != null;
                }
                if (!satisfied) {
                    return false;
                }
                allIn = true;
            }
            return allIn;
        }

        private static bool P(KSE node, HVE nodeData, GVE layoutData, OBE marks, IEE removed) {
            if (nodeData.SE != GRE.I && nodeData.SE != GRE.Z) {
                return false;
            }
            if (removed.M(nodeData.Q) || removed.M(nodeData.Z.O) || removed.M(nodeData.Z.G)) {
                return true;
            }
            ABE edge = nodeData.Z;
            if (marks.Q(edge) != null) {
                return true;
            }
            UVE edgeData = layoutData.L(edge);
            // Missing edge data or a missing original leaves the node in place.
            return edgeData != null && edgeData.Q != null && marks.Q(edgeData.Q) != null;
        }
    }
}
