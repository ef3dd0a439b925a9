/*
 * Computes a planar subgraph one component at a time: the wrapped planarizer runs on each
 * component's edges alone, and what it leaves around each node is merged into shared per-node
 * maps. VK must be called before TK, because TK reads directions in its first loop. TK fills
 * planarEdges, removedEdges and additionalEdges, which D, EK and WK hand out afterwards, and D
 * throws until TK has finished. SavePlanarization extends the four node maps after each component,
 * RestoreEdgeOrder turns them into one edge order per node, and Z hands the maps back to the graph
 * at the end of TK.
 */
namespace A {
    using System;
    using zaldaNia.jalsaTro.Algorithms;
    
    
    internal class PWC : AWC {
        /// <summary>
        /// Called once per component from TK; after each call its D, EK and WK results are copied
        /// into the three lists below.
        /// </summary>
        private AWC planarizer = null;
        private XVC directions = null;
        private XPC planarInfo = null;
        private zaldaNia.jalsaTro.Algorithms.Graph graph;
        private SV planarEdges;
        /// <summary>
        /// Gathers the EK results of every component; TK leaves all of these edges hidden in the
        /// graph.
        /// </summary>
        private SV removedEdges;
        private SV additionalEdges;
        private bool planarized;
        /// <summary>
        /// These four node maps are made by graph.CZ in TK and kept across components, so each
        /// component's lists are appended to those stored by earlier ones.
        /// </summary>
        private ZR firstEdgesMap = null;
        private ZR lastEdgesMap = null;
        private ZR lastRestMap = null;
        private ZR firstRestMap = null;
        private HV edgeMarks;
        private HV componentMap;
        private HV undirectedEdges;
        public PWC(AWC planarizer) {
            this.planarizer = planarizer;
            this.planarEdges = new SV();
            this.removedEdges = new SV();
            this.additionalEdges = new SV();
            this.planarized = false;
        }
        
