/*
 * Graph node that owns two doubly linked edge lists, outgoing and incoming, threaded through the
 * OutNext/OutPrev and InNext/InPrev fields of the edges themselves, with head, tail and count kept
 * on the node. The internal add, insert, remove and sort methods rewire those links and counts and
 * must keep head, tail, count and neighbour links consistent with one another. Cursors and
 * enumerables read the links live at each step rather than copying them, and the node-valued ones
 * are projections over the edge ones, mapping each edge to its source, target or opposite end.
 */
namespace zaldaNia.Algorithms
{
    using System;
    using System.Collections.Generic;
    using System.Collections;

    public class Node : GraphObject
    {
        /// <summary>
        /// Number of edges in the out list; each add or insert raises it by one and each remove
        /// lowers it by one, so it must match the list length.
        /// </summary>
        internal int OutCount;

        internal int InCount;

        internal int IndexCache;

        internal Graph OwningGraph;

        /// <summary>
        /// Head and tail of each list are null together when that list is empty.
        /// </summary>
        internal Edge InEdgesHead;

        internal Edge OutEdgesHead;

        internal Edge OutEdgesTail;

        internal Edge InEdgesTail;

        /// <summary>
        /// Unlike the internal two-argument constructor, this one registers the node with the graph
        /// through InsertNode.
        /// </summary>
        protected internal Node(Graph graph)
        {
            graph.InsertNode(this);
        }

        /// <summary>
        /// Creates a fresh node in the given graph through CreateNode; nothing of this node, edges
        /// included, is carried over.
        /// </summary>
        public virtual Node CreateCopy(Graph graph)
        {
            return graph.CreateNode();
        }

        /// <summary>
        /// Sum of the two list counts, which AllEdgeCursor.Size also reports.
        /// </summary>
        public int Degree
        {
            get
            {
                return OutCount + InCount;
            }
        }

        public int InDegree
        {
            get
            {
                return InCount;
            }
        }

        public int OutDegree
        {
            get
            {
                return OutCount;
            }
        }

        /// <summary>
        /// The index is cached and recomputed for the whole graph only when the graph flags the
        /// node order as dirty, so reading it after a change can trigger a full renumbering.
        /// </summary>
        public int Index
        {
            get
            {
                if (OwningGraph.nodeOrderDirty)
                {
                    OwningGraph.RenumberNodes();
                }
                return IndexCache;
            }
        }

        public Graph Graph
        {
            get
            {
                return OwningGraph;
            }
        }

        public Edge FirstOutEdge
        {
            get
            {
                return OutEdgesHead;
            }
        }

        public Edge FirstInEdge
        {
            get
            {
                return InEdgesHead;
            }
        }

        public Edge LastOutEdge
        {
            get
            {
                return OutEdgesTail;
            }
        }

        public Edge LastInEdge
        {
            get
            {
                return InEdgesTail;
            }
        }

        public IEdgeCursor GetEdgeCursor()
        {
            return new AllEdgeCursor(this);
        }

        /// <summary>
        /// A null startEdge starts at the in list's head; otherwise the cursor starts at the given
        /// edge.
        /// </summary>
        public IEdgeCursor GetInEdgeCursor(Edge startEdge = null)
        {
            if (startEdge == null)
            {
                return new InEdgeCursor(this);
            }
            return new InEdgeCursor(this, startEdge);
        }

        public IEdgeCursor GetOutEdgeCursor(Edge startEdge = null)
        {
            if (startEdge == null)
            {
                return new OutEdgeCursor(this);
            }
            return new OutEdgeCursor(this, startEdge);
        }

        public INodeCursor GetNeighborCursor()
        {
            return new NeighborCursor(this);
        }

        public INodeCursor GetPredecessorCursor()
        {
            return new PredecessorCursor(this);
        }

        public INodeCursor GetSuccessorCursor()
        {
            return new SuccessorCursor(this);
        }

