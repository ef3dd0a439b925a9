/*
 * Sweeps a set of segments in the point order given by kernel.at(). Each segment becomes a
 * SweepSegment running from its smaller to its larger endpoint, with one SweepEvent per distinct
 * endpoint in the HBS queue and further events added at future crossing points. SweepStructure
 * keeps the segments cut by the sweep line as an ordered list of cells, where segments that
 * compare equal share one cell through a next chain sorted by index. Two border segments lying
 * beyond every input coordinate enclose the rest. BuildGraph sets mode 0, runs the sweep through m
 * and rewrites the edge map to hold input segments.
 */
namespace E
{
    internal sealed partial class SegmentSweep
    {
        /// <summary>
        /// Set to 0 by BuildGraph and to 1 by ReportIntersections, which also clears the graph and
        /// both maps.
        /// </summary>
        protected int mode;
        private Ze kernel;
        private SegmentSweep.IEventHandler eventHandler;
        private zaldaNia.jalsaTro.Algorithms.Graph graph;
        /// <summary>
        /// Holds edge to SweepSegment while the sweep runs, and edge to the input segment once
        /// BuildGraph has finished.
        /// </summary>
        private SB edgeSegmentMap;
        private Sa nodeMap;
        private SegmentSweep.IIntersectionHandler intersectionHandler;

