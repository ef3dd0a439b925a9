/*
 * Provides support code for orthogonal edge routing: helpers that read and reshape an edge's port
 * candidates, a layout stage that limits routing to a region around the affected elements, and
 * segment objects that keep neighbor links and sorted per-edge coordinates. PortCandidateHelper
 * reads candidate collections from the graph's data providers, turns port constraints into
 * candidates and, for self-loops, reduces each end to one candidate so that the two ends use
 * disjoint sides. RegionRoutingStage finds an OrthogonalEdgeRouter in its stage chain, hides
 * everything that lies outside an enlarged box around the affected elements, surrounds that box
 * with four temporary nodes, runs the core layout and then restores the graph. RoutingPatch holds
 * a box spanned by a start and an end point plus an orientation flag. OrthogonalSegment adds links
 * to adjacent segments at each end, bounds, costs and a coordinate-sorted list of edge entries.
 */
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Router;

internal static class PortCandidateHelper
{
    /// <summary>
    /// The source flag selects the source-side or the target-side data provider key. The method
    /// returns null when the graph has no such provider. Otherwise it returns the provider's value
    /// for the edge, cast to IEnumerable, and that value may itself be null.
    /// </summary>
    public static IEnumerable GetPortCandidateCollection(Graph graph, Edge edge, bool source)
    {
        object key = source ? PortCandidate.SourcePortCandidateCollectionDpKey : PortCandidate.TargetPortCandidateCollectionDpKey;
        IDataProvider dataProvider = graph.GetDataProvider(key);
        if (dataProvider == null)
        {
            return null;
        }
        return (IEnumerable)dataProvider.Get(edge);
    }

    /// <summary>
    /// Reads the same provider as GetPortCandidateCollection but copies the values into a new
    /// ObjectArrayList, so the caller can change the result without touching the provider's data.
    /// It returns null when the provider is missing or when AsEnumerable yields null.
    /// </summary>
    public static System.Collections.Generic.ICollection<object> GetPortCandidateList(Graph graph, Edge edge, bool source)
    {
        object key = source ? PortCandidate.SourcePortCandidateCollectionDpKey : PortCandidate.TargetPortCandidateCollectionDpKey;
        IDataProvider dataProvider = graph.GetDataProvider(key);
        if (dataProvider != null)
        {
            IEnumerable ie = ReadOnlyCollections.AsEnumerable(dataProvider.Get(edge));
            if (ie != null)
            {
                return new ObjectArrayList(ie);
            }
        }
        return null;
    }