        /// <summary>
        /// Scans whichever list is shorter: if the target has fewer incoming edges than this node
        /// has outgoing ones, the target's in list is searched instead. Example: with 5 out-edges
        /// here and 2 in-edges at the target, only 2 edges are checked. The strict comparison makes
        /// the test in GetEdgeFrom fail on the way back, so there is at most one hop. Returns the
        /// first matching edge or null.
        /// </summary>
        public Edge GetEdgeTo(Node target)
        {
            if (target.InCount < OutCount)
            {
                return target.GetEdgeFrom(this);
            }
            for (Edge edge = OutEdgesHead; edge != null; edge = edge.OutNext)
            {
                if (edge.TargetNode == target)
                {
                    return edge;
                }
            }
            return null;
        }

        /// <summary>
        /// Same shorter-list choice as GetEdgeTo, mirrored: the source's out list is scanned when
        /// it is strictly shorter than this node's in list.
        /// </summary>
        public Edge GetEdgeFrom(Node source)
        {
            if (source.OutCount < InCount)
            {
                return source.GetEdgeTo(this);
            }
            for (Edge edge = InEdgesHead; edge != null; edge = edge.InNext)
            {
                if (edge.SourceNode == source)
                {
                    return edge;
                }
            }
            return null;
        }

        /// <summary>
        /// Prefers an edge leaving this node; only if none leads to opposite does it look for one
        /// coming from it.
        /// </summary>
        public Edge GetEdge(Node opposite)
        {
            Edge edge = GetEdgeTo(opposite);
            if (edge == null)
            {
                edge = GetEdgeFrom(opposite);
            }
            return edge;
        }

        public void SortInEdges(System.Collections.Generic.IComparer<Object> comparer)
        {
            if (InCount > 1)
            {
                // Two edges with a comparer are swapped in place without a buffer; any other case
                // sorts through an array sized to the in-degree.
                if (InCount <= 2 && comparer != null)
                {
                    SortInEdgeList(comparer, null);
                }
                else
                {
                    SortInEdgeList(comparer, new Edge[InCount]);
                }
            }
        }

        public void SortOutEdges(System.Collections.Generic.IComparer<Object> comparer)
        {
            if (OutCount > 1)
            {
                if (OutCount <= 2 && comparer != null)
                {
                    SortOutEdgeList(comparer, null);
                }
                else
                {
                    SortOutEdgeList(comparer, new Edge[OutCount]);
                }
            }
        }

        public override System.String ToString()
        {
            if (Graph != null)
            {
                return "node index:" + Index;
            }
            return "node without a graph";
        }

        /// <summary>
        /// Only allocates slots and sets the owning graph; it does not call the graph's InsertNode
        /// as the protected constructor does.
        /// </summary>
        internal Node(Graph graph, int slots)
        {
            Attach(graph, slots);
        }

        internal void Attach(Graph graph, int slots)
        {
            AllocateSlots(slots);
            OwningGraph = graph;
        }

        internal void AttachGraph(Graph graph)
        {
            OwningGraph = graph;
        }

        internal Node SourceOf(Edge edge)
        {
            return edge.SourceNode;
        }

        internal Node TargetOf(Edge edge)
        {
            return edge.TargetNode;
        }

        /// <summary>
        /// Appends at the tail; on an empty list the edge also becomes the head.
        /// </summary>
        internal void AddOutEdgeLast(Edge edge)
        {
            edge.OutPrev = OutEdgesTail;
            edge.OutNext = null;
            if (OutEdgesTail != null)
            {
                OutEdgesTail.OutNext = edge;
            }
            else
            {
                OutEdgesHead = edge;
            }
            OutEdgesTail = edge;
            OutCount++;
        }

        internal void AddOutEdgeFirst(Edge edge)
        {
            edge.OutNext = OutEdgesHead;
            edge.OutPrev = null;
            if (OutEdgesHead != null)
            {
                OutEdgesHead.OutPrev = edge;
            }
            else
            {
                OutEdgesTail = edge;
            }
            OutEdgesHead = edge;
            OutCount++;
        }

