/*
 * Estimates and charges bend costs for an orthogonal path search that moves through partition
 * cells, and adds a minimum first/last segment length penalty near the target node. Per request,
 * InitializeCurrentPathRequest reads the penalties and the port candidates, then caches target
 * intervals and per-direction candidate tables. CalculateAllCosts and CalculateCosts charge actual
 * bends as the search leaves each cell. CalculateHeuristicCosts estimates the bends still needed
 * to reach the combined target cell, using grid fit tests where a grid exists. Self-loops whose
 * first and last segments use one side get an extra penalty.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Router.Polyline;

internal class BendPenaltyCostCalculator : PathSearchExtension
{
    /// <summary>
    /// Optional helper consulted by the heuristic; when it allows an entrance as a target entrance,
    /// the heuristic charges exactly two bends.
    /// </summary>
    private TargetIntervalExtension _heuristicForPortCandidatesExtension;
    /// <summary>
    /// One PortSideEntry per candidate; built only when every candidate is fixed or directed,
    /// otherwise null so the heuristic falls back to border-based estimates.
    /// </summary>
    private ObjectArrayList _sourcePortTargetAreaInfos;
    /// <summary>
    /// Union of all target cells for the request; heuristic bend estimates and PortSideEntry side
    /// intervals are measured against its borders.
    /// </summary>
    private PartitionCell _combinedTargetCell;
    private Grid _grid;
    private double bendPenalty;
    private double _selfLoopPenalty;
    /// <summary>
    /// True when both candidate lists returned by GetCandidates hold a candidate with a direction
    /// other than Any; it turns the single-side self-loop penalty off.
    /// </summary>
    private bool _nonDirectedPortCandidatesAtCommonSideOfSourceAndTargetNodes;
    private bool _considerMinimumFirstLastSegmentLength;
    /// <summary>
    /// Target bounds on each axis, first without halo, then widened by halo and
    /// MinimumLastSegmentLength; set only when the segment length penalty is active.
    /// </summary>
    private Interval _nodeWithoutHaloXInterval;
    private Interval _nodeWithoutHaloYInterval;
    private Interval _nodeXInterval;
    private Interval _nodeYInterval;
    /// <summary>
    /// Indexed by Direction.GetDirection(): true where a non-fixed candidate with that direction
    /// exists, or for every direction when candidates are unrestricted.
    /// </summary>
    private bool[] directedPortCandidatesDirections;
    /// <summary>
    /// Fixed candidates grouped by the direction their port direction maps to; a slot stays null
    /// when no fixed candidate has that direction.
    /// </summary>
    private ObjectArrayList[] undirectedPortCandidatesForDirection;
    private double minimumFirstLastSegmentLengthPenalty;
    /// <summary>
    /// Cost used when reaching a port needs one perpendicular turn; capped at two bends so it never
    /// exceeds the cost of bending there.
    /// </summary>
    private double onePerpendicularTurnPenalty;

    internal BendPenaltyCostCalculator(TargetIntervalExtension heuristicForPortCandidatesExtension)
    {
        _heuristicForPortCandidatesExtension = heuristicForPortCandidatesExtension;
    }

    /// <summary>
    /// Drops references to request data so the calculator holds no graph or grid objects between
    /// runs.
    /// </summary>
    protected internal override void CleanUp()
    {
        base.CleanUp();
        _sourcePortTargetAreaInfos = null;
        _combinedTargetCell = null;
        _grid = null;
        _nodeYInterval = null;
        _nodeXInterval = null;
        _nodeWithoutHaloXInterval = null;
        _nodeWithoutHaloYInterval = null;
        directedPortCandidatesDirections = null;
        undirectedPortCandidatesForDirection = null;
    }

    protected internal override void Initialize(PathSearchConfiguration configuration)
    {
        base.Initialize(configuration);
        _grid = configuration.EdgeRouter.Grid;
    }

    protected internal override void InitializeCurrentPathRequest(PathSearchContext context)
    {
        base.InitializeCurrentPathRequest(context);
        var cur = context.CurrentEdgeLayoutDescriptor;
        var ps = cur.PenaltySettings;
        bendPenalty = ps.BendPenalty;
        _selfLoopPenalty = ps.SingleSideSelfLoopPenalty;
        _combinedTargetCell = context.CombinedTargetCell;
        var pc = context.CurrentRequest.GetPortCandidateInfo();
        // The flag is reset for each request so it does not carry over from an earlier request
        // on the same instance.
        _nonDirectedPortCandidatesAtCommonSideOfSourceAndTargetNodes = false;
        // Candidates from GetCandidates(false); they drive the source side info, the self-loop
        // flag and the per-direction tables below.
        IList<object> list;
        if (pc != null)
        {
            list = pc.GetCandidates(false);
            if (HasDirectedCandidates(list) && HasDirectedCandidates(pc.GetCandidates(true)))
            {
                _nonDirectedPortCandidatesAtCommonSideOfSourceAndTargetNodes = true;
            }
        }
        else
        {
            list = null;
        }
        _sourcePortTargetAreaInfos = null;
        // The loop looks for a non-fixed candidate with direction Any; one such candidate is
        // enough to skip the per-candidate side info.
        if (list != null && !CollectionExtensions.IsEmptyCollection(list))
        {
            var flag = false;
            foreach (PortCandidate portCandidate in list)
            {
                if (portCandidate.Fixed)
                {
                    continue;
                }
                if (portCandidate.Direction != PortDirections.Any)
                {
                    continue;
                }
                flag = true;
                break;
            }
            if (!flag)
            {
                _sourcePortTargetAreaInfos = new ObjectArrayList(list.Count);
                foreach (PortCandidate portCandidate in list)
                {
                    _sourcePortTargetAreaInfos.Add(new PortSideEntry(this, portCandidate, pc));
                }
            }
        }
        var graph = context.Configuration.Graph;
        var eTarget = context.CurrentRequest.Target;
        // Only node targets have a halo; other targets use the zero halo, so only
        // MinimumLastSegmentLength can enlarge their intervals.
        NodeHalo halo = eTarget.Data is Node ? NodeHalo.GetHalo(graph, (Node)eTarget.Data) : NodeHalo.ZeroHalo;
        var mslength = cur.MinimumLastSegmentLength;
        // The penalty applies only when it is positive and there is a distance to keep, either a
        // minimum last segment length or a nonzero halo.
        var flag2 = ps.MinimumFirstLastSegmentLengthPenalty > 0 && (mslength > 0 || !NodeHalo.ZeroHalo.Equals(halo));
        _considerMinimumFirstLastSegmentLength = flag2;
        if (!flag2)
        {
            return;
        }
        var rect = eTarget.Bounds;
        _nodeWithoutHaloXInterval = new Interval(rect.X, rect.X + rect.Width);
        _nodeWithoutHaloYInterval = new Interval(rect.Y, rect.Y + rect.Height);
        // Example: X 100, width 50, length 10, halo 5 on each side gives [85,165] here and
        // [100,150] without halo.
        _nodeXInterval = new Interval(rect.X - mslength - halo.left, rect.X + rect.Width + mslength + halo.right);
        _nodeYInterval = new Interval(rect.Y - mslength - halo.Top, rect.Y + rect.Height + mslength + halo.bottom);
        minimumFirstLastSegmentLengthPenalty = ps.MinimumFirstLastSegmentLengthPenalty;
        // Example: penalty 10 and bend penalty 3 give min(10, 6) = 6.
        onePerpendicularTurnPenalty = Math.Min(minimumFirstLastSegmentLengthPenalty, 2 * bendPenalty);
        directedPortCandidatesDirections = new bool[4];
        undirectedPortCandidatesForDirection = new ObjectArrayList[4];
        // No candidates means no side restriction, so every direction counts as reachable.
        if (list == null || CollectionExtensions.IsEmptyCollection(list))
        {
            ArrayUtilities.FillBools(directedPortCandidatesDirections, true);
            return;
        }
        foreach (PortCandidate portCandidate in list)
        {
            // A single Any candidate opens every direction, so scanning stops.
            if (portCandidate.Direction == PortDirections.Any)
            {
                ArrayUtilities.FillBools(directedPortCandidatesDirections, true);
                break;
            }
            var direction = DirectionFromPortDirection((int)portCandidate.Direction);
            // Port directions that DirectionFromPortDirection does not map are skipped.
            if (direction == null)
            {
                continue;
            }
            // Non-fixed directed candidates only mark their direction; fixed ones are kept so
            // their exact port points can be tested later.
            if (!portCandidate.Fixed)
            {
                directedPortCandidatesDirections[direction.GetDirection()] = true;
                continue;
            }
            var edgePorts = undirectedPortCandidatesForDirection[direction.GetDirection()];
            if (edgePorts == null)
            {
                edgePorts = new ObjectArrayList(4);
                undirectedPortCandidatesForDirection[direction.GetDirection()] = edgePorts;
            }
            edgePorts.Add(portCandidate);
        }
    }

    /// <summary>
    /// Charges one uniform cost to every entry when the path turns; the exit direction of
    /// edgeCellInfos[0] decides it for all of them.
    /// </summary>
    internal override void CalculateAllCosts(CellEntrance currentEntrance, PartitionCell enteredCell, OrthogonalInterval[] enterIntervals, EdgeCellInfo[] edgeCellInfos, double[] costs, double[] maxAllowedCosts)
    {
        // With a zero bend penalty only the visualization entry is recorded; costs stay as passed
        // in.
        if (bendPenalty == 0.0)
        {
            AddCostToAllVisualizationData("bend penalty", 0, false);
            return;
        }
        var direction = currentEntrance.EnterDirection;
        // An entrance without direction has no incoming segment to bend against, so no bend is
        // charged.
        if (direction == null)
        {
            AddCostToAllVisualizationData("bend penalty", 0, false);
            return;
        }
        var direction2 = edgeCellInfos[0].ExitDirection;
        double num;
        // Going straight on defers to the base implementation rather than filling a single bend
        // cost.
        if (direction == direction2)
        {
            base.CalculateAllCosts(currentEntrance, enteredCell, enterIntervals, edgeCellInfos, costs, maxAllowedCosts);
            return;
        }
        // Reversing direction needs two bends and a perpendicular exit needs one; with bend
        // penalty 5 that is 10 or 5.
        if (direction.Mirror == direction2)
        {
            num = 2.0;
        }
        else
        {
            num = 1.0;
        }
        var num3 = num * bendPenalty;
        if (IsSingleSideSelfLoop(currentEntrance, enteredCell, edgeCellInfos[0]))
        {
            num3 += _selfLoopPenalty;
        }
        AddCostToAllVisualizationData("bend penalty", num3, false);
        // Costs are only overwritten when positive, so zero leaves the array as passed in.
        if (num3 > 0)
        {
            ArrayUtilities.FillDoubles(costs, num3);
        }
    }

    /// <summary>
    /// Detects a self-loop whose final exit lies on the line of the first entrance and points
    /// opposite to it, meaning both ends use one side of the node.
    /// </summary>
    private bool IsSingleSideSelfLoop(CellEntrance entrance, PartitionCell cell, EdgeCellInfo edgeCellInfo)
    {
        if (Context.CurrentRequest.Source != Context.CurrentRequest.Target)
        {
            return false;
        }
        if (_nonDirectedPortCandidatesAtCommonSideOfSourceAndTargetNodes)
        {
            return false;
        }
        if (!Context.IsTargetCell(cell))
        {
            return false;
        }
        // Walks back to the entrance right after the root; the root has no PreviousEntrance, so
        // its successor marks where the path left the source.
        var entranceIt = entrance;
        CellEntrance sourcePortEntrance = null;
        while (entranceIt.PreviousEntrance != null)
        {
            sourcePortEntrance = entranceIt;
            entranceIt = entranceIt.PreviousEntrance;
        }
        // The current entrance is the root, so there is no first segment to compare.
        if (sourcePortEntrance == null)
        {
            return false;
        }
        var exitInterval = edgeCellInfo.ExitInterval;
        var sourcePortEnterInterval = sourcePortEntrance.EnterInterval;
        // Same orientation, locations within 1e-6 and mirrored directions together mean the exit
        // lines up with the start and leaves the way the path came.
        return sourcePortEnterInterval.Vertical == exitInterval.Vertical && sourcePortEnterInterval.LocationDistanceTo(exitInterval) < 1E-06 && edgeCellInfo.ExitDirection == sourcePortEntrance.EnterDirection.Mirror;
    }

    /// <summary>
    /// Per-interval cost when the path keeps its direction; only StraightBending routing counts, at
    /// two bends, so other types cost nothing here.
    /// </summary>
    protected override double CalculateCosts(CellEntrance currentEntrance, PartitionCell enteredCell, OrthogonalInterval enterInterval, EdgeCellInfo edgeCellInfo, double maxAllowedCosts)
    {
        double bendCount;
        if (edgeCellInfo.Type == RoutingType.StraightBending)
        {
            bendCount = 2;
        }
        else
        {
            bendCount = 0;
        }
        var costs = bendCount*bendPenalty;
        if (IsSingleSideSelfLoop(currentEntrance, enteredCell, edgeCellInfo))
        {
            costs += _selfLoopPenalty;
        }
        AddCostToVisualizationData("bend penalty", costs, false);
        return costs;
    }

    /// <summary>
    /// Heuristic order: segment length penalty near the target node first, then zero bend penalty,
    /// target entrances allowed by the helper, target cells, and finally a bend estimate from the
    /// entrance's position relative to the combined target cell.
    /// </summary>
    protected internal override double CalculateHeuristicCosts(CellEntrance entrance)
    {
        var targetCell = Context.IsTargetCell(entrance.Cell);
        if (ConsiderSegmentLength(entrance, targetCell))
        {
            // Horizontal travel compares the vertical extent of the entrance with the node's bare
            // Y range, and vertical travel the X range.
            var nodeInterval = entrance.EnterDirection.Horizontal ? _nodeWithoutHaloYInterval : _nodeWithoutHaloXInterval;
            var overlapNodeInterval = Interval.CalculateIntersection(entrance.EnterInterval.Range, nodeInterval);
            var invalid = false;
            // A candidate inside the overlap can be reached straight ahead, so no segment length
            // penalty is estimated.
            if (overlapNodeInterval != null && overlapNodeInterval.Size > 0 && HasPortCandidateInInterval(entrance, overlapNodeInterval))
            {
                invalid = true;
            }
            if (!invalid)
            {
                var mlPenalty = CalculateSegmentLengthPenalty(entrance, nodeInterval, overlapNodeInterval);
                if (mlPenalty > 0)
                {
                    AddCostToVisualizationData("HEUR minimal first/last segment length penalty", mlPenalty, true);
                    return mlPenalty;
                }
            }
        }
        if (bendPenalty == 0)
        {
            AddCostToVisualizationData("HEUR bend penalty", 0, true);
            return 0;
        }
        if (_heuristicForPortCandidatesExtension != null && _heuristicForPortCandidatesExtension.IsTargetEntranceAllowed(entrance))
        {
            AddCostToVisualizationData("HEUR bend penalty", 2*bendPenalty, true);
            return 2*bendPenalty;
        }
        if (targetCell)
        {
            AddCostToVisualizationData("HEUR bend penalty", 0, true);
            return 0;
        }
        var numBends = 0;
        // Target cell lying behind the direction of travel: the path must turn back.
        var sameBorderEntered = IsCellFullyBeyond(entrance, _combinedTargetCell);
        var alignOverallBorder = IntersectsCellBorder(entrance, _combinedTargetCell);
        // With side info for every candidate the estimate is 2 behind, 0 aligned, else 1, and is
        // refined per port side only while the pre-routing result has no reserved cells.
        if (_sourcePortTargetAreaInfos != null)
        {
            numBends = sameBorderEntered ? 2 : alignOverallBorder ? 0 : 1;
            if (Context.GetPreRoutingResult().GetReservedCellCount() == 0)
            {
                numBends = CountBendsToSourcePorts(entrance, numBends);
            }
        }
        else if (sameBorderEntered)
        {
            // Without a grid the fixed defaults 2, 0 and 1 are used; with a grid the Count methods
            // test which borders can fit intervals.
            numBends = _grid == null ? 2 : CountSameBorderBends(entrance, _combinedTargetCell);
        }
        else if (alignOverallBorder)
        {
            numBends = _grid == null ? 0 : CountAlignedBorderBends(entrance, _combinedTargetCell);
        }
        else
        {
            numBends = _grid == null ? 1 : CountCrossBorderBends(entrance, _combinedTargetCell);
        }
        double selfLoopCost = 0;
        // A self-loop has to leave and come back; fewer than three entered cells still owes the
        // difference in bends. Example: one bend estimated and no cells entered gives max(1, 3) =
        // 3.
        if (Context.CurrentRequest.Source == Context.CurrentRequest.Target)
        {
            var numEnteredPartitionCells = CountEnteredCells(entrance);
            if (numBends == 0)
            {
                // A zero bend estimate close to the start charges the cheaper of the self-loop
                // penalty and two bends.
                if (numEnteredPartitionCells < 3)
                {
                    selfLoopCost = Math.Min(_selfLoopPenalty, 2*bendPenalty);
                }
            }
            else
            {
                numBends = Math.Max(numBends, 3 - numEnteredPartitionCells);
            }
        }
        AddCostToVisualizationData("HEUR bend penalty", selfLoopCost + numBends*bendPenalty, true);
        return selfLoopCost + numBends * bendPenalty;
    }

    /// <summary>
    /// Applies only when the penalty is active, the entrance is not in a target cell, the request
    /// ends at a target node without direct content, and the entrance lies within the node's reach
    /// on both axes.
    /// </summary>
    private bool ConsiderSegmentLength(CellEntrance entrance, bool isTargetCell)
    {
        var pathRequest = Context.CurrentRequest;
        return _considerMinimumFirstLastSegmentLength && !isTargetCell && !pathRequest.IsDirectContentAtTarget()
               && pathRequest.IsAtTargetNode() && IsWithinNodeExtent(entrance) && IsCoveredByNodeInterval(entrance);
    }

    /// <summary>
    /// Assignments run in order and later ones win: the full penalty for entering the side of fixed
    /// candidates, then the one-turn penalty when the entrance sticks out past the node on a side
    /// whose turn direction has candidates.
    /// </summary>
    private double CalculateSegmentLengthPenalty(CellEntrance entrance, Interval nodeInterval, Interval overlapInterval)
    {
        var enterDirection = entrance.EnterDirection;
        var orthogon = entrance.EnterInterval;
        double ret = 0;
        if (overlapInterval != null
            && overlapInterval.Size > 0
            && IsEntranceInsideFixedCandidateSide(entrance))
        {
            ret = minimumFirstLastSegmentLengthPenalty;
        }
        // For Right or Up the clockwise turn belongs with sticking out below nodeInterval.Min and
        // the counter-clockwise turn with sticking out above Max; other directions swap the sides.
        var condition = enterDirection == Direction.Right || enterDirection == Direction.Up;
        var same = condition;
        if (((condition && orthogon.Min < nodeInterval.Min)
             || (!same && orthogon.Max > nodeInterval.Max))
            && ((directedPortCandidatesDirections[enterDirection.TurnCW.GetDirection()])
                || (undirectedPortCandidatesForDirection[enterDirection.TurnCW.GetDirection()] != null)))
        {
            ret = onePerpendicularTurnPenalty;
        }
        if (((!same && orthogon.Min < nodeInterval.Min)
             || (same && orthogon.Max > nodeInterval.Max))
            && ((directedPortCandidatesDirections[enterDirection.TurnCCW.GetDirection()])
                || (undirectedPortCandidatesForDirection[enterDirection.TurnCCW.GetDirection()] != null)))
        {
            ret = onePerpendicularTurnPenalty;
        }
        return ret;
    }

    /// <summary>
    /// Right and Down entrances pass when their location is at or before the bare node's Max, Left
    /// and Up entrances when it is at or after its Min, so entrances beyond the node's far edge are
    /// rejected.
    /// </summary>
    private bool IsWithinNodeExtent(CellEntrance entrance)
    {
        var enterDirection = entrance.EnterDirection;
        var nodeWithoutHaloInterval = enterDirection.Horizontal ? _nodeWithoutHaloXInterval : _nodeWithoutHaloYInterval;
        return ((enterDirection != Direction.Right && enterDirection != Direction.Down)
                && entrance.EnterInterval.Location >= nodeWithoutHaloInterval.Min)
               || ((enterDirection == Direction.Right || enterDirection == Direction.Down)
                   && entrance.EnterInterval.Location <= nodeWithoutHaloInterval.Max);
    }

    private bool IsCoveredByNodeInterval(CellEntrance entrance)
    {
        // Perpendicular extent must lie within the node extent widened by halo and minimum segment
        // length, with a 1e-6 tolerance.
        var nodeInterval = entrance.EnterDirection.Horizontal ? _nodeYInterval : _nodeXInterval;
        return entrance.EnterInterval.Range.CoveredBy(nodeInterval, 1e-06);
    }

    /// <summary>
    /// A directed or unrestricted candidate in the entering direction counts anywhere; fixed
    /// candidates count only when their port point's coordinate across the travel direction lies in
    /// the interval.
    /// </summary>
    private bool HasPortCandidateInInterval(CellEntrance entrance, Interval interval)
    {
        var enterDirection = entrance.EnterDirection.GetDirection();
        if (directedPortCandidatesDirections[enterDirection])
        {
            return true;
        }
        var list = undirectedPortCandidatesForDirection[enterDirection];
        if (list == null)
        {
            return false;
        }
        var pc = Context.CurrentRequest.GetPortCandidateInfo();
        for (var i = 0; i < list.Count; i++)
        {
            var candidate = (PortCandidate)list[i];
            var point = pc.GetPortPoint(candidate, false);
            var orthogoneVal = entrance.EnterDirection.Vertical ? point.X : point.Y;
            if (!interval.Contains(orthogoneVal))
            {
                continue;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// True when fixed candidates exist for the entering direction and the entrance location lies
    /// within the widened node range along the travel axis.
    /// </summary>
    private bool IsEntranceInsideFixedCandidateSide(CellEntrance entrance)
    {
        if (undirectedPortCandidatesForDirection[entrance.EnterDirection.GetDirection()] == null)
        {
            return false;
        }
        var nodeInterval = entrance.EnterDirection.Horizontal ? _nodeXInterval : _nodeYInterval;
        return nodeInterval.Contains(entrance.EnterInterval.Location);
    }

    /// <summary>
    /// Maps the port direction flag value to a travel direction as the cases show; any other value
    /// yields null and the candidate is skipped.
    /// </summary>
    private static Direction DirectionFromPortDirection(int portDirection)
    {
        switch (portDirection)
        {
            case 8:
                return Direction.Right;
            case 1:
                return Direction.Down;
            case 2:
                return Direction.Up;
            default:
                return null;
            case 4:
                return Direction.Left;
        }
    }

    /// <summary>
    /// Tests whether the given cell lies wholly behind the entered cell with respect to travel;
    /// Right and Down count increasing coordinates, and any direction other than Right, Left or Up
    /// is handled as Down.
    /// </summary>
    internal static bool IsCellFullyBeyond(CellEntrance entrance, PartitionCell cell)
    {
        var enterDirection = entrance.EnterDirection;
        var tmpCell = entrance.Cell;
        if (enterDirection == Direction.Right)
        {
            return cell.MaxX <= tmpCell.MinX;
        }
        if (enterDirection == Direction.Left)
        {
            return tmpCell.MaxX <= cell.MinX;
        }
        if (enterDirection == Direction.Up)
        {
            return tmpCell.MaxY <= cell.MinY;
        }
        return cell.MaxY <= tmpCell.MinY;
    }

    /// <summary>
    /// Horizontal travel tests the entrance against the cell's West border and vertical travel
    /// against its North border, with a 0.1 tolerance; a hit means the path is aligned with the
    /// target.
    /// </summary>
    internal static bool IntersectsCellBorder(CellEntrance entrance, PartitionCell cell)
    {
        OrthogonalInterval cellBounds;
        if (entrance.EnterDirection.Horizontal)
        {
            cellBounds = cell.CreateBorderInterval(PartitionCell.PartitionCellBorder.West);
        }
        else
        {
            cellBounds = cell.CreateBorderInterval(PartitionCell.PartitionCellBorder.North);
        }
        return entrance.EnterInterval.Intersects(cellBounds, 0.1);
    }

    /// <summary>
    /// Behind-target estimate: three bends when the exit border fails the grid fit test and the
    /// perpendicular border passes, two otherwise.
    /// </summary>
    private int CountSameBorderBends(CellEntrance entrance, PartitionCell cell)
    {
        var enterDirection = entrance.EnterDirection;
        var borderIntervalMin = GetExitBorder(cell, enterDirection);
        var borderIntervalMax = GetPerpendicularBorder(cell, enterDirection);
        var blockedBorderMin = _grid.CanFitOrthogonalInterval(borderIntervalMin);
        var blockedBorderMax = _grid.CanFitOrthogonalInterval(borderIntervalMax);
        if (!blockedBorderMin && blockedBorderMax)
        {
            return 3;
        }
        return 2;
    }

    /// <summary>
    /// Aligned estimate: zero when the overlap of the entrance with the entry border passes the fit
    /// test, otherwise one to three bends depending on which of the entry border, perpendicular
    /// border, entrance interval and the line between them pass.
    /// </summary>
    private int CountAlignedBorderBends(CellEntrance entrance, PartitionCell cell)
    {
        int ret;
        var enterDirection = entrance.EnterDirection;
        var borderIntervalMax = GetEntryBorder(cell, enterDirection);
        var borderIntervalMin = GetPerpendicularBorder(cell, enterDirection);
        var cellEntranceOrthoRange = entrance.EnterInterval;
        var overlapOrthoRange = OrthogonalInterval.CalculateIntersection(cellEntranceOrthoRange, borderIntervalMax);
        // Degenerate interval spanning from the entrance location to the entry border's location.
        var orthogonalRangeToMaxBorder = new OrthogonalInterval(cellEntranceOrthoRange.Location, borderIntervalMax.Location, 0,
            !cellEntranceOrthoRange.Vertical);
        if (_grid.CanFitOrthogonalInterval(overlapOrthoRange))
        {
            return 0;
        }
        var blockedBorderMax = _grid.CanFitOrthogonalInterval(borderIntervalMax);
        var blockedBorderMin = _grid.CanFitOrthogonalInterval(borderIntervalMin);
        var blockedEnterInterval = _grid.CanFitOrthogonalInterval(cellEntranceOrthoRange);
        var blockedOrthoRange = _grid.CanFitOrthogonalInterval(orthogonalRangeToMaxBorder);
        if (blockedEnterInterval)
        {
            if (blockedBorderMin || !blockedBorderMax)
            {
                ret = 1;
            }
            else
            {
                ret = 2;
            }
        }
        else if (cellEntranceOrthoRange.CoveredBy(borderIntervalMax))
        {
            if ((!blockedBorderMax && !blockedBorderMin) || !blockedOrthoRange)
            {
                ret = 0;
            }
            else if (blockedBorderMax)
            {
                ret = 2;
            }
            else
            {
                ret = 3;
            }
        }
        else if (blockedBorderMin || !blockedBorderMax || !blockedOrthoRange)
        {
            ret = 1;
        }
        else
        {
            ret = 2;
        }
        return ret;
    }

    /// <summary>
    /// Cross estimate: two bends when the line from the entrance to the far end of the
    /// perpendicular border fails the fit test while the exit border passes, else one.
    /// </summary>
    private int CountCrossBorderBends(CellEntrance entrance, PartitionCell cell)
    {
        var enterDirection = entrance.EnterDirection;
        var borderIntervalMin = GetExitBorder(cell, enterDirection);
        var borderIntervalMax = GetPerpendicularBorder(cell, enterDirection);
        // Right and Down reach for the perpendicular border's Max, the others for its Min, at that
        // border's own location.
        var lineToMaxBorder = new OrthogonalInterval(entrance.EnterInterval.Location,
            enterDirection == Direction.Right || enterDirection == Direction.Down ? borderIntervalMax.Max : borderIntervalMax.Min,
            borderIntervalMax.Location, borderIntervalMax.Vertical);
        if (!_grid.CanFitOrthogonalInterval(lineToMaxBorder) && _grid.CanFitOrthogonalInterval(borderIntervalMin))
        {
            return 2;
        }
        return 1;
    }

    /// <summary>
    /// Border a path crosses when entering the cell in the given direction, such as West for Right;
    /// null or unknown directions throw.
    /// </summary>
    private OrthogonalInterval GetEntryBorder(PartitionCell cell, Direction direction)
    {
        if (direction == Direction.Right)
        {
            return cell.CreateBorderInterval(PartitionCell.PartitionCellBorder.West);
        }
        if (direction == Direction.Left)
        {
            return cell.CreateBorderInterval(PartitionCell.PartitionCellBorder.East);
        }
        if (direction == Direction.Down)
        {
            return cell.CreateBorderInterval(PartitionCell.PartitionCellBorder.North);
        }
        if (direction != Direction.Up)
        {
            throw new ArgumentException("Unknown direction: " + (direction == null ? null : direction.ToString()));
        }
        return cell.CreateBorderInterval(PartitionCell.PartitionCellBorder.South);
    }

    /// <summary>
    /// Border a path crosses when leaving the cell in the given direction, such as East for Right;
    /// null or unknown directions throw.
    /// </summary>
    private OrthogonalInterval GetExitBorder(PartitionCell cell, Direction direction)
    {
        if (direction == Direction.Right)
        {
            return cell.CreateBorderInterval(PartitionCell.PartitionCellBorder.East);
        }
        if (direction == Direction.Left)
        {
            return cell.CreateBorderInterval(PartitionCell.PartitionCellBorder.West);
        }
        if (direction == Direction.Down)
        {
            return cell.CreateBorderInterval(PartitionCell.PartitionCellBorder.South);
        }
        if (direction != Direction.Up)
        {
            throw new ArgumentException("Unknown direction: " + (direction == null ? null : direction.ToString()));
        }
        return cell.CreateBorderInterval(PartitionCell.PartitionCellBorder.North);
    }

    /// <summary>
    /// North border for horizontal travel, West border for vertical travel; null or unknown
    /// directions throw.
    /// </summary>
    private OrthogonalInterval GetPerpendicularBorder(PartitionCell cell, Direction direction)
    {
        if (direction == Direction.Right || direction == Direction.Left)
        {
            return cell.CreateBorderInterval(PartitionCell.PartitionCellBorder.North);
        }
        if (direction != Direction.Down && direction != Direction.Up)
        {
            throw new ArgumentException("Unknown direction: " + (direction == null ? null : direction.ToString()));
        }
        return cell.CreateBorderInterval(PartitionCell.PartitionCellBorder.West);
    }

    /// <summary>
    /// Takes the minimum over every side interval of every candidate, stopping early once a value
    /// at or below the default is found, since that is enough for the estimate.
    /// </summary>
    private int CountBendsToSourcePorts(CellEntrance entrance, int defaultBends)
    {
        var ret = int.MaxValue;
        if (_sourcePortTargetAreaInfos != null
            && !_sourcePortTargetAreaInfos.IsEmpty())
        {
            foreach (PortSideEntry edgePort in _sourcePortTargetAreaInfos)
            {
                for (var i = 0; i < edgePort.sideIntervals.Length; i++)
                {
                    ret = Math.Min(ret, CountBendsToInterval(entrance, edgePort.sideIntervals[i], edgePort.sideDirections[i]));
                    if (ret <= defaultBends)
                    {
                        return ret;
                    }
                }
            }
            return ret;
        }
        return defaultBends;
    }

    /// <summary>
    /// Bends needed from the entrance to one target side approached in the given direction: 0, 2 or
    /// 4 when travelling the same way, 2 or 4 when opposite, and 1 or 3 when perpendicular.
    /// </summary>
    private int CountBendsToInterval(CellEntrance entrance, OrthogonalInterval targetInterval, Direction direction)
    {
        var entranceRange = entrance.EnterInterval;
        var entranceDirection = entrance.EnterDirection;
        if (entranceDirection == direction)
        {
            // Target line behind the entrance: the path must loop round, counted as four bends.
            if (!IsAhead(entranceRange.Location, targetInterval.Location, entranceDirection))
            {
                return 4;
            }
            // Side intervals with a size get a 0.1 tolerance, point intervals of fixed ports none;
            // no overlap needs a jog of two bends.
            if (!entranceRange.Intersects(targetInterval, targetInterval.Size > 0 ? 0.1 : 0))
            {
                return 2;
            }
            if (targetInterval.Size > 0 && _grid != null)
            {
                var overlapRange = OrthogonalInterval.CalculateIntersection(entranceRange, targetInterval);
                // An overlap too tight for the grid, while the full entrance or target interval
                // passes the fit test, still forces a two-bend jog.
                if (!_grid.CanFitOrthogonalInterval(overlapRange) && (_grid.CanFitOrthogonalInterval(entranceRange) || _grid.CanFitOrthogonalInterval(targetInterval)))
                {
                    return 2;
                }
            }
            return 0;
        }
        // Opposite travel costs four bends when the combined target cell's border for the port
        // direction lies ahead and covers the entrance, otherwise two.
        if (entranceDirection.Mirror == direction)
        {
            var maxBorderInterval =
                _combinedTargetCell.CreateBorderInterval(
                    PartitionCell.PartitionCellBorder.ValueOfExitDirection(direction));
            if (IsAhead(entranceRange.Location, maxBorderInterval.Location, entranceDirection)
                && entranceRange.CoveredBy(maxBorderInterval))
            {
                return 4;
            }
            return 2;
        }
        // err1 is true when both ends of the entrance lie ahead of the target line in the port
        // direction; otherwise it asks the grid whether the approach towards the target is blocked
        // on one side.
        var err1 = !IsAhead(targetInterval.Location, entranceRange.Min, direction)
                   || !IsAhead(targetInterval.Location, entranceRange.Max, direction)
                       ? _grid != null && HasBlockedSideTowardsInterval(entranceRange, targetInterval, direction)
                       : true;
        // err2 is true when neither end of the target lies ahead of the entrance location;
        // otherwise it asks the grid whether the path along the target is blocked on one side.
        var err2 = IsAhead(entranceRange.Location, targetInterval.Min, entranceDirection)
                   || IsAhead(entranceRange.Location, targetInterval.Max, entranceDirection)
                       ? _grid != null && HasBlockedSideAlongInterval(entranceRange, targetInterval, entranceDirection)
                       : true;
        if (!err1 && !err2)
        {
            return 1;
        }
        return 3;
    }

    /// <summary>
    /// Returns false unless the target location falls in the entrance range; otherwise true when
    /// the interval from the leading entrance end fails the fit test and the one from the trailing
    /// end passes.
    /// </summary>
    private bool HasBlockedSideTowardsInterval(OrthogonalInterval entranceRange, OrthogonalInterval targetInterval, Direction direction)
    {
        if (!entranceRange.Range.Contains(targetInterval.Location))
        {
            return false;
        }
        OrthogonalInterval interval4;
        OrthogonalInterval interval5;
        if (direction == Direction.Right || direction == Direction.Down)
        {
            interval4 = new OrthogonalInterval(entranceRange.Min, targetInterval.Location, 0,
                entranceRange.Vertical);
            interval5 = new OrthogonalInterval(entranceRange.Max, targetInterval.Location, 0,
                entranceRange.Vertical);
        }
        else
        {
            interval4 = new OrthogonalInterval(entranceRange.Max, targetInterval.Location, 0,
                entranceRange.Vertical);
            interval5 = new OrthogonalInterval(entranceRange.Min, targetInterval.Location, 0,
                entranceRange.Vertical);
        }
        return !_grid.CanFitOrthogonalInterval(interval4) && _grid.CanFitOrthogonalInterval(interval5);
    }

    /// <summary>
    /// True when any candidate has a direction other than Any; null or empty lists give false.
    /// </summary>
    private static bool HasDirectedCandidates(IList<object> candidates)
    {
        if (candidates == null || CollectionExtensions.IsEmptyCollection(candidates))
        {
            return false;
        }
        foreach (PortCandidate pc in candidates)
        {
            if (pc.Direction != PortDirections.Any)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Walks back through the path, adding one for Straight and two for StraightBending or UTurn
    /// steps; other types add nothing, and a missing PreviousEdgeCellInfo ends the count.
    /// </summary>
    private static int CountEnteredCells(CellEntrance entrance)
    {
        var ret = 0;
        var tmpCell = entrance;
        while (tmpCell.PreviousEntrance != null)
        {
            if (tmpCell.PreviousEdgeCellInfo == null)
            {
                break;
            }
            var tmp = tmpCell.PreviousEdgeCellInfo;
            tmpCell = tmpCell.PreviousEntrance;
            switch (tmp.Type)
            {
                case RoutingType.Straight:
                    ret += 1;
                    break;
                case RoutingType.StraightBending:
                case RoutingType.UTurn:
                    ret += 2;
                    break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Mirror of HasBlockedSideTowardsInterval: returns false unless the entrance location falls in
    /// the target range, then compares the intervals from each target end.
    /// </summary>
    private bool HasBlockedSideAlongInterval(OrthogonalInterval entranceRange, OrthogonalInterval targetInterval, Direction direction)
    {
        if (!targetInterval.Range.Contains(entranceRange.Location))
        {
            return false;
        }
        OrthogonalInterval interval4;
        OrthogonalInterval interval5;
        if (direction == Direction.Right || direction == Direction.Down)
        {
            interval4 = new OrthogonalInterval(targetInterval.Max, entranceRange.Location, 0,
                targetInterval.Vertical);
            interval5 = new OrthogonalInterval(targetInterval.Min, entranceRange.Location, 0,
                targetInterval.Vertical);
        }
        else
        {
            interval4 = new OrthogonalInterval(targetInterval.Min, entranceRange.Location, 0,
                targetInterval.Vertical);
            interval5 = new OrthogonalInterval(targetInterval.Max, entranceRange.Location, 0,
                targetInterval.Vertical);
        }
        return !_grid.CanFitOrthogonalInterval(interval4) && _grid.CanFitOrthogonalInterval(interval5);
    }

    /// <summary>
    /// Equal coordinates count as ahead; Right and Down expect growing values, other directions
    /// shrinking ones.
    /// </summary>
    private static bool IsAhead(double from, double to, Direction direction)
    {
        if (Direction.Right == direction || Direction.Down == direction)
        {
            return to >= from;
        }
        return to <= from;
    }

    /// <summary>
    /// Same mapping as DirectionFromPortDirection except that unknown flags fall back to Down
    /// instead of null.
    /// </summary>
    internal static Direction DirectionFromSideFlag(int side)
    {
        switch (side)
        {
            case 8:
                return Direction.Right;
            case 1:
                return Direction.Down;
            case 2:
                return Direction.Up;
            default:
                return Direction.Down;
            case 4:
                return Direction.Left;
        }
    }

    /// <summary>
    /// Target sides one port candidate can be reached on, each paired with the travel direction
    /// that arrives on it.
    /// </summary>
    private class PortSideEntry
    {
        internal readonly OrthogonalInterval[] sideIntervals;
        internal readonly Direction[] sideDirections;
        private readonly BendPenaltyCostCalculator owner;

        internal PortSideEntry(BendPenaltyCostCalculator calculator, PortCandidate portCandidate, PortAssignment portAssignment)
        {
            owner = calculator;
            var fixedPoint = portCandidate.Fixed ? portAssignment.GetPortPoint(portCandidate, false) : null;
            // Direction Any yields four sides; each side is paired with travel towards it, so the
            // North side pairs with Down and the West side with Right.
            if (portCandidate.Direction == PortDirections.Any)
            {
                sideIntervals = new OrthogonalInterval[4];
                sideDirections = new Direction[4];
                sideIntervals[0] = CreateSideInterval((int)PortDirections.North, portCandidate.Fixed, fixedPoint);
                sideDirections[0] = Direction.Down;
                sideIntervals[1] = CreateSideInterval((int)PortDirections.South, portCandidate.Fixed, fixedPoint);
                sideDirections[1] = Direction.Up;
                sideIntervals[2] = CreateSideInterval((int)PortDirections.East, portCandidate.Fixed, fixedPoint);
                sideDirections[2] = Direction.Left;
                sideIntervals[3] = CreateSideInterval((int)PortDirections.West, portCandidate.Fixed, fixedPoint);
                sideDirections[3] = Direction.Right;
            }
            else
            {
                sideIntervals = new[] {CreateSideInterval((int)portCandidate.Direction, portCandidate.Fixed, fixedPoint)};
                // The arriving direction comes from the side flag of the candidate's port
                // constraint, not from its port direction.
                sideDirections = new[] {DirectionFromSideFlag((int)portCandidate.ToPortConstraint().Side)};
            }
        }

        /// <summary>
        /// Fixed candidates give a point interval at the port's coordinate, placed on the combined
        /// target cell's border coordinate; non-fixed ones give the whole border. Sides 1, 2, 4 and
        /// 8 map to North, South, East and West, and any other value gives null.
        /// </summary>
        private OrthogonalInterval CreateSideInterval(int side, bool isFixed, YPoint point)
        {
            if (isFixed)
            {
                if (side == 1)
                {
                    return new OrthogonalInterval(point.X, point.X, owner._combinedTargetCell.MinY, false);
                }
                if (side == 2)
                {
                    return new OrthogonalInterval(point.X, point.X, owner._combinedTargetCell.MaxY, false);
                }
                if (side == 4)
                {
                    return new OrthogonalInterval(point.Y, point.Y, owner._combinedTargetCell.MaxX, true);
                }
                if (side == 8)
                {
                    return new OrthogonalInterval(point.Y, point.Y, owner._combinedTargetCell.MinX, true);
                }
            }
            else
            {
                if (side == 1)
                {
                    return owner._combinedTargetCell.CreateBorderInterval(PartitionCell.PartitionCellBorder.North);
                }
                if (side == 2)
                {
                    return owner._combinedTargetCell.CreateBorderInterval(PartitionCell.PartitionCellBorder.South);
                }
                if (side == 4)
                {
                    return owner._combinedTargetCell.CreateBorderInterval(PartitionCell.PartitionCellBorder.East);
                }
                if (side == 8)
                {
                    return owner._combinedTargetCell.CreateBorderInterval(PartitionCell.PartitionCellBorder.West);
                }
            }
            return null;
        }
    }
}