    /// <summary>
    /// For a self-loop, reduces each candidate collection to a single candidate, and if both
    /// candidates allow a common side, splits the sides so that the two ends share none. Only the
    /// first candidate of each collection is kept, with its offsets (when fixed) and its cost.
    /// Non-self-loop edges return at once and their collections are left unchanged.
    /// </summary>
    public static void ResolveSelfLoopPorts(LayoutGraph graph, Edge edge, System.Collections.Generic.ICollection<object> sourceCandidates, System.Collections.Generic.ICollection<object> targetCandidates)
    {
        if (!edge.SelfLoop)
        {
            return;
        }
        // A null collection is replaced by a fresh local list, so the rest of the method can
        // always read from a collection and write to it.
        if (sourceCandidates == null)
        {
            sourceCandidates = new ObjectArrayList(1);
        }
        PortCandidate portCandidate;
        // With no candidate given, the end is treated as free in every direction
        // (PortDirections.Any) before the two ends are compared.
        if (CollectionExtensions.IsEmptyCollection<object>(sourceCandidates))
        {
            portCandidate = PortCandidate.CreateCandidate(PortDirections.Any);
        }
        else
        {
            portCandidate = (PortCandidate)CollectionExtensions.AsIterator<object>(sourceCandidates).GetValue();
        }
        if (targetCandidates == null)
        {
            targetCandidates = new ObjectArrayList(1);
        }
        PortCandidate portCandidate2;
        if (CollectionExtensions.IsEmptyCollection<object>(targetCandidates))
        {
            portCandidate2 = PortCandidate.CreateCandidate(PortDirections.Any);
        }
        else
        {
            portCandidate2 = (PortCandidate)CollectionExtensions.AsIterator<object>(targetCandidates).GetValue();
        }
        // The two candidates only need to be changed when some direction is allowed at both ends.
        // Otherwise both are stored back unchanged.
        if (SharesDirection(portCandidate, portCandidate2))
        {
            // The sides become four flags indexed 0..3 (see ToDirectionFlags). The split works on
            // this array form and is converted back to a mask by ToDirectionMask.
            bool[] array = ToDirectionFlags((int)portCandidate.Direction);
            bool[] array2 = ToDirectionFlags((int)portCandidate2.Direction);
            // The end that allows more sides gives up the shared ones. On a tie, the target end
            // gives them up (the else branch).
            if (CountSet(array) > CountSet(array2))
            {
                for (int i = 0; i < array2.Length; i++)
                {
                    if (array[i] && array2[i])
                    {
                        array[i] = false;
                    }
                }
                if (CountSet(array) == 0)
                {
                    int j;
                    for (j = 0; j < array2.Length; j++)
                    {
                        if (array2[j])
                        {
                            int num = (array2.Length + j - 1) % array2.Length;
                            array[num] = true;
                            array2[num] = false;
                            break;
                        }
                    }
                }
            }
            else
            {
                // The target end gives up every side that the source also allows. Example: source
                // flags {0,1,2} and target flags {0,1,2} have equal counts, so the target ends up
                // empty and the fallback below runs.
                for (int k = 0; k < array.Length; k++)
                {
                    if (array[k] && array2[k])
                    {
                        array2[k] = false;
                    }
                }
                // The target end lost all its sides, so it gets index l+1 modulo 4, where l is the
                // source's first set flag, and the source drops that index. Example: source
                // {0,1,2,3} and target emptied gives l = 0, so the target gets {1} and the source
                // keeps {0,2,3}. Example: source {0} and target emptied gives a target of {1} and
                // a source of {0}.
                if (CountSet(array2) == 0)
                {
                    int l;
                    for (l = 0; l < array.Length; l++)
                    {
                        if (array[l])
                        {
                            int num2 = (l + 1) % array.Length;
                            array2[num2] = true;
                            array[num2] = false;
                            break;
                        }
                    }
                }
            }
            // The candidates are rebuilt rather than changed in place: WithDirection creates new
            // instances with the reduced masks.
            portCandidate = WithDirection(portCandidate, ToDirectionMask(array));
            portCandidate2 = WithDirection(portCandidate2, ToDirectionMask(array2));
        }
        // The caller's collections are emptied and refilled, so any extra candidates beyond the
        // first are dropped.
        sourceCandidates.Clear();
        sourceCandidates.Add(portCandidate);
        targetCandidates.Clear();
        targetCandidates.Add(portCandidate2);
    }

    /// <summary>
    /// Inverse of ToDirectionFlags. Indexes 0, 1, 2 and 3 map to bits 1, 4, 2 and 8, so the index
    /// order is not the bit order. Example: flags {T,F,T,F} give 1|2 = 3.
    /// </summary>
    private static int ToDirectionMask(bool[] sides)
    {
        int num = 0;
        if (sides[0])
        {
            num |= 1;
        }
        if (sides[1])
        {
            num |= 4;
        }
        if (sides[2])
        {
            num |= 2;
        }
        if (sides[3])
        {
            num |= 8;
        }
        return num;
    }

    /// <summary>
    /// Spreads the four direction bits onto indexes 0..3 in the order 1, 4, 2, 8. The self-loop
    /// fallbacks treat this index order as a cycle when they pick the next side with a modulo step.
    /// Other bits are ignored.
    /// </summary>
    private static bool[] ToDirectionFlags(int directions)
    {
        bool[] array = new bool[4];
        if ((directions & 1) != 0)
        {
            array[0] = true;
        }
        if ((directions & 4) != 0)
        {
            array[1] = true;
        }
        if ((directions & 2) != 0)
        {
            array[2] = true;
        }
        if ((directions & 8) != 0)
        {
            array[3] = true;
        }
        return array;
    }

    private static int CountSet(bool[] flags)
    {
        int num = 0;
        for (int i = 0; i < flags.Length; i++)
        {
            if (flags[i])
            {
                num++;
            }
        }
        return num;
    }

    /// <summary>
    /// True when at least one of North, South, East and West is allowed by both candidates.
    /// </summary>
    private static bool SharesDirection(PortCandidate first, PortCandidate second)
    {
        if (first.IsInDirection(PortDirections.North) && second.IsInDirection(PortDirections.North) || (first.IsInDirection(PortDirections.South) && second.IsInDirection(PortDirections.South) || first.IsInDirection(PortDirections.East) && second.IsInDirection(PortDirections.East)))
        {
            return true;
        }
        return first.IsInDirection(PortDirections.West) && second.IsInDirection(PortDirections.West);
    }