        [System.Runtime.CompilerServices.SpecialName]
        public void SetEventHandler(SegmentSweep.IEventHandler handler)
        {
            eventHandler = handler;
        }
        public void ReportIntersections(Ze geometry, Sv segments, SegmentSweep.IIntersectionHandler handler)
        {
            intersectionHandler = handler;
            graph = null;
            edgeSegmentMap = null;
            this.nodeMap = null;
            mode = 1;
        }
        public void BuildGraph(Ze geometry, Sv segments, zaldaNia.jalsaTro.Algorithms.Graph target, Sa nodes, SB edgeSegments)
        {
            graph = target;
            target.Rs();
            this.nodeMap = nodes;
            edgeSegmentMap = edgeSegments;
            mode = 0;
            m(geometry, segments);
            // Every edge of target must map to a SweepSegment at this point, or the cast throws.
            // Each entry is then replaced by that SweepSegment's original segment, so
            // EdgeComparator no longer works on this map afterwards.
            SH edges = target.RC();
            while (true)
            {
                if (!edges.m)
                {
                    break;
                }
                HZ edge = edges.s;
                object original = ((SegmentSweep.SweepSegment)edgeSegments.q(edge)).original;
                edgeSegments.q(edge, original);
                edges.J();
            }
        }
        /// <summary>
        /// Builds events and SweepSegments from the input and seeds the structure with two
        /// horizontal borders. Indices count up in input order, skipping degenerate segments, and
        /// the borders take the last two indices.
        /// </summary>
        private void InitializeEvents(Sv segments, HBS events, SegmentSweep.SweepStructure structure)
        {
            int index = 0;
            System.Collections.IComparer comparer = kernel.at();
            // Grows to a power of two strictly greater than every absolute coordinate. Example:
            // largest absolute value 5 gives 1, 2, 4, 8; a value of exactly 4 also ends at 8
            // because the test is >=.
            double bound = 1d;
            SI cursor = segments.g();
            while (cursor.HasNext)
            {
                ZT segment = (ZT)cursor.F();
                ZM first = segment.d();
                ZM second = segment.b();
                // Orders the endpoints so that first never compares greater than second under the
                // sweep comparer.
                if (comparer.Compare(first, second) > 0)
                {
                    ZM swap = second;
                    second = first;
                    first = swap;
                }
                double firstX = kernel.ag(first);
                double firstY = kernel.aH(first);
                double secondX = kernel.ag(second);
                double secondY = kernel.aH(second);
                // Only magnitudes matter for the bound, so negative coordinates are flipped before
                // the doubling loops.
                if (firstX < 0d)
                {
                    firstX = -firstX;
                }
                if (firstY < 0d)
                {
                    firstY = -firstY;
                }
                if (secondX < 0d)
                {
                    secondX = -secondX;
                }
                if (secondY < 0d)
                {
                    secondY = -secondY;
                }
                while (firstX >= bound)
                {
                    bound *= 2d;
                }
                while (firstY >= bound)
                {
                    bound *= 2d;
                }
                while (secondX >= bound)
                {
                    bound *= 2d;
                }
                while (secondY >= bound)
                {
                    bound *= 2d;
                }
                // Segments sharing an endpoint share one event, found through events.gl, which
                // keeps exactly one event per point.
                SegmentSweep.SweepEvent firstEvent = (SegmentSweep.SweepEvent)events.gl(first);
                if (firstEvent == null)
                {
                    firstEvent = new SegmentSweep.SweepEvent(first);
                    events.U(first, firstEvent);
                }
                SegmentSweep.SweepEvent secondEvent = (SegmentSweep.SweepEvent)events.gl(second);
                if (secondEvent == null)
                {
                    secondEvent = new SegmentSweep.SweepEvent(second);
                    events.U(second, secondEvent);
                }
                // A zero-length segment still creates its event, but it gets no SweepSegment and
                // no index.
                if (!Equals(first, second))
                {
                    SegmentSweep.SweepSegment entry = new SegmentSweep.SweepSegment(this, first, second, segment, index++);
                    firstEvent.starting.Add(entry);
                    secondEvent.ending.Add(entry);
                }
            }
            // The corners lie at ±bound on both axes, outside every input point, so the upper and
            // lower borders pass strictly above and below all of them.
            ZM upperLeft = kernel.oy(-bound, bound);
            ZM upperRight = kernel.oy(bound, bound);
            ZM lowerLeft = kernel.oy(-bound, -bound);
            ZM lowerRight = kernel.oy(bound, -bound);
            ZT upperBorder = kernel.oX(upperLeft, upperRight);
            ZT lowerBorder = kernel.oX(lowerLeft, lowerRight);
            SegmentSweep.SweepSegment upperEntry = new SegmentSweep.SweepSegment(this, upperLeft, upperRight, upperBorder, index++);
            SegmentSweep.SweepSegment lowerEntry = new SegmentSweep.SweepSegment(this, lowerLeft, lowerRight, lowerBorder, index++);
            structure.Insert(upperLeft, upperEntry);
            structure.Insert(lowerLeft, lowerEntry);
        }
        /// <summary>
        /// Queues the crossing of two adjacent segments' lines as a new event, provided it is still
        /// ahead of the sweep point and lies before the end of some segment in each of the two
        /// chains.
        /// </summary>
        protected void AddIntersectionEvent(object sweepPoint, HBS events, SegmentSweep.SweepSegment first, SegmentSweep.SweepSegment second)
        {
            ZM intersection = first.line.w(second.line);
            // Null when the two lines do not meet, and then nothing is queued.
            if (intersection != null)
            {
                // Only points strictly after the sweep point qualify, so crossings at or behind
                // the current position are never queued again.
                if (kernel.at().Compare(sweepPoint, intersection) < 0)
                {
                    bool beforeFirstEnd = false;
                    // Walks the whole next chain of first and stops at the first member whose end
                    // lies after the intersection; the same is then done for second.
                    do
                    {
                        if (kernel.at().Compare(intersection, first.end) < 0)
                        {
                            beforeFirstEnd = true;
                        }
                        first = first.next;
                    } while (first != null && !beforeFirstEnd);
                    bool beforeSecondEnd = false;
                    do
                    {
                        if (kernel.at().Compare(intersection, second.end) < 0)
                        {
                            beforeSecondEnd = true;
                        }
                        second = second.next;
                    } while (second != null && !beforeSecondEnd);
                    if (beforeFirstEnd)
                    {
                        if (beforeSecondEnd)
                        {
                            // An existing event at this point is left untouched; a new one starts
                            // with empty starting and ending lists.
                            if (events.gb(intersection) == false)
                            {
                                SegmentSweep.SweepEvent intersectionEvent = new SegmentSweep.SweepEvent(intersection);
                                events.U(intersection, intersectionEvent);
                            }
                        }
                    }
                }
            }
        }

        private sealed partial class SweepStructure
        {
            /// <summary>
            /// Orders new segments against those already in the list relative to the current sweep
            /// point.
            /// </summary>
            private SegmentSweep.SweepComparator comparator;
            private readonly SegmentSweep owner;

