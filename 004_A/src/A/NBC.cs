/*
 * Assigns layers and an upward order to the nodes of the graph taken from an AGS, then fixes each
 * node's edge order from that result. KE drives the whole run: it configures the TBC ordering with
 * the edge-type and mark providers and runs the SCC-based layering. It then optionally types the
 * remaining type-0 edges and, in strict mode, inserts edges between consecutive nodes. Finally AE
 * sorts each node's edges and stores that node's upper and lower edge in edgeData. HE must supply
 * edgeData before KE, and the result getters work only after KE has set ayo.
 */
namespace A
{
	using System;

    internal class NBC : MUS, OXS
    {
        /// <summary>
        /// Holds the per-edge types (0, 1 or 2) and the upper and lower edge of each node;
        /// EdgeTypeProvider reads it on every call.
        /// </summary>
        private ABC edgeData;
        private UBE insertedEdges;
        /// <summary>
        /// Stays null until MarkTransitiveEdges runs, and JE returns null while it is null.
        /// </summary>
        private UBE transitiveEdges;
        private OBE edgeTypeProvider;
        private bool strict;
        private bool markTransitive;
        protected OBE M;
        private bool useLayers = true;

        public NBC()
        {
            this.edgeData = null;
            this.M = null;

            this.insertedEdges = new UBE();
            P(true);
            S(true);
            // The default NeverProvider marks nothing, so every edge weighs 1 until UE installs
            // another provider.
            this.M = new NeverProvider();
            this.ayq = new WeightProvider(this);
            // KE hands M to the TBC again, so a provider installed through UE before KE also
            // reaches the ordering.
            this.ayp = new TBC();
            ((TBC) (object) this.ayp).S(this.M);
        }
        public virtual bool S()
        {
            return this.strict;
        }
        public virtual void P(bool S)
        {
            this.strict = S;
        }
        public virtual bool P()
        {
            return this.markTransitive;
        }
        public virtual void S(bool S)
        {
            this.markTransitive = S;
        }
        /// <summary>
        /// DE, FE and VE all throw until KE finishes, because ayo is set only at its end.
        /// </summary>
        public virtual UBE DE()
        {
            if (this.ayo)
            {
                return this.insertedEdges;
            }
            throw new System.Exception("Invalid Execution Order: call 'assignUpward' first!");
        }
        public override KSE FE()
        {
            if (this.ayo)
            {
                return this.U;
            }
            throw new System.Exception("Invalid Execution Order: call 'assignUpward' first!");
        }
        public override KSE VE()
        {
            if (this.ayo)
            {
                return this.O;
            }
            throw new System.Exception("Invalid Execution Order: call 'assignUpward' first!");
        }
        public virtual YBE JE()
        {
            if (this.transitiveEdges != null)
            {
                return this.transitiveEdges.DS();
            }
            return null;
        }
        /// <summary>
        /// Must be called before KE on a graph that has nodes and edges, because IE,
        /// MarkTransitiveEdges, ConnectConsecutiveNodes and EdgeTypeProvider all go through
        /// edgeData.
        /// </summary>
        public virtual void HE(ABC S)
        {
            this.edgeData = S;
        }
        /// <summary>
        /// WeightProvider reads M on each call, and KE passes M to the TBC, so this replacement
        /// affects both weighting and ordering.
        /// </summary>
        public virtual void UE(XBE S)
        {
            this.M = S;
        }

