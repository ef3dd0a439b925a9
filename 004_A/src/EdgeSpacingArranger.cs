/*
 * Replaces the right-angle bends of routed orthogonal edges with short diagonal cuts, and spaces
 * those cuts so that nearby edges keep their minimum distance. ArrangeEdges turns each routed edge
 * into bend segments: a SingleSegment, or a JoinedSegment for two close opposite bends. It splits
 * them into two groups by direction. Each group is projected with a shear, encoded as a rank
 * constraint graph and solved with RankAssignments.Simplex, and each segment's solved rank becomes
 * its shift. Edges not in the passed list take part only as fixed obstacles with their stored
 * shifts. BuildPoints then rewrites the bends of the passed edges, and the shared configuration
 * field is valid only while ArrangeEdges runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Router.Polyline;
using Math = System.Math;

internal class EdgeSpacingArranger
{
    /// <summary>
    /// Tolerance for coordinate comparisons. GetPoints also uses it to treat a shift as zero.
    /// </summary>
    private const double Epsilon = 1e-06;
    /// <summary>
    /// GetPoints moves the two ends of a cut by the shift s along two perpendicular legs, so the
    /// diagonal is s·√2 long. Dividing by √2 makes MinShift the shift whose diagonal has this
    /// length: 4 / 1.414 ≈ 2.83.
    /// </summary>
    private const double MinShiftLength = 4;
    /// <summary>
    /// Weights of the rank constraint edges. FixedWeight is far larger than the others, so the
    /// edges it labels act as strong ties that the solver avoids stretching.
    /// </summary>
    private const int UnitWeight = 1;
    private const int LowWeight = 10;
    private const int HighWeight = 100;
    private const int FixedWeight = 100000;
    private static readonly double Sqrt2 = Math.Sqrt(2);
    private static readonly double MinShift = MinShiftLength / Sqrt2;
    /// <summary>
    /// Keys under which BuildConstraintGraph registers the min-length and weight maps on the
    /// temporary constraint graph, so that AssignShifts and ConnectConsecutiveNodes can fetch the
    /// same maps again.
    /// </summary>
    private static readonly EdgeDpKey<int> MinEdgeLengthDpKey = new EdgeDpKey<int>(typeof(EdgeSpacingArranger), "MinEdgeLengthDpKey");
    private static readonly EdgeDpKey<int> EdgeWeightDpKey = new EdgeDpKey<int>(typeof(EdgeSpacingArranger), "EdgeWeightDpKey");
    /// <summary>
    /// Fraction of an adjacent line segment's length that one cut may use. CanJoin and
    /// LimitClearance read it.
    /// </summary>
    private double lengthRatio;
    private double spacing;
    /// <summary>
    /// Set at the start of ArrangeEdges and cleared at its end. Routed segment creation and
    /// GetMinimumDistance read it.
    /// </summary>
    private PathSearchConfiguration configuration;
    /// <summary>
    /// Scratch point reused by Project, so calls to Project must not overlap.
    /// </summary>
    private Point2D tempPoint;

    public virtual double LengthRatio
    {
        get
        {
            return this.lengthRatio;
        }
        set
        {
            // At 0.5, the two cuts at both ends of one line segment can together use at most that
            // segment's full length.
            if (value < 0 || value > 0.5)
                throw new ArgumentException("The ratio must be between 0 and 0.5!");
            this.lengthRatio = value;
        }
    }

    public virtual double Spacing
    {
        get
        {
            return this.spacing;
        }
        set
        {
            // Not range-checked. Half of it, scaled by √2, becomes the priority of routed single
            // segments, and a connector longer than it prevents a join.
            this.spacing = value;
        }
    }

    public virtual void ArrangeEdges(EdgeList edges, PathSearchResult result, PathSearchConfiguration config, HashMap segmentRequests)
    {
        this.configuration = config;
        LayoutGraph layoutGraph = config.Graph;
        IEdgeMap segmentSets = Maps.CreateHashedEdgeMap();
        YList forwardSegments = new YList();
        YList backwardSegments = new YList();
        HashSet edgeSet = new HashSet(edges);
        // Walks every edge of the graph, not just `edges`, so that edges which are not rearranged
        // still appear as fixed obstacles.
        IEdgeCursor edgeCursor = layoutGraph.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
            Edge edge = edgeCursor.Edge;
            EdgeInfo edgeInfo = result.GetEdgeInfo(edge);
            if (edgeInfo != null)
            {
                // Label points must be stored before the segment set is built, because
                // SingleSegment.ComputeClearance reads them as blocking points.
                this.CollectLabelPoints(edgeInfo, segmentRequests);
                // Edges outside the passed list keep their stored shifts and are never moved.
                bool isFixed = !edgeSet.Contains(edge);
                EdgeSegmentSet segmentSet = new EdgeSegmentSet(this, edgeInfo, isFixed);
                segmentSets.Set(edge, segmentSet);
                IToggleable iterator = CollectionExtensions.AsIterator<object>(segmentSet.Segments);
                while (iterator.IsEnabled())
                {
                    RoutingSegment segment = (RoutingSegment)iterator.GetValue();
                    // Up and right segments form one group, and left and down segments the other.
                    // Each group is solved on its own with its own shear, so constraints only
                    // arise within a group.
                    if (segment.IsUpOrRight())
                        forwardSegments.Add(segment);
                    else
                        backwardSegments.Add(segment);
                }
            }
            edgeCursor.Next();
        }
        // The two groups use opposite shears. The intersection handler orders same-direction
        // segments by dx + dy for up or right segments and by dx − dy for the rest.
        AffineTransform forwardTransform = new AffineTransform();
        forwardTransform.Shear(1, 0);
        this.AssignShifts(forwardSegments, forwardTransform);
        AffineTransform backwardTransform = new AffineTransform();
        backwardTransform.Shear(-1, 0);
        this.AssignShifts(backwardSegments, backwardTransform);
        // Only the passed edges get new points. Fixed edges keep their geometry.
        IEdgeCursor ec = edges.Edges();
        while (ec.Ok)
        {
            Edge edge = ec.Edge;
            EdgeSegmentSet segmentSet = (EdgeSegmentSet)segmentSets.Get(edge);
            if (segmentSet != null)
            {
                layoutGraph.SetPoints(edge, segmentSet.BuildPoints());
            }
            ec.Next();
        }
        // After this, GetMinimumDistance and SingleSegment.CreateRouted cannot be used until the
        // next ArrangeEdges call.
        this.configuration = null;
    }

    /// <summary>
    /// Only requests split into more than one sub-request matter. Each sub-request whose source
    /// carries edge label data contributes the port point of its first fixed candidate. If no such
    /// point is found, nothing is stored and the EdgeInfo keeps its previous label points.
    /// </summary>
    private void CollectLabelPoints(EdgeInfo edgeInfo, HashMap segmentRequests)
    {
        SegmentedPathRequest request = null;
        if (segmentRequests != null)
        {
            request = (SegmentedPathRequest)segmentRequests[edgeInfo.Edge];
        }
        if (request == null)
        {
            return;
        }
        IList<object> requests = request.GetSegmentRequests();
        if (requests != null && requests.Count > 1)
        {
            ObjectArrayList labelPoints = null;
            IToggleable iterator = CollectionExtensions.AsIterator<object>(requests);
            while (iterator.IsEnabled())
            {
                PathRequest pathRequest = (PathRequest)iterator.GetValue();
                if (pathRequest.Source.Data is EdgeLabelBounds.EdgeLabelData)
                {
                    PortAssignment portAssignment = pathRequest.GetPortCandidateInfo();
                    IList<object> candidates = portAssignment.GetFixedCandidates(true);
                    if (candidates != null && !CollectionExtensions.IsEmptyCollection<object>(candidates))
                    {
                        YPoint portPoint = portAssignment.GetPortPoint((PortCandidate)candidates[0], true);
                        if (labelPoints == null)
                        {
                            labelPoints = new ObjectArrayList();
                        }
                        labelPoints.Add(portPoint);
                    }
                }
            }
            if (labelPoints != null)
            {
                edgeInfo.SetLabelPoints(labelPoints);
            }
        }
    }

    /// <summary>
    /// A null or empty group does nothing. Otherwise a fresh constraint graph is built and solved,
    /// and each non-fixed segment's rank is turned into its shift. Fixed segments keep the shift
    /// set in CreateFixed.
    /// </summary>
    private void AssignShifts(YList segments, AffineTransform transform)
    {
        if (segments != null && !segments.IsEmpty())
        {
            Graph graph = new Graph();
            Node origin = this.BuildConstraintGraph(graph, segments, transform);
            INodeMap ranks = Maps.CreateHashedNodeMap();
            IEdgeMap minLengths = (IEdgeMap)graph.GetDataProvider(MinEdgeLengthDpKey);
            IEdgeMap weights = (IEdgeMap)graph.GetDataProvider(EdgeWeightDpKey);
            RankAssignments.Simplex(graph, ranks, weights, minLengths, Int64.MaxValue);
            // Ranks are only relative, so each segment's rank is measured from the origin node,
            // which stands for the projection of point (0, 0).
            int originRank = ranks.GetInt(origin);
            ICursor ic = segments.Cursor();
            while (ic.Ok)
            {
                RoutingSegment segment = (RoutingSegment)ic.Current;
                if (!segment.IsFixed)
                {
                    Node key = segment.node;
                    // targetPosition is the projected bend corner, so this is how far the solved
                    // rank lies from the corner itself. For example, rank 12 with origin rank 0
                    // and target 7.4 gives 4.6.
                    double distance = ranks.GetInt(key) - originRank - segment.targetPosition;
                    if (distance < 0)
                    {
                        distance = -distance;
                    }
                    double shift = distance;
                    // For single segments, a distance below MinShift becomes 0 so that no tiny cut
                    // is made. For example, 2.5 < 2.83 gives 0. Joined segments keep any distance.
                    if (!(segment is JoinedSegment))
                    {
                        shift = ((distance >= MinShift) ? distance : 0);
                    }
                    // Clamps the shift to [Offset, Clearance]. The upper bound is applied last, so
                    // Clearance wins if Offset exceeds it.
                    shift = Math.Max(shift, segment.Offset);
                    shift = Math.Min(shift, segment.Clearance);
                    segment.Shift = shift;
                }
                ic.Next();
            }
        }
    }

    /// <summary>
    /// Gives each distinct integer rank taken from the segments' inner and outer midpoints one
    /// shared rank node, and chains these nodes in rank order. Each segment gets its own node, tied
    /// to those rank nodes by the cases below. The intersection handler then adds pairwise spacing
    /// constraints. Returns the origin node so AssignShifts can measure ranks from it.
    /// </summary>
    private Node BuildConstraintGraph(Graph graph, YList segments, AffineTransform transform)
    {
        IEdgeMap minLengths = Maps.CreateHashedEdgeMap();
        graph.AddDataProvider(MinEdgeLengthDpKey, minLengths);
        IEdgeMap weights = Maps.CreateHashedEdgeMap();
        graph.AddDataProvider(EdgeWeightDpKey, weights);
        NodeList rankNodes = new NodeList();
        INodeMap nodeRanks = Maps.CreateHashedNodeMap();
        HashMap rankToNode = new HashMap();
        Node origin = graph.CreateNode();
        rankNodes.Add(origin);
        int originRank = LangSupport.TruncateToInt(Math.Ceiling(this.Project(0, 0, transform)));
        nodeRanks.SetInt(origin, originRank);
        rankToNode[originRank] = origin;
        INodeMap segmentRanks = Maps.CreateHashedNodeMap();
        ICursor ic = segments.Cursor();
        while (ic.Ok)
        {
            RoutingSegment segment = (RoutingSegment)ic.Current;
            double x = segment.X;
            double y = segment.Y;
            // Stored for AssignShifts, which compares the solved rank against this projected
            // corner.
            segment.targetPosition = this.Project(x, y, transform);
            double outerX = segment.GetOuterX();
            double outerY = segment.GetOuterY();
            // The outer rank comes from the midpoint between the corner and the outer point, which
            // lies Offset away. The inner rank comes from the midpoint toward the Clearance point.
            // The two are rounded in opposite directions, chosen by IsVertical.
            int? outerRank = this.ToRank((x + outerX) / 2, (y + outerY) / 2, transform, !segment.IsVertical());
            Node outerNode = null;
            // Fixed segments get no outer node; they are tied only to their inner rank.
            if (!segment.IsFixed)
            {
                // rankToNode makes all segments in the group that share a rank value share one
                // node.
                outerNode = (Node)rankToNode[outerRank];
                if (outerNode == null)
                {
                    outerNode = graph.CreateNode();
                    rankToNode[outerRank] = outerNode;
                    nodeRanks.SetInt(outerNode, (int)outerRank);
                    rankNodes.Add(outerNode);
                }
            }
            double innerX = segment.GetInnerX();
            double innerY = segment.GetInnerY();
            int? innerRank = this.ToRank((x + innerX) / 2, (y + innerY) / 2, transform, segment.IsVertical());
            Node innerNode = (Node)rankToNode[innerRank];
            if (innerNode == null)
            {
                innerNode = graph.CreateNode();
                rankToNode[innerRank] = innerNode;
                nodeRanks.SetInt(innerNode, (int)innerRank);
                rankNodes.Add(innerNode);
            }
            Node segmentNode = graph.CreateNode();
            // Records the inner rank. The intersection handler uses it to order crossing segments
            // of different directions.
            segmentRanks.SetInt(segmentNode, (int)innerRank);
            segment.node = segmentNode;
            // A heavy edge from the inner rank node holds a fixed segment at its inner rank.
            if (segment.IsFixed)
            {
                Edge fixedEdge = graph.CreateEdge(innerNode, segmentNode);
                weights.SetInt(fixedEdge, FixedWeight);
            }
            else if ((int)outerRank - (int)innerRank == 0)
            {
                // When inner and outer rank coincide, a heavy edge from that rank node holds the
                // segment at it.
                Edge sameRankEdge = graph.CreateEdge(outerNode, segmentNode);
                weights.SetInt(sameRankEdge, FixedWeight);
            }
            else
            {
                // The segment node is placed between the inner and outer rank nodes, and a helper
                // node sits at least minLength before the outer node. The two unit-weighted helper
                // edges cost (segment − helper) + (outer − helper). On their own, these are least
                // when the segment lies exactly minLength ranks short of the outer node. The
                // negative-delta branch mirrors this.
                Node helperNode = graph.CreateNode();
                int rankDelta = (int)outerRank - (int)innerRank;
                Edge segmentEdge;
                Edge outerEdge;
                if (rankDelta > 0)
                {
                    graph.CreateEdge(segmentNode, outerNode);
                    graph.CreateEdge(innerNode, helperNode);
                    segmentEdge = graph.CreateEdge(helperNode, segmentNode);
                    outerEdge = graph.CreateEdge(helperNode, outerNode);
                }
                else
                {
                    graph.CreateEdge(outerNode, segmentNode);
                    graph.CreateEdge(helperNode, innerNode);
                    segmentEdge = graph.CreateEdge(segmentNode, helperNode);
                    outerEdge = graph.CreateEdge(outerNode, helperNode);
                }
                weights.SetInt(segmentEdge, UnitWeight);
                // The wanted distance is priority minus offset converted by ToRank. It is capped
                // at |rankDelta| so it never exceeds the span between the two rank nodes.
                int minLength = Math.Min(this.ToRank(segment.Priority - segment.offset, 0, transform, true), Math.Abs(rankDelta));
                minLengths.SetInt(outerEdge, minLength);
                weights.SetInt(outerEdge, UnitWeight);
            }
            ic.Next();
        }
        // Chaining has to wait until every segment has added its rank nodes.
        this.ConnectConsecutiveNodes(graph, rankNodes, nodeRanks);
        this.AddIntersectionConstraints(segments, graph, minLengths, weights, segmentRanks);
        return origin;
    }

    /// <summary>
    /// Projects the point and rounds it to an integer rank: 3.2 becomes 3 when rounding down and 4
    /// when rounding up.
    /// </summary>
    private int ToRank(double x, double y, AffineTransform transform, bool roundUp)
    {
        double value = this.Project(x, y, transform);
        if (!roundUp)
            return LangSupport.TruncateToInt(Math.Floor(value));
        else
            return LangSupport.TruncateToInt(Math.Ceiling(value));
    }

    /// <summary>
    /// Returns only the x coordinate of the transformed point, which is the one-dimensional
    /// position the rank solver works with.
    /// </summary>
    private double Project(double x, double y, AffineTransform transform)
    {
        this.tempPoint.SetLocation(x, y);
        transform.Transform(this.tempPoint, this.tempPoint);
        return this.tempPoint.X;
    }

    /// <summary>
    /// Sorts the rank nodes ascending and links each node to the next with a heavy edge whose min
    /// length is their rank difference. For example, ranks 0, 3 and 7 give edges with min lengths 3
    /// and 4, so the solver keeps the nodes spaced as their values.
    /// </summary>
    private void ConnectConsecutiveNodes(Graph graph, NodeList nodes, INodeMap ranks)
    {
        nodes.Sort(new NodeRankMapComparer(ranks));
        IEdgeMap minLengths = (IEdgeMap)graph.GetDataProvider(MinEdgeLengthDpKey);
        IEdgeMap weights = (IEdgeMap)graph.GetDataProvider(EdgeWeightDpKey);
        Node previous = null;
        INodeCursor nodeCursor = nodes.Nodes();
        while (nodeCursor.Ok)
        {
            Node node = nodeCursor.Node;
            if (previous != null)
            {
                Edge edge = graph.CreateEdge(previous, node);
                weights.SetInt(edge, FixedWeight);
                int rank = ranks.GetInt(node);
                int previousRank = ranks.GetInt(previous);
                int delta = rank - previousRank;
                minLengths.SetInt(edge, delta);
            }
            previous = node;
            nodeCursor.Next();
        }
    }

    private void AddIntersectionConstraints(YList segments, Graph graph, IEdgeMap minLengths, IEdgeMap weights, IDataProvider segmentRanks)
    {
        // Passes the segment ranks map (the inner ranks) as the ordering source for crossing
        // segments.
        IntersectionAlgorithm.Intersect(segments, new IntersectionHandler(this, graph, minLengths, weights, segmentRanks));
    }

    /// <summary>
    /// Takes the larger of the two edges' minimum edge-to-edge distances. It reads configuration,
    /// so it only works during ArrangeEdges.
    /// </summary>
    private double GetMinimumDistance(RoutingSegment first, RoutingSegment second)
    {
        EdgeLayoutDescriptor firstDescriptor = configuration.EdgeRouter.GetEdgeLayoutDescriptor(first.Edge);
        EdgeLayoutDescriptor secondDescriptor = configuration.EdgeRouter.GetEdgeLayoutDescriptor(second.Edge);
        return Math.Max(firstDescriptor.MinimumEdgeToEdgeDistance, secondDescriptor.MinimumEdgeToEdgeDistance);
    }

    public EdgeSpacingArranger()
    {
        this.tempPoint = new Point2D();
    }

    /// <summary>
    /// Orders nodes by ascending rank in the given map. Equal ranks compare as 0.
    /// </summary>
    private sealed class NodeRankMapComparer : IComparer<object>
    {
        private readonly INodeMap ranks;

        public NodeRankMapComparer(INodeMap ranks)
        {
            this.ranks = ranks;
        }

        public int Compare(object first, object second)
        {
            int firstRank = this.ranks.GetInt(first);
            int secondRank = this.ranks.GetInt(second);
            if (firstRank < secondRank)
            {
                return -1;
            }
            if (firstRank > secondRank)
            {
                return 1;
            }
            return 0;
        }
    }

    /// <summary>
    /// Turns each segment pair reported by IntersectionAlgorithm.Intersect into soft constraints
    /// between the two segments' constraint nodes.
    /// </summary>
    private sealed class IntersectionHandler : IntersectionAlgorithm.IIntersectionHandler
    {
        private readonly Graph graph;
        private readonly IEdgeMap minLengths;
        private readonly IEdgeMap weights;
        private readonly IDataProvider ranks;
        private readonly EdgeSpacingArranger arranger;

        public IntersectionHandler(EdgeSpacingArranger arranger, Graph graph, IEdgeMap minLengths, IEdgeMap weights, IDataProvider ranks)
        {
            this.arranger = arranger;
            this.graph = graph;
            this.minLengths = minLengths;
            this.weights = weights;
            this.ranks = ranks;
        }

        public void CheckIntersection(object object1, object object2)
        {
            RoutingSegment segment = (RoutingSegment)object1;
            RoutingSegment other = (RoutingSegment)object2;
            // Two fixed segments cannot move, so no constraint is added.
            if (segment.IsFixed && other.IsFixed)
            {
                return;
            }
            Node node = segment.node;
            Node otherNode = other.node;
            // A pair involving a fixed segment gets the lower weight, so moving segments give way
            // to it less forcefully.
            int weight = (segment.IsFixed || other.IsFixed) ? LowWeight : HighWeight;
            // Same owner: each segment node gets an edge to a shared join node, with min length 0.
            // The cost (join − a) + (join − b) is least, at |a − b|, when the join sits at the
            // larger rank, so the pair is pulled to the same rank.
            if (segment.Owner != null && segment.Owner == other.Owner)
            {
                Node joinNode = this.graph.CreateNode();
                Edge edge = this.graph.CreateEdge(node, joinNode);
                Edge otherEdge = this.graph.CreateEdge(otherNode, joinNode);
                this.minLengths.SetInt(edge, 0);
                this.weights.SetInt(edge, weight);
                this.minLengths.SetInt(otherEdge, 0);
                this.weights.SetInt(otherEdge, weight);
                return;
            }
            // Sink A gets the edge from the leading segment with min length `distance` and the
            // weighted edge from the trailing segment. Together they charge for the trailing
            // segment lying less than `distance` past the leading one. On sink B only the trailing
            // edge is weighted, which charges for the trailing segment falling behind.
            Node sinkA = this.graph.CreateNode();
            Edge segmentToA = this.graph.CreateEdge(node, sinkA);
            Edge otherToA = this.graph.CreateEdge(otherNode, sinkA);
            Node sinkB = this.graph.CreateNode();
            Edge segmentToB = this.graph.CreateEdge(node, sinkB);
            Edge otherToB = this.graph.CreateEdge(otherNode, sinkB);
            // Rounded up to whole ranks: distances of 3 and 5.5 give 6.
            int distance = LangSupport.TruncateToInt(Math.Ceiling(this.arranger.GetMinimumDistance(segment, other)));
            // For the same direction, the order follows the projected position: for up or right
            // segments, dx + dy > 0 means `other` lies further along, so `segment` leads.
            if (segment.Direction == other.Direction)
            {
                double dx = other.X - segment.X;
                double dy = other.Y - segment.Y;
                if ((segment.IsUpOrRight() && dx + dy > 0) || (!segment.IsUpOrRight() && dx - dy > 0))
                {
                    this.minLengths.SetInt(segmentToA, distance);
                    this.minLengths.SetInt(otherToA, 0);
                    this.weights.SetInt(otherToA, LowWeight);
                    this.weights.SetInt(otherToB, weight);
                }
                else
                {
                    this.minLengths.SetInt(otherToA, distance);
                    this.minLengths.SetInt(segmentToA, 0);
                    this.weights.SetInt(segmentToA, LowWeight);
                    this.weights.SetInt(segmentToB, weight);
                }
                return;
            }
            // Crossing segments that share a segment group get no spacing constraint.
            IList<object> groups = segment.Groups;
            IList<object> otherGroups = other.Groups;
            if (!CollectionExtensions.IsEmptyCollection<object>(groups) && !CollectionExtensions.IsEmptyCollection<object>(otherGroups))
            {
                IToggleable iterator = CollectionExtensions.AsIterator<object>(groups);
                while (iterator.IsEnabled())
                {
                    object current = iterator.GetValue();
                    if (otherGroups.Contains(current))
                    {
                        return;
                    }
                }
            }
            // Segments of different directions are ordered by their inner ranks. On a tie `before`
            // is false, so `other` leads.
            bool before = this.ranks.GetInt(node) < this.ranks.GetInt(otherNode);
            if (segment.IsVertical())
            {
                if (before)
                {
                    this.minLengths.SetInt(segmentToA, distance);
                    this.minLengths.SetInt(otherToA, 0);
                    this.weights.SetInt(otherToA, LowWeight);
                    this.weights.SetInt(otherToB, HighWeight);
                }
                else
                {
                    this.minLengths.SetInt(otherToA, distance);
                    this.minLengths.SetInt(segmentToA, 0);
                    this.weights.SetInt(segmentToA, LowWeight);
                    this.weights.SetInt(segmentToB, HighWeight);
                }
                return;
            }
            if (before)
            {
                this.minLengths.SetInt(segmentToA, distance);
                this.minLengths.SetInt(otherToA, 0);
                this.weights.SetInt(otherToA, LowWeight);
                this.weights.SetInt(otherToB, HighWeight);
                return;
            }
            this.minLengths.SetInt(otherToA, distance);
            this.minLengths.SetInt(segmentToA, 0);
            this.weights.SetInt(segmentToA, LowWeight);
            this.weights.SetInt(segmentToB, HighWeight);
        }
    }

    /// <summary>
    /// Turns one edge's line segments into bend segments. Two close bends that turn opposite ways
    /// are merged into a JoinedSegment, and each bend's clearance is limited by LengthRatio.
    /// </summary>
    internal class EdgeSegmentSet
    {
        private readonly IList<object> segments;
        private readonly EdgeSpacingArranger arranger;

        internal EdgeSegmentSet(EdgeSpacingArranger arranger, EdgeInfo edgeInfo, bool isFixed)
        {
            this.arranger = arranger;
            LineSegment[] lineSegments = edgeInfo.CalculateLineSegments();
            ObjectArrayList list = new ObjectArrayList();
            // For example, Spacing 10 gives 5 · 1.414 ≈ 7.07.
            double priority = this.arranger.Spacing / 2.0 * Sqrt2;
            SingleSegment pending = null;
            IToggleable fixedShifts;
            // Fixed edges take their shifts from the stored source cell segment values, in order.
            if (isFixed && edgeInfo.sourceCellSegments != null)
            {
                fixedShifts = CollectionExtensions.AsIterator<object>(edgeInfo.sourceCellSegments);
            }
            else
            {
                fixedShifts = CollectionExtensions.AsIterator<object>(ListUtilities.EmptyList);
            }
            // Bend i lies between line segments i and i + 1, and exists only where the orientation
            // changes.
            for (int i = 0; i < lineSegments.Length - 1; i++)
            {
                LineSegment lineSegment = lineSegments[i];
                LineSegment nextLineSegment = lineSegments[i + 1];
                if (EdgeRouter.IsHorizontalSegment(lineSegment) != EdgeRouter.IsHorizontalSegment(nextLineSegment))
                {
                    SingleSegment current;
                    if (isFixed)
                    {
                        // A fixed bend takes the next stored shift, or 0 once the stored values
                        // run out.
                        double shift = fixedShifts.IsEnabled() ? LangSupport.ConvertToDouble((double?)fixedShifts.GetValue()) : 0.0;
                        current = SingleSegment.CreateFixed(lineSegment, nextLineSegment, edgeInfo, i, shift);
                    }
                    else
                    {
                        // Passing Length − 1 as the segment count lets ComputeClearance recognize
                        // the last bend, whose index is Length − 2.
                        current = SingleSegment.CreateRouted(lineSegment, nextLineSegment, edgeInfo, i, lineSegments.Length - 1, this.arranger.configuration);
                        current.Priority = priority;
                    }
                    // `pending` holds the previous bend so that it can still be joined. It is
                    // reset after a join, so each bend joins at most once.
                    if (this.CanJoin(pending, current))
                    {
                        if (!isFixed)
                        {
                            // In a join, the earlier bend is limited only by its first line
                            // segment and the later one only by its second. The connector between
                            // them is bounded through the JoinedSegment's Offset instead.
                            this.LimitClearance(pending, true, false);
                            this.LimitClearance(current, false, true);
                        }
                        list.Add(new JoinedSegment(pending, current, isFixed));
                        pending = null;
                    }
                    else if (pending != null)
                    {
                        if (!isFixed)
                        {
                            // A bend that stays single is limited by both of its line segments.
                            this.LimitClearance(pending, true, true);
                        }
                        list.Add(pending);
                        pending = current;
                    }
                    else
                    {
                        pending = current;
                    }
                }
            }
            // Flushes the last bend, which had no successor to join with.
            if (pending != null)
            {
                if (!isFixed)
                {
                    this.LimitClearance(pending, true, true);
                }
                list.Add(pending);
            }
            this.segments = list;
        }

        /// <summary>
        /// Two bends can join only if they share the same middle line segment, that middle is no
        /// longer than Spacing, and the space both ends may use covers it. For example, with ratio
        /// 0.3 and outer lengths 20 and 30, the space is 6 + 9 = 15, so a middle of 8 passes while
        /// a middle of 12 &gt; 10 fails the Spacing test. The bends must also differ in both
        /// IsLeftOrUp and IsVertical.
        /// </summary>
        private bool CanJoin(SingleSegment first, SingleSegment second)
        {
            if (first != null)
            {
                if (ReferenceEquals(first.secondSegment, second.firstSegment))
                {
                    double length = first.secondSegment.Length();
                    double firstSpace = Math.Min(first.Clearance, first.firstSegment.Length() * this.arranger.LengthRatio);
                    double secondSpace = Math.Min(second.Clearance, second.secondSegment.Length() * this.arranger.LengthRatio);
                    if (!(length > this.arranger.Spacing) && firstSpace + secondSpace >= length)
                    {
                        return first.IsLeftOrUp() != second.IsLeftOrUp() && first.IsVertical() != second.IsVertical();
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Caps clearance at LengthRatio times the shorter selected leg. For example, ratio 0.25
        /// and a leg of 40 give at most 10. With neither leg selected the length stays
        /// Double.MaxValue.
        /// </summary>
        private void LimitClearance(SingleSegment segment, bool useFirst, bool useSecond)
        {
            double length = Double.MaxValue;
            if (useFirst)
            {
                length = segment.firstSegment.Length();
            }
            if (useSecond)
            {
                double secondLength = segment.secondSegment.Length();
                length = Math.Min(length, secondLength);
            }
            double clearance = this.arranger.LengthRatio * length;
            segment.Clearance = Math.Min(clearance, segment.Clearance);
        }

        public virtual IList<object> Segments
        {
            get
            {
                return this.segments;
            }
        }

        /// <summary>
        /// Concatenates the points of each segment in order. An edge without bends gets an empty
        /// list.
        /// </summary>
        public virtual YList BuildPoints()
        {
            YList list = new YList();
            if (this.segments != null && !CollectionExtensions.IsEmptyCollection<object>(this.segments))
            {
                IToggleable iterator = CollectionExtensions.AsIterator<object>(this.segments);
                while (iterator.IsEnabled())
                {
                    RoutingSegment segment = (RoutingSegment)iterator.GetValue();
                    list.Splice(segment.GetPoints());
                }
                return list;
            }
            return list;
        }
    }

    /// <summary>
    /// One bend, or one joined pair, with its corner at (x, y) and a direction from GetDirection.
    /// Offset and Clearance bound the shift. `node` and `targetPosition` are per-solve data written
    /// by BuildConstraintGraph and read by AssignShifts and the intersection handler.
    /// </summary>
    public abstract class RoutingSegment : IPlaneObject
    {
        /// <summary>
        /// Vertical means Up or Down, left-or-up means Left or Up, and up-or-right means Up or
        /// Right. These three tests select the signs in all corner calculations.
        /// </summary>
        public const sbyte DirectionLeft = 0;
        public const sbyte DirectionUp = 1;
        public const sbyte DirectionRight = 2;
        public const sbyte DirectionDown = 3;
        private readonly sbyte direction;
        private readonly Edge edge;
        private readonly double x;
        private readonly double y;
        private bool isFixed;
        internal double targetPosition;
        internal Node node;
        internal double offset;
        private double clearance;
        private double shift;
        private double priority;

        public abstract YList GetPoints();

        public abstract YRectangle BoundingBox { get; }

        protected RoutingSegment(Edge edge, double x, double y, sbyte direction)
        {
            this.edge = edge;
            this.x = x;
            this.y = y;
            this.direction = direction;
        }

        public virtual sbyte Direction
        {
            get
            {
                return this.direction;
            }
        }

        public virtual bool IsVertical()
        {
            return this.direction == 1 || this.direction == 3;
        }

        public virtual bool IsLeftOrUp()
        {
            return this.direction == 0 || this.direction == 1;
        }

        public virtual bool IsUpOrRight()
        {
            return this.direction == 1 || this.direction == 2;
        }

        public virtual Edge Edge
        {
            get
            {
                return this.edge;
            }
        }

        public virtual double X
        {
            get
            {
                return this.x;
            }
        }

        public virtual double Y
        {
            get
            {
                return this.y;
            }
        }

        /// <summary>
        /// The outer point lies Offset away from the corner, diagonally in the direction the cut
        /// moves. For example, an Up corner at (100, 50) with offset 2 gives (98, 48). The inner
        /// methods do the same with Clearance.
        /// </summary>
        public virtual double GetOuterX()
        {
            if (!this.IsVertical())
            {
                return this.x + this.offset;
            }
            return this.x - this.offset;
        }

        public virtual double GetOuterY()
        {
            if (!this.IsLeftOrUp())
            {
                return this.y + this.offset;
            }
            return this.y - this.offset;
        }

        public virtual double GetInnerX()
        {
            if (!this.IsVertical())
            {
                return this.x + this.clearance;
            }
            return this.x - this.clearance;
        }

        public virtual double GetInnerY()
        {
            if (!this.IsLeftOrUp())
            {
                return this.y + this.clearance;
            }
            return this.y - this.clearance;
        }

        protected internal virtual double Offset
        {
            get
            {
                return this.offset;
            }
            protected set
            {
                this.offset = value;
            }
        }

        protected internal virtual double Clearance
        {
            get
            {
                return this.clearance;
            }
            set
            {
                this.clearance = value;
            }
        }

        public virtual double Shift
        {
            get
            {
                return this.shift;
            }
            set
            {
                this.shift = value;
            }
        }

        public virtual double Priority
        {
            get
            {
                return this.priority;
            }
            set
            {
                this.priority = value;
            }
        }

        /// <summary>
        /// Null by default, so the same-owner join in the intersection handler never applies to
        /// such segments.
        /// </summary>
        public virtual object Owner
        {
            get
            {
                return null;
            }
        }

        public virtual IList<object> Groups
        {
            get
            {
                return ListUtilities.EmptyList;
            }
        }

        public virtual bool IsFixed
        {
            get
            {
                return this.isFixed;
            }
            protected set
            {
                this.isFixed = value;
            }
        }

        /// <summary>
        /// Classifies the corner at (vertical x, horizontal y). A vertical leg above and a
        /// horizontal leg not to the left gives Left (0); above and to the left gives Up (1); below
        /// and not to the left gives Right (2); below and to the left gives Down (3).
        /// </summary>
        public static sbyte GetDirection(LineSegment horizontal, LineSegment vertical)
        {
            bool above = (Math.Min(vertical.FirstEndPoint.Y, vertical.SecondEndPoint.Y) + EdgeSpacingArranger.Epsilon) < horizontal.FirstEndPoint.Y;
            bool right = (Math.Min(horizontal.FirstEndPoint.X, horizontal.SecondEndPoint.X) + EdgeSpacingArranger.Epsilon) < vertical.FirstEndPoint.X;
            if (above && !right)
            {
                return 0;
            }
            if (above)
            {
                return 1;
            }
            if (!right)
            {
                return 2;
            }
            return 3;
        }
    }

    /// <summary>
    /// A single bend between two perpendicular line segments, with the groups of both segments and
    /// the line segment references CanJoin and LimitClearance rely on.
    /// </summary>
    public class SingleSegment : RoutingSegment
    {
        private EdgeInfo edgeInfo;
        internal readonly LineSegment firstSegment;
        internal readonly LineSegment secondSegment;
        private int index;
        private object owner;
        private IList<object> groups;
        private YRectangle bounds;

        public static SingleSegment CreateRouted(LineSegment first, LineSegment second, EdgeInfo edgeInfo, int index, int segmentCount, PathSearchConfiguration config)
        {
            SingleSegment segment = SingleSegment.Create(first, second, edgeInfo, index, false);
            // Routed bends get their clearance from geometry; the arranger sets their shift later.
            segment.Clearance = segment.ComputeClearance(segmentCount, config);
            return segment;
        }

        public static SingleSegment CreateFixed(LineSegment first, LineSegment second, EdgeInfo edgeInfo, int index, double shift)
        {
            SingleSegment segment = SingleSegment.Create(first, second, edgeInfo, index, true);
            segment.Shift = shift;
            // Shift, Offset and Clearance all equal the stored shift, so the clamp range is a
            // single value and the inner and outer points coincide.
            segment.Offset = shift;
            segment.Clearance = shift;
            return segment;
        }

        private static SingleSegment Create(LineSegment first, LineSegment second, EdgeInfo edgeInfo, int index, bool isFixed)
        {
            LineSegment horizontal = EdgeRouter.IsHorizontalSegment(first) ? first : second;
            LineSegment vertical = EdgeRouter.IsVerticalSegment(first) ? first : second;
            // The corner is where the vertical leg's x meets the horizontal leg's y.
            double x = vertical.FirstEndPoint.X;
            double y = horizontal.FirstEndPoint.Y;
            sbyte direction = RoutingSegment.GetDirection(horizontal, vertical);
            return new SingleSegment(first, second, edgeInfo, index, x, y, direction, isFixed);
        }

        internal SingleSegment(LineSegment first, LineSegment second, EdgeInfo edgeInfo, int index, double x, double y, sbyte direction, bool isFixed)
            : base(edgeInfo.Edge, x, y, direction)
        {
            this.edgeInfo = edgeInfo;
            this.firstSegment = first;
            this.secondSegment = second;
            this.index = index;
            this.IsFixed = isFixed;
            // Groups come from the segment infos at index and index + 1, and Owner is the group of
            // the second. JoinedSegment.Owner relies on this when two bends of one edge are
            // merged.
            SegmentGroup segmentGroup = edgeInfo.GetSegmentInfo(index).SegmentGroup;
            SegmentGroup nextSegmentGroup = edgeInfo.GetSegmentInfo(index + 1).SegmentGroup;
            this.owner = nextSegmentGroup;
            if (segmentGroup == null && nextSegmentGroup == null)
            {
                this.groups = ListUtilities.EmptyList;
                return;
            }
            this.groups = new ObjectArrayList();
            if (segmentGroup != null)
            {
                this.groups.Add(segmentGroup);
            }
            if (nextSegmentGroup != null)
            {
                this.groups.Add(nextSegmentGroup);
            }
        }

        public override object Owner
        {
            get
            {
                return this.owner;
            }
        }

        public override IList<object> Groups
        {
            get
            {
                return this.groups;
            }
        }

        /// <summary>
        /// A square of side Clearance at the corner, extending left when vertical and up when
        /// left-or-up, which covers the area a cut may use.
        /// </summary>
        private YRectangle CreateBounds()
        {
            double size = Clearance;
            return new YRectangle(X - (IsVertical() ? size : 0), Y - (IsLeftOrUp() ? size : 0), size, size);
        }

        public override YRectangle BoundingBox
        {
            get
            {
                // Built on first access and then kept, so it reflects the Clearance at that
                // moment.
                if (bounds == null)
                {
                    bounds = CreateBounds();
                }
                return bounds;
            }
        }

        /// <summary>
        /// The clearance is the smallest of the usable lengths of both legs, the distances to
        /// blocking points, and the limits of the partition cells at this bend.
        /// </summary>
        private double ComputeClearance(int segmentCount, PathSearchConfiguration config)
        {
            double firstLength = this.firstSegment.Length();
            if (this.index == 0)
            {
                NodeHalo halo = NodeHalo.GetHalo(config.Graph, this.Edge.Source);
                // At the first bend, the start of the leg is reserved: the larger of the minimum
                // first segment length and the node-to-edge distance, plus the source halo on the
                // side the edge leaves through. For example, 10, 5 and a halo of 3 reduce a leg of
                // 20 to 7.
                double distance = Math.Max(config.EdgeRouter.GetEdgeLayoutDescriptor(this.Edge).MinimumFirstSegmentLength, config.EdgeRouter.MinimumNodeToEdgeDistance);
                if (this.firstSegment.DeltaX > EdgeSpacingArranger.Epsilon)
                {
                    distance += halo.right;
                }
                else if (this.firstSegment.DeltaX < -1e-06)
                {
                    distance += halo.left;
                }
                else if (this.firstSegment.DeltaY > EdgeSpacingArranger.Epsilon)
                {
                    distance += halo.bottom;
                }
                else
                {
                    distance += halo.Top;
                }
                firstLength = Math.Max(0, firstLength - distance);
            }
            double secondLength = this.secondSegment.Length();
            // The last bend reserves the end of its second leg in the same way, using the target
            // halo on the side the edge enters from.
            if (this.index == segmentCount - 1)
            {
                NodeHalo targetHalo = NodeHalo.GetHalo(config.Graph, this.Edge.Target);
                double targetDistance = Math.Max(config.EdgeRouter.GetEdgeLayoutDescriptor(this.Edge).MinimumLastSegmentLength, config.EdgeRouter.MinimumNodeToEdgeDistance);
                if (this.secondSegment.DeltaX > EdgeSpacingArranger.Epsilon)
                {
                    targetDistance += targetHalo.left;
                }
                else if (this.secondSegment.DeltaX < -1e-06)
                {
                    targetDistance += targetHalo.right;
                }
                else if (this.secondSegment.DeltaY > EdgeSpacingArranger.Epsilon)
                {
                    targetDistance += targetHalo.Top;
                }
                else
                {
                    targetDistance += targetHalo.bottom;
                }
                secondLength = Math.Max(0, secondLength - targetDistance);
            }
            // A cut must not pass an intermediate routing point or a label point. Each point on a
            // leg caps that leg at its distance from the corner end.
            IList<object> points = this.GetBlockingPoints(this.edgeInfo);
            if (points != null)
            {
                IToggleable iterator = CollectionExtensions.AsIterator<object>(points);
                while (iterator.IsEnabled())
                {
                    YPoint point = (YPoint)iterator.GetValue();
                    if (this.firstSegment.Contains(point))
                    {
                        double firstDistance = this.firstSegment.SecondEndPoint.DistanceTo(point);
                        firstLength = Math.Min(firstLength, firstDistance);
                    }
                    if (this.secondSegment.Contains(point))
                    {
                        double secondDistance = this.secondSegment.FirstEndPoint.DistanceTo(point);
                        secondLength = Math.Min(secondLength, secondDistance);
                    }
                }
            }
            double clearance = Math.Min(firstLength, secondLength);
            // The cells at this bend cap the clearance by the distance to the cell border on the
            // side the cut moves toward. They also cap it by the sum of the distances to one x
            // border and the opposite y border.
            PartitionCell verticalCell = this.edgeInfo.verticalCells[this.index];
            PartitionCell horizontalCell = this.edgeInfo.horizontalCells[this.index];
            if (verticalCell != null)
            {
                double toMinY = Math.Abs(Y - verticalCell.MinY);
                double toMaxY = Math.Abs(Y - verticalCell.MaxY);
                double remainingY;
                double toBorderX;
                if (!IsLeftOrUp())
                {
                    clearance = Math.Min(clearance, toMaxY);
                    remainingY = toMinY;
                }
                else
                {
                    clearance = Math.Min(clearance, toMinY);
                    remainingY = toMaxY;
                }
                if (IsVertical())
                    toBorderX = Math.Abs(X - verticalCell.MinX);
                else
                    toBorderX = Math.Abs(X - verticalCell.MaxX);
                clearance = Math.Min(clearance, toBorderX + remainingY);
            }
            if (horizontalCell != null)
            {
                double toMinX = Math.Abs(X - horizontalCell.MinX);
                double toMaxX = Math.Abs(X - horizontalCell.MaxX);
                double remainingX;
                double toBorderY;
                if (IsVertical())
                {
                    clearance = Math.Min(clearance, toMinX);
                    remainingX = toMaxX;
                }
                else
                {
                    clearance = Math.Min(clearance, toMaxX);
                    remainingX = toMinX;
                }
                if (IsLeftOrUp())
                    toBorderY = Math.Abs(Y - horizontalCell.MinY);
                else
                    toBorderY = Math.Abs(Y - horizontalCell.MaxY);
                clearance = Math.Min(clearance, toBorderY + remainingX);
            }
            return clearance;
        }

        /// <summary>
        /// Returns whichever of the two lists exists, a merged copy when both exist (routing points
        /// first), or null when neither does.
        /// </summary>
        private IList<object> GetBlockingPoints(EdgeInfo info)
        {
            IList<object> intermediateRoutingPoints = info.GetIntermediateRoutingPoints();
            ObjectArrayList labelPoints = info.GetLabelPoints();
            ObjectArrayList combined = null;
            if (intermediateRoutingPoints != null)
            {
                if (labelPoints == null)
                {
                    return intermediateRoutingPoints;
                }
                combined = new ObjectArrayList(intermediateRoutingPoints);
            }
            if (labelPoints != null)
            {
                if (combined == null)
                {
                    return labelPoints;
                }
                combined.AddAll(labelPoints);
                return combined;
            }
            return null;
        }

        /// <summary>
        /// A shift below Epsilon keeps the plain corner. Otherwise the corner becomes two points,
        /// shift away along each leg, emitted in the order the legs are traversed. For example, an
        /// Up corner at (100, 50) with shift 5 gives (100, 45) and (95, 50).
        /// </summary>
        public override YList GetPoints()
        {
            YList list = new YList();
            double x = this.X;
            double y = this.Y;
            double shift = this.Shift;
            if (shift < EdgeSpacingArranger.Epsilon)
            {
                list.Add(new YPoint(x, y));
                return list;
            }
            double verticalX = x;
            double verticalY = this.IsLeftOrUp() ? y - shift : y + shift;
            double horizontalX = this.IsVertical() ? x - shift : x + shift;
            double horizontalY = y;
            if (EdgeRouter.IsVerticalSegment(this.firstSegment))
            {
                list.Add(new YPoint(verticalX, verticalY));
                list.Add(new YPoint(horizontalX, horizontalY));
            }
            else
            {
                list.Add(new YPoint(horizontalX, horizontalY));
                list.Add(new YPoint(verticalX, verticalY));
            }
            return list;
        }
    }

    /// <summary>
    /// Two opposite bends joined by a short connector, replaced by a single diagonal. Its shift may
    /// range from the connector length minus the second bend's clearance up to the first bend's
    /// clearance.
    /// </summary>
    public class JoinedSegment : RoutingSegment
    {
        private SingleSegment first;
        private SingleSegment second;
        private YRectangle bounds;

        public JoinedSegment(SingleSegment first, SingleSegment second, bool isFixed)
            : base(first.Edge, first.X, first.Y, first.Direction)
        {
            this.first = first;
            this.second = second;
            this.IsFixed = isFixed;
            LineSegment connector = first.secondSegment;
            double length = connector.Length();
            // For example, a connector of 8 with clearances 7 (first) and 6 (second) gives offset
            // 2 and clearance 7. The priority is then the half-length 4, clamped into that range.
            double minimum = length - second.Clearance;
            this.Offset = minimum;
            double maximum = first.Clearance;
            this.Clearance = maximum;
            double extent = maximum - minimum;
            double half = length / 2.0;
            this.Priority = Math.Max(minimum, Math.Min(maximum, half));
            // The box spans the connector's length along it and length + extent across it, on the
            // side given by the direction.
            if (EdgeRouter.IsHorizontalSegment(connector))
            {
                double minX = Math.Min(connector.FirstEndPoint.X, connector.SecondEndPoint.X);
                if (this.IsLeftOrUp())
                {
                    this.bounds = new YRectangle(minX, this.Y - maximum, length, length + extent);
                    return;
                }
                this.bounds = new YRectangle(minX, this.Y - length + minimum, length, length + extent);
                return;
            }
            else
            {
                double minY = Math.Min(connector.FirstEndPoint.Y, connector.SecondEndPoint.Y);
                if (this.IsVertical())
                {
                    this.bounds = new YRectangle(this.X - maximum, minY, length + extent, length);
                    return;
                }
                this.bounds = new YRectangle(this.X - length + minimum, minY, length + extent, length);
                return;
            }
        }

        public override YRectangle BoundingBox
        {
            get
            {
                return this.bounds;
            }
        }

        public override object Owner
        {
            get
            {
                return this.first.Owner;
            }
        }

        public override IList<object> Groups
        {
            get
            {
                IList<object> firstGroups = this.first.Groups;
                IList<object> secondGroups = this.second.Groups;
                if (CollectionExtensions.IsEmptyCollection<object>(firstGroups))
                {
                    return secondGroups;
                }
                if (CollectionExtensions.IsEmptyCollection<object>(secondGroups))
                {
                    return firstGroups;
                }
                ObjectArrayList result = new ObjectArrayList(firstGroups.Count + secondGroups.Count);
                result.AddAll(firstGroups);
                result.AddAll(secondGroups);
                return result;
            }
        }

        /// <summary>
        /// The first point lies `shift` from the first corner. The second lies on the second bend's
        /// line at shift − connector length. For example, connector 8 and shift 5 with a horizontal
        /// connector and left-or-up direction give (x, y − 5) and (second.X, y + 3).
        /// </summary>
        public override YList GetPoints()
        {
            YList list = new YList();
            double shift = this.Shift;
            double x = this.X;
            double y = this.Y;
            LineSegment connector = this.first.secondSegment;
            double remaining = shift - connector.Length();
            if (EdgeRouter.IsHorizontalSegment(connector))
            {
                list.Add(new YPoint(x, y + (this.IsLeftOrUp() ? -shift : shift)));
                list.Add(new YPoint(this.second.X, y + (this.IsLeftOrUp() ? -remaining : remaining)));
            }
            else
            {
                list.Add(new YPoint(x + (this.IsVertical() ? -shift : shift), y));
                list.Add(new YPoint(x + (this.IsVertical() ? -remaining : remaining), this.second.Y));
            }
            return list;
        }
    }
}