            /// <summary>
            /// Fills containing with every segment whose line passes through point, including each
            /// chain member, and puts the segment at the last positive-orientation cell in
            /// neighbours[0] and the one at the first negative-orientation cell in neighbours[1].
            /// </summary>
            internal void Locate(ZM point, Sy containing, SegmentSweep.SweepSegment[] neighbours)
            {
                containing.Clear();
                Hu cell = B.q;
                Hu lastBefore = null;
                Hu firstAfter = null;
                bool passed = false;
                while (cell != null)
                {
                    SegmentSweep.SweepSegment segment = (SegmentSweep.SweepSegment)B.HN(cell);
                    int orientation = owner.kernel.oU(segment.line, point);
                    if (orientation > 0)
                    {
                        lastBefore = cell;
                    }
                    if (orientation == 0)
                    {
                        // A segment through the point after a negative-orientation cell means the
                        // list order is broken, so this throws rather than returning a wrong
                        // neighbour.
                        if (passed)
                        {
                            throw new System.Exception("YStruct not correct on get !");
                        }
                        do
                        {
                            containing.Add(segment);
                            segment = segment.next;
                        } while (segment != null);
                    }
                    else if (orientation < 0)
                    {
                        if (passed == false)
                        {
                            firstAfter = cell;
                        }
                        passed = true;
                    }
                    cell = B.HH(cell);
                }
                neighbours[0] = (SegmentSweep.SweepSegment)B.HN(lastBefore);
                neighbours[1] = (SegmentSweep.SweepSegment)B.HN(firstAfter);
            }
            /// <summary>
            /// Scans cells from the head with the comparator set to point. The segment either joins
            /// an equal cell's chain, gets a new cell where it first compares greater, or is
            /// appended at the end.
            /// </summary>
            internal void Insert(ZM point, SegmentSweep.SweepSegment segment)
            {
                Hu cell = B.q;
                comparator.SetSweepPoint(point);
                while (cell != null)
                {
                    SegmentSweep.SweepSegment current = (SegmentSweep.SweepSegment)B.HN(cell);
                    int result = comparator.Compare(segment, current);
                    // Equal segments share a cell with the chain kept in ascending index order.
                    // Example: chain 2→7, inserting index 5 gives 2→5→7; inserting index 1 gives
                    // 1→2→7 and makes it the value stored in the cell.
                    if (result == 0)
                    {
                        SegmentSweep.SweepSegment previous = null;
                        while (current.GetIndex() < segment.GetIndex())
                        {
                            previous = current;
                            current = current.next;
                            if (current == null)
                            {
                                break;
                            }
                        }
                        if (previous == null)
                        {
                            SegmentSweep.SweepSegment head = (SegmentSweep.SweepSegment)B.HN(cell);
                            segment.SetNext(head);
                            B.l(cell, segment);
                        }
                        else
                        {
                            segment.SetNext(previous.next);
                            previous.SetNext(segment);
                        }
                        segment.SetCell(cell);
                        return;
                    }
                    if (result > 0)
                    {
                        Hu inserted = B.M(segment, cell);
                        segment.SetCell(inserted);
                        return;
                    }
                    cell = B.HH(cell);
                }
                Hu appended = B.C(segment, null);
                segment.SetCell(appended);
            }
            /// <summary>
            /// If the segment is not the chain head it is unlinked from the chain. A head with
            /// followers hands the cell to its next segment, and a head on its own removes the
            /// whole cell.
            /// </summary>
            internal void Remove(SegmentSweep.SweepSegment segment)
            {
                SegmentSweep.SweepSegment current = (SegmentSweep.SweepSegment)B.HN(segment.cell);
                if (current != segment)
                {
                    do
                    {
                        if (current.next == segment)
                        {
                            current.next = segment.next;
                            return;
                        }
                        current = current.next;
                    } while (current != segment);
                }
                if (segment.next != null)
                {
                    B.l(segment.cell, segment.next);
                    return;
                }
                B.HW(current.cell);
            }
            /// <summary>
            /// Collects the cell heads whose lines contain point. They must form one contiguous
            /// run, so a containing cell after a gap throws. The run is then reversed, which is the
            /// order change at a crossing.
            /// </summary>
            internal void SwapAt(ZM point)
            {
                Sy range = new Sy();
                Hu cell = B.q;
                Hu lastContaining = null;
                bool left = false;
                while (cell != null)
                {
                    SegmentSweep.SweepSegment segment = (SegmentSweep.SweepSegment)B.HN(cell);
                    if (segment.line.aI(point))
                    {
                        if (left)
                        {
                            throw new System.Exception("YStruct not correct on swap !");
                        }
                        lastContaining = cell;
                        range.Add(segment);
                    }
                    else
                    {
                        if (lastContaining != null)
                        {
                            left = true;
                        }
                    }
                    cell = B.HH(cell);
                }
                ReverseOrder(range);
            }
            /// <summary>
            /// Finds the cell holding range[0] and checks that the following cells hold range in
            /// order, throwing otherwise. It then writes the entries back reversed. Example: cells
            /// A, B, C become C, B, A.
            /// </summary>
            internal void ReverseOrder(Sy range)
            {
                if (range.get_Count() == 0)
                {
                    return;
                }
                Hu cell = B.q;
                object first = range.J(0);
                while (B.HN(cell) != first)
                {
                    cell = B.HH(cell);
                }
                for (var position = range.get_Count() - 1; position >= 0; cell = B.HH(cell), position--)
                {
                    if (B.HN(cell) != range.J(range.get_Count() - 1 - position))
                    {
                        throw new System.Exception("Cannot swap segments");
                    }
                    SegmentSweep.SweepSegment segment = (SegmentSweep.SweepSegment)range.J(position);
                    B.l(cell, segment);
                    // Each chain travels with its head, so every member's cell field is updated to
                    // the new cell.
                    do
                    {
                        segment.SetCell(cell);
                        segment = segment.next;
                    } while (segment != null);
                }
            }
            /// <summary>
            /// Returns null at the end of the list, and GetPredecessor does the same at its start.
            /// </summary>
            internal SegmentSweep.SweepSegment GetSuccessor(SegmentSweep.SweepSegment segment)
            {
                Hu cell = B.HH(segment.cell);
                if (cell == null)
                {
                    return null;
                }
                return (SegmentSweep.SweepSegment)B.HN(cell);
            }
            internal SegmentSweep.SweepSegment GetPredecessor(SegmentSweep.SweepSegment segment)
            {
                Hu cell = B.HS(segment.cell);
                if (cell == null)
                {
                    return null;
                }
                return (SegmentSweep.SweepSegment)B.HN(cell);
            }
            public SweepStructure(SegmentSweep sweep)
            {
                owner = sweep;
                B = new ai();
                comparator = new SegmentSweep.SweepComparator(owner);
            }
        }