        public override void KE(AGS S)
        {
            this.aym = S;
            this.ayn = S.Q();
            // With no nodes or no edges, nothing is ordered: H becomes an empty list and ayo is
            // set so the getters still work.
            if (this.ayn.BS != 0 && this.ayn.SS != 0)
            {
                this.edgeTypeProvider = new EdgeTypeProvider(this);
                this.ayp.Z(this.ayn);
                ((TBC) (object) this.ayp).P(this.edgeTypeProvider);
                this.ayp.S(L());
                ((TBC) (object) this.ayp).S(this.M);
                // layer is indexed by node index; it is filled here and shared by every later
                // step, including the final strict check.
                int[] layer = new int[this.ayn.XE];
                SCC localTopoSort = new SCC(this.ayn, this.ayq);
                VSE order = this.S(layer, localTopoSort);
                localTopoSort.S(order, layer);
                this.H = localTopoSort.L();
                IEE inEdgeMap = this.ayn.XS();
                IEE outEdgeMap = this.ayn.XS();
                // this.S fills both maps from the order. AE reads them as each node's single L and
                // T edge, and the maps are released with EC once AE is done.
                this.S(inEdgeMap, outEdgeMap, order);
                // Remaining type-0 edges receive type 1 or 2 here, before AE reads the types to
                // choose upper and lower edges.
                if (this.markTransitive)
                {
                    this.MarkTransitiveEdges(layer);
                }
                if (this.strict)
                {
                    this.ConnectConsecutiveNodes(inEdgeMap, outEdgeMap, order, layer);
                }
                UBE firstEdges = new UBE(localTopoSort.T().HE());
                UBE secondEdges = new UBE(localTopoSort.P().HE());
                this.AE(firstEdges, secondEdges, inEdgeMap, outEdgeMap, layer);
                this.ayn.EC(inEdgeMap);
                this.ayn.EC(outEdgeMap);
                S.H();
                S.T(S.G(D));
                // Strict mode ends with a check that only first-layer nodes lack FE and only
                // last-layer nodes lack VE; any other such node throws.
                if (this.strict)
                {
                    this.P(layer);
                }
                this.ayo = true;
                this.ZE();
            }
            else
            {
                this.H = new UBE();
                this.ayo = true;
            }
        }

        /// <summary>
        /// Copies each edge's type onto the edge aym.D returns for it, swapping types 1 and 2 and
        /// keeping 0. Any other value is not copied.
        /// </summary>
        protected override void IE()
        {
            UBE edgeList = new UBE(this.ayn.ZS());
            YBE edgeIterator = edgeList.DS();
            while (edgeIterator.O)
            {
                ABE original = edgeIterator.PE;
                ABE edge = this.aym.D(original);
                switch (this.edgeData.S(original))
                {
                    case 0:
                        this.edgeData.S(edge, 0);
                        break;
                    case 2:
                        this.edgeData.S(edge, 1);
                        break;
                    case 1:
                        this.edgeData.S(edge, 2);
                        break;
                }
                edgeIterator.G();
            }
        }

