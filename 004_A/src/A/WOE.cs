/*
 * Computes orthogonal routes for edges. For each edge it tries every pairing of a source-side and
 * a target-side port candidate, builds a fixed bend pattern for that pairing in both directions,
 * scores each route and assigns the cheapest one. Routes are drawn in a turned frame where the
 * source port sits on the top side, with the pattern chosen from how the two node boxes lie
 * relative to each other, and the points are then turned back. Crossing costs come from two sorted
 * sweep-event lists, one keyed by x and one by y, that hold node boxes and the segments of edges
 * that are not rerouted; each event carries the count of objects still open after it. PF must
 * build these lists before any scoring, and it inserts each accepted route into them so that edges
 * routed later pay for crossing it.
 */
namespace A {
    using System;
    using System.Collections;
    /// <summary>
    /// PF and RF override members of JG. ICE, its cost terms and the node checks FK and VK are
    /// protected virtual, so subclasses can change how routes are scored and which nodes are
    /// rejected.
    /// </summary>
    public class WOE : JG {
        /// <summary>
        /// ICE adds this when the distribution mode rejects a route's shape. It is far larger than
        /// one bend (1), one edge crossing (5) or one node crossing (50) at the defaults, so a
        /// route with an accepted shape wins whenever one exists.
        /// </summary>
        private const int ShapePenalty = 100000;
        /// <summary>
        /// Relation codes returned by GetRelation. Each names where the target box lies relative to
        /// the source box in the turned frame of CreateRoute, where a smaller y counts as higher
        /// because MoveUp subtracts from y.
        /// </summary>
        private const sbyte TargetBelow = 0;
        private const sbyte TargetAbove = 1;
        private const sbyte TargetRight = 2;
        private const sbyte TargetLeft = 3;
        private const sbyte TargetBelowRight = 4;
        private const sbyte TargetBelowLeft = 5;
        private const sbyte TargetAboveRight = 6;
        private const sbyte TargetAboveLeft = 7;
        /// <summary>
        /// CreateRoute uses SameNode instead of calling GetRelation when the source and target are
        /// the same node.
        /// </summary>
        private const sbyte SameNode = 8;
        /// <summary>
        /// Turn codes for RotateSide. They move a side one, two or three slots forward in the slot
        /// order top, right, bottom, left that ToSideArray uses.
        /// </summary>
        private const sbyte QuarterTurn = 0;
        private const sbyte HalfTurn = 1;
        private const sbyte ThreeQuarterTurn = 2;
        /// <summary>
        /// Tolerance JCE uses to decide whether a segment is vertical or horizontal, and
        /// CreateRoute uses to treat two fixed ports as aligned.
        /// </summary>
        private const double Epsilon = 0.001;
        /// <summary>
        /// Slots of the counts array in ClassifyRoute, filled from Segment.GetDirection.
        /// </summary>
        private const int SegmentUp = 0;
        private const int SegmentDown = 1;
        private const int SegmentLeft = 2;
        private const int SegmentRight = 3;
        /// <summary>
        /// When true, GetOffset-free ports are shifted onto grid lines by GridOffset, and Move
        /// calls with snap set round their end to grid lines through SnapToGrid.
        /// </summary>
        private bool gridEnabled;
        private RY gridOrigin;
        /// <summary>
        /// gridOrigin expressed in the turned frame of the CreateRoute call in progress. SnapToGrid
        /// reads it, so it is only meaningful from the rotation switch to the end of that call.
        /// </summary>
        private RY rotatedGridOrigin;
        /// <summary>
        /// Events keyed by x whose spans run in y; JCE queries this list for vertical segments.
        /// eventsByY is the mirror, keyed by y with spans in x, and serves horizontal segments.
        /// </summary>
        private DBE eventsByX;
        private DBE eventsByY;
        /// <summary>
        /// JCE bumps this once per segment. AddCrossingCosts writes it into SweepObject.Mark to
        /// tell objects that closed before the query point from objects that are still open.
        /// </summary>
        private int costStamp;
        /// <summary>
        /// One free candidate per side (S, P, T, L) with no offset. GetCandidates falls back to
        /// these, and SplitCandidates returns this instance when it has nothing else.
        /// </summary>
        private readonly IES defaultCandidates;
        /// <summary>
        /// Key under which PF looks up the set of edges to route; it is AT unless changed through
        /// JN. When the graph has no data under it, affectedEdges is null: every edge is routed and
        /// no existing edge becomes an obstacle.
        /// </summary>
        private object affectedEdgesKey;
        private OBE affectedEdges;
        /// <summary>
        /// Charged per query when a segment runs alongside an obstacle segment on the same axis. It
        /// is zero by default, which is why JCE's guard checks it together with the two crossing
        /// costs.
        /// </summary>
        private double overlapCost;
        /// <summary>
        /// Distribution mode as set through JEE. Per the helpers below, 1 allows vertical, 2 allows
        /// horizontal and 3 allows both, while 0 turns the shape check off.
        /// </summary>
        private sbyte distributionMode;
        /// <summary>
        /// Clearance the patterns keep between a route and node boxes. It is also the inset of
        /// border candidates from the corners and the room FitsBetween needs on each side of a
        /// channel.
        /// </summary>
        private double minDistance = 10;
        private double bendCost = 1;
        private double edgeCrossingCost = 5;
        private double nodeCrossingCost = 50;
        private double gridSpacing = 10;
        /// <summary>
        /// PrepareEvents rebalances once the summed open span passes rebalanceThreshold. It then
        /// closes and reopens every object that has stayed open for more than maximumOpenSpan
        /// events.
        /// </summary>
        private int rebalanceThreshold = 50;
        private int maximumOpenSpan = 20;
        /// <summary>
        /// Sets the defaults: grid origin at (0, 0), affected-edges key AT, the four default
        /// candidates and two empty event lists.
        /// </summary>
        public WOE() {
            gridOrigin = new RY(0, 0);
            affectedEdgesKey = AT;
            defaultCandidates = new IES();
            defaultCandidates.M(EHE.NE(MME.S));
            defaultCandidates.M(EHE.NE(MME.P));
            defaultCandidates.M(EHE.NE(MME.T));
            defaultCandidates.M(EHE.NE(MME.L));
            eventsByX = new IES();
            eventsByY = new IES();
        }
        /// <summary>
        /// PF sets this marker on the graph while it runs, and RF and PF skip the node-size check
        /// when it already has data. PF removes it only if that same call set it.
        /// </summary>
        private static readonly string NodeSizeCheckedKey = "y.layout.router.ORTHOGONAL_PATTERN_EDGE_ROUTER_NODE_SIZE_CHECKED_DPKEY";
        public static readonly object AT = "y.layout.router.OrthogonalPatternEdgeRouter.AFFECTED_EDGES";
        /// <summary>
        /// Casts between NOE and the stored sbyte, so the mode numbers tested in this class are the
        /// NOE values.
        /// </summary>
        public virtual NOE JEE {
            get {
                return (NOE) distributionMode;
            }
            set {
                distributionMode = (sbyte) value;
            }
        }
        /// <summary>
        /// True for modes 1 and 3.
        /// </summary>
        private bool AllowsVerticalDistribution() {
            return distributionMode == 1 || distributionMode == 3;
        }
        /// <summary>
        /// True for modes 2 and 3.
        /// </summary>
        private bool AllowsHorizontalDistribution() {
            return distributionMode == 2 || distributionMode == 3;
        }
        /// <summary>
        /// Reports false when the node-size check throws, that is, when FK or VK rejects a node.
        /// Otherwise it defers to AV when AV is set. The check is skipped when the marker key
        /// already has data.
        /// </summary>
        public override bool RF(FZE graph) {
            if (graph.RE(NodeSizeCheckedKey) == null) {
                try {
                    CheckNodeSizes(graph);
                } catch (System.ArgumentException) {
                    return false;
                }
            }
            return AV == null || AV.RF(graph);
        }
        /// <summary>
        /// Checks node sizes once, fetches the affected-edge set and builds the obstacle events. It
        /// then gives each edge the cheapest of all candidate-pair routes. An ArgumentException
        /// from the size check is not caught here.
        /// </summary>
        public override void PF(FZE graph) {
            // Records whether this call set the marker, so that a nested call does not remove a
            // marker its caller owns.
            bool flag = false;
            if (graph.RE(NodeSizeCheckedKey) == null) {
                CheckNodeSizes(graph);
                graph.LC(NodeSizeCheckedKey, TDC.L(true));
                flag = true;
            }
            TK(graph);
            // Routing runs only when graph.SS is positive. The marker is still removed afterwards
            // in either case.
            if (graph.SS > 0) {
                new UGE().PF(graph);
                // Must be read before BuildObstacleEvents, which uses it to decide which existing
                // edges become obstacles.
                affectedEdges = graph.RE(affectedEdgesKey);
                // Declared outside the loops. Each edge's first finite score sets it, because any
                // finite score beats Double.MaxValue.
                bool reversed = false;
                BuildObstacleEvents(graph);
                QX progress = QX.EE(graph);
                MBE bestPath = new MBE();
                // Two passes: edges whose BE flag is false go first and edges with BE set go
                // second. The second group is therefore scored against the events of routes
                // already placed in the first pass.
                for (int iteration = 0; iteration < 2; ++iteration) {
                    for (YBE em = graph.ZS(); em.O; em.G()) {
                        progress.O();
                        double bestScore = System.Double.MaxValue;
                        bestPath.Clear();
                        ABE edgeInfo = em.PE;
                        if (iteration == 0 && edgeInfo.BE) {
                            continue;
                        }
                        if (iteration == 1 && !edgeInfo.BE) {
                            continue;
                        }
                        // When an affected set is present, edges outside it keep their current
                        // route.
                        if (affectedEdges != null && !affectedEdges.M(edgeInfo)) {
                            continue;
                        }
                        KSE source = edgeInfo.O;
                        KSE target = edgeInfo.G;
                        DES sourceCandidates = GetCandidates(graph, edgeInfo, true);
                        DES targetCandidates = GetCandidates(graph, edgeInfo, false);
                        // Each candidate pair is tried twice: once routed from the source, and
                        // once routed from the target with the candidates swapped. Both routes are
                        // scored with the candidates in source-target order, so ZCE and MCE see
                        // the same pair either way.
                        for (HG sourceIt = sourceCandidates.HE(); sourceIt.I; ) {
                            EHE sourceCandidate = (EHE) sourceIt.Z();
                            for (HG targetIt = targetCandidates.HE(); targetIt.I; ) {
                                EHE targetCandidate = (EHE) targetIt.Z();
                                MBE path = CreateRoute(graph, source, target, sourceCandidate, targetCandidate);
                                double score = ICE(edgeInfo, path, sourceCandidate, targetCandidate);
                                if (score < bestScore) {
                                    bestPath = path;
                                    bestScore = score;
                                    reversed = false;
                                }
                                // A route built from the target runs from target to source. If it
                                // wins, reversed is set so its points are flipped before
                                // assignment.
                                MBE reversedPath = CreateRoute(graph, target, source, targetCandidate, sourceCandidate);
                                double reversedScore = ICE(edgeInfo, reversedPath, sourceCandidate, targetCandidate);
                                if (reversedScore < bestScore) {
                                    bestPath = reversedPath;
                                    bestScore = reversedScore;
                                    reversed = true;
                                }
                            }
                        }
                        // A route of one point or none is not assigned, so the edge keeps its
                        // current route.
                        if (bestPath.Count <= 1) {
                            continue;
                        }
                        if (reversed) {
                            bestPath.WE();
                        }
                        // Inserting the accepted route right away makes every later edge, in
                        // either pass, pay for crossing it.
                        graph.ZN(edgeInfo, bestPath);
                        AddPathEvents(bestPath);
                    }
                }
            }
            if (flag) {
                graph.TC(NodeSizeCheckedKey);
            }
        }
        /// <summary>
        /// Validates with the graph in both roles: as the source of nodes and as the layout that
        /// holds their boxes.
        /// </summary>
        private void CheckNodeSizes(FZE graph) {
            ValidateNodes(graph, graph);
        }
        /// <summary>
        /// Nodes flagged in the GIC.L map go to VK and all others to FK. With no such map, a
        /// constant-false map makes every node a normal one.
        /// </summary>
        private void ValidateNodes(OX graph, KZE layout) {
            OBE groupNodes = graph.RE(GIC.L);
            if (groupNodes == null) {
                groupNodes = TDC.L(false);
            }
            for (HG i = graph.NE(); i.I; ) {
                object node = i.Z();
                if (!groupNodes.M(node)) {
                    this.FK(layout, node);
                }
                else {
                    this.VK(layout, node);
                }
            }
        }
        /// <summary>
        /// Throws ArgumentException when the box's F or V is zero. Throughout this class a box's R
        /// and K serve as its left and top edges, and F and V are added to them to reach the right
        /// and bottom.
        /// </summary>
        protected virtual void FK(KZE S, object P) {
            FQE box = S.IC(P);
            if (box.F == 0 || box.V == 0) {
                throw new System.ArgumentException("Graph contains nodes with zero width/height. Please enlarge those nodes manually or by using LayoutStage y.layout.MinNodeSizeStage.");
            }
        }
        /// <summary>
        /// The same check for group nodes, with its own message. Subclasses can override either
        /// method to change the rule.
        /// </summary>
        protected virtual void VK(KZE S, object P) {
            FQE box = S.IC(P);
            if (box.F == 0 || box.V == 0) {
                throw new System.ArgumentException("Graph contains group nodes with zero width/height. Please enlarge those nodes manually or by using LayoutStage y.layout.MinNodeSizeStage.");
            }
        }
        /// <summary>
        /// Eight border candidates, two per side, each inset by minDistance from the side's
        /// corners, with offsets from the box centre and cost 0.1. For a 60 by 40 box and
        /// minDistance 10, the S pair sits on the top edge at (-20, -20) and (20, -20), and the P
        /// pair on the right edge at (30, -10) and (30, 10).
        /// </summary>
        private DES CreateBorderCandidates(FQE box) {
            double cost = 0.1;
            DES candidates = new IAC();
            candidates.M(EHE.NE(-box.F * 0.5 + minDistance, -box.V * 0.5, MME.S, cost));
            candidates.M(EHE.NE(box.F * 0.5 - minDistance, -box.V * 0.5, MME.S, cost));
            candidates.M(EHE.NE(box.F * 0.5, minDistance - box.V * 0.5, MME.P, cost));
            candidates.M(EHE.NE(box.F * 0.5, box.V * 0.5 - minDistance, MME.P, cost));
            candidates.M(EHE.NE(box.F * 0.5 - minDistance, box.V * 0.5, MME.T, cost));
            candidates.M(EHE.NE(-box.F * 0.5 + minDistance, box.V * 0.5, MME.T, cost));
            candidates.M(EHE.NE(-box.F * 0.5, box.V * 0.5 - minDistance, MME.L, cost));
            candidates.M(EHE.NE(-box.F * 0.5, -box.V * 0.5 + minDistance, MME.L, cost));
            return candidates;
        }
        /// <summary>
        /// Rebuilds both event lists from scratch. Each node gives one NodeObject per list, opened
        /// at its near edge and closed at its far edge along that list's axis, and each edge
        /// outside a present affected set adds its segments. PrepareEvents then orders each list
        /// and fills in the open counts.
        /// </summary>
        private void BuildObstacleEvents(FZE graph) {
            eventsByY.Clear();
            eventsByX.Clear();
            for (REE nodes = graph.IS(); nodes.O; nodes.G()) {
                KSE node = nodes.RE;
                FQE box = ((FZE) (node.H)).JC(node);
                // In the x list the object's position covers the box's x extent and its range
                // covers y. The vertical object swaps these roles for the y list.
                WOE.SweepObject horizontal = new WOE.NodeObject(node, box.R, box.K, box.F, box.V);
                WOE.SweepEvent horizontalOpen = new WOE.SweepEvent(true, box.R, box.K, box.K + box.V, horizontal);
                WOE.SweepEvent horizontalClose = new WOE.SweepEvent(false, box.R + box.F, box.K, box.K + box.V, horizontal);
                eventsByX.M(horizontalOpen);
                eventsByX.M(horizontalClose);
                WOE.SweepObject vertical = new WOE.NodeObject(node, box.K, box.R, box.V, box.F);
                WOE.SweepEvent verticalOpen = new WOE.SweepEvent(true, box.K, box.R, box.R + box.F, vertical);
                WOE.SweepEvent verticalClose = new WOE.SweepEvent(false, box.K + box.V, box.R, box.R + box.F, vertical);
                eventsByY.M(verticalOpen);
                eventsByY.M(verticalClose);
                for (YBE edges = node.JE(); edges.O; edges.G()) {
                    ABE edge = edges.PE;
                    // Only edges that will not be rerouted become obstacles. With no affected set
                    // every edge is rerouted, so no edge segments are added.
                    if (affectedEdges == null || affectedEdges.M(edge)) {
                        continue;
                    }
                    RY previous = null;
                    for (HG points = graph.IN(edge).HE(); points.I; ) {
                        RY point = (RY) points.Z();
                        if (previous != null) {
                            RY left, right;
                            // Endpoints are ordered by x for the x list and by y for the y list,
                            // so each open event lies at or before its close. A vertical segment
                            // yields an open and a close at the same x with its full y span; a
                            // horizontal one runs from its left x to its right x.
                            if (point.T <= previous.T) {
                                left = point;
                                right = previous;
                            } else {
                                left = previous;
                                right = point;
                            }
                            RY top, bottom;
                            if (point.R <= previous.R) {
                                top = point;
                                bottom = previous;
                            } else {
                                top = previous;
                                bottom = point;
                            }
                            AddSegmentEvents(eventsByX, left.T, left.R, right.T, right.R);
                            // The y list gets the segment with its coordinates exchanged, so the
                            // position is a y value and the span runs in x.
                            AddSegmentEvents(eventsByY, top.R, top.T, bottom.R, bottom.T);
                        }
                        previous = point;
                    }
                }
            }
            PrepareEvents(eventsByX);
            PrepareEvents(eventsByY);
        }
        /// <summary>
        /// False when one endpoint's interval from BN to BN plus CN ends before the other
        /// endpoint's BN. Touching intervals count as overlapping: BN 0 and CN 50 against BN 50
        /// fails the test 50 &lt; 50. GetCandidates uses this for distribution mode 1.
        /// </summary>
        private static bool YRangesOverlap(FZE graph, ABE edge) {
            if (graph.BN(edge.O) + graph.CN(edge.O) < graph.BN(edge.G)) {
                return false;
            }
            if (graph.BN(edge.G) + graph.CN(edge.G) < graph.BN(edge.O)) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// The same test on XC and SN, used for distribution mode 2.
        /// </summary>
        private static bool XRangesOverlap(FZE graph, ABE edge) {
            if (graph.XC(edge.O) + graph.SN(edge.O) < graph.XC(edge.G)) {
                return false;
            }
            if (graph.XC(edge.G) + graph.SN(edge.G) < graph.XC(edge.O)) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Takes candidates from the first source that produces a non-null collection. The sources,
        /// in order, are a per-edge candidate map, a per-edge constraint turned into a side mask, a
        /// per-node candidate list, and a side forced by distribution mode 1 or 2. The last resort
        /// is the four defaults plus border candidates for edges with BE set. The result always
        /// passes through SplitCandidates.
        /// </summary>
        private DES GetCandidates(FZE graph, ABE edge, bool atSource) {
            OBE candidateMap = graph.RE(atSource ? EHE.V : EHE.I);
            DES candidates = null;
            if (candidateMap != null) {
                candidates = PAC.S(candidateMap.Q(edge));
            } else {
                OBE constraintMap = graph.RE(atSource ? VHE.S : VHE.P);
                if (constraintMap != null) {
                    RHE constraint = (RHE) constraintMap.Q(edge);
                    if (constraint != null) {
                        candidates = new IES();
                        // The constraint's side goes through ConstraintSideMask. When the
                        // constraint has D set, the port is also fixed at the edge's current
                        // offset taken from DN or JN.
                        int side = ConstraintSideMask((sbyte) constraint.J);
                        EHE candidate;
                        if (constraint.D) {
                            RY offset = atSource ? graph.DN(edge) : graph.JN(edge);
                            candidate = EHE.NE(offset.T, offset.R, (MME) side);
                        } else {
                            candidate = EHE.NE((MME) side);
                        }
                        candidates.M(candidate);
                    }
                }
            }
            if (candidates == null) {
                OBE nodeCandidateMap = graph.RE(THE.S);
                if (nodeCandidateMap != null) {
                    THE nodeCandidates = (THE) nodeCandidateMap.Q(atSource ? edge.O : edge.G);
                    if (nodeCandidates != null) {
                        candidates = new IES();
                        for (HG it = nodeCandidates.V; it.I; ) {
                            THE.PHE entry = (THE.PHE) it.Z();
                            candidates.M(entry.T);
                        }
                    }
                }
            }
            // Mode 3 is not handled here. If the endpoints' ranges overlap, the collection stays
            // empty rather than null, so the default step below is skipped and SplitCandidates
            // decides what is returned.
            if (candidates == null && (distributionMode == 2 || distributionMode == 1)) {
                candidates = new IES();
                RY sourceCenter = graph.WC(edge.O);
                RY targetCenter = graph.WC(edge.G);
                if (distributionMode == 1 && !YRangesOverlap(graph, edge)) {
                    // A smaller y is higher. Example: with source centre y 100 and target centre y
                    // 20, targetAbove is true, so the source gets S (the top) and the target gets
                    // T (the bottom).
                    bool targetAbove = targetCenter.R < sourceCenter.R;
                    candidates.M(EHE.NE(atSource == targetAbove ? MME.S : MME.T));
                } else if (distributionMode == 2 && !XRangesOverlap(graph, edge)) {
                    // When the target is to the left, the source uses L (left) and the target uses
                    // P (right); otherwise the two are swapped.
                    bool targetLeft = sourceCenter.T > targetCenter.T;
                    candidates.M(EHE.NE(atSource == targetLeft ? MME.L : MME.P));
                }
            }
            if (candidates == null) {
                // Works on a fresh copy, so adding border candidates does not touch
                // defaultCandidates.
                candidates = new IES((DES) defaultCandidates);
                if (edge.BE) {
                    candidates.D(CreateBorderCandidates(graph.IC(atSource ? edge.O : edge.G)));
                }
            }
            return SplitCandidates(candidates);
        }
        /// <summary>
        /// Passes 1, 2, 4 and 8 through unchanged. Every other value, including 0, becomes 15,
        /// meaning all four sides.
        /// </summary>
        private int ConstraintSideMask(sbyte side) {
            int mask;
            switch (side) {
            case 2:
                mask = 2;
                break;
            case 4:
                mask = 4;
                break;
            case 0:
                mask = 15;
                break;
            case 3:
            case 5:
            case 6:
            case 7:
                mask = 15;
                break;
            case 8:
                mask = 8;
                break;
            case 1:
                mask = 1;
                break;
            default:
                mask = 15;
                break;
            }
            return mask;
        }
        /// <summary>
        /// Expands each candidate into one candidate per side bit set in its J. Each new candidate
        /// keeps the cost BE and, for fixed candidates (H), the offset U and O. A free candidate
        /// with mask 15 and cost 2 thus becomes four single-side candidates of cost 2. A null
        /// input, or a result with G set, yields defaultCandidates itself rather than a copy.
        /// </summary>
        private DES SplitCandidates(DES candidates) {
            DES result = new IES();
            if (candidates != null) {
                for (HG it = candidates.HE(); it.I;) {
                    EHE candidate = (EHE) it.Z();
                    if ((candidate.J & MME.S) == MME.S) {
                        if (candidate.H) {
                            result.M(EHE.NE(candidate.U, candidate.O, MME.S, candidate.BE));
                        } else {
                            result.M(EHE.NE(MME.S, candidate.BE));
                        }
                    }
                    if ((candidate.J & MME.P) == MME.P) {
                        if (candidate.H) {
                            result.M(EHE.NE(candidate.U, candidate.O, MME.P, candidate.BE));
                        } else {
                            result.M(EHE.NE(MME.P, candidate.BE));
                        }
                    }
                    if ((candidate.J & MME.T) == MME.T) {
                        if (candidate.H) {
                            result.M(EHE.NE(candidate.U, candidate.O, MME.T, candidate.BE));
                        } else {
                            result.M(EHE.NE(MME.T, candidate.BE));
                        }
                    }
                    if ((candidate.J & MME.L) == MME.L) {
                        if (candidate.H) {
                            result.M(EHE.NE(candidate.U, candidate.O, MME.L, candidate.BE));
                        } else {
                            result.M(EHE.NE(MME.L, candidate.BE));
                        }
                    }
                }
            } else {
                result = defaultCandidates;
            }
            if (result.G) {
                result = defaultCandidates;
            }
            return result;
        }
        /// <summary>
        /// Builds one pattern route from source to target for a fixed candidate pair. It turns both
        /// boxes so the source port lies on the top side, then picks a pattern from the boxes'
        /// relation and the turned target side. Corners are appended with the Move helpers, and
        /// every point is turned back with the transpose of the matrix, which for these quarter
        /// turns is its inverse.
        /// </summary>
        private MBE CreateRoute(FZE graph, KSE source, KSE target, EHE sourceCandidate, EHE targetCandidate) {
            EHE sourcePort = sourceCandidate;
            EHE targetPort = targetCandidate;
            MBE path = new MBE();
            FQE sourceBox = graph.IC(source);
            FQE targetBox = graph.IC(target);
            // Side values as PlaceOnSide lays them out: 1 is the top (y = -V/2), 2 the bottom, 4
            // the right (x = +F/2) and 8 the left.
            int sourceSide = (int) sourcePort.J;
            int targetSide = (int) targetPort.J;
            // Offsets are turned forward as (x*r0 + y*r2, x*r1 + y*r3) and back as (x*r0 + y*r1,
            // x*r2 + y*r3). The identity leaves a top-side source unchanged.
            double[] rotation = {1, 0, 0, 1};
            // turn the layout so that the source port lies on the top side
            switch (sourceSide) {
            // Half turn, mapping (x, y) to (-x, -y). A box with left 10, top 20 and size 30 by 40
            // becomes left -40, top -60, with the same size.
            case 2:
                rotation[0] = -1;
                rotation[1] = 0;
                rotation[2] = 0;
                rotation[3] = -1;
                sourceBox = new VQE(-(sourceBox.R + sourceBox.F), -(sourceBox.K + sourceBox.V), sourceBox.F, sourceBox.V);
                targetBox = new VQE(-(targetBox.R + targetBox.F), -(targetBox.K + targetBox.V), targetBox.F, targetBox.V);
                rotatedGridOrigin = new RY(-gridOrigin.T, -gridOrigin.R);
                // Turns the target side by the same amount that brings the source side to 1. A
                // bottom source moves two slots, a left source one and a right source three, and
                // each lands on the top.
                targetSide = RotateSide(targetSide, HalfTurn);
                break;
            // Quarter turn, mapping (x, y) to (-y, x). A left-side source lands on top, and the
            // box's width and height swap.
            case 8:
                rotation[0] = 0;
                rotation[1] = 1;
                rotation[2] = -1;
                rotation[3] = 0;
                sourceBox = new VQE(-(sourceBox.K + sourceBox.V), sourceBox.R, sourceBox.V, sourceBox.F);
                targetBox = new VQE(-(targetBox.K + targetBox.V), targetBox.R, targetBox.V, targetBox.F);
                rotatedGridOrigin = new RY(-gridOrigin.R, gridOrigin.T);
                targetSide = RotateSide(targetSide, QuarterTurn);
                break;
            // Maps (x, y) to (y, -x), so a right-side source lands on top.
            case 4:
                rotation[0] = 0;
                rotation[1] = -1;
                rotation[2] = 1;
                rotation[3] = 0;
                sourceBox = new VQE(sourceBox.K, -(sourceBox.R + sourceBox.F), sourceBox.V, sourceBox.F);
                targetBox = new VQE(targetBox.K, -(targetBox.R + targetBox.F), targetBox.V, targetBox.F);
                rotatedGridOrigin = new RY(gridOrigin.R, -gridOrigin.T);
                targetSide = RotateSide(targetSide, ThreeQuarterTurn);
                break;
            default:
                rotatedGridOrigin = gridOrigin;
                break;
            }
            // Fixed offsets are turned along with the boxes. Free candidates are placed on the
            // turned box, with the source always on side 1.
            if (sourceCandidate.H) {
                double x = sourcePort.U * rotation[0] + sourcePort.O * rotation[2];
                double y = sourcePort.U * rotation[1] + sourcePort.O * rotation[3];
                sourcePort = EHE.NE(x, y, sourcePort.J, sourcePort.BE);
            } else {
                sourcePort = PlaceOnSide(sourceCandidate, sourceBox, 1);
            }
            if (targetCandidate.H) {
                double x = targetPort.U * rotation[0] + targetPort.O * rotation[2];
                double y = targetPort.U * rotation[1] + targetPort.O * rotation[3];
                targetPort = EHE.NE(x, y, targetPort.J, targetPort.BE);
            } else {
                targetPort = PlaceOnSide(targetCandidate, targetBox, targetSide);
            }
            // Self loops skip GetRelation and use the SameNode patterns.
            sbyte relation = source != target ? GetRelation(sourceBox, targetBox) : SameNode;
            double sourceCenterX = sourceBox.R + 0.5 * sourceBox.F;
            double sourceCenterY = sourceBox.K + 0.5 * sourceBox.V;
            double targetCenterX = targetBox.R + 0.5 * targetBox.F;
            double targetCenterY = targetBox.K + 0.5 * targetBox.V;
            // sx, sy and tx, ty are the absolute port points. The route starts at the first, and
            // its final step is meant to end at the second.
            double sx = sourceCenterX + sourcePort.U;
            double sy = sourceCenterY + sourcePort.O;
            double tx = targetCenterX + targetPort.U;
            double ty = targetCenterY + targetPort.O;
            path.M(new RY(sx, sy));
            switch (relation) {
            // Target wholly above. leftOfTarget and rightOfTarget test whether the source port
            // lies outside the target's x extent.
            case TargetAbove: {
                bool leftOfTarget = sx < targetBox.R;
                bool rightOfTarget = sx > targetBox.R + targetBox.F;
                switch (targetSide) {
                // Target port on the top. Example: with sy 100, target top 20 and minDistance 10,
                // the first MoveUp of 90 ends at y 10, one clearance above the target, before the
                // route shifts over and drops to ty. When the port lies under the target, the
                // route goes past the target's right side instead.
                case 1:
                    if (leftOfTarget) {
                        MoveUp(path, sy - targetBox.K + minDistance, true);
                        MoveRight(path, tx - sx, false);
                    } else if (rightOfTarget) {
                        MoveUp(path, sy - targetBox.K + minDistance, true);
                        MoveLeft(path, sx - tx, false);
                    } else {
                        MoveUp(path, sy - sourceBox.K + minDistance, true);
                        MoveRight(path, targetBox.R + targetBox.F - sx + minDistance, true);
                        MoveUp(path, sourceBox.K - targetBox.K, true);
                        MoveLeft(path, LastX(path) - tx, false);
                    }
                    MoveDown(path, ty - LastY(path), false);
                    break;
                // Target port on the right: a straight L when the source is right of the target,
                // otherwise a detour around the target's right side.
                case 4:
                    if (rightOfTarget) {
                        MoveUp(path, sy - ty, false);
                        MoveLeft(path, sx - tx, false);
                    } else {
                        MoveUp(path, sy - sourceBox.K + minDistance, true);
                        MoveRight(path, targetBox.R + targetBox.F - sx + minDistance, true);
                        MoveUp(path, LastY(path) - ty, false);
                        MoveLeft(path, LastX(path) - tx, false);
                    }
                    break;
                // Target port on the left: the mirror of the right-side case.
                case 8:
                    if (leftOfTarget) {
                        MoveUp(path, sy - ty, false);
                        MoveRight(path, tx - sx, false);
                    } else {
                        MoveUp(path, sy - sourceBox.K + minDistance, true);
                        MoveLeft(path, sx - targetBox.R + minDistance, true);
                        MoveUp(path, LastY(path) - ty, false);
                        MoveRight(path, tx - LastX(path), false);
                    }
                    break;
                // Target port on the bottom, facing the source. overlapStart and overlapEnd bound
                // the x range both boxes share, and middle is its centre. For source x 0 to 100
                // and target x 60 to 160 they are 60, 100 and 80.
                case 2: {
                    double overlapStart = targetBox.R > sourceBox.R ? targetBox.R : sourceBox.R;
                    double overlapEnd = sourceBox.R + sourceBox.F < targetBox.R + targetBox.F ? sourceBox.R + sourceBox.F : targetBox.R + targetBox.F;
                    double middle = overlapStart + 0.5 * (overlapEnd - overlapStart);
                    if (sourceCandidate.H && targetCandidate.H) {
                        // Both ports fixed: a single vertical when their x values agree within
                        // Epsilon, otherwise a jog over to the target's x.
                        if (Math.Abs(sx - tx) < Epsilon) {
                            MoveUp(path, sy - ty, false);
                        } else {
                            MoveUp(path, sy - sourceBox.K + minDistance, true);
                            MoveRight(path, tx - sx, false);
                            MoveUp(path, LastY(path) - ty, false);
                        }
                    } else if (sourceCandidate.H) {
                        if (sx >= overlapStart && sx <= overlapEnd) {
                            MoveUp(path, sy - ty, false);
                        } else {
                            MoveUp(path, sy - sourceBox.K + minDistance, true);
                            MoveRight(path, middle - sx, false);
                            MoveUp(path, sourceBox.K - ty - minDistance, false);
                        }
                    } else if (targetCandidate.H) {
                        if (tx >= overlapStart && tx <= overlapEnd) {
                            path.Clear();
                            path.M(new RY(tx, sourceBox.K));
                            MoveUp(path, sy - ty, false);
                        } else {
                            MoveUp(path, sy - sourceBox.K + minDistance, true);
                            MoveRight(path, tx - sx, false);
                            MoveUp(path, sourceBox.K - ty - minDistance, false);
                        }
                    } else {
                        path.Clear();
                        path.M(new RY(middle, sourceBox.K));
                        MoveUp(path, sourceBox.K - (targetBox.K + targetBox.V), false);
                    }
                    break;
                }
                }
                break;
            }
            // Target wholly left. low and high bound the gap between the target's right edge and
            // the source's left edge. channel is the x one minDistance left of the source, rounded
            // down to the grid when the grid is on.
            case TargetLeft: {
                double sourceGap = sy - sourceBox.K;
                double targetGap = sy - targetBox.K;
                double verticalDistance = sy - ty;
                double low = targetBox.R + targetBox.F;
                double high = sourceBox.R;
                double channel = gridEnabled ? SnapToGrid(sourceBox.R - minDistance, false, true) : sourceBox.R - minDistance;
                switch (targetSide) {
                // Climbs above whichever top is higher before crossing to tx; a larger gap from sy
                // means a higher top.
                case 1:
                    if (sourceGap > targetGap) {
                        MoveUp(path, sy - sourceBox.K + minDistance, true);
                    } else {
                        MoveUp(path, sy - targetBox.K + minDistance, true);
                    }
                    MoveLeft(path, sx - tx, false);
                    MoveDown(path, ty - LastY(path), false);
                    break;
                // Target port on the bottom: the route passes down the channel when it fits,
                // otherwise it goes round the source's right side and below both boxes.
                case 2:
                    MoveUp(path, sy - sourceBox.K + minDistance, true);
                    if (FitsBetween(low, high, channel)) {
                        MoveLeft(path, sx - sourceBox.R + minDistance, true);
                        MoveDown(path, targetBox.K + targetBox.V + minDistance - LastY(path), true);
                    } else {
                        MoveRight(path, sourceBox.R + sourceBox.F - sx + minDistance, true);
                        if (sourceBox.K + sourceBox.V + minDistance > targetBox.K + targetBox.V) {
                            MoveDown(path, sourceBox.K + sourceBox.V + minDistance - LastY(path), true);
                        } else {
                            MoveDown(path, targetBox.K + targetBox.V + minDistance - LastY(path), true);
                        }
                    }
                    MoveLeft(path, LastX(path) - tx, false);
                    MoveUp(path, LastY(path) - ty, false);
                    break;
                case 4:
                    // An L suffices when the target port is at least minDistance above the source
                    // top. Otherwise the route climbs, moves to the channel or halfway across the
                    // gap, drops to ty and enters from the right.
                    if (verticalDistance >= sourceGap + minDistance) {
                        MoveUp(path, verticalDistance, false);
                        MoveLeft(path, sx - tx, false);
                    } else {
                        MoveUp(path, sourceGap + minDistance, true);
                        if (FitsBetween(low, high, channel)) {
                            MoveLeft(path, sx - sourceBox.R + minDistance, true);
                        } else {
                            double gap = sourceBox.R - (targetBox.R + targetBox.F);
                            MoveLeft(path, sx - (targetBox.R + targetBox.F) - 0.5 * gap, false);
                        }
                        MoveDown(path, ty - LastY(path), false);
                        MoveLeft(path, LastX(path) - tx, false);
                    }
                    break;
                // Target port on the left: over the higher top, down past the target's left edge
                // by minDistance, then right into the port.
                case 8:
                    if (sourceGap > targetGap) {
                        MoveUp(path, sy - sourceBox.K + minDistance, true);
                    } else {
                        MoveUp(path, sy - targetBox.K + minDistance, true);
                    }
                    MoveLeft(path, sx - targetBox.R + minDistance, true);
                    MoveDown(path, ty - LastY(path), false);
                    MoveRight(path, tx - LastX(path), false);
                    break;
                }
                break;
            }
            // Target above and to the left. low and high bound the vertical gap between the target
            // bottom and the source top, and channel is the y one minDistance above the source.
            case TargetAboveLeft: {
                double low = targetBox.K + targetBox.V;
                double high = sourceBox.K;
                double channel = gridEnabled ? SnapToGrid(sourceBox.K - minDistance, false, false) : sourceBox.K - minDistance;
                switch (targetSide) {
                // Target port on the right: a plain L, up then left.
                case 4:
                    MoveUp(path, sy - ty, false);
                    MoveLeft(path, sx - tx, false);
                    break;
                case 1:
                    MoveUp(path, sy - targetBox.K + minDistance, true);
                    MoveLeft(path, sx - tx, false);
                    MoveDown(path, ty - LastY(path), false);
                    break;
                // Target port on the bottom: through the horizontal channel when it fits,
                // otherwise round the source's right side and bottom.
                case 2:
                    MoveUp(path, sy - sourceBox.K + minDistance, true);
                    if (FitsBetween(low, high, channel)) {
                        MoveLeft(path, sx - tx, false);
                    } else {
                        MoveRight(path, sourceBox.R + sourceBox.F + minDistance - LastX(path), true);
                        MoveDown(path, sourceBox.K + sourceBox.V + minDistance - LastY(path), true);
                        MoveLeft(path, LastX(path) - tx, false);
                    }
                    MoveUp(path, LastY(path) - ty, false);
                    break;
                // Target port on the left: over the source and round the target's left edge, first
                // going round the source when the channel is too tight, then up and right into the
                // port.
                case 8:
                    MoveUp(path, sy - sourceBox.K + minDistance, true);
                    if (FitsBetween(low, high, channel)) {
                        MoveLeft(path, sx - targetBox.R + minDistance, true);
                    } else {
                        MoveRight(path, sourceBox.R + sourceBox.F - sx + minDistance, true);
                        MoveDown(path, sourceBox.K + sourceBox.V + minDistance - LastY(path), true);
                        MoveLeft(path, LastX(path) - targetBox.R + minDistance, true);
                    }
                    MoveUp(path, LastY(path) - ty, false);
                    MoveRight(path, tx - LastX(path), false);
                    break;
                }
                break;
            }
            // Target below and to the right. The channel is the x one minDistance right of the
            // source, rounded up to the grid.
            case TargetBelowRight: {
                double low = sourceBox.R + sourceBox.F;
                double high = targetBox.R;
                double channel = gridEnabled ? SnapToGrid(sourceBox.R + sourceBox.F + minDistance, true, true) : sourceBox.R + sourceBox.F + minDistance;
                switch (targetSide) {
                // Target port on the top: over the source top, right to tx, then down.
                case 1:
                    MoveUp(path, sy - sourceBox.K + minDistance, true);
                    MoveRight(path, tx - sx, false);
                    MoveDown(path, ty - LastY(path), false);
                    break;
                // Target port on the bottom: down the channel and under the target when it fits,
                // otherwise past the target's right edge.
                case 2:
                    MoveUp(path, sy - sourceBox.K + minDistance, true);
                    if (FitsBetween(low, high, channel)) {
                        MoveRight(path, sourceBox.R + sourceBox.F + minDistance - sx, true);
                        MoveDown(path, targetBox.K + targetBox.V + minDistance - LastY(path), true);
                        MoveRight(path, tx - LastX(path), false);
                    } else {
                        MoveRight(path, targetBox.R + targetBox.F + minDistance - sx, true);
                        MoveDown(path, targetBox.K + targetBox.V + minDistance - LastY(path), true);
                        MoveLeft(path, LastX(path) - tx, false);
                    }
                    MoveUp(path, LastY(path) - ty, false);
                    break;
                // Target port on the right: round the target's right edge, then back left into the
                // port.
                case 4:
                    MoveUp(path, sy - sourceBox.K + minDistance, true);
                    MoveRight(path, targetBox.R + targetBox.F - sx + minDistance, true);
                    MoveDown(path, ty - LastY(path), false);
                    MoveLeft(path, LastX(path) - tx, false);
                    break;
                // Target port on the left: down the channel, or round the source's left side when
                // the channel does not fit, then right into the port.
                case 8:
                    MoveUp(path, sy - sourceBox.K + minDistance, true);
                    if (FitsBetween(low, high, channel)) {
                        MoveRight(path, sourceBox.R + sourceBox.F + minDistance - sx, true);
                    } else {
                        MoveLeft(path, sx - sourceBox.R + minDistance, true);
                    }
                    MoveDown(path, ty - LastY(path), false);
                    MoveRight(path, tx - LastX(path), false);
                    break;
                }
                break;
            }
            // Target wholly right; the mirror of TargetLeft.
            case TargetRight: {
                double sourceGap = sy - sourceBox.K;
                double targetGap = sy - targetBox.K;
                double verticalDistance = sy - ty;
                double low = sourceBox.R + sourceBox.F;
                double high = targetBox.R;
                double channel = gridEnabled ? SnapToGrid(sourceBox.R + sourceBox.F + minDistance, true, true) : sourceBox.R + sourceBox.F + minDistance;
                switch (targetSide) {
                case 2:
                    MoveUp(path, sy - sourceBox.K + minDistance, true);
                    if (FitsBetween(low, high, channel)) {
                        MoveRight(path, sourceBox.R + sourceBox.F - sx + minDistance, true);
                        MoveDown(path, targetBox.K + targetBox.V + minDistance - LastY(path), true);
                    } else {
                        MoveLeft(path, sx - sourceBox.R + minDistance, true);
                        if (sourceBox.K + sourceBox.V + minDistance > targetBox.K + targetBox.V) {
                            MoveDown(path, sourceBox.K + sourceBox.V + minDistance - LastY(path), true);
                        } else {
                            MoveDown(path, targetBox.K + targetBox.V + minDistance - LastY(path), true);
                        }
                    }
                    MoveRight(path, tx - LastX(path), false);
                    MoveUp(path, LastY(path) - ty, false);
                    break;
                case 4:
                    if (sourceGap > targetGap) {
                        MoveUp(path, sy - sourceBox.K + minDistance, true);
                    } else {
                        MoveUp(path, sy - targetBox.K + minDistance, true);
                    }
                    MoveRight(path, targetBox.R + targetBox.F - sx + minDistance, true);
                    MoveDown(path, ty - LastY(path), false);
                    MoveLeft(path, LastX(path) - tx, false);
                    break;
                case 8:
                    if (verticalDistance >= sourceGap + minDistance) {
                        MoveUp(path, verticalDistance, false);
                        MoveRight(path, tx - sx, false);
                    } else {
                        MoveUp(path, sourceGap + minDistance, true);
                        if (FitsBetween(low, high, channel)) {
                            MoveRight(path, sourceBox.R + sourceBox.F + minDistance - LastX(path), true);
                        } else {
                            double gap = targetBox.R - (sourceBox.R + sourceBox.F);
                            MoveRight(path, targetBox.R - 0.5 * gap - LastX(path), false);
                        }
                        MoveDown(path, ty - LastY(path), false);
                        MoveRight(path, tx - LastX(path), false);
                    }
                    break;
                case 1:
                    if (sourceGap > targetGap) {
                        MoveUp(path, sy - sourceBox.K + minDistance, true);
                    } else {
                        MoveUp(path, sy - targetBox.K + minDistance, true);
                    }
                    MoveRight(path, tx - sx, false);
                    MoveDown(path, ty - LastY(path), false);
                    break;
                }
                break;
            }
            // Loops around the node at margin, which is half the box's smaller dimension; a 40 by
            // 20 box gives 10.
            case SameNode: {
                double margin = Math.Min(sourceBox.V, sourceBox.F) / 2;
                MoveUp(path, sy - sourceBox.K + margin, true);
                switch (targetSide) {
                case 1: {
                    // When both ports share an x value, the route goes left to the box's left
                    // edge, so the loop gets width instead of a zero-length move.
                    double distance = sx - tx;
                    if (distance == 0) {
                        MoveLeft(path, sx - sourceBox.R, false);
                    } else {
                        MoveLeft(path, distance, false);
                    }
                    MoveDown(path, ty - LastY(path), false);
                    break;
                }
                case 2:
                    MoveLeft(path, sx - sourceBox.R + margin, true);
                    MoveDown(path, sourceBox.K + sourceBox.V + margin - LastY(path), true);
                    MoveRight(path, tx - LastX(path), false);
                    MoveUp(path, LastY(path) - ty, false);
                    break;
                case 4:
                    MoveRight(path, sourceBox.R + sourceBox.F - sx + margin, true);
                    MoveDown(path, ty - LastY(path), false);
                    MoveLeft(path, LastX(path) - tx, false);
                    break;
                case 8:
                    MoveLeft(path, sx - sourceBox.R + margin, true);
                    MoveDown(path, ty - LastY(path), false);
                    MoveRight(path, tx - LastX(path), false);
                    break;
                }
                break;
            }
            // Target below, or overlapping as GetRelation decides. The source port is on the top,
            // facing away, so every pattern first climbs above the source.
            case TargetBelow: {
                double sourceRightGap = sourceBox.R + sourceBox.F - sx;
                double targetRightGap = targetBox.R + targetBox.F - sx;
                double horizontalDistance = tx - sx;
                double low = sourceBox.K + sourceBox.V;
                double high = targetBox.K;
                double channel = gridEnabled ? SnapToGrid(sourceBox.K + sourceBox.V + minDistance, true, true) : sourceBox.K + sourceBox.V + minDistance;
                switch (targetSide) {
                case 4:
                    MoveUp(path, sy - sourceBox.K + minDistance, true);
                    MoveRight(path, Math.Max(targetRightGap, sourceRightGap) + minDistance, true);
                    MoveDown(path, ty - LastY(path), false);
                    MoveLeft(path, LastX(path) - tx, false);
                    break;
                case 1:
                    MoveUp(path, sy - sourceBox.K + minDistance, true);
                    // Goes right and then down directly when tx lies beyond the source's right
                    // edge plus minDistance. Otherwise it goes round the source, down the channel
                    // or halfway into the gap, then left and down.
                    if (horizontalDistance > sourceRightGap + minDistance) {
                        MoveRight(path, horizontalDistance, false);
                        MoveDown(path, ty - LastY(path), false);
                    } else {
                        MoveRight(path, sourceRightGap + minDistance, true);
                        if (FitsBetween(low, high, channel)) {
                            MoveDown(path, sourceBox.K + sourceBox.V + minDistance - LastY(path), true);
                        } else {
                            double gap = targetBox.K - (sourceBox.K + sourceBox.V);
                            MoveDown(path, sourceBox.K + sourceBox.V + 0.5 * gap - LastY(path), false);
                        }
                        MoveLeft(path, LastX(path) - tx, false);
                        MoveDown(path, ty - LastY(path), false);
                    }
                    break;
                // Target port on the bottom: round the right side of whichever box reaches further
                // right, below the target, then up into the port.
                case 2:
                    MoveUp(path, sy - sourceBox.K + minDistance, true);
                    if (targetRightGap > sourceRightGap) {
                        MoveRight(path, targetRightGap + minDistance, true);
                    } else {
                        MoveRight(path, sourceRightGap + minDistance, true);
                    }
                    MoveDown(path, targetBox.K + targetBox.V + minDistance - LastY(path), true);
                    MoveLeft(path, LastX(path) - tx, false);
                    MoveUp(path, LastY(path) - ty, false);
                    break;
                case 8:
                    MoveUp(path, sy - sourceBox.K + minDistance, true);
                    if (targetRightGap > sourceRightGap) {
                        MoveRight(path, targetRightGap + minDistance, true);
                    } else {
                        MoveRight(path, sourceRightGap + minDistance, true);
                    }
                    MoveDown(path, targetBox.K + targetBox.V + minDistance - LastY(path), true);
                    MoveLeft(path, LastX(path) - targetBox.R + minDistance, true);
                    MoveUp(path, LastY(path) - ty, false);
                    MoveRight(path, tx - LastX(path), false);
                    break;
                }
                break;
            }
            // Target below and to the left. The channel is the x one minDistance left of the
            // source.
            case TargetBelowLeft: {
                double low = targetBox.R + targetBox.F;
                double high = sourceBox.R;
                double channel = gridEnabled ? SnapToGrid(sourceBox.R - minDistance, false, true) : sourceBox.R - minDistance;
                switch (targetSide) {
                case 1:
                    MoveUp(path, sy - sourceBox.K + minDistance, true);
                    MoveLeft(path, sx - tx, false);
                    MoveDown(path, ty - LastY(path), false);
                    break;
                case 8:
                    MoveUp(path, sy - sourceBox.K + minDistance, true);
                    MoveLeft(path, sx - targetBox.R + minDistance, true);
                    MoveDown(path, ty - LastY(path), false);
                    MoveRight(path, tx - LastX(path), false);
                    break;
                case 4:
                    MoveUp(path, sy - sourceBox.K + minDistance, true);
                    if (FitsBetween(low, high, channel)) {
                        MoveLeft(path, sx - sourceBox.R + minDistance, true);
                    } else {
                        MoveRight(path, sourceBox.R + sourceBox.F - sx + minDistance, true);
                    }
                    MoveDown(path, ty - LastY(path), false);
                    MoveLeft(path, LastX(path) - tx, false);
                    break;
                case 2:
                    MoveUp(path, sy - sourceBox.K + minDistance, true);
                    if (FitsBetween(low, high, channel)) {
                        MoveLeft(path, sx - sourceBox.R + minDistance, true);
                    } else {
                        MoveRight(path, sourceBox.R + sourceBox.F - sx + minDistance, true);
                    }
                    MoveDown(path, minDistance + targetBox.K + targetBox.V - LastY(path), true);
                    MoveLeft(path, LastX(path) - tx, false);
                    MoveUp(path, LastY(path) - ty, false);
                    break;
                }
                break;
            }
            // Target above and to the right. The channel is the y one minDistance above the
            // source.
            case TargetAboveRight: {
                double low = targetBox.K + targetBox.V;
                double high = sourceBox.K;
                double channel = gridEnabled ? SnapToGrid(sourceBox.K - minDistance, false, false) : sourceBox.K - minDistance;
                switch (targetSide) {
                case 1:
                    MoveUp(path, sy - targetBox.K + minDistance, true);
                    MoveRight(path, tx - sx, false);
                    MoveDown(path, ty - LastY(path), false);
                    break;
                case 2:
                    MoveUp(path, sy - sourceBox.K + minDistance, true);
                    if (FitsBetween(low, high, channel)) {
                        MoveRight(path, tx - sx, false);
                    } else {
                        MoveLeft(path, sx - sourceBox.R + minDistance, true);
                        MoveDown(path, sourceBox.K + sourceBox.V + minDistance - LastY(path), true);
                        MoveRight(path, tx - LastX(path), false);
                    }
                    MoveUp(path, LastY(path) - ty, false);
                    break;
                case 4:
                    MoveUp(path, sy - sourceBox.K + minDistance, true);
                    if (FitsBetween(low, high, channel)) {
                        MoveRight(path, targetBox.R + targetBox.F - sx + minDistance, true);
                    } else {
                        MoveLeft(path, sx - sourceBox.R + minDistance, true);
                        MoveDown(path, sourceBox.K + sourceBox.V + minDistance - LastY(path), true);
                        MoveRight(path, targetBox.R + targetBox.F + minDistance - LastX(path), true);
                    }
                    MoveUp(path, LastY(path) - ty, false);
                    MoveLeft(path, LastX(path) - tx, false);
                    break;
                // Target port on the left: a plain L, up then right.
                case 8:
                    MoveUp(path, sy - ty, false);
                    MoveRight(path, tx - sx, false);
                    break;
                }
                break;
            }
            }
            // turn the points back into the original orientation
            for (QEE cell = path.LE; cell != null; cell = cell.T()) {
                RY point = (RY) cell.K;
                cell.K = new RY(point.S * rotation[0] + point.P * rotation[1], point.S * rotation[2] + point.P * rotation[3]);
            }
            return path;
        }
        /// <summary>
        /// Sums the component scores. Edges with BE set pay bend, crossing, loop and candidate
        /// costs. Other edges pay length, bend, crossing and candidate costs, plus ShapePenalty
        /// when distributionMode rejects the route's shape.
        /// </summary>
        protected virtual double ICE(ABE S, MBE P, EHE L, EHE T) {
            double lengthScore = DCE(S, P, L, T);
            double bendScore = QCE(S, P, L, T);
            double crossingScore = JCE(S, P, L, T);
            double loopScore = MCE(S, P, L, T);
            double candidateScore = ZCE(S, P, L, T);
            if (S.BE) {
                return bendScore + crossingScore + loopScore + candidateScore;
            }
            double distributionScore = 0;
            if (distributionMode != 0) {
                sbyte shape = ClassifyRoute(P, L, T);
                // In mode 3 both branches apply in turn. Shape 1 passes the vertical test but then
                // fails the horizontal one, and shape 2 fails the vertical one, so only shape 3
                // avoids the penalty.
                if (AllowsVerticalDistribution() && shape != 1 && shape != 3) {
                    distributionScore = ShapePenalty;
                } else if (AllowsHorizontalDistribution() && shape != 2 && shape != 3) {
                    distributionScore = ShapePenalty;
                }
            }
            return lengthScore + bendScore + crossingScore + candidateScore + distributionScore;
        }
        /// <summary>
        /// Classifies a route. It returns 1 when no two segments run up and down and the end
        /// segments are vertical wherever a candidate's side is MME.I, and 2 likewise for left and
        /// right with horizontal end segments. It returns 3 when neither pair turns back but the
        /// end conditions failed, and 0 otherwise. For up, right, up the counts hold two ups and
        /// one right, giving 1 when the end conditions hold.
        /// </summary>
        private sbyte ClassifyRoute(MBE path, EHE sourceCandidate, EHE targetCandidate) {
            int[] counts = new int[4];
            RY previous = null;
            WOE.Segment first = null;
            WOE.Segment last = null;
            for (JU it = path.JE(); it.O; it.G()) {
                RY point = (RY) it.SE;
                if (previous != null) {
                    WOE.Segment segment = new WOE.Segment(previous, point);
                    counts[segment.GetDirection()]++;
                    if (first == null) {
                        first = segment;
                    }
                    last = segment;
                }
                previous = point;
            }
            bool upAndDown = counts[SegmentUp] != 0 && counts[SegmentDown] != 0;
            bool leftAndRight = counts[SegmentLeft] != 0 && counts[SegmentRight] != 0;
            if (!upAndDown
                && (sourceCandidate.J != MME.I || first.IsVertical())
                && (targetCandidate.J != MME.I || last.IsVertical())) {
                return 1;
            }
            if (!leftAndRight
                && (sourceCandidate.J != MME.I || !first.IsVertical())
                && (targetCandidate.J != MME.I || !last.IsVertical())) {
                return 2;
            }
            if (!leftAndRight && !upAndDown) {
                return 3;
            }
            return 0;
        }
        /// <summary>
        /// Sum of the two candidates' costs, which is 0.1 each for border candidates.
        /// </summary>
        protected virtual double ZCE(ABE S, MBE P, EHE L, EHE T) {
            return L.BE + T.BE;
        }
        /// <summary>
        /// bendCost for each interior point. A four-point route costs 2 at the default bendCost of
        /// 1.
        /// </summary>
        protected virtual double QCE(ABE S, MBE P, EHE L, EHE T) {
            return bendCost * (P.Count - 2);
        }
        /// <summary>
        /// Returns bendCost plus 1 for an edge whose O and G are the same node when both candidates
        /// name the same side; otherwise 0.
        /// </summary>
        protected virtual double MCE(ABE S, MBE P, EHE L, EHE T) {
            if (L.J == T.J) {
                if ((S.O == S.G)) {
                    return bendCost + 1;
                }
            }
            return 0;
        }
        /// <summary>
        /// Maps total length L to 1 - 1/L, so 10 gives 0.9 and 100 gives 0.99. For L of at least 1
        /// the term stays below 1, so at the default bendCost it cannot outweigh one bend. Below
        /// length 1 the term turns negative, and zero length scores 0.
        /// </summary>
        protected virtual double DCE(ABE S, MBE P, EHE L, EHE T) {
            double length = 0;
            RY previous = null;
            HG it = P.HE();
            for (; it.I; ) {
                RY point = (RY) it.Z();
                if (previous == null) {
                    previous = point;
                    continue;
                }
                length += previous.K(point);
                previous = point;
            }
            return length > 0 ? 1 - 1 / length : 0;
        }
        /// <summary>
        /// Skipped when all three costs are zero. Each segment is queried against the list for the
        /// axis it is fixed on, under a new costStamp so marks left by the previous segment do not
        /// apply. A segment that is neither vertical nor horizontal within Epsilon throws.
        /// </summary>
        protected virtual double JCE(ABE S, MBE P, EHE L, EHE T) {
            double cost = 0;
            if (YCE != 0 || WCE != 0 || OCE != 0) {
                RY previous = null;
                for (HG it = P.HE(); it.I; ) {
                    RY point = (RY) it.Z();
                    if (previous != null) {
                        costStamp++;
                        if (Math.Abs(point.T - previous.T) <= Epsilon) {
                            cost = AddCrossingCosts(S, cost, eventsByX, point.T, Math.Min(point.R, previous.R), Math.Max(point.R, previous.R));
                        } else if (Math.Abs(point.R - previous.R) <= Epsilon) {
                            cost = AddCrossingCosts(S, cost, eventsByY, point.R, Math.Min(point.T, previous.T), Math.Max(point.T, previous.T));
                        } else {
                            throw new System.InvalidOperationException("Edge is not routed orthogonally!");
                        }
                    }
                    previous = point;
                }
            }
            return cost;
        }
        /// <summary>
        /// Starts at the event just before FindEventIndex's result and walks backward. A close
        /// event marks its owner as ended before this point; an open event whose owner is unmarked
        /// adds that owner's cost. remaining starts at the open count after the first visited event
        /// and drops for each charged owner, so the walk stops once all of them are found. Example:
        /// open A at 0, open B at 5, close A at 10, query at 12: close A marks A, open B charges B,
        /// and remaining reaches 0.
        /// </summary>
        private double AddCrossingCosts(ABE edge, double cost, DBE events, double position, double from, double to) {
            int index = FindEventIndex(position, events) - 1;
            if (index >= 0) {
                WOE.SweepEvent current = (WOE.SweepEvent) events.NS(index);
                int remaining = current.OpenCount;
                while (remaining != 0 && current != null) {
                    if (current.IsOpen) {
                        if (current.Owner.Mark != costStamp) {
                            cost += current.Owner.GetCost(edge, position, from, to, this);
                            remaining--;
                        }
                    } else {
                        current.Owner.Mark = costStamp;
                    }
                    current = index > 0 ? (WOE.SweepEvent) events.NS(--index) : null;
                }
            }
            return cost;
        }
        /// <summary>
        /// Binary search for the first event past position, treating opens at position as before it
        /// and closes at position as after it. With events open 0, open 5, close 10 and position 10
        /// it returns 2, so the close at 10 is not visited and A is still charged. An empty list,
        /// or a first event already past position, gives 0, so nothing is charged.
        /// </summary>
        private int FindEventIndex(double position, DBE events) {
            if (events.G) {
                return 0;
            }
            if (((WOE.SweepEvent) events.NS(0)).Position > position) {
                return 0;
            }
            int low = 0;
            int high = events.Count;
            do {
                int middle = (low + high) / 2;
                WOE.SweepEvent current = (WOE.SweepEvent) events.NS(middle);
                if (current.Position < position) {
                    low = middle;
                } else if (current.Position > position) {
                    high = middle;
                } else if (current.IsOpen) {
                    low = middle;
                } else {
                    high = middle;
                }
            } while (high - low > 1);
            return high;
        }
        /// <summary>
        /// Returns the index after every event that compares less than or equal to the new one, so
        /// the new event lands behind equal events. A first event that compares greater gives 0,
        /// and a last event that compares less gives Count.
        /// </summary>
        private int FindInsertIndex(WOE.SweepEvent sweepEvent, DBE events) {
            if (events.G) {
                return 0;
            }
            if (((WOE.SweepEvent) events.NS(0)).CompareTo(sweepEvent) > 0) {
                return 0;
            }
            if (((WOE.SweepEvent) events.NS(events.Count - 1)).CompareTo(sweepEvent) < 0) {
                return events.Count;
            }
            int low = 0;
            int high = events.Count;
            do {
                int middle = (low + high) / 2;
                WOE.SweepEvent current = (WOE.SweepEvent) events.NS(middle);
                if (current.CompareTo(sweepEvent) > 0) {
                    high = middle;
                } else {
                    low = middle;
                }
            } while (high - low > 1);
            return high;
        }
        /// <summary>
        /// True when value lies at least minDistance from both low and high. With minDistance 10,
        /// low 50 and high 100, a channel at 90 fits (distances 40 and 10), while one at 55 does
        /// not (distance 5).
        /// </summary>
        private bool FitsBetween(double low, double high, double value) {
            return value - low >= minDistance && high - value >= minDistance;
        }
        /// <summary>
        /// The last point's T and R serve as the current x and y for the Move helpers.
        /// </summary>
        private double LastX(MBE path) {
            return ((RY) path.CE).T;
        }
        private double LastY(MBE path) {
            return ((RY) path.CE).R;
        }
        /// <summary>
        /// Computes offsets from the box centre. Side 2 puts the port on the bottom edge, 8 on the
        /// left, 4 on the right and any other value on the top. The free coordinate is 0, or, with
        /// the grid on, the shift from the centre to the nearest grid line.
        /// </summary>
        private EHE PlaceOnSide(EHE candidate, FQE box, int side) {
            double x, y;
            switch (side) {
            case 2:
                x = gridEnabled ? GridOffset(box.R + 0.5 * box.F, true) : 0;
                y = box.V * 0.5;
                break;
            case 8:
                x = -box.F * 0.5;
                y = gridEnabled ? GridOffset(box.K + 0.5 * box.V, false) : 0;
                break;
            case 4:
                x = box.F * 0.5;
                y = gridEnabled ? GridOffset(box.K + 0.5 * box.V, false) : 0;
                break;
            default:
                x = gridEnabled ? GridOffset(box.R + 0.5 * box.F, true) : 0;
                y = -box.V * 0.5;
                break;
            }
            return EHE.NE(x, y, candidate.J, candidate.BE);
        }
        /// <summary>
        /// Signed shift from value to the nearest grid line, with a tie going upward. With origin 0
        /// and spacing 10, 23 gives -3 and 25 gives +5.
        /// </summary>
        private double GridOffset(double value, bool horizontal) {
            if (gridEnabled && gridSpacing > 0) {
                double origin = horizontal ? gridOrigin.T : gridOrigin.R;
                double below = Math.Floor((value - origin) / gridSpacing) * gridSpacing + origin - value;
                double above = Math.Ceiling((value - origin) / gridSpacing) * gridSpacing + origin - value;
                if (Math.Abs(below) < Math.Abs(above)) {
                    return below;
                } else {
                    return above;
                }
            }
            return 0;
        }
        /// <summary>
        /// The target counts as right or left only when the boxes are strictly apart in x, and as
        /// below or above only when strictly apart in y. Apart on both axes gives a diagonal chosen
        /// from the top-left corners, and apart only in x gives right or left. Otherwise it is
        /// below or above, and for overlapping boxes below when the source top is smaller. Source
        /// (0, 0, 50, 50) and target (100, 100, 20, 20) give TargetBelowRight.
        /// </summary>
        private sbyte GetRelation(FQE sourceBox, FQE targetBox) {
            double sx = sourceBox.R;
            double sy = sourceBox.K;
            double sw = sourceBox.F;
            double sh = sourceBox.V;
            double tx = targetBox.R;
            double ty = targetBox.K;
            double tw = targetBox.F;
            double th = targetBox.V;
            bool targetRight = sx < tx && sx + sw < tx;
            bool targetLeft = sx > tx && sx > tx + tw;
            bool targetBelow = sy < ty && sy + sh < ty;
            bool targetAbove = sy > ty && sy > ty + th;
            if (targetRight || targetLeft) {
                if (targetBelow || targetAbove) {
                    if (sx < tx) {
                        if (sy < ty) {
                            return TargetBelowRight;
                        }
                        if (sy > ty) {
                            return TargetAboveRight;
                        }
                        return TargetBelow;
                    }
                    if (sx > tx) {
                        if (sy < ty) {
                            return TargetBelowLeft;
                        }
                        if (sy > ty) {
                            return TargetAboveLeft;
                        }
                    }
                    return TargetBelow;
                }
                if (sx + sw < tx) {
                    return TargetRight;
                }
                if (sx > tx + tw) {
                    return TargetLeft;
                }
                return sx < tx ? TargetRight : TargetLeft;
            }
            if (sy + sh < ty) {
                return TargetBelow;
            }
            if (sy > ty + th) {
                return TargetAbove;
            }
            return sy < ty ? TargetBelow : TargetAbove;
        }
        /// <summary>
        /// Keeps only the first set bit in the order 1, 4, 2, 8, as slots 0 to 3 (top, right,
        /// bottom, left).
        /// </summary>
        private static bool[] ToSideArray(int side) {
            bool[] sides = new bool[4];
            if ((side & 1) != 0) {
                sides[0] = true;
            } else if ((side & 4) != 0) {
                sides[1] = true;
            } else if ((side & 2) != 0) {
                sides[2] = true;
            } else if ((side & 8) != 0) {
                sides[3] = true;
            }
            return sides;
        }
        /// <summary>
        /// Inverse of ToSideArray, again taking only the first set slot.
        /// </summary>
        private static int ToSideMask(bool[] sides) {
            int mask = 0;
            if (sides[0]) {
                mask |= 1;
            } else if (sides[1]) {
                mask |= 4;
            } else if (sides[2]) {
                mask |= 2;
            } else if (sides[3]) {
                mask |= 8;
            }
            return mask;
        }
        /// <summary>
        /// Moves the single set slot forward by one, two or three places; left (8, slot 3) with a
        /// quarter turn goes to slot 0, the top (1). An unknown turn throws when a side is set, and
        /// an empty mask returns 0.
        /// </summary>
        private int RotateSide(int side, sbyte turn) {
            bool[] sides = WOE.ToSideArray(side);
            for (int from = 0; from < sides.Length; from++) {
                if (!sides[from]) {
                    continue;
                }
                int to;
                switch (turn) {
                case ThreeQuarterTurn:
                    to = (from + 3) % sides.Length;
                    break;
                case QuarterTurn:
                    to = (from + 1) % sides.Length;
                    break;
                case HalfTurn:
                    to = (from + 2) % sides.Length;
                    break;
                default:
                    throw new System.ArgumentException("Undefined angle given: " + turn);
                }
                sides[to] = true;
                sides[from] = false;
                break;
            }
            return WOE.ToSideMask(sides);
        }
        /// <summary>
        /// Rounds value up or down onto the turned grid, along x when horizontal is true and along
        /// y otherwise. With origin 0 and spacing 10, 23 goes to 30 rounding up and to 20 rounding
        /// down. With the grid off, value comes back unchanged.
        /// </summary>
        private double SnapToGrid(double value, bool roundUp, bool horizontal) {
            if (gridEnabled) {
                if (roundUp) {
                    if (horizontal) {
                        return Math.Ceiling((value - rotatedGridOrigin.T) / gridSpacing) * gridSpacing + rotatedGridOrigin.T;
                    } else {
                        return Math.Ceiling((value - rotatedGridOrigin.R) / gridSpacing) * gridSpacing + rotatedGridOrigin.R;
                    }
                } else {
                    if (horizontal) {
                        return Math.Floor((value - rotatedGridOrigin.T) / gridSpacing) * gridSpacing + rotatedGridOrigin.T;
                    } else {
                        return Math.Floor((value - rotatedGridOrigin.R) / gridSpacing) * gridSpacing + rotatedGridOrigin.R;
                    }
                }
            }
            return value;
        }
        /// <summary>
        /// Adds a point distance further down (larger y). Snapping rounds up, in the direction of
        /// the move, so it never shortens the move.
        /// </summary>
        private void MoveDown(MBE path, double distance, bool snap) {
            double x = this.LastX(path);
            double y = this.LastY(path);
            double newY;
            if (snap && gridEnabled) {
                newY = SnapToGrid(y + distance, true, false);
            } else {
                newY = y + distance;
            }
            path.M(new RY(x, newY));
        }
        /// <summary>
        /// Moves left; snapping rounds x down, again only lengthening the move.
        /// </summary>
        private void MoveLeft(MBE path, double distance, bool snap) {
            double x = this.LastX(path);
            double y = this.LastY(path);
            double newX;
            if (snap && gridEnabled) {
                newX = SnapToGrid(x - distance, false, true);
            } else {
                newX = x - distance;
            }
            path.M(new RY(newX, y));
        }
        /// <summary>
        /// Moves right; snapping rounds x up.
        /// </summary>
        private void MoveRight(MBE path, double distance, bool snap) {
            double x = this.LastX(path);
            double y = this.LastY(path);
            double newX;
            if (snap && gridEnabled) {
                newX = SnapToGrid(x + distance, true, true);
            } else {
                newX = x + distance;
            }
            path.M(new RY(newX, y));
        }
        /// <summary>
        /// Moves up (smaller y); snapping rounds y down.
        /// </summary>
        private void MoveUp(MBE path, double distance, bool snap) {
            double x = this.LastX(path);
            double y = this.LastY(path);
            double newY;
            if (snap && gridEnabled) {
                newY = SnapToGrid(y - distance, false, false);
            } else {
                newY = y - distance;
            }
            path.M(new RY(x, newY));
        }
        /// <summary>
        /// Builds segment events for the initial lists: open at x1, close at x2, with a span from
        /// the smaller to the larger y. Callers pass x1 no greater than x2, and PrepareEvents fills
        /// in the open counts later.
        /// </summary>
        private void AddSegmentEvents(DBE events, double x1, double y1, double x2, double y2) {
            WOE.SweepObject owner = new WOE.EdgeObject(x1, y1, x2, y2);
            WOE.SweepEvent open = new WOE.SweepEvent(true, x1, System.Math.Min(y1, y2), System.Math.Max(y1, y2), owner);
            WOE.SweepEvent close = new WOE.SweepEvent(false, x2, System.Math.Min(y1, y2), System.Math.Max(y1, y2), owner);
            events.M(open);
            events.M(close);
        }
        /// <summary>
        /// After TLE.Z orders the list, one sweep stores in each event the number of objects open
        /// after it. openSpan adds those counts event by event and subtracts each closed object's
        /// span in events. When it passes rebalanceThreshold at a new position, long-open objects
        /// are closed and reopened there, so a later backward walk in AddCrossingCosts meets a
        /// recent open event for them.
        /// </summary>
        private void PrepareEvents(DBE events) {
            TLE.Z(events, (IComparer) null);
            WOE.ActiveSet active = new WOE.ActiveSet();
            int openCount = 0;
            int openSpan = 0;
            double lastPosition = double.MinValue;
            for (int index = 0; index < events.Count; index++) {
                WOE.SweepEvent current = (WOE.SweepEvent) events.NS(index);
                // Rebalancing happens only when the position advances, never among events that
                // share a position.
                if (current.Position > lastPosition && openSpan > rebalanceThreshold) {
                    DBE reopened = new IES();
                    for (HG it = active.Iterator(); it.I;) {
                        WOE.SweepObject candidate = (WOE.SweepObject) it.Z();
                        if (index - candidate.Mark > maximumOpenSpan) {
                            reopened.M(candidate);
                            // The synthetic close sits at the current position, and index is
                            // advanced so current stays after it.
                            WOE.SweepEvent close = candidate.CreateEvent(false, current.Position);
                            close.OpenCount = openCount = openCount - 1;
                            events.M(index, close);
                            openSpan -= index - current.Owner.Mark;
                            index++;
                        }
                    }
                    // Objects are reopened in reverse order of closing, and Mark records the new
                    // open event's index as the start of the object's span.
                    for (int i = reopened.Count - 1; i >= 0; --i) {
                        WOE.SweepObject candidate = (WOE.SweepObject) reopened.NS(i);
                        WOE.SweepEvent open = candidate.CreateEvent(true, current.Position);
                        open.OpenCount = openCount = openCount + 1;
                        events.M(index, open);
                        candidate.Mark = index;
                        index++;
                        openSpan += openCount;
                    }
                }
                lastPosition = current.Position;
                // Mark holds the index of the owner's open event until its close, then resets to 0
                // before its later use as a cost stamp.
                if (current.IsOpen) {
                    active.Add(current.Owner);
                    current.Owner.Mark = index;
                    openCount++;
                } else {
                    active.Remove(current.Owner);
                    openSpan -= index - current.Owner.Mark;
                    current.Owner.Mark = 0;
                    openCount--;
                }
                openSpan += openCount;
                current.OpenCount = openCount;
            }
        }
        /// <summary>
        /// Adds each segment of an accepted route to both lists. The y list gets a copy with its
        /// coordinates exchanged (built from P and S), so InsertSegment's x-based logic orders it
        /// by y.
        /// </summary>
        private void AddPathEvents(MBE path) {
            RY previous = null;
            HG it = path.HE();
            for (; it.I; ) {
                RY point = (RY) it.Z();
                if (previous != null) {
                    this.InsertSegment(new RY(point.P, point.S), new RY(previous.P, previous.S), eventsByY);
                    this.InsertSegment(point, previous, eventsByX);
                }
                previous = point;
            }
        }
        /// <summary>
        /// Inserts one segment's events into an already ordered list while keeping the open counts
        /// right. Both insert indices are found first, and each event between them gains one open
        /// object. The close takes the count of the event before it, read before that increase, and
        /// the open takes the count before it plus one. The close goes in first at the larger
        /// index, so openIndex stays valid.
        /// </summary>
        private void InsertSegment(RY first, RY second, DBE events) {
            RY start;
            RY end;
            if (first.T <= second.T) {
                start = first;
                end = second;
            } else {
                start = second;
                end = first;
            }
            WOE.SweepObject owner = new WOE.EdgeObject(start.T, start.R, end.T, end.R);
            WOE.SweepEvent open = new WOE.SweepEvent(true, start.T, start.R, end.R, owner);
            // The constructor orders Start and End itself, so the order of the span arguments does
            // not matter.
            WOE.SweepEvent close = new WOE.SweepEvent(false, end.T, end.R, start.R, owner);
            int closeIndex = this.FindInsertIndex(close, events);
            int openIndex = this.FindInsertIndex(open, events);
            close.OpenCount = (closeIndex > 0 && closeIndex - 1 < events.Count) ? ((WOE.SweepEvent) events.NS(closeIndex - 1)).OpenCount : 0;
            for (int i = openIndex; i < closeIndex; i++) {
                WOE.SweepEvent current = (WOE.SweepEvent) events.NS(i);
                current.OpenCount = current.OpenCount + 1;
            }
            int openBefore = (openIndex > 0 && openIndex - 1 < events.Count) ? ((WOE.SweepEvent) events.NS(openIndex - 1)).OpenCount : 0;
            open.OpenCount = openBefore + 1;
            events.M(closeIndex, close);
            events.M(openIndex, open);
        }
        /// <summary>
        /// Key of the affected-edge set that PF reads.
        /// </summary>
        public virtual object JN {
            get {
                return affectedEdgesKey;
            }
            set {
                affectedEdgesKey = value;
            }
        }
        /// <summary>
        /// Clearance used by the patterns, the border candidates and FitsBetween.
        /// </summary>
        public virtual double ISE {
            get {
                return minDistance;
            }
            set {
                minDistance = value;
            }
        }
        /// <summary>
        /// Grid spacing; values below 2 throw, which keeps the grid divisions in SnapToGrid and
        /// GridOffset away from zero.
        /// </summary>
        public virtual double HCE {
            get {
                return gridSpacing;
            }
            set {
                if (value < 2) {
                    throw new System.ArgumentException("Grid width may not be less than 2 but is " + value + ".");
                }
                gridSpacing = value;
            }
        }
        /// <summary>
        /// Grid origin. CreateRoute derives rotatedGridOrigin from it on each call.
        /// </summary>
        public virtual RY ASE {
            get {
                return gridOrigin;
            }
            set {
                gridOrigin = value;
            }
        }
        /// <summary>
        /// Turns grid alignment of ports and bends on or off.
        /// </summary>
        public virtual bool UCE {
            get {
                return gridEnabled;
            }
            set {
                gridEnabled = value;
            }
        }
        /// <summary>
        /// Cost per crossing of an obstacle edge segment.
        /// </summary>
        public virtual double YCE {
            get {
                return edgeCrossingCost;
            }
            set {
                edgeCrossingCost = value;
            }
        }
        /// <summary>
        /// Cost per node box a segment passes through, apart from its own endpoints and a group
        /// that is a parent of either endpoint.
        /// </summary>
        public virtual double OCE {
            get {
                return nodeCrossingCost;
            }
            set {
                nodeCrossingCost = value;
            }
        }
        /// <summary>
        /// Cost per bend, also used by MCE.
        /// </summary>
        public virtual double GCE {
            get {
                return bendCost;
            }
            set {
                bendCost = value;
            }
        }
        /// <summary>
        /// Cost per run alongside an obstacle segment on the same axis.
        /// </summary>
        public virtual double WCE {
            get {
                return overlapCost;
            }
            set {
                overlapCost = value;
            }
        }
        /// <summary>
        /// One route segment between consecutive points; exact equality of x decides whether it is
        /// vertical.
        /// </summary>
        private class Segment {
            private RY from;
            private RY to;
            internal Segment(RY from, RY to) {
                this.from = from;
                this.to = to;
            }
            internal bool IsVertical() {
                return from.T == to.T;
            }
            internal virtual bool IsUp() {
                return IsVertical() && (from.R > to.R);
            }
            internal virtual bool IsDown() {
                return IsVertical() && (from.R < to.R);
            }
            internal virtual bool IsRight() {
                return (!IsVertical()) && (from.T < to.T);
            }
            internal virtual bool IsLeft() {
                return (!IsVertical()) && (from.T > to.T);
            }
            /// <summary>
            /// A zero-length segment counts as vertical but is neither up nor down, and IsLeft
            /// needs a non-vertical segment, so it reports SegmentRight.
            /// </summary>
            internal virtual int GetDirection() {
                if (IsUp()) {
                    return SegmentUp;
                } else {
                    if (IsDown()) {
                        return SegmentDown;
                    } else {
                        if (IsLeft()) {
                            return SegmentLeft;
                        } else {
                            return SegmentRight;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Ordered set of active sweep objects. The map keeps each item's cell so removal needs no
        /// search, and Add ignores an item that is already mapped.
        /// </summary>
        private class ActiveSet {
            internal readonly IVC cells;
            internal readonly MBE items;
            internal ActiveSet() {
                cells = new VAC();
                items = new MBE();
            }
            internal virtual void Clear() {
                cells.U();
                items.Clear();
            }
            internal virtual void Add(object item) {
                if (!cells.Q(item)) {
                    QEE cell = items.V(item);
                    cells.D(item, cell);
                }
            }
            internal virtual void Remove(object item) {
                if (cells.Q(item)) {
                    QEE cell = (QEE) cells.J(item);
                    items.ME(cell);
                }
            }
            internal virtual HG Iterator() {
                return items.HE();
            }
        }
        /// <summary>
        /// Mark is shared state. PrepareEvents stores the index of the object's open event in it,
        /// and AddCrossingCosts stores the current costStamp there when it meets the object's
        /// close.
        /// </summary>
        internal abstract class SweepObject {
            internal int Mark;
            internal abstract double GetCost(ABE edge, double position, double from, double to, WOE router);
            internal abstract WOE.SweepEvent CreateEvent(bool open, double position);
        }
        /// <summary>
        /// A node box in one list's frame: position runs along the list's axis and range across it.
        /// </summary>
        internal class NodeObject : WOE.SweepObject {
            private readonly KSE node;
            private readonly double minPosition;
            private readonly double minRange;
            private readonly double maxPosition;
            private readonly double maxRange;
            internal NodeObject(KSE node, double position, double range, double length, double extent) {
                this.node = node;
                this.minPosition = position;
                this.minRange = range;
                this.maxPosition = length + position;
                this.maxRange = extent + range;
            }
            /// <summary>
            /// Returns 0 when the node is a group whose id equals the parent id of either endpoint,
            /// or when the node is one of the endpoints. Otherwise it charges OCE when position
            /// lies within the box along the axis and the span overlaps its range. Example: for a
            /// box spanning x 100 to 160 and y 50 to 90, a vertical segment at x 120 from y 0 to 60
            /// is charged.
            /// </summary>
            internal override double GetCost(ABE edge, double position, double from, double to, WOE router) {
                zaldaNia.jalsaTro.Algorithms.Graph graph = edge.H;
                OBE groupNodes = graph.RE(GIC.L);
                OBE nodeIds = graph.RE(GIC.S);
                OBE parentIds = graph.RE(GIC.P);
                if (nodeIds != null && parentIds != null && groupNodes != null && groupNodes.M(node)) {
                    object id = nodeIds.Q(node);
                    object sourceParent = parentIds.Q(edge.O);
                    object targetParent = parentIds.Q(edge.G);
                    if (sourceParent != null && sourceParent.Equals(id)) {
                        return 0;
                    }
                    if (targetParent != null && targetParent.Equals(id)) {
                        return 0;
                    }
                }
                if (node == edge.O) {
                    return 0;
                }
                if (node == edge.G) {
                    return 0;
                }
                if (position >= minPosition && position <= maxPosition && from <= maxRange && to >= minRange) {
                    return router.OCE;
                }
                return 0;
            }
            /// <summary>
            /// A split event keeps the node's full range.
            /// </summary>
            internal override WOE.SweepEvent CreateEvent(bool open, double position) {
                return new WOE.SweepEvent(open, position, minRange, maxRange, this);
            }
            public override string ToString() {
                return "NodeObject{node=" + node + '}';
            }
        }
        /// <summary>
        /// An obstacle edge segment whose start x is no greater than its end x.
        /// </summary>
        internal class EdgeObject : WOE.SweepObject {
            private readonly double startX;
            private readonly double startY;
            private readonly double endX;
            private readonly double endY;
            internal EdgeObject(double startX, double startY, double endX, double endY) {
                this.startX = startX;
                this.startY = startY;
                this.endX = endX;
                this.endY = endY;
            }
            public override string ToString() {
                return "EdgeObject{}";
            }
            internal override WOE.SweepEvent CreateEvent(bool open, double position) {
                return new WOE.SweepEvent(open, position, System.Math.Min(startY, endY), System.Math.Max(startY, endY), this);
            }
            /// <summary>
            /// Returns 0 when the span lies wholly above or below both endpoints. An obstacle fixed
            /// on the query's axis (equal x values) charges WCE when the spans meet. Otherwise the
            /// obstacle's coordinate at position is interpolated, and YCE is charged if it falls
            /// within the span. Example: obstacle (0, 40) to (100, 40), queried at x 50 over y 20
            /// to 60: the crossing at 40 lies inside, so YCE is charged.
            /// </summary>
            internal override double GetCost(ABE edge, double position, double from, double to, WOE router) {
                if (to < startY && to < endY) {
                    return 0d;
                }
                if (from > startY && from > endY) {
                    return 0d;
                }
                double crossingCost = router.YCE;
                if (endX == startX) {
                    double overlap = router.WCE;
                    if (endY > startY) {
                        if (from <= endY && to >= startY) {
                            return overlap;
                        }
                        return 0d;
                    } else {
                        if (from <= startY && to >= endY) {
                            return overlap;
                        }
                        return 0d;
                    }
                }
                double slope = (endY - startY) / (endX - startX);
                double crossing = startY + slope * (position - startX);
                if (crossing <= to && crossing >= from) {
                    return crossingCost;
                }
                return 0d;
            }
        }
        /// <summary>
        /// One open or close of a sweep object at Position along the list's axis, covering Start to
        /// End across it. OpenCount is the number of objects open after this event.
        /// </summary>
        internal class SweepEvent : System.IComparable {
            internal readonly bool IsOpen;
            internal readonly double Position;
            internal readonly double Start;
            internal readonly double End;
            internal int OpenCount;
            internal readonly WOE.SweepObject Owner;
            internal SweepEvent(bool open, WOE.SweepObject owner) : this(open, 0, 0, 0, owner) {
            }
            internal SweepEvent(bool open, double position, double start, double end, WOE.SweepObject owner) {
                this.IsOpen = open;
                Owner = owner;
                this.Position = position;
                // Start always holds the smaller end.
                if (start < end) {
                    this.Start = start;
                    this.End = end;
                } else {
                    this.Start = end;
                    this.End = start;
                }
            }
            /// <summary>
            /// Orders events by Position and, at equal positions, puts opens before closes;
            /// FindEventIndex and FindInsertIndex rely on this order.
            /// </summary>
            public virtual int CompareTo(object o) {
                WOE.SweepEvent other = (WOE.SweepEvent) o;
                int result = TLE.I(Position, other.Position);
                if (result != 0) {
                    return result;
                }
                if (IsOpen) {
                    return other.IsOpen ? 0 : -1;
                } else {
                    return other.IsOpen ? 1 : 0;
                }
            }
            public override string ToString() {
	            return "Event{open=" + IsOpen + ", x=" + Position + ", yBegin=" + Start + ", yEnd=" + End + ", openEventCount=" + OpenCount + ", graphicalObject=" + Owner + '}';
            }
        }
    }
}
