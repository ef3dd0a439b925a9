/*
 * Builds and solves a network over the graph's nodes, segments, layers and edge ends, extending
 * PHS. NE either applies the caller's layer constraint or computes a fresh map through L and
 * writes it back into awg, and it keeps the nodeEdges map alive for the whole run. LE creates a
 * source and a sink and joins network nodes with arcs whose costs go into P and whose amounts go
 * into L. It returns the total amount sent out of the source. TE solves that network with awq.CE,
 * turns the per-arc values into per-edge strings in F and values set through awg.P, and releases
 * the maps LE left open, so each TE must follow an LE.
 */
using System;
using System.Text;
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

namespace A
{
    internal class THS : PHS
    {
        protected const int awr = - 1;
        protected const int aws = 0;
        protected const int L = 1;
        protected const int T = 2;
        protected const int R = 3;
        protected const int K = 0;
        protected const int F = 1;
        protected const int V = 2;

        /// <summary>
        /// Segment lists per node or edge owner, read with Q and cast to MBE; LE dereferences it
        /// unchecked for awg.F nodes and firm-constrained edges, so it must be set whenever either
        /// occurs.
        /// </summary>
        protected IEE Z;
        /// <summary>
        /// Cost provider queried through J for layer arcs, left and right arcs and bend arcs; it
        /// defaults to UnitCost.
        /// </summary>
        protected OBE Q;
        protected bool M;
        /// <summary>
        /// Maps a firm-constrained edge to the bend arc LE adds toward its left or right constraint
        /// node; it is filled and re-costed in LE, then read and released in TE.
        /// </summary>
        private XBE constraintEdges;
        /// <summary>
        /// Maps each awg.F node that has an S()==0 segment to that segment's first edge; it is
        /// allocated in NE, filled in LE and read in LE and TE.
        /// </summary>
        private IEE nodeEdges;
        private XBE layerConstraint;
        /// <summary>
        /// LE consults it only when non-null, but TE calls M on it for incident edges of every
        /// awg.F node, so it must be set whenever such nodes exist.
        /// </summary>
        private XBE firmLayerConstraint;
        protected static readonly int? I = 2; 

        public THS()
        {
            this.Q = new UnitCost();
        }

        ///<summary>
        /// Sets the layer constraint. Use <code>null</code> for removing any constraint.
        ///</summary>
        public virtual void S(XBE S)
        {
            this.layerConstraint = S;
        }

        public virtual void P(XBE S)
        {
            this.firmLayerConstraint = S;
        }

        ///<summary>
        /// Sets an additional edge costs provider. 
        ///</summary>
        public virtual void S(OBE S)
        {
            this.Q = S;
        }

        public virtual void S(IEE S)
        {
            this.Z = S;
        }

        public virtual void S(bool S)
        {
            this.M = S;
        }

        /// <summary>
        /// nodeEdges is allocated before any layering work and handed to EC only at the end, so it
        /// stays available throughout.
        /// </summary>
        public override void NE()
        {
            nodeEdges = this.awf.XS();
            if (this.layerConstraint != null)
                L(this.layerConstraint);
            else
            {
                // Without a constraint, a fresh map receives the result of L, is written into awg
                // together with the first edge of awf.ZS(), and is handed to SC only after awg.S
                // has used it.
                XBE layers = this.awf.BC();
                L(layers);
                this.awg.S(layers, this.awf.ZS().PE, SGS.bda);
                this.awf.SC(layers);
            }
            this.awf.EC(nodeEdges);
        }

        /// <summary>
        /// The base version runs unless some node has a segment list that is not G, or S.F holds
        /// for some node; the scan stops at the first such node. Z may be null here, and then only
        /// S.F decides.
        /// </summary>
        protected override void RE(KGS S, XBE P)
        {
            bool constrained = false;
            REE nodes = this.awf.IS();
            while (nodes.O)
            {
                KSE node = nodes.RE;
                MBE segments = this.Z == null ? null : (MBE)this.Z.Q(node);
                if (segments != null && !segments.G)
                {
                    constrained = true;
                    break;
                }
                if (S.F(node))
                {
                    constrained = true;
                    break;
                }
                nodes.G();
            }
            if (!constrained)
            {
                base.RE(S, P);
                return;
            }
            // In the constrained case base.RE is not called. Every node with KE == 4 that is
            // neither S.F nor IsFixedByBends gets both its AE and ZE edges set to 2, but only when
            // S.U already gives them the same value.
            REE candidates = this.awf.IS();
            while (candidates.O)
            {
                KSE node = candidates.RE;
                if (node.KE == 4 && !S.F(node) && !IsFixedByBends(node, (OBE)this.Z))
                {
                    ABE first = node.AE;
                    ABE second = node.ZE;
                    if (S.U(first) == S.U(second))
                    {
                        S.P(first, 2);
                        S.P(second, 2);
                    }
                }
                candidates.G();
            }
        }

