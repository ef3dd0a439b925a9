/*
 * Four post processors that plug into a per-edge routing search. The bus processor runs after an
 * edge is routed: it gathers the bus's unfixed, routed edges, groups their segments index by index
 * by type and location, gives each group one shared interval for its octilinear segment, and
 * writes rebuilt paths into the routing result. The other three add costs or limits during the
 * search. The group-node processor charges for cells covered by foreign group nodes and for
 * crossing group borders. The overlap processor limits and charges entrances when source and
 * target overlap, and the crossing processor counts crossings with edges already in a cell.
 * Per-edge state is set in PreProcess and released in the cleanup overrides.
 */
using System;
using System.Collections;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
namespace zaldaNia.Algorithms
{
	/// <summary>
	/// Aligns the octilinear segments of edges that are routed together as a bus.
	/// </summary>
	class BusSegmentAlignmentPostProcessor : PostProcessor
	{
	    /// <summary>
	    /// Cached lazily by getBusProvider and cleared in PostDestroyProcess, so each new run reads
	    /// the provider the graph holds at that time.
	    /// </summary>
	    IDataProvider busProvider;

	    public BusSegmentAlignmentPostProcessor()
	    {
	    }

	    IDataProvider getBusProvider()
	    {
	        if (busProvider == null)
	        {
	            // If the graph has nothing under the bus key, the cache stays null and the lookup
	            // runs again on the next call.
	            busProvider = Configuration.Graph.GetDataProvider(RoutingUtil.BusKey);
	        }
	        return busProvider;
	    }

	    protected internal override void PostDestroyProcess()
	    {
	        busProvider = null;
	    }

	    protected internal override void PostProcess(PostProcessContext context)
	    {
	        base.PostProcess(context);
	        LayoutGraph graph = Configuration.Graph;
	        IDataProvider provider = getBusProvider();
	        // With no provider, or no bus entry for the current edge, the method returns without
	        // touching any path.
	        BusRouting.BusInfo bus = provider != null ? (BusRouting.BusInfo) provider.Get(context.EdgeInfo.Edge) : null;
	        if (bus == null)
	        {
	            return;
	        }
	        EdgeList busEdges = new EdgeList();
	        for (int i = 0; i < bus.GetEdges().Count; i++)
	        {
	            Edge edge = (Edge) bus.GetEdges().Get(i);
	            // Fixed edges and edges without a route are left out, because their paths must not
	            // be rewritten.
	            if (!Configuration.Router.IsFixed(edge, graph) && RoutingUtil.IsRouted(edge, graph))
	            {
	                busEdges.Add(edge);
	            }
	        }
	        // A single eligible edge has nothing to align with, so at least two are needed.
	        if (busEdges.Count > 1)
	        {
	            ObjectList infos = new ObjectList(busEdges.Count);
	            for (IEdgeCursor cursor = busEdges.Edges(); cursor.Ok; cursor.Next())
	            {
	                infos.Add(new EdgeSegmentInfo(cursor.Edge, graph));
	            }
	            // Alignment starts at each edge's first segment and recurses toward later segment
	            // indices.
	            alignSegments(infos, 0);
	            RoutingResult result = Context.Result;
	            // Every eligible edge gets a rebuilt path, including edges that ended up in no
	            // group; those are rebuilt from their own intervals.
	            for (int i = 0; i < infos.Count; i++)
	            {
	                EdgeSegmentInfo info = (EdgeSegmentInfo) infos.Get(i);
	                EdgePath path = info.CreatePath(Configuration);
	                result.SetPath(info.Edge, path);
	            }
	        }
	    }

	    /// <summary>
	    /// Segments at an index are aligned only among edges that matched at every earlier index.
	    /// Example: A and B start horizontal at y=10 and C at y=20, so {A,B} moves on to index 1
	    /// and C drops out. Recursion stops once no index has two infos with a segment there,
	    /// because partition then returns no groups.
	    /// </summary>
	    void alignSegments(ObjectList infos, int index)
	    {
	        ObjectList groups = partition(infos, index);
	        IObjectIterator it = groups.Iterator();
	        while (it.HasNext)
	        {
	            ObjectList group = (ObjectList) it.Next();
	            mergeIntervals(group, index);
	            alignSegments(group, index + 1);
	        }
	    }

