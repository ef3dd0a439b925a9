/*
 * Builds the dual of a planar embedded graph and keeps it up to date. Each primal face gets one
 * dual node, and each primal edge on a face boundary gets one dual edge, with maps in both
 * directions for faces and nodes and for edges. The constructor creates the maps and calls L(),
 * which rebuilds the dual from scratch and sets the flag that every lookup checks. XR, RR, AR and
 * LR patch the dual using faces and edges read from the primal, so the primal must already hold
 * the change; each ends by calling the W() hook. U() works the other way, reordering primal node
 * edges from the dual's faces.
 */
namespace A {
    /// <summary>
    /// Represents a graph and its dual graph. Clients can retrieve the mapping between faces of the graph and
    /// nodes of the dual graph, and between edges of the graph and edges of the dual graph. </summary>
    /// <remarks>
    /// <p>
    /// This class represents a planar embedded graph and its corresponding dual graph.
    /// Every face of the graph is represented by a node of the dual graph and every edge
    /// of the graph is crossed by exactly one edge of the dual graph. Both mappings can be
    /// retrieved in either direction.
    /// 
    /// For convenience, a set of methods is provided with the help of which clients can
    /// easily modify the embedding and update the dual graph and the internal maps.
    /// </p>
    /// </remarks>
    internal class VAL : RPA, RYA {
        /// <summary>
        /// Delegates with a null edge set, so no ER/BR calls are made on the primal graph.
        /// </summary>
        public VAL(RPA primalEmbedding)
            : this(primalEmbedding, null) {
        }
        
        /// <summary>
        /// Constructs a dual graph for a given planar embedded graph </summary>
        /// <param name="primalEmbedding"> the given embedded graph. The graph should  <b> not </b> contain self-loops </param>
        /// <param name="edges"> edges that are left out of the graph while the maps are created, or <c>null</c> </param>
        public VAL(RPA primalEmbedding, YXR edges) : base(new zaldaNia.jalsaTro.Algorithms.Graph()) {
            this.primal = primalEmbedding;
            this.primalGraph = this.primal.O();
            // Each edge in edges gets ER on the primal graph before the dual-side maps are
            // created, and BR on the same edges right after, before L() runs.
            if (edges != null) {
                for (PXR cursor = edges.ZA(); cursor.Q; cursor.P()) {
                    primalGraph.ER(cursor.UR);
                }
            }
            // faceToNode is a standalone map. The two maps below are obtained from the dual graph
            // (base.O()), and WR later hands them back to it.
            this.faceToNode = new OOL();
            this.dualToPrimalEdge = base.O().RL();
            this.nodeToFace = base.O().XL();
            if (edges != null) {
                for (PXR cursor = edges.ZA(); cursor.Q; cursor.P()) {
                    primalGraph.BR(cursor.UR);
                }
            }
            // The dual is built at once, so a new instance can answer lookups. If L() throws, the
            // constructor throws too.
            L();
        }
        
        /// <summary>
        /// Acts only when the primal embedding is an OEA, passing this object to its L; otherwise
        /// nothing happens. R() mirrors it with the OEA's R.
        /// </summary>
        public virtual void S() {
            if (primal is OEA) {
                ((OEA)primal).L(this);
            }
        }
        
        public virtual void R() {
            if (primal is OEA) {
                ((OEA)primal).R(this);
            }
        }
        /// <summary>
        /// Each of the four lookups throws until L() has passed both of its consistency checks. The
        /// update methods call them, so they throw before that too.
        /// </summary>
        public virtual CAL R(VAR dualNode) {
            if (!this.dualGraphComputed) {
                throw new System.Exception("Wrong execution order: call computeDualGraph() first!");
            }
            return (CAL)this.nodeToFace.O(dualNode);
        }
        
        public virtual VAR R(CAL face) {
            if (!this.dualGraphComputed) {
                throw new System.Exception("Wrong execution order: call computeDualGraph() first!");
            }
            return (VAR)this.faceToNode.K(face);
        }
        
        public virtual OXR R(OXR dualEdge) {
            if (this.dualGraphComputed) {
                return (OXR)this.dualToPrimalEdge.O(dualEdge);
            }
            throw new System.Exception("Wrong execution order: call computeDualGraph() first!");
        }
        
        public virtual OXR L(OXR primalEdge) {
            if (!this.dualGraphComputed) {
                throw new System.Exception("Wrong execution order: call computeDualGraph() first!");
            }
            return (OXR)this.primalToDualEdge.O(primalEdge);
        }
        