        /// <summary>
        /// Insertion 0 puts edge right after reference, any other value right before it; a null
        /// reference appends in both cases. Reference must already be in this node's out list,
        /// because its neighbours' links are rewritten. Example: out list A B C with reference B
        /// gives A B X C for insertion 0 and A X B C otherwise.
        /// </summary>
        internal void InsertOutEdge(Edge edge, Edge reference, int insertion)
        {
            if (insertion == 0)
            {
                // Inserting after the tail is the same as appending, which also keeps the tail
                // pointer right.
                if (reference == null || reference == OutEdgesTail)
                {
                    AddOutEdgeLast(edge);
                    return;
                }
                // An empty list with a non-null reference just makes edge the only element.
                if (OutEdgesTail == null)
                {
                    edge.OutPrev = null;
                    edge.OutNext = null;
                    OutEdgesHead = OutEdgesTail = edge;
                }
                else
                {
                    // Splice after reference; following is non-null because reference is not the
                    // tail.
                    Edge following = reference.OutNext;
                    reference.OutNext = edge;
                    edge.OutNext = following;
                    following.OutPrev = edge;
                    edge.OutPrev = reference;
                }
                OutCount++;
                return;
            }
            if (reference == null)
            {
                AddOutEdgeLast(edge);
                return;
            }
            // Inserting before the head is prepending, which also updates the head pointer.
            if (reference == OutEdgesHead)
            {
                AddOutEdgeFirst(edge);
                return;
            }
            if (OutEdgesTail == null)
            {
                edge.OutPrev = null;
                edge.OutNext = null;
                OutEdgesHead = OutEdgesTail = edge;
            }
            else
            {
                // Splice before reference; preceding is non-null because reference is not the
                // head.
                Edge preceding = reference.OutPrev;
                reference.OutPrev = edge;
                edge.OutPrev = preceding;
                preceding.OutNext = edge;
                edge.OutNext = reference;
            }
            OutCount++;
        }

        internal void AddInEdgeLast(Edge edge)
        {
            edge.InPrev = InEdgesTail;
            edge.InNext = null;
            if (InEdgesTail != null)
            {
                InEdgesTail.InNext = edge;
            }
            else
            {
                InEdgesHead = edge;
            }
            InEdgesTail = edge;
            InCount++;
        }

        internal void AddInEdgeFirst(Edge edge)
        {
            edge.InNext = InEdgesHead;
            edge.InPrev = null;
            if (InEdgesHead != null)
            {
                InEdgesHead.InPrev = edge;
            }
            else
            {
                InEdgesTail = edge;
            }
            InEdgesHead = edge;
            InCount++;
        }

        /// <summary>
        /// Mirror of InsertOutEdge for the in list, using InNext/InPrev and the in head, tail and
        /// count.
        /// </summary>
        internal void InsertInEdge(Edge edge, Edge reference, int insertion)
        {
            if (insertion == 0)
            {
                if (reference == null || reference == InEdgesTail)
                {
                    AddInEdgeLast(edge);
                    return;
                }
                if (InEdgesTail == null)
                {
                    edge.InPrev = null;
                    edge.InNext = null;
                    InEdgesHead = InEdgesTail = edge;
                }
                else
                {
                    Edge following = reference.InNext;
                    reference.InNext = edge;
                    edge.InNext = following;
                    following.InPrev = edge;
                    edge.InPrev = reference;
                }
                InCount++;
                return;
            }
            if (reference == null)
            {
                AddInEdgeLast(edge);
                return;
            }
            if (reference == InEdgesHead)
            {
                AddInEdgeFirst(edge);
                return;
            }
            if (InEdgesTail == null)
            {
                edge.InPrev = null;
                edge.InNext = null;
                InEdgesHead = InEdgesTail = edge;
            }
            else
            {
                Edge preceding = reference.InPrev;
                reference.InPrev = edge;
                edge.InPrev = preceding;
                preceding.InNext = edge;
                edge.InNext = reference;
            }
            InCount++;
        }

        /// <summary>
        /// Unlinks edge by joining its neighbours, moving head or tail when it sits at an end. The
        /// edge must be in this out list; its own OutNext and OutPrev are left as they were.
        /// </summary>
        internal void RemoveOutEdge(Edge edge)
        {
            if (edge != OutEdgesHead)
            {
                edge.OutPrev.OutNext = edge.OutNext;
            }
            else
            {
                OutEdgesHead = edge.OutNext;
            }
            // At the tail there is no successor to fix, so the tail pointer moves back instead.
            if (edge != OutEdgesTail)
            {
                edge.OutNext.OutPrev = edge.OutPrev;
            }
            else
            {
                OutEdgesTail = edge.OutPrev;
            }
            OutCount--;
        }