    /// <summary>
    /// Keeps the cost. A fixed candidate also keeps its X and Y offsets, while a free one is
    /// recreated without offsets, so only the allowed directions change.
    /// </summary>
    private static PortCandidate WithDirection(PortCandidate candidate, int directions)
    {
        if (candidate.Fixed)
        {
            return PortCandidate.CreateCandidate(candidate.XOffset, candidate.YOffset, (PortDirections)directions, candidate.Cost);
        }
        return PortCandidate.CreateCandidate((PortDirections)directions, candidate.Cost);
    }

    /// <summary>
    /// Adds to the collection one candidate derived from the edge's source or target port
    /// constraint, and returns that collection. With no constraint, the collection is returned as
    /// given, which may be null.
    /// </summary>
    public static System.Collections.Generic.ICollection<object> AddPortConstraintCandidate(LayoutGraph graph, Edge edge, System.Collections.Generic.ICollection<object> candidates, bool source)
    {
        PortConstraint portConstraint;
        YPoint ypoint;
        if (source)
        {
            portConstraint = PortConstraint.GetSPC(graph, edge);
            ypoint = graph.GetEdgeLayout(edge).SourcePoint;
        }
        else
        {
            portConstraint = PortConstraint.GetTPC(graph, edge);
            ypoint = graph.GetEdgeLayout(edge).TargetPoint;
        }
        if (portConstraint != null)
        {
            PortCandidate portCandidate = PortCandidate.CreateCandidate(portConstraint);
            // A strong constraint becomes a fixed candidate at the edge layout's current end
            // point, with the constraint's direction and a cost of 0. A weak one keeps only the
            // direction-based candidate.
            if (portConstraint.Strong)
            {
                ypoint = (source ? graph.GetEdgeLayout(edge).SourcePoint : graph.GetEdgeLayout(edge).TargetPoint);
                portCandidate = PortCandidate.CreateCandidate(ypoint.X, ypoint.Y, portCandidate.Direction, 0d);
            }
            // The list is created only when a candidate must be added. The caller has to use the
            // return value, because a null argument cannot be filled in place.
            if (candidates == null)
            {
                candidates = new ObjectArrayList(1);
            }
            candidates.Add(portCandidate);
        }
        return candidates;
    }
}

/// <summary>
/// Layout stage that runs its core layout either on the whole graph or, for partial routing on
/// large graphs, only on a clipped region around the affected elements.
/// </summary>
internal class RegionRoutingStage : LayoutStageBase
{
    /// <summary>
    /// Threshold on node count plus edge count. Below it the region technique is skipped (see
    /// ShouldUseRegion).
    /// </summary>
    private int minimumGraphSize = 200;

    public RegionRoutingStage(ILayoutAlgorithm coreLayout) : base(null)
    {
        CoreLayout = coreLayout;
    }