	    /// <summary>
	    /// Splits the infos into groups of at least two whose segments at the given index
	    /// have the same type and location.
	    /// </summary>
	    ObjectList partition(ObjectList infos, int index)
	    {
	        // Infos too short to have a segment at this index cannot take part.
	        ObjectList candidates = new ObjectList(infos.Count);
	        for (int i = 0; i < infos.Count; i++)
	        {
	            EdgeSegmentInfo info = (EdgeSegmentInfo) infos.Get(i);
	            if (info.Segments.Length > index)
	            {
	                candidates.Add(info);
	            }
	        }
	        // Sorting by type and then location puts equal keys next to each other, so one linear
	        // scan can cut the list into groups.
	        Sorting.Sort(candidates, new SegmentComparer(index));
	        ObjectList groups = new ObjectList();
	        EdgeSegmentInfo last = null;
	        ObjectList group = new ObjectList();
	        IObjectIterator it = candidates.Iterator();
	        while (it.HasNext)
	        {
	            EdgeSegmentInfo info = (EdgeSegmentInfo) it.Next();
	            // A new run starts when the type changes or the location differs from the previous
	            // info by at least 1e-6. Only neighbours are compared, so a chain of locations
	            // each within 1e-6 of the one before stays in one run.
	            if (last != null && (info.Types[index] != last.Types[index] || Math.Abs(info.Locations[index] - last.Locations[index]) >= 1e-06))
	            {
	                // A run of one has no partner, so it is dropped and its list is reused.
	                if (group.Count < 2)
	                {
	                    group.Clear();
	                }
	                else
	                {
	                    groups.Add(group);
	                    group = new ObjectList();
	                }
	            }
	            group.Add(info);
	            last = info;
	        }
	        // The last run is never closed inside the loop, so it is added here if it has at least
	        // two infos.
	        if (group.Count >= 2)
	        {
	            groups.Add(group);
	        }
	        return groups;
	    }

	    void mergeIntervals(ObjectList group, int index)
	    {
	        EdgeSegmentInfo first = (EdgeSegmentInfo) group.Get(0);
	        // Every info in a group has the same type at this index, so checking the first decides
	        // for all. Orthogonal segments already share their location and need no interval.
	        if (!first.IsOctilinear(index))
	        {
	            return;
	        }
	        Interval merged = null;
	        for (int i = 0; i < group.Count; i++)
	        {
	            EdgeSegmentInfo info = (EdgeSegmentInfo) group.Get(i);
	            Interval interval = info.Intervals[index];
	            // Example: with [0,10] merged and [2,6] next, [0,10] is kept. With [0,4] merged
	            // and [2,6] next, neither contains the other, so Interval.Merge combines them.
	            if (merged == null || interval.Contains(merged))
	            {
	                merged = interval;
	            }
	            else if (!merged.Contains(interval))
	            {
	                merged = Interval.Merge(merged, interval);
	            }
	        }
	        for (int i = 0; i < group.Count; i++)
	        {
	            EdgeSegmentInfo info = (EdgeSegmentInfo) group.Get(i);
	            // All infos get the same Interval object, so CreatePath uses its Center for every
	            // edge and the group's octilinear segments end up at one coordinate.
	            info.Intervals[index] = merged;
	        }
	    }

	    /// <summary>
	    /// Orders infos by their segment type code at one index, then by ascending location. Only
	    /// exactly equal locations compare as 0.
	    /// </summary>
	    sealed class SegmentComparer : IComparer
	    {
	        readonly int index;

	        public SegmentComparer(int index)
	        {
	            this.index = index;
	        }

	        public int Compare(object o1, object o2)
	        {
	            EdgeSegmentInfo first = (EdgeSegmentInfo) o1;
	            EdgeSegmentInfo second = (EdgeSegmentInfo) o2;
	            // Type codes are 0 to 3, so the subtraction cannot overflow.
	            int typeDifference = first.Types[index] - second.Types[index];
	            if (typeDifference != 0)
	            {
	                return typeDifference;
	            }
	            double difference = first.Locations[index] - second.Locations[index];
	            if (difference == 0)
	            {
	                return 0;
	            }
	            return difference < 0 ? -1 : 1;
	        }
	    }

	    /// <summary>
	    /// Breaks an edge's route into segments and keeps, for each segment index, its type, its
	    /// location and, for some octilinear segments, an interval. The arrays share the length of
	    /// Segments.
	    /// </summary>
	    internal class EdgeSegmentInfo
	    {
	        internal const sbyte Horizontal = 0;
	        internal const sbyte Vertical = 1;
	        internal const sbyte OctilinearRising = 2;
	        internal const sbyte OctilinearFalling = 3;
	        internal readonly Edge Edge;
	        internal readonly Segment[] Segments;
	        internal readonly sbyte[] Types;
	        internal readonly Interval[] Intervals;
	        internal readonly double[] Locations;

