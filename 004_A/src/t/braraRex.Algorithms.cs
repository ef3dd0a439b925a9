/*
 * Keeps per-edge and per-node data for an embedding of a graph whose nodes sit in a tree
 * hierarchy, and uses that data to sort each node's edges and to split faces. A tree class maps
 * graph nodes to tree nodes, static helpers walk trees, and a layouter lays out group components
 * one at a time. In FBQ, edge data lives in a lazily created EdgeInfo per edge and node data in a
 * GIm per node, both held in maps obtained from the graph in the constructor and passed back by W.
 * K must be set through a(FBM) before any edge method that calls into it, and xu must fill the
 * inner and outer lists before xc, eM(FZ) or yn read them. FBY numbers the components, hides the
 * whole graph, then shows, lays out and hides one component at a time before it restores
 * everything and shifts each inner component to its group.
 */
using a;
using d;
using E;
using L;
using M;
using n;
using Q;
using t.a;
using u;
using y;
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Algorithms.Util;

namespace t {
    internal sealed partial class FBQ {
        /// <summary>
        /// Graph whose edges are embedded; it also supplies the node and edge maps and the edge
        /// cursors used by the loops below.
        /// </summary>
        internal zaldaNia.jalsaTro.Algorithms.Graph I;

        /// <summary>
        /// Map set through a(FBM) that many edge methods call into, so it must be assigned first.
        /// Its qP and N are used to swap an edge for its counterpart before info is read.
        /// </summary>
        internal FBM K;

        /// <summary>
        /// Tree whose nodes decide, per edge, whether an edge counts as inner or outer for a node.
        /// </summary>
        private FBF hierarchy;

        /// <summary>
        /// Node to GIm map, filled on first access by GetNodeInfo.
        /// </summary>
        private rY nodeInfoMap;

        /// <summary>
        /// Edge to EdgeInfo map, filled on first access by GetEdgeInfo.
        /// </summary>
        private rQ edgeInfoMap;

        /// <summary>
        /// Built in the constructor and handed to K by xx, so that K can ask eM(FZ) for an edge's
        /// successor.
        /// </summary>
        private readonly Fsw successorProvider;