        internal void RemoveInEdge(Edge edge)
        {
            if (edge != InEdgesHead)
            {
                edge.InPrev.InNext = edge.InNext;
            }
            else
            {
                InEdgesHead = edge.InNext;
            }
            if (edge != InEdgesTail)
            {
                edge.InNext.InPrev = edge.InPrev;
            }
            else
            {
                InEdgesTail = edge.InPrev;
            }
            InCount--;
        }

        /// <summary>
        /// Forgets the lists on the node side only: heads, tails and counts are reset, but the link
        /// fields inside the edges are not touched.
        /// </summary>
        internal void ClearEdges()
        {
            OutEdgesTail = null;
            OutEdgesHead = InEdgesHead = InEdgesTail = null;
            InCount = 0;
            OutCount = 0;
        }

        /// <summary>
        /// Reorders the out list by comparer. The buffer is used only with more than two edges or
        /// with no comparer, and must then hold at least OutCount entries.
        /// </summary>
        internal void SortOutEdgeList(System.Collections.Generic.IComparer<Object> comparer, Edge[] buffer)
        {
            if (OutCount < 2)
            {
                return;
            }
            if (OutCount == 2 && comparer != null)
            {
                // Swap of head A and tail B when A compares greater: the tail becomes A, the head
                // becomes A.OutNext which is B, then the links are set to B then A with both outer
                // ends null.
                if (comparer.Compare(OutEdgesHead, OutEdgesTail) > 0)
                {
                    OutEdgesTail = OutEdgesHead;
                    OutEdgesHead = OutEdgesTail.OutNext;
                    OutEdgesTail.OutPrev = OutEdgesHead;
                    OutEdgesHead.OutNext = OutEdgesTail;
                    OutEdgesHead.OutPrev = null;
                    OutEdgesTail.OutNext = null;
                }
                return;
            }
            // Copies the list into the buffer in its current order, sorts it, then relinks from
            // buffer[0] so head, tail and every OutPrev/OutNext follow the sorted order.
            int count = OutCount;
            int i = 0;
            for (Edge edge = OutEdgesHead; edge != null; edge = edge.OutNext)
            {
                buffer[i] = edge;
                i++;
            }
            // Sorting covers only the first count slots, so a larger buffer is allowed.
            ArrayUtilities.SortArrayRange(buffer, 0, count, comparer);
            Edge previous = OutEdgesHead = buffer[0];
            previous.OutPrev = null;
            Edge current = previous;
            for (i = 1; i < count; i++)
            {
                current = buffer[i];
                current.OutPrev = previous;
                previous.OutNext = current;
                previous = current;
            }
            OutEdgesTail = current;
            current.OutNext = null;
        }

        /// <summary>
        /// Same two-edge swap and buffer relinking as SortOutEdgeList, applied to the in list.
        /// </summary>
        internal void SortInEdgeList(System.Collections.Generic.IComparer<Object> comparer, Edge[] buffer)
        {
            if (InCount < 2)
            {
                return;
            }
            if (InCount == 2 && comparer != null)
            {
                if (comparer.Compare(InEdgesHead, InEdgesTail) > 0)
                {
                    InEdgesTail = InEdgesHead;
                    InEdgesHead = InEdgesTail.InNext;
                    InEdgesTail.InPrev = InEdgesHead;
                    InEdgesHead.InNext = InEdgesTail;
                    InEdgesHead.InPrev = null;
                    InEdgesTail.InNext = null;
                }
                return;
            }
            int count = InCount;
            int i = 0;
            for (Edge edge = InEdgesHead; edge != null; edge = edge.InNext)
            {
                buffer[i] = edge;
                i++;
            }
            ArrayUtilities.SortArrayRange(buffer, 0, count, comparer);
            Edge previous = InEdgesHead = buffer[0];
            previous.InPrev = null;
            Edge current = previous;
            for (i = 1; i < count; i++)
            {
                current = buffer[i];
                current.InPrev = previous;
                previous.InNext = current;
                previous = current;
            }
            InEdgesTail = current;
            current.InNext = null;
        }

        /// <summary>
        /// Each access returns a new enumerable over the live list; nothing is copied.
        /// </summary>
        public virtual System.Collections.Generic.IEnumerable<Edge> OutEdges
        {
            get
            {
                return new OutEdgeEnumerable(this);
            }
        }