        /// <summary>
        /// For each node, builds edgeOrder in a fixed sequence: the L-map edge, the outgoing group
        /// sorted by ayk, the T-map edge, then the incoming group sorted by ayl. An edge is added
        /// as itself when the node is its O end, and otherwise as aym.U(edge). node.BS then sorts
        /// the node's edges with ayj set to that order.
        /// </summary>
        protected override void AE(UBE S, UBE P, IEE L, IEE T, int[] R)
        {
            IEE outgoingGroups = this.ayn.XS();
            IEE incomingGroups = this.ayn.XS();
            this.S(S, outgoingGroups);
            this.S(P, incomingGroups);
            this.IE();
            // Both group comparers receive the layers before any node's group is sorted.
            this.ayk.S(R);
            this.ayl.S(R);
            REE nodeCursor = this.ayn.IS();
            while (nodeCursor.O)
            {
                KSE node = nodeCursor.RE;
                UBE edgeOrder = new UBE();
                ABE upperEdge = null;
                ABE lowerEdge = null;
                bool upperFromIncoming = false;
                UBE outgoing = (UBE) outgoingGroups.Q(node);
                if (outgoing != null)
                {
                    this.ayk.S(node);
                    outgoing.XE((System.Collections.IComparer) this.ayk);
                }
                UBE incoming = (UBE) incomingGroups.Q(node);
                if (incoming != null)
                {
                    this.ayl.S(node);
                    incoming.XE((System.Collections.IComparer) this.ayl);
                }
                ABE edge = (ABE) L.Q(node);
                // From the L-map edge, type 1 gives upperEdge directly and type 2 gives its aym.U
                // counterpart; lowerEdge is left untouched.
                if (edge != null)
                {
                    if (edge.O == node)
                    {
                        edgeOrder.M(edge);
                    }
                    else
                    {
                        edgeOrder.M(this.aym.U(edge));
                    }
                    if (this.edgeTypeProvider.J(edge) == 1)
                    {
                        upperEdge = edge;
                    }
                    else if (this.edgeTypeProvider.J(edge) == 2)
                    {
                        upperEdge = this.aym.U(edge);
                    }
                }
                if (outgoing != null)
                {
                    YBE edgeCursor = outgoing.DS();
                    while (edgeCursor.O)
                    {
                        edge = edgeCursor.PE;
                        if (edge.O == node)
                        {
                            edgeOrder.M(edge);
                        }
                        else
                        {
                            edgeOrder.M(this.aym.U(edge));
                        }
                        // D is set only once, from the first edge appended for node J in the
                        // outgoing, T-map or incoming pass. The L-map edge never sets it.
                        if (node == this.J && this.D == null)
                        {
                            this.D = (ABE) edgeOrder.CE;
                        }
                        // In this pass, the first type-1 edge with the node as G becomes
                        // upperEdge, and the first with the node as O becomes lowerEdge. Type 2
                        // swaps the two roles and stores aym.U(edge).
                        if (this.edgeTypeProvider.J(edge) == 1)
                        {
                            if (node == edge.G && upperEdge == null)
                            {
                                upperEdge = edge;
                            }
                            if (node == edge.O && lowerEdge == null)
                            {
                                lowerEdge = edge;
                            }
                        }
                        else if (this.edgeTypeProvider.J(edge) == 2)
                        {
                            if (node == edge.O && upperEdge == null)
                            {
                                upperEdge = this.aym.U(edge);
                            }
                            if (node == edge.G && lowerEdge == null)
                            {
                                lowerEdge = this.aym.U(edge);
                            }
                        }
                        edgeCursor.G();
                    }
                }
                // The T-map edge can fill only an empty lowerEdge: with type 1 when the node is O,
                // with type 2 otherwise.
                edge = (ABE) T.Q(node);
                if (edge != null)
                {
                    if (edge.O == node)
                    {
                        edgeOrder.M(edge);
                        if (this.edgeTypeProvider.J(edge) == 1 && lowerEdge == null)
                        {
                            lowerEdge = edge;
                        }
                    }
                    else
                    {
                        edgeOrder.M(this.aym.U(edge));
                        if (this.edgeTypeProvider.J(edge) == 2 && lowerEdge == null)
                        {
                            lowerEdge = this.aym.U(edge);
                        }
                    }
                    if (node == this.J && this.D == null)
                    {
                        this.D = (ABE) edgeOrder.CE;
                    }
                }
                if (incoming != null)
                {
                    YBE edgeCursor = incoming.DS();
                    while (edgeCursor.O)
                    {
                        edge = edgeCursor.PE;
                        if (edge.O == node)
                        {
                            edgeOrder.M(edge);
                        }
                        else
                        {
                            edgeOrder.M(this.aym.U(edge));
                        }
                        if (node == this.J && this.D == null)
                        {
                            this.D = (ABE) edgeOrder.CE;
                        }
                        // Unlike the earlier passes, the first qualifying incoming edge overrides
                        // any upperEdge already chosen, and upperFromIncoming stops later edges
                        // from replacing it. lowerEdge still keeps the first one found.
                        if (this.edgeTypeProvider.J(edge) == 1)
                        {
                            if (lowerEdge == null && node == edge.O)
                            {
                                lowerEdge = edge;
                            }
                            if (node == edge.G && !upperFromIncoming)
                            {
                                upperEdge = edge;
                                upperFromIncoming = true;
                            }
                        }
                        else if (this.edgeTypeProvider.J(edge) == 2)
                        {
                            if (lowerEdge == null && node == edge.G)
                            {
                                lowerEdge = this.aym.U(edge);
                            }
                            if (node == edge.O && !upperFromIncoming)
                            {
                                upperEdge = this.aym.U(edge);
                                upperFromIncoming = true;
                            }
                        }
                        edgeCursor.G();
                    }
                }
                // upperEdge is stored through aym.U, or as null when none was found; lowerEdge is
                // stored as chosen.
                this.edgeData.S(node, upperEdge == null ? null : this.aym.U(upperEdge));
                this.edgeData.P(node, lowerEdge);
                this.ayj.S(edgeOrder);
                node.BS((System.Collections.IComparer) this.ayj);
                nodeCursor.G();
            }
            this.ayn.EC(outgoingGroups);
            this.ayn.EC(incomingGroups);
        }