	        internal EdgeSegmentInfo(Edge edge, LayoutGraph graph)
	        {
	            Edge = edge;
	            Segments = RoutingUtil.GetSegments(edge, graph);
	            Types = new sbyte[Segments.Length];
	            Intervals = new Interval[Segments.Length];
	            Locations = new double[Segments.Length];
	            for (int i = 0; i < Segments.Length; i++)
	            {
	                Segment segment = Segments[i];
	                bool horizontal = RoutingUtil.IsHorizontal(segment);
	                if (horizontal || RoutingUtil.IsVertical(segment))
	                {
	                    Types[i] = horizontal ? Horizontal : Vertical;
	                    // A horizontal segment is located by its y, a vertical one by its x.
	                    Locations[i] = horizontal ? segment.Start.Y : segment.Start.X;
	                    // The interval of an octilinear segment can only be set once the
	                    // orthogonal segment after it is known, so it is filled in when that
	                    // segment is reached.
	                    updateInterval(i);
	                }
	                else
	                {
	                    if (RoutingUtil.IsRising(segment.Direction))
	                    {
	                        Types[i] = OctilinearRising;
	                    }
	                    else
	                    {
	                        Types[i] = OctilinearFalling;
	                    }
	                    // The previous segment's type picks the coordinate, so this branch relies
	                    // on i > 0. After a horizontal segment the octilinear one is located by
	                    // its start x, otherwise by its start y.
	                    Locations[i] = Types[i - 1] == Horizontal ? segment.Start.X : segment.Start.Y;
	                }
	            }
	        }

	        /// <summary>
	        /// Stores the interval of the octilinear segment that precedes the orthogonal segment at the given index.
	        /// </summary>
	        void updateInterval(int index)
	        {
	            // Acts only on the pattern orthogonal, octilinear, orthogonal, ending at index.
	            // Requiring index > 1 keeps index - 2 in range.
	            if (index > 1 && IsOctilinear(index - 1) && !IsOctilinear(index - 2))
	            {
	                // When the two orthogonal segments differ in type, the interval shrinks to one
	                // point at the current segment's coordinate. Example: vertical, octilinear,
	                // then horizontal at y=20 gives [20,20].
	                if (Types[index] != Types[index - 2])
	                {
	                    double location = Types[index] == Horizontal ? Segments[index].Start.Y : Segments[index].Start.X;
	                    Intervals[index - 1] = new Interval(location, location);
	                }
	                else
	                {
	                    // When both orthogonal segments have the same type, the interval covers
	                    // the octilinear segment's extent along the axis the path runs before it.
	                    // For horizontal, octilinear, horizontal this is its x span; for vertical,
	                    // octilinear, vertical it is its y span.
	                    Segment octilinear = Segments[index - 1];
	                    if (Types[index] != Horizontal)
	                    {
	                        Intervals[index - 1] = new Interval(octilinear.Start.Y, octilinear.End.Y);
	                    }
	                    else
	                    {
	                        Intervals[index - 1] = new Interval(octilinear.Start.X, octilinear.End.X);
	                    }
	                }
	            }
	        }

	        public virtual bool IsOctilinear(int index)
	        {
	            return Types[index] == OctilinearRising || Types[index] == OctilinearFalling;
	        }

	        /// <summary>
	        /// Rebuilds the route from the first segment's start, moving along axis-parallel steps
	        /// to each later segment and placing octilinear steps at their interval centers. Each
	        /// step except the closing one adds an offset: how far the new bend lies from the
	        /// original segment's start.
	        /// </summary>
	        internal EdgePath CreatePath(RoutingConfiguration configuration)
	        {
	            IObjectList offsets = new ObjectList(Segments.Length);
	            IObjectList pathSegments = new ObjectList(Segments.Length);
	            YPoint current = Segments[0].Start;
	            for (int i = 1; i < Segments.Length; i++)
	            {
	                YPoint start = Segments[i].Start;
	                switch (Types[i])
	                {
	                    // Example: current (10,0) and the next horizontal segment starting at
	                    // (12,30) give a bend at (10,30) and an offset of 2.
	                    case Horizontal:
	                        // After vertical and octilinear segments, the octilinear step already
	                        // ended at this horizontal segment's y, so no extra bend is added. The
	                        // short-circuit keeps index i - 2 from being read when i is 1.
	                        if (!IsOctilinear(i - 1) || Types[i - 2] != Vertical)
	                        {
	                            YPoint bend = new YPoint(current.X, start.Y);
	                            pathSegments.Add(new Segment(current, bend));
	                            offsets.Add(Math.Abs(current.X - start.X));
	                            current = bend;
	                        }
	                        break;
	                    case Vertical:
	                        // This is the vertical counterpart: after horizontal and octilinear
	                        // segments, current already has the right x.
	                        if (!IsOctilinear(i - 1) || Types[i - 2] != Horizontal)
	                        {
	                            YPoint bend = new YPoint(start.X, current.Y);
	                            pathSegments.Add(new Segment(current, bend));
	                            offsets.Add(Math.Abs(current.Y - start.Y));
	                            current = bend;
	                        }
	                        break;
	                    default:
	                        // Example: a merged interval [40,60] has center 50. After a horizontal
	                        // segment, current moves horizontally to x=50, and if the original
	                        // octilinear segment started at x=45 the offset is 5.
	                        double location = Intervals[i].Center;
	                        bool afterHorizontal = Types[i - 1] == Horizontal;
	                        YPoint end = afterHorizontal ? new YPoint(location, current.Y) : new YPoint(current.X, location);
	                        pathSegments.Add(new Segment(current, end));
	                        double offset = afterHorizontal ? location - start.X : location - start.Y;
	                        offsets.Add(Math.Abs(offset));
	                        current = end;
	                        break;
	                }
	            }
	            // The closing segment runs to the original end point, so the edge keeps its end
	            // point while its inner bends move.
	            pathSegments.Add(new Segment(current, Segments[Segments.Length - 1].End));
	            Segment[] segments = (Segment[]) ((IArrayConvertible) pathSegments).ToArray(new Segment[pathSegments.Count]);
	            EdgePath path = new EdgePath(Edge, segments, offsets, configuration);
	            return path;
	        }
	    }
	}