    /// <summary>
    /// Requires an OrthogonalEdgeRouter somewhere in the stage chain, and throws otherwise. Small
    /// graphs and RouteAllEdges scope go straight to the core layout. In the region case the graph
    /// is changed temporarily and restored at the end, in reverse order: frame nodes are removed
    /// first, then hidden elements are unhidden.
    /// </summary>
    public override void ApplyLayout(LayoutGraph graph)
    {
        OrthogonalEdgeRouter router = GetOrthogonalRouter();
        if (router == null)
        {
            throw new System.InvalidOperationException("No OrthogonalEdgeRouter in coreLayouter");
        }
        if (!ShouldUseRegion(graph, router))
        {
            CoreLayout.ApplyLayout(graph);
            return;
        }
        // Collects the nodes that the region must cover. A node can be added more than once, which
        // does not change the bounding box.
        NodeList nodeList = new NodeList();
        // For affected nodes, each marked node and all its neighbors are included, so the edges at
        // those nodes have both ends inside the region.
        if (router.RoutingScope == Scope.RouteEdgesAtAffectedNodes)
        {
            IDataProvider dataProvider = graph.GetDataProvider(router.AffectedNodesKey());
            if (dataProvider != null)
            {
                INodeCursor nodeCursor = graph.GetNodeCursor();
                while (nodeCursor.Ok)
                {
                    if (dataProvider.GetBool(nodeCursor.Node))
                    {
                        nodeList.Add(nodeCursor.Node);
                        INodeCursor neighborCursor = nodeCursor.Node.GetNeighborCursor();
                        while (neighborCursor.Ok)
                        {
                            nodeList.Add(neighborCursor.Node);
                            neighborCursor.Next();
                        }
                    }
                    nodeCursor.Next();
                }
            }
        }
        else if (router.RoutingScope == Scope.RouteAffectedEdges)
        {
            // For affected edges, only the endpoints of each marked edge are included.
            IDataProvider dataProvider2 = graph.GetDataProvider(router.AffectedEdgesKey());
            if (dataProvider2 != null)
            {
                IEdgeCursor edgeCursor = graph.GetEdgeCursor();
                while (edgeCursor.Ok)
                {
                    if (dataProvider2.GetBool(edgeCursor.Edge))
                    {
                        nodeList.Add(edgeCursor.Edge.Source);
                        nodeList.Add(edgeCursor.Edge.Target);
                    }
                    edgeCursor.Next();
                }
            }
        }
        Rectangle2D boundingBox = LayoutGraphUtilities.GetBoundingBox(graph, nodeList.Nodes());
        // The margin is five minimum-distance units, but never less than 50. Example: 4 units give
        // max(20, 50) = 50, while 20 units give 100. The box grows by this margin on every side,
        // so its width and height each grow by twice the margin.
        double num = System.Math.Max(5 * router.MinimumDistanceUnits, 50);
        boundingBox.SetFrame(boundingBox.X - num, boundingBox.Y - num, boundingBox.Width + 2d * num, boundingBox.Height + 2d * num);
        // Hides each edge whose path misses the enlarged box, and records the endpoints of every
        // edge that it keeps.
        LayoutGraphHider layoutGraphHider = new LayoutGraphHider(graph);
        IObjectSet touchedNodes = new HashSet();
        IEdgeCursor edgeCursor2 = graph.GetEdgeCursor();
        while (edgeCursor2.Ok)
        {
            Edge edge = edgeCursor2.Edge;
            if (LayoutGraphUtilities.PathIntersectsRect(graph, edge, boundingBox))
            {
                touchedNodes.TryAdd(edge.Source);
                touchedNodes.TryAdd(edge.Target);
            }
            else
            {
                layoutGraphHider.Hide(edge);
            }
            edgeCursor2.Next();
        }
        // A node stays visible if it overlaps the box or if it is an endpoint of a kept edge, so
        // every visible edge keeps both of its endpoints.
        INodeCursor nodeCursor2 = graph.GetNodeCursor();
        while (nodeCursor2.Ok)
        {
            Node node = nodeCursor2.Node;
            INodeLayout layout = graph.GetLayout(node);
            if (!boundingBox.Intersects(layout.X, layout.Y, layout.Width, layout.Height) && !touchedNodes.Contains(node))
            {
                layoutGraphHider.Hide(node);
            }
            nodeCursor2.Next();
        }
        // Four 10-unit-thick nodes form a closed frame just outside the box: left and right bars
        // at X-10 and X+Width with height Height+20, and top and bottom bars at Y-10 and Y+Height
        // with width Width+20. The router therefore sees the region bounded on all four sides.
        Node node2 = graph.CreateNode();
        graph.SetSize(node2, 10d, 20d + boundingBox.Height);
        graph.SetLocation(node2, boundingBox.X - 10d, boundingBox.Y - 10d);
        Node node3 = graph.CreateNode();
        graph.SetSize(node3, 10d, 20d + boundingBox.Height);
        graph.SetLocation(node3, boundingBox.X + boundingBox.Width, boundingBox.Y - 10d);
        Node node4 = graph.CreateNode();
        graph.SetSize(node4, 20d + boundingBox.Width, 10d);
        graph.SetLocation(node4, boundingBox.X - 10d, boundingBox.Y - 10d);
        Node node5 = graph.CreateNode();
        graph.SetSize(node5, 20d + boundingBox.Width, 10d);
        graph.SetLocation(node5, boundingBox.X - 10d, boundingBox.Y + boundingBox.Height);
        // The core layout runs only on the visible subgraph plus the frame.
        CoreLayout.ApplyLayout(graph);
        // The frame nodes are removed before UnhideAll, so they never coexist with the restored
        // elements.
        graph.RemoveNode(node2);
        graph.RemoveNode(node3);
        graph.RemoveNode(node4);
        graph.RemoveNode(node5);
        layoutGraphHider.UnhideAll();
    }

    public virtual int GetMinimumGraphSize()
    {
        return this.minimumGraphSize;
    }

    public virtual void SetMinimumGraphSize(int value)
    {
        this.minimumGraphSize = value;
    }

