/*
 * Runs one layout stage over a layout graph. Tj configures the nCQ sorter in x with EdgeDirections
 * and the marker H, and obtains a node order and positions. Edges with direction value 0 then get
 * a value from those positions, and consecutive nodes left unconnected are linked with new chain
 * edges. w then rebuilds the edge order around every node and records each node's first and last
 * edge in info. d2, d3 and d4 throw until Tj has set cef, and info must be supplied through d6
 * before Tj runs.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
namespace l
{
    /// <summary>
    /// Layout stage that orders the nodes of each layer, links consecutive
    /// nodes with chain edges and assigns directions to undetermined edges.
    /// </summary>
    sealed class nCU:nOQ, nCO{
        [System.Runtime.CompilerServices.SpecialName]
        public bool a()
        {
            return insertChains;
        }


        [System.Runtime.CompilerServices.SpecialName]
        public void b(bool value)
        {
            insertChains = value;
        }


        [System.Runtime.CompilerServices.SpecialName]
        public bool b()
        {
            return assignDirections;
        }


        [System.Runtime.CompilerServices.SpecialName]
        public void a(bool value)
        {
            assignDirections = value;
        }


        /// <summary>
        /// When true, InsertChainEdges lets existing edges mark their ends as already having a
        /// predecessor or successor.
        /// </summary>
        private bool respectEdgeOrder;
        /// <summary>
        /// Holds the per-edge direction values and per-node first and last edges.
        /// AssignEdgeDirections treats value 0 as not yet assigned.
        /// </summary>
        private nMK info;
        /// <summary>
        /// EdgeDirections view of info, created in Tj and read through J.
        /// </summary>
        private DD directionProvider;
        private bool insertChains;
        private bool assignDirections;
        /// <summary>
        /// NodeWeights gives weight 1000 to nodes this marker accepts. The default NoDummyMarker
        /// accepts none, so all weights are 1 until d7 replaces it.
        /// </summary>
        protected DD H;

        public nCU()
        {
            respectEdgeOrder = true;
            info = null;
            H = null;
            this.t = new De();
            // These setters enable chain insertion and direction assignment by default.
            b(true);
            a(true);
            H = new nCU.NoDummyMarker();
            this.D = new nCU.NodeWeights(this);
            this.x = new nCQ();
            ((nCQ) this.x).a(H);
        }

        /// <summary>
        /// Returns the chain edges added by InsertChainEdges, available only after Tj has set cef.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public De d2()
        {
            if (cef)
                return this.t;
            throw new System.Exception("Invalid Execution Order: call 'assignUpward' first!");
        }

        [System.Runtime.CompilerServices.SpecialName]
        public override DH d3()
        {
            if (cef)
                return this.ceh;
            throw new System.Exception("Invalid Execution Order: call 'assignUpward' first!");
        }


        [System.Runtime.CompilerServices.SpecialName]
        public override DH d4()
        {
            if (cef)
                return M;
            throw new System.Exception("Invalid Execution Order: call 'assignUpward' first!");
        }

        /// <summary>
        /// Returns the edges whose direction was assigned during the last run,
        /// or <c>null</c> if there are none.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public Di d5()
        {
            if (O != null)
            {
                return O.u();
            }
            return null;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void d6(nMK value)
        {
            info = value;
        }

        /// <summary>
        /// A replaced marker takes effect at the next Tj, which hands H to the sorter again.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void d7(Ds value)
        {
            H = value;
        }

        public override void Tj(niK layoutGraph)
        {
            S = layoutGraph;
            V = layoutGraph.k();
            // A graph where either count is zero gets an empty A and is marked done without
            // sorting.
            if (V.R == 0 || V.C == 0)
            {
                A = new De();
                cef = true;
                return;
            }
            directionProvider = new nCU.EdgeDirections(this);
            // The sorter receives the fresh direction provider and the current H. H may have been
            // replaced through d7 since construction.
            x.fu(V);
            ((nCQ) this.x).b(directionProvider);
            x.a(c());
            ((nCQ) this.x).a(H);
            // Filled per node by OC and the sorter. InsertChainEdges, w and b read it later.
            int[] positions = new int[V.Q];
            nOa sorter = new nOa(V, D);
            DO nodeOrder = OC(positions, sorter);
            sorter.Y(nodeOrder, positions);
            A = sorter.c();

            DC incomingMap = V.EX();
            DC outgoingMap = V.EX();
            this.DR(incomingMap, outgoingMap, nodeOrder);
            // Directions are assigned before chain edges are added. Chain edges get value 1
            // directly, so they never enter O.
            if (assignDirections)
                AssignEdgeDirections(positions);
            if (insertChains)
                InsertChainEdges(incomingMap, outgoingMap, nodeOrder, positions);
            De firstEdges = new De(((Dy) sorter.d()).n());
            De secondEdges = new De(((Dy) sorter.b()).n());
            // w reads directions through OD and J, so it must run after both edits.
            w(firstEdges, secondEdges, incomingMap, outgoingMap, positions);
            V.nk(incomingMap);
            V.nk(outgoingMap);
            layoutGraph.S();
            layoutGraph.d(layoutGraph.Y(C));
            // With chain edges present, every node except those at the first and last position
            // must have both incoming and outgoing edges.
            if (insertChains)
                b(positions);
            cef = true;
            this.Op();
        }

        /// <summary>
        /// Copies each layout edge's direction to the original edge from S.I, swapping 1 and 2.
        /// Value 0 is copied as 0, and other values are skipped. Example: a layout edge with value
        /// 2 gives its original edge value 1.
        /// </summary>
        protected override  void OD()
        {
            De edgeList = new De(V.EC());
            Di edges = edgeList.u();
            while (edges.r)
            {
                Dp edge = (Dp) edges.T;
                Dp original = (Dp) S.I(edge);
                switch (info.a(edge))
                {
                    case 0:
                        info.Ow(original, 0);
                        break;

                    case 2:
                        info.Ow(original, 1);
                        break;

                    case 1:
                        info.Ow(original, 2);
                        break;

                    default:
                        break;
                }
                edges.e();
            }
        }

        /// <summary>
        /// Builds each node's edge order in four parts: the incoming chain edge, then the node's
        /// edges from firstEdges sorted by y, then the outgoing chain edge, then its edges from
        /// secondEdges sorted by X. Each edge is added as itself when the node is its source d, and
        /// otherwise as S.G(edge). The node's first and last edges are picked from the direction
        /// values and stored in info before U applies the order.
        /// </summary>
        protected override void w(De firstEdges, De secondEdges, DC incomingMap, DC outgoingMap, int[] positions)
        {
            DC firstLists = V.EX();
            DC secondLists = V.EX();
            OC(firstEdges, firstLists);
            OC(secondEdges, secondLists);
            OD();
            y.a(positions);
            X.a(positions);
            DM nodes = V.Eu();
            while (nodes.r)
            {
                DH node = nodes.c;
                De sorted = new De();
                Dp firstEdge = null;
                Dp lastEdge = null;
                bool firstFound = false;
                De firstList = (De) firstLists.l(node);
                if (firstList != null)
                {
                    y.a(node);
                    firstList.S(y);
                }
                De secondList = (De) secondLists.l(node);
                if (secondList != null)
                {
                    X.a(node);
                    secondList.S(X);
                }

                // chain edge ending at this node
                Dp edge = (Dp) incomingMap.l(node);
                if (edge != null)
                {
                    if (edge.d == node)
                        sorted.Add(edge);
                    else
                        sorted.Add(S.G(edge));
                    // Value 1 keeps the edge itself and value 2 takes its S.G counterpart. This
                    // matches AssignEdgeDirections, which gives 1 when the source has the smaller
                    // position.
                    if (J(edge) == 1)
                        firstEdge = edge;
                    else if (J(edge) == 2)
                        firstEdge = S.G(edge);
                }

                if (firstList != null)
                {
                    Di firstCursor = firstList.u();
                    while (firstCursor.r)
                    {
                        edge = firstCursor.T;
                        if (edge.d != node)
                            sorted.Add(S.G(edge));
                        else
                            sorted.Add(edge);
                        // C comes from the first edge added for node ceg and is kept for the rest
                        // of the run.
                        if (node == ceg && C == null)
                        {
                            C = (Dp) sorted.o;
                        }
                        if (J(edge) == 1)
                        {
                            if (node == edge.A && firstEdge == null)
                                firstEdge = edge;
                            if (node == edge.d && lastEdge == null)
                                lastEdge = edge;
                        }
                        else if (J(edge) == 2)
                        {
                            if (node == edge.d && firstEdge == null)
                                firstEdge = S.G(edge);
                            if (node == edge.A && lastEdge == null)
                                lastEdge = S.G(edge);
                        }
                        firstCursor.e();
                    }
                }

                // chain edge starting at this node
                edge = (Dp) outgoingMap.l(node);
                if (edge != null)
                {
                    if (edge.d == node)
                    {
                        sorted.Add(edge);
                        if (J(edge) == 1 && lastEdge == null)
                            lastEdge = edge;
                    }
                    else
                    {
                        sorted.Add(S.G(edge));
                        if (J(edge) == 2 && lastEdge == null)
                            lastEdge = S.G(edge);
                    }
                    if (node == ceg && C == null)
                    {
                        C = (Dp) sorted.o;
                    }
                }

                if (secondList != null)
                {
                    Di secondCursor = secondList.u();
                    while (secondCursor.r)
                    {
                        edge = secondCursor.T;
                        if (edge.d != node)
                            sorted.Add(S.G(edge));
                        else
                            sorted.Add(edge);
                        if (node == ceg && C == null)
                        {
                            C = (Dp) sorted.o;
                        }
                        if (J(edge) == 1)
                        {
                            if (lastEdge == null && node == edge.d)
                                lastEdge = edge;
                            // firstFound lets the first qualifying edge of the second list replace
                            // a firstEdge found earlier, but only once.
                            if (node == edge.A && !firstFound)
                            {
                                firstEdge = edge;
                                firstFound = true;
                            }
                        }
                        else if (J(edge) == 2)
                        {
                            if (lastEdge == null && node == edge.A)
                                lastEdge = S.G(edge);
                            if (node == edge.d && !firstFound)
                            {
                                firstEdge = S.G(edge);
                                firstFound = true;
                            }
                        }
                        secondCursor.e();
                    }
                }

                // info stores the S.G counterpart of firstEdge as the node's start edge, while
                // lastEdge is stored as found.
                Dp startEdge = null;
                if (firstEdge != null)
                    startEdge = S.G(firstEdge);
                info.Ow(node, startEdge);
                info.P(node, lastEdge);
                U.a(sorted);
                node.G(U);
                nodes.e();
            }
            // The temporary maps are handed back to the graph through nk.
            V.nk(firstLists);
            V.nk(secondLists);
        }

        private int J(Dp edge)
        {
            return directionProvider.R(edge);
        }

        /// <summary>
        /// Links consecutive nodes of the given order with new edges where the
        /// existing edges leave them without a predecessor or successor.
        /// </summary>
        private void InsertChainEdges(DC incomingMap, DC outgoingMap, DO order, int[] positions)
        {
            // Both flags start true for every node. Without respectEdgeOrder, no edge clears them,
            // so every consecutive pair whose second node lacks an incoming chain edge gets
            // linked.
            bool[] noPredecessor = new bool[V.R];
            bool[] noSuccessor = new bool[V.R];

            for (int index = 0; index < V.R; index++)
            {
                noPredecessor[index] = true;
                noSuccessor[index] = true;
            }
            if (respectEdgeOrder)
            {
                Di edges = V.EC();
                while (edges.r)
                {
                    Dp edge = (Dp) edges.T;
                    // The end with the smaller position counts as having a successor, and the
                    // other end as having a predecessor. Equal positions take the else branch.
                    if (positions[edge.d.k] < positions[edge.A.k])
                    {
                        noPredecessor[edge.A.k] = false;
                        noSuccessor[edge.d.k] = false;
                    }
                    else
                    {
                        noPredecessor[edge.d.k] = false;
                        noSuccessor[edge.A.k] = false;
                    }
                    edges.e();
                }
            }
            DM nodes = order.P();
            DH current = nodes.c;
            nodes.e();
            while (nodes.r)
            {
                DH previous = current;
                current = nodes.c;
                // Example: order a, b, c with a single edge from a to c. b has no predecessor, so
                // an edge a to b is added. b also has no successor, so b to c is added. Both
                // additions require that b and c have no chain edge yet.
                if (incomingMap.l(current) == null && (noSuccessor[previous.k] || noPredecessor[current.k]))
                {
                    // The new edge runs from the earlier node to the later one, is registered with
                    // S and gets direction 1.
                    Dp newEdge = V.U(previous, current);
                    S.Tg(newEdge);
                    incomingMap.U(current, newEdge);
                    outgoingMap.U(previous, newEdge);
                    info.Ow(newEdge, 1);
                    t.Add(newEdge);
                }
                nodes.e();
            }
        }

        /// <summary>
        /// Checks that only nodes at the first position lack incoming edges and
        /// only nodes at the last position lack outgoing edges.
        /// </summary>
        public void b(int[] positions)
        {
            // Positions are 1-based here: only position 1 may lack incoming edges, and only
            // position nodeCount may lack outgoing edges. When nodes.V is 1 the check is skipped.
            int nodeCount = this.V.R;
            DM nodes = this.V.Eu();
            if (nodes.V == 1)
                return;
            while (nodes.r)
            {
                DH node = nodes.c;
                if (positions[node.k] != 1 && node.w == 0)
                    throw new System.Exception("Node " + node + " is an invalid source!");
                if (positions[node.k] != nodeCount && node.H == 0)
                    throw new System.Exception("Node " + node + " is an invalid sink!");
                nodes.e();
            }
        }

        /// <summary>
        /// Only edges with value 0 are changed, and they are recorded in O for d5. Example: a
        /// source at position 3 and a target at position 5 give 1, and equal positions give 2.
        /// </summary>
        private void AssignEdgeDirections(int[] positions)
        {
            O = new De();
            Di edges = V.EC();
            while (edges.r)
            {
                Dp edge = (Dp) edges.T;
                if (info.a(edge) == 0)
                {
                    O.Add(edge);
                    if (positions[edge.d.k] < positions[edge.A.k])
                    {
                        info.Ow(edge, 1);
                    }
                    else
                    {
                        info.Ow(edge, 2);
                    }
                }
                edges.e();
            }
        }

        public override void Op()
        {
        }

        /// <summary>
        /// Marker that accepts nothing, so every node weighs 1 by default.
        /// </summary>
        private sealed class NoDummyMarker:pO
        {
            public NoDummyMarker()
            {
            }

            public override bool K(object e)
            {
                return (false);
            }
        }

        /// <summary>
        /// Weighs marked nodes with 1000 and all other nodes with 1.
        /// </summary>
        private sealed class NodeWeights:Te
        {
            private readonly nCU owner;

            public NodeWeights(nCU e)
            {
                this.owner = e;
            }

            public override int R(object e)
            {
                if (!owner.H.K(e))
                {
                    return 1;
                }
                return 1000;
            }
        }

        /// <summary>
        /// Provides the stored direction value of each edge.
        /// </summary>
        private sealed class EdgeDirections:pO
        {
            private readonly nCU owner;

            public EdgeDirections(nCU e)
            {
                this.owner = e;
            }

            public override int R(object e)
            {
                return owner.info.a((Dp) e);
            }
        }
    }
}
