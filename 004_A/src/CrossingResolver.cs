/*
 * Runs a plane sweep over a set of segments in the geometry's lexicographic point order, adding a
 * crossing event wherever neighbouring entries meet ahead of the sweep. Events live in a red-black
 * map keyed by point, while the nested SweepStatus keeps the entries currently cut by the sweep in
 * a list, with entries that compare equal chained behind one cell. SweepAll drives both uses, and
 * Mode decides what each event produces: either a node plus edges through graph, nodeMap and
 * edgeMap, or entry pairs passed to recorder. ProcessGraph and RebuildEdges set the build-mode
 * fields and sweep at once. Reset only sets the recorder and record mode, so a SweepAll call must
 * follow it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms.Util;
using Comparer = zaldaNia.Algorithms.Util.Comparers;

class CrossingResolver
{
    /// <summary>
    /// Receives each event vertex as it is taken from the event map, before the status is updated
    /// for it.
    /// </summary>
    public interface IVertexVisitor
    {
        void Visit(SweepVertex vertex);
    }

    public CrossingResolver()
    {
    }

    /// <summary>
    /// Values held by Mode: build mode creates graph nodes and edges during the sweep, record mode
    /// hands entry pairs to the recorder instead.
    /// </summary>
    protected const int BuildMode = 0;
    protected const int RecordMode = 1;

    /// <summary>
    /// Starts at 0, build mode, until Reset, ProcessGraph or RebuildEdges assigns it; those methods
    /// write the literals 0 and 1, matching the two constants.
    /// </summary>
    protected int Mode;
    /// <summary>
    /// Assigned at the start of SweepAll and read through owner by the status, the entries and the
    /// comparers, so those nested objects must be created after it is set.
    /// </summary>
    private IPointGeometry geometry;
    private IVertexVisitor visitor;
    /// <summary>
    /// Build-mode targets: graph gets one node per event, nodeMap maps that node to its point, and
    /// edgeMap maps each edge to the SweepEntry it came from until the caller replaces that value.
    /// </summary>
    private zaldaNia.Algorithms.Graph graph;
    private zaldaNia.Algorithms.IEdgeMap edgeMap;
    private zaldaNia.Algorithms.INodeMap nodeMap;
    /// <summary>
    /// Only read in record mode; Reset is the only place that assigns it.
    /// </summary>
    private IPairRecorder recorder;

    /// <summary>
    /// Receives the SweepEntry objects meeting at each event while in record mode.
    /// </summary>
    public interface IPairRecorder
    {
        void Record(Object first, Object second);
    }

    public virtual IVertexVisitor Visitor
    {
        set
        {
            visitor = value;
        }
    }

    /// <summary>
    /// Switches to record mode with the given recorder and drops the build-mode graph and maps.
    /// </summary>
    public virtual void Reset(IPointGeometry pointGeometry, ICollection<object> segments, IPairRecorder pairRecorder)
    {
        recorder = pairRecorder;
        graph = null;
        edgeMap = null;
        nodeMap = null;
        Mode = 1;
    }

    /// <summary>
    /// Builds the split-segment graph in the embedding's graph, then gives each edge a reverse twin
    /// and links the pair in the embedding. The edges are sorted with EdgeSweepComparer first
    /// because each twin goes before its target's current first out-edge, so the handling order
    /// sets the out-edge order at each target. Both the sort and the loop read the SweepEntry
    /// stored for an edge, so that value is only swapped for the input segment after the read.
    /// </summary>
    public virtual void RebuildEdges(IPointGeometry pointGeometry, ICollection<object> segments, PlanarEmbedding embedding, zaldaNia.Algorithms.INodeMap pointMap, zaldaNia.Algorithms.IEdgeMap segmentMap)
    {
        graph = embedding.Graph();
        // Clearing drops whatever the embedding's graph held, so its nodes and edges come only
        // from this sweep.
        graph.Clear();
        nodeMap = pointMap;
        edgeMap = segmentMap;
        Mode = 0;
        SweepAll(pointGeometry, segments);
        ObjectArrayList edges = new ObjectArrayList(graph.EdgeCount);
        zaldaNia.Algorithms.IEdgeCursor edgeCursor = graph.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
            edges.Add(edgeCursor.Edge);
            edgeCursor.Next();
        }
        ListUtilities.SortWithComparer(edges, new EdgeSweepComparer(this, segmentMap));
        for (int i = 0; i < edges.Count; i++)
        {
            zaldaNia.Algorithms.Edge edge = (zaldaNia.Algorithms.Edge)edges[i];
            zaldaNia.Algorithms.Edge mirror = graph.CreateEdge(edge.Target, edge.Target.FirstOutEdge, edge.Source, null, zaldaNia.Algorithms.GraphElementInsertion.Before, zaldaNia.Algorithms.GraphElementInsertion.Before);
            embedding.LinkEdges(edge, mirror);
            SweepEntry entry = (SweepEntry)segmentMap.Get(edge);
            // Marks one twin or the other depending on whether the entry's lexicographically
            // smaller endpoint is the input segment's source.
            if (entry.StartsOriginal())
            {
                embedding.MarkEdge(edge);
            }
            else
            {
                embedding.MarkEdge(mirror);
            }
            // Both twins now map to the input segment instead of the internal entry.
            segmentMap.Set(edge, entry.OriginalSegment);
            segmentMap.Set(mirror, entry.OriginalSegment);
        }
    }

    /// <summary>
    /// Builds the split-segment graph into targetGraph without twins, then replaces each edge's
    /// SweepEntry value with the input segment it was cut from. Each edge in the cleared graph
    /// comes from the sweep, so each one gets such a value.
    /// </summary>
    public virtual void ProcessGraph(IPointGeometry pointGeometry, ICollection<object> segments, zaldaNia.Algorithms.Graph targetGraph, zaldaNia.Algorithms.INodeMap pointMap, zaldaNia.Algorithms.IEdgeMap segmentMap)
    {
        graph = targetGraph;
        targetGraph.Clear();
        nodeMap = pointMap;
        edgeMap = segmentMap;
        Mode = 0;
        SweepAll(pointGeometry, segments);
        zaldaNia.Algorithms.IEdgeCursor edgeCursor = targetGraph.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
            zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
            SweepEntry entry = (SweepEntry)segmentMap.Get(edge);
            SegmentPair segment = entry.OriginalSegment;
            segmentMap.Set(edge, segment);
            edgeCursor.Next();
        }
    }

    /// <summary>
    /// For each event it finds the entries through the point and the nearest cell on each side,
    /// removes entries ending there, reverses the run still passing through, and inserts entries
    /// starting there. It then tests the two new neighbour pairs at the outer ends of that run for
    /// a crossing further ahead. In build mode node carries this event's node to the entries
    /// inserted after it; in record mode it stays null.
    /// </summary>
    public virtual void SweepAll(IPointGeometry pointGeometry, ICollection<object> segments)
    {
        geometry = pointGeometry;
        // Keyed by point, so an endpoint shared by several segments gets one vertex.
        RedBlackTreeMap events = new RedBlackTreeMap(pointGeometry.GetLexicographicComparer());
        SweepStatus status = new SweepStatus(this);
        InitializeSweep(segments, events, status);
        SweepEntry[] bounds = new SweepEntry[2];
        ObjectArrayList passing = new ObjectArrayList();
        zaldaNia.Algorithms.Node node = null;
        while (!events.IsEmpty())
        {
            object key = events.FirstKey();
            SweepVertex vertex = (SweepVertex)events[key];
            HomogeneousPoint point = vertex.Point;
            // AddCrossingVertex only adds points after the current one, so popping the smallest
            // key never skips a newly found crossing.
            events.RemoveKey(key);
            if (visitor != null)
            {
                visitor.Visit(vertex);
            }
            // passing gets every entry whose segment contains the point, chained entries included;
            // bounds gets the nearest cell head before and after that run.
            status.FindBoundingEntries(point, passing, bounds);
            int i;
            SweepEntry entry;
            if (Mode == 0)
            {
                // Each passing entry ends a piece here: an edge runs from this node to the node
                // where that entry was last seen, and the entry then continues from this node.
                node = graph.CreateNode();
                nodeMap.Set(node, point);
                for (i = 0; i < passing.Count; i++)
                {
                    entry = (SweepEntry)passing[i];
                    zaldaNia.Algorithms.Edge edge = graph.CreateEdge(node, node.FirstOutEdge, entry.Node, null, zaldaNia.Algorithms.GraphElementInsertion.Before, zaldaNia.Algorithms.GraphElementInsertion.Before);
                    edgeMap.Set(edge, entry);
                    entry.Node = node;
                }
            }
            // Entries ending here leave the status first, so the reversal below only touches
            // entries that go on past the point.
            for (int j = 0; j < vertex.IncomingEntries.Count; j++)
            {
                SweepEntry incoming = (SweepEntry)vertex.IncomingEntries[j];
                status.RemoveEntry(incoming);
            }
            // Segments through a common point lie in reverse order on the far side of it, so the
            // run through this point is flipped in place.
            status.ReverseEntriesAt(point);
            for (int j = 0; j < vertex.OutgoingEntries.Count; j++)
            {
                SweepEntry outgoing = (SweepEntry)vertex.OutgoingEntries[j];
                // Entries starting here remember this event's node, so in build mode their first
                // piece ends at it.
                outgoing.Node = node;
                status.InsertEntry(point, outgoing);
            }
            if (Mode == 1)
            {
                // After the starting entries are added, every ordered pair of the list is
                // recorded, each entry with itself included; three entries give nine Record calls.
                passing.AddAll(vertex.OutgoingEntries);
                for (int a = 0; a < passing.Count; a++)
                {
                    object first = passing[a];
                    for (int b = 0; b < passing.Count; b++)
                    {
                        object second = passing[b];
                        recorder.Record(first, second);
                    }
                }
            }
            // Only the two outer members of the run gained new neighbours. When the run is empty,
            // below is bounds[1] and above is bounds[0], so the two bounds are tested against each
            // other.
            SweepEntry below = status.NextEntry(bounds[0]);
            AddCrossingVertex(point, events, bounds[0], below);
            SweepEntry above = status.PreviousEntry(bounds[1]);
            AddCrossingVertex(point, events, above, bounds[1]);
        }
    }

    /// <summary>
    /// Adds a vertex for each distinct endpoint, orients each entry so its start precedes its end,
    /// and grows a shared square frame that holds every endpoint. The two frame entries go straight
    /// into the status with no events, so no end event removes them and they stay in the status for
    /// the whole sweep.
    /// </summary>
    private void InitializeSweep(ICollection<object> segments, RedBlackTreeMap events, SweepStatus status)
    {
        int index = 0;
        IComparer<object> xComparer = geometry.GetLexicographicComparer();
        double bound = 1.0;
        IToggleable iterator = CollectionExtensions.AsIterator<object>(segments);
        while (iterator.IsEnabled())
        {
            SegmentPair segment = (SegmentPair)iterator.GetValue();
            HomogeneousPoint start = segment.Source();
            HomogeneousPoint end = segment.Target();
            // Swapping makes the start the lexicographically smaller end, so the entry is inserted
            // at its first event and removed at its last.
            if (xComparer.Compare(start, end) > 0)
            {
                HomogeneousPoint swap = end;
                end = start;
                start = swap;
            }
            double startX = geometry.GetX(start);
            double startY = geometry.GetY(start);
            double endX = geometry.GetX(end);
            double endY = geometry.GetY(end);
            // Absolute values let one bound cover negative coordinates.
            if (startX < 0.0)
            {
                startX = -startX;
            }
            if (startY < 0.0)
            {
                startY = -startY;
            }
            if (endX < 0.0)
            {
                endX = -endX;
            }
            if (endY < 0.0)
            {
                endY = -endY;
            }
            // Doubles bound until all four absolute coordinates are strictly below it; bound
            // carries over between segments and never shrinks. For endpoints (0.5, -3) and (5.3,
            // 2) it goes 1, 2, 4, 8.
            while (true)
            {
                if (startX < bound)
                {
                    if (startY < bound && endX < bound && endY < bound)
                    {
                        break;
                    }
                }
                bound *= 2.0;
            }
            // A null lookup means no event exists yet at that point, so segments sharing an
            // endpoint share one vertex.
            SweepVertex startVertex = (SweepVertex)events[start];
            if (startVertex == null)
            {
                startVertex = new SweepVertex(start);
                events[start] = startVertex;
            }
            SweepVertex endVertex = (SweepVertex)events[end];
            if (endVertex == null)
            {
                endVertex = new SweepVertex(end);
                events[end] = endVertex;
            }
            // A zero-length segment still gets a vertex but no entry and uses no index.
            if (!start.Equals(end))
            {
                // index counts entries in input order; it orders chained entries and breaks ties
                // in EdgeSweepComparer, and the frame entries take the last two values.
                SweepEntry entry = new SweepEntry(this, start, end, segment, index++);
                startVertex.OutgoingEntries.Add(entry);
                endVertex.IncomingEntries.Add(entry);
            }
        }
        // Corners sit at plus or minus bound in both coordinates, so the frame lies strictly
        // outside every endpoint.
        HomogeneousPoint topLeft = geometry.CreatePoint(-bound, bound);
        HomogeneousPoint topRight = geometry.CreatePoint(bound, bound);
        HomogeneousPoint bottomLeft = geometry.CreatePoint(-bound, -bound);
        HomogeneousPoint bottomRight = geometry.CreatePoint(bound, -bound);
        SegmentPair topSegment = geometry.GetSegment(topLeft, topRight);
        SegmentPair bottomSegment = geometry.GetSegment(bottomLeft, bottomRight);
        SweepEntry topEntry = new SweepEntry(this, topLeft, topRight, topSegment, index++);
        SweepEntry bottomEntry = new SweepEntry(this, bottomLeft, bottomRight, bottomSegment, index++);
        status.InsertEntry(topLeft, topEntry);
        status.InsertEntry(bottomLeft, bottomEntry);
    }

    /// <summary>
    /// Adds an event at the intersection of two status neighbours when it lies after the sweep
    /// point and before the end of some entry in each chain. A crossing at or before the sweep
    /// point has already been passed. A crossing at or past every end of a chain falls on an
    /// existing end event. The ContainsKey check keeps an existing vertex, with its start and end
    /// lists, from being replaced.
    /// </summary>
    protected virtual void AddCrossingVertex(object sweepPoint, RedBlackTreeMap events, SweepEntry first, SweepEntry second)
    {
        HomogeneousPoint crossing = first.Segment.ComputeIntersection(second.Segment);
        if (crossing == null)
        {
            return;
        }
        if (geometry.GetLexicographicComparer().Compare(sweepPoint, crossing) < 0)
        {
            bool beforeFirstEnd = false;
            while (first != null)
            {
                if (geometry.GetLexicographicComparer().Compare(crossing, first.EndPoint) < 0)
                {
                    beforeFirstEnd = true;
                    break;
                }
                first = first.Next;
            }
            bool beforeSecondEnd = false;
            while (second != null)
            {
                if (geometry.GetLexicographicComparer().Compare(crossing, second.EndPoint) < 0)
                {
                    beforeSecondEnd = true;
                    break;
                }
                second = second.Next;
            }
            if (beforeFirstEnd & beforeSecondEnd && !events.ContainsKey(crossing))
            {
                // A crossing vertex has no starting or ending entries; at its event the entries
                // through it are found and reversed like any others.
                SweepVertex vertex = new SweepVertex(crossing);
                events[crossing] = vertex;
            }
        }
    }

    /// <summary>
    /// Holds the entries cut by the sweep in a YList with one cell per position. Entries that
    /// compare equal on insertion share a cell as a Next-linked chain in ascending Index, with the
    /// lowest one stored in the cell. Each entry's ListCell names the cell holding its chain;
    /// RemoveEntry and the neighbour lookups rely on it, so every move of a chain updates it.
    /// </summary>
    private class SweepStatus
    {
        private CrossingResolver owner;
        private zaldaNia.Algorithms.YList entries;
        private SweepPointComparer comparer;

        /// <summary>
        /// Walks every cell: upperCell ends as the last cell with positive side, lowerCell as the
        /// first with negative side. For sides +, +, 0, -, - the bounds are the second and fourth
        /// cells. A containing cell after a negative one throws.
        /// </summary>
        internal virtual void FindBoundingEntries(HomogeneousPoint point, ObjectArrayList passing, SweepEntry[] bounds)
        {
            passing.Clear();
            zaldaNia.Algorithms.ListCell cell = entries.FirstCell;
            zaldaNia.Algorithms.ListCell upperCell = null;
            zaldaNia.Algorithms.ListCell lowerCell = null;
            bool passed = false;
            while (cell != null)
            {
                SweepEntry entry = (SweepEntry)entries.GetInfo(cell);
                int side = owner.geometry.CompareSegment(entry.Segment, point);
                if (side > 0)
                {
                    upperCell = cell;
                }
                if (side == 0)
                {
                    if (passed)
                    {
                        throw new Exception("YStruct not correct on get !");
                    }
                    do
                    {
                        passing.Add(entry);
                        entry = entry.Next;
                    }
                    while (entry != null);
                }
                if (side < 0)
                {
                    if (!passed)
                    {
                        lowerCell = cell;
                    }
                    passed = true;
                }
                cell = entries.SuccCell(cell);
            }
            bounds[0] = (SweepEntry)entries.GetInfo(upperCell);
            bounds[1] = (SweepEntry)entries.GetInfo(lowerCell);
        }

        /// <summary>
        /// Places the entry with SweepPointComparer set to point: before the first cell that
        /// compares greater, into the chain of a cell that compares equal, or with a null reference
        /// cell when none does. A chain with indices 2, 5 and a new index 4 becomes 2, 4, 5; a new
        /// index 1 becomes the head stored in the cell.
        /// </summary>
        internal virtual void InsertEntry(HomogeneousPoint point, SweepEntry newEntry)
        {
            zaldaNia.Algorithms.ListCell cell = entries.FirstCell;
            comparer.SetSweepPoint(point);
            int result = -1;
            while (cell != null)
            {
                if (result >= 0)
                {
                    zaldaNia.Algorithms.ListCell appendedCell = entries.InsertAfter(newEntry, null);
                    newEntry.SetListCell(appendedCell);
                    return;
                }
                SweepEntry entry = (SweepEntry)entries.GetInfo(cell);
                result = comparer.Compare(newEntry, entry);
                if (result == 0)
                {
                    // Finds the last chain member with a smaller index; when there is none, the
                    // new entry takes over the cell and the old head follows it.
                    SweepEntry previous = null;
                    while (entry.GetIndex() < newEntry.GetIndex())
                    {
                        previous = entry;
                        entry = entry.Next;
                        if (entry == null)
                        {
                            break;
                        }
                    }
                    if (previous != null)
                    {
                        newEntry.SetNext(previous.Next);
                        previous.SetNext(newEntry);
                    }
                    else
                    {
                        entry = (SweepEntry)entries.GetInfo(cell);
                        newEntry.SetNext(entry);
                        entries.SetInfo(cell, newEntry);
                    }
                    newEntry.SetListCell(cell);
                    return;
                }
                if (result > 0)
                {
                    zaldaNia.Algorithms.ListCell insertedCell = entries.InsertBefore(newEntry, cell);
                    newEntry.SetListCell(insertedCell);
                    return;
                }
                cell = entries.SuccCell(cell);
            }
            zaldaNia.Algorithms.ListCell lastCell = entries.InsertAfter(newEntry, null);
            newEntry.SetListCell(lastCell);
        }

        /// <summary>
        /// Relies on removed.ListCell being current. A head with followers hands the cell to its
        /// Next, a lone head deletes the cell, and any other member is unlinked from its
        /// predecessor.
        /// </summary>
        internal virtual void RemoveEntry(SweepEntry removed)
        {
            SweepEntry entry = (SweepEntry)entries.GetInfo(removed.ListCell);
            if (entry == removed)
            {
                if (removed.Next == null)
                {
                    entries.RemoveCell(entry.ListCell);
                    return;
                }
                entries.SetInfo(removed.ListCell, removed.Next);
                return;
            }
            while (entry.Next != removed)
            {
                entry = entry.Next;
            }
            entry.Next = removed.Next;
        }

        /// <summary>
        /// Collects the cell heads whose segments contain the point; they must be consecutive or it
        /// throws, and chained entries move with their heads.
        /// </summary>
        internal virtual void ReverseEntriesAt(HomogeneousPoint point)
        {
            ObjectArrayList containing = new ObjectArrayList();
            zaldaNia.Algorithms.ListCell cell = entries.FirstCell;
            zaldaNia.Algorithms.ListCell lastContainingCell = null;
            bool leftRun = false;
            while (cell != null)
            {
                SweepEntry entry = (SweepEntry)entries.GetInfo(cell);
                if (entry.Segment.ContainsPoint(point))
                {
                    if (leftRun)
                    {
                        throw new Exception("YStruct not correct on swap !");
                    }
                    lastContainingCell = cell;
                    containing.Add(entry);
                }
                else if (lastContainingCell != null)
                {
                    leftRun = true;
                }
                cell = entries.SuccCell(cell);
            }
            ReverseEntries(containing);
        }

        /// <summary>
        /// Finds the first head's cell, then fills cells from there with the run from last to
        /// first, checking that each cell still holds the run's head in original order; [A, B, C]
        /// becomes [C, B, A]. ListCell is reset for every member of each moved chain.
        /// </summary>
        internal virtual void ReverseEntries(ObjectArrayList run)
        {
            if (run.Count == 0)
            {
                return;
            }
            zaldaNia.Algorithms.ListCell cell = entries.FirstCell;
            object first = run[0];
            while (entries.GetInfo(cell) != first)
            {
                cell = entries.SuccCell(cell);
            }
            for (int i = run.Count - 1; i >= 0; i--)
            {
                if (!entries.GetInfo(cell).Equals(run[run.Count - 1 - i]))
                {
                    throw new Exception("Cannot swap segments");
                }
                SweepEntry entry = (SweepEntry)run[i];
                entries.SetInfo(cell, entry);
                do
                {
                    entry.SetListCell(cell);
                    entry = entry.Next;
                }
                while (entry != null);
                cell = entries.SuccCell(cell);
            }
        }

        /// <summary>
        /// Returns the head of the following cell, or null after the last cell.
        /// </summary>
        internal virtual SweepEntry NextEntry(SweepEntry entry)
        {
            zaldaNia.Algorithms.ListCell cell = entries.SuccCell(entry.ListCell);
            if (cell == null)
            {
                return null;
            }
            return (SweepEntry)entries.GetInfo(cell);
        }

        internal virtual SweepEntry PreviousEntry(SweepEntry entry)
        {
            // Same as NextEntry, looking at the preceding cell.
            zaldaNia.Algorithms.ListCell cell = entries.PredCell(entry.ListCell);
            if (cell == null)
            {
                return null;
            }
            return (SweepEntry)entries.GetInfo(cell);
        }

        public SweepStatus(CrossingResolver resolver)
        {
            owner = resolver;
            entries = new zaldaNia.Algorithms.YList();
            comparer = new SweepPointComparer(owner);
        }
    }

    /// <summary>
    /// Reverses the geometry's segment order by swapping the arguments; the same object compares as
    /// 0 without consulting it.
    /// </summary>
    internal class DescendingSegmentComparer : IComparer<object>, Comparer.IOrderedComparer
    {
        private CrossingResolver owner;
        internal IComparer<object> InnerComparer;

        public virtual int Compare(object edge1, object edge2)
        {
            if (edge1 == edge2)
            {
                return 0;
            }
            SweepEntry first = (SweepEntry)edge1;
            SweepEntry second = (SweepEntry)edge2;
            return this.InnerComparer.Compare(second.Segment, first.Segment);
        }

        public DescendingSegmentComparer(CrossingResolver resolver)
        {
            owner = resolver;
            InnerComparer = owner.geometry.GetSegmentComparer();
        }
    }

    /// <summary>
    /// Like DescendingSegmentComparer, but keeps the geometry comparer's own order.
    /// </summary>
    internal class AscendingSegmentComparer : IComparer<object>, Comparer.IOrderedComparer
    {
        private CrossingResolver owner;
        internal IComparer<object> InnerComparer;

        public virtual int Compare(object edge1, object edge2)
        {
            if (edge1 == edge2)
            {
                return 0;
            }
            SweepEntry first = (SweepEntry)edge1;
            SweepEntry second = (SweepEntry)edge2;
            return this.InnerComparer.Compare(first.Segment, second.Segment);
        }

        public AscendingSegmentComparer(CrossingResolver resolver)
        {
            owner = resolver;
            InnerComparer = owner.geometry.GetSegmentComparer();
        }
    }

    /// <summary>
    /// One piece of an input segment in the status. StartPoint precedes EndPoint lexicographically,
    /// Segment is built from them, and OriginalSegment is passed through for callers.
    /// </summary>
    public class SweepEntry
    {
        private CrossingResolver owner;
        /// <summary>
        /// In build mode, the node of the last event on this entry; the next event on it draws an
        /// edge back to this node.
        /// </summary>
        internal zaldaNia.Algorithms.Node Node;
        internal zaldaNia.Algorithms.ListCell ListCell;
        internal HomogeneousPoint StartPoint;
        internal HomogeneousPoint EndPoint;
        internal SegmentPair OriginalSegment;
        internal int Index;
        internal SegmentPair Segment;
        /// <summary>
        /// Following entry in the same status chain, with a higher Index; null at the chain's end.
        /// </summary>
        internal SweepEntry Next;

        public SweepEntry(CrossingResolver resolver, HomogeneousPoint start, HomogeneousPoint end, SegmentPair originalSegment, int index)
        {
            owner = resolver;
            StartPoint = start;
            EndPoint = end;
            Index = index;
            OriginalSegment = originalSegment;
            Segment = owner.geometry.GetSegment(StartPoint, EndPoint);
            Next = null;
        }

        internal virtual void SetNext(SweepEntry next)
        {
            Next = next;
        }

        public virtual SweepEntry GetNext()
        {
            return Next;
        }

        public virtual object GetStartPoint()
        {
            return StartPoint;
        }

        public virtual object GetEndPoint()
        {
            return EndPoint;
        }

        public virtual bool HasNext()
        {
            return Next != null;
        }

        internal virtual void SetListCell(zaldaNia.Algorithms.ListCell cell)
        {
            ListCell = cell;
        }

        public override string ToString()
        {
            return StartPoint + " " + EndPoint;
        }

        /// <summary>
        /// True when the input segment was not flipped in InitializeSweep.
        /// </summary>
        public virtual bool StartsOriginal()
        {
            return StartPoint.Equals(OriginalSegment.Source());
        }

        internal virtual int GetIndex()
        {
            return Index;
        }
    }

    /// <summary>
    /// Compares an entry being inserted at the sweep point. Only the other entry's line and the
    /// sweep point are tested, and a nonzero orientation is negated and returned. Only when the
    /// point lies on that line does DescendingSegmentComparer decide, and a 0 there puts both
    /// entries in one chain.
    /// </summary>
    internal class SweepPointComparer : IComparer<object>, Comparer.IOrderedComparer
    {
        private CrossingResolver owner;
        internal HomogeneousPoint SweepPoint;
        internal IComparer<object> FallbackComparer;

        internal SweepPointComparer(CrossingResolver resolver)
        {
            owner = resolver;
            FallbackComparer = new DescendingSegmentComparer(owner);
        }

        /// <summary>
        /// Must be called before each insertion, since Compare reads this point.
        /// </summary>
        internal virtual void SetSweepPoint(HomogeneousPoint point)
        {
            SweepPoint = point;
        }

        public virtual int Compare(object edge1, object edge2)
        {
            SweepEntry first = (SweepEntry)edge1;
            SweepEntry second = (SweepEntry)edge2;
            int side = owner.geometry.CompareTriple(second.StartPoint, second.EndPoint, SweepPoint);
            if (side != 0)
            {
                return -side;
            }
            return FallbackComparer.Compare(first, second);
        }
    }

    /// <summary>
    /// Sorts graph edges by the SweepEntry each maps to, in descending segment order; ties go by
    /// index with the arguments swapped, reversing a plain index comparison. The entries must still
    /// be in the map while sorting.
    /// </summary>
    internal class EdgeSweepComparer : IComparer<object>, Comparer.IOrderedComparer
    {
        private zaldaNia.Algorithms.IEdgeMap edgeMap;
        private CrossingResolver owner;
        private DescendingSegmentComparer segmentComparer;

        public EdgeSweepComparer(CrossingResolver resolver, zaldaNia.Algorithms.IEdgeMap entryMap)
        {
            owner = resolver;
            edgeMap = entryMap;
            segmentComparer = new DescendingSegmentComparer(owner);
        }

        public virtual int Compare(object edge1, object edge2)
        {
            if (edge1 == edge2)
            {
                return 0;
            }
            int result = segmentComparer.Compare(edgeMap.Get(edge1), edgeMap.Get(edge2));
            if (result != 0)
            {
                return result;
            }
            SweepEntry first = (SweepEntry)edgeMap.Get(edge1);
            return Comparer.CompareInts(((SweepEntry)edgeMap.Get(edge2)).GetIndex(), first.GetIndex());
        }
    }

    /// <summary>
    /// Event at one point: OutgoingEntries start there and IncomingEntries end there; both stay
    /// empty for crossing events.
    /// </summary>
    public class SweepVertex
    {
        public ObjectArrayList OutgoingEntries;
        public ObjectArrayList IncomingEntries;
        internal HomogeneousPoint Point;

        public SweepVertex(HomogeneousPoint point)
        {
            Point = point;
            OutgoingEntries = new ObjectArrayList();
            IncomingEntries = new ObjectArrayList();
        }

        public virtual object GetPoint()
        {
            return Point;
        }

        public override string ToString()
        {
            return Point.ToString();
        }
    }
}