    /// <summary>
    /// Walks down the CoreLayout chain and returns the first OrthogonalEdgeRouter it finds. The
    /// walk continues only while the current algorithm is an ILayoutStage, so the walk stops at the
    /// first algorithm that is not a stage, and it returns null if no router was found by then.
    /// </summary>
    internal virtual OrthogonalEdgeRouter GetOrthogonalRouter()
    {
        ILayoutAlgorithm iLayoutAlgorithm = CoreLayout;
        while (iLayoutAlgorithm is ILayoutStage)
        {
            if (iLayoutAlgorithm is OrthogonalEdgeRouter)
            {
                return (OrthogonalEdgeRouter)iLayoutAlgorithm;
            }
            iLayoutAlgorithm = ((ILayoutStage)iLayoutAlgorithm).CoreLayout;
        }
        return null;
    }

    /// <summary>
    /// The region technique applies only to partial scopes on graphs with at least
    /// GetMinimumGraphSize() nodes plus edges. Example: 80 nodes and 100 edges give 180, which is
    /// below the default of 200, so the whole graph is laid out.
    /// </summary>
    internal virtual bool ShouldUseRegion(LayoutGraph graph, OrthogonalEdgeRouter router)
    {
        if (router.RoutingScope == Scope.RouteAllEdges)
        {
            return false;
        }
        if (graph.N + graph.E < this.GetMinimumGraphSize())
        {
            return false;
        }
        return true;
    }
}

/// <summary>
/// RoutingPatch extended with links to adjacent segments at the start and end, a locked flag, lower
/// and upper bounds, costs, an index and a list of edge coordinates kept sorted by value.
/// </summary>
internal class OrthogonalSegment : RoutingPatch
{
    private int index;
    /// <summary>
    /// Stays null until the first in-range coordinate is added. HasEdgeCoordinates reports whether
    /// that has happened.
    /// </summary>
    protected YList edgeCoordinates;
    /// <summary>
    /// Segments adjacent at this segment's start. ReplaceSegment expects each of them to list this
    /// segment in its endSegments, and the reverse holds for endSegments.
    /// </summary>
    public YList startSegments;
    public YList endSegments;
    protected bool isLocked;
    protected double lowerBound;
    protected double upperBound;
    protected double startCost;
    protected double endCost;
    public YList startNeighbors;
    public YList endNeighbors;

    public OrthogonalSegment(double x1, double y1, double x2, double y2, bool vertical) : base(x1, y1, x2, y2, vertical)
    {
        startSegments = new YList();
        endSegments = new YList();
    }

    public virtual bool GetIsLocked()
    {
        return this.isLocked;
    }

    public virtual void SetIsLocked(bool value)
    {
        this.isLocked = value;
    }

    public virtual double GetLowerBound()
    {
        return this.lowerBound;
    }

    public virtual void SetLowerBound(double value)
    {
        this.lowerBound = value;
    }

    public virtual double GetUpperBound()
    {
        return this.upperBound;
    }

    public virtual void SetUpperBound(double value)
    {
        this.upperBound = value;
    }

    public virtual void SetStartNeighbors(YList value)
    {
        this.startNeighbors = value;
    }

    public virtual void SetEndNeighbors(YList value)
    {
        this.endNeighbors = value;
    }

    public virtual double GetStartCost()
    {
        return this.startCost;
    }

    public virtual void SetStartCost(double value)
    {
        this.startCost = value;
    }

    public virtual double GetEndCost()
    {
        return this.endCost;
    }

    public virtual void SetEndCost(double value)
    {
        this.endCost = value;
    }

    public virtual int GetIndex()
    {
        return this.index;
    }

    public virtual void SetIndex(int value)
    {
        this.index = value;
    }

    public virtual YList GetEdgeCoordinates()
    {
        return this.edgeCoordinates;
    }

    public virtual bool HasEdgeCoordinates()
    {
        return this.edgeCoordinates != null;
    }

    /// <summary>
    /// Appends the given segments to the start or end list through YList.Splice.
    /// </summary>
    public virtual void SpliceSegments(bool atStart, YList segments)
    {
        if (atStart)
        {
            this.startSegments.Splice(segments);
            return;
        }
        this.endSegments.Splice(segments);
    }

    public virtual void AddSegment(bool atStart, OrthogonalSegment segment)
    {
        if (atStart)
        {
            this.startSegments.Add(segment);
            return;
        }
        this.endSegments.Add(segment);
    }