	/// <summary>
	/// Adds costs to paths that cross group nodes which the edge does not belong to.
	/// </summary>
	class GroupNodePenalizingPostProcessor : PostProcessor
	{
	    /// <summary>
	    /// Tolerance by which a group node's bounds are enlarged before containment tests.
	    /// </summary>
	    const double epsilon = 0.000001;
	    /// <summary>
	    /// Taken from the current edge's descriptor in PreProcess. When it is not positive,
	    /// hasPenalties is false and every check is skipped.
	    /// </summary>
	    double penaltyFactor;
	    /// <summary>
	    /// These four end-point values are refreshed only when penalties are on. They are read only
	    /// while hasPenalties is true.
	    /// </summary>
	    Node source;
	    Node target;
	    YRectangle sourceBounds;
	    YRectangle targetBounds;
	    GroupHierarchy grouping;
	    bool hasPenalties;

		public GroupNodePenalizingPostProcessor()
	    {
	    }

	    protected internal override void PostDestroyProcess()
	    {
	        base.PostDestroyProcess();
	        source = null;
	        target = null;
	        sourceBounds = null;
	        targetBounds = null;
	        grouping = null;
	    }

	    protected internal override void Init(RoutingConfiguration configuration)
	    {
	        base.Init(configuration);
	        // The group hierarchy is fixed for the whole configuration, so it is read once here
	        // and not per edge.
	        grouping = configuration.Grouping;
	    }

	    protected internal override void PreProcess(PostProcessContext context)
	    {
	        base.PreProcess(context);
	        penaltyFactor = context.EdgeDescriptor.Penalties.GroupNodeCrossingPenalty;
	        hasPenalties = penaltyFactor > 0;
	        if (hasPenalties)
	        {
	            source = context.CurrentEdge.Source;
	            target = context.CurrentEdge.Target;
	            sourceBounds = context.SourceInfo.Bounds;
	            targetBounds = context.TargetInfo.Bounds;
	        }
	    }

	    protected internal override double GetPenaltyCost(CellEntrance entrance)
	    {
	        // Example: with a factor of 3, an entrance whose cell or previous cell is covered by a
	        // foreign group node costs 3, no matter how many such nodes there are. The first
	        // entrance, which has no Previous, costs nothing.
	        if (hasPenalties)
	        {
	            double penalty = 0;
	            if (entrance.Previous != null)
	            {
	                PartitionCell cell = entrance.Cell;
	                PartitionCell previousCell = entrance.Previous.Cell;
	                bool cellCrossesGroup = containsForeignGroup(cell);
	                bool previousCellCrossesGroup = containsForeignGroup(previousCell);
	                if (cellCrossesGroup || previousCellCrossesGroup)
	                {
	                    penalty += penaltyFactor;
	                }
	            }
	            return penalty;
	        }
	        return 0;
	    }

	    internal override void AddPenaltyCost(CellEntrance entrance, PartitionCell cell, OrthogonalInterval[] intervals, EdgeCellInfo[] cellInfos, double[] costs, double[] maxCosts)
	    {
	        if (hasPenalties)
	        {
	            double weight = 0;
	            // One flat weight is added to every candidate interval's cost whenever the move
	            // crosses a group border as crossesGroupBorder defines it.
	            if (crossesGroupBorder(entrance, cell))
	            {
	                weight = penaltyFactor;
	            }
	            if (weight > 0)
	            {
	                CostUtil.AddToAll(costs, weight);
	            }
	            // The applied weight is recorded, and it is zero when nothing was added.
	            RecordPenalty("punish group node crossing", weight, false);
	        }
	        else
	        {
	            RecordPenalty("punish group node crossing", 0, false);
	        }
	    }