        /// <summary>
        /// Rebuilds the dual completely in two passes over the primal faces: first nodes, then
        /// edges.
        /// </summary>
        public virtual void L() {
            zaldaNia.jalsaTro.Algorithms.Graph graph = O();
            // The dual graph and faceToNode are emptied and primalToDualEdge is replaced by a new
            // map, so a second call does not add to old entries.
            graph.UA();
            this.faceToNode.Z();
            this.primalToDualEdge = UZL.W();
            // Every dual node is created first, so the second pass can find the node of any face,
            // including faces it has not visited yet.
            for (GAL faces = primal.F(); faces.Q; faces.P()) {
                CAL face = faces.JR();
                VAR node = graph.KR();
                MapFace(face, node);
            }
            for (GAL faces = primal.F(); faces.Q; faces.P()) {
                CAL face = faces.JR();
                VAR source = (VAR)faceToNode.K(face);
                PXR edges = face.R();
                edges.RR();
                while (edges.Q) {
                    OXR primalEdge = edges.UR;
                    OXR reverseEdge = primal.Z(primalEdge);
                    // This is null while the reverse edge's face is still unvisited, so a pair is
                    // linked with S only when its second dual edge is made. Example: e lies on f1
                    // and its reverse r on f2; visiting f1 makes f1→f2 unpaired, then visiting f2
                    // makes f2→f1 and pairs it with the first.
                    OXR reverseDualEdge = (OXR)primalToDualEdge.O(reverseEdge);
                    VAR target = (VAR)faceToNode.K(primal.P(reverseEdge));
                    OXR dualEdge = graph.GR(source, target);
                    if (reverseDualEdge != null) {
                        S(reverseDualEdge, dualEdge);
                        if (reverseDualEdge.Q != dualEdge.P && reverseDualEdge.P != dualEdge.Q) {
                            throw new System.Exception(" ***** Error setting reverse edge *****");
                        }
                    }
                    MapEdge(primalEdge, dualEdge);
                    edges.H();
                }
            }
            // The dual graph's LA is compared with the primal graph's, and the primal face count
            // with faceToNode's size; a mismatch throws. dualGraphComputed is set only after both
            // checks pass.
            bool consistent = false;
            if (graph.LA == primalGraph.LA) {
                consistent = primal.L.Count == faceToNode.V();
            }
            if (!consistent) {
                throw new System.Exception("Error computing dual graph!");
            }
            this.dualGraphComputed = true;
        }
        /// <summary>
        /// Reorders the edges around each primal node to follow the faces of the dual embedding.
        /// </summary>
        public virtual void U() {
            NXR edgeOrder = UZL.L(new int[primalGraph.AA]);
            D();
            for (GAL faces = F(); faces.Q; faces.P()) {
                CAL face = faces.JR();
                // Numbering restarts at 0 on each dual face and follows its boundary. Each number
                // is stored on the reverse of the primal edge behind that dual edge.
                int index = 0;
                for (PXR edges = face.R(); edges.Q; edges.P()) {
                    OXR primalEdge = (OXR)dualToPrimalEdge.O(edges.UR);
                    edgeOrder.P(primal.Z(primalEdge), index++);
                }
            }
            for (IRR nodes = primalGraph.CA(); nodes.Q; nodes.P()) {
                // Sorts each primal node's edges by descending stored number. Example: numbers 0,
                // 1, 2 give the order 2, 1, 0.
                nodes.IR.RA(new VAL.EdgeOrderComparer(edgeOrder));
            }
        }
        