    /// <summary>
    /// Removes only the first reference-equal occurrence from the chosen end list. Other
    /// occurrences stay.
    /// </summary>
    public virtual void RemoveSegment(bool atStart, OrthogonalSegment segment)
    {
        YList yList = atStart ? this.startSegments : this.endSegments;
        ICursor cursor = yList.Cursor();
        while (cursor.Ok)
        {
            if (object.ReferenceEquals(segment, cursor.Current))
            {
                yList.RemoveAt(cursor);
                return;
            }
            cursor.Next();
        }
    }

    public virtual void ClearSegments(bool atStart)
    {
        YList yList = atStart ? this.startSegments : this.endSegments;
        yList.Clear();
    }

    /// <summary>
    /// Updates the neighbors' back references, not this segment's own lists. For each neighbor at
    /// the chosen end, its opposite-end list is searched for this segment. With a null replacement
    /// those entries are removed, and otherwise they are pointed at the replacement.
    /// </summary>
    public virtual void ReplaceSegment(bool atStart, OrthogonalSegment replacement)
    {
        YList yList = atStart ? this.startSegments : this.endSegments;
        if (replacement == null)
        {
            ICursor cursor = yList.Cursor();
            while (cursor.Ok)
            {
                OrthogonalSegment neighbor = (OrthogonalSegment)cursor.Current;
                YList yList2 = atStart ? neighbor.endSegments : neighbor.startSegments;
                ICursor cursor2 = yList2.Cursor();
                while (cursor2.Ok)
                {
                    OrthogonalSegment other = (OrthogonalSegment)cursor2.Current;
                    if (object.ReferenceEquals(this, other))
                    {
                        yList2.RemoveAt(cursor2);
                    }
                    cursor2.Next();
                }
                cursor.Next();
            }
            return;
        }
        // Walks the neighbor's list cell by cell and uses SetInfo to swap the stored reference in
        // place, which keeps the neighbor's list order.
        ICursor cursor3 = yList.Cursor();
        while (cursor3.Ok)
        {
            OrthogonalSegment neighbor2 = (OrthogonalSegment)cursor3.Current;
            YList yList3 = atStart ? neighbor2.endSegments : neighbor2.startSegments;
            ListCell listCell = yList3.FirstCell;
            while (listCell != null)
            {
                if (object.ReferenceEquals(this, (OrthogonalSegment)listCell.Info))
                {
                    yList3.SetInfo(listCell, replacement);
                }
                listCell = yList3.SuccCell(listCell);
            }
            cursor3.Next();
        }
    }

    /// <summary>
    /// Adds an entry only when the coordinate lies in [start, end] of this segment, and ignores it
    /// otherwise. The list stays sorted ascending, and a new entry goes after all existing entries
    /// with an equal coordinate, so equal values keep their insertion order.
    /// </summary>
    public virtual void AddEdgeCoordinate(Edge edge, double coordinate, sbyte side, bool sourceEnd)
    {
        if (!(coordinate < this.GetStartCoordinate()) && coordinate <= this.GetEndCoordinate())
        {
            OrthogonalSegment.EdgeCoordinateEntry entry = null;
            if (this.edgeCoordinates == null)
            {
                this.edgeCoordinates = new YList();
                entry = new OrthogonalSegment.EdgeCoordinateEntry(edge, coordinate, side, sourceEnd);
                this.edgeCoordinates.Add(entry);
            }
            else
            {
                bool flag = false;
                ListCell listCell = this.edgeCoordinates.FirstCell;
                while (listCell != null)
                {
                    if (flag)
                    {
                        break;
                    }
                    // Moves past every entry whose coordinate is less than or equal to the new
                    // one, and inserts before the first larger entry. Example: with 1, 3, 3, 5, a
                    // new 3 goes between the second 3 and 5.
                    if (((OrthogonalSegment.EdgeCoordinateEntry)listCell.Info).coordinate <= coordinate)
                    {
                        listCell = this.edgeCoordinates.SuccCell(listCell);
                    }
                    else
                    {
                        entry = new OrthogonalSegment.EdgeCoordinateEntry(edge, coordinate, side, sourceEnd);
                        listCell = this.edgeCoordinates.InsertBefore(entry, listCell);
                        flag = true;
                    }
                }
                // No larger entry was found, so the new entry goes at the end.
                if (!flag)
                {
                    entry = new OrthogonalSegment.EdgeCoordinateEntry(edge, coordinate, side, sourceEnd);
                    this.edgeCoordinates.Add(entry);
                }
            }
            return;
        }
    }

