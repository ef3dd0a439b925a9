/*
 * Keeps per-cell routing data for a grid of cells, plus a few helpers used around it: edge-subset
 * data providers, sweep events and plain line segments. A RoutingCell holds three lists. Segments
 * clipped to the cell are kept sorted by coordinate, crossing segments are clipped the other way,
 * and estimated coordinates are kept per start and end side. Callers add and remove segments, then
 * query them by edge, by the bound they touch, or by coordinate. EdgeSubsetHandler must run
 * Prepare (or InstallProvider) before Restore, because Restore puts back the provider and mode
 * that the earlier call recorded in its fields.
 */
namespace A
{
    /// <summary>
    /// A RoutingCell bounds the coordinate axis by W()..BE() and the extent axis by EE()..SE();
    /// every add or move checks or clamps against these four base-class values.
    /// </summary>
    internal class RoutingCell : UKC
    {
        /// <summary>
        /// Created lazily by the first AddSegment; entries stay in ascending Coordinate order, and
        /// one edge appears at most once per coordinate.
        /// </summary>
        private MBE segments;
        /// <summary>
        /// Slot 0 holds the start-side list and slot 1 the end-side list; each list is created on
        /// first use.
        /// </summary>
        private MBE[] estimatedCoordinates;
        private bool marked;
        /// <summary>
        /// Kept in the same ascending-coordinate order as segments, so IsCrossed can stop early.
        /// </summary>
        private MBE crossingSegments;
        private bool crossingSegmentsCreated;
        private int distinctCoordinateCount = -1;

        public RoutingCell(double x1, double x2, double y1, double y2, bool vertical) : base(x1, x2, y1, y2, vertical)
        {
            estimatedCoordinates = new MBE[2];
        }

        /// <summary>
        /// Inserts a new Segment in sorted position, clamping its span to EE()..SE(); a coordinate
        /// outside W()..BE() is silently ignored.
        /// </summary>
        public virtual void AddSegment(ABE edge, double coordinate, double from, double to)
        {
            if (coordinate < W() || coordinate > BE())
            {
                return;
            }
            // Swaps the ends so that from <= to before clamping, which lets callers pass them in
            // either order.
            double min = System.Math.Min(from, to);
            to = System.Math.Max(from, to);
            from = min;
            // If the span lies wholly outside the extent, the clamped ends cross. For example,
            // with EE()=0 and SE()=10, from=12 and to=15 become 12 and 10, and the Segment
            // constructor stores them as From=10 and To=12.
            if (from < EE())
            {
                from = EE();
            }
            if (to > SE())
            {
                to = SE();
            }
            Segment segment;
            if (segments == null)
            {
                segments = new MBE();
                segment = new Segment(edge, coordinate, from, to);
                segments.M(segment);
                return;
            }
            // Skips entries with smaller coordinates and inserts before the first larger one with
            // J. Equal coordinates are passed over, so a new segment lands after the existing
            // ties.
            bool done = false;
            QEE cell = segments.LE;
            while (cell != null && !done)
            {
                Segment current = (Segment)cell.K;
                if (current.Coordinate < coordinate)
                {
                    cell = segments.RE(cell);
                }
                else if (current.Coordinate != coordinate)
                {
                    segment = new Segment(edge, coordinate, from, to);
                    cell = segments.J(segment, cell);
                    done = true;
                }
                else if (current.Edge == edge)
                {
                    // The same edge at the same coordinate is already stored, so nothing is added
                    // and the existing span is kept.
                    done = true;
                }
                else
                {
                    cell = segments.RE(cell);
                }
            }
            // Every stored coordinate was smaller than or equal to the new one, so the segment
            // goes at the end.
            if (!done)
            {
                segment = new Segment(edge, coordinate, from, to);
                segments.M(segment);
            }
        }

        /// <summary>
        /// Debug dump to standard output; it prints nothing when no segment was ever added.
        /// </summary>
        public virtual void PrintSegments()
        {
            if (segments == null)
            {
                return;
            }
            System.Console.Out.WriteLine("rp = " + this);
            for (JU cursor = segments.JE(); cursor.O; cursor.G())
            {
                System.Console.Out.WriteLine("  reg seg = " + cursor.SE);
            }
        }

