/*
 * Adapts a BusRouter to the abstract queries of BusRouterBase. Grid and distance values are read
 * from the router on every call, so later changes to it take effect.
 */
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout.Router;

/// <summary>
/// Takes the routing settings from a bus router.
/// </summary>
internal class BusRouterAdapter : BusRouterBase {
    private readonly BusRouter busRouter;

    /// <summary>
    /// minDistance becomes the base's minimum segment length and numberOfSegments its maximum path
    /// count.
    /// </summary>
    internal BusRouterAdapter(BusRouter busRouter, double minDistance, int numberOfSegments) {
        this.busRouter = busRouter;
        SetMinimumSegmentLength(minDistance);
        SetMaxPathCount(numberOfSegments);
    }

    /// <summary>
    /// The pivot point comes from the router's edge router.
    /// </summary>
    internal override YPoint GetPivotPoint() {
        return busRouter.GetEdgeRouter().GetPivotPoint();
    }

    internal override bool UsesGridRouting() {
        return busRouter.GridRouting;
    }

    internal override double GetGridSpacing() {
        return busRouter.GridSpacing;
    }

    internal override double GetNodeDistance() {
        return busRouter.MinimumDistanceToNode;
    }

    internal override double GetEdgeDistance() {
        return busRouter.MinimumDistanceToEdge;
    }
}
