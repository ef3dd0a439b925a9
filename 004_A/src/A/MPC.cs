/*
 * Spreads the ends of orthogonally routed edges on each node side over free positions in the
 * routing channels. PF optionally runs the core layouter AV and records an NPC per edge. It splits
 * long flagged edges at a 1×1 dummy node (S), builds vertical and horizontal channels with WPC,
 * links crossing channels in a second graph and maps every segment to a channel. It then visits
 * node sides in order of edge count, turns each side into an assignment graph of candidate
 * positions ("crossings") and edge ends, matches them under a Hall-style capacity check, and moves
 * the matched ends. F then merges the split edges back; all steps share fields, so they only hold
 * together inside one PF call, in this order.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Text;

namespace A
{
    /// <summary>
    /// Extends JG; PF runs the pass and RF reports whether the optional core layouter accepts the
    /// graph.
    /// </summary>
    internal class MPC : JG
    {
        /// <summary>
        /// Mode value for ZS, the default: K processes the sides of every node.
        /// </summary>
        public const sbyte bsv = 0;
        /// <summary>
        /// Mode value for ZS: Q processes only nodes for which the provider registered under key QS
        /// returns true.
        /// </summary>
        public const sbyte bsw = 4;
        /// <summary>
        /// Mode value for ZS: Z processes only nodes with a marked, non-ignored edge in the
        /// provider under key MS, and of those only the sides holding a marked edge.
        /// </summary>
        public const sbyte bsx = 2;
        /// <summary>
        /// Tolerance for treating a segment as axis-parallel in both GetSide methods; x values
        /// 10.000 and 10.005 count as equal, 10.00 and 10.02 do not.
        /// </summary>
        private const double Epsilon = 0.01;

        /// <summary>
        /// Graph of the current PF call; every helper reads it, so it must be set before any of
        /// them runs.
        /// </summary>
        private FZE layoutGraph;
        /// <summary>
        /// Maps each edge segment (CY) to the channel it was assigned to; MoveEdgeEnd and
        /// RemapSegments move entries when segment objects are replaced.
        /// </summary>
        private GKC segmentChannels;
        /// <summary>
        /// Assignment-graph slots already matched during AssignEdgeEnds; matched slots are left out
        /// of later demand counts.
        /// </summary>
        private IEE doneNodes;
        /// <summary>
        /// Assignment-graph links chosen as matches; the last loop of AssignEdgeEnds reads them to
        /// decide which ends move.
        /// </summary>
        private XBE keptEdges;
        /// <summary>
        /// Per-slot APC data: a crossing position (btm true) or an edge end (btm false).
        /// </summary>
        private IEE nodeData;
        /// <summary>
        /// One graph reused for every node side: each RouteNodeSide call adds the slots of that
        /// side, and NS() is called on it after every side.
        /// </summary>
        private zaldaNia.jalsaTro.Algorithms.Graph assignmentGraph;
        /// <summary>
        /// Edges left out of routing: those whose first segment lies inside the source box, or
        /// whose segments could not all be placed in a channel.
        /// </summary>
        private XBE ignoredEdges;
        /// <summary>
        /// Per-edge NPC record: end flags, the edge's segment list and its slot.
        /// </summary>
        private XBE edgeInfos;
        /// <summary>
        /// Channels built by WPC in ComputeChannels; both lists are cleared again at the end of PF.
        /// </summary>
        private MBE verticalChannels;
        private MBE horizontalChannels;
        /// <summary>
        /// Per channel, a TPC whose lists hold neighbouring nodes; FindParallelChannels and
        /// AddCrossingPoints read the first entry of a list.
        /// </summary>
        private OBE channelSides;
        /// <summary>
        /// Per node, a TPC whose four lists bsk, bsm, bso and bsq hold the channels along each
        /// side.
        /// </summary>
        private OBE nodeSides;
        /// <summary>
        /// Per vertical channel, the channels it crosses; BuildCrossingGraph turns these into
        /// links.
        /// </summary>
        private OBE channelCrossings;
        /// <summary>
        /// Channel to crossing-graph node; zero-width channels have no entry.
        /// </summary>
        private WKC channelNodes;
        /// <summary>
        /// Crossing-graph node to channel, the inverse of channelNodes.
        /// </summary>
        private IEE nodeChannels;
        /// <summary>
        /// Per node, the VPC that tracks which side is processed next; created and disposed inside
        /// K, Q or Z.
        /// </summary>
        private IEE nodeSequences;
        /// <summary>
        /// Sorted QPC list for the capacity test of AssignEdgeEnds; replaced at the start of every
        /// call.
        /// </summary>
        private MBE demands;
        /// <summary>
        /// When set, AddCrossingPoints adds spaced extra positions before, after or along each
        /// channel; set through option key "addS".
        /// </summary>
        internal bool IE;
        /// <summary>
        /// When set, K, Q and Z run a second pass over all sides after flipping a flag on every
        /// side channel; set through option key "TT".
        /// </summary>
        internal bool ZE;
        /// <summary>
        /// Grid switch: positions come from GridPositions (origin ME, step AS) and the gap next to
        /// a blocking entry is FS instead of 2 * IS.
        /// </summary>
        internal bool QE;
        /// <summary>
        /// Grid origin; its S is used for CE channels and its P for the others.
        /// </summary>
        internal RY ME;
        internal int FS;
        /// <summary>
        /// Grid step; GridPositions divides by it.
        /// </summary>
        internal int AS;
        /// <summary>
        /// Spacing: passed to WPC when QE is off, and extra positions are placed 2 * IS apart.
        /// </summary>
        internal double IS;
        /// <summary>
        /// Selects which nodes are processed; see bsv, bsw and bsx.
        /// </summary>
        internal sbyte ZS;
        /// <summary>
        /// Provider keys for node marks (QS, mode 4) and edge marks (MS, mode 2).
        /// </summary>
        internal object QS;
        internal object MS;
        /// <summary>
        /// Set of dummy nodes made by S(FZE); JS lists the same nodes for F.
        /// </summary>
        internal QVC DS;
        internal DBE JS;

        /// <summary>
        /// Sets the default provider keys; ZS stays 0, so K runs unless P(sbyte) picks another
        /// mode.
        /// </summary>
        public MPC()
        {
            QS = ADE.L;
            MS = ADE.T;
        }

        public override void PF(FZE graph)
        {
            // Modes 2 and 4 fail here with InvalidOperationException when their provider is
            // missing, before the graph is changed.
            if (ZS == 2)
            {
                object key = MS;
                if (graph.RE(key) == null)
                {
                    throw new InvalidOperationException("No DataProvider " + key + " registered with graph!");
                }
            }
            else if (ZS == 4)
            {
                object key = QS;
                if (graph.RE(key) == null)
                {
                    throw new InvalidOperationException("No DataProvider " + key + " registered with graph!");
                }
            }
            // The core layouter runs first, so the pass works on the routes it leaves.
            YCE core = AV;
            if (core != null)
            {
                core.PF(graph);
            }
            // Returns before any map is created when SS is zero, so there is nothing to release.
            if (graph.SS == 0)
            {
                return;
            }
            // Every edge gets an NPC before ApplyPortConstraints reads it and before S copies
            // flags from an original edge to its dummy part.
            layoutGraph = graph;
            edgeInfos = graph.BC();
            for (YBE edges = graph.ZS(); edges.O; edges.G())
            {
                edgeInfos.H(edges.PE, new NPC(edges.PE));
            }
            ApplyPortConstraints();
            // The slot maps belong to the assignment graph, so they cover the slots of every side
            // processed in this call.
            assignmentGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
            nodeData = assignmentGraph.XS();
            doneNodes = assignmentGraph.XS();
            keptEdges = assignmentGraph.BC();
            segmentChannels = new GKC();
            ignoredEdges = graph.BC();
            // Splitting comes before ComputeChannels, so channels and sides are built from the
            // split geometry.
            S(graph);
            ComputeChannels();
            BuildCrossingGraph();
            I();
            // 4 runs Q, 2 runs Z, any other value, including the default 0, runs K.
            switch (ZS)
            {
                case 4:
                    Q();
                    break;
                case 2:
                    Z();
                    break;
                default:
                    K();
                    break;
            }
            // F runs after every end move, so the merged point lists contain the moved points.
            F();
            // Releases the two edge maps registered on the graph; the side and channel fields are
            // dropped, while layoutGraph, segmentChannels and the slot maps stay set.
            graph.SC(ignoredEdges);
            graph.SC(edgeInfos);
            channelNodes = null;
            nodeSides = null;
            channelSides = null;
            channelCrossings = null;
            horizontalChannels = null;
            verticalChannels = null;
            nodeChannels = null;
        }

        /// <summary>
        /// With no core layouter any graph is accepted; otherwise the core decides.
        /// </summary>
        public override bool RF(FZE graph)
        {
            YCE core = AV;
            return core == null || core.RF(graph);
        }

        /// <summary>
        /// Stores the mode read by PF; values other than 2 and 4 select K.
        /// </summary>
        [SpecialName]
        public virtual void P(sbyte mode)
        {
            ZS = mode;
        }

        /// <summary>
        /// Copies strong port constraints (an RHE with D set) into the NPC of each edge. For an
        /// edge without bends, a constraint at only one end also calls P with true for the other
        /// end; MoveEdgeEnd shifts both ports of such an edge together.
        /// </summary>
        private void ApplyPortConstraints()
        {
            for (YBE edges = layoutGraph.ZS(); edges.O; edges.G())
            {
                ABE edge = edges.PE;
                NPC info = (NPC)edgeInfos.Q(edge);
                RHE sourceConstraint = RHE.CE(layoutGraph, edge);
                RHE targetConstraint = RHE.NE(layoutGraph, edge);
                if (sourceConstraint != null && sourceConstraint.D)
                {
                    info.L(true, true);
                }
                if (targetConstraint != null && targetConstraint.D)
                {
                    info.L(false, true);
                }
                // VN lists the bends; an empty list means a single straight segment.
                bool straight = layoutGraph.VN(edge).Count == 0;
                if (straight)
                {
                    if (info.T(true))
                    {
                        if (!info.T(false))
                        {
                            info.P(false, true);
                        }
                    }
                    else if (info.T(false))
                    {
                        info.P(true, true);
                    }
                }
            }
        }

        /// <summary>
        /// Permutes the four side codes in the cycle 1 → 4 → 2 → 8 → 1; any other value throws
        /// ArgumentException with the value as its message.
        /// </summary>
        internal virtual sbyte S(sbyte direction)
        {
            switch (direction)
            {
                case 2:
                    return 8;
                case 1:
                    return 4;
                case 8:
                    return 1;
                case 4:
                    return 2;
                default:
                    throw new ArgumentException(string.Empty + direction);
            }
        }

        /// <summary>
        /// Builds a graph with one node per channel of non-zero extent and a link from each
        /// vertical channel to each crossing channel whose rectangle intersects its own.
        /// FindNextChannel, FindAdjacentChannels and ClipCrossings walk these links.
        /// </summary>
        private void BuildCrossingGraph()
        {
            zaldaNia.jalsaTro.Algorithms.Graph crossingGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
            // Disposes the map of an earlier build before the new one replaces it.
            if (nodeChannels != null)
            {
                crossingGraph.EC(nodeChannels);
            }
            nodeChannels = crossingGraph.XS();
            channelNodes = new WKC();
            for (JU cursor = horizontalChannels.JE(); cursor.O; cursor.G())
            {
                JKC channel = (JKC)cursor.SE;
                // A channel whose W() equals BE() has no width, gets no node and can never be
                // found by FindNextChannel.
                if (channel.W() == channel.BE())
                {
                    continue;
                }
                KSE node = crossingGraph.IE();
                channelNodes.R(channel, node);
                nodeChannels.H(node, channel);
            }
            for (JU cursor = verticalChannels.JE(); cursor.O; cursor.G())
            {
                JKC channel = (JKC)cursor.SE;
                if (channel.W() == channel.BE())
                {
                    continue;
                }
                KSE node = crossingGraph.IE();
                channelNodes.R(channel, node);
                nodeChannels.H(node, channel);
                // Rectangle from corner car to corner P: width P.S − car.S, height P.P − car.P.
                JY.DY bounds = new JY.DY(channel.car.S, channel.car.P, channel.P.S - channel.car.S, channel.P.P - channel.car.P);
                for (JU crossings = ((MBE)channelCrossings.Q(channel)).JE(); crossings.O; crossings.G())
                {
                    JKC other = (JKC)crossings.SE;
                    if (other.W() == other.BE())
                    {
                        continue;
                    }
                    JY.DY otherBounds = new JY.DY(other.car.S, other.car.P, other.P.S - other.car.S, other.P.P - other.car.P);
                    KSE otherNode = (KSE)channelNodes.Q(other);
                    // Crossing channels without a node yet are skipped, so links only go to
                    // channels that already have one.
                    if (otherNode == null)
                    {
                        continue;
                    }
                    if (bounds.H((JY)otherBounds))
                    {
                        crossingGraph.ZE(node, otherNode);
                    }
                }
            }
        }

        /// <summary>
        /// Configures WPC and reads back the channel lists and the side and crossing maps; the five
        /// results are read only after KE() has built them.
        /// </summary>
        private void ComputeChannels()
        {
            WPC builder = new WPC(layoutGraph, new UBE());
            // Grid mode hands WPC 5 * FS and 0.5; otherwise it gets the spacing IS.
            if (QE)
            {
                builder.P((double)(5 * FS));
                builder.S(0.5);
            }
            else
            {
                builder.S(IS);
            }
            builder.P(true);
            builder.S((sbyte)8);
            builder.KE();
            verticalChannels = builder.TE();
            horizontalChannels = builder.LE();
            channelSides = builder.FE();
            nodeSides = builder.VE();
            channelCrossings = builder.RE();
        }

        /// <summary>
        /// Option setter: "TT" sets ZE and "addS" sets IE, each only for a boxed bool. Returns true
        /// only when a value was taken; other keys or values change nothing and return false.
        /// </summary>
        internal virtual bool S(string key, object value)
        {
            bool handled = false;
            if (key.Equals("TT"))
            {
                // The pattern matches any boxed bool, since a boxed Nullable<bool> is a boxed
                // bool; null does not match.
                if (value is bool?)
                {
                    ZE = MAC.R((IConvertible)value);
                    handled = true;
                }
            }
            else if (key.Equals("addS"))
            {
                if (value is bool?)
                {
                    IE = MAC.R((IConvertible)value);
                    handled = true;
                }
            }
            return handled;
        }

        /// <summary>
        /// Runs once per PF call, after the channel maps exist; edges that fail are marked in
        /// ignoredEdges and left out of every later step.
        /// </summary>
        internal virtual void I()
        {
            for (YBE edges = layoutGraph.ZS(); edges.O; edges.G())
            {
                ABE edge = edges.PE;
                if (!ignoredEdges.M(edge))
                {
                    AssignSegmentsToChannels(edge);
                }
            }
        }

        /// <summary>
        /// Walks the edge's segments from source to target. The first segment's channel comes from
        /// the source node's side lists, each later one from the crossing-graph neighbours of the
        /// previous channel. Each segment is registered in its channel, mapped in segmentChannels
        /// and added to the NPC. When a step finds no channel, the edge is marked ignored and the
        /// walk stops; segments registered before stay in their channels.
        /// </summary>
        private void AssignSegmentsToChannels(ABE edge)
        {
            KSE source = edge.O;
            NPC info = (NPC)edgeInfos.Q(edge);
            // Creates a record for an edge that has none yet.
            if (info == null)
            {
                info = new NPC(edge);
                edgeInfos.H(edge, info);
            }
            DU segments = layoutGraph.AN(edge).D();
            CY segment = segments.U;
            RY start = segment.W;
            RY end = segment.BE;
            // Both ends inside the source box means the first segment never leaves the node, so no
            // side applies.
            if (layoutGraph.PN(source).TE(start) && layoutGraph.PN(source).TE(end))
            {
                ignoredEdges.U(edge, true);
                return;
            }
            KFC channel = FindStartChannel(edge, start, end, source);
            if (channel == null)
            {
                ignoredEdges.U(edge, true);
                return;
            }
            // A CE channel stores the segment by its x (S) with its y range; others by its y with
            // its x range. A segment (40,10)-(40,90) in a CE channel is stored as position 40,
            // range 10 to 90.
            if (channel.CE())
            {
                channel.S(edge, start.S, start.P, end.P);
            }
            else
            {
                channel.S(edge, start.P, start.S, end.S);
            }
            segmentChannels.R(segment, channel);
            info.S(segment);
            segments.G();
            // Each following segment must meet a channel linked to the one just used.
            while (segments.O)
            {
                CY next = segments.U;
                start = next.W;
                end = next.BE;
                KFC nextChannel = FindNextChannel(edge, start, end, channel);
                if (nextChannel == null)
                {
                    ignoredEdges.U(edge, true);
                    return;
                }
                if (nextChannel.CE())
                {
                    nextChannel.S(edge, start.S, start.P, end.P);
                }
                else
                {
                    nextChannel.S(edge, start.P, start.S, end.S);
                }
                segmentChannels.R(next, nextChannel);
                info.S(next);
                channel = nextChannel;
                segments.G();
            }
        }

        /// <summary>
        /// Picks the channel list of the source side the first segment leaves from and returns the
        /// first channel whose W()..BE() interval holds the segment's fixed coordinate: x for sides
        /// 0 and 1, y for sides 2 and 3. The interval is half-open, so a coordinate equal to BE()
        /// goes to the next channel. Returns null for a diagonal segment or when no channel
        /// matches.
        /// </summary>
        private KFC FindStartChannel(ABE edge, RY start, RY end, KSE node)
        {
            // Side index 0..3 maps to the codes 1, 2, 8 and 4, as in RouteNodeSide and VPC.S.
            sbyte[] directions = new sbyte[] { 1, 2, 8, 4 };
            KFC result = null;
            TPC sides = (TPC)nodeSides.Q(node);
            int side = GetSide(node, start, end);
            if (side == -9)
            {
                return null;
            }
            MBE channels = null;
            double coordinate = 0d;
            switch (directions[side])
            {
                case 1:
                    channels = sides.bsk;
                    coordinate = start.S;
                    break;
                case 2:
                    channels = sides.bsm;
                    coordinate = start.S;
                    break;
                case 4:
                    channels = sides.bsq;
                    coordinate = start.P;
                    break;
                case 8:
                    channels = sides.bso;
                    coordinate = start.P;
                    break;
            }
            bool found = false;
            for (JU cursor = channels.JE(); cursor.O && !found; cursor.G())
            {
                KFC channel = (KFC)cursor.SE;
                if (coordinate >= channel.W() && coordinate < channel.BE())
                {
                    found = true;
                    result = channel;
                }
            }
            return result;
        }

        /// <summary>
        /// Searches only the crossing-graph neighbours of the previous channel. The tested
        /// coordinate switches axis with the turn: after a CE channel the segment's y, otherwise
        /// its x. The first neighbour whose half-open W()..BE() holds it wins; null when none does.
        /// </summary>
        private KFC FindNextChannel(ABE edge, RY start, RY end, KFC previous)
        {
            KFC result = null;
            KSE node = (KSE)channelNodes.Q(previous);
            double coordinate = previous.CE() ? start.P : start.S;
            bool found = false;
            for (YBE edges = node.ME(); edges.O && !found; edges.G())
            {
                KFC channel = (KFC)nodeChannels.Q(edges.PE.W(node));
                if (coordinate >= channel.W() && coordinate < channel.BE())
                {
                    found = true;
                    result = channel;
                }
            }
            return result;
        }

        /// <summary>
        /// Nearly equal x (within Epsilon) gives 0 when the segment's end is at most the node's
        /// centre y, else 1; nearly equal y gives 2 or 3 by the centre x; anything else gives −9. A
        /// node with y 100 and height 40 has centre 120, so a vertical segment ending at 90 gives 0
        /// and one ending at 130 gives 1.
        /// </summary>
        private int GetSide(KSE node, RY start, RY end)
        {
            if (Math.Abs(start.S - end.S) < Epsilon)
            {
                double centerY = layoutGraph.BN(node) + layoutGraph.CN(node) / 2d;
                return end.P <= centerY ? 0 : 1;
            }
            if (Math.Abs(start.P - end.P) < Epsilon)
            {
                double centerX = layoutGraph.XC(node) + layoutGraph.SN(node) / 2d;
                return end.S <= centerX ? 2 : 3;
            }
            return -9;
        }

        /// <summary>
        /// Processes every node. Each gets a VPC over all its edges and is queued with the negated
        /// edge count of its current side as key. The loop routes the side at the head, advances
        /// that node to its next side, and re-keys or removes it. With ZE set a second identical
        /// pass follows after flipping a flag on every side channel and rewinding each VPC.
        /// </summary>
        internal virtual void K()
        {
            ZMC queue = new ZMC(layoutGraph);
            nodeSequences = layoutGraph.XS();
            for (REE nodes = layoutGraph.IS(); nodes.O; nodes.G())
            {
                KSE node = nodes.RE;
                VPC sequence = new VPC(this, node, null);
                nodeSequences.H(node, sequence);
                int count = sequence.R().Count;
                if (count > 0)
                {
                    // A node whose first side is empty has no edges on any side, since sides are
                    // ordered by non-increasing count, and is never queued.
                    queue.Q(node, -count);
                }
            }
            while (!queue.I)
            {
                KSE node = queue.M;
                VPC sequence = (VPC)nodeSequences.Q(node);
                RouteNodeSide(node, sequence.R());
                // NS() on the assignment graph follows every side, before the next side adds its
                // slots.
                assignmentGraph.NS();
                // T() advances to the next side and returns false after the fourth, which ends the
                // node.
                if (!sequence.T())
                {
                    queue.D();
                    continue;
                }
                int count = sequence.R().Count;
                // An empty side ends the node: VPC orders sides by non-increasing count, so the
                // later sides are empty too.
                if (count > 0)
                {
                    queue.BE(node, -count);
                }
                else
                {
                    queue.D();
                }
            }
            // Second pass: channels in bsk and bso get P(false), those in bsm and bsq get P(true),
            // and every node starts again from its first side.
            if (ZE)
            {
                for (REE nodes = layoutGraph.IS(); nodes.O; nodes.G())
                {
                    KSE node = nodes.RE;
                    TPC sides = (TPC)nodeSides.Q(node);
                    for (JU cursor = sides.bsk.JE(); cursor.O; cursor.G())
                    {
                        ((KFC)cursor.SE).P(false);
                    }
                    for (JU cursor = sides.bsm.JE(); cursor.O; cursor.G())
                    {
                        ((KFC)cursor.SE).P(true);
                    }
                    for (JU cursor = sides.bso.JE(); cursor.O; cursor.G())
                    {
                        ((KFC)cursor.SE).P(false);
                    }
                    for (JU cursor = sides.bsq.JE(); cursor.O; cursor.G())
                    {
                        ((KFC)cursor.SE).P(true);
                    }
                    VPC sequence = (VPC)nodeSequences.Q(node);
                    sequence.K();
                    int count = sequence.R().Count;
                    if (count > 0)
                    {
                        queue.Q(node, -count);
                    }
                }
                while (!queue.I)
                {
                    KSE node = queue.M;
                    VPC sequence = (VPC)nodeSequences.Q(node);
                    RouteNodeSide(node, sequence.R());
                    assignmentGraph.NS();
                    if (!sequence.T())
                    {
                        queue.D();
                        continue;
                    }
                    int count = sequence.R().Count;
                    if (count > 0)
                    {
                        queue.BE(node, -count);
                    }
                    else
                    {
                        queue.D();
                    }
                }
            }
            // Disposes the per-node VPC map and the queue.
            layoutGraph.EC(nodeSequences);
            queue.O();
        }

        /// <summary>
        /// Splits each edge whose BE flag is set and whose point list has at least five entries. A
        /// new three-point edge runs from the original source to a 1×1 dummy node, which is placed
        /// at the list's W after two BE() calls; the original edge is reconnected to start at the
        /// dummy. The dummy part inherits the original's end flags, and the dummy is recorded so F
        /// can merge the parts again.
        /// </summary>
        internal virtual void S(FZE graph)
        {
            DS = new IAC();
            JS = new IES();
            for (YBE edges = graph.ZS(); edges.O; edges.G())
            {
                ABE edge = edges.PE;
                if (!edge.BE)
                {
                    continue;
                }
                MBE points = graph.IN(edge);
                // Edges with fewer than five points stay whole.
                if (points.Count < 5)
                {
                    continue;
                }
                MBE loopPoints = new MBE();
                loopPoints.M(points.BE());
                loopPoints.M(points.BE());
                loopPoints.M(points.W);
                KSE dummy = graph.IE();
                graph.TN(dummy, 1d, 1d);
                graph.LN(dummy, (RY)points.W);
                ABE dummyEdge = graph.ZE(edge.O, dummy);
                NPC dummyInfo = new NPC(dummyEdge);
                // T flags of the original ends become L flags on the dummy part's NPC.
                if (((NPC)edgeInfos.Q(edge)).T(true))
                {
                    dummyInfo.L(true, true);
                }
                if (((NPC)edgeInfos.Q(edge)).T(false))
                {
                    dummyInfo.L(false, true);
                }
                edgeInfos.H(dummyEdge, dummyInfo);
                graph.ZN(dummyEdge, loopPoints);
                // HE reconnects the original edge to the dummy while keeping its target G; ZN then
                // stores the remaining points.
                graph.HE(edge, dummy, edge.G);
                graph.ZN(edge, points);
                if (DS.M(dummy))
                {
                    JS.M((object)dummy);
                }
            }
        }

        /// <summary>
        /// Undoes S(FZE) for every recorded dummy. The second edge's point list gets NE() and then
        /// BS with the first edge's points and becomes the merged list; the second edge and the
        /// dummy are removed, and the first edge is reconnected from the second's source to its own
        /// target. DS and JS are cleared afterwards, so a second call does nothing.
        /// </summary>
        internal virtual void F()
        {
            HG cursor = JS.HE();
            while (cursor.I)
            {
                KSE dummy = (KSE)cursor.Z();
                ABE first = dummy.AE;
                ABE second = dummy.IE;
                MBE firstPoints = layoutGraph.IN(first);
                MBE secondPoints = layoutGraph.IN(second);
                secondPoints.NE();
                secondPoints.BS(firstPoints);
                layoutGraph.ME(second);
                layoutGraph.HE(first, second.O, first.G);
                layoutGraph.QE(dummy);
                layoutGraph.ZN(first, secondPoints);
            }
            DS = null;
            JS = null;
        }

        /// <summary>
        /// Same scheme as K, but only nodes for which the provider under key QS returns true get a
        /// VPC and are queued, in both passes.
        /// </summary>
        internal virtual void Q()
        {
            ZMC queue = new ZMC(layoutGraph);
            nodeSequences = layoutGraph.XS();
            // PF has checked that this provider exists when ZS is 4.
            OBE marks = layoutGraph.RE(QS);
            for (REE nodes = layoutGraph.IS(); nodes.O; nodes.G())
            {
                KSE node = nodes.RE;
                if (!marks.M(node))
                {
                    continue;
                }
                VPC sequence = new VPC(this, node, null);
                nodeSequences.H(node, sequence);
                int count = sequence.R().Count;
                if (count > 0)
                {
                    queue.Q(node, -count);
                }
            }
            while (!queue.I)
            {
                KSE node = queue.M;
                VPC sequence = (VPC)nodeSequences.Q(node);
                RouteNodeSide(node, sequence.R());
                assignmentGraph.NS();
                if (!sequence.T())
                {
                    queue.D();
                    continue;
                }
                int count = sequence.R().Count;
                if (count > 0)
                {
                    queue.BE(node, -count);
                }
                else
                {
                    queue.D();
                }
            }
            if (ZE)
            {
                for (REE nodes = layoutGraph.IS(); nodes.O; nodes.G())
                {
                    KSE node = nodes.RE;
                    // Unmarked nodes have no VPC, so the second pass must skip them as well.
                    if (!marks.M(node))
                    {
                        continue;
                    }
                    TPC sides = (TPC)nodeSides.Q(node);
                    for (JU cursor = sides.bsk.JE(); cursor.O; cursor.G())
                    {
                        ((KFC)cursor.SE).P(false);
                    }
                    for (JU cursor = sides.bsm.JE(); cursor.O; cursor.G())
                    {
                        ((KFC)cursor.SE).P(true);
                    }
                    for (JU cursor = sides.bso.JE(); cursor.O; cursor.G())
                    {
                        ((KFC)cursor.SE).P(false);
                    }
                    for (JU cursor = sides.bsq.JE(); cursor.O; cursor.G())
                    {
                        ((KFC)cursor.SE).P(true);
                    }
                    VPC sequence = (VPC)nodeSequences.Q(node);
                    sequence.K();
                    int count = sequence.R().Count;
                    if (count > 0)
                    {
                        queue.Q(node, -count);
                    }
                }
                while (!queue.I)
                {
                    KSE node = queue.M;
                    VPC sequence = (VPC)nodeSequences.Q(node);
                    RouteNodeSide(node, sequence.R());
                    assignmentGraph.NS();
                    if (!sequence.T())
                    {
                        queue.D();
                        continue;
                    }
                    int count = sequence.R().Count;
                    if (count > 0)
                    {
                        queue.BE(node, -count);
                    }
                    else
                    {
                        queue.D();
                    }
                }
            }
            layoutGraph.EC(nodeSequences);
            queue.O();
        }

        /// <summary>
        /// Same scheme as K, restricted to nodes with at least one non-ignored edge marked by the
        /// provider under key MS. Their VPCs are built with the marks, so sides without a marked
        /// edge are emptied and never routed.
        /// </summary>
        internal virtual void Z()
        {
            VSE selectedNodes = new VSE();
            OBE marks = layoutGraph.RE(MS);
            IEE selected = layoutGraph.XS();
            for (REE nodes = layoutGraph.IS(); nodes.O; nodes.G())
            {
                KSE node = nodes.RE;
                for (YBE edges = node.ME(); edges.O; edges.G())
                {
                    ABE edge = edges.PE;
                    // selected keeps each node in selectedNodes once; the break stops scanning a
                    // node after its first qualifying edge.
                    if (!ignoredEdges.M(edge) && marks.M(edge) && !selected.M(node))
                    {
                        selectedNodes.M((object)node);
                        selected.U(node, true);
                        break;
                    }
                }
            }
            // The temporary map is disposed as soon as the node list is complete.
            layoutGraph.EC(selected);
            ZMC queue = new ZMC(layoutGraph);
            nodeSequences = layoutGraph.XS();
            for (REE nodes = selectedNodes.OS(); nodes.O; nodes.G())
            {
                KSE node = nodes.RE;
                VPC sequence = new VPC(this, node, marks);
                nodeSequences.H(node, sequence);
                int count = sequence.R().Count;
                if (count > 0)
                {
                    queue.Q(node, -count);
                }
            }
            while (!queue.I)
            {
                KSE node = queue.M;
                VPC sequence = (VPC)nodeSequences.Q(node);
                RouteNodeSide(node, sequence.R());
                assignmentGraph.NS();
                if (!sequence.T())
                {
                    queue.D();
                    continue;
                }
                int count = sequence.R().Count;
                if (count > 0)
                {
                    queue.BE(node, -count);
                }
                else
                {
                    queue.D();
                }
            }
            if (ZE)
            {
                for (REE nodes = selectedNodes.OS(); nodes.O; nodes.G())
                {
                    KSE node = nodes.RE;
                    TPC sides = (TPC)nodeSides.Q(node);
                    for (JU cursor = sides.bsk.JE(); cursor.O; cursor.G())
                    {
                        ((KFC)cursor.SE).P(false);
                    }
                    for (JU cursor = sides.bsm.JE(); cursor.O; cursor.G())
                    {
                        ((KFC)cursor.SE).P(true);
                    }
                    for (JU cursor = sides.bso.JE(); cursor.O; cursor.G())
                    {
                        ((KFC)cursor.SE).P(false);
                    }
                    for (JU cursor = sides.bsq.JE(); cursor.O; cursor.G())
                    {
                        ((KFC)cursor.SE).P(true);
                    }
                    VPC sequence = (VPC)nodeSequences.Q(node);
                    sequence.K();
                    int count = sequence.R().Count;
                    if (count > 0)
                    {
                        queue.Q(node, -count);
                    }
                }
                while (!queue.I)
                {
                    KSE node = queue.M;
                    VPC sequence = (VPC)nodeSequences.Q(node);
                    RouteNodeSide(node, sequence.R());
                    assignmentGraph.NS();
                    if (!sequence.T())
                    {
                        queue.D();
                        continue;
                    }
                    int count = sequence.R().Count;
                    if (count > 0)
                    {
                        queue.BE(node, -count);
                    }
                    else
                    {
                        queue.D();
                    }
                }
            }
            layoutGraph.EC(nodeSequences);
            queue.O();
        }

        /// <summary>
        /// Spreads the edge ends on one side of node over candidate positions. It sorts the ends
        /// with KPC and the side's channels with XKC, lets PrepareChannels compute each channel's
        /// crossings, and adds one slot per crossing and per edge end, linking an end to every
        /// crossing it could use. Crossing slots are created before edge slots and each kind is
        /// chained in its own order; AssignEdgeEnds relies on both facts.
        /// </summary>
        private void RouteNodeSide(KSE node, UBE edges)
        {
            // A side with fewer than two ends is left as it is.
            if (edges.Count < 2)
            {
                return;
            }
            KPC edgeComparer = new KPC(layoutGraph, node);
            edges.XE((IComparer)edgeComparer);
            VPC sequence = (VPC)nodeSequences.Q(node);
            // Sides 1 and 3 (bsm, bsq) are processed ascending, sides 0 and 2 (bsk, bso)
            // descending.
            sbyte[] directions = new sbyte[] { 1, 2, 8, 4 };
            TPC sides = (TPC)nodeSides.Q(node);
            MBE channels = null;
            bool ascending = false;
            switch (directions[sequence.L()])
            {
                case 1:
                    channels = sides.bsk;
                    ascending = false;
                    break;
                case 2:
                    channels = sides.bsm;
                    ascending = true;
                    break;
                case 4:
                    channels = sides.bsq;
                    ascending = true;
                    break;
                case 8:
                    channels = sides.bso;
                    ascending = false;
                    break;
            }
            // XKC sorts the channels using the node's EN value; the crossing chain follows this
            // order.
            XKC channelComparer = new XKC(layoutGraph.EN(node));
            channels.XE((IComparer)channelComparer);
            PrepareChannels(channels, ascending);
            APC previous = null;
            // previous is not reset between channels, so all crossings of the side form one chain;
            // each records its channel, its position S and its free length P (kept in bts).
            for (JU cursor = channels.JE(); cursor.O; cursor.G())
            {
                KFC channel = (KFC)cursor.SE;
                MBE crossings = channel.L(ascending);
                if (crossings == null)
                {
                    continue;
                }
                for (JU crossingCursor = crossings.JE(); crossingCursor.O; crossingCursor.G())
                {
                    KFC.RFC crossing = (KFC.RFC)crossingCursor.SE;
                    KSE slot = assignmentGraph.IE();
                    // The crossing keeps its slot in L so both ConnectCrossings methods can link
                    // to it.
                    crossing.L = slot;
                    if (previous != null)
                    {
                        previous.S((object)slot);
                    }
                    APC data = new APC();
                    data.btm = true;
                    data.P((object)new IPC(channel, crossing.S));
                    data.S(crossing.P);
                    nodeData.H(slot, data);
                    previous = data;
                }
            }
            // Edge slots start a chain of their own.
            previous = null;
            for (YBE edgeCursor = edges.DS(); edgeCursor.O; edgeCursor.G())
            {
                ABE edge = edgeCursor.PE;
                bool atSource = (object)edge.O == (object)node;
                NPC info = (NPC)edgeInfos.Q(edge);
                // Ends flagged by T or K at this node, edges already finished by AssignEdgeEnds
                // (L()), and ignored edges get no slot and keep their place.
                if (info.T(atSource) || info.K(atSource) || info.L() || ignoredEdges.M(edge))
                {
                    continue;
                }
                KSE slot = assignmentGraph.IE();
                info.S(slot);
                if (previous != null)
                {
                    previous.S((object)slot);
                }
                APC data = new APC();
                previous = data;
                data.btm = false;
                data.P((object)edge);
                nodeData.H(slot, data);
                JU segments = info.T();
                // The end segment is the first one for the source end and the last one for the
                // target end.
                if (atSource)
                {
                    segments.BE();
                }
                else
                {
                    segments.EE();
                }
                CY segment = (CY)segments.SE;
                KFC channel = (KFC)segmentChannels.Q(segment);
                // EE() and SE() are the channel's low and high ends; the bound is the end the side
                // is processed from.
                double bound = ascending ? channel.EE() : channel.SE();
                double low;
                double high;
                double position;
                // low..high is the segment's span along its moving axis and position its fixed
                // coordinate; a CE channel spans y and is positioned in x.
                if (!channel.CE())
                {
                    low = Math.Min(segment.W.S, segment.BE.S);
                    high = Math.Max(segment.W.S, segment.BE.S);
                    position = segment.W.P;
                }
                else
                {
                    low = Math.Min(segment.W.P, segment.BE.P);
                    high = Math.Max(segment.W.P, segment.BE.P);
                    position = segment.W.S;
                }
                // Replacing one end of the span by the bound gives the length the end needs from
                // that bound; ascending with EE() 0 and a segment from y 20 to 65 gives 65 − 0 =
                // 65.
                if (ascending)
                {
                    low = bound;
                }
                else
                {
                    high = bound;
                }
                // A single-segment edge uses the channel's U() as its length instead.
                if (segments.CE != 1)
                {
                    data.bts = high - low;
                }
                else
                {
                    data.bts = channel.U();
                }
                // First links: crossings of the edge's own channel at its current position or at
                // least as long as the required length.
                ConnectCrossings(slot, channel, data.bts, ascending, position);
            }
            // Second links: for each edge slot, crossings in other channels of the side. Bent
            // edges look at channels linked to the channel of their next segment, straight
            // two-point edges at channels parallel to their own.
            for (REE slots = assignmentGraph.IS(); slots.O; slots.G())
            {
                KSE slot = slots.RE;
                APC data = (APC)nodeData.Q(slot);
                if (data.btm)
                {
                    continue;
                }
                ABE edge = (ABE)data.R();
                MBE neighbors;
                if (layoutGraph.IN(edge).Count != 2)
                {
                    neighbors = FindAdjacentChannels(node, edge, channels);
                }
                else
                {
                    neighbors = FindParallelChannels(node, edge, channels);
                }
                for (JU cursor = neighbors.JE(); cursor.O; cursor.G())
                {
                    ConnectCrossings(slot, (KFC)cursor.SE, data.bts, ascending);
                }
            }
            if (!assignmentGraph.CS)
            {
                AssignEdgeEnds(node, edges, ascending);
            }
        }

        /// <summary>
        /// Matches edge slots to crossing slots and moves the ends. Slots are read in creation
        /// order, so crossing slots come first. Phase one fills demands with every edge length,
        /// counts each crossing's length with L, and matches at once any edge slot with a single
        /// link. Phase two walks the edge slots in order and accepts, per slot, the first candidate
        /// that keeps the rest solvable. Phase three moves the matched ends.
        /// </summary>
        private void AssignEdgeEnds(KSE node, UBE edges, bool forward)
        {
            demands = new MBE();
            REE slots = assignmentGraph.IS();
            APC firstData = (APC)nodeData.Q(slots.RE);
            // Without a crossing slot there is nothing to match; when one exists it is the first
            // slot.
            if (!firstData.btm)
            {
                return;
            }
            // Starting value of maxPosition for phase two.
            double firstPosition = ((IPC)firstData.R()).P;
            // Skips the crossing slots to reach the first edge slot.
            while (slots.O && ((APC)nodeData.Q(slots.SE)).btm)
            {
                slots.G();
            }
            while (slots.O)
            {
                APC data = (APC)nodeData.Q(slots.RE);
                // P adds the edge's required length to the sorted demands list, counting equal
                // lengths in L.
                P(demands, data.L());
                slots.G();
            }
            // Back to the first slot; this loop stops at the first edge slot.
            slots.BE();
            while (slots.O)
            {
                KSE slot = slots.RE;
                APC data = (APC)nodeData.Q(slot);
                if (!data.btm)
                {
                    break;
                }
                // L only updates existing entries, so every edge length must already be in
                // demands; it counts this crossing for each length it can serve.
                L(demands, data.L());
                bool matched = false;
                for (YBE cursor = slot.ME(); cursor.O && !matched; cursor.G())
                {
                    ABE link = cursor.PE;
                    KSE other = link.W(slot);
                    // KE of 1 marks an edge slot whose only remaining link leads here, so the pair
                    // is matched immediately.
                    if (other.KE == 1)
                    {
                        APC otherData = (APC)nodeData.Q(other);
                        RemoveDemand(demands, data.L(), otherData.L());
                        keptEdges.U(link, true);
                        doneNodes.U(other, true);
                        matched = true;
                    }
                }
                // The crossing is used up: all its links except the kept one are removed, and the
                // crossing is marked done.
                if (matched)
                {
                    for (YBE cursor = slot.ME(); cursor.O; cursor.G())
                    {
                        ABE link = cursor.PE;
                        if (!keptEdges.M(link))
                        {
                            assignmentGraph.ME(link);
                        }
                    }
                    doneNodes.U(slot, true);
                }
                slots.G();
            }
            // Phase two; slots now points at the first edge slot.
            double maxPosition = firstPosition;
            VSE pending = new VSE();
            while (slots.O)
            {
                KSE slot = slots.RE;
                APC data = (APC)nodeData.Q(slot);
                // Matched in phase one: it has only its kept link, so the first link leads to its
                // crossing, which only raises maxPosition.
                if (doneNodes.M(slot))
                {
                    KSE partner = slot.ME().PE.W(slot);
                    APC partnerData = (APC)nodeData.Q(partner);
                    maxPosition = Math.Max(maxPosition, ((IPC)partnerData.R()).P);
                }
                else
                {
                    UBE candidates = new UBE();
                    UBE sortedEdges = new UBE(slot.ME());
                    sortedEdges.XE((IComparer)new LFC(slot, nodeData));
                    bool accepted = false;
                    bool reached = false;
                    // The checker first loads the lengths of the still unmatched edge slots after
                    // this one.
                    ZPC checker = new ZPC(this);
                    checker.S(slot);
                    for (YBE cursor = sortedEdges.DS(); cursor.O && !reached; cursor.G())
                    {
                        ABE link = cursor.PE;
                        KSE partner = link.W(slot);
                        APC partnerData = (APC)nodeData.Q(partner);
                        double partnerPosition = ((IPC)partnerData.R()).P;
                        // A crossing becomes a candidate when HasCapacity finds that the remaining
                        // crossings can still serve all remaining lengths once this pair is taken.
                        if (!doneNodes.M(slot) && HasCapacity(demands, partnerData.L(), data.L()))
                        {
                            candidates.M((object)link);
                        }
                        // Scanning stops at the first crossing at or beyond maxPosition once a
                        // candidate exists; with none yet it keeps going.
                        reached = partnerPosition >= maxPosition;
                        if (reached && candidates.G)
                        {
                            reached = false;
                        }
                    }
                    ABE chosenLink = null;
                    KSE chosen = null;
                    APC chosenData = null;
                    // Candidates are tried in the order NE returns them; each try asks the checker
                    // whether the later edges still fit the crossings after the chosen one.
                    // maxPosition rises with every try, accepted or not.
                    while (!candidates.G && !accepted)
                    {
                        chosenLink = (ABE)candidates.NE();
                        chosen = chosenLink.W(slot);
                        accepted = checker.P(chosen);
                        chosenData = (APC)nodeData.Q(chosen);
                        maxPosition = Math.Max(maxPosition, ((IPC)chosenData.R()).P);
                    }
                    // A slot with no feasible candidate ends the matching; the ends matched so far
                    // are still applied by the loop below.
                    if (!accepted)
                    {
                        break;
                    }
                    // Commit: update demands, keep the link, mark both slots and drop the
                    // crossing's other links.
                    RemoveDemand(demands, chosenData.L(), data.L());
                    keptEdges.U(chosenLink, true);
                    doneNodes.U(slot, true);
                    doneNodes.U(chosen, true);
                    for (YBE cursor = chosen.ME(); cursor.O; cursor.G())
                    {
                        ABE link = cursor.PE;
                        if ((object)link == (object)chosenLink)
                        {
                            continue;
                        }
                        KSE next = link.W(chosen);
                        assignmentGraph.ME(link);
                        // An edge slot left with a single link is matched at once through
                        // ResolvePending.
                        if (!doneNodes.M(next) && next.KE == 1)
                        {
                            pending.M((object)next);
                            ResolvePending(pending);
                        }
                    }
                }
                slots.G();
            }
            // Phase three, from the first slot again: each crossing with a kept link pulls its
            // edge's end to the crossing's channel and position.
            slots.BE();
            while (slots.O)
            {
                KSE slot = slots.RE;
                APC data = (APC)nodeData.Q(slot);
                if (data.btm)
                {
                    KFC channel = ((IPC)data.R()).S;
                    double position = ((IPC)data.R()).P;
                    ABE keptLink = null;
                    bool found = false;
                    for (YBE cursor = slot.ME(); cursor.O && !found; cursor.G())
                    {
                        ABE link = cursor.PE;
                        if (keptEdges.M(link))
                        {
                            keptLink = link;
                            found = true;
                        }
                    }
                    if (found)
                    {
                        KSE partner = keptLink.W(slot);
                        APC partnerData = (APC)nodeData.Q(partner);
                        ABE edge = (ABE)partnerData.R();
                        NPC info = (NPC)edgeInfos.Q(edge);
                        JU segments = info.T();
                        bool atSource = (object)node == (object)edge.O;
                        if (atSource)
                        {
                            segments.BE();
                        }
                        else
                        {
                            segments.EE();
                        }
                        KFC current = (KFC)segmentChannels.Q(segments.SE);
                        // The edge's TFC entry in its current channel, looked up with the side's
                        // direction flag.
                        KFC.TFC entry = current.S(edge, forward);
                        // Different channel: the entry moves to the new channel with the same L..T
                        // range and the geometry follows. Same channel but a new position: only
                        // the entry's position changes.
                        if ((object)channel != (object)current && entry != null)
                        {
                            current.P(entry);
                            channel.S(edge, position, entry.L, entry.T);
                            MoveEdgeEnd(edge, atSource, position, channel);
                        }
                        else if (entry != null && position != entry.P)
                        {
                            channel.S(entry, position);
                            MoveEdgeEnd(edge, atSource, position, null);
                        }
                        // For a bent edge, RemapSegments moves every assignment to the segment
                        // objects the graph now returns, and the neighbouring segment's entry gets
                        // its new end points. A one-segment edge gets L(true) instead, which makes
                        // RouteNodeSide skip it at its other node.
                        if (segments.CE != 1)
                        {
                            RemapSegments(edge);
                            segments = info.T();
                            // Second segment for the source end, second-to-last for the target
                            // end; its end point moved with the bend.
                            if (atSource)
                            {
                                segments.BE();
                                segments.G();
                            }
                            else
                            {
                                segments.EE();
                                segments.W();
                            }
                            CY segment = (CY)segments.SE;
                            KFC segmentChannel = (KFC)segmentChannels.Q(segment);
                            KFC.TFC segmentEntry = segmentChannel.S(edge);
                            segmentChannel.S(segmentEntry, segment.W, segment.BE);
                        }
                        else
                        {
                            info.L(true);
                        }
                    }
                }
                slots.G();
            }
        }

        /// <summary>
        /// Walks the recorded segments and the graph's current ones in step, moving each channel
        /// assignment from the old object to the new one, then replaces the NPC's list. Both lists
        /// must have the same length and order.
        /// </summary>
        private void RemapSegments(ABE edge)
        {
            NPC info = (NPC)edgeInfos.Q(edge);
            DU newSegments = layoutGraph.AN(edge).D();
            JU oldSegments = info.T();
            MBE segments = new MBE();
            while (oldSegments.O)
            {
                CY oldSegment = (CY)oldSegments.SE;
                CY newSegment = (CY)newSegments.SE;
                KFC channel = (KFC)segmentChannels.Q(oldSegment);
                segmentChannels.R(oldSegment, null);
                segmentChannels.R(newSegment, channel);
                segments.M((object)newSegment);
                oldSegments.G();
                newSegments.G();
            }
            info.S(segments);
        }

        /// <summary>
        /// Shifts the end segment of one end across its channel: for a CE channel the port and the
        /// adjacent bend get x = position, otherwise y = position, each keeping its other
        /// coordinate. Without bends the opposite port moves instead, so a straight edge shifts as
        /// a whole. The moved segment replaces the old one in segmentChannels, assigned to
        /// newChannel when given and to the old channel otherwise.
        /// </summary>
        private void MoveEdgeEnd(ABE edge, bool atSource, double position, KFC newChannel)
        {
            NPC info = (NPC)edgeInfos.Q(edge);
            JU segments = info.T();
            if (atSource)
            {
                segments.BE();
            }
            else
            {
                segments.EE();
            }
            CY segment = (CY)segments.SE;
            KFC channel = (KFC)segmentChannels.Q(segment);
            NQE path = layoutGraph.JC(edge);
            RY start;
            RY end;
            if (atSource)
            {
                if (channel.CE())
                {
                    // CE channel, position 55, source port (40,10), first bend (40,90): they
                    // become (55,10) and (55,90).
                    start = new RY(position, layoutGraph.YN(edge).P);
                    layoutGraph.GN(edge, start);
                    if (path.T() > 0)
                    {
                        end = new RY(position, path.R(0).P);
                        path.K(0, end.S, end.P);
                    }
                    else
                    {
                        end = new RY(position, layoutGraph.ON(edge).P);
                        layoutGraph.WN(edge, end);
                    }
                }
                else
                {
                    start = new RY(layoutGraph.YN(edge).S, position);
                    layoutGraph.GN(edge, start);
                    if (path.T() > 0)
                    {
                        end = new RY(path.R(0).S, position);
                        path.K(0, end.S, end.P);
                    }
                    else
                    {
                        end = new RY(layoutGraph.ON(edge).S, position);
                        layoutGraph.WN(edge, end);
                    }
                }
            }
            else
            {
                // Target end: the port and the last bend move; the new segment runs from the port
                // towards the bend.
                if (channel.CE())
                {
                    start = new RY(position, layoutGraph.ON(edge).P);
                    layoutGraph.WN(edge, start);
                    if (path.T() > 0)
                    {
                        end = new RY(position, path.R(path.T() - 1).P);
                        path.K(path.T() - 1, end.S, end.P);
                    }
                    else
                    {
                        end = new RY(position, layoutGraph.YN(edge).P);
                        layoutGraph.GN(edge, end);
                    }
                }
                else
                {
                    start = new RY(layoutGraph.ON(edge).S, position);
                    layoutGraph.WN(edge, start);
                    if (path.T() > 0)
                    {
                        end = new RY(path.R(path.T() - 1).S, position);
                        path.K(path.T() - 1, end.S, end.P);
                    }
                    else
                    {
                        end = new RY(layoutGraph.YN(edge).S, position);
                        layoutGraph.GN(edge, end);
                    }
                }
            }
            CY moved = new CY(start, end);
            segmentChannels.R(segment, null);
            // The moved segment also replaces the end entry in the NPC's list.
            segmentChannels.R(moved, newChannel != null ? newChannel : channel);
            info.S(atSource, moved);
        }

        /// <summary>
        /// Called for two-point edges: returns the other channels of the side with the same U()
        /// whose first neighbours on both sides in channelSides (bsk/bsm for CE, bso/bsq otherwise)
        /// are the same nodes as those of the edge's channel. Returns an empty list when the edge's
        /// channel lacks a neighbour on either side.
        /// </summary>
        private MBE FindParallelChannels(KSE node, ABE edge, MBE channels)
        {
            MBE result = new MBE();
            NPC info = (NPC)edgeInfos.Q(edge);
            JU segments = info.T();
            segments.BE();
            JKC channel = (JKC)segmentChannels.Q(segments.SE);
            double position = channel.U();
            TPC sides = (TPC)channelSides.Q(channel);
            MBE before = channel.CE() ? sides.bsk : sides.bso;
            MBE after = channel.CE() ? sides.bsm : sides.bsq;
            if (before.G || after.G)
            {
                return result;
            }
            KSE beforeNode = (KSE)before.W;
            KSE afterNode = (KSE)after.W;
            for (JU cursor = channels.JE(); cursor.O; cursor.G())
            {
                JKC other = (JKC)cursor.SE;
                // U() is compared exactly.
                if ((object)other == (object)channel || other.U() != position)
                {
                    continue;
                }
                TPC otherSides = (TPC)channelSides.Q(other);
                KSE otherBefore;
                KSE otherAfter;
                if (!channel.CE())
                {
                    otherBefore = (KSE)otherSides.bso.W;
                    otherAfter = (KSE)otherSides.bsq.W;
                }
                else
                {
                    otherBefore = (KSE)otherSides.bsk.W;
                    otherAfter = (KSE)otherSides.bsm.W;
                }
                if ((object)beforeNode == (object)otherBefore && (object)afterNode == (object)otherAfter)
                {
                    result.M((object)other);
                }
            }
            return result;
        }

        /// <summary>
        /// Called for bent edges: returns the channels of the side, except the end segment's own,
        /// whose crossing-graph node is linked to the node of the channel holding the next segment
        /// inward (second, or second-to-last at the target).
        /// </summary>
        private MBE FindAdjacentChannels(KSE node, ABE edge, MBE channels)
        {
            MBE result = new MBE();
            NPC info = (NPC)edgeInfos.Q(edge);
            JU segments = info.T();
            bool atSource = (object)node == (object)edge.O;
            JKC endChannel;
            CY nextSegment;
            if (atSource)
            {
                segments.BE();
                endChannel = (JKC)segmentChannels.Q(segments.SE);
                segments.G();
                nextSegment = (CY)segments.SE;
            }
            else
            {
                segments.EE();
                endChannel = (JKC)segmentChannels.Q(segments.SE);
                segments.W();
                nextSegment = (CY)segments.SE;
            }
            JKC nextChannel = (JKC)segmentChannels.Q(nextSegment);
            KSE nextNode = (KSE)channelNodes.Q(nextChannel);
            for (JU cursor = channels.JE(); cursor.O; cursor.G())
            {
                JKC other = (JKC)cursor.SE;
                if ((object)other == (object)endChannel)
                {
                    continue;
                }
                KSE otherNode = (KSE)channelNodes.Q(other);
                for (REE neighbors = otherNode.HE(); neighbors.O; neighbors.G())
                {
                    if ((object)neighbors.RE == (object)nextNode)
                    {
                        result.M((object)other);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Computes the crossings of each channel of the side, then clips each channel against the
        /// segments of its crossing channels; an empty list is left alone.
        /// </summary>
        private void PrepareChannels(MBE channels, bool ascending)
        {
            if (channels.G)
            {
                return;
            }
            for (JU cursor = channels.JE(); cursor.O; cursor.G())
            {
                KFC channel = (KFC)cursor.SE;
                AddCrossingPoints(channel, ascending);
                ClipCrossings(channel);
            }
        }

        /// <summary>
        /// Calls S() on the channel, then passes it each TFC entry of every crossing-graph
        /// neighbour whose L..T span overlaps the channel's W()..BE() extent. Both comparisons are
        /// strict: with extent 10 to 30, an entry from 5 to 10 is not passed, one from 5 to 11 is.
        /// </summary>
        private void ClipCrossings(KFC channel)
        {
            channel.S();
            KSE node = (KSE)channelNodes.Q(channel);
            for (REE neighbors = node.HE(); neighbors.O; neighbors.G())
            {
                KFC other = (KFC)nodeChannels.Q(neighbors.RE);
                // Neighbours may have no channel or no entries yet.
                if (other == null)
                {
                    continue;
                }
                JU entries = other.R();
                if (entries == null)
                {
                    continue;
                }
                for (; entries.O; entries.G())
                {
                    KFC.TFC entry = (KFC.TFC)entries.SE;
                    if (entry.T > channel.W() && entry.L < channel.BE())
                    {
                        channel.S(entry);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the crossings of one channel for the current side. With entries, it groups them
        /// by position P and adds a crossing of full length SE() − EE() at a position only when no
        /// entry there blocks it; with IE set it adds spaced positions before the first and after
        /// the last entry. Without entries and with IE set it fills the channel. Spacing is 2 * IS,
        /// or the grid when QE is set.
        /// </summary>
        private void AddCrossingPoints(KFC channel, bool ascending)
        {
            TPC sides = (TPC)channelSides.Q(channel);
            MBE neighbors;
            if (channel.CE())
            {
                // Ascending uses bsk or bso, descending bsm or bsq; with no neighbour there the
                // channel gets no crossings.
                neighbors = ascending ? sides.bsk : sides.bsm;
            }
            else
            {
                neighbors = ascending ? sides.bso : sides.bsq;
            }
            if (neighbors.G)
            {
                return;
            }
            // The first neighbour node decides which end of each entry's edge is checked for
            // flags.
            KSE sideNode = (KSE)neighbors.W;
            JU entries = channel.R();
            if (entries != null && entries.CE > 0)
            {
                channel.T();
                channel.R(true);
                // The grouping below needs entries ordered by P; the first P bounds the positions
                // added before it.
                double position = ((KFC.TFC)entries.SE).P;
                if (IE)
                {
                    if (QE)
                    {
                        // Grid positions from W() up to just below the first entry.
                        MBE grid = GridPositions(channel.W(), position - 1d, channel.CE());
                        if (grid != null)
                        {
                            for (JU cursor = grid.JE(); cursor.O; cursor.G())
                            {
                                channel.S(MAC.V((IConvertible)cursor.SE), channel.U(), ascending);
                            }
                        }
                    }
                    else
                    {
                        // With W() 0, IS 5 and no neighbour end: lower −5, limit −6, start 5; a
                        // first entry at 40 gives count floor(35 / 10) = 3, adding 30, 20 and 10.
                        double lower = channel.W() - IS;
                        double limit = lower - 1d;
                        for (JU cursor = channel.cav.JE(); cursor.O; cursor.G())
                        {
                            // limit ends as the last non-NaN L() of the cav channels, raised to at
                            // least lower.
                            double neighborEnd = ((KFC)cursor.SE).L();
                            if (!double.IsNaN(neighborEnd))
                            {
                                limit = Math.Max(lower, neighborEnd);
                            }
                        }
                        double startPosition;
                        // Keeps a gap of 2 * IS after a neighbour's end.
                        if (limit > lower)
                        {
                            startPosition = limit + 2d * IS;
                        }
                        else
                        {
                            startPosition = channel.W() + IS;
                        }
                        int count = MAC.S(Math.Floor((position - startPosition) / (2d * IS)));
                        for (int i = 1; i <= count; i++)
                        {
                            channel.S(position - i * 2 * IS, channel.U(), ascending);
                        }
                    }
                }
                KFC.TFC entry = null;
                // One below the first P, so the first entry always opens a new group.
                position--;
                double lowest = 0d;
                double highest = 0d;
                bool blocked = false;
                bool first = true;
                while (entries.O)
                {
                    entry = (KFC.TFC)entries.SE;
                    // A new position closes the previous group, which gets a crossing of length
                    // highest − lowest unless it is the first group or blocked.
                    if (entry.P > position)
                    {
                        if (!first && !blocked)
                        {
                            KFC.RFC crossing = channel.S(position, highest - lowest, ascending);
                            crossing.T = true;
                        }
                        position = entry.P;
                        lowest = channel.EE();
                        highest = channel.SE();
                        blocked = false;
                        first = false;
                    }
                    // Once a group is blocked its remaining entries are not checked.
                    if (!blocked)
                    {
                        if (ascending)
                        {
                            // Ascending: an entry starting at EE() passes unless its edge end at
                            // sideNode is flagged by T or K, or it spans the whole channel and its
                            // edge has L() set; an entry starting further in blocks the group.
                            if (entry.L == channel.EE())
                            {
                                NPC info = (NPC)edgeInfos.Q(entry.cbu);
                                bool atSource = (object)entry.cbu.O == (object)sideNode;
                                blocked = info.T(atSource) || info.K(atSource);
                                blocked |= entry.T == channel.SE() && info.L();
                            }
                            else
                            {
                                double bound = entry.L;
                                bound -= QE ? FS : 2d * IS;
                                highest = Math.Min(highest, bound);
                                blocked = true;
                            }
                        }
                        else if (entry.T == channel.SE())
                        {
                            // Descending mirror: entries must end at SE(), and an entry ending
                            // earlier blocks the group.
                            NPC info = (NPC)edgeInfos.Q(entry.cbu);
                            bool atSource = (object)entry.cbu.O == (object)sideNode;
                            blocked = info.T(atSource) || info.K(atSource);
                            blocked |= entry.L == channel.EE() && info.L();
                        }
                        else
                        {
                            double bound = entry.T;
                            bound += QE ? FS : 2d * IS;
                            lowest = Math.Max(lowest, bound);
                            blocked = true;
                        }
                    }
                    entries.G();
                }
                // Closes the last group.
                if (!blocked)
                {
                    KFC.RFC crossing = channel.S(position, highest - lowest, ascending);
                    crossing.T = true;
                }
                if (IE)
                {
                    if (QE)
                    {
                        // Grid positions from just above the last entry up to, but not including,
                        // BE().
                        MBE grid = GridPositions(entry.P + 1d, channel.BE(), channel.CE());
                        if (grid != null)
                        {
                            for (JU cursor = grid.JE(); cursor.O; cursor.G())
                            {
                                channel.S(MAC.V((IConvertible)cursor.SE), channel.U(), ascending);
                            }
                        }
                    }
                    else
                    {
                        // With BE() 100, IS 5, no neighbour start and the last entry at 60: end
                        // 95, count floor(35 / 10) = 3, adding 70, 80 and 90.
                        double upper = channel.BE() + IS;
                        double limit = upper + 1d;
                        for (JU cursor = channel.caw.JE(); cursor.O; cursor.G())
                        {
                            // limit ends as the last non-NaN K() of the caw channels, lowered to
                            // at most upper.
                            double neighborStart = ((KFC)cursor.SE).K();
                            if (!double.IsNaN(neighborStart))
                            {
                                limit = Math.Min(upper, neighborStart);
                            }
                        }
                        double endPosition;
                        if (limit < upper)
                        {
                            endPosition = limit - 2d * IS;
                        }
                        else
                        {
                            endPosition = channel.BE() - IS;
                        }
                        int count = MAC.S(Math.Floor((endPosition - entry.P) / (2d * IS)));
                        for (int i = 1; i <= count; i++)
                        {
                            channel.S(entry.P + i * 2 * IS, channel.U(), ascending);
                        }
                    }
                }
            }
            else if (IE)
            {
                if (QE)
                {
                    // Empty channel: its whole extent on the grid.
                    MBE grid = GridPositions((JKC)channel);
                    if (grid != null)
                    {
                        for (JU cursor = grid.JE(); cursor.O; cursor.G())
                        {
                            channel.S(MAC.V((IConvertible)cursor.SE), channel.U(), ascending);
                        }
                    }
                }
                else
                {
                    // With W() 0, BE() 50, IS 5 and no neighbours: start 5, end 45, count floor(40
                    // / 10) = 4, adding 5, 15, 25 and 35.
                    double lower = channel.W() - IS;
                    double lowerLimit = lower - 1d;
                    for (JU cursor = channel.cav.JE(); cursor.O; cursor.G())
                    {
                        double neighborEnd = ((KFC)cursor.SE).L();
                        if (!double.IsNaN(neighborEnd))
                        {
                            lowerLimit = Math.Max(lower, neighborEnd);
                        }
                    }
                    double startPosition;
                    if (lowerLimit > lower)
                    {
                        startPosition = lowerLimit + 2d * IS;
                    }
                    else
                    {
                        startPosition = channel.W() + IS;
                    }
                    double upper = channel.BE() + IS;
                    double upperLimit = upper + 1d;
                    for (JU cursor = channel.caw.JE(); cursor.O; cursor.G())
                    {
                        double neighborStart = ((KFC)cursor.SE).K();
                        if (!double.IsNaN(neighborStart))
                        {
                            upperLimit = Math.Min(upper, neighborStart);
                        }
                    }
                    double endPosition;
                    if (upperLimit < upper)
                    {
                        endPosition = upperLimit - 2d * IS;
                    }
                    else
                    {
                        endPosition = channel.BE() - IS;
                    }
                    int count = MAC.S(Math.Floor((endPosition - startPosition) / (2d * IS)));
                    for (int i = 0; i < count; i++)
                    {
                        channel.S(startPosition + i * 2 * IS, channel.U(), ascending);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the grid values origin + k * AS with from ≤ value &lt; to, using ME's x when
        /// useX is true and its y otherwise. With origin 0, AS 10, from 13 and to 40, first 10
        /// rises to 20 and last 40 drops to 30, giving 20 and 30. When first exceeds last the list
        /// is empty.
        /// </summary>
        private MBE GridPositions(double from, double to, bool useX)
        {
            MBE positions = null;
            double origin = useX ? ME.S : ME.P;
            int steps = MAC.S(Math.Floor((from - origin) / AS));
            double first = steps * AS + origin;
            if (first < from)
            {
                first += AS;
            }
            steps = MAC.S(Math.Floor((to - origin) / AS));
            double last = steps * AS + origin;
            if (last >= to)
            {
                last -= AS;
            }
            if (first >= from && last < to)
            {
                positions = new MBE();
                for (double value = first; value <= last; value += AS)
                {
                    positions.M((object)value);
                }
            }
            return positions;
        }

        /// <summary>
        /// The channel's whole extent, on the axis chosen by CE().
        /// </summary>
        private MBE GridPositions(JKC channel)
        {
            return GridPositions(channel.W(), channel.BE(), channel.CE());
        }

        /// <summary>
        /// Links an edge slot to each crossing of its own channel that sits exactly at the edge's
        /// current position or whose free length is at least the required length; links are only
        /// made when both nodes belong to the assignment graph (H).
        /// </summary>
        private void ConnectCrossings(KSE slot, KFC channel, double length, bool ascending, double position)
        {
            MBE crossings = channel.L(ascending);
            if (crossings == null)
            {
                return;
            }
            for (JU cursor = crossings.JE(); cursor.O; cursor.G())
            {
                KFC.RFC crossing = (KFC.RFC)cursor.SE;
                bool bothInGraph = (object)slot.H == (object)assignmentGraph && (object)crossing.L.H == (object)assignmentGraph;
                // The current position is linked whatever the crossing's length.
                if (crossing.S == position && bothInGraph)
                {
                    assignmentGraph.ZE(slot, crossing.L);
                }
                else if (crossing.P >= length && bothInGraph)
                {
                    assignmentGraph.ZE(slot, crossing.L);
                }
            }
        }

        /// <summary>
        /// Links an edge slot to the crossings of another channel whose length is at least offset,
        /// unless the channel's S(position, reach, edge) returns true. reach lies offset away from
        /// the side's bound: descending with SE() 200 and offset 65 gives 135.
        /// </summary>
        private void ConnectCrossings(KSE slot, KFC channel, double offset, bool ascending)
        {
            MBE crossings = channel.L(ascending);
            if (crossings == null)
            {
                return;
            }
            for (JU cursor = crossings.JE(); cursor.O; cursor.G())
            {
                KFC.RFC crossing = (KFC.RFC)cursor.SE;
                if (!(crossing.P >= offset))
                {
                    continue;
                }
                double reach = ascending ? channel.EE() + offset : channel.SE() - offset;
                APC data = (APC)nodeData.Q(slot);
                if (channel.S(crossing.S, reach, (ABE)data.R()))
                {
                    continue;
                }
                if ((object)slot.H == (object)assignmentGraph && (object)crossing.L.H == (object)assignmentGraph)
                {
                    assignmentGraph.ZE(slot, crossing.L);
                }
            }
        }

        /// <summary>
        /// Inserts a length into a list kept ascending by S: an equal entry gets L incremented,
        /// otherwise QPC(position, 0, 1) is inserted with J at the first larger entry or appended
        /// at the end. [10, 30] with 20 becomes [10, 20, 30]; with 30 the last entry's L becomes 2.
        /// </summary>
        internal void P(MBE entries, double position)
        {
            bool done = false;
            QEE cell = entries.LE;
            while (cell != null && !done)
            {
                QPC entry = (QPC)cell.K;
                double value = entry.S;
                if (value < position)
                {
                    cell = entries.RE(cell);
                }
                else if (value != position)
                {
                    entry = new QPC(position, 0, 1);
                    cell = entries.J(entry, cell);
                    done = true;
                }
                else
                {
                    entry.L++;
                    done = true;
                }
            }
            if (!done)
            {
                entries.M((object)new QPC(position, 0, 1));
            }
        }

        /// <summary>
        /// Counts one more crossing able to serve every length up to position: P grows for each
        /// entry with S ≤ position, stopping at the first larger S. Entries 10, 20, 30 with
        /// position 25: the first two gain one.
        /// </summary>
        internal void L(MBE entries, double position)
        {
            QEE cell = entries.LE;
            while (cell != null)
            {
                QPC entry = (QPC)cell.K;
                if (!(entry.S <= position))
                {
                    break;
                }
                entry.P++;
                cell = entries.RE(cell);
            }
        }

        /// <summary>
        /// Takes one matched pair out: entries with S ≤ position lose the crossing from P, the
        /// entry equal to limit loses one edge from L, and an entry whose L reaches 0 is removed.
        /// </summary>
        private void RemoveDemand(MBE entries, double position, double limit)
        {
            bool passed = false;
            JU cursor = entries.JE();
            while (cursor.O && !passed)
            {
                QPC entry = (QPC)cursor.SE;
                if (entry.S <= position)
                {
                    entry.P--;
                }
                if (entry.S == limit)
                {
                    entry.L--;
                }
                if (entry.L == 0)
                {
                    entries.DE(cursor);
                }
                // The walk stops after the first entry above position.
                passed = entry.S > position;
                cursor.G();
            }
        }

        /// <summary>
        /// Tests, as if a crossing of length position and an edge of length limit were taken,
        /// whether the rest can still be matched. Walking from the largest S down, total sums the
        /// edges needing at least S; where edges remain P must cover total, and it must cover the
        /// entry's own L. Entries (10, P 3, L 1) and (20, P 1, L 1) with position 20 and limit 10
        /// fail at 20: P 0 &lt; total 1.
        /// </summary>
        private bool HasCapacity(MBE entries, double position, double limit)
        {
            bool result = true;
            int total = 0;
            JU cursor = entries.JE();
            // EE() then W(): the walk runs from the last, largest entry backwards.
            cursor.EE();
            while (cursor.O && result)
            {
                QPC entry = (QPC)cursor.SE;
                int demand = entry.P;
                int count = entry.L;
                if (entry.S <= position)
                {
                    demand--;
                }
                if (entry.S == limit)
                {
                    count--;
                }
                total += count;
                if (count > 0 && demand < total)
                {
                    result = false;
                }
                if (demand < count)
                {
                    result = false;
                }
                cursor.W();
            }
            return result;
        }

        /// <summary>
        /// Matches each pending edge slot with the crossing behind its single link, updates demands
        /// and removes the crossing's other links; any edge slot left with a single link is
        /// appended to pending.
        /// </summary>
        private void ResolvePending(VSE pending)
        {
            for (REE cursor = pending.OS(); cursor.O; cursor.G())
            {
                KSE slot = cursor.RE;
                APC data = (APC)nodeData.Q(slot);
                ABE link = slot.ME().PE;
                KSE other = link.W(slot);
                APC otherData = (APC)nodeData.Q(other);
                RemoveDemand(demands, otherData.L(), data.L());
                keptEdges.U(link, true);
                doneNodes.U(slot, true);
                doneNodes.U(other, true);
                pending.DE(cursor);
                for (YBE edges = other.ME(); edges.O; edges.G())
                {
                    ABE edge = edges.PE;
                    if (keptEdges.M(edge))
                    {
                        continue;
                    }
                    KSE next = edge.W(other);
                    assignmentGraph.ME(edge);
                    if (!doneNodes.M(next) && next.KE == 1)
                    {
                        pending.M((object)next);
                    }
                }
            }
        }

        /// <summary>
        /// Creation helpers; the routines in this class call the constructors directly.
        /// </summary>
        internal virtual VPC S(KSE node, OBE marks)
        {
            return new VPC(this, node, marks);
        }

        internal virtual APC M()
        {
            return new APC();
        }

        internal virtual IPC S(KFC channel, double position)
        {
            return new IPC(channel, position);
        }

        internal virtual ZPC R()
        {
            return new ZPC(this);
        }

        internal virtual QPC S(double position, int demand, int count)
        {
            return new QPC(position, demand, count);
        }

        /// <summary>
        /// Per-node cursor over the four sides: edges are grouped by the side their end segment
        /// leaves from, and the sides are ordered by non-increasing edge count.
        /// </summary>
        internal class VPC
        {
            private UBE[] sideEdges;
            /// <summary>
            /// order holds side indexes 0..3; index points into it.
            /// </summary>
            private int[] order;
            private int index;
            private KSE node;
            private FZE graph;
            private readonly MPC owner;

            public VPC(MPC owner, KSE node, OBE marks)
            {
                this.owner = owner;
                sideEdges = new UBE[4];
                order = new int[4];
                for (int i = 0; i < 4; i++)
                {
                    sideEdges[i] = new UBE();
                }
                this.node = node;
                // H is the node's graph, read as the layout graph.
                graph = (FZE)(object)this.node.H;
                if (marks == null)
                {
                    CollectEdges();
                }
                else
                {
                    CollectEdges(marks);
                }
                ComputeOrder();
            }

            /// <summary>
            /// Groups the node's non-ignored edges by side, then empties each side holding no
            /// marked edge, so unmarked edges on a marked side stay.
            /// </summary>
            private void CollectEdges(OBE marks)
            {
                bool[] marked = new bool[4];
                for (YBE edges = node.ME(); edges.O; edges.G())
                {
                    ABE edge = edges.PE;
                    if (owner.ignoredEdges.M(edge))
                    {
                        continue;
                    }
                    bool atSource = (object)node == (object)edge.O;
                    MBE points = graph.IN(edge);
                    int count = points.Count;
                    RY first;
                    RY second;
                    if (atSource)
                    {
                        // Needs at least two points; the end segment is the first pair at the
                        // source and the last pair at the target.
                        first = (RY)points.PE(0);
                        second = (RY)points.PE(1);
                    }
                    else
                    {
                        first = (RY)points.PE(count - 1);
                        second = (RY)points.PE(count - 2);
                    }
                    int side = GetSide(first, second);
                    if (side == -9)
                    {
                        continue;
                    }
                    sideEdges[side].M((object)edge);
                    if (marks.M(edge))
                    {
                        marked[side] = true;
                    }
                }
                for (int i = 0; i < 4; i++)
                {
                    if (!marked[i])
                    {
                        sideEdges[i].Clear();
                    }
                }
            }

            /// <summary>
            /// Groups all the node's edges by side, ignored ones included; diagonal end segments
            /// are left out.
            /// </summary>
            private void CollectEdges()
            {
                for (YBE edges = node.ME(); edges.O; edges.G())
                {
                    ABE edge = edges.PE;
                    bool atSource = (object)node == (object)edge.O;
                    MBE points = graph.IN(edge);
                    int count = points.Count;
                    RY first;
                    RY second;
                    if (atSource)
                    {
                        first = (RY)points.PE(0);
                        second = (RY)points.PE(1);
                    }
                    else
                    {
                        first = (RY)points.PE(count - 1);
                        second = (RY)points.PE(count - 2);
                    }
                    int side = GetSide(first, second);
                    if (side != -9)
                    {
                        sideEdges[side].M((object)edge);
                    }
                }
            }

            /// <summary>
            /// Same rule as MPC.GetSide, on this node's graph.
            /// </summary>
            private int GetSide(RY start, RY end)
            {
                if (Math.Abs(start.S - end.S) < Epsilon)
                {
                    double centerY = graph.BN(node) + graph.CN(node) / 2d;
                    return end.P <= centerY ? 0 : 1;
                }
                if (Math.Abs(start.P - end.P) < Epsilon)
                {
                    double centerX = graph.XC(node) + graph.SN(node) / 2d;
                    return end.S <= centerX ? 2 : 3;
                }
                return -9;
            }

            /// <summary>
            /// The largest side is the first index with the highest count and the smallest the last
            /// index with the lowest, so the two always differ; the other two go between them,
            /// larger count first. Counts [2, 5, 0, 3] give order [1, 3, 0, 2].
            /// </summary>
            private void ComputeOrder()
            {
                int maxCount = int.MinValue;
                int maxSide = -1;
                int minCount = int.MaxValue;
                int minSide = -1;
                for (int i = 0; i < 4; i++)
                {
                    if (sideEdges[i].Count > maxCount)
                    {
                        maxSide = i;
                        maxCount = sideEdges[i].Count;
                    }
                    if (sideEdges[i].Count <= minCount)
                    {
                        minSide = i;
                        minCount = sideEdges[i].Count;
                    }
                }
                order[0] = maxSide;
                order[3] = minSide;
                int[] middle = new int[2];
                for (int i = 0; i < 4; i++)
                {
                    if (i == minSide || i == maxSide)
                    {
                        continue;
                    }
                    // middle[0] ends as the larger remaining index and middle[1] as the smaller.
                    middle[1] = middle[0];
                    middle[0] = i;
                }
                if (sideEdges[middle[0]].Count <= sideEdges[middle[1]].Count)
                {
                    order[1] = middle[1];
                    order[2] = middle[0];
                }
                else
                {
                    order[1] = middle[0];
                    order[2] = middle[1];
                }
            }

            /// <summary>
            /// Rewinds to the first side, as the second pass of K, Q and Z needs.
            /// </summary>
            public virtual void K()
            {
                index = 0;
            }

            /// <summary>
            /// Returns false once index reaches 4; R and L must not be called after that.
            /// </summary>
            public virtual bool T()
            {
                index++;
                return index >= 0 && index < 4;
            }

            /// <summary>
            /// Edges of the current side.
            /// </summary>
            [SpecialName]
            public virtual UBE R()
            {
                return sideEdges[order[index]];
            }

            /// <summary>
            /// Side index of the current side, used by RouteNodeSide to pick the channel list.
            /// </summary>
            [SpecialName]
            public virtual int L()
            {
                return order[index];
            }

            /// <summary>
            /// Codes 1, 2, 8 and 4 map to sides 0..3, as in the directions arrays; other codes
            /// return null.
            /// </summary>
            public virtual UBE S(sbyte direction)
            {
                switch (direction)
                {
                    case 1:
                        return sideEdges[0];
                    case 2:
                        return sideEdges[1];
                    case 8:
                        return sideEdges[2];
                    case 4:
                        return sideEdges[3];
                    default:
                        return null;
                }
            }

            /// <summary>
            /// Debug text with the node, the side order and the current index.
            /// </summary>
            public override string ToString()
            {
                StringBuilder text = new StringBuilder();
                text.Append("[n: ").Append((object)node);
                text.Append("; sequence = (");
                for (int i = 0; i < 3; i++)
                {
                    text.Append(order[i]).Append(", ");
                }
                text.Append(order[3]).Append(")");
                text.Append("; currIndex = ").Append(index).Append("]");
                return text.ToString();
            }
        }

        /// <summary>
        /// Data of one assignment-graph slot: btm true marks a crossing whose item is an IPC, false
        /// an edge end whose item is the edge. next chains slots of the same kind in order, and bts
        /// is the crossing's free length or the edge's required length.
        /// </summary>
        internal class APC
        {
            public bool btm;
            private object item;
            private int counter;
            private int value;
            private object next;
            private UBE edges;
            internal double bts;

            public APC()
            {
            }

            [SpecialName]
            public virtual object R()
            {
                return item;
            }

            [SpecialName]
            public virtual void P(object newItem)
            {
                item = newItem;
            }

            [SpecialName]
            public virtual int T()
            {
                return counter;
            }

            [SpecialName]
            public virtual void P(int newCounter)
            {
                counter = newCounter;
            }

            public virtual void F()
            {
                counter--;
            }

            [SpecialName]
            public virtual int V()
            {
                return value;
            }

            [SpecialName]
            public virtual void S(int newValue)
            {
                value = newValue;
            }

            [SpecialName]
            public virtual object S()
            {
                return next;
            }

            [SpecialName]
            public virtual void S(object newNext)
            {
                next = newNext;
            }

            public virtual void S(ABE edge)
            {
                if (edges == null)
                {
                    edges = new UBE();
                }
                edges.M((object)edge);
            }

            [SpecialName]
            public virtual YBE P()
            {
                if (edges != null)
                {
                    return edges.DS();
                }
                return null;
            }

            [SpecialName]
            public virtual double L()
            {
                return bts;
            }

            [SpecialName]
            public virtual void S(double newLength)
            {
                bts = newLength;
            }

            /// <summary>
            /// Writes the edges added with S(ABE) to standard output.
            /// </summary>
            public virtual void K()
            {
                if (edges == null)
                {
                    Console.Out.WriteLine("  no real edges here");
                    return;
                }
                for (YBE cursor = edges.DS(); cursor.O; cursor.G())
                {
                    Console.Out.WriteLine("  dec.edge() = " + cursor.PE);
                }
            }
        }

        /// <summary>
        /// A crossing position: S is the channel and P the coordinate across it where an edge end
        /// would be placed.
        /// </summary>
        internal class IPC
        {
            public readonly KFC S;
            public readonly double P;

            internal IPC(KFC channel, double position)
            {
                S = channel;
                P = position;
            }
        }

        /// <summary>
        /// Order check for one step of AssignEdgeEnds: S loads the lengths of the unmatched edge
        /// slots after a given edge slot, and P adds the unmatched crossings after a chosen
        /// crossing and tests whether those crossings can serve those edges.
        /// </summary>
        internal class ZPC
        {
            /// <summary>
            /// Sorted QPC list filled with the same P and L helpers as demands.
            /// </summary>
            private MBE pathDemands;
            private readonly MPC owner;

            public ZPC(MPC owner)
            {
                this.owner = owner;
                pathDemands = new MBE();
            }

            /// <summary>
            /// Crossing slots are ignored; the chain is followed through APC.S() until null,
            /// skipping the start slot itself.
            /// </summary>
            public virtual void S(KSE node)
            {
                APC data = (APC)owner.nodeData.Q(node);
                if (data.btm)
                {
                    return;
                }
                while (true)
                {
                    node = (KSE)data.S();
                    if (node == null)
                    {
                        break;
                    }
                    data = (APC)owner.nodeData.Q(node);
                    if (!owner.doneNodes.M(node))
                    {
                        owner.P(pathDemands, data.bts);
                    }
                }
            }

            /// <summary>
            /// Returns false for an edge slot; otherwise counts each unmatched crossing after node
            /// into pathDemands and runs IsFeasible.
            /// </summary>
            public virtual bool P(KSE node)
            {
                APC data = (APC)owner.nodeData.Q(node);
                if (!data.btm)
                {
                    return false;
                }
                while (true)
                {
                    node = (KSE)data.S();
                    if (node == null)
                    {
                        break;
                    }
                    data = (APC)owner.nodeData.Q(node);
                    if (!owner.doneNodes.M(node))
                    {
                        owner.L(pathDemands, data.bts);
                    }
                }
                return IsFeasible();
            }

            /// <summary>
            /// Same test as HasCapacity without a hypothetical pair: from the largest length down,
            /// the crossings counted for each length must cover every edge needing at least that
            /// length and the entry's own count. (10, P 2, L 1) and (30, P 0, L 1) fail at 30,
            /// where no crossing is long enough.
            /// </summary>
            private bool IsFeasible()
            {
                bool result = true;
                int total = 0;
                JU cursor = pathDemands.JE();
                cursor.EE();
                while (cursor.O && result)
                {
                    QPC entry = (QPC)cursor.SE;
                    total += entry.L;
                    if (entry.L > 0 && entry.P < total)
                    {
                        result = false;
                    }
                    if (entry.P < entry.L)
                    {
                        result = false;
                    }
                    cursor.W();
                }
                return result;
            }
        }

        /// <summary>
        /// Entry of a demands list: S is a length, L the number of edge ends needing exactly that
        /// length and P the number of crossings long enough for it.
        /// </summary>
        internal class QPC
        {
            internal double S;
            internal int P;
            internal int L;

            internal QPC(double position, int demand, int count)
            {
                S = position;
                P = demand;
                L = count;
            }
        }
    }
}