    /// <summary>
    /// Inserts an existing entry object in sorted position within [start, end], and ignores it
    /// outside that range. An entry for the same edge and end at an equal coordinate is not added
    /// twice.
    /// </summary>
    public virtual void InsertEdgeCoordinate(OrthogonalSegment.EdgeCoordinateEntry newEntry)
    {
        if (!(newEntry.coordinate < this.GetStartCoordinate()) && newEntry.coordinate <= this.GetEndCoordinate())
        {
            if (this.edgeCoordinates == null)
            {
                this.edgeCoordinates = new YList();
                this.edgeCoordinates.Add(newEntry);
            }
            else
            {
                bool flag = false;
                ListCell listCell = this.edgeCoordinates.FirstCell;
                while (listCell != null)
                {
                    if (flag)
                    {
                        break;
                    }
                    double current = ((OrthogonalSegment.EdgeCoordinateEntry)listCell.Info).coordinate;
                    // Example: with 1, 3, 3, 5, inserting 3 for a different edge passes 1 and both
                    // 3s, then lands before 5. For the same edge and end, the first 3 stops the
                    // loop without inserting.
                    if (current < newEntry.coordinate)
                    {
                        listCell = this.edgeCoordinates.SuccCell(listCell);
                    }
                    else if (current > newEntry.coordinate)
                    {
                        listCell = this.edgeCoordinates.InsertBefore(newEntry, listCell);
                        flag = true;
                    }
                    else
                    {
                        OrthogonalSegment.EdgeCoordinateEntry existing = (OrthogonalSegment.EdgeCoordinateEntry)listCell.Info;
                        if (object.ReferenceEquals(existing.edge, newEntry.edge) && existing.isSourceEnd == newEntry.isSourceEnd)
                        {
                            flag = true;
                        }
                        else
                        {
                            listCell = this.edgeCoordinates.SuccCell(listCell);
                        }
                    }
                }
                if (!flag)
                {
                    this.edgeCoordinates.Add(newEntry);
                }
            }
            return;
        }
    }

    /// <summary>
    /// Removes at most one entry: the first whose edge is the same reference, whose coordinate
    /// matches exactly with ==, and whose end flag matches. A coordinate that differs only by
    /// rounding is not found.
    /// </summary>
    public virtual void RemoveEdgeCoordinate(Edge edge, double coordinate, bool sourceEnd)
    {
        if (this.edgeCoordinates != null)
        {
            bool flag = false;
            ICursor cursor = this.edgeCoordinates.Cursor();
            while (cursor.Ok)
            {
                if (flag)
                {
                    break;
                }
                OrthogonalSegment.EdgeCoordinateEntry entry = (OrthogonalSegment.EdgeCoordinateEntry)cursor.Current;
                if (object.ReferenceEquals(edge, entry.edge) && coordinate == entry.coordinate && sourceEnd == entry.isSourceEnd)
                {
                    this.edgeCoordinates.RemoveAt(cursor);
                    flag = true;
                }
                cursor.Next();
            }
        }
    }

    /// <summary>
    /// Removes the first entry that is this exact object, matched by reference rather than by its
    /// field values.
    /// </summary>
    public virtual void RemoveEdgeCoordinateEntry(OrthogonalSegment.EdgeCoordinateEntry target)
    {
        if (this.edgeCoordinates != null)
        {
            bool flag = false;
            ICursor cursor = this.edgeCoordinates.Cursor();
            while (cursor.Ok)
            {
                if (flag)
                {
                    break;
                }
                OrthogonalSegment.EdgeCoordinateEntry entry = (OrthogonalSegment.EdgeCoordinateEntry)cursor.Current;
                if (object.ReferenceEquals(target, entry))
                {
                    this.edgeCoordinates.RemoveAt(cursor);
                    flag = true;
                }
                cursor.Next();
            }
        }
    }

    /// <summary>
    /// Resets one bound to the matching end of the segment's own extent: the lower bound to the
    /// start coordinate, the upper bound to the end coordinate.
    /// </summary>
    public virtual void ResetBounds(bool lower)
    {
        if (lower)
        {
            this.lowerBound = this.GetStartCoordinate();
            return;
        }
        this.upperBound = this.GetEndCoordinate();
    }

    /// <summary>
    /// One edge's position along a segment, with the side value and whether the entry belongs to
    /// the edge's source end. RemoveEdgeCoordinate and InsertEdgeCoordinate use the edge and the
    /// end flag to tell entries apart.
    /// </summary>
    internal class EdgeCoordinateEntry
    {
        public Edge edge;
        public double coordinate;
        public sbyte side;
        public bool isSourceEnd;

