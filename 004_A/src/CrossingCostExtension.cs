/*
 * Adds a cost per crossing to each cell step of the path search, scaled by the edge crossing
 * penalty of the current edge's descriptor. CalculateCosts counts crossings through
 * CountCrossings, which walks the other edge segments already routed in a cell and, on straight
 * passes, stores the side labels it derives in the cell info's cellRoutingState. As an entry
 * change listener, Search copies that state onto the next entrance, where FindSideLabel looks
 * labels up for the following cell. The listener is registered and removed only while the penalty
 * is positive, so InitializeCurrentPathRequest has to run before the cancel or finalize calls.
 */
using System;
using zaldaNia.Layout;
using zaldaNia.Layout.Router.Polyline;
using zaldaNia.Algorithms;

class CrossingCostExtension : PathSearchExtension, IPathSearchStep {
    private double crossingPenalty;

    private bool enabled;

    protected internal override void InitializeCurrentPathRequest(PathSearchContext context) {
        base.InitializeCurrentPathRequest(context);
        crossingPenalty = context.CurrentEdgeLayoutDescriptor.PenaltySettings.EdgeCrossingPenalty;
        // A zero or negative penalty disables the extension for the whole request, and enabled
        // also guards listener removal so that removal mirrors registration.
        enabled = crossingPenalty > 0;

        if (enabled) {
            context.PathSearch.AddEntryChangeListener(this);
        }
    }

    protected internal override void CancelCurrentPathRequest(PathSearchContext context) {
        base.CancelCurrentPathRequest(context);
        if (enabled) {
            Context.PathSearch.RemoveEntryChangeListener(this);
        }
    }

    protected internal override void FinalizePath(Path path) {
        base.FinalizePath(path);
        if (enabled) {
            Context.PathSearch.RemoveEntryChangeListener(this);
        }
    }

    internal override void CalculateAllCosts(CellEntrance currentEntrance, PartitionCell enteredCell, OrthogonalInterval[] enterIntervals, EdgeCellInfo[] edgeCellInfos, double[] costs, double[] maxAllowedCosts) {
        // When disabled, the base cost calculation is skipped and only a zero visualization entry
        // is recorded, so this extension writes nothing into the costs array.
        if (!enabled) {
            AddCostToAllVisualizationData("crossing cost", 0, estimatedValue: false);
        } else {
            base.CalculateAllCosts(currentEntrance, enteredCell, enterIntervals, edgeCellInfos, costs, maxAllowedCosts);
        }
    }

    protected override double CalculateCosts(CellEntrance currentEntrance, PartitionCell enteredCell, OrthogonalInterval enterInterval, EdgeCellInfo edgeCellInfo, double maxAllowedCosts) {
        int num = 0;
        // A cell info of the default routing type whose enter and exit ranges differ changes how
        // an earlier path piece lies, so crossings are recomputed with the new enter range
        // replacing the old one in this cell and in earlier cells.
        if (edgeCellInfo != null && edgeCellInfo.Type == default(RoutingType) && !edgeCellInfo.EnterInterval.HasSameRange(edgeCellInfo.ExitInterval)) {
            Interval range = edgeCellInfo.EnterInterval.Range;
            Interval range2 = enterInterval.Range;
            HashSet visitedItems = new HashSet();
            // Counts this cell with the candidate enter range at both ends and records labelled
            // items in visitedItems, so earlier cells don't count them again.
            num += CountCrossings(currentEntrance, edgeCellInfo, range2, range2, isStraight: true, visitedItems);
            bool flag = true;
            EdgeCellInfo previousEdgeCellInfo = currentEntrance.PreviousEdgeCellInfo;
            CellEntrance previousEntrance = currentEntrance.PreviousEntrance;
            // Walks back through straight predecessors, subtracting the crossings of the old range
            // and adding those of the new one; the first non-straight predecessor is re-evaluated
            // with its own enter range against the old and the new range, and then the loop stops
            // because flag is false.
            while (flag && previousEntrance != null && previousEdgeCellInfo != null) {
                Interval interval = range;
                Interval interval2 = range2;
                if (!(flag = previousEdgeCellInfo.Type == RoutingType.Straight)) {
                    range2 = (range = previousEdgeCellInfo.EnterInterval.Range);
                }

                num -= CountCrossings(previousEntrance, previousEdgeCellInfo, range, interval, isStraight: false, visitedItems);
                num += CountCrossings(previousEntrance, previousEdgeCellInfo, range2, interval2, isStraight: false, visitedItems);
                previousEdgeCellInfo = previousEntrance.PreviousEdgeCellInfo;
                previousEntrance = previousEntrance.PreviousEntrance;
            }
        } else if (edgeCellInfo != null) {
            num = CountCrossings(currentEntrance, edgeCellInfo, edgeCellInfo.EnterInterval.Range, edgeCellInfo.ExitInterval.Range, isStraight: true, null);
        }

        // The net count can be negative after the back-walk, so it is clamped at zero: a count of
        // 3 with penalty 2 costs 6, and a count of -1 costs 0.
        double num2 = Math.Max(num, 0) * crossingPenalty;
        AddCostToVisualizationData("crossing cost", num2, estimatedValue: false);
        return num2;
    }

