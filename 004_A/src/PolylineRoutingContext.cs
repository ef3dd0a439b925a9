/*
 * Holds the per-edge and per-node state that one polyline routing run works on. The constructor
 * copies port candidates, port constraints, group ids and layout descriptors from the graph's data
 * providers into edge maps of its own, and puts intermediate points into the partition's
 * orientation. Routing steps then read and change that state through the getters and setters. Each
 * source/target accessor passes the request through the edge's reversal flag, so the data stays
 * tied to the edge's original ends. Virtual nodes, grouping id providers, edge blocks, marks and
 * cached path requests are created lazily on first use. RestoreGraph runs last: it puts back bus
 * points and id providers, undoes edge reversals and disposes the maps.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Router.Polyline;

internal class PolylineRoutingContext
{
    /// <summary>
    /// Key of a graph-level provider whose Get(graph) yields the orientation layout. When no
    /// provider is registered under it, orientationLayout stays null and points are used as they
    /// are.
    /// </summary>
    private readonly static GraphDpKey<OrientationLayout> PartitionOrientationDpKey = new GraphDpKey<OrientationLayout>(typeof(PolylineRoutingContext), "PartitionOrientationDpKey");

    private readonly LayoutGraph graph;

    /// <summary>
    /// Set by the constructor when any edge has source or target candidates; later
    /// SetPortCandidates calls do not change it.
    /// </summary>
    private bool hasPortCandidates;

    private bool hasPortConstraints;

    /// <summary>
    /// Per-edge PortAssignment objects, built for every edge on the first GetEdgeData call and
    /// extended by CreateEdge. The field is null until then, and again after ReleaseEdgeData.
    /// </summary>
    private IEdgeMap portAssignments;

    /// <summary>
    /// The source and target maps below hold values by the edge's original direction; the accessors
    /// swap them for reversed edges.
    /// </summary>
    private IEdgeMap sourcePortCandidates;

    private IEdgeMap targetPortCandidates;

    private IEdgeMap sourcePortConstraints;

    private IEdgeMap targetPortConstraints;

    /// <summary>
    /// The NodeIdDpKey and ParentNodeIdDpKey providers found before InstallGroupingProviders
    /// replaced them; RestoreGraph registers them again.
    /// </summary>
    private IDataProvider originalNodeIds;

    private IDataProvider originalParentNodeIds;

    /// <summary>
    /// Parent ids computed by AssignGroupParents for virtual nodes. Its being non-null also tells
    /// RestoreGraph that the grouping providers were installed.
    /// </summary>
    private INodeMap parentNodeIds;

    /// <summary>
    /// Descriptor of every edge: the graph's own, the default, or a copy with normalized
    /// intermediate points.
    /// </summary>
    private IEdgeMap edgeLayoutDescriptors;

    private bool hasCustomDescriptors;

    private readonly EdgeLayoutDescriptor defaultDescriptor;

    /// <summary>
    /// Cache of one SegmentedPathRequest per edge, filled by GetEdgeInfo and emptied by
    /// ClearEdgeInfos.
    /// </summary>
    private HashMap edgeInfos;

    private IEdgeMap sourceGroupIds;

    private IEdgeMap targetGroupIds;

    /// <summary>
    /// Port group ids are only copied for an end that has no group id, so after construction at
    /// most one of the two kinds is set per end.
    /// </summary>
    private IEdgeMap sourcePortGroupIds;

    private IEdgeMap targetPortGroupIds;

    /// <summary>
    /// Primary block per edge, which is the first block the edge was added with;
    /// secondaryEdgeBlocks holds the latest later one.
    /// </summary>
    private IEdgeMap edgeBlocks;

    private IEdgeMap secondaryEdgeBlocks;

    /// <summary>
    /// Blocks in AddBlock order; HasBlocks tests this list for null.
    /// </summary>
    private IList<object> blocks;

    private HashSet markedEdges;

    private BusRouteGraph context;

    /// <summary>
    /// Bus descriptors whose points were replaced, with their first paths kept in
    /// originalBusPoints, so RestoreGraph can put them back.
    /// </summary>
    private IList<object> modifiedBusDescriptors;

    private HashMap originalBusPoints;

    private OrientationLayout orientationLayout;

    /// <summary>
    /// The caller's flag map, held by reference; IsEdgeFlagged and SetEdgeFlag read and write it
    /// directly.
    /// </summary>
    private IEdgeMap edgeFlags;

    /// <summary>
    /// Toggled by ReverseEdge; true means the edge currently points opposite to its input
    /// direction.
    /// </summary>
    private IEdgeMap reversedEdges;

    /// <summary>
    /// True for nodes made by CreateVirtualNode; the map is created on the first such call.
    /// </summary>
    private INodeMap virtualNodes;

    /// <summary>
    /// Copies each non-null per-edge value from the graph's providers into maps owned by this
    /// context, so the setters here write only to those maps. A missing provider acts as null for
    /// every edge. An edge whose descriptor is absent, or is the default itself, gets the default
    /// and does not count as custom. Intermediate points are normalized right after the descriptor
    /// is stored, because normalization may replace that descriptor with a copy.
    /// </summary>
    internal PolylineRoutingContext(LayoutGraph layoutGraph, EdgeLayoutDescriptor defaultDescriptor, IEdgeMap edgeFlags)
    {
        this.graph = layoutGraph;
        this.defaultDescriptor = defaultDescriptor;
        this.edgeFlags = edgeFlags;
        this.sourcePortCandidates = layoutGraph.CreateEdgeMap();
        IDataProvider dataProvider = layoutGraph.GetDataProvider(PortCandidate.SourcePortCandidateCollectionDpKey);
        this.targetPortCandidates = layoutGraph.CreateEdgeMap();
        IDataProvider dataProvider1 = layoutGraph.GetDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey);
        this.sourcePortConstraints = layoutGraph.CreateEdgeMap();
        IDataProvider dataProvider2 = layoutGraph.GetDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
        this.targetPortConstraints = layoutGraph.CreateEdgeMap();
        IDataProvider dataProvider3 = layoutGraph.GetDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
        this.sourceGroupIds = layoutGraph.CreateEdgeMap();
        IDataProvider dataProvider4 = layoutGraph.GetDataProvider(PortConstraintKeys.SourceGroupIdDpKey);
        this.targetGroupIds = layoutGraph.CreateEdgeMap();
        IDataProvider dataProvider5 = layoutGraph.GetDataProvider(PortConstraintKeys.TargetGroupIdDpKey);
        this.sourcePortGroupIds = layoutGraph.CreateEdgeMap();
        IDataProvider dataProvider6 = layoutGraph.GetDataProvider(PortConstraintKeys.SourcePortGroupIdDpKey);
        this.targetPortGroupIds = layoutGraph.CreateEdgeMap();
        IDataProvider dataProvider7 = layoutGraph.GetDataProvider(PortConstraintKeys.TargetPortGroupIdDpKey);
        this.edgeLayoutDescriptors = layoutGraph.CreateEdgeMap();
        this.edgeInfos = new HashMap();
        IDataProvider dataProvider8 = layoutGraph.GetDataProvider(EdgeRouter.EdgeLayoutDescriptorDpKey);
        // The orientation is read once, before the edge loop, because NormalizeIntermediatePoints
        // uses it for every edge.
        IDataProvider dataProvider9 = layoutGraph.GetDataProvider(PolylineRoutingContext.PartitionOrientationDpKey);
        if (dataProvider9 != null)
        {
            this.orientationLayout = (OrientationLayout)dataProvider9.Get(layoutGraph);
        }
        IEdgeCursor edgeCursor = layoutGraph.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
            Edge edge = edgeCursor.Edge;
            object obj = (dataProvider != null ? dataProvider.Get(edge) : null);
            if (obj != null)
            {
                this.sourcePortCandidates.Set(edge, obj);
                this.hasPortCandidates = true;
            }
            object obj1 = (dataProvider1 != null ? dataProvider1.Get(edge) : null);
            if (obj1 != null)
            {
                this.targetPortCandidates.Set(edge, obj1);
                this.hasPortCandidates = true;
            }
            object obj2 = (dataProvider2 != null ? dataProvider2.Get(edge) : null);
            if (obj2 != null)
            {
                this.sourcePortConstraints.Set(edge, obj2);
                this.hasPortConstraints = true;
            }
            object obj3 = (dataProvider3 != null ? dataProvider3.Get(edge) : null);
            if (obj3 != null)
            {
                this.targetPortConstraints.Set(edge, obj3);
                this.hasPortConstraints = true;
            }
            object obj4 = (dataProvider4 != null ? dataProvider4.Get(edge) : null);
            if (obj4 != null)
            {
                this.sourceGroupIds.Set(edge, obj4);
            }
            object obj5 = (dataProvider5 != null ? dataProvider5.Get(edge) : null);
            if (obj5 != null)
            {
                this.targetGroupIds.Set(edge, obj5);
            }
            // A port group id is only read when the same end has no group id; an edge with a
            // source group id never gets a source port group id here.
            object obj6 = (dataProvider6 == null || obj4 != null ? null : dataProvider6.Get(edge));
            if (obj6 != null)
            {
                this.sourcePortGroupIds.Set(edge, obj6);
            }
            object obj7 = (dataProvider7 == null || obj5 != null ? null : dataProvider7.Get(edge));
            if (obj7 != null)
            {
                this.targetPortGroupIds.Set(edge, obj7);
            }
            EdgeLayoutDescriptor edgeLayoutDescriptor = (dataProvider8 != null ? (EdgeLayoutDescriptor)dataProvider8.Get(edge) : null);
            // Reference comparison: a provider that returns the default descriptor object itself
            // leaves hasCustomDescriptors false.
            if (edgeLayoutDescriptor != null && edgeLayoutDescriptor != defaultDescriptor)
            {
                this.hasCustomDescriptors = true;
            }
            else
            {
                edgeLayoutDescriptor = defaultDescriptor;
            }
            this.edgeLayoutDescriptors.Set(edge, edgeLayoutDescriptor);
            this.NormalizeIntermediatePoints(edge, edgeLayoutDescriptor);
            edgeCursor.Next();
        }
    }

    /// <summary>
    /// Brings a bus descriptor's points into the partition's orientation, drops near-duplicate
    /// neighbours, straightens diagonal segments and makes sure at least two points remain. A new
    /// path is set only if one of these steps changed something, and the old path is kept for
    /// RestoreGraph. A null or empty path is left alone.
    /// </summary>
    internal virtual void NormalizeBusPoints(BusDescriptor busDescriptor)
    {
        YPointPath busPoints = busDescriptor.BusPoints;
        if (busPoints != null && busPoints.Length() > 0)
        {
            // A one-element array lets ToOrientedPoints report a change back to this method.
            bool[] flagArray = new bool[] { false };
            YList list = PolylineRoutingContext.ToOrientedPoints(busPoints.ToList(), this.orientationLayout, flagArray);
            if (PolylineRoutingContext.RemoveDuplicatePoints(list))
            {
                flagArray[0] = true;
            }
            if (PolylineRoutingContext.StraightenDiagonalSegments(list))
            {
                flagArray[0] = true;
            }
            // Removing duplicates can shrink the path to one point. A second point 2 units further
            // along X is then added so the path has a segment; for example, (10, 5) gets (12, 5).
            if (list.Count == 1)
            {
                YPoint first = (YPoint)list.First;
                list.Add(new YPoint(first.X + 2, first.Y));
                flagArray[0] = true;
            }
            if (flagArray[0])
            {
                if (this.modifiedBusDescriptors == null)
                {
                    this.modifiedBusDescriptors = new ObjectArrayList();
                    this.originalBusPoints = new HashMap();
                }
                // Only the first path seen for a descriptor is what RestoreGraph should bring
                // back. A second call for the same descriptor keeps it rather than storing the
                // already modified path.
                if (this.originalBusPoints[busDescriptor] == null)
                {
                    this.originalBusPoints[busDescriptor] = busPoints;
                    this.modifiedBusDescriptors.Add(busDescriptor);
                }
                busDescriptor.BusPoints = new YPointPath(list);
            }
        }
    }

    /// <summary>
    /// Orients the descriptor's intermediate routing points and removes near-duplicates; unlike bus
    /// points, diagonals are not straightened. When anything changed, a copy of the descriptor
    /// receives the new list. The original stays unchanged, which matters because the default
    /// descriptor is assigned to many edges.
    /// </summary>
    private void NormalizeIntermediatePoints(Edge edge, EdgeLayoutDescriptor descriptor)
    {
        IList<object> intermediateRoutingPoints = descriptor.IntermediateRoutingPoints;
        if (intermediateRoutingPoints != null && !CollectionExtensions.IsEmptyCollection<object>(intermediateRoutingPoints))
        {
            bool[] flagArray = new bool[] { false };
            YList list = PolylineRoutingContext.ToOrientedPoints(intermediateRoutingPoints, this.orientationLayout, flagArray);
            if (PolylineRoutingContext.RemoveDuplicatePoints(list))
            {
                flagArray[0] = true;
            }
            if (flagArray[0])
            {
                EdgeLayoutDescriptor edgeLayoutDescriptor = descriptor.CreateCopy();
                edgeLayoutDescriptor.IntermediateRoutingPoints = list;
                this.SetEdgeLayoutDescriptor(edge, edgeLayoutDescriptor);
            }
        }
    }

    /// <summary>
    /// Walks each pair of neighbouring points. When a pair differs in both X and Y, the second
    /// point is replaced by EdgeRouter's corner point for the pair. The walk then moves to that
    /// cell, so the next pair starts from the replaced point. A one-point list has no pair and
    /// returns false. The list must hold at least one cell; callers pass lists that still contain
    /// their first point.
    /// </summary>
    private static bool StraightenDiagonalSegments(YList points)
    {
        bool flag = false;
        ListCell firstCell = points.FirstCell;
        while (firstCell.Succ() != null)
        {
            YPoint info = (YPoint)firstCell.Info;
            YPoint yPoint = (YPoint)firstCell.Succ().Info;
            if (PolylineRoutingContext.IsDiagonal(info, yPoint))
            {
                points.SetInfo(firstCell.Succ(), EdgeRouter.GetCornerPoint(info, yPoint));
                flag = true;
            }
            firstCell = firstCell.Succ();
        }
        return flag;
    }

    /// <summary>
    /// A segment is diagonal when both coordinates differ: (0,0)-(3,4) is diagonal, (0,0)-(0,4) is
    /// not.
    /// </summary>
    private static bool IsDiagonal(YPoint first, YPoint second)
    {
        return first.X != second.X && first.Y != second.Y;
    }

    /// <summary>
    /// Each point closer than 0.000001 to the point visited just before it is passed to
    /// iterator.Toggle(), and the method then returns true. The comparison point advances even past
    /// such a point. In (0,0), (0,0.0000006), (0,0.0000012) both later points are caught, although
    /// the first and third lie 0.0000012 apart. The first point has nothing to compare with, so it
    /// never counts.
    /// </summary>
    private static bool RemoveDuplicatePoints(IList<object> points)
    {
        bool flag = false;
        YPoint yPoint = null;
        IToggleable iterator = CollectionExtensions.AsIterator<object>(points);
        while (iterator.IsEnabled())
        {
            YPoint y = (YPoint)iterator.GetValue();
            if (yPoint != null && y.DistanceTo(yPoint) < 0.000001)
            {
                flag = true;
                iterator.Toggle();
            }
            yPoint = y;
        }
        return flag;
    }

    /// <summary>
    /// Without a layout, the points are copied into a new YList unchanged and the flag is left as
    /// it is. With a layout, each point goes through TransformPoint and the flag is set even when
    /// the transform is the identity, such as orientation 0 without mirroring, so callers then
    /// always store a new list.
    /// </summary>
    private static YList ToOrientedPoints(IList<object> points, OrientationLayout layout, bool[] changed)
    {
        if (layout == null)
        {
            return new YList(points);
        }
        // The enum values are cast to numbers here because TransformPoint and IsMirrored switch on
        // those numbers.
        int num = (int)layout.MirrorMode;
        sbyte orientation = (sbyte)layout.Orientation;
        YList list = new YList();
        IToggleable iterator = CollectionExtensions.AsIterator<object>(points);
        while (iterator.IsEnabled())
        {
            YPoint point = (YPoint)iterator.GetValue();
            list.Add(PolylineRoutingContext.TransformPoint(point.X, point.Y, orientation, num));
        }
        changed[0] = true;
        return list;
    }

    /// <summary>
    /// Maps a point for one of four orientation values, using a second table when IsMirrored
    /// reports the orientation as mirrored. For (3, 5): orientation 1 gives (-5, 3), 2 gives (-3,
    /// -5) and 3 gives (5, -3). Mirrored, orientation 0 gives (-3, 5) and 1 gives (5, 3). Any other
    /// orientation value throws InvalidOperationException.
    /// </summary>
    private static YPoint TransformPoint(double x, double y, sbyte orientation, int mirrorMode)
    {
        YPoint point;
        if (!PolylineRoutingContext.IsMirrored(orientation, mirrorMode))
        {
            switch (orientation)
            {
                case 0:
                {
                    point = new YPoint(x, y);
                    break;
                }
                case 1:
                {
                    point = new YPoint(-y, x);
                    break;
                }
                case 2:
                {
                    point = new YPoint(-x, -y);
                    break;
                }
                case 3:
                {
                    point = new YPoint(y, -x);
                    break;
                }
                default:
                {
                    throw new InvalidOperationException("Illegal orientation");
                }
            }
        }
        else
        {
            switch (orientation)
            {
                case 0:
                {
                    point = new YPoint(-x, y);
                    break;
                }
                case 1:
                {
                    point = new YPoint(y, x);
                    break;
                }
                case 2:
                {
                    point = new YPoint(x, -y);
                    break;
                }
                case 3:
                {
                    point = new YPoint(-y, -x);
                    break;
                }
                default:
                {
                    throw new InvalidOperationException("Illegal orientation");
                }
            }
        }
        return point;
    }

    /// <summary>
    /// Each orientation value is tested against its own bit of mirrorMode: 0 with 1, 1 with 8, 2
    /// with 4, and 3 with 2. With mirrorMode 9, orientations 0 and 1 are mirrored while 2 and 3 are
    /// not. Unknown orientations return false, which leaves TransformPoint to throw.
    /// </summary>
    private static bool IsMirrored(sbyte orientation, int mirrorMode)
    {
        bool flag;
        switch (orientation)
        {
            case 0:
            {
                flag = (1 & mirrorMode) != 0;
                break;
            }
            case 1:
            {
                flag = (8 & mirrorMode) != 0;
                break;
            }
            case 2:
            {
                flag = (4 & mirrorMode) != 0;
                break;
            }
            case 3:
            {
                flag = (2 & mirrorMode) != 0;
                break;
            }
            default:
            {
                return false;
            }
        }
        return flag;
    }

    internal virtual EdgeLayoutDescriptor GetDefaultDescriptor()
    {
        return this.defaultDescriptor;
    }

    /// <summary>
    /// Drops the bus route graph, the virtual-node flags and the port assignments. Afterwards
    /// IsVirtualNode returns false for every node, and the next GetEdgeData call rebuilds
    /// assignments for all edges.
    /// </summary>
    internal virtual void ReleaseEdgeData()
    {
        this.context = null;
        if (this.virtualNodes != null)
        {
            this.graph.DisposeNodeMap(this.virtualNodes);
            this.virtualNodes = null;
        }
        if (this.portAssignments != null)
        {
            this.graph.DisposeEdgeMap(this.portAssignments);
            this.portAssignments = null;
        }
    }

    /// <summary>
    /// Undoes what this context did to the graph. Bus descriptors get their first stored paths
    /// back, and the id providers found before InstallGroupingProviders are registered again (or
    /// the keys removed when there were none). Every reversed edge is then reversed back. That pass
    /// must come before the reversed-edge map is disposed, because IsReversed reads it. All maps
    /// and caches are then set to null, so calls that read them afterwards find null fields.
    /// </summary>
    internal virtual void RestoreGraph()
    {
        if (this.modifiedBusDescriptors != null)
        {
            IToggleable iterator = CollectionExtensions.AsIterator<object>(this.modifiedBusDescriptors);
            while (iterator.IsEnabled())
            {
                BusDescriptor busDescriptor = (BusDescriptor)iterator.GetValue();
                busDescriptor.BusPoints = (YPointPath)this.originalBusPoints[busDescriptor];
            }
            this.modifiedBusDescriptors = null;
            this.originalBusPoints = null;
        }
        // A non-null parentNodeIds shows InstallGroupingProviders ran; without an earlier provider
        // the key is removed instead of restored.
        if (this.originalNodeIds != null)
        {
            this.graph.AddDataProvider(GroupingKeys.NodeIdDpKey, this.originalNodeIds);
        }
        else if (this.parentNodeIds != null)
        {
            this.graph.RemoveDataProvider(GroupingKeys.NodeIdDpKey);
        }
        if (this.originalParentNodeIds != null)
        {
            this.graph.AddDataProvider(GroupingKeys.ParentNodeIdDpKey, this.originalParentNodeIds);
        }
        else if (this.parentNodeIds != null)
        {
            this.graph.RemoveDataProvider(GroupingKeys.ParentNodeIdDpKey);
        }
        IEdgeCursor edgeCursor = this.graph.GetEdgeCursor();
        while (edgeCursor.Ok)
        {
            Edge edge = edgeCursor.Edge;
            // ReverseEdge toggles the flag back to false, so each edge is flipped exactly once
            // here.
            if (this.IsReversed(edge))
            {
                this.ReverseEdge(edge);
            }
            edgeCursor.Next();
        }
        this.graph.DisposeNodeMap(this.parentNodeIds);
        this.graph.DisposeNodeMap(this.virtualNodes);
        this.graph.DisposeEdgeMap(this.edgeLayoutDescriptors);
        this.graph.DisposeEdgeMap(this.reversedEdges);
        this.graph.DisposeEdgeMap(this.sourcePortConstraints);
        this.graph.DisposeEdgeMap(this.targetPortConstraints);
        this.graph.DisposeEdgeMap(this.sourcePortCandidates);
        this.graph.DisposeEdgeMap(this.targetPortCandidates);
        this.graph.DisposeEdgeMap(this.sourceGroupIds);
        this.graph.DisposeEdgeMap(this.targetGroupIds);
        this.graph.DisposeEdgeMap(this.sourcePortGroupIds);
        this.graph.DisposeEdgeMap(this.targetPortGroupIds);
        this.graph.DisposeEdgeMap(this.edgeBlocks);
        this.graph.DisposeEdgeMap(this.secondaryEdgeBlocks);
        this.graph.DisposeEdgeMap(this.portAssignments);
        this.reversedEdges = null;
        this.sourcePortCandidates = null;
        this.targetPortCandidates = null;
        this.sourcePortConstraints = null;
        this.targetPortConstraints = null;
        this.sourceGroupIds = null;
        this.targetGroupIds = null;
        this.sourcePortGroupIds = null;
        this.targetPortGroupIds = null;
        this.parentNodeIds = null;
        this.edgeLayoutDescriptors = null;
        this.blocks = null;
        this.markedEdges = null;
        this.context = null;
        this.edgeBlocks = null;
        this.portAssignments = null;
        this.virtualNodes = null;
        this.secondaryEdgeBlocks = null;
        this.edgeInfos = null;
    }

    internal virtual bool HasPortCandidates()
    {
        return this.hasPortCandidates;
    }

    internal virtual bool HasPortConstraints()
    {
        return this.hasPortConstraints;
    }

    internal virtual bool HasBlocks()
    {
        return this.blocks != null;
    }

    /// <summary>
    /// A new edge gets the default descriptor and, if port assignments already exist, its own
    /// PortAssignment. If they do not exist yet, GetEdgeData includes the edge when it builds them.
    /// </summary>
    internal virtual Edge CreateEdge(Node source, Node target)
    {
        Edge edge = this.graph.CreateEdge(source, target);
        if (this.portAssignments != null)
        {
            this.portAssignments.Set(edge, new PortAssignment(edge, this));
        }
        this.edgeLayoutDescriptors.Set(edge, this.defaultDescriptor);
        return edge;
    }

    /// <summary>
    /// Creates a 1×1 node centred on the given point and flags it as virtual. The first call also
    /// creates the flag map and installs the grouping id providers, so AssignGroupParents can later
    /// store parent ids for virtual nodes.
    /// </summary>
    internal virtual Node CreateVirtualNode(YPoint center)
    {
        Node node = this.graph.CreateNode();
        this.graph.SetSize(node, 1, 1);
        this.graph.SetCenter(node, center);
        if (this.virtualNodes == null)
        {
            this.virtualNodes = this.graph.CreateNodeMap();
            this.InstallGroupingProviders();
        }
        this.virtualNodes.SetBool(node, true);
        return node;
    }

    /// <summary>
    /// The body runs only once, guarded by parentNodeIds. An existing node-id provider is wrapped
    /// so that nodes without an id use the node itself as id. The parent-id provider is always
    /// replaced by one that prefers the earlier provider's answer and falls back to parentNodeIds.
    /// </summary>
    private void InstallGroupingProviders()
    {
        if (this.parentNodeIds == null)
        {
            this.originalNodeIds = this.graph.GetDataProvider(GroupingKeys.NodeIdDpKey);
            if (this.originalNodeIds != null)
            {
                this.graph.AddDataProvider(GroupingKeys.NodeIdDpKey, new PolylineRoutingContext.NodeIdProvider(this.originalNodeIds));
            }
            this.parentNodeIds = this.graph.CreateNodeMap();
            this.originalParentNodeIds = this.graph.GetDataProvider(GroupingKeys.ParentNodeIdDpKey);
            this.graph.AddDataProvider(GroupingKeys.ParentNodeIdDpKey, new PolylineRoutingContext.ParentNodeIdProvider(this.originalParentNodeIds, this.parentNodeIds));
        }
    }

    /// <summary>
    /// Gives each virtual non-group node the id of a group node that the intersection pass pairs it
    /// with, choosing the smaller group when several qualify. Group nodes become boxes with isGroup
    /// true, and virtual nodes boxes with false; ordinary non-group nodes are ignored. Without a
    /// group provider, or without any group node, the method returns before touching parents.
    /// </summary>
    internal virtual void AssignGroupParents()
    {
        YList list = new YList();
        NodeList nodeList = new NodeList();
        IDataProvider dataProvider = this.graph.GetDataProvider(GroupingKeys.GroupDpKey);
        if (dataProvider != null)
        {
            INodeCursor nodeCursor = this.graph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                Node node = nodeCursor.Node;
                if (!dataProvider.GetBool(node))
                {
                    if (this.IsVirtualNode(node))
                    {
                        nodeList.Add(node);
                    }
                }
                else
                {
                    list.Add(new PolylineRoutingContext.NodeBox(this.graph, node, true));
                }
                nodeCursor.Next();
            }
        }
        // A node is only collected as virtual when virtualNodes exists, and that map is created
        // together with parentNodeIds, so SetParentNode below finds its map set.
        if (list.IsEmpty())
        {
            return;
        }
        INodeCursor nodeCursor1 = nodeList.Nodes();
        while (nodeCursor1.Ok)
        {
            list.Add(new PolylineRoutingContext.NodeBox(this.graph, nodeCursor1.Node, false));
            nodeCursor1.Next();
        }
        IntersectionAlgorithm.Intersect(list, new PolylineRoutingContext.ParentIntersectionHandler());
        IToggleable iterator = list.GetForwardIterator();
        while (iterator.IsEnabled())
        {
            PolylineRoutingContext.NodeBox box = (PolylineRoutingContext.NodeBox)iterator.GetValue();
            if (!box.IsGroup())
            {
                PolylineRoutingContext.NodeBox parentBox = box.GetParent();
                Node parentNode = null;
                if (parentBox != null)
                {
                    parentNode = parentBox.GetNode();
                }
                // A node paired with no group gets null, which SetParentNode ignores, so its
                // parent id stays unset.
                this.SetParentNode(box.GetNode(), parentNode);
            }
        }
    }

    /// <summary>
    /// Stores the parent's id as reported by the current NodeIdDpKey provider. With the wrapper
    /// installed, a parent that has no id of its own is stored as the node itself.
    /// </summary>
    private void SetParentNode(Node node, Node parent)
    {
        if (this.parentNodeIds == null)
        {
            throw new InvalidOperationException("Parent map not set yet");
        }
        if (parent != null)
        {
            this.parentNodeIds.Set(node, this.graph.GetDataProvider(GroupingKeys.NodeIdDpKey).Get(parent));
        }
    }

    internal virtual bool HasCustomDescriptors()
    {
        return this.hasCustomDescriptors;
    }

    internal virtual EdgeLayoutDescriptor GetEdgeLayoutDescriptor(Edge edge)
    {
        return (EdgeLayoutDescriptor)this.edgeLayoutDescriptors.Get(edge);
    }

    /// <summary>
    /// Does not update hasCustomDescriptors; that flag reflects only what the constructor found.
    /// </summary>
    internal virtual void SetEdgeLayoutDescriptor(Edge edge, EdgeLayoutDescriptor descriptor)
    {
        this.edgeLayoutDescriptors.Set(edge, descriptor);
    }

    /// <summary>
    /// The maps hold data by the original ends, so for a reversed edge the request is swapped with
    /// XOR: reversed and source=true gives false, which reads the target map. The result is wrapped
    /// read-only; changes go through SetPortCandidates.
    /// </summary>
    internal virtual ICollection<object> GetPortCandidates(Edge edge, bool source)
    {
        if (source ^ this.IsReversed(edge))
        {
            return ReadOnlyCollections.AsReadOnlyCollection(this.sourcePortCandidates.Get(edge));
        }
        return ReadOnlyCollections.AsReadOnlyCollection(this.targetPortCandidates.Get(edge));
    }

    internal virtual PortConstraint GetPortConstraint(Edge edge, bool source)
    {
        if (source ^ this.IsReversed(edge))
        {
            return (PortConstraint)this.sourcePortConstraints.Get(edge);
        }
        return (PortConstraint)this.targetPortConstraints.Get(edge);
    }

    internal virtual object GetGroupId(Edge edge, bool source)
    {
        object obj;
        if (source ^ this.IsReversed(edge))
        {
            obj = this.sourceGroupIds.Get(edge);
        }
        else
        {
            obj = this.targetGroupIds.Get(edge);
        }
        return obj;
    }

    /// <summary>
    /// Uses the same end swap as the getters but, unlike the port setters, does not refresh the
    /// port assignment.
    /// </summary>
    internal virtual void SetGroupId(Edge edge, object groupId, bool source)
    {
        if (source ^ this.IsReversed(edge))
        {
            this.sourceGroupIds.Set(edge, groupId);
        }
        else
        {
            this.targetGroupIds.Set(edge, groupId);
        }
    }

    internal virtual object GetPortGroupId(Edge edge, bool source)
    {
        object obj;
        if (source ^ this.IsReversed(edge))
        {
            obj = this.sourcePortGroupIds.Get(edge);
        }
        else
        {
            obj = this.targetPortGroupIds.Get(edge);
        }
        return obj;
    }

    internal virtual void SetPortGroupId(Edge edge, object groupId, bool source)
    {
        if (source ^ this.IsReversed(edge))
        {
            this.sourcePortGroupIds.Set(edge, groupId);
        }
        else
        {
            this.targetPortGroupIds.Set(edge, groupId);
        }
    }

    /// <summary>
    /// After storing, the edge's PortAssignment is refreshed. Through GetEdgeData, this builds
    /// assignments for every edge if none exist yet.
    /// </summary>
    internal virtual void SetPortCandidates(Edge edge, ICollection<object> candidates, bool source)
    {
        if (source ^ this.IsReversed(edge))
        {
            this.sourcePortCandidates.Set(edge, candidates);
        }
        else
        {
            this.targetPortCandidates.Set(edge, candidates);
        }
        this.UpdatePortAssignment(edge);
    }

    internal virtual void SetPortConstraint(Edge edge, PortConstraint portConstraint, bool source)
    {
        if (source ^ this.IsReversed(edge))
        {
            this.sourcePortConstraints.Set(edge, portConstraint);
        }
        else
        {
            this.targetPortConstraints.Set(edge, portConstraint);
        }
        this.UpdatePortAssignment(edge);
    }

    /// <summary>
    /// Runs after each port change or reversal so the edge's assignment is re-initialized from the
    /// edge and this context.
    /// </summary>
    private void UpdatePortAssignment(Edge edge)
    {
        PortAssignment portAssignment = this.GetEdgeData(edge);
        if (portAssignment != null)
        {
            portAssignment.InitializeFromEdge(edge, this);
        }
    }

    /// <summary>
    /// On the first call, builds a PortAssignment for every current edge, each constructed with
    /// this context. Edges added later get theirs in CreateEdge.
    /// </summary>
    internal virtual PortAssignment GetEdgeData(Edge edge)
    {
        if (this.portAssignments == null)
        {
            this.portAssignments = this.graph.CreateEdgeMap();
            IEdgeCursor edgeCursor = this.graph.GetEdgeCursor();
            while (edgeCursor.Ok)
            {
                Edge current = edgeCursor.Edge;
                this.portAssignments.Set(current, new PortAssignment(current, this));
                edgeCursor.Next();
            }
        }
        return (PortAssignment)this.portAssignments.Get(edge);
    }

    /// <summary>
    /// Flips the edge in the graph together with its layout and toggles its reversed flag, so two
    /// calls cancel out. The flag makes the end-based accessors swap maps, so source data stays
    /// with the node it was given for.
    /// </summary>
    internal virtual void ReverseEdge(Edge edge)
    {
        if (this.reversedEdges == null)
        {
            this.reversedEdges = this.graph.CreateEdgeMap();
        }
        this.reversedEdges.SetBool(edge, !this.reversedEdges.GetBool(edge));
        this.graph.ReverseEdge(edge);
        LayoutGraphUtilities.ReverseEdgeLayout(this.graph.GetEdgeLayout(edge));
        this.UpdatePortAssignment(edge);
    }

    internal virtual bool IsReversed(Edge edge)
    {
        if (this.reversedEdges != null)
        {
            return this.reversedEdges.GetBool(edge);
        }
        return false;
    }

    /// <summary>
    /// Registers a block and points each of its edges at it. The first block an edge meets becomes
    /// its primary block, and any later one overwrites its secondary block. An edge in blocks A, B
    /// and C ends with A as primary and C as secondary.
    /// </summary>
    internal virtual void AddBlock(NodeRoutingState block)
    {
        if (this.edgeBlocks == null)
        {
            this.edgeBlocks = this.graph.CreateEdgeMap();
            this.blocks = new ObjectArrayList();
        }
        this.blocks.Add(block);
        IEdgeCursor edgeCursor = block.Edges().Edges();
        while (edgeCursor.Ok)
        {
            Edge edge = edgeCursor.Edge;
            if (this.edgeBlocks.Get(edge) == null)
            {
                this.SetEdgeBlock(edge, block);
            }
            else
            {
                if (this.secondaryEdgeBlocks == null)
                {
                    this.secondaryEdgeBlocks = this.graph.CreateEdgeMap();
                }
                this.SetSecondaryEdgeBlock(edge, block);
            }
            edgeCursor.Next();
        }
    }

    internal virtual IEdgeMap GetEdgeFlags()
    {
        return this.edgeFlags;
    }

    internal virtual IEdgeMap GetEdgeLayoutDescriptors()
    {
        return this.edgeLayoutDescriptors;
    }

    internal virtual IList<object> GetBlocks()
    {
        return this.blocks;
    }

    /// <summary>
    /// The set is created on the first mark; marking an edge twice has no further effect.
    /// </summary>
    internal virtual void MarkEdge(Edge edge)
    {
        if (this.markedEdges == null)
        {
            this.markedEdges = new HashSet();
        }
        this.markedEdges.TryAdd(edge);
    }

    internal virtual bool IsMarked(Edge edge)
    {
        if (this.markedEdges == null)
        {
            return false;
        }
        return this.markedEdges.Contains(edge);
    }

    internal virtual void SetContext(BusRouteGraph busRouteGraph)
    {
        this.context = busRouteGraph;
    }

    internal virtual BusRouteGraph GetContext()
    {
        return this.context;
    }

    /// <summary>
    /// Returns null before any block has been added.
    /// </summary>
    internal virtual NodeRoutingState GetEdgeBlock(Edge edge)
    {
        if (this.edgeBlocks == null)
        {
            return null;
        }
        return (NodeRoutingState)this.edgeBlocks.Get(edge);
    }

    internal virtual NodeRoutingState GetSecondaryEdgeBlock(Edge edge)
    {
        if (this.secondaryEdgeBlocks == null)
        {
            return null;
        }
        return (NodeRoutingState)this.secondaryEdgeBlocks.Get(edge);
    }

    internal virtual void SetEdgeBlock(Edge edge, NodeRoutingState block)
    {
        this.edgeBlocks.Set(edge, block);
    }

    internal virtual void SetSecondaryEdgeBlock(Edge edge, NodeRoutingState block)
    {
        this.secondaryEdgeBlocks.Set(edge, block);
    }

    /// <summary>
    /// Moves the block's primary entry from its pending edge to the given edge and makes that edge
    /// pending. Needs AddBlock to have created edgeBlocks.
    /// </summary>
    internal virtual void ReplaceEdgeBlock(NodeRoutingState block, Edge edge)
    {
        this.edgeBlocks.Set(block.PendingEdge(), null);
        this.edgeBlocks.Set(edge, block);
        block.SetPendingEdge(edge);
    }

    internal virtual bool HasEdgeBlock(Edge edge)
    {
        if (this.GetEdgeBlock(edge) == null)
        {
            return this.GetSecondaryEdgeBlock(edge) != null;
        }
        return true;
    }

    // The node corner distance asks under this name whether the edge runs from or to the shared
    // cells of an edge group block rather than from its own node.
    internal virtual bool RoutingSourceAndTargetCells(Edge edge)
    {
        return HasEdgeBlock(edge);
    }

    internal virtual bool IsVirtualNode(Node node)
    {
        if (node == null || this.virtualNodes == null)
        {
            return false;
        }
        return this.virtualNodes.GetBool(node);
    }

    internal virtual bool IsEdgeFlagged(Edge edge)
    {
        return this.edgeFlags.GetBool(edge);
    }

    internal virtual void SetEdgeFlag(Edge edge, bool flag)
    {
        this.edgeFlags.SetBool(edge, flag);
    }

    /// <summary>
    /// Returns the cached path request for the edge, creating it on first use from its descriptor,
    /// port assignment and the obstacles of its two nodes in the given partition. Later calls
    /// return the cached request, even with another partition, until ClearEdgeInfos empties the
    /// cache.
    /// </summary>
    internal virtual SegmentedPathRequest GetEdgeInfo(Edge edge, GraphPartition partition)
    {
        SegmentedPathRequest item = (SegmentedPathRequest)this.edgeInfos[edge];
        if (item == null)
        {
            EdgeLayoutDescriptor edgeLayoutDescriptor = this.GetEdgeLayoutDescriptor(edge);
            // GetEdgeData builds port assignments for all edges if this is the first request.
            PortAssignment portAssignment = this.GetEdgeData(edge);
            Obstacle obstacle = partition.GetObstacle(edge.Source);
            Obstacle obstacle1 = partition.GetObstacle(edge.Target);
            item = new SegmentedPathRequest(edge, obstacle, obstacle1, edgeLayoutDescriptor, portAssignment);
            this.edgeInfos[edge] = item;
        }
        return item;
    }

    /// <summary>The path request of the edge; the name EdgeInfo calls <see cref="GetEdgeInfo"/> by.</summary>
    internal virtual SegmentedPathRequest GetPathRequest(Edge edge, GraphPartition partition) => GetEdgeInfo(edge, partition);

    /// <summary>The edge's layout descriptor; the name EdgeInfo calls <see cref="GetEdgeLayoutDescriptor"/> by.</summary>
    internal virtual EdgeLayoutDescriptor GetEdgeRequest(Edge edge) => GetEdgeLayoutDescriptor(edge);

    internal virtual HashMap GetEdgeInfoMap()
    {
        return this.edgeInfos;
    }

    internal virtual void ClearEdgeInfos()
    {
        this.edgeInfos.Clear();
    }
    /// <summary>
    /// Plane object for the intersection pass: a bounding box taken once at construction, a group
    /// flag, and the parent group the handler settles on.
    /// </summary>
    private class NodeBox : IPlaneObject
    {
        private readonly YRectangle bounds;

        private readonly bool isGroup;

        private readonly Node node;

        private PolylineRoutingContext.NodeBox parent;

        public NodeBox(LayoutGraph layoutGraph, Node node, bool isGroup)
        {
            this.isGroup = isGroup;
            this.node = node;
            this.bounds = layoutGraph.GetBoundingBox(node);
        }

        public virtual YRectangle BoundingBox
        {
            get
            {
                return this.bounds;
            }
        }

        public virtual bool IsGroup()
        {
            return this.isGroup;
        }

        public virtual Node GetNode()
        {
            return this.node;
        }

        public virtual PolylineRoutingContext.NodeBox GetParent()
        {
            return this.parent;
        }

        public virtual void SetParent(PolylineRoutingContext.NodeBox parent)
        {
            this.parent = parent;
        }
    }

    /// <summary>
    /// Only a pair of one group and one non-group counts; two groups or two non-groups are ignored.
    /// The non-group box takes the group as parent when it has none, or when the group is no taller
    /// and no wider than its current parent. With a parent 100 wide and 80 high, a group 60 wide
    /// and 50 high replaces it; one 60 wide and 90 high does not.
    /// </summary>
    private class ParentIntersectionHandler : IntersectionAlgorithm.IIntersectionHandler
    {
        public virtual void CheckIntersection(object first, object second)
        {
            PolylineRoutingContext.NodeBox firstBox = (PolylineRoutingContext.NodeBox)first;
            PolylineRoutingContext.NodeBox secondBox = (PolylineRoutingContext.NodeBox)second;
            PolylineRoutingContext.NodeBox group = null;
            PolylineRoutingContext.NodeBox child = null;
            if (!firstBox.IsGroup() || secondBox.IsGroup())
            {
                if (!firstBox.IsGroup() && secondBox.IsGroup())
                {
                    child = firstBox;
                    group = secondBox;
                }
            }
            else
            {
                child = secondBox;
                group = firstBox;
            }
            if (group != null)
            {
                PolylineRoutingContext.NodeBox currentParent = child.GetParent();
                if (currentParent == null)
                {
                    child.SetParent(group);
                    return;
                }
                // Equal sizes also replace the parent, so the later of two same-sized groups wins.
                if (group.BoundingBox.Height <= currentParent.BoundingBox.Height && group.BoundingBox.Width <= currentParent.BoundingBox.Width)
                {
                    child.SetParent(group);
                }
            }
        }

        public ParentIntersectionHandler()
        {
        }
    }

    /// <summary>
    /// Answers with the earlier provider's parent id when it gives one, and otherwise with the id
    /// AssignGroupParents stored, so parent ids already in the graph take precedence over computed
    /// ones. A null earlier provider is allowed.
    /// </summary>
    private class ParentNodeIdProvider : DataProviderAdapter
    {
        private readonly IDataProvider originalProvider;

        private readonly IDataProvider parentIds;

        internal ParentNodeIdProvider(IDataProvider originalProvider, IDataProvider parentIds)
        {
            this.originalProvider = originalProvider;
            this.parentIds = parentIds;
        }

        public override object Get(object dataHolder)
        {
            Object obj = (this.originalProvider != null ? this.originalProvider.Get(dataHolder) : null);
            if (obj != null)
            {
                return obj;
            }
            return this.parentIds.Get(dataHolder);
        }
    }

    /// <summary>
    /// Returns the earlier provider's id, or the node itself when that provider has none, so
    /// virtual nodes still have an id that parent lookups can store. Installed only when an earlier
    /// provider exists.
    /// </summary>
    private class NodeIdProvider : DataProviderAdapter
    {
        private readonly IDataProvider originalProvider;

        internal NodeIdProvider(IDataProvider originalProvider)
        {
            this.originalProvider = originalProvider;
        }

        public override object Get(object dataHolder)
        {
            Object obj = this.originalProvider.Get(dataHolder);
            if (obj == null)
            {
                return dataHolder;
            }
            return obj;
        }
    }
}
