using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;

namespace zaldaNia.Layout.Grouping
{
    /// <summary>
    /// This layout stage keeps the contents of marked group nodes fixed.
    /// <p>
    /// Before the core layout is calculated, the descendants of group nodes that are marked with
    /// <see cref="FixedGroupNodesDpKey"/> are hidden and edges that cross the border of such a group
    /// are connected to the group node itself.
    /// </p>
    /// <p>
    /// After the core layout, the hidden nodes are restored and moved along with their group node,
    /// so that they keep their offset to it. The redirected edges are reconnected to their original
    /// end nodes and handled according to the <see cref="InterEdgeRoutingStyle"/>.
    /// </p>
    /// </summary>
    public class FixGroupLayoutStage : LayoutStageBase
    {
        /// <summary>
        /// Instance variable for FixGroupLayoutStage.
        /// </summary>
        private LayoutGraphHider glh;

        /// <summary>
        /// Instance variable for FixGroupLayoutStage.
        /// </summary>
        private IDictionary<object, object> edgeToSourceMMap;

        /// <summary>
        /// Instance variable for FixGroupLayoutStage.
        /// </summary>
        private IDictionary<object, object> edgeToTargetMMap;

        /// <summary>
        /// Maps node to its offset in the containing group.
        /// </summary>
        private IDictionary<object, object> groupOffsetMap;

        /// <summary>
        /// Instance variable for FixGroupLayoutStage.
        /// </summary>
        private IDataProvider originalGroupNodeIdProvider;

        /// <summary>
        /// Instance variable for FixGroupLayoutStage.
        /// </summary>
        private IDataProvider originalGroupNodeParentIdProvider;

        /// <summary>
        /// Instance variable for FixGroupLayoutStage.
        /// </summary>
        private IDataProvider originalGroupNodeGroupDp;

        /// <summary>
        /// Registry key that can be used to mark nodes in the graph whose descendants should be fixed,
        /// i.e. taken out of layout calculation.
        /// </summary>
        public static readonly NodeDpKey<bool> FixedGroupNodesDpKey = new NodeDpKey<bool>(typeof(FixGroupLayoutStage), "FixedGroupNodesDpKey");

        /// <summary>
        /// Instance variable for FixGroupLayoutStage.
        /// </summary>
        internal static readonly EdgeDpKey<bool> InterEdgesDpKey = new EdgeDpKey<bool>(typeof(FixGroupLayoutStage), "InterEdgesDpKey");

        /// <summary>
        /// Instance method for FixGroupLayoutStage.
        /// </summary>
        public FixGroupLayoutStage(ILayoutAlgorithm core = null) : base(core)
        {

        }
        // Method: FixGroupLayoutStage

        /// <summary>
        /// Returns the style being used for layouting leftover edges, i.e. edges that had to be redirected
        /// since one incident node is a descendant of a fixed group node.
        /// </summary>
        /// <returns> InterEdgeRoutingStyle the style being used for layouting leftover edges, that is <code>ReRoute</code>,
        /// <code>Auto</code> or <code>ReDrawFromScratch</code>.</returns>
        public virtual InterEdgeRoutingStyle InterEdgeRoutingStyle
        {
            get
            {
                return (InterEdgeRoutingStyle) interEdgeRoutingStyle;
            }
            set
            {
                // Only the three known styles are accepted; any other value throws and the stored
                // style keeps its old value.
                switch (value)
                {
                    case InterEdgeRoutingStyle.ReRoute:
                    case InterEdgeRoutingStyle.Auto: 
                    case InterEdgeRoutingStyle.ReDrawFromScratch: 
                        break;

                    default: 
                        throw new System.ArgumentException("Unknown inter-edge routing style: " + ((sbyte) value));
                }
                // Stored as sbyte and compared by casting the enum back in Postprocess.
                interEdgeRoutingStyle = (sbyte)value;
            }
        }
        // Property: InterEdgeRoutingStyle

        /// <summary>
        /// Instance variable for FixGroupLayoutStage.
        /// </summary>
        private sbyte interEdgeRoutingStyle;