	    /// <summary>
	    /// Checks whether the cell is covered by a group node that does not contain the source node.
	    /// </summary>
	    bool containsForeignGroup(PartitionCell cell)
	    {
	        // A group node counts as foreign unless it is the source or one of its ancestors in
	        // the hierarchy; geometric containment plays no part here.
	        IObjectIterator it = getNodes(cell).Iterator();
	        while (it.HasNext)
	        {
	            Node node = (Node) it.Next();
	            if (grouping.IsGroupNode(node) && !isSourceAncestor(node))
	            {
	                return true;
	            }
	        }
	        return false;
	    }

	    /// <summary>
	    /// Checks whether moving from the entrance's cell into the given cell enters or leaves
	    /// a group node in a way that is not allowed for the edge.
	    /// </summary>
	    bool crossesGroupBorder(CellEntrance entrance, PartitionCell cell)
	    {
	        // Only the first entered group and the first left group found are judged. Entering is
	        // charged unless the group's enlarged bounds hold the target.
	        PartitionCell previousCell = entrance.Cell;
	        IObjectList previousNodes = getNodes(previousCell);
	        IObjectList nodes = getNodes(cell);
	        Node enteredGroup = getEnteredGroup(previousNodes, nodes);
	        if (enteredGroup != null && !containsTarget(enteredGroup))
	        {
	            return true;
	        }
	        Node leftGroup = getLeftGroup(previousNodes, nodes);
	        if (leftGroup == null)
	        {
	            return false;
	        }
	        bool withSource = containsSource(leftGroup);
	        bool withTarget = containsTarget(leftGroup);
	        bool allowed;
	        // Leaving is allowed if the group does not hold the target, or if the group is the
	        // source itself. If it holds the target but not the source, leaving is charged.
	        // Example: a group holding both ends may be left only if it is the target node itself.
	        if (!withTarget)
	        {
	            allowed = true;
	        }
	        else if (leftGroup == source)
	        {
	            allowed = true;
	        }
	        else if (!withSource)
	        {
	            allowed = false;
	        }
	        else
	        {
	            allowed = leftGroup == target;
	        }
	        return !allowed;
	    }

	    bool containsTarget(Node group)
	    {
	        return contains(targetBounds, group);
	    }

	    bool containsSource(Node group)
	    {
	        return contains(sourceBounds, group);
	    }

	    bool contains(YRectangle bounds, Node node)
	    {
	        YRectangle nodeBounds = Configuration.Graph.GetBounds(node);
	        // Bounds that touch the group's border still count as inside. Example: a group at
	        // (0,0,100,50) is tested as (-1e-6,-1e-6,100+2e-6,50+2e-6).
	        YRectangle enlarged = new YRectangle(nodeBounds.X - epsilon, nodeBounds.Y - epsilon, nodeBounds.Width + 2 * epsilon, nodeBounds.Height + 2 * epsilon);
	        return enlarged.Contains(bounds);
	    }

	    /// <summary>
	    /// Returns the first group node of the current nodes that is not among the previous nodes.
	    /// </summary>
	    Node getEnteredGroup(IObjectList previousNodes, IObjectList currentNodes)
	    {
	        IObjectIterator it = currentNodes.Iterator();
	        while (it.HasNext)
	        {
	            Node node = (Node) it.Next();
	            if (grouping.IsGroupNode(node) && !previousNodes.Contains(node))
	            {
	                return node;
	            }
	        }
	        return null;
	    }

	    /// <summary>
	    /// Returns the first group node of the previous nodes that is not among the current nodes.
	    /// </summary>
	    Node getLeftGroup(IObjectList previousNodes, IObjectList currentNodes)
	    {
	        IObjectIterator it = previousNodes.Iterator();
	        while (it.HasNext)
	        {
	            Node node = (Node) it.Next();
	            if (grouping.IsGroupNode(node) && !currentNodes.Contains(node))
	            {
	                return node;
	            }
	        }
	        return null;
	    }

	    bool isSourceAncestor(Node group)
	    {
	        return isAncestor(group, source);
	    }

	    bool isAncestor(Node group, Node node)
	    {
	        // The walk starts at the node itself, so a group equal to the node matches. It stops
	        // at the root, which is never reported as an ancestor.
	        Node current = node;
	        while (current != grouping.Root)
	        {
	            if (current == group)
	            {
	                return true;
	            }
	            current = grouping.GetParent(current);
	        }
	        return false;
	    }

	    IObjectList getNodes(PartitionCell cell)
	    {
	        // Reads the list of nodes covering the cell that the partition stores under this key.
	        return (IObjectList) cell.GetData(CellDataKeys.CoveringNodes);
	    }
	}