        /// <summary>
        /// Returns false when there is no provider, no segments or G holds. It returns true for
        /// more than one segment, or for a single segment whose S() is not 3. Otherwise it walks
        /// the segment's cursor to its last edge and returns true only if that edge differs from
        /// the first.
        /// </summary>
        private static bool IsFixedByBends(KSE node, OBE segmentProvider)
        {
            MBE segments = segmentProvider == null ? null : (MBE)segmentProvider.Q(node);
            if (segments == null || segments.G)
                return false;
            if (segments.Count != 1)
                return true;
            XGS segment = (XGS)segments.NS(0);
            if (segment.S() != 3)
                return true;
            YBE cursor = segment.L();
            ABE first = cursor.PE;
            ABE last = cursor.PE;
            cursor.G();
            while (cursor.O)
            {
                last = cursor.PE;
                cursor.G();
            }
            return first != last;
        }

        /// <summary>
        /// T needs room for two entries: source goes into T[0] and sink into T[1], both named in R.
        /// Every amount placed on an arc out of source is added to cost, while amounts into sink
        /// are not, so the result is the total supply. The maps behind awh through awn and
        /// constraintEdges outlive this call and are released by TE.
        /// </summary>
        protected override int LE(Graph S, XBE P, IES L, KSE[] T, IEE R, IES K)
        {
            this.awk = this.awf.BC();
            this.awl = this.awf.BC();
            this.awh = this.awf.BC();
            this.awi = this.awf.BC();
            this.awj = this.awf.BC();
            this.constraintEdges = this.awf.BC();
            XBE edgeNodes = this.awf.BC();
            YSC layerNodes = this.awg.G();
            this.awn = S.BC();
            this.awm = S.BC();
            KSE source = S.IE();
            R.H(source, "S");
            KSE sink = S.IE();
            R.H(sink, "T");
            T[0] = source;
            T[1] = sink;
            int cost = 0;
            XBE edgeSides = this.awf.BC();
            // For each firm-constrained edge, the segment of edge.G that starts at the edge's
            // reverse decides its side: S()==0 gives 1, S()==2 gives 2 and any other value gives
            // 0. Edges without such a segment get no entry.
            if (this.firmLayerConstraint != null)
            {
                YBE edges = this.awf.ZS();
                while (edges.O)
                {
                    ABE edge = edges.PE;
                    if (this.firmLayerConstraint.M(edge))
                    {
                        MBE segments = (MBE)this.Z.Q(edge.G);
                        ABE reverse = this.awg.D(edge);
                        JU segmentCursor = segments.JE();
                        while (segmentCursor.O)
                        {
                            XGS segment = (XGS)segmentCursor.SE;
                            if (segment.L().PE == reverse)
                            {
                                switch (segment.S())
                                {
                                    case 0:
                                        edgeSides.G(edge, 1);
                                        break;
                                    case 2:
                                        edgeSides.G(edge, 2);
                                        break;
                                    default:
                                        edgeSides.G(edge, 0);
                                        break;
                                }
                            }
                            segmentCursor.G();
                        }
                    }
                    edges.G();
                }
            }

            REE nodes = this.awf.IS();
            while (nodes.O)
            {
                KSE node = nodes.RE;
                // For an awg.F node, the last segment with S()==0 wins: its first edge becomes
                // markedEdge, and the edge at the cursor after EE becomes startEdge.
                if (this.awg.F(node))
                {
                    ABE startEdge = null;
                    ABE markedEdge = null;
                    JU segmentCursor = ((MBE)this.Z.Q(node)).JE();
                    while (segmentCursor.O)
                    {
                        XGS segment = (XGS)segmentCursor.SE;
                        if (segment.S() == 0)
                        {
                            YBE edgeCursor = segment.L();
                            markedEdge = edgeCursor.PE;
                            edgeCursor.EE();
                            startEdge = edgeCursor.PE;
                        }
                        segmentCursor.G();
                    }
                    // Two network nodes follow the chain from startEdge in awg.M() order. Only the
                    // one reached at markedEdge is fed 2 units from source (cost += 2), and an arc
                    // of amount 1 runs from pair[1] to pair[0].
                    if (startEdge != null)
                    {
                        KSE[] pair = new KSE[2];
                        ABE current = startEdge;
                        for (int i = 0; i < 2; i++)
                        {
                            pair[i] = S.IE();
                            edgeNodes.H(current, pair[i]);
                            if (current == markedEdge)
                            {
                                ABE arc = S.ZE(source, pair[i]);
                                P.H(arc, PHS.Q);
                                L.M(new LWS(arc, 2));
                                cost += 2;
                            }
                            current = (ABE)this.awg.M().Q(current);
                        }
                        ABE link = S.ZE(pair[1], pair[0]);
                        L.M(new LWS(link, 1));
                        this.nodeEdges.H(node, markedEdge);
                    }
                    else
                    {
                        // Without such a segment, each incident edge gets its own node fed 1 unit
                        // from source. ends holds two entries, so this branch expects at most two
                        // incident edges.
                        KSE[] ends = new KSE[2];
                        int index = 0;
                        YBE edgeCursor = node.JE();
                        while (edgeCursor.O)
                        {
                            ABE edge = edgeCursor.PE;
                            ends[index] = S.IE();
                            ABE arc = S.ZE(source, ends[index]);
                            P.H(arc, PHS.Q);
                            L.M(new LWS(arc, 1));
                            cost++;
                            edgeNodes.H(edge, ends[index]);
                            index++;
                            edgeCursor.G();
                        }
                    }
                }
                nodes.G();
            }

            REE otherNodes = this.awf.IS();
            while (otherNodes.O)
            {
                KSE node = otherNodes.RE;
                if (!this.awg.F(node))
                {
                    KSE vertex = S.IE();
                    R.H(vertex, "V(" + node + ")");
                    int balance = 4 - node.FE;
                    // Each segment gets its own node, linked both ways with the vertex at cost
                    // segment.P(): inward with amount FE and outward with amount 3.
                    if (this.Z != null)
                    {
                        JU segmentCursor = ((MBE)this.Z.Q(node)).JE();
                        while (segmentCursor.O)
                        {
                            XGS segment = (XGS)segmentCursor.SE;
                            KSE segmentNode = S.IE();
                            ABE inArc = S.ZE(segmentNode, vertex);
                            P.H(inArc, segment.P());
                            L.M(new LWS(inArc, node.FE));
                            ABE outArc = S.ZE(vertex, segmentNode);
                            P.H(outArc, segment.P());
                            L.M(new LWS(outArc, 3));
                            // The shift S() - T() moves from the vertex balance to the segment
                            // node. For example, with S()=2 and T()=0 the segment node takes 2
                            // from source and the vertex balance drops by 2; a negative shift
                            // drains to sink instead.
                            int shift = segment.S() - segment.T();
                            balance -= shift;
                            if (shift > 0)
                            {
                                ABE arc = S.ZE(source, segmentNode);
                                P.H(arc, PHS.Q);
                                L.M(new LWS(arc, shift));
                                cost += shift;
                            }
                            else if (shift < 0)
                            {
                                ABE arc = S.ZE(segmentNode, sink);
                                P.H(arc, PHS.Q);
                                L.M(new LWS(arc, -shift));
                            }
                            // Every edge of the segment except the first is attached to the
                            // segment node; the first is left for the incident-edge pass below.
                            YBE edgeCursor = segment.L();
                            edgeCursor.G();
                            while (edgeCursor.O)
                            {
                                edgeNodes.H(edgeCursor.PE, segmentNode);
                                edgeCursor.G();
                            }
                            segmentCursor.G();
                        }
                    }
                    // Edges that no segment took attach to the vertex, so every incident edge of
                    // such a node has an entry in edgeNodes.
                    YBE incident = node.JE();
                    while (incident.O)
                    {
                        ABE edge = incident.PE;
                        if (edgeNodes.Q(edge) == null)
                        {
                            edgeNodes.H(edge, vertex);
                        }
                        incident.G();
                    }
                    // The balance left after the segments decides the vertex's arc: a positive
                    // balance comes from source and counts in cost, a negative one goes to sink,
                    // and zero adds no arc. For example, FE = 3 with no segments gives 1 from
                    // source, and FE = 6 gives an arc of 2 to sink.
                    if (balance > 0)
                    {
                        ABE arc = S.ZE(source, vertex);
                        P.H(arc, PHS.Q);
                        L.M(new LWS(arc, balance));
                        cost += balance;
                    }
                    else if (balance < 0)
                    {
                        ABE arc = S.ZE(vertex, sink);
                        P.H(arc, PHS.Q);
                        L.M(new LWS(arc, -balance));
                    }
                }
                otherNodes.G();
            }

            // One node F(i) is created per layer of awg.J(), with CE read from layer.S(). An
            // ordinary layer takes 4 - CE from source when CE < 4, sends CE - 4 to sink when CE >
            // 4, and adds nothing when CE = 4. The awg.H() layer always sends CE + 4 to sink. For
            // example, CE = 3 gives 1 from source, CE = 6 gives 2 to sink, and awg.H() with CE = 5
            // gives 9.
            int layerIndex = 0;
            QSC layers = this.awg.J();
            while (layers.O)
            {
                ZSC layer = layers.FE();
                KSE layerNode = S.IE();
                R.H(layerNode, "F(" + layerIndex++ + ")");
                if (layer.S().CE < 4 && this.awg.H() != layer)
                {
                    ABE arc = S.ZE(source, layerNode);
                    P.H(arc, PHS.Q);
                    L.M(new LWS(arc, 4 - layer.S().CE));
                    cost += 4 - layer.S().CE;
                }
                if (layer.S().CE > 4 && this.awg.H() != layer)
                {
                    ABE arc = S.ZE(layerNode, sink);
                    P.H(arc, PHS.Q);
                    L.M(new LWS(arc, layer.S().CE - 4));
                }
                if (this.awg.H() == layer)
                {
                    ABE arc = S.ZE(layerNode, sink);
                    P.H(arc, PHS.Q);
                    L.M(new LWS(arc, layer.S().CE + 4));
                }
                layerNodes.EE(layer, layerNode);
                layers.G();
            }

            // Each edge of a layer gets two arcs. The first runs to the layer of its reverse edge,
            // with amount int.MaxValue, and is kept in awh. The second runs from the edge's node
            // into the layer, with amount 3, or 0 when edge.O is awg.Z, and is kept in awk.
            QSC layerCursor = this.awg.J();
            while (layerCursor.O)
            {
                ZSC layer = layerCursor.FE();
                KSE layerNode = (KSE)layerNodes.Q(layer);
                YBE layerEdges = layer.S();
                while (layerEdges.O)
                {
                    ABE edge = layerEdges.PE;
                    ZSC targetLayer = this.awg.U(this.awg.D(edge));
                    KSE targetNode = (KSE)layerNodes.Q(targetLayer);
                    ABE layerArc = S.ZE(layerNode, targetNode);
                    // This is where a provider such as the one KHS builds, with 50000 on reversed
                    // edges, prices the crossing into the neighbouring layer.
                    P.H(layerArc, this.Q.J(edge));
                    this.awh.H(edge, layerArc);
                    L.M(new LWS(layerArc, int.MaxValue));
                    KSE edgeNode = (KSE)edgeNodes.Q(edge);
                    ABE edgeArc = S.ZE(edgeNode, layerNode);
                    P.H(edgeArc, PHS.Q);
                    if (!this.awg.Z(edge.O))
                        L.M(new LWS(edgeArc, 3));
                    else
                        L.M(new LWS(edgeArc, 0));
                    this.awk.H(edge, edgeArc);
                    layerEdges.G();
                }
                layerCursor.G();
            }

            // Each node that is not excluded, and when awp is set only one with FE > 4, gets one
            // head node per incident edge. The head node is linked to the edge's node with amount
            // 1, and that arc is kept in awl.
            XBE edgeHeads = this.awf.BC();
            IES constraintNodes = new IES();
            REE nodeCursor = this.awf.IS();
            while (nodeCursor.O)
            {
                KSE node = nodeCursor.RE;
                if (!IsExcluded(node) && (!this.awp || node.FE > 4))
                {
                    YBE edgeCursor = node.JE();
                    while (edgeCursor.O)
                    {
                        ABE edge = edgeCursor.PE;
                        KSE headNode = S.IE();
                        KSE edgeNode = (KSE)edgeNodes.Q(edge);
                        R.H(headNode, "H(" + node.U + "," + R.Q(layerNodes.Q(this.awg.U(edge))) + ")");
                        edgeHeads.H(edge, headNode);
                        ABE headArc = S.ZE(headNode, edgeNode);
                        P.H(headArc, PHS.Q);
                        L.M(new LWS(headArc, 1));
                        this.awl.H(edge, headArc);
                        edgeCursor.G();
                    }
                    // Starting from the edge BE reaches, VE steps with LE pair each edge with the
                    // next one. The pair gets a left node fed from the neighbour's layer and a
                    // right node fed from the edge's layer, both at cost Q.J(edge) and amount 1,
                    // tracked in awj and awi.
                    edgeCursor.BE();
                    ABE neighbor = edgeCursor.PE;
                    ABE previousLeftArc = null;
                    ABE previousRightArc = null;
                    ABE firstLeftArc = null;
                    ABE firstRightArc = null;
                    IES cycle = new IES();
                    for (int i = 0; i < node.VE; i++)
                    {
                        edgeCursor.LE();
                        ABE edge = neighbor;
                        neighbor = edgeCursor.PE;
                        ZSC neighborLayer = this.awg.U(neighbor);
                        ZSC edgeLayer = this.awg.U(edge);
                        KSE leftNode = S.IE();
                        KSE rightNode = S.IE();
                        constraintNodes.M(leftNode);
                        constraintNodes.M(rightNode);
                        R.H(leftNode, "NC-L (" + edge.G + "," + node + ")");
                        R.H(rightNode, "NC-R (" + edge.G + "," + node + ")");
                        int edgeCost = this.Q.J(edge);
                        ABE leftArc = S.ZE((KSE)layerNodes.Q(neighborLayer), leftNode);
                        P.G(leftArc, edgeCost);
                        L.M(new LWS(leftArc, 1));
                        this.awj.H(edge, leftArc);
                        ABE rightArc = S.ZE((KSE)layerNodes.Q(edgeLayer), rightNode);
                        P.G(rightArc, edgeCost);
                        L.M(new LWS(rightArc, 1));
                        this.awi.H(edge, rightArc);
                        ABE leftHeadArc = S.ZE(leftNode, (KSE)edgeHeads.Q(edge));
                        P.H(leftHeadArc, PHS.Q);
                        ABE rightHeadArc = S.ZE(rightNode, (KSE)edgeHeads.Q(neighbor));
                        P.H(leftHeadArc, PHS.Q);
                        // awm and awn link consecutive left head arcs in one direction and right
                        // head arcs in the other, which lets awq.CE walk the arcs around a node.
                        if (previousLeftArc != null)
                        {
                            this.awm.H(leftHeadArc, previousLeftArc);
                            this.awn.H(previousLeftArc, leftHeadArc);
                        }
                        if (previousRightArc != null)
                        {
                            this.awn.H(rightHeadArc, previousRightArc);
                            this.awm.H(previousRightArc, rightHeadArc);
                        }
                        previousRightArc = rightHeadArc;
                        previousLeftArc = leftHeadArc;
                        if (firstRightArc == null)
                            firstRightArc = previousRightArc;
                        if (firstLeftArc == null)
                            firstLeftArc = previousLeftArc;
                        // Each left/right head arc pair forms one LWS with amount 1. It is added
                        // to L and to this node's group, and the group goes into K.
                        LWS arcPair = new LWS(1);
                        arcPair.P(rightHeadArc);
                        arcPair.P(leftHeadArc);
                        L.M(arcPair);
                        cycle.M(arcPair);
                        // For a firm-constrained edge at an awg.F node, edgeSides picks the left
                        // node (2), the right node (1) or none (0); any other value throws. The
                        // bend arc starts at the node of the edge after the marked edge in awg.M()
                        // order, costs Q.J(edge) and is kept in constraintEdges.
                        if (this.firmLayerConstraint != null && this.firmLayerConstraint.M(edge) && this.awg.F(edge.G))
                        {
                            KSE sideNode = null;
                            if (edgeSides.J(edge) == 2)
                                sideNode = leftNode;
                            else if (edgeSides.J(edge) == 1)
                                sideNode = rightNode;
                            else if (edgeSides.J(edge) != 0)
                                throw new Exception("Cannot assign kandinsky bend !!!!! " + edge);
                            if (sideNode != null && edge != null && this.nodeEdges.Q(edge.G) != null)
                            {
                                KSE bendNode = (KSE)edgeNodes.Q(this.awg.M().Q((ABE)this.nodeEdges.Q(edge.G)));
                                ABE bendArc = S.ZE(bendNode, sideNode);
                                P.G(bendArc, edgeCost);
                                L.M(new LWS(bendArc, 1));
                                this.constraintEdges.H(edge, bendArc);
                            }
                        }
                    }
                    K.M(cycle);
                    // Closes both chains by linking the first and last head arcs the same way as
                    // consecutive ones.
                    this.awm.H(firstLeftArc, previousLeftArc);
                    this.awn.H(previousLeftArc, firstLeftArc);
                    this.awn.H(firstRightArc, previousRightArc);
                    this.awm.H(previousRightArc, firstRightArc);
                }
                nodeCursor.G();
            }

            // For each awg.F node, every segment's cost, converted by MAC.P, replaces the cost on
            // the awk arc of the segment's second edge. The cost of the S()==2 segment also goes
            // onto the bend arcs of reversed incident edges; without such a segment they get
            // 1073741823.
            REE fixedNodes = this.awf.IS();
            while (fixedNodes.O)
            {
                KSE node = fixedNodes.RE;
                if (this.awg.F(node))
                {
                    int bendCost = 1073741823;
                    JU segmentCursor = ((MBE)this.Z.Q(node)).JE();
                    while (segmentCursor.O)
                    {
                        XGS segment = (XGS)segmentCursor.SE;
                        int segmentCost = MAC.P((IConvertible)(object)segment.P());
                        YBE edgeCursor = segment.L();
                        edgeCursor.G();
                        ABE arc = (ABE)this.awk.Q(edgeCursor.PE);
                        P.G(arc, segmentCost);
                        if (segment.S() == 2)
                        {
                            bendCost = segmentCost;
                        }
                        segmentCursor.G();
                    }
                    YBE incident = node.JE();
                    while (incident.O)
                    {
                        ABE arc = (ABE)this.constraintEdges.Q(this.awg.D(incident.PE));
                        if (arc != null)
                        {
                            P.G(arc, bendCost);
                        }
                        incident.G();
                    }
                }
                fixedNodes.G();
            }

            // A constraint node with FE and VE at most 1, whose IE arc has a positive cost while
            // its AE arc has none, has that cost moved onto AE and IE set to 0. For example, IE 1
            // and AE 0 become IE 0 and AE 1.
            for (int i = 0; i < constraintNodes.Count; i++)
            {
                KSE constraintNode = (KSE)constraintNodes.NS(i);
                if (constraintNode.FE <= 1 && constraintNode.VE <= 1
                    && P.J(constraintNode.IE) > 0 && P.J(constraintNode.AE) == 0)
                {
                    P.G(constraintNode.AE, P.J(constraintNode.IE));
                    P.G(constraintNode.IE, 0);
                }
            }
            // These three maps serve only construction and are released here; the arc maps stay
            // for TE.
            this.awf.SC(edgeHeads);
            this.awf.SC(edgeNodes);
            this.awf.SC(edgeSides);
            return cost;
        }

