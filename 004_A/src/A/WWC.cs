/*
 * Runs a planar embedding of the graph in planarInfo as a fixed series of steps. KK needs the
 * setters run first: YK for planarInfo, which it checks, and ZK for directions, which it uses at
 * once. The other maps and flags are passed to GWC, NWC, BWC and FVC. KK planarizes with an MWC,
 * keeps type-0 planar edges as fixed, routes the other planar edges back one at a time through
 * FVC, re-derives each node's first and last edges, reroutes with JMC when allowed, and finally
 * reinserts the edges the planarizer removed. The phase times and edge counts are kept in fields
 * read by O, F, P, U and S.
 */
namespace A {
    using System;
    using zaldaNia.jalsaTro.Algorithms;
    
    
    internal class WWC : HWC {
        private XPC planarInfo = null;
        private XVC directions = null;
        private HV typeMap = null;
        private HV groupMap = null;
        private HV rerouteMap = null;
        private HV nodeMap = null;
        private ZR edgeListMap = null;
        private HV extraMap = null;
        private bool allowRandomization;
        private bool edgeRerouting;
        /// <summary>
        /// -1 is logged as no bound on reroute iterations; the value is passed unchanged to the
        /// rerouter.
        /// </summary>
        private int rerouteIterations = -1;
        /// <summary>
        /// Handed to the MWC planarizer through its UHC view before it runs.
        /// </summary>
        private int randomTreeCount = 50;
        private RMK timer = new RMK();
        /// <summary>
        /// These three fields each hold the int cast of timer.I() taken after one phase of KK.
        /// </summary>
        private int planarizationTime;
        private int embeddingTime;
        private int reroutingTime;
        private int reinsertedEdgeCount;
        private int fixedEdgeCount;
        /// <summary>
        /// Gates every check in K(bool, bool); while it is false those checks return at once.
        /// </summary>
        private bool checkConsistency;
        public WWC() {
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual void YK(XPC value) {
            this.planarInfo = value;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual void K(bool value) {
            this.edgeRerouting = value;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual int W() {
            return this.rerouteIterations;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual void Z(int value) {
            this.rerouteIterations = value;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual bool L() {
            return this.allowRandomization;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual void Z(bool value) {
            this.allowRandomization = value;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual int D() {
            return this.randomTreeCount;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual void K(int value) {
            this.randomTreeCount = value;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual void ZK(XVC value) {
            this.directions = value;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual void Z(HV value) {
            this.groupMap = value;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual void K(ZR value) {
            this.edgeListMap = value;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual void O(HV value) {
            this.typeMap = value;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual void I(HV value) {
            this.nodeMap = value;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual void U(HV value) {
            this.rerouteMap = value;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual void K(HV value) {
            this.extraMap = value;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual int O() {
            return this.planarizationTime;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual int F() {
            return this.embeddingTime;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual int P() {
            return this.reroutingTime;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual int U() {
            return this.reinsertedEdgeCount;
        }
        
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual int S() {
            return this.fixedEdgeCount;
        }
        
        public virtual void KK() {
            this.LogSettings();
            if ((this.planarInfo == null)) {
                throw new System.Exception("Forgot to set PlanarInformation!");
            }
            // Binds directions to planarInfo before anything reads edge directions. Edges still at
            // direction 0 right after this are kept in undirectedEdges for the optional rerouting
            // at the end.
            this.directions.K(this.planarInfo);
            // A graph map that is released only at the end of KK; it flags each removed edge
            // together with its planarInfo.J partner.
            HV removedEdgeMarks = this.planarInfo.D().ZZ();
            BV edgeTypes = this.directions.O();
            // embedder.K runs before any routing; its Z runs only after routing and the direction
            // repair.
            EMC embedder = new EMC(this.planarInfo);
            embedder.K();
            SV undirectedEdges = new SV();
            for (TV edges = this.planarInfo.D().DC(); edges.M; edges.G()) {
                KV edge = edges.XK;
                if ((this.directions.K(edge) == 0)) {
                    undirectedEdges.P(edge);
                }
            }
            // When the graph's IC is 0, KK stops after embedder.Z and setting U from V().BK(). No
            // planarization, timing or reinsertion happens, so the time and count fields keep
            // their previous values.
            if ((this.planarInfo.D().IC == 0)) {
                embedder.Z();
                this.planarInfo.U(this.planarInfo.V().BK());
                return;
            }
            // builder.Z runs before planarization, and builder.K runs with the fixed and routed
            // lists after it.
            GWC builder = new GWC(this.planarInfo.D(), edgeTypes, this.groupMap);
            builder.Z();
            this.timer.T();
            AWC planarizer = new MWC();
            ((MWC)(planarizer)).I(this.allowRandomization);
            ((UHC)(((MWC)(planarizer)))).K(this.randomTreeCount);
            planarizer.VK(this.directions);
            planarizer.RK(this.groupMap);
            planarizer.TK(this.planarInfo);
            this.planarizationTime = ((int)(this.timer.I()));
            // Checks planarity, the outer face, that every edge is directed and the st property,
            // but only when checkConsistency is set.
            this.K(true, true);
            SV fixedEdges = new SV();
            SV edgesToRoute = new SV();
            // Splits the planarizer's planar edges by edgeTypes: type 0 is fixed and any other
            // type must be routed. Edges outside planarizer.D() go into neither list.
            TV planarEdges = planarizer.D().WC();
            while (planarEdges.M) {
                KV edge = planarEdges.XK;
                if ((edgeTypes.V(edge) == 0)) {
                    fixedEdges.P(edge);
                }
                else {
                    edgesToRoute.P(edge);
                }
                planarEdges.G();
            }
            builder.K(this.planarInfo, fixedEdges, edgesToRoute);
            builder.K();
            // normalizer.K runs before the removed edges are marked and its Z runs after
            // ResetDirections, so the two calls bracket routing.
            NWC normalizer = new NWC(this.edgeListMap, this.directions, this.typeMap);
            normalizer.K(this.planarInfo);
            SV removedEdges = planarizer.EK();
            // Marking both each removed edge and its J partner lets later steps see the mark from
            // either side.
            for (TV edges = removedEdges.WC(); edges.M; edges.G()) {
                removedEdgeMarks.J(edges.XK, true);
                removedEdgeMarks.J(this.planarInfo.J(edges.XK), true);
            }
            // Installed on planarInfo through Z here and taken off through K at the very end of
            // KK, so it is active during routing, rerouting and reinsertion.
            PNC dummyHandler = new BWC(this.planarInfo, this.groupMap, this.nodeMap, removedEdgeMarks, this.typeMap, this.extraMap);
            this.planarInfo.Z(dummyHandler);
            QR firstNode = planarizer.LK();
            QR secondNode = planarizer.BK();
            this.timer.T();
            // Takes the planarizer's BK node before its LK node.
            FVC router = new FVC(this.planarInfo, this.directions, secondNode, firstNode);
            router.K(this.groupMap);
            router.Z(this.rerouteMap);
            // Recorded before the loop below, which runs until edgesToRoute.G is true.
            this.reinsertedEdgeCount = edgesToRoute.Count;
            IW timeLimit = IW.KK(this.planarInfo.D());
            // Each pass takes an edge from edgesToRoute with YK and hands it to the router
            // together with the rest of the list and the removed edges, then checks consistency
            // again. timeLimit.M() is also called on each pass.
            while (!edgesToRoute.G) {
                timeLimit.M();
                KV edge = ((KV)(edgesToRoute.YK()));
                router.K(edge, edgesToRoute, removedEdges);
                this.K(true, true);
            }
            // Receives the planarizer's BK node as firstNode and its LK node as secondNode.
            this.K(this.directions, removedEdgeMarks, secondNode, firstNode);
            embedder.Z();
            // Clears direction on the planarizer's additional edges and their parts, then
            // recomputes first and last edges per node.
            this.ResetDirections(planarizer.WK());
            normalizer.Z(this.planarInfo);
            JMC rerouter = new JMC(this.planarInfo);
            // An edge marked as removed costs 1, and any other edge costs 10.
            HV edgeCosts = new WWC.EWC(removedEdgeMarks);
            rerouter.K(edgeCosts);
            rerouter.Z(fixedEdges);
            // Only planarity and the outer face are checked here; directions and the st property
            // are not.
            this.K(false, false);
            this.fixedEdgeCount = fixedEdges.Count;
            this.embeddingTime = ((int)(this.timer.I()));
            this.timer.T();
            // Rerouting runs only when edgeRerouting is set and timeLimit.M() returns false;
            // reroutingTime is recorded in either case.
            if ((!timeLimit.M() 
                        && this.edgeRerouting)) {
                rerouter.K(this.rerouteIterations, undirectedEdges);
            }
            this.reroutingTime = ((int)(this.timer.I()));
            // planarInfo.M runs here and again inside ReinsertEdges when there are edges to
            // reinsert.
            this.planarInfo.M();
            // Runs before the marks are released, because ReinsertEdges writes to them.
            this.ReinsertEdges(removedEdges, removedEdgeMarks);
            this.planarInfo.D().XZ(removedEdgeMarks);
            this.planarInfo.K(dummyHandler);
        }
        
        /// <summary>
        /// Re-derives each node's first and last edges from the direction values, then moves them
        /// off marked edges. For nodes other than the two given ones, it skips edges with direction
        /// 0 and takes the value d of the first directed edge. It stops at the next edge with the
        /// other value and again at the next one with d. Each stop is stored through directions.K
        /// when its value is 2 and through directions.Z otherwise. Marked edges end with direction
        /// 0.
        /// </summary>
        public virtual void K(XVC edgeDirections, HV markedEdges, QR firstNode, QR secondNode) {
            zaldaNia.jalsaTro.Algorithms.Graph graph = this.planarInfo.D();
            int firstDirection;
            int otherDirection;
            MV nodes = graph.AC();
            while (nodes.M) {
                QR node = nodes.SK;
                if ((!firstNode.Equals(node) 
                            && !secondNode.Equals(node))) {
                    TV edges = node.WK();
                    while ((edges.M 
                                && (edgeDirections.K(edges.XK) == 0))) {
                        edges.UK();
                    }
                    firstDirection = edgeDirections.K(edges.XK);
                    // Any first value other than 2 is paired with 2, so 1 pairs with 2 and 2 pairs
                    // with 1.
                    if ((firstDirection == 2)) {
                        otherDirection = 1;
                    }
                    else {
                        otherDirection = 2;
                    }
                    while ((edges.M 
                                && (edgeDirections.K(edges.XK) != otherDirection))) {
                        edges.UK();
                    }
                    if ((edgeDirections.K(edges.XK) == 2)) {
                        edgeDirections.K(node, edges.XK);
                    }
                    else {
                        edgeDirections.Z(node, edges.XK);
                    }
                    while ((edges.M 
                                && (edgeDirections.K(edges.XK) != firstDirection))) {
                        edges.UK();
                    }
                    if ((edgeDirections.K(edges.XK) == 2)) {
                        edgeDirections.K(node, edges.XK);
                    }
                    else {
                        edgeDirections.Z(node, edges.XK);
                    }
                }
                // This applies to every node, the two given ones included. The last edge is
                // cleared, then a walk from it over consecutive direction-1 edges takes the first
                // unmarked one. Example: if the old last edge e1 is marked and the next edge e2
                // has direction 1 and no mark, e2 becomes the last edge; if e2 had direction 2,
                // the walk stops and the last edge stays null.
                KV lastEdge = this.directions.Z(node);
                if ((lastEdge != null)) {
                    this.directions.Z(node, ((KV)(null)));
                    TV cursor = node.WK(lastEdge);
                    do {
                        KV edge = cursor.XK;
                        if ((this.directions.K(edge) != 1)) {
                            break;
                        }
                        if (!markedEdges.P(edge)) {
                            this.directions.Z(node, edge);
                            break;
                        }
                        cursor.UK();
                    } while ((cursor.XK != lastEdge));
                }
                // Same walk for the first edge, over consecutive direction-2 edges.
                KV firstEdge = this.directions.K(node);
                if ((firstEdge != null)) {
                    this.directions.K(node, ((KV)(null)));
                    TV cursor = node.WK(firstEdge);
                    do {
                        KV edge = cursor.XK;
                        if ((this.directions.K(edge) != 2)) {
                            break;
                        }
                        if (!markedEdges.P(edge)) {
                            this.directions.K(node, edge);
                            break;
                        }
                        cursor.UK();
                    } while ((cursor.XK != firstEdge));
                }
                nodes.G();
            }
            // Done last, because the walks above still read the direction values of marked edges.
            for (TV edges = graph.DC(); edges.M; edges.G()) {
                if (markedEdges.P(edges.XK)) {
                    this.directions.K(edges.XK, 0);
                }
            }
        }
        
        /// <summary>
        /// Skipped when edges.G is true. Otherwise planarInfo.K takes the edges back, every edge in
        /// the graph has its mark cleared, and planarInfo.M runs again.
        /// </summary>
        private void ReinsertEdges(SV edges, HV marks) {
            if ((edges.G == false)) {
                this.planarInfo.K(edges);
                for (TV cursor = this.planarInfo.D().DC(); cursor.M; cursor.G()) {
                    marks.J(cursor.XK, false);
                }
                this.planarInfo.M();
            }
        }
        
        /// <summary>
        /// Sets direction 0 on each given edge, on each part planarInfo.H lists for it, and on each
        /// part's J partner; the cursor passed in is used up. Then each node's first edge moves to
        /// the first direction-2 edge met when walking from the old one, the old one included, and
        /// its last edge moves to the first direction-1 edge. A null start, or a full circle with
        /// no match, leaves null.
        /// </summary>
        private void ResetDirections(TV edges) {
            for (; edges.M; edges.G()) {
                KV edge = edges.XK;
                this.directions.K(edge, 0);
                for (TV parts = this.planarInfo.H(edge); parts.M; parts.G()) {
                    this.directions.K(parts.XK, 0);
                    this.directions.K(this.planarInfo.J(parts.XK), 0);
                }
            }
            for (MV nodes = this.planarInfo.D().AC(); nodes.M; nodes.G()) {
                QR node = nodes.SK;
                KV firstEdge = this.directions.K(node);
                KV newFirst = null;
                if ((firstEdge != null)) {
                    TV cursor = node.WK(firstEdge);
                    do {
                        KV edge = cursor.XK;
                        if ((this.directions.K(edge) == 2)) {
                            newFirst = edge;
                        }
                        cursor.UK();
                    } while (((cursor.XK != firstEdge) 
                                && (newFirst == null)));
                }
                this.directions.K(node, newFirst);
                KV lastEdge = this.directions.Z(node);
                KV newLast = null;
                if ((lastEdge != null)) {
                    TV cursor = node.WK(lastEdge);
                    do {
                        KV edge = cursor.XK;
                        if ((this.directions.K(edge) == 1)) {
                            newLast = edge;
                        }
                        cursor.UK();
                    } while (((cursor.XK != lastEdge) 
                                && (newLast == null)));
                }
                this.directions.Z(node, newLast);
            }
        }
        
        public virtual void CK() {
            this.planarInfo.T();
            this.planarInfo.UK();
        }
        
        /// <summary>
        /// Returns at once unless checkConsistency is set. Otherwise it throws when planarInfo.J or
        /// H is false, then runs H for edge directions and tests directions.Z for the st property
        /// as the flags ask.
        /// </summary>
        protected virtual void K(bool checkDirections, bool checkStGraph) {
            if (this.checkConsistency) {
                if ((this.planarInfo.J() == false)) {
                    throw new System.Exception("Not Planar!");
                }
                if ((this.planarInfo.H() == false)) {
                    throw new System.Exception("Outer Face not set !");
                }
            }
            else {
                return;
            }
            if (checkDirections) {
                this.H();
            }
            if (checkStGraph) {
                if ((this.directions.Z() == false)) {
                    throw new System.Exception("Not an st graph !");
                }
            }
        }
        
        /// <summary>
        /// Throws on the first edge whose direction value is 0, naming that edge in the message.
        /// </summary>
        protected virtual void H() {
            for (TV edges = this.planarInfo.D().DC(); edges.M; edges.G()) {
                if ((this.directions.K(edges.XK) == 0)) {
                    throw new System.Exception(((string)(string.Concat("Edge has no direction (", edges.XK, ") !"))));
                }
            }
        }
        
        private void LogResult() {
            TBZ.U(this, 0, ((string)(string.Concat("  result is planar? ", this.planarInfo.J()))));
            TBZ.U(this, 0, ((string)(string.Concat("Outer face: ", this.planarInfo.Q()))));
            TBZ.U(this, 0, "**********************************");
            TBZ.U(this, 0, "***** PLANAR EMBEDDING DONE! *****");
            TBZ.U(this, 0, "**********************************\n");
        }
        
        /// <summary>
        /// The banner is logged at level 0 and the settings at level 3.
        /// </summary>
        private void LogSettings() {
            TBZ.U(this, 0, "***************************************");
            TBZ.U(this, 0, "********   PLANAR EMBEDDING    ********");
            TBZ.U(this, 0, "***************************************");
            TBZ.U(this, 3, "\nSETTINGS:");
            TBZ.U(this, 3, ((string)(string.Concat("  edge rerouting enabled    : ", this.edgeRerouting))));
            if ((this.rerouteIterations == -1)) {
                TBZ.U(this, 3, "  no reroute iterations bound");
            }
            else {
                TBZ.U(this, 3, ((string)(string.Concat("  reroute iterations        : ", this.rerouteIterations))));
            }
            TBZ.U(this, 3, ((string)(string.Concat("  allow randomization       : ", this.allowRandomization, "\n"))));
        }
        
        private void LogEdgeDirections() {
            TBZ.U(0, "*** SHOWING EDGE DIRECTIONS ***");
            TV edges = this.planarInfo.D().DC();
            while (edges.M) {
                TBZ.U(0, ((string)(string.Concat(" Edge: ", edges.XK, " direction: ", this.directions.K(edges.XK)))));
                edges.G();
            }
        }
        
        /// <summary>
        /// Dumps the faces, the outer face, each node's edges with its first-in and first-out
        /// edges, and then all edge directions, all at level 0.
        /// </summary>
        protected virtual void T() {
            TBZ.U(0, "\n******************* DEBUG INFORMATION *******************");
            TBZ.U(0, "SHOWING FACES");
            FJC faces = this.planarInfo.V();
            while (faces.M) {
                TBZ.U(0, ((string)(string.Concat("  Face: ", faces.BK()))));
                faces.G();
            }
            TBZ.U(0, ((string)(string.Concat("  outer face: ", this.planarInfo.Q()))));
            MV nodes = this.planarInfo.D().AC();
            TBZ.U(0, "\nSHOWING CIRCULAR EDGE ORDER / FIRST IN AND FIRST OUT");
            while (nodes.M) {
                QR node = nodes.SK;
                TBZ.U(0, ((string)(string.Concat("  currentNode: ", node))));
                TV edges = node.WK();
                while (edges.M) {
                    TBZ.U(0, ((string)(string.Concat("    outedge: ", edges.XK))));
                    edges.G();
                }
                TBZ.U(0, ((string)(string.Concat("  first in : ", this.directions.K(node)))));
                TBZ.U(0, ((string)(string.Concat("  first out: ", this.directions.Z(node)))));
                nodes.G();
            }
            TBZ.U(0, "EDGE DIRECTIONS");
            this.LogEdgeDirections();
            TBZ.U(0, "**********************************************************");
        }
        
        /// <summary>
        /// Cost map given to the rerouter: V returns 1 for keys the marks map reports as set and 10
        /// for all others.
        /// </summary>
        internal class EWC : TJ {
            private HV marks;
            
            public EWC(HV marks) {
                this.marks = marks;
            }
            
            public override int V(object K) {
                if (this.marks.P(K)) {
                    return 1;
                }
                return 10;
            }
        }
    }
}
