/*
 * Computes bend points for the selfloops of one node and writes them into the layouts of those
 * edges. A public D overload collects the loops into pooled HAE records, each holding the edge and
 * the side indices of its two ends. RouteSelfloops then builds one KKS per node side, seeds each
 * with a distance and an obstacle profile, and has RegisterLoops announce every interval a loop
 * lays along a side. After SE runs on each side, it asks the sides for distances while
 * CreateOrthogonalPath or CreateOctilinearPath turns each loop into points. Per-edge values come
 * from data maps keyed by the static keys, with constructor defaults otherwise.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

namespace A
{
    /// <summary>
    /// Finds selfloop routes for nodes which enable a comfortable edge routing for multiple
    /// loops, which is balanced with respect to existing edge directions and space.
    /// </summary>
    public class UAE
    {
        /// <summary>
        /// Pool of HAE records shared by all calls. A call overwrites entries from index 0 up to
        /// the number of loops it finds, and appends new records through M only when the pool is
        /// shorter. Entries past that count may still hold loops of an earlier node.
        /// </summary>
        private DBE portInfoPool;
        /// <summary>
        /// Array replaced by RouteSelfloops before any loop is read. Only its first portCount
        /// entries belong to the node being routed.
        /// </summary>
        private UAE.HAE[] portInfos;
        /// <summary>
        /// Fallbacks J, O and G use when the graph has no map for keys F, V or I. W derives its own
        /// fallback from all three.
        /// </summary>
        private double defaultFirstSegmentLength;
        private double defaultLastSegmentLength;
        private double defaultEdgeDistance;

        /// <summary>
        /// Creates a new SelfloopCalculator instance.
        /// </summary>
        /// <param name="minSegmentLength">The default minimum length of the first and last segments of a loop.</param>
        /// <param name="minEdgeDistance">The default minimum distance between edges.</param>
        public UAE(double minSegmentLength, double minEdgeDistance)
        {
            // Pool and array both start with room for 60 entries. The pool grows through M when a
            // node has more loops than it holds.
            portInfoPool = new IES(60);
            portInfos = new UAE.HAE[60];
            defaultEdgeDistance = minEdgeDistance;
            // A single value serves as both the first and the last segment default, so the two
            // differ only when maps keyed by F and V are present.
            defaultFirstSegmentLength = defaultLastSegmentLength = minSegmentLength;
        }

        /// <summary>
        /// Turns a diagonal length into its step along each axis: a diagonal of 10 spans about 7.07
        /// in each direction.
        /// </summary>
        private static readonly double Sqrt2 = Math.Sqrt(2);

        /// <summary>
        /// Key for the per-node map W reads. The keys below are read per edge by H, U, J, O and G,
        /// each through graph.RE.
        /// </summary>
        public static readonly object T = "y.layout.hierarchic.incremental.SelfloopCalculator.MINIMUM_NODE_DISTANCE_DPKEY";

        /// <summary>
        /// Key read by H. Without a map for it, every loop is routed orthogonally.
        /// </summary>
        public static readonly object R = "y.layout.hierarchic.incremental.SelfloopCalculator.IS_OCTILINEAR_DPKEY";

        /// <summary>
        /// Key read by U. Its value sizes the diagonal terms in RegisterLoops.
        /// </summary>
        public static readonly object K = "y.layout.hierarchic.incremental.SelfloopCalculator.MINIMUM_OCTILINEAR_SEGMENT_LENGTH_DPKEY";

        /// <summary>
        /// Key read by J for the first segment minimum.
        /// </summary>
        public static readonly object F = "y.layout.hierarchic.incremental.SelfloopCalculator.MINIMUM_FIRST_SEGMENT_LENGTH_DPKEY";

        /// <summary>
        /// Key read by O for the last segment minimum.
        /// </summary>
        public static readonly object V = "y.layout.hierarchic.incremental.SelfloopCalculator.MINIMUM_LAST_SEGMENT_LENGTH_DPKEY";

        /// <summary>
        /// Key read by G for the distance between edges.
        /// </summary>
        public static readonly object I = "y.layout.hierarchic.incremental.SelfloopCalculator.MINIMUM_EDGE_DISTANCE_DPKEY";

        /// <summary>
        /// Routes all selfloops at the given node, using the given port constraints to determine
        /// the sides at which the loops leave and enter the node.
        /// </summary>
        public virtual void D(FZE graph, KSE node, OBE sourcePortConstraints, OBE targetPortConstraints)
        {
            int count = 0;
            // Walks the node's edge chain through AE and SE. Only edges whose BE flag is set are
            // taken as loops, so the loop count can be smaller than the chain length.
            for (ABE edge = node.AE; edge != null; edge = edge.SE)
            {
                if (edge.BE)
                {
                    UAE.HAE info;
                    // Reuses the pooled record at index count when one exists. Repeated calls
                    // therefore allocate only when a node has more loops than any node before it.
                    if (portInfoPool.Count > count)
                    {
                        info = (UAE.HAE)portInfoPool.NS(count);
                    }
                    else
                    {
                        info = new UAE.HAE();
                        portInfoPool.M(info);
                    }
                    info.S = edge;
                    // The side indices come from each end's port constraint through HLS.S, with 3
                    // passed as fallback for the source and 0 for the target. They must lie in
                    // 0..3, because later code indexes the four-element side array with them
                    // directly.
                    info.P = HLS.S((RHE)sourcePortConstraints.Q(edge), 3);
                    info.L = HLS.S((RHE)targetPortConstraints.Q(edge), 0);
                    count++;
                }
            }
            // A node without selected loops returns here without touching the sides or any edge
            // layout.
            if (count > 0)
            {
                RouteSelfloops(graph, node, count, null);
            }
        }

        /// <summary>
        /// Routes the selfloops of the given list at the given node.
        /// </summary>
        public virtual void D(FZE graph, KSE node, MBE edges, OBE sourcePortConstraints, OBE targetPortConstraints)
        {
            // Starts the cell walk at the list's first cell and passes no side profiles, so every
            // side keeps only its default obstacle profile.
            D(graph, node, edges.LE, sourcePortConstraints, targetPortConstraints, null);
        }

        /// <summary>
        /// Walks the linked cells from the given one through T. Each cell's K must hold an edge,
        /// since it is cast to ABE without a check.
        /// </summary>
        internal virtual void D(FZE graph, KSE node, QEE cell, OBE sourcePortConstraints, OBE targetPortConstraints, QU[] sideProfiles)
        {
            int count = 0;
            for (; cell != null; cell = cell.T())
            {
                ABE edge = (ABE)cell.K;
                if (edge.BE)
                {
                    UAE.HAE info;
                    if (portInfoPool.Count > count)
                    {
                        info = (UAE.HAE)portInfoPool.NS(count);
                    }
                    else
                    {
                        info = new UAE.HAE();
                        portInfoPool.M(info);
                    }
                    info.S = edge;
                    // Unlike the first overload, a missing constraint map gives side 3 to both
                    // ends. That makes (4 + 3 - 3) & 3 = 0, so such loops start and end on side 3.
                    info.P = sourcePortConstraints == null ? 3 : HLS.S((RHE)sourcePortConstraints.Q(edge), 3);
                    info.L = targetPortConstraints == null ? 3 : HLS.S((RHE)targetPortConstraints.Q(edge), 0);
                    count++;
                }
            }
            if (count > 0)
            {
                RouteSelfloops(graph, node, count, sideProfiles);
            }
        }

        /// <summary>
        /// Calculates and applies the routes of the collected selfloops of the given node.
        /// The optional side profiles describe the space already occupied around each side of the node.
        /// </summary>
        private void RouteSelfloops(FZE graph, KSE node, int portCount, QU[] sideProfiles)
        {
            // The array returned by GE, given the current one, replaces portInfos. The loops below
            // read only indices 0 through portCount - 1.
            portInfos = (UAE.HAE[])((DES)portInfoPool).GE(portInfos);
            FQE bounds = graph.IC(node);
            // gap is passed unchanged to every interval registration in RegisterLoops.
            double gap = 1;
            // Base distance from the node, taken from the T-keyed map or W's fallback. Each side
            // adds its own value from CJE.Z to it.
            double nodeDistance = W(graph, node);
            KKS[] sides = new KKS[4];
            for (int side = 0; side < 4; side++)
            {
                sides[side] = new KKS();
                // Default obstacle profile spans the whole double range with value 0. A given side
                // profile is merged into it after being mapped into that side's own frame.
                QU obstacles = new QU(double.MinValue, double.MaxValue, 0);
                // Side profiles are optional per side: a null array, an array shorter than the
                // side index or a null element leaves that side with only the default profile.
                if (sideProfiles != null && sideProfiles.Length > side && sideProfiles[side] != null)
                {
                    QU profile = sideProfiles[side];
                    QU rotated = new QU(double.MinValue, double.MaxValue, 0);
                    CJE halo = CJE.Z(graph, node);
                    switch (side)
                    {
                        case 0:
                            sides[side].T(nodeDistance + halo.L);
                            // Shifts the given profile by minus half of bounds.F before reading
                            // it, and by the same amount with opposite sign afterwards, so the
                            // caller's profile is handed back with the shift it came with. For
                            // side 0 the third value of each entry enters negated.
                            profile.M(-bounds.F * 0.5);
                            for (QU.ZU entry = profile.RE(); entry != null; entry = entry.F())
                            {
                                rotated.I(profile.CE(entry), profile.LE(entry), -profile.SE(entry));
                            }
                            profile.M(bounds.F * 0.5);
                            break;
                        case 1:
                            sides[side].T(nodeDistance + halo.K);
                            // Side 1 applies M with minus half of bounds.V and then Q with minus
                            // bounds.F. After copying, it undoes both in the opposite order.
                            // Entries keep their sign.
                            profile.M(-bounds.V * 0.5);
                            profile.Q(-bounds.F);
                            for (QU.ZU entry = profile.RE(); entry != null; entry = entry.F())
                            {
                                rotated.I(profile.CE(entry), profile.LE(entry), profile.SE(entry));
                            }
                            profile.Q(bounds.F);
                            profile.M(bounds.V * 0.5);
                            break;
                        case 2:
                            sides[side].T(nodeDistance + halo.R);
                            profile.M(-bounds.F * 0.5);
                            // Side 2 negates and swaps the first two values of each entry, so a
                            // pair (2, 5) enters as (-5, -2) with the smaller value still first.
                            // This matches the negated offsets RegisterLoops uses for this side.
                            profile.Q(-bounds.V);
                            for (QU.ZU entry = profile.RE(); entry != null; entry = entry.F())
                            {
                                rotated.I(-profile.LE(entry), -profile.CE(entry), profile.SE(entry));
                            }
                            profile.Q(bounds.V);
                            profile.M(bounds.F * 0.5);
                            break;
                        case 3:
                            sides[side].T(nodeDistance + halo.T);
                            profile.M(-bounds.V * 0.5);
                            // Side 3 also negates and swaps the first two values, and additionally
                            // negates the third, like side 0.
                            for (QU.ZU entry = profile.RE(); entry != null; entry = entry.F())
                            {
                                rotated.I(-profile.LE(entry), -profile.CE(entry), -profile.SE(entry));
                            }
                            profile.M(bounds.V * 0.5);
                            break;
                    }
                    // Merges the mapped entries into the default profile through BE.
                    obstacles.BE(rotated);
                }
                // Every side receives a profile through P, whether or not a side profile was given
                // for it.
                sides[side].P(obstacles);
            }

            // All loops are registered on all four sides before SE runs on any side. Only after
            // that do the path builders read distances through R or F, since a single loop may
            // take values from up to three sides.
            RegisterLoops(graph, portCount, bounds, sides, gap);
            for (int side = 0; side < 4; side++)
            {
                sides[side].SE();
            }

            for (int i = 0; i < portCount; i++)
            {
                UAE.HAE info = portInfos[i];
                NQE edgeLayout = graph.ZC(info.S);
                // V is called on the edge layout before the new points are appended through F.
                edgeLayout.V();
                // Difference of target and source side modulo 4, the same formula RegisterLoops
                // uses, so both agree on the case. Equal sides give 0; source 3 with target 0
                // gives (4 + 0 - 3) & 3 = 1; source 1 with target 3 gives 2; source 0 with target
                // 3 gives 7 & 3 = 3.
                int loopType = (4 + info.L - info.P) & 3;
                // The offsets from DN and JN are added to the middle of the node bounds when path
                // points are built.
                RY sourceOffset = graph.DN(info.S);
                RY targetOffset = graph.JN(info.S);
                MBE path;
                // H decides octilinear routing per edge, so loops at one node can mix both shapes
                // while sharing the same side registrations.
                if (H(graph, info.S))
                {
                    path = CreateOctilinearPath(bounds, sides, info, loopType, sourceOffset, targetOffset);
                }
                else
                {
                    path = CreateOrthogonalPath(bounds, sides, info, loopType, sourceOffset, targetOffset);
                }
                // Appends each point of the path in order to the edge layout.
                for (JU cursor = path.JE(); cursor.O; cursor.G())
                {
                    RY point = (RY)cursor.SE;
                    edgeLayout.F(point.S, point.P);
                }
            }
        }

        /// <summary>
        /// Registers the segments of all loops at the sides of the node they pass, together
        /// with the distances these segments require from the node.
        /// </summary>
        private void RegisterLoops(FZE graph, int portCount, FQE bounds, KKS[] sides, double gap)
        {
            // A distance far beyond the node, used to stretch intervals past the corners a loop
            // turns around. With bounds.F 30 and bounds.V 40 it is (40 + 50) * 4 = 360.
            double farDistance = (Math.Max(bounds.F, bounds.V) + 50) * 4;
            // WTS.S gives the edge order for this graph. Its S calls fill the positions array and
            // return the LY values the extension terms use.
            WTS edgeOrder = WTS.S((Graph)graph);
            for (int i = 0; i < portCount; i++)
            {
                UAE.HAE info = portInfos[i];
                int loopType = (4 + info.L - info.P) & 3;
                RY sourceOffset = graph.DN(info.S);
                RY targetOffset = graph.JN(info.S);
                bool octilinear = H(graph, info.S);
                double segmentLength = U(graph, info.S);
                // Per-axis step of a diagonal of segmentLength. When the graph has no K-keyed map,
                // U returns 0, so both diagonal values are 0 and the octilinear length terms
                // reduce to the segment minimums.
                double diagonalStep = segmentLength / Sqrt2;
                double diagonalLength = segmentLength;
                double edgeDistance = G(graph, info.S);
                double firstSegmentLength = J(graph, info.S);
                double lastSegmentLength = O(graph, info.S);
                double[] positions = new double[2];
                // Extra reach added to the extension terms only for octilinear loops.
                double diagonalOffset = octilinear ? diagonalStep : 0;
                // Each case registers one interval on every side the loop passes, giving the
                // interval's ends in that side's coordinate, and sets O on the returned entry to
                // the distance the segment needs. Across every loop type, intervals on sides 0 and
                // 2 take the edge-order positions and two edge distances. Intervals on sides 1 and
                // 3 use the shorter overload, and the first such side a loop reaches may have its
                // distance raised to at least extension.
                switch (loopType)
                {
                    case 0:
                    {
                        double from, to;
                        // Both ends lie on side P, so a single interval joins the two port
                        // offsets. Its required distance is the larger of the first and last
                        // segment minimums.
                        switch (info.P)
                        {
                            case 0:
                            default:
                                // Sides 0 and 2 use the S component of the offsets, sides 1 and 3
                                // the P component. Sides 2 and 3 negate them to match the mirrored
                                // profiles built in RouteSelfloops.
                                from = sourceOffset.S;
                                to = targetOffset.S;
                                // The last argument tells S whether the source lies before the
                                // target along the side. The filled positions are passed in
                                // swapped order for sides 0 and 3.
                                edgeOrder.S(graph, info.S, (sbyte)0, positions, true, sourceOffset.S < targetOffset.S);
                                sides[info.P].S(info, gap, edgeDistance, edgeDistance, positions[1], positions[0], from, true, to, true, octilinear, segmentLength).O = Math.Max(firstSegmentLength, lastSegmentLength);
                                break;
                            case 1:
                                from = sourceOffset.P;
                                to = targetOffset.P;
                                edgeOrder.S(graph, info.S, (sbyte)1, positions, false, sourceOffset.P < targetOffset.P);
                                sides[info.P].S(info, gap, edgeDistance, edgeDistance, positions[0], positions[1], from, true, to, true, octilinear, segmentLength).O = Math.Max(firstSegmentLength, lastSegmentLength);
                                break;
                            case 2:
                                from = -sourceOffset.S;
                                to = -targetOffset.S;
                                edgeOrder.S(graph, info.S, (sbyte)0, positions, true, sourceOffset.S < targetOffset.S);
                                sides[info.P].S(info, gap, edgeDistance, edgeDistance, positions[0], positions[1], from, true, to, true, octilinear, segmentLength).O = Math.Max(firstSegmentLength, lastSegmentLength);
                                break;
                            case 3:
                                from = -sourceOffset.P;
                                to = -targetOffset.P;
                                edgeOrder.S(graph, info.S, (sbyte)1, positions, false, sourceOffset.P < targetOffset.P);
                                sides[info.P].S(info, gap, edgeDistance, edgeDistance, positions[1], positions[0], from, true, to, true, octilinear, segmentLength).O = Math.Max(firstSegmentLength, lastSegmentLength);
                                break;
                        }
                        break;
                    }
                    case 1:
                    {
                        double sourceFrom, sourceTo, targetFrom, targetTo, extension, sourceLength, targetLength;
                        LY order;
                        // The target is the next side, (P + 1) & 3, for example source side 0 and
                        // target side 1.
                        switch (info.P)
                        {
                            case 0:
                            default:
                                sourceFrom = sourceOffset.S;
                                targetFrom = targetOffset.P;
                                // Each interval runs from its port offset to a point past the
                                // shared corner. With farDistance 360 and a target offset P of 5,
                                // sourceTo is 365.
                                sourceTo = farDistance + targetOffset.P;
                                targetTo = -farDistance + sourceOffset.S;
                                order = edgeOrder.S(graph, info.S, (sbyte)0, positions, true, true);
                                // For example, order.S 20, bounds.F 30, sourceFrom 10 and no
                                // diagonal give 20 - 15 + 10 = 15, clamped below at 0. The result
                                // raises the distance required on the target side.
                                extension = Math.Max(0, order.S - bounds.F * 0.5 + sourceFrom + diagonalOffset);
                                // When octilinear, the source segment must leave room for the
                                // diagonal around the corner. With segmentLength 10, bounds.V 20
                                // and a target offset P of -5, this is 7.07 + 10 - (10 - 5) =
                                // 12.07, used when larger than the first segment minimum.
                                sourceLength = octilinear ? Math.Max(firstSegmentLength, diagonalStep + diagonalLength - (bounds.V * 0.5 + targetOffset.P)) : firstSegmentLength;
                                sides[info.P].S(info, gap, edgeDistance, edgeDistance, positions[1], positions[0], sourceFrom, true, sourceTo, true, octilinear, segmentLength).O = sourceLength;
                                targetLength = octilinear ? Math.Max(lastSegmentLength, diagonalStep + diagonalLength - (bounds.F * 0.5 - sourceOffset.S)) : lastSegmentLength;
                                sides[info.L].S(info, gap, edgeDistance, targetFrom, true, targetTo, true, octilinear, segmentLength).O = Math.Max(targetLength, extension);
                                break;
                            case 1:
                                sourceFrom = sourceOffset.P;
                                targetFrom = -targetOffset.S;
                                sourceTo = farDistance - targetOffset.S;
                                targetTo = -farDistance + sourceOffset.P;
                                order = edgeOrder.S(graph, info.S, (sbyte)0, positions, true, false);
                                extension = Math.Max(0, order.S - bounds.F * 0.5 - targetFrom + diagonalOffset);
                                sourceLength = octilinear ? Math.Max(firstSegmentLength, diagonalStep + diagonalLength - (bounds.F * 0.5 - targetOffset.S)) : firstSegmentLength;
                                // For source side 1 the roles swap: the source interval uses the
                                // short overload and carries the extension, while the target
                                // interval on side 2 takes the positions.
                                sides[info.P].S(info, gap, edgeDistance, sourceFrom, true, sourceTo, true, octilinear, segmentLength).O = Math.Max(sourceLength, extension);
                                targetLength = octilinear ? Math.Max(lastSegmentLength, diagonalStep + diagonalLength - (bounds.V * 0.5 - sourceOffset.P)) : lastSegmentLength;
                                sides[info.L].S(info, gap, edgeDistance, edgeDistance, positions[0], positions[1], targetFrom, true, targetTo, true, octilinear, segmentLength).O = targetLength;
                                break;
                            case 2:
                                sourceFrom = -sourceOffset.S;
                                targetFrom = -targetOffset.P;
                                sourceTo = farDistance - targetOffset.P;
                                targetTo = -farDistance - sourceOffset.S;
                                order = edgeOrder.S(graph, info.S, (sbyte)0, positions, true, false);
                                extension = Math.Max(0, order.S - bounds.F * 0.5 + sourceFrom + diagonalOffset);
                                sourceLength = octilinear ? Math.Max(firstSegmentLength, diagonalStep + diagonalLength - (bounds.V * 0.5 - targetOffset.P)) : firstSegmentLength;
                                sides[info.P].S(info, gap, edgeDistance, edgeDistance, positions[0], positions[1], sourceFrom, true, sourceTo, true, octilinear, segmentLength).O = sourceLength;
                                targetLength = octilinear ? Math.Max(lastSegmentLength, diagonalStep + diagonalLength - (bounds.F * 0.5 + sourceOffset.S)) : lastSegmentLength;
                                sides[info.L].S(info, gap, edgeDistance, targetFrom, true, targetTo, true, octilinear, segmentLength).O = Math.Max(targetLength, extension);
                                break;
                            case 3:
                                sourceFrom = -sourceOffset.P;
                                targetFrom = targetOffset.S;
                                sourceTo = farDistance + targetOffset.S;
                                targetTo = -farDistance - sourceOffset.P;
                                order = edgeOrder.S(graph, info.S, (sbyte)0, positions, true, true);
                                extension = Math.Max(0, order.S - bounds.F * 0.5 - targetFrom + diagonalOffset);
                                sourceLength = octilinear ? Math.Max(firstSegmentLength, diagonalStep + diagonalLength - (bounds.F * 0.5 + targetOffset.S)) : firstSegmentLength;
                                sides[info.P].S(info, gap, edgeDistance, sourceFrom, true, sourceTo, true, octilinear, segmentLength).O = Math.Max(sourceLength, extension);
                                targetLength = octilinear ? Math.Max(lastSegmentLength, diagonalStep + diagonalLength - (bounds.V * 0.5 + sourceOffset.P)) : lastSegmentLength;
                                sides[info.L].S(info, gap, edgeDistance, edgeDistance, positions[1], positions[0], targetFrom, true, targetTo, true, octilinear, segmentLength).O = targetLength;
                                break;
                        }
                        break;
                    }
                    case 2:
                    {
                        double sourceFrom, middleFrom, middleTo, targetFrom, extension, sourceLength, middleLength, targetLength;
                        LY order, secondOrder;
                        // Second positions array for the target side. It is filled only for source
                        // sides 0 and 2, which make two edge-order calls.
                        double[] secondPositions = new double[2];
                        switch (info.P)
                        {
                            case 0:
                            default:
                                sourceFrom = sourceOffset.S;
                                targetFrom = -targetOffset.S;
                                // The middle interval spans side (P + 1) & 3 from far past one
                                // corner to far past the other. The outer intervals end at
                                // middleFrom + farDistance and middleTo - farDistance, which with
                                // farDistance 360 and a target offset S of 5 gives 715 for the
                                // source end.
                                middleFrom = farDistance - targetOffset.S;
                                middleTo = -farDistance + sourceOffset.S;
                                // Source sides 0 and 2 make two edge-order calls, with trailing
                                // values 2 and 1, and extension keeps the larger result. Source
                                // sides 1 and 3 make one call and take order.S minus bounds.F
                                // instead.
                                order = edgeOrder.S(graph, info.S, (sbyte)0, positions, true, true, (sbyte)2);
                                secondOrder = edgeOrder.S(graph, info.S, (sbyte)0, secondPositions, true, false, (sbyte)1);
                                extension = Math.Max(0, order.S - bounds.F * 0.5 + sourceFrom + diagonalOffset);
                                extension = Math.Max(extension, secondOrder.S - bounds.F * 0.5 - targetFrom + diagonalOffset);
                                // Octilinear outer segments need half of what diagonalLength
                                // exceeds bounds.V by. With segmentLength 50 and bounds.V 40 this
                                // is (50 - 40) * 0.5 = 5, used when larger than the first segment
                                // minimum.
                                sourceLength = octilinear ? Math.Max(firstSegmentLength, (diagonalLength - bounds.V) * 0.5) : firstSegmentLength;
                                sides[info.P].S(info, gap, edgeDistance, edgeDistance, positions[1], positions[0], sourceFrom, true, middleFrom + farDistance, true, octilinear, segmentLength).O = sourceLength;
                                // The middle segment minimum subtracts the larger of the two end
                                // offsets for source sides 0 and 1, and adds the smaller one for
                                // source sides 2 and 3.
                                middleLength = octilinear ? Math.Max(lastSegmentLength, diagonalStep + diagonalLength - (bounds.F * 0.5 - Math.Max(sourceOffset.S, targetOffset.S))) : lastSegmentLength;
                                sides[(info.P + 1) & 3].S(info, gap, edgeDistance, middleFrom, true, middleTo, true, octilinear, segmentLength).O = Math.Max(middleLength, extension);
                                targetLength = octilinear ? Math.Max(lastSegmentLength, (diagonalLength - bounds.V) * 0.5) : lastSegmentLength;
                                sides[info.L].S(info, gap, edgeDistance, edgeDistance, secondPositions[0], secondPositions[1], targetFrom, true, middleTo - farDistance, true, octilinear, segmentLength).O = targetLength;
                                break;
                            case 1:
                                sourceFrom = sourceOffset.P;
                                targetFrom = -targetOffset.P;
                                middleFrom = farDistance - targetOffset.P;
                                middleTo = -farDistance + sourceOffset.P;
                                order = edgeOrder.S(graph, info.S, (sbyte)0, positions, true, false);
                                // For example, order.S 50 and bounds.F 30 give an extension of 20.
                                // A negative difference is clamped to 0.
                                extension = Math.Max(0, order.S - bounds.F);
                                sourceLength = octilinear ? Math.Max(firstSegmentLength, (diagonalLength - bounds.F) * 0.5) : firstSegmentLength;
                                sides[info.P].S(info, gap, edgeDistance, sourceFrom, true, middleFrom + farDistance, true, octilinear, segmentLength).O = Math.Max(sourceLength, extension);
                                middleLength = octilinear ? Math.Max(lastSegmentLength, diagonalStep + diagonalLength - (bounds.V * 0.5 - Math.Max(sourceOffset.P, targetOffset.P))) : lastSegmentLength;
                                sides[(info.P + 1) & 3].S(info, gap, edgeDistance, edgeDistance, positions[0], positions[1], middleFrom, true, middleTo, true, octilinear, segmentLength).O = middleLength;
                                targetLength = octilinear ? Math.Max(lastSegmentLength, (diagonalLength - bounds.F) * 0.5) : lastSegmentLength;
                                sides[info.L].S(info, gap, edgeDistance, targetFrom, true, middleTo - farDistance, true, octilinear, segmentLength).O = targetLength;
                                break;
                            case 2:
                                sourceFrom = -sourceOffset.S;
                                targetFrom = targetOffset.S;
                                middleFrom = farDistance + targetOffset.S;
                                middleTo = -farDistance - sourceOffset.S;
                                order = edgeOrder.S(graph, info.S, (sbyte)0, positions, true, false, (sbyte)2);
                                secondOrder = edgeOrder.S(graph, info.S, (sbyte)0, secondPositions, true, true, (sbyte)1);
                                extension = Math.Max(0, order.S - bounds.F * 0.5 + sourceFrom + diagonalOffset);
                                extension = Math.Max(extension, secondOrder.S - bounds.F * 0.5 - targetFrom + diagonalOffset);
                                sourceLength = octilinear ? Math.Max(firstSegmentLength, (diagonalLength - bounds.V) * 0.5) : firstSegmentLength;
                                sides[info.P].S(info, gap, edgeDistance, edgeDistance, positions[0], positions[1], sourceFrom, true, middleFrom + farDistance, true, octilinear, segmentLength).O = sourceLength;
                                middleLength = octilinear ? Math.Max(lastSegmentLength, diagonalStep + diagonalLength - (bounds.F * 0.5 + Math.Min(sourceOffset.S, targetOffset.S))) : lastSegmentLength;
                                sides[(info.P + 1) & 3].S(info, gap, edgeDistance, middleFrom, true, middleTo, true, octilinear, segmentLength).O = Math.Max(middleLength, extension);
                                targetLength = octilinear ? Math.Max(lastSegmentLength, (diagonalLength - bounds.V) * 0.5) : lastSegmentLength;
                                sides[info.L].S(info, gap, edgeDistance, edgeDistance, secondPositions[1], secondPositions[0], targetFrom, true, middleTo - farDistance, true, octilinear, segmentLength).O = targetLength;
                                break;
                            case 3:
                                sourceFrom = -sourceOffset.P;
                                targetFrom = targetOffset.P;
                                middleFrom = farDistance + targetOffset.P;
                                middleTo = -farDistance - sourceOffset.P;
                                order = edgeOrder.S(graph, info.S, (sbyte)0, positions, true, true);
                                extension = Math.Max(0, order.S - bounds.F);
                                sourceLength = octilinear ? Math.Max(firstSegmentLength, (diagonalLength - bounds.F) * 0.5) : firstSegmentLength;
                                sides[info.P].S(info, gap, edgeDistance, sourceFrom, true, middleFrom + farDistance, true, octilinear, segmentLength).O = Math.Max(sourceLength, extension);
                                middleLength = octilinear ? Math.Max(lastSegmentLength, diagonalStep + diagonalLength - (bounds.V * 0.5 + Math.Min(sourceOffset.P, targetOffset.P))) : lastSegmentLength;
                                sides[(info.P + 1) & 3].S(info, gap, edgeDistance, edgeDistance, positions[1], positions[0], middleFrom, true, middleTo, true, octilinear, segmentLength).O = middleLength;
                                targetLength = octilinear ? Math.Max(lastSegmentLength, (diagonalLength - bounds.F) * 0.5) : lastSegmentLength;
                                sides[info.L].S(info, gap, edgeDistance, targetFrom, true, middleTo - farDistance, true, octilinear, segmentLength).O = targetLength;
                                break;
                        }
                        break;
                    }
                    case 3:
                    {
                        double sourceFrom, sourceTo, targetFrom, targetTo, extension, sourceLength, targetLength;
                        LY order;
                        // The target is the side before the source, (P + 3) & 3, for example
                        // source 0 and target 3. The intervals run the opposite way from loop type
                        // 1, so sourceTo lies near minus farDistance.
                        switch (info.P)
                        {
                            case 0:
                            default:
                                sourceFrom = sourceOffset.S;
                                targetFrom = -targetOffset.P;
                                sourceTo = -farDistance - targetOffset.P;
                                targetTo = farDistance + sourceOffset.S;
                                order = edgeOrder.S(graph, info.S, (sbyte)0, positions, true, false);
                                // For example, order.S 20, bounds.F 30, sourceFrom 10 and no
                                // diagonal give 20 - 15 - 10 = -5, clamped to 0, so the target
                                // distance is left at its segment minimum.
                                extension = Math.Max(0, order.S - bounds.F * 0.5 - sourceFrom + diagonalOffset);
                                sourceLength = octilinear ? Math.Max(firstSegmentLength, diagonalStep + diagonalLength - (bounds.V * 0.5 + targetOffset.P)) : firstSegmentLength;
                                sides[info.P].S(info, gap, edgeDistance, edgeDistance, positions[1], positions[0], sourceFrom, true, sourceTo, true, octilinear, segmentLength).O = sourceLength;
                                targetLength = octilinear ? Math.Max(lastSegmentLength, diagonalStep + diagonalLength - (bounds.F * 0.5 + sourceOffset.S)) : lastSegmentLength;
                                sides[info.L].S(info, gap, edgeDistance, targetFrom, true, targetTo, true, octilinear, segmentLength).O = Math.Max(targetLength, extension);
                                break;
                            case 1:
                                sourceFrom = sourceOffset.P;
                                targetFrom = targetOffset.S;
                                sourceTo = -farDistance + targetOffset.S;
                                targetTo = farDistance + sourceOffset.P;
                                order = edgeOrder.S(graph, info.S, (sbyte)0, positions, true, false);
                                extension = Math.Max(0, order.S - bounds.F * 0.5 + targetFrom + diagonalOffset);
                                sourceLength = octilinear ? Math.Max(firstSegmentLength, diagonalStep + diagonalLength - (bounds.F * 0.5 - targetOffset.S)) : firstSegmentLength;
                                sides[info.P].S(info, gap, edgeDistance, sourceFrom, true, sourceTo, true, octilinear, segmentLength).O = Math.Max(sourceLength, extension);
                                targetLength = octilinear ? Math.Max(lastSegmentLength, diagonalStep + diagonalLength - (bounds.V * 0.5 + sourceOffset.P)) : lastSegmentLength;
                                sides[info.L].S(info, gap, edgeDistance, edgeDistance, positions[1], positions[0], targetFrom, true, targetTo, true, octilinear, segmentLength).O = targetLength;
                                break;
                            case 2:
                                sourceFrom = -sourceOffset.S;
                                targetFrom = targetOffset.P;
                                sourceTo = -farDistance + targetOffset.P;
                                targetTo = farDistance - sourceOffset.S;
                                order = edgeOrder.S(graph, info.S, (sbyte)0, positions, true, true);
                                extension = Math.Max(0, order.S - bounds.F * 0.5 - sourceFrom + diagonalOffset);
                                sourceLength = octilinear ? Math.Max(firstSegmentLength, diagonalStep + diagonalLength - (bounds.V * 0.5 - targetOffset.P)) : firstSegmentLength;
                                sides[info.P].S(info, gap, edgeDistance, edgeDistance, positions[0], positions[1], sourceFrom, true, sourceTo, true, octilinear, segmentLength).O = sourceLength;
                                targetLength = octilinear ? Math.Max(lastSegmentLength, diagonalStep + diagonalLength - (bounds.F * 0.5 - sourceOffset.S)) : lastSegmentLength;
                                sides[info.L].S(info, gap, edgeDistance, targetFrom, true, targetTo, true, octilinear, segmentLength).O = Math.Max(targetLength, extension);
                                break;
                            case 3:
                                sourceFrom = -sourceOffset.P;
                                targetFrom = -targetOffset.S;
                                sourceTo = -farDistance - targetOffset.S;
                                targetTo = farDistance - sourceOffset.P;
                                order = edgeOrder.S(graph, info.S, (sbyte)0, positions, true, true);
                                extension = Math.Max(0, order.S - bounds.F * 0.5 + targetFrom + diagonalOffset);
                                sourceLength = octilinear ? Math.Max(firstSegmentLength, diagonalStep + diagonalLength - (bounds.F * 0.5 + targetOffset.S)) : firstSegmentLength;
                                sides[info.P].S(info, gap, edgeDistance, sourceFrom, true, sourceTo, true, octilinear, segmentLength).O = Math.Max(sourceLength, extension);
                                targetLength = octilinear ? Math.Max(lastSegmentLength, diagonalStep + diagonalLength - (bounds.V * 0.5 - sourceOffset.P)) : lastSegmentLength;
                                sides[info.L].S(info, gap, edgeDistance, edgeDistance, positions[0], positions[1], targetFrom, true, targetTo, true, octilinear, segmentLength).O = targetLength;
                                break;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Creates the bend points of a loop that only uses orthogonal segments.
        /// </summary>
        private static MBE CreateOrthogonalPath(FQE bounds, KKS[] sides, UAE.HAE info, int loopType, RY sourceOffset, RY targetOffset)
        {
            MBE path = new MBE();
            int sourceSide = info.P;
            int targetSide = info.L;
            // True for target sides 0 and 2. It picks which coordinates the single bend of loop
            // types 1 and 3 takes from the start and which from the end.
            bool targetOnHorizontalSide = (info.L & 1) == 0;
            switch (loopType)
            {
                case 2:
                {
                    // Distances come from R on each side for this loop. They are valid only after
                    // RouteSelfloops has registered every loop and run SE on all sides.
                    RY start = S(bounds, sourceOffset, sourceSide, sides[info.P].R(info));
                    RY end = S(bounds, targetOffset, targetSide, sides[info.L].R(info));
                    double middleDistance = sides[(info.P + 1) & 3].R(info);
                    path.M(start);
                    switch (info.P)
                    {
                        case 0:
                            // Both bends lie beyond the middle side at its distance. For source
                            // side 0 this is bounds.R + bounds.F + middleDistance, the same
                            // coordinate S produces for side 1.
                            path.M(new RY(bounds.R + bounds.F + middleDistance, start.P));
                            path.M(new RY(bounds.R + bounds.F + middleDistance, end.P));
                            break;
                        case 1:
                            path.M(new RY(start.S, bounds.K + bounds.V + middleDistance));
                            path.M(new RY(end.S, bounds.K + bounds.V + middleDistance));
                            break;
                        case 2:
                            path.M(new RY(bounds.R - middleDistance, start.P));
                            path.M(new RY(bounds.R - middleDistance, end.P));
                            break;
                        case 3:
                            path.M(new RY(start.S, bounds.K - middleDistance));
                            path.M(new RY(end.S, bounds.K - middleDistance));
                            break;
                    }
                    path.M(end);
                    break;
                }
                case 1:
                case 3:
                {
                    RY start = S(bounds, sourceOffset, sourceSide, sides[info.P].R(info));
                    path.M(start);
                    RY end = S(bounds, targetOffset, targetSide, sides[info.L].R(info));
                    // One bend joins the two ends. For a target on side 1 or 3 it takes the end's
                    // first coordinate and the start's second: start (25, -10) and end (50, 5)
                    // give the bend (50, -10).
                    if (!targetOnHorizontalSide)
                    {
                        path.M(new RY(end.S, start.P));
                    }
                    else
                    {
                        path.M(new RY(start.S, end.P));
                    }
                    path.M(end);
                    break;
                }
                case 0:
                {
                    // Both ends lie on one side at the same registered distance, so the path is
                    // just the two points, and the segment between them runs parallel to that
                    // side.
                    RY start = S(bounds, sourceOffset, sourceSide, sides[info.P].R(info));
                    path.M(start);
                    RY end = S(bounds, targetOffset, targetSide, sides[info.L].R(info));
                    path.M(end);
                    break;
                }
            }
            return path;
        }

        /// <summary>
        /// Returns the minimum length of the first segment of the given edge.
        /// </summary>
        protected virtual double J(FZE graph, ABE edge)
        {
            // Reads the per-edge value from the F-keyed map when the graph provides one, and
            // otherwise returns the constructor's segment length.
            OBE map = graph.RE(F);
            if (map != null)
            {
                return map.D(edge);
            }
            return defaultFirstSegmentLength;
        }

        /// <summary>
        /// Returns whether the given edge is routed with octilinear segments.
        /// </summary>
        protected virtual bool H(FZE graph, ABE edge)
        {
            // Without an R-keyed map every edge counts as orthogonal. With the map present, its M
            // value decides.
            OBE map = graph.RE(R);
            return map != null && map.M(edge);
        }

        /// <summary>
        /// Returns the minimum length of the octilinear segments of the given edge.
        /// </summary>
        protected virtual double U(FZE graph, ABE edge)
        {
            OBE map = graph.RE(K);
            if (map != null)
            {
                return map.D(edge);
            }
            // Zero when no K-keyed map exists, which makes diagonalStep and the octilinear length
            // terms in RegisterLoops 0.
            return 0;
        }

        /// <summary>
        /// Returns the minimum length of the last segment of the given edge.
        /// </summary>
        protected virtual double O(FZE graph, ABE edge)
        {
            // Same lookup as J but with key V, falling back to the same constructor value.
            OBE map = graph.RE(V);
            if (map != null)
            {
                return map.D(edge);
            }
            return defaultLastSegmentLength;
        }

        /// <summary>
        /// Returns the minimum distance of the given edge to other edges.
        /// </summary>
        protected virtual double G(FZE graph, ABE edge)
        {
            // Reads the I-keyed map when present, and otherwise returns the constructor's edge
            // distance.
            OBE map = graph.RE(I);
            if (map != null)
            {
                return map.D(edge);
            }
            return defaultEdgeDistance;
        }

        /// <summary>
        /// Returns the minimum distance between the given node and its loops.
        /// </summary>
        protected virtual double W(FZE graph, KSE node)
        {
            // This is the one lookup keyed by node rather than edge.
            OBE map = graph.RE(T);
            if (map != null)
            {
                return map.D(node);
            }
            // The fallback is the largest of the three defaults: 10, 15 and 20 give 20.
            return Math.Max(defaultEdgeDistance, Math.Max(defaultFirstSegmentLength, defaultLastSegmentLength));
        }

        /// <summary>
        /// Creates the bend points of a loop whose corners are cut by octilinear segments.
        /// </summary>
        private static MBE CreateOctilinearPath(FQE bounds, KKS[] sides, UAE.HAE info, int loopType, RY sourceOffset, RY targetOffset)
        {
            MBE path = new MBE();
            // right and bottom equal the coordinates S produces for sides 1 and 2 at distance 0.
            double right = bounds.R + bounds.F;
            double bottom = bounds.K + bounds.V;
            switch (loopType)
            {
                case 2:
                {
                    // Entries for this loop from F on the source, middle and target sides. Each
                    // entry's V pushes the path away from its side, and the differences CE - K and
                    // F - NE set the size of the corner cuts near the start and near the end.
                    KKS.RKS first = sides[info.P].F(info);
                    KKS.RKS middle = sides[(info.P + 1) & 3].F(info);
                    KKS.RKS last = sides[info.L].F(info);
                    switch (info.P)
                    {
                        case 0:
                        default:
                        {
                            double from = bounds.R + bounds.F * 0.5 + sourceOffset.S;
                            double to = bounds.R + bounds.F * 0.5 + targetOffset.S;
                            // Each cut moves the same amount in both coordinates, which gives
                            // 45-degree segments. With a cut of 4, p1 lies 4 closer to the node
                            // than p2 in one coordinate, and p2 lies 4 further along than p1 in
                            // the other.
                            RY p1 = new RY(from, bounds.K - first.V + (first.CE - first.K));
                            path.M(p1);
                            RY p2 = new RY(from + (first.CE - first.K), bounds.K - first.V);
                            path.M(p2);
                            // p3 and p4 cut the corner at the middle side, using the source side's
                            // cut size.
                            RY p3 = new RY(right + middle.V - (first.CE - first.K), p2.P);
                            path.M(p3);
                            RY p4 = new RY(right + middle.V, p1.P);
                            path.M(p4);
                            // p5 to p8 cut the corner onto the target side by F - NE of its entry
                            // and end at the target port offset, so this loop type yields eight
                            // points.
                            RY p5 = new RY(p4.S, bottom + last.V - (last.F - last.NE));
                            path.M(p5);
                            RY p6 = new RY(p5.S - (last.F - last.NE), bottom + last.V);
                            path.M(p6);
                            RY p7 = new RY(to + (last.F - last.NE), p6.P);
                            path.M(p7);
                            RY p8 = new RY(to, p5.P);
                            path.M(p8);
                            break;
                        }
                        case 1:
                        {
                            // Source side 1 uses the P components of the offsets around the middle
                            // of bounds.V, and the path continues beyond bottom before reaching
                            // side 3.
                            double from = bounds.K + bounds.V * 0.5 + sourceOffset.P;
                            double to = bounds.K + bounds.V * 0.5 + targetOffset.P;
                            RY p1 = new RY(right + first.V - (first.CE - first.K), from);
                            path.M(p1);
                            RY p2 = new RY(right + first.V, from + (first.CE - first.K));
                            path.M(p2);
                            RY p3 = new RY(p2.S, bottom + middle.V - (first.CE - first.K));
                            path.M(p3);
                            RY p4 = new RY(p1.S, bottom + middle.V);
                            path.M(p4);
                            RY p5 = new RY(bounds.R - last.V + (last.F - last.NE), p4.P);
                            path.M(p5);
                            RY p6 = new RY(bounds.R - last.V, p5.P - (last.F - last.NE));
                            path.M(p6);
                            RY p7 = new RY(p6.S, to + (last.F - last.NE));
                            path.M(p7);
                            RY p8 = new RY(p5.S, to);
                            path.M(p8);
                            break;
                        }
                        case 2:
                        {
                            // Source side 2 starts beyond bottom and runs through the side at
                            // bounds.R - middle.V before cutting onto side 0.
                            double from = bounds.R + bounds.F * 0.5 + sourceOffset.S;
                            double to = bounds.R + bounds.F * 0.5 + targetOffset.S;
                            RY p1 = new RY(from, bottom + first.V - (first.CE - first.K));
                            path.M(p1);
                            RY p2 = new RY(from - (first.CE - first.K), bottom + first.V);
                            path.M(p2);
                            RY p3 = new RY(bounds.R - middle.V + (first.CE - first.K), p2.P);
                            path.M(p3);
                            RY p4 = new RY(bounds.R - middle.V, p1.P);
                            path.M(p4);
                            RY p5 = new RY(p4.S, bounds.K - last.V + (last.F - last.NE));
                            path.M(p5);
                            RY p6 = new RY(p5.S + (last.F - last.NE), bounds.K - last.V);
                            path.M(p6);
                            RY p7 = new RY(to - (last.F - last.NE), p6.P);
                            path.M(p7);
                            RY p8 = new RY(to, p5.P);
                            path.M(p8);
                            break;
                        }
                        case 3:
                        {
                            // Source side 3 starts beyond bounds.R and turns through the side
                            // above bounds.K before cutting onto side 1.
                            double from = bounds.K + bounds.V * 0.5 + sourceOffset.P;
                            double to = bounds.K + bounds.V * 0.5 + targetOffset.P;
                            RY p1 = new RY(bounds.R - first.V + (first.CE - first.K), from);
                            path.M(p1);
                            RY p2 = new RY(bounds.R - first.V, from - (first.CE - first.K));
                            path.M(p2);
                            RY p3 = new RY(p2.S, bounds.K - middle.V + (first.CE - first.K));
                            path.M(p3);
                            RY p4 = new RY(p1.S, bounds.K - middle.V);
                            path.M(p4);
                            RY p5 = new RY(right + last.V - (last.F - last.NE), p4.P);
                            path.M(p5);
                            RY p6 = new RY(right + last.V, p5.P + (last.F - last.NE));
                            path.M(p6);
                            RY p7 = new RY(p6.S, to - (last.F - last.NE));
                            path.M(p7);
                            RY p8 = new RY(p5.S, to);
                            path.M(p8);
                            break;
                        }
                    }
                    break;
                }
                case 0:
                {
                    // One entry serves both ends, so the same cut applies at the start and at the
                    // end, and this loop type yields four points.
                    KKS.RKS loop = sides[info.P].F(info);
                    switch (info.P)
                    {
                        case 0:
                        default:
                        {
                            double from = bounds.R + bounds.F * 0.5 + sourceOffset.S;
                            double to = bounds.R + bounds.F * 0.5 + targetOffset.S;
                            RY start = new RY(from, bounds.K - loop.V + (loop.CE - loop.K));
                            path.M(start);
                            // The cut direction follows the order of the ports. From 10 to 30 with
                            // a cut of 4 gives bends at 14 and 26; from 30 to 10 gives bends at 26
                            // and 14.
                            RY bend = new RY(from < to ? from + (loop.CE - loop.K) : from - (loop.CE - loop.K), bounds.K - loop.V);
                            path.M(bend);
                            path.M(new RY(from < to ? to - (loop.CE - loop.K) : to + (loop.CE - loop.K), bend.P));
                            path.M(new RY(to, start.P));
                            break;
                        }
                        case 1:
                        {
                            double from = bounds.K + bounds.V * 0.5 + sourceOffset.P;
                            double to = bounds.K + bounds.V * 0.5 + targetOffset.P;
                            RY start = new RY(right + loop.V - (loop.CE - loop.K), from);
                            path.M(start);
                            // Side 1 applies the same rule along the second coordinate, beyond
                            // right.
                            RY bend = new RY(right + loop.V, from < to ? from + (loop.CE - loop.K) : from - (loop.CE - loop.K));
                            path.M(bend);
                            path.M(new RY(bend.S, from < to ? to - (loop.CE - loop.K) : to + (loop.CE - loop.K)));
                            path.M(new RY(start.S, to));
                            break;
                        }
                        case 2:
                        {
                            double from = bounds.R + bounds.F * 0.5 + sourceOffset.S;
                            double to = bounds.R + bounds.F * 0.5 + targetOffset.S;
                            // Side 2 mirrors the side 0 case beyond bottom.
                            RY start = new RY(from, bottom + loop.V - (loop.CE - loop.K));
                            path.M(start);
                            RY bend = new RY(from < to ? from + (loop.CE - loop.K) : from - (loop.CE - loop.K), bottom + loop.V);
                            path.M(bend);
                            path.M(new RY(from < to ? to - (loop.CE - loop.K) : to + (loop.CE - loop.K), bend.P));
                            path.M(new RY(to, start.P));
                            break;
                        }
                        case 3:
                        {
                            double from = bounds.K + bounds.V * 0.5 + sourceOffset.P;
                            double to = bounds.K + bounds.V * 0.5 + targetOffset.P;
                            // Side 3 mirrors the side 1 case before bounds.R.
                            RY start = new RY(bounds.R - loop.V + (loop.CE - loop.K), from);
                            path.M(start);
                            RY bend = new RY(bounds.R - loop.V, from < to ? from + (loop.CE - loop.K) : from - (loop.CE - loop.K));
                            path.M(bend);
                            path.M(new RY(bend.S, from < to ? to - (loop.CE - loop.K) : to + (loop.CE - loop.K)));
                            path.M(new RY(start.S, to));
                            break;
                        }
                    }
                    break;
                }
                case 3:
                {
                    // A loop to the side before the source needs two corner cuts, one per side,
                    // and yields six points.
                    KKS.RKS first = sides[info.P].F(info);
                    KKS.RKS last = sides[info.L].F(info);
                    switch (info.P)
                    {
                        case 0:
                        default:
                        {
                            double from = bounds.R + bounds.F * 0.5 + sourceOffset.S;
                            double to = bounds.K + bounds.V * 0.5 + targetOffset.P;
                            RY p1 = new RY(from, bounds.K - first.V + (first.CE - first.K));
                            path.M(p1);
                            // From side 0 the path moves toward bounds.R - last.V, the side 3
                            // column, after the first cut.
                            RY p2 = new RY(from - (first.CE - first.K), bounds.K - first.V);
                            path.M(p2);
                            RY p3 = new RY(bounds.R - last.V + (last.F - last.NE), p2.P);
                            path.M(p3);
                            RY p4 = new RY(bounds.R - last.V, p3.P + (last.F - last.NE));
                            path.M(p4);
                            RY p5 = new RY(p4.S, to - (last.F - last.NE));
                            path.M(p5);
                            RY p6 = new RY(p5.S + (last.F - last.NE), to);
                            path.M(p6);
                            break;
                        }
                        case 1:
                        {
                            double from = bounds.K + bounds.V * 0.5 + sourceOffset.P;
                            double to = bounds.R + bounds.F * 0.5 + targetOffset.S;
                            // From side 1 the path turns up toward the row above bounds.K, which
                            // is side 0.
                            RY p1 = new RY(right + first.V - (first.CE - first.K), from);
                            path.M(p1);
                            RY p2 = new RY(right + first.V, from - (first.CE - first.K));
                            path.M(p2);
                            RY p3 = new RY(p2.S, bounds.K - last.V + (last.F - last.NE));
                            path.M(p3);
                            RY p4 = new RY(p3.S - (last.F - last.NE), bounds.K - last.V);
                            path.M(p4);
                            RY p5 = new RY(to + (last.F - last.NE), p4.P);
                            path.M(p5);
                            RY p6 = new RY(to, p5.P + (last.F - last.NE));
                            path.M(p6);
                            break;
                        }
                        case 2:
                        {
                            double from = bounds.R + bounds.F * 0.5 + sourceOffset.S;
                            double to = bounds.K + bounds.V * 0.5 + targetOffset.P;
                            // From side 2 the path turns toward right, which is side 1.
                            RY p1 = new RY(from, bottom + first.V - (first.CE - first.K));
                            path.M(p1);
                            RY p2 = new RY(from + (first.CE - first.K), bottom + first.V);
                            path.M(p2);
                            RY p3 = new RY(right + last.V - (last.F - last.NE), p2.P);
                            path.M(p3);
                            RY p4 = new RY(right + last.V, p3.P - (last.F - last.NE));
                            path.M(p4);
                            RY p5 = new RY(p4.S, to + (last.F - last.NE));
                            path.M(p5);
                            RY p6 = new RY(p5.S - (last.F - last.NE), to);
                            path.M(p6);
                            break;
                        }
                        case 3:
                        {
                            double from = bounds.K + bounds.V * 0.5 + sourceOffset.P;
                            double to = bounds.R + bounds.F * 0.5 + targetOffset.S;
                            // From side 3 the path turns toward bottom, which is side 2.
                            RY p1 = new RY(bounds.R - first.V + (first.CE - first.K), from);
                            path.M(p1);
                            RY p2 = new RY(bounds.R - first.V, from + (first.CE - first.K));
                            path.M(p2);
                            RY p3 = new RY(p2.S, bottom + last.V - (last.F - last.NE));
                            path.M(p3);
                            RY p4 = new RY(p3.S + (last.F - last.NE), bottom + last.V);
                            path.M(p4);
                            RY p5 = new RY(to - (last.F - last.NE), p4.P);
                            path.M(p5);
                            RY p6 = new RY(to, p5.P - (last.F - last.NE));
                            path.M(p6);
                            break;
                        }
                    }
                    break;
                }
                case 1:
                {
                    // A loop to the next side also needs two cuts and six points, but it turns the
                    // opposite way from loop type 3.
                    KKS.RKS first = sides[info.P].F(info);
                    KKS.RKS last = sides[info.L].F(info);
                    switch (info.P)
                    {
                        case 0:
                        default:
                        {
                            double from = bounds.R + bounds.F * 0.5 + sourceOffset.S;
                            double to = bounds.K + bounds.V * 0.5 + targetOffset.P;
                            RY p1 = new RY(from, bounds.K - first.V + (first.CE - first.K));
                            path.M(p1);
                            // From side 0 the first cut moves toward larger coordinates, heading
                            // for right on side 1.
                            RY p2 = new RY(from + (first.CE - first.K), bounds.K - first.V);
                            path.M(p2);
                            RY p3 = new RY(right + last.V - (last.F - last.NE), p2.P);
                            path.M(p3);
                            RY p4 = new RY(right + last.V, p3.P + (last.F - last.NE));
                            path.M(p4);
                            RY p5 = new RY(p4.S, to - (last.F - last.NE));
                            path.M(p5);
                            RY p6 = new RY(p5.S - (last.F - last.NE), to);
                            path.M(p6);
                            break;
                        }
                        case 1:
                        {
                            double from = bounds.K + bounds.V * 0.5 + sourceOffset.P;
                            double to = bounds.R + bounds.F * 0.5 + targetOffset.S;
                            // From side 1 the path heads for bottom, which is side 2.
                            RY p1 = new RY(right + first.V - (first.CE - first.K), from);
                            path.M(p1);
                            RY p2 = new RY(right + first.V, from + (first.CE - first.K));
                            path.M(p2);
                            RY p3 = new RY(p2.S, bottom + last.V - (last.F - last.NE));
                            path.M(p3);
                            RY p4 = new RY(p3.S - (last.F - last.NE), bottom + last.V);
                            path.M(p4);
                            RY p5 = new RY(to + (last.F - last.NE), p4.P);
                            path.M(p5);
                            RY p6 = new RY(to, p5.P - (last.F - last.NE));
                            path.M(p6);
                            break;
                        }
                        case 2:
                        {
                            double from = bounds.R + bounds.F * 0.5 + sourceOffset.S;
                            double to = bounds.K + bounds.V * 0.5 + targetOffset.P;
                            // From side 2 the path heads for bounds.R - last.V, the side 3 column.
                            RY p1 = new RY(from, bottom + first.V - (first.CE - first.K));
                            path.M(p1);
                            RY p2 = new RY(from - (first.CE - first.K), bottom + first.V);
                            path.M(p2);
                            RY p3 = new RY(bounds.R - last.V + (last.F - last.NE), p2.P);
                            path.M(p3);
                            RY p4 = new RY(bounds.R - last.V, p3.P - (last.F - last.NE));
                            path.M(p4);
                            RY p5 = new RY(p4.S, to + (last.F - last.NE));
                            path.M(p5);
                            RY p6 = new RY(p5.S + (last.F - last.NE), to);
                            path.M(p6);
                            break;
                        }
                        case 3:
                        {
                            double from = bounds.K + bounds.V * 0.5 + sourceOffset.P;
                            double to = bounds.R + bounds.F * 0.5 + targetOffset.S;
                            // From side 3 the path heads for the row above bounds.K, which is side
                            // 0.
                            RY p1 = new RY(bounds.R - first.V + (first.CE - first.K), from);
                            path.M(p1);
                            RY p2 = new RY(bounds.R - first.V, from - (first.CE - first.K));
                            path.M(p2);
                            RY p3 = new RY(p2.S, bounds.K - last.V + (last.F - last.NE));
                            path.M(p3);
                            RY p4 = new RY(p3.S + (last.F - last.NE), bounds.K - last.V);
                            path.M(p4);
                            RY p5 = new RY(to - (last.F - last.NE), p4.P);
                            path.M(p5);
                            RY p6 = new RY(to, p5.P + (last.F - last.NE));
                            path.M(p6);
                            break;
                        }
                    }
                    break;
                }
            }
            return path;
        }

        /// <summary>
        /// Returns the point on the given side of the node bounds (0 top, 1 right, 2 bottom, 3 left)
        /// that is shifted by the given offset along the side and lies the given distance outside the node.
        /// </summary>
        internal static RY S(FQE S, RY P, int L, double T)
        {
            // Sides 0 and 2 add the offset's S to the middle of bounds.F, and sides 1 and 3 add
            // its P to the middle of bounds.V. T is then added beyond the side. With R 0, K 0, F
            // 40, V 20, offset (5, 0) and T 10, side 0 gives (25, -10) and side 2 gives (25, 30).
            // Any value outside 1..3 falls to the side 0 case.
            int S0000 = L;
            switch (S0000)
            {
                case 2:
                    return new RY(P.S + S.R + S.F * 0.5, S.K + S.V + T);
                case 1:
                    return new RY(S.R + S.F + T, S.K + S.V * 0.5 + P.P);
                case 0:
                default:
                    return new RY(P.S + S.R + S.F * 0.5, S.K - T);
                case 3:
                    return new RY(S.R - T, S.K + S.V * 0.5 + P.P);
            }
        }

        /// <summary>Holds a selfloop together with the sides at which it leaves and enters the node.</summary>
        internal sealed class HAE
        {
            /// <summary>
            /// The loop edge whose layout RouteSelfloops rewrites.
            /// </summary>
            internal ABE S;
            /// <summary>
            /// Side index of the source end, 0 to 3. It indexes the side array directly and starts
            /// the loop-type difference.
            /// </summary>
            internal int P;
            /// <summary>
            /// Side index of the target end, 0 to 3. It is the minuend in (4 + L - P) &amp; 3.
            /// </summary>
            internal int L;
        }
    }
}