        /// <summary>
        /// Walks the order in adjacent pairs and adds an edge previous→current whenever current has
        /// no in-map edge and either previous may be a source or current may be a target. Each new
        /// edge is typed 1 and recorded in both maps and in insertedEdges. For example, with order
        /// a, b, no in-map edge for b, and mayBeSource[a] still true, a→b is added.
        /// </summary>
        private void ConnectConsecutiveNodes(IEE inEdgeMap, IEE outEdgeMap, VSE order, int[] layer)
        {
            bool[] mayBeTarget = new bool[this.ayn.BS];
            bool[] mayBeSource = new bool[this.ayn.BS];
            for (int i = 0; i < this.ayn.BS; ++i)
            {
                mayBeTarget[i] = true;
                mayBeSource[i] = true;
            }
            if (this.useLayers)
            {
                YBE edgeCursor = this.ayn.ZS();
                while (edgeCursor.O)
                {
                    ABE edge = edgeCursor.PE;
                    // Each edge clears mayBeSource on its lower-layer end and mayBeTarget on its
                    // higher-layer end. When the layers are equal, O is treated as the higher end.
                    if (layer[edge.O.U] < layer[edge.G.U])
                    {
                        mayBeTarget[edge.G.U] = false;
                        mayBeSource[edge.O.U] = false;
                    }
                    else
                    {
                        mayBeTarget[edge.O.U] = false;
                        mayBeSource[edge.G.U] = false;
                    }
                    edgeCursor.G();
                }
            }
            REE nodeCursor = order.OS();
            // The first node only becomes previous; pairing starts with the second node.
            KSE current = nodeCursor.RE;
            nodeCursor.G();
            while (nodeCursor.O)
            {
                KSE previous = current;
                current = nodeCursor.RE;
                if (inEdgeMap.Q(current) == null && (mayBeSource[previous.U] || mayBeTarget[current.U]))
                {
                    ABE edge = this.ayn.ZE(previous, current);
                    this.aym.V(edge);
                    inEdgeMap.H(current, edge);
                    outEdgeMap.H(previous, edge);
                    this.edgeData.S(edge, 1);
                    this.insertedEdges.M(edge);
                }
                nodeCursor.G();
            }
        }

        /// <summary>
        /// Layers run from 1 to the node count. A node outside layer 1 whose FE is 0, or outside
        /// the last layer whose VE is 0, throws. For example, with 3 nodes, a node in layer 2 needs
        /// both FE and VE above 0. The method returns at once when the cursor's CE is 1.
        /// </summary>
        public virtual void P(int[] S)
        {
            int lastLayer = this.ayn.BS;
            REE nodeCursor = this.ayn.IS();
            if (nodeCursor.CE == 1)
            {
                return;
            }
            while (nodeCursor.O)
            {
                KSE node = nodeCursor.RE;
                if (S[node.U] != 1 && node.FE == 0)
                {
                    throw new System.Exception(
                        "Node " + node + " is an invalid source!");
                }
                if (S[node.U] != lastLayer && node.VE == 0)
                {
                    throw new System.Exception(
                        "Node " + node + " is an invalid sink!");
                }
                nodeCursor.G();
            }
        }

        /// <summary>
        /// Types each type-0 edge from the layers: 1 when its O end lies in a lower layer than its
        /// G end, otherwise 2. For example, layers 2 and 5 give 1, and equal layers give 2. The
        /// typed edges are also kept for JE.
        /// </summary>
        private void MarkTransitiveEdges(int[] S)
        {
            this.transitiveEdges = new UBE();
            YBE edgeCursor = this.ayn.ZS();
            while (edgeCursor.O)
            {
                ABE edge = edgeCursor.PE;
                if (this.edgeData.S(edge) == 0)
                {
                    this.transitiveEdges.M(edge);
                    if (S[edge.O.U] < S[edge.G.U])
                    {
                        this.edgeData.S(edge, 1);
                    }
                    else
                    {
                        this.edgeData.S(edge, 2);
                    }
                }
                edgeCursor.G();
            }
        }

        public override void ZE()
        {
        }

        private sealed class NeverProvider : PO
        {
            public NeverProvider()
            {
            }

            public override bool M(System.Object S)
            {
                return false;
            }
        }

        private sealed class WeightProvider : USE
        {
            private readonly NBC owner;

            public WeightProvider(NBC S)
            {
                this.owner = S;
            }

            /// <summary>
            /// Ordinary edges weigh 1 and edges marked by M weigh 1000; M is read on each call.
            /// </summary>
            public override int J(System.Object S)
            {
                return (!this.owner.M.M(S)) ? 1 : 1000;
            }
        }

        private sealed class EdgeTypeProvider : PO
        {
            private readonly NBC owner;

            public EdgeTypeProvider(NBC S)
            {
                this.owner = S;
            }

            /// <summary>
            /// Reads edgeData on each call, so type changes made during KE are seen at once.
            /// </summary>
            public override int J(System.Object S)
            {
                return this.owner.edgeData.S((ABE) S);
            }
        }
    }
}