        /// <summary>
        /// Only y's geometry and the sweep point decide the order: the orientation of the sweep
        /// point against y's start and end is negated. When the point lies on y's line,
        /// SegmentComparator breaks the tie.
        /// </summary>
        internal sealed class SweepComparator : System.Collections.IComparer, HM.GX
        {
            internal ZM sweepPoint;
            internal System.Collections.IComparer fallback;
            private readonly SegmentSweep owner;

            internal SweepComparator(SegmentSweep sweep)
            {
                owner = sweep;
                fallback = new SegmentSweep.SegmentComparator(owner);
            }
            internal void SetSweepPoint(ZM point)
            {
                sweepPoint = point;
            }
            public int Compare(object x, object y)
            {
                SegmentSweep.SweepSegment first = (SegmentSweep.SweepSegment)x;
                SegmentSweep.SweepSegment second = (SegmentSweep.SweepSegment)y;
                int result = owner.kernel.Hv(second.start, second.end, sweepPoint);
                if (result != 0)
                {
                    return -result;
                }
                return fallback.Compare(first, second);
            }
        }

        /// <summary>
        /// Compares the two segments' lines with the comparator from kernel.@as(); the arguments
        /// are swapped, so the order is reversed, and identical references are equal at once.
        /// </summary>
        internal sealed class SegmentComparator : System.Collections.IComparer, HM.GX
        {
            internal System.Collections.IComparer pointComparator;
            private readonly SegmentSweep owner;
            public int Compare(object x, object y)
            {
                if (x == y)
                {
                    return 0;
                }
                SegmentSweep.SweepSegment first = (SegmentSweep.SweepSegment)x;
                SegmentSweep.SweepSegment second = (SegmentSweep.SweepSegment)y;
                return pointComparator.Compare(second.line, first.line);
            }
            public SegmentComparator(SegmentSweep sweep)
            {
                owner = sweep;
                pointComparator = owner.kernel.@as();
            }
        }

