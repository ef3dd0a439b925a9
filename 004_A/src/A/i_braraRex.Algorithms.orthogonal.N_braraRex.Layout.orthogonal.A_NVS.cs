/*
 * Routes a set of edges around a node with orthogonal segments. The constructor keeps each edge
 * whose BE flag is set. T files each one under the info of its O node and places its free ends
 * into lanes on the sides their ports face. L(KSE) calls L on those lanes, and R turns lane values
 * into port points and bends appended to each edge's path. Sides are indices 0 to 3 matching
 * DeltaX and DeltaY, and the turn (4 + targetSide - sourceSide) & 3 picks which lanes are used and
 * how many corner bends the route gets.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace A
{
    internal class NVS
    {
        /// <summary>
        /// Unit step for each side index: 0 moves y by -1, 1 moves x by +1, 2 moves y by +1 and 3
        /// moves x by -1. Odd sides therefore shift x and even sides shift y, which R relies on
        /// when it snaps coordinates and places corners.
        /// </summary>
        private static readonly double[] DeltaX = new double[]{0, 1, 0, -1};
        private static readonly double[] DeltaY = new double[]{-1, 0, 1, 0};
        private FZE graph;
        private UBE edges;
        private IVC nodeInfos;
        private LLS layout;
        private double spacing = 20;
        private IComparer comparer;
        private double offset;

        public NVS(FZE S, LLS P)
        {
            // The comparer resolves ports through this instance's S(ABE) and P(ABE), which read
            // graph, so sorting only works before S() clears graph.
            comparer = new NVS.CVS(this);
            layout = P;
            graph = S;
            edges = new UBE();
            nodeInfos = new VAC();
            YBE yBE = S.ZS();
            
            // The edge list is fixed here, and P, L, T and the comparer all walk this same list.
            while (yBE.O)
            {
                if (yBE.PE.BE)
                {
                    edges.EE(yBE.PE);
                }
                yBE.G();
            }
        }

        [SpecialName]
        public virtual void P(double S)
        {
            spacing = S;
        }

        /// <summary>
        /// True when the constructor found at least one edge to route.
        /// </summary>
        [SpecialName]
        public virtual bool K()
        {
            return edges.Count > 0;
        }

        public virtual void P()
        {
            for (QEE qEE = edges.LE; qEE != null; qEE = qEE.T())
            {
                graph.YE((ABE) qEE.K);
            }
        }

        public virtual void L()
        {
            for (QEE qEE = edges.LE; qEE != null; qEE = qEE.T())
            {
                graph.OE((ABE) qEE.K);
                graph.ZC(qEE.K).V();
            }
        }

        /// <summary>
        /// Drops the references to graph, edges, node infos and layout. Any later call that reaches
        /// them throws a NullReferenceException.
        /// </summary>
        public virtual void S()
        {
            graph = null;
            edges = null;
            nodeInfos = null;
            layout = null;
        }

        /// <summary>
        /// Creates the node's info lazily from graph.IC and caches it, so repeated calls return the
        /// same instance. R only visits nodes that already have one.
        /// </summary>
        public virtual LLS.ELS S(KSE S)
        {
            LLS.ELS eLS = (LLS.ELS) nodeInfos.M(S);
            if (eLS == null)
            {
                eLS = new LLS.ELS(graph.IC(S));
                nodeInfos.D(S, eLS);
            }
            return eLS;
        }

        /// <summary>
        /// True only once S(KSE) has created info for the node, which T does for each edge's O
        /// node.
        /// </summary>
        public virtual bool P(KSE S)
        {
            return nodeInfos.Q(S);
        }

        /// <summary>
        /// Registers each edge in adv of its O node. Each end whose port is not fixed (D false)
        /// also goes into one lane of that end's side. Turn 0 uses K for both ends, turns 1 and 2
        /// put the source in R and the target in L, and turn 3 swaps this to L and R. Example:
        /// source side 1 and target side 2 give (4 + 2 - 1) &amp; 3 = 1, so the source goes to R(1)
        /// and the target to L(2). R later picks the same lanes for free ends.
        /// </summary>
        public virtual void T()
        {
            for (QEE qEE = edges.LE; qEE != null; qEE = qEE.T())
            {
                ABE edge = (ABE) qEE.K;
                LLS.ELS info = S(edge.O);
                info.adv.M(edge);
                RHE sourcePort = S(edge);
                RHE targetPort = P(edge);
                bool sourceFree = !sourcePort.D;
                bool targetFree = !targetPort.D;
                int sourceSide = LLS.S((sbyte) sourcePort.J, 2);
                int targetSide = LLS.S((sbyte) targetPort.J, 0);
                // & binds looser than + and -, so this is (4 + t - s) & 3. The added 4 keeps the
                // operand between 1 and 7 before masking, giving a turn in 0..3.
                int turn = 4 + targetSide - sourceSide & 3;
                if (sourceFree)
                {
                    switch (turn)
                    {
                        case 0:
                        {
                            info.K(sourceSide).M.M(edge);
                            break;
                        }
                        case 1:
                        case 2:
                        {
                            info.R(sourceSide).M.M(edge);
                            break;
                        }
                        case 3:
                        {
                            info.L(sourceSide).M.M(edge);
                            break;
                        }
                    }
                }
                if (targetFree)
                {
                    switch (turn)
                    {
                        case 0:
                        {
                            info.K(targetSide).M.M(edge);
                            break;
                        }
                        case 1:
                        case 2:
                        {
                            info.L(targetSide).M.M(edge);
                            break;
                        }
                        case 3:
                        {
                            info.R(targetSide).M.M(edge);
                            break;
                        }
                    }
                }
                // adv is sorted with CVS after each edge is added, so L(KSE) and R visit a node's
                // edges in comparer order.
                info.adv.XE(comparer);
            }
        }

        /// <summary>
        /// For each of the node's edges, in adv order, calls L on the same lanes R later takes bend
        /// distances from in that turn case. Turn 2 also calls info.S on the side after the source
        /// side, where R places the two corner bends.
        /// </summary>
        public virtual void L(KSE S)
        {
            LLS.ELS info = this.S(S);
            for (QEE qEE = info.adv.LE; qEE != null; qEE = qEE.T())
            {
                ABE edge = (ABE) qEE.K;
                RHE sourcePort = this.S(edge);
                RHE targetPort = P(edge);
                int sourceSide = LLS.S((sbyte) sourcePort.J, 2);
                int targetSide = LLS.S((sbyte) targetPort.J, 0);
                int turn = 4 + targetSide - sourceSide & 3;
                switch (turn)
                {
                    case 0:
                    {
                        info.K(sourceSide).L();
                        break;
                    }
                    case 1:
                    {
                        info.R(sourceSide).L();
                        info.L(targetSide).L();
                        break;
                    }
                    case 2:
                    {
                        info.R(sourceSide).L();
                        // Parsed as (sourceSide + 1) & 3, so side 3 wraps to 0.
                        info.S(sourceSide + 1 & 3);
                        info.L(targetSide).L();
                        break;
                    }
                    case 3:
                    {
                        info.L(sourceSide).L();
                        info.R(targetSide).L();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// For each node with info, refreshes the info from graph.IC and calls info.S() before
        /// routing. Each edge of the node then gets a source point, a target point and an outward
        /// bend from each. Between the bends it gets zero corners for turn 0, one for turns 1 and
        /// 3, and two for turn 2. All these points are appended to the edge's path from graph.ZC.
        /// </summary>
        public virtual void R()
        {
            for (REE nodes = graph.IS(); nodes.O; nodes.G())
            {
                KSE node = nodes.RE;
                if (!P(node))
                {
                    continue;
                }
                LLS.ELS info = S(node);
                info.S(graph.IC(node));
                info.S();
                // One bend list is reused for every edge, so it is cleared at the start of each
                // iteration.
                MBE bends = new MBE();
                for (QEE qEE = info.adv.LE; qEE != null; qEE = qEE.T())
                {
                    ABE edge = (ABE) qEE.K;
                    bends.Clear();
                    RHE sourcePort = S(edge);
                    RHE targetPort = P(edge);
                    int sourceSide = LLS.S((sbyte) sourcePort.J, 2);
                    int targetSide = LLS.S((sbyte) targetPort.J, 0);
                    RY sourcePoint;
                    RY targetPoint;
                    RY sourceBend = null;
                    RY targetBend = null;
                    int turn = 4 + targetSide - sourceSide & 3;

                    // Fixed source port: the point from graph.YN keeps its coordinate along the
                    // side, and the coordinate across the side comes from lane K. Even sides take
                    // y from aea, and odd sides take x from aeb.
                    if (sourcePort.D)
                    {
                        sourcePoint = graph.YN(edge);
                        if ((sourceSide & 1) != 1)
                        {
                            sourcePoint = new RY(sourcePoint.S, info.K(sourceSide).aea);
                        }
                        else
                        {
                            sourcePoint = new RY(info.K(sourceSide).aeb, sourcePoint.P);
                        }
                    }
                    else
                    {
                        // Free source port: the lane is chosen exactly as T filed the edge, and
                        // the point taken from it is stored back with graph.GN.
                        LLS.SLS sourceLane;
                        switch (turn)
                        {
                            case 0:
                                sourceLane = info.K(sourceSide);
                                break;
                            case 3:
                                sourceLane = info.L(sourceSide);
                                break;
                            default:
                                sourceLane = info.R(sourceSide);
                                break;
                        }
                        sourcePoint = sourceLane.P(sourceLane.S(), 0);
                        graph.GN(edge, sourcePoint);
                    }

                    // Target end follows the same rules as the source end, but its free point is
                    // stored with graph.WN and turn 3 uses lane R.
                    if (targetPort.D)
                    {
                        targetPoint = graph.ON(edge);
                        if ((targetSide & 1) != 1)
                        {
                            targetPoint = new RY(targetPoint.S, info.K(targetSide).aea);
                        }
                        else
                        {
                            targetPoint = new RY(info.K(targetSide).aeb, targetPoint.P);
                        }
                    }
                    else
                    {
                        LLS.SLS targetLane;
                        switch (turn)
                        {
                            case 0:
                                targetLane = info.K(targetSide);
                                break;
                            case 3:
                                targetLane = info.R(targetSide);
                                break;
                            default:
                                targetLane = info.L(targetSide);
                                break;
                        }
                        targetPoint = targetLane.P(targetLane.S(), 0);
                        graph.WN(edge, targetPoint);
                    }

                    switch (turn)
                    {
                        // Both ends face the same side. One distance from K(sourceSide) offsets
                        // both bends equally, so the segment joining them runs parallel to that
                        // side, and the same distance is passed to lane.F.
                        case 0:
                        {
                            LLS.SLS lane = info.K(sourceSide);
                            double distance = lane.L();
                            lane.F(distance);
                            sourceBend = Offset(sourcePoint, sourceSide, distance);
                            targetBend = Offset(targetPoint, targetSide, distance);
                            break;
                        }
                        // The corner joins the two outward bends. Example: source (10, 5) on side
                        // 1 with distance 4 gives sourceBend (14, 5), and target (3, 20) on side 2
                        // with distance 6 gives targetBend (3, 26). Since the source side is odd,
                        // the corner is (14, 26).
                        case 1:
                        {
                            sourceBend = Offset(sourcePoint, sourceSide, info.R(sourceSide).L());
                            targetBend = Offset(targetPoint, targetSide, info.L(targetSide).L());
                            if ((sourceSide & 1) != 0)
                            {
                                bends.M(new RY(sourceBend.S, targetBend.P));
                            }
                            else
                            {
                                bends.M(new RY(targetBend.S, sourceBend.P));
                            }
                            break;
                        }
                        // Opposite sides: two corners run along the middle side (sourceSide + 1) &
                        // 3. Their shared coordinate comes from middleLane using
                        // info.S(middleSide). An odd middle side fixes x for both corners, and an
                        // even one fixes y.
                        case 2:
                        {
                            sourceBend = Offset(sourcePoint, sourceSide, info.R(sourceSide).L());
                            targetBend = Offset(targetPoint, targetSide, info.L(targetSide).L());
                            int middleSide = sourceSide + 1 & 3;
                            LLS.SLS middleLane = info.L(middleSide);
                            double middleExtent = info.S(middleSide);
                            if ((middleSide & 1) != 0)
                            {
                                double x = middleLane.F(0, middleExtent);
                                bends.M(new RY(x, sourceBend.P));
                                bends.M(new RY(x, targetBend.P));
                            }
                            else
                            {
                                double y = middleLane.K(0, middleExtent);
                                bends.M(new RY(sourceBend.S, y));
                                bends.M(new RY(targetBend.S, y));
                            }
                            break;
                        }
                        // Same corner rule as turn 1, with the lanes swapped: L for the source and
                        // R for the target.
                        case 3:
                        {
                            sourceBend = Offset(sourcePoint, sourceSide, info.L(sourceSide).L());
                            targetBend = Offset(targetPoint, targetSide, info.R(targetSide).L());
                            if ((sourceSide & 1) != 0)
                            {
                                bends.M(new RY(sourceBend.S, targetBend.P));
                            }
                            else
                            {
                                bends.M(new RY(targetBend.S, sourceBend.P));
                            }
                            break;
                        }
                    }

                    // sourceBend and targetBend are added around the corners by V and I, and the
                    // list is then copied point by point into the path.
                    bends.V(sourceBend);
                    bends.I(targetBend);
                    NQE path = graph.ZC(edge);
                    for (QEE point = bends.LE; point != null; point = point.T())
                    {
                        RY rY = (RY) point.K;
                        path.F(rY.S, rY.P);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the point by distance along the side given by direction. An index outside 0..3
        /// throws IndexOutOfRangeException. Example: (10, 5), side 3, distance 4 gives (6, 5).
        /// </summary>
        private static RY Offset(RY point, int direction, double distance)
        {
            return new RY(point.S + DeltaX[direction] * distance, point.P + DeltaY[direction] * distance);
        }

        /// <summary>
        /// Source port of an edge: its own source constraint, unless that is missing or has W set.
        /// Otherwise it is derived from the target constraint: none or W gives North, then H gives
        /// West, G North, U East and O South, checked in that order. A target constraint with none
        /// of these flags makes it return the source constraint read first, which can be null or
        /// have W set.
        /// </summary>
        internal virtual RHE S(ABE S)
        {
            OBE sourceMap = graph.RE(VHE.S);
            RHE constraint = null;
            if (sourceMap != null)
            {
                constraint = (RHE) sourceMap.Q(S);
            }
            if (constraint != null && !constraint.W)
            {
                return constraint;
            }
            OBE targetMap = graph.RE(VHE.P);
            if (targetMap == null)
            {
                return RHE.PE(DME.North);
            }
            RHE opposite = (RHE) targetMap.Q(S);
            if (opposite == null || opposite.W)
            {
                return RHE.PE(DME.North);
            }
            if (opposite.H)
            {
                return RHE.PE(DME.West);
            }
            if (opposite.G)
            {
                return RHE.PE(DME.North);
            }
            if (opposite.U)
            {
                return RHE.PE(DME.East);
            }
            if (opposite.O)
            {
                return RHE.PE(DME.South);
            }
            return constraint;
        }

        /// <summary>
        /// Target port, built the same way from the other map. None or W gives West, and H, G, U
        /// and O give West, North, East and South. The fallthrough returns the target constraint
        /// read first, possibly null or with W set.
        /// </summary>
        internal virtual RHE P(ABE S)
        {
            OBE targetMap = graph.RE(VHE.P);
            RHE constraint = null;
            if (targetMap != null)
            {
                constraint = (RHE) targetMap.Q(S);
            }
            if (constraint != null && !constraint.W)
            {
                return constraint;
            }
            OBE sourceMap = graph.RE(VHE.S);
            if (sourceMap == null)
            {
                return RHE.PE(DME.West);
            }
            RHE opposite = (RHE) sourceMap.Q(S);
            if (opposite == null || opposite.W)
            {
                return RHE.PE(DME.West);
            }
            if (opposite.H)
            {
                return RHE.PE(DME.West);
            }
            if (opposite.G)
            {
                return RHE.PE(DME.North);
            }
            if (opposite.U)
            {
                return RHE.PE(DME.East);
            }
            if (opposite.O)
            {
                return RHE.PE(DME.South);
            }
            return constraint;
        }

        [SpecialName]
        public virtual void S(double S)
        {
            offset = S;
        }

        /// <summary>
        /// Orders one node's edges by the turn between their port sides, resolved through the
        /// owner's S(ABE) and P(ABE), then by source side index. Every result comes from TLE.I.
        /// </summary>
        internal sealed class CVS : IComparer
        {
            internal int[] S;
            private readonly NVS owner;

            public CVS(NVS S)
            {
                owner = S;
                // Maps turn to rank as {0, 0, 1, 0}, so a turn-2 edge sorts after every other
                // turn, while turns 0, 1 and 3 tie and fall back to source side.
                int[] order = new int[4];
                order[2] = 1;
                this.S = order;
            }

            public int Compare(object o1, object o2)
            {
                RHE sourcePort1 = owner.S((ABE) o1);
                RHE sourcePort2 = owner.S((ABE) o2);
                RHE targetPort1 = owner.P((ABE) o1);
                RHE targetPort2 = owner.P((ABE) o2);
                int sourceSide1 = LLS.S((sbyte) sourcePort1.J, 2);
                int sourceSide2 = LLS.S((sbyte) sourcePort2.J, 2);
                int targetSide1 = LLS.S((sbyte) targetPort1.J, 0);
                int targetSide2 = LLS.S((sbyte) targetPort2.J, 0);
                int turn1 = 4 + targetSide1 - sourceSide1 & 3;
                int turn2 = 4 + targetSide2 - sourceSide2 & 3;
                if (turn1 == 2 && turn2 == 2)
                {
                    // Two turn-2 edges compare by the smaller of their two side indices, with the
                    // arguments swapped relative to the other comparisons, which reverses that
                    // order.
                    return TLE.I(Math.Min(sourceSide2, targetSide2), Math.Min(sourceSide1, targetSide1));
                }
                turn1 = S[turn1];
                turn2 = S[turn2];
                if (turn1 != turn2)
                {
                    return TLE.I(turn1, turn2);
                }
                return TLE.I(sourceSide1, sourceSide2);
            }
        }
    }
}
