/*
 * Tracks the orthogonal edge segments routed through one partition cell and answers whether new
 * horizontal or vertical intervals still fit with the required spacing. Registrations add each
 * edge's segments to two sorted lists, shared per segment group by a usage count, widen the cell's
 * segment limits and clear the cached blocked list of the matching axis. Those limits feed
 * neighbouring cells: a limit that reaches past the cell marks the neighbours' bounds dirty, and
 * their usable range is narrowed when a later test re-reads it. Tests pack the segments greedily
 * from both ends, turn tight slack into merged blocked intervals and check each interval against
 * them.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout.Router.Polyline;

/// <summary>
/// Sides are indexed 0 left (MinX), 1 top (MinY), 2 right (MaxX), 3 bottom (MaxY). Every
/// four-element array below uses this order, the min sides come first, and a side's opposite is two
/// steps on.
/// </summary>
internal class CellSegmentManager
{
    private readonly PartitionCell cell;

    private readonly Grid grid;

    /// <summary>
    /// Edge cell infos in registration order; null until the first registration.
    /// </summary>
    private YList cellInfos;

    /// <summary>
    /// Every stored registration of this cell, filled only when the graph provides the
    /// registered-edge data map.
    /// </summary>
    private YList routedEdges;

    /// <summary>
    /// Entries of horizontal segments, whose ranges lie on the y axis, kept sorted by range.Max and
    /// then range.Min; created on first use.
    /// </summary>
    private YList horizontalSegments;

    /// <summary>
    /// Entries of vertical segments, whose ranges lie on the x axis, kept in the same order as the
    /// horizontal ones.
    /// </summary>
    private YList verticalSegments;

    private double spacing;

    /// <summary>
    /// Blocked x intervals built from the vertical segments, sorted by Min and non-overlapping;
    /// null means they must be rebuilt before use.
    /// </summary>
    private IList<object> blockedXIntervals;

    /// <summary>
    /// Blocked y intervals built from the horizontal segments, with the same ordering and the same
    /// null meaning.
    /// </summary>
    private IList<object> blockedYIntervals;

    private const int Left = 0;

    private const int Top = 1;

    private const int Right = 2;

    private const int Bottom = 3;

    /// <summary>
    /// Per side, how far this cell's segments plus spacing reach: sides 0 and 1 hold the largest
    /// location max plus spacing, sides 2 and 3 the smallest location min minus spacing.
    /// Neighbouring cells read these values to narrow their own bounds.
    /// </summary>
    private double[] segmentLimits;

    /// <summary>
    /// Usable range of this cell per side, starting at the cell box and moved inward by the
    /// neighbours' segment limits in UpdateBound.
    /// </summary>
    private double[] bounds;

    /// <summary>
    /// Set when a neighbour's limit may have changed; UpdateBound recomputes a side only while its
    /// flag is set.
    /// </summary>
    private bool[] boundsDirty;

    /// <summary>
    /// Neighbour cells per side, built once on demand; a null slot means no neighbour on that side.
    /// </summary>
    private ObjectArrayList[] neighbors;

    internal CellSegmentManager(PartitionCell cell, double minDistance, Grid grid)
    {
        this.cell = cell;
        this.grid = grid;
        // The minimum distance is rounded up to whole grid steps, e.g. grid spacing 10 and
        // minDistance 15 give 20; without a grid it is used as given.
        this.spacing = (grid != null) ? (grid.Spacing * Math.Ceiling(minDistance / grid.Spacing)) : minDistance;
        // Limits start at the extremes, with the min sides at the lowest double and the max sides
        // at the highest, so no neighbour is narrowed before any segment exists.
        this.segmentLimits = new double[]
        {
            -1.7976931348623157E+308,
            -1.7976931348623157E+308,
            1.7976931348623157E+308,
            1.7976931348623157E+308
        };
        this.bounds = new double[]
        {
            cell.MinX,
            cell.MinY,
            cell.MaxX,
            cell.MaxY
        };
        // All sides start dirty so the first test reads the neighbours' limits.
        this.boundsDirty = new bool[]
        {
            true,
            true,
            true,
            true
        };
    }

    /// <summary>
    /// Created on first use; Register obtains the segment lists through this method and its
    /// vertical twin.
    /// </summary>
    internal YList GetOrCreateHorizontalSegments()
    {
        if (this.horizontalSegments == null)
        {
            this.horizontalSegments = new YList();
        }
        return this.horizontalSegments;
    }

    internal YList GetOrCreateVerticalSegments()
    {
        if (this.verticalSegments == null)
        {
            this.verticalSegments = new YList();
        }
        return this.verticalSegments;
    }

    /// <summary>
    /// Maps 0 to 2, 1 to 3, 2 to 0 and 3 to 1.
    /// </summary>
    private static int OppositeSide(int side)
    {
        return (side + 2) % 4;
    }

    private static bool IsMinSide(int side)
    {
        return side <= 1;
    }

    private static bool IsTopOrBottom(int side)
    {
        return side == 1 || side == 3;
    }

    private ObjectArrayList[] GetNeighbors()
    {
        if (this.neighbors == null)
        {
            this.neighbors = new ObjectArrayList[4];
            // The search box grows by spacing on every side, so cells within that distance are
            // found; a cell diagonal to this one passes two of the tests below and is filed under
            // two sides.
            YRectangle expanded = new YRectangle(this.cell.MinX - this.spacing, this.cell.MinY - this.spacing, this.cell.Width + 2.0 * this.spacing, this.cell.Height + 2.0 * this.spacing);
            IToggleable iterator = CollectionExtensions.AsIterator<object>(this.GetCellsInRectangle(expanded));
            while (iterator.IsEnabled())
            {
                PartitionCell other = (PartitionCell)iterator.GetValue();
                if (!object.ReferenceEquals(this.cell, other))
                {
                    // A cell is filed under the side of this cell it lies beyond; a cell
                    // overlapping this one on both axes matches no test and is left out.
                    if (this.cell.MinX >= other.MaxX)
                    {
                        this.AddNeighbor(other, 0);
                    }
                    if (this.cell.MaxX <= other.MinX)
                    {
                        this.AddNeighbor(other, 2);
                    }
                    if (this.cell.MinY >= other.MaxY)
                    {
                        this.AddNeighbor(other, 1);
                    }
                    if (this.cell.MaxY <= other.MinY)
                    {
                        this.AddNeighbor(other, 3);
                    }
                }
            }
        }
        return this.neighbors;
    }

    private IList<object> GetCellsInRectangle(YRectangle rectangle)
    {
        // A DynamicObstacleDecomposition is queried through GetExistingCells; any other partition
        // through GetCells.
        if (this.cell.Partition is DynamicObstacleDecomposition)
        {
            return ((DynamicObstacleDecomposition)this.cell.Partition).GetExistingCells(rectangle);
        }
        return this.cell.Partition.GetCells(rectangle);
    }

    private void AddNeighbor(PartitionCell neighbor, int side)
    {
        ObjectArrayList list = this.neighbors[side];
        if (list == null)
        {
            this.neighbors[side] = (list = new ObjectArrayList(3));
        }
        list.Add(neighbor);
    }

    /// <summary>
    /// Any side value other than 0, 1 or 2 yields MaxY.
    /// </summary>
    private double GetSideCoordinate(PartitionCell partitionCell, int side)
    {
        switch (side)
        {
            case 0:
                return partitionCell.MinX;
            case 1:
                return partitionCell.MinY;
            case 2:
                return partitionCell.MaxX;
        }
        return partitionCell.MaxY;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual YList GetCellInfoList()
    {
        return this.cellInfos;
    }

    // The names the path search, the pre-router and the crossing costs use.
    public virtual YList GetEdgeCellInfos()
    {
        return GetCellInfoList();
    }

    /// <summary>
    /// Registers the same way as RegisterPathRequest.
    /// </summary>
    public virtual void AddEdgeCellInfo(EdgeCellInfo edgeCellInfo, PathRequest pathRequest, Graph graph)
    {
        RegisterPathRequest(edgeCellInfo, pathRequest, graph);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public virtual YList GetRoutedEdges()
    {
        return this.routedEdges;
    }

    /// <summary>
    /// All intervals take the first interval's orientation, and the array must be non-empty because
    /// intervals[0] is read. A horizontal interval spans x and is tested against the blocks from
    /// vertical segments, a vertical one against those from horizontal segments. The cached blocked
    /// list for the axis is reused unless a bound moved or a registration cleared it.
    /// </summary>
    public virtual bool[] TestIntervals(OrthogonalInterval[] intervals, bool[] atEnds)
    {
        bool[] result = new bool[intervals.Length];
        bool horizontal = !intervals[0].Vertical;
        // Runs before the null checks, because a moved bound discards the cache that would
        // otherwise be reused.
        this.InvalidateBlockedIntervals(horizontal);
        if (horizontal && this.blockedXIntervals == null)
        {
            this.RebuildBlockedIntervals(new Interval(this.bounds[0], this.bounds[2]), true);
        }
        else if (!horizontal && this.blockedYIntervals == null)
        {
            this.RebuildBlockedIntervals(new Interval(this.bounds[1], this.bounds[3]), false);
        }
        for (int i = 0; i < intervals.Length; i++)
        {
            IList<object> blocked = horizontal ? this.blockedXIntervals : this.blockedYIntervals;
            // Ends skip grid alignment in IsIntervalFree; a null atEnds treats every interval as
            // not at an end.
            bool isEnd = atEnds != null && atEnds[i];
            result[i] = this.IsIntervalFree(intervals[i], blocked, isEnd);
        }
        return result;
    }

    /// <summary>
    /// Works like TestIntervals, but the blocks come from a copy of the other orientation's
    /// segments plus those additional intervals whose orientation matches the tested ones, and the
    /// result is not cached. An added vertical interval thus acts as a horizontal segment's y
    /// location, and the reverse.
    /// </summary>
    public virtual bool[] TestIntervalsInSegments(OrthogonalInterval[] intervals, bool[] atEnds, IList<object> additionalIntervals)
    {
        bool vertical;
        YList existing = (vertical = intervals[0].Vertical) ? this.horizontalSegments : this.verticalSegments;
        YList segments = (existing != null) ? new YList(existing) : new YList();
        IToggleable iterator = CollectionExtensions.AsIterator<object>(additionalIntervals);
        while (iterator.IsEnabled())
        {
            OrthogonalInterval additional = (OrthogonalInterval)iterator.GetValue();
            if (additional.Vertical == vertical)
            {
                this.InsertSorted(new CellSegmentManager.SegmentEntry(additional, this.grid), segments);
            }
        }
        // Refreshes this axis's bounds so the range below reflects the neighbours' current limits.
        this.InvalidateBlockedIntervals(!vertical);
        Interval range = vertical ? new Interval(this.bounds[1], this.bounds[3]) : new Interval(this.bounds[0], this.bounds[2]);
        IList<object> blocked = this.ComputeBlockedIntervals(range, segments, !vertical);
        bool[] result = new bool[intervals.Length];
        for (int i = 0; i < intervals.Length; i++)
        {
            bool isEnd = atEnds != null && atEnds[i];
            result[i] = this.IsIntervalFree(intervals[i], blocked, isEnd);
        }
        return result;
    }

    /// <summary>
    /// Returns false when alignment yields no range or the range lies outside the bounds. Otherwise
    /// only the first blocked interval reaching past min matters, since the list is sorted and
    /// disjoint: the interval is free unless that block strictly contains the clipped range. E.g.
    /// clipped [10,30] is not free against [5,40] but is free against [15,20] or [5,30].
    /// </summary>
    private bool IsIntervalFree(OrthogonalInterval interval, IList<object> blocked, bool isEnd)
    {
        bool horizontal = !interval.Vertical;
        Interval range = (this.grid == null || isEnd) ? interval.Range : this.grid.GetAlignedRange(interval.Range, horizontal);
        if (range == null)
        {
            return false;
        }
        double min = Math.Max(range.Min, horizontal ? this.bounds[0] : this.bounds[1]);
        double max = Math.Min(range.Max, horizontal ? this.bounds[2] : this.bounds[3]);
        if (min > max)
        {
            return false;
        }
        IToggleable iterator = CollectionExtensions.AsIterator<object>(blocked);
        while (iterator.IsEnabled())
        {
            Interval blockedInterval = (Interval)iterator.GetValue();
            if (!(blockedInterval.Max <= min))
            {
                return !(blockedInterval.Min < min && blockedInterval.Max > max);
            }
        }
        return true;
    }

    /// <summary>
    /// Only a bound that actually changed discards the cached blocked list for that axis. Both
    /// bounds of the axis are re-checked on each call.
    /// </summary>
    private void InvalidateBlockedIntervals(bool horizontal)
    {
        if (horizontal)
        {
            if (this.UpdateBound(0) | this.UpdateBound(2))
            {
                this.blockedXIntervals = null;
                return;
            }
        }
        else if (this.UpdateBound(1) | this.UpdateBound(3))
        {
            this.blockedYIntervals = null;
        }
    }

    /// <summary>
    /// Recomputes a dirty side from the cell's own coordinate, moved inward to the tightest limit
    /// among the neighbours on that side: the largest for left and top, the smallest for right and
    /// bottom. E.g. cell MinX 100 and a left neighbour with limit 105 give a left bound of 105.
    /// Returns true only if the stored bound changed, and the dirty flag is cleared only then, so
    /// an unchanged side is recomputed on each later call.
    /// </summary>
    private bool UpdateBound(int side)
    {
        if (this.boundsDirty[side])
        {
            double bound = this.GetSideCoordinate(this.cell, side);
            ObjectArrayList[] allNeighbors = this.GetNeighbors();
            ObjectArrayList sideNeighbors = allNeighbors[side];
            if (sideNeighbors != null)
            {
                for (int i = 0; i < sideNeighbors.Count; i++)
                {
                    double neighborLimit = ((PartitionCell)sideNeighbors[i]).GetCellEdgeSegmentManager().segmentLimits[side];
                    if (IsMinSide(side))
                    {
                        bound = Math.Max(bound, neighborLimit);
                    }
                    else
                    {
                        bound = Math.Min(bound, neighborLimit);
                    }
                }
            }
            if (this.bounds[side] != bound)
            {
                this.bounds[side] = bound;
                this.boundsDirty[side] = false;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Registers the edge's segments in this cell and records the registration under the edge in
    /// the graph's data map.
    /// </summary>
    public virtual void RegisterEdge(EdgeCellInfo edgeCellInfo, Edge edge)
    {
        CellSegmentManager.EdgeCellRegistration registration = new CellSegmentManager.EdgeCellRegistration(this, edgeCellInfo);
        registration.Register();
        this.StoreRegistration(registration, edge, edge.Graph);
    }

    public virtual void RegisterPathRequest(EdgeCellInfo edgeCellInfo, PathRequest pathRequest, Graph graph)
    {
        CellSegmentManager.EdgeCellRegistration registration = new CellSegmentManager.EdgeCellRegistration(this, edgeCellInfo);
        registration.Register();
        this.StoreRegistration(registration, pathRequest, graph);
    }

    /// <summary>
    /// Without the registered-edge data provider on the graph nothing is recorded, although the
    /// segments were already registered. Otherwise the registration is appended to the key's list
    /// in the map and to routedEdges.
    /// </summary>
    private void StoreRegistration(CellSegmentManager.EdgeCellRegistration registration, object key, Graph graph)
    {
        IDataMap dataMap = (IDataMap)graph.GetDataProvider(EdgeRouter.registeredEdgeInfoKey);
        if (dataMap == null)
        {
            return;
        }
        if (this.routedEdges == null)
        {
            this.routedEdges = new YList();
        }
        ObjectArrayList registrations = (ObjectArrayList)dataMap.Get(key);
        if (registrations == null)
        {
            registrations = new ObjectArrayList(5);
            dataMap.Set(key, registrations);
        }
        registrations.Add(registration);
        this.routedEdges.Add(registration);
    }

    /// <summary>
    /// Keeps the list ordered by range.Max and then range.Min, both ascending; a new entry goes
    /// after entries with equal keys and before any entry with a null range. Returns the list cell
    /// so a registration can remove the entry later.
    /// </summary>
    internal ListCell InsertSorted(CellSegmentManager.SegmentEntry entry, YList segments)
    {
        Interval range = entry.range;
        double min = range.Min;
        double max = range.Max;
        ListCell listCell = segments.FirstCell;
        while (listCell != null)
        {
            Interval current = ((CellSegmentManager.SegmentEntry)listCell.Info).range;
            if (current == null || (!(current.Max < max) && (current.Max != max || current.Min > min)))
            {
                break;
            }
            listCell = listCell.Succ();
        }
        if (listCell != null)
        {
            return segments.InsertBefore(entry, listCell);
        }
        return segments.AddLast(entry);
    }

    /// <summary>
    /// Over the segments of the side's axis, returns the smallest range.Min for left and top or the
    /// largest range.Max for right and bottom. With no segments it returns the highest double for
    /// min sides and the lowest for max sides.
    /// </summary>
    internal double GetBoundary(int side)
    {
        bool topOrBottom = IsTopOrBottom(side);
        bool minSide = IsMinSide(side);
        double boundary = minSide ? 1.7976931348623157E+308 : -1.7976931348623157E+308;
        YList segments = topOrBottom ? this.horizontalSegments : this.verticalSegments;
        if (segments != null)
        {
            IToggleable iterator = segments.GetForwardIterator();
            while (iterator.IsEnabled())
            {
                CellSegmentManager.SegmentEntry entry = (CellSegmentManager.SegmentEntry)iterator.GetValue();
                if (minSide)
                {
                    boundary = Math.Min(boundary, entry.range.Min);
                }
                else
                {
                    boundary = Math.Max(boundary, entry.range.Max);
                }
            }
        }
        return boundary;
    }

    /// <summary>
    /// Without force a limit only moves outward, min sides up and max sides down, so registrations
    /// can only widen it; force accepts any different value, which lets Unregister shrink it. When
    /// the old or new limit reaches beyond the opposite edge of the cell, neighbours on that
    /// opposite side are marked dirty. E.g. cell MaxX 100 with its left limit set to 105 makes the
    /// cells to the right recheck their left bound.
    /// </summary>
    internal void UpdateBoundary(int side, double value, bool force)
    {
        double current = this.segmentLimits[side];
        bool changed = !force ? (IsMinSide(side) ? (value > current) : (value < current)) : (value != current);
        if (changed)
        {
            this.segmentLimits[side] = value;
            double opposite = this.GetSideCoordinate(this.cell, CellSegmentManager.OppositeSide(side));
            int sign = IsMinSide(side) ? 1 : -1;
            if (sign * opposite < sign * current || sign * opposite < sign * value)
            {
                this.MarkNeighborsDirty(side);
            }
        }
    }

    /// <summary>
    /// Flags this same side index on the neighbours beyond the opposite side, because their
    /// UpdateBound reads this cell's limit for that index.
    /// </summary>
    private void MarkNeighborsDirty(int side)
    {
        ObjectArrayList[] allNeighbors = this.GetNeighbors();
        ObjectArrayList sideNeighbors = allNeighbors[CellSegmentManager.OppositeSide(side)];
        if (sideNeighbors != null)
        {
            for (int i = 0; i < sideNeighbors.Count; i++)
            {
                PartitionCell neighbor = (PartitionCell)sideNeighbors[i];
                neighbor.GetCellEdgeSegmentManager().boundsDirty[side] = true;
            }
        }
    }

    /// <summary>
    /// Horizontal ranges are blocked by vertical segments and vertical ranges by horizontal
    /// segments.
    /// </summary>
    private void RebuildBlockedIntervals(Interval range, bool horizontal)
    {
        YList segments = horizontal ? this.verticalSegments : this.horizontalSegments;
        IList<object> blocked = this.ComputeBlockedIntervals(range, segments, horizontal);
        if (horizontal)
        {
            this.blockedXIntervals = blocked;
            return;
        }
        this.blockedYIntervals = blocked;
    }

    /// <summary>
    /// Returns the shared empty list when there are no segments. When aligning the range yields
    /// null, the whole range widened by spacing becomes one block. Otherwise each segment whose two
    /// packed positions lie less than 2*spacing apart blocks [upperBound - spacing, lowerBound +
    /// spacing], the points within spacing of both positions. E.g. spacing 10 with bounds 40 and 45
    /// blocks [35,50]; bounds 40 and 60 would give an empty span and are skipped.
    /// </summary>
    private IList<object> ComputeBlockedIntervals(Interval range, IList<object> segments, bool horizontal)
    {
        if (segments != null && !CollectionExtensions.IsEmptyCollection<object>(segments))
        {
            YList blocked = new YList();
            Interval aligned = (this.grid == null) ? range : this.grid.GetAlignedRange(range, horizontal);
            if (aligned == null)
            {
                blocked.Add(new Interval(range.Min - this.spacing, range.Max + this.spacing));
                return blocked;
            }
            this.AssignSegmentPositions(segments, aligned, horizontal);
            IToggleable iterator = CollectionExtensions.AsIterator<object>(segments);
            while (iterator.IsEnabled())
            {
                CellSegmentManager.SegmentEntry entry = (CellSegmentManager.SegmentEntry)iterator.GetValue();
                if (entry.upperBound - entry.lowerBound < 2.0 * this.spacing)
                {
                    double blockedMin = entry.upperBound - this.spacing;
                    double blockedMax = entry.lowerBound + this.spacing;
                    // Merges the new block with every block it overlaps and inserts it before the
                    // first block starting at or after its end, so the list stays sorted by Min
                    // and disjoint; blocks that only touch stay separate.
                    ListCell insertBefore = null;
                    ListCell listCell = blocked.FirstCell;
                    while (listCell != null)
                    {
                        Interval current = (Interval)listCell.Info;
                        if (!(current.Min < blockedMax))
                        {
                            insertBefore = listCell;
                            break;
                        }
                        if (current.Max <= blockedMin)
                        {
                            listCell = listCell.Succ();
                        }
                        else
                        {
                            blockedMin = Math.Min(blockedMin, current.Min);
                            blockedMax = Math.Max(blockedMax, current.Max);
                            ListCell merged = listCell;
                            listCell = listCell.Succ();
                            blocked.RemoveCell(merged);
                        }
                    }
                    Interval blockedInterval = new Interval(blockedMin, blockedMax);
                    if (insertBefore != null)
                    {
                        blocked.InsertBefore(blockedInterval, insertBefore);
                    }
                    else
                    {
                        blocked.AddLast(blockedInterval);
                    }
                }
            }
            return blocked;
        }
        return ListUtilities.EmptyList;
    }

    /// <summary>
    /// Packs the segments twice: upward from range.Min into lowerBound, then downward from
    /// range.Max into upperBound. Each step lies at least spacing, snapped to the grid, past the
    /// previous one and is clamped to the segment's own range, and the entries are changed in
    /// place. E.g. spacing 10, range [0,100], entries B [0,20] then A [0,50]: upward B gets 0 and A
    /// 10; downward A gets 50 and B 20, since 40 is clamped.
    /// </summary>
    private void AssignSegmentPositions(IList<object> segments, Interval range, bool horizontal)
    {
        YList remaining = new YList(segments);
        double position = range.Min;
        while (!remaining.IsEmpty())
        {
            CellSegmentManager.SegmentEntry entry = this.RemoveLowest(remaining, position);
            double lower = Math.Max(position, entry.range.Min);
            lower = Math.Min(lower, entry.range.Max);
            entry.lowerBound = lower;
            position = CellSegmentManager.SnapUp(lower + this.spacing, horizontal, this.grid);
        }
        remaining = new YList(segments);
        position = range.Max;
        while (!remaining.IsEmpty())
        {
            CellSegmentManager.SegmentEntry entry = this.RemoveHighest(remaining, position);
            double upper = Math.Min(position, entry.range.Max);
            upper = Math.Max(upper, entry.range.Min);
            entry.upperBound = upper;
            position = CellSegmentManager.SnapDown(upper - this.spacing, horizontal, this.grid);
        }
    }

    /// <summary>
    /// Returns the first entry in list order whose range.Min is at most limit, or the one with the
    /// smallest Min if there is none. With the list sorted by Max, this picks the reachable segment
    /// that ends earliest.
    /// </summary>
    private CellSegmentManager.SegmentEntry RemoveLowest(YList entries, double limit)
    {
        double lowest = 1.7976931348623157E+308;
        ListCell lowestCell = null;
        ListCell listCell = entries.FirstCell;
        while (listCell != null)
        {
            CellSegmentManager.SegmentEntry entry = (CellSegmentManager.SegmentEntry)listCell.Info;
            if (entry.range.Min < lowest)
            {
                lowestCell = listCell;
                lowest = entry.range.Min;
                if (lowest <= limit)
                {
                    break;
                }
            }
            listCell = listCell.Succ();
        }
        return (CellSegmentManager.SegmentEntry)entries.RemoveCell(lowestCell);
    }

    /// <summary>
    /// Mirrors RemoveLowest from the tail: the last entry whose range.Max is at least limit, or the
    /// one with the largest Max.
    /// </summary>
    private CellSegmentManager.SegmentEntry RemoveHighest(YList entries, double limit)
    {
        double highest = -1.7976931348623157E+308;
        ListCell highestCell = null;
        ListCell listCell = entries.LastCell;
        while (listCell != null)
        {
            CellSegmentManager.SegmentEntry entry = (CellSegmentManager.SegmentEntry)listCell.Info;
            if (entry.range.Max > highest)
            {
                highestCell = listCell;
                highest = entry.range.Max;
                if (highest >= limit)
                {
                    break;
                }
            }
            listCell = listCell.Pred();
        }
        return (CellSegmentManager.SegmentEntry)entries.RemoveCell(highestCell);
    }

    /// <summary>
    /// Rounds up to the next grid line on the axis, e.g. origin 5, spacing 10 and value 23 give 25;
    /// without a grid the value is returned unchanged.
    /// </summary>
    internal static double SnapUp(double value, bool horizontal, Grid grid)
    {
        if (grid != null)
        {
            double origin = horizontal ? grid.OriginX : grid.OriginY;
            return Math.Ceiling((value - origin) / grid.Spacing) * grid.Spacing + origin;
        }
        return value;
    }

    /// <summary>
    /// Rounds down to the previous grid line, so the same origin, spacing and value 23 give 15.
    /// </summary>
    internal static double SnapDown(double value, bool horizontal, Grid grid)
    {
        if (grid != null)
        {
            double origin = horizontal ? grid.OriginX : grid.OriginY;
            return Math.Floor((value - origin) / grid.Spacing) * grid.Spacing + origin;
        }
        return value;
    }

    /// <summary>
    /// Links one edge cell info to a manager and keeps the list cells it added, so that its
    /// segments can be released again.
    /// </summary>
    internal class EdgeCellRegistration
    {
        private readonly EdgeCellInfo edgeCellInfo;

        /// <summary>
        /// The info's cell in manager.cellInfos; null while unregistered.
        /// </summary>
        private ListCell cellInfoCell;

        /// <summary>
        /// List cells of the segment entries used, added in the order of CellSegmentInfos.
        /// </summary>
        private IList<object> segmentCells;

        private readonly CellSegmentManager manager;

        internal EdgeCellRegistration(CellSegmentManager manager, EdgeCellInfo edgeCellInfo)
        {
            this.manager = manager;
            this.edgeCellInfo = edgeCellInfo;
        }

        /// <summary>
        /// Calling again first unregisters, so one registration never counts an info twice. Each
        /// segment is added or shared, the limits on its axis are widened by spacing beyond its
        /// location range, and the blocked cache of the axis it obstructs is cleared: vertical
        /// segments block x and horizontal ones block y.
        /// </summary>
        internal virtual void Register()
        {
            if (this.cellInfoCell != null)
            {
                this.Unregister();
            }
            if (this.manager.cellInfos == null)
            {
                this.manager.cellInfos = new YList();
            }
            YList cellSegmentInfos = this.edgeCellInfo.CellSegmentInfos;
            this.cellInfoCell = this.manager.cellInfos.AddLast(this.edgeCellInfo);
            int count = cellSegmentInfos.Count;
            this.segmentCells = new ObjectArrayList(count);
            IToggleable iterator = cellSegmentInfos.GetForwardIterator();
            while (iterator.IsEnabled())
            {
                CellSegmentInfo cellSegmentInfo = (CellSegmentInfo)iterator.GetValue();
                YList segments = cellSegmentInfo.Vertical ? this.manager.GetOrCreateVerticalSegments() : this.manager.GetOrCreateHorizontalSegments();
                this.AddSegment(cellSegmentInfo, segments);
                Interval locationRange = cellSegmentInfo.LocationRange;
                if (cellSegmentInfo.Vertical)
                {
                    // Left and top limits take location max plus spacing, right and bottom limits
                    // take location min minus spacing. E.g. a vertical segment at x 95 with
                    // spacing 10 sets left 105 and right 85, unless the limits already reach
                    // further.
                    this.manager.UpdateBoundary(0, locationRange.Max + this.manager.spacing, false);
                    this.manager.UpdateBoundary(2, locationRange.Min - this.manager.spacing, false);
                }
                else
                {
                    this.manager.UpdateBoundary(1, locationRange.Max + this.manager.spacing, false);
                    this.manager.UpdateBoundary(3, locationRange.Min - this.manager.spacing, false);
                }
                if (cellSegmentInfo.Vertical)
                {
                    this.manager.blockedXIntervals = null;
                }
                else
                {
                    this.manager.blockedYIntervals = null;
                }
            }
        }

        /// <summary>
        /// Segments with the same non-null group share one entry, whose usage count is raised;
        /// otherwise a new entry is inserted in sorted order. In both cases the entry's list cell
        /// is kept for Unregister.
        /// </summary>
        private void AddSegment(CellSegmentInfo cellSegmentInfo, YList segments)
        {
            object segmentGroup = cellSegmentInfo.SegmentGroup;
            if (segmentGroup != null)
            {
                ListCell listCell = segments.FirstCell;
                while (listCell != null)
                {
                    CellSegmentManager.SegmentEntry entry = (CellSegmentManager.SegmentEntry)listCell.Info;
                    if (entry.segmentGroup == segmentGroup)
                    {
                        entry.usageCount++;
                        this.segmentCells.Add(listCell);
                        return;
                    }
                    listCell = listCell.Succ();
                }
            }
            CellSegmentManager.SegmentEntry newEntry = new CellSegmentManager.SegmentEntry(cellSegmentInfo, this.manager.grid);
            ListCell item = this.manager.InsertSorted(newEntry, segments);
            this.segmentCells.Add(item);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public virtual EdgeCellInfo GetEdgeCellInfo()
        {
            return this.edgeCellInfo;
        }

        /// <summary>
        /// For each segment of the info, lowers the usage count of an entry read from segmentCells.
        /// At zero the entry is removed, the axis cache is cleared and both limits on that axis are
        /// recomputed with force, so they can shrink back.
        /// </summary>
        internal virtual void Unregister()
        {
            if (this.cellInfoCell != null)
            {
                this.manager.cellInfos.RemoveCell(this.cellInfoCell);
                this.cellInfoCell = null;
                YList cellSegmentInfos = this.edgeCellInfo.CellSegmentInfos;
                IToggleable iterator = CollectionExtensions.AsIterator<object>(this.segmentCells);
                ICursor cursor = cellSegmentInfos.Cursor();
                while (cursor.Ok)
                {
                    CellSegmentInfo cellSegmentInfo = (CellSegmentInfo)cursor.Current;
                    ListCell listCell = (ListCell)iterator.GetValue();
                    CellSegmentManager.SegmentEntry entry = (CellSegmentManager.SegmentEntry)listCell.Info;
                    entry.usageCount = entry.usageCount - 1;
                    if (entry.usageCount == 0)
                    {
                        if (cellSegmentInfo.Vertical)
                        {
                            this.manager.verticalSegments.RemoveCell(listCell);
                            this.manager.blockedXIntervals = null;
                            // The entry is removed first, so GetBoundary sees only the remaining
                            // segments. With none left, the extreme value it returns stays at
                            // about that extreme after subtracting spacing, so the limit returns
                            // to its initial open value.
                            double val = this.manager.GetBoundary(0) - this.manager.spacing;
                            this.manager.UpdateBoundary(2, val, true);
                            double val2 = this.manager.GetBoundary(2) + this.manager.spacing;
                            this.manager.UpdateBoundary(0, val2, true);
                        }
                        else
                        {
                            this.manager.horizontalSegments.RemoveCell(listCell);
                            this.manager.blockedYIntervals = null;
                            double val3 = this.manager.GetBoundary(1) - this.manager.spacing;
                            this.manager.UpdateBoundary(3, val3, true);
                            double val4 = this.manager.GetBoundary(3) + this.manager.spacing;
                            this.manager.UpdateBoundary(1, val4, true);
                        }
                    }
                    cursor.Next();
                }
                this.segmentCells = null;
            }
        }
    }

    /// <summary>
    /// One entry in a segment list, possibly shared by several registrations of the same segment
    /// group.
    /// </summary>
    internal class SegmentEntry
    {
        internal SegmentGroup segmentGroup;

        /// <summary>
        /// Number of registrations using this entry; the entry is removed when this count drops to
        /// zero.
        /// </summary>
        internal int usageCount;

        internal readonly Interval range;

        /// <summary>
        /// Scratch positions written by AssignSegmentPositions for the latest test.
        /// </summary>
        internal double lowerBound;

        internal double upperBound;

        internal SegmentEntry(CellSegmentInfo cellSegmentInfo, Grid grid)
        {
            // A segment's location range is aligned on x for a vertical segment and on y for a
            // horizontal one.
            this.range = this.AlignRange(cellSegmentInfo.LocationRange, grid, cellSegmentInfo.Vertical);
            this.segmentGroup = cellSegmentInfo.SegmentGroup;
            this.usageCount = 1;
        }

        internal SegmentEntry(OrthogonalInterval interval, Grid grid)
        {
            // An interval's range runs along its own direction, so a vertical interval is aligned
            // on y. No segment group is set, so AddSegment never shares these entries.
            this.range = this.AlignRange(interval.Range, grid, !interval.Vertical);
            this.usageCount = 1;
        }

        /// <summary>
        /// Falls back to the unaligned range when there is no grid or alignment yields null.
        /// </summary>
        private Interval AlignRange(Interval range, Grid grid, bool horizontal)
        {
            if (grid != null)
            {
                Interval aligned = grid.GetAlignedRange(range, horizontal);
                if (aligned != null)
                {
                    return aligned;
                }
            }
            return range;
        }
    }
}