        public virtual System.Collections.Generic.IEnumerable<Edge> InEdges
		{
			get { return (new InEdgeEnumerable(this)); }
		}

		/// <summary>
		/// Yields all in-edges first and then all out-edges, the reverse of AllEdgeCursor's order.
		/// </summary>
		public virtual System.Collections.Generic.IEnumerable<Edge> Edges
		{
			get { return (new EdgeEnumerable(this)); }
		}

		public virtual System.Collections.Generic.IEnumerable<Node> Successors
		{
			get { return (new SuccessorEnumerable(this)); }
		}

		public virtual System.Collections.Generic.IEnumerable<Node> Predecessors
		{
			get { return (new PredecessorEnumerable(this)); }
		}

		public virtual System.Collections.Generic.IEnumerable<Node> Neighbors
		{
			get { return (new NeighborEnumerable(this)); }
		}

		/// <summary>
		/// Walks the out list first and then the in list, with onInEdges telling which list current
		/// belongs to; Size reports the degree.
		/// </summary>
		internal class AllEdgeCursor : ICursor, IEdgeCursor
		{
			internal Boolean onInEdges = false;
			internal Edge current = null;
			private readonly Node owner;
			internal AllEdgeCursor(Node node)
			{
				owner = node;
				ToFirst();
			}
			/// <summary>
			/// Requires Ok; past the last out-edge it switches to the in list's head, which is null
			/// when there are no in-edges, leaving the cursor not Ok.
			/// </summary>
			public void Next()
			{
				if (!onInEdges)
				{
					current = current.OutNext;
					if (current == null)
					{
						current = owner.InEdgesHead;
						onInEdges = true;
						return;
					}
				}
				else
				{
					current = current.InNext;
				}
			}

			/// <summary>
			/// Stepping back off the front of the in list jumps to the out list's tail, so Prev
			/// undoes Next across the boundary.
			/// </summary>
			public void Prev()
			{
				if (onInEdges)
				{
					current = current.InPrev;
					if (current == null)
					{
						current = owner.OutEdgesTail;
						onInEdges = false;
						return;
					}
				}
				else
				{
					current = current.OutPrev;
				}
			}

			/// <summary>
			/// With no out-edges the cursor starts directly on the in list.
			/// </summary>
			public void ToFirst()
			{
				current = owner.OutEdgesHead;
				if (current == null)
				{
					current = owner.InEdgesHead;
					onInEdges = true;
					return;
				}
				onInEdges = false;
			}

			/// <summary>
			/// Ends on the in list's tail, or on the out list's tail when there are no in-edges.
			/// </summary>
			public void ToLast()
			{
				current = owner.InEdgesTail;
				if (current == null)
				{
					current = owner.OutEdgesTail;
					onInEdges = false;
					return;
				}
				onInEdges = true;
			}

			public Boolean Ok
			{
				get { return current != null; }
			}

			/// <summary>
			/// Wraps to the first edge once Next runs past the last.
			/// </summary>
			public void CyclicNext()
			{
				Next();
				if (!Ok)
				{
					ToFirst();
				}
			}

			public void CyclicPrev()
			{
				Prev();
				if (!Ok)
				{
					ToLast();
				}
			}

			public virtual Object Current
			{
				get { return current; }
			}

			public Edge Edge
			{
				get { return current; }
			}

			public Int32 Size
			{
				get { return owner.Degree; }
			}
		}

		/// <summary>
		/// Cursor over the out list alone; Next and Prev require Ok because they dereference
		/// current.
		/// </summary>
		internal class OutEdgeCursor : ICursor, IEdgeCursor
		{
			internal Edge current = null;
			private readonly Node owner;
			internal OutEdgeCursor(Node node)
			{
				owner = node;
				current = owner.OutEdgesHead;
			}

			/// <summary>
			/// Starts at startEdge and follows its out links from there; ToFirst and ToLast still
			/// go to the list's real ends.
			/// </summary>
			internal OutEdgeCursor(Node node, Edge startEdge)
			{
				owner = node;
				current = startEdge;
			}

			public Boolean Ok
			{
				get { return current != null; }
			}

			public void Next()
			{
				current = current.OutNext;
			}

			public void Prev()
			{
				current = current.OutPrev;
			}

			public void CyclicNext()
			{
				Next();
				if (current == null)
				{
					ToFirst();
				}
			}

