/*
 * Replaces edges that cross group boundaries in a hierarchic layout with chains of dummy nodes and
 * dummy edges, then turns those chains back into one routed edge. PrepareRecursiveEdges picks the
 * edges and stores a route style for each in edgeStyles. RouteRecursiveEdges builds the dummy
 * chains for each style and hides the original edge. While nodes are ordered and routed, the
 * layout core calls SortLayerNodes, AssignRecursivePorts, ComputeCrossingCost,
 * MarkAlternativeRoutes, ComputeEdgePaths and GetPathSegment. RestoreRecursiveEdges copies the
 * dummy geometry back into each original edge, removes the dummies, reverses reversed edges back
 * and clears the shared fields. The calls must come in that order, because the fields stay null
 * until Prepare and Route fill them.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Hierarchic;

/// <summary>
/// Holds the state of one layout run. Prepare and Route fill the fields, the ordering and routing
/// hooks read them, and Restore sets most of them back to null, so one instance serves one run at a
/// time.
/// </summary>
internal class RecursiveEdgeStage {
    /// <summary>
    /// Key under which Prepare publishes this instance as a constant data provider on the graph.
    /// GetRecursiveEdgeStage reads it back through this key, and Restore removes it.
    /// </summary>
    private static readonly object InstanceDpKey = "y.layout.hierarchic.incremental.RecursiveEdgeSupport.INSTANCE_DPKEY";
    private readonly GroupHierarchy groupHierarchy;
    /// <summary>
    /// Hides each original edge once a dummy chain has replaced it. Restore unhides the edge before
    /// writing the rebuilt path into it.
    /// </summary>
    private LayoutGraphHider hider = null;
    /// <summary>
    /// Every dummy node created during routing, in creation order. Restore, ComputeCrossingCost,
    /// AssignRecursivePorts and MarkAlternativeRoutes walk the chains starting from these nodes. A
    /// null value means RouteRecursiveEdges never built anything, and Restore then returns early.
    /// </summary>
    private NodeList dummyNodes = null;
    /// <summary>
    /// Contains the original recursive edges plus every dummy edge made by CreateDummyEdge. Prepare
    /// leaves it null when it finds no recursive edge, which turns RouteRecursiveEdges into a no-op
    /// and makes HasRecursiveEdges return false.
    /// </summary>
    private HashSet recursiveEdgeSet = null;
    /// <summary>
    /// Only the original recursive edges, in the graph's edge order. RouteRecursiveEdges and
    /// ComputeEdgePaths iterate this list.
    /// </summary>
    private EdgeList recursiveEdges = null;
    /// <summary>
    /// Edges that RouteRecursiveEdges reversed for styles 5 and 1. Restore reverses back each one
    /// that is still flagged as reversed.
    /// </summary>
    private EdgeList reversedEdges = null;
    /// <summary>
    /// Route style per edge, using the same numbers as the route constants below. Each dummy edge
    /// copies its original's value, so GetEdgeStyle gives the same answer for the whole chain.
    /// </summary>
    private IEdgeMap edgeStyles = null;
    private IEdgeReverser edgeReverser = null;
    /// <summary>
    /// Maps a route dummy to a group that the dummy must follow in its layer. SortLayerNodes passes
    /// this map as the "after" map, which moves the dummy behind the group's end marker.
    /// </summary>
    private INodeMap eastGroupMap = null;
    /// <summary>
    /// Maps a route dummy to a group that the dummy must precede in its layer. SortLayerNodes
    /// passes this map as the "before" map, which moves the dummy ahead of the group's begin
    /// marker.
    /// </summary>
    private INodeMap westGroupMap = null;
    /// <summary>
    /// Set to 1 for side routes that run along the lowest boundary layer and to 2 for those along
    /// the highest. ComputePathEndpoints and GetPathSegment read it to choose which horizontal
    /// stretch of the final path counts.
    /// </summary>
    private IEdgeMap sideRouteDirections = null;
    /// <summary>
    /// Receives, for each dummy edge, the array of original labels assigned to it by
    /// DistributeLabels.
    /// </summary>
    private IEdgeMap labelMap = null;
    /// <summary>
    /// Source of the original label arrays per edge. When it is null, DistributeLabels moves no
    /// labels.
    /// </summary>
    private DataProviderWrapper originalLabels = null;
    private sbyte portMode = 0;
    private int portOptions = 0;
    /// <summary>
    /// Per-edge PathEndpoints built by ComputePathEndpoints and read by GetPathSegment.
    /// ClearEdgeMaps resets it, but RestoreRecursiveEdges does not.
    /// </summary>
    private IEdgeMap pathEndpoints = null;
    /// <summary>
    /// Per-edge flag set by ComputeEdgePaths that says whether the path has a stretch that can be
    /// split. HasRelocatedBends reports it.
    /// </summary>
    private IEdgeMap relocatedBends = null;
    /// <summary>
    /// The numbers 0 to 6 that Prepare writes as literals into edgeStyles and that
    /// RouteRecursiveEdges and ComputeEdgePaths compare against are the values of these constants.
    /// </summary>
    internal const int SourceSideRoute = 0;
    internal const int TargetSideRoute = 1;
    internal const int BelowRoute = 2;
    internal const int AboveRoute = 3;
    internal const int UpwardRoute = 4;
    internal const int DownwardRoute = 5;
    internal const int SelfLoopRoute = 6;
    /// <summary>
    /// Tolerance on y in ComputePathEndpoints. Two points whose y differs by less than 0.1 count as
    /// a level segment, and a bend counts as a peak only if it sticks out by more than 0.1 on both
    /// sides.
    /// </summary>
    private const double Epsilon = 0.1;

    /// <summary>
    /// Only stores its collaborators. All per-run maps and lists are created later by Prepare and
    /// Route.
    /// </summary>
    internal RecursiveEdgeStage(GroupHierarchy groupHierarchy, IEdgeMap labelMap, DataProviderWrapper originalLabels, sbyte portMode, int portOptions) {
        this.groupHierarchy = groupHierarchy;
        this.labelMap = labelMap;
        this.originalLabels = originalLabels;
        this.portMode = portMode;
        this.portOptions = portOptions;
    }

    /// <summary>
    /// Turns each edge chosen by PrepareRecursiveEdges into dummy structure that matches its stored
    /// style, adding the new nodes and edges to the layer model through the item factory. It must
    /// run after Prepare and before the node ordering phase.
    /// </summary>
    public virtual void RouteRecursiveEdges(LayoutGraph graph, ILayers layers, ILayoutDataProvider provider, IItemFactory factory) {
        // recursiveEdgeSet is null when Prepare was not called or found no recursive edges. In
        // that case nothing is built, and dummyNodes stays null, which Restore relies on to return
        // early.
        if (recursiveEdgeSet != null) {
            IDataProvider nodeIds = graph.GetDataProvider(GroupingKeys.NodeIdDpKey);
            if (groupHierarchy.IsGroupingEnabled()) {
                groupHierarchy.UnhideGroupNodes();
                graph.AddDataProvider(GroupingKeys.NodeIdDpKey, new RecursiveEdgeStage.NodeIdPassthroughProvider(nodeIds));
            }
            GroupingSupport grouping = new GroupingSupport(graph);
            IDataProvider folderNodes = graph.GetDataProvider(HierarchicLayout.FolderNodesDpKey);
            bool hasSwimlanes = graph.GetDataProvider(HierarchicLayoutCore.SwimlaneDescriptorDpKey) != null;
            // Fresh per-run containers. CreateDummyNode and CreateDummyEdge add to these, and the
            // style-specific routines write into the side and group maps.
            edgeReverser = new EdgeReverser();
            hider = new LayoutGraphHider(graph);
            dummyNodes = new NodeList();
            reversedEdges = new EdgeList();
            westGroupMap = Maps.CreateHashedNodeMap();
            eastGroupMap = Maps.CreateHashedNodeMap();
            sideRouteDirections = Maps.CreateHashedEdgeMap();
            IDataProvider candidateSets = graph.GetDataProvider(PortCandidateSet.NodePortCandidateSetDpKey);
            PortConstraintProvider portConstraints = new PortConstraintProvider(portMode, portOptions, provider, candidateSets);
            IEdgeCursor cursor = recursiveEdges.Edges();
            while (cursor.Ok) {
                Edge edge = cursor.Edge;
                // The style is read before the port constraints are applied. The reversal for
                // styles 5 and 1 therefore happens after ApplyPortConstraints, and the routing
                // code then reads the constraints of the reversed edge.
                int style = this.GetEdgeStyle(edge);
                portConstraints.ApplyPortConstraints(edge, graph, factory);
                // Style 4 routes a source that lies wholly above the target with vertical turn
                // dummies. Style 5 is the same route after reversing the edge, so a target that
                // lies above the source becomes an upward case. An edge of style 0 runs along a
                // side, style 1 reverses it first, style 3 goes around the bottom and style 2 goes
                // around the top.
                if (style == 4) {
                    this.RouteVerticalRecursiveEdge(layers, provider, factory, grouping, edge);
                } else if (style == 5) {
                    edgeReverser.Reverse(graph, provider, edge);
                    reversedEdges.Add(edge);
                    this.RouteVerticalRecursiveEdge(layers, provider, factory, grouping, edge);
                } else if (style == 0) {
                    this.RouteSideRecursiveEdge(edge, provider, layers, factory, grouping, folderNodes, hasSwimlanes);
                } else if (style == 1) {
                    edgeReverser.Reverse(graph, provider, edge);
                    reversedEdges.Add(edge);
                    this.RouteSideRecursiveEdge(edge, provider, layers, factory, grouping, folderNodes, hasSwimlanes);
                } else if (style == 3) {
                    this.RouteAroundRecursiveEdge(edge, provider, layers, factory, grouping, false);
                } else if (style == 2) {
                    this.RouteAroundRecursiveEdge(edge, provider, layers, factory, grouping, true);
                } else if (style == 6) {
                    this.RouteSelfLoop(edge, provider, factory);
                }
                cursor.Next();
            }
            // Grouping is disposed before the group nodes are hidden again, so it never works on a
            // graph whose group nodes are hidden.
            grouping.Dispose();
            if (groupHierarchy.IsGroupingEnabled()) {
                groupHierarchy.HideGroupNodes();
                graph.AddDataProvider(GroupingKeys.NodeIdDpKey, nodeIds);
            }
        }
    }

    /// <summary>
    /// Handles edges whose two ends are the same node. If both ends are group proxies, the edge
    /// gets same-layer data: upper when the target constraint is missing or points North, lower
    /// when the source constraint is missing or either constraint points South, and upper in every
    /// other case. Otherwise the edge only gets weak temporary constraints, South at the source and
    /// North at the target, wherever no side is fixed.
    /// </summary>
    private void RouteSelfLoop(Edge edge, ILayoutDataProvider provider, IItemFactory factory) {
        IEdgeData edgeData = provider.GetEdgeData(edge);
        PortConstraint sourceConstraint = edgeData.SourcePortConstraint;
        PortConstraint targetConstraint = edgeData.TargetPortConstraint;
        if (provider.GetNodeData(edge.Source).Type == NodeDataType.ProxyForEdgeAtGroup && provider.GetNodeData(edge.Target).Type == NodeDataType.ProxyForEdgeAtGroup) {
            if (targetConstraint == null || targetConstraint.Side == PortSide.North) {
                factory.CreateRecursiveSameLayerEdgeData(edge, edgeData, true);
            } else if (sourceConstraint == null || sourceConstraint.Side == PortSide.South || targetConstraint.Side == PortSide.South) {
                factory.CreateRecursiveSameLayerEdgeData(edge, edgeData, false);
            } else {
                factory.CreateRecursiveSameLayerEdgeData(edge, edgeData, true);
            }
        } else {
            if (sourceConstraint == null || sourceConstraint.Side == PortSide.Any) {
                factory.SetTemporaryPortConstraint(edge, true, PortConstraint.Create(PortSide.South, false));
            }
            if (targetConstraint == null || targetConstraint.Side == PortSide.Any) {
                factory.SetTemporaryPortConstraint(edge, false, PortConstraint.Create(PortSide.North, false));
            }
        }
    }

    /// <summary>
    /// Chooses the edges that need recursive routing and stores a route style for each. First it
    /// publishes this instance on the graph. For each edge that is not a self-loop, it finds the
    /// layer ranges of the two children of the nearest common ancestor that hold the source and the
    /// target, and it decides from how those ranges relate whether the edge runs vertically, along
    /// a side or around the group.
    /// </summary>
    public virtual void PrepareRecursiveEdges(LayoutGraph graph, ILayoutDataProvider provider) {
        graph.AddDataProvider(RecursiveEdgeStage.InstanceDpKey, DataProviders.CreateConstantDataProvider(this));
        IDataProvider nodeIds = graph.GetDataProvider(GroupingKeys.NodeIdDpKey);
        if (groupHierarchy.IsGroupingEnabled()) {
            groupHierarchy.UnhideGroupNodes();
            graph.AddDataProvider(GroupingKeys.NodeIdDpKey, new RecursiveEdgeStage.NodeIdPassthroughProviderCopy(nodeIds));
        }
        GroupingSupport grouping = new GroupingSupport(graph);
        IDataProvider folderNodes = graph.GetDataProvider(HierarchicLayout.FolderNodesDpKey);
        recursiveEdges = new EdgeList();
        edgeStyles = Maps.CreateHashedEdgeMap();
        IEdgeCursor cursor = graph.GetEdgeCursor();
        while (cursor.Ok) {
            Edge edge = cursor.Edge;
            if (this.IsRecursiveEdge(edge, grouping, provider, folderNodes)) {
                recursiveEdges.Add(edge);
                Node source = edge.Source;
                Node target = edge.Target;
                INodeData sourceData = provider.GetNodeData(source);
                INodeData targetData = provider.GetNodeData(target);
                if (edge.SelfLoop) {
                    edgeStyles.SetInt(edge, 6);
                } else {
                    bool sourceIsGroup = grouping.IsGroupNode(source);
                    bool targetIsGroup = grouping.IsGroupNode(target);
                    Node sourceGroup = sourceIsGroup ? source : sourceData.GroupNode;
                    Node targetGroup = targetIsGroup ? target : targetData.GroupNode;
                    GroupNodeInfo sourceInfo = sourceIsGroup ? groupHierarchy.GetGroupInfo(sourceGroup) : null;
                    GroupNodeInfo targetInfo = targetIsGroup ? groupHierarchy.GetGroupInfo(targetGroup) : null;
                    Node ancestor = grouping.GetNearestCommonAncestor(source, target);
                    // Each range is the span of the ancestor's child that contains the endpoint:
                    // the first and last layers of the group, or the single layer of a plain node.
                    // GetMinLayerBelow and GetMaxLayerBelow throw if the endpoint is the ancestor
                    // itself.
                    int sourceMin = this.GetMinLayerBelow(grouping, source, ancestor, provider);
                    int sourceMax = this.GetMaxLayerBelow(grouping, source, ancestor, provider);
                    int targetMin = this.GetMinLayerBelow(grouping, target, ancestor, provider);
                    int targetMax = this.GetMaxLayerBelow(grouping, target, ancestor, provider);
                    // The two flags are both false when the ranges overlap. For example, source
                    // 1..3 and target 4..6 give sourceAbove, while source 2..5 and target 4..6
                    // give neither flag.
                    bool sourceAbove = sourceMax < targetMin;
                    bool targetAbove = targetMax < sourceMin;
                    int recursiveStyle = (int)provider.GetEdgeData(edge).EdgeLayoutDescriptor.RecursiveEdgeStyle;
                    if (sourceAbove) {
                        edgeStyles.SetInt(edge, 4);
                    } else if (targetAbove) {
                        // A directed edge whose target lies above gets the reversed vertical style
                        // 5 only when both ends share a parent and each end is either a plain node
                        // that is not a folder, or has a fixed constraint that is not at the given
                        // side. Otherwise it gets side style 0. An undirected edge gets style 5 in
                        // every case.
                        if (recursiveStyle == (int) RecursiveEdgeStyle.Directed) {
                            if (grouping.GetParent(source) == grouping.GetParent(target)
                                && (!sourceIsGroup && !RecursiveEdgeStage.IsFolderNode(source, folderNodes) || this.HasConstraintNotAtSide(provider.GetEdgeData(edge), true, 2))
                                && (!targetIsGroup && !RecursiveEdgeStage.IsFolderNode(target, folderNodes) || this.HasConstraintNotAtSide(provider.GetEdgeData(edge), false, 1))) {
                                edgeStyles.SetInt(edge, 5);
                            } else {
                                edgeStyles.SetInt(edge, 0);
                            }
                        } else if (recursiveStyle != (int) RecursiveEdgeStyle.Undirected) {
                            throw new InvalidOperationException("Unknown recursive edge style");
                        } else {
                            edgeStyles.SetInt(edge, 5);
                        }
                    } else if (recursiveStyle == (int) RecursiveEdgeStyle.Undirected) {
                        // With overlapping ranges, an undirected edge compares each endpoint's own
                        // layers with the center of its child's range. An end lying above its
                        // center is upper. An end straddling its center borrows the decision from
                        // the other end, and for the target the fallback repeats the source's own
                        // test.
                        double sourceCenter = (sourceMin + sourceMax) * 0.5;
                        double targetCenter = (targetMin + targetMax) * 0.5;
                        int sourceFirst = (sourceIsGroup ? sourceInfo.FirstLayer.Index : sourceData.Layer);
                        int sourceLast = (sourceIsGroup ? sourceInfo.LastLayer.Index : sourceData.Layer);
                        int targetFirst = (targetIsGroup ? targetInfo.FirstLayer.Index : targetData.Layer);
                        int targetLast = (targetIsGroup ? targetInfo.LastLayer.Index : targetData.Layer);
                        bool sourceUpper;
                        // Example: source is a plain node in layer 1 inside a child spanning 1..5,
                        // so its center is 3 and 1 < 3 makes sourceUpper true. Target is a plain
                        // node in layer 4 inside a child spanning 2..5, so its center is 3.5, 4 is
                        // not below 3.5 and 4 > 3.5 makes targetUpper false. That gives style 1.
                        if (sourceLast < sourceCenter) {
                            sourceUpper = true;
                        } else if (sourceFirst > sourceCenter) {
                            sourceUpper = false;
                        } else if (targetLast < targetCenter) {
                            sourceUpper = true;
                        } else {
                            sourceUpper = false;
                        }
                        bool targetUpper;
                        if (targetLast < targetCenter) {
                            targetUpper = true;
                        } else if (targetFirst > targetCenter) {
                            targetUpper = false;
                        } else if (sourceLast < sourceCenter) {
                            targetUpper = true;
                        } else {
                            targetUpper = false;
                        }
                        // If both ends are upper the edge gets style 2, if only the source is
                        // upper style 1, if only the target is upper style 0, and if neither is
                        // upper style 3. Directed edges with overlapping ranges always get style
                        // 0.
                        if (sourceUpper && targetUpper) {
                            edgeStyles.SetInt(edge, 2);
                        } else if (sourceUpper) {
                            edgeStyles.SetInt(edge, 1);
                        } else if (targetUpper) {
                            edgeStyles.SetInt(edge, 0);
                        } else {
                            edgeStyles.SetInt(edge, 3);
                        }
                    } else if (recursiveStyle != (int) RecursiveEdgeStyle.Directed) {
                        throw new InvalidOperationException("Unknown recursive edge style");
                    } else {
                        edgeStyles.SetInt(edge, 0);
                    }
                }
            }
            cursor.Next();
        }
        // When no edge qualified, all three structures are set back to null. That is the signal
        // RouteRecursiveEdges and HasRecursiveEdges check for.
        if (!recursiveEdges.IsEmpty()) {
            recursiveEdgeSet = new HashSet(recursiveEdges);
        } else {
            recursiveEdgeSet = null;
            recursiveEdges = null;
            edgeStyles = null;
        }
        grouping.Dispose();
        if (groupHierarchy.IsGroupingEnabled()) {
            groupHierarchy.HideGroupNodes();
            graph.AddDataProvider(GroupingKeys.NodeIdDpKey, nodeIds);
        }
    }

    /// <summary>
    /// Walks up from the node until it reaches the child of ancestor that holds it, and returns
    /// that child's first layer if it is a group or its own layer if it is not. A null ancestor
    /// works like the root, because the walk stops where the parent is null.
    /// </summary>
    private int GetMinLayerBelow(GroupingSupport grouping, Node node, Node ancestor, ILayoutDataProvider provider) {
        Node current = node;
        while (current != ancestor) {
            Node parent = grouping.GetParent(current);
            if (parent == ancestor) {
                if (grouping.IsGroupNode(current)) {
                    return groupHierarchy.GetGroupInfo(current).FirstLayer.Index;
                }
                return provider.GetNodeData(current).Layer;
            }
            current = parent;
        }
        throw new InvalidOperationException("node is no descendant of commonAncestor");
    }

    /// <summary>
    /// Mirrors GetMinLayerBelow but returns the last layer of a group child. Together the two give
    /// the layer interval that Prepare compares.
    /// </summary>
    private int GetMaxLayerBelow(GroupingSupport grouping, Node node, Node ancestor, ILayoutDataProvider provider) {
        Node current = node;
        while (current != ancestor) {
            Node parent = grouping.GetParent(current);
            if (parent == ancestor) {
                if (grouping.IsGroupNode(current)) {
                    return groupHierarchy.GetGroupInfo(current).LastLayer.Index;
                }
                return provider.GetNodeData(current).Layer;
            }
            current = parent;
        }
        throw new InvalidOperationException("node is no descendant of commonAncestor");
    }

    /// <summary>
    /// Used for styles 4 and 5, where the source lies wholly above the target. Only a North
    /// constraint at the source or a South constraint at the target forces a turn. A dummy is then
    /// added in that endpoint's own layer and the chain is rerouted through it. With neither
    /// constraint, the edge stays as it is and nothing is hidden.
    /// </summary>
    private void RouteVerticalRecursiveEdge(ILayers layers, ILayoutDataProvider provider, IItemFactory factory, GroupingSupport grouping, Edge edge) {
        EdgeList dummyEdges = new EdgeList();
        IEdgeData edgeData = provider.GetEdgeData(edge);
        Node source = edge.Source;
        Node target = edge.Target;
        INodeData sourceData = provider.GetNodeData(source);
        INodeData targetData = provider.GetNodeData(target);
        int sourceLayer = sourceData.Layer;
        int targetLayer = targetData.Layer;
        Node sourceParent = RecursiveEdgeStage.GetParentGroup(sourceData, grouping);
        Node targetParent = RecursiveEdgeStage.GetParentGroup(targetData, grouping);
        PortConstraint sourceConstraint = edgeData.SourcePortConstraint;
        PortConstraint targetConstraint = edgeData.TargetPortConstraint;
        ILayer sourceLayerItem = layers.GetLayer(sourceLayer);
        ILayer targetLayerItem = layers.GetLayer(targetLayer);
        SwimlaneDescriptor sourceLane = sourceData.SwimLaneDescriptor;
        SwimlaneDescriptor targetLane = targetData.SwimLaneDescriptor;
        Node sourceDummy;
        // The source turn dummy is marked as side 0 and joins the source's parent group, with the
        // proxy's parent used for group proxies. The target dummy below is marked as side 1.
        // DistributeLabels and AssignRecursivePorts read these side marks.
        if (sourceConstraint != null && sourceConstraint.Side == PortSide.North) {
            sourceDummy = this.CreateDummyNode(edge, provider, factory, sourceLayerItem, sourceParent, 0, sourceLane);
            this.CreateDummyEdge(edge, factory, source, sourceDummy, true, false, dummyEdges);
        } else {
            sourceDummy = null;
        }
        Node targetDummy;
        if (targetConstraint != null && targetConstraint.Side == PortSide.South) {
            targetDummy = this.CreateDummyNode(edge, provider, factory, targetLayerItem, targetParent, 1, targetLane);
            this.CreateDummyEdge(edge, factory, targetDummy, target, false, true, dummyEdges);
        } else {
            targetDummy = null;
        }
        // The original edge is hidden only when at least one dummy exists. The chain then runs
        // source, then source dummy, then target dummy, then target, leaving out any dummy that
        // was not created.
        if (sourceDummy != null && targetDummy != null) {
            this.CreateDummyEdge(edge, factory, sourceDummy, targetDummy, false, false, dummyEdges);
            hider.Hide(edge);
        } else if (targetDummy != null) {
            this.CreateDummyEdge(edge, factory, source, targetDummy, true, false, dummyEdges);
            hider.Hide(edge);
        } else if (sourceDummy != null) {
            this.CreateDummyEdge(edge, factory, sourceDummy, target, false, true, dummyEdges);
            hider.Hide(edge);
        }
        this.DistributeLabels(edge, dummyEdges, provider);
    }

    /// <summary>
    /// Routes styles 2 (viaTop true) and 3 (viaTop false) around the group region. The route layer
    /// is the first or last boundary layer from GetBoundaryLayer. Each end either already sits on
    /// the route layer, or gets a dummy on it, and gets an extra turn dummy in its own layer when
    /// its port points away from the route side.
    /// </summary>
    private void RouteAroundRecursiveEdge(Edge edge, ILayoutDataProvider provider, ILayers layers, IItemFactory factory, GroupingSupport grouping, bool viaTop) {
        Node source = edge.Source;
        Node target = edge.Target;
        INodeData sourceData = provider.GetNodeData(source);
        INodeData targetData = provider.GetNodeData(target);
        IEdgeData edgeData = provider.GetEdgeData(edge);
        EdgeList dummyEdges = new EdgeList();
        int sourceLayer = sourceData.Layer;
        int targetLayer = targetData.Layer;
        ILayer sourceLayerItem = layers.GetLayer(sourceLayer);
        ILayer targetLayerItem = layers.GetLayer(targetLayer);
        INodeMap childMap = this.MapToAncestorChildren(edge, provider, grouping);
        int routeLayer = this.GetBoundaryLayer(edge, provider, childMap, grouping, viaTop);
        ILayer routeLayerItem = layers.GetLayer(routeLayer);
        sbyte routeSide = (sbyte)(viaTop ? 1 : 2);
        PortConstraint sourceConstraint = edgeData.SourcePortConstraint;
        PortConstraint targetConstraint = edgeData.TargetPortConstraint;
        if (sourceConstraint != null && sourceConstraint.Side == PortSide.Any) {
            sourceConstraint = PortConstraint.Create(viaTop ? PortSide.North : PortSide.South, sourceConstraint.Strong);
            factory.SetTemporaryPortConstraint(edge, true, sourceConstraint);
        }
        if (targetConstraint != null && targetConstraint.Side == PortSide.Any) {
            targetConstraint = PortConstraint.Create(viaTop ? PortSide.North : PortSide.South, targetConstraint.Strong);
            factory.SetTemporaryPortConstraint(edge, false, targetConstraint);
        }
        edgeData = provider.GetEdgeData(edge);
        // An end turns only when its fixed port points away from the route side and it does not
        // already sit on the route layer. For example, viaTop with a South source port in layer 4
        // and route layer 1 gives a turn.
        bool sourceTurns = sourceConstraint != null && (!viaTop && sourceConstraint.Side == PortSide.North || viaTop && sourceConstraint.Side == PortSide.South) && sourceData.Layer != routeLayer;
        bool targetTurns = targetConstraint != null && (viaTop && targetConstraint.Side == PortSide.South || !viaTop && targetConstraint.Side == PortSide.North) && targetData.Layer != routeLayer;
        Node sourceRouteNode;
        Node sourceTurnNode;
        // An end already on the route layer connects directly, unless its port points to the
        // opposite side of the route. In that case it too gets a route dummy.
        if (sourceData.Layer == routeLayer && !this.HasOppositeSideConstraint(edgeData, true, routeSide)) {
            sourceRouteNode = source;
            sourceTurnNode = null;
        } else if (sourceTurns) {
            sourceTurnNode = this.CreateDummyNode(edge, provider, factory, sourceLayerItem, RecursiveEdgeStage.GetParentGroup(sourceData, grouping), 0, sourceData.SwimLaneDescriptor);
            sourceRouteNode = this.CreateDummyNodeAtLayer(edge, provider, factory, grouping, routeLayer, routeLayerItem, viaTop, true, 0, sourceData.SwimLaneDescriptor);
        } else {
            sourceRouteNode = this.CreateDummyNodeAtLayer(edge, provider, factory, grouping, routeLayer, routeLayerItem, viaTop, true, 0, sourceData.SwimLaneDescriptor);
            sourceTurnNode = null;
        }
        Node targetRouteNode;
        Node targetTurnNode;
        if (targetData.Layer == routeLayer && !this.HasOppositeSideConstraint(edgeData, false, routeSide)) {
            targetRouteNode = target;
            targetTurnNode = null;
        } else if (targetTurns) {
            targetTurnNode = this.CreateDummyNode(edge, provider, factory, targetLayerItem, RecursiveEdgeStage.GetParentGroup(targetData, grouping), 1, targetData.SwimLaneDescriptor);
            targetRouteNode = this.CreateDummyNodeAtLayer(edge, provider, factory, grouping, routeLayer, routeLayerItem, viaTop, false, 1, targetData.SwimLaneDescriptor);
        } else {
            targetRouteNode = this.CreateDummyNodeAtLayer(edge, provider, factory, grouping, routeLayer, routeLayerItem, viaTop, false, 1, targetData.SwimLaneDescriptor);
            targetTurnNode = null;
        }
        // When both ends got route dummies, the two ends are joined to their route nodes, and the
        // route nodes are joined by a same-layer dummy edge that is drawn above or below, matching
        // viaTop. An end without any constraint gets a weak port toward the route side on its
        // first dummy edge.
        if (sourceRouteNode != source && targetRouteNode != target) {
            Edge sourceEdge;
            if (sourceTurns) {
                sourceEdge = this.CreateDummyEdge(edge, factory, source, sourceTurnNode, true, false, dummyEdges);
                this.CreateDummyEdge(edge, factory, sourceTurnNode, sourceRouteNode, false, false, dummyEdges);
            } else {
                sourceEdge = this.CreateDummyEdge(edge, factory, source, sourceRouteNode, true, false, dummyEdges);
            }
            if (sourceConstraint == null) {
                factory.SetTemporaryPortConstraint(sourceEdge, true, viaTop ? PortConstraint.Create(PortSide.North, false) : PortConstraint.Create(PortSide.South, false));
            }
            Edge targetEdge;
            if (targetTurns) {
                targetEdge = this.CreateDummyEdge(edge, factory, targetTurnNode, target, false, true, dummyEdges);
                this.CreateDummyEdge(edge, factory, targetRouteNode, targetTurnNode, false, false, dummyEdges);
            } else {
                targetEdge = this.CreateDummyEdge(edge, factory, targetRouteNode, target, false, true, dummyEdges);
            }
            if (targetConstraint == null) {
                factory.SetTemporaryPortConstraint(targetEdge, false, viaTop ? PortConstraint.Create(PortSide.North, false) : PortConstraint.Create(PortSide.South, false));
            }
            this.CreateSameLayerDummyEdge(edge, provider, factory, sourceRouteNode, targetRouteNode, false, false, viaTop, dummyEdges);
            hider.Hide(edge);
        } else if (sourceRouteNode != source) {
            Edge sourceEdge;
            if (sourceTurns) {
                sourceEdge = this.CreateDummyEdge(edge, factory, source, sourceTurnNode, true, false, dummyEdges);
                this.CreateDummyEdge(edge, factory, sourceTurnNode, sourceRouteNode, false, false, dummyEdges);
            } else {
                sourceEdge = this.CreateDummyEdge(edge, factory, source, sourceRouteNode, true, false, dummyEdges);
            }
            if (sourceConstraint == null) {
                factory.SetTemporaryPortConstraint(sourceEdge, true, viaTop ? PortConstraint.Create(PortSide.North, false) : PortConstraint.Create(PortSide.South, false));
            }
            Edge routeEdge = this.CreateDummyEdge(edge, factory, sourceRouteNode, targetRouteNode, false, true, dummyEdges);
            factory.SetTemporaryPortConstraint(routeEdge, true, viaTop ? PortConstraint.Create(PortSide.North, false) : PortConstraint.Create(PortSide.South, false));
            hider.Hide(edge);
        } else if (targetRouteNode != target) {
            Edge targetEdge;
            if (targetTurns) {
                targetEdge = this.CreateDummyEdge(edge, factory, targetTurnNode, target, false, true, dummyEdges);
                this.CreateDummyEdge(edge, factory, targetRouteNode, targetTurnNode, false, false, dummyEdges);
            } else {
                targetEdge = this.CreateDummyEdge(edge, factory, targetRouteNode, target, false, true, dummyEdges);
            }
            if (targetConstraint == null) {
                factory.SetTemporaryPortConstraint(targetEdge, false, viaTop ? PortConstraint.Create(PortSide.North, false) : PortConstraint.Create(PortSide.South, false));
            }
            Edge routeEdge = this.CreateDummyEdge(edge, factory, sourceRouteNode, targetRouteNode, true, false, dummyEdges);
            factory.SetTemporaryPortConstraint(routeEdge, false, viaTop ? PortConstraint.Create(PortSide.North, false) : PortConstraint.Create(PortSide.South, false));
            hider.Hide(edge);
        } else if (sourceConstraint != null && targetConstraint != null) {
            factory.CreateRecursiveSameLayerEdgeData(edge, edgeData, viaTop);
        } else {
            if (sourceConstraint == null) {
                factory.SetTemporaryPortConstraint(edge, true, viaTop ? PortConstraint.Create(PortSide.North, false) : PortConstraint.Create(PortSide.South, false));
            }
            if (targetConstraint == null) {
                factory.SetTemporaryPortConstraint(edge, false, viaTop ? PortConstraint.Create(PortSide.North, false) : PortConstraint.Create(PortSide.South, false));
            }
        }
        this.DistributeLabels(edge, dummyEdges, provider);
    }

    /// <summary>
    /// Swaps the side codes in the pairs 1 and 2, and 4 and 8. Any other code maps to itself. It
    /// then tests whether the constraint at the chosen end has exactly that swapped code. A missing
    /// constraint gives false.
    /// </summary>
    private bool HasOppositeSideConstraint(IEdgeData edgeData, bool atSource, sbyte side) {
        sbyte opposite;
        if (side == 1) {
            opposite = 2;
        } else if (side == 2) {
            opposite = 1;
        } else if (side == 4) {
            opposite = 8;
        } else if (side == 8) {
            opposite = 4;
        } else {
            opposite = side;
        }
        if (atSource) {
            return edgeData.SourcePortConstraint != null && (sbyte)edgeData.SourcePortConstraint.Side == opposite;
        }
        return edgeData.TargetPortConstraint != null && (sbyte)edgeData.TargetPortConstraint.Side == opposite;
    }

    /// <summary>
    /// Routes styles 0 and 1 along the outside of the group region. The boundary layers minLayer
    /// and maxLayer enclose both ends. Ends nested below the common ancestor may first get a turn
    /// dummy. The route then either stays in one layer, crosses between the boundary layers through
    /// two middle dummies, or runs along one boundary layer.
    /// </summary>
    private void RouteSideRecursiveEdge(Edge edge, ILayoutDataProvider provider, ILayers layers, IItemFactory factory, GroupingSupport grouping, IDataProvider folderNodes, bool hasSwimlanes) {
        EdgeList dummyEdges = new EdgeList();
        IEdgeData edgeData = provider.GetEdgeData(edge);
        Node source = edge.Source;
        Node target = edge.Target;
        INodeData sourceData = provider.GetNodeData(source);
        INodeData targetData = provider.GetNodeData(target);
        INodeMap childMap = this.MapToAncestorChildren(edge, provider, grouping);
        Node sourceParent = RecursiveEdgeStage.GetParentGroup(sourceData, grouping);
        Node targetParent = RecursiveEdgeStage.GetParentGroup(targetData, grouping);
        int minLayer = this.GetBoundaryLayer(edge, provider, childMap, grouping, true);
        int maxLayer = this.GetBoundaryLayer(edge, provider, childMap, grouping, false);
        int sourceLayer = sourceData.Layer;
        int targetLayer = targetData.Layer;
        ILayer sourceLayerItem = layers.GetLayer(sourceLayer);
        ILayer targetLayerItem = layers.GetLayer(targetLayer);
        Node commonAncestor = RecursiveEdgeStage.GetCommonAncestor(edge, provider, grouping);
        bool sourceIsGroup = RecursiveEdgeStage.IsGroupNode(source, sourceData, grouping);
        bool sourceIsFolder = RecursiveEdgeStage.IsFolderNode(source, folderNodes);
        bool targetIsGroup = RecursiveEdgeStage.IsGroupNode(target, targetData, grouping);
        bool targetIsFolder = RecursiveEdgeStage.IsFolderNode(target, folderNodes);
        bool sourceInTargetGroup = this.IsInsideGroupOf(source, targetData, target, grouping, provider);
        bool targetInSourceGroup = this.IsInsideGroupOf(target, sourceData, source, grouping, provider);
        PortConstraint sourceConstraint = edgeData.SourcePortConstraint;
        PortConstraint targetConstraint = edgeData.TargetPortConstraint;
        // Swimlane lookup runs only when swimlanes exist. The lane found is given to the middle
        // dummies, which belong to the common ancestor.
        SwimlaneDescriptor commonLane = hasSwimlanes ? this.FindSwimlaneForEdge(edge, provider, grouping) : null;
        SwimlaneDescriptor sourceLane = sourceData.SwimLaneDescriptor;
        SwimlaneDescriptor targetLane = targetData.SwimLaneDescriptor;
        bool sourceInAncestor = sourceParent == commonAncestor;
        bool targetInAncestor = targetParent == commonAncestor;
        ILayer minLayerItem = layers.GetLayer(minLayer);
        ILayer maxLayerItem = layers.GetLayer(maxLayer);
        Node sourceStart;
        if (!sourceInAncestor && sourceConstraint != null && sourceConstraint.Side == PortSide.North) {
            sourceStart = this.CreateDummyNode(edge, provider, factory, sourceLayerItem, sourceParent, 0, sourceLane);
            this.CreateDummyEdgeWithPort(edge, factory, 1, source, sourceStart, true, false, false, dummyEdges);
        } else {
            sourceStart = source;
        }
        Node targetEnd;
        if (!targetInAncestor && targetConstraint != null && targetConstraint.Side == PortSide.South) {
            targetEnd = this.CreateDummyNode(edge, provider, factory, targetLayerItem, targetParent, 1, targetLane);
            this.CreateDummyEdgeWithPort(edge, factory, 2, targetEnd, target, false, true, true, dummyEdges);
        } else {
            targetEnd = target;
        }
        sbyte sourceSide;
        // A nested end, a group or a folder defaults to South at the source. A plain node directly
        // in the ancestor defaults to North. A non-Any constraint is kept only when the end lies
        // directly in the ancestor. The target rules mirror this with North and South swapped.
        if (!sourceInAncestor || sourceIsGroup || sourceIsFolder) {
            sourceSide = (sbyte)((!sourceInAncestor || sourceConstraint == null || sourceConstraint.Side == PortSide.Any) ? PortSide.South : sourceConstraint.Side);
        } else {
            sourceSide = (sbyte)((sourceConstraint == null || sourceConstraint.Side == PortSide.Any) ? PortSide.North : sourceConstraint.Side);
        }
        sbyte targetSide;
        if (!targetInAncestor || targetIsGroup || targetIsFolder) {
            targetSide = (sbyte)((!targetInAncestor || targetConstraint == null || targetConstraint.Side == PortSide.Any) ? PortSide.North : targetConstraint.Side);
        } else {
            targetSide = (sbyte)((targetConstraint == null || targetConstraint.Side == PortSide.Any) ? PortSide.South : targetConstraint.Side);
        }
        // With a single boundary layer, opposite sides (South to North or North to South) are
        // joined through one middle dummy in that layer. An unchanged edge with other sides
        // becomes same-layer data for each end rule that matches. If only turn dummies were added,
        // they are linked directly.
        if (minLayer == maxLayer) {
            ILayer routeLayerItem = maxLayerItem;
            if (sourceSide == (sbyte) PortSide.South && targetSide == (sbyte) PortSide.North || sourceSide == (sbyte) PortSide.North && targetSide == (sbyte) PortSide.South) {
                Node middle = this.CreateDummyNode(edge, provider, factory, routeLayerItem, commonAncestor, 2, commonLane);
                bool startIsSource = sourceStart == source;
                this.CreateDummyEdgeWithPort(edge, factory, sourceSide, sourceStart, middle, startIsSource, false, false, dummyEdges);
                bool endIsTarget = targetEnd == target;
                this.CreateDummyEdgeWithPort(edge, factory, targetSide, middle, targetEnd, false, endIsTarget, true, dummyEdges);
                hider.Hide(edge);
            } else if (source == sourceStart && target == targetEnd) {
                if (!sourceInAncestor || (sourceIsGroup || sourceIsFolder) && sourceSide == (sbyte) PortSide.South) {
                    factory.CreateRecursiveSameLayerEdgeData(edge, edgeData, false);
                }
                if (!targetInAncestor || (targetIsGroup || targetIsFolder) && targetSide == (sbyte) PortSide.North) {
                    factory.CreateRecursiveSameLayerEdgeData(edge, edgeData, true);
                }
            } else {
                bool startIsSource = sourceStart == source;
                bool endIsTarget = targetEnd == target;
                Edge dummyEdge = this.CreateDummyEdge(edge, factory, sourceStart, targetEnd, startIsSource, endIsTarget, dummyEdges);
                if (source != sourceStart) {
                    factory.SetTemporaryPortConstraint(dummyEdge, true, PortConstraint.Create(PortSide.South, false));
                }
                if (target != targetEnd) {
                    factory.SetTemporaryPortConstraint(dummyEdge, false, PortConstraint.Create(PortSide.North, false));
                }
                hider.Hide(edge);
            }
        } else if (sourceSide == (sbyte) PortSide.South && targetSide == (sbyte) PortSide.North) {
            Node sourceRouteNode;
            if (sourceLayer != maxLayer) {
                sourceRouteNode = this.CreateDummyNodeAtLayer(edge, provider, factory, grouping, maxLayer, maxLayerItem, false, true, 0, sourceLane);
                this.CreateDummyEdge(edge, factory, sourceStart, sourceRouteNode, sourceStart == source, false, dummyEdges);
            } else {
                sourceRouteNode = sourceStart;
            }
            Node targetRouteNode;
            if (targetLayer != minLayer) {
                targetRouteNode = this.CreateDummyNodeAtLayer(edge, provider, factory, grouping, minLayer, minLayerItem, true, false, 1, targetLane);
                this.CreateDummyEdge(edge, factory, targetRouteNode, targetEnd, false, targetEnd == target, dummyEdges);
            } else {
                targetRouteNode = targetEnd;
            }
            Node lowerMiddle = this.CreateDummyNode(edge, provider, factory, maxLayerItem, commonAncestor, 2, commonLane);
            bool startIsSource = sourceRouteNode == source;
            this.CreateDummyEdgeWithPort(edge, factory, sourceSide, sourceRouteNode, lowerMiddle, startIsSource, false, false, dummyEdges);
            Node upperMiddle = this.CreateDummyNode(edge, provider, factory, minLayerItem, commonAncestor, 2, commonLane);
            bool endIsTarget = targetRouteNode == target;
            this.CreateDummyEdgeWithPort(edge, factory, targetSide, upperMiddle, targetRouteNode, false, endIsTarget, true, dummyEdges);
            this.CreateDummyEdge(edge, factory, lowerMiddle, upperMiddle, false, false, dummyEdges);
            hider.Hide(edge);
        } else if (sourceSide == (sbyte) PortSide.North && targetSide == (sbyte) PortSide.South) {
            Node sourceRouteNode;
            if (sourceLayer != minLayer) {
                sourceRouteNode = this.CreateDummyNodeAtLayer(edge, provider, factory, grouping, minLayer, minLayerItem, false, true, 0, sourceLane);
                this.CreateDummyEdge(edge, factory, sourceStart, sourceRouteNode, sourceStart == source, false, dummyEdges);
            } else {
                sourceRouteNode = sourceStart;
            }
            Node targetRouteNode;
            if (targetLayer != maxLayer) {
                targetRouteNode = this.CreateDummyNodeAtLayer(edge, provider, factory, grouping, maxLayer, maxLayerItem, true, false, 1, targetLane);
                this.CreateDummyEdge(edge, factory, targetRouteNode, targetEnd, false, targetEnd == target, dummyEdges);
            } else {
                targetRouteNode = targetEnd;
            }
            bool startIsSource = sourceRouteNode == source;
            Node upperMiddle = this.CreateDummyNode(edge, provider, factory, minLayerItem, commonAncestor, 2, commonLane);
            this.CreateDummyEdgeWithPort(edge, factory, sourceSide, sourceRouteNode, upperMiddle, startIsSource, false, false, dummyEdges);
            Node lowerMiddle = this.CreateDummyNode(edge, provider, factory, maxLayerItem, commonAncestor, 2, commonLane);
            bool endIsTarget = targetRouteNode == target;
            this.CreateDummyEdgeWithPort(edge, factory, targetSide, lowerMiddle, targetRouteNode, false, endIsTarget, true, dummyEdges);
            this.CreateDummyEdge(edge, factory, upperMiddle, lowerMiddle, false, false, dummyEdges);
            hider.Hide(edge);
        } else if (sourceSide != (sbyte) PortSide.South) {
            sideRouteDirections.SetInt(edge, 1);
            Node sourceRouteNode;
            if (sourceData.Layer != minLayer) {
                sourceRouteNode = this.CreateDummyNodeAtLayer(edge, provider, factory, grouping, minLayer, minLayerItem, true, true, 0, sourceLane);
                this.CreateDummyEdge(edge, factory, sourceStart, sourceRouteNode, sourceStart == source, false, dummyEdges);
            } else {
                sourceRouteNode = sourceStart;
            }
            Node targetRouteNode;
            if (targetData.Layer != minLayer) {
                targetRouteNode = this.CreateDummyNodeAtLayer(edge, provider, factory, grouping, minLayer, minLayerItem, true, false, 1, targetLane);
                this.CreateDummyEdge(edge, factory, targetRouteNode, targetEnd, false, target == targetEnd, dummyEdges);
            } else {
                targetRouteNode = targetEnd;
            }
            bool startIsSource = sourceRouteNode == source;
            bool endIsTarget = targetRouteNode == target;
            if (startIsSource && endIsTarget) {
                factory.CreateRecursiveSameLayerEdgeData(edge, edgeData, true);
            } else {
                this.CreateDummyEdgeWithPort(edge, factory, 1, sourceRouteNode, targetRouteNode, startIsSource, endIsTarget, !startIsSource, dummyEdges);
                hider.Hide(edge);
                // When one end is inside the other end's group and its route dummy is new, that
                // dummy is tied to the enclosing group for an East or West port. SortLayerNodes
                // then keeps it after or before that group in the layer.
                if (sourceInTargetGroup && !endIsTarget) {
                    if (targetSide == (sbyte) PortSide.East) {
                        eastGroupMap.Set(targetRouteNode, targetData.GroupNode);
                    } else if (targetSide == (sbyte) PortSide.West) {
                        westGroupMap.Set(targetRouteNode, targetData.GroupNode);
                    }
                } else if (targetInSourceGroup && !startIsSource) {
                    if (sourceSide == (sbyte) PortSide.East) {
                        eastGroupMap.Set(sourceRouteNode, sourceData.GroupNode);
                    } else if (sourceSide == (sbyte) PortSide.West) {
                        westGroupMap.Set(sourceRouteNode, sourceData.GroupNode);
                    }
                }
            }
        } else if (targetSide != (sbyte) PortSide.North) {
            sideRouteDirections.SetInt(edge, 2);
            Node targetRouteNode;
            if (targetData.Layer != maxLayer) {
                targetRouteNode = this.CreateDummyNodeAtLayer(edge, provider, factory, grouping, maxLayer, maxLayerItem, false, false, 1, targetLane);
                this.CreateDummyEdge(edge, factory, targetRouteNode, targetEnd, false, target == targetEnd, dummyEdges);
            } else {
                targetRouteNode = targetEnd;
            }
            Node sourceRouteNode;
            if (sourceData.Layer != maxLayer) {
                sourceRouteNode = this.CreateDummyNodeAtLayer(edge, provider, factory, grouping, maxLayer, maxLayerItem, false, true, 0, sourceLane);
                this.CreateDummyEdge(edge, factory, sourceStart, sourceRouteNode, source == sourceStart, false, dummyEdges);
            } else {
                sourceRouteNode = sourceStart;
            }
            bool startIsSource = sourceRouteNode == source;
            bool endIsTarget = targetRouteNode == target;
            if (startIsSource && endIsTarget) {
                factory.CreateRecursiveSameLayerEdgeData(edge, edgeData, false);
            } else {
                this.CreateDummyEdgeWithPort(edge, factory, 2, sourceRouteNode, targetRouteNode, startIsSource, endIsTarget, !startIsSource, dummyEdges);
                hider.Hide(edge);
                if (sourceInTargetGroup && !endIsTarget) {
                    if (targetSide == (sbyte) PortSide.East) {
                        eastGroupMap.Set(targetRouteNode, targetData.GroupNode);
                    } else if (targetSide == (sbyte) PortSide.West) {
                        westGroupMap.Set(targetRouteNode, targetData.GroupNode);
                    }
                } else if (targetInSourceGroup && !startIsSource) {
                    if (sourceSide == (sbyte) PortSide.East) {
                        eastGroupMap.Set(sourceRouteNode, sourceData.GroupNode);
                    } else if (sourceSide == (sbyte) PortSide.West) {
                        westGroupMap.Set(sourceRouteNode, sourceData.GroupNode);
                    }
                }
            }
        }
        this.DistributeLabels(edge, dummyEdges, provider);
    }

    /// <summary>
    /// Creates a dummy edge and then turns it into a same-layer edge drawn above or below, which is
    /// the horizontal link of an around-route.
    /// </summary>
    private Edge CreateSameLayerDummyEdge(Edge edge, ILayoutDataProvider provider, IItemFactory factory, Node from, Node to, bool fromIsSource, bool toIsTarget, bool upper, EdgeList dummyEdges) {
        Edge dummyEdge = this.CreateDummyEdge(edge, factory, from, to, fromIsSource, toIsTarget, dummyEdges);
        IEdgeData edgeData = provider.GetEdgeData(dummyEdge);
        factory.CreateRecursiveSameLayerEdgeData(dummyEdge, edgeData, upper);
        return dummyEdge;
    }

    /// <summary>
    /// Creates a dummy edge and gives it a weak temporary constraint at one end. atSource chooses
    /// the end, and side is cast straight to PortSide.
    /// </summary>
    private Edge CreateDummyEdgeWithPort(Edge edge, IItemFactory factory, sbyte side, Node from, Node to, bool fromIsSource, bool toIsTarget, bool atSource, EdgeList dummyEdges) {
        Edge dummyEdge = this.CreateDummyEdge(edge, factory, from, to, fromIsSource, toIsTarget, dummyEdges);
        factory.SetTemporaryPortConstraint(dummyEdge, atSource, PortConstraint.Create((PortSide)side, false));
        return dummyEdge;
    }

    /// <summary>
    /// Each dummy edge enters the local list used for labels, joins recursiveEdgeSet and inherits
    /// the original's style. Because of this, GetEdgeStyle and IsRecursiveDummyEdge treat it like
    /// its original.
    /// </summary>
    private Edge CreateDummyEdge(Edge edge, IItemFactory factory, Node from, Node to, bool fromIsSource, bool toIsTarget, EdgeList dummyEdges) {
        Edge dummyEdge = factory.CreateRecursiveDummyEdge(from, to, edge, fromIsSource, toIsTarget);
        dummyEdges.Add(dummyEdge);
        recursiveEdgeSet.TryAdd(dummyEdge);
        edgeStyles.Set(dummyEdge, edgeStyles.Get(edge));
        return dummyEdge;
    }

    /// <summary>
    /// Puts a dummy into the given layer and lane, marks its side (0 source end, 1 target end, 2
    /// middle, as the callers pass them) and assigns it to the group. It is then recorded for
    /// Restore and the ordering hooks.
    /// </summary>
    private Node CreateDummyNode(Edge edge, ILayoutDataProvider provider, IItemFactory factory, ILayer layer, Node group, sbyte side, SwimlaneDescriptor lane) {
        Node dummy = factory.CreateRecursiveEdgeDummy(layer, edge, lane);
        ((NodeDataTypes.RecursiveEdgeDummyNodeData)provider.GetNodeData(dummy)).SetSide(side);
        this.AssignGroup(dummy, group, provider);
        dummyNodes.Add(dummy);
        return dummy;
    }

    /// <summary>
    /// Like CreateDummyNode, but the group is found by AssignGroupForLayer from the endpoint's
    /// nesting and the boundary layer, not passed in.
    /// </summary>
    private Node CreateDummyNodeAtLayer(Edge edge, ILayoutDataProvider provider, IItemFactory factory, GroupingSupport grouping, int layerIndex, ILayer layer, bool firstLayer, bool fromSource, sbyte side, SwimlaneDescriptor lane) {
        Node dummy = factory.CreateRecursiveEdgeDummy(layer, edge, lane);
        ((NodeDataTypes.RecursiveEdgeDummyNodeData)provider.GetNodeData(dummy)).SetSide(side);
        this.AssignGroupForLayer(dummy, edge, layerIndex, provider, grouping, firstLayer, fromSource);
        dummyNodes.Add(dummy);
        return dummy;
    }

    /// <summary>
    /// Picks the node whose swimlane the middle dummies of a side route should use, and returns a
    /// copy of that lane with its computed index. If the source has no common span, the target is
    /// used. If only the target lacks one, the source is used. Otherwise the extreme lanes of the
    /// two spans decide, guided by East and West constraints and by lane distances.
    /// </summary>
    private SwimlaneDescriptor FindSwimlaneForEdge(Edge edge, ILayoutDataProvider provider, GroupingSupport grouping) {
        Node source = edge.Source;
        Node target = edge.Target;
        GroupNodeInfo sourceSpan = this.GetCommonGroupSpan(edge, true, provider);
        GroupNodeInfo targetSpan = this.GetCommonGroupSpan(edge, false, provider);
        IEdgeData edgeData = provider.GetEdgeData(edge);
        PortConstraint sourceConstraint = edgeData.SourcePortConstraint;
        PortConstraint targetConstraint = edgeData.TargetPortConstraint;
        Node laneNode = null;
        // A span that is not null but has a null GroupNode stands for the top level here and falls
        // to the same shortcuts.
        if (sourceSpan != null && sourceSpan.GroupNode != null) {
            if (targetSpan != null && targetSpan.GroupNode != null) {
                Node sourceLeft = this.FindExtremeLaneNode(sourceSpan.GroupNode, provider, grouping, true);
                Node sourceRight = this.FindExtremeLaneNode(sourceSpan.GroupNode, provider, grouping, false);
                Node targetLeft = this.FindExtremeLaneNode(targetSpan.GroupNode, provider, grouping, true);
                Node targetRight = this.FindExtremeLaneNode(targetSpan.GroupNode, provider, grouping, false);
                INodeData sourceData = provider.GetNodeData(source);
                bool targetInSource = this.IsInsideGroupOf(target, sourceData, source, grouping, provider);
                if (!sourceSpan.Equals(targetSpan)) {
                    int sourceMinLane;
                    int sourceMaxLane;
                    // The lane range of a span is taken from its leftmost and rightmost member
                    // lanes. A missing side copies the other side, and -1 for both means no member
                    // has a lane.
                    if (sourceLeft != null && sourceRight != null) {
                        sourceMinLane = provider.GetNodeData(sourceLeft).SwimLaneDescriptor.ComputedLaneIndex;
                        sourceMaxLane = provider.GetNodeData(sourceRight).SwimLaneDescriptor.ComputedLaneIndex;
                    } else if (sourceLeft != null) {
                        sourceMinLane = provider.GetNodeData(sourceLeft).SwimLaneDescriptor.ComputedLaneIndex;
                        sourceMaxLane = sourceMinLane;
                    } else if (sourceRight != null) {
                        sourceMaxLane = provider.GetNodeData(sourceRight).SwimLaneDescriptor.ComputedLaneIndex;
                        sourceMinLane = sourceMaxLane;
                    } else {
                        sourceMinLane = -1;
                        sourceMaxLane = -1;
                    }
                    int targetMinLane;
                    int targetMaxLane;
                    if (targetLeft != null && targetRight != null) {
                        targetMinLane = provider.GetNodeData(targetLeft).SwimLaneDescriptor.ComputedLaneIndex;
                        targetMaxLane = provider.GetNodeData(targetRight).SwimLaneDescriptor.ComputedLaneIndex;
                    } else if (targetLeft != null) {
                        targetMinLane = provider.GetNodeData(targetLeft).SwimLaneDescriptor.ComputedLaneIndex;
                        targetMaxLane = targetMinLane;
                    } else if (targetRight != null) {
                        targetMaxLane = provider.GetNodeData(targetRight).SwimLaneDescriptor.ComputedLaneIndex;
                        targetMinLane = targetMaxLane;
                    } else {
                        targetMinLane = -1;
                        targetMaxLane = -1;
                    }
                    // An East source goes to the further right of the two right extremes, unless
                    // the target has a West port and is not inside the source. In that case it
                    // goes to the further left. For example, source lanes 1..3 and target lanes
                    // 2..5 with an East source give targetRight, since 3 < 5.
                    if (sourceConstraint != null && (sourceConstraint.Side == PortSide.East || sourceConstraint.Side == PortSide.West)) {
                        if (sourceConstraint.Side == PortSide.East) {
                            if (!this.HasOppositeSideConstraint(edgeData, false, 4) || targetInSource) {
                                laneNode = sourceMaxLane < targetMaxLane ? targetRight : sourceRight;
                            } else {
                                laneNode = sourceMinLane < targetMinLane ? sourceLeft : targetLeft;
                            }
                        } else if (sourceConstraint.Side == PortSide.West) {
                            if (!this.HasOppositeSideConstraint(edgeData, false, 8)) {
                                laneNode = sourceMinLane < targetMinLane ? sourceLeft : targetLeft;
                            } else {
                                laneNode = sourceMaxLane < targetMaxLane ? targetRight : sourceRight;
                            }
                        }
                    } else if (targetConstraint != null && (targetConstraint.Side == PortSide.East || targetConstraint.Side == PortSide.West)) {
                        if (targetConstraint.Side == PortSide.East) {
                            laneNode = sourceMaxLane < targetMaxLane ? targetRight : sourceRight;
                        } else if (targetConstraint.Side == PortSide.West) {
                            laneNode = sourceMinLane < targetMinLane ? sourceLeft : targetLeft;
                        }
                    } else if (sourceMinLane == sourceMaxLane && sourceMinLane == -1) {
                        laneNode = (targetLeft != null ? targetLeft : targetRight);
                    } else if (targetMinLane == targetMaxLane && targetMinLane == -1) {
                        laneNode = (sourceLeft != null ? sourceLeft : sourceRight);
                    } else {
                        // Without side ports, both endpoints measure how far their own lanes are
                        // from the combined range's edges. If both are nearer the left, the left
                        // extreme is used. If both are nearer the right, the right extreme is
                        // used. Otherwise the endpoint whose two distances differ less decides,
                        // with ties going left.
                        int minLane = Math.Min(sourceMinLane, targetMinLane);
                        int maxLane = Math.Max(sourceMaxLane, targetMaxLane);
                        int[] sourceDistances = this.GetLaneDistances(provider, source, grouping, minLane, maxLane);
                        int[] targetDistances = this.GetLaneDistances(provider, target, grouping, minLane, maxLane);
                        if (sourceDistances[0] < sourceDistances[1] && targetDistances[0] < targetDistances[1]) {
                            laneNode = (sourceMinLane >= 0 && sourceMinLane < targetMinLane) ? sourceLeft : targetLeft;
                        } else if (sourceDistances[0] > sourceDistances[1] && targetDistances[0] > targetDistances[1]) {
                            laneNode = (sourceMaxLane >= 0 && sourceMaxLane < targetMaxLane) ? targetRight : sourceRight;
                        } else {
                            int sourceSpread = Math.Abs(sourceDistances[0] - sourceDistances[1]);
                            int targetSpread = Math.Abs(targetDistances[0] - targetDistances[1]);
                            if (sourceSpread <= targetSpread) {
                                laneNode = (sourceMinLane >= 0 && sourceMinLane < targetMinLane) ? sourceLeft : targetLeft;
                            } else {
                                laneNode = (sourceMaxLane >= 0 && sourceMaxLane < targetMaxLane) ? targetRight : sourceRight;
                            }
                        }
                    }
                } else if (sourceLeft != null && sourceRight != null) {
                    // Within one shared span, the span's own left or right extreme is chosen by
                    // the same rules.
                    int sourceMinLane = provider.GetNodeData(sourceLeft).SwimLaneDescriptor.ComputedLaneIndex;
                    int sourceMaxLane = provider.GetNodeData(sourceRight).SwimLaneDescriptor.ComputedLaneIndex;
                    if (sourceConstraint != null && (sourceConstraint.Side == PortSide.East || sourceConstraint.Side == PortSide.West)) {
                        if (sourceConstraint.Side == PortSide.East) {
                            laneNode = (!this.HasOppositeSideConstraint(edgeData, false, 4) || targetInSource) ? sourceRight : sourceLeft;
                        } else if (sourceConstraint.Side == PortSide.West) {
                            laneNode = (!this.HasOppositeSideConstraint(edgeData, false, 8) || targetInSource) ? sourceLeft : sourceRight;
                        }
                    } else if (targetConstraint != null && (targetConstraint.Side == PortSide.East || targetConstraint.Side == PortSide.West)) {
                        if (targetConstraint.Side == PortSide.East) {
                            laneNode = sourceRight;
                        } else if (targetConstraint.Side == PortSide.West) {
                            laneNode = sourceLeft;
                        }
                    } else {
                        int[] sourceDistances = this.GetLaneDistances(provider, source, grouping, sourceMinLane, sourceMaxLane);
                        int[] targetDistances = this.GetLaneDistances(provider, target, grouping, sourceMinLane, sourceMaxLane);
                        // Distance pairs of -1 count as no information and choose the left
                        // extreme. A mixed case with the source closer to balance also chooses
                        // left, and otherwise the target-side right extreme is used.
                        if ((sourceDistances[0] == sourceDistances[1] && sourceDistances[0] == -1) || (targetDistances[0] == targetDistances[1] && targetDistances[0] == -1) || (sourceDistances[0] <= sourceDistances[1] && targetDistances[0] <= targetDistances[1])) {
                            laneNode = sourceLeft;
                        } else if (sourceDistances[0] >= sourceDistances[1] && targetDistances[0] >= targetDistances[1]) {
                            laneNode = sourceRight;
                        } else {
                            int sourceSpread = Math.Abs(sourceDistances[0] - sourceDistances[1]);
                            int targetSpread = Math.Abs(targetDistances[0] - targetDistances[1]);
                            if (sourceSpread <= targetSpread) {
                                laneNode = sourceLeft;
                            } else {
                                laneNode = targetRight;
                            }
                        }
                    }
                } else if (sourceLeft != null) {
                    laneNode = sourceLeft;
                } else if (targetLeft != null) {
                    laneNode = targetLeft;
                } else {
                    laneNode = null;
                }
            } else {
                laneNode = source;
            }
        } else {
            laneNode = target;
        }
        // A new descriptor is built from the chosen lane, and the computed index is copied over. A
        // null laneNode, or a node without a lane, gives null.
        SwimlaneDescriptor result = null;
        if (laneNode != null) {
            SwimlaneDescriptor lane = provider.GetNodeData(laneNode).SwimLaneDescriptor;
            if (lane != null) {
                result = new SwimlaneDescriptor(lane);
                result.SetComputedLaneIndex(lane.ComputedLaneIndex);
            }
        }
        return result;
    }

    /// <summary>
    /// Returns two numbers: how far the node's leftmost lane is from minLane and how far its
    /// rightmost lane is from maxLane, with -1 where nothing is known. For a plain node in lane 2
    /// with range 0..4, it returns {2, 2}.
    /// </summary>
    private int[] GetLaneDistances(ILayoutDataProvider provider, Node node, GroupingSupport grouping, int minLane, int maxLane) {
        int minDistance = -1;
        int maxDistance = -1;
        // A group uses its extreme descendants: the left one is measured against minLane and the
        // right one against maxLane. A plain node uses its own lane for both, and gives -1 if
        // either bound is -1.
        if (RecursiveEdgeStage.IsGroupNode(node, provider.GetNodeData(node), grouping)) {
            Node leftNode = this.FindExtremeLaneNode(node, provider, grouping, true);
            Node rightNode = this.FindExtremeLaneNode(node, provider, grouping, false);
            if (leftNode != null && rightNode != null) {
                SwimlaneDescriptor leftLane = provider.GetNodeData(leftNode).SwimLaneDescriptor;
                SwimlaneDescriptor rightLane = provider.GetNodeData(rightNode).SwimLaneDescriptor;
                if (leftLane != null && rightLane != null) {
                    minDistance = Math.Abs(leftLane.ComputedLaneIndex - minLane);
                    maxDistance = Math.Abs(rightLane.ComputedLaneIndex - maxLane);
                } else if (leftLane != null) {
                    minDistance = Math.Abs(leftLane.ComputedLaneIndex - minLane);
                } else if (rightLane != null) {
                    maxDistance = Math.Abs(rightLane.ComputedLaneIndex - maxLane);
                } else {
                    minDistance = -1;
                    maxDistance = -1;
                }
            } else if (leftNode != null) {
                SwimlaneDescriptor leftLane = provider.GetNodeData(leftNode).SwimLaneDescriptor;
                minDistance = (leftLane != null) ? Math.Abs(leftLane.ComputedLaneIndex - minLane) : -1;
            } else if (rightNode != null) {
                SwimlaneDescriptor rightLane = provider.GetNodeData(rightNode).SwimLaneDescriptor;
                maxDistance = (rightLane != null) ? Math.Abs(rightLane.ComputedLaneIndex - maxLane) : -1;
            } else {
                minDistance = -1;
                maxDistance = -1;
            }
        } else {
            SwimlaneDescriptor lane = provider.GetNodeData(node).SwimLaneDescriptor;
            if (lane != null && minLane != -1 && maxLane != -1) {
                minDistance = Math.Abs(lane.ComputedLaneIndex - minLane);
                maxDistance = Math.Abs(lane.ComputedLaneIndex - maxLane);
            } else {
                minDistance = -1;
                maxDistance = -1;
            }
        }
        return new int[] { minDistance, maxDistance };
    }

    /// <summary>
    /// Returns the group whose layer span limits the route at the chosen end. If that end is a
    /// group proxy or a group begin or end marker and contains the other end, its own group is
    /// returned. Otherwise the result is the child of the nearest common group that lies on the
    /// path toward the first end. Null is returned when grouping is disabled.
    /// </summary>
    internal virtual GroupNodeInfo GetCommonGroupSpan(Edge edge, bool fromSource, ILayoutDataProvider provider) {
        if (!groupHierarchy.IsGroupingEnabled()) {
            return null;
        }
        else
        {
            Node first = (fromSource ? edge.Source : edge.Target);
            Node other = (fromSource ? edge.Target : edge.Source);
            INodeData firstData = provider.GetNodeData(first);
            // The endpoint that stands for a group is checked first from the chosen end and then
            // from the other end, so an edge into its own group's contents is limited by that
            // group.
            if (firstData.Type == NodeDataType.ProxyForEdgeAtGroup || firstData.Type == NodeDataType.GroupBegin || firstData.Type == NodeDataType.GroupEnd) {
                if (groupHierarchy.IsDescendantOf(other, firstData.GroupNode)) {
                    return groupHierarchy.GetGroupInfo(firstData.GroupNode);
                }
            }
            INodeData otherData = provider.GetNodeData(other);
            if (otherData.Type == NodeDataType.ProxyForEdgeAtGroup || otherData.Type == NodeDataType.GroupBegin || otherData.Type == NodeDataType.GroupEnd) {
                if (groupHierarchy.IsDescendantOf(first, otherData.GroupNode)) {
                    return groupHierarchy.GetGroupInfo(otherData.GroupNode);
                }
            }
            GroupNodeInfo firstInfo = groupHierarchy.GetGroupInfo(firstData.GroupNode);
            GroupNodeInfo otherInfo = groupHierarchy.GetGroupInfo(otherData.GroupNode);
            // When both ends are at top level, the info for the null group is returned, which
            // callers treat as the whole graph.
            if (firstInfo == null && otherInfo == null) {
                return groupHierarchy.GetGroupInfo(null);
            } else if (firstInfo.Equals(otherInfo)) {
                return firstInfo;
            } else {
                // Collects the other end's group chain. If the first end's group appears on it,
                // the group just below it on the other chain is returned. Otherwise the walk goes
                // up from the first group to the first shared ancestor and returns the group just
                // below it. For example, chains A, P, R and B, P, R give A.
                HashSet otherAncestors = new HashSet();
                if (otherInfo.Parent == null) {
                    otherAncestors.TryAdd(otherInfo);
                } else {
                    GroupNodeInfo previous = null;
                    for (GroupNodeInfo current = otherInfo;
                        current != null;
                        current = current.Parent) {

                        if (current == firstInfo) {
                            if (previous == null) {
                                return groupHierarchy.GetGroupInfo(null);
                            }

                            return previous;
                        }
                        otherAncestors.TryAdd(current);
                        previous = current;
                    }
                }
                GroupNodeInfo child = firstInfo;
                for (GroupNodeInfo current = firstInfo; current != null; current = current.Parent) {
                    if (otherAncestors.Contains(current)) {
                        return child;
                    }
                    child = current;
                }
                return groupHierarchy.GetGroupInfo(null);
            }
        }
    }

    /// <summary>
    /// Spreads the original edge's labels over its dummy edges. Edges touching the original source
    /// or target become the source and target parts. A middle edge that spans layers becomes the
    /// center part. Same-layer middle links become side parts. Each label goes to the part that
    /// matches its preferred placement, and when that part is missing, to the nearest part that
    /// exists.
    /// </summary>
    private void DistributeLabels(Edge edge, EdgeList dummyEdges, ILayoutDataProvider provider) {
        bool hasLabels = false;
        LabelLayoutData[] labels = null;
        if (originalLabels != null) {
            labels = (LabelLayoutData[])originalLabels.Get(edge);
            hasLabels = (labels != null && labels.Length > 0);
        }
        // Nothing happens if there are no labels or no dummy edges, for example a vertical route
        // that needed no turn dummies.
        if (hasLabels == false || dummyEdges.IsEmpty()) {
            return;
        } else {
            Edge centerEdge = null;
            Edge sourceEdge = null;
            Edge targetEdge = null;
            Edge sourceSideEdge = null;
            Edge targetSideEdge = null;
            bool sourceFlat = false;
            bool targetFlat = false;
            ListCell cell = dummyEdges.FirstCell;
            while (cell != null) {
                Edge dummyEdge = (Edge)cell.Info;
                ListCell next = cell.Succ();
                Node dummyTarget = dummyEdge.Target;
                Node dummySource = dummyEdge.Source;
                // This pass removes the end edges from dummyEdges, so only middle edges are left
                // for the next loop. The flat flag records an end edge whose two nodes share a
                // layer.
                if (dummySource == edge.Source || dummyTarget == edge.Source) {
                    dummyEdges.RemoveCell(cell);
                    sourceEdge = dummyEdge;
                    sourceFlat = (provider.GetNodeData(dummySource).Layer == provider.GetNodeData(dummyTarget).Layer);
                } else if (dummySource == edge.Target || dummyTarget == edge.Target) {
                    dummyEdges.RemoveCell(cell);
                    targetEdge = dummyEdge;
                    targetFlat = (provider.GetNodeData(dummySource).Layer == provider.GetNodeData(dummyTarget).Layer);
                }
                cell = next;
            }
            if (dummyEdges.IsEmpty() == false) {
                IEdgeCursor cursor = dummyEdges.Edges();
                while (cursor.Ok) {
                    Edge dummyEdge = cursor.Edge;
                    INodeData sourceData = provider.GetNodeData(dummyEdge.Source);
                    INodeData targetData = provider.GetNodeData(dummyEdge.Target);
                    // A middle edge between different layers is the center. A same-layer link
                    // between two dummies where neither side mark is 0 and one is 1 is the
                    // target-side link. A link where one mark is 0 is the source-side link. The
                    // last match of each kind wins.
                    if (sourceData.Layer != targetData.Layer) {
                        centerEdge = dummyEdge;
                    } else if (sourceData.Type == NodeDataType.RecursiveEdgeDummy && targetData.Type == NodeDataType.RecursiveEdgeDummy) {
                        if (((NodeDataTypes.RecursiveEdgeDummyNodeData)sourceData).GetSide() != 0 && ((NodeDataTypes.RecursiveEdgeDummyNodeData)targetData).GetSide() != 0) {
                            if (((NodeDataTypes.RecursiveEdgeDummyNodeData)sourceData).GetSide() == 1 || ((NodeDataTypes.RecursiveEdgeDummyNodeData)targetData).GetSide() == 1) {
                                targetSideEdge = dummyEdge;
                            }
                        } else {
                            sourceSideEdge = dummyEdge;
                        }
                    }
                    cursor.Next();
                }
            }
            // On a reversed edge, source and target labels swap parts so that they stay near their
            // original ends. Labels that are placed at none of source, target or center are not
            // handed to any dummy edge.
            bool reversed = provider.GetEdgeData(edge).Reversed;
            YList sourceLabels = new YList();
            YList targetLabels = new YList();
            YList centerLabels = new YList();
            for (int i = 0; i < labels.Length; i++) {
                LabelLayoutData label = labels[i];
                PreferredPlacementDescriptor descriptor = label.PreferredPlacementDescriptor;
                if (descriptor.IsAtSource) {
                    if (reversed == false) {
                        sourceLabels.Add(label);
                    } else {
                        targetLabels.Add(label);
                    }
                } else if (descriptor.IsAtTarget) {
                    if (reversed == false) {
                        targetLabels.Add(label);
                    } else {
                        sourceLabels.Add(label);
                    }
                } else if (descriptor.IsAtCenter) {
                    centerLabels.Add(label);
                }
            }
            YList sourceSideLabels = new YList();
            YList targetSideLabels = new YList();
            // Source labels without a source edge go to the source-side link, then the center,
            // then the target-side link, and finally the target list. Target labels follow the
            // mirrored order.
            if (!sourceLabels.IsEmpty() && sourceEdge == null) {
                if (sourceSideEdge != null) {
                    sourceSideLabels.Splice(sourceLabels);
                } else if (centerEdge != null) {
                    centerLabels.Splice(sourceLabels);
                } else if (targetSideEdge != null) {
                    targetSideLabels.Splice(sourceLabels);
                } else {
                    targetLabels.Splice(sourceLabels);
                }
            }
            if (!targetLabels.IsEmpty() && targetEdge == null) {
                if (targetSideEdge != null) {
                    targetSideLabels.Splice(targetLabels);
                } else if (centerEdge != null) {
                    centerLabels.Splice(targetLabels);
                } else if (sourceSideEdge != null) {
                    sourceSideLabels.Splice(targetLabels);
                } else {
                    sourceLabels.Splice(targetLabels);
                }
            }
            // Center labels without a center edge prefer an end edge that is not flat. Then they
            // go to the side link with fewer labels, with ties going to the source side, then to
            // either single side link, and last to the end edge with fewer labels.
            if (!centerLabels.IsEmpty() && centerEdge == null) {
                if ((!sourceFlat && sourceEdge != null) || (!targetFlat && targetEdge != null)) {
                    if (!sourceFlat && sourceEdge != null) {
                        sourceLabels.Splice(centerLabels);
                    } else {
                        targetLabels.Splice(centerLabels);
                    }
                } else if (sourceSideEdge != null && targetSideEdge != null) {
                    if (sourceSideLabels.Count <= targetSideLabels.Count) {
                        sourceSideLabels.Splice(centerLabels);
                    } else {
                        targetSideLabels.Splice(centerLabels);
                    }
                } else if (sourceSideEdge != null) {
                    sourceSideLabels.Splice(centerLabels);
                } else if (targetSideEdge != null) {
                    targetSideLabels.Splice(centerLabels);
                } else if (sourceEdge != null && targetEdge != null) {
                    if (sourceLabels.Count <= targetLabels.Count) {
                        sourceLabels.Splice(centerLabels);
                    } else {
                        targetLabels.Splice(centerLabels);
                    }
                } else if (sourceEdge != null) {
                    sourceLabels.Splice(centerLabels);
                } else {
                    targetLabels.Splice(centerLabels);
                }
            }
            // Only non-empty lists with an existing edge are written to labelMap. A list whose
            // edge is missing and that was never moved elsewhere is dropped.
            if (sourceEdge != null && !sourceLabels.IsEmpty()) {
                labelMap.Set(sourceEdge, sourceLabels.ToArray(new LabelLayoutData[sourceLabels.Count]));
            }
            if (centerEdge != null && !centerLabels.IsEmpty()) {
                labelMap.Set(centerEdge, centerLabels.ToArray(new LabelLayoutData[centerLabels.Count]));
            }
            if (targetEdge != null && !targetLabels.IsEmpty()) {
                labelMap.Set(targetEdge, targetLabels.ToArray(new LabelLayoutData[targetLabels.Count]));
            }
            if (sourceSideEdge != null && !sourceSideLabels.IsEmpty()) {
                labelMap.Set(sourceSideEdge, sourceSideLabels.ToArray(new LabelLayoutData[sourceSideLabels.Count]));
            }
            if (targetSideEdge != null && !targetSideLabels.IsEmpty()) {
                labelMap.Set(targetSideEdge, targetSideLabels.ToArray(new LabelLayoutData[targetSideLabels.Count]));
            }
            return;
        }
    }

    /// <summary>
    /// A missing folder provider means no node is a folder.
    /// </summary>
    private static bool IsFolderNode(Node node, IDataProvider folderNodes) {
        return folderNodes != null && folderNodes.GetBool(node);
    }

    /// <summary>
    /// True only for a constraint that is fixed to one side and whose side code differs from the
    /// one given. A missing or Any constraint gives false.
    /// </summary>
    private bool HasConstraintNotAtSide(IEdgeData edgeData, bool atSource, sbyte side) {
        PortConstraint constraint = atSource ? edgeData.SourcePortConstraint : edgeData.TargetPortConstraint;
        return (constraint != null && !constraint.AtAnySide && !((sbyte)constraint.Side == side));
    }

    /// <summary>
    /// Tests whether node lies among the descendants of group. A group proxy stands for its group
    /// on both sides of the test.
    /// </summary>
    private bool IsInsideGroupOf(Node node, INodeData groupData, Node group, GroupingSupport grouping, ILayoutDataProvider provider) {
        NodeList descendants = GetDescendants(group, groupData, grouping);
        INodeData nodeData = provider.GetNodeData(node);
        if (nodeData.Type == NodeDataType.ProxyForEdgeAtGroup) {
            return (descendants.IsEmpty() == false && descendants.Contains(nodeData.GroupNode));
        }
        else
        {
            return (descendants.IsEmpty() == false && descendants.Contains(node));
        }
    }

    /// <summary>
    /// Empty for childless nodes. A group proxy is resolved to the group it stands for.
    /// </summary>
    private NodeList GetDescendants(Node node, INodeData nodeData, GroupingSupport grouping) {
        if (!HasChildren(node, nodeData, grouping)) {
            return new NodeList();
        } else if (nodeData.Type != NodeDataType.ProxyForEdgeAtGroup) {
            return grouping.GetDescendants(node);
        } else {
            return grouping.GetDescendants(nodeData.GroupNode);
        }
    }

    private bool HasChildren(Node node, INodeData nodeData, GroupingSupport grouping) {
        if (nodeData.Type != NodeDataType.ProxyForEdgeAtGroup) {
            return grouping.HasChildren(node);
        } else {
            return grouping.HasChildren(nodeData.GroupNode);
        }
    }

    private static bool IsGroupNode(Node node, INodeData nodeData, GroupingSupport grouping) {
        if (nodeData.Type != NodeDataType.ProxyForEdgeAtGroup) {
            return grouping.IsGroupNode(node);
        } else {
            return grouping.IsGroupNode(nodeData.GroupNode);
        }
    }

    /// <summary>
    /// A group proxy stands for its group, so its parent is the group's parent and not the group
    /// itself.
    /// </summary>
    private static Node GetParentGroup(INodeData nodeData, GroupingSupport grouping) {
        if (nodeData.Type != NodeDataType.ProxyForEdgeAtGroup) {
            return nodeData.GroupNode;
        } else {
            return grouping.GetParent(nodeData.GroupNode);
        }
    }

    /// <summary>
    /// The nearest common ancestor of the two ends, with group proxies replaced by their groups.
    /// </summary>
    private static Node GetCommonAncestor(Edge edge, ILayoutDataProvider provider, GroupingSupport grouping) {
        Node source = edge.Source;
        Node target = edge.Target;
        INodeData sourceData = provider.GetNodeData(source);
        INodeData targetData = provider.GetNodeData(target);
        Node sourceNode = (sourceData.Type != NodeDataType.ProxyForEdgeAtGroup) ? source : sourceData.GroupNode;
        Node targetNode = (targetData.Type != NodeDataType.ProxyForEdgeAtGroup) ? target : targetData.GroupNode;
        return grouping.GetNearestCommonAncestor(sourceNode, targetNode);
    }

    /// <summary>
    /// A group proxy answers with the first or last layer of its group, and any other node answers
    /// with its own layer.
    /// </summary>
    private int GetLayerBound(INodeData nodeData, bool first) {
        if (nodeData.Type == NodeDataType.ProxyForEdgeAtGroup) {
            GroupNodeInfo info = groupHierarchy.GetGroupInfo(nodeData.GroupNode);
            if (first) {
                return info.FirstLayer.Index;
            }
            return info.LastLayer.Index;
        }
        else
        {
            return nodeData.Layer;
        }
    }

    /// <summary>
    /// Walks up from the endpoint's parent group toward the common ancestor and stops at the first
    /// group whose first layer (or last layer, when firstLayer is false) equals layerIndex.
    /// Otherwise it ends at the ancestor. For example, at boundary layer 2 with a parent spanning
    /// 3..6 and a grandparent spanning 2..8, the dummy joins the grandparent.
    /// </summary>
    private void AssignGroupForLayer(Node dummy, Edge edge, int layerIndex, ILayoutDataProvider provider, GroupingSupport grouping, bool firstLayer, bool fromSource) {
        Node source = edge.Source;
        Node target = edge.Target;
        Node ancestor = RecursiveEdgeStage.GetCommonAncestor(edge, provider, grouping);
        Node group = fromSource ? RecursiveEdgeStage.GetParentGroup(provider.GetNodeData(source), grouping) : RecursiveEdgeStage.GetParentGroup(provider.GetNodeData(target), grouping);
        for (; group != ancestor; group = grouping.GetParent(group)) {
            GroupNodeInfo info = groupHierarchy.GetGroupInfo(group);
            if (firstLayer && info.FirstLayer.Index == layerIndex) {
                break;
            }
            if (firstLayer == false && info.LastLayer.Index == layerIndex) {
                break;
            }
        }
        AssignGroup(dummy, group, provider);
    }

    /// <summary>
    /// Sets the dummy's group and, when grouping is enabled, adds it to that group's info so the
    /// group's layer lists include it.
    /// </summary>
    private void AssignGroup(Node dummy, Node group, ILayoutDataProvider provider) {
        ((INodeDataWriter)provider.GetNodeData(dummy)).SetNode(group);
        if (groupHierarchy.IsGroupingEnabled()) {
            groupHierarchy.GetGroupInfo(group).AddNode(dummy);
        }
    }

    /// <summary>
    /// Finds the first or last layer the route must go around. Where an end sits inside a child of
    /// the common ancestor, that child's span is used. Otherwise the end's own bound is used. The
    /// minimum or maximum is then pushed outward past any group under the ancestor that strictly
    /// straddles it.
    /// </summary>
    private int GetBoundaryLayer(Edge edge, ILayoutDataProvider provider, INodeMap childMap, GroupingSupport grouping, bool first) {
        INodeData sourceData = provider.GetNodeData(edge.Source);
        INodeData targetData = provider.GetNodeData(edge.Target);
        Node sourceNode = (sourceData.Type == NodeDataType.ProxyForEdgeAtGroup) ? sourceData.GroupNode : edge.Source;
        Node targetNode = (targetData.Type == NodeDataType.ProxyForEdgeAtGroup) ? targetData.GroupNode : edge.Target;
        GroupNodeInfo sourceInfo = groupHierarchy.GetGroupInfo((Node)childMap.Get(sourceNode));
        GroupNodeInfo targetInfo = groupHierarchy.GetGroupInfo((Node)childMap.Get(targetNode));
        int sourceBound = GetLayerBound(provider.GetNodeData(edge.Source), first);
        int targetBound = GetLayerBound(provider.GetNodeData(edge.Target), first);
        int result;
        // Example for first: source child spans 3..7 and target is a plain node in layer 2, so the
        // result is min(3, 2) = 2.
        if (first) {
            if (sourceInfo != null && targetInfo != null) {
                result = Math.Min(sourceInfo.FirstLayer.Index, targetInfo.FirstLayer.Index);
            } else if (sourceInfo != null) {
                result = Math.Min(sourceInfo.FirstLayer.Index, targetBound);
            } else if (targetInfo != null) {
                result = Math.Min(sourceBound, targetInfo.FirstLayer.Index);
            } else {
                result = Math.Min(sourceBound, targetBound);
            }
        } else if (sourceInfo != null && targetInfo != null) {
            result = Math.Max(sourceInfo.LastLayer.Index, targetInfo.LastLayer.Index);
        } else if (sourceInfo != null) {
            result = Math.Max(sourceInfo.LastLayer.Index, targetBound);
        } else if (targetInfo != null) {
            result = Math.Max(sourceBound, targetInfo.LastLayer.Index);
        } else {
            result = Math.Max(sourceBound, targetBound);
        }
        INodeCursor cursor = grouping.GetDescendants(RecursiveEdgeStage.GetCommonAncestor(edge, provider, grouping)).Nodes();
        while (cursor.Ok) {
            Node node = cursor.Node;
            if (grouping.HasChildren(node)) {
                GroupNodeInfo info = groupHierarchy.GetGroupInfo(node);
                // Only a group that reaches both above and below the current result moves it. For
                // example, a result of 4 with a group spanning 2..6 becomes 2 when first is set
                // and 6 otherwise. A group that merely ends at 4 leaves it unchanged.
                if (info.FirstLayer.Index < result && info.LastLayer.Index > result) {
                    if (first) {
                        result = Math.Min(result, info.FirstLayer.Index);
                    } else {
                        result = Math.Max(result, info.LastLayer.Index);
                    }
                }
            }
            cursor.Next();
        }
        return result;
    }

    /// <summary>
    /// Maps each end, with proxies replaced by their groups, to the child of the common ancestor
    /// that contains it, or to itself. Ends with no such child stay unmapped, and GetBoundaryLayer
    /// then falls back to their own layer bound.
    /// </summary>
    private INodeMap MapToAncestorChildren(Edge edge, ILayoutDataProvider provider, GroupingSupport grouping) {
        Node ancestor = RecursiveEdgeStage.GetCommonAncestor(edge, provider, grouping);
        NodeList children = grouping.GetChildren(ancestor);
        INodeData sourceData = provider.GetNodeData(edge.Source);
        INodeData targetData = provider.GetNodeData(edge.Target);
        Node sourceNode = (sourceData.Type == NodeDataType.ProxyForEdgeAtGroup) ? sourceData.GroupNode : edge.Source;
        Node targetNode = (targetData.Type == NodeDataType.ProxyForEdgeAtGroup) ? targetData.GroupNode : edge.Target;
        INodeMap result = Maps.CreateHashedNodeMap();
        INodeCursor cursor = children.Nodes();
        while (cursor.Ok) {
            Node child = cursor.Node;
            NodeList descendants = grouping.HasChildren(child) ? grouping.GetDescendants(child) : null;
            if (child.Equals(sourceNode) || (descendants != null && descendants.Contains(sourceNode))) {
                result.Set(sourceNode, child);
            }
            if (child.Equals(targetNode) || (descendants != null && descendants.Contains(targetNode))) {
                result.Set(targetNode, child);
            }
            cursor.Next();
        }
        return result;
    }

    /// <summary>
    /// Qualifies an edge when its style is not 0 and it is not a direct group-content edge, and
    /// either end is a group or a folder, or the two ends have different parents. Two top-level
    /// plain nodes, whose parents are both null, never qualify.
    /// </summary>
    private bool IsRecursiveEdge(Edge edge, GroupingSupport grouping, ILayoutDataProvider provider, IDataProvider folderNodes) {
        if (provider.GetEdgeData(edge).EdgeLayoutDescriptor.RecursiveEdgeStyle != 0 && !GroupHierarchy.IsDirectGroupContentEdge(edge, groupHierarchy, provider)) {
            Node source = edge.Source;
            Node target = edge.Target;
            INodeData sourceData = provider.GetNodeData(source);
            INodeData targetData = provider.GetNodeData(target);
            if (RecursiveEdgeStage.IsGroupNode(source, sourceData, grouping) || RecursiveEdgeStage.IsFolderNode(source, folderNodes) || RecursiveEdgeStage.IsGroupNode(target, targetData, grouping) || RecursiveEdgeStage.IsFolderNode(target, folderNodes)) {
                return true;
            } else {
                Node sourceParent = grouping.GetParent(source);
                Node targetParent = grouping.GetParent(target);
                if (sourceParent != null || targetParent != null) {
                    return (sourceParent != targetParent);
                }
                return false;
            }
        } else {
            return false;
        }
    }

    /// <summary>
    /// Rebuilds every replaced edge from its dummy chain, removes all dummies and undoes the
    /// reversals. Each chain is walked both ways from the first of its dummies that is found. The
    /// walk backward collects bends and dummy centers until a real node, and the walk forward does
    /// the same. The path is then set on the unhidden original edge.
    /// </summary>
    public virtual void RestoreRecursiveEdges(LayoutGraph graph, ILayoutDataProvider provider) {
        graph.RemoveDataProvider(RecursiveEdgeStage.InstanceDpKey);
        if (dummyNodes == null) {
            return;
        }
        HashSet restoredEdges = new HashSet();
        INodeCursor cursor = dummyNodes.Nodes();
        while (cursor.Ok) {
            Node dummy = cursor.Node;
            Edge edge = provider.GetNodeData(dummy).AssociatedEdge;
            // restoredEdges makes sure each original edge is rebuilt only once, even though all of
            // its dummies appear in dummyNodes.
            if (restoredEdges.TryAdd(edge)) {
                YList path = new YList();
                path.Add(graph.GetCenter(dummy));
                Node current = dummy;
                // Assumes each dummy has an incoming and an outgoing dummy or real edge. The walk
                // back prepends bend points in reverse order and ends with the absolute source
                // port of the first real edge.
                for (Node previous = dummy.FirstInEdge.Source; previous != null; previous = current.FirstInEdge.Source) {
                    Edge inEdge = current.FirstInEdge;
                    for (ListCell cell = graph.GetPointList(inEdge).LastCell; cell != null; cell = cell.Pred()) {
                        path.AddFirst(cell.Info);
                    }
                    if (provider.GetNodeData(previous).Type != NodeDataType.RecursiveEdgeDummy) {
                        path.AddFirst(graph.GetSourcePointAbs(inEdge));
                        break;
                    }
                    path.AddFirst(graph.GetCenter(previous));
                    current = previous;
                }
                current = dummy;
                for (Node next = current.FirstOutEdge.Target; next != null; next = current.FirstOutEdge.Target) {
                    Edge outEdge = current.FirstOutEdge;
                    for (ListCell cell = graph.GetPointList(outEdge).FirstCell; cell != null; cell = cell.Succ()) {
                        path.AddLast(cell.Info);
                    }
                    if (provider.GetNodeData(next).Type != NodeDataType.RecursiveEdgeDummy) {
                        path.AddLast(graph.GetTargetPointAbs(outEdge));
                        break;
                    }
                    path.AddLast(graph.GetCenter(next));
                    current = next;
                }
                hider.UnhideEdge(edge);
                graph.SetPath(edge, path);
            }
            cursor.Next();
        }
        // Dummies are removed only after all paths are built, because each walk reads dummy
        // centers and the edges between them.
        cursor = dummyNodes.Nodes();
        while (cursor.Ok) {
            Node dummy = cursor.Node;
            graph.RemoveNode(dummy);
            cursor.Next();
        }
        if (reversedEdges != null) {
            IEdgeCursor edgeCursor = reversedEdges.Edges();
            while (edgeCursor.Ok) {
                Edge edge = edgeCursor.Edge;
                // The edge is reversed back only if it is still flagged reversed, so an edge
                // already reversed back elsewhere is not flipped twice.
                if (provider.GetEdgeData(edge).Reversed) {
                    edgeReverser.Reverse(graph, provider, edge);
                }
                edgeCursor.Next();
            }
        }
        // pathEndpoints, relocatedBends and sideRouteDirections are not cleared here.
        // ClearEdgeMaps resets the first two.
        reversedEdges = null;
        recursiveEdgeSet = null;
        recursiveEdges = null;
        edgeStyles = null;
        eastGroupMap = null;
        westGroupMap = null;
        graph.RemoveDataProvider(RecursiveEdgeStage.InstanceDpKey);
    }

    internal virtual bool HasRecursiveEdges() {
        if (recursiveEdgeSet == null || recursiveEdgeSet.Count <= 0) {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// An edge counts as recursive if it is in recursiveEdgeSet, which holds the original recursive
    /// edges and every dummy edge made for them.
    /// </summary>
    internal virtual bool IsRecursiveDummyEdge(Edge edge) {
        if (recursiveEdgeSet == null || recursiveEdgeSet.IsFixedSize() || recursiveEdgeSet.Contains(edge) == false) {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Valid only while edgeStyles exists, that is between a Prepare that found edges and the next
    /// Restore.
    /// </summary>
    internal virtual int GetEdgeStyle(Edge edge) {
        return edgeStyles.GetInt(edge);
    }

    /// <summary>
    /// Counts crossings among same-layer edges that touch a recursive dummy, weighted by the
    /// product of the two edges' crossing costs. Each layer is scanned from left to right. An edge
    /// is opened at the first end seen and closed at the second. Upper and lower edges are tracked
    /// in separate lists, since they lie on opposite sides of the layer.
    /// </summary>
    internal virtual double ComputeCrossingCost(YList[] layerLists, int[] positions, ILayoutDataProvider provider) {
        if (dummyNodes != null && dummyNodes.IsEmpty() == false) {
            double cost = 0.0;
            for (int i = 0; i < layerLists.Length; i++) {
                YList layerList = layerLists[i];
                EdgeList openUpper = new EdgeList();
                EdgeList openLower = new EdgeList();
                IEdgeMap openCells = Maps.CreateHashedEdgeMap();
                ListCell cell = layerList.FirstCell;
                while (cell != null) {
                    Node node = (Node)cell.Info;
                    INodeData nodeData = provider.GetNodeData(node);
                    ListCell edgeCell = nodeData.FirstSameLayerEdgeCell;
                    while (edgeCell != null) {
                        Edge edge = (Edge)edgeCell.Info;
                        Node opposite = (node == edge.Source) ? edge.Target : edge.Source;
                        INodeData oppositeData = provider.GetNodeData(opposite);
                        int oppositePosition = positions[opposite.Index];
                        if (nodeData.Type == NodeDataType.RecursiveEdgeDummy || oppositeData.Type == NodeDataType.RecursiveEdgeDummy) {
                            if (provider.GetEdgeData(edge).UpperSameLayerEdge) {
                                if (openCells.Get(edge) != null) {
                                    openUpper.RemoveCell((ListCell)openCells.Get(edge));
                                    openCells.Set(edge, null);
                                    IEdgeCursor cursor = openUpper.Edges();
                                    while (cursor.Ok) {
                                        Edge other = cursor.Edge;
                                        // At closing time, opposite is the left end of the closing
                                        // edge. Any open edge whose left end lies right of it
                                        // starts inside the span and ends beyond it, so the two
                                        // cross. For example, A spans positions 1..5 and B spans
                                        // 3..7: when A closes at 5, B is open with left end 3 > 1,
                                        // which adds cost(A)*cost(B).
                                        if (Math.Min(positions[other.Source.Index], positions[other.Target.Index]) > oppositePosition) {
                                            cost += RecursiveEdgeStage.GetCrossingCost(edge, other, provider);
                                        }
                                        cursor.Next();
                                    }
                                } else {
                                    ListCell openCell = openUpper.AddLast(edge);
                                    openCells.Set(edge, openCell);
                                }
                            } else if (openCells.Get(edge) != null) {
                                openLower.RemoveCell((ListCell)openCells.Get(edge));
                                openCells.Set(edge, null);
                                int position = positions[opposite.Index];
                                IEdgeCursor cursor = openLower.Edges();
                                while (cursor.Ok) {
                                    Edge other = cursor.Edge;
                                    if (Math.Min(positions[other.Source.Index], positions[other.Target.Index]) > position) {
                                        cost += RecursiveEdgeStage.GetCrossingCost(edge, other, provider);
                                    }
                                    cursor.Next();
                                }
                            } else {
                                ListCell openCell = openLower.AddLast(edge);
                                openCells.Set(edge, openCell);
                            }
                        }
                        edgeCell = edgeCell.Succ();
                    }
                    cell = cell.Succ();
                }
            }
            return cost;
        }
        return 0.0;
    }

    private static double GetCrossingCost(Edge edge, Edge other, ILayoutDataProvider provider) {
        return provider.GetEdgeData(edge).CrossingCost * provider.GetEdgeData(other).CrossingCost;
    }

    /// <summary>
    /// Finds the descendant lane node with the smallest, or largest, computed lane index by
    /// searching the group's contents with a stack. A non-group node, or a group without
    /// descendants, returns itself. A group whose members have no lanes returns null.
    /// </summary>
    private Node FindExtremeLaneNode(Node node, ILayoutDataProvider provider, GroupingSupport grouping, bool leftmost) {
        INodeData nodeData = provider.GetNodeData(node);
        if (RecursiveEdgeStage.IsGroupNode(node, nodeData, grouping)) {
            NodeList descendants = GetDescendants(node, nodeData, grouping);
            if (descendants.IsEmpty()) {
                return node;
            } else {
                YList stack = new YList(descendants);
                int bestLane = leftmost ? int.MaxValue : int.MinValue;
                Node best = null;
                while (!stack.IsEmpty()) {
                    Node current = (Node)stack.Pop();
                    INodeData currentData = provider.GetNodeData(current);
                    if (!RecursiveEdgeStage.IsGroupNode(current, currentData, grouping)) {
                        SwimlaneDescriptor lane = currentData.SwimLaneDescriptor;
                        if (lane != null && ((leftmost && bestLane > lane.ComputedLaneIndex) || (!leftmost && bestLane < lane.ComputedLaneIndex))) {
                            bestLane = lane.ComputedLaneIndex;
                            best = current;
                        }
                    } else {
                        INodeCursor cursor = GetDescendants(current, currentData, grouping).Nodes();
                        while (cursor.Ok) {
                            Node child = cursor.Node;
                            stack.Push(child);
                            SwimlaneDescriptor lane = provider.GetNodeData(child).SwimLaneDescriptor;
                            if (lane != null && ((leftmost && bestLane > lane.ComputedLaneIndex) || (!leftmost && bestLane < lane.ComputedLaneIndex))) {
                                bestLane = lane.ComputedLaneIndex;
                                best = child;
                            }
                            cursor.Next();
                        }
                    }
                }
                return best;
            }
        } else {
            return node;
        }
    }

    /// <summary>
    /// Returns the instance published by PrepareRecursiveEdges, or null before Prepare or after
    /// Restore.
    /// </summary>
    internal static RecursiveEdgeStage GetRecursiveEdgeStage(Graph graph) {
        IDataProvider stageProvider = graph.GetDataProvider(RecursiveEdgeStage.InstanceDpKey);
        if (stageProvider != null) {
            return (RecursiveEdgeStage)stageProvider.Get(graph);
        }
        return null;
    }

    /// <summary>
    /// Reorders one layer using the East and West maps filled during side routing. Bends are
    /// matched through the dummy at either end of their edge.
    /// </summary>
    internal virtual void SortLayerNodes(YList layerList, int[] positions, ILayoutDataProvider provider) {
        SortLayerNodesWithMaps(layerList, positions, provider, westGroupMap, eastGroupMap, false);
    }

    /// <summary>
    /// Two passes: moving left to right, each mapped dummy or bend is moved just before the begin
    /// marker of its group, and moving right to left, just after the end marker. Only markers
    /// already passed count, so a node is moved only if its group marker lies on the side it is
    /// being moved toward. Positions are then renumbered from 0.
    /// </summary>
    internal virtual void SortLayerNodesWithMaps(YList layerList, int[] positions, ILayoutDataProvider provider, INodeMap beforeMap, INodeMap afterMap, bool useMapsForBends) {
        if (recursiveEdges != null && recursiveEdges.IsEmpty() == false) {
            INodeMap beginCells = Maps.CreateHashedNodeMap();
            ListCell cell = layerList.FirstCell;
            while (cell != null) {
                Node node = (Node)cell.Info;
                INodeData nodeData = provider.GetNodeData(node);
                if (nodeData.Type == NodeDataType.GroupBegin) {
                    beginCells.Set(nodeData.GroupNode, cell);
                } else if (nodeData.Type == NodeDataType.RecursiveEdgeDummy) {
                    Node group = RecursiveEdgeStage.GetMappedGroup(node, true, beforeMap, afterMap);
                    if (beginCells.Get(group) != null) {
                        // The begin marker lies earlier, so the moved cell always has a
                        // predecessor. Resuming from it keeps the loop on the cells that follow
                        // the old position.
                        ListCell previous = cell.Pred();
                        layerList.RemoveCell(cell);
                        layerList.InsertCellBefore(cell, (ListCell)beginCells.Get(group));
                        cell = previous;
                    }
                } else if (nodeData.Type == NodeDataType.Bend) {
                    Node group;
                    if (useMapsForBends) {
                        group = RecursiveEdgeStage.GetMappedGroup(node, true, beforeMap, afterMap);
                    } else {
                        Edge edge = nodeData.AssociatedEdge;
                        INodeData sourceData = provider.GetNodeData(edge.Source);
                        INodeData targetData = provider.GetNodeData(edge.Target);
                        if (sourceData.Type == NodeDataType.RecursiveEdgeDummy) {
                            group = RecursiveEdgeStage.GetMappedGroup(edge.Source, true, beforeMap, afterMap);
                        } else if (targetData.Type == NodeDataType.RecursiveEdgeDummy) {
                            group = RecursiveEdgeStage.GetMappedGroup(edge.Target, true, beforeMap, afterMap);
                        } else {
                            group = null;
                        }
                    }
                    if (group != null && beginCells.Get(group) != null) {
                        ListCell previous = cell.Pred();
                        layerList.RemoveCell(cell);
                        layerList.InsertCellBefore(cell, (ListCell)beginCells.Get(group));
                        cell = previous;
                    }
                }
                cell = cell.Succ();
            }
            INodeMap endCells = Maps.CreateHashedNodeMap();
            cell = layerList.LastCell;
            while (cell != null) {
                Node node = (Node)cell.Info;
                INodeData nodeData = provider.GetNodeData(node);
                if (nodeData.Type == NodeDataType.GroupEnd) {
                    endCells.Set(nodeData.GroupNode, cell);
                } else if (nodeData.Type == NodeDataType.RecursiveEdgeDummy) {
                    Node group = RecursiveEdgeStage.GetMappedGroup(node, false, beforeMap, afterMap);
                    if (endCells.Get(group) != null) {
                        ListCell next = cell.Succ();
                        layerList.RemoveCell(cell);
                        layerList.InsertCellAfter(cell, (ListCell)endCells.Get(group));
                        cell = next;
                    }
                } else if (nodeData.Type == NodeDataType.Bend) {
                    Node group;
                    if (useMapsForBends) {
                        group = RecursiveEdgeStage.GetMappedGroup(node, false, beforeMap, afterMap);
                    } else {
                        Edge edge = nodeData.AssociatedEdge;
                        INodeData sourceData = provider.GetNodeData(edge.Source);
                        INodeData targetData = provider.GetNodeData(edge.Target);
                        if (sourceData.Type == NodeDataType.RecursiveEdgeDummy) {
                            group = RecursiveEdgeStage.GetMappedGroup(edge.Source, false, beforeMap, afterMap);
                        } else if (targetData.Type == NodeDataType.RecursiveEdgeDummy) {
                            group = RecursiveEdgeStage.GetMappedGroup(edge.Target, false, beforeMap, afterMap);
                        } else {
                            group = null;
                        }
                    }
                    if (group != null && endCells.Get(group) != null) {
                        ListCell next = cell.Succ();
                        layerList.RemoveCell(cell);
                        layerList.InsertCellAfter(cell, (ListCell)endCells.Get(group));
                        cell = next;
                    }
                }
                cell = cell.Pred();
            }
            UpdatePositions(layerList, positions);
        }
    }

    private static Node GetMappedGroup(Node node, bool before, INodeMap beforeMap, INodeMap afterMap) {
        if (before) {
            return (Node)beforeMap.Get(node);
        }
        return (Node)afterMap.Get(node);
    }

    /// <summary>
    /// Gives positions[node.Index] the node's new index in the list, from 0 upward.
    /// </summary>
    private void UpdatePositions(YList layerList, int[] positions) {
        int position = 0;
        for (ListCell cell = layerList.FirstCell; cell != null; cell = cell.Succ()) {
            Node node = (Node)cell.Info;
            positions[node.Index] = position;
            position++;
        }
    }

    /// <summary>
    /// After nodes are ordered, checks which side of the crossed groups each route dummy sits on
    /// and records any dummy or bend on the wrong side in a before map or an after map. If any was
    /// recorded, every layer is re-sorted with those maps. It only runs when grouping is enabled
    /// and there are dummies. activeNodes, when given, limits the check to active dummies.
    /// </summary>
    internal virtual void AssignRecursivePorts(ILayoutDataProvider provider, int[] positions, YList[] layerLists, IDataProvider activeNodes) {
        if (dummyNodes != null && dummyNodes.IsEmpty() == false && groupHierarchy.IsGroupingEnabled()) {
            NodeList activeDummies;
            if (activeNodes != null) {
                activeDummies = new NodeList();
                INodeCursor cursor = dummyNodes.Nodes();
                while (cursor.Ok) {
                    Node dummy = cursor.Node;
                    if (activeNodes.GetBool(dummy)) {
                        activeDummies.Add(dummy);
                    }
                    cursor.Next();
                }
            } else {
                activeDummies = dummyNodes;
            }
            if (activeDummies.IsEmpty()) {
                return;
            }
            bool changed = false;
            INodeMap beforeMap = Maps.CreateHashedNodeMap();
            INodeMap afterMap = Maps.CreateHashedNodeMap();
            HashSet sourceSeen = new HashSet();
            HashSet targetSeen = new HashSet();
            INodeCursor dummyCursor = activeDummies.Nodes();
            while (dummyCursor.Ok) {
                Node dummy = dummyCursor.Node;
                INodeData dummyData = provider.GetNodeData(dummy);
                sbyte side = ((NodeDataTypes.RecursiveEdgeDummyNodeData)dummyData).GetSide();
                // True when the node feeding this dummy has no layout data. Such a dummy is
                // treated as the start of a chain, and the walks below go forward from it.
                bool isChainStart = provider.GetNodeData(dummy.FirstInEdge.Source) == null;
                Edge edge = dummyData.AssociatedEdge;
                IEdgeData edgeData = provider.GetEdgeData(edge);
                INodeData sourceData = provider.GetNodeData(edge.Source);
                INodeData targetData = provider.GetNodeData(edge.Target);
                bool sourceIsProxy = sourceData.Type == NodeDataType.ProxyForEdgeAtGroup;
                bool targetIsProxy = targetData.Type == NodeDataType.ProxyForEdgeAtGroup;
                GroupNodeInfo commonGroup = groupHierarchy.FindCommonGroup(edge.Source, edge.Target);
                // When both ends are plain nodes directly in their common group, no group is
                // crossed and the dummy is skipped.
                bool sourceInCommon = sourceData.Type == NodeDataType.Normal && sourceData.GroupNode == commonGroup.GroupNode;
                bool targetInCommon = targetData.Type == NodeDataType.Normal && targetData.GroupNode == commonGroup.GroupNode;
                if (!(sourceInCommon && targetInCommon)) {
                    PortConstraint sourceConstraint = edgeData.SourcePortConstraint;
                    PortConstraint targetConstraint = edgeData.TargetPortConstraint;
                    bool sourceAtSide = sourceIsProxy && sourceConstraint != null && (sourceConstraint.Side == PortSide.East || sourceConstraint.Side == PortSide.West);
                    bool targetAtSide = targetIsProxy && targetConstraint != null && (targetConstraint.Side == PortSide.East || targetConstraint.Side == PortSide.West);
                    // A source-side dummy of a group proxy with an East or West port must stay on
                    // that side of its group. MarkNodesOnWrongSide records every chain node inside
                    // the group's layers that ended up on the other side. The target case follows.
                    if (side == 0 && sourceAtSide) {
                        bool west = sourceConstraint.Side == PortSide.West;
                        GroupNodeInfo info = groupHierarchy.GetGroupInfo(sourceData.GroupNode);
                        changed = changed | RecursiveEdgeStage.MarkNodesOnWrongSide(provider, dummy, info, positions, west ? beforeMap : afterMap, west, isChainStart);
                    } else if (side == 1 && targetAtSide) {
                        bool west = targetConstraint.Side == PortSide.West;
                        GroupNodeInfo info = groupHierarchy.GetGroupInfo(targetData.GroupNode);
                        changed = changed | RecursiveEdgeStage.MarkNodesOnWrongSide(provider, dummy, info, positions, west ? beforeMap : afterMap, west, isChainStart);
                    } else if (!(side == 2 && (sourceInCommon || targetInCommon) && isChainStart)) {
                        bool differentGroups = sourceData.GroupNode != targetData.GroupNode;
                        // A chain crosses groups if both ends are proxies, if it is a middle
                        // dummy, or if its end dummy belongs to a proxy whose group differs from
                        // the other end's group.
                        bool crossesGroups = (sourceIsProxy && targetIsProxy) || side == 2 || (side == 1 && targetIsProxy && differentGroups) || (side == 0 && sourceIsProxy && differentGroups);
                        if (crossesGroups && isChainStart) {
                            NodeList beforeNodes = new NodeList();
                            NodeList insideNodes = new NodeList();
                            NodeList afterNodes = new NodeList();
                            GroupNodeInfo sourceSpan = GetCommonGroupSpan(edge, true, provider);
                            GroupNodeInfo targetSpan = GetCommonGroupSpan(edge, false, provider);
                            INodeMap inSourceSpanMap = Maps.CreateHashedNodeMap();
                            INodeMap inTargetSpanMap = Maps.CreateHashedNodeMap();
                            bool sourceFirst = false;
                            NodeList pathNodes = new NodeList();
                            Node current = dummy;
                            bool overlapChecked = false;
                            while (current != null) {
                                INodeData currentData = provider.GetNodeData(current);
                                if (currentData == null) {
                                    break;
                                }
                                int layer = currentData.Layer;
                                // Only chain nodes within the layer span of the source group or
                                // the target group are kept, together with which span they fall
                                // in.
                                bool inSourceSpan = layer >= sourceSpan.FirstLayer.Index && layer <= sourceSpan.LastLayer.Index;
                                bool inTargetSpan = layer >= targetSpan.FirstLayer.Index && layer <= targetSpan.LastLayer.Index;
                                if (inSourceSpan || inTargetSpan) {
                                    inSourceSpanMap.SetBool(current, inSourceSpan);
                                    inTargetSpanMap.SetBool(current, inTargetSpan);
                                    pathNodes.Add(current);
                                    if (!overlapChecked && inSourceSpan && inTargetSpan) {
                                        int sourceLeft = RecursiveEdgeStage.GetBorderPosition(sourceSpan, layer, positions, true);
                                        int sourceRight = RecursiveEdgeStage.GetBorderPosition(sourceSpan, layer, positions, false);
                                        int targetLeft = RecursiveEdgeStage.GetBorderPosition(targetSpan, layer, positions, true);
                                        int targetRight = RecursiveEdgeStage.GetBorderPosition(targetSpan, layer, positions, false);
                                        // At the first layer shared by both spans, sourceFirst
                                        // records that the source group lies wholly left of the
                                        // target group. If one group's columns contain the
                                        // other's, both spans are treated as the outer group.
                                        sourceFirst = sourceRight < targetLeft;
                                        if (sourceLeft <= targetLeft && sourceRight >= targetRight) {
                                            targetSpan = sourceSpan;
                                        } else if (targetLeft <= sourceLeft && targetRight >= sourceRight) {
                                            sourceSpan = targetSpan;
                                        }
                                        overlapChecked = true;
                                    }
                                }
                                current = current.OutDegree > 0 ? current.FirstOutEdge.Target : null;
                            }
                            INodeCursor pathCursor = pathNodes.Nodes();
                            while (pathCursor.Ok) {
                                Node pathNode = pathCursor.Node;
                                int layer = provider.GetNodeData(pathNode).Layer;
                                bool inSourceSpan = inSourceSpanMap.GetBool(pathNode);
                                bool inTargetSpan = inTargetSpanMap.GetBool(pathNode);
                                int position = positions[pathNode.Index];
                                if (inSourceSpan && inTargetSpan) {
                                    int sourceLeft = RecursiveEdgeStage.GetBorderPosition(sourceSpan, layer, positions, true);
                                    int sourceRight = RecursiveEdgeStage.GetBorderPosition(sourceSpan, layer, positions, false);
                                    int targetLeft = RecursiveEdgeStage.GetBorderPosition(targetSpan, layer, positions, true);
                                    int targetRight = RecursiveEdgeStage.GetBorderPosition(targetSpan, layer, positions, false);
                                    // In shared layers, a node is before when it lies left of both
                                    // groups, after when it lies right of both, and inside
                                    // otherwise. Single-span layers classify by the one group's
                                    // border, and a node inside a border also counts as inside
                                    // when the spans differ.
                                    if (position < sourceLeft && position < targetLeft) {
                                        beforeNodes.Add(pathNode);
                                    } else if (position > sourceRight && position > targetRight) {
                                        afterNodes.Add(pathNode);
                                    } else {
                                        insideNodes.Add(pathNode);
                                    }
                                } else if (inSourceSpan) {
                                    int sourceLeft = RecursiveEdgeStage.GetBorderPosition(sourceSpan, layer, positions, true);
                                    int sourceRight = RecursiveEdgeStage.GetBorderPosition(sourceSpan, layer, positions, false);
                                    if (sourceFirst) {
                                        if (sourceLeft > position) {
                                            beforeNodes.Add(pathNode);
                                        } else {
                                            if (sourceSpan != targetSpan) {
                                                insideNodes.Add(pathNode);
                                            }
                                            afterNodes.Add(pathNode);
                                        }
                                    } else if (sourceRight < position) {
                                        afterNodes.Add(pathNode);
                                    } else {
                                        if (sourceSpan != targetSpan) {
                                            insideNodes.Add(pathNode);
                                        }
                                        beforeNodes.Add(pathNode);
                                    }
                                } else if (inTargetSpan) {
                                    int targetLeft = RecursiveEdgeStage.GetBorderPosition(targetSpan, layer, positions, true);
                                    int targetRight = RecursiveEdgeStage.GetBorderPosition(targetSpan, layer, positions, false);
                                    if (sourceFirst) {
                                        if (targetRight < position) {
                                            afterNodes.Add(pathNode);
                                        } else {
                                            if (sourceSpan != targetSpan) {
                                                insideNodes.Add(pathNode);
                                            }
                                            beforeNodes.Add(pathNode);
                                        }
                                    } else if (targetLeft > position) {
                                        beforeNodes.Add(pathNode);
                                    } else {
                                        if (sourceSpan != targetSpan) {
                                            insideNodes.Add(pathNode);
                                        }
                                        afterNodes.Add(pathNode);
                                    }
                                }
                                pathCursor.Next();
                            }
                            // The largest of the three classes decides the side of the whole
                            // chain. Ties go to inside, then after, then before, because the tests
                            // use a strict >. For example, sizes 2, 3 and 3 for before, inside and
                            // after keep inside.
                            NodeList largest = insideNodes;
                            if (afterNodes.Count > largest.Count) {
                                largest = afterNodes;
                            }
                            if (beforeNodes.Count > largest.Count) {
                                largest = beforeNodes;
                            }
                            // If all path nodes already agree, nothing is recorded. Otherwise the
                            // nodes of the other classes are mapped to the group whose begin or
                            // end marker they must move past.
                            if (largest.Count != pathNodes.Count) {
                                changed = true;
                                if (largest == beforeNodes) {
                                    INodeCursor afterCursor = afterNodes.Nodes();
                                    while (afterCursor.Ok) {
                                        Node node = afterCursor.Node;
                                        beforeMap.Set(node, sourceFirst && inSourceSpanMap.GetBool(node) ? sourceSpan.GroupNode : targetSpan.GroupNode);
                                        afterCursor.Next();
                                    }
                                    INodeCursor insideCursor = insideNodes.Nodes();
                                    while (insideCursor.Ok) {
                                        Node node = insideCursor.Node;
                                        beforeMap.Set(node, sourceFirst && inSourceSpanMap.GetBool(node) ? sourceSpan.GroupNode : targetSpan.GroupNode);
                                        insideCursor.Next();
                                    }
                                } else if (largest == afterNodes) {
                                    INodeCursor beforeCursor = beforeNodes.Nodes();
                                    while (beforeCursor.Ok) {
                                        Node node = beforeCursor.Node;
                                        afterMap.Set(node, sourceFirst && inTargetSpanMap.GetBool(node) ? targetSpan.GroupNode : sourceSpan.GroupNode);
                                        beforeCursor.Next();
                                    }
                                    INodeCursor insideCursor = insideNodes.Nodes();
                                    while (insideCursor.Ok) {
                                        Node node = insideCursor.Node;
                                        afterMap.Set(node, sourceFirst && inTargetSpanMap.GetBool(node) ? targetSpan.GroupNode : sourceSpan.GroupNode);
                                        insideCursor.Next();
                                    }
                                } else if (largest == insideNodes) {
                                    INodeCursor afterCursor = afterNodes.Nodes();
                                    while (afterCursor.Ok) {
                                        Node node = afterCursor.Node;
                                        bool inSourceSpan = inSourceSpanMap.GetBool(node);
                                        if (sourceFirst) {
                                            if (inSourceSpan) {
                                                afterMap.Set(node, sourceSpan.GroupNode);
                                            } else {
                                                beforeMap.Set(node, targetSpan.GroupNode);
                                            }
                                        } else if (inSourceSpan) {
                                            beforeMap.Set(node, sourceSpan.GroupNode);
                                        } else {
                                            afterMap.Set(node, targetSpan.GroupNode);
                                        }
                                        afterCursor.Next();
                                    }
                                    INodeCursor beforeCursor = beforeNodes.Nodes();
                                    while (beforeCursor.Ok) {
                                        Node node = beforeCursor.Node;
                                        bool inSourceSpan = inSourceSpanMap.GetBool(node);
                                        if (sourceFirst) {
                                            if (inSourceSpan) {
                                                afterMap.Set(node, sourceSpan.GroupNode);
                                            } else {
                                                beforeMap.Set(node, targetSpan.GroupNode);
                                            }
                                        } else if (inSourceSpan) {
                                            beforeMap.Set(node, sourceSpan.GroupNode);
                                        } else {
                                            afterMap.Set(node, targetSpan.GroupNode);
                                        }
                                        beforeCursor.Next();
                                    }
                                }
                            }
                        } else if (side == 0 || side == 1) {
                            // End dummies are handled once per edge and side, which the seen sets
                            // track. The end node must still be in the graph, and its
                            // representative must be the common group.
                            if ((side != 0 || sourceSeen.TryAdd(edge)) && (side != 1 || targetSeen.TryAdd(edge))) {
                                Node endNode = (side == 0) ? edge.Source : edge.Target;
                                if (endNode.Graph != null && groupHierarchy.GetGroupRepresentative(endNode) == commonGroup.GroupNode) {
                                    INodeData endData = (side == 0) ? sourceData : targetData;
                                    int layer = endData.Layer;
                                    GroupNodeInfo span = GetCommonGroupSpan(edge, side == 1, provider);
                                    if (span.GroupNode != null && layer >= span.FirstLayer.Index && layer <= span.LastLayer.Index) {
                                        // Whether the end node lies west of its span's left border
                                        // decides which map is used, so the chain is pulled to the
                                        // same side as its endpoint.
                                        bool west = positions[endNode.Index] < RecursiveEdgeStage.GetBorderPosition(span, layer, positions, true);
                                        changed = changed | RecursiveEdgeStage.MarkNodesOnWrongSide(provider, dummy, span, positions, west ? beforeMap : afterMap, west, isChainStart);
                                    }
                                }
                            }
                        }
                    }
                }
                dummyCursor.Next();
            }
            if (changed) {
                for (int i = 0; i < layerLists.Length; i++) {
                    YList layerList = layerLists[i];
                    SortLayerNodesWithMaps(layerList, positions, provider, beforeMap, afterMap, true);
                }
            }
        }
    }

    /// <summary>
    /// Follows the chain from start, forward or backward, and stops at a real node, a group marker
    /// or a node without data. Every node inside the group's layer span whose west-of-left-border
    /// status differs from west is mapped to the group. For example, with west true, a node at
    /// position 5 and a left border at 3 is marked.
    /// </summary>
    private static bool MarkNodesOnWrongSide(ILayoutDataProvider provider, Node start, GroupNodeInfo info, int[] positions, INodeMap groupMap, bool west, bool forward) {
        bool marked = false;
        Node current = start;
        while (current != null) {
            INodeData currentData = provider.GetNodeData(current);
            if (currentData == null || currentData.Type == NodeDataType.Normal || currentData.Type == NodeDataType.GroupBegin || currentData.Type == NodeDataType.GroupEnd) {
                break;
            }
            if (currentData.Layer >= info.FirstLayer.Index && currentData.Layer <= info.LastLayer.Index && (positions[current.Index] < RecursiveEdgeStage.GetBorderPosition(info, currentData.Layer, positions, true)) != west) {
                marked = true;
                groupMap.Set(current, info.GroupNode);
            }
            if (forward) {
                current = (current.OutDegree > 0) ? current.FirstOutEdge.Target : null;
            } else {
                current = (current.InDegree > 0) ? current.FirstInEdge.Source : null;
            }
        }
        return marked;
    }

    /// <summary>
    /// Position of the first or last node that the group has in that layer. The group must have
    /// nodes in that layer.
    /// </summary>
    private static int GetBorderPosition(GroupNodeInfo info, int layer, int[] positions, bool first) {
        if (first) {
            return positions[((Node)info.GetLayerNodes(layer).First).Index];
        } else {
            return positions[((Node)info.GetLayerNodes(layer).Last).Index];
        }
    }

    /// <summary>
    /// For recursive edges with an alternative path, marks every chain dummy and bend that is also
    /// a candidate, and records its side when sideMap is given. Walking from each dummy stops at
    /// the next dummy or real node. Visited nodes are skipped later.
    /// </summary>
    internal virtual void MarkAlternativeRoutes(LayoutGraph graph, ILayoutDataProvider provider, NodeList candidates, INodeMap markedMap, INodeMap sideMap) {
        IDataProvider alternativeBounds = graph.GetDataProvider(HierarchicLayout.AlternativeGroupBoundsDpKey);
        IDataProvider alternativePaths = graph.GetDataProvider(HierarchicLayout.AlternativeEdgePathDpKey);
        if (alternativePaths == null || alternativeBounds == null || dummyNodes == null) {
            return;
        } else {
            HashSet candidateSet = new HashSet(candidates);
            HashSet visited = new HashSet();
            INodeCursor cursor = dummyNodes.Nodes();
            while (cursor.Ok) {
                Node dummy = cursor.Node;
                if (visited.Contains(dummy) == false) {
                    // Without an outgoing edge, the walk runs backward along incoming edges.
                    bool forward = dummy.FirstOutEdge != null;
                    sbyte side = ((NodeDataTypes.RecursiveEdgeDummyNodeData)provider.GetNodeData(dummy)).GetSide();
                    Edge edge = provider.GetNodeData(dummy).AssociatedEdge;
                    if (alternativePaths.Get(edge) != null) {
                        Node current = dummy;
                        while (current != null) {
                            INodeData currentData = provider.GetNodeData(current);
                            if (currentData.Type == NodeDataType.RecursiveEdgeDummy || currentData.Type == NodeDataType.Bend) {
                                visited.TryAdd(current);
                                if (candidateSet.Contains(current)) {
                                    markedMap.SetBool(current, true);
                                    if (sideMap != null) {
                                        sideMap.SetInt(current, side);
                                    }
                                }
                            }
                            if (dummy != current && (currentData.Type == NodeDataType.RecursiveEdgeDummy || currentData.Type == NodeDataType.Normal)) {
                                break;
                            }
                            if (forward) {
                                current = (current.FirstOutEdge != null) ? current.FirstOutEdge.Target : null;
                            } else {
                                current = (current.FirstInEdge != null) ? current.FirstInEdge.Source : null;
                            }
                        }
                    }
                }
                cursor.Next();
            }
            return;
        }
    }

    /// <summary>
    /// For side-routed and around-routed edges (any style except 4 and 5) that have a layered piece
    /// in the current layer model, gets or stores the path. It clips the path to any alternative
    /// group bounds, finds its split points and records whether the path can be split.
    /// </summary>
    internal virtual void ComputeEdgePaths(LayoutGraph graph, ILayoutDataProvider provider, IEdgeMap paths, double[] layerTops, double[] layerBottoms, ILayers layers, bool alternativeRouting) {
        IDataProvider alternativeBounds = graph.GetDataProvider(HierarchicLayout.AlternativeGroupBoundsDpKey);
        IDataProvider alternativePaths = graph.GetDataProvider(HierarchicLayout.AlternativeEdgePathDpKey);
        if (paths != null) {
            HashSet layeredItems = new HashSet();
            // Dummies stand for their original edge, so an edge counts as layered when any of its
            // dummies is in a layer.
            for (int i = 0; i < layers.Size(); i++) {
                for (ListCell cell = layers.GetLayer(i).List.FirstCell; cell != null; cell = cell.Succ()) {
                    Node node = (Node)cell.Info;
                    INodeData nodeData = provider.GetNodeData(node);
                    if (nodeData.Type == NodeDataType.RecursiveEdgeDummy) {
                        layeredItems.TryAdd(nodeData.AssociatedEdge);
                    } else {
                        layeredItems.TryAdd(node);
                    }
                }
            }
            pathEndpoints = Maps.CreateHashedEdgeMap();
            relocatedBends = Maps.CreateHashedEdgeMap();
            IEdgeCursor cursor = recursiveEdges.Edges();
            while (cursor.Ok) {
                Edge edge = cursor.Edge;
                if (GetEdgeStyle(edge) != 5 && GetEdgeStyle(edge) != 4) {
                    if (layeredItems.Contains(edge) || layeredItems.Contains(edge.Source) || layeredItems.Contains(edge.Target)) {
                        YList path = (YList)paths.Get(edge);
                        if (path == null) {
                            path = graph.GetPathList(edge);
                            paths.Set(edge, path);
                        }
                        Node source = edge.Source;
                        Node target = edge.Target;
                        if (alternativeBounds != null) {
                            if (alternativeBounds.Get(source) != null) {
                                RecursiveEdgeStage.ClipToAlternativeBounds((YRectangle)alternativeBounds.Get(source), path, true);
                            } else if (alternativeBounds.Get(target) != null) {
                                RecursiveEdgeStage.ClipToAlternativeBounds((YRectangle)alternativeBounds.Get(target), path, false);
                            }
                        }
                        ComputePathEndpoints(path, layerTops, layerBottoms, edge, provider);
                        // An alternative edge with a stored alternative path is always flagged
                        // when alternative routing is on. Any other edge is flagged only when its
                        // path has more than two points and a level segment or a peak was found.
                        if (groupHierarchy.IsAlternativeEdge(edge) && alternativeRouting && alternativePaths != null && alternativePaths.Get(edge) != null) {
                            relocatedBends.SetBool(edge, true);
                        } else {
                            bool relocated = true;
                            PathEndpoints endpoints = (PathEndpoints)pathEndpoints.Get(edge);
                            if (path.Count == 2 || (endpoints.startCell == null && endpoints.endCell == null)) {
                                relocated = false;
                            }
                            relocatedBends.SetBool(edge, relocated);
                        }
                    }
                }
                cursor.Next();
            }
            return;
        }
    }

    internal virtual void ClearEdgeMaps() {
        relocatedBends = null;
        pathEndpoints = null;
    }

    internal virtual bool HasRelocatedBends(Edge edge) {
        if (relocatedBends == null || relocatedBends.GetBool(edge) == false) {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Moves the path end that lies beyond the group's alternative bounds onto the rectangle's
    /// edge. x comes from the line between that end and the center of the opposite rectangle side,
    /// evaluated at the rectangle's center height, and y is set to bounds.Y.
    /// </summary>
    private static void ClipToAlternativeBounds(YRectangle bounds, YList path, bool atSource) {
        if (atSource) {
            YPoint first = (YPoint)path.First;
            if (first.Y < bounds.Y) {
                YPoint bottomCenter = new YPoint(bounds.X + bounds.Width * 0.5, bounds.Y + bounds.Height);
                double centerY = bounds.Y + bounds.Height * 0.5;
                double x = first.X + (bottomCenter.X - first.X) * ((centerY - first.Y) / (bottomCenter.Y - first.Y));
                path.FirstCell.Info = new YPoint(x, bounds.Y);
            }
        } else {
            YPoint last = (YPoint)path.Last;
            if (last.Y > bounds.Y + bounds.Height) {
                YPoint topCenter = new YPoint(bounds.X + bounds.Width * 0.5, bounds.Y);
                double centerY = bounds.Y + bounds.Height * 0.5;
                double x = topCenter.X + (last.X - topCenter.X) * ((centerY - topCenter.Y) / (last.Y - topCenter.Y));
                path.LastCell.Info = new YPoint(x, bounds.Y);
            }
        }
    }

    /// <summary>
    /// Smallest layer among this edge's dummies that are still in the graph and its endpoints that
    /// are still in the graph. Returns int.MaxValue if none is found. GetMaxLayer mirrors this with
    /// int.MinValue.
    /// </summary>
    private int GetMinLayer(Edge edge, ILayoutDataProvider provider) {
        int result = int.MaxValue;
        INodeCursor cursor = dummyNodes.Nodes();
        while (cursor.Ok) {
            Node dummy = cursor.Node;
            INodeData dummyData = provider.GetNodeData(dummy);
            if (dummy.Graph != null && dummyData.AssociatedEdge == edge) {
                result = Math.Min(result, dummyData.Layer);
            }
            cursor.Next();
        }
        if (edge.Source.Graph != null) {
            result = Math.Min(result, provider.GetNodeData(edge.Source).Layer);
        }
        if (edge.Target.Graph != null) {
            result = Math.Min(result, provider.GetNodeData(edge.Target).Layer);
        }
        return result;
    }

    private int GetMaxLayer(Edge edge, ILayoutDataProvider provider) {
        int result = int.MinValue;
        INodeCursor cursor = dummyNodes.Nodes();
        while (cursor.Ok) {
            Node dummy = cursor.Node;
            INodeData dummyData = provider.GetNodeData(dummy);
            if (dummy.Graph != null && dummyData.AssociatedEdge == edge) {
                result = Math.Max(result, dummyData.Layer);
            }
            cursor.Next();
        }
        if (edge.Source.Graph != null) {
            result = Math.Max(result, provider.GetNodeData(edge.Source).Layer);
        }
        if (edge.Target.Graph != null) {
            result = Math.Max(result, provider.GetNodeData(edge.Target).Layer);
        }
        return result;
    }

    /// <summary>
    /// Finds where a route path turns around the group region. Among interior points, it looks for
    /// the last peak with a smaller y than both neighbors and the first with a larger y. It also
    /// looks for the last level segment with both outer neighbors of larger y and the first with
    /// both of smaller y. A level segment still lying within the layer range is pushed just outside
    /// it by two inserted points.
    /// </summary>
    private void ComputePathEndpoints(YList path, double[] layerTops, double[] layerBottoms, Edge edge, ILayoutDataProvider provider) {
        if (path.Count < 3) {
            return;
        } else {
            int minLayer = GetMinLayer(edge, provider);
            int maxLayer = GetMaxLayer(edge, provider);
            // top and bottom are the smallest layer top and the largest layer bottom over the
            // layers the edge uses.
            double top = layerTops[minLayer];
            double bottom = layerBottoms[minLayer];
            for (int layer = minLayer + 1; layer <= maxLayer; layer++) {
                top = Math.Min(top, layerTops[layer]);
                bottom = Math.Max(bottom, layerBottoms[layer]);
            }
            ListCell upperSegment = null;
            ListCell lowerSegment = null;
            int upperIndex = -1;
            int lowerIndex = -1;
            ListCell upperPeak = null;
            ListCell lowerPeak = null;
            bool upperShifted = false;
            bool lowerShifted = false;
            YPoint previous = (YPoint)path.FirstCell.Info;
            int index = 1;
            ListCell cell = path.FirstCell.Succ();
            while (cell != null) {
                YPoint point = (YPoint)cell.Info;
                if (cell.Succ() != null) {
                    YPoint next = (YPoint)cell.Succ().Info;
                    if (previous.Y - Epsilon > point.Y && next.Y - Epsilon > point.Y) {
                        upperPeak = cell;
                    } else if (lowerPeak == null && previous.Y + Epsilon < point.Y && next.Y + Epsilon < point.Y) {
                        lowerPeak = cell;
                    }
                    if (cell.Succ().Succ() != null) {
                        YPoint afterNext = (YPoint)cell.Succ().Succ().Info;
                        double minY = Math.Min(point.Y, next.Y);
                        double maxY = Math.Max(point.Y, next.Y);
                        // For the lower segment, the second cell of the pair is stored, with its
                        // index, so the stored cell and index point to the same point.
                        if (Math.Abs(point.Y - next.Y) < Epsilon && previous.Y > maxY && afterNext.Y > maxY) {
                            upperSegment = cell;
                            upperIndex = index;
                        }
                        if (lowerSegment == null && Math.Abs(point.Y - next.Y) < Epsilon && previous.Y < minY && afterNext.Y < minY) {
                            lowerSegment = cell.Succ();
                            lowerIndex = index + 1;
                        }
                    }
                }
                previous = (YPoint)cell.Info;
                cell = cell.Succ();
                index++;
            }
            int direction = sideRouteDirections.GetInt(edge);
            // A segment is dropped when its order relative to the other contradicts the route
            // direction. With no lower segment, lowerIndex stays -1, so the upper segment is kept.
            if (upperSegment != null && upperIndex <= lowerIndex && direction != 1) {
                upperSegment = null;
            }
            if (lowerSegment != null && lowerIndex >= upperIndex && direction != 2) {
                lowerSegment = null;
            }
            if (upperSegment != null) {
                YPoint first = (YPoint)upperSegment.Info;
                YPoint second = (YPoint)upperSegment.Succ().Info;
                // Example: a level segment at y 150 with top 100 gets two points inserted at y 99
                // right after it, which makes the path go around the layers. The bottom case uses
                // bottom + 1.
                if (first.Y > top && second.Y > top) {
                    upperShifted = true;
                    ListCell inserted = path.InsertAfter(new YPoint(first.X, top - 1.0), upperSegment);
                    path.InsertAfter(new YPoint(second.X, top - 1.0), inserted);
                }
            }
            if (lowerSegment != null) {
                YPoint first = (YPoint)lowerSegment.Pred().Info;
                YPoint second = (YPoint)lowerSegment.Info;
                if (first.Y < bottom && second.Y < bottom) {
                    lowerShifted = true;
                    ListCell inserted = path.InsertAfter(new YPoint(first.X, bottom + 1.0), lowerSegment.Pred());
                    path.InsertAfter(new YPoint(second.X, bottom + 1.0), inserted);
                }
            }
            // For a shifted segment, the stored cell is the inserted point on the side facing the
            // middle of the path.
            PathEndpoints endpoints = new PathEndpoints((upperShifted) ? upperSegment.Succ() : upperSegment, upperPeak, (lowerShifted) ? lowerSegment.Pred() : lowerSegment, lowerPeak);
            pathEndpoints.Set(edge, endpoints);
            return;
        }
    }

    /// <summary>
    /// Cuts the path: part 0 runs from the start up to the end cell, part 1 runs from the start
    /// cell to the end, and part 2 is the stretch between them. The recorded direction turns a
    /// request for part 0 (direction 1) or part 1 (direction 2) into part 2 when both cells exist.
    /// Without split cells, the whole path is returned.
    /// </summary>
    internal virtual YList GetPathSegment(Edge edge, sbyte part, YList path) {
        PathEndpoints endpoints = (PathEndpoints)pathEndpoints.Get(edge);
        ListCell endCell = (endpoints != null) ? endpoints.endCell : null;
        ListCell startCell = (endpoints != null) ? endpoints.startCell : null;
        bool hasAny = endCell != null || startCell != null;
        bool hasBoth = endCell != null && startCell != null;
        sbyte effectivePart;
        int direction = sideRouteDirections.GetInt(edge);
        if (direction == 1 && part == 0 && hasBoth) {
            effectivePart = 2;
        } else if (direction == 2 && part == 1 && hasBoth) {
            effectivePart = 2;
        } else {
            effectivePart = part;
        }
        YList result;
        // Example: for points p0 to p7, a lower segment (p1,p2) gives an end cell of p2 and an
        // upper segment (p4,p5) gives a start cell of p4. Part 0 is p0 and p1, part 1 is p5 to p7,
        // and part 2 is p2 to p4. A cell from a peak is included in the adjoining part.
        if (effectivePart == 0 && hasAny) {
            result = new YList();
            ListCell stop;
            if (endCell != null) {
                stop = (endpoints.endFromEnd ? endCell.Succ() : endCell);
            } else {
                stop = startCell.Succ();
            }
            for (ListCell cell = path.FirstCell; cell != null && cell != stop; cell = cell.Succ()) {
                result.Add(cell.Info);
            }
        } else if (effectivePart == 1 && hasAny) {
            result = new YList();
            ListCell begin;
            if (startCell != null) {
                begin = (endpoints.startFromEnd ? startCell : startCell.Succ());
            } else {
                begin = endCell;
            }
            for (ListCell cell = begin; cell != null; cell = cell.Succ()) {
                result.Add(cell.Info);
            }
        } else if (effectivePart == 2) {
            if (hasBoth) {
                result = new YList();
                for (ListCell cell = endCell; cell != null && cell != startCell.Succ(); cell = cell.Succ()) {
                    result.Add(cell.Info);
                }
            } else if (startCell != null) {
                result = GetPathSegment(edge, 0, path);
            } else {
                result = GetPathSegment(edge, 1, path);
            }
        } else {
            result = path;
        }
        return result;
    }

    /// <summary>
    /// Returns the wrapped provider's id when there is one, and the node itself otherwise. This
    /// gives group nodes an id while they are unhidden during routing.
    /// </summary>
    private sealed class NodeIdPassthroughProvider : DataProviderAdapter {
        private readonly IDataProvider nodeIds;

        public NodeIdPassthroughProvider(IDataProvider nodeIds) {
            this.nodeIds = nodeIds;
        }

        public override object Get(object dataHolder) {
            if (this.nodeIds.Get(dataHolder) != null) {
                return this.nodeIds.Get(dataHolder);
            }
            return dataHolder;
        }
    }

    /// <summary>
    /// Same behavior as NodeIdPassthroughProvider, used while Prepare classifies edges.
    /// </summary>
    private sealed class NodeIdPassthroughProviderCopy : DataProviderAdapter {
        private readonly IDataProvider nodeIds;

        public NodeIdPassthroughProviderCopy(IDataProvider nodeIds) {
            this.nodeIds = nodeIds;
        }

        public override object Get(object dataHolder) {
            if (this.nodeIds.Get(dataHolder) != null) {
                return this.nodeIds.Get(dataHolder);
            }
            return dataHolder;
        }
    }

    /// <summary>
    /// Split cells of one path. A level segment is preferred over a peak, and the FromEnd flags
    /// mark cells that came from a peak, which GetPathSegment adds to the neighboring part.
    /// </summary>
    private sealed class PathEndpoints {
        internal ListCell startCell;
        internal ListCell endCell;

        internal bool startFromEnd;
        internal bool endFromEnd;

        public PathEndpoints(ListCell upperSegment, ListCell upperPeak, ListCell lowerSegment, ListCell lowerPeak) {
            if (upperSegment != null) {
                this.startCell = upperSegment;
                this.startFromEnd = false;
            } else if (upperPeak != null) {
                this.startCell = upperPeak;
                this.startFromEnd = true;
            }
            if (lowerSegment != null) {
                this.endCell = lowerSegment;
                this.endFromEnd = false;
            } else if (lowerPeak != null) {
                this.endCell = lowerPeak;
                this.endFromEnd = true;
            }
        }
    }
}