    /// <summary>
    /// Sums the route cost against each edge cell info already in the entrance's cell. Infos
    /// sharing a segment group pair are counted once, and items in visitedItems are skipped, though
    /// their labels are still collected.
    /// </summary>
    private int CountCrossings(CellEntrance entrance, EdgeCellInfo cellInfo, Interval enterRange, Interval exitRange, bool isStraight, IObjectSet visitedItems) {
        int num = 0;
        YList yList = entrance.Cell.GetCellEdgeSegmentManager().GetEdgeCellInfos();
        if (yList != null && !yList.IsEmpty()) {
            ObjectArrayList labels = new ObjectArrayList(yList.Count);
            HashSet groupPairs = new HashSet();
            zaldaNia.Layout.Router.Polyline.PathRequest currentRequest = Context.CurrentRequest;
            SegmentedPathRequest edgePathRequest = Context.GetEdgePathRequest(Context.CurrentEdge);
            for (ListCell firstCell = yList.FirstCell; firstCell != null; firstCell = firstCell.Succ()) {
                EdgeCellInfo edgeCellInfo = (EdgeCellInfo)firstCell.Info;
                EdgeCellRouter.SideLabel label = FindSideLabel(entrance, currentRequest, edgeCellInfo.Item);
                EdgeCellRouter.RouteCost routeCost = edgeCellInfo.GetCrossingInformation().GetRouteCost(cellInfo, label, enterRange, exitRange);
                SegmentGroupPair segmentGroupPair = edgeCellInfo.GetSegmentGroupPair();
                if ((segmentGroupPair == null || groupPairs.TryAdd(segmentGroupPair)) && (visitedItems == null || !visitedItems.Contains(edgeCellInfo.Item))) {
                    int num2 = 1;
                    int num3 = routeCost.Cost();
                    var pathRequest = edgeCellInfo.Item is PathRequest ? (PathRequest)edgeCellInfo.Item : null;
                    // Crossing a segment request of the current edge itself weighs 50 times as
                    // much, so a route cost of 2 becomes 100.
                    if ((num3 > 0) && (pathRequest != null) && edgePathRequest.ContainsSegment(pathRequest)) {
                        num2 = 50;
                    }

                    num += num2 * num3;
                }

                if (routeCost.HasLabel()) {
                    labels.Add(routeCost.Label());
                }

                // Only the first, straight count fills visitedItems, and only with items that had
                // a side label on entry.
                if (isStraight && label != null && visitedItems != null) {
                    visitedItems.TryAdd(edgeCellInfo.Item);
                }
            }

            // Only straight counts store labels, so the back-walk calls leave the routing state of
            // earlier cells unchanged.
            if (isStraight && !labels.IsEmpty()) {
                cellInfo.cellRoutingState = labels;
            }
        }

        return num;
    }

    /// <summary>
    /// Returns the label from the entrance's inherited segments whose start is the current request
    /// and whose end is the given item, or null if none matches.
    /// </summary>
    private EdgeCellRouter.SideLabel FindSideLabel(CellEntrance entrance, zaldaNia.Layout.Router.Polyline.PathRequest pathRequest, object item) {
        ObjectArrayList labels = entrance.entranceSegments;
        if (labels != null && !labels.IsEmpty()) {
            for (int i = 0; i < labels.Count; i++) {
                EdgeCellRouter.SideLabel label = (EdgeCellRouter.SideLabel)labels[i];
                if (label.Start() == pathRequest && label.End() == item) {
                    return label;
                }
            }
        }

        return null;
    }

    public virtual void Search(CellEntrance entrance, PathSearchContext context, PlacementMode mode) {
        // For any placement mode but the default, hands the previous cell info's labels to the new
        // entrance, where FindSideLabel can read them.
        if (mode != default(PlacementMode) && entrance.PreviousEntrance != null && entrance.PreviousEdgeCellInfo != null) {
            entrance.entranceSegments = entrance.PreviousEdgeCellInfo.cellRoutingState;
        }
    }
}