			public void CyclicPrev()
			{
				Prev();
				if (current == null)
				{
					ToLast();
				}
			}

			public void ToFirst()
			{
				current = owner.OutEdgesHead;
			}

			public void ToLast()
			{
				current = owner.OutEdgesTail;
			}

			public Int32 Size
			{
				// Size is the out-degree wherever the cursor stands.
				get { return owner.OutCount; }
			}

			public virtual Object Current
			{
				get { return current; }
			}

			public Edge Edge
			{
				get { return current; }
			}
		}

		/// <summary>
		/// In-list counterpart of OutEdgeCursor, following InNext/InPrev and sized by the
		/// in-degree.
		/// </summary>
		internal class InEdgeCursor : ICursor, IEdgeCursor
		{
			internal Edge current = null;
			private readonly Node owner;
			internal InEdgeCursor(Node node)
			{
				owner = node;
				current = owner.InEdgesHead;
			}

			internal InEdgeCursor(Node node, Edge startEdge)
			{
				owner = node;
				current = startEdge;
			}

			public Boolean Ok
			{
				get { return current != null; }
			}

			public void Next()
			{
				current = current.InNext;
			}

			public void Prev()
			{
				current = current.InPrev;
			}

			public void CyclicNext()
			{
				Next();
				if (current == null)
				{
					ToFirst();
				}
			}

			public void CyclicPrev()
			{
				Prev();
				if (current == null)
				{
					ToLast();
				}
			}

			public void ToFirst()
			{
				current = owner.InEdgesHead;
			}

			public void ToLast()
			{
				current = owner.InEdgesTail;
			}

			public Int32 Size
			{
				get { return owner.InCount; }
			}

			public virtual Object Current
			{
				get { return current; }
			}

			public Edge Edge
			{
				get { return current; }
			}
		}

		/// <summary>
		/// Moves like AllEdgeCursor but reports, for each edge, the end opposite this node: the
		/// target of an out-edge and the source of an in-edge.
		/// </summary>
		internal class NeighborCursor : AllEdgeCursor, ICursor, INodeCursor
		{
			private readonly Node center;
			public override Object Current
			{
				get { return current.Opposite(center); }
			}

			public Node Node
			{
				get { return current.Opposite(center); }
			}

			internal NeighborCursor(Node node) : base(node)
			{
				center = node;
			}
		}

		/// <summary>
		/// Moves over the in list and reports each edge's source.
		/// </summary>
		internal class PredecessorCursor : InEdgeCursor, ICursor, INodeCursor
		{
			private readonly Node center;
			public override Object Current
			{
				get { return current.SourceNode; }
			}

			public Node Node
			{
				get { return current.SourceNode; }
			}

			internal PredecessorCursor(Node node) : base(node)
			{
				center = node;
			}
		}

		/// <summary>
		/// Moves over the out list and reports each edge's target.
		/// </summary>
		internal class SuccessorCursor : OutEdgeCursor, ICursor, INodeCursor
		{
			private readonly Node center;
			public override Object Current
			{
				get { return current.TargetNode; }
			}

			public Node Node
			{
				get { return current.TargetNode; }
			}

			internal SuccessorCursor(Node node) : base(node)
			{
				center = node;
			}
		}

		/// <summary>
		/// Wraps a fresh in-edge enumerator on each GetEnumerator call and maps each edge to its
		/// source; MoveNext, Reset and Dispose pass straight through.
		/// </summary>
		internal sealed class PredecessorEnumerable : System.Collections.Generic.IEnumerable<Node>
		{
			private readonly Node owner;
			internal PredecessorEnumerable(Node node)
			{
				owner = node;
			}

			public System.Collections.Generic.IEnumerator<Node> GetEnumerator()
			{
				return new PredecessorEnumerable.PredecessorEnumerator(new InEdgeEnumerable.InEdgeEnumerator(owner));
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return new PredecessorEnumerator(new InEdgeEnumerable.InEdgeEnumerator(owner));
			}


			internal sealed class PredecessorEnumerator : System.Collections.Generic.IEnumerator<Node>
			{
				private readonly InEdgeEnumerable.InEdgeEnumerator inner;
				internal PredecessorEnumerator(InEdgeEnumerable.InEdgeEnumerator edges)
				{
					inner = edges;
				}

