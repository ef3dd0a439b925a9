/*
 * Adds port-candidate penalties and fixed-port start and end points to a cell-based orthogonal
 * path search. When a request has a positive port violation penalty and any source or target
 * candidates, it marks cells around fixed port points that lie off the node as extra source or
 * target cells. It seeds start entrances exactly at fixed source port points and narrows target
 * enter intervals to fixed target port coordinates. During the search, a step costs the cheapest
 * matching candidate cost, capped at the violation penalty. After the search, each edge's path
 * picks its candidates, and the first fixed one becomes that end's strong port.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Router.Polyline;

internal class PortPenaltyExtension : PathSearchExtension, IEnterIntervalCalculator
{
    /// <summary>
    /// Half-width used both to pad node bounds and to build tiny query squares around port points.
    /// </summary>
    private const double Epsilon = 1E-06;
    private PortAssignment portAssignment;
    private bool hasSourceCandidates;
    private bool hasTargetCandidates;
    /// <summary>
    /// Stays null until a request with candidates is initialized and is cleared again in CleanUp,
    /// so readers check enabled first.
    /// </summary>
    private System.Collections.Generic.IList<object> fixedTargetCandidates;
    private double portViolationPenalty;
    /// <summary>
    /// Shared between CalculateAllCosts, which sets it, and CalculateCosts, which reads it for each
    /// enter interval of the same step.
    /// </summary>
    private bool inSourceCells;
    /// <summary>
    /// Gates all costing and entrance hooks; portAssignment and the candidate fields may still hold
    /// an earlier request's values when this is false.
    /// </summary>
    private bool enabled;

    protected internal override void Initialize(PathSearchConfiguration configuration)
    {
        base.Initialize(configuration);
        // A hashed node map is attached to the graph under NodeMapKey for the whole search;
        // CleanUp removes the same key.
        var mapper = Maps.CreateHashedNodeMap();
        configuration.Graph.AddDataProvider(LayoutDataKeys.NodeMapKey, mapper);
    }

    protected internal override void CleanUp()
    {
        Configuration.Graph.RemoveDataProvider(LayoutDataKeys.NodeMapKey);
        base.CleanUp();
        portAssignment = null;
        fixedTargetCandidates = null;
    }

    protected internal override void InitializeCurrentPathRequest(PathSearchContext context)
    {
        base.InitializeCurrentPathRequest(context);
        portViolationPenalty = context.CurrentEdgeLayoutDescriptor.PenaltySettings.PortViolationPenalty;
        // A zero or negative penalty turns the extension off for this request before any
        // candidates are computed.
        if (portViolationPenalty <= 0)
        {
            enabled = false;
            return;
        }

        portAssignment = context.CurrentRequest.GetPortCandidateInfo();
        // Candidates must be computed before GetCandidates or GetFixedCandidates are queried.
        portAssignment.ComputeCandidates();
        System.Collections.Generic.IList<object> list = portAssignment.GetCandidates(true);
        // A null list and an empty list both count as no candidates.
        hasSourceCandidates = list != null && !CollectionExtensions.IsEmptyCollection(list);
        System.Collections.Generic.IList<object> list2 = portAssignment.GetCandidates(false);
        hasTargetCandidates = list2 != null && !CollectionExtensions.IsEmptyCollection(list2);
        // With no candidates at either end, the extension stays off and registers nothing.
        enabled = hasSourceCandidates || hasTargetCandidates;
        if (!enabled)
        {
            return;
        }

        System.Collections.Generic.IList<object> list3 = portAssignment.GetFixedCandidates(true);
        if (list3.Count > 0)
        {
            AddCandidateCells(context.CurrentRequest, list3, true);
        }

        fixedTargetCandidates = portAssignment.GetFixedCandidates(false);
        if (fixedTargetCandidates.Count > 0)
        {
            AddCandidateCells(context.CurrentRequest, fixedTargetCandidates, false);
            // The calculator is registered only when fixed target candidates exist;
            // CancelCurrentPathRequest and FinalizePath remove it under the same condition.
            context.PathSearch.AddAdditionalEnterIntervalCalculator(this);
        }
    }

    /// <summary>
    /// For each fixed candidate whose port point lies outside the node bounds padded by Epsilon,
    /// every partition cell touching a 2*Epsilon square around that point is added as a source or
    /// target cell. With bounds (0, 0, 10, 10), a point at (12, 5) adds the cells around it, while
    /// (10, 5) on the border lies inside the padded rectangle and is skipped.
    /// </summary>
    private void AddCandidateCells(PathRequest request, System.Collections.Generic.IList<object> candidates, bool source)
    {
        YRectangle bounds = (source ? request.Source : request.Target).Bounds;
        YRectangle yRectangle = new YRectangle(bounds.X - Epsilon, bounds.Y - Epsilon, bounds.Width + 2*Epsilon, bounds.Height + 2*Epsilon);
        IToggleable enumerator = CollectionExtensions.AsIterator(candidates);
        while (enumerator.IsEnabled())
        {
            zaldaNia.Layout.PortCandidate portCandidate = (zaldaNia.Layout.PortCandidate) enumerator.GetValue();
            YPoint yPoint = portAssignment.GetPortPoint(portCandidate, source);
            if (!YRectangle.Contains(yRectangle.X, yRectangle.Y, yRectangle.Width, yRectangle.Height, yPoint.X, yPoint.Y,
                true))
            {
                YRectangle yRectangle2 = new YRectangle(yPoint.X - Epsilon, yPoint.Y - Epsilon, 2*Epsilon, 2*Epsilon);
                IToggleable enumerator2 = CollectionExtensions.AsIterator(Configuration.EdgeRouter.Partition.GetCells(yRectangle2));
                while (enumerator2.IsEnabled())
                {
                    PartitionCell partitionCell = (PartitionCell) enumerator2.GetValue();
                    if (source)
                    {
                        Context.AddSourceCell(partitionCell);
                    }
                    else
                    {
                        Context.AddTargetCell(partitionCell);
                    }
                }
            }
        }
    }

    protected internal override void CancelCurrentPathRequest(PathSearchContext context)
    {
        base.CancelCurrentPathRequest(context);
        // enabled is tested first because fixedTargetCandidates is only assigned for enabled
        // requests.
        if (enabled && fixedTargetCandidates.Count > 0)
        {
            context.PathSearch.RemoveAdditionalEnterIntervalCalculator(this);
        }
    }

    protected internal override void FinalizePath(Path path)
    {
        base.FinalizePath(path);
        if (enabled && fixedTargetCandidates.Count > 0)
        {
            Context.PathSearch.RemoveAdditionalEnterIntervalCalculator(this);
        }
    }

    internal override void CalculateAllCosts(CellEntrance currentEntrance, PartitionCell enteredCell, OrthogonalInterval[] enterIntervals, EdgeCellInfo[] edgeCellInfos, double[] costs,
        double[] maxAllowedCosts)
    {
        // Zero costs are still recorded under both labels, so visualization data holds entries
        // even when the extension is off.
        if (!enabled)
        {
            AddCostToAllVisualizationData("source port penalty", 0,
                false);
            AddCostToAllVisualizationData("target port penalty", 0,
                false);
            return;
        }

        // inSourceCells stays true only if every cell in the entrance chain, from the current one
        // back to the start, is a source cell. For a chain of source, non-source, source, it ends
        // false.
        inSourceCells = hasSourceCandidates;
        CellEntrance cellEntrance = currentEntrance;
        while (inSourceCells && cellEntrance != null)
        {
            inSourceCells = Context.IsSourceCell(cellEntrance.Cell);
            cellEntrance = cellEntrance.PreviousEntrance;
        }

        // inSourceCells is set before this call because the per-interval costs read it.
        base.CalculateAllCosts(currentEntrance, enteredCell, enterIntervals, edgeCellInfos, costs, maxAllowedCosts);
    }

    protected override double CalculateCosts(CellEntrance currentEntrance, PartitionCell enteredCell, OrthogonalInterval enterInterval, EdgeCellInfo edgeCellInfo, double maxAllowedCosts)
    {
        PartitionCell cell = currentEntrance.Cell;
        double sourcePenalty = 0;
        // While the path has stayed inside source cells, the penalty starts at the full violation
        // penalty and drops to the cheapest candidate matching this crossing. With penalty 10 and
        // matching candidates costing 3 and 7 it becomes 3. A candidate costing 12 leaves it at
        // 10, and no candidates at all leave the full 10.
        if (inSourceCells)
        {
            sourcePenalty = portViolationPenalty;
            IToggleable enumerator = CollectionExtensions.AsIterator(portAssignment.GetCellCandidates(cell, enteredCell, enterInterval, true));
            while (enumerator.IsEnabled())
            {
                zaldaNia.Layout.PortCandidate portCandidate = (zaldaNia.Layout.PortCandidate) enumerator.GetValue();
                sourcePenalty = Math.Min(sourcePenalty, portCandidate.Cost);
            }
        }

        AddCostToVisualizationData("source port penalty", sourcePenalty,
            false);
        // Once the source penalty alone exceeds the allowed maximum, the target penalty is not
        // computed.
        if (sourcePenalty > maxAllowedCosts)
        {
            return sourcePenalty;
        }

        double targetPenalty = CalculateTargetPenalty(cell, enteredCell, enterInterval);
        AddCostToVisualizationData("target port penalty", targetPenalty,
            false);
        return sourcePenalty + targetPenalty;
    }

    private double CalculateTargetPenalty(PartitionCell currentCell, PartitionCell enteredCell, OrthogonalInterval enterInterval)
    {
        double num = 0;
        // Only the step that crosses from a non-target cell into a target cell is charged. Moves
        // between target cells cost nothing. Candidate costs here come from portAssignment.GetCost
        // rather than the candidate's own Cost.
        if (hasTargetCandidates && !Context.IsTargetCell(currentCell) && Context.IsTargetCell(enteredCell))
        {
            num = portViolationPenalty;
            IToggleable enumerator = CollectionExtensions.AsIterator(portAssignment.GetCellCandidates(currentCell, enteredCell, enterInterval,
                false));
            while (enumerator.IsEnabled())
            {
                zaldaNia.Layout.PortCandidate portCandidate = (zaldaNia.Layout.PortCandidate) enumerator.GetValue();
                num = Math.Min(num, portAssignment.GetCost(portCandidate));
            }
        }

        return num;
    }

    /// <summary>
    /// For a non-target cell that is not blocked, when the pre-routing result has blocked cells,
    /// its LeftBound is added as the heuristic cost; every other entrance gets 0. This does not
    /// check enabled.
    /// </summary>
    protected internal override double CalculateHeuristicCosts(CellEntrance entrance)
    {
        PartitionCellState preRoutingResult = Context.GetPreRoutingResult();
        double value;
        if (!Context.IsTargetCell(entrance.Cell) && preRoutingResult.HasBlockedCells() &&
            !preRoutingResult.IsCellBlocked(entrance.Cell))
        {
            value = preRoutingResult.LeftBound;
            AddCostToVisualizationData("HEUR target port penalty", value, true);
        }
        else
        {
            value = 0;
        }

        return value;
    }

    /// <summary>
    /// When a target cell is entered and fixed target candidates exist, this adds a zero-length
    /// interval at each matching candidate coordinate that falls in the enter interval's range. Y
    /// is used for vertical intervals and X for horizontal ones. For a vertical interval at
    /// location 50 spanning 0 to 20, a candidate at (50, 12) adds the interval 12 to 12 at location
    /// 50.
    /// </summary>
    public virtual void AppendEnterIntervals(CellEntrance currentEntrance, PartitionCell enteredCell, OrthogonalInterval enterInterval, System.Collections.Generic.IList<object> allEnterIntervals,
        PathSearchContext context)
    {
        if (fixedTargetCandidates.Count > 0 && context.IsTargetCell(enteredCell))
        {
            IToggleable enumerator = CollectionExtensions.AsIterator(portAssignment.SelectCellCandidates(fixedTargetCandidates, currentEntrance.Cell, enteredCell, false));
            while (enumerator.IsEnabled())
            {
                zaldaNia.Layout.PortCandidate portCandidate = (zaldaNia.Layout.PortCandidate) enumerator.GetValue();
                YPoint yPoint = portAssignment.GetPortPoint(portCandidate, false);
                double num = enterInterval.Vertical ? yPoint.Y : yPoint.X;
                if (enterInterval.Range.Contains(num))
                {
                    allEnterIntervals.Add(new OrthogonalInterval(num, num, enterInterval.Location,
                        enterInterval.Vertical));
                }
            }
        }
    }

    /// <summary>
    /// A start entrance is charged for its step from the previous entrance, with the same capped
    /// minimum as in CalculateCosts plus the target penalty. A start entrance without a previous
    /// entrance costs 0.
    /// </summary>
    protected internal override double CalculateStartEntranceCost(CellEntrance startEntrance)
    {
        if (!enabled)
        {
            return 0;
        }

        CellEntrance previousEntrance = startEntrance.PreviousEntrance;
        double num = 0;
        double num2 = 0;
        if (previousEntrance != null)
        {
            if (hasSourceCandidates && Context.IsSourceCell(previousEntrance.Cell))
            {
                num = portViolationPenalty;
                IToggleable enumerator = CollectionExtensions.AsIterator(portAssignment.GetCellCandidates(previousEntrance.Cell, startEntrance.Cell,
                    startEntrance.EnterInterval, true));
                while (enumerator.IsEnabled())
                {
                    zaldaNia.Layout.PortCandidate portCandidate = (zaldaNia.Layout.PortCandidate) enumerator.GetValue();
                    num = Math.Min(num, portCandidate.Cost);
                }
            }

            num2 = CalculateTargetPenalty(previousEntrance.Cell, startEntrance.Cell, startEntrance.EnterInterval);
        }

        return num + num2;
    }

    /// <summary>
    /// For each source cell and each neighbour that is not a source cell, one start entrance is
    /// created per fixed source candidate whose coordinate lies on their common border. Each
    /// entrance gets a zero-width interval at that coordinate and the source cell as its parent.
    /// </summary>
    protected internal override void AppendStartEntrances(System.Collections.Generic.IList<object> allStartEntrances)
    {
        if (!enabled)
        {
            return;
        }

        System.Collections.Generic.IList<object> fixedSourceCandidates = portAssignment.GetFixedCandidates(true);
        if (CollectionExtensions.IsEmptyCollection(fixedSourceCandidates))
        {
            return;
        }

        PathSearchContext context = Context;
        ContentEdgeInfo contentEdgeInfo = context.CurrentRequest.GetContentEdgeInfo();
        // For a forced content edge, only neighbour cells whose node list contains the anchor node
        // are used; otherwise every neighbour qualifies.
        Node node = contentEdgeInfo == null || !contentEdgeInfo.IsForced()
            ? null
            : contentEdgeInfo.GetAnchorNode();
        for (int i = 0, length = context.SourceCellCount(); i < length; i++)
        {
            PartitionCell sourceCell = context.GetSourceCell(i);
            // One parent entrance per source cell is shared by all start entrances created from
            // it.
            CellEntrance parent = new CellEntrance(sourceCell);
            IToggleable enumerator =
                CollectionExtensions.AsIterator(Configuration.EdgeRouter.Partition.GetNeighbors(sourceCell));
            while (enumerator.IsEnabled())
            {
                PartitionCell partitionCell =
                    (PartitionCell) enumerator.GetValue();
                if (!context.IsSourceCell(partitionCell))
                {
                    if (node == null || GetNodes(partitionCell).Contains(node))
                    {
                        OrthogonalInterval orthogonalInterval = PathSearch.GetCommonBorder(sourceCell, partitionCell);
                        IToggleable enumerator2 = CollectionExtensions.AsIterator(portAssignment.SelectCellCandidates(fixedSourceCandidates, sourceCell, partitionCell, true));
                        while (enumerator2.IsEnabled())
                        {
                            zaldaNia.Layout.PortCandidate portCandidate =
                                (zaldaNia.Layout.PortCandidate) enumerator2.GetValue();
                            YPoint yPoint = portAssignment.GetPortPoint(portCandidate, true);
                            // The port coordinate is taken along the border: Y on a vertical
                            // border, X on a horizontal one.
                            double num = orthogonalInterval.Vertical ? yPoint.Y : yPoint.X;
                            if (orthogonalInterval.Range.Contains(num))
                            {
                                Direction enterDirection = PathSearch.GetDirectionToCell(parent, partitionCell);
                                OrthogonalInterval orthogonalInterval2 = new OrthogonalInterval(num, num,
                                    orthogonalInterval.Location, orthogonalInterval.Vertical);
                                CellEntrance cellEntrance = new CellEntrance(partitionCell);
                                cellEntrance.EnterDirection = enterDirection;
                                cellEntrance.EnterInterval = orthogonalInterval2;
                                cellEntrance.PreviousEntrance = parent;
                                allStartEntrances.Add(cellEntrance);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the node list stored on the cell under PartitionCellKeys.NodesKey.
    /// </summary>
    private System.Collections.Generic.IList<object> GetNodes(PartitionCell cell)
    {
        return (System.Collections.Generic.IList<object>) cell.GetData(PartitionCellKeys.NodesKey);
    }

    /// <summary>
    /// Walks every edge in the context and uses that edge's own request port assignment, not the
    /// current field. For each edge with a path, it applies the candidates selected along the path
    /// at both ends and then sets strong ports. This does not depend on enabled.
    /// </summary>
    protected internal override void FinalizePathSearchResult(PathSearchResult pathSearchResult)
    {
        base.FinalizePathSearchResult(pathSearchResult);
        IEdgeCursor edges = Context.Edges;
        while (edges.Ok)
        {
            Edge edge = edges.Edge;
            Path path = pathSearchResult.GetPath(edge);
            if (path != null)
            {
                PortAssignment portCandidateInfo = Context.GetEdgePathRequest(edge)
                    .GetPortCandidateInfo();
                System.Collections.Generic.IList<object> sourceCandidates =
                    portCandidateInfo.GetPathCandidates(path, true);
                System.Collections.Generic.IList<object> targetCandidates =
                    portCandidateInfo.GetPathCandidates(path, false);
                portCandidateInfo.ApplyCandidates(sourceCandidates, true);
                portCandidateInfo.ApplyCandidates(targetCandidates, false);
                SetStrongPort(edge, portCandidateInfo, sourceCandidates, true);
                SetStrongPort(edge, portCandidateInfo, targetCandidates, false);
            }

            edges.Next();
        }
    }

    /// <summary>
    /// The first fixed candidate among the path's candidates becomes the strong port point for that
    /// end. A null or empty list, or one with no fixed candidates, leaves the edge info unchanged.
    /// </summary>
    private void SetStrongPort(Edge edge, PortAssignment assignment, System.Collections.Generic.IList<object> candidates, bool source)
    {
        if (candidates == null || candidates.Count <= 0)
        {
            return;
        }

        System.Collections.Generic.IList<object> fixedCandidates = assignment.FilterFixed(candidates);
        zaldaNia.Layout.PortCandidate portCandidate = fixedCandidates.Count > 0 ? (zaldaNia.Layout.PortCandidate) fixedCandidates[0] : null;
        if (portCandidate == null)
        {
            return;
        }

        YPoint yPoint = assignment.GetPortPoint(portCandidate, source);
        EdgeInfo edgeInfo = Context.PathSearchResult.GetEdgeInfo(edge);
        if (source)
        {
            edgeInfo.StrongSourcePort = yPoint;
        }
        else
        {
            edgeInfo.StrongTargetPort = yPoint;
        }
    }
}