	/// <summary>
	/// Heuristic costs for edges whose source and target node overlap.
	/// </summary>
	class SourceTargetOverlapPostProcessor : PostProcessor, IEntranceListener
	{
	    /// <summary>
	    /// Tolerance that makes touching source and target bounds count as overlapping.
	    /// </summary>
	    const double epsilon = 0.000001;
	    bool nodesOverlap;
	    double nodeDistance;
	    /// <summary>
	    /// The target's exact x and y spans, used to tell whether an entrance has passed the
	    /// target.
	    /// </summary>
	    Interval targetRangeX;
	    Interval targetRangeY;
	    /// <summary>
	    /// The target's spans widened by the minimum node-to-edge distance plus the target's halo
	    /// on each side.
	    /// </summary>
	    Interval extendedRangeX;
	    Interval extendedRangeY;
	    /// <summary>
	    /// The smaller of the node crossing penalty and twice the bend penalty. Example: node
	    /// crossing 5 and bend 1 give 2.
	    /// </summary>
	    double penalty;

	    public SourceTargetOverlapPostProcessor()
	    {
	    }

	    protected internal override void Init(RoutingConfiguration configuration)
	    {
	        base.Init(configuration);
	        nodeDistance = Configuration.Router.MinimumNodeToEdgeDistance;
	    }

	    protected internal override void PostDestroyProcess()
	    {
	        base.PostDestroyProcess();
	        targetRangeX = null;
	        targetRangeY = null;
	        extendedRangeX = null;
	        extendedRangeY = null;
	    }

	    protected internal override void PreProcess(PostProcessContext context)
	    {
	        nodesOverlap = checkNodesOverlap();
	        if (nodesOverlap)
	        {
	            YRectangle bounds = context.TargetInfo.Bounds;
	            NodeHalo halo = NodeHalo.Create(Configuration.Graph, context.CurrentEdge.Target);
	            targetRangeX = new Interval(bounds.X, bounds.X + bounds.Width);
	            targetRangeY = new Interval(bounds.Y, bounds.Y + bounds.Height);
	            extendedRangeX = new Interval(bounds.X - nodeDistance - halo.Left, bounds.X + bounds.Width + nodeDistance + halo.Right);
	            extendedRangeY = new Interval(bounds.Y - nodeDistance - halo.Top, bounds.Y + bounds.Height + nodeDistance + halo.Bottom);
	            penalty = Math.Min(context.EdgeDescriptor.Penalties.NodeCrossingPenalty, 2 * context.EdgeDescriptor.Penalties.BendPenalty);
	        }
	        // The processor registers as a listener even without overlap, because
	        // OnEntranceChanged must then mark every entrance. Both PostCleanUp and CancelProcess
	        // remove it.
	        context.Listeners.Add(this);
	    }

	    protected internal override void PostCleanUp(PostProcessContext context)
	    {
	        base.PostCleanUp(context);
	        Context.Listeners.Remove(this);
	    }

	    protected internal override void CancelProcess(PostProcessContext context)
	    {
	        base.CancelProcess(context);
	        Context.Listeners.Remove(this);
	    }

	    protected internal override double GetHeuristicCost(CellEntrance entrance)
	    {
	        if (nodesOverlap)
	        {
	            // Charged only for an entrance that has no marked predecessor, whose cell borders
	            // or is covered by the target, that has not yet passed the target, and whose
	            // interval spans the whole widened target across the direction of travel.
	            if ((entrance.Previous == null || !entrance.Previous.IsMarked()) && leadsToTarget(entrance.Cell) && isBeforeTarget(entrance) && coversTarget(entrance))
	            {
	                RecordCost("HEUR Punish intersecting source and target", penalty, true);
	                return penalty;
	            }
	        }
	        return 0;
	    }

	    bool isBeforeTarget(CellEntrance entrance)
	    {
	        RoutingDirection direction = entrance.Direction;
	        Interval range = direction.IsHorizontal ? targetRangeX : targetRangeY;
	        // For East and South the entrance location must not exceed the target's maximum; for
	        // the other directions it must not be below the minimum.
	        if (direction == RoutingDirection.East || direction == RoutingDirection.South)
	        {
	            return entrance.EnterInterval.Location <= range.Max;
	        }
	        return entrance.EnterInterval.Location >= range.Min;
	    }

	    bool coversTarget(CellEntrance entrance)
	    {
	        // Moving horizontally, the entrance interval must cover the widened y span, and moving
	        // vertically the widened x span.
	        Interval range = entrance.Direction.IsHorizontal ? extendedRangeY : extendedRangeX;
	        return entrance.EnterInterval.Range.Contains(range);
	    }

