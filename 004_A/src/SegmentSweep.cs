/*
 * Extends an axis-aligned segment with bookkeeping for edges that cross or run along it during a
 * sweep. A list of edge intervals records, for each edge, a coordinate along the segment and the
 * span it covers on the cross axis, clamped to the segment's cross range; the add, move, update,
 * find and remove calls keep that list in ascending coordinate order. A second sorted list of
 * overlaps holds intervals clipped to the segment's own extent, and IsBlocked reads it. Two lazily
 * created lists of bound entries, one per direction, and an active flag hold further per-segment
 * state.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;

internal class SegmentSweep : OrthogonalSegment
{
    /// <summary>
    /// Null until the first AddInterval; entries go in ascending Coordinate order, after any
    /// existing entries with an equal coordinate.
    /// </summary>
    private YList intervals;
    /// <summary>
    /// Index 0 holds forward entries and index 1 backward ones; each list is created on its first
    /// AddDirectionEntry.
    /// </summary>
    private YList[] directionEntries;
    private bool active;
    private YList overlaps;
    /// <summary>
    /// Set when AddOverlap creates the overlap list; ClearOverlaps empties only an owned list.
    /// </summary>
    private bool ownsOverlaps;
    /// <summary>
    /// -1 means no cached value; CountDistinctCoordinates returns any other value without
    /// recounting.
    /// </summary>
    private int cachedCoordinateCount = -1;

    public SegmentSweep(double x1, double y1, double x2, double y2, bool vertical) : base(x1, y1, x2, y2, vertical)
    {
        this.directionEntries = new YList[2];
    }

    public virtual void AddInterval(Edge edge, double coordinate, double from, double to)
    {
        // Coordinates outside start..end are ignored, and so is NaN, since both comparisons fail
        // for it.
        if (coordinate < this.GetStartCoordinate() || !(coordinate <= this.GetEndCoordinate()))
        {
            return;
        }
        double lower = Math.Min(from, to);
        to = Math.Max(from, to);
        from = lower;
        // After ordering so that from is at most to, the span is clamped to the cross range; for a
        // cross range 0..10 with from 12 and to -3, the stored span is 0..10.
        if (from < this.GetCrossStartCoordinate())
        {
            from = this.GetCrossStartCoordinate();
        }
        if (to > this.GetCrossEndCoordinate())
        {
            to = this.GetCrossEndCoordinate();
        }
        SegmentSweep.EdgeInterval interval = null;
        if (this.intervals == null)
        {
            this.intervals = new YList();
            interval = new SegmentSweep.EdgeInterval(edge, coordinate, from, to);
            this.intervals.Add(interval);
            return;
        }
        // flag turns true once the interval is placed, or once the same edge is found at the same
        // coordinate, in which case nothing is added.
        bool flag = false;
        ListCell listCell = this.intervals.FirstCell;
        while (listCell != null)
        {
            if (flag)
            {
                break;
            }
            double current = ((SegmentSweep.EdgeInterval)listCell.Info).Coordinate;
            if (current < coordinate)
            {
                listCell = this.intervals.SuccCell(listCell);
            }
            else if (current == coordinate)
            {
                // Entries of other edges at an equal coordinate are skipped, so the new one goes
                // after them and ties keep insertion order.
                if (((SegmentSweep.EdgeInterval)listCell.Info).Edge != edge)
                {
                    listCell = this.intervals.SuccCell(listCell);
                }
                else
                {
                    flag = true;
                }
            }
            else
            {
                interval = new SegmentSweep.EdgeInterval(edge, coordinate, from, to);
                listCell = this.intervals.InsertBefore(interval, listCell);
                flag = true;
            }
        }
        // No larger coordinate was found, so the interval belongs at the end.
        if (!flag)
        {
            interval = new SegmentSweep.EdgeInterval(edge, coordinate, from, to);
            this.intervals.Add(interval);
        }
    }

    public virtual ICursor GetCursor()
    {
        if (this.intervals != null)
        {
            return this.intervals.Cursor();
        }
        return null;
    }

    /// <summary>
    /// Removes only the first interval in list order at this coordinate whose span reaches the
    /// cross start when atStart is true, or the cross end otherwise. The equality is exact, which
    /// matches spans that AddInterval clamped to those bounds.
    /// </summary>
    public virtual void RemoveAtCoordinate(double coordinate, bool atStart)
    {
        if (this.intervals == null)
        {
            return;
        }
        double crossStart = this.GetCrossStartCoordinate();
        double crossEnd = this.GetCrossEndCoordinate();
        bool flag = false;
        ICursor cursor = this.intervals.Cursor();
        while (cursor.Ok)
        {
            if (flag)
            {
                break;
            }
            SegmentSweep.EdgeInterval interval = (SegmentSweep.EdgeInterval)cursor.Current;
            if ((atStart && interval.From == crossStart || !atStart && interval.To == crossEnd) && coordinate == interval.Coordinate)
            {
                this.intervals.RemoveAt(cursor);
                flag = true;
            }
            cursor.Next();
        }
    }

    /// <summary>
    /// Same match as RemoveAtCoordinate, further limited to the given edge.
    /// </summary>
    public virtual void RemoveEdgeAt(Edge edge, double coordinate, bool atStart)
    {
        if (this.intervals == null)
        {
            return;
        }
        double crossStart = this.GetCrossStartCoordinate();
        double crossEnd = this.GetCrossEndCoordinate();
        bool flag = false;
        ICursor cursor = this.intervals.Cursor();
        while (cursor.Ok)
        {
            if (flag)
            {
                break;
            }
            SegmentSweep.EdgeInterval interval = (SegmentSweep.EdgeInterval)cursor.Current;
            if ((atStart && interval.From == crossStart || !atStart && interval.To == crossEnd) && edge == interval.Edge && coordinate == interval.Coordinate)
            {
                this.intervals.RemoveAt(cursor);
                flag = true;
            }
            cursor.Next();
        }
    }

    /// <summary>
    /// Matches by reference, so an equal-looking copy is not removed.
    /// </summary>
    public virtual void RemoveInterval(SegmentSweep.EdgeInterval interval)
    {
        if (this.intervals == null)
        {
            return;
        }
        bool flag = false;
        ICursor cursor = this.intervals.Cursor();
        while (cursor.Ok)
        {
            if (flag)
            {
                break;
            }
            if ((SegmentSweep.EdgeInterval)cursor.Current == interval)
            {
                this.intervals.RemoveAt(cursor);
                flag = true;
            }
            cursor.Next();
        }
    }

    /// <summary>
    /// Returns the first interval of the edge, in ascending coordinate order, whose span touches
    /// the chosen cross end, or null; the coordinate itself is not checked.
    /// </summary>
    public virtual SegmentSweep.EdgeInterval FindInterval(Edge edge, bool atStart)
    {
        if (this.intervals == null)
        {
            return null;
        }
        SegmentSweep.EdgeInterval result = null;
        double crossStart = this.GetCrossStartCoordinate();
        double crossEnd = this.GetCrossEndCoordinate();
        bool flag = false;
        ICursor cursor = this.intervals.Cursor();
        while (cursor.Ok)
        {
            if (flag)
            {
                break;
            }
            SegmentSweep.EdgeInterval interval = (SegmentSweep.EdgeInterval)cursor.Current;
            if ((atStart && interval.From == crossStart || !atStart && interval.To == crossEnd) && edge == interval.Edge)
            {
                result = interval;
                flag = true;
            }
            cursor.Next();
        }
        return result;
    }

    /// <summary>
    /// Scans the whole list and keeps the last match, so it returns the edge's interval with the
    /// greatest coordinate, the later one in list order on ties.
    /// </summary>
    public virtual SegmentSweep.EdgeInterval FindLastInterval(Edge edge)
    {
        if (this.intervals == null)
        {
            return null;
        }
        SegmentSweep.EdgeInterval result = null;
        this.GetCrossStartCoordinate();
        this.GetCrossEndCoordinate();
        ICursor cursor = this.intervals.Cursor();
        while (cursor.Ok)
        {
            SegmentSweep.EdgeInterval interval = (SegmentSweep.EdgeInterval)cursor.Current;
            if (edge == interval.Edge)
            {
                result = interval;
            }
            cursor.Next();
        }
        return result;
    }

    /// <summary>
    /// Builds a replacement with the same edge and coordinate but a span taken from the two points,
    /// Y values for a vertical segment and X values otherwise, clamped to the cross range. It is
    /// swapped into the same cell, so the order holds. The passed object is left unchanged and
    /// leaves the list, its LineSegment is not copied, and nothing happens if it is not in the
    /// list.
    /// </summary>
    public virtual void UpdateInterval(SegmentSweep.EdgeInterval interval, YPoint first, YPoint second)
    {
        if (this.intervals == null)
        {
            return;
        }
        double from;
        double to;
        if (this.isVertical)
        {
            from = Math.Min(first.Y, second.Y);
            to = Math.Max(first.Y, second.Y);
        }
        else
        {
            from = Math.Min(first.X, second.X);
            to = Math.Max(first.X, second.X);
        }
        from = Math.Max(from, this.GetCrossStartCoordinate());
        to = Math.Min(to, this.GetCrossEndCoordinate());
        SegmentSweep.EdgeInterval replacement = new SegmentSweep.EdgeInterval(interval.Edge, interval.Coordinate, from, to);
        bool flag = false;
        ListCell listCell = this.intervals.FirstCell;
        while (listCell != null)
        {
            if (flag)
            {
                break;
            }
            if (listCell.Info == interval)
            {
                listCell.Info = replacement;
                flag = true;
            }
            else
            {
                listCell = this.intervals.SuccCell(listCell);
            }
        }
    }

    /// <summary>
    /// Moves an interval to a new coordinate and keeps the list sorted; a target outside
    /// start..end, NaN or equal to the current coordinate is ignored. Moving down inserts first and
    /// then removes the old cell, while moving up removes first and then inserts; either way the
    /// interval lands after other edges at the same coordinate.
    /// </summary>
    public virtual void MoveInterval(SegmentSweep.EdgeInterval interval, double coordinate)
    {
        if (this.intervals == null)
        {
            return;
        }
        if (coordinate < this.GetStartCoordinate() || !(coordinate <= this.GetEndCoordinate()))
        {
            return;
        }
        if (coordinate == interval.Coordinate)
        {
            return;
        }
        bool flag = false;
        if (coordinate < interval.Coordinate)
        {
            // Example: coordinates 1, 3, 5 with another edge at 1; moving the interval at 3 to 1
            // inserts it before the cell at 3, giving 1, 1, 3, 5, and the removal below leaves 1,
            // 1, 5.
            ListCell listCell = this.intervals.FirstCell;
            while (listCell != null)
            {
                if (flag)
                {
                    break;
                }
                double current = ((SegmentSweep.EdgeInterval)listCell.Info).Coordinate;
                if (current < coordinate)
                {
                    listCell = this.intervals.SuccCell(listCell);
                }
                else if (current == coordinate)
                {
                    if (((SegmentSweep.EdgeInterval)listCell.Info).Edge != interval.Edge)
                    {
                        listCell = this.intervals.SuccCell(listCell);
                    }
                    else
                    {
                        // If the same edge already sits at the target coordinate nothing is
                        // inserted, and the scan below removes the interval's old cell.
                        flag = true;
                    }
                }
                else
                {
                    interval.SetCoordinate(coordinate);
                    ListCell nextCell = listCell;
                    this.intervals.InsertBefore(interval, listCell);
                    // The new cell lies before listCell, so the reference match below, which
                    // starts at listCell, can only hit the old cell with its larger coordinate.
                    listCell = nextCell;
                    flag = true;
                }
            }
            // Removes the interval's old cell, which lies after the insertion point.
            flag = false;
            while (listCell != null && !flag)
            {
                if ((SegmentSweep.EdgeInterval)listCell.Info == interval)
                {
                    this.intervals.RemoveCell(listCell);
                    flag = true;
                }
                else
                {
                    listCell = this.intervals.SuccCell(listCell);
                }
            }
            return;
        }
        // Moving up: removing first keeps the insertion scan from stopping at the interval's own
        // old cell.
        ListCell cell = this.intervals.FirstCell;
        while (cell != null)
        {
            if (flag)
            {
                break;
            }
            if ((SegmentSweep.EdgeInterval)cell.Info == interval)
            {
                this.intervals.RemoveCell(cell);
                flag = true;
            }
            else
            {
                cell = this.intervals.SuccCell(cell);
            }
        }
        flag = false;
        // The search goes on from the removed cell instead of the head, because every earlier cell
        // has a coordinate no larger than the old one and so lies below the target.
        while (cell != null)
        {
            if (flag)
            {
                break;
            }
            double current = ((SegmentSweep.EdgeInterval)cell.Info).Coordinate;
            if (current < coordinate)
            {
                cell = this.intervals.SuccCell(cell);
            }
            else if (current == coordinate)
            {
                if (((SegmentSweep.EdgeInterval)cell.Info).Edge != interval.Edge)
                {
                    cell = this.intervals.SuccCell(cell);
                }
                else
                {
                    // The same edge already sits at the target, so the interval, already removed,
                    // is not put back.
                    flag = true;
                }
            }
            else
            {
                interval.SetCoordinate(coordinate);
                cell = this.intervals.InsertBefore(interval, cell);
                flag = true;
            }
        }
        // Reached when no larger coordinate follows, or when the interval was not in the list and
        // the first loop ran to the end; it is appended with the new coordinate.
        if (!flag)
        {
            interval.SetCoordinate(coordinate);
            this.intervals.Add(interval);
        }
    }

    /// <summary>
    /// The last and first entries are the extremes only because the list is sorted; both properties
    /// are NaN when there is no interval.
    /// </summary>
    public virtual double MaxCoordinate
    {
        get
        {
            if (this.intervals != null && !this.intervals.IsEmpty())
            {
                return ((SegmentSweep.EdgeInterval)this.intervals.Last).Coordinate;
            }
            return double.NaN;
        }
    }

    public virtual double MinCoordinate
    {
        get
        {
            if (this.intervals != null && !this.intervals.IsEmpty())
            {
                return ((SegmentSweep.EdgeInterval)this.intervals.First).Coordinate;
            }
            return double.NaN;
        }
    }

    /// <summary>
    /// A direction with no list yet counts as 0, and no list is created.
    /// </summary>
    public virtual int CountFor(bool forward)
    {
        int index = forward ? 0 : 1;
        if (this.directionEntries[index] == null)
        {
            return 0;
        }
        return this.directionEntries[index].Count;
    }

    /// <summary>
    /// Appends without sorting and returns the new entry, whose targetNode and isForward stay at
    /// default values.
    /// </summary>
    public virtual SegmentSweep.BoundEntry AddDirectionEntry(double position, double limit, bool forward)
    {
        int index = forward ? 0 : 1;
        if (this.directionEntries[index] == null)
        {
            this.directionEntries[index] = new YList();
        }
        SegmentSweep.BoundEntry entry = new SegmentSweep.BoundEntry(position, limit);
        this.directionEntries[index].Add(entry);
        return entry;
    }

    /// <summary>
    /// Removes at most one entry per direction, the first whose Position is exactly equal; the
    /// other direction is searched either way.
    /// </summary>
    public virtual void RemoveDirectionEntries(double position)
    {
        for (int i = 0; i < 2; i++)
        {
            if (this.directionEntries[i] != null)
            {
                ICursor cursor = this.directionEntries[i].Cursor();
                while (cursor.Ok)
                {
                    SegmentSweep.BoundEntry entry = (SegmentSweep.BoundEntry)cursor.Current;
                    if (position == entry.Position)
                    {
                        this.directionEntries[i].RemoveAt(cursor);
                        break;
                    }
                    cursor.Next();
                }
            }
        }
    }

    /// <summary>
    /// Returns null for a direction that has never had an entry added.
    /// </summary>
    public virtual YList GetDirectionList(bool forward)
    {
        int index = forward ? 0 : 1;
        return this.directionEntries[index];
    }

    public virtual bool Active
    {
        get
        {
            return this.active;
        }
        set
        {
            this.active = value;
        }
    }

    /// <summary>
    /// Keeps the emptied list, so GetDirectionList then returns an empty list, not null.
    /// </summary>
    public virtual void ClearDirection(bool forward)
    {
        int index = forward ? 0 : 1;
        if (this.directionEntries[index] != null)
        {
            this.directionEntries[index].Clear();
        }
    }

    /// <summary>
    /// Accepts an interval only if its coordinate lies in this segment's cross range and its span
    /// overlaps the open range between start and end, so a span that only touches an endpoint is
    /// rejected. The stored copy is clipped to the segment; for start 0, end 10 and span -5..3 it
    /// is 0..3. Insertion follows the same sorted, no-duplicate rule as AddInterval.
    /// </summary>
    public virtual void AddOverlap(SegmentSweep.EdgeInterval interval)
    {
        if (interval.Coordinate < this.GetCrossStartCoordinate() || !(interval.Coordinate <= this.GetCrossEndCoordinate()))
        {
            return;
        }
        if (interval.To <= this.GetStartCoordinate() || !(interval.From < this.GetEndCoordinate()))
        {
            return;
        }
        double from = Math.Max(this.GetStartCoordinate(), interval.From);
        double to = Math.Min(this.GetEndCoordinate(), interval.To);
        SegmentSweep.EdgeInterval overlap = null;
        if (this.overlaps == null)
        {
            this.overlaps = new YList();
            overlap = new SegmentSweep.EdgeInterval(interval.Edge, interval.Coordinate, from, to);
            this.overlaps.Add(overlap);
            // This path alone creates the overlap list, and it marks the list as owned for
            // ClearOverlaps.
            this.ownsOverlaps = true;
            return;
        }
        bool flag = false;
        ListCell listCell = this.overlaps.FirstCell;
        while (listCell != null)
        {
            if (flag)
            {
                break;
            }
            double current = ((SegmentSweep.EdgeInterval)listCell.Info).Coordinate;
            if (current < interval.Coordinate)
            {
                listCell = this.overlaps.SuccCell(listCell);
            }
            else if (current == interval.Coordinate)
            {
                if (((SegmentSweep.EdgeInterval)listCell.Info).Edge != interval.Edge)
                {
                    listCell = this.overlaps.SuccCell(listCell);
                }
                else
                {
                    flag = true;
                }
            }
            else
            {
                overlap = new SegmentSweep.EdgeInterval(interval.Edge, interval.Coordinate, from, to);
                listCell = this.overlaps.InsertBefore(overlap, listCell);
                flag = true;
            }
        }
        if (!flag)
        {
            overlap = new SegmentSweep.EdgeInterval(interval.Edge, interval.Coordinate, from, to);
            this.overlaps.Add(overlap);
        }
    }

    /// <summary>
    /// True when another edge has an overlap at exactly this coordinate whose span contains
    /// position, ends included; the sorted order lets the scan stop at the first larger coordinate.
    /// For an overlap of edge e1 at coordinate 4 spanning 2..6, position 6 at coordinate 4 is
    /// blocked for edge e2 but not for e1.
    /// </summary>
    public virtual bool IsBlocked(double position, double coordinate, Edge edge)
    {
        if (this.overlaps == null)
        {
            return false;
        }
        bool flag = false;
        bool result = false;
        ICursor cursor = this.overlaps.Cursor();
        while (cursor.Ok)
        {
            if (flag)
            {
                break;
            }
            SegmentSweep.EdgeInterval interval = (SegmentSweep.EdgeInterval)cursor.Current;
            if (interval.Coordinate == coordinate && interval.Edge != edge)
            {
                if (position >= interval.From && position <= interval.To)
                {
                    flag = true;
                    result = true;
                }
            }
            else if (interval.Coordinate > coordinate)
            {
                flag = true;
            }
            cursor.Next();
        }
        return result;
    }

    public virtual void ClearOverlaps()
    {
        // The list stays allocated, so later AddOverlap calls insert into it.
        if (this.overlaps != null && this.ownsOverlaps)
        {
            this.overlaps.Clear();
        }
    }

    /// <summary>
    /// Counts distinct coordinates in one pass over the sorted list; the start coordinate minus one
    /// ensures the first interval counts. For coordinates 2, 2, 5 the result is 2. Returns 0 if no
    /// interval was ever added.
    /// </summary>
    public virtual int CountDistinctCoordinates(IDataProvider firstProvider, IDataProvider secondProvider)
    {
        if (this.cachedCoordinateCount != -1)
        {
            return this.cachedCoordinateCount;
        }
        if (this.intervals == null)
        {
            return 0;
        }
        int count = 0;
        double last = this.GetStartCoordinate() - 1.0;
        ICursor cursor = this.intervals.Cursor();
        while (cursor.Ok)
        {
            SegmentSweep.EdgeInterval interval = (SegmentSweep.EdgeInterval)cursor.Current;
            // Counting a value only when it exceeds the last one relies on the ascending order, so
            // equal neighbours count once.
            if (interval.Coordinate > last)
            {
                count++;
                last = interval.Coordinate;
            }
            cursor.Next();
        }
        return count;
    }

    /// <summary>
    /// One edge's entry: Coordinate is the position along the segment and From to To the span
    /// across it, ordered so From is at most To. Only Coordinate can change, and changing it
    /// outside MoveInterval breaks the list's sort order.
    /// </summary>
    internal class EdgeInterval
    {
        public readonly Edge Edge;
        public double Coordinate;
        public readonly double From;
        public readonly double To;
        /// <summary>
        /// Travels with the interval but is not copied into UpdateInterval's replacement.
        /// </summary>
        public LineSegment segment;

        internal EdgeInterval(Edge edge, double coordinate, double from, double to)
        {
            this.Edge = edge;
            this.Coordinate = coordinate;
            double upper = Math.Max(from, to);
            this.From = Math.Min(from, to);
            this.To = upper;
        }

        internal void SetCoordinate(double coordinate)
        {
            this.Coordinate = coordinate;
        }

        public virtual LineSegment LineSegment
        {
            get
            {
                return this.segment;
            }
            set
            {
                this.segment = value;
            }
        }

        public override string ToString()
        {
            return string.Concat(new string[]
            {
                "[e=",
                this.Edge?.ToString(),
                "; coord=",
                this.Coordinate.ToString(),
                "; from=",
                this.From.ToString(),
                "; to=",
                this.To.ToString(),
                "]"
            });
        }
    }

    /// <summary>
    /// Entry in a direction list; RemoveDirectionEntries matches on Position, while Limit is only
    /// stored and printed here.
    /// </summary>
    internal class BoundEntry
    {
        public double Position;
        public double Limit;
        public Node targetNode;
        public bool isForward;

        internal BoundEntry(double position, double limit)
        {
            this.Position = position;
            this.Limit = limit;
        }

        public override string ToString()
        {
            return "c=" + this.Position.ToString() + "/l=" + this.Limit.ToString();
        }
    }
}
