/*
 * Supports edge intermediate points. Before routing, each flagged edge's segmented path request is
 * split at obstacles placed on its intermediate points, so that each piece is searched as its own
 * path request. During the search, entering a non-target cell that holds one of the current edge's
 * own intermediate point obstacles costs a flat 1000. The start of each piece is charged a bend or
 * port violation penalty against the direction in which the previous piece ended.
 * InitializeCurrentEdge caches the edge request that CalculateCosts matches against, and
 * InsertIntermediatePointObstacles must run before the search for those obstacles to exist.
 */
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Router.Polyline;


class IntermediatePointPathSearch : PathSearchExtension {
    /// <summary>
    /// Intermediate points closer than this to the previously accepted point are skipped.
    /// </summary>
    private const double MinPointDistance = 0.1;

    /// <summary>
    /// Flat cost for passing through a cell that holds one of this edge's own intermediate points
    /// anywhere other than the target.
    /// </summary>
    private const double IntermediatePointCost = 1000;

    /// <summary>
    /// Enter direction of the last entrance of the previous piece's found path; null for the first
    /// piece or when that piece has no path.
    /// </summary>
    private Direction previousDirection;

    private SegmentedPathRequest currentEdgeRequest;

    protected internal override void InitializeCurrentEdge(PathSearchContext context) {
        currentEdgeRequest = context.GetEdgePathRequest(context.CurrentEdge);
    }

    protected internal override void InitializeCurrentPathRequest(PathSearchContext context) {
        base.InitializeCurrentPathRequest(context);
        previousDirection = null;
        IList<object> iList = context.GetEdgePathRequest(context.CurrentEdge).GetSegmentRequests();
        int num = iList.IndexOf(context.CurrentRequest);

        // Only pieces after the first have a predecessor, and an IndexOf result of -1 also leaves
        // the direction null.
        if (num > 0) {
            var path = ((PathRequest)iList[num - 1]).FoundPath;
            if (path != null)  {
                previousDirection = path.GetEntrance(path.Length() - 1).EnterDirection;
            }
        }
    }

    protected internal override double CalculateStartEntranceCost(CellEntrance startEntrance) {
        double result = 0;
        if (previousDirection != null) {
            CellEntrance previousEntrance = startEntrance.PreviousEntrance;

            // Applies only when the start entrance leaves the source cell: reversing the previous
            // direction costs the port violation penalty, turning costs the bend penalty, and
            // continuing straight costs nothing.
            if (previousEntrance != null && Context.IsSourceCell(previousEntrance.Cell)) {
                if (startEntrance.EnterDirection.Mirror == previousDirection) {
                    result = Context.CurrentEdgeLayoutDescriptor.PenaltySettings.PortViolationPenalty;
                } else if (startEntrance.EnterDirection != previousDirection) {
                    result = Context.CurrentEdgeLayoutDescriptor.PenaltySettings.BendPenalty;
                }
            }
        }

        return result;
    }

    protected override double CalculateCosts(CellEntrance currentEntrance, PartitionCell enteredCell, OrthogonalInterval enterInterval, EdgeCellInfo edgeCellInfo, double maxAllowedCosts) {
        // Cells that are the target of this piece are exempt, so the piece can still end at its
        // intermediate point.
        if (!Context.IsTargetCell(enteredCell) && currentEdgeRequest.GetIntermediatePoints() != null && !CollectionExtensions.IsEmptyCollection(currentEdgeRequest.GetIntermediatePoints())) {
            IToggleable iterator = CollectionExtensions.AsIterator(Configuration.EdgeRouter.Partition.GetObstacles(enteredCell));

            while (iterator.IsEnabled()) {
                Obstacle obstacle = (Obstacle)iterator.GetValue();
                if (obstacle.Data is IntermediatePointData && ((IntermediatePointData)obstacle.Data).edgePathRequest == currentEdgeRequest) {
                    return IntermediatePointCost;
                }
            }

            return 0;
        }

        return 0;
    }

