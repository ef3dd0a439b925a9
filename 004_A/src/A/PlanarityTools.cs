/*
 * Stores a direction value for each edge and two edge slots for each node of a graph and its
 * embedding, and provides a stack-based traversal that lists nodes as they finish. In XVC, blc
 * maps each edge to 0, 1 or 2, where Z() counts 1 as outgoing and 2 as incoming, and blb holds one
 * IVC record per node, created lazily. YK, KK and CK copy directions onto replacement edges and
 * always give an edge's reverse (F.J) the opposite value. An instance built from a graph alone has
 * F null until K(embedding) is called, and YK, KK, CK, U and K(source, sink) all read F.
 */
namespace A
{
	using System;
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

	/// <summary>
	/// Static helper for a depth-first traversal that can be restricted by an edge filter.
	/// </summary>
	internal class CVC
	{
        /// <summary>
        /// Unvisited is null, so a node with no entry in states reads as unvisited; the other two
        /// markers are compared by reference.
        /// </summary>
        private static readonly object Unvisited = null;
        private static readonly object Visiting = new object();
        private static readonly object Finished = new object();

        /// <summary>
        /// Starts an explicit-stack depth-first search from every node with no incoming edges. Only
        /// edges accepted by edgeFilter are counted, and with no filter node.BK is the count. On
        /// its first visit a node is pushed again beneath its unvisited targets, so when it
        /// resurfaces as Visiting those targets have finished, and it is then passed to order.T.
        /// Finished nodes popped from stale pushes are ignored. Nodes not reachable from a zero
        /// in-degree start never enter order.
        /// </summary>
        public static KJ K(Graph graph, HV edgeFilter)
        {
            KJ stack = new KJ();
            KJ order = new KJ();
            ZR states = graph.CZ();
            MV nodes = graph.AC();
            while (nodes.M)
            {
                QR node = nodes.SK;
                int inCount = 0;
                if (edgeFilter == null)
                {
                    inCount = node.BK;
                }
                else
                {
                    TV inEdges = node.EK();
                    while (inEdges.M)
                    {
                        if (edgeFilter.P(inEdges.XK))
                        {
                            inCount++;
                        }
                        inEdges.G();
                    }
                }
                if (inCount == 0)
                {
                    stack.KK(node);
                    while (!stack.G)
                    {
                        QR current = (QR)stack.YK();
                        if (states.D(current) == Visiting)
                        {
                            states.R(current, Finished);
                            order.T(current);
                        }
                        else if (states.D(current) == Unvisited)
                        {
                            states.R(current, Visiting);
                            stack.KK(current);
                            TV outEdges = current.WK();
                            while (outEdges.M)
                            {
                                KV edge = outEdges.XK;
                                if (edgeFilter == null || edgeFilter.P(edge))
                                {
                                    QR target = edge.G;
                                    if (states.D(target) == Unvisited)
                                    {
                                        stack.KK(target);
                                    }
                                }
                                outEdges.G();
                            }
                        }
                    }
                }
                nodes.G();
            }
            // The state map obtained with graph.CZ is handed back with graph.IZ before returning.
            graph.IZ(states);
            return order;
        }
	}

	/// <summary>
	/// Direction store for the edges of a graph and its embedding, with per-node first incoming and
	/// first outgoing edge slots.
	/// </summary>
	internal class XVC : PNC
	{
		public const int bky = 0;
		public const int bkz = 1;
		public const int bla = 2;
        /// <summary>
        /// Node map from graph.CZ holding one IVC per node, created on first access by I(node).
        /// </summary>
        protected ZR blb;
        /// <summary>
        /// Edge map from graph.ZZ holding each edge's direction: Z() counts 1 as outgoing and 2 as
        /// incoming, and K(source, sink) skips 0.
        /// </summary>
        protected HV blc;
        /// <summary>
        /// Embedding used to find reverse edges through F.J; null until K(XPC) runs.
        /// </summary>
        protected XPC F;
        protected Graph S;