        /// <summary>
        /// Returns null, not an empty cursor, when no segment was ever added, so callers must test
        /// for null.
        /// </summary>
        public virtual JU GetSegmentCursor()
        {
            if (segments != null)
            {
                return segments.JE();
            }
            return null;
        }

        /// <summary>
        /// Removes only the first segment at this coordinate whose From equals EE() (atStart) or
        /// whose To equals SE(), whatever its edge.
        /// </summary>
        public virtual void RemoveSegmentAt(double coordinate, bool atStart)
        {
            if (segments == null)
            {
                return;
            }
            double min = EE();
            double max = SE();
            bool removed = false;
            for (JU cursor = segments.JE(); cursor.O && !removed; cursor.G())
            {
                Segment segment = (Segment)cursor.SE;
                // Exact double comparison works because AddSegment and UpdateSegment clamp ends to
                // exactly EE() or SE().
                bool touches = atStart ? segment.From == min : segment.To == max;
                if (touches && coordinate == segment.Coordinate)
                {
                    segments.DE(cursor);
                    removed = true;
                }
            }
        }

        /// <summary>
        /// Same as RemoveSegmentAt, but the edge must match too; at most one entry is removed.
        /// </summary>
        public virtual void RemoveSegment(ABE edge, double coordinate, bool atStart)
        {
            if (segments == null)
            {
                return;
            }
            double min = EE();
            double max = SE();
            bool removed = false;
            for (JU cursor = segments.JE(); cursor.O && !removed; cursor.G())
            {
                Segment segment = (Segment)cursor.SE;
                bool touches = atStart ? segment.From == min : segment.To == max;
                if (touches && edge == segment.Edge && coordinate == segment.Coordinate)
                {
                    segments.DE(cursor);
                    removed = true;
                }
            }
        }

        /// <summary>
        /// Matches by reference, so a Segment that UpdateSegment has replaced is no longer found.
        /// </summary>
        public virtual void RemoveSegment(Segment segment)
        {
            if (segments == null)
            {
                return;
            }
            bool removed = false;
            for (JU cursor = segments.JE(); cursor.O && !removed; cursor.G())
            {
                if ((Segment)cursor.SE == segment)
                {
                    segments.DE(cursor);
                    removed = true;
                }
            }
        }

