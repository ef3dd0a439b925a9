/*
 * Penalises routes that leave the source node or reach the target node within the minimum corner
 * distance of a node corner. When the request starts at the source node, doWork makes
 * AppendStartEntrances add start entrances clipped to the region between the corner margins, and
 * CalculateStartEntranceCost charges any start interval that reaches into a margin. When the
 * request ends at the target node and the node is large enough, the target bounds and their margin
 * lines are cached, and the extension registers itself as an extra enter-interval calculator.
 * AppendEnterIntervals then offers margin-free intervals, and CalculateCosts charges entries into
 * the node that touch a margin. That registration is undone in CancelCurrentPathRequest or
 * FinalizePath, keyed on atSecondEntrance.
 */
using System;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Router.Polyline;

internal class NodeCornerDistanceExtension : PathSearchExtension, IEnterIntervalCalculator
{
    /// <summary>
    /// Tolerance for the margin tests, so that an interval ending exactly on a margin line is not
    /// charged.
    /// </summary>
    private const double DELTA = 1e-6;

    #region initialized per query

    private double requestedMinNodeCornerDistance;
    private double minNodeCornerDistancePenalty;
    /// <summary>
    /// Marks that the target-side setup ran and this instance is registered as an enter-interval
    /// calculator. It must be true for exactly as long as that registration exists.
    /// </summary>
    private bool atSecondEntrance;
    private bool doWork;
    /// <summary>
    /// Holds the bounds of the request's target node once target-side setup has run. The four edge
    /// fields below are its margin lines: top and bottom lie on the y axis, left and right on the x
    /// axis.
    /// </summary>
    private YRectangle sourceBounds;
    private double sourceTopEdge;
    private double sourceBottomEdge;
    private double sourceLeftEdge;
    private double sourceRightEdge;

    #endregion


    /// <summary>
    /// Both flags are reset for every request, and both can be set when the request is at the
    /// source node and at the target node. Registration needs the node to be wider or taller than
    /// twice the margin. For example, with a distance of 10, a 30x15 node registers because 30 &gt;
    /// 20. Its height of 15 is below 20, so vertical borders later get no intervals.
    /// </summary>
    protected internal override void InitializeCurrentPathRequest(PathSearchContext context)
    {
        base.InitializeCurrentPathRequest(context);
        requestedMinNodeCornerDistance = context.CurrentEdgeLayoutDescriptor.MinimumNodeCornerDistance;
        minNodeCornerDistancePenalty = context.CurrentEdgeLayoutDescriptor.PenaltySettings.MinimumNodeCornerDistancePenalty;

        doWork = false;
        atSecondEntrance = false;

        if (minNodeCornerDistancePenalty > 0 && requestedMinNodeCornerDistance > 0)
        {
            if (context.CurrentRequest.IsAtSourceNode())
            {
                doWork = true;
            }

            if (context.CurrentRequest.IsAtTargetNode())
            {
                sourceBounds = context.CurrentRequest.Target.Bounds;
                if (sourceBounds.Width > requestedMinNodeCornerDistance * 2 || sourceBounds.Height > requestedMinNodeCornerDistance * 2)
                {
                    context.PathSearch.AddAdditionalEnterIntervalCalculator(this);

                    sourceTopEdge = sourceBounds.Y + requestedMinNodeCornerDistance;
                    sourceBottomEdge = sourceBounds.Y + sourceBounds.Height - requestedMinNodeCornerDistance;
                    sourceLeftEdge = sourceBounds.X + requestedMinNodeCornerDistance;
                    sourceRightEdge = sourceBounds.X + sourceBounds.Width - requestedMinNodeCornerDistance;
                    atSecondEntrance = true;
                }
            }
        }
    }

    /// <summary>
    /// Removes the registration made in InitializeCurrentPathRequest. Without this, the calculator
    /// would stay attached to the path search for later requests.
    /// </summary>
    protected internal override void CancelCurrentPathRequest(PathSearchContext context)
    {
        base.CancelCurrentPathRequest(context);
        if (atSecondEntrance)
        {
            context.PathSearch.RemoveAdditionalEnterIntervalCalculator(this);
        }
    }

    /// <summary>
    /// This is the normal-completion counterpart of CancelCurrentPathRequest. Exactly one of the
    /// two is expected to unregister the calculator.
    /// </summary>
    protected internal override void FinalizePath(Path path)
    {
        base.FinalizePath(path);
        if (atSecondEntrance)
        {
            Context.PathSearch.RemoveAdditionalEnterIntervalCalculator(this);
        }
    }

    protected internal override void CleanUp()
    {
        base.CleanUp();
        sourceBounds = null;
    }