		public XVC ( Graph graph)
		{
			F = null;
			S = null;
			S = graph;
			blb = graph.CZ();
			blc = graph.ZZ();
		}
		/// <summary>
		/// Builds both maps from the embedding's graph, then passes this instance to the embedding
		/// through K.
		/// </summary>
		public XVC(XPC embedding) : this(embedding.D())
		{
			this.K(embedding);
		}
        public virtual void K(XPC embedding)
        {
            F = embedding;
            embedding.Z(this);
        }
        /// <summary>
        /// Hands blb back with S.IZ and blc back with S.XZ, matching how the constructor obtained
        /// them with CZ and ZZ.
        /// </summary>
        public virtual void K()
        {
            S.IZ(blb);
            S.XZ(blc);
        }
        /// <summary>
        /// All four slot accessors go through I(node), so reading a node that was never set creates
        /// an empty record and returns null.
        /// </summary>
        public virtual void K(QR node, KV edge)
        {
            I(node).K(edge);
        }
        public virtual void Z(QR node, KV edge)
        {
            I(node).Z(edge);
        }
        public virtual KV K(QR node)
        {
            return I(node).K();
        }
        public virtual KV Z(QR node)
        {
            return I(node).Z();
        }
        public virtual int K(KV edge)
        {
            return blc.V(edge);
        }
        public virtual void K(KV edge, int direction)
        {
            blc.G(edge, direction);
        }
        /// <summary>
        /// Gives every edge in parts the direction of edge and every reverse part the opposite
        /// direction. Slots on edge's source that hold edge move to parts[0], and slots on the
        /// target that hold edge's reverse move to the reverse of the last part. Example: u→v with
        /// direction 1, split into u→w and w→v: both parts get 1 and their reverses 2, a slot of u
        /// holding u→v now holds u→w, and a slot of v holding v→u now holds v→w. parts must not be
        /// empty.
        /// </summary>
        public virtual void YK(KV edge, KV[] parts)
        {
            QR source = edge.M;
            QR target = edge.G;
            int direction = blc.V(edge);
            int reverseDirection = XVC.ReverseDirection(direction);
            for (int i = 0; i < parts.Length; i++)
            {
                blc.G(parts[i], direction);
                blc.G(F.J(parts[i]), reverseDirection);
            }
            KV reverseEdge = F.J(edge);
            KV firstPart = parts[0];
            KV lastReversePart = F.J(parts[parts.Length - 1]);
            if (edge == this.K(source))
            {
                this.K(source, firstPart);
            }
            if (edge == this.Z(source))
            {
                this.Z(source, firstPart);
            }
            // When edge has no reverse, because F.J returned null, the target's slots are left
            // alone.
            if (reverseEdge != null)
            {
                if (reverseEdge == this.K(target))
                {
                    this.K(target, lastReversePart);
                }
                if (reverseEdge == this.Z(target))
                {
                    this.Z(target, lastReversePart);
                }
            }
        }
        /// <summary>
        /// Replaces a chain by a single edge: slots on the first edge's source that hold edges[0]
        /// now hold edge, and slots on the source of the last edge's reverse that hold that reverse
        /// now hold edge's reverse. edge takes the direction of edges[0], and its reverse takes the
        /// opposite. edges must not be empty.
        /// </summary>
        public virtual void KK(KV[] edges, KV edge)
        {
            KV reverseEdge = F.J(edge);
            KV first = edges[0];
            KV second = F.J(edges[edges.Length - 1]);
            if (this.Z(first.M) == first)
            {
                this.Z(first.M, edge);
            }
            if (this.K(first.M) == first)
            {
                this.K(first.M, edge);
            }
            if (this.Z(second.M) == second)
            {
                this.Z(second.M, reverseEdge);
            }
            if (this.K(second.M) == second)
            {
                this.K(second.M, reverseEdge);
            }
            blc.G(edge, blc.V(first));
            blc.G(reverseEdge, XVC.ReverseDirection(blc.V(edge)));
        }
        /// <summary>
        /// Only the reverse of edge is updated, to the opposite of edge's stored direction; the
        /// face arrays are not read.
        /// </summary>
        public virtual void CK(KV edge, OJC[] oldFaces, OJC[] newFaces)
        {
            int direction = blc.V(edge);
            blc.G(F.J(edge), XVC.ReverseDirection(direction));
        }
        public virtual void ZK(KV edge, OJC[] oldFaces, OJC[] newFaces)
        {
        }
        /// <summary>
        /// Each read returns a new DirectionProvider that reads live values from this instance.
        /// </summary>
        public virtual BV O
        {
            get
            {
                return new XVC.DirectionProvider(this);
            }

        }
        /// <summary>
        /// A node counts as a sink when all its counted edges are direction 2, and as a source when
        /// all are direction 1; other values are ignored, and a node with neither counts as
        /// nothing. Returns true only for exactly one source and one sink.
        /// </summary>
        public virtual bool Z()
        {
            int sinkCount = 0;
            int sourceCount = 0;
            MV nodes = S.AC();
            while (nodes.M)
            {
                int outgoingCount = 0;
                int incomingCount = 0;
                QR node = nodes.SK;
                TV edges = node.WK();
                while (edges.M)
                {
                    int direction = this.K(edges.XK);
                    if (direction == 1)
                    {
                        outgoingCount++;
                    }
                    else if (direction == 2)
                    {
                        incomingCount++;
                    }
                    edges.G();
                }
                if (outgoingCount == 0 && incomingCount > 0)
                {
                    sinkCount++;
                }
                else if (outgoingCount > 0 && incomingCount == 0)
                {
                    sourceCount++;
                }
                nodes.G();
            }
            return sinkCount == 1 && sourceCount == 1;
        }
        /// <summary>
        /// For each node other than source and sink, walks its edges with UK, skipping direction-0
        /// edges, and takes the first nonzero direction. It then stores the first edge of the other
        /// direction, and after it the next edge back in the first direction: a direction-2 edge
        /// goes into the K slot, any other into the Z slot. Example: directions 2,1,1,2 give
        /// firstDirection 2, then the second edge into Z and the fourth into K.
        /// </summary>
        public virtual void K(QR source, QR sink)
        {
            Graph graph = F.D();
            MV nodes = graph.AC();
            while (nodes.M)
            {
                if (!source.Equals(nodes.SK) && !sink.Equals(nodes.SK))
                {
                    TV edges = nodes.SK.WK();
                    while (edges.M && this.blc.V(edges.XK) == 0)
                    {
                        edges.UK();
                    }
                    int firstDirection = this.blc.V(edges.XK);
                    int secondDirection;
                    if (firstDirection != 2)
                    {
                        secondDirection = 2;
                    }
                    else
                    {
                        secondDirection = 1;
                    }
                    while (edges.M && this.blc.V(edges.XK) != secondDirection)
                    {
                        edges.UK();
                    }
                    if (this.blc.V(edges.XK) != 2)
                    {
                        this.Z(nodes.SK, edges.XK);
                    }
                    else
                    {
                        this.K(nodes.SK, edges.XK);
                    }
                    while (edges.M && this.blc.V(edges.XK) != firstDirection)
                    {
                        edges.UK();
                    }
                    if (this.blc.V(edges.XK) != 2)
                    {
                        this.Z(nodes.SK, edges.XK);
                    }
                    else
                    {
                        this.K(nodes.SK, edges.XK);
                    }
                }
                nodes.G();
            }
        }
        /// <summary>
        /// Lists each node of the embedding's graph with its K and Z slots, one line per node.
        /// </summary>
        public virtual String U()
        {
            System.Text.StringBuilder text = new System.Text.StringBuilder("\n");
            MV nodes = F.D().AC();
            while (true)
            {
                if (!nodes.M)
                {
                    break;
                }
                QR node = nodes.SK;
                object[] parts = new object[] { "Node: ", node, " First Incoming: ", this.K(node), " First Outgoing: ", Z(node), "\n" };
                text.Append(string.Concat(parts));
                nodes.G();
            }
            return text.ToString();
        }
        /// <summary>
        /// Maps 1 to 2 and 2 to 1, keeps 0, and returns -1 for any other value; case order does not
        /// matter because each matching case returns.
        /// </summary>
        private static int ReverseDirection(int direction)
        {
            switch (direction)
            {
                case 1: 
                    return 2;
                case 0: 
                    return 0;
                default:
                    break;
                case 2: 
                    return 1;
            }
            return -1;
        }
        /// <summary>
        /// Creates the record lazily through the overridable factory I(), so a subclass can store
        /// its own IVC subtype.
        /// </summary>
        protected virtual XVC.IVC I(QR node)
        {
            XVC.IVC entry = (XVC.IVC)blb.D(node);
            if (entry == null)
            {
                entry = I();
                blb.R(node, entry);
            }
            return entry;
        }
        protected virtual XVC.IVC I()
        {
            return new XVC.IVC();
        }
        /// <summary>
        /// Adapts the direction store to WA: V casts the item to KV and returns K(edge), so any
        /// other item type throws InvalidCastException.
        /// </summary>
        private sealed class DirectionProvider : WA
        {
            public DirectionProvider(XVC owner)
            {
				this.owner = owner;
            }
            private readonly XVC owner;
            public override int V(Object item)
            {
                return owner.K((KV)item);
            }
        }

        /// <summary>
        /// Per-node record of two edge references, set and read through XVC's K and Z node
        /// overloads; both start null.
        /// </summary>
        public class IVC {
            KV firstIncoming;
            KV firstOutgoing;
            public IVC() {
            }
            internal virtual void K(KV edge) {
                firstIncoming = edge;
            }
            internal virtual void Z(KV edge) {
                firstOutgoing = edge;
            }
            internal virtual KV K() {
                return firstIncoming;
            }
            internal virtual KV Z() {
                return firstOutgoing;
            }
        }
 	}

}