        /// <summary>
        /// Returns the first segment of this edge that reaches the chosen bound, or null.
        /// </summary>
        public virtual Segment GetSegment(ABE edge, bool atStart)
        {
            if (segments == null)
            {
                return null;
            }
            Segment result = null;
            double min = EE();
            double max = SE();
            bool found = false;
            for (JU cursor = segments.JE(); cursor.O && !found; cursor.G())
            {
                Segment segment = (Segment)cursor.SE;
                bool touches = atStart ? segment.From == min : segment.To == max;
                if (touches && edge == segment.Edge)
                {
                    result = segment;
                    found = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Scans the whole list and keeps the last match, so for an edge stored at several
        /// coordinates it returns the one with the largest coordinate.
        /// </summary>
        public virtual Segment FindSegment(ABE edge)
        {
            if (segments == null)
            {
                return null;
            }
            Segment result = null;
            for (JU cursor = segments.JE(); cursor.O; cursor.G())
            {
                Segment segment = (Segment)cursor.SE;
                if (edge == segment.Edge)
                {
                    result = segment;
                }
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the span from two points, clamps it to EE()..SE(), and swaps the new Segment
        /// into the list cell that held the old one.
        /// </summary>
        public virtual void UpdateSegment(Segment segment, RY first, RY second)
        {
            if (segments == null)
            {
                return;
            }
            double from;
            double to;
            // When cas is false the span comes from the points' S values, otherwise from their P
            // values.
            if (!cas)
            {
                from = System.Math.Min(first.S, second.S);
                to = System.Math.Max(first.S, second.S);
            }
            else
            {
                from = System.Math.Min(first.P, second.P);
                to = System.Math.Max(first.P, second.P);
            }
            from = System.Math.Max(from, EE());
            to = System.Math.Min(to, SE());
            // A new object is stored, and its Data is not copied. References to the old segment
            // stay unchanged, and RemoveSegment(Segment) will no longer find them.
            Segment replacement = new Segment(segment.Edge, segment.Coordinate, from, to);
            bool replaced = false;
            QEE cell = segments.LE;
            while (cell != null && !replaced)
            {
                if (cell.K != segment)
                {
                    cell = segments.RE(cell);
                }
                else
                {
                    // Only the cell's content changes, and the coordinate stays the same, so the
                    // sort order holds.
                    cell.K = replacement;
                    replaced = true;
                }
            }
        }

        /// <summary>
        /// Changes a stored segment's coordinate, keeping the list sorted. The same Segment object
        /// is moved rather than copied.
        /// </summary>
        public virtual void MoveSegment(Segment segment, double coordinate)
        {
            if (segments == null)
            {
                return;
            }
            // Targets outside W()..BE() and moves to the current coordinate are ignored.
            if (coordinate < W() || coordinate > BE() || coordinate == segment.Coordinate)
            {
                return;
            }
            bool done = false;
            QEE cell;
            // For a lower target the new slot comes before the old one, so the insert happens
            // first and the old cell is found later in the same forward walk.
            if (coordinate < segment.Coordinate)
            {
                cell = segments.LE;
                while (cell != null && !done)
                {
                    Segment current = (Segment)cell.K;
                    if (current.Coordinate < coordinate)
                    {
                        cell = segments.RE(cell);
                    }
                    else if (current.Coordinate != coordinate)
                    {
                        // The object is now in the list twice, at the new slot and still at its
                        // old cell, until the next pass removes the old cell.
                        segment.SetCoordinate(coordinate);
                        segments.J(segment, cell);
                        done = true;
                    }
                    else if (current.Edge == segment.Edge)
                    {
                        done = true;
                    }
                    else
                    {
                        cell = segments.RE(cell);
                    }
                }
                // This pass removes the later cell that holds this segment, its old position. If
                // the edge already sat at the target coordinate, that existing entry is kept and
                // the segment's old cell is removed.
                done = false;
                while (cell != null && !done)
                {
                    Segment current = (Segment)cell.K;
                    if (current == segment)
                    {
                        segments.ME(cell);
                        done = true;
                    }
                    else
                    {
                        cell = segments.RE(cell);
                    }
                }
                return;
            }
            // For a higher target the old cell is removed first. The walk for the new slot then
            // goes on from there, since all earlier entries have smaller coordinates.
            cell = segments.LE;
            while (cell != null && !done)
            {
                if (cell.K == segment)
                {
                    segments.ME(cell);
                    done = true;
                }
                else
                {
                    cell = segments.RE(cell);
                }
            }
            done = false;
            while (cell != null && !done)
            {
                Segment current = (Segment)cell.K;
                if (current.Coordinate < coordinate)
                {
                    cell = segments.RE(cell);
                }
                else if (current.Coordinate != coordinate)
                {
                    segment.SetCoordinate(coordinate);
                    cell = segments.J(segment, cell);
                    done = true;
                }
                else if (current.Edge == segment.Edge)
                {
                    done = true;
                }
                else
                {
                    cell = segments.RE(cell);
                }
            }
            // Reached when every remaining coordinate is smaller, or when the segment was not in
            // the list at all. In both cases the segment is appended at the end.
            if (!done)
            {
                segment.SetCoordinate(coordinate);
                segments.M(segment);
            }
        }

        /// <summary>
        /// Returns NaN when no segment exists; NaN compares unequal to everything, so test it with
        /// double.IsNaN.
        /// </summary>
        public virtual double GetMinCoordinate()
        {
            if (segments == null || segments.G)
            {
                return double.NaN;
            }
            Segment first = (Segment)segments.CE;
            return first.Coordinate;
        }

        /// <summary>
        /// Returns NaN under the same conditions as GetMinCoordinate.
        /// </summary>
        public virtual double GetMaxCoordinate()
        {
            if (segments == null || segments.G)
            {
                return double.NaN;
            }
            Segment last = (Segment)segments.W;
            return last.Coordinate;
        }

        /// <summary>
        /// A list that was never created counts as 0 entries.
        /// </summary>
        public virtual int GetEstimatedCoordinateCount(bool atStart)
        {
            int index = atStart ? 0 : 1;
            if (estimatedCoordinates[index] != null)
            {
                return estimatedCoordinates[index].Count;
            }
            return 0;
        }

        /// <summary>
        /// Appends without sorting or duplicate checks. It returns the new object so the caller can
        /// fill in Reference and Marked.
        /// </summary>
        public virtual EstimatedCoordinate AddEstimatedCoordinate(double coordinate, double length, bool atStart)
        {
            int index = atStart ? 0 : 1;
            if (estimatedCoordinates[index] == null)
            {
                estimatedCoordinates[index] = new MBE();
            }
            EstimatedCoordinate estimate = new EstimatedCoordinate(coordinate, length);
            estimatedCoordinates[index].M(estimate);
            return estimate;
        }

        /// <summary>
        /// Removes at most one matching entry from each side, the first one with an exactly equal
        /// coordinate.
        /// </summary>
        public virtual void RemoveEstimatedCoordinate(double coordinate)
        {
            for (int index = 0; index < 2; index++)
            {
                if (estimatedCoordinates[index] == null)
                {
                    continue;
                }
                for (JU cursor = estimatedCoordinates[index].JE(); cursor.O; cursor.G())
                {
                    EstimatedCoordinate estimate = (EstimatedCoordinate)cursor.SE;
                    if (coordinate == estimate.Coordinate)
                    {
                        estimatedCoordinates[index].DE(cursor);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// May return null when that side never received an estimate.
        /// </summary>
        public virtual MBE GetEstimatedCoordinates(bool atStart)
        {
            int index = atStart ? 0 : 1;
            return estimatedCoordinates[index];
        }

        public virtual void PrintEstimatedCoordinates(bool atStart)
        {
            System.Console.Out.WriteLine("____DEBUG_printEstCoordsSpaceInfos()");
            int index = atStart ? 0 : 1;
            if (estimatedCoordinates[index] == null)
            {
                System.Console.Out.WriteLine("  no estimated coords[" + index + "] available");
                return;
            }
            System.Console.Out.WriteLine("  estimated coords[" + index + "] = " + estimatedCoordinates[index]);
        }

        public virtual bool IsMarked()
        {
            return marked;
        }

        public virtual void SetMarked(bool value)
        {
            marked = value;
        }

        /// <summary>
        /// Empties the list but keeps the object, so later adds reuse it.
        /// </summary>
        public virtual void ClearEstimatedCoordinates(bool atStart)
        {
            int index = atStart ? 0 : 1;
            if (estimatedCoordinates[index] != null)
            {
                estimatedCoordinates[index].Clear();
            }
        }

        /// <summary>
        /// Stores a segment running across the cell. Its coordinate must lie in EE()..SE(), and its
        /// span is clipped to W()..BE().
        /// </summary>
        public virtual void AddCrossingSegment(Segment segment)
        {
            if (segment.Coordinate < EE() || segment.Coordinate > SE())
            {
                return;
            }
            // The overlap test is strict. With W()=0 and BE()=10, a span of 10..20 is rejected,
            // while -5..4 is kept and clipped to 0..4.
            if (segment.To <= W() || segment.From >= BE())
            {
                return;
            }
            double from = System.Math.Max(W(), segment.From);
            double to = System.Math.Min(BE(), segment.To);
            Segment clipped;
            if (crossingSegments == null)
            {
                crossingSegments = new MBE();
                clipped = new Segment(segment.Edge, segment.Coordinate, from, to);
                crossingSegments.M(clipped);
                // Set only when this method creates the list; ClearCrossingSegments requires it.
                crossingSegmentsCreated = true;
                return;
            }
            bool done = false;
            QEE cell = crossingSegments.LE;
            // Uses the same sorted insertion as AddSegment; the same edge at an equal coordinate
            // is not added twice.
            while (cell != null && !done)
            {
                Segment current = (Segment)cell.K;
                if (current.Coordinate < segment.Coordinate)
                {
                    cell = crossingSegments.RE(cell);
                }
                else if (current.Coordinate != segment.Coordinate)
                {
                    clipped = new Segment(segment.Edge, segment.Coordinate, from, to);
                    cell = crossingSegments.J(clipped, cell);
                    done = true;
                }
                else if (current.Edge == segment.Edge)
                {
                    done = true;
                }
                else
                {
                    cell = crossingSegments.RE(cell);
                }
            }
            if (!done)
            {
                clipped = new Segment(segment.Edge, segment.Coordinate, from, to);
                crossingSegments.M(clipped);
            }
        }

        /// <summary>
        /// True when another edge's crossing segment at exactly this coordinate covers position,
        /// ends included. The edge passed in never blocks itself.
        /// </summary>
        public virtual bool IsCrossed(double position, double coordinate, ABE edge)
        {
            if (crossingSegments == null)
            {
                return false;
            }
            bool done = false;
            bool crossed = false;
            for (JU cursor = crossingSegments.JE(); cursor.O && !done; cursor.G())
            {
                Segment segment = (Segment)cursor.SE;
                if (segment.Coordinate == coordinate)
                {
                    if (segment.Edge != edge && position >= segment.From && position <= segment.To)
                    {
                        done = true;
                        crossed = true;
                    }
                }
                else if (segment.Coordinate > coordinate)
                {
                    // The list is sorted, so no later entry can match once a larger coordinate
                    // appears.
                    done = true;
                }
            }
            return crossed;
        }

        /// <summary>
        /// Empties the list but keeps the object.
        /// </summary>
        public virtual void ClearCrossingSegments()
        {
            if (crossingSegments != null && crossingSegmentsCreated)
            {
                crossingSegments.Clear();
            }
        }

        /// <summary>
        /// Counts distinct coordinates in the sorted segment list by counting each time the
        /// coordinate strictly increases.
        /// </summary>
        public virtual int CountDistinctCoordinates(OBE first, OBE second)
        {
            if (distinctCoordinateCount != -1)
            {
                return distinctCoordinateCount;
            }
            int count = 0;
            // Starts one below W(). Stored coordinates are never below W(), so the first segment
            // always counts.
            double last = W() - 1d;
            if (segments == null)
            {
                return count;
            }
            for (JU cursor = segments.JE(); cursor.O; cursor.G())
            {
                Segment segment = (Segment)cursor.SE;
                // For coordinates 2, 2 and 5, the count rises at 2 and at 5 and gives 2.
                if (segment.Coordinate > last)
                {
                    count++;
                    last = segment.Coordinate;
                }
            }
            return count;
        }

        /// <summary>
        /// One edge's stretch inside a cell: a fixed Edge and span, and a Coordinate that
        /// MoveSegment can change.
        /// </summary>
        internal class Segment
        {
            public readonly ABE Edge;
            /// <summary>
            /// Mutable, but changing it in place without MoveSegment can break the list order that
            /// the insert and scan loops rely on.
            /// </summary>
            public double Coordinate;
            public readonly double From;
            public readonly double To;
            public CY Data;

            internal Segment(ABE edge, double coordinate, double from, double to)
            {
                Edge = edge;
                Coordinate = coordinate;
                // Stores the ends as From <= To whatever order they are passed in.
                double max = System.Math.Max(from, to);
                From = System.Math.Min(from, to);
                To = max;
            }

            internal void SetCoordinate(double coordinate)
            {
                Coordinate = coordinate;
            }

            public virtual CY GetData()
            {
                return Data;
            }

            public virtual void SetData(CY data)
            {
                Data = data;
            }

            public override string ToString()
            {
                return "[e=" + Edge + "; coord=" + Coordinate + "; from=" + From + "; to=" + To + "]";
            }
        }

        /// <summary>
        /// A value and length recorded per side by AddEstimatedCoordinate; Reference and Marked are
        /// left for the caller to set.
        /// </summary>
        internal class EstimatedCoordinate
        {
            public double Coordinate;
            public double Length;
            public KSE Reference;
            public bool Marked;

            internal EstimatedCoordinate(double coordinate, double length)
            {
                Coordinate = coordinate;
                Length = length;
            }

            public override string ToString()
            {
                string text;
                text = "c=" + Coordinate + "/l=" + Length;
                return text;
            }
        }
    }

    /// <summary>
    /// Swaps the graph's edge-subset provider for the length of a run and then puts the old one
    /// back. It stores the previous mode and provider between the calls.
    /// </summary>
    internal class EdgeSubsetHandler
    {
        private FZE graph;
        private MYE settings;
        private sbyte previousMode;
        private OBE previousProvider;
        private XBE selection;

        public EdgeSubsetHandler(FZE graph, MYE settings)
        {
            this.graph = graph;
            this.settings = settings;
        }

        internal virtual XBE GetSelection()
        {
            return selection;
        }

        /// <summary>
        /// Throws when the mode needs a provider that is not registered under the matching key; any
        /// other mode is not checked.
        /// </summary>
        public virtual void CheckDataProviders()
        {
            if (settings.MF == POE.P)
            {
                object edgeKey = settings.FT;
                OBE edgeProvider = graph.RE(edgeKey);
                if (edgeProvider == null)
                {
                    throw new System.InvalidOperationException("No DataProvider " + edgeKey + " registered with graph!");
                }
            }
            else if (settings.MF == POE.L)
            {
                object nodeKey = settings.DF;
                OBE nodeProvider = graph.RE(nodeKey);
                if (nodeProvider == null)
                {
                    throw new System.InvalidOperationException("No DataProvider " + nodeKey + " registered with graph!");
                }
            }
        }

        /// <summary>
        /// Installs the provider for the current mode, then replaces it under the FT key with a map
        /// built from it.
        /// </summary>
        public virtual void Prepare()
        {
            InstallProvider();
            object edgeKey = settings.FT;
            OBE provider = graph.RE(edgeKey);
            if (provider != null)
            {
                // Records the provider's answer for every element of graph.ZS(), so later lookups
                // see a fixed snapshot.
                selection = TJC.R();
                for (YBE cursor = graph.ZS(); cursor.O; cursor.G())
                {
                    selection.U(cursor.PE, provider.M(cursor.PE));
                }
                graph.LC(edgeKey, selection);
            }
        }

        /// <summary>
        /// Must run before Restore, since it records the mode and provider that Restore puts back.
        /// </summary>
        public virtual void InstallProvider()
        {
            // Saved before the mode is overwritten; Restore casts it back to POE.
            previousMode = (sbyte)settings.MF;
            settings.MF = POE.P;
            object edgeKey = settings.FT;
            previousProvider = graph.RE(edgeKey);
            OBE nodeProvider = graph.RE(settings.DF);
            OBE provider = null;
            // Only previous mode values 0 and 4 get a new provider; for other values, whatever is
            // registered under the FT key stays in use while the mode is P.
            if (previousMode == 0)
            {
                provider = new AllEdgesProvider();
            }
            else if (previousMode == 4)
            {
                provider = new AdjacentEdgesProvider(nodeProvider);
            }
            if (provider != null)
            {
                settings.MF = POE.P;
                graph.LC(edgeKey, provider);
            }
        }

        /// <summary>
        /// Puts back the recorded provider and mode, and always drops the selection.
        /// </summary>
        public virtual void Restore()
        {
            // Skipped only when no selection was built and the recorded mode value is 2.
            if (selection != null || previousMode != 2)
            {
                object edgeKey = settings.FT;
                if (previousProvider == null)
                {
                    // No provider was there before, so the key is removed rather than set to null.
                    graph.TC(edgeKey);
                }
                else
                {
                    graph.LC(edgeKey, previousProvider);
                }
                settings.MF = (POE)previousMode;
            }
            selection = null;
        }

        /// <summary>
        /// Accepts every key.
        /// </summary>
        private sealed class AllEdgesProvider : PO
        {
            public AllEdgesProvider()
            {
            }

            public override bool M(object key)
            {
                return true;
            }
        }

        /// <summary>
        /// Accepts an edge when the node provider accepts edge.O or edge.G, and accepts every edge
        /// when there is no node provider.
        /// </summary>
        private sealed class AdjacentEdgesProvider : PO
        {
            private readonly OBE nodeProvider;

            public AdjacentEdgesProvider(OBE nodeProvider)
            {
                this.nodeProvider = nodeProvider;
            }

            public override bool M(object key)
            {
                ABE edge = (ABE)key;
                // The cast to ABE above throws for non-edge keys before this check is reached.
                if (nodeProvider == null)
                {
                    return true;
                }
                // Short-circuits, so edge.G is only checked when edge.O is rejected.
                if (nodeProvider.M(edge.O))
                {
                    return true;
                }
                return nodeProvider.M(edge.G);
            }
        }
    }

    /// <summary>
    /// Holds data keyed by SweepEvent. The lookup is a map read, so events that are equal by id
    /// share one entry.
    /// </summary>
    internal class EventDataProvider : PO
    {
        private VAC map;

        public EventDataProvider()
        {
            map = new VAC();
        }

        /// <summary>
        /// Only SweepEvent keys report true here.
        /// </summary>
        public override bool W(object key)
        {
            return key is SweepEvent;
        }

        public override object Q(object key)
        {
            return map.M(key);
        }

        public virtual void SetData(SweepEvent sweepEvent, object data)
        {
            map.D(sweepEvent, data);
        }
    }

    /// <summary>
    /// A sweep event at a position with a from..to span. Equality and hashing use only the id, so
    /// two events with the same id count as equal even if their other fields differ.
    /// </summary>
    internal class SweepEvent
    {
        public const sbyte OpenEvent = 8;
        public const sbyte CloseEvent = -8;
        private double position;
        private double from;
        private double to;
        private sbyte eventType;
        private long id;
        private object data;
        public MBE Before;
        public MBE After;

        public SweepEvent(double position, double from, double to, sbyte eventType, long id)
        {
            this.position = position;
            this.from = from;
            this.to = to;
            this.eventType = eventType;
            this.id = id;
            Before = new MBE();
            After = new MBE();
        }

        public override bool Equals(object obj)
        {
            return obj is SweepEvent && ((SweepEvent)obj).id == id;
        }

        public override int GetHashCode()
        {
            // Folds the 64-bit id into 32 bits by XOR of its high and low halves; for example, id
            // 0x100000002 gives 1 ^ 2 = 3. The unsigned shift keeps negative ids from
            // sign-extending.
            return (int)(id ^ (long)((ulong)id >> 32));
        }

        /// <summary>
        /// Before and After can also receive JKC items through the overload below, so readers of
        /// these lists must not assume every entry is a SweepEvent.
        /// </summary>
        public virtual void AddNeighbor(bool before, SweepEvent other)
        {
            if (before)
            {
                Before.M(other);
                return;
            }
            After.M(other);
        }

        public virtual void AddNeighbor(bool before, JKC other)
        {
            if (before)
            {
                Before.M(other);
                return;
            }
            After.M(other);
        }

        public virtual object GetData()
        {
            return data;
        }

        public virtual void SetData(object value)
        {
            data = value;
        }

        public virtual double GetPosition()
        {
            return position;
        }

        public virtual double GetFrom()
        {
            return from;
        }

        public virtual double GetTo()
        {
            return to;
        }

        public virtual sbyte GetEventType()
        {
            return eventType;
        }

        public virtual long GetId()
        {
            return id;
        }

        public override string ToString()
        {
            // Any type other than OpenEvent prints as CLOSE.
            string type = eventType == OpenEvent ? "OPEN;" : "CLOSE;";
            return type + position + ";[" + from + ".." + to + "];#" + id;
        }
    }

    /// <summary>
    /// A segment between two RY points, with S read as x and P as y.
    /// </summary>
    internal class LineSegment
    {
        internal readonly RY start;
        internal readonly RY end;

        internal LineSegment(double x1, double y1, double x2, double y2) : this(new RY(x1, y1), new RY(x2, y2))
        {
        }

        internal LineSegment(RY start, RY end)
        {
            this.start = start;
            this.end = end;
        }

        internal virtual RY GetStart()
        {
            return start;
        }

        internal virtual double GetStartX()
        {
            return start.S;
        }

        internal virtual double GetStartY()
        {
            return start.P;
        }

        internal virtual RY GetEnd()
        {
            return end;
        }

        internal virtual double GetEndX()
        {
            return end.S;
        }

        internal virtual double GetEndY()
        {
            return end.P;
        }

        /// <summary>
        /// Builds the box from the smaller corner with non-negative size. From (5,1) to (2,4) the
        /// result is x=2, y=1, width=3, height=3.
        /// </summary>
        internal virtual AY GetBounds()
        {
            double x1 = start.S;
            double x2 = end.S;
            double x;
            double width;
            if (x1 < x2)
            {
                x = x1;
                width = x2 - x1;
            }
            else
            {
                x = x2;
                width = x1 - x2;
            }
            double y1 = start.P;
            double y2 = end.P;
            double y;
            double height;
            if (y1 < y2)
            {
                y = y1;
                height = y2 - y1;
            }
            else
            {
                y = y2;
                height = y1 - y2;
            }
            return new AY(x, y, width, height);
        }

        /// <summary>
        /// Passes the other segment's four values first, then this segment's, to MU.Z.
        /// </summary>
        internal virtual bool Intersects(LineSegment other)
        {
            return MU.Z(other.GetStartX(), other.GetStartY(), other.GetEndX(), other.GetEndY(), GetStartX(), GetStartY(), GetEndX(), GetEndY());
        }
    }
}