        internal EdgeCoordinateEntry(Edge edge, double coordinate, sbyte side, bool isSourceEnd)
        {
            this.edge = edge;
            this.coordinate = coordinate;
            this.side = side;
            this.isSourceEnd = isSourceEnd;
        }

        public override string ToString()
        {
            return "[e=" + this.edge?.ToString() + "; coord=" + this.coordinate + "; side=" + this.side + "; sourceEnd=" + this.isSourceEnd + "]";
        }
    }
}

/// <summary>
/// A box spanned by a start point and an end point, plus an orientation flag that decides which
/// axis the coordinate methods read.
/// </summary>
internal class RoutingPatch
{
    public YPoint startPoint;
    public YPoint endPoint;
    /// <summary>
    /// Two slots, filled by SetNeighbors and read by GetFirstNeighbor and GetSecondNeighbor.
    /// </summary>
    private EndpointEvent[] neighbors;
    protected bool isVertical;
    private bool isFixed;
    internal bool isSelected;
    internal float lowestCoordinate = float.MaxValue;
    internal float highestCoordinate = float.MinValue;

    public RoutingPatch(double x1, double y1, double x2, double y2, bool vertical)
    {
        this.startPoint = new YPoint(x1, y1);
        this.endPoint = new YPoint(x2, y2);
        this.neighbors = new EndpointEvent[2];
        this.isVertical = vertical;
    }

    public virtual void SetNeighbors(EndpointEvent first, EndpointEvent second)
    {
        this.neighbors[0] = first;
        this.neighbors[1] = second;
    }

    public virtual void MarkFixed()
    {
        this.isFixed = true;
    }

    public virtual EndpointEvent GetFirstNeighbor()
    {
        return this.neighbors[0];
    }

    public virtual EndpointEvent GetSecondNeighbor()
    {
        return this.neighbors[1];
    }

    /// <summary>
    /// When isVertical is true, the length is the X difference and GetWidth is the Y difference. A
    /// horizontal patch uses the opposite axes. No absolute value is taken, so the result is
    /// negative when the end point lies before the start point on that axis.
    /// </summary>
    public virtual double GetLength()
    {
        double result;
        if (this.isVertical)
        {
            result = this.endPoint.X - this.startPoint.X;
        }
        else
        {
            result = this.endPoint.Y - this.startPoint.Y;
        }
        return result;
    }

    public virtual double GetWidth()
    {
        double result;
        if (this.isVertical)
        {
            result = this.endPoint.Y - this.startPoint.Y;
        }
        else
        {
            result = this.endPoint.X - this.startPoint.X;
        }
        return result;
    }

    public virtual double GetCenterX()
    {
        return (this.startPoint.X + this.endPoint.X) / 2.0;
    }

    public virtual double GetCenterY()
    {
        return (this.startPoint.Y + this.endPoint.Y) / 2.0;
    }

    /// <summary>
    /// The start and end coordinates come from the X axis when isVertical is true and from the Y
    /// axis otherwise. AddEdgeCoordinate and InsertEdgeCoordinate check entries against this range.
    /// </summary>
    public virtual double GetStartCoordinate()
    {
        double result;
        if (this.isVertical)
        {
            result = this.startPoint.X;
        }
        else
        {
            result = this.startPoint.Y;
        }
        return result;
    }

    public virtual double GetEndCoordinate()
    {
        double result;
        if (this.isVertical)
        {
            result = this.endPoint.X;
        }
        else
        {
            result = this.endPoint.Y;
        }
        return result;
    }

    /// <summary>
    /// The cross coordinates read the other axis from GetStartCoordinate and GetEndCoordinate: Y
    /// when vertical, X when horizontal.
    /// </summary>
    public virtual double GetCrossStartCoordinate()
    {
        if (!this.isVertical)
        {
            return this.startPoint.X;
        }
        return this.startPoint.Y;
    }

    public virtual double GetCrossEndCoordinate()
    {
        if (!this.isVertical)
        {
            return this.endPoint.X;
        }
        return this.endPoint.Y;
    }

    public virtual bool IsVertical()
    {
        return this.isVertical;
    }

    public virtual bool IsFixed()
    {
        return this.isFixed;
    }

    public override string ToString()
    {
        return "[" + (this.isVertical ? "vertical" : "horizontal") + ";(" + this.startPoint?.ToString() + ")(" + this.endPoint?.ToString() + ")]";
    }
}
