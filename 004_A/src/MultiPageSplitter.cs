/*
 * Splits a layout graph into pages that each fit a maximum size, for graphs that are trees or
 * forests once non-tree edges are set aside. ComputePages copies the input, handles each connected
 * component on its own, and repeatedly runs SplitStep on it. Each step lays the remaining graph
 * out and, if it is still too large, cuts off one or more subtrees as separate page graphs. Where
 * nodes are cut away, connector or proxy nodes and edges are added in their place. The `context`
 * and `pages` fields are set up by ComputePages, and every other instance method relies on them.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Multipage;
using zaldaNia.Layout.Tree;

/// <summary>
/// Works for one MultiPageLayout: it asks that layout to create connector and proxy nodes, lay out
/// pages, test page fit and handle group nodes, and keeps the pages it produces in a list.
/// </summary>
internal class MultiPageSplitter
    {
        /// <summary>
        /// Spacing added between two separate bounding boxes when Append estimates the size of
        /// several child subtrees placed together.
        /// </summary>
        private const double ComponentGap = 30;

        private readonly MultiPageLayout layout;

        /// <summary>
        /// Set at the start of ComputePages, and used from then on to map nodes and edges to their
        /// infos, ids and original elements.
        /// </summary>
        private LayoutContext context;

        /// <summary>
        /// Pages found so far. ComputePages creates it anew on each call and returns it.
        /// </summary>
        private ObjectArrayList pages;

        internal MultiPageSplitter(MultiPageLayout layout)
        {
            this.layout = layout;
        }

        /// <summary>
        /// Looks through one TreeReductionStage wrapper, if there is one, to find out whether the
        /// actual core layout is one of the two tree layouts.
        /// </summary>
        private bool UsesTreeLayout()
        {
            ILayoutAlgorithm coreLayout = this.layout.CoreLayout;
            if (coreLayout is TreeReductionStage)
                coreLayout = ((TreeReductionStage) coreLayout).CoreLayout;
            if (coreLayout is TreeLayout || coreLayout is ClassicTreeLayout)
                return true;
            return false;
        }

        /// <summary>
        /// Decides whether the graph can be split as a forest. It hides edges marked as non-tree
        /// and all group nodes. It then rejects the graph if there are too many edges, or if any
        /// connected component is not a rooted tree in either edge direction. Everything hidden is
        /// shown again before it returns.
        /// </summary>
        internal virtual bool IsTreeCompatible(LayoutGraph graph)
        {
            if (!this.UsesTreeLayout())
            {
                return false;
            }
            LayoutGraphHider hider = new LayoutGraphHider(graph);
            IDataProvider nonTreeEdges = graph.GetDataProvider(TreeReductionStage.NonTreeEdgesDpKey);
            if (nonTreeEdges != null)
            {
                IEdgeCursor cursor = graph.GetEdgeCursor();
                while (cursor.Ok)
                {
                    Edge edge = cursor.Edge;
                    if (nonTreeEdges.GetBool(edge))
                    {
                        hider.Hide(edge);
                    }
                    cursor.Next();
                }
            }
            LayoutContext layoutContext = this.layout.GetLayoutContext();
            INodeCursor nodeCursor = graph.GetNodeCursor();
            while (nodeCursor.Ok)
            {
                Node node = nodeCursor.Node;
                if (layoutContext.GetNodeInfo(node).Type == NodeType.Group)
                {
                    hider.Hide(node);
                }
                nodeCursor.Next();
            }
            // A forest with n nodes has at most n - 1 edges. For example, 5 nodes and 5 edges must
            // contain a cycle, so the check stops here. The hidden elements are restored on this
            // early path as well.
            if (graph.NodeCount <= graph.EdgeCount)
            {
                hider.UnhideAll();
                return false;
            }
            bool isTree = true;
            INodeMap componentMap = graph.CreateNodeMap();
            int componentCount = GraphConnectivity.ConnectedComponents(graph, componentMap);
            if (componentCount == 1)
            {
                isTree = MultiPageSplitter.IsTreeInEitherDirection(graph);
            }
            else
            {
                // For more than one component, each component is shown alone in turn, so the tree
                // test only sees that component. The loop stops at the first component that fails.
                GraphPartitionManager partitionManager = new GraphPartitionManager(graph, componentMap);
                partitionManager.HideAll();
                for (int i = 0; i < componentCount && isTree; i++)
                {
                    partitionManager.DisplayPartition(i);
                    isTree = MultiPageSplitter.IsTreeInEitherDirection(graph);
                }
                partitionManager.UnhideAll();
            }
            graph.DisposeNodeMap(componentMap);
            hider.UnhideAll();
            return isTree;
        }

        /// <summary>
        /// Accepts trees whose edges point either away from the root or towards it. Every edge is
        /// reversed for the second test and then reversed back, so the caller gets the graph back
        /// with its original directions.
        /// </summary>
        private static bool IsTreeInEitherDirection(LayoutGraph graph)
        {
            if (graph.N != graph.E + 1)
            {
                return false;
            }
            if (Trees.IsRootedTree(graph))
            {
                return true;
            }
            IEdgeCursor cursor = graph.GetEdgeCursor();
            while (cursor.Ok)
            {
                graph.ReverseEdge(cursor.Edge);
                cursor.Next();
            }
            bool isTree = Trees.IsRootedTree(graph);
            IEdgeCursor restoreCursor = graph.GetEdgeCursor();
            while (restoreCursor.Ok)
            {
                graph.ReverseEdge(restoreCursor.Edge);
                restoreCursor.Next();
            }
            return isTree;
        }

        /// <summary>
        /// Entry point. The whole graph is copied with copyAll set to true, so splitting only
        /// changes the copy. Each connected component is split separately, and every page produced
        /// is collected in `pages`.
        /// </summary>
        internal virtual ObjectArrayList ComputePages(LayoutGraph graph)
        {
            this.pages = new ObjectArrayList();
            this.context = this.layout.GetLayoutContext();
            LayoutGraph copy = this.CopyGraph(graph, graph.GetNodeCursor(), true);
            INodeMap componentMap = copy.CreateNodeMap();
            int componentCount = GraphConnectivity.ConnectedComponents(copy, componentMap);
            if (componentCount == 1)
            {
                this.SplitComponent(copy);
            }
            else
            {
                GraphPartitionManager partitionManager = new GraphPartitionManager(copy, componentMap);
                // All components are hidden first. Then DisplayPartition makes one component
                // visible at a time, so SplitComponent sees a single tree.
                partitionManager.HideAll();
                for (int i = 0; i < componentCount; i++)
                {
                    partitionManager.DisplayPartition(i);
                    this.SplitComponent(copy);
                }
                partitionManager.UnhideAll();
            }
            copy.DisposeNodeMap(componentMap);
            // If the layout allows it, the layout is asked to place several components together on
            // one page, working on the collected page list.
            if (this.layout.MultipleComponentsOnSinglePage)
            {
                this.layout.PlaceConnectedComponents(this.pages);
            }
            return this.pages;
        }

        /// <summary>
        /// Tests whether the graph is a rooted tree in the direction its edges point, after hiding
        /// non-tree edges. The answer sets `topDown` for all later traversals. When it is true,
        /// children are successors; when it is false, edges point from child to parent and children
        /// are predecessors.
        /// </summary>
        private static bool IsDirectedTree(LayoutGraph graph)
        {
            LayoutGraphHider hider = new LayoutGraphHider(graph);
            IDataProvider nonTreeEdges = graph.GetDataProvider(TreeReductionStage.NonTreeEdgesDpKey);
            if (nonTreeEdges != null)
            {
                IEdgeCursor cursor = graph.GetEdgeCursor();
                while (cursor.Ok)
                {
                    Edge edge = cursor.Edge;
                    if (nonTreeEdges.GetBool(edge))
                    {
                        hider.Hide(edge);
                    }
                    cursor.Next();
                }
            }
            bool isTree = Trees.IsRootedTree(graph);
            hider.UnhideAll();
            return isTree;
        }

        /// <summary>
        /// Prepares one component and then calls SplitStep until it reports that the graph is
        /// empty. The direction is decided before non-tree edges are replaced, because the
        /// replacement uses it.
        /// </summary>
        private void SplitComponent(LayoutGraph graph)
        {
            bool topDown = MultiPageSplitter.IsDirectedTree(graph);
            IDataProvider nonTreeEdges = graph.GetDataProvider(TreeReductionStage.NonTreeEdgesDpKey);
            if (nonTreeEdges != null)
            {
                // Non-tree edges are turned into pairs of connector nodes, so the graph being
                // split is a pure tree. Each pair can end up on a different page and still point
                // at its partner.
                this.ReplaceNonTreeEdges(graph, nonTreeEdges, topDown);
            }
            if (this.IsGroupingEnabled())
            {
                this.layout.InsertGroupNodes(graph);
            }
            bool done = this.SplitStep(graph, topDown);
            while (!done)
            {
                done = this.SplitStep(graph, topDown);
            }
            if (nonTreeEdges != null)
            {
                // Connector edges were created in tree direction. Once pages exist, some of them
                // are turned back to match the direction of the edge they represent.
                this.RestoreConnectorDirections();
            }
        }

        /// <summary>
        /// Replaces each non-tree edge with two connector nodes, one attached to each of its ends.
        /// Each connector stores the id of the other, and both connector edges carry the original
        /// edge.
        /// </summary>
        private void ReplaceNonTreeEdges(LayoutGraph graph, IDataProvider nonTreeEdges, bool topDown)
        {
            // The edges are first copied into a list, because edges are removed from the graph
            // while this loop runs.
            IEdgeCursor cursor = new EdgeList(graph.GetEdgeCursor()).Edges();
            while (cursor.Ok)
            {
                Edge edge = cursor.Edge;
                if (nonTreeEdges.GetBool(edge))
                {
                    Node sourceConnector = this.layout.CreateConnectorNode(graph, new EdgeList(edge), edge.Target);
                    Node targetConnector = this.layout.CreateConnectorNode(graph, new EdgeList(edge), edge.Source);
                    INodeInfo sourceInfo = this.context.GetNodeInfo(sourceConnector);
                    INodeInfo targetInfo = this.context.GetNodeInfo(targetConnector);
                    this.layout.SetReferencingNodeId(sourceInfo, targetInfo.Id);
                    this.layout.SetReferencingNodeId(targetInfo, sourceInfo.Id);
                    IEdgeInfo edgeInfo = this.context.GetEdgeInfo(edge);
                    Edge originalEdge = this.context.GetOriginalEdge(edgeInfo.Id);
                    this.layout.CreateConnectorEdge(graph, edge.Source, sourceConnector, originalEdge, topDown);
                    this.layout.CreateConnectorEdge(graph, edge.Target, targetConnector, originalEdge, topDown);
                    // Only the non-tree edge itself is removed. Its two ends now reach each other
                    // only through the connector pair.
                    graph.RemoveEdge(edge);
                }
                cursor.Next();
            }
        }

        /// <summary>
        /// For each page, a connector edge is reversed, together with its drawn path, when it
        /// points against the represented edge. That is the case when it runs into that edge's
        /// source or starts at that edge's target.
        /// </summary>
        private void RestoreConnectorDirections()
        {
            IToggleable iterator = this.pages.GetIterator();
            while (iterator.IsEnabled())
            {
                LayoutGraph page = (LayoutGraph) iterator.GetValue();
                IEdgeCursor cursor = page.GetEdgeCursor();
                while (cursor.Ok)
                {
                    Edge edge = cursor.Edge;
                    IEdgeInfo edgeInfo = this.context.GetEdgeInfo(edge);
                    if (edgeInfo.Type == EdgeType.Connector)
                    {
                        Edge representedEdge = edgeInfo.RepresentedEdge;
                        if (representedEdge.Source == edge.Target || representedEdge.Target == edge.Source)
                        {
                            LayoutGraphUtilities.ReverseEdgeLayout(page.GetLayout(edge));
                            page.ReverseEdge(edge);
                        }
                    }
                    cursor.Next();
                }
            }
        }

        /// <summary>
        /// Smallest rectangle holding both inputs. A null input simply yields the other one. For
        /// example, (0,0,100,50) and (80,20,60,60) give x 0 to 140 and y 0 to 80, which is
        /// (0,0,140,80).
        /// </summary>
        private static YRectangle Union(YRectangle first, YRectangle second)
        {
            if (first == null)
            {
                return second;
            }
            if (second == null)
            {
                return first;
            }
            double minX = Math.Min(first.X, second.X);
            double maxX = Math.Max(first.X + first.Width, second.X + second.Width);
            double minY = Math.Min(first.Y, second.Y);
            double maxY = Math.Max(first.Y + first.Height, second.Y + second.Height);
            return new YRectangle(minX, minY, maxX - minX, maxY - minY);
        }

        /// <summary>
        /// Collects a node and all of its descendants in the given tree direction.
        /// </summary>
        private static NodeList CollectSubtree(Node root, bool topDown)
        {
            return MultiPageSplitter.CollectSubtree(root, null, topDown);
        }

        /// <summary>
        /// When `children` is given, only those branches below `root` are collected, which lets
        /// TryCreatePage cut away just part of a node's children. The root is always included.
        /// </summary>
        private static NodeList CollectSubtree(Node root, NodeList children, bool topDown)
        {
            NodeList subtree = new NodeList(root);
            NodeList pending;
            if (children == null)
            {
                pending = new NodeList(MultiPageSplitter.GetChildren(root, topDown));
            }
            else
            {
                pending = new NodeList(children);
            }
            while (!pending.IsEmpty())
            {
                Node node = pending.PopNode();
                subtree.Add(node);
                pending.AddAll(MultiPageSplitter.GetChildren(node, topDown));
            }
            return subtree;
        }

        /// <summary>
        /// Estimates the space needed when `second` is added to the boxes collected in `first`.
        /// Boxes that overlap are merged. Boxes that are separate are laid side by side or stacked,
        /// with ComponentGap between them. For example, (0,0,100,50) and (150,0,80,70) do not
        /// overlap horizontally, so the result has width 100+80+30 = 210 and height 70, anchored at
        /// the origin of `first`.
        /// </summary>
        private static YRectangle Append(YRectangle first, YRectangle second)
        {
            if (first == null)
            {
                return second;
            }
            if (YRectangle.Intersects(first, second))
            {
                return MultiPageSplitter.Union(first, second);
            }
            double width;
            double height;
            // If the boxes are apart horizontally their widths add up. Otherwise they must be
            // apart vertically, so their heights add up.
            if (first.X + first.Width <= second.X || second.X + second.Width <= first.X)
            {
                width = first.Width + second.Width + ComponentGap;
                height = Math.Max(first.Height, second.Height);
            }
            else
            {
                width = Math.Max(first.Width, second.Width);
                height = first.Height + second.Height + ComponentGap;
            }
            return new YRectangle(first.X, first.Y, width, height);
        }

        private static double Area(YRectangle rectangle)
        {
            return rectangle.Width * rectangle.Height;
        }

        /// <summary>
        /// Gives the tree nodes with every child placed before its parent. Each node visited is
        /// added at the front, which reverses the walk from the root. SplitStep depends on this
        /// order: a node's children must already have bounds when the node itself is measured.
        /// </summary>
        private NodeList GetNodesBottomUp(LayoutGraph graph, bool topDown)
        {
            LayoutGraphHider hider = new LayoutGraphHider(graph);
            // Group nodes are hidden so that Trees.GetRoot and the child cursors only see tree
            // nodes. They are shown again before returning.
            this.layout.HideGroupNodes(graph, hider);
            Node root = Trees.GetRoot(graph);
            NodeList pending = new NodeList();
            pending.Add(root);
            NodeList result = new NodeList();
            while (!pending.IsEmpty())
            {
                Node node = pending.PopNode();
                result.AddFirst(node);
                pending.AddAll(MultiPageSplitter.GetChildren(node, topDown));
            }
            hider.UnhideAll();
            return result;
        }

        /// <summary>
        /// Adds up the insets of every group that encloses the node, walking up the group
        /// hierarchy, but leaves out groups listed in `excludedGroups`. The result is all zeros
        /// when grouping is off.
        /// </summary>
        private Insets GetGroupInsets(Node node, GroupingSupport groupingSupport, IObjectSet excludedGroups)
        {
            double top = 0;
            double bottom = 0;
            double left = 0;
            double right = 0;
            if (this.IsGroupingEnabled())
            {
                for (Node parent = groupingSupport.GetParent(node); parent != null; parent = groupingSupport.GetParent(parent))
                {
                    object id = this.context.GetId(parent);
                    // A group is looked up by its original node if its id has one, and otherwise
                    // through the node it represents. That way, insets and exclusion sets both
                    // refer to the same node.
                    Node groupNode = ((this.context.GetOriginalNode(id) == null) ? this.context.GetNodeInfo(parent).RepresentedNode : this.context.GetOriginalNode(id));
                    if (excludedGroups == null || !excludedGroups.Contains(groupNode))
                    {
                        Insets insets = this.layout.GetInsets(this.context.GetId(groupNode));
                        top += insets.Top;
                        bottom += insets.bottom;
                        left += insets.left;
                        right += insets.right;
                    }
                }
            }
            return new Insets(top, left, bottom, right);
        }

        /// <summary>
        /// Collects the same resolved group nodes as GetGroupInsets for every group that encloses
        /// `node`. For a null node, such as the parent of the root, the set is empty.
        /// </summary>
        private IObjectSet GetAncestorGroups(Node node, GroupingSupport groupingSupport)
        {
            HashSet groups = new HashSet();
            if (node != null && this.IsGroupingEnabled())
            {
                for (Node parent = groupingSupport.GetParent(node); parent != null; parent = groupingSupport.GetParent(parent))
                {
                    object id = this.context.GetId(parent);
                    Node groupNode = ((this.context.GetOriginalNode(id) == null) ? this.context.GetNodeInfo(parent).RepresentedNode : this.context.GetOriginalNode(id));
                    groups.TryAdd(groupNode);
                }
            }
            return groups;
        }

        /// <summary>
        /// Grows the rectangle outward on all four sides. For example, (10,10,50,40) with left 5,
        /// right 5, top 20 and bottom 5 becomes (5,-10,60,65).
        /// </summary>
        private static YRectangle Enlarge(YRectangle rectangle, Insets insets)
        {
            return new YRectangle(rectangle.X - insets.left, rectangle.Y - insets.Top, rectangle.Width + insets.left + insets.right, rectangle.Height + insets.Top + insets.bottom);
        }

        /// <summary>
        /// Both dimensions must be at most the maximum page size; equal values count as fitting.
        /// </summary>
        private bool FitsMaximumPageSize(YRectangle rectangle)
        {
            YDimension maximumPageSize = this.layout.MaximumPageSize;
            return rectangle.Width <= maximumPageSize.Width && rectangle.Height <= maximumPageSize.Height;
        }

        /// <summary>
        /// With edges pointing from child to parent, a node's children are its predecessors.
        /// </summary>
        private static INodeCursor GetChildren(Node node, bool topDown)
        {
            if (!topDown)
            {
                return node.GetPredecessorCursor();
            }
            return node.GetSuccessorCursor();
        }

        private static int GetChildCount(Node node, bool topDown)
        {
            if (!topDown)
            {
                return node.InDegree;
            }
            return node.OutDegree;
        }

        /// <summary>
        /// The root has no parent in either direction. Other nodes are expected to have exactly one
        /// parent edge, so the first such edge is the parent edge.
        /// </summary>
        private static bool HasParent(Node node, bool topDown)
        {
            return (topDown ? node.InDegree : node.OutDegree) > 0;
        }

        private static Edge GetParentEdge(Node node, bool topDown)
        {
            if (!topDown)
            {
                return node.FirstOutEdge;
            }
            return node.FirstInEdge;
        }

        /// <summary>
        /// Returns null for the root. Otherwise it returns the other end of the first parent edge.
        /// </summary>
        private static Node GetParent(Node node, bool topDown)
        {
            Node result;
            if (topDown)
            {
                if (node.InDegree <= 0)
                {
                    result = null;
                }
                else
                {
                    result = node.FirstInEdge.Source;
                }
            }
            else if (node.OutDegree <= 0)
            {
                result = null;
            }
            else
            {
                result = node.FirstOutEdge.Target;
            }
            return result;
        }

        /// <summary>
        /// One round of splitting. It lays out the graph, and if the graph fits or has only one
        /// node, the whole graph becomes the last page and the method returns true. Otherwise it
        /// measures every subtree bottom-up and then tries three ways to cut something off, in
        /// order: whole child subtrees, groups of children, and finally the largest subtree that
        /// fits. The return value is true only when the graph has been emptied.
        /// </summary>
        private bool SplitStep(LayoutGraph graph, bool topDown)
        {
            this.layout.ApplyPageLayout(graph);
            if (this.layout.FitsPage(graph) || graph.NodeCount == 1)
            {
                this.pages.Add(graph);
                return true;
            }
            // `subtreeBounds` holds, for each node whose whole subtree fits the maximum page size,
            // that subtree's box. Nodes whose subtree is too large go into `oversized` and get a
            // null entry.
            NodeList nodes = this.GetNodesBottomUp(graph, topDown);
            NodeList oversized = new NodeList();
            INodeMap subtreeBounds = Maps.CreateHashedNodeMap();
            Node largest = null;
            GroupingSupport groupingSupport = new GroupingSupport(graph);
            INodeCursor cursor = nodes.Nodes();
            while (cursor.Ok)
            {
                Node node = cursor.Node;
                if (!groupingSupport.IsGroupNode(node))
                {
                    YRectangle bounds = NodeHalo.GetHaloBox(graph, node);
                    INodeCursor children = MultiPageSplitter.GetChildren(node, topDown);
                    while (children.Ok)
                    {
                        Node child = children.Node;
                        // A child with no stored bounds is either oversized or a group node. In
                        // both cases this node's subtree cannot be measured, so it is neither
                        // stored nor counted as oversized. As a result, only the lowest nodes that
                        // no longer fit end up in `oversized`.
                        YRectangle childBounds = (YRectangle)subtreeBounds.Get(child);
                        if (childBounds == null)
                        {
                            bounds = null;
                            break;
                        }
                        bounds = MultiPageSplitter.Union(bounds, childBounds);
                        children.Next();
                    }
                    if (bounds != null)
                    {
                        // The fit test uses the insets of all enclosing groups, because the
                        // subtree would sit inside all of them on its own page.
                        Insets insets = this.GetGroupInsets(node, groupingSupport, null);
                        YRectangle enlarged = MultiPageSplitter.Enlarge(bounds, insets);
                        if (!this.FitsMaximumPageSize(enlarged))
                        {
                            oversized.Add(node);
                            subtreeBounds.Set(node, null);
                        }
                        else
                        {
                            // The stored bounds only add insets for groups the parent is not in.
                            // Groups shared with the parent are added again when the parent is
                            // measured. For example, a node in groups A inside B, with its parent
                            // in B only, stores its box grown by A's insets alone.
                            Node parent = MultiPageSplitter.GetParent(node, topDown);
                            IObjectSet sharedGroups = this.GetAncestorGroups(parent, groupingSupport);
                            Insets ownInsets = (CollectionExtensions.IsEmptyCollection<object>(sharedGroups) ? insets : this.GetGroupInsets(node, groupingSupport, sharedGroups));
                            bounds = MultiPageSplitter.Enlarge(bounds, ownInsets);
                            subtreeBounds.Set(node, bounds);
                            // The first fitting node is taken as a start. After that, a node
                            // replaces it only if it has children and a larger area, so a leaf is
                            // chosen only when it comes first.
                            if (largest == null)
                            {
                                largest = node;
                            }
                            else if (MultiPageSplitter.GetChildCount(node, topDown) > 0 && MultiPageSplitter.Area((YRectangle)subtreeBounds.Get(largest)) < MultiPageSplitter.Area(bounds))
                            {
                                largest = node;
                            }
                        }
                    }
                }
                cursor.Next();
            }
            // Whole-subtree splitting is used only when no extra ancestors are copied onto pages.
            // If extra ancestors are configured, child subsets are always tried instead.
            bool split = false;
            if (this.layout.AdditionalParentCount == 0)
            {
                split = this.TrySplitSubtrees(graph, oversized, subtreeBounds, topDown);
            }
            if (!split || this.layout.AdditionalParentCount > 0)
            {
                split = this.TrySplitChildSubsets(graph, oversized, subtreeBounds, topDown);
            }
            // Last resort: the largest fitting subtree becomes a page of its own, together with up
            // to AdditionalParentCount ancestors copied in as proxies.
            if (!split && largest != null)
            {
                NodeList subtree = MultiPageSplitter.CollectSubtree(largest, topDown);
                bool parentAdded = false;
                // A single leaf is too small for a page of its own, so its parent is added. That
                // uses up one of the extra ancestors. For example, with AdditionalParentCount 2
                // only one more ancestor is added.
                if (MultiPageSplitter.GetChildCount(largest, topDown) == 0 && MultiPageSplitter.HasParent(largest, topDown))
                {
                    largest = MultiPageSplitter.GetParent(largest, topDown);
                    subtree.Add(largest);
                    parentAdded = true;
                }
                // If the node is the root and has just one child, the whole subtree leaves the
                // graph, and no proxy stays behind for it.
                bool isRootWithSingleChild = !MultiPageSplitter.HasParent(largest, topDown) && MultiPageSplitter.GetChildCount(largest, topDown) == 1;
                bool useProxyReferences = this.layout.CreateProxyReferenceNodes && !isRootWithSingleChild;
                int count = (parentAdded ? (this.layout.AdditionalParentCount - 1) : this.layout.AdditionalParentCount);
                NodeList ancestors = MultiPageSplitter.GetAncestors(largest, count, topDown);
                LayoutGraph page = this.CopySubgraph(graph, subtree, ancestors, false);
                Node root = Trees.GetRoot(page);
                Node proxy = root;
                // The copied ancestors form a chain from the page root down to `largest`. Each one
                // is marked as a proxy, and the walk down the chain ends at the copy of `largest`.
                INodeCursor ancestorCursor = ancestors.Nodes();
                while (ancestorCursor.Ok)
                {
                    this.layout.MarkAsProxy(proxy, ancestorCursor.Node);
                    proxy = MultiPageSplitter.GetChildren(proxy, topDown).Node;
                    ancestorCursor.Next();
                }
                bool trimAncestors = !ancestors.IsEmpty();
                Node referenceNode = null;
                if (useProxyReferences)
                {
                    // For a subtree of at most two nodes, the proxy reference is placed on the
                    // page itself and points back to `largest`. For larger subtrees, the reference
                    // node is added to the remaining graph and points to the page.
                    if (subtree.Count <= 2)
                    {
                        INodeInfo nodeInfo = this.context.GetNodeInfo(largest);
                        if (nodeInfo.Type == NodeType.Normal)
                        {
                            this.layout.AdoptNodeInfo(proxy, nodeInfo);
                            this.layout.MarkAsProxy(largest, proxy);
                        }
                        Node pageReferenceNode = this.layout.CreateProxyRefNode(page, largest);
                        this.CreateProxyReferenceEdge(page, pageReferenceNode, proxy, largest, topDown);
                        trimAncestors = true;
                    }
                    else
                    {
                        this.layout.MarkAsProxy(proxy, largest);
                        referenceNode = this.layout.CreateProxyRefNode(graph, proxy);
                        this.CreateProxyReferenceEdge(graph, referenceNode, largest, proxy, topDown);
                    }
                }
                else if (!isRootWithSingleChild)
                {
                    this.layout.MarkAsProxy(proxy, largest);
                }
                if (this.IsGroupingEnabled())
                {
                    this.layout.InsertGroupNodes(page);
                }
                // If the page has extra ancestors, they are removed one at a time from the top
                // until the page fits. Pages with fewer than 20 edges are laid out again in full
                // after each removal; larger ones only get their groups laid out again.
                if (trimAncestors)
                {
                    this.layout.ApplyPageLayout(page);
                    Node current = root;
                    bool fullRelayout = page.EdgeCount < 20;
                    for (int i = 0; i < ancestors.Count; i++)
                    {
                        if (this.layout.FitsPage(page))
                        {
                            break;
                        }
                        Node next = MultiPageSplitter.GetChildren(current, topDown).Node;
                        page.RemoveNode(current);
                        if (fullRelayout)
                        {
                            this.layout.ApplyPageLayout(page);
                        }
                        else
                        {
                            this.LayoutGroups(page);
                        }
                        current = next;
                    }
                    // If removing ancestors was not enough, the page is copied again from the
                    // subtree alone. A reference node that was already in the graph is then
                    // replaced by one that points at the new page root.
                    if (!this.layout.FitsPage(page) && (!useProxyReferences || referenceNode != null))
                    {
                        page = this.CopySubgraph(graph, subtree, false);
                        if (referenceNode != null)
                        {
                            graph.RemoveNode(referenceNode);
                            proxy = Trees.GetRoot(page);
                            this.layout.MarkAsProxy(proxy, largest);
                            referenceNode = this.layout.CreateProxyRefNode(graph, proxy);
                            this.CreateProxyReferenceEdge(graph, referenceNode, largest, proxy, topDown);
                        }
                        this.layout.InsertGroupNodes(page);
                        this.LayoutGroups(page);
                    }
                }
                else
                {
                    this.LayoutGroups(page);
                }
                this.pages.Add(page);
                this.layout.UpdateIds(page);
                INodeCursor subtreeCursor = subtree.Nodes();
                while (subtreeCursor.Ok)
                {
                    Node node = subtreeCursor.Node;
                    if (isRootWithSingleChild || node != largest)
                    {
                        graph.RemoveNode(node);
                    }
                    subtreeCursor.Next();
                }
            }
            // Cutting nodes away can leave groups with nothing inside; such groups are removed
            // before the next round.
            this.layout.RemoveEmptyGroupNodes(graph);
            groupingSupport.Dispose();
            return graph.NodeCount == 0;
        }

        private bool IsGroupingEnabled()
        {
            return this.layout.GroupingMode != 0;
        }

        /// <summary>
        /// Used where a full page layout is skipped. It does nothing when grouping is off.
        /// </summary>
        private void LayoutGroups(LayoutGraph graph)
        {
            if (this.IsGroupingEnabled())
            {
                new RecursiveGroupLayout(RecursiveGroupLayout.NullLayout).ApplyLayout(graph);
            }
        }

        /// <summary>
        /// Returns a node's children ordered with the largest stored area first.
        /// </summary>
        private static INodeCursor GetChildrenByArea(Node node, IDataProvider bounds, bool topDown)
        {
            NodeList children = new NodeList(MultiPageSplitter.GetChildren(node, topDown));
            children.Sort(new MultiPageSplitter.AreaComparer(bounds));
            return children.Nodes();
        }

        /// <summary>
        /// For each oversized node, children are added greedily, largest first, as long as the
        /// combined estimate plus the group insets still fits the maximum page size. TryCreatePage
        /// is then tried with that set, and on failure the smallest child is dropped and it tries
        /// again. After the first page succeeds, no further attempts are made, so a call creates at
        /// most one page.
        /// </summary>
        private bool TrySplitChildSubsets(LayoutGraph graph, NodeList oversized, INodeMap subtreeBounds, bool topDown)
        {
            bool split = false;
            GroupingSupport groupingSupport = new GroupingSupport(graph);
            INodeCursor cursor = oversized.Nodes();
            while (cursor.Ok)
            {
                Node node = cursor.Node;
                Insets insets = this.GetGroupInsets(node, groupingSupport, null);
                YRectangle combinedBounds = null;
                NodeList fittingChildren = new NodeList();
                INodeCursor children = MultiPageSplitter.GetChildrenByArea(node, subtreeBounds, topDown);
                while (children.Ok)
                {
                    Node child = children.Node;
                    YRectangle childBounds = (YRectangle)subtreeBounds.Get(child);
                    YRectangle candidate = MultiPageSplitter.Append(combinedBounds, childBounds);
                    YRectangle enlarged = MultiPageSplitter.Enlarge(candidate, insets);
                    if (this.FitsMaximumPageSize(enlarged))
                    {
                        fittingChildren.Add(child);
                        combinedBounds = candidate;
                    }
                    children.Next();
                }
                while (!fittingChildren.IsEmpty())
                {
                    if (split)
                    {
                        break;
                    }
                    split = this.TryCreatePage(graph, node, fittingChildren, topDown);
                    fittingChildren.PopLast();
                }
                cursor.Next();
            }
            groupingSupport.Dispose();
            return split;
        }

        /// <summary>
        /// Moves the chosen children of `node`, with their descendants, onto a new page, with
        /// ancestors added above `node`. The page is kept only if it fits after removing ancestors
        /// from the top. On success, `node` stays in the graph, except for a root with a single
        /// child, and a proxy reference node is placed at its center.
        /// </summary>
        private bool TryCreatePage(LayoutGraph graph, Node node, NodeList children, bool topDown)
        {
            bool result = false;
            bool isRootWithSingleChild = !MultiPageSplitter.HasParent(node, topDown) && MultiPageSplitter.GetChildCount(node, topDown) == 1;
            bool useProxyReferences = this.layout.CreateProxyReferenceNodes && !isRootWithSingleChild;
            NodeList subtree = MultiPageSplitter.CollectSubtree(node, children, topDown);
            // Without proxy references, a page needs at least two nodes. With them, it needs more
            // than two, so that `node` plus one child does not become a page.
            if ((useProxyReferences && subtree.Count == 2) || subtree.Count < 2)
            {
                return false;
            }
            NodeList ancestors = MultiPageSplitter.GetAncestors(node, this.layout.AdditionalParentCount, topDown);
            LayoutGraph page = this.CopySubgraph(graph, subtree, ancestors, false);
            Node root = Trees.GetRoot(page);
            Node proxy = root;
            INodeCursor cursor = ancestors.Nodes();
            while (cursor.Ok)
            {
                this.layout.MarkAsProxy(proxy, cursor.Node);
                proxy = MultiPageSplitter.GetChildren(proxy, topDown).Node;
                cursor.Next();
            }
            if (!isRootWithSingleChild)
            {
                this.layout.MarkAsProxy(proxy, node);
            }
            if (this.IsGroupingEnabled())
            {
                this.layout.InsertGroupNodes(page);
            }
            this.layout.ApplyPageLayout(page);
            for (int i = 0; i < ancestors.Count; i++)
            {
                if (this.layout.FitsPage(page))
                {
                    break;
                }
                Node next = MultiPageSplitter.GetChildren(root, topDown).Node;
                page.RemoveNode(root);
                root = next;
            }
            // If the page still does not fit, it is simply discarded. The graph has not been
            // changed yet at this point, so the caller can try a smaller set of children.
            if (this.layout.FitsPage(page))
            {
                this.pages.Add(page);
                this.layout.UpdateIds(page);
                result = true;
                INodeCursor subtreeCursor = subtree.Nodes();
                while (subtreeCursor.Ok)
                {
                    Node subtreeNode = subtreeCursor.Node;
                    if (isRootWithSingleChild || subtreeNode != node)
                    {
                        graph.RemoveNode(subtreeNode);
                    }
                    subtreeCursor.Next();
                }
                if (this.layout.CreateProxyReferenceNodes && !isRootWithSingleChild)
                {
                    Node referenceNode = this.layout.CreateProxyRefNode(graph, proxy);
                    graph.SetCenter(referenceNode, graph.GetCenter(node));
                    this.CreateProxyReferenceEdge(graph, referenceNode, node, proxy, topDown);
                }
            }
            return result;
        }

        /// <summary>
        /// The layout creates the edge. For bottom-up trees it is turned around when needed, so
        /// that it starts at the reference node.
        /// </summary>
        private Edge CreateProxyReferenceEdge(LayoutGraph graph, Node referenceNode, Node node, Node proxy, bool topDown)
        {
            Edge edge = this.layout.CreateProxyRefEdge(graph, referenceNode, node, proxy);
            if (!topDown && edge.Source != referenceNode)
            {
                graph.ReverseEdge(edge);
            }
            return edge;
        }

        /// <summary>
        /// For each oversized node, the child with the largest fitting subtree is moved onto its
        /// own page if the page fits, and single-node subtrees are skipped. A connector pair, one
        /// on the page and one left in the graph, stands in for the cut parent edge, and the two
        /// connectors refer to each other. Unlike TrySplitChildSubsets, this can create several
        /// pages in one call.
        /// </summary>
        private bool TrySplitSubtrees(LayoutGraph graph, NodeList oversized, INodeMap subtreeBounds, bool topDown)
        {
            bool result = false;
            GroupingSupport groupingSupport = new GroupingSupport(graph);
            INodeCursor cursor = oversized.Nodes();
            while (cursor.Ok)
            {
                Node child = MultiPageSplitter.GetChildrenByArea(cursor.Node, subtreeBounds, topDown).Node;
                NodeList subtree = ((child == null) ? null : MultiPageSplitter.CollectSubtree(child, topDown));
                if (child != null && subtree.Count > 1)
                {
                    LayoutGraph page = this.CopySubgraph(graph, subtree, false);
                    Node root = Trees.GetRoot(page);
                    Edge parentEdge = MultiPageSplitter.GetParentEdge(child, topDown);
                    IEdgeInfo edgeInfo = this.context.GetEdgeInfo(parentEdge);
                    Edge originalEdge = this.context.GetOriginalEdge(edgeInfo.Id);
                    Node parent = MultiPageSplitter.GetParent(child, topDown);
                    // The page connector stands for the parent and sits above the copied subtree
                    // root, joined to it by an edge in tree direction.
                    Node pageConnector = this.layout.CreateConnectorNode(page, new EdgeList(parentEdge), parent);
                    this.layout.CreateConnectorEdge(page, pageConnector, root, originalEdge, topDown);
                    if (this.IsGroupingEnabled())
                    {
                        this.layout.InsertGroupNodes(page);
                    }
                    this.layout.ApplyPageLayout(page);
                    if (this.layout.FitsPage(page))
                    {
                        this.pages.Add(page);
                        this.layout.UpdateIds(page);
                        result = true;
                        Node graphConnector = this.layout.CreateConnectorNode(graph, new EdgeList(parentEdge), child);
                        // In the graph, the connector takes the place of the removed child below
                        // the parent. The direction flag is inverted for this edge.
                        this.layout.CreateConnectorEdge(graph, graphConnector, parent, originalEdge, !topDown);
                        INodeInfo graphConnectorInfo = this.context.GetNodeInfo(graphConnector);
                        INodeInfo pageConnectorInfo = this.context.GetNodeInfo(pageConnector);
                        this.layout.SetReferencingNodeId(pageConnectorInfo, graphConnectorInfo.Id);
                        this.layout.SetReferencingNodeId(graphConnectorInfo, pageConnectorInfo.Id);
                        INodeCursor subtreeCursor = subtree.Nodes();
                        while (subtreeCursor.Ok)
                        {
                            Node node = subtreeCursor.Node;
                            graph.RemoveNode(node);
                            subtreeCursor.Next();
                        }
                    }
                }
                cursor.Next();
            }
            groupingSupport.Dispose();
            return result;
        }

        /// <summary>
        /// Walks up at most `count` levels, stopping at the root. Each ancestor is added at the
        /// front, so the list runs from the highest ancestor down. For example, count 2 for a node
        /// whose parent is P and grandparent G gives [G, P].
        /// </summary>
        private static NodeList GetAncestors(Node node, int count, bool topDown)
        {
            NodeList ancestors = new NodeList();
            Node current = node;
            for (int i = 0; i < count; i++)
            {
                if (!MultiPageSplitter.HasParent(current, topDown))
                {
                    break;
                }
                current = MultiPageSplitter.GetParent(current, topDown);
                ancestors.AddFirst(current);
            }
            return ancestors;
        }

        /// <summary>
        /// Copies the given nodes together with the extra ancestor nodes into one new page graph.
        /// </summary>
        private LayoutGraph CopySubgraph(LayoutGraph graph, NodeList nodes, NodeList additionalNodes, bool copyAll)
        {
            NodeList allNodes = new NodeList(nodes);
            allNodes.AddAll(additionalNodes);
            return this.CopySubgraph(graph, allNodes, copyAll);
        }

        private LayoutGraph CopySubgraph(LayoutGraph graph, NodeList nodes, bool copyAll)
        {
            return this.CopyGraph(graph, nodes.Nodes(), copyAll);
        }

        /// <summary>
        /// Copies only the non-group nodes. Group structure is added to pages later through
        /// InsertGroupNodes.
        /// </summary>
        private LayoutGraph CopyGraph(LayoutGraph graph, INodeCursor nodes, bool copyAll)
        {
            return (LayoutGraph) new GraphCopier(this.layout.CreateGraphCopyFactory(copyAll)).CopyGraph(graph, this.GetNonGroupNodes(graph, nodes).Nodes());
        }

        private NodeList GetNonGroupNodes(LayoutGraph graph, INodeCursor nodes)
        {
            GroupingSupport groupingSupport = new GroupingSupport(graph);
            NodeList result = new NodeList();
            while (nodes.Ok)
            {
                Node node = nodes.Node;
                if (!groupingSupport.IsGroupNode(node))
                {
                    result.Add(node);
                }
                nodes.Next();
            }
            groupingSupport.Dispose();
            return result;
        }

        /// <summary>
        /// Orders nodes by the area of their stored bounds, largest first.
        /// </summary>
        private sealed class AreaComparer
        : System.Collections.Generic.IComparer<object>
        {
            public int Compare(object edge1, object edge2)
            {
                YRectangle firstBounds = (YRectangle) this.bounds.Get(edge1);
                // The arguments are swapped when passed on, which turns the order into descending.
                // For example, areas 200 and 50 give Compare(50, 200), which is negative, so the
                // 200 node comes first.
                return Comparers.Compare(MultiPageSplitter.Area((YRectangle) this.bounds.Get(edge2)), MultiPageSplitter.Area(firstBounds));
            }

            public AreaComparer(IDataProvider bounds)
            {
                this.bounds = bounds;
            }

            private readonly IDataProvider bounds;
        }
    }