    /// <summary>
    /// A single candidate that allows any port direction, shared by both sides of every split.
    /// </summary>
    private static IList<object> CreateAnyPortCandidates() {
        ObjectArrayList candidates = new ObjectArrayList();
        candidates.Add(PortCandidate.CreateCandidate(0, 0, PortDirections.Any, 0));
        return candidates;
    }

    internal static void InsertIntermediatePointObstacles(LayoutGraph graph, PolylineRoutingContext routingContext, EdgeRouter router) {
        Edge[] edgeArray = graph.GetEdgeArray();
        HashMap obstacleMap = new HashMap();
        zaldaNia.Layout.Router.Polyline.GraphPartition gPartition = router.Partition;

        // Obstacles can only be inserted into a DynamicObstacleDecomposition partition; with any
        // other partition the method returns without changing anything.
        if (!(gPartition.Partition is DynamicObstacleDecomposition)) {
            return;
        }

        DynamicObstacleDecomposition dERS = (DynamicObstacleDecomposition)gPartition.Partition;
        double insetObstacles = gPartition.GetPadding();
        IList<object> data = CreateAnyPortCandidates();

        for (int i = 0; i < edgeArray.Length; i++) {
            Edge edge = edgeArray[i];
            if (routingContext.IsEdgeFlagged(edge)) {
                SegmentedPathRequest edgePathRequest = routingContext.GetEdgeInfo(edge, gPartition);
                IList<object> list = edgePathRequest.GetIntermediatePoints();

                if (list != null && !CollectionExtensions.IsEmptyCollection(list)) {
                    PathRequest pathRequest = (PathRequest)edgePathRequest.GetSegmentRequests()[0];
                    YPoint previousLocation = null;
                    IToggleable iterator = CollectionExtensions.AsIterator(list);
                    while (iterator.IsEnabled()) {
                        YPoint currentLocation = (YPoint)iterator.GetValue();
                        // Points (0,0), (0.05,0) and (10,0) split the request twice, because the
                        // second point lies 0.05 from the first, which is under MinPointDistance.
                        if (previousLocation == null || !(previousLocation.DistanceTo(currentLocation) < MinPointDistance)) {
                            // obstacleMap reuses obstacles by location, so edges sharing a point
                            // share one 1x1 obstacle centred on it, and its data names the edge
                            // that created it.
                            Obstacle obstacle = (Obstacle)obstacleMap[currentLocation];
                            if (obstacle == null) {
                                obstacle = gPartition.CreateObstacle(new YRectangle(currentLocation.X - 0.5, currentLocation.Y - 0.5, 1, 1), new IntermediatePointData(currentLocation, edgePathRequest));
                                dERS.InsertObstacle(obstacle, insetObstacles);
                                obstacleMap[currentLocation] = obstacle;
                            }

                            // Splits the remaining piece at the obstacle. Both ends meeting at the
                            // point get any-direction ports and a zero minimum segment length, so
                            // the path may turn right at the point, and the new piece is the one
                            // split next.
                            PathRequest pathRequest2 = edgePathRequest.SplitRequest(pathRequest, obstacle);
                            pathRequest.SetTargetPortCandidates(data);
                            pathRequest2.SetSourcePortCandidates(data);
                            pathRequest2.Descriptor.MinimumFirstSegmentLength = 0;
                            pathRequest.Descriptor.MinimumLastSegmentLength = 0;
                            pathRequest = pathRequest2;
                            previousLocation = currentLocation;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tags an intermediate point obstacle with its location and owning edge request;
    /// CalculateCosts matches on the request.
    /// </summary>
    internal class IntermediatePointData {
        internal YPoint location;

        internal SegmentedPathRequest edgePathRequest;

        public IntermediatePointData(YPoint location, SegmentedPathRequest edgePathRequest) {
            this.location = location;
            this.edgePathRequest = edgePathRequest;
        }

        public override string ToString() {
            return "IntermediatePointData{location=" + location + "}";
        }
    }
}