				public void Dispose()
				{
					inner.Dispose();
				}

				/// <summary>
				/// Each step is one in-edge step, so a predecessor repeats when several edges come
				/// from the same node.
				/// </summary>
				public Boolean MoveNext()
				{
					return inner.MoveNext();
				}

				public void Reset()
				{
					inner.Reset();
				}

				public Node Current
				{
					get { return inner.Current.SourceNode; }
				}

				Object IEnumerator.Current
				{
					get { return inner.Current.SourceNode; }
				}
			}
		}

		internal sealed class NeighborEnumerable : System.Collections.Generic.IEnumerable<Node>
		{
			private readonly Node owner;
			internal NeighborEnumerable(Node node)
			{
				owner = node;
			}

			public System.Collections.Generic.IEnumerator<Node> GetEnumerator()
			{
				return new NeighborEnumerable.NeighborEnumerator(new EdgeEnumerable.EdgeEnumerator(owner), owner);
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return new NeighborEnumerator(new EdgeEnumerable.EdgeEnumerator(owner), owner);
			}


			/// <summary>
			/// Runs over EdgeEnumerator, so neighbours come from in-edges first and then out-edges,
			/// each as the end opposite owner.
			/// </summary>
			internal sealed class NeighborEnumerator : System.Collections.Generic.IEnumerator<Node>
			{
				private readonly EdgeEnumerable.EdgeEnumerator inner;
				private readonly Node owner;
				internal NeighborEnumerator(EdgeEnumerable.EdgeEnumerator edges, Node node)
				{
					inner = edges;
					owner = node;
				}

				public void Dispose()
				{
					inner.Dispose();
				}

				public Boolean MoveNext()
				{
					return inner.MoveNext();
				}

				public void Reset()
				{
					inner.Reset();
				}

				public Node Current
				{
					get { return inner.Current.Opposite(owner); }
				}

				Object IEnumerator.Current
				{
					get { return inner.Current.Opposite(owner); }
				}
			}
		}

		internal sealed class SuccessorEnumerable : System.Collections.Generic.IEnumerable<Node>
		{
			private readonly Node owner;
			internal SuccessorEnumerable(Node node)
			{
				owner = node;
			}

			public System.Collections.Generic.IEnumerator<Node> GetEnumerator()
			{
				return new SuccessorEnumerable.SuccessorEnumerator(new OutEdgeEnumerable.OutEdgeEnumerator(owner));
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return new SuccessorEnumerator(new OutEdgeEnumerable.OutEdgeEnumerator(owner));
			}


			/// <summary>
			/// Forwards to an out-edge enumerator and yields each edge's target.
			/// </summary>
			internal sealed class SuccessorEnumerator : System.Collections.Generic.IEnumerator<Node>
			{
				private readonly OutEdgeEnumerable.OutEdgeEnumerator inner;
				internal SuccessorEnumerator(OutEdgeEnumerable.OutEdgeEnumerator edges)
				{
					inner = edges;
				}

				public void Dispose()
				{
					inner.Dispose();
				}

				public Boolean MoveNext()
				{
					return inner.MoveNext();
				}

				public void Reset()
				{
					inner.Reset();
				}

				public Node Current
				{
					get { return inner.Current.TargetNode; }
				}

				Object IEnumerator.Current
				{
					get { return inner.Current.TargetNode; }
				}
			}
		}

		internal sealed class EdgeEnumerable : System.Collections.Generic.IEnumerable<Edge>
		{
			private readonly Node owner;
			internal EdgeEnumerable(Node node)
			{
				owner = node;
			}

			public System.Collections.Generic.IEnumerator<Edge> GetEnumerator()
			{
				return new EdgeEnumerable.EdgeEnumerator(owner);
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return new EdgeEnumerator(owner);
			}


			/// <summary>
			/// Creates an in-edge enumerator on the first MoveNext, then replaces it with an
			/// out-edge enumerator once the in-edges run out; onInEdges false with a finished inner
			/// enumerator means the sequence is over.
			/// </summary>
			internal sealed class EdgeEnumerator : System.Collections.Generic.IEnumerator<Edge>
			{
				private readonly Node owner;
				private System.Collections.Generic.IEnumerator<Edge> inner = null;
				private bool onInEdges = true;
				internal EdgeEnumerator(Node node)
				{
					owner = node;
				}

