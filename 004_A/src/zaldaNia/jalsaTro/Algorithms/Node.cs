/*
 * Graph node that keeps two doubly linked edge lists, one of outgoing and one of incoming edges,
 * threaded through prev/next fields stored on the edges themselves. Each edge has separate in and
 * out links, so it can sit in its source's out list and its target's in list at once. Internal
 * methods append, prepend, insert, unlink and sort within one list, and each of them keeps the
 * head, tail and degree counter of that list in step. Lookups walk these lists directly, and Index
 * asks the graph to renumber nodes whenever the graph reports stale indices. The nested cursors
 * and enumerators read the live links rather than copies, and they differ in order: cursors visit
 * out edges first, the combined enumerator visits in edges first.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace zaldaNia.jalsaTro.Algorithms {

    /// <summary>
    ///A node of a graph, holding its lists of incoming and outgoing edges.
    /// </summary>
    public class Node : GraphObject {
        internal Graph graph;
        /// <summary>
        /// Heads and tails of the two lists; every insert and unlink keeps them null exactly when
        /// the matching list is empty.
        /// </summary>
        internal Edge firstInEdge;
        internal Edge firstOutEdge;
        internal Edge lastOutEdge;
        internal Edge lastInEdge;
        /// <summary>
        /// Updated on each link and unlink, so Degree, InDegree, OutDegree and cursor Size are O(1)
        /// rather than list walks.
        /// </summary>
        internal int outDegree;
        internal int inDegree;
        /// <summary>
        /// May be stale; read it through Index, which renumbers first when the graph flags its
        /// indices as dirty.
        /// </summary>
        internal int index;

        /// <summary>
        /// Assigns no field itself; setting graph and index is left to graph.RegisterNode.
        /// </summary>
        protected internal Node(Graph graph) {
            graph.RegisterNode(this);
        }

        /// <summary>
        /// Sets index and graph through Init without registering this node with the graph.
        /// </summary>
        internal Node(Graph graph, int index) {
            Init(graph, index);
        }

        /// <summary>
        /// Only asks the given graph for a new node; no edges or associated data of this node are
        /// carried over.
        /// </summary>
        public virtual Node CreateCopy(Graph graph) {
            return graph.CreateNode();
        }

        /// <summary>
        /// An edge that lies in both of this node's lists, such as a loop, counts twice here.
        /// </summary>
        public virtual int Degree {
            get { return outDegree + inDegree; }
        }

        public virtual int InDegree {
            get { return inDegree; }
        }

        public virtual int OutDegree {
            get { return outDegree; }
        }

        public virtual int Index {
            get {
                // Renumbering is lazy, so one read of Index can cost a full graph.ReindexNodes
                // call while later reads are cheap.
                if (graph.NodeIndicesDirty) {
                    graph.ReindexNodes();
                }
                return index;
            }
        }

        public virtual Graph Graph {
            get { return graph; }
        }

        public virtual Edge FirstOutEdge {
            get { return firstOutEdge; }
        }

        public virtual Edge FirstInEdge {
            get { return firstInEdge; }
        }

        public virtual Edge LastOutEdge {
            get { return lastOutEdge; }
        }

        public virtual Edge LastInEdge {
            get { return lastInEdge; }
        }

        public virtual IEdgeCursor GetEdgeCursor() {
            return new EdgeCursor(this);
        }

        public virtual IEdgeCursor GetInEdgeCursor() {
            return new InEdgeCursor(this);
        }

        /// <summary>
        /// The cursor starts at startEdge and steps along in links from there; ToFirst and ToLast
        /// still use this node's own head and tail.
        /// </summary>
        public virtual IEdgeCursor GetInEdgeCursor(Edge startEdge) {
            return new InEdgeCursor(this, startEdge);
        }

        public virtual IEdgeCursor GetOutEdgeCursor() {
            return new OutEdgeCursor(this);
        }

        public virtual IEdgeCursor GetOutEdgeCursor(Edge startEdge) {
            return new OutEdgeCursor(this, startEdge);
        }

        public virtual INodeCursor GetNeighborCursor() {
            return new NeighborCursor(this);
        }

        public virtual INodeCursor GetPredecessorCursor() {
            return new PredecessorCursor(this);
        }

        public virtual INodeCursor GetSuccessorCursor() {
            return new SuccessorCursor(this);
        }

        /// <summary>
        /// Scans whichever list is shorter, this node's out list or other's in list. E.g. outDegree
        /// 10 and other.inDegree 2 hands off to other.GetEdgeFrom(this), which then scans just 2 in
        /// edges. There is no endless ping-pong, because a hand-off happens only when the other
        /// side is strictly smaller, and the receiving method's test then holds. With parallel
        /// edges, the first match in list order is returned.
        /// </summary>
        public virtual Edge GetEdgeTo(Node other) {
            if (other.inDegree >= outDegree) {
                for (Edge e = firstOutEdge; e != null; e = e.nextOutEdge) {
                    if (e.target == other) {
                        return e;
                    }
                }
                return null;
            }
            return other.GetEdgeFrom(this);
        }

        public virtual Edge GetEdgeFrom(Node other) {
            // Mirror of GetEdgeTo: scans this in list unless other's out list is strictly shorter.
            if (other.outDegree >= inDegree) {
                for (Edge e = firstInEdge; e != null; e = e.nextInEdge) {
                    if (e.source == other) {
                        return e;
                    }
                }
                return null;
            }
            return other.GetEdgeTo(this);
        }

        /// <summary>
        /// Prefers an edge directed from this node to other; the reverse direction is tried only
        /// when none exists, and null means the nodes are not adjacent.
        /// </summary>
        public virtual Edge GetEdge(Node other) {
            Edge e = GetEdgeTo(other);
            if (e == null) {
                e = GetEdgeFrom(other);
            }
            return e;
        }

        public virtual void SortInEdges(IComparer comparer) {
            // Two edges with a non-null comparer are swapped in place without a buffer; any other
            // case allocates a buffer of the degree, so a null comparer is left to ArraySorter.
            if (inDegree > 1) {
                if (inDegree == 2 && comparer != null) {
                    SortInEdges(comparer, null);
                } else {
                    SortInEdges(comparer, new Edge[inDegree]);
                }
            }
        }

        public virtual void SortOutEdges(IComparer comparer) {
            // Same buffer rule as SortInEdges, applied to the out list.
            if (outDegree > 1) {
                if (outDegree == 2 && comparer != null) {
                    SortOutEdges(comparer, null);
                } else {
                    SortOutEdges(comparer, new Edge[outDegree]);
                }
            }
        }

        public override string ToString() {
            if (Graph != null) {
                // Reading Index here may trigger a graph-wide renumbering.
                return "node index:" + Index;
            }
            return "node without a graph";
        }

        internal virtual void Init(Graph graph, int index) {
            Init(index);
            this.graph = graph;
        }

        internal virtual void SetGraph(Graph graph) {
            this.graph = graph;
        }

        internal virtual Node SourceOf(Edge e) {
            return e.source;
        }

        internal virtual Node TargetOf(Edge e) {
            return e.target;
        }

        /// <summary>
        /// Precondition: e is not linked into any out list, since its old out links are overwritten
        /// without detaching it.
        /// </summary>
        internal virtual void AppendOutEdge(Edge e) {
            e.prevOutEdge = lastOutEdge;
            e.nextOutEdge = null;
            if (lastOutEdge == null) {
                firstOutEdge = e;
            } else {
                lastOutEdge.nextOutEdge = e;
            }
            lastOutEdge = e;
            outDegree++;
        }

        /// <summary>
        /// Same precondition as AppendOutEdge; e becomes the new head, and also the tail if the
        /// list was empty.
        /// </summary>
        internal virtual void PrependOutEdge(Edge e) {
            e.nextOutEdge = firstOutEdge;
            e.prevOutEdge = null;
            if (firstOutEdge == null) {
                lastOutEdge = e;
            } else {
                firstOutEdge.prevOutEdge = e;
            }
            firstOutEdge = e;
            outDegree++;
        }

        // mode 0 inserts e after reference, any other mode before it
        internal virtual void InsertOutEdge(Edge e, Edge reference, int mode) {
            if (mode == 0) {
                // Inserting after null or after the tail is an append, which keeps lastOutEdge
                // correct.
                if (reference == null || reference == lastOutEdge) {
                    AppendOutEdge(e);
                    return;
                }
                // On an empty list e becomes the single edge, whatever reference is.
                if (lastOutEdge == null) {
                    e.prevOutEdge = null;
                    e.nextOutEdge = null;
                    firstOutEdge = lastOutEdge = e;
                } else {
                    // Here reference is not the tail, so next is non-null and its back link can be
                    // updated.
                    Edge next = reference.nextOutEdge;
                    reference.nextOutEdge = e;
                    e.nextOutEdge = next;
                    next.prevOutEdge = e;
                    e.prevOutEdge = reference;
                }
            } else {
                // With before-mode a null reference appends rather than prepends.
                if (reference == null) {
                    AppendOutEdge(e);
                    return;
                }
                // Inserting before the head goes through PrependOutEdge so that firstOutEdge is
                // updated.
                if (reference == firstOutEdge) {
                    PrependOutEdge(e);
                    return;
                }
                if (lastOutEdge == null) {
                    e.prevOutEdge = null;
                    e.nextOutEdge = null;
                    firstOutEdge = lastOutEdge = e;
                } else {
                    // reference is not the head here, so prev is non-null.
                    Edge prev = reference.prevOutEdge;
                    reference.prevOutEdge = e;
                    e.prevOutEdge = prev;
                    prev.nextOutEdge = e;
                    e.nextOutEdge = reference;
                }
            }
            // Only the splice paths reach this line; the early returns leave counting to Append
            // and Prepend, so outDegree rises exactly once per insert.
            outDegree++;
        }

        internal virtual void AppendInEdge(Edge e) {
            e.prevInEdge = lastInEdge;
            e.nextInEdge = null;
            if (lastInEdge == null) {
                firstInEdge = e;
            } else {
                lastInEdge.nextInEdge = e;
            }
            lastInEdge = e;
            inDegree++;
        }

        internal virtual void PrependInEdge(Edge e) {
            e.nextInEdge = firstInEdge;
            e.prevInEdge = null;
            if (firstInEdge == null) {
                lastInEdge = e;
            } else {
                firstInEdge.prevInEdge = e;
            }
            firstInEdge = e;
            inDegree++;
        }

        // mode 0 inserts e after reference, any other mode before it
        internal virtual void InsertInEdge(Edge e, Edge reference, int mode) {
            if (mode == 0) {
                // Same cases as InsertOutEdge, on the nextInEdge/prevInEdge links; a null
                // reference appends in both modes.
                if (reference == null || reference == lastInEdge) {
                    AppendInEdge(e);
                    return;
                }
                if (lastInEdge == null) {
                    e.prevInEdge = null;
                    e.nextInEdge = null;
                    firstInEdge = lastInEdge = e;
                } else {
                    Edge next = reference.nextInEdge;
                    reference.nextInEdge = e;
                    e.nextInEdge = next;
                    next.prevInEdge = e;
                    e.prevInEdge = reference;
                }
            } else {
                if (reference == null) {
                    AppendInEdge(e);
                    return;
                }
                if (reference == firstInEdge) {
                    PrependInEdge(e);
                    return;
                }
                if (lastInEdge == null) {
                    e.prevInEdge = null;
                    e.nextInEdge = null;
                    firstInEdge = lastInEdge = e;
                } else {
                    Edge prev = reference.prevInEdge;
                    reference.prevInEdge = e;
                    e.prevInEdge = prev;
                    prev.nextInEdge = e;
                    e.nextInEdge = reference;
                }
            }
            inDegree++;
        }

        internal virtual void UnlinkOutEdge(Edge e) {
            // e must be in this out list. A head edge has no predecessor to patch, so the head
            // moves instead, and a tail edge moves the tail; e's own links are left unchanged.
            if (e == firstOutEdge) {
                firstOutEdge = e.nextOutEdge;
            } else {
                e.prevOutEdge.nextOutEdge = e.nextOutEdge;
            }
            if (e == lastOutEdge) {
                lastOutEdge = e.prevOutEdge;
            } else {
                e.nextOutEdge.prevOutEdge = e.prevOutEdge;
            }
            outDegree--;
        }

        internal virtual void UnlinkInEdge(Edge e) {
            // Same head and tail handling as UnlinkOutEdge, on the in list; e keeps its own in
            // links after removal.
            if (e == firstInEdge) {
                firstInEdge = e.nextInEdge;
            } else {
                e.prevInEdge.nextInEdge = e.nextInEdge;
            }
            if (e == lastInEdge) {
                lastInEdge = e.prevInEdge;
            } else {
                e.nextInEdge.prevInEdge = e.prevInEdge;
            }
            inDegree--;
        }

        internal virtual void ClearEdges() {
            // Empties both lists on this node only; the edges and the lists of their other
            // endpoints keep their links.
            lastOutEdge = null;
            firstOutEdge = firstInEdge = lastInEdge = null;
            outDegree = inDegree = 0;
        }

        internal virtual void SortOutEdges(IComparer comparer, Edge[] buffer) {
            // buffer must hold at least outDegree entries, except with two edges and a non-null
            // comparer, where it is never touched.
            if (outDegree < 2) {
                return;
            }
            if (outDegree == 2 && comparer != null) {
                // Two-edge swap: with head A and tail B, B becomes the head and A the tail, and
                // the outer ends are reset to null. A comparison of 0 keeps the order.
                if (comparer.Compare(firstOutEdge, lastOutEdge) > 0) {
                    lastOutEdge = firstOutEdge;
                    firstOutEdge = lastOutEdge.nextOutEdge;
                    lastOutEdge.prevOutEdge = firstOutEdge;
                    firstOutEdge.nextOutEdge = lastOutEdge;
                    lastOutEdge.nextOutEdge = firstOutEdge.prevOutEdge = null;
                }
                return;
            }

            int count = outDegree;
            int i = 0;
            Edge e;
            // Copies the list into buffer in its current order; only the first count slots are
            // then sorted.
            for (e = firstOutEdge; e != null; e = e.nextOutEdge) {
                buffer[i] = e;
                i++;
            }
            ArraySorter.Sort(buffer, 0, count, comparer);

            // Relinks in sorted order. Since count is at least 2 here, the loop runs at least once
            // and leaves e on the last element, which becomes the tail.
            Edge prev = firstOutEdge = buffer[0];
            prev.prevOutEdge = null;
            for (i = 1; i < count; i++) {
                e = buffer[i];
                e.prevOutEdge = prev;
                prev.nextOutEdge = e;
                prev = e;
            }
            lastOutEdge = e;
            e.nextOutEdge = null;
        }

        internal virtual void SortInEdges(IComparer comparer, Edge[] buffer) {
            // Mirror of the out-list sort, with the same buffer rule and two-edge swap on the in
            // links.
            if (inDegree < 2) {
                return;
            }
            if (inDegree == 2 && comparer != null) {
                if (comparer.Compare(firstInEdge, lastInEdge) > 0) {
                    lastInEdge = firstInEdge;
                    firstInEdge = lastInEdge.nextInEdge;
                    lastInEdge.prevInEdge = firstInEdge;
                    firstInEdge.nextInEdge = lastInEdge;
                    lastInEdge.nextInEdge = firstInEdge.prevInEdge = null;
                }
                return;
            }

            int count = inDegree;
            int i = 0;
            Edge e;
            for (e = firstInEdge; e != null; e = e.nextInEdge) {
                buffer[i] = e;
                i++;
            }
            ArraySorter.Sort(buffer, 0, count, comparer);

            Edge prev = firstInEdge = buffer[0];
            prev.prevInEdge = null;
            for (i = 1; i < count; i++) {
                e = buffer[i];
                e.prevInEdge = prev;
                prev.nextInEdge = e;
                prev = e;
            }
            lastInEdge = e;
            e.nextInEdge = null;
        }

        /// <summary>
        /// Each property returns a new lightweight enumerable over the live lists; nothing is
        /// copied.
        /// </summary>
        public virtual IEnumerable<Edge> OutEdges {
            get { return new OutEdgeEnumerable(this); }
        }

        public virtual IEnumerable<Edge> InEdges {
            get { return new InEdgeEnumerable(this); }
        }

        public virtual IEnumerable<Edge> Edges {
            get { return new EdgeEnumerable(this); }
        }

        public virtual IEnumerable<Node> Successors {
            get { return new SuccessorEnumerable(this); }
        }

        public virtual IEnumerable<Node> Predecessors {
            get { return new PredecessorEnumerable(this); }
        }

        public virtual IEnumerable<Node> Neighbors {
            get { return new NeighborEnumerable(this); }
        }

        // iterates the outgoing edges first, then the incoming ones
        internal class EdgeCursor : IEdgeCursor {
            /// <summary>
            /// False while walking the out list, true once the cursor has moved into the in list.
            /// </summary>
            internal bool inEdgePhase;
            internal Edge current;
            private readonly Node node;

            internal EdgeCursor(Node node) {
                this.node = node;
                ToFirst();
            }

            public virtual void Next() {
                // At the end of the out list the walk jumps to the in list's head: out edges A,B
                // and in edge C yield A, B, C. Next assumes Ok, since current is dereferenced.
                if (!inEdgePhase) {
                    current = current.nextOutEdge;
                    if (current == null) {
                        current = node.firstInEdge;
                        inEdgePhase = true;
                    }
                } else {
                    current = current.nextInEdge;
                }
            }

            public virtual void Prev() {
                // Reverse of Next: stepping back past the in list's head lands on the out list's
                // tail.
                if (inEdgePhase) {
                    current = current.prevInEdge;
                    if (current == null) {
                        current = node.lastOutEdge;
                        inEdgePhase = false;
                    }
                } else {
                    current = current.prevOutEdge;
                }
            }

            public virtual void ToFirst() {
                // With no out edges the cursor starts in the in phase; with no edges at all
                // current stays null and Ok is false.
                current = node.firstOutEdge;
                if (current == null) {
                    current = node.firstInEdge;
                    inEdgePhase = true;
                    return;
                }
                inEdgePhase = false;
            }

            public virtual void ToLast() {
                // The last position is the in list's tail, or the out list's tail when there are
                // no in edges.
                current = node.lastInEdge;
                if (current == null) {
                    current = node.lastOutEdge;
                    inEdgePhase = false;
                    return;
                }
                inEdgePhase = true;
            }

            public virtual bool Ok {
                get { return current != null; }
            }

            public virtual void CyclicNext() {
                // Past the last edge the cursor wraps to the first edge, so the walk never runs
                // off the end.
                Next();
                if (!Ok) {
                    ToFirst();
                }
            }

            public virtual void CyclicPrev() {
                Prev();
                if (!Ok) {
                    ToLast();
                }
            }

            public virtual object Current {
                get { return current; }
            }

            public virtual Edge Edge {
                get { return current; }
            }

            public virtual int Size {
                // Counts both lists, matching the number of steps from ToFirst to the end.
                get { return node.Degree; }
            }
        }

        internal class OutEdgeCursor : IEdgeCursor {
            internal Edge current;
            private readonly Node node;

            internal OutEdgeCursor(Node node) {
                this.node = node;
                current = this.node.firstOutEdge;
            }

            /// <summary>
            /// startEdge is taken as is; the cursor then walks the out links from it, while ToFirst
            /// and ToLast use this node's own ends.
            /// </summary>
            internal OutEdgeCursor(Node node, Edge startEdge) {
                this.node = node;
                current = startEdge;
            }

            public virtual bool Ok {
                get { return current != null; }
            }

            public virtual void Next() {
                current = current.nextOutEdge;
            }

            public virtual void Prev() {
                current = current.prevOutEdge;
            }

            public virtual void CyclicNext() {
                Next();
                if (current == null) {
                    ToFirst();
                }
            }

            public virtual void CyclicPrev() {
                Prev();
                if (current == null) {
                    ToLast();
                }
            }

            public virtual void ToFirst() {
                current = node.firstOutEdge;
            }

            public virtual void ToLast() {
                current = node.lastOutEdge;
            }

            public virtual int Size {
                // The full out degree, not the number of edges remaining after a start edge.
                get { return node.outDegree; }
            }

            public virtual object Current {
                get { return current; }
            }

            public virtual Edge Edge {
                get { return current; }
            }
        }

        internal class InEdgeCursor : IEdgeCursor {
            internal Edge current;
            private readonly Node node;

            internal InEdgeCursor(Node node) {
                this.node = node;
                current = this.node.firstInEdge;
            }

            /// <summary>
            /// As with OutEdgeCursor, startEdge only sets the starting point; the ends used by
            /// ToFirst and ToLast stay this node's.
            /// </summary>
            internal InEdgeCursor(Node node, Edge startEdge) {
                this.node = node;
                current = startEdge;
            }

            public virtual bool Ok {
                get { return current != null; }
            }

            public virtual void Next() {
                current = current.nextInEdge;
            }

            public virtual void Prev() {
                current = current.prevInEdge;
            }

            public virtual void CyclicNext() {
                Next();
                if (current == null) {
                    ToFirst();
                }
            }

            public virtual void CyclicPrev() {
                Prev();
                if (current == null) {
                    ToLast();
                }
            }

            public virtual void ToFirst() {
                current = node.firstInEdge;
            }

            public virtual void ToLast() {
                current = node.lastInEdge;
            }

            public virtual int Size {
                get { return node.inDegree; }
            }

            public virtual object Current {
                get { return current; }
            }

            public virtual Edge Edge {
                get { return current; }
            }
        }

        /// <summary>
        /// Yields the opposite endpoint of each edge in EdgeCursor order, successors before
        /// predecessors. A node joined by several edges appears once per edge.
        /// </summary>
        internal class NeighborCursor : EdgeCursor, INodeCursor {
            /// <summary>
            /// Kept separately because EdgeCursor's node field is private.
            /// </summary>
            private readonly Node node;

            internal NeighborCursor(Node node) : base(node) {
                this.node = node;
            }

            public override object Current {
                // Current yields the neighbor node, while the inherited Edge property still yields
                // the edge it came through.
                get { return current.Opposite(node); }
            }

            public virtual Node Node {
                get { return current.Opposite(node); }
            }
        }

        /// <summary>
        /// Maps each in edge to its source; parallel edges repeat a predecessor.
        /// </summary>
        internal class PredecessorCursor : InEdgeCursor, INodeCursor {
            private readonly Node node;

            internal PredecessorCursor(Node node) : base(node) {
                this.node = node;
            }

            public override object Current {
                get { return current.source; }
            }

            public virtual Node Node {
                get { return current.source; }
            }
        }

        /// <summary>
        /// Maps each out edge to its target; parallel edges repeat a successor.
        /// </summary>
        internal class SuccessorCursor : OutEdgeCursor, INodeCursor {
            private readonly Node node;

            internal SuccessorCursor(Node node) : base(node) {
                this.node = node;
            }

            public override object Current {
                get { return current.target; }
            }

            public virtual Node Node {
                get { return current.target; }
            }
        }

        /// <summary>
        /// Wraps an in-edge enumerator and maps each edge to its source; Dispose and Reset are
        /// passed through to it.
        /// </summary>
        internal sealed class PredecessorEnumerable : IEnumerable<Node> {
            private readonly Node node;

            public PredecessorEnumerable(Node node) {
                this.node = node;
            }

            public IEnumerator<Node> GetEnumerator() {
                return new PredecessorEnumerator(new InEdgeEnumerable.InEdgeEnumerator(node));
            }

            IEnumerator IEnumerable.GetEnumerator() {
                return new PredecessorEnumerator(new InEdgeEnumerable.InEdgeEnumerator(node));
            }

            internal sealed class PredecessorEnumerator : IEnumerator<Node> {
                private readonly InEdgeEnumerable.InEdgeEnumerator edges;

                public PredecessorEnumerator(InEdgeEnumerable.InEdgeEnumerator edges) {
                    this.edges = edges;
                }

                public void Dispose() {
                    edges.Dispose();
                }

                public bool MoveNext() {
                    return edges.MoveNext();
                }

                public void Reset() {
                    edges.Reset();
                }

                public Node Current {
                    get { return edges.Current.source; }
                }

                object IEnumerator.Current {
                    get { return edges.Current.source; }
                }
            }
        }

        /// <summary>
        /// Neighbors follow EdgeEnumerator order, predecessors first and then successors, which is
        /// the reverse of NeighborCursor's order.
        /// </summary>
        internal sealed class NeighborEnumerable : IEnumerable<Node> {
            private readonly Node node;

            public NeighborEnumerable(Node node) {
                this.node = node;
            }

            public IEnumerator<Node> GetEnumerator() {
                return new NeighborEnumerator(new EdgeEnumerable.EdgeEnumerator(node), node);
            }

            IEnumerator IEnumerable.GetEnumerator() {
                return new NeighborEnumerator(new EdgeEnumerable.EdgeEnumerator(node), node);
            }

            internal sealed class NeighborEnumerator : IEnumerator<Node> {
                private readonly EdgeEnumerable.EdgeEnumerator edges;
                private readonly Node node;

                public NeighborEnumerator(EdgeEnumerable.EdgeEnumerator edges, Node node) {
                    this.edges = edges;
                    this.node = node;
                }

                public void Dispose() {
                    edges.Dispose();
                }

                public bool MoveNext() {
                    return edges.MoveNext();
                }

                public void Reset() {
                    edges.Reset();
                }

                public Node Current {
                    get { return edges.Current.Opposite(node); }
                }

                object IEnumerator.Current {
                    get { return edges.Current.Opposite(node); }
                }
            }
        }

        /// <summary>
        /// Wraps an out-edge enumerator and maps each edge to its target, passing Dispose and Reset
        /// through.
        /// </summary>
        internal sealed class SuccessorEnumerable : IEnumerable<Node> {
            private readonly Node node;

            public SuccessorEnumerable(Node node) {
                this.node = node;
            }

            public IEnumerator<Node> GetEnumerator() {
                return new SuccessorEnumerator(new OutEdgeEnumerable.OutEdgeEnumerator(node));
            }

            IEnumerator IEnumerable.GetEnumerator() {
                return new SuccessorEnumerator(new OutEdgeEnumerable.OutEdgeEnumerator(node));
            }

            internal sealed class SuccessorEnumerator : IEnumerator<Node> {
                private readonly OutEdgeEnumerable.OutEdgeEnumerator edges;

                public SuccessorEnumerator(OutEdgeEnumerable.OutEdgeEnumerator edges) {
                    this.edges = edges;
                }

                public void Dispose() {
                    edges.Dispose();
                }

                public bool MoveNext() {
                    return edges.MoveNext();
                }

                public void Reset() {
                    edges.Reset();
                }

                public Node Current {
                    get { return edges.Current.target; }
                }

                object IEnumerator.Current {
                    get { return edges.Current.target; }
                }
            }
        }

        // enumerates the incoming edges first, then the outgoing ones
        internal sealed class EdgeEnumerable : IEnumerable<Edge> {
            private readonly Node node;

            public EdgeEnumerable(Node node) {
                this.node = node;
            }

            public IEnumerator<Edge> GetEnumerator() {
                return new EdgeEnumerator(node);
            }

            IEnumerator IEnumerable.GetEnumerator() {
                return new EdgeEnumerator(node);
            }

            internal sealed class EdgeEnumerator : IEnumerator<Edge> {
                private readonly Node node;
                private IEnumerator<Edge> inner;
                /// <summary>
                /// Together with inner this encodes the state: null inner in the in phase means not
                /// started or reset, a live inner means walking, and null inner in the out phase
                /// means finished.
                /// </summary>
                private bool inEdgePhase = true;

                public EdgeEnumerator(Node node) {
                    this.node = node;
                }

                public void Dispose() {
                    if (inner != null) {
                        inner.Dispose();
                        inner = null;
                    }
                }

                /// <summary>
                /// The first call creates an in-edge enumerator. When it runs out, the phase flips
                /// and an out-edge enumerator takes over for the same call, so a node with no in
                /// edges still yields its out edges at once. Once that one is exhausted, further
                /// calls return false. After Dispose during the in phase, inEdgePhase is still
                /// true, so a later call starts again from the first in edge.
                /// </summary>
                public bool MoveNext() {
                    if (inner == null) {
                        if (!inEdgePhase) {
                            return false;
                        }
                        inner = new InEdgeEnumerable.InEdgeEnumerator(node);
                    }
                    if (inner.MoveNext()) {
                        return true;
                    }
                    if (!inEdgePhase) {
                        return false;
                    }
                    inEdgePhase = false;
                    inner = new OutEdgeEnumerable.OutEdgeEnumerator(node);
                    return inner.MoveNext();
                }

                /// <summary>
                /// Returns to the not-started state, so the next MoveNext begins with the in list.
                /// </summary>
                public void Reset() {
                    if (inner != null) {
                        inner.Dispose();
                        inner = null;
                    }
                    inEdgePhase = true;
                }

                public Edge Current {
                    // Before the first MoveNext, inner is null, so reading Current throws a
                    // NullReferenceException.
                    get { return inner.Current; }
                }

                object IEnumerator.Current {
                    get { return inner.Current; }
                }
            }
        }

        internal sealed class OutEdgeEnumerable : IEnumerable<Edge> {
            private readonly Node node;

            public OutEdgeEnumerable(Node node) {
                this.node = node;
            }

            public IEnumerator<Edge> GetEnumerator() {
                return new OutEdgeEnumerator(node);
            }

            IEnumerator IEnumerable.GetEnumerator() {
                return GetEnumerator();
            }

            internal sealed class OutEdgeEnumerator : IEnumerator<Edge> {
                private readonly Node node;
                private Edge current;
                private bool started;

                public OutEdgeEnumerator(Node node) {
                    this.node = node;
                }

                public void Dispose() {
                    // Clears current but not started, so after Dispose MoveNext keeps returning
                    // false until Reset.
                    current = null;
                }

                public bool MoveNext() {
                    // started separates the first call, which loads the head, from later calls,
                    // which step along NextOutEdge. Once current is null it stays null, so calls
                    // past the end keep returning false.
                    if (started) {
                        current = current != null ? current.NextOutEdge : null;
                    } else {
                        started = true;
                        current = node.firstOutEdge;
                    }
                    return current != null;
                }

                public void Reset() {
                    started = false;
                    current = null;
                }

                public Edge Current {
                    // Null before the first MoveNext and after the end of the list.
                    get { return current; }
                }

                object IEnumerator.Current {
                    get { return current; }
                }
            }
        }

        internal sealed class InEdgeEnumerable : IEnumerable<Edge> {
            private readonly Node node;

            public InEdgeEnumerable(Node node) {
                this.node = node;
            }

            public IEnumerator<Edge> GetEnumerator() {
                return new InEdgeEnumerator(node);
            }

            IEnumerator IEnumerable.GetEnumerator() {
                return GetEnumerator();
            }

            internal sealed class InEdgeEnumerator : IEnumerator<Edge> {
                private readonly Node node;
                private Edge current;
                private bool started;

                public InEdgeEnumerator(Node node) {
                    this.node = node;
                }

                public void Dispose() {
                    current = null;
                }

                public bool MoveNext() {
                    // Same started/current scheme as OutEdgeEnumerator, stepping along NextInEdge
                    // from the in list's head.
                    if (started) {
                        current = current != null ? current.NextInEdge : null;
                    } else {
                        started = true;
                        current = node.firstInEdge;
                    }
                    return current != null;
                }

                public void Reset() {
                    started = false;
                    current = null;
                }

                public Edge Current {
                    get { return current; }
                }

                object IEnumerator.Current {
                    get { return current; }
                }
            }
        }
    }
}