        public FBQ(rt graph, FBF tree) {
            successorProvider = new EdgeSuccessorProvider(this);
            I = graph;
            hierarchy = tree;
            // Both maps come from the graph and are passed back through W, in the same way that
            // FBY pairs ah with sU for its component map.
            nodeInfoMap = graph.ah();
            edgeInfoMap = graph.@as();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public FBM l() {
            return K;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(FBM map) {
            K = map;
        }

        /// <summary>
        /// Passes the two maps taken in the constructor back to the graph through sU and sp; the
        /// lookups below use these maps, so this belongs after the last use of the embedding data.
        /// </summary>
        public void W() {
            I.sU(nodeInfoMap);
            I.sp(edgeInfoMap);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public FBF e() {
            return hierarchy;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public zaldaNia.jalsaTro.Algorithms.Graph d() {
            return I;
        }

        /// <summary>
        /// Reports K.qP for the edge. Several getters below use the same test to replace an edge by
        /// K.N(edge) before they read its info, so data for an edge pair is read from one member of
        /// the pair.
        /// </summary>
        public bool V(FZ edge) {
            return K.qP(edge);
        }

        public void sy(FZ edge, bool value) {
            ((FQh)K).Pn(edge, value);
        }

        public FYi TV(FZ edge) {
            return K.qa(edge);
        }

        public FZ TT(FZ edge) {
            return K.N(edge);
        }

        public void sh(FZ edge, FZ reverse) {
            K.b(edge, reverse);
        }

        public FYC xA() {
            return ((FQh)K).W();
        }

        public void xx() {
            ((FQh)K).a(successorProvider);
        }

        /// <summary>
        /// Stores the list in the shared Payload slot and sets HasList to whether it is non-null.
        /// Payload is also written by sA(FZ, FZ) and sh(FZ, rs), so the last of these three setters
        /// decides what is stored, while each flag keeps its own value.
        /// </summary>
        public void sP(FZ edge, rs list) {
            if (list != null) {
                this.sP(edge, true);
            } else {
                this.sP(edge, false);
            }
            GetEdgeInfo(edge).Payload = list;
        }

        /// <summary>
        /// Setters store on the edge they are given, but this getter first swaps an edge for which
        /// K.qP holds to K.N(edge). A list set directly on the swapped-away edge is therefore never
        /// returned here.
        /// </summary>
        public rs Td(FZ edge) {
            if (K.qP(edge)) {
                edge = K.N(edge);
            }
            if (eU(edge)) {
                return GetEdgeInfo(edge).Payload as rs;
            }
            return null;
        }

        public void sy(FZ edge, FZ original) {
            GetEdgeInfo(edge).Original = original;
        }

        public FZ Tg(FZ edge) {
            if (K.qP(edge)) {
                edge = K.N(edge);
            }
            return GetEdgeInfo(edge).Original;
        }

        /// <summary>
        /// Follows Original and then reads that edge's list: if edge e has Original o, the result
        /// is Td(o); with no original the result is null.
        /// </summary>
        public rs Ty(FZ edge) {
            if (K.qP(edge)) {
                edge = K.N(edge);
            }
            FZ original = Tg(edge);
            if (original == null) {
                return null;
            }
            return Td(original);
        }

        /// <summary>
        /// Returns the edge held in the cell that G() reaches from this edge's cell, or null when
        /// either the stored cell or that neighbour is missing. TO works the same way through b().
        /// </summary>
        public FZ TR(FZ edge) {
            if (K.qP(edge)) {
                edge = K.N(edge);
            }
            FV cell = GetEdgeInfo(edge).Cell;
            if (cell == null) {
                return null;
            }
            cell = cell.G();
            if (cell == null) {
                return null;
            }
            return (FZ) cell.b;
        }

        public FZ TO(FZ edge) {
            if (K.qP(edge)) {
                edge = K.N(edge);
            }
            FV cell = GetEdgeInfo(edge).Cell;
            if (cell == null) {
                return null;
            }
            cell = cell.b();
            if (cell == null) {
                return null;
            }
            return (FZ) cell.b;
        }

        public void sP(FZ edge, FZ linked) {
            GetEdgeInfo(edge).Linked = linked;
        }

        public FZ ef(FZ edge) {
            if (K.qP(edge)) {
                edge = K.N(edge);
            }
            return GetEdgeInfo(edge).Linked;
        }

        public void sP(FZ edge, FV cell) {
            GetEdgeInfo(edge).Cell = cell;
        }

        public FV ee(FZ edge) {
            return GetEdgeInfo(edge).Cell;
        }

        /// <summary>
        /// Creates a new edge between the same two endpoints through I.Y, records it in K as this
        /// edge's counterpart, passes it to K.qT and returns it.
        /// </summary>
        public FZ Tk(FZ edge) {
            FZ reverse = K.N(edge);
            reverse = I.Y(edge.X, edge.o);
            K.b(edge, reverse);
            K.qT(reverse);
            return reverse;
        }

        /// <summary>
        /// Successor used by K through EdgeSuccessorProvider. It takes the edge's counterpart from
        /// K and looks it up in edge.X's inner list when edge.X's tree node equals iv() of edge.o's
        /// tree node, and otherwise in the outer list. It returns the edge in the cell that aO
        /// gives for that position. Example: with outer list [a, r, b] and r as the counterpart,
        /// the result is whatever aO yields after r's cell.
        /// </summary>
        public FZ eM(FZ edge) {
            FBB sourceGroup = hierarchy.a(edge.X);
            FBB targetGroup = hierarchy.a(edge.o);
            FZ reverse = K.N(edge);
            rs edges;
            if (sourceGroup == targetGroup.iv()) {
                edges = this.eJ(edge.X);
            } else {
                edges = ef(edge.X);
            }
            FZ next = (FZ) edges.aO(edges.aC(reverse)).b;
            return next;
        }

        public void Tn(FZ edge) {
            GetEdgeInfo(edge).Marked = true;
        }

        public bool el(FZ edge) {
            return GetEdgeInfo(edge).Marked;
        }

        public void Tw(FZ edge) {
            GetEdgeInfo(edge).Visited = true;
        }

        public bool Tq(FZ edge) {
            return GetEdgeInfo(edge).Visited;
        }

        public void eX(FZ edge) {
            GetEdgeInfo(edge).Flagged = true;
        }

        public bool er(FZ edge) {
            return GetEdgeInfo(edge).Flagged;
        }

        public void Ts(FZ edge) {
            GetEdgeInfo(edge).Fixed = true;
        }

        public bool eJ(FZ edge) {
            return GetEdgeInfo(edge).Fixed;
        }

        public void Ti(FZ edge) {
            GetEdgeInfo(edge).Finished = true;
        }

        public bool TH(FZ edge) {
            return GetEdgeInfo(edge).Finished;
        }

        public void sP(FZ edge, bool value) {
            GetEdgeInfo(edge).HasList = value;
        }

        public bool eU(FZ edge) {
            return GetEdgeInfo(edge).HasList;
        }

        public void sh(FZ edge, bool value) {
            GetEdgeInfo(edge).HasEdge = value;
        }

        public bool TJ(FZ edge) {
            return GetEdgeInfo(edge).HasEdge;
        }

        /// <summary>
        /// Same shared Payload slot as sP(FZ, rs), gated by HasEdge; eB returns null while HasEdge
        /// is false, even if a list or path is stored.
        /// </summary>
        public void sA(FZ edge, FZ payloadEdge) {
            if (payloadEdge != null) {
                GetEdgeInfo(edge).HasEdge = true;
            } else {
                GetEdgeInfo(edge).HasEdge = false;
            }
            GetEdgeInfo(edge).Payload = payloadEdge;
        }

        public FZ eB(FZ edge) {
            if (!GetEdgeInfo(edge).HasEdge) {
                return null;
            }
            return GetEdgeInfo(edge).Payload as FZ;
        }

        public void sA(FZ edge, bool value) {
            GetEdgeInfo(edge).HasPath = value;
        }

        public bool Tu(FZ edge) {
            return GetEdgeInfo(edge).HasPath;
        }

        /// <summary>
        /// Same shared Payload slot again, gated by HasPath; TX reads it back only while that flag
        /// is set.
        /// </summary>
        public void sh(FZ edge, rs path) {
            if (path != null) {
                GetEdgeInfo(edge).HasPath = true;
            } else {
                GetEdgeInfo(edge).HasPath = false;
            }
            GetEdgeInfo(edge).Payload = path;
        }

        public rs TX(FZ edge) {
            if (!GetEdgeInfo(edge).HasPath) {
                return null;
            }
            return GetEdgeInfo(edge).Payload as rs;
        }

        /// <summary>
        /// Counter starts at 0 in a fresh EdgeInfo. TE and en step it by one, and sP(FZ, int)
        /// overwrites it.
        /// </summary>
        public void TE(FZ edge) {
            GetEdgeInfo(edge).Counter++;
        }

        public void en(FZ edge) {
            GetEdgeInfo(edge).Counter--;
        }

        public void sP(FZ edge, int value) {
            GetEdgeInfo(edge).Counter = value;
        }

        public int ew(FZ edge) {
            return GetEdgeInfo(edge).Counter;
        }

        /// <summary>
        /// Creates and stores an EdgeInfo on first access. A read on an unseen edge therefore
        /// returns default fields (false, null, 0), yet still adds an entry to edgeInfoMap.
        /// </summary>
        private EdgeInfo GetEdgeInfo(FZ edge) {
            EdgeInfo info = (EdgeInfo) edgeInfoMap.t(edge);
            if (info == null) {
                info = CreateEdgeInfo();
                edgeInfoMap.t(edge, info);
            }
            return info;
        }

        private EdgeInfo CreateEdgeInfo() {
            return new EdgeInfo();
        }

        /// <summary>
        /// Outer list of the node (field b); eJ(rB) returns the inner list (field G). Both lists
        /// are created once in GetNodeInfo and only cleared afterwards, never replaced, unless a
        /// setter assigns a new list.
        /// </summary>
        public rs ef(rB node) {
            return GetNodeInfo(node).b;
        }

        public void sh(rB node, rs edges) {
            GetNodeInfo(node).b = edges;
        }

        public void sh(rB node, FZ edge) {
            rs outerEdges = ef(node);
            outerEdges.Remove(edge);
        }

        /// <summary>
        /// Inserts newEdge with rs.N at edge's cell; T uses rs.I at the same cell. The inner-list
        /// variants R and Y mirror these two methods.
        /// </summary>
        public void G(rB node, FZ edge, FZ newEdge) {
            rs outerEdges = ef(node);
            outerEdges.N(newEdge, outerEdges.aC(edge));
        }

        public void T(rB node, FZ edge, FZ newEdge) {
            rs outerEdges = ef(node);
            outerEdges.I(newEdge, outerEdges.aC(edge));
        }

        /// <summary>
        /// Puts newEdge at edge's cell with N and then removes edge, so newEdge takes edge's slot
        /// among the node's outer edges. F does the same on the inner list.
        /// </summary>
        public void yn(rB node, FZ edge, FZ newEdge) {
            rs outerEdges = ef(node);
            outerEdges.N(newEdge, outerEdges.aC(edge));
            outerEdges.Remove(edge);
        }

        public rs eJ(rB node) {
            return GetNodeInfo(node).G;
        }

        public void sP(rB node, rs edges) {
            GetNodeInfo(node).G = edges;
        }

        public void sP(rB node, FZ edge) {
            rs innerEdges = this.eJ(node);
            innerEdges.Remove(edge);
        }

        public void R(rB node, FZ edge, FZ newEdge) {
            rs innerEdges = this.eJ(node);
            innerEdges.N(newEdge, innerEdges.aC(edge));
        }

        public void Y(rB node, FZ edge, FZ newEdge) {
            rs innerEdges = this.eJ(node);
            innerEdges.I(newEdge, innerEdges.aC(edge));
        }

        public void F(rB node, FZ edge, FZ newEdge) {
            rs innerEdges = this.eJ(node);
            innerEdges.N(newEdge, innerEdges.aC(edge));
            innerEdges.Remove(edge);
        }

        /// <summary>
        /// State codes: 0 is set by GetNodeInfo, 1 by er and 2 by en. The methods ew, el and eB
        /// test for each code, and ee returns the raw value.
        /// </summary>
        public void er(rB node) {
            GetNodeInfo(node).State = 1;
        }

        public bool el(rB node) {
            return GetNodeInfo(node).State == 1;
        }

        public bool ew(rB node) {
            return GetNodeInfo(node).State == 0;
        }

        public void en(rB node) {
            GetNodeInfo(node).State = 2;
        }

        public bool eB(rB node) {
            return GetNodeInfo(node).State == 2;
        }

        public int ee(rB node) {
            return GetNodeInfo(node).State;
        }

        public void sy(rB node, rs list) {
            GetNodeInfo(node).s = list;
        }

        public rs eU(rB node) {
            return GetNodeInfo(node).s;
        }

        /// <summary>
        /// New node info starts with empty inner and outer lists, state 0 and a null s. As a
        /// result, ef and eJ never return null for a node that has no explicit list set.
        /// </summary>
        private GIm GetNodeInfo(rB node) {
            GIm info = (GIm) nodeInfoMap.t(node);
            if (info == null) {
                info = new GIm();
                info.G = new rs();
                info.b = new rs();
                info.State = 0;
                info.s = null;
                nodeInfoMap.t(node, info);
            }
            return info;
        }

        public void xu() {
            rl nodeCursor = I.aL();
            while (true) {
                if (!nodeCursor.V) {
                    break;
                }
                this.eM(nodeCursor.D);
                nodeCursor.l();
            }
        }

        /// <summary>
        /// Clears both lists and refills them from node.jC(). An edge goes to the inner list when
        /// the node's tree node equals iv() of its source's tree node, and to the outer list
        /// otherwise. Example: node n has tree node P and source s has tree node C with C.iv() ==
        /// P, so the edge is inner for n. Order within each list follows jC().
        /// </summary>
        public void eM(rB node) {
            rs outerEdges = ef(node);
            outerEdges.Clear();
            rs innerEdges = this.eJ(node);
            innerEdges.Clear();
            rF edgeCursor = node.jC();
            while (edgeCursor.V) {
                rB source = edgeCursor.J.X;
                FBB sourceGroup = hierarchy.a(source);
                FBB nodeGroup = hierarchy.a(node);
                if (nodeGroup == sourceGroup.iv()) {
                    innerEdges.m(edgeCursor.J);
                } else {
                    outerEdges.m(edgeCursor.J);
                }
                edgeCursor.l();
            }
        }

        /// <summary>
        /// Applies eX(rB) to every node of I, turning the lists built by xu into an edge order on
        /// each node.
        /// </summary>
        public void xc() {
            rl nodeCursor = I.aL();
            while (true) {
                if (!nodeCursor.V) {
                    break;
                }
                this.eX(nodeCursor.D);
                nodeCursor.l();
            }
        }

        /// <summary>
        /// Builds one order made of all inner edges followed by all outer edges and gives node.NN a
        /// GIq comparer over it. Example: inner [e1] and outer [e2, e3] give the order e1, e2, e3,
        /// so e3 compares after e1.
        /// </summary>
        public void eX(rB node) {
            rs order = new rs();
            order.y((FN) this.eJ(node).m());
            order.y((FN) ef(node).m());
            node.NN(new GIq(order));
        }

        /// <summary>
        /// Picks two edges around node's outer list. It uses edge's counterpart when edge starts at
        /// node, moves one cell on with aO and takes that edge's counterpart as first, then moves
        /// two further cells on for second. It then searches face for an edge from first's target
        /// to second's source, takes that edge's counterpart, forms newFace from it with D, and
        /// assigns first and second to newFace through Pn.
        /// </summary>
        public FYi[] yn(FYi face, FZ edge, rB node) {
            FZ outgoing = edge;
            if (edge.X == node) {
                outgoing = TT(edge);
            }
            rs outerEdges = ef(node);
            FV cell = outerEdges.aC(outgoing);
            cell = outerEdges.aO(cell);
            FZ first = TT((FZ) cell.b);
            cell = outerEdges.aO(outerEdges.aO(cell));
            FZ second = (FZ) cell.b;
            FZ current = null;
            rF faceEdges = face.j();
            while (faceEdges.V) {
                current = faceEdges.J;
                if (current.o == second.X && current.X == first.o) {
                    break;
                }
                faceEdges.l();
            }
            if (current == null) {
                lO.UG.F<System.IO.TextWriter, string>(MV.B(636, 588), "Error in splitFace!", '\u000C', 87);
            }
            current = TT(current);
            FYi newFace = TV(current);
            newFace.D(current, first, second);
            ((FQh) K).Pn(first, newFace);
            ((FQh) K).Pn(second, newFace);
            return this.sP(face, edge);
        }

        /// <summary>
        /// Writes every node of I, followed by one tab-indented line for each edge from its jC()
        /// cursor.
        /// </summary>
        public void xe() {
            rl nodeCursor = I.aL();
            while (nodeCursor.V) {
                rB node = nodeCursor.D;
                lO.UG.F<System.IO.TextWriter, string>(MV.B(255, 207), Ju.G<object, object, object>("\nNode [", node, "]: ", '\u00F0', '\u00DE'), '\u0327', 892);
                rF edgeCursor = node.jC();
                while (edgeCursor.V) {
                    MV.B(238, 222).WriteLine(string.Concat("\t", edgeCursor.J));
                    edgeCursor.l();
                }
                nodeCursor.l();
            }
        }

        /// <summary>
        /// For each node, writes the inner list and then the outer list through PrintEdges, so each
        /// edge appears with its Original.
        /// </summary>
        public void xW() {
            lO.UG.F<System.IO.TextWriter, string>(MV.B(760, 712), "\nEdgeorders: \n-----------", '\u00A7', 252);
            rl nodeCursor = I.aL();
            while (true) {
                if (!nodeCursor.V) {
                    break;
                }
                rB node = nodeCursor.D;
                lO.UG.F<System.IO.TextWriter, string>(MV.B(427, 411), Ju.G<object, object, object>("\nNode [", node, "]: ", '{', 'U'), '\u0110', 331);
                MV.B(701, 653).WriteLine("Inner edges: ");
                PrintEdges(this.eJ(node));
                System.Console.Out.WriteLine("Outer edges: ");
                PrintEdges(ef(node));
                nodeCursor.l();
            }
        }

        /// <summary>
        /// Same listing as xe, but each edge line also carries Tg, the original edge recorded for
        /// it.
        /// </summary>
        public void xJ() {
            rl nodeCursor = I.aL();
            while (nodeCursor.V) {
                rB node = nodeCursor.D;
                lO.UG.F<System.IO.TextWriter, string>(MV.B(783, 831), Ju.G<object, object, object>("\nNode [", node, "]: ", '\u01CF', '\u01E1'), 'T', 15);
                lO.UG.F<System.IO.TextWriter, string>(MV.B(571, 523), "Outedges: ", '\u018C', 471);
                rF edgeCursor = node.jC();
                while (edgeCursor.V) {
                    MV.B(996, 980).WriteLine(string.Concat("\t", edgeCursor.J, "\t", Tg(edgeCursor.J)));
                    edgeCursor.l();
                }
                nodeCursor.l();
            }
        }

        private void PrintEdges(rs edges) {
            rF edgeCursor = edges.m();
            while (true) {
                if (!edgeCursor.V) {
                    break;
                }
                MV.B(561, 513).WriteLine(Ju.G<object, object, object>(edgeCursor.J, "\t", Tg(edgeCursor.J), '\u0313', '\u033D'));
                edgeCursor.l();
            }
        }

        /// <summary>
        /// Writes one line per face from the face cursor that K provides through FQh.W.
        /// </summary>
        public void xK() {
            lO.UG.F<System.IO.TextWriter, string>(MV.B(331, 379), "\nFaces: \n------", '\u02D7', 652);
            FYC faceCursor = ((FQh) K).W();
            while (true) {
                if (!faceCursor.V) {
                    break;
                }
                MV.B(31, 47).WriteLine(faceCursor.hd());
                faceCursor.l();
            }
        }

        /// <summary>
        /// Adapter that lets K call back into eM(FZ) for successor edges; xx registers it.
        /// </summary>
        private sealed class EdgeSuccessorProvider : Fsw {
            private readonly FBQ owner;

            public EdgeSuccessorProvider(FBQ embedding) {
                owner = embedding;
            }

            public FZ Ol(FZ edge) {
                return owner.eM(edge);
            }
        }

        /// <summary>
        /// Per-edge record. Payload is shared by the list, edge and path setters and is read back
        /// by type only while HasList, HasEdge or HasPath is set.
        /// </summary>
        private sealed class EdgeInfo : FQh.GpH {
            internal object Payload;

            internal FZ Original;

            internal FZ Linked;

            internal FV Cell;

            internal bool Marked;

            internal bool Visited;

            internal bool Flagged;

            internal bool Fixed;

            internal bool Finished;

            internal bool HasList;

            internal bool HasEdge;

            internal bool HasPath;

            internal int Counter;

            public EdgeInfo() {
            }
        }

        private sealed partial class GIm {
            /// <summary>
            /// Holds 0, 1 or 2, as set by GetNodeInfo, er and en.
            /// </summary>
            internal int State;

            public GIm() {
            }
        }

        internal sealed partial class GIq : System.Collections.IComparer {
            internal GIq(rs order) {
                H = order;
            }

            /// <summary>
            /// Compares two edges by their positions in the order list built by eX, so sorting with
            /// this comparer reproduces the inner-then-outer order.
            /// </summary>
            public int Compare(object first, object second) {
                FZ firstEdge = (FZ) first;
                FZ secondEdge = (FZ) second;
                return FP.K(H.IndexOf(firstEdge), H.IndexOf(secondEdge));
            }
        }
    }

    /// <summary>
    /// Hierarchy tree over graph nodes: the root sits in M, and treeNodeMap leads from a graph node
    /// to its tree node.
    /// </summary>
    internal sealed class FBF : FBZ {
        protected zaldaNia.jalsaTro.Algorithms.Graph graph;

        /// <summary>
        /// Graph node to tree node map, filled by ss(rB, FYZ) whenever G creates a tree node for a
        /// non-null node.
        /// </summary>
        protected rJ treeNodeMap;

        public FBF() {
            treeNodeMap = new lQ();
        }

        public FBF(zaldaNia.jalsaTro.Algorithms.Graph graph) : this() {
            a(graph);
        }

        public void q() {
        }

        public FYZ ss(FYZ parent, rB node) {
            return G(parent, null, node);
        }

        /// <summary>
        /// Creates a tree node under parent and registers it only when it carries a graph node.
        /// Node-less tree nodes, such as the root that ev creates for null, cannot be found through
        /// a(rB).
        /// </summary>
        public FYZ G(FYZ parent, Fw children, rB node) {
            FYZ treeNode = new FYZ(parent, children, node);
            if (node != null) {
                this.ss(node, treeNode);
            }
            return treeNode;
        }

        public void N() {
            M = null;
        }

        public void dx() {
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void a(zaldaNia.jalsaTro.Algorithms.Graph value) {
            graph = value;
        }

        /// <summary>
        /// A null root is replaced by a fresh tree node that has no parent, no children and no
        /// graph node.
        /// </summary>
        public void ev(FYZ root) {
            if (root == null) {
                M = G(null, null, null);
                return;
            }
            M = root;
        }

        public void ss(rB node, FYZ treeNode) {
            treeNodeMap.J(node, treeNode);
        }

        /// <summary>
        /// Reverse of the registration made by ss(rB, FYZ); a(FYZ) goes the other way and reads the
        /// node from the tree node.
        /// </summary>
        public FYZ a(rB node) {
            return (FYZ) treeNodeMap.tZ(node);
        }

        public rB a(FYZ treeNode) {
            return treeNode.a();
        }

        public override string ToString() {
            return FBa.W(this);
        }

        public void dd() {
            rN keys = ((rG) treeNodeMap.yt()).y();
            while (keys.V) {
                rB node = (rB) keys.I();
                if (node.b == null) {
                    keys.A();
                }
            }
        }
    }

    /// <summary>
    /// Static walks over trees of FYJ nodes, each calling visitor.ed once for every node reached.
    /// </summary>
    internal sealed class FBr {
        /// <summary>
        /// Visits each node when c takes it out of the container and then adds its children with m.
        /// The loop ends when s reports the container empty.
        /// </summary>
        public static void C(FYt visitor, FYJ root) {
            Fw queue = new Fw();
            queue.m(root);
            while (!queue.s) {
                FYJ current = (FYJ) queue.c();
                visitor.ed(current);
                FN children = current.it();
                while (children.V) {
                    queue.m((FYJ) children.d);
                    children.l();
                }
            }
        }

        public static void V(FYt visitor, FBl tree) {
            j(visitor, tree.gy());
        }

        /// <summary>
        /// Same loop as C, but children are added with q instead of m, so the visit order depends
        /// on where q places items relative to c.
        /// </summary>
        public static void j(FYt visitor, FYJ root) {
            Fw stack = new Fw();
            stack.q(root);
            while (!stack.s) {
                FYJ current = (FYJ) stack.c();
                visitor.ed(current);
                FN children = current.it();
                while (children.V) {
                    stack.q((FYJ) children.d);
                    children.l();
                }
            }
        }

        /// <summary>
        /// Post-order walk: recurses into each child in it() order before visiting root, so every
        /// node is visited after all its descendants. Example: root r with children a and b, where
        /// a has child c, visits c, a, b, r. Recursion depth equals tree depth.
        /// </summary>
        public static void k(FYt visitor, FYJ root) {
            FN children = root.it();
            while (true) {
                if (!children.V) {
                    break;
                }
                FYJ child = (FYJ) children.d;
                k(visitor, child);
                children.l();
            }
            visitor.ed(root);
        }

        /// <summary>
        /// Post-order walk starting at tree.gy().
        /// </summary>
        public static void H(FYt visitor, FBl tree) {
            k(visitor, tree.gy());
        }

        public FBr() {
        }

        internal static System.Reflection.Assembly A<T0>(T0 type, int key1, int key2) where T0 : System.Type {
            System.Reflection.ICustomAttributeProvider result = null;
            int seed = 0;
            byte[] data = FsP.Nu;
            int[] table = Ph.Gcb.NS;
            int counter = 0;
            int state = data[53] - 231;
            while (true) {
                switch (state) {
                    case 0:
                        state = (seed * seed + seed) % 2 == 0 ? 9 : 7;
                        break;
                    case 1:
                        state = 11;
                        break;
                    case 2:
                        result = null;
                        state = 11;
                        break;
                    case 3:
                        state = 8;
                        break;
                    case 4:
                        result = type.Assembly;
                        state = 11;
                        break;
                    case 6:
                    case 11:
                        counter++;
                        seed = 1896;
                        state = (seed * seed + seed) % 2 == 0 ? 9 : 7;
                        break;
                    case 7:
                        state = 8;
                        break;
                    case 8:
                        state = ((key1 ^ key2) - 97 ^ counter) == 0 ? 4 : table[351] - 44627;
                        break;
                    case 9:
                        return result as System.Reflection.Assembly;
                    case 10:
                        counter = 0;
                        state = data[53] - 231;
                        break;
                    default:
                        state = 10;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Lays out each group component by itself with the base layouter, gives the enclosing group
    /// the size of the result and then moves the component into that group.
    /// </summary>
    public class FBY : Nt {
        /// <summary>
        /// Rebuilt from the graph at the start of each yA run and closed with HH at its end.
        /// </summary>
        private ss grouping;

        /// <summary>
        /// Computes a group's bounds from the group and its children; its T is reset to O on every
        /// run.
        /// </summary>
        private Mt boundsCalculator;

        public FBY(Yw coreLayouter) : base(coreLayouter) {
            boundsCalculator = new Mt();
        }

        public FBY() {
            boundsCalculator = new Mt();
        }

        public override bool yP(rt graph) {
            return base.yP(graph);
        }

        /// <summary>
        /// Gives every node -1 and then numbers components: first one per group that passes YG and
        /// for which YI(group).s and YP(group).s both hold, then one for everything still
        /// unassigned under the top level. A number is used only if at least one node received it.
        /// Example: qualifying group g holds a and b, and the top level holds g and c. Then a and b
        /// get 0, g and c get 1, and the count is 2.
        /// </summary>
        protected virtual int E(rt graph, rY componentMap) {
            rr groupNodes = grouping.m(grouping.o);
            ((Fw) groupNodes).m();
            rl nodeCursor = graph.aL();
            while (nodeCursor.V) {
                componentMap.w(nodeCursor.D, -1);
                nodeCursor.l();
            }
            int componentCount = 0;
            rl groupCursor = groupNodes.m();
            while (groupCursor.V) {
                rB group = groupCursor.D;
                if (grouping.YG(group) && grouping.YI(group).s && grouping.YP(group).s) {
                    if (E(graph, group, componentMap, componentCount) > 0) {
                        componentCount++;
                    }
                }
                groupCursor.l();
            }
            if (E(graph, (rB) null, componentMap, componentCount) > 0) {
                componentCount++;
            }
            return componentCount;
        }

        /// <summary>
        /// Gives each still-unassigned child of root (null means top level) the component number
        /// and recurses into children that are groups. Nodes numbered earlier keep their number and
        /// are not entered. Returns how many nodes it assigned here.
        /// </summary>
        internal virtual int E(zaldaNia.jalsaTro.Algorithms.Graph graph, rB root, rY componentMap, int component) {
            int count = 0;
            rl childCursor = grouping.N(root).m();
            while (childCursor.V) {
                rB child = childCursor.D;
                if (componentMap.w(child) < 0) {
                    componentMap.w(child, component);
                    count++;
                    if (grouping.YG(child)) {
                        count += E(graph, child, componentMap, component);
                    }
                }
                childCursor.l();
            }
            return count;
        }

        /// <summary>
        /// Returns at once when graph.Y holds.
        /// </summary>
        public override void yA(rt graph) {
            if (graph.Y) {
                return;
            }
            double gridSpacing = Q;
            grouping = new ss(graph);
            ((Fhd) boundsCalculator).T = O;
            rY componentMap = graph.ah();
            int componentCount = E(graph, componentMap);
            rr[] componentNodes = new rr[componentCount];
            // Edges go to the component of their target node. Only groups with no edge crossing
            // their border form a component, so both ends of an edge lie in the same one.
            rs[] componentEdges = new rs[componentCount];
            FC[] componentBounds = new FC[componentCount];
            rB[] componentGroups = new rB[componentCount];
            for (int index = 0; index < componentCount; index++) {
                componentNodes[index] = new rr();
                componentEdges[index] = new rs();
            }
            // Records each edge under its target's component and hides it with tg; the node loop
            // below does the same, so the graph starts empty for the per-component layouts.
            rF edgeCursor = graph.aD();
            while (edgeCursor.V) {
                FZ edge = edgeCursor.J;
                componentEdges[componentMap.w(edge.o)].Add(edge);
                graph.tg(edge);
                edgeCursor.l();
            }
            rl nodeCursor = graph.aL();
            while (nodeCursor.V) {
                rB node = nodeCursor.D;
                componentNodes[componentMap.w(node)].Add(node);
                graph.tg(nodeCursor.D);
                nodeCursor.l();
            }
            // Shows only this component's nodes and edges, so base.yA lays out that subgraph
            // alone.
            for (int index = 0; index < componentCount; index++) {
                rl shownNodes = componentNodes[index].m();
                while (shownNodes.V) {
                    graph.tI(shownNodes.D);
                    shownNodes.l();
                }
                rF shownEdges = componentEdges[index].m();
                while (shownEdges.V) {
                    graph.tI(shownEdges.J);
                    shownEdges.l();
                }
                base.yA(graph);
                // The enclosing group is the parent of any shown node whose component number is
                // larger than index. E numbers a group's contents before the group node itself, so
                // the group lies in a later component. The last component, the top level, has no
                // such parent.
                rl candidates = graph.aL();
                while (candidates.V) {
                    rB parent = grouping.V(candidates.D);
                    if (parent != null && componentMap.w(parent) > index) {
                        componentGroups[index] = parent;
                        break;
                    }
                    candidates.l();
                }
                if (componentGroups[index] != null) {
                    re layoutBounds = graph.tv();
                    Fa groupBounds = boundsCalculator.n(graph, componentGroups[index], grouping.N(componentGroups[index]));
                    // Distance from the left edge t to its grid value: if ru.vL(13 / 10) gave 1,
                    // offsetX would be 10 - 13 = -3. Without a grid the offset is 0.
                    double offsetX = gridSpacing > 0d ? ru.vL(groupBounds.t / gridSpacing) * gridSpacing - groupBounds.t : 0d;
                    double offsetY = gridSpacing > 0d ? ru.vL(groupBounds.I / gridSpacing) * gridSpacing - groupBounds.I : 0d;
                    // A negative offset moves the left side out by twice the offset and widens the
                    // box by the same amount; a positive one only widens it. For offsetX -3, s
                    // drops by 6 and G grows by 6. The vertical step does the same with k and b.
                    if (offsetX < 0d) {
                        groupBounds.Q(groupBounds.s + 2d * offsetX, groupBounds.k, groupBounds.G - 2d * offsetX, groupBounds.b);
                    } else {
                        groupBounds.Q(groupBounds.s, groupBounds.k, groupBounds.G + 2d * offsetX, groupBounds.b);
                    }
                    if (offsetY < 0d) {
                        groupBounds.Q(groupBounds.s, groupBounds.k + 2d * offsetY, groupBounds.G, groupBounds.b - 2d * offsetY);
                    } else {
                        groupBounds.Q(groupBounds.s, groupBounds.k, groupBounds.G, groupBounds.b + 2d * offsetY);
                    }
                    // Keeps the group's corner together with layoutBounds.hq and hj, which the
                    // move step below reads as b_ and c_.
                    componentBounds[index] = new FC(groupBounds.s, groupBounds.k, layoutBounds.hq, layoutBounds.hj);
                    // Gives graph.v the width G and height b of the adjusted bounds for the group.
                    graph.v(componentGroups[index], groupBounds.G, groupBounds.b);
                }
                // Hides this component again so that the next one is laid out alone.
                rF hiddenEdges = componentEdges[index].m();
                while (hiddenEdges.V) {
                    graph.tg(hiddenEdges.J);
                    hiddenEdges.l();
                }
                rl hiddenNodes = componentNodes[index].m();
                while (hiddenNodes.V) {
                    graph.tg(hiddenNodes.D);
                    hiddenNodes.l();
                }
            }
            // All nodes come back before any edge, so both ends of each edge are present again
            // when it is restored.
            for (int index = 0; index < componentCount; index++) {
                rl restoredNodes = componentNodes[index].m();
                while (restoredNodes.V) {
                    graph.tI(restoredNodes.D);
                    restoredNodes.l();
                }
            }
            for (int index = 0; index < componentCount; index++) {
                rF restoredEdges = componentEdges[index].m();
                while (restoredEdges.V) {
                    graph.tI(restoredEdges.J);
                    restoredEdges.l();
                }
            }
            // Moves components from componentCount-2 down to 0; the last component is the top
            // level and stays where the base layout put it. Without a grid, the target position is
            // graph.YG(group).
            if (gridSpacing <= 0d) {
                for (int index = componentCount - 2; index >= 0; index--) {
                    rB groupNode = componentGroups[index];
                    Y(graph, componentNodes[index], componentEdges[index], graph.YG(groupNode), componentBounds[index]);
                }
            } else {
                for (int index = componentCount - 2; index >= 0; index--) {
                    rB group = componentGroups[index];
                    // Snaps the shift from the recorded corner to the group's coordinate onto the
                    // grid. Example with spacing 10: group x 47 and b_ 10 give 3.7, and if ru.vL
                    // yields 4, deltaX is 40 and newX is 50.
                    double deltaX = ru.vL((graph.N(group) - componentBounds[index].b_) / gridSpacing) * gridSpacing;
                    double deltaY = ru.vL((graph.m(group) - componentBounds[index].c_) / gridSpacing) * gridSpacing;
                    double newX = componentBounds[index].b_ + deltaX;
                    double newY = componentBounds[index].c_ + deltaY;
                    Y(graph, componentNodes[index], componentEdges[index], new FY(newX, newY), componentBounds[index]);
                }
            }
            // Closes the grouping and passes the component map back to the graph, which supplied
            // it through ah.
            grouping.HH();
            graph.sU(componentMap);
        }
    }
}
