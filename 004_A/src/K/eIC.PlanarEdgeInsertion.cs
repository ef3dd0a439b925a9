/*
 * Adds edges to a planar embedding held in ehy and orders the nodes of a directed graph. egC.p
 * walks flagged nodes and records, for consecutive neighbours around each node, a pending triple.
 * egC.K then replays those triples from last to first. For each triple it either flags an edge
 * that already exists or adds a new one through planar when both ends share a face. egU hands
 * paths built with an eFO embedder to egD and keeps epO, an indexed binary min-heap of epL entries
 * that can be removed or re-prioritised where they sit. egR gives a post-order that egW uses to
 * assign longest-path levels along edges marked 1 in eQy.
 */
namespace K {
    using System;
    using zaldaNia.jalsaTro.Algorithms;
    /// <summary>
    /// p fills pending with triples and K consumes them, so p has to run before K on the same
    /// planar embedding.
    /// </summary>
    internal sealed class egC {
        private BR nodeFlags;
        private BZ pending;
        private eQy edgeInfo;
        private BU edgeFlags;
        public egC(BR nodeFlags, eQy edgeInfo, BU edgeFlags) {
            this.nodeFlags = nodeFlags;
            this.edgeInfo = edgeInfo;
            this.edgeFlags = edgeFlags;
            pending = new BZ();
        }
        /// <summary>
        /// Uses only nodes that nodeFlags.u accepts and that nodeMarks.H maps to non-null. Their
        /// edges are split by planar.se into two counts, and a node is used only when one of the
        /// counts is exactly 1. When both counts are 1, the se-false case wins because it is tested
        /// first.
        /// </summary>
        public void p(ehy planar) {
            Bg nodeMarks = planar.k().hP(eQX.G);
            Bp nodes = planar.k().vS();
            while (nodes.b) {
                BW node = nodes.m;
                if (nodeFlags.u(node)) {
                    Ba edges = node.Fa();
                    if (nodeMarks.H(node) != null) {
                        int[] counts = CountEdges(node, planar);
                        bool singleMarked = counts[0] == 1;
                        bool singleUnmarked = counts[1] == 1;
                        BM start = null;
                        if (singleUnmarked) {
                            start = edgeInfo.a(node);
                        } else if (singleMarked) {
                            start = edgeInfo.n(node);
                        }
                        if (start != null) {
                            // Moves the cursor onto start so that recording begins with the edge
                            // after it.
                            while (edges.b && edges.t != start) {
                                edges.hf();
                            }
                            BW last = start.y;
                            edges.hf();
                            // Walks the other edges until start comes round again. Each recorded
                            // edge pairs its y with the y of the previously recorded edge, or with
                            // the y of start. Example: if start.y is S and the recorded edges
                            // after it lead to A, B and C, the triples are (node, S, A), (node, A,
                            // B) and (node, B, C).
                            while (edges.t != start) {
                                BM edge = edges.t;
                                BW previous = last;
                                // Records edges of the kind opposite the single one. With one
                                // se-false edge, the se-true edges are recorded. With one se-true
                                // edge, the se-false edges are recorded.
                                if (planar.se(edge) ? singleUnmarked : singleMarked) {
                                    last = edge.y;
                                    pending.Add(new epW(node, previous, last));
                                }
                                edges.hf();
                            }
                        }
                    }
                }
                nodes.Q();
            }
        }
        /// <summary>
        /// Index 0 counts the Fa edges that planar.se accepts and index 1 counts the rest. Example:
        /// three accepted edges and one other give {3, 1}.
        /// </summary>
        private int[] CountEdges(BW node, ehy planar) {
            int[] counts = new int[2];
            Ba edges = node.Fa();
            while (edges.b) {
                if (planar.se(edges.t)) {
                    counts[0]++;
                } else {
                    counts[1]++;
                }
                edges.Q();
            }
            return counts;
        }
        /// <summary>
        /// Handles triples from last to first. If source.y finds an edge from source to target,
        /// that edge is only flagged in edgeFlags. Otherwise an edge is added when the scans below
        /// find matching edges at both ends that lie on the same face.
        /// </summary>
        public void K(ehy planar) {
            Graph graph = planar.k();
            for (int index = pending.get_Count() - 1; index >= 0; index--) {
                epW entry = (epW)pending.v(index);
                BW source = entry.c();
                BW target = entry.b();
                BM existing = source.y(target);
                if (existing != null) {
                    edgeFlags.u(existing, true);
                    continue;
                }
                BM lastSourceEdge = null;
                BM previousEdge = null;
                int matches = 0;
                BW origin = entry.a();
                // single is true when the triple's origin has exactly one se-true edge. It decides
                // whether edges marked 2 (single) or 1 (otherwise) by edgeInfo qualify. The count
                // is taken when the triple is handled, not when p recorded it.
                bool single = CountEdges(origin, planar)[0] == 1;
                Ba sourceEdges = source.Fa();
                while (sourceEdges.b) {
                    BM edge = sourceEdges.t;
                    if ((edgeInfo.a(edge) == 2 && single) || (edgeInfo.a(edge) == 1 && !single)) {
                        lastSourceEdge = edge;
                        // For a qualifying source edge, previousEdge is read as planar.U of the
                        // cursor's t after hA, and hf is called before the loop's Q. Only the
                        // values from the last qualifying edge survive the loop.
                        sourceEdges.hA();
                        previousEdge = planar.U(sourceEdges.t);
                        sourceEdges.hf();
                        matches++;
                    }
                    sourceEdges.Q();
                }
                BM lastTargetEdge = null;
                Ba targetEdges = target.Fa();
                while (targetEdges.b) {
                    BM edge = targetEdges.t;
                    if ((edgeInfo.a(edge) == 2 && single) || (edgeInfo.a(edge) == 1 && !single)) {
                        lastTargetEdge = edge;
                        matches++;
                    }
                    targetEdges.Q();
                }
                // Finding both edges means each end has at least one match, so matches == 2 means
                // exactly one at each end. Example: one qualifying edge at source and two at
                // target give 3, and nothing is added.
                if (lastTargetEdge != null && lastSourceEdge != null) {
                    // The target face is read through planar.U of the target edge, while the
                    // source face uses the source edge as is. The edge is added only when planar.K
                    // returns one face for both.
                    eCZ targetFace = planar.K(planar.U(lastTargetEdge));
                    eCZ sourceFace = planar.K(lastSourceEdge);
                    if (matches == 2 && sourceFace == targetFace) {
                        // The new edge is flagged, given 0 through edgeInfo.XE and passed to
                        // planar.SW. It is then handed to planar.B with the shared face,
                        // previousEdge and planar.U of the target edge.
                        BM newEdge = graph.V(source, target);
                        edgeFlags.u(newEdge, true);
                        edgeInfo.XE(newEdge, 0);
                        planar.SW(newEdge);
                        BM oppositeEdge = planar.U(lastTargetEdge);
                        planar.B(sourceFace, newEdge, previousEdge, oppositeEdge);
                    }
                }
            }
        }
        /// <summary>
        /// c returns the constructor's second argument and b its third, so the getters do not
        /// follow the constructor's order.
        /// </summary>
        internal sealed class epW {
            private BW origin;
            private BW source;
            private BW target;
            internal epW(BW origin, BW source, BW target) {
                this.origin = origin;
                this.source = source;
                this.target = target;
            }
            [System.Runtime.CompilerServices.SpecialName]
            public BW a() {
                return origin;
            }
            [System.Runtime.CompilerServices.SpecialName]
            public BW c() {
                return source;
            }
            [System.Runtime.CompilerServices.SpecialName]
            public BW b() {
                return target;
            }
        }
    }
    internal sealed partial class egQ {
        private ehy I;
        public egQ(ehy planar) {
            I = planar;
            p = new BD();
        }
        /// <summary>
        /// Each edge whose n holds is added to p with Z and then passed to graph.hL, both while the
        /// vH cursor is still on it and before Q.
        /// </summary>
        public void F() {
            Graph graph = I.k();
            Ba edges = graph.vH();
            while (edges.b) {
                if (edges.t.n) {
                    p.Z(edges.t);
                    graph.hL(edges.t);
                }
                edges.Q();
            }
        }
    }
    /// <summary>
    /// Holds an embedding, its eQy data and a node pair. The two BU maps stay null until a and b
    /// set them.
    /// </summary>
    internal sealed class egM {
        private ehy planar;
        private eQy edgeInfo;
        private BW source;
        private BW target;
        private BU firstMap = null;
        private BU secondMap = null;
        public egM(ehy planar, eQy edgeInfo, BW source, BW target) {
            this.planar = planar;
            this.edgeInfo = edgeInfo;
            this.source = source;
            this.target = target;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void a(BU map) {
            firstMap = map;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void b(BU map) {
            secondMap = map;
        }
    }
    internal sealed partial class egU {
        private ehy I;
        private egD v;
        internal epO ced;
        internal epL[] cee;
        private int[] cef;
        private int[] ceg;
        private BM[] q;
        private BU ceh = null;
        public egU(ehy planar) {
            I = planar;
            // count is twice the graph's A. The heap, cee, ceg and q all take that length, while
            // cef takes twice X.
            int count = 2 * I.k().A;
            v = new egD(planar);
            cef = new int[2 * I.k().X];
            ceg = new int[count];
            q = new BM[count];
            ced = new epO(count);
            cee = new epL[count];
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void a(BU map) {
            ceh = map;
        }
        /// <summary>
        /// One eFO is built for the whole list and K is called on it first. Each edge then gets a
        /// path from m with mode 1, and egD.C consumes it. y and MS run once after the last edge.
        /// When BO.D(this) holds, a false I.p() after any edge stops the run with an exception.
        /// </summary>
        public void p(BD edges) {
            eFO embedder = new eFO(I, edges);
            embedder.K();
            Ba cursor = edges.F();
            while (cursor.b) {
                BM edge = cursor.t;
                BD path = m(edge, (eMQ)1, embedder, null);
                v.C(path, edge);
                if (BO.D(this) && !I.p()) {
                    throw new Exception("Combinatorial Embedder failed !");
                }
                cursor.Q();
            }
            embedder.y();
            embedder.MS();
        }
        /// <summary>
        /// Same walk with mode 0 and no egD: w of each returned path is summed. A null path adds
        /// nothing. Example: paths with w of 2 and 3 plus one null give 5.
        /// </summary>
        public int a(BD edges) {
            int total = 0;
            eFO embedder = new eFO(I, edges);
            embedder.K();
            Ba cursor = edges.F();
            while (cursor.b) {
                BM edge = cursor.t;
                BD path = m(edge, (eMQ)0, embedder, null);
                if (path != null) {
                    total += path.w;
                }
                cursor.Q();
            }
            embedder.y();
            embedder.MS();
            return total;
        }
        public void Ed(BM edge) {
            eFO embedder = new eFO(I);
            BD path = m(edge, (eMQ)1, embedder, null);
            v.C(path, edge);
            embedder.MS();
        }
        /// <summary>
        /// Reads ceh for the edge itself when I.se rejects it, and for I.U of it otherwise. ceh
        /// stays null until a sets it.
        /// </summary>
        private int D(BM edge) {
            if (!I.se(edge)) {
                return ceh.t(edge);
            }
            return ceh.t(I.U(edge));
        }
        /// <summary>
        /// Returns null for a null path and an empty list when path.B holds. Otherwise the cursor
        /// starts where hJ places it and steps with A, and each edge is replaced by embedder.a of
        /// it in the result.
        /// </summary>
        private BD F(eFO embedder, BD path) {
            BD result = new BD();
            if (path == null) {
                return null;
            }
            if (path.B) {
                return result;
            }
            Ba cursor = path.F();
            cursor.hJ();
            while (cursor.b) {
                BM edge = cursor.t;
                BM mapped = embedder.a(edge);
                result.A(mapped);
                cursor.A();
            }
            return result;
        }
        public void Ed(BD pred) {
            B(-1, pred);
        }
        /// <summary>
        /// Calls I.SI on each edge in I.Su(edge) and gathers the y of those whose y differs from
        /// edge.y. I.Sf runs on the gathered nodes only after every SI call is done.
        /// </summary>
        private void j(BM edge) {
            Bt targets = new Bt();
            Ba cursor = I.Su(edge);
            while (cursor.b) {
                BM current = cursor.t;
                if (current.y != edge.y) {
                    targets.Add(current.y);
                }
                I.SI(current);
                cursor.Q();
            }
            Bp nodes = targets.p();
            while (nodes.b) {
                I.Sf(nodes.m);
                nodes.Q();
            }
        }
        /// <summary>
        /// Orders edges by G of their I.Su cursor, larger first. Example: 5 against 3 returns -1,
        /// so the edge with 5 sorts ahead. Equal values return 0.
        /// </summary>
        private sealed class epD : System.Collections.IComparer {
            private readonly egU owner;
            public epD(egU owner) {
                this.owner = owner;
            }
            public int Compare(object x, object y) {
                BM first = (BM)x;
                BM second = (BM)y;
                int firstCount = owner.I.Su(first).G;
                int secondCount = owner.I.Su(second).G;
                if (firstCount == secondCount) {
                    return 0;
                }
                if (firstCount > secondCount) {
                    return -1;
                }
                return 1;
            }
        }
        internal sealed class epL {
            internal int I;
            internal BW cei;
            internal int e;
            internal int B;
            internal epL(int priority, BW node, int position, int value) {
                I = priority;
                cei = node;
                B = position;
                e = value;
            }
        }
        internal sealed class epO {
            private epL[] heap;
            private int size;
            private int capacity;
            internal epO(int maxSize) {
                heap = new epL[maxSize + 2];
                size = 0;
                capacity = maxSize;
            }
            public epL G(int priority, BW node, epL entry, int value) {
                epL result;
                // When full, capacity grows by 1024 and the contents move to an array two slots
                // longer than the new capacity.
                if (size == capacity) {
                    capacity += 1024;
                    epL[] array = new epL[capacity + 2];
                    Array.Copy(heap, 0, array, 0, heap.Length);
                    heap = array;
                }
                size++;
                // A passed entry is overwritten instead of allocating. Reusing one still in the
                // heap would leave it in two slots.
                if (entry == null) {
                    result = new epL(priority, node, size, value);
                } else {
                    result = entry;
                    entry.I = priority;
                    entry.cei = node;
                    entry.B = size;
                    entry.e = value;
                }
                // Example: with 7 at slot 1, adding 3 starts at slot 2. m moves 7 down to slot 2
                // and stops at slot 1, because the sentinel in slot 0 has priority 3, which is not
                // greater.
                m(size, result);
                return result;
            }
            /// <summary>
            /// Clears slots 1 through size so no entries stay referenced. The removed entries keep
            /// their old B values.
            /// </summary>
            public void y() {
                for (int i = 1; i <= size; i++) {
                    heap[i] = null;
                }
                size = 0;
            }
            public void m(int position, epL entry) {
                // Placing entry in slot 0 stops the loop at the root, where the parent is entry
                // itself and its priority is not greater. Because the test is strict, equal
                // priorities never pass each other.
                heap[0] = entry;
                int parentPosition = position / 2;
                epL parent = heap[parentPosition];
                while (parent.I > entry.I) {
                    heap[position] = parent;
                    parent.B = position;
                    position = parentPosition;
                    parentPosition >>= 1;
                    parent = heap[parentPosition];
                }
                heap[position] = entry;
                entry.B = position;
            }
            /// <summary>
            /// Sift-down: the smaller child is chosen, and entry settles above it once its own
            /// priority is not greater. The right child is compared only when it lies within size.
            /// </summary>
            public void XP(int position, epL entry) {
                int childPosition = position << 1;
                heap[size + 1] = heap[size];
                while (childPosition <= size) {
                    epL child = heap[childPosition];
                    if (childPosition < size && heap[childPosition + 1].I < child.I) {
                        childPosition++;
                        child = heap[childPosition];
                    }
                    if (entry.I <= child.I) {
                        break;
                    }
                    heap[position] = child;
                    child.B = position;
                    position = childPosition;
                    childPosition <<= 1;
                }
                heap[position] = entry;
                entry.B = position;
            }
            /// <summary>
            /// Removes g from any slot. The last entry is taken out and, unless it is g, placed in
            /// g's slot. It moves up when its priority is not above g's and down otherwise.
            /// Example: removing g with 5 when the last entry has 3 sifts that entry up from g's
            /// slot.
            /// </summary>
            public void n(epL g) {
                epL last = heap[size];
                heap[size] = null;
                size--;
                if (g != last) {
                    if (last.I <= g.I) {
                        m(g.B, last);
                    } else {
                        XP(g.B, last);
                    }
                }
            }
            /// <summary>
            /// Only sifts up, so heap order holds only when the new priority is not larger than the
            /// old one.
            /// </summary>
            public void XP(epL g, int priority) {
                g.I = priority;
                m(g.B, g);
            }
            /// <summary>
            /// Returns the minimum. After n empties the heap, or after y, slot 1 is null, so an
            /// empty heap yields null.
            /// </summary>
            public epL G() {
                return heap[1];
            }
            [System.Runtime.CompilerServices.SpecialName]
            public bool a() {
                return size == 0;
            }
            public int F() {
                return size;
            }
        }
    }
    internal sealed class egR {
        /// <summary>
        /// Unvisited is null. state.H results are compared with these three by reference, and
        /// Visiting and Done are distinct objects.
        /// </summary>
        private static readonly object Unvisited = null;
        private static readonly object Visiting = new object();
        private static readonly object Done = new object();
        /// <summary>
        /// Iterative depth-first walk that appends a node to order only after the successors pushed
        /// for it are finished. Walks start only at nodes whose count is 0. That count is node.v
        /// without a filter, or the number of FP edges edgeFilter accepts. Nodes that no such start
        /// reaches never enter order.
        /// </summary>
        public static Bt n(Graph graph, BU edgeFilter) {
            Bt stack = new Bt();
            Bt order = new Bt();
            BR state = graph.vD();
            Bp nodes = graph.vS();
            while (nodes.b) {
                BW node = nodes.m;
                int count = 0;
                if (edgeFilter == null) {
                    count = node.v;
                } else {
                    Ba inEdges = node.FP();
                    while (inEdges.b) {
                        if (edgeFilter.u(inEdges.t)) {
                            count++;
                        }
                        inEdges.Q();
                    }
                }
                if (count == 0) {
                    stack.Z(node);
                    while (!stack.B) {
                        BW current = (BW)stack.Q();
                        // A node popped while Visiting has already seen all successors it pushed
                        // popped and finished, so it is appended. A Done node popped from an older
                        // push is ignored.
                        if (state.H(current) == Visiting) {
                            state.H(current, Done);
                            order.A(current);
                        } else if (state.H(current) == Unvisited) {
                            // The node is pushed back beneath its successors so it pops again
                            // after them. Successors that are already Visiting are not pushed, so
                            // edges back into the current walk are skipped and cycles cannot loop.
                            state.H(current, Visiting);
                            stack.Z(current);
                            Ba outEdges = current.Fa();
                            while (outEdges.b) {
                                BM edge = outEdges.t;
                                if (edgeFilter == null || edgeFilter.u(edge)) {
                                    BW next = edge.y;
                                    // A node can be pushed several times while still Unvisited.
                                    // The latest copy is handled first, and earlier copies later
                                    // find it Done.
                                    if (state.H(next) == Unvisited) {
                                        stack.Z(next);
                                    }
                                }
                                outEdges.Q();
                            }
                        }
                    }
                }
                nodes.Q();
            }
            graph.UN(state);
            return order;
        }
    }
    /// <summary>
    /// Works on a new Graph as its base. Face maps come from original.t, so they are keyed by the
    /// original's faces. The edge and node maps are made on the new graph, except originalNodes,
    /// which is made on the original graph.
    /// </summary>
    internal sealed class egW : ehy {
        private BR originalNodes;
        private ehy original;
        private Graph originalGraph;
        private BU edgeCosts;
        private eCy faceVectors;
        private eCy faceValues;
        private eCy faceNodes;
        private BU edgeOrigins;
        private BX outerVector;
        private BX otherOuterVector;
        private readonly BR nodeData;
        private eQy edgeInfo;
        private BU firstMap = null;
        private BU secondMap = null;
        protected int S;
        public egW(ehy original, eQy edgeInfo) : base(new Graph()) {
            this.original = original;
            originalGraph = original.k();
            this.edgeInfo = edgeInfo;
            originalNodes = originalGraph.vD();
            outerVector = new BZ();
            otherOuterVector = new BZ();
            nodeData = base.k().vD();
            edgeCosts = base.k().vj();
            faceVectors = original.t();
            faceNodes = original.t();
            faceValues = original.t();
            edgeOrigins = base.k().vj();
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void a(BU map) {
            firstMap = map;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void b(BU map) {
            secondMap = map;
        }
        protected void NQ(eCZ face, BW node) {
            faceNodes.Mf(face, node);
        }
        protected BW b(eCZ face) {
            return (BW)faceNodes.H(face);
        }
        protected internal BM b(BM edge) {
            return (BM)edgeOrigins.H(edge);
        }
        protected void NQ(BM edge, BM origin) {
            edgeOrigins.H(edge, origin);
        }
        /// <summary>
        /// Sets the same cost on every edge the base graph has now. Edges added later get nothing
        /// from this call.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void a(double cost) {
            Ba edges = k().vH();
            while (edges.b) {
                edgeCosts.k(edges.t, cost);
                edges.Q();
            }
        }
        [System.Runtime.CompilerServices.SpecialName]
        protected internal BU c() {
            return edgeCosts;
        }
        protected double SQ(BM edge) {
            return edgeCosts.k(edge);
        }
        protected internal void NQ(BM edge, double cost) {
            edgeCosts.k(edge, cost);
        }
        protected internal void NQ(BW node, object value) {
            nodeData.H(node, value);
        }
        protected object b(BW node) {
            return nodeData.H(node);
        }
        protected internal int SQ(eCZ face) {
            return faceValues.t(face);
        }
        protected internal int a(BW node) {
            return originalNodes.t(node);
        }
        private BX GetFaceVector(eCZ face) {
            return (BX)faceVectors.H(face);
        }
        private void SetFaceVector(eCZ face, BX vector) {
            faceVectors.Mf(face, vector);
        }
        /// <summary>
        /// Example: an edge whose face has no vector gets outerVector when its edgeInfo value is 1,
        /// and otherOuterVector for any other value.
        /// </summary>
        protected internal BX a(BM edge) {
            eCZ face = original.K(edge);
            BX vector = GetFaceVector(face);
            if (vector == null) {
                vector = edgeInfo.a(edge) == 1 ? outerVector : otherOuterVector;
            }
            return vector;
        }
        [System.Runtime.CompilerServices.SpecialName]
        protected BX b() {
            return outerVector;
        }
        [System.Runtime.CompilerServices.SpecialName]
        protected BX a() {
            return otherOuterVector;
        }
        /// <summary>
        /// True for either outer vector, compared with Equals.
        /// </summary>
        protected internal bool b(BX vector) {
            if (!vector.Equals(outerVector)) {
                return vector.Equals(otherOuterVector);
            }
            return true;
        }
        /// <summary>
        /// Returns the other outer vector. Any vector that is neither one throws.
        /// </summary>
        protected internal BX a(BX vector) {
            if (!vector.Equals(outerVector)) {
                if (vector.Equals(otherOuterVector)) {
                    return outerVector;
                }
                throw new Exception("given vector equals neither the left nor the right outer face vector!");
            }
            return otherOuterVector;
        }
        /// <summary>
        /// Levels nodes in the reverse of egR's post-order over edges marked 1. Each node gets one
        /// more than the largest level among its Fy nodes. The method returns the largest level it
        /// assigned.
        /// </summary>
        internal int a(BR levels) {
            BU filter = new epS(this);
            Bt order = egR.n(originalGraph, filter);
            int maxLevel = 0;
            // The order lists successors first, so it is walked backwards through a stack.
            Bt reversed = new Bt();
            Bp nodes = order.p();
            while (nodes.b) {
                // Pre-setting -1 makes an Fy node that has no level yet count the same as having
                // no Fy nodes at all.
                levels.t(nodes.m, -1);
                reversed.Z(nodes.m);
                nodes.Q();
            }
            while (!reversed.B) {
                BW node = (BW)reversed.Q();
                // Starting at -1 gives level 0 to a node whose Fy yields nothing. Example: Fy
                // nodes at levels 0 and 2 give level 3.
                int level = -1;
                Bp predecessors = node.Fy();
                while (predecessors.b) {
                    level = Math.Max(level, levels.t(predecessors.m));
                    predecessors.Q();
                }
                levels.t(node, level + 1);
                maxLevel = Math.Max(maxLevel, level + 1);
            }
            return maxLevel;
        }
        /// <summary>
        /// Passes each map back to what produced it before base.MS: the node map to the original
        /// graph's UN, edge maps to the base graph's UA, and face maps to original.a.
        /// </summary>
        public override void MS() {
            Graph graph = base.k();
            originalGraph.UN(originalNodes);
            graph.UA(edgeCosts);
            original.a(faceVectors);
            original.a(faceValues);
            original.a(faceNodes);
            graph.UA(edgeOrigins);
            base.MS();
        }
        private sealed class epS : RM {
            private readonly egW owner;
            public epS(egW owner) {
                this.owner = owner;
            }
            /// <summary>
            /// Accepts only edges whose edgeInfo value is 1. a(levels) hands this filter to egR.n.
            /// </summary>
            public override bool u(object edge) {
                return owner.edgeInfo.a((BM)edge) == 1;
            }
        }
    }
    internal sealed partial class egD {
        private ehy r;
        private Graph c;
        public egD(ehy planar) {
            r = planar;
            c = planar.k();
        }
        public BD C(BD path, BM edge) {
            return F(path, null, null, edge);
        }
        /// <summary>
        /// Calls c.hk on the edge, then r.rE with source and target, and returns a list holding
        /// only that edge.
        /// </summary>
        protected BD m(BM source, BM target, BM edge) {
            BD result = new BD();
            c.hk(edge);
            r.rE(edge, source, target);
            result.Add(edge);
            return result;
        }
    }
}