	    public virtual void OnEntranceChanged(CellEntrance entrance, PostProcessContext context, sbyte eventType)
	    {
	        // Without overlap every entrance is marked, so IsValidEntrance never rejects one for
	        // lacking a mark.
	        if (!nodesOverlap)
	        {
	            entrance.SetMarked(true);
	            return;
	        }
	        // For event types 1 and 2, a mark carries over from the previous entrance, and an
	        // entrance is also marked when its cell neither borders nor is covered by the target.
	        // Other event types leave the mark unchanged.
	        if (eventType == 1 || eventType == 2)
	        {
	            CellEntrance previous = entrance.Previous;
	            if (previous != null && previous.IsMarked())
	            {
	                entrance.SetMarked(true);
	                return;
	            }
	            if (!leadsToTarget(entrance.Cell))
	            {
	                entrance.SetMarked(true);
	            }
	        }
	    }

	    protected internal override bool IsValidEntrance(CellEntrance entrance)
	    {
	        bool valid = entrance.CellInfo != null;
	        // With overlap, unmarked entrances are rejected, so a path is accepted only after it
	        // has passed through a cell that does not touch the target.
	        if (nodesOverlap && !entrance.IsMarked())
	        {
	            return false;
	        }
	        return valid;
	    }

	    bool checkNodesOverlap()
	    {
	        YRectangle sourceBounds = Context.SourceInfo.Bounds;
	        YRectangle targetBounds = Context.TargetInfo.Bounds;
	        // A standard rectangle overlap test in which edges touching within epsilon count.
	        // Example: source (0,0,10,10) and target (10,0,5,5) overlap.
	        if (sourceBounds.X + sourceBounds.Width > targetBounds.X - epsilon
	            && sourceBounds.Y + sourceBounds.Height > targetBounds.Y - epsilon
	            && sourceBounds.X < targetBounds.X + targetBounds.Width + epsilon)
	        {
	            return sourceBounds.Y < targetBounds.Y + targetBounds.Height + epsilon;
	        }
	        return false;
	    }

	    bool leadsToTarget(PartitionCell cell)
	    {
	        IObjectList borderNodes = getBorderNodes(cell);
	        IObjectList coveringNodes = getCoveringNodes(cell);
	        Node target = Context.CurrentEdge.Target;
	        // A cell leads to the target if the target lies on its border or covers it.
	        return borderNodes.Contains(target) || coveringNodes.Contains(target);
	    }

	    IObjectList getBorderNodes(PartitionCell cell)
	    {
	        return (IObjectList) cell.GetData(CellDataKeys.BorderNodes);
	    }

	    IObjectList getCoveringNodes(PartitionCell cell)
	    {
	        return (IObjectList) cell.GetData(CellDataKeys.CoveringNodes);
	    }
	}


	/// <summary>
	/// Adds costs for crossings of the current edge with other edges.
	/// </summary>
	class EdgeCrossingPostProcessor : PostProcessor, IEntranceListener
	{
	    /// <summary>
	    /// Taken from the edge descriptor in PreProcess. The listener is added and removed only
	    /// when it is positive, so it must not change between PreProcess and cleanup.
	    /// </summary>
	    double crossingPenalty;

	    public EdgeCrossingPostProcessor()
	    {
	    }

	    protected internal override void PreProcess(PostProcessContext context)
	    {
	        base.PreProcess(context);
	        crossingPenalty = context.EdgeDescriptor.Penalties.EdgeCrossingPenalty;
	        if (hasPenalty())
	        {
	            context.Listeners.Add(this);
	        }
	    }

	    protected internal override void PostCleanUp(PostProcessContext context)
	    {
	        base.PostCleanUp(context);
	        if (hasPenalty())
	        {
	            Context.Listeners.Remove(this);
	        }
	    }

	    protected internal override void CancelProcess(PostProcessContext context)
	    {
	        base.CancelProcess(context);
	        if (hasPenalty())
	        {
	            Context.Listeners.Remove(this);
	        }
	    }

	    bool hasPenalty()
	    {
	        return crossingPenalty > 0;
	    }

	    internal override void AddPenaltyCost(CellEntrance entrance, PartitionCell cell, OrthogonalInterval[] intervals, EdgeCellInfo[] cellInfos, double[] costs, double[] maxCosts)
	    {
	        if (!hasPenalty())
	        {
	            // With no penalty, zero is recorded and no counting is done.
	            RecordPenalty("crossing cost", 0, false);
	            return;
	        }
	        base.AddPenaltyCost(entrance, cell, intervals, cellInfos, costs, maxCosts);
	    }