        /// <summary>
        /// Instance variable for FixGroupLayoutStage.
        /// </summary>
        private ILayoutAlgorithm interEdgeRouter;

        /// <summary>
        /// Gets or sets the layout algorithm used to layout the leftover edges.
        /// If this property is not set, i.e. <c>null</c>, a default edge router is created on first access.
        /// </summary>
        public virtual ILayoutAlgorithm InterEdgeRouter
        {
            get
            {
                if (interEdgeRouter == null)
                {
                    // Created lazily so a router set by the caller is never replaced.
                    interEdgeRouter = CreateRerouter();
                }
                return interEdgeRouter;
            }
            set
            {
                interEdgeRouter = value;
            }
        }
        // Property: InterEdgeRouter

        /// <summary>
        /// Instance method for FixGroupLayoutStage.
        /// </summary>
        private ILayoutAlgorithm CreateRerouter()
        {
            zaldaNia.Layout.Router.Polyline.EdgeRouter edgeRouter = new zaldaNia.Layout.Router.Polyline.EdgeRouter(null);

            // The router only touches edges flagged under this key, which Postprocess sets to the
            // reattached edges.
            edgeRouter.AffectedEdgesDpKey = (InterEdgesDpKey);
            edgeRouter.Scope = (zaldaNia.Layout.Router.Scope.RouteAffectedEdges);
            edgeRouter.DefaultEdgeLayoutDescriptor.MinimumEdgeToEdgeDistance = (4);
            edgeRouter.MinimumNodeToEdgeDistance = (0);
            // Groups are hidden first so the router treats group nodes as plain obstacles; empty
            // groups are kept so they are still avoided.
            return new CompositeLayoutStage(
                new HideGroupsStage(null)
                {
                    HidingEmptyGroupNodes = false
                },
                edgeRouter
                );
        }
        // Method: CreateRerouter

        /// <summary>
        /// Instance method for FixGroupLayoutStage.
        /// </summary>
        public override void ApplyLayout(LayoutGraph graph)
        {
            // Without a core layout nothing is hidden or moved and the graph is left as is.
            if (CoreLayout != null)
            {
                Preprocess(graph);
                try
                {
                    ApplyLayoutCore(graph);

                }
                finally
                {
                    // The providers are restored in finally so the graph regains its grouping data
                    // even when the core layout throws.
                    if (originalGroupNodeGroupDp != null)
                    {
                        graph.AddDataProvider(GroupingKeys.GroupDpKey, originalGroupNodeGroupDp);
                        originalGroupNodeGroupDp = null;
                    }
                    if (originalGroupNodeIdProvider != null)
                    {
                        graph.AddDataProvider(GroupingKeys.NodeIdDpKey, originalGroupNodeIdProvider);
                        originalGroupNodeIdProvider = null;
                    }
                    if (originalGroupNodeParentIdProvider != null)
                    {
                        graph.AddDataProvider(GroupingKeys.ParentNodeIdDpKey, originalGroupNodeParentIdProvider);
                        originalGroupNodeParentIdProvider = null;
                    }
                }
                // Postprocess runs after the providers are back, since it builds a new
                // GroupingSupport that needs the original group structure.
                Postprocess(graph);
            }
        }
        // Method: ApplyLayout