        /// <summary>
        /// Orders graph edges by their mapped SweepSegments, so it needs edgeSegmentMap to still
        /// hold SweepSegment values.
        /// </summary>
        internal sealed class EdgeComparator : System.Collections.IComparer, HM.GX
        {
            private SB edgeSegmentMap;
            private SegmentSweep.SegmentComparator segmentComparator;
            private readonly SegmentSweep owner;
            public EdgeComparator(SegmentSweep sweep, SB edgeSegments)
            {
                owner = sweep;
                edgeSegmentMap = edgeSegments;
                segmentComparator = new SegmentSweep.SegmentComparator(owner);
            }
            public int Compare(object x, object y)
            {
                if (x == y)
                {
                    return 0;
                }
                int result = segmentComparator.Compare(edgeSegmentMap.q(x), edgeSegmentMap.q(y));
                if (result == 0)
                {
                    SegmentSweep.SweepSegment first = (SegmentSweep.SweepSegment)edgeSegmentMap.q(x);
                    SegmentSweep.SweepSegment second = (SegmentSweep.SweepSegment)edgeSegmentMap.q(y);
                    // Segments on equal lines fall back to their indices, again with the arguments
                    // swapped.
                    return HM.E(second.GetIndex(), first.GetIndex());
                }
                return result;
            }
        }
        /// <summary>
        /// One sweep entry. start never compares greater than end under the sweep comparer, and
        /// original is the input segment it came from.
        /// </summary>
        public sealed class SweepSegment
        {
            internal SN node;
            internal Hu cell;
            internal ZM start;
            internal ZM end;
            internal ZT original;
            /// <summary>
            /// Input order for real segments; the two borders take the last two values. It orders
            /// chain members in Insert and breaks ties in EdgeComparator.
            /// </summary>
            internal int index;
            internal ZT line;
            /// <summary>
            /// Next member of the chain sharing this entry's cell, or null at the chain's end.
            /// </summary>
            internal SegmentSweep.SweepSegment next;
            private readonly SegmentSweep owner;
            public SweepSegment(SegmentSweep sweep, ZM start, ZM end, ZT original, int index)
            {
                owner = sweep;
                this.start = start;
                this.end = end;
                this.index = index;
                this.original = original;
                line = owner.kernel.oX(this.start, this.end);
                next = null;
            }
            [System.Runtime.CompilerServices.SpecialName]
            public void SetNext(SegmentSweep.SweepSegment segment)
            {
                next = segment;
            }
            public bool HasNext()
            {
                return !(next == null);
            }
            [System.Runtime.CompilerServices.SpecialName]
            public void SetCell(Hu listCell)
            {
                cell = listCell;
            }

            public override string ToString()
            {
                return (start as object) + " " + end;
            }
            [System.Runtime.CompilerServices.SpecialName]
            public bool IsForward()
            {
                // True when start is the input segment's d() endpoint, meaning InitializeEvents
                // did not swap the endpoints.
                return original.d() == start;
            }
            [System.Runtime.CompilerServices.SpecialName]
            public int GetIndex()
            {
                return index;
            }
        }
        /// <summary>
        /// One queue entry per distinct point. starting holds the segments whose start is this
        /// point and ending those whose end is this point; intersection events begin with both
        /// lists empty.
        /// </summary>
        public sealed class SweepEvent
        {
            public Sy starting;
            public Sy ending;
            internal ZM point;
            public SweepEvent(ZM eventPoint)
            {
                point = eventPoint;
                starting = new Sy();
                ending = new Sy();
            }
            [System.Runtime.CompilerServices.SpecialName]
            public object GetPoint()
            {
                return point;
            }
            public override string ToString()
            {
                return HNu.C<object>(point, 251, 'è');
            }
        }
        /// <summary>
        /// Callback that receives one SweepEvent at a time.
        /// </summary>
        public interface IEventHandler
        {
            void OnEvent(SegmentSweep.SweepEvent sweepEvent);
        }
        /// <summary>
        /// Callback that receives the two objects involved in an intersection.
        /// </summary>
        public interface IIntersectionHandler
        {
            void OnIntersection(object first, object second);
        }
    }
}