        /// <summary>
        /// Solves from T[0] to T[1] with awq.CE, which returns the cost and receives the layers
        /// map. The rest of the method reads per-arc values out of that map.
        /// </summary>
        protected override double TE(Graph S, int P, XBE L, KSE[] T, IES R, IES K, XBE F, IEE V)
        {
            PNS timer = new PNS();
            XBE layers = S.BC();
            double cost = -1d;
            cost = this.awq.CE(S, T[0], T[1], L, layers, P, R, K, this.awm, this.awn); 
            timer.V();
            YBE edges = this.awf.ZS();
            while (edges.O)
            {
                ABE edge = edges.PE;
                ABE reverse = this.awg.D(edges.PE);
                // Each edge's string writes, through PHS.S with their markers, the edge's right
                // and left values, then the layer-arc values of its reverse and of itself, then
                // the reverse's left and right values. A missing left or right arc counts as 0.
                StringBuilder builder = new StringBuilder();
                object leftArc = this.awj.Q(edge);
                object rightArc = this.awi.Q(edge);
                int left = leftArc == null ? 0 : layers.J(leftArc);
                int right = rightArc == null ? 0 : layers.J(rightArc);
                PHS.S(builder, right, '<');
                PHS.S(builder, left, '>');
                int own = layers.J(this.awh.Q(edge));
                int opposite = layers.J(this.awh.Q(reverse));
                PHS.S(builder, opposite, '>');
                PHS.S(builder, own, '<');
                leftArc = this.awj.Q(reverse);
                rightArc = this.awi.Q(reverse);
                int reverseLeft = leftArc == null ? 0 : layers.J(leftArc);
                int reverseRight = rightArc == null ? 0 : layers.J(rightArc);
                PHS.S(builder, reverseLeft, '<');
                PHS.S(builder, reverseRight, '>');
                this.awo += builder.Length;
                F.H(edge, builder.ToString());
                // The value set through awg.P is head minus tail plus one, with tail 0 when edge.O
                // is excluded. For example, a head arc carrying 2 and a tail arc carrying 0 give
                // 3.
                int headLayer = layers.J(this.awk.Q(edge));
                int tailLayer = 0;
                if (!IsExcluded(edge.O))
                {
                    tailLayer = layers.J(this.awl.Q(edge));
                }
                this.awg.P(edge, headLayer - tailLayer + 1);
                edges.G();
            }
            REE nodes = this.awf.IS();
            while (nodes.O)
            {
                KSE node = nodes.RE;
                // For awg.F nodes, a positive value on a firm edge's bend arc is added to the
                // marked edge's value. The strings of the edge and its opposite then move onto the
                // edges just before the opposite in the node's order, and the originals are left
                // empty.
                if (this.awg.F(node))
                {
                    YBE edgeCursor = node.JE();
                    while (edgeCursor.O)
                    {
                        ABE edge = this.awg.D(edgeCursor.PE);
                        if (this.firmLayerConstraint.M(edge))
                        {
                            ABE markedEdge = (ABE)this.nodeEdges.Q(node);
                            ABE arc = (ABE)this.constraintEdges.Q(edge);
                            if (arc != null)
                            {
                                int shift = layers.J(arc);
                                if (shift > 0)
                                {
                                    this.awg.P(markedEdge, this.awg.V(markedEdge) + shift);
                                    ABE opposite = this.awg.D(edge);
                                    string edgeLabel = (string)F.Q(edge);
                                    string oppositeLabel = (string)F.Q(opposite);
                                    YBE cursor = node.JE(opposite);
                                    cursor.LE();
                                    ABE previous = cursor.PE;
                                    ABE previousOpposite = this.awg.D(cursor.PE);
                                    string previousLabel = (string)F.Q(previous);
                                    string previousOppositeLabel = (string)F.Q(previousOpposite);
                                    F.H(previous, edgeLabel + previousLabel);
                                    F.H(previousOpposite, previousOppositeLabel + oppositeLabel);
                                    F.H(edge, string.Empty);
                                    F.H(opposite, string.Empty);
                                }
                            }
                        }
                        edgeCursor.G();
                    }
                }
                nodes.G();
            }
            this.awo /= 2;
            // Maps taken from awf in LE go back through awf.SC and those taken from the network S
            // through S.SC, so another TE needs a fresh LE first.
            this.awf.SC(this.awk);
            this.awf.SC(this.awl);
            this.awf.SC(this.awh);
            this.awf.SC(this.awi);
            this.awf.SC(this.awj);
            this.awf.SC(this.constraintEdges);
            S.SC(layers);
            S.SC(this.awn);
            S.SC(this.awm);
            return cost;
        }

        /// <summary>
        /// A node is excluded when awg.Z or awg.F holds. Excluded nodes get no head nodes in LE,
        /// and in TE the tail value of an edge whose O is excluded counts as 0.
        /// </summary>
        private bool IsExcluded(KSE S)
        {
            return this.awg.Z(S) || this.awg.F(S);
        }

        /// <summary>
        /// The default provider: J returns 1 for any argument, so every edge is priced alike.
        /// </summary>
        private sealed class UnitCost : PO
        {
            public UnitCost()
            {
            }

            public override int J(object S)
            {
                return 1;
            }
        }
    }
}