        /// <summary>
        /// Replaces the dual pair of edge with one pair per entry of newEdges. Every new pair joins
        /// the same two face nodes as the old pair.
        /// </summary>
        public virtual void XR(OXR edge, OXR[] newEdges) {
            OXR dualEdge = L(edge);
            // An edge with no dual edge makes the method return without calling W().
            if (dualEdge == null) {
                return;
            }
            OXR reverseEdge = primal.Z(edge);
            CAL face = primal.P(edge);
            VAR faceNode = R(face);
            CAL reverseFace = primal.P(reverseEdge);
            VAR reverseFaceNode = R(reverseFace);
            OXR reverseDualEdge = L(reverseEdge);
            OXR previous = dualEdge;
            OXR previousReverse = reverseDualEdge;
            for (int i = 0; i < newEdges.Length; i++) {
                OXR newEdge = newEdges[i];
                OXR newReverseEdge = primal.Z(newEdge);
                // Each new dual edge is inserted after the one before it, so the new dual edges
                // follow the order of newEdges; each reverse one goes before the one before it.
                OXR newDualEdge = azc.GR(faceNode, previous, reverseFaceNode, (OXR)null, RRR.L, RRR.L);
                OXR newReverseDualEdge = azc.GR(reverseFaceNode, previousReverse, faceNode, (OXR)null, RRR.R, RRR.R);
                S(newDualEdge, newReverseDualEdge);
                MapEdge(newEdge, newDualEdge);
                MapEdge(newReverseEdge, newReverseDualEdge);
                previous = newDualEdge;
                previousReverse = newReverseDualEdge;
            }
            // The old mappings are cleared before the old dual edges are deleted. Only the
            // primal-to-dual direction is set to null here.
            this.primalToDualEdge.D(edge, (object)null);
            this.primalToDualEdge.D(reverseEdge, (object)null);
            azc.DR(dualEdge);
            azc.DR(reverseDualEdge);
            W();
        }
        /// <summary>
        /// Creates one dual pair for newEdge between the nodes of its two faces, then drops the
        /// dual pairs of every old edge.
        /// </summary>
        public virtual void RR(OXR[] oldEdges, OXR newEdge) {
            OXR reverseEdge = primal.Z(newEdge);
            CAL face = primal.P(newEdge);
            VAR faceNode = R(face);
            CAL reverseFace = primal.P(reverseEdge);
            VAR reverseFaceNode = R(reverseFace);
            OXR dualEdge = azc.GR(faceNode, reverseFaceNode);
            OXR reverseDualEdge = azc.GR(reverseFaceNode, faceNode);
            S(dualEdge, reverseDualEdge);
            MapEdge(newEdge, dualEdge);
            MapEdge(reverseEdge, reverseDualEdge);
            for (int i = 0; i < oldEdges.Length; i++) {
                OXR oldEdge = oldEdges[i];
                OXR oldReverseEdge = primal.Z(oldEdge);
                // Looked up before the mapping is set to null below; after that, L would return
                // null for these edges.
                OXR oldDualEdge = L(oldEdge);
                OXR oldReverseDualEdge = L(oldReverseEdge);
                this.primalToDualEdge.D(oldEdge, (object)null);
                this.primalToDualEdge.D(oldReverseEdge, (object)null);
                azc.DR(oldDualEdge);
                azc.DR(oldReverseDualEdge);
            }
            W();
        }
        /// <summary>
        /// Handles a new primal edge that splits oldFaces into newFaces. New dual nodes are
        /// created, the pair for edge is built, the other boundary duals are moved onto the new
        /// nodes, and the old nodes are deleted.
        /// </summary>
        public virtual void AR(OXR edge, CAL[] oldFaces, CAL[] newFaces) {
            OXR reverseEdge = primal.Z(edge);
            VAR[] oldNodes = new VAR[oldFaces.Length];
            for (int i = 0; i < oldFaces.Length; i++) {
                oldNodes[i] = (VAR)this.faceToNode.K(oldFaces[i]);
            }
            // All new nodes are mapped before any dual edge is touched, because the loop below
            // uses R to find the node across edge, which may belong to another new face.
            VAR[] newNodes = new VAR[newFaces.Length];
            for (int i = 0; i < newFaces.Length; i++) {
                newNodes[i] = azc.KR();
                MapFace(newFaces[i], newNodes[i]);
            }
            OXR dualEdge = null;
            OXR reverseDualEdge = null;
            for (int i = 0; i < newFaces.Length; i++) {
                VAR node = newNodes[i];
                for (PXR edges = newFaces[i].R(); edges.Q; edges.P()) {
                    OXR faceEdge = edges.UR;
                    if (faceEdge == edge) {
                        dualEdge = azc.GR(node, R(primal.P(reverseEdge)));
                    } else if (faceEdge == reverseEdge) {
                        reverseDualEdge = azc.GR(node, R(primal.P(edge)));
                    } else {
                        // An existing boundary edge keeps the far end of its dual and its reverse
                        // dual. Only the end at this face is moved to the new node.
                        OXR faceReverseEdge = primal.Z(edges.UR);
                        OXR faceDualEdge = L(faceEdge);
                        OXR faceReverseDualEdge = L(faceReverseEdge);
                        azc.YR(faceDualEdge, node, faceDualEdge.P);
                        azc.YR(faceReverseDualEdge, faceReverseDualEdge.Q, node);
                    }
                }
            }
            S(dualEdge, reverseDualEdge);
            MapEdge(edge, dualEdge);
            MapEdge(reverseEdge, reverseDualEdge);
            // Old nodes are deleted only after their boundary edges have been moved away.
            for (int i = 0; i < oldNodes.Length; i++) {
                azc.FR(oldNodes[i]);
            }
            W();
        }
        /// <summary>
        /// Like AR but creates no dual edge: every boundary edge of the new faces is treated as
        /// existing. A boundary edge without a dual edge makes the .P read throw a
        /// NullReferenceException.
        /// </summary>
        public virtual void LR(OXR edge, CAL[] oldFaces, CAL[] newFaces) {
            VAR[] oldNodes = new VAR[oldFaces.Length];
            for (int i = 0; i < oldFaces.Length; i++) {
                oldNodes[i] = (VAR)faceToNode.K(oldFaces[i]);
            }
            VAR[] newNodes = new VAR[newFaces.Length];
            for (int i = 0; i < newFaces.Length; i++) {
                newNodes[i] = azc.KR();
                MapFace(newFaces[i], newNodes[i]);
            }
            for (int i = 0; i < newFaces.Length; i++) {
                VAR node = newNodes[i];
                for (PXR edges = newFaces[i].R(); edges.Q; edges.P()) {
                    OXR faceEdge = edges.UR;
                    OXR faceReverseEdge = primal.Z(edges.UR);
                    OXR faceDualEdge = L(faceEdge);
                    OXR faceReverseDualEdge = L(faceReverseEdge);
                    azc.YR(faceDualEdge, node, faceDualEdge.P);
                    azc.YR(faceReverseDualEdge, faceReverseDualEdge.Q, node);
                }
            }
            for (int i = 0; i < oldNodes.Length; i++) {
                azc.FR(oldNodes[i]);
            }
            W();
        }
        