	    protected override double GetPenaltyCost(CellEntrance entrance, PartitionCell cell, OrthogonalInterval interval, EdgeCellInfo cellInfo, double maxCost)
	    {
	        int crossings = 0;
	        // With no cell info there is no cost. A bend cell, or a straight cell whose enter and
	        // exit ranges match, is counted over its own enter and exit ranges, and the crossing
	        // data is stored on the cell info.
	        if (cellInfo == null || cellInfo.Type != EdgeCellType.Straight || cellInfo.EnterInterval.HasSameRange(cellInfo.ExitInterval))
	        {
	            crossings = cellInfo == null ? 0 : countCrossings(entrance, cellInfo, cellInfo.EnterInterval.Range, cellInfo.ExitInterval.Range, true);
	        }
	        else
	        {
	            // A straight cell with differing ranges is counted over the candidate interval.
	            // Then the earlier straight cells are counted again as if the run used the new
	            // range.
	            Interval enterRange = cellInfo.EnterInterval.Range;
	            Interval range = interval.Range;
	            crossings += countCrossings(entrance, cellInfo, range, range, false);
	            bool straight = true;
	            EdgeCellInfo info = entrance.CellInfo;
	            CellEntrance previous = entrance.Previous;
	            // The backward walk goes over straight cells and stops after the first cell that
	            // is not straight, which is counted using its own enter range.
	            while (straight && previous != null && info != null)
	            {
	                Interval oldEnterRange = enterRange;
	                Interval oldRange = range;
	                straight = info.Type == EdgeCellType.Straight;
	                if (!straight)
	                {
	                    Interval infoRange = info.EnterInterval.Range;
	                    enterRange = infoRange;
	                    range = infoRange;
	                }
	                // Each step subtracts the count under the ranges that were assumed and adds
	                // the count under the new ones. This can drive the total negative.
	                crossings -= countCrossings(previous, info, enterRange, oldEnterRange, false);
	                crossings += countCrossings(previous, info, range, oldRange, false);
	                previous = previous.Previous;
	                info = previous == null ? null : previous.CellInfo;
	            }
	        }
	        // Negative totals become zero. Example: 2 crossings at penalty 4 cost 8, and a net of
	        // -1 costs 0.
	        double cost = Math.Max(crossings, 0) * crossingPenalty;
	        RecordCost("crossing cost", cost, false);
	        return cost;
	    }

	    /// <summary>
	    /// Counts the crossings with the other edges in the entrance's cell and optionally stores the crossing information.
	    /// </summary>
	    int countCrossings(CellEntrance entrance, EdgeCellInfo cellInfo, Interval range, Interval previousRange, bool store)
	    {
	        int crossings = 0;
	        // Reads the cell infos that other edges have already placed in this cell.
	        YList otherInfos = entrance.Cell.GetRoutingData().GetEdgeCellInfos();
	        if (otherInfos != null && !otherInfos.IsEmpty)
	        {
	            ObjectList crossingInfos = new ObjectList(otherInfos.Count);
	            ObjectSet groups = new ObjectSet();
	            for (ListCell listCell = otherInfos.FirstCell; listCell != null; listCell = listCell.Succ())
	            {
	                EdgeCellInfo other = (EdgeCellInfo) listCell.Info;
	                CrossingCalculator.CrossingInfo previousCrossing = findCrossing(entrance, Context.CurrentEdge, other.Edge);
	                CrossingCalculator.CrossingResult result = other.GetCrossingCalculator().Calculate(cellInfo, previousCrossing, range, previousRange);
	                CrossingGroup group = other.GetGroup();
	                // An edge with a group is counted only when groups.Add returns true for that
	                // group; an edge without a group is always counted.
	                if (group == null || groups.Add(group))
	                {
	                    crossings += result.GetCount();
	                }
	                if (result.HasCrossingInfo())
	                {
	                    crossingInfos.Add(result.GetCrossingInfo());
	                }
	            }
	            // Stored crossing data replaces the cell info's earlier list, and only when there
	            // is something to store.
	            if (store && !crossingInfos.IsEmpty)
	            {
	                cellInfo.Crossings = crossingInfos;
	            }
	        }
	        return crossings;
	    }

	    CrossingCalculator.CrossingInfo findCrossing(CellEntrance entrance, Edge edge, Edge otherEdge)
	    {
	        ObjectList crossings = entrance.Crossings;
	        if (crossings != null && !crossings.IsEmpty)
	        {
	            // The search is linear and order-sensitive: a pair stored as other edge and then
	            // current edge is not matched.
	            for (int i = 0; i < crossings.Count; i++)
	            {
	                CrossingCalculator.CrossingInfo info = (CrossingCalculator.CrossingInfo) crossings.Get(i);
	                if (info.GetFirstEdge() == edge && info.GetSecondEdge() == otherEdge)
	                {
	                    return info;
	                }
	            }
	        }
	        return null;
	    }

	    public virtual void OnEntranceChanged(CellEntrance entrance, PostProcessContext context, sbyte eventType)
	    {
	        // Copies the cell's crossing data onto the entrance, so findCrossing can use it when
	        // later cells are counted.
	        if (eventType != 0 && entrance.Previous != null && entrance.CellInfo != null)
	        {
	            entrance.Crossings = entrance.CellInfo.Crossings;
	        }
	    }
	}
}