    /// <summary>
    /// Only an entrance from a source cell into a non-source cell is judged. A vertical interval is
    /// compared with the y margins, and a horizontal one with the x margins. For example, for a
    /// source at y=0 with height 100 and distance 10, the allowed range is [10,90]. The interval
    /// [5,40] is charged because 5.000001 &lt; 10, while [10,90] costs nothing.
    /// </summary>
    protected internal override double CalculateStartEntranceCost(CellEntrance startEntrance)
    {
        if (!doWork)
        {
            return 0;
        }

        if (!Context.IsSourceCell(startEntrance.Cell) &&
            startEntrance.PreviousEntrance != null &&
            Context.IsSourceCell(startEntrance.PreviousEntrance.Cell))
        {
            YRectangle spb = Context.CurrentRequest.Source.Bounds;
            OrthogonalInterval currentInterval = startEntrance.EnterInterval;
            // A node no larger than twice the margin in both directions has no margin-free range,
            // so it is not charged.
            if (spb.Width <= requestedMinNodeCornerDistance * 2 && spb.Height <= requestedMinNodeCornerDistance * 2)
            {
                return 0;
            }

            // Skipped when the layout data routes the source and target cells, matching the same
            // skip in AppendStartEntrances.
            if ((Configuration.GetLayoutDataProvider()).RoutingSourceAndTargetCells(Context.CurrentEdge))
            {
                return 0;
            }

            double topEdge;
            double bottomEdge;
            if (currentInterval.Vertical)
            {
                topEdge = spb.Y + requestedMinNodeCornerDistance;
                bottomEdge = spb.Y + spb.Height - requestedMinNodeCornerDistance;
            }
            else {
                topEdge = spb.X + requestedMinNodeCornerDistance;
                bottomEdge = spb.X + spb.Width - requestedMinNodeCornerDistance;
            }

            if (!(currentInterval.Min + DELTA < topEdge || currentInterval.Max - DELTA > bottomEdge))
            {
                return 0;
            }
            return minNodeCornerDistancePenalty;

        }

        return 0;
    }