        /// <summary>
        /// Hides every edge, then unhides one component at a time. While each component is visible
        /// it runs the planarizer, saves the per-node edge segments and hides the component again.
        /// At the end it restores the hidden edges, hides the removed ones, restores the edge order
        /// and rebuilds the embedding with the last component's outer edge.
        /// </summary>
        public virtual void TK(XPC planarInformation) {
            SV hiddenEdges = null;
            SV component = null;
            SV subgraphEdges;
            TV edges;
            SV[] components = null;
            KJ isolatedNodes = new KJ();
            KV outerEdge = null;
            this.planarInfo = planarInformation;
            this.graph = planarInformation.D();
            this.firstEdgesMap = this.graph.CZ();
            this.lastEdgesMap = this.graph.CZ();
            this.lastRestMap = this.graph.CZ();
            this.firstRestMap = this.graph.CZ();
            this.undirectedEdges = this.graph.ZZ();
            for (edges = this.graph.DC(); edges.M; edges.G()) {
                // Edges whose direction value is 0 are flagged here; SavePlanarization checks this
                // map to decide whether a node is treated as undirected.
                if ((this.directions.K(edges.XK) == 0)) {
                    this.undirectedEdges.J(edges.XK, true);
                }
            }
            this.componentMap = this.graph.ZZ();
            components = this.K(planarInformation, this.componentMap);
            // hiddenEdges starts as every edge of the graph. Each pass adds removed edges and the
            // edges flagged by planarInfo.Q, and after the loop all of it is restored.
            hiddenEdges = this.HideAllEdges(this.graph);
            for (int index = 0; (index < components.Length); index++) {
                component = components[index];
                for (edges = component.WC(); edges.M; edges.G()) {
                    this.graph.MK(edges.XK);
                }
                isolatedNodes.Clear();
                // Nodes whose TK is zero once only this component's edges are back are set aside
                // and hidden, so the planarizer runs without them; they are restored after the
                // results are saved.
                for (MV nodes = this.graph.AC(); nodes.M; nodes.G()) {
                    QR node = nodes.SK;
                    if ((node.TK == 0)) {
                        isolatedNodes.P(node);
                        this.graph.JK(nodes.SK);
                    }
                }
                TBZ.U(this, 0, "Compute Planar Subgraph for biconnected component...");
                this.planarizer.TK(this.planarInfo);
                System.Object[] message = new System.Object[4];
                message[0] = "BCC ";
                message[1] = index;
                message[2] = ":";
                message[3] = this.graph;
                TBZ.U(((string)(string.Concat(message))));
                // Read while this component's embedding is still current; each later pass
                // overwrites it.
                outerEdge = this.planarInfo.Q().K().XK;
                TBZ.U(this, 0, "Save planarization...");
                // Must run before the component's edges are hidden again, since it walks the
                // visible edges around every node.
                this.SavePlanarization(this.firstEdgesMap, this.lastEdgesMap, this.lastRestMap, this.firstRestMap, this.undirectedEdges);
                TBZ.U(this, 0, "Store hidden edges...");
                subgraphEdges = this.planarizer.D();
                for (edges = subgraphEdges.WC(); edges.M; edges.G()) {
                    this.planarEdges.P(edges.XK);
                }
                // Removed edges also go into hiddenEdges, so the final restore brings them back
                // just before the later loop hides exactly these edges again. EK and WK may return
                // null and are then skipped.
                if ((this.planarizer.EK() != null)) {
                    for (edges = this.planarizer.EK().WC(); edges.M; edges.G()) {
                        this.removedEdges.P(edges.XK);
                        hiddenEdges.P(edges.XK);
                    }
                }
                if ((this.planarizer.WK() != null)) {
                    this.additionalEdges.W(((UH)(this.planarizer.WK())));
                }
                for (MV nodes = isolatedNodes.QC(); nodes.M; nodes.G()) {
                    this.graph.MK(nodes.SK);
                }
                // Clears the graph for the next component: every visible edge is hidden, but only
                // those for which planarInfo.Q is true are recorded for the final restore, so the
                // others stay hidden after TK.
                for (edges = this.graph.DC(); edges.M; edges.G()) {
                    if (this.planarInfo.Q(edges.XK)) {
                        hiddenEdges.P(edges.XK);
                    }
                    this.graph.JK(edges.XK);
                }
            }
            // First restores everything that was hidden along the way, then hides the removed
            // edges. This leaves only the planar subgraph visible while the order and
            // embedding are rebuilt.
            for (edges = hiddenEdges.WC(); edges.M; edges.G()) {
                this.graph.MK(edges.XK);
            }
            for (edges = this.removedEdges.WC(); edges.M; edges.G()) {
                this.graph.JK(edges.XK);
            }
            this.RestoreEdgeOrder();
            this.planarInfo.R();
            this.planarInfo.U(this.planarInfo.G(outerEdge));
            // Set only after every step has run, so D keeps throwing if TK stops partway.
            this.planarized = true;
            // Z hands back the node maps, so their contents can't be read after TK; a second TK
            // call makes new ones.
            this.Z();
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual SV D() {
            if (this.planarized) {
                return this.planarEdges;
            }
            // Reached whenever TK has not completed on this instance.
            throw new System.Exception("Invalid Execution Order: call \'createPlanarization\' first!");
        }
        
        /// <summary>
        /// Merges the current component's state into the four maps, reusing any list already stored
        /// for the node so lists from earlier components are extended, not replaced. A node with no
        /// first and last edge, or whose edges (or their planarInfo.J partners) are all in the
        /// undirected map, has all its edges appended to the shorter rest list, ties going to
        /// firstRest: with lastRest at 3 and firstRest at 2 they go to firstRest. Otherwise its
        /// edges are cut into the two segments below.
        /// </summary>
        private void SavePlanarization(ZR firstMap, ZR lastMap, ZR lastRest, ZR firstRest, HV undirected) {
            MV nodes = this.graph.AC();
            while (nodes.M) {
                QR node = nodes.SK;
                KV firstEdge = this.directions.K(node);
                KV lastEdge = this.directions.Z(node);
                SV firstSegment = ((SV)(firstMap.D(node)));
                if ((firstSegment == null)) {
                    firstSegment = new SV();
                }
                SV lastSegment = ((SV)(lastMap.D(node)));
                if ((lastSegment == null)) {
                    lastSegment = new SV();
                }
                SV lastRestEdges = ((SV)(lastRest.D(node)));
                if ((lastRestEdges == null)) {
                    lastRestEdges = new SV();
                }
                SV firstRestEdges = ((SV)(firstRest.D(node)));
                if ((firstRestEdges == null)) {
                    firstRestEdges = new SV();
                }
                // A single edge found in neither form makes the node count as directed.
                bool allUndirected = true;
                for (TV edges = node.WK(); edges.M; edges.G()) {
                    if ((!undirected.P(edges.XK) 
                                && !undirected.P(this.planarInfo.J(edges.XK)))) {
                        allUndirected = false;
                        break;
                    }
                }
                if ((((firstEdge == null) 
                            && (lastEdge == null)) 
                            || allUndirected)) {
                    if ((lastRestEdges.Count >= firstRestEdges.Count)) {
                        for (TV edges = node.WK(); edges.M; edges.G()) {
                            firstRestEdges.P(edges.XK);
                        }
                        firstRest.R(node, firstRestEdges);
                    }
                    else {
                        for (TV edges = node.WK(); edges.M; edges.G()) {
                            lastRestEdges.P(edges.XK);
                        }
                        lastRest.R(node, lastRestEdges);
                    }
                }
                else {
                    // Walks from firstEdge with UK until firstEdge or lastEdge comes up again, so
                    // the segment always holds at least firstEdge. If UK yields a, b, c, d in turn
                    // and then wraps, with firstEdge a and lastEdge c, this walk takes a, b and
                    // the walk below takes c, d. With lastEdge null the walk goes all the way
                    // round.
                    if ((firstEdge != null)) {
                        // Built on its own first and then copied into firstSegment with T.
                        SV segment = new SV();
                        TV cursor = node.WK(firstEdge);
                        do {
                            segment.T(cursor.XK);
                            cursor.UK();
                        } while (((cursor.XK != firstEdge) 
                                    && (cursor.XK != lastEdge)));
                        for (TV edges = segment.WC(); edges.M; edges.G()) {
                            firstSegment.T(edges.XK);
                        }
                        firstMap.R(node, firstSegment);
                    }
                    if ((lastEdge != null)) {
                        TV cursor = node.WK(lastEdge);
                        do {
                            lastSegment.P(cursor.XK);
                            cursor.UK();
                        } while (((cursor.XK != firstEdge) 
                                    && (cursor.XK != lastEdge)));
                        lastMap.R(node, lastSegment);
                    }
                }
                // The node cursor advances here, at the end of the loop body.
                nodes.G();
            }
        }
        
        /// <summary>
        /// Builds each node's order as its first segment, then firstRest, then its last segment,
        /// then lastRest, and gives it to the node through KC wrapped in DWC. It also sets the
        /// node's first and last edge in directions to VC of the matching segment, or to null when
        /// that segment is missing or its G is set.
        /// </summary>
        private void RestoreEdgeOrder() {
            MV nodes = this.graph.AC();
            while (nodes.M) {
                QR node = nodes.SK;
                SV order = new SV();
                SV firstSegment = ((SV)(this.firstEdgesMap.D(node)));
                if (((firstSegment == null) 
                            || firstSegment.G)) {
                    this.directions.K(node, ((KV)(null)));
                }
                else {
                    this.directions.K(node, firstSegment.VC());
                    for (TV edges = firstSegment.WC(); edges.M; edges.G()) {
                        order.P(edges.XK);
                    }
                }
                SV firstRestEdges = ((SV)(this.firstRestMap.D(node)));
                if ((firstRestEdges != null)) {
                    order.W(((ORK)(firstRestEdges)));
                }
                SV lastSegment = ((SV)(this.lastEdgesMap.D(node)));
                if (((lastSegment == null) 
                            || lastSegment.G)) {
                    this.directions.Z(node, ((KV)(null)));
                }
                else {
                    this.directions.Z(node, lastSegment.VC());
                    for (TV edges = lastSegment.WC(); edges.M; edges.G()) {
                        order.P(edges.XK);
                    }
                }
                SV lastRestEdges = ((SV)(this.lastRestMap.D(node)));
                if ((lastRestEdges != null)) {
                    order.W(((ORK)(lastRestEdges)));
                }
                node.KC(new PWC.DWC(order));
                nodes.G();
            }
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual SV EK() {
            return this.removedEdges;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual TV WK() {
            return this.additionalEdges.WC();
        }
        
        /// <summary>
        /// Passes the same map to VV.F for the count and to VV.S, which returns one edge list per
        /// component.
        /// </summary>
        protected virtual SV[] K(XPC planarInformation, HV components) {
            int count = VV.F(planarInformation.D(), components);
            SV[] result = VV.S(planarInformation.D(), components, count);
            return result;
        }
        
        /// <summary>
        /// Starts the cursor with YK and records each edge before hiding it, so the caller can
        /// restore exactly this set.
        /// </summary>
        private SV HideAllEdges(zaldaNia.jalsaTro.Algorithms.Graph target) {
            KV edge = null;
            SV edges = new SV();
            TV cursor = target.DC();
            cursor.YK();
            while (cursor.M) {
                edge = cursor.XK;
                edges.P(edge);
                target.JK(edge);
                cursor.G();
            }
            return edges;
        }
        
        public virtual void Z() {
            // Only componentMap and undirectedEdges go through XZ; the four node maps go through
            // IZ, matching how TK made them with ZZ and CZ.
            this.graph.IZ(this.firstEdgesMap);
            this.graph.IZ(this.lastEdgesMap);
            this.graph.XZ(this.componentMap);
            this.graph.IZ(this.lastRestMap);
            this.graph.IZ(this.firstRestMap);
            this.graph.XZ(this.undirectedEdges);
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual void VK(XVC edgeDirections) {
            this.directions = edgeDirections;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual void RK(HV marks) {
            this.edgeMarks = marks;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual QR LK() {
            return null;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual QR BK() {
            return null;
        }
        
        /// <summary>
        /// Ranks two edges by the IndexOf positions they have in the order list, so a node's edges
        /// follow the segment and rest sequence built in RestoreEdgeOrder.
        /// </summary>
        private sealed class DWC : System.Collections.IComparer {
            private readonly SV order;
            
            public DWC(SV order) {
                this.order = order;
            }
            
            public int Compare(object e1, object e2) {
                KV first = ((KV)(e1));
                KV second = ((KV)(e2));
                return MQ.L(order.IndexOf(first), order.IndexOf(second));
            }
        }
    }
}