        /// <summary>
        /// After the base cleanup, the two maps obtained from the dual graph are passed back to it
        /// through LL and AL, and faceToNode is cleared.
        /// </summary>
        public override void WR() {
            base.WR();
            zaldaNia.jalsaTro.Algorithms.Graph graph = O();
            graph.LL(this.dualToPrimalEdge);
            graph.AL(this.nodeToFace);
            this.faceToNode.Z();
        }
        /// <summary>
        /// This and MapEdge are the only places that fill both directions of a map pair, so the two
        /// directions stay in step.
        /// </summary>
        private void MapFace(CAL face, VAR node) {
            this.faceToNode.G(face, node);
            this.nodeToFace.D(node, face);
        }
        
        private void MapEdge(OXR primalEdge, OXR dualEdge) {
            this.dualToPrimalEdge.D(dualEdge, primalEdge);
            this.primalToDualEdge.D(primalEdge, dualEdge);
        }
        
        /// <summary>
        /// Called at the end of XR, RR, AR and LR, after the dual has been updated.
        /// </summary>
        protected virtual void W() {
            // void for subclasses
        }
        
        private zaldaNia.jalsaTro.Algorithms.Graph primalGraph;
        
        private NXR dualToPrimalEdge;
        
        /// <summary>
        /// Created anew by each L() call, not in the constructor, and keyed by primal edge.
        /// </summary>
        private NXR primalToDualEdge;
        
        private CTL faceToNode;
        
        private KRR nodeToFace;
        
        /// <summary>
        /// Stays false until an L() call passes its checks; nothing here sets it back to false.
        /// </summary>
        private bool dualGraphComputed;
        
        private RPA primal;
        
        /// <summary>
        /// Orders edges by descending number in the given map; equal numbers compare as 0.
        /// </summary>
        private sealed class EdgeOrderComparer : System.Collections.IComparer {
            private readonly NXR order;

            public EdgeOrderComparer(NXR order) {
                this.order = order;
            }

            public int Compare(object e1, object e2) {
                OXR first = (OXR)e1;
                OXR second = (OXR)e2;
                int firstIndex = order.F(first);
                int secondIndex = order.F(second);
                if (firstIndex > secondIndex) {
                    return -1;
                } else if (firstIndex < secondIndex) {
                    return 1;
                } else {
                    return 0;
                }
            }
        }
    }
}