				public void Dispose()
				{
					if (inner != null)
					{
						inner.Dispose();
						inner = null;
					}
				}

				public Boolean MoveNext()
				{
					if (inner == null)
					{
						if (onInEdges)
						{
							inner = new InEdgeEnumerable.InEdgeEnumerator(owner);
						}
						else
						{
							return false;
						}
					}
					if (inner.MoveNext())
					{
						return true;
					}
					// The out enumerator's first MoveNext is made here, so the call that exhausts
					// the in list already lands on the first out-edge.
					if (onInEdges)
					{
						onInEdges = false;
						inner = new OutEdgeEnumerable.OutEdgeEnumerator(owner);
						return inner.MoveNext();
					}
					return false;
				}

				/// <summary>
				/// Dropping inner and setting onInEdges back makes the next MoveNext start again
				/// from the first in-edge.
				/// </summary>
				public void Reset()
				{
					if (inner != null)
					{
						inner.Dispose();
						inner = null;
					}
					onInEdges = true;
				}

				/// <summary>
				/// Valid only after MoveNext has returned true, since inner is null before the
				/// first call.
				/// </summary>
				public Edge Current
				{
					get { return inner.Current; }
				}

				Object IEnumerator.Current
				{
					get { return inner.Current; }
				}
			}
		}

		internal sealed class OutEdgeEnumerable : System.Collections.Generic.IEnumerable<Edge>
		{
			private readonly Node owner;
			internal OutEdgeEnumerable(Node node)
			{
				owner = node;
			}

			public System.Collections.Generic.IEnumerator<Edge> GetEnumerator()
			{
				return new OutEdgeEnumerable.OutEdgeEnumerator(owner);
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}


			/// <summary>
			/// Before the first MoveNext, current is null and started is false; the first call
			/// loads the head, later calls follow NextOutEdge, and once past the end current stays
			/// null.
			/// </summary>
			internal sealed class OutEdgeEnumerator : System.Collections.Generic.IEnumerator<Edge>
			{
				private readonly Node owner;
				private Edge current = null;
				private bool started = false;
				internal OutEdgeEnumerator(Node node)
				{
					owner = node;
				}

				/// <summary>
				/// Clears only current; started is left unchanged, so on a started enumerator
				/// MoveNext returns false until Reset.
				/// </summary>
				public void Dispose()
				{
					current = null;
				}

				public Boolean MoveNext()
				{
					if (started)
					{
						// The null check keeps repeated MoveNext calls after the end returning
						// false instead of throwing.
						current = (current != null ? current.NextOutEdge : null);
					}
					else
					{
						started = true;
						current = owner.OutEdgesHead;
					}

					return current != null;
				}

				public void Reset()
				{
					started = false;
					current = null;
				}

				public Edge Current
				{
					get { return current; }
				}

				Object IEnumerator.Current
				{
					get { return current; }
				}
			}
		}

		internal sealed class InEdgeEnumerable : System.Collections.Generic.IEnumerable<Edge>
		{
			private readonly Node owner;
			internal InEdgeEnumerable(Node node)
			{
				owner = node;
			}

			public System.Collections.Generic.IEnumerator<Edge> GetEnumerator()
			{
				return new InEdgeEnumerable.InEdgeEnumerator(owner);
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}


			/// <summary>
			/// Same scheme as OutEdgeEnumerator, applied to the in list through NextInEdge.
			/// </summary>
			internal sealed class InEdgeEnumerator : System.Collections.Generic.IEnumerator<Edge>
			{
				private readonly Node owner;
				private Edge current = null;
				private bool started = false;
				internal InEdgeEnumerator(Node node)
				{
					owner = node;
				}

				public void Dispose()
				{
					current = (null);
				}

				public Boolean MoveNext()
				{
					if (started)
					{
						current = (current != null ? current.NextInEdge : null);
					}
					else
					{
						started = true;
						current = owner.InEdgesHead;
					}

					return current != null;
				}

				public void Reset()
				{
					started = false;
					current = null;
				}

				public Edge Current
				{
					get { return current; }
				}

				Object IEnumerator.Current
				{
					get { return current; }
				}
			}
		}
	}
}
