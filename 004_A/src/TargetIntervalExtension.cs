/*
 * Restricts how a path may enter its target when the combined source and target cells overlap and
 * the request is not direct content. The target bounds are stored as x and y ranges, and as an
 * entry change listener Search marks entrances target-active. IsValidTargetEntrance then accepts
 * only active entrances, while IsTargetEntranceAllowed judges entrances into the target cell that
 * aren't yet active by their position against the target bounds. The listener is added on every
 * path request and removed on cancel or finalize.
 */
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Layout;
using zaldaNia.Layout.Router.Polyline;

class TargetIntervalExtension : PathSearchExtension, IPathSearchStep {
    private bool restrictTargetEntrances;

    private const double Epsilon = 1E-06;

    private Interval targetXRange;

    private Interval targetYRange;

    protected internal override void CleanUp() {
        base.CleanUp();
        targetXRange = null;
        targetYRange = null;
    }

    protected internal override void InitializeCurrentPathRequest(PathSearchContext context) {
        zaldaNia.Layout.Router.Polyline.PathRequest currentRequest = context.CurrentRequest;
        // A request whose source equals its target is never restricted, since CellsOverlap returns
        // false for it.
        restrictTargetEntrances = !IsDirectContent(currentRequest) && CellsOverlap(currentRequest);

        if (restrictTargetEntrances) {
            var yRectangle = context.CombinedTargetCell.Bounds;
            targetXRange = new Interval(yRectangle.X, yRectangle.X + yRectangle.Width);
            targetYRange = new Interval(yRectangle.Y, yRectangle.Y + yRectangle.Height);
        }

        context.PathSearch.AddEntryChangeListener(this);
    }

    protected internal override void CancelCurrentPathRequest(PathSearchContext context) {
        base.CancelCurrentPathRequest(context);
        Context.PathSearch.RemoveEntryChangeListener(this);
    }

    protected internal override void FinalizePath(Path path) {
        base.FinalizePath(path);
        Context.PathSearch.RemoveEntryChangeListener(this);
    }

    /// <summary>
    /// Returns true only while restricting, and only for an entrance into a target cell whose
    /// predecessor is not active, that lies within the target extent and whose interval is covered
    /// by the target's perpendicular range.
    /// </summary>
    internal virtual bool IsTargetEntranceAllowed(CellEntrance entrance) {
        if (restrictTargetEntrances && (entrance.PreviousEntrance == null || !entrance.PreviousEntrance.IsTargetActive()) && IsTargetCell(entrance.Cell) && IsWithinTargetExtent(entrance)) {
            return IsCoveredByTarget(entrance);
        }

        return false;
    }

    /// <summary>
    /// Moving right or down, the entrance must be at or before the target's far edge on that axis;
    /// moving left or up, at or after its near edge. With a target x range of [10, 30], entering
    /// rightwards at x = 25 passes and at x = 35 fails.
    /// </summary>
    private bool IsWithinTargetExtent(CellEntrance entrance) {
        zaldaNia.Layout.Direction enterDirection = entrance.EnterDirection;
        Interval interval = enterDirection.Horizontal ? targetXRange : targetYRange;

        if (enterDirection != Direction.Right && enterDirection != Direction.Down) {
            return entrance.EnterInterval.Location >= interval.Min;
        }

        return entrance.EnterInterval.Location <= interval.Max;
    }

    private bool IsCoveredByTarget(CellEntrance entrance) {
        Interval interval = entrance.EnterDirection.Horizontal ? targetYRange : targetXRange;
        return entrance.EnterInterval.Range.CoveredBy(interval, Epsilon);
    }

    public virtual void Search(CellEntrance entrance, PathSearchContext context, PlacementMode mode) {
        // Without restriction every entrance is active, so the target check in
        // IsValidTargetEntrance always passes.
        if (!restrictTargetEntrances) {
            entrance.SetTargetActive(true);
            return;
        }

        // Activity carries over from an active predecessor, and any entrance outside a target cell
        // also becomes active; other placement modes leave the flag unchanged.
        if (mode == PlacementMode.Start || mode == PlacementMode.End) {
            var previousEntrance = entrance.PreviousEntrance;

            if (previousEntrance != null && previousEntrance.IsTargetActive())
            {
                entrance.SetTargetActive(true);
            }
            else if (!IsTargetCell(entrance.Cell))
            {
                entrance.SetTargetActive(true);
            }
        }
    }

    protected internal override bool IsValidTargetEntrance(CellEntrance cellEntrance) {
        // An entrance without a previous cell info is never a valid target entrance, restricted or
        // not.
        bool flag = cellEntrance.PreviousEdgeCellInfo != null;
        return (!restrictTargetEntrances || cellEntrance.IsTargetActive()) && flag;
    }

    private bool CellsOverlap(zaldaNia.Layout.Router.Polyline.PathRequest pathRequest) {
        if ((object)pathRequest.Source == (object)pathRequest.Target) {
            return false;
        }

        var yRectangle = Context.CombinedSourceCell.Bounds;
        var yRectangle2 = Context.CombinedTargetCell.Bounds;

        // The overlap test is widened by Epsilon, so rectangles that only touch count as
        // overlapping: a source ending at x = 10 and a target starting at x = 10 give 10 > 10 -
        // 1E-06.
        return (yRectangle.X + yRectangle.Width > yRectangle2.X - Epsilon && yRectangle.Y + yRectangle.Height > yRectangle2.Y - Epsilon && yRectangle.X < yRectangle2.X + yRectangle2.Width + Epsilon && yRectangle.Y < yRectangle2.Y + yRectangle2.Height + Epsilon);
    }

    private bool IsDirectContent(zaldaNia.Layout.Router.Polyline.PathRequest pathRequest) {
        if ((object)pathRequest.Source == (object)pathRequest.Target) {
            return false;
        }

        return pathRequest.IsDirectContent();
    }

    private bool IsTargetCell(PartitionCell cell) {
        zaldaNia.Layout.Router.Polyline.PathRequest currentRequest = Context.CurrentRequest;

        // When the request ends at a node, a target cell is any cell whose node list contains that
        // node; otherwise the context decides.
        if (currentRequest.IsAtTargetNode()) {
            Node node = (Node)currentRequest.Target.Data;
            return GetNodes(cell).Contains(node);
        }

        return Context.IsTargetCell(cell);
    }

    private static IList<object> GetNodes(PartitionCell cell) {
        return (IList<object>)cell.GetData(PartitionCellKeys.NodesKey);
    }
}
