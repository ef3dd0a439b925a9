/*
 * Replaces each cluster node of a hierarchical graph with new corner nodes joined by pairs of link
 * edges, so that the grid handler's graph can be treated as a flat TQB cluster graph. The
 * constructor registers edge maps on the graph: insets only when cluster ids exist, halo values
 * only when node types exist, and border info always. YC must run first: it prepares the handler
 * through NTB, splits every cluster in the decomposition with NodeSplitVisitor, builds the TQB and
 * attaches listeners that keep those maps in step when the TQB splits or merges edges. PC then
 * detaches everything and hands over to QZB.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A {
    internal class MJB : XZB {
        /// <summary>
        /// Keys under which the constructor registers the insets, halo and border-info maps on the
        /// graph; PC removes them again.
        /// </summary>
        public static readonly string bar = "y.layout.orthogonal.cluster.NodeSplitter.INSETS_KEY";
        public static readonly string M = "y.layout.orthogonal.cluster.NodeSplitter.HALO_KEY";
        public static readonly string I = "y.layout.orthogonal.cluster.NodeSplitter.BORDER_INFO_KEY";

        private IZB gridHandler;
        private Graph graph;
        private IJB decomposition;
        private XGC edges;
        private TQB clusterGraph;
        private GCC clusterIds;
        private GCC nodeTypes;
        private MCC insetsMap;
        private MCC haloMap;
        private MCC borderInfoMap;
        private RTB insetsListener;
        private RTB haloListener;
        private RTB borderInfoListener;

        public MJB(IZB handler, XGC edgeList) {
            gridHandler = handler;
            edges = edgeList;
            graph = handler.P();
            // insetsMap exists exactly when this lookup succeeds, which is why later code tests
            // clusterIds before writing to insetsMap.
            clusterIds = graph.LC(PFM.P);
            if (clusterIds != null) {
                insetsMap = graph.BM();
                graph.EM(bar, insetsMap);
            }

            nodeTypes = graph.LC(LNC.G);
            if (nodeTypes != null) {
                haloMap = DNM.U();
                graph.EM(MJB.M, haloMap);
            }

            borderInfoMap = graph.BM();
            graph.EM(I, borderInfoMap);
            decomposition = handler.U();
        }


        public virtual void BC(TQB value) {}

        public virtual void MC(int value) {}

        public virtual void YC() {
            NTB.G(gridHandler, edges);
            gridHandler.M();

            // Splitting runs between gridHandler.M and gridHandler.I; the TQB below is built from
            // the handler's graph only after the splitting is done.
            FJB.G(new NodeSplitVisitor(this), decomposition);
            gridHandler.I();

            clusterGraph = new TQB(gridHandler.P());

            VGC edgeCursor = gridHandler.P().KB();
            while (edgeCursor.J) {
                KGC edge = edgeCursor.EC;
                KGC original = gridHandler.F(edge);
                clusterGraph.I(edge, original);
                if (gridHandler.S(edge)) {
                    clusterGraph.T(edge);
                }
                edgeCursor.Q();
            }

            SCC nodeCursor = graph.AB();
            while (nodeCursor.J) {
                DBC node = nodeCursor.LC;
                if (gridHandler.LC(node) || gridHandler.H(node)) {
                    clusterGraph.H(node);
                }
                nodeCursor.Q();
            }

            clusterGraph.T();
            // The listeners are attached only after clusterGraph.T(), so nothing done by T itself
            // reaches the synchronizers.
            if (insetsMap != null) {
                insetsListener = new EdgeMapSynchronizer(insetsMap);
                clusterGraph.M(insetsListener);
            }
            if (haloMap != null) {
                haloListener = new EdgeMapSynchronizer(haloMap);
                clusterGraph.M(haloListener);
            }
            borderInfoListener = new BorderInfoSynchronizer(borderInfoMap);
            clusterGraph.M(borderInfoListener);
            // The start edge is the first edge in the handler's R list for the node of the
            // decomposition root's first child; this needs at least one such child with a
            // non-empty list.
            UJB firstEntry = (UJB) decomposition.L().U().YC;
            KGC firstEdge = gridHandler.R(firstEntry.G()).WB().EC;
            clusterGraph.P(clusterGraph.Q(firstEdge));
        }


        public virtual TQB IC() {
            return clusterGraph;
        }

        public virtual void PC() {
            // Must follow YC, because clusterGraph is used without a null check. insetsMap and
            // borderInfoMap came from graph.BM and are handed back through YM, while haloMap came
            // from DNM.U and is only dropped.
            if (insetsMap != null) {
                graph.UM(bar);
                graph.YM(insetsMap);
            }
            if (insetsListener != null) {
                clusterGraph.G(insetsListener);
            }
            if (haloMap != null) {
                graph.UM(M);
                haloMap = null;
            }
            if (haloListener != null) {
                clusterGraph.G(haloListener);
            }

            if (borderInfoListener != null) {
                clusterGraph.G(borderInfoListener);
            }
            graph.UM(I);
            graph.YM(borderInfoMap);
            clusterGraph.H();
            clusterGraph.UC();
            // QZB runs last, after the cluster graph has been released, to rebuild cluster bounds
            // and edge paths.
            QZB.G(gridHandler, edges);
        }

        private class NodeSplitVisitor : NWB {
            private readonly MJB outer;

            internal NodeSplitVisitor(MJB outer) {
                this.outer = outer;
            }


            public virtual void P(ZWB treeNode) {
                // The root and entries whose L is true are skipped, so only inner cluster entries
                // are split; a cluster for which the handler's K lists no border edges is left
                // untouched.
                if (treeNode.R()) {
                    return;
                }

                if (!treeNode.L()) {
                    UJB entry = (UJB) treeNode;
                    DBC cluster = entry.G();
                    XGC borderEdges = outer.gridHandler.K(cluster);
                    if (borderEdges.Count == 0) {
                        return;
                    }

                    ABC corners = new ABC();
                    VGC cursor = borderEdges.WB();
                    cursor.MC();
                    while (cursor.J) {
                        KGC edge = cursor.EC;
                        KGC before = outer.gridHandler.F(edge);
                        KGC next = outer.gridHandler.R(edge);
                        KGC after;
                        // before and after are the edges that will end at the new corner, while
                        // edge and next will start there. When next's target Q is the cluster
                        // itself, next takes the after role and its F counterpart becomes next, so
                        // no edge stays aimed at the cluster.
                        if (next.Q != cluster) {
                            after = outer.gridHandler.F(next);
                        }
                        else {
                            after = next;
                            next = outer.gridHandler.F(next);
                        }
                        // There is one new corner per border edge: edge and next keep their
                        // targets Q but now start at the corner, while before and after keep their
                        // sources J but now end at it. edge and next are also recorded in the
                        // handler's R list for the corner.
                        DBC corner = outer.graph.AC();
                        outer.gridHandler.I(corner);
                        outer.graph.ZC(edge, corner, edge.Q);
                        outer.graph.ZC(next, corner, next.Q);
                        outer.graph.ZC(before, before.J, corner);
                        outer.graph.ZC(after, after.J, corner);

                        XGC cornerEdges = outer.gridHandler.R(corner);
                        cornerEdges.S(edge);
                        cornerEdges.S(next);
                        corners.S(corner);
                        cursor.V();
                    }

                    // Insets and node type are read once per cluster and copied onto every link
                    // below, so all sides of one cluster share the same values.
                    TZ insets = null;
                    if (outer.clusterIds != null) {
                        insets = VSM.G(outer.clusterIds.F(cluster));
                    }
                    LNC nodeType = null;
                    if (outer.nodeTypes != null) {
                        nodeType = (LNC) outer.nodeTypes.F(cluster);
                    }

                    XGC connectors = new XGC();
                    // Each corner is linked from its predecessor, with the first predecessor taken
                    // from corners.GM(). Both the link and the handler's V counterpart are tagged
                    // with the cluster in borderInfoMap, and the counterpart is also added to the
                    // handler's L list.
                    DBC previous = corners.GM();
                    SCC cornerCursor = corners.XB();
                    while (cornerCursor.J) {
                        DBC current = cornerCursor.LC;
                        KGC link = outer.graph.KC(previous, current);
                        if (outer.clusterIds != null) {
                            outer.insetsMap.T(link, insets);
                        }
                        if (outer.nodeTypes != null) {
                            outer.haloMap.T(link, nodeType);
                        }
                        outer.gridHandler.EC(link);
                        outer.borderInfoMap.T(link, cluster);
                        KGC reverse = outer.gridHandler.V(link);
                        outer.gridHandler.EC(reverse);
                        outer.borderInfoMap.T(reverse, cluster);
                        outer.gridHandler.L().T(reverse);
                        connectors.S(link);
                        XGC adjacent = outer.gridHandler.R(previous);
                        // The link is inserted in the previous corner's R list at ZB's position,
                        // and the counterpart is inserted in the current corner's list at TB's
                        // position.
                        outer.gridHandler.U(previous, adjacent.ZB(), link);
                        adjacent = outer.gridHandler.R(current);
                        outer.gridHandler.U(current, adjacent.TB(), reverse);
                        previous = current;
                        cornerCursor.Q();
                    }

                    // The forward links become the cluster's connectors in the handler before QC
                    // is applied to the cluster node.
                    outer.gridHandler.I(cluster, connectors);
                    outer.graph.QC(cluster);
                }
            }
        }

        internal class EdgeMapSynchronizer : RTB {
            internal MCC map;

            internal EdgeMapSynchronizer(MCC map) {
                this.map = map;
            }

            /// <summary>
            /// On a split, every part inherits the value of the original edge; an edge tagged with
            /// cluster c that is split into three parts gives all three parts c.
            /// </summary>
            public virtual void BC(KGC original, KGC[] parts) {
                for (int i = 0; i < parts.Length; ++i) {
                    map.T(parts[i], map.F(original));
                }
            }

            public virtual void MC(KGC[] parts, KGC merged) {
                // On a merge, the merged edge takes the value of the first part only, and the
                // values of later parts are not used.
                map.T(merged, map.F(parts[0]));
            }

            public virtual void YC(KGC edge, QBM[] first, QBM[] second) {}

            public virtual void IC(KGC edge, QBM[] first, QBM[] second) {}
        }

        /// <summary>
        /// Applies the same split and merge rules as EdgeMapSynchronizer, as a separate type for
        /// the border-info map.
        /// </summary>
        internal class BorderInfoSynchronizer : RTB {
            internal MCC map;

            internal BorderInfoSynchronizer(MCC map) {
                this.map = map;
            }

            public virtual void BC(KGC original, KGC[] parts) {
                for (int i = 0; i < parts.Length; ++i) {
                    map.T(parts[i], map.F(original));
                }
            }

            public virtual void MC(KGC[] parts, KGC merged) {
                map.T(merged, map.F(parts[0]));
            }

            public virtual void YC(KGC edge, QBM[] first, QBM[] second) {}

            public virtual void IC(KGC edge, QBM[] first, QBM[] second) {}
        }
    }
}