        /// <summary>
        /// Prepares the given graph by hiding all nodes that are descendants of nodes that are
        /// marked as fixed and redirects the edges crossing the borders of those nodes.
        /// </summary>
        internal virtual void Preprocess(LayoutGraph graph)
        {
            glh = new LayoutGraphHider(graph);

            edgeToSourceMMap = new ReferenceDictionary();
            edgeToTargetMMap = new ReferenceDictionary();
            groupOffsetMap = new ReferenceDictionary();


            GroupingSupport gs = new GroupingSupport(graph);

            // Without the key every group counts as fixed.
            IDataProvider fixSubgraphProvider = graph.GetDataProvider(FixedGroupNodesDpKey) ?? new AlwaysTrueProvider();
            // A one-element array so the visitor can clear the flag as soon as it meets an unfixed
            // group.
            bool[] resetGroupInfo = new[] {true};
            NodeList nodesToHide = new NodeList();
            // Edges are redirected here while all nodes are still visible; hiding first would
            // remove the edges to redirect.
            HandleFixedGroupSubtrees(gs, new GroupCollapser(this, fixSubgraphProvider, nodesToHide, resetGroupInfo, gs, graph));

            // hide nodes
            NodeList descendents = new NodeList();
            {
                INodeCursor nc = nodesToHide.Nodes();
                while (nc.Ok)
                {
                    // Descendants are gathered before any node is hidden, because hiding changes
                    // what the grouping support would see.
                    descendents.AddAll(gs.GetDescendants(nc.Node));
                    nc.Next();
                }
            }

            // hide all descendants
            {
                INodeCursor nc = descendents.Nodes();
                while (nc.Ok)
                {
                    glh.Hide(nc.Node);
                    nc.Next();
                }
            }
            // Disposed before the providers change, as its structure reflects the graph before
            // hiding.
            gs.Dispose();

            // remember the original data providers
            originalGroupNodeGroupDp = graph.GetDataProvider(GroupingKeys.GroupDpKey);
            originalGroupNodeIdProvider = graph.GetDataProvider(GroupingKeys.NodeIdDpKey);
            originalGroupNodeParentIdProvider = graph.GetDataProvider(GroupingKeys.ParentNodeIdDpKey);
            // With every visited group fixed, no visible node remains inside a group, so the core
            // layout can run on a flat graph.
            if (resetGroupInfo[0])
            {
                // every visited group is fixed => safe to remove group information
                graph.RemoveDataProvider(GroupingKeys.GroupDpKey);
                graph.RemoveDataProvider(GroupingKeys.NodeIdDpKey);
                graph.RemoveDataProvider(GroupingKeys.ParentNodeIdDpKey);
            }
            else if (originalGroupNodeGroupDp != null)
            {
                // Otherwise only fixed groups stop being groups, so the core layout treats them as
                // ordinary nodes.
                graph.AddDataProvider(GroupingKeys.GroupDpKey, new UnfixedGroupsProvider(this, fixSubgraphProvider));
            }
        }
        // Method: Preprocess

        /// <summary>
        /// Restores the hidden nodes, moves them along with their fixed group nodes and reconnects
        /// the redirected edges.
        /// </summary>
        internal virtual void Postprocess(LayoutGraph graph)
        {
            // All hidden nodes come back before the grouping is analysed again.
            glh.UnhideAll();
            
            GroupingSupport gs = new GroupingSupport(graph);

            // Restoring contents first puts the original end nodes in place before edges are
            // reattached to them.
            HandleFixedGroupSubtrees(gs, new GroupRestorer(this, graph, gs));

            IEdgeMap edgesToLayout = graph.CreateEdgeMap();

            // re-attach all leftover edges:
            IToggleable edgeIt = CollectionExtensions.AsIterator<object>(edgeToSourceMMap.Keys);
            while (edgeIt.IsEnabled())
            {
                Edge edge = (Edge) edgeIt.GetValue();
                // The absolute end point is saved because ChangeEdge would otherwise leave it
                // relative to the group node.
                YPoint sourcePoint = graph.GetSourcePointAbs(edge);

                // Only the end that was redirected changes; the other end keeps its current node.
                graph.ChangeEdge(edge, (Node) edgeToSourceMMap[edge], edge.Target);

                graph.SetSourcePointAbs(edge, sourcePoint);
                edgesToLayout.SetBool(edge, true);
            }

            edgeIt = CollectionExtensions.AsIterator<object>(edgeToTargetMMap.Keys);
            while (edgeIt.IsEnabled())
            {
                Edge edge = (Edge) edgeIt.GetValue();
                YPoint targetPoint = graph.GetTargetPointAbs(edge);

                graph.ChangeEdge(edge, edge.Source, (Node) edgeToTargetMMap[edge]);

                graph.SetTargetPointAbs(edge, targetPoint);
                edgesToLayout.SetBool(edge, true);
            }


            // Styles not matched below leave the reattached edges with their current paths.
            if (interEdgeRoutingStyle == (sbyte) InterEdgeRoutingStyle.ReDrawFromScratch)
            {
                IEdgeCursor ec = graph.GetEdgeCursor();
                while (ec.Ok)
                {
                    Edge edge = ec.Edge;
                    if (edgesToLayout.GetBool(edge))
                    {
                        // Reattached edges lose their bends so they run straight between their
                        // ends.
                        LayoutGraphUtilities.ResetPath(graph, edge, true);
                    }
                    ec.Next();
                }
            }
            else if (interEdgeRoutingStyle == (sbyte) InterEdgeRoutingStyle.Auto)
            {
                IEdgeMap interEdges = edgesToLayout;
                object edgeDpKey = FixGroupLayoutStage.InterEdgesDpKey;

                // Any existing provider under the key is put back afterwards so callers keep their
                // own data.
                IDataProvider oldDp = graph.GetDataProvider(edgeDpKey);
                graph.AddDataProvider(edgeDpKey, interEdges);
                InterEdgeRouter.ApplyLayout(graph);
                if (oldDp == null)
                {
                    graph.RemoveDataProvider(edgeDpKey);
                }
                else
                {
                    graph.AddDataProvider(edgeDpKey, oldDp);
                }
            }
            else if (interEdgeRoutingStyle == (sbyte) InterEdgeRoutingStyle.ReRoute)
            {
                IDataProvider pcProvider = graph.GetDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);

                IToggleable sourceIt = CollectionExtensions.AsIterator<object>(edgeToSourceMMap.Keys);
                while (sourceIt.IsEnabled())
                {
                    Edge edge = (Edge) sourceIt.GetValue();
                    // Ports under strong constraints keep their position; others are moved to the
                    // node centre.
                    if (!IsStrongPC(edge, pcProvider))
                    {
                        graph.SetSourcePointRel(edge, YPoint.Origin);
                    }
                }

                pcProvider = graph.GetDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);