    /// <summary>
    /// For each source cell and each neighbor outside the source, the common border is clipped to
    /// the margin-free range and added as a start entrance whose predecessor is the source cell's
    /// entrance. These entrances are what CalculateStartEntranceCost later leaves uncharged.
    /// </summary>
    protected internal override void AppendStartEntrances(System.Collections.Generic.IList<object> allStartEntrances)
    {
        if (!doWork)
        {
            return;
        }

        PathSearchContext context = Context;
        if ((Configuration.GetLayoutDataProvider()).RoutingSourceAndTargetCells(context.CurrentEdge))
        {
            return;
        }

        YRectangle spb = context.CurrentRequest.Source.Bounds;
        for (int i = 0, c = context.SourceCellCount(); i < c; i++)
        {
            PartitionCell sourceCell = context.GetSourceCell(i);
            CellEntrance sourceCellEntrance = new CellEntrance(sourceCell);
            System.Collections.Generic.IEnumerator<object> it = Configuration.EdgeRouter.Partition.GetNeighbors(sourceCell).GetEnumerator();
            while (it.MoveNext())
            {
                PartitionCell neighborCell = (PartitionCell)it.Current;
                if (!context.IsSourceCell(neighborCell))
                {
                    // we do not need enter intervals inside the source partition cell
                    OrthogonalInterval neighboringInterval = PathSearch.GetCommonBorder(sourceCell, neighborCell);
                    // A vertical border runs along y, so the node's height decides whether a
                    // margin-free range exists.
                    if (neighboringInterval.Vertical)
                    {
                        if (spb.Height > 2 * requestedMinNodeCornerDistance)
                        {
                            // For example, a border spanning [0,50] and a node at y=20 with height
                            // 100 and distance 10 give [max(0,30), min(50,110)], which is [30,50].
                            double minCorner = Math.Max(neighboringInterval.Min, spb.Y + requestedMinNodeCornerDistance);
                            double maxCorner = Math.Min(neighboringInterval.Max,
                                    spb.Y + spb.Height - requestedMinNodeCornerDistance);
                            // When the border lies wholly inside a margin, the clipped range is
                            // empty and no entrance is added.
                            if (minCorner < maxCorner)
                            {
                                OrthogonalInterval oi = new OrthogonalInterval(minCorner, maxCorner, neighboringInterval.Location, true);
                                Direction enterDirection = PathSearch.GetDirectionToCell(sourceCellEntrance, neighborCell);
                                CellEntrance newStartEntrance = new CellEntrance(neighborCell);
                                newStartEntrance.PreviousEntrance = sourceCellEntrance;
                                newStartEntrance.EnterInterval = oi;
                                newStartEntrance.EnterDirection = enterDirection;
                                allStartEntrances.Add(newStartEntrance);
                            }
                        }
                    }
                    else if (spb.Width > 2 * requestedMinNodeCornerDistance)
                    {
                        double minCorner = Math.Max(neighboringInterval.Min, spb.X + requestedMinNodeCornerDistance);
                        double maxCorner = Math.Min(neighboringInterval.Max, spb.X + spb.Width - requestedMinNodeCornerDistance);
                        if (minCorner < maxCorner)
                        {
                            OrthogonalInterval oi = new OrthogonalInterval(minCorner, maxCorner, neighboringInterval.Location, false);
                            Direction enterDirection = PathSearch.GetDirectionToCell(sourceCellEntrance, neighborCell);
                            CellEntrance newStartEntrance = new CellEntrance(neighborCell);
                            newStartEntrance.PreviousEntrance = sourceCellEntrance;
                            newStartEntrance.EnterInterval = oi;
                            newStartEntrance.EnterDirection = enterDirection;
                            allStartEntrances.Add(newStartEntrance);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only steps from a cell outside the cached target bounds into a cell inside them are judged.
    /// Every other step records a zero entry. The per-interval cost comes from CalculateCosts
    /// through the base implementation.
    /// </summary>
    internal override void CalculateAllCosts(CellEntrance currentEntrance, PartitionCell enteredCell,
        OrthogonalInterval[] enterIntervals, EdgeCellInfo[] edgeCellInfos, double[] costs, double[] maxAllowedCosts)
    {

        if (!atSecondEntrance)
        {
            AddCostToAllVisualizationData("min node corner dist penalty", 0, false);
            return;
        }
        PartitionCell currentCell = currentEntrance.Cell;
        if (!(!IsInsideSource(currentCell) && IsInsideSource(enteredCell)))
        {
            AddCostToAllVisualizationData("min node corner dist penalty", 0, false);
            return;
        }
        base.CalculateAllCosts(currentEntrance, enteredCell, enterIntervals, edgeCellInfos, costs, maxAllowedCosts);
    }

    /// <summary>
    /// Any fixed port candidate for this cell pair and interval removes the charge, since the port
    /// position is then given. The penalty is added as an integer, so 2.5 becomes 2.
    /// </summary>
    protected override double CalculateCosts(CellEntrance currentEntrance, PartitionCell enteredCell,
        OrthogonalInterval enterInterval, EdgeCellInfo edgeCellInfo, double maxAllowedCosts)
    {
        int vizCost = 0;

        bool hasFixedCandidate = false;
        System.Collections.Generic.IEnumerator<object> it = Context.CurrentRequest.GetPortCandidateInfo().GetCellCandidates(currentEntrance.Cell, enteredCell,
                enterInterval, false).GetEnumerator();
        while (it.MoveNext())
        {
            if (((PortCandidate)it.Current).Fixed)
            {
                hasFixedCandidate = true;
                break;
            }
        }
        // A vertical interval lies along y and is compared with the top and bottom margins. A
        // horizontal one is compared with the left and right margins.
        double topEdge = enterInterval.Vertical ? sourceTopEdge : sourceLeftEdge;
        double bottomEdge = enterInterval.Vertical ? sourceBottomEdge : sourceRightEdge;

        if (!hasFixedCandidate && (enterInterval.Min + DELTA < topEdge || enterInterval.Max - DELTA > bottomEdge))
        {
            vizCost += (int)minNodeCornerDistancePenalty;
        }
        AddCostToVisualizationData("min node corner dist penalty", vizCost, false);
        return vizCost;
    }

    /// <summary>
    /// Called for the registered calculator. It adds, next to the other candidates, a version of
    /// the common interval clipped to the margin-free range, so that the search can choose an entry
    /// that is not charged.
    /// </summary>
    public virtual void AppendEnterIntervals(CellEntrance currentEntrance, PartitionCell enteredCell, OrthogonalInterval commonInterval, System.Collections.Generic.IList<object> allEnterIntervals, PathSearchContext context)
    {
        if (requestedMinNodeCornerDistance <= 0)
        {
            return;
        }
        bool vertical = commonInterval.Vertical;
        double size = vertical ? sourceBounds.Height : sourceBounds.Width;
        if (size > 2 * requestedMinNodeCornerDistance &&
            !IsInsideSource(currentEntrance.Cell) &&
            IsInsideSource(enteredCell))
        {
            double minCorner = Math.Max(commonInterval.Min, vertical ? sourceTopEdge : sourceLeftEdge);
            double maxCorner = Math.Min(commonInterval.Max, vertical ? sourceBottomEdge : sourceRightEdge);
            if (minCorner < maxCorner)
            {
                OrthogonalInterval oi = new OrthogonalInterval(minCorner, maxCorner, commonInterval.Location, vertical);
                allEnterIntervals.Add(oi);
            }
        }
    }

    /// <summary>
    /// True when the cell lies fully within the cached bounds, allowing DELTA of slack, so a cell
    /// that shares a boundary line with the node still counts as inside.
    /// </summary>
    private bool IsInsideSource(PartitionCell cell)
    {
        return cell.MinX > (sourceBounds.X - DELTA) && cell.MinY > (sourceBounds.Y - DELTA)
                                                    && cell.MaxX < (sourceBounds.X + sourceBounds.Width + DELTA)
                                                    && cell.MaxY < (sourceBounds.Y + sourceBounds.Height + DELTA);
    }
}