                IToggleable targetIt = CollectionExtensions.AsIterator<object>(edgeToTargetMMap.Keys);
                while (targetIt.IsEnabled())
                {
                    Edge edge = (Edge) targetIt.GetValue();
                    if (!IsStrongPC(edge, pcProvider))
                    {
                        graph.SetTargetPointRel(edge, YPoint.Origin);
                    }
                }
            }

            gs.Dispose();
            graph.DisposeEdgeMap(edgesToLayout);

            // Clearing the per-run state lets the stage run again on another graph.
            glh = null;
            edgeToSourceMMap = null;
            edgeToTargetMMap = null;
            groupOffsetMap = null;
        }
        // Method: Postprocess

        /// <summary>
        /// Instance method for FixGroupLayoutStage.
        /// </summary>
        internal virtual bool IsStrongPC(Edge edge, IDataProvider pcProvider)
        {
            if (pcProvider == null)
            {
                return false;
            }
            // Providers may hold other values; anything but a PortConstraint counts as not strong.
            if (!(pcProvider.Get(edge) is PortConstraint))
            {
                return false;
            }
            return ((PortConstraint) pcProvider.Get(edge)).Strong;
        }
        // Method: IsStrongPC

        /// <summary>
        /// Instance method for FixGroupLayoutStage.
        /// </summary>
        private void HandleFixedGroupSubtrees(GroupingSupport groupingSupport, FixGroupLayoutStage.IGroupVisitor visitor)
        {
            // start with the top-level group nodes
            NodeList fixGroups = new NodeList();
            {
                // Only group nodes are pushed; leaves cannot hold fixed contents.
                INodeCursor nc = groupingSupport.GetChildren(groupingSupport.Root).Nodes();
                while (nc.Ok)
                {
                    Node node = nc.Node;
                    if (groupingSupport.IsGroupNode(node))
                    {
                        fixGroups.Add(node);
                    }
                    nc.Next();
                }
            }

            // depth-first traversal
            while (!fixGroups.IsEmpty())
            {
                Node node = fixGroups.PopNode();
                // A fixed group is processed whole and its subtree is not entered, so nested
                // groups inside it are never visited.
                if (visitor.IsFixed(node))
                {
                    visitor.Process(node);
                }
                else
                {
                    INodeCursor children = groupingSupport.GetChildren(node).Nodes();
                    // Children are pushed from last to first, so they are popped in their list
                    // order.
                    children.ToLast();
                    while (children.Ok)
                    {
                        Node child = children.Node;
                        if (groupingSupport.IsGroupNode(child))
                        {
                            fixGroups.Push(child);
                        }
                        children.Prev();
                    }
                }
            }
        }
        // Method: HandleFixedGroupSubtrees

        /// <summary>
        /// Data provider that marks every node as fixed.
        /// </summary>
        private sealed class AlwaysTrueProvider : DataProviderAdapter
        {
            public AlwaysTrueProvider()
            {
            }

            /// <summary>
            /// Stands in when no fixed-group key is present, so every group counts as fixed.
            /// </summary>
            public override object Get(object dataHolder)
            {
                return true;
            }
            // Method: Get

            public override bool GetBool(object dataHolder)
            {
                return true;
            }
            // Method: GetBool
        }
        // Class: FixGroupLayoutStage.AlwaysTrueProvider

        /// <summary>
        /// Collects the fixed group nodes and redirects the edges crossing their borders.
        /// </summary>
        private sealed class GroupCollapser : FixGroupLayoutStage.IGroupVisitor
        {
            private readonly IDataProvider fixedNodesProvider;
            private readonly NodeList nodesToHide;
            private readonly bool[] resetGroupInfo;
            private readonly GroupingSupport groupingSupport;
            private readonly LayoutGraph graph;
            private readonly FixGroupLayoutStage stage;
            public GroupCollapser(FixGroupLayoutStage stage, IDataProvider fixedNodesProvider, NodeList nodesToHide, bool[] resetGroupInfo, GroupingSupport groupingSupport, LayoutGraph graph)
            {
                this.stage = stage;
                this.fixedNodesProvider = fixedNodesProvider;
                this.nodesToHide = nodesToHide;
                this.resetGroupInfo = resetGroupInfo;
                this.groupingSupport = groupingSupport;
                this.graph = graph;
            }

            public bool IsFixed(Node node)
            {
                // Fixed groups are recorded for hiding, and any unfixed one means group data must
                // be kept.
                if (fixedNodesProvider.GetBool(node))
                {
                    nodesToHide.Add(node);
                    return true;
                }
                else
                {
                    resetGroupInfo[0] = false;
                    return false;
                }
            }
            // Method: IsFixed

            public void Process(Node node)
            {
                {
                    IEdgeCursor ec = groupingSupport.GetEdgesGoingIn(node).Edges();
                    while (ec.Ok)
                    {
                        Edge edge = ec.Edge;
                        // Edges already ending at the group node need no redirect or remembered
                        // end.
                        if (edge.Target != node)
                        {
                            // The original end is remembered so Postprocess can reconnect it.
                            stage.edgeToTargetMMap[edge] = edge.Target;
                            YPoint targetPointAbs = graph.GetTargetPointAbs(edge);
                            graph.ChangeEdge(edge, edge.Source, node);
                            // The old absolute point is kept so the edge path does not jump to the
                            // group centre.
                            graph.SetTargetPointAbs(edge, targetPointAbs);
                        }
                        ec.Next();
                    }
                }

                {
                    IEdgeCursor ec = groupingSupport.GetEdgesGoingOut(node).Edges();
                    while (ec.Ok)
                    {
                        Edge edge = ec.Edge;
                        if (edge.Source != node)
                        {
                            stage.edgeToSourceMMap[edge] = edge.Source;
                            YPoint sourcePointAbs = graph.GetSourcePointAbs(edge);
                            graph.ChangeEdge(edge, node, edge.Target);
                            graph.SetSourcePointAbs(edge, sourcePointAbs);
                        }
                        ec.Next();
                    }
                }
                NodeList descendants = groupingSupport.GetDescendants(node);
                Rectangle2D descendantsBB = LayoutGraphUtilities.GetBoundingBox(graph, descendants.Nodes());
                // The offset is the distance from the group's corner to the top-left of its
                // contents; a group at (100,50) with contents starting at (110,80) stores (10,30).
                YPoint offset = new YPoint(descendantsBB.X - graph.GetX(node),
                                           descendantsBB.Y - graph.GetY(node));
                stage.groupOffsetMap[node] = offset;
            }
            // Method: Process

        }
        // Class: FixGroupLayoutStage.GroupCollapser

        /// <summary>
        /// Marks as group nodes only those original group nodes that are not fixed.
        /// </summary>
        private sealed class UnfixedGroupsProvider : DataProviderAdapter
        {
            private readonly IDataProvider originalGroupDp;
            private readonly IDataProvider fixedNodesProvider;
            private readonly FixGroupLayoutStage stage;
            public UnfixedGroupsProvider(FixGroupLayoutStage stage, IDataProvider fixedNodesProvider)
            {
                this.stage = stage;
                this.fixedNodesProvider = fixedNodesProvider;
                // The provider reads the original group data captured in Preprocess, before it is
                // replaced by this one.
                originalGroupDp = this.stage.originalGroupNodeGroupDp;
            }

            public override object Get(object dataHolder)
            {
                return GetBool(dataHolder);
            }
            // Method: Get

            public override bool GetBool(object dataHolder)
            {
                // A node stays a group only if it was one originally and is not fixed.
                return originalGroupDp.GetBool(dataHolder) && !fixedNodesProvider.GetBool(dataHolder);
            }
            // Method: GetBool

        }
        // Class: FixGroupLayoutStage.UnfixedGroupsProvider

        /// <summary>
        /// Moves the contents of the fixed group nodes back to their offset within the group.
        /// </summary>
        private sealed class GroupRestorer : FixGroupLayoutStage.IGroupVisitor
        {
            private readonly IDataProvider fixedNodesProvider;
            private readonly LayoutGraph graph;
            private readonly GroupingSupport groupingSupport;
            private readonly FixGroupLayoutStage stage;
            public GroupRestorer(FixGroupLayoutStage stage, LayoutGraph graph,
                                          GroupingSupport groupingSupport)
            {
                this.stage = stage;
                this.graph = graph;
                this.groupingSupport = groupingSupport;
                IDataProvider dp = graph.GetDataProvider(FixGroupLayoutStage.FixedGroupNodesDpKey);
                // Matches Preprocess, where a missing key also makes every group fixed.
                fixedNodesProvider = dp ?? new DefaultFixedNodesProvider();
            }

            public bool IsFixed(Node node)
            {
                return fixedNodesProvider.GetBool(node);
            }
            // Method: IsFixed

            public void Process(Node node)
            {
                NodeList descendants = groupingSupport.GetDescendants(node);
                YPoint desiredOffset = (YPoint) stage.groupOffsetMap[node];
                Rectangle2D descendantsBB = LayoutGraphUtilities.GetBoundingBox(graph, descendants.Nodes());

                // Moves the contents so their corner lies at the group's new position plus the
                // stored offset; a group moved to (300,200) with offset (10,30) puts the contents
                // at (310,230).
                double offsetX = graph.GetX(node) + desiredOffset.X - descendantsBB.X;
                double offsetY = graph.GetY(node) + desiredOffset.Y - descendantsBB.Y;

                //move all nodes in group such that the bounding box is at the correct location
                LayoutGraphUtilities.MoveSubgraph(graph, descendants.Nodes(), offsetX, offsetY);
            }
            // Method: Process

            /// <summary>
            /// Data provider that marks every node as fixed.
            /// </summary>
            private sealed class DefaultFixedNodesProvider : DataProviderAdapter
            {
                public DefaultFixedNodesProvider()
                {
                }

                public override object Get(object dataHolder)
                {
                    return true;
                }
                // Method: Get

                public override bool GetBool(object dataHolder)
                {
                    return true;
                }
                // Method: GetBool
            }
            // Class: FixGroupLayoutStage.GroupRestorer.DefaultFixedNodesProvider

        }
        // Class: FixGroupLayoutStage.GroupRestorer

        private interface IGroupVisitor
        {
            bool IsFixed(Node node);
            void Process(Node node);
        }
        // Interface: IGroupVisitor
    }
    // Class: FixGroupLayoutStage
}
